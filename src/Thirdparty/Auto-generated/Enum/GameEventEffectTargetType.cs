/// <summary>
/// Thirteen effect target kinds, None (0) through PreviousTarget (12).
/// </summary>
public enum GameEventEffectTargetType
{
	None,
	Area,
	Cards,
	Side,
	Sides,
	Structures,
	Nations,
	Units,
	Stacks,
	Regions,
	RegionsOrStructures,
	UnitsEngagedInBattle,
	PreviousTarget
}
