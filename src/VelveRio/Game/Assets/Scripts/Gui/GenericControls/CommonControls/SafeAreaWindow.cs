using UnityEngine;

/// <summary>
/// Fits the window's rect to the screen's safe area (the part not hidden by notches or rounded corners).
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class SafeAreaWindow : MonoBehaviour
{
	protected Rect pAppliedArea;

	void Awake()
	{
		UpdateSafeArea();
	}

	public void UpdateSafeArea()
	{
		Rect area = Screen.safeArea;
		if (area.Equals(pAppliedArea) || Screen.width <= 0 || Screen.height <= 0)
		{
			return;
		}
		pAppliedArea = area;

		RectTransform rt = GetComponent<RectTransform>();
		rt.anchorMin = new Vector2(area.xMin / Screen.width, area.yMin / Screen.height);
		rt.anchorMax = new Vector2(area.xMax / Screen.width, area.yMax / Screen.height);
	}
}
