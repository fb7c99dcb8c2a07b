public enum PlayerType
{
	Computer,
	Human,
	Disabled
}
