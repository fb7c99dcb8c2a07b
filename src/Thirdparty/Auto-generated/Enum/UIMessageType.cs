/// <summary>
/// Message kinds; Static is 0 and the default, Dynamic is 1.
/// </summary>
public enum UIMessageType
{
	Static,
	Dynamic
}
