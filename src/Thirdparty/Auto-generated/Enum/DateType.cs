/// <summary>
/// Calendar units ordered from the shortest, Second, to the longest, Millenium.
/// </summary>
public enum DateType
{
	Second,
	Minute,
	Hour,
	HalfDay,
	Day,
	Week,
	Month,
	Year,
	Century,
	Millenium
}
