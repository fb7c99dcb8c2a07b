/// <summary>
/// Game outcomes; None (0) is the default, Draw is 4.
/// </summary>
public enum GameOutcomeType
{
	None,
	AllPlayersLost,
	Won,
	WonLastSurvivor,
	Draw
}
