/// <summary>
/// Location kinds None, Regions, Structures and Stacks, numbered 0 to 3.
/// </summary>
public enum LocationType
{
	None,
	Regions,
	Structures,
	Stacks
}
