/*
 * Flies air units back to their origin after air movement. canExecute looks through every region's
 * air anchors for a stack that has to return, and applyMapModification launches the return moves.
 * Helicopters and other aircraft are split off and sent separately, live projectiles are returned
 * to the force pool, and each launched move adds to pBackMoveCount. The arrival callbacks count it
 * down and call onAutoPass at zero, while movementSummary gathers every moved stack by region
 * view. endExecute lifts the domain restrictions and refreshes each region view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PhaseAerialBackMovement : Phase
{
    /// <summary>
    /// Null until the first move is recorded; the first dictionary is kept as given and later ones
    /// are merged into it.
    /// </summary>
    public Dictionary<RegionView, UnitStack> movementSummary { get; protected set; }

    /// <summary>
    /// Return moves still under way; the phase passes on when it reaches zero.
    /// </summary>
    protected int pBackMoveCount { get; set; }

    public CommonDelegates.VoidDelegate onAllBackMoveDone { get; set; }

    #region constructors
    public PhaseAerialBackMovement()
    {
    }
    #endregion

    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + "PhaseAerialBackMovement";
        type = GamePhaseType.AerialBackMovement;
        name = SharedData.phaseNames[type];

        //disable NextPhase button
        showNextPhaseButton = false;
        movementSummary = null;
        pBackMoveCount = 0;
        onAllBackMoveDone = null;
        this.cancelInitScene = true;
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController))
            return false;

        List<RegionAnchorUnit> anchors = null;
        int regCount = sController.Regions.count;

        for (int r = 0; r < regCount; r++)
        {
            // Returns true at the first region with a qualifying air anchor for the current side,
            // so the phase is skipped only when no stack anywhere needs to return.
            anchors = sController.Regions[r].anchors.anchorsForMainMoveDomain(DomainType.Air, sController.Players.current.nationSide);
            if (!ListUtil.isNullOrEmpty(AnchorsWithReturningUnits(sController, anchors)))
                return true;
        }

        return false;
    }

    #region PROTECTED METHODS
    /// <summary>
    /// Returns a list with the anchors that contains a UnitStack with at least one OrderType MovetBase.
    /// </summary> 
    /// <param name="inAnchors"></param>     
    /// <returns></returns>
    private static List<RegionAnchorUnit> AnchorsWithReturningUnits(ScenarioController sc, List<RegionAnchorUnit> inAnchors)
    {
        // Drops null anchors, empty stacks, and stacks whose region is missing or in battle. Over
        // the current side's own land, a stack is also dropped when it has no unit returning to
        // base and no projectile; elsewhere every remaining non-empty stack qualifies.
        List<RegionAnchorUnit> anchors = new List<RegionAnchorUnit>();

        if (ListUtil.isNullOrEmpty(inAnchors))
            return anchors;

        for (int i = 0, length = inAnchors.Count; i < length; i++)
        {
            RegionAnchorUnit currentAnchor = inAnchors[i];

            if (currentAnchor == null)
                continue;

            UnitStack unitStack = currentAnchor.toStack;
            if (unitStack.count == 0)
                continue;

            Region region = sc.Regions.withStack(unitStack);
            if (region == null || region.isInBattle)
                continue;

            //SKIP if Planes (not Helicopter) are in home region land
            bool IsProjectile(Unit u) => u.IsProjectile;
            if (region.domain == DomainType.Land && region.nationSide == sc.Players.current.nationSide
                && unitStack.unitsReturningToBase.count <= 0 && !unitStack.Any(IsProjectile))
                    continue;

            anchors.Add(inAnchors[i]);
        }

        return anchors;
    }
    #endregion

    public override bool Init(ScenarioController sController)
    {
        if (!base.Init(sController))
            return false;

        pBackMoveCount = 0;

        return true;
    }

    #region execute methods
    /// <summary>    
    /// Return Flag that indicates if any moves have to be executed.   
    /// </summary>    
    public override bool applyMapModification(Map map)
    {
        bool anyProjectile = false;
        if (!base.applyMapModification(map))
            return false;

        // Show home-bound Air units, and prevent user from doing interactions
        map.setExclusiveAllowedMovingDomain(DomainType.Air, false);
        // Selection stays open in all three domains, while dragging and action buttons are limited
        // to air.
        map.setAllowedSelectionDomain(true, DomainType.Air);
        map.setAllowedSelectionDomain(true, DomainType.Land);
        map.setAllowedSelectionDomain(true, DomainType.Sea);
        map.setDragDomainUnitStackViewer(DomainType.Air);
        map.setShowActionButtonsDomain(DomainType.Air);

        // for each destination with unit heading there
        NationSide curSide = GM.currentPlayer.nationSide;

        //List of all destination anchors with their units
        List<RegionAnchorUnitView> returningAnchors = map.anchorsUnitViewWithMainMoveDomain(DomainType.Air)
            .Where(a => !a.isHosted).ToList();

        // With no unhosted air anchor the phase passes at once, and the loop below runs zero
        // times.
        if (ListUtil.isNullOrEmpty(returningAnchors))
            onAutoPass();

        //Sort : look for returning arrows.
        //If there is no return arrows available for this anchor, it means that
        //the it does not fulfills the requirements ( host is full, opponent unit, etc..)
        var sorted = from arrow in returningAnchors where arrow.HostAcceptsStack(DomainType.Air) select arrow;
        // Anchors whose host accepts air stacks come first and the rest follow in their original
        // order, so moves that can land are launched before the others.
        sorted = sorted.Concat(from arrow in returningAnchors where !arrow.HostAcceptsStack(DomainType.Air) select arrow);
        var sortedAnchors = sorted.ToList();

        int anchorsLength = sortedAnchors.Count;
        Region currentRegion;

        List<RegionState> movementEncounteredErrors = new List<RegionState>(MovementRules.MovementForbiddenStateArray);
        movementEncounteredErrors.AddRange(new List<RegionState>(MovementRules.MovementFailsStateArray));

        for (int i = 0; i < anchorsLength; i++)
        {
            RegionAnchorUnitView unitView = sortedAnchors[i];
            UnitStack unitsToOrigin = unitView.units;

            // Skips empty, dead or foreign stacks, then stacks whose region is still in battle.
            if (Util.isNullOrEmpty(unitsToOrigin) || unitsToOrigin.isDead() || !curSide.owns(unitsToOrigin))
                continue;

            currentRegion = GM.regions.withStack(unitsToOrigin);
            if (currentRegion?.isInBattle == true)
                continue;

            // Bombing is switched off before the stack is split and moved.
            unitsToOrigin.setBombing(false);

            //Split helicopters if any, move to reverse order
            {
                UnitStack heliStack;
                // Over own-side land only helicopters marked as returning to base go back;
                // anywhere else every helicopter in the stack returns.
                if (currentRegion != null && currentRegion.domain == DomainType.Land
                    && currentRegion.nationSide == curSide)
                    heliStack = unitsToOrigin.helicopters().unitsReturningToBase;
                else
                    heliStack = unitsToOrigin.helicopters();
                Dictionary<RegionView, UnitStack> moveOrigin = null;
                if (!Util.isNullOrEmpty(heliStack))
                {
                    // The forced-return modifier is removed from the returning helicopters, with
                    // force set, before they are split off.
                    heliStack.RemoveModifiers(ModificatorEffectType.ForceReturnToBase, true);
                    moveOrigin = unitView.Split(heliStack).MoveToOriginHelicopter(onReachOriginHelicopter);
                    if (!DictionaryUtil.isNullOrEmpty(moveOrigin))
                    {
                        // pBackMoveCount grows by the number of region views in the returned
                        // dictionary.
                        pBackMoveCount += moveOrigin.Count();
                        addToSummary(moveOrigin);
                    }
                }
            }

            //Move to reverse order != helicopter
            UnitStack unitsToOriginClone = unitsToOrigin.withoutHelicopters().unitsReturningToBase;
            // Other aircraft return only when marked as returning to base, wherever they are.
            if (unitsToOriginClone.count > 0)
            {
                var planesMoveOrigin = unitView.Split(unitsToOriginClone).MoveToOrigin(false, onReachOrigin);
                if (!DictionaryUtil.isNullOrEmpty(planesMoveOrigin))
                {
                    pBackMoveCount += planesMoveOrigin.Count();
                    addToSummary(planesMoveOrigin);
                }
            }

            //Remove projectile and put them back to pool
            UnitStack projectilesToDestroy = unitsToOrigin.NewStackWith(u => u.IsProjectile && !u.IsDead);
            foreach (Unit p in projectilesToDestroy)
            {
                anyProjectile = true;
                GM.units.SetUnitStatus(p, UnitStatusType.In_Force_Pool);
            }
            unitView.Remove(projectilesToDestroy);

            //reset stack # count if we remove any projectile
            if (!unitView.destroyed && unitView.unitCount > 0)
                unitView.RemoveDeadUnits();
        }

        // Runs once after all anchors, clearing scheduled loads and virtual stacking values for
        // the whole scenario.
        GM.sc.Units.ClearScheduledLoads();

        GM.sc.Structures.resetVirtualStackingValue();

        // Automatically pass to next phase when no back-move can be made
        if (pBackMoveCount == 0)
            onAutoPass();

        // True when a move was launched or a projectile was pooled; with two moves launched and
        // none finished, it is true and pBackMoveCount is 2.
        return pBackMoveCount > 0 | anyProjectile;
    }

    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map))
            return false;

        // Lifts the moving, drag and action-button domain limits set in applyMapModification.
        map.clearAllowedMovingDomain();
        map.setDragDomainUnitStackViewer(DomainType.None);
        map.setShowActionButtonsDomain(DomainType.None);

        // now we need to clean the map.
        List<RegionView> regionViews = map.regionViews;
        int length = regionViews == null ? 0 : regionViews.Count;
        RegionView currentRV = null;
        for (int i = 0; i < length; i++)
        {
            currentRV = regionViews[i];
            if (currentRV == null)
                continue;

            currentRV.clearState();

            //regionViews need to be completely updated after execution
            currentRV.hideAnchorsOut();
            currentRV.updateUnitAnchorsView();
        }

        return true;
    }

    public override bool endExecute(ScenarioController sController)
    {
        if (!base.endExecute(sController))
            return false;

        return true;
    }

    /// <summary>
    /// The first dictionary becomes the summary itself; later stacks for a known view are appended
    /// to its stack, and new views get a new stack built from the incoming one.
    /// </summary>
    protected void addToSummary(Dictionary<RegionView, UnitStack> moveOrigin)
    {
        if (moveOrigin == null)
            return;

        if (movementSummary == null)
        {
            movementSummary = moveOrigin;
            return;
        }

        List<RegionView> keys = new List<RegionView>(moveOrigin.Keys);
        for (int i = 0, length = keys.Count; i < length; i++)
        {
            if (movementSummary.ContainsKey(keys[i]))
                movementSummary[keys[i]].AddStack(moveOrigin[keys[i]]);
            else
                movementSummary[keys[i]] = new UnitStack(moveOrigin[keys[i]]);
        }
    }
    #endregion

    #region events

    /// <summary>
    /// Move points are reset whether or not the move succeeded, but only a successful arrival
    /// destroys the view and counts down; a failed move leaves pBackMoveCount unchanged, so it
    /// never triggers the pass.
    /// </summary>
    protected void onReachOrigin(RegionAnchorUnitView unitView, bool noMoveError)
    {
        unitView.units.resetMove();

        if (noMoveError)
        {
            unitView.DestroyView(true);
            if (--pBackMoveCount == 0)
                onAutoPass();
        }
    }

    /// <summary>
    /// Same as onReachOrigin, except the view is destroyed only when hosted, so a helicopter
    /// landing in the open keeps its view.
    /// </summary>
    protected void onReachOriginHelicopter(RegionAnchorUnitView unitView, bool noMoveError)
    {
        unitView.units.resetMove();

        if (noMoveError)
        {
            if (unitView.isHosted) unitView.DestroyView(true);
            if (--pBackMoveCount == 0)
                onAutoPass();
        }
    }
    #endregion
}
