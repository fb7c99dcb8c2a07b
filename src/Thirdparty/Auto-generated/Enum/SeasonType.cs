/// <summary>
/// Four seasons in cycle order, Spring (0) through Winter (3).
/// </summary>
public enum SeasonType
{
	Spring,
	Summer,
	Autumn,
	Winter
}
