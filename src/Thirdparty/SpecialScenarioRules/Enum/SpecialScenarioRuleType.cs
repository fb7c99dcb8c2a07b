/// <summary>
/// Nine special scenario rule kinds, numbered 0 to 8 in declaration order.
/// </summary>
public enum SpecialScenarioRuleType
{
	UnitFamiliesPriorityLosses,
	UnitRestrictedToTheaters,
	NationUnitsNotBuyableIfRegionsNotControlled,
	DisablePhaseForPlayerInTurn,
	ForbidConnectionsToNation,
	LimitStructuresPerPlayer,
	IgnoreForceAssignmentForTurns,
	DefaultRegionOwnership,
	KillUnitsWhenEnteringOwnedRegion
}
