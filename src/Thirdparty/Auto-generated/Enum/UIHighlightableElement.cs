/// <summary>
/// Highlightable UI elements; None (0) is the default, Region is 5.
/// </summary>
public enum UIHighlightableElement
{
	None,
	CardBuyButton,
	ReplacementBuyButton,
	PurchasableUnit,
	MobileUnit,
	Region
}
