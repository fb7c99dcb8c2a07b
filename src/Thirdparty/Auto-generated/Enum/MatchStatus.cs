/// <summary>
/// Match states; None (0) is the default, WaitingForOpponent is 3.
/// </summary>
public enum MatchStatus
{
	None,
	Over,
	Playable,
	WaitingForOpponent
}
