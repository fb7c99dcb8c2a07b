/// <summary>
/// Six easing curves; Linear is 0, so it is the default value.
/// </summary>
public enum EasingFunction
{
	Linear,
	EaseInQuint,
	EaseOutQuint,
	EaseInQuad,
	EaseOutQuad,
	EaseInOutSine
}
