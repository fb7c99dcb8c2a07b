/// <summary>
/// Rule timing; Instantly is 0, so it is the default choice.
/// </summary>
public enum RuleApplicationInstant
{
	Instantly,
	EndOfOwnTurn,
	EndOfAnyTurn
}
