/// <summary>
/// Pointer action that opens a context information window: entering it or clicking it.
/// </summary>
public enum ContextInfoWindowTrigger
{
	OnMouseEnter,
	OnPointerClick
}
