/// <summary>
/// Two values; AllConditions is 0 and thus the default, and AnyCondition is 1.
/// </summary>
public enum CardConditionsOperator
{
	AllConditions,
	AnyCondition
}
