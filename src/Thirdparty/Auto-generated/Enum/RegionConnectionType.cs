/// <summary>
/// Connection kinds with explicit, non-contiguous values; no member holds 4, 5, 6 or 9.
/// </summary>
public enum RegionConnectionType
{
	Undefined = 0,
	AttackConnection = 1,
	MoveConnection = 2,
	AdjacentGround = 3,
	AdjacentSeaGround = 7,
	UnadjacentGroundSameContinent = 8,
	UnadjacentGroundOtherContinent = 10
}
