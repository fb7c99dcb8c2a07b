/// <summary>
/// Region ranks Rank_0 (0, the default) through Rank_D (4).
/// </summary>
public enum RegionRankType
{
	Rank_0,
	Rank_A,
	Rank_B,
	Rank_C,
	Rank_D
}
