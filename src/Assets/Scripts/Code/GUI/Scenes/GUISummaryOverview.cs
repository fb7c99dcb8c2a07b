/*
 * Fills the summary's overview panel with one SummaryPlayerOverview row per player. The current
 * player's row comes first. Each row shows victory points, treasury and region count, each with
 * this phase's change taken from pPhase, plus a tooltip listing the regions won and lost. The
 * panel also shows or hides the tension index block, depending on the scenario. initImpl builds
 * all of it, addSummaryPlayer places each row under playersRoot, and regionsTooltip builds each
 * player's won and lost text from pPhase.
 */
using System.Linq;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUISummaryOverview : GUISummaryComponent
{
    public RawImage tiIcon;
    public Text tiText;
    public GameObject tiGO;
    public TooltipComponent tiTT;

    public SummaryPlayerOverview playerOverviewPrefab;
    public Transform playersRoot;

    protected override void initImpl()
    {
        // Stops when the panel is already initialized or when the phase or row prefab is missing,
        // so rows are never built twice or from null data.
        if (pInitialized || pPhase == null || playerOverviewPrefab == null)
        {
            return;
        }

        // The current player's row is created before the loop so that it sits first under
        // playersRoot. The loop then skips that player so the row is not added twice.
        SummaryPlayerOverview spo = Instantiate(playerOverviewPrefab);
        spo.init(GM.currentPlayer, 
            valueVariationString(GM.currentPlayer.victoryPoints, pPhase.resourcesDelta[GM.currentPlayer].victoryPoints),
            valueVariationString(GM.currentPlayer.treasury, pPhase.resourcesDelta[GM.currentPlayer].gold),
            valueVariationString(GM.regions.countFor(GM.currentPlayer), pPhase.regionsDelta(GM.currentPlayer)),
            regionsTooltip(GM.currentPlayer));
        addSummaryPlayer(spo);

        int count = GM.players.count;
        for (int i = 0; i < count; i++)
        {
            Player player = GM.players[i];
            // Null slots in the player list are skipped as well.
            if (player == null || player == GM.currentPlayer)
                continue;
            
            spo = Instantiate(playerOverviewPrefab);
            spo.init(player,
                valueVariationString(player.victoryPoints, pPhase.resourcesDelta[player].victoryPoints),
                valueVariationString(player.treasury, pPhase.resourcesDelta[player].gold),
                valueVariationString(GM.regions.countFor(player), pPhase.regionsDelta(player)),
                regionsTooltip(player));
            addSummaryPlayer(spo);
        }

        // With the tension index on, the icon and the value with its phase change are filled in
        // and the block is shown. Otherwise the block is hidden.
        if (GM.currentScenario.usesTensionIndex)
        {
            if(tiIcon != null)
            {
                string tiPath = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.tensionIndexIcon);
                tiIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(tiPath);
            }
            if(tiText != null)
            {
                tiText.text = valueVariationString(GM.currentScenario.tensionIndex, pPhase.tensionDelta);
            }
            tiGO?.SetActive(true);
        }
        else
        {
            tiGO?.SetActive(false);
        }

        // The tooltip text is set even when the tension block is hidden.
        if (tiTT != null)
        {
            tiTT.SetText(string.Format(L.str("Tooltip_TI"), L.str(GM.currentScenario.tensionIndexName)));
        }
    }

    protected void addSummaryPlayer(SummaryPlayerOverview summaryPlayer)
    {
        // Without a root, the row stays unparented; it is not destroyed here.
        if (playersRoot == null || summaryPlayer == null)
            return;

        // Passing false keeps the row's local layout values instead of preserving its world
        // position.
        summaryPlayer.transform.SetParent(playersRoot, false);
    }

    protected string regionsTooltip(Player player)
    {
        if (player == null)
            return string.Empty;

        StringBuilder sb = new StringBuilder();
        RegionList regionList;
        Region region;

        List<string> strEntry = new List<string>();
        string aux;
        int count;

        // Won regions come first, in green with a plus sign, then lost ones in red with a minus
        // sign. Each group is sorted by its formatted string and null regions are dropped. For
        // example, winning B and A and losing C gives "+ A", "+ B", "- C", one per line.
        if (pPhase.wonRegions != null && 
            pPhase.wonRegions.ContainsKey(player))
        {
            regionList = pPhase.wonRegions[player];
            count = regionList.Count;
            strEntry = new List<string>();
            for (int i = 0; i < count; i++)
            {
                region = regionList[i];
                if (region == null)
                    continue;

                aux = string.Format("+ {0}", L.str(region.name));
                aux = aux.toColor(TextUtil.TextColorType.green);
                strEntry.Add(aux);
            }
            strEntry = strEntry.OrderBy(s => s).ToList();
            for (int i = 0; i < strEntry.Count; i++)
            {
                sb.AppendLine(strEntry[i]);
            }
        }

        if (pPhase.lostRegions != null &&
            pPhase.lostRegions.ContainsKey(player))
        {
            regionList = pPhase.lostRegions[player];
            count = regionList.Count;
            // The list is cleared rather than recreated, so entries from the won section never
            // carry over into the lost section.
            strEntry.Clear();
            for (int i = 0; i < count; i++)
            {
                region = regionList[i];
                if (region == null)
                    continue;

                aux = string.Format("- {0}", L.str(region.name));
                aux = aux.toColor(TextUtil.TextColorType.red);
                strEntry.Add(aux);
            }
            strEntry = strEntry.OrderBy(s => s).ToList();
            for (int i = 0; i < strEntry.Count; i++)
            {
                sb.AppendLine(strEntry[i]);
            }
        }

        // AppendLine leaves a line break after the last entry, and the string goes through
        // removeLastCharacters before it is returned. A player with no won or lost entries
        // produces an empty builder.
        return sb.ToString().removeLastCharacters();
    }
}
