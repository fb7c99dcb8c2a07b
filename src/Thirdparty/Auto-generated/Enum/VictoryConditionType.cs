/// <summary>
/// Kinds of victory condition, from victory point totals to zones, losses and draws.
/// </summary>
public enum VictoryConditionType
{
	None,
	HighestVP,
	GoalVP,
	OccupiedZone,
	EliminatedUnits,
	TensionIndex,
	ForcedDraw
}
