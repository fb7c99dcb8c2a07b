/// <summary>
/// Reinforcement destinations; None is 0, InForcePool is 7.
/// </summary>
public enum ReinforcementDestination
{
	None,
	OnBiggestStack,
	OnFriendlyStack,
	OnSpecifiedRegion,
	OnSpecifiedStructure,
	IntoSpecifiedUnit,
	OnUserChoosenRegion,
	InForcePool
}
