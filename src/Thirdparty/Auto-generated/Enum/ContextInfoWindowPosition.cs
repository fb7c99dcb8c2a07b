/// <summary>
/// Side of its anchor on which a context information window is placed.
/// </summary>
public enum ContextInfoWindowPosition
{
	Top,
	Bottom,
	Left,
	Right
}
