/*
 * Moves a panel so it follows the pointer during a drag, then clamps it with the base class.
 * OnPointerDown records the start state and OnDrag uses it to place the panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragPanel : ClampedPanel, IPointerDownHandler, IDragHandler,IEventSystemHandler
{
	private Vector2 originalLocalPointerPosition;

	private Vector3 originalPanelLocalPosition;

	/// <summary>
	/// This empty Update replaces the base per-frame clamp, so a drag panel is clamped only inside
	/// OnDrag.
	/// </summary>
	private void Update() {

	}
	public void OnPointerDown(PointerEventData data)
	{
		originalPanelLocalPosition = panel.localPosition;
		// The press point is stored in the parent's local space so that each drag step moves the
		// panel by the pointer's offset from where it was pressed.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(panelParent, data.position, data.pressEventCamera, out originalLocalPointerPosition);
	}

	public void OnDrag(PointerEventData data)
	{
	    if (panel == null || panelParent == null)
	    {
		    return;
	    }
        
		Vector2 localPointerPosition;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(panelParent, data.position, data.pressEventCamera, out localPointerPosition))
		{
			Vector3 offsetToOriginal = (Vector3)localPointerPosition - (Vector3)originalLocalPointerPosition;
			panel.localPosition = originalPanelLocalPosition + offsetToOriginal;
		}

		// Clamping runs even when the pointer conversion fails, so the panel stays within the
		// parent.
		ClampToParent();
    }
}
