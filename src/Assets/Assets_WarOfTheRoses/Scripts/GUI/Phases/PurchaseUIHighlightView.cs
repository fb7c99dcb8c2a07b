using UnityEngine;

/// <summary>
/// Arrow pointing at a purchase control (tutorial highlight); can follow a moving object.
/// </summary>
public class PurchaseUIHighlightView : MonoBehaviour
{
	public bool followObject;				//!< if true, stays on objectToFollow each frame
	public GameObject objectToFollow;

	void LateUpdate()
	{
		if (!followObject || objectToFollow == null)
		{
			return;
		}
		transform.position = objectToFollow.transform.position;
	}
}
