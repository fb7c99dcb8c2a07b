/// <summary>
/// Layer a visual effect is drawn on: behind or in front.
/// </summary>
public enum VisualEffectLayer
{
	Back,
	Front
}
