/// <summary>
/// Maintenance modes None (0) through Summary (3); None is the default.
/// </summary>
public enum MaintenanceModeType
{
	None,
	Maintenance,
	Disband,
	Summary
}
