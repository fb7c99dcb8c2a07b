/// <summary>
/// Gate phase before naval battles, run only when the regions list a sea battle for the current
/// player. A human gets the pre-battle list scene, with map interaction switched off until
/// endExecute(Map) restores it. A computer skips that scene: execute cancels it, picks one of the
/// listed sea battles at random as the last battle region and map focus, sets the next phase to
/// Battle and returns false.
/// </summary>
public class PhasePreNavalBattle : Phase
{
    public override void resetImpl(bool loading = false)
    {
        initSceneName = "SPelvabex_GUIPhasePreBattleList";
        showNextPhaseButton = false;
        type = GamePhaseType.PreNavalBattle;
        name = SharedData.phaseNames[type];
        showTitle = false;
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController))
        {
            return false;
        }

        return !ListUtil.isNullOrEmpty(sController.Regions.battleList(DomainType.Sea, sController.Players.current)) ? true : false;
    }

    public override bool execute(ScenarioController sController)
    {
        if (!base.execute(sController))
            return false;


        if (sController.Players.current.isComputer)
        {
            //AI computer:

            cancelInitScene = true;
            GM.phases.overrideNextPhase = GamePhaseType.Battle;

            var battleRegions = sController.Regions.battleList(DomainType.Sea, sController.Players.current);
            GM.regions.lastBattleRegion = battleRegions[SystemUtil.randomRange(0, battleRegions.Count - 1)];
            GSM.map.nextPhaseFocusRegion = GM.regions.lastBattleRegion;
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
}
