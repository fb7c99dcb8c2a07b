/*
 * Turn-start banner. AwakeGui shows the turn number, the current player's nation name and flag,
 * and whether that player is human or computer. start schedules an automatic pass to the next
 * phase after 1.5 seconds. Moving on by hand cancels the pending pass.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIPhaseBeginTurn : GUIScene
{
    public Text turnCount;
    public Text nationName;
    public RawImage nationFlag;
    public Image playerTypeHuman;
    public Image playerTypeAI;

    public override void AwakeGui()
    {
        isPhaseScene = true;

        base.AwakeGui();

        if (turnCount != null && GM.sc != null)
        {
            turnCount.text = $"{L.str("General_Turn_Text")} {GM.sc.CurrentTurn}";
        }

        //get to play player nation
        if (GM.players == null || GM.currentPlayer == null)
            return;

        // Without players or a current player, the nation fields and next-phase button keep their
        // prefab state.
        NationSide currentPlayerSide = GM.currentPlayer.nationSide;

        if (playerTypeAI != null)
            playerTypeAI.gameObject.SetActive(GM.currentPlayer.isComputer);
        if (playerTypeHuman != null)
            playerTypeHuman.gameObject.SetActive(GM.currentPlayer.isHuman);

        if (nationName != null)
        {
            if (currentPlayerSide == null)
                nationName.text = string.Empty;
            else
                nationName.text = $"{L.str(currentPlayerSide.DisplayName)} {L.str("General_Playing_Text")}";
        }

        if (nationFlag != null && currentPlayerSide != null)
        {
            nationFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(currentPlayerSide.flag));
        }

        if (nextPhaseButton != null)
            nextPhaseButton.enable(true);
    }

    protected override void start()
    {
        base.start();
        //autoPass on 1.5s
        Invoke("autoPass", 1.5f);
    }

    public override void onNextPhase()
    {
        // Cancelling first means a manual advance is not followed by autoPass calling onNextPhase
        // again.
        CancelInvoke("autoPass");
        base.onNextPhase();
    }

    protected void autoPass()
    {
        onNextPhase();
    }

    public override void showWindow()
    {
        base.showWindow();
        GM.gameScene.map.setUserInteractions(false, true);
    }

    public override void hideWindow()
    {
        base.hideWindow();
        GM.gameScene.map.setUserInteractions(true, true);
    }
}
