/*
 * Shows the game logo when an image loads from the theme data path, and otherwise shows the
 * application name as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuTitle : MonoBehaviour
{
	[SerializeField] private Text title;
	[SerializeField] private RawImage gameLogo;

	private void Awake()
	{
		loadGameLogo();

		// A successful load is the only place that sets enabled to true here. If loading fails,
		// the enabled state set in the scene decides, so a logo already enabled there still hides
		// the title.
		if (gameLogo.enabled)
		{
			title.enabled = false;
		}
		else
		{
			title.text = UIM.theme.applicationName;
		}
	}

	public void loadGameLogo()
	{
		string path = PathGameData.PathToGameLogo();

		// Load the game logo if one is defined
		if (TextUtil.isNotEmpty(path))
		{
			Texture2D image = AM.LoadTexture(path, false, true);

			if (image != null)
			{
				gameLogo.texture = image;
				gameLogo.enabled = true;

				AspectRatioFitter aspectRatio = gameLogo.GetComponent<AspectRatioFitter>();

				if (aspectRatio != null)
				{
					aspectRatio.aspectRatio = (float)image.width / (float)image.height;
				}
			}
		}
	}
}
