/// <summary>
/// Nine values numbered 0 to 8 in declaration order, with Start at 0 as the default.
/// </summary>
public enum BattlePhaseType
{
	Start,
	Losses,
	Panics,
	LeaderLoss,
	Elimination,
	Rout,
	Retreat,
	Pursuit,
	NoValidTarget
}
