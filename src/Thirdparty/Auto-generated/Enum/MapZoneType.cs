/// <summary>
/// Map zone kinds; Empty is last (3), and Regions (0) is the default.
/// </summary>
public enum MapZoneType
{
	Regions,
	Areas,
	Theatres,
	Empty
}
