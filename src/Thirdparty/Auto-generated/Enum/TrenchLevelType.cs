/// <summary>
/// Trench levels None (0) to High (3), in ascending order.
/// </summary>
public enum TrenchLevelType
{
	None,
	Low,
	Medium,
	High
}
