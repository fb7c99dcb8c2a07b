/// <summary>
/// Store product kinds; Scenario is 0, so it is the default.
/// </summary>
public enum StoreProductType
{
	Scenario,
	Pack
}
