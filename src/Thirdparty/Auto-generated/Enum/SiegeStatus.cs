/// <summary>
/// Siege requirement; MustBeBesieged is 0, so it is the default.
/// </summary>
public enum SiegeStatus
{
	MustBeBesieged,
	MustBeFree
}
