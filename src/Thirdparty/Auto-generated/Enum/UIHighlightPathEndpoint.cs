public enum UIHighlightPathEndpoint
{
	RegionCenter,
	FreeStackAnchor,
	SpecifiedUnit
}
