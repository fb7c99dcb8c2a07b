/// <summary>
/// Store categories Product_None (0) to Product_All (10); All aliases Product_All.
/// </summary>
public enum StoreProductCategory
{
	Product_None,
	Product_Ancient,
	Product_Medieval,
	Product_Classical,
	Product_Napoleonic,
	Product_CivilWar,
	Product_Industrial,
	Product_WorldWars,
	Product_Modern,
	Product_MyScenarios,
	Product_All,
	All = Product_All
}
