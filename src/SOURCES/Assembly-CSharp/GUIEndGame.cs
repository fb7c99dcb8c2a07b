/*
 * End-of-game scene showing the scenario's loading-screen image as background and an indicator for
 * email matches where the current player is last. Returning to the main menu asks for
 * confirmation. In that email case, it first advances the phase and sends the save.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIEndGame : GUIScene
{
    [SerializeField]
    private RawImage background;
    [SerializeField]
    private GameObject pbemIndicator;

    public override void AwakeGui()
    {
        isPhaseScene = false;

        base.AwakeGui();

        //background
        if (background == null || GM.currentScenario == null)
            return;

        // Starts black and turns white only once the texture loads, so a missing image leaves a
        // black background rather than a plain white one.
        background.color = Color.black;
        background.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.loadingScreen));
        if (background.texture != null)
            background.color = Color.white;

        //pbem
        pbemIndicator.SetActive(GM.currentScenario.match.type == MatchType.Email && GM.sc.currentPlayerIsLast());
    }

    protected override void close()
    {
        // The game HUD is shown again before the base close runs.
        GM.gameScene.hud.show(true);

        base.close();
    }

    public void onShowMainMenu()
    {
        MonoSingleton<AlertManager>.Instance.alertConfirmReturnToMainMenu(onConfirmMainMenu, onCancelMainMenu);
    }

    public void onBackToGame()
    {
        close();
    }

    public void onConfirmMainMenu()
    {
        // Same email-match, last-player test as the indicator in AwakeGui decides whether the
        // phase is advanced and the save sent.
        if (GM.currentScenario.match.type == MatchType.Email && GM.sc.currentPlayerIsLast())
        {
            GM.phases.advanceToNextPhase();
            MonoSingleton<GlobalManager>.Instance.sendPBEMSave(true);
        }
        MonoSingleton<GlobalManager>.Instance.gameEndedEvent();
        MonoSingleton<GlobalManager>.Instance.backToMainMenu();
    }

    public void onCancelMainMenu()
    {

    }
}
