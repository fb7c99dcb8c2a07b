/*
 * Shows the theme's application name in bold, followed by BuildInfo.dateVers, on the credits
 * label, and closes by popping the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameCredits : MonoBehaviour
{
    public Text gameVersion;

    void Start()
    {
        if (gameVersion != null)
        {
            gameVersion.text = string.Format("<b>{0}</b> {1}",UIM.theme.applicationName, BuildInfo.dateVers);
        }
    }

    public void close()
    {
        MonoSingleton<GlobalManager>.Instance.sceneLoader.popScene();
    }
}
