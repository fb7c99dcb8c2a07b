/// <summary>
/// Unit sounds None (0, the default) through Wound (5).
/// </summary>
public enum UnitSoundType
{
	None,
	Move,
	Fire,
	Panic,
	Death,
	Wound
}
