/// <summary>
/// Three values: None (0, the default), Enable and Disable.
/// </summary>
public enum EnableAction
{
	None,
	Enable,
	Disable
}
