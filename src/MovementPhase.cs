/*
 * Holds the shared logic of the player-steered movement phases. On reset it clears per-phase
 * state. Before the asynchronous computation it refreshes movement-point boosts for the side to
 * move, and after it Init decides whether the next-phase button shows. applyMapModification sets
 * the button's glow, collects the projectiles each playable region can launch and may swap the
 * button's click handler for a no-move alert, which endExecute replaces with the plain phase
 * advance. ComputeMovableUnits builds a stack of units free to move, and the order-result hooks
 * feed counters that displayErrorCodeStats logs as a summary.
 */
#region USINGS
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using System.Text;
#endregion

public abstract class MovementPhase : Phase
{
    #region MOVEMENT STATS FIELDS

    /// <summary>
    /// Counts failed orders per error code; its Sum is the total failure count used for the success
    /// percentage.
    /// </summary>
    protected readonly CountDictionary<string> errorCodesStats = new CountDictionary<string>();

    /// <summary>
    /// Derived on each read, so it always matches errorCodesStats.
    /// </summary>
    protected int failedOrdersCount => errorCodesStats.Sum;

    protected Player pCurrentPlayer;

    protected bool allOrdersExecuted = false;

    #endregion

    /// <summary>
    /// Incremented by onMoveSucceeded; resetImpl leaves it and errorCodesStats untouched.
    /// </summary>
    protected int succeededOrdersCount = 0;

    /// <summary>
    /// Set by applyMapModification; the AI arrow helpers do nothing while it is null.
    /// </summary>
    protected Map pMap = null;

    /// <summary>
    /// Units that are movable during this phase
    /// </summary>
    protected UnitStack MovableUnits = null;

    /// <summary>
    /// Created on first use in applyMapModification and filled from the playable regions; resetImpl
    /// only clears it, so the same instance is reused.
    /// </summary>
    protected UnitStack LaunchableProjectiles = null;

    /// <summary>
    /// Runs from Phase.reset, including during the base constructor; the null-conditional clears
    /// matter because both stacks are still null on that first call.
    /// </summary>
    public override void resetImpl(bool loading = false)
    {
        name = SharedData.phaseNames[type];
        showNextPhaseButton = false;
        allOrdersExecuted = false;
        pCurrentPlayer = null;
        MovableUnits?.clear();
        LaunchableProjectiles?.clear();
    }

    public override void EarlyInit(ScenarioController sController)
    {
        // Boosts are refreshed only for the current side and for this phase's domain.
        sController.Units.UpdateMpBoosts(GM.currentSide, ControllableMoveDomain);
    }

    public override bool Init(ScenarioController sController)
    {
        // A false base result (null controller or canExecute false) stops here and leaves
        // showNextPhaseButton as it was.
        if (!base.Init(sController))
            return false;

        // show next phase button if not in tutorial or all units have moved already
        showNextPhaseButton = !sController.Current.tutorial ||
            Util.isNullOrEmpty(MovableUnits) ||
            MovableUnits.All(u => u.HasMoved);

        return true;
    }

