/// <summary>
/// Player kinds; AI aliases Computer, so both are 0 and the default.
/// </summary>
public enum PlayerType
{
	Computer,
	Human,
	Disabled,
	AI = Computer
}
