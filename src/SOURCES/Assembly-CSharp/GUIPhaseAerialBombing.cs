/*
 * Phase scene for aerial bombing. Start takes the current phase and asks it for the next bombed
 * region. Clicking a region fades the panel to its detail alpha and blinks the region with the
 * green effect. Showing the window blocks map interaction and hiding it restores interaction.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GUIPhaseAerialBombing : GUIRegionListScene
{
    public RectTransform entryRoot;

    protected PhaseAerialBombing pPhase;

    public override void AwakeGui()
    {
        isPhaseScene = true;

        base.AwakeGui();

        if (nextPhaseButton != null)
            nextPhaseButton.glow(true);

        pShowRegionFXParams = new VisualFXParams(0.75f);
        pShowRegionFXParams.loop = 5;
        pShowRegionFXParams.color = new Color(0, 1, 0, 0.1f);
    }

    protected void Start()
    {
        base.start();
        // pPhase is assigned in Start after base.start, so it is still null during AwakeGui.
        pPhase = (PhaseAerialBombing)GM.currentPhase;

        initBombing();
    }

    public override void showWindow()
    {
        base.showWindow();
        GSM.map.setUserInteractions(false, true);
    }

    public override void hideWindow()
    {
        base.hideWindow();
        GSM.map.setUserInteractions(true, true);
    }

    protected void onClickOnRegion(RegionView region)
    {
        // Without a CanvasGroup nothing happens, not even the region blink.
        if (pCg == null)
            return;

        pCg.DOFade(fadeAlphaDetails, fadeAlphaTimeDelay);

        VisualEffectsManager.applyFX(region.gameObject, VisualFXType.Blink_A, pShowRegionFXParams);
    }

    protected void initBombing()
    {
        if (pPhase == null)
        {
            return;
        }

        pPhase.nextBombedRegion();
    }
}
