/// <summary>
/// Embark outcome codes; Ok is 0, so a default value reads Ok.
/// </summary>
public enum EmbarkCasesType
{
	Ok,
	NoTransport,
	NoTransportCapacity,
	NotAuthorized,
	NoValidConnection
}
