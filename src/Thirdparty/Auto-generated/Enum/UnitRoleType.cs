/// <summary>
/// Unit roles; Unknown aliases None, so both are 0 and compare equal.
/// </summary>
public enum UnitRoleType
{
	None,
	Cavalry,
	StrategicBomber,
	Artillery,
	Fighter,
	Raider,
	Transport,
	Unknown = None
}
