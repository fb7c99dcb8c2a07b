/// <summary>
/// Elimination kinds None (0), NationsElimination (1) and UnitsElimination (2).
/// </summary>
public enum VictoryConditionEliminationType
{
	None,
	NationsElimination,
	UnitsElimination
}
