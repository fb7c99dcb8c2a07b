/*
 * Fills one battle log entry view: a message text plus an optional status icon, dice result text
 * and dice icon. Each set overload writes the message and then shows or hides every other element
 * it controls, so no part set by an earlier call stays visible when the entry is set again. Icons
 * are loaded through the AssetManager singleton and are shown only when its hadError flag is false
 * right after the load. Every element is null-checked, so an entry prefab lacking any of them
 * still works.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleLog : MonoBehaviour
{
    //Exposed elements.
    public Text message;
    public Text diceResult;
    public RawImage statusIcon;
    public RawImage diceIcon;

    //Set this battle log entry with the specified message.
    public void set(string text)
    {
        if (message != null) message.text = text;
        // The message-only form hides all three extras, whatever an earlier call showed.
        if (diceResult != null) diceResult.gameObject.SetActive(false);
        if (statusIcon != null) statusIcon.gameObject.SetActive(false);
        if (diceIcon != null) diceIcon.gameObject.SetActive(false);
    }

    //Set this battle log entry with the specified message and status icon.
    public void set(string text, string statusIconPath)
    {
        if (message != null) message.text = text;
        if (statusIcon != null)
        {
            // An empty or null path hides the icon without calling the asset loader.
            if (string.IsNullOrEmpty(statusIconPath))
                statusIcon.gameObject.SetActive(false);
            else
            {
                statusIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(statusIconPath, false);
                // The icon becomes visible only if the load raised no error, so a bad path leaves
                // the entry with text alone.
                statusIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
        }
        if (diceResult != null) diceResult.gameObject.SetActive(false);
        if (diceIcon != null) diceIcon.gameObject.SetActive(false);
    }

    //Set this battle log entry with the specified message and status icon, as well as a dice result.
    public void set(string text, string statusIconPath, string diceResult, string diceIconPath)
    {
        if (message != null) message.text = text;
        if (statusIcon != null)
        {
            if (string.IsNullOrEmpty(statusIconPath))
                statusIcon.gameObject.SetActive(false);
            else
            {
                statusIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(statusIconPath, false);
                statusIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
        }
        // this.diceResult is the Text field; the bare diceResult is the string parameter that
        // shadows it.
        if (this.diceResult != null)
        {
            if (string.IsNullOrEmpty(diceResult))
                this.diceResult.gameObject.SetActive(false);
            else
            {
                this.diceResult.gameObject.SetActive(true);
                this.diceResult.text = diceResult;
            }
        }
        if (diceIcon != null)
        {
            // The die icon needs both a dice result and an icon path, e.g. an empty result with a
            // valid path still hides it, so a die never appears without a number beside it.
            if (string.IsNullOrEmpty(diceResult) || string.IsNullOrEmpty(diceIconPath))
                diceIcon.gameObject.SetActive(false);
            else
            {
                diceIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(diceIconPath, false);
                diceIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
        }
    }

    //Set this battle log entry with the specified message and a dice result.
    public void set(string text, string diceResult, string diceIconPath)
    {
        if (message != null) message.text = text;
        // This overload never shows a status icon.
        if (statusIcon != null) statusIcon.gameObject.SetActive(false);
        if (this.diceResult != null)
        {
            if (string.IsNullOrEmpty(diceResult))
                this.diceResult.gameObject.SetActive(false);
            else
            {
                this.diceResult.gameObject.SetActive(true);
                this.diceResult.text = diceResult;
            }
        }
        if (diceIcon != null)
        {
            if (string.IsNullOrEmpty(diceResult) || string.IsNullOrEmpty(diceIconPath))
                diceIcon.gameObject.SetActive(false);
            else
            {
                diceIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(diceIconPath, false);
                diceIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
        }
    }
}
