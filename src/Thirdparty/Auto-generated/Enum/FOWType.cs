/// <summary>
/// Fog-of-war modes; ShowDisplay shares value 0 with None, so they compare equal.
/// </summary>
public enum FOWType
{
	None,
	StacksStructuresRegions,
	StacksStructures,
	ShowDisplay = None
}
