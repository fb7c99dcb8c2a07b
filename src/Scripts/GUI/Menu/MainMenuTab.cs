/*
 * Colours a tab button from the theme's tab colour, changing only the alpha for each button state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainMenuTab : MonoBehaviour
{
	[SerializeField] private Button button;

	// This allow to define only once the alpha value of each state
	private const float NormalAlpha = 0.5f;
	private const float HighlightedAlpha = 0.75f;
	private const float SelectedAlpha = 1f;
	private const float DisabledAlpha = 1f;
	private const float PressedAlpha = 1f;

	private void Awake()
	{
		Color baseColor = UIM.theme.MainMenuTabColor;

		// Normal is the faintest at 0.5 and hover is 0.75, while selected, pressed and disabled
		// all use full alpha, so a disabled tab gets the same tint as a selected one.
		button.colors = new ColorBlock()
		{
			normalColor = Colors.toAlphaColor(baseColor, NormalAlpha),
			highlightedColor = Colors.toAlphaColor(baseColor, HighlightedAlpha),
			pressedColor = Colors.toAlphaColor(baseColor, PressedAlpha),
			selectedColor = Colors.toAlphaColor(baseColor, SelectedAlpha),
			disabledColor = Colors.toAlphaColor(baseColor, DisabledAlpha),
			colorMultiplier = 1,
			fadeDuration = 0.1f
		};
	}
}
