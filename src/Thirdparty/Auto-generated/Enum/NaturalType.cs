/// <summary>
/// Natural features; Normal and NONE both alias None, value 0.
/// </summary>
public enum NaturalType
{
	None,
	Aerial,
	Beach,
	MountainCrest,
	MountainPass,
	Strait,
	LittleRiver,
	BigRiver,
	Sea,
	Normal = None,
	NONE = None
}
