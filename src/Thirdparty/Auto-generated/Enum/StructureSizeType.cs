/// <summary>
/// Structure sizes None (0), Small, Medium and Big (3), in ascending order.
/// </summary>
public enum StructureSizeType
{
	None,
	Small,
	Medium,
	Big
}
