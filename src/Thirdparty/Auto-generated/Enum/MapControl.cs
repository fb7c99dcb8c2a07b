/// <summary>
/// Controls is 0, so a default MapControl value means Controls.
/// </summary>
public enum MapControl
{
	Controls,
	DoesNotControl
}
