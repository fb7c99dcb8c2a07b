/// <summary>
/// Player outcomes None (0, the default), Wins (1) and Loses (2).
/// </summary>
public enum PlayerOutcomeType
{
	None,
	Wins,
	Loses
}
