/*
 * Shows the siege results recorded for the current turn and player, so it runs only when
 * StatisticManager holds at least one siege statistic for them. While it is shown, map interaction
 * is turned off; afterwards it is turned back on, and the camera is reset for computer players.
 */
using UnityEngine;

public class PhaseSiegeDetails : Phase
{
    #region Properties
    protected System.Collections.Generic.List<StatisticSiege> pSieges { get; set; }
    #endregion

    #region Methods
    public PhaseSiegeDetails() {}

    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + GetType().ToString();
        showNextPhaseButton = false;
        type                = GamePhaseType.SiegeDetails;
        name                = SharedData.phaseNames[type];
        showTitle           = false;
        isAIPlayable        = true;
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController)){
            return false;
        }

        // These are the StatisticSiege entries that PhaseSiege.endExecute stores; the list is kept
        // for the phase's view to read.
        pSieges = MonoSingleton<StatisticManager>.Instance.statisticSiege(GM.sc.CurrentTurn, GM.currentPlayer);
        if (ListUtil.isNullOrEmpty(pSieges))
            return false;
        return true;
    }

    public override bool applyMapModification(Map map)
    {
        if (!base.applyMapModification(map)){
            return false;
        }
        // Player interaction with the map stays off until endExecute turns it back on.
        map.setUserInteractions(false, true);
        return true;
    }

    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map)){
            return false;
        }
        map.setUserInteractions(true, true);
        if (GM.currentPlayer.isComputer){
            map.resetCamera();
        }
        return true;
    }    
    #endregion
}
