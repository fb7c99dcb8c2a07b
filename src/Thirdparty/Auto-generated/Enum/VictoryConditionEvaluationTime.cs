/// <summary>
/// When victory conditions are evaluated: none, each turn, specified turns, or game end.
/// </summary>
public enum VictoryConditionEvaluationTime
{
	None,
	EndEachTurnVC,
	EndSpecifiedTurnsVC,
	EndGameVC
}
