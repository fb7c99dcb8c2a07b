/// <summary>
/// Player filter; Both is 0, so a default value is Both, not Human or AI.
/// </summary>
public enum GameEventTargetPlayerType
{
	Both,
	Human,
	AI
}
