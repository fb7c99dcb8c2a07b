/*
 * Applies theme colours to a UI button and its label, animates it on hover and shows a selection
 * mark while it holds the selection. Hover grows the button by scale on mobile platforms and by
 * width elsewhere, and pointer exit tweens back to the size recorded on the first hover. Each
 * selection is reported through OnSelectEvent, which MenuButtonGroup uses to remember the last
 * selected button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

[RequireComponent(typeof(Button))]
public class MainMenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
	//Start Menu
	[SerializeField] protected GameObject selectionMark;

	// Menu scale data
	private float xDeltaOld;
	private Vector3 normalScale;
	/// <summary>
	/// Set on the first pointer enter so that xDeltaOld and normalScale hold the resting size, not
	/// a size caught mid-tween on later hovers.
	/// </summary>
	private bool initialStateStored = false;

	//Event raised when this button is selected
	public event MainMenuButtonDelegate OnSelectEvent;

	private Button pButton;
	/// <summary>
	/// Fetched lazily so that Awake and Interactable both work regardless of which runs first.
	/// </summary>
	private Button Button
	{
		get
		{
			if (pButton == null)
			{
				pButton = GetComponent<Button>();
			}

			return pButton;
		}
	}

	private void Awake()
	{
		// Configure color colors of the button
		Button.colors = new ColorBlock()
		{
			normalColor = UIM.theme.MainMenuButtonNormalColor,
			highlightedColor = UIM.theme.MainMenuButtonHighlightedColor,
			pressedColor = UIM.theme.MainMenuButtonPressedColor,
			selectedColor = UIM.theme.MainMenuButtonSelectedColor,
			disabledColor = UIM.theme.MainMenuButtonDisabledColor,
			colorMultiplier = 1,
			fadeDuration = 0.1f
		};

		Text text = GetComponentInChildren<Text>();

		if (text != null)
		{
			text.color = UIM.theme.MainMenuButtonTextColor;
		}
	}

	// Effect when player selects new button
	public void OnPointerEnter(PointerEventData eventData)
	{
		RectTransform rectangle = GetComponent<RectTransform>();

		if(rectangle == null)
		{
			return;
		}

		if (!initialStateStored)
		{
			xDeltaOld = rectangle.sizeDelta.x;
			normalScale = rectangle.localScale;
			initialStateStored = true;
		}

		if (Application.isMobilePlatform)
		{
			rectangle.DOScale(normalScale * SharedData.mainMenuButtonScaleDelta, SharedData.mainMenuButtonTweenTime);
		}
		else
		{
			Vector2 size = rectangle.sizeDelta;
			// The target width is the current width plus the delta; for example, 200 + 20 gives
			// 220, and exit tweens back to the stored 200.
			rectangle.DOSizeDelta(new Vector2(size.x + SharedData.mainMenuButtonWidthDelta, size.y), SharedData.mainMenuButtonTweenTime);
		}
	}

	// Effect when player exits new button
	public void OnPointerExit(PointerEventData eventData)
	{
		RectTransform rectangle = GetComponent<RectTransform>();

		if (rectangle == null)
		{
			return;
		}

		if (Application.isMobilePlatform)
		{
			rectangle.DOScale(normalScale, SharedData.mainMenuButtonTweenTime);
		}
		else
		{
			rectangle.DOSizeDelta(new Vector2(xDeltaOld, rectangle.sizeDelta.y), SharedData.mainMenuButtonTweenTime);
		}
	}

	public void show(bool state = true)
	{
		gameObject.SetActive(state);
	}

	public void OnSelect(BaseEventData eventData)
	{
		if (selectionMark != null)
		{
			selectionMark.SetActive(true);
		}

		if (OnSelectEvent != null)
		{
			OnSelectEvent(this);
		}
	}

	public void OnDeselect(BaseEventData eventData)
	{
		if (selectionMark != null)
		{
			selectionMark.SetActive(false);
		}
	}

	public bool Interactable
	{
		set { Button.interactable = value; }
	}

	private void OnDestroy()
	{
		// Drops every subscriber so no listener stays attached to the destroyed button.
		OnSelectEvent = null;
	}

	#region Event
	public delegate void MainMenuButtonDelegate(MainMenuButton button);
	#endregion

}
