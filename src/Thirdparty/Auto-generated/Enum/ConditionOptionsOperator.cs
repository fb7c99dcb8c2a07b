/// <summary>
/// Chooses how a set of options is tested: all, any, none, or a range.
/// </summary>
public enum ConditionOptionsOperator
{
	AllOptions,
	AnyOption,
	NoneOption,
	InRange
}
