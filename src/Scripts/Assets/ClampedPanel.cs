/*
 * Keeps a panel inside its parent rectangle by clamping the panel's local position. Clamping runs
 * every frame when realtime is set, or whenever ClampToParent is called.
 */
using UnityEngine;

public class ClampedPanel : MonoBehaviour
{
	[SerializeField]
	protected RectTransform panel;

	/// <summary>
	/// ClampPanel parent in case the panel is dragged outside
	/// </summary>
	[SerializeField]
	protected RectTransform panelParent;
    
	
	[SerializeField]
	protected bool realtime;

		private void Update()
	{
		if (realtime)
		{
			ClampToParent();
		}
	}

	public void ClampToParent()
	{
		Vector3 pos = panel.localPosition;

		// Each bound is the gap between matching corners of the two rects, so the panel's edges
		// may touch the parent's edges but not cross them.
		Vector3 minPosition = (Vector3)(panelParent.rect.min - panel.rect.min);
		Vector3 maxPosition = (Vector3)(panelParent.rect.max - panel.rect.max);

		pos.x = Mathf.Clamp(panel.localPosition.x, minPosition.x, maxPosition.x);
		pos.y = Mathf.Clamp(panel.localPosition.y, minPosition.y, maxPosition.y);

		panel.localPosition = pos;
	}
}
