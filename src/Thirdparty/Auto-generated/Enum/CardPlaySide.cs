/// <summary>
/// CardSideOnly aliases SideSelf, so both share value 0 and compare equal; SideOpponent is 1.
/// </summary>
public enum CardPlaySide
{
	SideSelf,
	SideOpponent,
	CardSideOnly = SideSelf
}
