/*
 * Refreshes the current player's treasury and victory point figures, animating a figure only when
 * its text changes. It then reloads the treasury icon from the player's main nation and the
 * victory point icon from the scenario.
 */
using UnityEngine;
using UnityEngine.UI;

using Sirenix.OdinInspector;

public class HUDBlockResources : MonoBehaviour
{
    public Text treasuryText;
    public Text victoryPointsText;

    public GUITextAnimation treasuryAnim;
    public GUITextAnimation vpAnim;

    public RawImage treasuryIcon;
    public RawImage victoryPointsIcon;

    public void update()
    {
        Player pl = GM.currentPlayer;

        if (pl == null)
            return;

        if (treasuryText != null)
        {
            string saveText = treasuryText.text;
            treasuryText.text = pl.treasury.ToString();

            // Example: treasury 120 becoming 150 changes the text and animates it; an unchanged
            // value does not animate.
            if (saveText != treasuryText.text && treasuryAnim != null)
                treasuryAnim.animate();
        }

        if (victoryPointsText != null)
        {
            string saveText = victoryPointsText.text;
            victoryPointsText.text = pl.victoryPoints.ToString();

            if (saveText != victoryPointsText.text && vpAnim != null)
                vpAnim.animate();
        }

        Nation nm = pl.nationSide.mainNation;

        // Without a main nation the texts are still updated and only the icons are skipped.
        if (nm == null)
            return;

        string path = string.Empty;

        if (treasuryIcon != null)
        {
            path = GM.currentScenario.pathToNationsGraphx(nm.treasuryIcon);
            treasuryIcon.texture = AM.loadTexture(path, false, true, false, true);
        }

        if (victoryPointsIcon != null)
        {
            path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconVP);
            victoryPointsIcon.texture = AM.loadTexture(path, false, true, false, true);
        }
    }
}
