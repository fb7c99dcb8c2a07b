/*
 * Font settings for theming text: ThemedFont holds a legacy UI Font and ThemedTMPFont a TextMesh
 * Pro font asset, each with a style, a size and a size correction, while ThemeTextStyle names the
 * text roles.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public struct ThemedFont
{
    public Font font;

    public FontStyle style;

    public int size;

    public int sizeCorrection;
}
public struct ThemedTMPFont
{
    public TMP_FontAsset font;

    public FontStyles style;

    public int size;

    public int sizeCorrection;
}
public enum ThemeTextStyle
{
    MenuButton,
    Title1,
    LongContent,
    Standard,
    PhaseName,
    ItemDescription,
    ItemValue,
    Title2,
    Title3,
    InputField,
    StandardButton,
    /// <summary>
    /// Sits at 11 in the middle of the list; the default value is MenuButton, not NotInitialized.
    /// </summary>
    NotInitialized,
    Debug,
    CardTitle,
    CardDescription,
    Tooltip,
    ItemName,
    SalientValue,
    DiceValue,
    EventMessageTitle,
    EventMessageContent
}
