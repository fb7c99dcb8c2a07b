/// <summary>
/// Info window tabs; None (0) is the default, UnitList is 4.
/// </summary>
public enum InfoWindowTabType
{
	None,
	Inspector,
	RegionList,
	StructureList,
	UnitList
}
