/*
 * Shows a delayed tooltip through Unity's Invoke. After tooltipWindow.showTimeDelay the basic text
 * appears, with "..." added when advanced text exists, and after a second delay the full text
 * replaces it. onTextChanged should run before the first delay ends, because the text is read only
 * when the window is shown. hide cancels both pending calls and clears the stored texts.
 */
using UnityEngine;

public class TooltipManager : MonoSingleton<TooltipManager> {
    public string text = string.Empty;
    public string advancedtext = string.Empty;
    public TooltipWindow tooltipWindow;

    public bool hasAdvancedText {
        get { return !TextUtil.isNullOrEmpty(advancedtext);}
    }

    public void show(Vector3 position) {

        if (tooltipWindow == null) {
            return;
        }

        // Invoke and CancelInvoke find the method by its name string, so renaming
        // showTooltipWindow or showAdvancedTooltipWindow requires updating these strings.
        Invoke("showTooltipWindow", tooltipWindow.showTimeDelay);
    }

    public void hide() {
        CancelInvoke("showTooltipWindow");
        CancelInvoke("showAdvancedTooltipWindow");
        hideTooltipWindow();
    }

    /// <summary>
    /// A null argument leaves the current text unchanged, so the two texts can be updated
    /// separately.
    /// </summary>
    public void onTextChanged(string text, string advancedText) {

        if (text != null) {
            this.text = text;
        }

        if (advancedText != null) {
            advancedtext = advancedText;
        }
    }

    protected void showTooltipWindow() {
        if (tooltipWindow == null)
            return;

        var displayed = text;

        if (hasAdvancedText) {
            displayed += "\n...";
        }

        tooltipWindow.show(displayed);

        if (hasAdvancedText) {
            // Scheduled only after the basic text is shown, so the two delays add up.
            Invoke("showAdvancedTooltipWindow", tooltipWindow.advancedShowTimeDelay);
        }
    }

    protected void showAdvancedTooltipWindow() {

        if (tooltipWindow == null)
            return;

        tooltipWindow.show(text + "\n\n" + advancedtext);
    }

    protected void hideTooltipWindow() {
        if (tooltipWindow == null)
            return;
        
        tooltipWindow.hide();

        text = string.Empty;
        advancedtext = string.Empty;
    }
}
