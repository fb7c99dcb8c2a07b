/// <summary>
/// Shot kinds; Normal is 0 and the default, Retry is 1.
/// </summary>
public enum ShotType
{
	Normal,
	Retry
}
