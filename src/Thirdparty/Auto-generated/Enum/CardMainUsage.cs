/// <summary>
/// Three values: None is 0 and the default, Event is 1 and Battle is 2.
/// </summary>
public enum CardMainUsage
{
	None,
	Event,
	Battle
}
