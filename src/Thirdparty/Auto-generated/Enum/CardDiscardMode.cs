/// <summary>
/// Three values: None is 0, DiscNormal is 1 and DiscOneShot is 2.
/// </summary>
public enum CardDiscardMode
{
	None,
	DiscNormal,
	DiscOneShot
}
