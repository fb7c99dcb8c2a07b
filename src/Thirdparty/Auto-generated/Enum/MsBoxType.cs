/// <summary>
/// Five message box kinds; INFO is 0, BLOCKING is 4.
/// </summary>
public enum MsBoxType
{
	INFO,
	WARNING,
	ERROR,
	QUESTION,
	BLOCKING
}
