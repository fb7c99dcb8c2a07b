/// <summary>
/// Four modifier effect families; CombatFactor is 0, Other is 3.
/// </summary>
public enum ModificatorEffectFamily
{
	CombatFactor,
	MoraleFactor,
	MovementRange,
	Other
}
