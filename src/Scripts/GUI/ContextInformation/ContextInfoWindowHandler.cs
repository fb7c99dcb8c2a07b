/*
 * Attached to a UI element, spawns a ContextInfoWindow as its child either after a delay on
 * pointer enter or on click, depending on trigger, and removes it on exit or on a second click.
 * DisplayWindow builds the window through the overridable InitContextWindow and keeps it
 * transparent. PlaceContextWindow then waits one frame for its layout, fades it in, picks a side
 * of this element that fits inside the top-most canvas, and clamps whatever still overflows.
 * contextWindow holds the live window. HideWindow cancels pending displays and placement, while
 * HideAndDisable and Enable gate new displays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ContextInfoWindowHandler : MonoBehaviour,
	IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	#region inspector properties fields
	/// <summary>
	/// The base class uses only prefab; alternativePrefab is read by subclasses that show a
	/// different window for multi-unit stacks.
	/// </summary>
	[SerializeField] protected ContextInfoWindow prefab;
	[SerializeField] protected ContextInfoWindow alternativePrefab;
	[SerializeField] protected float displayDelay = 0.5f;
	[SerializeField] protected float hideDelay = 0.25f;
	[SerializeField] protected ContextInfoWindowTrigger trigger;
	[SerializeField] protected ContextInfoWindowPosition position;
	#endregion

	#region public properties fields
	public event Action OnDisplay;
	public event Action OnHide;
	#endregion

	#region protected members
	protected ContextInfoWindow contextWindow;
	protected RectTransform thisRectTransform;

	protected bool disableDisplay;
	#endregion

	#region protected virtual methods
	/// <summary>
	/// Default creation instantiates prefab and initialises it with null; subclasses override this
	/// to pass data, or return null to cancel the display.
	/// </summary>
	protected virtual ContextInfoWindow InitContextWindow()
	{
		var ctw = Instantiate(prefab);
		ctw.Init(null);
		return ctw;
	}
	#endregion

	#region Unity callbacks
	protected void Awake()
	{
		thisRectTransform = GetComponent<RectTransform>();
	}
	#endregion

	#region IPointerEnterHandler implementation
	public virtual void OnPointerEnter(PointerEventData eventData)
	{
		// Ignored when a window already exists or the trigger is not hover. The display is
		// scheduled by method name so HideWindow can cancel it with CancelInvoke if the pointer
		// leaves before displayDelay elapses.
		if (contextWindow != null || trigger != ContextInfoWindowTrigger.OnMouseEnter)
		{
			return;
		}

		if (prefab != null)
		{
			Invoke("DisplayWindow", displayDelay);
		}
	}
	#endregion

	#region IPointerClickHandler implementation
	public void OnPointerClick(PointerEventData eventData)
	{
		if (trigger != ContextInfoWindowTrigger.OnPointerClick)
		{
			return;
		}

		// With the click trigger, a second click on the element toggles the existing window off.
		if (contextWindow != null)
		{
			HideWindow();
			return;
		}

		if (prefab == null)
		{
			return;
		}

		DisplayWindow();
	}
	#endregion

	#region public methods
	public virtual void DisplayWindow()
	{
		if (disableDisplay)
		{
			return;
		}

		contextWindow = InitContextWindow();
		// A null result from InitContextWindow stops here, before OnDisplay is raised or any
		// coroutine starts.
		if (contextWindow == null)
		{
			return;
		}
		contextWindow.OnClickEvent += OnContextInfoClicked;
		// Kept invisible and non-interactive until PlaceContextWindow has positioned it.
		contextWindow.SetTransparent();

		// worldPositionStays false keeps the prefab's local layout and puts the window in this
		// element's local space, where PlaceContextWindow computes its offsets.
		contextWindow.transform.SetParent(transform, false);

		StartCoroutine(PlaceContextWindow());

		if (OnDisplay != null) OnDisplay();
	}

	protected virtual IEnumerator PlaceContextWindow()
	{
		// find the top level canvas and its rect transform
		var canvases = GetComponentsInParent<Canvas>();

		if (ListUtil.isNullOrEmpty(canvases))
		{
			yield break;
		}

		// The code takes the last canvas returned as the top-most one, whose rect bounds where the
		// window may go.
		var topMostCanvas = canvases[canvases.Length - 1];

		var topCanvasRect = topMostCanvas.GetComponent<RectTransform>();
		var contextRectTransform = contextWindow.GetComponent<RectTransform>();

		// Without a RectTransform the window is never faded in and stays transparent.
		if (contextRectTransform == null)
		{
			yield break;
		}

		// have the hidden context info set its rect transform parameters
		// in the next frame...
		yield return 0;

		// ...then show it
		contextWindow.FadeIn();

		// 	+-----------------+ minCorner
		//	|					|
		//  |					|
		//  |	   (this)		|
		// 	|					|
		//	|					|
		//  +-----------------+ maxCorner

		// return coordinates in this' local space
		var width = thisRectTransform.rect.width;
		var height = thisRectTransform.rect.height;
		var cWidth = contextRectTransform.rect.width;
		var cHeight = contextRectTransform.rect.height;

		// Canvas corners go to world space and then into this element's local space, so they
		// compare directly with offsets measured from this element's origin.
		var minCorner = topCanvasRect.TransformPoint(topCanvasRect.rect.min);
		var maxCorner = topCanvasRect.TransformPoint(topCanvasRect.rect.max);

		var minCornerLocal = thisRectTransform.InverseTransformPoint(minCorner);
		var maxCornerLocal = thisRectTransform.InverseTransformPoint(maxCorner);

		ContextInfoWindowPosition actualPosition = position;
		Vector3 newPosition = Vector3.zero;

		// The first pass tries the configured side and switches to the opposite side if the window
		// would overflow. The second pass tests that opposite side. If it also overflows, the
		// third pass forces the configured side back with posFound set. Example: Top, height 50,
		// cHeight 200, maxCornerLocal.y 150 gives 25 + 200 > 150, so Bottom is tried next.
		int safetyCounter = 0;
		bool posFound = false;

		while (!posFound)
		{
			safetyCounter++;
			if (safetyCounter == 3)
			{
				actualPosition = position;
				posFound = true;
			}

			switch (actualPosition)
			{
				case ContextInfoWindowPosition.Top:
					newPosition = new Vector3(0f, (height / 2f) + (cHeight / 2f), 0f);
					// The test uses the window's far edge: half this element's height plus the
					// full window height, since the window is centred half its height beyond this
					// element.
					if (!posFound && (height / 2f) + cHeight > maxCornerLocal.y)
					{
						// we prefer to switch the position to mininize adjustments
						actualPosition = ContextInfoWindowPosition.Bottom;
					}
					else
					{
						posFound = true;
					}
					break;
				case ContextInfoWindowPosition.Bottom:
					newPosition = new Vector3(0f, -(height / 2f) - (cHeight / 2f), 0f);
					if (!posFound && -(height / 2f) - cHeight < minCornerLocal.y)
					{
						actualPosition = ContextInfoWindowPosition.Top;
					}
					else
					{
						posFound = true;
					}
					break;
				case ContextInfoWindowPosition.Right:
					newPosition = new Vector3((width / 2f) + (cWidth / 2f), 0f, 0f);
					if (!posFound && (width / 2f) + cWidth > maxCornerLocal.x)
					{
						actualPosition = ContextInfoWindowPosition.Left;
					}
					else
					{
						posFound = true;
					}
					break;
				case ContextInfoWindowPosition.Left:
					newPosition = new Vector3(-(width / 2f) - (cWidth / 2f), 0f, 0f);
					if (!posFound && -(width / 2f) - cWidth < minCornerLocal.x)
					{
						actualPosition = ContextInfoWindowPosition.Right;
					}
					else
					{
						posFound = true;
					}
					break;
			}
		}

		// Whichever side was chosen, correctPosition shifts the window back inside the canvas
		// bounds; z is dropped by the Vector2 conversion.
		contextRectTransform.localPosition = correctPosition(newPosition, cWidth, cHeight, minCornerLocal, maxCornerLocal);

	}

	/// <summary>
	/// Builds the window's rect centred on position and shifts it on each axis to lie within
	/// minCorner..maxCorner. When the window is wider or taller than the bounds, only the min edge
	/// is enforced. Example: x -50, width 100, minCorner.x -80 gives a rect min of -100, so x
	/// becomes -30.
	/// </summary>
	protected Vector2 correctPosition(Vector2 position, float width, float height, Vector2 minCorner, Vector2 maxCorner)
	{
		var rect = new Rect(position.x - width / 2f, position.y - height / 2f, width, height);

		var rectMinCorner = rect.min;
		var rectMaxCorner = rect.max;

		var newPos = position;

		if (rectMinCorner.x < minCorner.x)
		{
			newPos += new Vector2(minCorner.x - rectMinCorner.x, 0f);
		}
		else if (rectMaxCorner.x > maxCorner.x)
		{
			newPos += new Vector2(maxCorner.x - rectMaxCorner.x, 0f);
		}

		if (rectMinCorner.y < minCorner.y)
		{
			newPos += new Vector2(0f, minCorner.y - rectMinCorner.y);
		}
		else if (rectMaxCorner.y > maxCorner.y)
		{
			newPos += new Vector2(0f, maxCorner.y - rectMaxCorner.y);
		}

		return newPos;
	}

	/// <summary>
	/// Empty hook subscribed to each window's click event in DisplayWindow; override it to react to
	/// clicks on the window itself.
	/// </summary>
	public virtual void OnContextInfoClicked()
	{

	}

	public virtual void OnPointerExit(PointerEventData eventData)
	{
		if (trigger != ContextInfoWindowTrigger.OnMouseEnter)
		{
			return;
		}

		HideWindow();
	}

	/// <summary>
	/// While disableDisplay is set, DisplayWindow returns at once, including a delayed display
	/// already scheduled by Invoke, until Enable is called.
	/// </summary>
	public void HideAndDisable()
	{
		disableDisplay = true;
		HideWindow();
	}

	public void Enable()
	{
		disableDisplay = false;
	}

	public void HideWindow()
	{
		// if not visible it may be trying to be displayed
		StopAllCoroutines();

		// An existing window fades out and destroys itself, and the reference is dropped at once
		// so a new window can be created during that fade. Otherwise a delayed display still
		// pending is cancelled.
		if (contextWindow != null)
		{
			contextWindow.FadeOut();
			contextWindow = null;
			if (OnHide != null) OnHide();
		}
		else
		{
			CancelInvoke("DisplayWindow");
		}
	}
	#endregion

	private void OnDestroy()
	{
		// in case this is destroyed before the window is hidden
		if (contextWindow != null)
		{
			Destroy(contextWindow.gameObject);			
		}
		// Clearing the events releases this handler's references to its subscribers.
		OnDisplay = null;
		OnHide = null;
	}
}
