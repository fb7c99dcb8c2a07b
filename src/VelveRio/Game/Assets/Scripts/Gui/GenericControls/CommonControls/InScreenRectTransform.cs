using System.Collections;
using UnityEngine;

/// <summary>
/// A window placed at a screen point and kept fully inside the screen.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class InScreenRectTransform : MonoBehaviour
{
	/// <summary>Which point of the window is put at the requested position.</summary>
	public enum PositionType
	{
		Center
	}

	/// <summary>
	/// Places the window at the screen point (x, y) once its layout is done (end of frame), then moves it back inside the screen.
	/// </summary>
	protected IEnumerator setPosition(float x, float y, PositionType type)
	{
		yield return new WaitForEndOfFrame();

		RectTransform rt = GetComponent<RectTransform>();
		Rect r = rt.rect;
		Vector2 size = new Vector2(r.width * rt.lossyScale.x, r.height * rt.lossyScale.y);

		// centre of the window on screen (PositionType.Center: the point given is the centre)
		Vector2 center = new Vector2(x, y);

		float halfW = size.x * 0.5f;
		float halfH = size.y * 0.5f;
		center.x = Mathf.Clamp(center.x, halfW, Mathf.Max(halfW, Screen.width - halfW));
		center.y = Mathf.Clamp(center.y, halfH, Mathf.Max(halfH, Screen.height - halfH));

		// from the centre to the pivot
		Vector2 pivotOffset = new Vector2((rt.pivot.x - 0.5f) * size.x, (rt.pivot.y - 0.5f) * size.y);
		rt.position = new Vector3(center.x + pivotOffset.x, center.y + pivotOffset.y, rt.position.z);
	}
}
