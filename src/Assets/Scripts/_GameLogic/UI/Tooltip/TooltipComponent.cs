using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Gives a UI element a tooltip: while the pointer is over it, the TooltipManager shows its text
/// (and, after a longer hover, its advanced text).
/// </summary>
public class TooltipComponent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	#region VARIABLES

	public string text = string.Empty;
	public string advancedText = string.Empty;

	/// <summary>Called just before the tooltip shows, so the owner can refresh the text.</summary>
	public CommonDelegates.VoidDelegate onTooltip;

	#endregion

	#region PROPERTIES

	public bool pointerIsInside { get; private set; }

	#endregion

	#region METHODS

	/// <summary>Sets the texts (null advanced text: none); a tooltip on screen follows the change.</summary>
	public void SetText(string text, string advancedText = null)
	{
		this.text = text ?? string.Empty;
		this.advancedText = advancedText ?? string.Empty;
		if (pointerIsInside)
		{
			MonoSingleton<TooltipManager>.Instance.onTextChanged(this.text, this.advancedText);
		}
	}

	public void show()
	{
		onTooltip?.Invoke();
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		TooltipManager manager = MonoSingleton<TooltipManager>.Instance;
		manager.onTextChanged(text, advancedText);
		manager.show(transform.position);
	}

	public void hide()
	{
		MonoSingleton<TooltipManager>.Instance.hide();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!enabled)
		{
			return;
		}
		pointerIsInside = true;
		show();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		pointerIsInside = false;
		hide();
	}

	private void OnDisable()
	{
		if (pointerIsInside)
		{
			pointerIsInside = false;
			hide();
		}
	}

	#endregion
}
