/// <summary>
/// Gate phase shown before air battles: it runs only when the regions list at least one air battle
/// for the current player, and it blocks user interaction with the map from applyMapModification
/// until endExecute(Map) restores it. Its scene name is built from the shared prefix plus the type
/// name.
/// </summary>
public class PhasePreAerialBattle : Phase
{
    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + base.GetType();
        showNextPhaseButton = false;
        type = GamePhaseType.PreAerialBattle;
        name = SharedData.phaseNames[type];
        showTitle = false;
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController))
        {
            return false;
        }

        return !ListUtil.isNullOrEmpty(sController.Regions.battleList(DomainType.Air, sController.Players.current)) ? true : false;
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
