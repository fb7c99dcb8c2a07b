/// <summary>
/// Ten effect durations, None (0) to Permanent (9), in declaration order.
/// </summary>
public enum GameEventEffectDurationType
{
	None,
	ThisGameTurn,
	ThisGameTurnThenRoll,
	ThisPlayerTurn,
	NextSpecifiedPlayersTurns,
	ThisTurn1stRounds,
	ThisBattle,
	ThisBattle1stRound,
	SpecifiedNumberOfTurns,
	Permanent
}
