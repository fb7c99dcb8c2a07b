/// <summary>
/// Four values: None is 0, Top is 1, Bottom is 2 and Random is 3.
/// </summary>
public enum CardDeckPosition
{
	None,
	Top,
	Bottom,
	Random
}
