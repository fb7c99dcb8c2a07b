/// <summary>
/// Five values numbered 0 to 4; with no None member, the default value is Simple.
/// </summary>
public enum BattleLogViewType
{
	Simple,
	Hit,
	Miss,
	Panic,
	FriendlyFire
}
