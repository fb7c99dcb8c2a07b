/*
 * Shows a scenario's loading image and label, then starts a new or saved game. launchGame runs
 * init, shows the menu, launches the game, then sets the loading cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using PELSARAEngine;

public class LoadingScreen : PELVABEXMenu
{
    public RawImage loadingScreen;

    public Text loadingText;

    public void init(ScenarioModel s)
    {
        // With no image component or no scenario, nothing changes, not even the label text.
        if(loadingScreen == null || s == null)
        {
            return;
        }

        // The black tint stays when no texture loads, so a missing image gives a plain black
        // screen.
        loadingScreen.color = Color.black;
        loadingScreen.texture = AssetManager.Instance.loadTexture(s.pathToScenarioGraphx(s.loadingScreen), false, true, false, true);

        if(loadingScreen.texture != null)
        {
            loadingScreen.color = Color.white;
        }

        if(loadingText != null)
        {
            loadingText.text = L.str("LoadingScreen_Label");
        }
    }

    public void setLoadLabel( string label)
    {
        if(loadingText != null)
        {
            loadingText.text = label;
        }
    }

    public void launchGame(ScenarioModel s, bool isNew = true)
    {
        init(s);

        show();

        if(isNew)
        {
            GlobalManager.Instance.launchNewGame();
        }
        else
        {
            GlobalManager.Instance.launchSavedGame(s);
        }

        IM.setMouseCursor(CursorType.Loading);
    }
}
