/*
 * Base class for popup context windows. Awake skins the background and border with theme sprites
 * from UIManager, subclasses fill their content in Init, and the owning handler drives visibility
 * through SetTransparent, FadeIn and FadeOut. FadeOut destroys the GameObject when its fade ends,
 * so a hidden window is not reused. Pointer click, enter and exit are re-raised as events, which
 * are cleared when the window is destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ContextInfoWindow : MonoBehaviour, 
IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	#region inspector properties fields
	[SerializeField] protected CanvasGroup canvasGroup;
	[SerializeField] protected Image background;
	[SerializeField] protected Image border;
	#endregion

	#region protected members
	/// <summary>
	/// Alpha applied by subclasses when tinting a background gradient with a side colour.
	/// </summary>
	protected const float bgndGradientAlpha = 0.92f;
	#endregion

	#region Unity callbacks
	void Awake()
	{
		Sprite sprite;
		
		// Each image is enabled only when the theme supplies a sprite for it; otherwise it is
		// hidden rather than drawn without one.
		if (background != null)
		{
			sprite = MonoSingleton<UIManager>.Instance.getGraphicAsset(ThemeGraphicAssetType.ContextualWindowBackground);
			if (sprite != null)
			{
				background.enabled = true;
				background.sprite = sprite;
			}
			else
			{
				background.enabled = false;
			}
		}

		if (border != null)
		{
			sprite = MonoSingleton<UIManager>.Instance.getGraphicAsset(ThemeGraphicAssetType.ContextualWindowBorder);
			if (sprite != null)
			{
				border.enabled = true;
				border.sprite = sprite;
			}
			else
			{
				border.enabled = false;
			}
		}
	}
	#endregion

	#region public methods
	public abstract void Init(object o);

	/// <summary>
	/// Makes the window invisible and stops it from taking input or blocking raycasts, so it can
	/// lay itself out for a frame before being placed and shown.
	/// </summary>
	public void SetTransparent()
	{
		if (canvasGroup != null)
		{
			canvasGroup.alpha = 0f;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
		}
	}

	public void FadeIn()
	{
		if (canvasGroup != null)
		{
			// Interactivity and raycast blocking switch on immediately, while the alpha tween is
			// still running.
			canvasGroup.DOFade(1f, SharedData.guiCommonFadeTime);
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}
	}

	public void FadeOut()
	{
		if (canvasGroup != null)
		{
			// Destruction is chained to the end of the fade; with no CanvasGroup assigned, neither
			// the fade nor the destroy happens.
			canvasGroup.DOFade(0f, SharedData.guiCommonFadeTime).OnComplete(Destroy);
		}
	}

	/// <summary>
	/// Used as the fade's completion callback; the call inside resolves to
	/// UnityEngine.Object.Destroy because it takes a GameObject argument.
	/// </summary>
	protected void Destroy()
	{
		Destroy(gameObject);
	}
	#endregion


	#region IPointerClickHandler implementation
	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnClickEvent != null) OnClickEvent();
	}
	#endregion

	#region IPointerEnterHandler implementation
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (OnPointerEnterEvent != null) OnPointerEnterEvent();
	}
	#endregion

	#region IPointerExitHandler implementation
	public void OnPointerExit(PointerEventData eventData)
	{
		if (OnPointerExitEvent != null) OnPointerExitEvent();
	}
	#endregion
	#region events
	public event CommonDelegates.VoidDelegate OnClickEvent;
	public event CommonDelegates.VoidDelegate OnPointerEnterEvent;
	public event CommonDelegates.VoidDelegate OnPointerExitEvent;
	#endregion

	private void OnDestroy()
	{
		OnClickEvent = null;
		OnPointerExitEvent = null;
		OnPointerEnterEvent = null;
	}
}
