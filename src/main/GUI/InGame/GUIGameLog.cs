/*
 * Fills one row of the game log with the message text and its color, a background color and an
 * optional status icon. The two shorter overloads forward to the full one, using white text and
 * the shared default log background.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIGameLog : MonoBehaviour
{
	public Text message;
	public RawImage statusIcon;
	public Image background;
	
	
	public void set(string text, string statusIconPath = "")
	{
		set(text, Color.white, SharedData.gameLogBgColor, statusIconPath);
	}


	public void set(string text, Color fg, string statusIconPath = "")
	{
		set(text, fg, SharedData.gameLogBgColor, statusIconPath);
	}


	public void set(string text, Color fg, Color bg, string statusIconPath = "")
	{
		if (message != null)
        {
			message.text = text;
			message.color = fg;
        }

		if (statusIcon != null)
        {
			// An empty path hides the icon. Otherwise the texture is loaded, and the icon is shown
			// only if the asset manager reports no error for that load.
			if (string.IsNullOrEmpty(statusIconPath))
            {
				statusIcon.gameObject.SetActive(false);
            }
            else
            {
				statusIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(statusIconPath);
				statusIcon.gameObject.SetActive(MonoSingleton<AssetManager>.Instance.hadError ? false : true);
            }
		}

		if (background != null)
        {
			background.color = bg;
        }
	}
}
