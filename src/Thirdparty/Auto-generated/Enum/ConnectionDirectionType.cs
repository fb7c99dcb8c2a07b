/// <summary>
/// Direction of a connection: none, from A to B, or from B to A.
/// </summary>
public enum ConnectionDirectionType
{
	None,
	AToB,
	BToA
}
