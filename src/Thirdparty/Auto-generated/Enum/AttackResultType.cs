/// <summary>
/// Four values in declaration order, from None (0) through Fail, Hit and CriticalHit (3).
/// </summary>
public enum AttackResultType
{
	None,
	Fail,
	Hit,
	CriticalHit
}
