/// <summary>
/// Two values; Victory is 0 and therefore the default, and Defeat is 1.
/// </summary>
public enum BattleOutcome
{
	Victory,
	Defeat
}
