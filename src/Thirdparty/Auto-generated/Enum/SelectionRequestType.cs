/// <summary>
/// Selection request kinds; None is last (6), so the default is Regions.
/// </summary>
public enum SelectionRequestType
{
	Regions,
	Units,
	EngagedUnits,
	Stacks,
	Cards,
	Structures,
	None
}
