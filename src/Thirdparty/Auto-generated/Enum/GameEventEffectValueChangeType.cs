/// <summary>
/// Seven value change modes; None is 0, and the random variants hold 4 to 6.
/// </summary>
public enum GameEventEffectValueChangeType
{
	None,
	Add,
	AddPercentage,
	SetTo,
	RandomAdd,
	RandomSetTo,
	RandomAddPercentage
}
