/// <summary>
/// Selection modes; Undefined (0) is the default, SecondAlternative is 3.
/// </summary>
public enum SelectionModeType
{
	Undefined,
	Main,
	Alternative,
	SecondAlternative
}
