/// <summary>
/// Map status filter; Any (0) is the default, followed by OnMap and NotOnMap.
/// </summary>
public enum UnitMapStatus
{
	Any,
	OnMap,
	NotOnMap
}
