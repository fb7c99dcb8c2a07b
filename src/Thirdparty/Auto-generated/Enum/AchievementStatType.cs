/// <summary>
/// Eight values numbered 0 to 7; None is 0, so a default instance reads as None.
/// </summary>
public enum AchievementStatType
{
	None,
	StatBattleDone,
	StatBattleLandWon,
	StatBattleSeaWon,
	StatSiegeWon,
	StatBreathroughDone,
	StatKilledUnit,
	StatVP
}
