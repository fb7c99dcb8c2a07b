/*
 * Fills one end-game loss row: the flag texture is loaded through the scenario graphics path and
 * the VP score goes into a localized format string, skipping missing references or empty paths.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameLossEntry : MonoBehaviour
{
    [SerializeField]
    private RawImage flag;
    [SerializeField]
    private Text vpScore;

    public void setFlag(string path)
    {
        if (flag != null && !string.IsNullOrEmpty(path))
        {
            flag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(path));
        }
    }

    public void setVPScore(int score)
    {
        if (vpScore != null)
        {
            vpScore.text = string.Format(L.str("EndGamePanel_VPScore"), score);
        }
    }
}
