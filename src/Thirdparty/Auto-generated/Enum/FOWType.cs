public enum FOWType
{
	None,
	StacksStructuresRegions,
	StacksStructures
}
