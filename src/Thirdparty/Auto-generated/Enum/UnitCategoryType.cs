/// <summary>
/// Unit categories; Combat is 0, so it is the default value.
/// </summary>
public enum UnitCategoryType
{
	Combat,
	Leader,
	Support
}
