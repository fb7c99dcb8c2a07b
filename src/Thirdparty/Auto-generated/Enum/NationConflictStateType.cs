/// <summary>
/// Conflict states; Undefined (0) is the default, followed by War and Peace.
/// </summary>
public enum NationConflictStateType
{
	Undefined,
	War,
	Peace
}