    public override bool applyMapModification(Map map)
    {
        // The base call shows or hides the button and returns false on a null map, in which case
        // pMap keeps its previous value.
        if (!base.applyMapModification(map))
            return false;

        pMap = map;

        //There are still some units left to move => display a warning
        if (!Util.isNullOrEmpty(MovableUnits) && MovableUnits.All(u => u.HasMoved))
            GSM.hud.nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonFullColor);
        else
        {
            GSM.hud.nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonPartialColor);
            // Only this branch swaps the click handler, so the player gets the no-move check;
            // endExecute restores startNextPhase.
            GSM.hud.nextPhaseButton.onClick = OnNextPhaseAlertNoMove;
        }

        LaunchableProjectiles ??= new UnitStack();

        foreach (RegionView view in map.regionViews)
        {
            if (view.region.playable)
            {
                // Each playable region reports the projectiles it can launch in this phase's
                // domain.
                var list = view.LaunchProjectiles(ControllableMoveDomain);
                LaunchableProjectiles.AddStack(list);
            }
        }

        return true;
    }

    #region EVENTS

    private void OnNextPhaseAlertNoMove()
    {
        // The alert appears only when no movable unit has moved and no launchable projectile has
        // moved either, or none exist; otherwise the phase passes on through onAutoPass.
        if (MovableUnits.All(u => !u.HasMoved))
            if (Util.isNullOrEmpty(LaunchableProjectiles) || LaunchableProjectiles.All(u => !u.HasMoved))
            {
                MonoSingleton<AlertManager>.Instance.alertNoMove(onContinueWithoutMovingConfirm, onContinueWithoutMovingCancel);
                return;
            }

        onAutoPass();
    }

    protected void onContinueWithoutMovingConfirm()
    {
        onAutoPass();
    }

    /// <summary>
    /// Has no effect, so dismissing the alert keeps the current phase running.
    /// </summary>
    protected void onContinueWithoutMovingCancel()
    {
    }

    /// <summary>
    /// Drag-end handler: ignores drops that are not unit anchors or hold no units; once every
    /// movable unit has moved it notifies the game scene, and in tutorials it reveals the button
    /// that Init may have hidden.
    /// </summary>
    protected void onManualMoveEnded(RegionAnchorView view, PointerEventData data)
    {
        if (view == null)
            return;

        RegionAnchorUnitView rauView = view as RegionAnchorUnitView;
        if (rauView == null || rauView.unitCount == 0)
            return;

        if (MovableUnits.All(u => u.HasMoved))
        { // trigger next phase (if all units have been moved)
            GM.gameScene.onAllUnitsMoved();
            if (GM.currentScenario.tutorial)
                GSM.hud.showNextPhaseButton(true);
        }
    }

    // execution stage : remove unused projectiles
    public override bool endExecute(Map map)
    {
        // The handler is restored before the base check, so it is reset even when a null map makes
        // endExecute return false.
        GSM.hud.nextPhaseButton.onClick = GM.phases.startNextPhase;

        if (!base.endExecute(map))
            return false;

        foreach (RegionView view in map.regionViews)
            if (view.region.playable)
                view.RemoveUnusedProjectiles();

        return true;
    }
    #endregion

    /// <summary>
    /// Only logs errors and changes no state. Land uses the region's own limit, air the scenario's
    /// per-region limit, both against the current side's stacking value; a land value of 7 with
    /// limit 6 logs (7/6).
    /// </summary>
    protected void CheckOverstacking()
    {
        foreach (Region r in GM.regions.toArray)
        {
            int stackLimit = r.GetStackingLimit;
            int totalStacking = r.stackingValueFor(GM.currentSide, DomainType.Land);
            if (totalStacking > stackLimit)
                Debug.LogError($"Stacking limit exceeded in region {r.name} ({totalStacking}/{stackLimit})");

            stackLimit = GM.currentScenario.RegionAirStackingLimit(r);
            totalStacking = r.stackingValueFor(GM.currentSide, DomainType.Air);
            if (totalStacking > stackLimit)
                Debug.LogError($"Air Stacking limit exceeded in region {r.name} ({totalStacking}/{stackLimit})");
        }
    }

    #region PROTECTED METHODS
    protected UnitStack ComputeMovableUnits(UnitStack units, ScenarioController sc)
    {
        UnitStack res = new UnitStack();

        // Null or empty units or a null controller give an empty stack; otherwise units are kept
        // only when on the map, on the current player's side and not fixed, and are then filtered
        // for battle.
        if (!Util.isNullOrEmpty(units) && sc != null)
        {
            res = units.withStatus(UnitStatusType.On_Map).withSide(sc.Players.current.nationSide).withoutFixed();
            res = withoutEngagedUnits(res, sc);
        }

        return res;
    }

    protected bool ProjectilesCanBeLaunched()
    {
        NationSide side = GM.currentSide;
        // True if any current-side unit that is on the map and not inside a host holds at least
        // one projectile for this domain.
        return GM.sc.Units.Any(u => side.contains(u.Nation) && u.PoolStatus == UnitStatusType.On_Map && !u.InsideHost && u.CountProjectiles(ControllableMoveDomain, true) > 0);
    }

    protected UnitStack withoutEngagedUnits(UnitStack units, ScenarioController sc)
    {
        if (units == null || sc == null)
            return new UnitStack();

        int count = units.count;
        // Reads the original stack while removing from a copy, so removals never shift the indices
        // being read; null and hidden units are not tested and stay in the result.
        UnitStack res = new UnitStack(units);
        for (int i = 0; i < count; i++)
        {
            Unit u = units[i];
            if (u == null || u.Hidden) continue;

            //Remove engaged units
            RegionView rv = sc.Regions.viewForRegion(sc.Regions.withStack(new UnitStack(u)));
            if (rv != null && rv.isInBattle)
                res.remove(u);
        }
        return res;
    }

    protected void showAIOrderArrow(StackPath order)
    {
        // No arrow is shown when the map has fog of war or either reference is null.
        if (pMap == null || order == null || pMap.hasFOW) return;

        pMap.showAIArrow(order);
    }

    protected void hideAIOrderArrow()
    {
        if (pMap != null)
            pMap.hideAIArrow();
    }

    protected void onErrorCodeEncountered(string errorCode)
    {
        // The code "0000" is not counted, so it never adds to failedOrdersCount.
        if (errorCode == "0000")
            return;

        errorCodesStats.Increment(errorCode);
    }

    protected void onMoveSucceeded()
    {
        succeededOrdersCount++;
    }

    protected void displayErrorCodeStats()
    {
        // With no recorded error code the percentage is skipped, which also avoids dividing by
        // zero when nothing succeeded.
        if (errorCodesStats.Count == 0)
        {
            Debug.Log($"MovePhase {ControllableMoveDomain}: {succeededOrdersCount} moves succeeded. 0 error.");
            return;
        }

        StringBuilder errorCodeDisplay = new StringBuilder();
        foreach (var kvp in errorCodesStats)
            errorCodeDisplay.AppendLine($"{kvp.Key}: {kvp.Value}");

        // The cast truncates: 2 successes and 1 failure give 2/3 × 100 = 66.67, logged as 66.
        int successPercent = (int)(((float)succeededOrdersCount / (succeededOrdersCount + failedOrdersCount)) * 100f);
        Debug.Log($"MovePhase {ControllableMoveDomain}: {succeededOrdersCount} moves succeeded ({successPercent})%. {failedOrdersCount} errors.\n{errorCodeDisplay}");
    }
    #endregion
}
