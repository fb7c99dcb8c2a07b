/// <summary>
/// Four hit distribution steps, Start (0) through Normal (3), in declaration order.
/// </summary>
public enum HitDistributionStep
{
	Start,
	First,
	Last,
	Normal
}
