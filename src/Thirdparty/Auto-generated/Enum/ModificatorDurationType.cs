/// <summary>
/// Modifier durations; Permanent is 0, so it is the default.
/// </summary>
public enum ModificatorDurationType
{
	Permanent,
	NextPhase,
	EndOfTurn
}
