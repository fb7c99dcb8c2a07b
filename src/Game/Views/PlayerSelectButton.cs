using UnityEngine;
using UnityEngine.UI;

public class PlayerSelectButton : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before Awake runs, since Awake reads both its colors and its graphic.
    /// </summary>
    public Toggle toggle;

    private void Awake()
    {
        // Replaces the whole ColorBlock with theme colors; a multiplier of 1 leaves them unscaled.
        toggle.colors = new ColorBlock
        {
            normalColor = UIM.theme.PlayerSelToggleNormalColor,
            highlightedColor = UIM.theme.PlayerSelToggleHighlightedColor,
            pressedColor = UIM.theme.PlayerSelTogglePressedColor,
            selectedColor = UIM.theme.PlayerSelToggleSelectedColor,
            disabledColor = UIM.theme.PlayerSelToggleDisabledColor,
            colorMultiplier = 1,
            fadeDuration = 0.1f
        };
        // The check graphic uses the selected color.
        toggle.graphic.color = UIM.theme.PlayerSelToggleSelectedColor;
    }

    public void enable(bool state)
    {
        // When false, clicks are ignored and disabledColor shows.
        toggle.interactable = state;
    }
    
    public void select()
    {
        // Fires onValueChanged only if the toggle was off.
        toggle.isOn = true;
    }
}
