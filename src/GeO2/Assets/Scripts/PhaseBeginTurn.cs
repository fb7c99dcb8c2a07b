/// <summary>
/// Opens each turn. applyMapModification locks user input and refreshes region anchors and
/// stacking. execute clears per-turn battle data, updates sieges, blockades and supply, and takes
/// projectile units off the current side's anchors. endExecute unlocks input again, so input stays
/// off while execute runs.
/// </summary>
public class PhaseBeginTurn : Phase
{
    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + GetType();
        showNextPhaseButton = false;
        type = GamePhaseType.BeginTurn;
        name = SharedData.phaseNames[type];
        showTitle = false;
    }

    public override bool applyMapModification(Map map)
    {
        if (!base.applyMapModification(map)) return false;

        map.setUserInteractions(false);
        map.updateRegionsAnchors();

        map.updateStackingInfo();

        // The camera is reset for a computer player on every turn except the opening one, meaning
        // turn firstTurn when that player is first in order.
        if (GM.currentPlayer.isComputer &&
            (GM.currentScenario.currentTurn > GM.currentScenario.firstTurn || !GM.players.currentIsFirst()))
        {
            // Move the camera away from the previous computer position, just for visual appealing reason
            map.resetCamera();
        }

        return true;
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController)) return false;

        return true;
    }

    public override bool execute(ScenarioController sController)
    {
        if (!base.execute(sController)) return false;

        // Only when the first player starts the first turn, statistics are recorded for firstTurn
        // - 1 (firstTurn 1 records turn 0), giving a baseline before any play.
        if (sController.CurrentTurn == sController.Current.firstTurn &&
            GM.currentPlayer == sController.Players.first)
            MonoSingleton<StatisticManager>.Instance.addStatisticsEndTurn(sController, sController.Current.firstTurn - 1);

        sController.Regions.ResetBattleData();
        PhaseSiege.UpdateSiegesAndBlockades();

        // The cast yields null for any other phase type, so supply is refreshed only when a supply
        // phase exists and is active.
        PhaseSupply supplyPhase = sController.Phases.getPhase(GamePhaseType.Supply) as PhaseSupply;
        if (supplyPhase != null && supplyPhase.isActive(sController))
        {
            supplyPhase.updateSupplyState(sController, false, true);
        }

        RemoveProjectiles(sController);

        return true;
    }

    /// <summary>
    /// Walks every region's anchors allied to the current side. The stack built from the
    /// IsProjectile predicate is removed from the anchor, the anchor's view is refreshed when the
    /// region has one, and those units are reset through GM.units. Anchors with no stack or an
    /// empty projectile stack are skipped.
    /// </summary>
    private static void RemoveProjectiles(ScenarioController sController)
    {
        // Remove missiles
        int count2 = sController.Regions.count;
        for (int i = 0; i < count2; i++)
        {
            System.Collections.Generic.List<RegionAnchorUnit> list = sController.Regions[i].anchors.anchorUnitsAllied(GM.currentSide);
            if (ListUtil.isNotEmpty(list))
            {
                for (int j = 0; j < list.Count; j++)
                {
                    RegionAnchorUnit regionAnchorUnit = list[j];
                    UnitStack toStack = regionAnchorUnit.toStack;
                    if (Util.isNullOrEmpty(toStack))
                        continue;

                    UnitStack stackWithoutProjectiles = toStack.NewStackWith((Unit u) => u.IsProjectile);
                    if (Util.isNullOrEmpty(stackWithoutProjectiles))
                        continue;

                    regionAnchorUnit.removeStack(stackWithoutProjectiles);
                    RegionView viewForRegion = GM.gameScene.map.viewFor(sController.Regions[i]);
                    RegionAnchorUnitView regionAnchorUnitView = (viewForRegion == null) ? null : viewForRegion.unitViewFor(regionAnchorUnit);
                    if (regionAnchorUnitView != null)
                        regionAnchorUnitView.UpdateView();

                    GM.units.ResetUnits(stackWithoutProjectiles);
                }
            }
        }
    }

    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map)) return false;

        // Pairs with setUserInteractions(false) in applyMapModification; if base.endExecute fails,
        // input stays locked.
        map.setUserInteractions(true);

        return true;
    }
}
