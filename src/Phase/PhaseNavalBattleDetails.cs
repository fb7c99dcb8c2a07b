/*
 * Shows the current player's naval battles from this turn as a detail phase. canExecute loads
 * those battles from the turn statistics and skips the phase when there are none. Map input is
 * switched off while the phase is shown and restored in endExecute(Map), which also folds sea unit
 * stacks back into their region anchors.
 */
using System.Collections.Generic;
public class PhaseNavalBattleDetails : Phase
{
    protected List<StatisticBattle> pBattles { get; set; }
    protected DomainType pDomain = DomainType.Sea;

    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + base.GetType();
        showNextPhaseButton = false;
        type = GamePhaseType.BattleNavalDetails;
        name = SharedData.phaseNames[type];
        showTitle = false;
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController))
        {
            return false;
        }

        // Filled here so the phase runs only when sea battle statistics exist for this turn and
        // the current player; the list is cleared again in endExecute(ScenarioController).
        pBattles = StatisticManager.Instance.statisticBattle(GM.sc.CurrentTurn, GM.currentPlayer, pDomain);
        if (ListUtil.isNullOrEmpty(pBattles))
        {
            return false;
        }

        return true;
    }

    public override bool applyMapModification(Map map)
    {
        if (!base.applyMapModification(map))
        {
            return false;
        }

        map.setUserInteractions(false);

        return true;
    }

    public override bool endExecute(ScenarioController sController)
    {
        if (!base.endExecute(sController))
        {
            return false;
        }

        if (pBattles != null)
        {
            pBattles.Clear();
        }

        return true;
    }

    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map))
        {
            return false;
        }

        map.setUserInteractions();

        // The camera is reset only on a computer player's turn.
        if (GM.currentPlayer.isComputer)
        {
            map.resetCamera();
        }

        List<RegionView> regionViews = map.regionViews;
        int index0 = regionViews?.Count ?? 0;
        RegionView regionView = null;

        for (int index = 0; index < index0; index++)
        {
            regionView = regionViews[index];
            // Views without a region are skipped before their anchors are hidden, merged and
            // redrawn.
            if (regionView == null || regionView.region == null)
            {
                continue;
            }

            regionView.hideAnchorsOut();
            regionView.mergeAnchorUnitStacks(pDomain);
            regionView.updateUnitAnchorsView();
        }

        return true;
    }
}
