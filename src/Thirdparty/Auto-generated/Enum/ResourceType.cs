/// <summary>
/// Two resource kinds; Gold is 0, VictoryPoints is 1.
/// </summary>
public enum ResourceType
{
	Gold,
	VictoryPoints
}
