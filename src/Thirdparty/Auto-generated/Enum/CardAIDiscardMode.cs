/// <summary>
/// Three values: Neutral is 0 and the default, Always is 1 and Never is 2.
/// </summary>
public enum CardAIDiscardMode
{
	Neutral,
	Always,
	Never
}
