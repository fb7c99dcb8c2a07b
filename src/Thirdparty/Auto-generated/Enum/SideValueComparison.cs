/// <summary>
/// Side comparisons; NoComparison (0) is the default, EqualOtherSide is 5.
/// </summary>
public enum SideValueComparison
{
	NoComparison,
	MoreThanOtherSide,
	MoreEqualOtherSide,
	LessThanOtherSide,
	LessEqualOtherSide,
	EqualOtherSide
}
