/// <summary>
/// Structure conditions; None is 0, Fortification is 6.
/// </summary>
public enum StructureTypeCondOption
{
	None,
	AnyStructure,
	NoStructure,
	Airport,
	Port,
	TradingPost,
	Fortification
}
