/// <summary>
/// Three values; None (0) is the default, followed by Start and Stop.
/// </summary>
public enum StartAction
{
	None,
	Start,
	Stop
}
