/// <summary>
/// Two goal kinds; Conquer is 0, so it is the default value.
/// </summary>
public enum GoalType
{
	Conquer,
	Defend
}
