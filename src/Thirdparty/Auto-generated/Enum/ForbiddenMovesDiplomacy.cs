/// <summary>
/// Four diplomacy move restriction levels; None is 0, the default value.
/// </summary>
public enum ForbiddenMovesDiplomacy
{
	None,
	ForeignRegions,
	NotEmptyForeignRegions,
	ForeignRegionsWithUnits
}
