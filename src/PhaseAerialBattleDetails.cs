/*
 * Shows the current turn's air battles for the current player. canExecute fetches them from the
 * statistics manager and declines to run when there are none, applyMapModification turns map
 * interaction off, and the map endExecute turns it back on and resets the camera for computer
 * players. The controller endExecute clears the fetched battles.
 */
using System.Collections.Generic;

public class PhaseAerialBattleDetails : Phase
{
    protected List<StatisticBattle> pBattles { get; set; }

    #region constructors
    public PhaseAerialBattleDetails()
    {
    }
    #endregion

    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + GetType();
        showNextPhaseButton = false;
        type = GamePhaseType.BattleAerialDetails;
        name = SharedData.phaseNames[type];
        showTitle = false;
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController))
            return false;

        // canExecute also stores the battles, so it has to run before pBattles is used.
        pBattles = MonoSingleton<StatisticManager>.Instance.statisticBattle(GM.sc.CurrentTurn, GM.currentPlayer, DomainType.Air);
        if (ListUtil.isNullOrEmpty(pBattles))
            return false;

        return true;
    }

    public override bool applyMapModification(Map map)
    {
        if (!base.applyMapModification(map))
            return false;

        map.setUserInteractions(false);

        return true;
    }

    public override bool endExecute(ScenarioController sController)
    {
        if (!base.endExecute(sController))
            return false;

        if (pBattles != null)
            pBattles.Clear();

        return true;
    }

    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map))
            return false;

        map.setUserInteractions(true);

        if (GM.currentPlayer.isComputer) map.resetCamera();

        return true;
    }

}
