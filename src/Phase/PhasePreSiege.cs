/*
 * Lists the sieges the current player's side can still run this turn and leads into the siege
 * phase. siegeList is shared by canExecute and the computer branch of execute, so both see the
 * same filter. A computer cancels the init scene, picks a random siege region and overrides the
 * next phase to Siege, while a human gets the scene with map input off until endExecute(Map).
 */
using System.Collections.Generic;
public class PhasePreSiege : Phase
{
    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + base.GetType();
        showNextPhaseButton = false;
        type = GamePhaseType.PreSiege;
        name = SharedData.phaseNames[type];
        showTitle = false;
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController))
        {
            return false;
        }

        return !ListUtil.isNullOrEmpty(siegeList(sController));
    }

    public override bool execute(ScenarioController sController)
    {
        if (!base.execute(sController))
            return false;


        if (sController.Players.current.isComputer)
        {
            //AI computer:

            cancelInitScene = true;
            GM.phases.overrideNextPhase = GamePhaseType.Siege;

            var sRegions = siegeList(sController);
            GM.regions.lastSiegeRegion = sRegions[SystemUtil.randomRange(0, sRegions.Count - 1)];

            return false;
        }


        cancelInitScene = false;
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

    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map))
        {
            return false;
        }

        map.setUserInteractions();

        return true;
    }

    public static List<Region> siegeList(ScenarioController sController)
    {
        NationSide nationSide = sController.Players.current.nationSide;
        var sRegions = sController.Regions.siegeList(nationSide);
        if (ListUtil.isNullOrEmpty(sRegions))
        {
            // Null rather than an empty list when the regions report no siege.
            return null;
        }

        // Walks backwards so RemoveAt does not shift entries not yet checked; a region drops out
        // once this turn already has a siege statistic for it and the current player.
        for (int i = sRegions.Count - 1; i >= 0; i--)
        {
            if (StatisticManager.Instance.statisticSiege(sController.CurrentTurn, sController.Players.current, sRegions[i]) != null)
            {
                sRegions.RemoveAt(i);
            }
        }

        return sRegions;
    }
}
