/// <summary>
/// Tension sources None (0, the default), Structure (1) and Region (2).
/// </summary>
public enum SideResourcesTensionType
{
	None,
	Structure,
	Region
}
