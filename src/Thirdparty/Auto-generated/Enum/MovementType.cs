/// <summary>
/// Five movement kinds; FirstMove is 0, so it is the default value.
/// </summary>
public enum MovementType
{
	FirstMove,
	LastMove,
	SingleMove,
	NormalMove,
	FOWMove
}
