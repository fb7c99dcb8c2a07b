/// <summary>
/// Set membership test; IsElementOf is 0, so it is the default.
/// </summary>
public enum SetMembership
{
	IsElementOf,
	IsNotElementOf
}
