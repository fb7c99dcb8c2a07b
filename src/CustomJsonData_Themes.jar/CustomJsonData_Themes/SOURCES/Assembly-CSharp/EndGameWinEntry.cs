/*
 * Fills one end-of-game result entry with a nation flag, a formatted victory-point score and a
 * localized victory level. Each setter does nothing when its UI reference is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameWinEntry : MonoBehaviour
{
    [SerializeField]
    private RawImage flag;
    [SerializeField]
    private Text vpScore;
    [SerializeField]
    private Text victoryLevel;

    public void setFlag(string path)
    {
        if (flag != null)
        {
            // An empty path keeps whatever texture the flag already has.
            if (!string.IsNullOrEmpty(path))
                flag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(path));
        }
    }

    public void setVPScore(int score)
    {
        if (vpScore != null)
        {
            // The localized format string receives the score as argument 0.
            vpScore.text = string.Format(L.str("EndGamePanel_VPScore"), score);
        }
    }

    public void setVictoryLevel(string level)
    {
        if (victoryLevel != null)
        {
            victoryLevel.text = L.str(level);
        }
    }

    public void hideVictoryLevel()
    {
        if (victoryLevel != null)
        {
            // Blanks the text rather than hiding the object, so the entry keeps its layout.
            victoryLevel.text = "";
        }
    }
}
