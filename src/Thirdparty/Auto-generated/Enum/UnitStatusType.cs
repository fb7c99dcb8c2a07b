/// <summary>
/// Unit statuses; In_Force_Pool is 0, so it is the default.
/// </summary>
public enum UnitStatusType
{
	In_Force_Pool,
	On_Map,
	Not_Available
}
