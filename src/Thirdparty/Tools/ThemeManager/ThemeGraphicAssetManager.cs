/// <summary>
/// Eight themed graphic assets: a border and a background for each of four UI elements.
/// </summary>
public enum ThemeGraphicAssetType
{
    PhaseWindowBorder,
    PhaseWindowBackground,
    InGameButtonBorder,
    InGameButtonBackground,
    MenuButtonBorder,
    MenuButtonBackground,
    ContextualWindowBackground,
    ContextualWindowBorder
}
