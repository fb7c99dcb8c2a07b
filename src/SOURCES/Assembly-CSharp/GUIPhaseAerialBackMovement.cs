/*
 * Phase scene listing aerial back moves recorded by the current phase. AwakeGui takes the phase
 * and hides the window without animation. Start adds one entry per region in the phase's movement
 * summary and shows the window if there are any. With no entry root, phase or summary, it goes
 * straight to the next phase. showWindow and hideWindow turn map interaction off and on.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class GUIPhaseAerialBackMovement : GUIRegionListScene
{
    public RectTransform entryRoot;

    protected PhaseAerialBackMovement pPhase
    {
        get;
        set;
    }

    public override void AwakeGui()
    {
        isPhaseScene = true;

        base.AwakeGui();

        if (nextPhaseButton != null)
            nextPhaseButton.glow(true);

        // Region highlight parameters: looped six times in green at 0.1 alpha.
        pShowRegionFXParams = new VisualFXParams(0.75f);
        pShowRegionFXParams.loop = 6;
        pShowRegionFXParams.color = new Color(0, 1, 0, 0.1f);

        pPhase = (PhaseAerialBackMovement)GM.currentPhase;
        // Hidden without animation at startup; Start turns hide animation back on after building
        // the list.
        pAnimateHide = false;
        hideWindow();
    }

    protected void Start()
    {
        base.start();

        GSM.map.setUserInteractions(false, true);

        allBackMoveDone();

        pAnimateHide = true;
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

    protected AerialBackMovementEntry addEntry(RegionView region, UnitStack stack)
    {
        if (entryRoot == null)
            return null;

        AerialBackMovementEntry entry = AM.loadPrefab<AerialBackMovementEntry>(PathGameData.PrefabsAerialBackMovementEntry);
        if (entry == null)
            return null;

        entry.set(region, stack);
        entry.onClickRegion = onRegionViewEntryClicked;
        entry.transform.SetParent(entryRoot, false);

        return entry;
    }

    protected void allBackMoveDone()
    {
        if (entryRoot == null || pPhase == null)
        {
            onNextPhase();
            return;
        }

        Dictionary<RegionView, UnitStack> movementSummary = pPhase.movementSummary;
        if (movementSummary == null)
        {
            onNextPhase();
            return;
        }

        // Keys are copied into a list so each region can be indexed while looking up its stack.
        List<RegionView> keysList = new List<RegionView>(movementSummary.Keys);
        int rCount = keysList.Count;
        for (int i = 0; i < rCount; ++i)
        {
            addEntry(keysList[i], movementSummary[keysList[i]]);
        }

        // An empty summary leaves the window hidden, and here the phase is not advanced.
        if (rCount != 0)
            showWindow();
    }
}
