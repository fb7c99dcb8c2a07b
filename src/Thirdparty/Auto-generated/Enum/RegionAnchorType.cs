/// <summary>
/// Fifteen region anchor points, numbered 0 (Undefined, the default) to 14 (Information).
/// </summary>
public enum RegionAnchorType
{
	Undefined,
	UnitsAirStackA,
	UnitsAirStackB,
	UnitsStackA,
	UnitsStackB,
	UnitsStack,
	Structure,
	LootingPillage,
	NationFlag,
	Bombed,
	SupplySource,
	Production,
	Resource,
	BattleSymbol,
	Information
}
