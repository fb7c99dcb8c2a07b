/// <summary>
/// Phase scene that, once started, has the card GUI draw the scenario's per-turn number of normal
/// cards.
/// </summary>
public class GUIPhaseDrawCard : GUIScene
{
    public override void AwakeGui()
    {
        isPhaseScene = true;

        base.AwakeGui();
    }

    protected override void start()
    {
        base.start();

        GM.gameScene.guiCards.drawCards(GM.currentScenario.normalCardDrawnPerTurn);
    }
}
