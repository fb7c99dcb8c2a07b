/// <summary>
/// Event source kinds: None (0), ScenarioEvent (1) and Card (2).
/// </summary>
public enum GameEventType
{
	None,
	ScenarioEvent,
	Card
}
