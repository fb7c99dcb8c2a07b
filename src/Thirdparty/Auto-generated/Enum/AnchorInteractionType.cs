/// <summary>
/// Three values: None is 0, Fusion is 1 and Load is 2, so a default instance is None.
/// </summary>
public enum AnchorInteractionType
{
	None,
	Fusion,
	Load
}
