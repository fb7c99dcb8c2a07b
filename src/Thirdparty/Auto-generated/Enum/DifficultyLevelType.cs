/// <summary>
/// Four difficulty levels, numbered 0 (Novice) to 3 (Expert).
/// </summary>
public enum DifficultyLevelType
{
	Novice,
	Basic,
	Voluntary,
	Expert
}
