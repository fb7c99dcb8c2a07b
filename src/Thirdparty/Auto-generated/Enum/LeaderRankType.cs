/// <summary>
/// Leader ranks; Star_4 is an alias sharing value 4 with Monarch.
/// </summary>
public enum LeaderRankType
{
	None,
	Star_1,
	Star_2,
	Star_3,
	Monarch,
	Star_4 = Monarch
}
