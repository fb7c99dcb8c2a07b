/*
 * Extends the Unity UI Slider to track whether the pointer is over it and whether a press is in
 * progress, and forwards each enter, exit, down and up event to an optional callback. Each
 * override first runs the base Slider behaviour, then updates its flag, then invokes the callback,
 * so a callback can read the flag already updated. Callbacks are plain fields, so assigning one
 * replaces any earlier one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HoverableSlider : Slider, IPointerEnterHandler, IPointerExitHandler
{
	#region public properties fields
	/// <summary>
	/// True from pointer down until the matching pointer up, even if the pointer leaves the slider
	/// meanwhile; only this class or subclasses change it.
	/// </summary>
	public bool isDragging { get; protected set; }
	public bool isPointerIn { get; protected set; }

	public CommonDelegates.VoidDelegate onPointerEnterCallback;
	public CommonDelegates.VoidDelegate onPointerExitCallback;
	public CommonDelegates.VoidDelegate onPointerUpCallback;
	public CommonDelegates.VoidDelegate onPointerDownCallback;
	#endregion

	#region Unity Callbacks
	protected override void Awake()
	{
		base.Awake();

		// Both flags start false so a freshly created slider reports no hover and no drag.
		isDragging = false;
		isPointerIn = false;
	}
	#endregion

	#region public methods
	#region IPointerMoveHansler implementation
	public override void OnPointerEnter(PointerEventData data)
	{
		base.OnPointerEnter(data);

		isPointerIn = true;

		if (onPointerEnterCallback != null) onPointerEnterCallback();
	}

	public override void OnPointerExit(PointerEventData data)
	{
		base.OnPointerExit(data);

		isPointerIn = false;

		if (onPointerExitCallback != null) onPointerExitCallback();
	}
	#endregion

	#region IPointerDownHandler implementation
	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);

		isDragging = true;

		if (onPointerDownCallback != null) onPointerDownCallback();
	}
	#endregion

	#region IPointerUpHandler implementation

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);

		isDragging = false;

		if (onPointerUpCallback != null) onPointerUpCallback();
	}
	#endregion
	#endregion
}
