/// <summary>
/// Seven values from None (0) to UnitDeadInGame (6), with None as the default.
/// </summary>
public enum AIScenarioTrigger
{
	None,
	RegionConquered,
	RegionLost,
	StructureConquered,
	StructureLost,
	UnitIsInGame,
	UnitDeadInGame
}
