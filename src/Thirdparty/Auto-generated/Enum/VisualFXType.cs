/// <summary>
/// Kinds of visual effect; None is the zero default value.
/// </summary>
public enum VisualFXType
{
	None,
	Blink_A,
	Creation_Scale_A,
	Destruction_A,
	Dust_A,
	Fusion_A,
	MovingText
}
