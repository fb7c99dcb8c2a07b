/// <summary>
/// Six values, from None at 0 through Regular, FortressAssault and the others to Bombing at 5.
/// </summary>
public enum BattleType
{
	None,
	Regular,
	FortressAssault,
	AerialInterception,
	AerialAAInterception,
	Bombing
}
