/*
 * Sets widths once in Start for active children that have a MainMenuButton, in child order:
 * startSize for the first, then sizeIncrement more for each next one, e.g. 200, 220, 240. Heights
 * are kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonResizer : MonoBehaviour
{
	#region public properties
	public int startSize = 200;
	public int sizeIncrement = 20;
	#endregion

	#region Unity CBs
	private void Start()
	{
		var size = startSize;
		RectTransform rt;
		foreach (Transform child in transform)
		{
			var go = child.gameObject;
			// Skipped children do not advance size, but a matching child without a RectTransform
			// still does.
			if (!go.activeSelf) continue;
			if (go.GetComponent<MainMenuButton>() == null) continue;

			rt = go.GetComponent<RectTransform>();

			if (rt != null)
			{
				rt.sizeDelta = new Vector2(size, rt.sizeDelta.y);
			}

			size += sizeIncrement;
		}
	}
    #endregion
}
