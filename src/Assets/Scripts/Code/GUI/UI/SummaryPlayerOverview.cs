/*
 * One player row of the summary overview. init shows the nation flag and the victory point and
 * treasury icons, the preformatted victory point, treasury and region strings, and optional
 * tooltips for the flag and regions. GUISummaryOverview builds these strings and calls init once
 * per row.
 */
using UnityEngine.UI;

public class SummaryPlayerOverview : UnityEngine.MonoBehaviour
{
    // Flag and color of the player
    public RawImage playerFlag;
    public RawImage vpIcon;
    public RawImage treasuryIcon;

    // Victory points information
    public Text vpText;

    // Gold information
    public Text treasuryText;

    // How many regions belongs to our nation
    public Text regionText;

    public TooltipComponent flagTT;
    public TooltipComponent regionsTT;

    public void init(Player player, string vpStr, string treasuryStr, string regionsStr, string regionsTTStr)
    {
        // Any null argument makes init do nothing, leaving the row with its prefab contents.
        if (player == null || vpStr == null || treasuryStr == null || regionsStr == null || regionsTTStr == null)
            return;
        
        if (playerFlag != null)
        {
            // Each icon is hidden when its texture fails to load, instead of keeping its prefab
            // texture.
            string flagPath = GM.currentScenario.pathToScenarioGraphx(player.nationSide?.flag);
            UnityEngine.Texture2D flag = MonoSingleton<AssetManager>.Instance.loadTexture(flagPath);
            if (flag != null)
                playerFlag.texture = flag;

            playerFlag.gameObject.SetActive(flag != null);
        }

        if(flagTT != null)
        {
            flagTT.SetText(player.nationSide?.DisplayName);
        }

        if (vpIcon != null)
        {
            // The victory point icon comes from the scenario, while the treasury icon below comes
            // from the player's main nation.
            string flagPath = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconVP);
            UnityEngine.Texture2D flag = MonoSingleton<AssetManager>.Instance.loadTexture(flagPath);
            if (flag != null)
                vpIcon.texture = flag;

            vpIcon.gameObject.SetActive(flag != null);
        }

        if (treasuryIcon != null)
        {
            string flagPath = GM.currentScenario.pathToNationsGraphx(player.nationSide?.mainNation?.treasuryIcon);
            UnityEngine.Texture2D flag = MonoSingleton<AssetManager>.Instance.loadTexture(flagPath);
            if (flag != null)
                treasuryIcon.texture = flag;

            treasuryIcon.gameObject.SetActive(flag != null);
        }

        if (vpText != null)
        {
            vpText.text = vpStr;
        }

        if (treasuryText != null)
        {
            treasuryText.text = treasuryStr;
        }

        if (regionText != null)
        {
            regionText.text = regionsStr;
        }

        // An empty regions tooltip leaves the existing tooltip text as it was.
        if (regionsTT != null && regionsTTStr.isNotEmpty())
        {
            regionsTT.SetText(regionsTTStr);
        }
    }
}
