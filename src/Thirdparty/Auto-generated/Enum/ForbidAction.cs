/// <summary>
/// Three values; None is 0, so a default value is neither Forbid nor Allow.
/// </summary>
public enum ForbidAction
{
	None,
	Forbid,
	Allow
}
