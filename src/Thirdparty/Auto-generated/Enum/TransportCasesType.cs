/// <summary>
/// Transport outcome codes; Ok is 0, so a default value reads Ok.
/// </summary>
public enum TransportCasesType
{
	Ok,
	NoTransport,
	NoTransportCapacity,
	NotAuthorized
}
