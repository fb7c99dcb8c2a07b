/// <summary>
/// User action events; None (0) is the default, CardPlayed is 5.
/// </summary>
public enum UserActionEventType
{
	None,
	UnitMoved,
	UnitPurchased,
	CardPurchased,
	ReplacementPurchased,
	CardPlayed
}
