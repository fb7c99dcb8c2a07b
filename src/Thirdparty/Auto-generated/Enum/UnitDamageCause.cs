/// <summary>
/// Damage causes, None (0, the default) through ReplacedByOther (13), in declaration order.
/// </summary>
public enum UnitDamageCause
{
	None,
	Debug,
	Card,
	Combat,
	Overrun,
	LeftAloneNearFortress,
	LackOfSupply,
	SiegeSurrender,
	StructureOwnerChange,
	VoluntaryDisband,
	DisbandPenalty,
	CannotMoveToOrigin,
	CannotRetreat,
	ReplacedByOther
}
