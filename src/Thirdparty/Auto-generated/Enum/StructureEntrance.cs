/// <summary>
/// Structure entry results; Accepted aliases Ok, so both are 0 and the default.
/// </summary>
public enum StructureEntrance
{
	Ok,
	NotAirport,
	NotPort,
	Full,
	WrongSide,
	AlreadyInside,
	AccessClosed,
	Accepted = Ok
}
