/// <summary>
/// Comparison operators; None (0) is the default, LessThanOrEqual is 5.
/// </summary>
public enum ValueComparison
{
	None,
	GreaterThanOrEqual,
	GreaterThan,
	Equal,
	LessThan,
	LessThanOrEqual
}
