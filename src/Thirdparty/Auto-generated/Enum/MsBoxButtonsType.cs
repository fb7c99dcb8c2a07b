/// <summary>
/// Message box button sets; OK (0) is the default rather than OK_CANCEL.
/// </summary>
public enum MsBoxButtonsType
{
	OK,
	OK_CANCEL
}
