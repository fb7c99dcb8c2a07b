/// <summary>
/// Seven locomotion kinds; None is 0, Port is 6.
/// </summary>
public enum LocomotionType
{
	None,
	RailRoad,
	Road,
	Bridge,
	RoadBridge,
	RailRoadBridge,
	Port
}
