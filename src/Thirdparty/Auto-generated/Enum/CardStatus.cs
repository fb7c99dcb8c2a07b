/// <summary>
/// Three values: None is 0 and the default, Active is 1 and Inactive is 2.
/// </summary>
public enum CardStatus
{
	None,
	Active,
	Inactive
}
