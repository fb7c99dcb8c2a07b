/// <summary>
/// Domains None through All, numbered 0 to 5; None is the default.
/// </summary>
public enum DomainType
{
	None,
	Land,
	Sea,
	Air,
	Space,
	All
}
