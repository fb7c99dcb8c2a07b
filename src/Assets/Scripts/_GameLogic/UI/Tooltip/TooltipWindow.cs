using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window the TooltipManager fills and shows beside the pointer.
/// </summary>
public class TooltipWindow : MonoBehaviour
{
	#region VARIABLES

	public Text content;
	/// <summary>Seconds of hover before the tooltip shows.</summary>
	public float showTimeDelay = 0.5f;
	/// <summary>Seconds after the tooltip before its advanced text shows.</summary>
	public float advancedShowTimeDelay = 2f;
	/// <summary>Offset from the pointer, in pixels.</summary>
	public Vector2 pointerOffset = new Vector2(16f, -16f);

	#endregion

	#region METHODS

	public void show(string text)
	{
		if (content != null)
		{
			content.text = text;
		}
		transform.position = Input.mousePosition + (Vector3)pointerOffset;
		gameObject.SetActive(true);
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}

	#endregion
}
