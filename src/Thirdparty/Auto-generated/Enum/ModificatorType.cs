/// <summary>
/// Modifier kinds; Neutral aliases None, so both are 0 and compare equal.
/// </summary>
public enum ModificatorType
{
	None,
	Bonus,
	Malus,
	Alteration,
	Neutral = None
}
