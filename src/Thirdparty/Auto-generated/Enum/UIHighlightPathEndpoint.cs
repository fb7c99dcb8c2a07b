/// <summary>
/// Path endpoints; NoAnchor aliases RegionCenter, both valued 0.
/// </summary>
public enum UIHighlightPathEndpoint
{
	RegionCenter,
	FreeStackAnchor,
	SpecifiedUnit,
	NoAnchor = RegionCenter
}
