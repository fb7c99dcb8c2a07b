/// <summary>
/// Shot outcome; Success is 0, so a default value reads Success.
/// </summary>
public enum ShotResult
{
	Success,
	Failure
}
