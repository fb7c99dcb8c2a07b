using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds a single movement at a time: pStackMovement, movingView and the destination views are
/// instance fields that every planning, animation and resolution step reads and writes.
/// </summary>
public class MovementManager
{
    #region Types
    /// <summary>
    /// Per-domain hook used by CalculateMoveState. A calculator that returns RegionState.None
    /// defers to MovementRules.CalculateMoveState, so an override only needs to decide the cases it
    /// cares about.
    /// </summary>
    public delegate RegionState RegionStateMoveCalculator(Region destRegion, StackMovement stackMovement);
    #endregion

    #region Consts
    /// <summary>
    /// Returned by the EndPlanningMove overloads when the move was launched. Every failure path
    /// returns a short code instead: C-codes for the region overload, B-codes for the unit-view
    /// overload and D-codes for the structure overload.
    /// </summary>
    public const string NoMoveError = "0000";
    #endregion

    /// <summary>
    /// Set by StartPlanningMove and cleared when an EndPlanningMove overload accepts the move, or
    /// by Reset. The end-move overloads check it before resolving.
    /// </summary>
    public bool isBuildingMove { get; private set; }       // true if a path is being built
    /// <summary>
    /// True between UnitFocused on an allied view and StartPlanningMove or UnitFocusedCancel.
    /// EndPlanningMove(unitView) accepts either this or isBuildingMove.
    /// </summary>
    public bool isFocusingUnit { get; private set; }
    /// <summary>
    /// Derived from the current StackMovement, so it is null whenever no move is planned. Most
    /// resolution methods dereference it without a null check and therefore depend on a movement
    /// being active.
    /// </summary>
    public UnitStack movingStack { get { return pStackMovement?.Stack; } }
    public DomainType moveDomain { get; private set; }
    public RegionAnchorUnitView movingView { get; private set; } // the unit that moves
    /// <summary>
    /// When set, StartPlanningMove skips the in-battle and no-move-left checks, Add marks every
    /// region as a pass, and land start-region overruns, crushes during the move, interceptions and
    /// recon tests are skipped.
    /// </summary>
    public bool ForceMove;               // cheat to move ignoring move cost, connections and out of range
    /// <summary>
    /// Only takes effect together with ForceMove for planning. With both set, immobile units and
    /// units without move points are included in the moving stack and a stack with immobile units
    /// is not marked as failing.
    /// </summary>
    public bool ForceImmobileMove;       // cheat to move immobile units in group
    /// <summary>
    /// Reset sets this back to false, so callers must set it again for every move before
    /// StartPlanningMove if an arrow is wanted.
    /// </summary>
    public bool showPath { get; set; }       // shows a movment arrow when the movement is planned ?
    /// <summary>
    /// Also cleared by Reset. When false, Add still refreshes the message if the hovered region is
    /// already the last one in the path.
    /// </summary>
    public bool showMessage { get; set; }    // shows a message when the movement is planned ?
    /// <summary>
    /// Skips the overstacking test in EndPlanningMoveCommon for every move. The per-call
    /// localIgnoreStacking argument has the same effect for one call.
    /// </summary>
    public bool IgnoreStacking;          // ignore stacking constraints ?
    /// <summary>
    /// False from the start of an EndPlanningMove until Reset runs at the end or failure of the
    /// move. StartPlanningMove and the end-move overloads refuse to run while it is false.
    /// </summary>
    public bool stackAtRest { get; private set; }
    /// <summary>
    /// Called once per move with the current movingView: with false when planning fails or is
    /// cancelled, and with true when the move has finished or been stopped by air combat. Reset
    /// nulls it, so every caller copies it to a local before calling Reset.
    /// </summary>
    public CommonDelegates.UnitRegionViewBoolDelegate onEndMovement { get; set; }
    public RegionStateMoveCalculator StateCalculatorLandOverride;
    public RegionStateMoveCalculator StateCalculatorSeaOverride;
    public RegionStateMoveCalculator StateCalculatorAirOverride;

    /// <summary>
    /// Set during planning by UpdateDestinationAnchors and overwritten by the EndPlanningMove
    /// overloads. A non-null value steers UpdateEnd*MovementState towards Fusion, BattleAndFusion
    /// or LoadInUnit.
    /// </summary>
    private RegionAnchorUnitView pDestinationUnitView;                  // the potential destination's host
    /// <summary>
    /// When non-null at the end of planning, the end state becomes LoadInStructure and
    /// UpdateCamouflage unhides the moving stack.
    /// </summary>
    private RegionAnchorStructureView pDestinationStructureView;                // the potential destination's host
    /// <summary>
    /// Holds the ordered path plus the moving stack. It is created by StartPlanningMove and cleared
    /// by Reset, after which movingStack returns null.
    /// </summary>
    private StackMovement pStackMovement;                               // current movement
    /// <summary>
    /// Written by AAInterception and Dogfight, then read by their termination callbacks to build
    /// the result messages. Reset does not clear it.
    /// </summary>
    private StatisticBattle pLastBattleStats;                   // statitics of the last battle
    /// <summary>
    /// Advanced by the Move* methods before each animation step starts. When the step's callback
    /// fires it is therefore the region just reached, and pStackMovement.Next of it gives the
    /// following step.
    /// </summary>
    private Region pLastOccupiedRegion;                                 // last occupied region during movement
    /// <summary>
    /// Looked up on every access, so it always follows the current pLastOccupiedRegion.
    /// </summary>
    private RegionView pLastOccupiedRegionView { get { return GM.regions.viewForRegion(pLastOccupiedRegion); } }
    private Arrow pMovementArrow = null;                                // the arrow pointing the path
    /// <summary>
    /// Set when anti-aircraft fire and a successful interceptor test happen in the same region.
    /// AAInterceptionTerminated then chains into Dogfight instead of continuing the move.
    /// </summary>
    private bool paAandDogfight;
    /// <summary>
    /// Defender when enemy interceptors passed the test against the moving stack, Attacker when the
    /// moving stack's own interceptors passed it, None otherwise. Dogfight picks its two sides from
    /// this value.
    /// </summary>
    private BattleRole pInterceptor;
    /// <summary>
    /// Rebuilt for each region entered by OnMoveAirUnitEnterNewRegion. It holds only the enemy
    /// stacks whose interception test succeeded and is used as the defender side when pInterceptor
    /// is Defender.
    /// </summary>
    private UnitStackList pDefenseInterceptorStacks;
    /// <summary>
    /// Views pulled out of structures and transports so they can take part in a dogfight.
    /// DogfightTerminated hides them again and clears the list.
    /// </summary>
    private List<RegionAnchorUnitView> dogfightStackViews;

    /// <summary>
    /// One round-type instance is shared by every anti-aircraft fight and dogfight; resetExecutions
    /// is called before each new quick battle.
    /// </summary>
    private readonly BattleRoundType airRoundType;

    /// <summary>
    /// Needs GM to be initialised, because the air round type is built from GM.units. Reset and
    /// ResetSelection run while movingView is still null, so here they only set the default flags.
    /// </summary>
    public MovementManager()
    {
        stackAtRest = true;
        Reset();
        ResetSelection();

        airRoundType = BattleRoundType.NewAirBattleRoundType(GM.units);
    }

    /// <summary>
    /// The view's whole stack, including units that stay behind; movingStack holds only the units
    /// that actually move.
    /// </summary>
    public UnitStack unit { get { return (movingView == null) ? null : movingView.units; } }
    /// <summary>
    /// Lets Add ignore repeated calls for the same hovered region view. Reset clears it, so after a
    /// reset the next Add always runs.
    /// </summary>
    public RegionView lastAddCandidate { get; private set; }

    /// <summary>
    /// Null when no movement is active.
    /// </summary>
    public Region lastAddedRegion { get { return pStackMovement?.lastRegion; } }

    /// <summary>
    /// Reads false and ignores writes when no movement is active, so setting it before
    /// StartPlanningMove has no effect.
    /// </summary>
    public bool noMoveCost
    {
        get { return pStackMovement != null ? pStackMovement.NoMoveCost : false; }
        set
        {
            if (pStackMovement != null)
                pStackMovement.NoMoveCost = value;
        }
    }

    /// <summary>
    /// True only for a move that leaves the current region while the view keeps more units than are
    /// moving. For example, a view with 5 units of which 3 are mobile gives 3 &lt; 5, so
    /// ShowSelectStateMessage puts the immobile-units warning before the state message.
    /// </summary>
    private bool unitsWillBeLeftBehind
    {
        get
        {
            // Compares the moving count against the view's full stack converted to int through the
            // explicit cast.
            if (!movingStack.isNullOrEmpty() && movingView != null && pStackMovement != null && !pStackMovement.moveInsideCurrentRegion)
                return movingStack.count < (int)movingView.stacks.ToUnitStack();
            return false;
        }
    }

    /// <summary>
    /// Flag-style value chosen by UpdateEndMovementState at the end of planning. It may be changed
    /// later by EndPlanningMove(unitView), ReconTest or OnLastRegionReachedAfterAerialEvent, and it
    /// is consumed in OnLastRegionReached.
    /// </summary>
    private EndMovementStateType pEndMovementState;

    /// <summary>
    /// Returns false when no movement exists; otherwise returns the result of StackMovement.Trim.
    /// The caller reads LastRegionIsValid before trimming.
    /// </summary>
    private bool TrimStackMovement()
    {
        if (pStackMovement != null)
        { return pStackMovement.Trim(); }

        return false;
    }

    /// <summary>
    /// Switching to a different view first deselects the previous one if it was selected, then
    /// lifts the new view to depth 0.5; UnitFocusedCancel and Reset put it back at the shared
    /// anchor depth. For a non-allied view the view is still remembered, but no focus or planning
    /// state changes.
    /// </summary>
    public void UnitFocused(RegionAnchorUnitView unitView, DomainType domain, bool isAllied = true, GamePhaseType phaseType = GamePhaseType.None)
    {
        if (movingView == null || unitView != movingView)
        {
            if (lastSelectedUnitSelected && movingView != null)
            {
                movingView.setSelected(false);
            }

            movingView = unitView;
            movingView.mapPosition.Set(movingView.mapPosition.x, movingView.mapPosition.y, 0.5f);
        }

        // On prend l'unité en mvt si appartient au joueur actuel
        if (isAllied)
        {
            // Focusing clears any planning flag and marks the stack as at rest, so
            // StartPlanningMove can run next with this domain.
            isFocusingUnit = true;
            isBuildingMove = false;
            moveDomain = domain;
            stackAtRest = true;
        }
    }

    /// <summary>
    /// Keeps movingView as the current view and only drops the focus flag and the raised depth.
    /// </summary>
    public void UnitFocusedCancel()
    {
        isFocusingUnit = false;

        if (movingView != null)
        {
            movingView.mapPosition.Set(movingView.mapPosition.x, movingView.mapPosition.y, SharedData.regionAnchorUnitViewDepthLevel);
        }
    }

    /// <summary>
    /// False when no movement is active.
    /// </summary>
    public bool Contains(Region region)
    {
        return (pStackMovement != null) && pStackMovement.Contains(region);
    }

    /// <summary>
    /// Passes showMessage as false. This overload uses the current movingView as the mover.
    /// </summary>
    private bool MovingStackCanInteractWith(RegionAnchorUnitView anchor, RegionState destState)
    {
        return AllowedInteraction(anchor, destState, false) != AnchorInteractionType.None;
    }

    /// <summary>
    /// Instance shortcut that uses the current movingView as the moving anchor.
    /// </summary>
    public AnchorInteractionType AllowedInteraction(RegionAnchorUnitView anchorDest, RegionState destState, bool showMessage = true)
    {
        return AllowedInteraction(movingView, anchorDest, destState, showMessage);
    }

    /// <summary>
    /// Dropping a stack on its own anchor is never an interaction. Otherwise the view's units and
    /// region are checked by the static overload.
    /// </summary>
    public static AnchorInteractionType AllowedInteraction(RegionAnchorUnitView anchorMoving, RegionAnchorUnitView anchorDest, RegionState destState, bool showMessage = true)
    {
        if (anchorMoving == anchorDest)
            return AnchorInteractionType.None;
        return AllowedInteraction(anchorMoving.units, anchorMoving.region, anchorDest, destState, showMessage);
    }

    /// <summary>
    /// Decides what dropping stackMoving on anchorDest would do. Checks run in this order:
    /// structure access closed to the mover's side, then ownership of the destination, then Load
    /// when the move domains differ and the destination can carry the stack, then Fusion when the
    /// domains match and the host or stacking rules allow it. Any null input gives None.
    /// </summary>
    public static AnchorInteractionType AllowedInteraction(UnitStack stackMoving, Region regionFrom, RegionAnchorUnitView anchorDest, RegionState destState, bool showMessage = true)
    {
        if (stackMoving == null || regionFrom == null || anchorDest == null)
            return AnchorInteractionType.None;

        // The mover's side, used both for the closed-access modifiers and for the ownership test.
        var nsOwner = GM.nationSides.sideFor(stackMoving);
        // StructureCloseAccess modifiers list in refIds the sides that are shut out. The first
        // modifier that names the mover's side blocks the interaction and highlights the card that
        // created it.
        if (anchorDest.structureStackIsIn != null && anchorDest.structureStackIsIn.GetModifiers().hasEffect(ModificatorEffectType.StructureCloseAccess))
        {
            var modifications = anchorDest.structureStackIsIn.GetModifiers().withEffect(ModificatorEffectType.StructureCloseAccess);
            for (int i = 0; i < modifications.count; i++)
            {
                Modificator modification = modifications[i];
                if (!modification.refIds.isNullOrEmpty() && (modification.refIds.Contains(nsOwner.id)))
                {
                    MsgIgShow(string.Format(L.str("Movement_Structure_Access_Closed"), L.str(anchorDest.structureStackIsIn.ShortName)), anchorDest.mapPosition, Color.yellow);
                    // The modifier's origin is looked up as a game event effect so the matching
                    // card can be shown as recently active.
                    var card = GM.cards.cardWithEffect(modification.originObject as GameEventEffect);
                    if (card != null)
                    {
                        GM.cards.addToRecentlyActive(card);
                        GM.gameScene.guiCards.shakeRecentlyActiveCards();
                    }
                    return AnchorInteractionType.None;
                }
            }
        }

        var destStack = anchorDest.GetAnchorUnit().toStack;
        // A destination the mover's side does not own gives a message and falls through to None at
        // the end.
        if (!nsOwner.owns(destStack))
            MsgIgShow("Movement_Fusion_Invalid_Enemy", anchorDest.mapPosition, Color.yellow);
        else
        {
            // Destination is in clear, can tranport if valid
            if (anchorDest.mainMoveDomain != stackMoving.mainMoveDomain)
            {
                // For an air destination only its helicopters count as transport, so an aircraft
                // stack cannot carry ground units by itself.
                if (destStack.mainMoveDomain == DomainType.Air)
                {
                    if (destStack.helicopters().canTransport(stackMoving) == TransportCasesType.Ok)
                        return AnchorInteractionType.Load;
                }
                else
                {
                    // A destination that cannot carry the stack does not return here; it falls
                    // through to None without a message.
                    if (destStack.canTransport(stackMoving) == TransportCasesType.Ok)
                        return AnchorInteractionType.Load;
                }
            }
            else
            {
                // Destination is in an Host

                // cannot load of fusion if the host's caracteristics don't permit

                if (anchorDest.isHosted)
                {
                    // A destination hosted inside another unit stack only accepts a fusion if that
                    // host's whole stack can also carry the moving units.
                    if (anchorDest.hostType == RegionAnchorType.UnitsStack)
                    {
                        var destUnitAnchor = anchorDest.region.unitAnchor(anchorDest.hostAsStack);
                        var destHostStack = destUnitAnchor == null ? null : destUnitAnchor.stacks.ToUnitStack();
                        if (destHostStack == null || destHostStack.canTransport(stackMoving) != TransportCasesType.Ok)
                        {
                            MsgIgShow("Movement_Cannot_Load_Stack_In_Destination_Host", anchorDest.mapPosition, Color.yellow);
                            return AnchorInteractionType.None;
                        }
                    }
                    else if (anchorDest.hostType == RegionAnchorType.Structure)
                    {
                        // A destination inside a structure needs the structure to accept the
                        // moving units for the mover's side and domain; a refusal shows the
                        // specific entrance error.
                        var destStructure = anchorDest.hostAsStructure;
                        if (destStructure == null)
                        {
                            MsgIgShow("Movement_Cannot_Load_Stack_In_Destination_Structure", anchorDest.mapPosition, Color.yellow); // case not covered by accept
                            return AnchorInteractionType.None;
                        }
                        var acceptance = destStructure.Accepts(stackMoving, nsOwner, stackMoving.mainMoveDomain); // accepts check only cares about units not transport capacity
                        if (acceptance != StructureEntrance.Accepted)
                        {
                            DisplayEntranceErrorMessage(destStructure, stackMoving, stackMoving.mainMoveDomain, acceptance, anchorDest.mapPosition);
                            return AnchorInteractionType.None;
                        }
                    }
                    else
                        return AnchorInteractionType.None;
                }
                else
                {
                    // An unhosted destination in a region already marked as overstacked refuses
                    // the fusion.
                    if (destState == RegionState.MoveSelectedOverstacking)
                        return AnchorInteractionType.None;
                }

                // Reached only when the domains match and every host or stacking check passed.
                return AnchorInteractionType.Fusion;
            }
        }

        // Also reached for an enemy destination and for a cross-domain drop the destination cannot
        // transport.
        return AnchorInteractionType.None;
    }

    /// <summary>
    /// Returns false when no view is focused, a move is still running, no unit is eligible, or
    /// (unless ForceMove) the region is in battle or the new movement has no stack. On success the
    /// starting region becomes the first path entry and the manager switches from focusing to
    /// building.
    /// </summary>
    public bool StartPlanningMove(bool ignoreFixedUnits = false)
    {
        if (movingView == null)
            return false;

        // Check if you can move the stack
        if (!stackAtRest)
            return false;

        // Both cheats together move every unit of the view in the domain, immobile ones included.
        var moveInsideCommandStack = ForceMove && ForceImmobileMove;
        // With ignoreFixedUnits, units with no move points left are also dropped, so a stack of 4
        // where 2 have spent their moves starts with 2.
        var stackMoving = moveInsideCommandStack
            ? movingView.units.withMoveDomain(moveDomain)
            : (ignoreFixedUnits
                ? movingView.units.withoutImmobile().NewStackWith(u => u.MovePointsLeft > 0).withMoveDomain(moveDomain)
                : movingView.units.withoutImmobile().withMoveDomain(moveDomain));

        // Nothing is built when the filters leave no unit, so pStackMovement keeps its previous
        // value.
        if (stackMoving.count == 0)
            return false;

        // Replaces any previous movement; the path starts empty and Add fills in the first region
        // below.
        pStackMovement = new StackMovement(stackMoving, movingView.nationSide, moveDomain);

        if (!ForceMove)
        {
            // A stack standing in a region that is in battle can only leave when its units can be
            // dropped; otherwise the in-battle message is shown.
            if ((movingView.regionView.region.isInBattle) && !movingView.units.canBeDropped())
            {
                ShowSelectStateMessage(RegionState.MoveSelectedRegionInBattle, movingView.regionView.region, movingView.regionView.position, moveDomain);
                return false;
            }
            else if (movingStack == null)
            {
                // Covers a movement created without a stack; the no-moves-left message is shown.
                ShowSelectStateMessage(RegionState.MoveSelectedNoMoveLeft, movingView.regionView.region, movingView.regionView.position, moveDomain);
                return false;
            }
        }


        // The arrow is created before the first Add so RebuildArrow has something to update.
        if (showPath)
            CreateArrowView();

        // Adds the starting region as path entry 0; Move* later skips this index and animates from
        // index 1.
        Add(movingView.regionView);

        isBuildingMove = true;
        isFocusingUnit = false;

        return true;
    }

    /// <summary>
    /// Called for each region view the pointer reaches while planning. It extends the path,
    /// backtracks to an earlier region, or takes a cheaper shortcut from the earliest connected
    /// path region. It then colours the region, updates destination highlights, prunes failing
    /// regions and redraws the arrow. It requires an active movement.
    /// </summary>
    public void Add(RegionView regionView)
    {
        // Hover events for the same region view repeat, so only the first call for a view does any
        // work.
        if ((regionView == null) || (regionView == lastAddCandidate))
            return;

        lastAddCandidate = regionView;

        Region destRegion = regionView.region;

        // Re-entering the current last region only refreshes the message.
        if (pStackMovement.IsLastRegion(destRegion))
        {
            ShowSelectStateMessage(regionView.region, moveDomain);
            return;
        }

        // A forbidden region is never added; the message is shown only when showMessage is set.
        if (MovementRules.MovementForbidden(destRegion.state))
        {
            if (showMessage)
                ShowSelectStateMessage(regionView.region, moveDomain);
            return;
        }

        // BIG HACK for PlaytestTag WRETREAT_BY_CLICKING
        if (destRegion.state == RegionState.MoveRetreatBattle)
        {
            // Only when the path is still empty: the retreat region becomes the first pass region
            // and the move costs nothing. Once the path has entries, the retreat mark is cleared
            // and the region is handled like any other.
            if (pStackMovement.count == 0)
            {
                regionView.setRegionState(RegionState.MoveSelectedPass);
                pStackMovement.Add(destRegion);
                if (!pStackMovement.NoMoveCost)
                {
                    pStackMovement.NoMoveCost = true;
                }
                return;
            }
            else
                regionView.setRegionState(RegionState.None);
        }

        // Returning to a disembark point truncates the path back to it, updates the destination
        // highlights with the disembark state, and marks the region as invalid domain without
        // appending it again.
        if (destRegion.state == RegionState.MoveSelectedPassDisembark)
        {
            pStackMovement.RebuildPath(destRegion, false, true);
            UpdateDestinationAnchors(destRegion.state, regionView);
            regionView.setRegionState(RegionState.MoveSelectedInvalidDomain);
            RebuildArrow();
            return;
        }

        // A region that already carries a state is treated as revisited. The path is rebuilt up to
        // it and the state is cleared, so the state is recomputed from the shorter path.
        if (destRegion.state != RegionState.None)
        {
            pStackMovement.RebuildPath(destRegion, true, true);
            regionView.setRegionState(RegionState.None);
        }

        // Coming back to the starting region hides the message left from earlier regions.
        if (pStackMovement.firstRegion != null && pStackMovement.firstRegion == regionView.region)
            MsgIgHide();

        RegionState newState;

        // Earliest region already in the path that connects to destRegion; it is the candidate
        // start for a shortcut.
        Region firstValidRegion = pStackMovement.FirstValidWithConnection(destRegion);
        // A stack holding immobile units is marked as failing unless both cheats are on.
        if ((ForceMove && ForceImmobileMove) || !movingStack.hasImmobileUnit())
        {
            newState = RegionState.None;

            if (ForceMove)
            {
                newState = RegionState.MoveSelectedPass;
            }
            else
            {
                // Shortcut test on a copy of the path. For a path A, B, C with a new region D
                // connected to A, the cost of A to D is compared with the cost of C to D, and only
                // a cheaper shortcut is evaluated.
                if (firstValidRegion != null && firstValidRegion != pStackMovement.lastRegion)
                {
                    // The copy keeps the real path untouched while both costs are computed.
                    StackMovement firstValidStackMvt = new StackMovement(pStackMovement);
                    firstValidStackMvt.RebuildPath(firstValidRegion, false, false);
                    double firstValidCost = firstValidStackMvt.ComputeMoveCost(destRegion);
                    double destCost = pStackMovement.ComputeMoveCost(destRegion);

                    if (firstValidCost < destCost)
                        newState = CalculateMoveState(firstValidStackMvt, destRegion);
                }

                // If the shortcut state allows the move, the real path is truncated to that
                // earlier region before D is appended; otherwise the state is computed for the
                // full path.
                if (MovementRules.MovementPossible(newState) || MovementRules.MovementPossibleWithEvent(newState))
                    pStackMovement.RebuildPath(firstValidRegion, false, true);
                else
                    newState = CalculateMoveState(pStackMovement, destRegion);
            }
        }
        else
        {
            newState = RegionState.MoveSelectedFail;
        }

        // The region is coloured with the final state before it is appended, and the destination
        // anchors follow that same state.
        regionView.setRegionState(newState, showPath);
        pStackMovement.Add(destRegion);
        UpdateDestinationAnchors(newState, regionView);

        // clean stackMovement from blocks if we are over stacking...
        if (GM.currentPhase.type != GamePhaseType.AerialDefenseMovement)
            CleanStackMovement();

        RebuildArrow();

        if (showMessage)
            ShowSelectStateMessage(regionView.region, moveDomain);
    }

    /// <summary>
    /// Ends planning on a region. finalPosition can be SharedData.invalidVector3, in which case a
    /// free anchor of the destination or the region's own position is used. On success it creates
    /// the anchor view that animates, removes the moving units from the old view and starts the
    /// move.
    /// </summary>
    public string EndPlanningMove(Region destinationRegion, Vector3 finalPosition, bool localIgnoreStacking = false)
    {
        if (!isBuildingMove || !stackAtRest)
        {
            return "C001";
        }

        // Cleared before any check that may fail; each failure path goes through
        // EndPlanningMoveFail, whose Reset sets it back to true.
        stackAtRest = false;

        DestroyArrowView();

        MsgIgHide();

        // May replace the moving stack with the view's units when the move stays in place or
        // stacking is ignored.
        RegionState lastDestState = EndPlanningMoveCommon(destinationRegion, localIgnoreStacking);

        // Fails unless the common check passed, the destination state is not forbidden, and the
        // last region is valid or ForceMove is set.
        if (lastDestState != RegionState.MoveSelectedPass || MovementRules.MovementForbidden(destinationRegion.state)
           || !pStackMovement.LastRegionIsValid() && !ForceMove)
        {
            EndPlanningMoveFail();
            return "C002";
        }

        // If the stack doesn't move outside current region, cancel all following stacks and broke
        if (pStackMovement.moveInsideCurrentRegion && destinationRegion != pStackMovement.firstRegion)
        {
            EndPlanningMoveFail();
            return "C003";
        }

        // Update Unit
        pLastOccupiedRegion = pStackMovement.firstRegion;

        // The path history is reset on the stack's first move this turn, then extended, so several
        // moves in a row record their combined route.
        if (!movingStack.hasMoved())
            movingStack.resetLastMovementPath();
        movingStack.addLastMovementPath(pStackMovement.Regions());

        isBuildingMove = false;

        // Embark, from port, to port or conquer with no units present
        if (destinationRegion.state == RegionState.MoveSelectedPassToPort)
        {
            if (pDestinationStructureView == null)
            {
                EndPlanningMoveFail();
                return "C004";
            }
            finalPosition = pDestinationStructureView.mapPosition;
            pDestinationStructureView.stopHighlight();
        }
        // Linking
        else if (destinationRegion.state == RegionState.MoveSelectedPassEmbark)
        {
            // Embarking ends on the chosen transporter, so a missing transporter view fails the
            // move.
            if (pDestinationUnitView == null)
            {
                EndPlanningMoveFail();
                return "C005";
            }
            finalPosition = pDestinationUnitView.mapPosition;
            pDestinationUnitView.StopHighlight();
        }
        // Siege
        else if (destinationRegion.state == RegionState.MoveSelectedSiege)
        {
            PhaseSiege.SetSiege(destinationRegion, true);       // sets siege before move for AI rule (AI with enough movepoints left can decide to CHARGE)
            var regionView = GM.regions.viewForRegion(destinationRegion);
            regionView?.updateAnchorsView(RegionAnchorType.Structure);
        }

        // Camouflage
        if (!pStackMovement.moveInsideCurrentRegion)
        {
            movingStack.setEntrenched(false);
            if (movingStack.isHidden() && !destinationRegion.allowsStackToHide(movingStack))
                movingStack.setHidden(false);
        }

        // Create new Anchor
        RegionView regionStart = GM.regions.viewForRegion(pStackMovement.lastRegion);

        // To reuse existing anchor if any is free
        RegionAnchorUnit tempUnit = null;

        // A free anchor in the destination is reused only when no explicit position was given, and
        // that anchor's position becomes the final position.
        if (finalPosition == SharedData.invalidVector3)
        {
            tempUnit = regionStart.region.firstFreeAnchorUnit();
            if (tempUnit != null)
            {
                tempUnit.setStack(GM.units, movingStack);
                finalPosition = tempUnit.mapPosition;
                tempUnit.enabled = true;
            }
        }

        // Without a reusable anchor a new one is created; the region's transform position is the
        // fallback when no position was given.
        if (tempUnit == null)
        {
            tempUnit = new RegionAnchorUnit(regionStart.region, GM.units, movingStack);

            if (finalPosition == SharedData.invalidVector3)
                finalPosition = regionStart.transform.position;
        }

        // The depth of the current view is kept so the new view draws at the same level.
        pStackMovement.SetFinalPosition(new Vector3(finalPosition.x, finalPosition.y, movingView.mapPosition.z));

        // Chooses what happens on arrival, from the destination's state and the destination views.
        UpdateEndMovementState();

        // Embark
        if (pEndMovementState == EndMovementStateType.LoadInStructure)
            movingStack.setEntrenched(false);

        // keep a reference to movingView
        var lastMovingView = movingView;

        // Recreate a unitview in initial place forming the stack still here (rest)
        tempUnit.regionPosition = movingView.GetAnchorUnit().regionPosition;
        tempUnit.mapPosition = movingView.GetAnchorUnit().mapPosition;
        // From here movingView is the new travelling view; the old view keeps any units left
        // behind.
        movingView = (RegionAnchorUnitView)regionStart.createNewAnchorView(tempUnit, true, VisualFXType.None);

        // Opacity is set up between the starting region and the second path entry.
        var previousRegion = GM.regions.viewForRegion(pStackMovement.firstRegion);
        var nextRegion = GM.regions.viewForRegion(pStackMovement.Next(0));
        movingView.InitOpacity(previousRegion, nextRegion);

        // global position must be converted in local position
        Vector3 posFromOrigin = regionStart.transform.InverseTransformPoint(pStackMovement.finalPosition);
        movingView.SetFinalPosition(pStackMovement.finalPosition, posFromOrigin);

        // Stop animations 
        lastMovingView.animate(false);
        lastMovingView.setSelected(false);

        // remove units from old anchor unit
        lastMovingView.Remove(movingStack);

        // transported units rest by default in transport
        if (pStackMovement.disembark)
        {
            // Units leaving a transport end the turn with no move points.
            movingStack.emptyMove();
        }

        // disable infinite mmovement
        pStackMovement.ResetStates();

        // Start moving
        LaunchMove();

        return NoMoveError;
    }

    /// <summary>
    /// triggered when ending a movement button up on a unit view
    /// </summary>
    /// <param name="unitView"></param>
    /// <returns></returns>
    public string EndPlanningMove(RegionAnchorUnitView unitView)
    {
        if (unitView == null)
            return "B001";

        DestroyArrowView();

        if (unitView.IsHighlighted())
        {
            unitView.StopHighlight();
        }

        // Accepts either a focused unit or a path being built, but not a move already under way.
        if ((!isFocusingUnit && !isBuildingMove) || !stackAtRest)
            return "B002";

        stackAtRest = false;

        MsgIgHide();

        // Cant Move to same location
        if (unitView == movingView)
        {
            if (!GM.currentPlayer.isComputer)
                movingView.setSelected(true);
            var callback = onEndMovement;
            Reset();
            if (callback != null)
                callback(movingView, false);
            return "B003";
        }

        // Check destination region
        RegionState lastDestState = EndPlanningMoveCommon(unitView.region, unitView.isHosted);

        // The target must be in the last region of the path, and the common check must have
        // passed.
        if (lastDestState != RegionState.MoveSelectedPass || movingStack == null || pStackMovement == null || !isBuildingMove
            || unitView.region != pStackMovement.lastRegion)
        {
            EndPlanningMoveFail();
            return $"B004 {lastDestState}";
        }

        if (!MovingStackCanInteractWith(unitView, lastDestState))
        {
            // The region overload refuses to run while stackAtRest is false, so it is restored
            // before delegating, with no forced position.
            stackAtRest = true;
            return EndPlanningMove(unitView.region, SharedData.invalidVector3, unitView.isHosted);
        }

        // Validity is read before trimming, so the decision uses the path as it was planned.
        bool lastRegionIsValid = pStackMovement.LastRegionIsValid();
        TrimStackMovement();

        if (!lastRegionIsValid && !ForceMove)
        {
            EndPlanningMoveFail();
            return "B005";
        }

        isBuildingMove = false;

        if (!movingStack.hasMoved())
            movingStack.resetLastMovementPath();
        movingStack.addLastMovementPath(pStackMovement.Regions());

        // Camouflage
        if (!pStackMovement.moveInsideCurrentRegion)
            movingStack.setEntrenched(false);

        RegionView regionDestRegion = GM.regions.viewForRegion(pStackMovement.lastRegion);
        if (regionDestRegion == null)
        {
            EndPlanningMoveFail();
            return "B007";
        }

        // Siege
        var destinationRegion = pStackMovement.lastRegion;
        if (destinationRegion.state == RegionState.MoveSelectedSiege)
        {
            PhaseSiege.SetSiege(destinationRegion, true);       // sets siege before move for AI rule (AI with enough movepoints left can decide to CHARGE)
            regionDestRegion.updateAnchorsView(RegionAnchorType.Structure);
        }

        // Finds free slot to replace the unit
        if (GM.nationSides.sameSide(movingView.stacks.getOneNation(), unitView.stacks.getOneNation()))
        {
            pStackMovement.SetFinalPosition(unitView.mapPosition);
        }
        else
        {
            var tmpAnch = destinationRegion.firstFreeAnchorUnit();
            if (tmpAnch == null)
                tmpAnch = destinationRegion.firstAlliedAnchorUnit(destinationRegion.nationSide, DomainType.All);  // first unit of my side (generaly me or foreign)
            if (tmpAnch != null)
                pStackMovement.SetFinalPosition(tmpAnch.mapPosition);
        }

        // The explicit target replaces whatever Add highlighted during planning.
        pDestinationUnitView = unitView;
        pLastOccupiedRegion = pStackMovement.firstRegion;

        UpdateEndMovementState();

        if (pEndMovementState == EndMovementStateType.LoadInUnit)
            movingStack.setEntrenched(false);

        // A bit test, so combined states that include Fusion are also rejected when the target's
        // main move domain differs from the move domain.
        if ((pEndMovementState & EndMovementStateType.Fusion) != 0 && pDestinationUnitView.mainMoveDomain != moveDomain)
        {
            EndPlanningMoveFail();
            return "B006";
        }

        // If destination is in host, set final destination as transport instead, if host then refresh destination
        if (pEndMovementState == EndMovementStateType.LoadInUnit)
        {
            // Boarding requires the target's region to be the last path entry.
            if (pStackMovement.lastRegion != pDestinationUnitView.region)
                pStackMovement.Add(pDestinationUnitView.regionView.region);

            // A hosted target redirects the load. A target hosted in a unit stack loads into that
            // host's view; a target hosted in a structure switches the end state to
            // LoadInStructure on the region's structure view.
            if (pDestinationUnitView.isHosted)
            {
                if (pDestinationUnitView.hostType == RegionAnchorType.UnitsStack)
                {
                    var hostView = regionDestRegion.unitViewFor(pDestinationUnitView.hostAsStack);
                    if (hostView != null)
                        pDestinationUnitView = hostView;
                }
                else if (pDestinationUnitView.hostType == RegionAnchorType.Structure)
                {
                    var structView = regionDestRegion.structureView();
                    if (structView != null)
                    {
                        pDestinationStructureView = structView;
                        pEndMovementState = EndMovementStateType.LoadInStructure;
                    }
                }
            }
        }

        // create new region anchor at destination
        RegionAnchorUnit tempUnit = new RegionAnchorUnit(regionDestRegion.region, GM.units, movingStack);
        tempUnit.regionPosition = movingView.GetAnchorUnit().regionPosition;
        tempUnit.mapPosition = movingView.GetAnchorUnit().mapPosition;

        // keep track of previous views
        var lastMovingView = movingView;

        // create new view for unit at spawn point
        movingView = (RegionAnchorUnitView)regionDestRegion.createNewAnchorView(tempUnit, true, VisualFXType.None);
        var previousRegion = GM.regions.viewForRegion(pStackMovement.firstRegion);
        var nextRegion = GM.regions.viewForRegion(pStackMovement.Next(0));
        movingView.InitOpacity(previousRegion, nextRegion);

        // Stop animations 
        lastMovingView.animate(false);
        lastMovingView.setSelected(false);

        // remove units from old anchor unit
        lastMovingView.Remove(movingStack);

        // global position must be converted in local position
        Vector3 posFromOrigin = regionDestRegion.transform.InverseTransformPoint(pStackMovement.finalPosition);
        movingView.SetFinalPosition(pStackMovement.finalPosition, posFromOrigin);

        // transported units rest by default in transport
        if (pStackMovement.disembark)
        {
            movingStack.emptyMove();
        }

        // disable infinite mmovement
        pStackMovement.ResetStates();

        // Start moving
        LaunchMove();

        return NoMoveError;
    }

    /// <summary>
    /// triggered when ending a move button up on a structure view
    /// </summary>
    /// <param name="structureView"></param>
    /// <returns></returns>
    public string EndPlanningMove(RegionAnchorStructureView structureView)
    {
        DestroyArrowView();

        // Checked before the null test, so a running move returns D001 without resetting anything.
        if (!stackAtRest)
            return "D001";

        if (structureView == null)
        {
            EndPlanningMoveFail();
            return "D002";
        }

        if (structureView.isHighlighted())
        {
            structureView.stopHighlight();
        }

        Region destinationRegion = structureView.region;
        // Entering a structure never fails for overstacking in the common check.
        RegionState lastDestState = EndPlanningMoveCommon(destinationRegion, true);

        // The structure must physically accept the moving stack in the move domain, besides the
        // common check passing.
        if (lastDestState != RegionState.MoveSelectedPass || pStackMovement == null || !isBuildingMove || structureView.structure.AcceptPhysical(movingStack, moveDomain) != StructureEntrance.Accepted)
        {
            EndPlanningMoveFail();
            return "D003";
        }
        else if (pStackMovement != null && !pStackMovement.lastRegion.contains(structureView.structure))
        {
            EndPlanningMoveFail();
            return "D004";
        }

        isBuildingMove = false;

        bool lastRegionIsValid = pStackMovement.LastRegionIsValid();
        // With ForceMove the path is used untrimmed.
        if (!ForceMove)
            TrimStackMovement();

        if (!lastRegionIsValid && !ForceMove)
        {
            EndPlanningMoveFail();
            return "D005";
        }

        // The structure's nation side must own the moving stack. A move inside the current region
        // must also target a structure in that region.
        var stackOwnerSide = GM.nationSides.sideFor(structureView.structure.Nation);

        if (movingStack == null || !stackOwnerSide.owns(movingStack) || pStackMovement.moveInsideCurrentRegion && !movingView.regionView.region.contains(structureView.structure))
        {
            EndPlanningMoveFail();
            return "D006";
        }

        var structureUnitsView = structureView.unitViewOutOfStructure();
        string endPlanningMoveError;

        // Embark/Load only if there is something outside the structure
        if (structureUnitsView != null)
        {
            // isBuildingMove was cleared above, and the unit-view overload requires it, so it is
            // set again before delegating; stackAtRest is still true here.
            isBuildingMove = true;
            endPlanningMoveError = EndPlanningMove(structureUnitsView);
        }
        else
        {
            // Need to call Unit2Unit to perform this movement
            pDestinationStructureView = structureView;
            pDestinationUnitView = null;
            isBuildingMove = true;
            endPlanningMoveError = EndPlanningMove(pStackMovement.lastRegion, structureView.mapPosition, true);
        }

        return endPlanningMoveError;
    }

    /// <summary>
    /// Final planning check shared by every end-move overload. It returns None when there is no
    /// destination or movement, Overstacking when the moving stack would exceed the destination's
    /// stacking, Fail when no unit would move, and Pass otherwise.
    /// </summary>
    public RegionState EndPlanningMoveCommon(Region destination, bool localIgnoreStacking)
    {
        if ((destination == null) || (pStackMovement == null))
            return RegionState.None;

        // We did not end on our original starting place, so leave units behind.  Maybe.
        if (pStackMovement.firstRegion != destination && !(IgnoreStacking | localIgnoreStacking))
        {
            int difficultStackLimit;
            // An empty extra stack is passed; only the positive excess matters, and the limit
            // output is not used.
            float excessValue = MovementRules.GetExcessStackingValue(GM.nationSides.sideFor(movingStack), destination, pStackMovement.Stack, moveDomain, new UnitStack(), out difficultStackLimit);
            if (excessValue > 0)
                return RegionState.MoveSelectedOverstacking;
        }
        else
        {
            // Ending on the start region or ignoring stacking makes the view's whole stack the
            // moving stack, with immobile units dropped unless ForceImmobileMove is set.
            if (ForceImmobileMove)
                pStackMovement.SetStack(movingView.units, movingView.nationSide);
            else
                pStackMovement.SetStack(movingView.units.withoutImmobile(), movingView.nationSide);
        }

        // For example, a view with only immobile units and no ForceImmobileMove gives an empty
        // stack and therefore Fail.
        if (pStackMovement.Stack.count == 0)
        {
            return RegionState.MoveSelectedFail;
        }

        return RegionState.MoveSelectedPass;
    }

    /// <summary>
    /// The callback is copied first because Reset clears it; movingView survives Reset, so the
    /// callback still receives the view that was being moved.
    /// </summary>
    public void EndPlanningMoveFail()
    {
        var callback = onEndMovement;
        Reset();
        if (callback != null)
            callback(movingView, false);
    }

    /// <summary>
    /// Starts the first step at path index 0. Space moves reuse the air path, and any other domain
    /// does not start an animation.
    /// </summary>
    protected void LaunchMove()
    {
        if (moveDomain == DomainType.Air)
            MoveAir(0);
        else if (moveDomain == DomainType.Sea)
            MoveSea(0);
        else if (moveDomain == DomainType.Land)
            MoveLand(0);
        else if (moveDomain == DomainType.Space)
            MoveSpace(0);
    }

    /// <summary>
    /// Picks the animation style for the step into regionIndex. For a three-region path with no
    /// fog, index 0 gives FirstMove, 1 gives NormalMove and 2 gives LastMove; a two-region path
    /// gives SingleMove at index 0. A step between two fogged regions is always FOWMove.
    /// </summary>
    protected MovementType GetMovementType(int regionIndex)
    {
        if (regionIndex == 0)
        {
            // A single-entry path under fog returns before the second entry would be read.
            if (pStackMovement.count == 1 && pStackMovement[0].isUnderFOW)
            {
                return MovementType.FOWMove;
            }
            else if (pStackMovement[0].isUnderFOW && pStackMovement[1].isUnderFOW)
            {
                return MovementType.FOWMove;
            }
            else if (pStackMovement.count <= 2)
            {
                return MovementType.SingleMove;
            }
            else
            {
                return MovementType.FirstMove;
            }
        }
        else
        {
            // Hiding takes precedence over the last-move style, so a final fogged step is still
            // FOWMove.
            if (pStackMovement[regionIndex - 1].isUnderFOW && pStackMovement[regionIndex].isUnderFOW)
            {
                return MovementType.FOWMove;
            }
            else if (regionIndex == (pStackMovement.count - 1))
            {
                return MovementType.LastMove;
            }
            else
            {
                return MovementType.NormalMove;
            }
        }
    }

    /// <summary>
    /// Animates one land step. Its callback, OnMoveLandUnitEnterNewRegion, calls this again with
    /// the next index, so the method recurses through the path one animation at a time. An index
    /// outside the path does nothing.
    /// </summary>
    protected void MoveLand(int indexMovementUnitView)
    {
        if (indexMovementUnitView < 0 || indexMovementUnitView >= pStackMovement.count)
            return;

        if (indexMovementUnitView == 0)
        {
            // Railroad paths play the train sound when the move starts.
            if (pStackMovement.usesRailroad)
            {
                movingView.OnMoveStarted(PathGameData.SoundMovementTrain);
            }
            else
            {
                movingView.OnMoveStarted();
            }
        }

        var currentMoveType = GetMovementType(indexMovementUnitView);

        // Set on every step so the end of each animation leads to the land arrival handler.
        movingView.onEndMove = OnMoveLandUnitEnterNewRegion;

        // A move inside the current region goes straight to the final position in one animation.
        if (pStackMovement.moveInsideCurrentRegion)
        {
            pLastOccupiedRegion = pStackMovement.firstRegion;
            movingView.MoveGameObject(pStackMovement.finalPosition, currentMoveType);
            return;
        }

        // first move
        if (indexMovementUnitView == 0)
        {
            // Before leaving, the start region is checked for enemies the stack can crush, and an
            // overrun is carried out there.
            if (!ForceMove)
            {
                NationSide mine = GM.nationSides.sideFor(movingStack);

                // enemies of my army
                UnitStack enemyStack0 = pLastOccupiedRegion.unitsEnemy(mine, false);
                if (MovementRules.SuperiorityCrush(movingStack, enemyStack0))
                {
                    Overrun(pLastOccupiedRegion);
                }
            }

            // Index 0 is the starting region, so the first animation goes to path entry 1.
            indexMovementUnitView = 1;
        }

        // Recorded before the animation so the arrival callback treats this region as the one just
        // reached.
        pLastOccupiedRegion = pStackMovement[indexMovementUnitView];
        movingView.MoveGameObject(pStackMovement.PositionAt(indexMovementUnitView, movingView.GetAnchorUnit()), currentMoveType);
    }

    /// <summary>
    /// Same stepping as MoveLand, but with no start-region overrun and no special sound.
    /// </summary>
    protected void MoveSea(int indexMovementUnitView)
    {
        if (indexMovementUnitView < 0 || indexMovementUnitView >= pStackMovement.count)
            return;

        if (indexMovementUnitView == 0)
        {
            movingView.OnMoveStarted();
        }

        var currentMoveType = GetMovementType(indexMovementUnitView);

        movingView.onEndMove = OnMoveSeaUnitEnterNewRegion;

        if (pStackMovement.moveInsideCurrentRegion)
        {
            pLastOccupiedRegion = pStackMovement.firstRegion;
            movingView.MoveGameObject(pStackMovement.finalPosition, currentMoveType);
            return;
        }

        // first move
        if (indexMovementUnitView == 0)
        {
            indexMovementUnitView = 1;
        }

        pLastOccupiedRegion = pStackMovement[indexMovementUnitView];
        movingView.MoveGameObject(pStackMovement.PositionAt(indexMovementUnitView, movingView.GetAnchorUnit()), currentMoveType);
    }

    /// <summary>
    /// Space moves reuse the air stepping and its interception handling.
    /// </summary>
    protected void MoveSpace(int indexMovementUnitView)
    {
        MoveAir(indexMovementUnitView);
    }

    /// <summary>
    /// Animates one air step; OnMoveAirUnitEnterNewRegion resolves interceptions for the region
    /// reached before calling this with the next index.
    /// </summary>
    protected void MoveAir(int indexMovementUnitView)
    {
        if (indexMovementUnitView < 0 || indexMovementUnitView >= pStackMovement.count)
            return;

        if (indexMovementUnitView == 0)
        {
            movingView.OnMoveStarted();
        }

        var currentMoveType = GetMovementType(indexMovementUnitView);

        movingView.onEndMove = OnMoveAirUnitEnterNewRegion;

        if (pStackMovement.moveInsideCurrentRegion)
        {
            pLastOccupiedRegion = pStackMovement.firstRegion;
            movingView.MoveGameObject(pStackMovement.finalPosition, currentMoveType);
            return;
        }

        if (indexMovementUnitView == 0)
        {
            indexMovementUnitView = 1;
        }

        pLastOccupiedRegion = pStackMovement[indexMovementUnitView];
        movingView.MoveGameObject(pStackMovement.PositionAt(indexMovementUnitView, movingView.GetAnchorUnit()), currentMoveType);
    }

    /// <summary>
    /// Runs each time a land step ends. With no further region the move is finalised; otherwise the
    /// region just reached is conquered if it is empty of enemies and not owned, or overrun if the
    /// stack crushes the enemies there. Fog is then updated and the next step starts. The final
    /// region is handled by the end state instead.
    /// </summary>
    public void OnMoveLandUnitEnterNewRegion()
    {
        Region nextRegion = pStackMovement == null ? null : pStackMovement.Next(pLastOccupiedRegion);
        if (nextRegion == null)
        {
            OnLastRegionReached();
            return;
        }
        // The region just reached; it is previous only relative to nextRegion.
        Region previousRegion = pLastOccupiedRegion;

        bool previouRegIsMine = previousRegion.nationSide != null && previousRegion.nationSide.owns(movingStack);

        NationSide mine = GM.nationSides.sideFor(movingStack);

        UnitStack enemyStack1 = previousRegion.unitsEnemy(mine, false);
        // A second presence check via hasUnits, so both queries must show no one before the region
        // changes hands.
        bool enemiesPresent = previousRegion.hasUnits(mine, false);
        if (enemyStack1.count == 0 && !enemiesPresent && !previouRegIsMine)
        {
            ChangeNationality(previousRegion);
        }
        else if (!ForceMove && MovementRules.SuperiorityCrush(movingStack, enemyStack1))
        {
            Overrun(pLastOccupiedRegion);
        }

        GSM.map.updateFOWDuringMovement(movingStack, movingView, previousRegion, nextRegion);

        MoveLand(pStackMovement.IndexOf(nextRegion));
    }

    /// <summary>
    /// Runs each time an air step ends, including the final region. During aerial bombing or aerial
    /// movement phases it checks, in order, anti-aircraft units in the region, enemy interceptors
    /// in the region and its neighbours, and then the moving stack's own interceptors against enemy
    /// air units. A successful check starts combat that resumes the move when it finishes;
    /// otherwise the next step or the end of the move follows.
    /// </summary>
    public void OnMoveAirUnitEnterNewRegion()
    {
        if (movingStack == null)
        {
            OnLastRegionReached();
            return;
        }

        PhaseAerialMovement phaseAerial = GM.currentPhase as PhaseAerialMovement;

        // Collected again for each region, so interceptors from an earlier region never carry
        // over.
        pDefenseInterceptorStacks = null;
        var nextRegion = pStackMovement == null ? null : pStackMovement.Next(pLastOccupiedRegion);
        Region previousRegion = pLastOccupiedRegion;
        NationSide mine = GM.nationSides.sideFor(movingStack);

        GSM.map.updateFOWDuringMovement(movingStack, movingView, pLastOccupiedRegion, nextRegion);

        UnitStack enemyStack = null;
        UnitStack aaUnits = null;
        bool performedTest = false;
        bool interceptCapable = false;
        bool aaInterceptionAttempted = false;
        // A stack marked as impossible to intercept skips every check below.
        bool canBeIntercepted = !movingStack.cannotBeIntercepted;

        paAandDogfight = false;
        pInterceptor = BattleRole.None;

        GamePhaseType currentPhase = GM.currentPhase?.type ?? GamePhaseType.None;
        if ((currentPhase == GamePhaseType.AerialBombing || currentPhase == GamePhaseType.AerialMovement)
            && !SharedData.debugModeNoAirBattle && canBeIntercepted)
        {
            enemyStack = previousRegion.unitsEnemy(mine, true);
            aaUnits = enemyStack.aaUnits();
            // AA must be able to fire at air units and must not be air units themselves
            aaUnits = aaUnits.withCombatDomain(DomainType.Air);
            aaUnits = aaUnits.withoutMainMoveDomain(DomainType.Air);
            // Anti-aircraft presence alone counts as an interception, without any test roll.
            if (aaUnits.count > 0)
            {
                performedTest = true;
                interceptCapable = true;
                aaInterceptionAttempted = true;
            }

            // Candidate defenders are the interceptors in the region plus those of enemy stacks in
            // every connected region.
            var defInt = new UnitStackList();
            var potAA = enemyStack.airInterceptors();
            if (potAA.count > 0)
            {
                defInt.addStack(potAA);
            }
            for (int i = 0; i < previousRegion.connectionsCount; i++)
            {
                Region otherRegion = previousRegion.connections[i]?.connectedRegion(previousRegion);
                if (otherRegion != null)
                {
                    var rs = otherRegion.unitsEnemy(mine);
                    var otherStack = rs.airInterceptors();
                    if (Util.isNotEmpty(otherStack))
                        defInt.addStack(otherStack);
                }
            }

            if (defInt.unitCount > 0)
            {
                performedTest = true;

                for (int i = 0; i < defInt.stackCount; ++i)
                {
                    var unitsAAOther = defInt[i];
                    // Each candidate stack is tested on its own; every stack that passes joins the
                    // defenders, and its success also marks a following dogfight when
                    // anti-aircraft fire is present.
                    if (!unitsAAOther.isNullOrEmpty() &&
                        MovementRules.AirInterceptionTest(phaseAerial, unitsAAOther, movingStack, GM.nationSides.sideFor(unitsAAOther), pLastOccupiedRegion, nextRegion == null, unitsAAOther.insideHost))
                    {
                        interceptCapable = true;
                        if (aaInterceptionAttempted)
                        {
                            paAandDogfight = true;
                        }

                        if (pDefenseInterceptorStacks == null)
                            pDefenseInterceptorStacks = new UnitStackList();
                        pDefenseInterceptorStacks.addStack(unitsAAOther);
                        pInterceptor = BattleRole.Defender;
                    }
                }
            }

            // INTERCEPTION HOST CONDITION: Only units outside transports can intercept (this indirectly prevents defensive dogfight since land units cannot intercept back if they had the chance for it while ground)
            if (pInterceptor == BattleRole.None)    // defense will intercept first even against an interceptor host as Armored Carrier
            {
                // The moving stack's own interceptors only test when no defender intercepted it
                // first.
                UnitStack ownAAUnits = movingStack.airInterceptors();
                if (Util.isNotEmpty(ownAAUnits))
                {
                    performedTest = true;

                    // Enemy units outside hosts are targets, plus hosted ones that are
                    // interceptors themselves; only air-domain units are tested.
                    UnitStack enemyOutsideUnits = enemyStack.NewStackWith(u => !u.InsideHost);
                    enemyOutsideUnits.AddStack(enemyStack.NewStackWith(u => u.InsideHost && u.IsAirInterceptor));

                    if (MovementRules.AirInterceptionTest(phaseAerial, ownAAUnits, enemyOutsideUnits.withMoveDomain(DomainType.Air), mine, previousRegion, nextRegion == null, false))
                    {
                        interceptCapable = true;
                        if (aaInterceptionAttempted)
                        {
                            paAandDogfight = true;
                        }
                        pInterceptor = BattleRole.Attacker;
                    }
                }
            }
        }

        // an interception happens
        if (interceptCapable && !ForceMove)
        {
            // Anti-aircraft fire runs first; its termination then runs the dogfight if
            // paAandDogfight is set. With ForceMove no combat starts and the move continues.
            if (aaInterceptionAttempted)
                AAInterception(aaUnits);
            else if (pInterceptor != BattleRole.None)
                Dogfight();
        }
        else if (nextRegion == null)
        {
            // If any test ran at the final region, the end goes through the aerial-event path,
            // which may start a battle at the destination.
            if (performedTest)
                OnLastRegionReachedAfterAerialEvent();
            else
                OnLastRegionReached();
        }
        else
        {
            MoveAir(pStackMovement.IndexOf(nextRegion));
        }
    }

    /// <summary>
    /// Runs each time a sea step ends. Enemies in the region just reached are overrun only when
    /// none of them are combat units; otherwise the fleet simply sails on. The final region is
    /// handled by the end state.
    /// </summary>
    public void OnMoveSeaUnitEnterNewRegion()
    {
        Region nextRegion = pStackMovement == null ? null : pStackMovement.Next(pLastOccupiedRegion);
        if (nextRegion == null)
        {
            OnLastRegionReached();
        }
        else
        {
            if (!ForceMove)
            {
                NationSide mine = GM.nationSides.sideFor(movingStack);
                UnitStack enemiesPresent = pLastOccupiedRegion.unitsEnemy(mine, false);
                if (enemiesPresent.count > 0 && enemiesPresent.withCategory(UnitCategoryType.Combat).isNullOrEmpty())
                {
                    // enemies present have no combat units, consistent with land or air moves
                    Overrun(pLastOccupiedRegion);
                }
            }

            GSM.map.updateFOWDuringMovement(movingStack, movingView, pLastOccupiedRegion, nextRegion);
            MoveSea(pStackMovement.IndexOf(nextRegion));
        }
    }

    /// <summary>
    /// Returns MoveNotPlayable for an unplayable region. Otherwise it asks the domain override if
    /// one is set, and falls back to MovementRules when the override is missing or returns None.
    /// Space moves have no override and always use MovementRules.
    /// </summary>
    public RegionState CalculateMoveState(StackMovement stackMovement, Region destRegion)
    {
        RegionState regionState = RegionState.None;

        if (destRegion != null && !destRegion.playable)
            return RegionState.MoveNotPlayable;

        switch (stackMovement.MoveDomain)
        {
            case DomainType.Land:
                if (StateCalculatorLandOverride != null)
                    regionState = StateCalculatorLandOverride(destRegion, stackMovement);
                break;
            case DomainType.Sea:
                if (StateCalculatorSeaOverride != null)
                    regionState = StateCalculatorSeaOverride(destRegion, stackMovement);
                break;
            case DomainType.Air:
                if (StateCalculatorAirOverride != null)
                    regionState = StateCalculatorAirOverride(destRegion, stackMovement);
                break;
        }

        // The rule check receives both the evaluated path and the current moving stack.
        if (regionState == RegionState.None)
            regionState = MovementRules.CalculateMoveState(destRegion, stackMovement, movingStack, 0, true);

        return regionState;
    }

    /// <summary>
    /// Starts a battle in the last occupied region with the moving stack and its view.
    /// </summary>
    protected void Battle()
    {
        RegionController.startBattle(pLastOccupiedRegionView, movingStack, movingView);
    }

    /// <summary>
    /// Merges the moving units into the destination view and destroys the travelling view. A hosted
    /// destination also adds them to its host first, so host and view stay in step.
    /// </summary>
    protected void FusionWithDestinationAnchor()
    {
        if (pDestinationUnitView.isHosted)
        {
            pDestinationUnitView.AddToHost(GM.units, movingStack);
        }

        pDestinationUnitView.AddStack(GM.units, movingStack);
        pDestinationUnitView.units.hasFusioned();
        pDestinationUnitView.UpdateView();
        movingView.DestroyView(true);
    }

    /// <summary>
    /// The moving units board the destination unit and end with no move points. They are then shown
    /// on the anchor above the transporter if that anchor is a unit stack, or handed to the
    /// transporter view otherwise. The travelling view is destroyed.
    /// </summary>
    protected void LoadInUnit()
    {
        movingStack.enterIn(GM.units, pDestinationUnitView.getAnchor());
        movingStack.emptyMove();

        if (pDestinationUnitView.anchorAbove != null && pDestinationUnitView.anchorAbove.type == RegionAnchorType.UnitsStack)
        {
            ((RegionAnchorUnitView)pDestinationUnitView.anchorAbove).AddStack(GM.units, movingStack);
        }
        else
        {
            pDestinationUnitView.OutOfTransport(movingStack, false);
        }

        pDestinationUnitView.UpdateView();
        movingView.DestroyView(true);
    }

    /// <summary>
    /// Takes the region for the moving side first, then kills the enemy units there that share the
    /// mover's main move domain and are not hidden. Hidden enemies survive. Any battle marker on
    /// the region is cleared and dead anchors are removed.
    /// </summary>
    protected void Overrun(Region region)
    {
        if (region == null)
            return;

        ChangeNationality(region);

        NationSide badGuys = GM.nationSides.sideFor(movingStack);

        UnitStack units = region.unitsEnemy(badGuys, false).withMainMoveDomain(movingStack.mainMoveDomain).withoutHidden();

        GM.units.KillStack(units, UnitDamageCause.Overrun, region.id, false);

        if (region.isInBattle)
        {
            RegionView regView = GSM.map.viewFor(region);
            if (regView != null)
                regView.setInBattle(false);
        }

        GSM.map.viewFor(region)?.removeDeadAnchorUnitsView(false);
    }

    /// <summary>
    /// The moving units enter the structure and its view is placed above the travelling view. Any
    /// cargo they carry is moved into the structure as well and removed from the transporters.
    /// </summary>
    protected void LoadInStructure()
    {
        // load units
        movingStack.enterIn(GM.units, pDestinationStructureView.getAnchor());

        pDestinationStructureView.setAbove(movingView);

        if (movingStack.transportedUnitsCount != 0)
        {
            var transportedUnits = movingStack.transportedUnits();
            transportedUnits.enterIn(GM.units, pDestinationStructureView.getAnchor());
            movingStack.removeTransportedUnit(transportedUnits);
        }

        // update destination view
        pDestinationStructureView.UpdateView();
    }

    protected void landOnRegion()
    {
    }

    /// <summary>
    /// A hidden moving stack never changes a region's owner. The HUD refresh depends on the
    /// scenario reporting a change, while flag, colour and structure views are refreshed in every
    /// other case.
    /// </summary>
    protected void ChangeNationality(Region region)
    {
        // case movingStack might be invalid at some point (hidden deployed stacks form AAA mving to occupy (no battle) in a hostile country)
        if (movingStack.isHidden() || region == null)
            return;

        NationSide newNationSide = GM.nationSides.sideFor(movingStack);
        if (GM.sc.changeNationality(region, newNationSide))
        {
            GSM.hud.updateHUDInfos();
        }

        // update UI
        RegionView regionView = GSM.map.viewFor(region);
        regionView?.updateAnchorsView(RegionAnchorType.NationFlag);
        regionView?.updateColor();
        regionView?.updateAnchorsView(RegionAnchorType.Structure);
    }

    /// <summary>
    /// Sea end-state priority: battle (with fusion when a unit is targeted), crush overrun, port or
    /// structure loading, fusion, blockade, blockade breaking, then None. A null last region leaves
    /// the previous value unchanged.
    /// </summary>
    protected void UpdateEndSeaMovementState()
    {
        Region lastRegion = pStackMovement.lastRegion;
        if (lastRegion == null)
        {
            return;
        }

        if (lastRegion.state == RegionState.MoveSelectedBattle)
        {
            if (pDestinationUnitView != null)
            {
                pEndMovementState = EndMovementStateType.BattleAndFusion;
            }
            else
            {
                pEndMovementState = EndMovementStateType.Battle;
            }

            return;
        }

        // Overrun is if the current stack is moving against an enemy
        // It does NOT allow enemies behind enemies.
        if (pStackMovement.crush)
        {
            pEndMovementState = EndMovementStateType.Overrun;
            return;
        }

        if (pStackMovement.toPort || pDestinationStructureView != null)
        {
            pEndMovementState = EndMovementStateType.LoadInStructure;
            return;
        }

        if (pDestinationUnitView != null)
        {
            pEndMovementState = EndMovementStateType.Fusion;
            return;
        }

        if (lastRegion.state == RegionState.MoveSelectedBlockade)
        {
            pEndMovementState = EndMovementStateType.Blockade;
            return;
        }
        if (lastRegion.state == RegionState.MoveSelectedBreaksBlockade)
        {
            pEndMovementState = EndMovementStateType.BreaksBlockade;
            return;
        }

        pEndMovementState = EndMovementStateType.None;
    }

    /// <summary>
    /// Air end-state priority: battle (with fusion when a unit is targeted), then a unit target
    /// (LoadInUnit when it carries an aircraft carrier, otherwise Fusion), then a structure target,
    /// then None.
    /// </summary>
    protected void UpdateEndAirMovementState()
    {
        Region lastRegion = pStackMovement.lastRegion;
        if (lastRegion == null)
        {
            return;
        }

        if (lastRegion.state == RegionState.MoveSelectedBattle)
        {
            if (pDestinationUnitView != null)
            {
                pEndMovementState = EndMovementStateType.BattleAndFusion;
            }
            else
            {
                pEndMovementState = EndMovementStateType.Battle;
            }

            return;
        }

        if (pDestinationUnitView != null)
        {
            // Aircraft landing on a stack with a carrier board it instead of merging.
            if (pDestinationUnitView.units.hasAircraftCarrier())
            {
                pEndMovementState = EndMovementStateType.LoadInUnit;
            }
            else
            {
                pEndMovementState = EndMovementStateType.Fusion;
            }
            return;
        }

        if (pDestinationStructureView != null)
        {
            pEndMovementState = EndMovementStateType.LoadInStructure;
            return;
        }

        pEndMovementState = EndMovementStateType.None;
    }

    /// <summary>
    /// Land end-state priority: embarking, crush overrun, battle (with fusion when a unit is
    /// targeted), a unit target checked again through AllowedInteraction, a structure target, then
    /// a change of nationality when the last region is not already the mover's.
    /// </summary>
    protected void UpdateEndLandMovementState()
    {
        Region lastRegion = pStackMovement.lastRegion;
        if (lastRegion == null)
            return;

        // A region with no side counts as the mover's only when its nation is the stack's nation.
        bool region1BelongsToMe = lastRegion.nationSide == null ?
          (lastRegion.nation != null && lastRegion.nation == movingStack.getOneNation()) : lastRegion.nationSide.owns(movingStack);
        if (pStackMovement.embark)
        {
            pEndMovementState = EndMovementStateType.LoadInUnit;
        }
        else if (pStackMovement.crush)
        {
            pEndMovementState = EndMovementStateType.Overrun;
        }
        else if (lastRegion.state == RegionState.MoveSelectedBattle)
        {
            if (pDestinationUnitView != null)
            {
                pEndMovementState = EndMovementStateType.BattleAndFusion;
            }
            else
            {
                pEndMovementState = EndMovementStateType.Battle;
            }
        }
        else if (pDestinationUnitView != null)
        {
            // multiplayer & validation might not pass if different mainforces or high com tmp with bad effect like erase stacking move value - mov domain stay same tho, just needed to double check
            AnchorInteractionType interaction = AllowedInteraction(movingView, pDestinationUnitView, lastRegion.state, false);
            // The interaction is recomputed without messages, so Load or Fusion is chosen from the
            // current state of both stacks.
            if (interaction == AnchorInteractionType.Fusion)
                pEndMovementState = EndMovementStateType.Fusion;
            else if (interaction == AnchorInteractionType.Load)
                pEndMovementState = EndMovementStateType.LoadInUnit;
        }
        else if (pDestinationStructureView != null)
        {
            pEndMovementState = EndMovementStateType.LoadInStructure;
        }
        else
        {
            if (!region1BelongsToMe)
            {
                pEndMovementState = EndMovementStateType.ChangeNationality;
            }
            else
            {
                pEndMovementState = EndMovementStateType.None;
            }
        }
    }
    /// <summary>
    /// Space uses the air rules; any other domain leaves the end state unchanged.
    /// </summary>
    protected void UpdateEndMovementState()
    {
        if (moveDomain == DomainType.Air)
            UpdateEndAirMovementState();
        else if (moveDomain == DomainType.Sea)
            UpdateEndSeaMovementState();
        else if (moveDomain == DomainType.Land)
            UpdateEndLandMovementState();
        else if (moveDomain == DomainType.Space)
            UpdateEndAirMovementState();
    }

    /// <summary>
    /// Blockades are recomputed for the start region and, when it differs, for the destination.
    /// </summary>
    protected void UpdateBlockades()
    {
        if (pStackMovement == null || pStackMovement.count == 0)
            return;

        // update blockades for first region
        var firstRegion = pStackMovement.firstRegion;
        PhaseSiege.updateBlockades(firstRegion, GM.sc, GSM.map);

        if (firstRegion != pStackMovement.lastRegion)
        {
            PhaseSiege.updateBlockades(pStackMovement.lastRegion, GM.sc, GSM.map);
        }
    }

    /// <summary>
    /// A siege marker on the start region is lifted once the siege rules no longer find a siege
    /// there.
    /// </summary>
    protected void UpdatePreviousSiege()
    {
        if (pStackMovement == null || pStackMovement.count == 0)
            return;

        var regionView1 = GM.regions.viewForRegion(pStackMovement.firstRegion);
        if (PhaseSiege.hasSiege(regionView1.region) && !SiegeRules.IsInSiege(regionView1.region, GM.sc))
        {
            PhaseSiege.SetSiege(regionView1.region, false);
            regionView1.updateAnchorsView(RegionAnchorType.Structure);
        }
    }

    /// <summary>
    /// Detaches the moving units from their transport or structure at the end of the move or after
    /// anti-aircraft fire. An in-region move frees the whole view's stack, while a move out frees
    /// only the moving units. The old host's region view is refreshed when exactly one host is
    /// recorded.
    /// </summary>
    protected void RemoveFromHost()
    {
        if (!movingStack.insideHost)
            return;

        if (pStackMovement.moveInsideCurrentRegion)
        {
            movingView.stacks.ToUnitStack().removeFromHost();
        }
        else
        {
            movingStack.removeFromHost();
        }

        movingView.UpdatePopUpIndicator(false);

        if (!movingStack.canBeDropped().isNullOrEmpty()) // the unit being removed from hosted anchor in base was freed from host too
            movingStack.emptyMove();

        RegionView regionViewHost = null;
        // With several previous hosts no single region can be chosen, so no host view is
        // refreshed.
        if (movingStack.lastHostType == RegionAnchorType.Structure && movingStack.lastStructures.Count == 1)
        {
            regionViewHost = GM.regions.viewForRegion(GM.regions.withStructure(movingStack.lastStructures[0]));
        }
        else if (movingStack.lastHostType == RegionAnchorType.UnitsStack && movingStack.lastTransporters.count == 1)
        {
            regionViewHost = GM.regions.viewForRegion(GM.regions.regionWith(movingStack.lastTransporters[0]));
        }

        if (regionViewHost != null)
        {
            regionViewHost.updateAnchorsView(RegionAnchorType.Structure);
            regionViewHost.updateAnchorsView(RegionAnchorType.UnitsStack);
        }
    }

    /// <summary>
    /// After an aerial check at the last region, an air attack on land or sea forces a battle
    /// regardless of the planned end state.
    /// </summary>
    protected void OnLastRegionReachedAfterAerialEvent()
    {
        Region region = pStackMovement.lastRegion;
        NationSide mine = GM.nationSides.sideFor(movingStack);
        var endMvtBattle = MovementRules.checkAirAttackOnLandOrSea(region, mine, movingStack);
        if (endMvtBattle)
            pEndMovementState = EndMovementStateType.Battle;
        OnLastRegionReached();
    }

    /// <summary>
    /// Finalises the move in a fixed order. Host detachment, blockades, siege and move-point cost
    /// come first. The recon test follows and may change the end state, which is then applied.
    /// Camouflage and view, fog and supply refreshes come next, and finally Reset with the callback
    /// set to true.
    /// </summary>
    protected void OnLastRegionReached()
    {
        if (pLastOccupiedRegion == null)
            Debug.Log("LAST OCCUPIED REGION NULL");

        RemoveFromHost();

        UpdateBlockades();

        UpdatePreviousSiege();

        // Move points are spent only when the stack actually left its region.
        if (pStackMovement.moveOutsideCurrentRegion)
        {
            movingStack.Moved(pStackMovement.moveCount);
        }

        // Hidden stacks never run a recon test.
        if (!movingStack.isHidden())
        {
            ReconTest();
        }

        // Engage battle
        if (pEndMovementState == EndMovementStateType.Battle)
        {
            Battle();
        }
        // Fusion only
        else if (pEndMovementState == EndMovementStateType.Fusion)
        {
            FusionWithDestinationAnchor();
        }
        // Engage battle & Fusion
        else if (pEndMovementState == EndMovementStateType.BattleAndFusion)
        {
            // Battle starts before the merge, so the battle sees the moving stack as a separate
            // stack.
            Battle();
            FusionWithDestinationAnchor();
        }
        // Nationality
        else if (pEndMovementState == EndMovementStateType.ChangeNationality)
        {
            ChangeNationality(pLastOccupiedRegion);
        }
        // Load in
        else if (pEndMovementState == EndMovementStateType.LoadInUnit)
        {
            LoadInUnit();
        }
        // Overrun, Load in structure
        else if (pEndMovementState == EndMovementStateType.Overrun)
        {
            Overrun(pLastOccupiedRegion);
        }
        else if (pEndMovementState == EndMovementStateType.LoadInStructure)
        {
            var ns = GM.nationSides.sideFor(movingStack);

            // Loading into a structure also claims the region when it is not already the mover's
            // and no enemy stands there.
            if (pLastOccupiedRegion.nationSide != ns && pLastOccupiedRegion.unitsEnemy(ns, false).isNullOrEmpty())
            {
                ChangeNationality(pLastOccupiedRegion);
            }

            LoadInStructure();
        }

        UpdateCamouflage();

        if (pLastOccupiedRegion != null)
        {
            pLastOccupiedRegionView.update();
        }

        movingView.UpdateView();
        movingView.OnLastRegionReached();

        GSM.map.updateFOW(true);

        (GM.phases.getPhase(GamePhaseType.Supply) as PhaseSupply)?.updateSupplyState(GM.sc, false, true);

        // This is the starting region; its flag and stacking info are refreshed along with the
        // last occupied region, since both changed.
        var finalRegion = GM.regions.viewForRegion(pStackMovement.firstRegion);
        // Stacking info is shown for the side currently watching; the current player is the
        // fallback when no watcher is reported.
        Player current = GM.sc.currentGameWatcher(true);
        if (current == null)
            current = GM.currentPlayer;

        if (finalRegion != null)
        {
            finalRegion.updateAnchorsView(RegionAnchorType.NationFlag);

            finalRegion.updateStackingInfo(current.nationSide);
        }

        GSM.hud.updateStackViewer();

        pLastOccupiedRegionView.updateAnchorsView(RegionAnchorType.NationFlag);

        pLastOccupiedRegionView.updateStackingInfo(current.nationSide);

        // Copied before Reset clears it; selection is dropped too, so the callback sees a clean
        // manager.
        var callback = onEndMovement;
        Reset();
        ResetSelection();

        if (callback != null)
            callback(movingView, true);
    }

    /// <summary>
    /// When merging, a hidden and a visible stack cannot stay mixed: whichever side is hidden is
    /// revealed. Entering a structure always reveals the moving stack.
    /// </summary>
    protected void UpdateCamouflage()
    {
        // Camouflage 
        if (pDestinationUnitView != null)
        {
            bool destHidden = pDestinationUnitView.units.isHidden();
            bool movingStackHidden = movingStack.isHidden();
            if (destHidden && !movingStackHidden)
            {
                pDestinationUnitView.units.setHidden(false);
            }
            else if (!destHidden && movingStackHidden)
            {
                movingStack.setHidden(false);
            }
        }
        // Remove camouflage on port embarking
        if (pDestinationStructureView != null)
        {
            movingStack.setHidden(false);
        }
    }

    #region Unit Selection

    /// <summary>
    /// True only when a view is set and currently selected.
    /// </summary>
    public bool lastSelectedUnitSelected
    {
        get { return movingView != null && movingView.selected; }
    }

    /// <summary>
    /// Deselects the previous view when it was selected, without touching the planning state.
    /// </summary>
    public void SetSelectedUnit(RegionAnchorUnitView unit)
    {
        if (lastSelectedUnitSelected)
        {
            movingView.setSelected(false);
        }

        movingView = unit;
    }

    /// <summary>
    /// Returns true when a selected view was deselected; movingView itself is kept.
    /// </summary>
    public bool ResetSelection()
    {
        bool regionResetted = false;
        if (lastSelectedUnitSelected)
        {
            movingView.setSelected(false);
            regionResetted = true;
        }

        return regionResetted;
    }
    #endregion

    #region Reset
    /// <summary>
    /// Clears every piece of movement state, including the StackMovement, destination views, last
    /// region, hover candidate, callback and the path and message flags, and marks the stack as at
    /// rest. movingView and its selection are kept; ResetSelection handles the selection.
    /// </summary>
    public void Reset()
    {
        // Unselect unit
        if (movingView != null)
        {
            movingView.mapPosition.Set(movingView.mapPosition.x, movingView.mapPosition.y, SharedData.regionAnchorUnitViewDepthLevel);
        }

        // Reset stack
        isBuildingMove = false;
        stackAtRest = true;
        if (pStackMovement != null)
        {
            // The movement is reset to zero entries before it is dropped.
            pStackMovement.Reset(0);
            pStackMovement = null;
        }
        pDestinationStructureView = null;
        pDestinationUnitView = null;
        pLastOccupiedRegion = null;
        lastAddCandidate = null;

        onEndMovement = null;
        showPath = false;
        showMessage = false;
    }
    #endregion

    #region AA
    /// <summary>
    /// Runs one quick air battle between the region's anti-aircraft units and the interceptable
    /// part of the moving stack. Leaders and panicked units do not shoot. The resulting statistics
    /// are stored, then every shooter view plays its fire animation. Only the last view's animation
    /// carries AAInterceptionTerminated, so the move resumes after the visuals.
    /// </summary>
    protected void AAInterception(UnitStack aaUnits)
    {
        int aaCount = aaUnits.count;
        // With nothing to fire or an uninterceptable stack, the termination runs at once so the
        // move continues.
        if (aaCount == 0 || movingStack.cannotBeIntercepted)
        {
            AAInterceptionTerminated(null);
            return;
        }

        var mvtStackAaBattle = movingStack.NewStackWith(u => !u.CannotBeIntercepted);

        QuickBattleController qBattleController;
        // If no quick battle can be set up, the move goes on as if nothing happened.
        if (!QuickBattleController.TryCreateQuickBattleController(aaUnits, mvtStackAaBattle,
            pLastOccupiedRegion, DomainType.Air, BattleRole.None, true, out qBattleController))
        {
            AAInterceptionTerminated(null);
            return;
        }

        // The shared round type is reset so a new battle starts from its first round.
        airRoundType.resetExecutions();
        qBattleController.AddRound(airRoundType.getNextInstance(qBattleController));

        UnitStack shootingUnits = aaUnits.withoutCategory(UnitCategoryType.Leader).withoutPanicked();
        qBattleController.SetShootingUnits(shootingUnits);
        qBattleController.antiAircraftBattleModifier();
        pLastBattleStats = qBattleController.quickBattle();
        MonoSingleton<StatisticManager>.Instance.addStatisticBattle(GM.currentScenario.currentTurn, GM.currentPlayer, pLastBattleStats);
        ACHM.add(AchievementStatType.StatBattleDone);

        if (GM.currentPlayer.isHuman)
            ACHM.add(AchievementStatType.StatKilledUnit, pLastBattleStats.killedBySide(GM.currentPlayer.nationSide));

        pLastOccupiedRegionView.outOfStructure(shootingUnits.withInsideStructure(true));
        var unitsView = pLastOccupiedRegionView.unitViewsFor(shootingUnits);
        int viewCount = unitsView == null ? 0 : unitsView.Count;
        // Every view but the last fires without a callback; for 3 views, views 0 and 1 fire alone
        // and view 2 fires with the termination callback.
        for (int i = 0; i < viewCount - 1; i++)
        {
            if (unitsView[i] == null)
                continue;
            unitsView[i].Fire(null);
        }

        if (viewCount != 0)
            unitsView[viewCount - 1].Fire(AAInterceptionTerminated);
        else
            AAInterceptionTerminated(null);
    }

    /// <summary>
    /// Resolves the effects of anti-aircraft fire. Dead units are removed and panicked units lose
    /// their move points and return home. Results are reported, then the move continues to a
    /// following dogfight, the next region or the end. If the region view is gone, the movement is
    /// simply reset.
    /// </summary>
    protected void AAInterceptionTerminated(RegionAnchorUnitView stackView)
    {
        RegionView rv = pLastOccupiedRegionView;

        if (rv == null)
        {
            Reset();
            ResetSelection();
            return;
        }

        rv.resetOnTop(true);
        NationSide ns = GM.nationSides.sideFor(movingStack);
        // Rebuilt with the same filters as the interception check, only to name the defending side
        // in the message.
        UnitStack defStack = rv.region.unitsEnemy(ns).aaUnits();
        // AA must be able to fire at air units and must not be air units themselves
        defStack = defStack.withCombatDomain(DomainType.Air);
        defStack = defStack.withoutMainMoveDomain(DomainType.Air);

        bool continueMove = true;

        RemoveFromHost();
        movingView.RemoveDeadUnits(true);

        // Panicked units abort: with 4 combat units of which all 4 panicked, the whole view
        // returns and the move stops; with 1 of 4 panicked, that unit is split off and returns
        // while the rest continue.
        UnitStack aborted = movingStack.panicked();
        aborted.emptyMove();
        int combatUnitsCount = movingStack.withCategory(UnitCategoryType.Combat).count;

        if (!aborted.isNullOrEmpty() && aborted.count == combatUnitsCount)
        {
            movingView.MoveToOrigin(true, null);
            continueMove = false;
        }
        // Split base stack if some units are aborted mission
        else if (!aborted.isNullOrEmpty() && aborted.count != combatUnitsCount)
        {
            movingView.Split(aborted, true).MoveToOrigin(true, null);
            movingStack.remove(aborted);
        }

        // Stop the move if no unit survived
        if (movingView.unitCount == 0)
            continueMove = false;

        // Clears the message so the results below are appended to an empty text.
        MsgIgSet(string.Empty, Color.white, false);

        if (pLastBattleStats != null)
        {
            if (pLastBattleStats.deathCountDefender != 0)
            {
                // The wording depends on whether the anti-aircraft units are naval.
                if (defStack.mainMoveDomain == DomainType.Sea)
                    MsgIgAppend(string.Format(L.str("Battle_Aerial_Naval_AA_Shot_Down"), L.str(GM.nationSides.sideFor(defStack).DisplayName), pLastBattleStats.deathCountDefender, L.str(ns.DisplayName)), Color.white, false);
                else
                    MsgIgAppend(string.Format(L.str("Battle_Aerial_AA_Shot_Down"), L.str(GM.nationSides.sideFor(defStack).DisplayName), pLastBattleStats.deathCountDefender, L.str(ns.DisplayName)), Color.white, false);
            }

            if (pLastBattleStats.panicCountAttacker != 0)
            {
                MsgIgAppend(string.Format(L.str("Battle_Aerial_Aircraft_Aborted"), pLastBattleStats.panicCountAttacker, L.str(ns.DisplayName)), Color.white, false);
            }

            if (movingStack.count != 0)
                MsgIgAppend(string.Format(L.str("Battle_Aerial_Survival_Proceeding"), L.str(ns.DisplayName)), Color.white, false);

            MsgIgShow(rv.region.position);
        }

        if (continueMove)
        {
            // interceptors are also present: dogfight follows
            if (paAandDogfight)
            {
                // When interceptors were also found here, the dogfight follows and handles the
                // continuation.
                Dogfight();
                return;
            }

            // get next move point
            var nextRegion1 = pStackMovement == null ? null : pStackMovement.Next(rv.region);
            if (nextRegion1 == null)
            {
                OnLastRegionReachedAfterAerialEvent();
            }
            else
            {
                MoveAir(pStackMovement.IndexOf(nextRegion1));
            }
        }
        else
        {
            // A stopped move still ends with a true callback, since the move took place even if it
            // was cut short.
            if (pLastOccupiedRegion != null)
            {
                pLastOccupiedRegionView.update();
            }

            movingView.UpdateView();

            var callback = onEndMovement;
            Reset();
            ResetSelection();

            if (callback != null)
                callback(movingView, true);
        }
    }
    #endregion

    #region Dogfight
    /// <summary>
    /// Sets up and runs a dogfight. When the moving stack intercepts, its interceptors fight enemy
    /// air units outside hosts plus hosted enemy interceptors; otherwise the interceptable moving
    /// units fight the defending interceptor stacks gathered on arrival. Units pulled out of ports
    /// and transports are recorded, defender views fire, and the last one hands over to
    /// DogfightAttackerFired.
    /// </summary>
    protected void Dogfight()
    {
        UnitStack attackerStack = null;
        UnitStack defenderStack = null;
        dogfightStackViews = new List<RegionAnchorUnitView>();

        // prepare the QBattleController

        if (pInterceptor == BattleRole.Attacker)
        {
            attackerStack = movingStack.airInterceptors();
            var outOfTransports = pLastOccupiedRegion.unitsEnemy(GM.nationSides.sideFor(movingStack), true).withMoveDomain(DomainType.Air);
            defenderStack = outOfTransports.NewStackWith(u => !u.InsideHost && !u.CannotBeIntercepted);
            defenderStack.AddStack(outOfTransports.NewStackWith(u => u.InsideHost && u.IsAirInterceptor));
        }
        else
        {
            attackerStack = movingStack.NewStackWith(u => !u.CannotBeIntercepted);
            defenderStack = pDefenseInterceptorStacks.ToUnitStack();
        }

        // With an empty side there is no fight, and the termination resumes the move.
        if (attackerStack.isNullOrEmpty() || defenderStack.isNullOrEmpty())
        {
            DogfightTerminated(null);
            return;
        }

        QuickBattleController qBattleController;
        if (!QuickBattleController.TryCreateQuickBattleController(attackerStack, defenderStack, pLastOccupiedRegion, DomainType.Air,
            pInterceptor, true, out qBattleController))
        {
            DogfightTerminated(null);
            return;
        }

        airRoundType.resetExecutions();
        qBattleController.AddRound(airRoundType.getNextInstance(qBattleController));
        // Only air-combat units shoot: the attacker's non-panicked ones and all of the defender's.
        var aaStacks = attackerStack.withCombatDomain(DomainType.Air, true).withoutPanicked();
        aaStacks.AddStack(defenderStack.withCombatDomain(DomainType.Air, true));

        qBattleController.SetShootingUnits(aaStacks);
        qBattleController.dogfightBattleModifier();
        pLastBattleStats = qBattleController.quickBattle();
        MonoSingleton<StatisticManager>.Instance.addStatisticBattle(GM.currentScenario.currentTurn, GM.currentPlayer, pLastBattleStats);
        ACHM.add(AchievementStatType.StatBattleDone);

        if (GM.currentPlayer.isHuman)
            ACHM.add(AchievementStatType.StatKilledUnit, pLastBattleStats.killedBySide(GM.currentPlayer.nationSide));


        // remove units from port
        var outViews = new List<RegionAnchorUnitView>();
        // Defenders inside structures and transports are brought out for the animation and kept in
        // dogfightStackViews so they can be hidden again afterwards.
        outViews.AddRange(GSM.map.outOfStructure(defenderStack.withInsideStructure(true), true));
        if (outViews.isNotEmpty())
            dogfightStackViews.AddRange(outViews);

        outViews.AddRange(GSM.map.outOfTransport(defenderStack.withInsideTransport(true), true));
        if (outViews.isNotEmpty())
            dogfightStackViews.AddRange(outViews);

        // fire with defender(s) and terminate by the attacker's stack fire
        var defenderStackViews = GSM.map.viewsFor(defenderStack);
        int count = defenderStackViews == null ? 0 : defenderStackViews.Count;
        // The defender views fire first; the last one's callback makes the moving stack answer.
        for (int i = 0; i < count - 1; i++)
        {
            if (defenderStackViews[i] == null)
                continue;
            defenderStackViews[i].Fire(null);
        }
        if (count != 0)
            defenderStackViews[count - 1].Fire(DogfightAttackerFired);
        else
            DogfightTerminated(null);
    }

    /// <summary>
    /// Second stage of the dogfight animation: the moving view fires back if it still has units
    /// able to fight in the move domain, otherwise the fight ends at once.
    /// </summary>
    protected void DogfightAttackerFired(RegionAnchorUnitView unit)
    {
        if (unit != null)
            unit.OnFireTerminated = null;

        if (movingView.units.withCombatDomain(moveDomain).count > 0)
            movingView.Fire(DogfightTerminated);
        else
            DogfightTerminated(movingView);
    }

    /// <summary>
    /// Resolves a dogfight. Opposing air units return or split off their panicked units, the
    /// dogfighters are hidden again, and dead units are removed from the structure and the moving
    /// view. The moving stack then either stops or continues, the results are reported, and the
    /// move goes on or ends with a true callback. The guard returns when neither battle statistics
    /// nor a movement exist.
    /// </summary>
    protected void DogfightTerminated(RegionAnchorUnitView unit)
    {
        if (pLastBattleStats == null && pStackMovement == null)
            return;

        if (unit != null)
            unit.OnFireTerminated = null;

        RegionView rv = pLastOccupiedRegionView;

        NationSide mine = GM.nationSides.sideFor(movingStack);
        UnitStack mastersStack = rv.region.unitsEnemy(mine, true);
        UnitStack aStack = mastersStack.withMainMoveDomain(DomainType.Air);
        aStack.AddStack(mastersStack.transportedUnits().withMainMoveDomain(DomainType.Air).withCombatDomain(DomainType.Air, true));

        bool proceedMove = true;

        RemoveFromHost();

        if (pLastBattleStats != null)
        {
            // Winning and losing are judged from the current player's side, not from the moving
            // stack's side.
            bool weWin = pLastBattleStats.winnerSide == GM.currentPlayer.nationSide;
            bool youWin = pLastBattleStats.winnerSide != GM.currentPlayer.nationSide && !pLastBattleStats.nothingHappened;

            // attacker(s) that fired!
            var airOppositeViews = rv.unitViewsFor(aStack);
            // Surviving opposing air units outside hosts return home if the current player won;
            // otherwise only their panicked units split off and return.
            int aoCount = airOppositeViews == null ? 0 : airOppositeViews.Count;
            for (int i = 0; i < aoCount; i++)
            {
                var unitView = airOppositeViews[i];
                if (unitView == null)
                    continue;

                if (unitView.insideStructure || unitView.insideTransport)
                    continue;

                bool unitIsAliveB4 = unitView.units != null && !unitView.units.isDead();

                unitView.RemoveDeadUnits(true);

                // (may) back if no dead
                if (unitIsAliveB4)
                {
                    if (weWin)
                        unitView.MoveToOrigin(true, null);
                    else if (unitView.units.panicCount(false) > 0)
                    {
                        UnitStack aborted = unitView.units.panicked();
                        unitView.Split(aborted, true).MoveToOrigin(true, null);
                    }
                }
            }

            // hide dogfighters away from port
            if (dogfightStackViews.isNotEmpty())
            {
                int outCount = dogfightStackViews.Count;
                for (int i = 0; i < outCount; i++)
                {
                    var outportUnitView = dogfightStackViews[i];
                    if (outportUnitView == null || outportUnitView.destroyed)
                        continue;
                    outportUnitView.regionView.hideAnchorsOut(null, null);
                }

                dogfightStackViews = null;
            }

            if (rv.structure != null)
                rv.structure.RemoveDeadUnits(GM.units);

            movingView.RemoveDeadUnits(true);

            UnitStack aborted2 = movingStack.panicked();
            int combatUnitsCount = movingStack.withCategory(UnitCategoryType.Combat).count;

            // The moving view goes home and stops when all its combat units panicked or the
            // current player lost the fight.
            if ((!aborted2.isNullOrEmpty() && aborted2.count == combatUnitsCount) | youWin )
            {
                if (movingView.destroyed == false && movingView.unitCount > 0)
                    movingView.MoveToOrigin(true, null);
                proceedMove = false;
            }
            // Split base stack if some units are aborted mission
            else if (!aborted2.isNullOrEmpty() && aborted2.count != combatUnitsCount)
            {
                movingView.Split(aborted2, true).MoveToOrigin(true, null);
                movingStack.remove(aborted2);
            }
            // check for returns to base due to abort
            if (youWin)
            {
                // if youWin, set the stack MP to 0
                movingStack.emptyMove();
            }
            else
            {
                aborted2.emptyMove();
            }

            // Stop the move if no unit survived
            movingView.RemoveDeadUnits(true);
            // Dead units are removed again after the splits, and an empty view stops the move.
            if (movingView.unitCount == 0)
                proceedMove = false;

            MsgIgSet(string.Empty, Color.white, false);
            // A fight with no death and no panic on either side gets the all-missed message
            // instead of winner and loser lines.
            bool allMissed = pLastBattleStats.deathCountLoser == 0 && pLastBattleStats.deathCountWinner == 0
                && pLastBattleStats.panicCountLoser == 0 && pLastBattleStats.panicCountWinner == 0;

            if (pLastBattleStats.deathCountLoser != 0)
            {
                MsgIgAppend(string.Format(L.str("Battle_Aerial_Dogfight_Shot_Down"), 
                    L.str(pLastBattleStats.winnerSide.DisplayName), pLastBattleStats.deathCountLoser, L.str(pLastBattleStats.loserSide.DisplayName)), Color.white, false);
            }

            if (pLastBattleStats.deathCountWinner != 0)
            {
                MsgIgAppend(string.Format(L.str("Battle_Aerial_Dogfight_Shot_Down"),
                    L.str(pLastBattleStats.loserSide.DisplayName), pLastBattleStats.deathCountWinner, L.str(pLastBattleStats.winnerSide.DisplayName)), Color.white, false);
            }

            if (pLastBattleStats.panicCountLoser != 0)
            {
                MsgIgAppend(string.Format(L.str("Battle_Aerial_Dogfight_Aircraft_Aborted"),
                    pLastBattleStats.panicCountLoser, L.str(pLastBattleStats.loserSide.DisplayName)), Color.white, false);
            }

            if (pLastBattleStats.panicCountWinner != 0)
            {
                MsgIgAppend(string.Format(L.str("Battle_Aerial_Dogfight_Aircraft_Aborted"),
                    pLastBattleStats.panicCountWinner, L.str(pLastBattleStats.winnerSide.DisplayName)), Color.white, false);
            }

            if (allMissed)
            {
                MsgIgAppend(L.str("Battle_Aerial_Dogfight_AllMissed"), Color.white);
            }
            else
            {
                MsgIgAppend(string.Format(L.str("Battle_Aerial_Dogfight_Won"), L.str(pLastBattleStats.winnerSide.DisplayName)), Color.white, false);
                MsgIgAppend(string.Format(L.str("Battle_Aerial_Dogfight_Lost"), L.str(pLastBattleStats.loserSide.DisplayName)), Color.white, false);
            }

            MsgIgShow(rv.region.position);
        }

        // A continuing move takes its next step from the region where the fight happened.
        if (proceedMove)
        {
            // get next move point
            var nextRegion2 = pStackMovement == null ? null : pStackMovement.Next(rv.region);
            if (nextRegion2 == null)
            {
                OnLastRegionReachedAfterAerialEvent();
            }
            else
            {
                MoveAir(pStackMovement.IndexOf(nextRegion2));
            }
        }
        else
        {
            if (pLastOccupiedRegion != null)
            {
                pLastOccupiedRegionView.update();
            }

            movingView.UpdateView();

            var callback = onEndMovement;
            Reset();
            ResetSelection();

            if (callback != null)
                callback(movingView, true);
        }
    }
    #endregion

    #region Recon
    /// <summary>
    /// Tries to reveal hidden enemies in the last occupied region. Units that already failed a
    /// recon test there are excluded. Air and sea units test one at a time until one succeeds,
    /// while land stacks test as a whole. Success reveals the enemies and may turn the end state
    /// into a battle; failure records the tested units until the next phase.
    /// </summary>
    protected void ReconTest()
    {
        NationSide ns = GM.nationSides.sideFor(movingStack);
        UnitStack useFulMoving = new UnitStack(movingStack);
        // Skipped under ForceMove, without a last region, or when no hidden enemy is present.
        if (pLastOccupiedRegion == null || !pLastOccupiedRegion.hasHiddenEnemyUnit(ns) || ForceMove)
            return;

        // decompte the units that had been reconned already in this region
        Region reg = pLastOccupiedRegion;
        // Each ReconTestDone modifier lists units that already tested here, and they are removed
        // from the candidates.
        ModificatorList lmod2 = reg.GetModifiers().withEffect(ModificatorEffectType.ReconTestDone);
        int countMod = lmod2.count;
        for (int i = 0; i < countMod; ++i)
        {
            Modificator lmod = lmod2[i];
            if(lmod.refIds.isNotNullNorEmpty())
                for (int j = 0; j < lmod.refIds.Count; ++j)
                {
                    useFulMoving.removeUnit(lmod.refIds[j]);
                }
        }

        if (useFulMoving.count == 0)
            return;

        bool reconOK = false;
        UnitStack alreadyReconned;

        // air and sea units test one by one
        if (moveDomain == DomainType.Air || moveDomain == DomainType.Sea)
        {
            // For 3 air units where the second succeeds, the loop stops after it, and units 1 and
            // 2 are the ones counted as tested.
            countMod = useFulMoving.count;
            alreadyReconned = new UnitStack();
            UnitStack eachOneByOne = new UnitStack();
            for (int i = 0; i < countMod; ++i)
            {
                eachOneByOne.clear();
                eachOneByOne.addUnit(useFulMoving[i]);
                alreadyReconned.addUnit(useFulMoving[i]);
                reconOK = MovementRules.ReconTest(eachOneByOne, ns, reg);
                if (reconOK)
                    break;
            }
        }
        else
        {
            // land
            alreadyReconned = useFulMoving;
            // The whole land stack makes one test, so every unit counts as tested.
            reconOK = MovementRules.ReconTest(useFulMoving, ns, reg);
        }

        if (reconOK)
        {
            MsgIgSet(string.Format(L.str("Movement_Aerial_Successful_Recon"), 
                L.str(ns.DisplayName), L.str(pLastOccupiedRegion.name)), Color.green, false);
            UnitStack enemyStack = pLastOccupiedRegion.unitsEnemy(GM.nationSides.sideFor(movingStack), false);
            if (!enemyStack.isNullOrEmpty())
            {
                enemyStack.setHidden(false);

                pLastOccupiedRegionView.updateUnitAnchorsView(false);
                // The state is recomputed with the revealed enemies; only a battle state changes
                // the end state, and anything else sets it to None.
                RegionState endState = MovementRules.CalculateMoveState(pLastOccupiedRegion, new StackMovement(movingStack, ns, movingStack.mainMoveDomain), movingStack);
                pEndMovementState = endState == RegionState.MoveSelectedBattle ? EndMovementStateType.Battle : EndMovementStateType.None;
            }
        }
        else
        {
            MsgIgSet(string.Format(L.str("Movement_Aerial_Failed_Recon"), 
                L.str(ns.DisplayName), L.str(pLastOccupiedRegion.name)), Color.red, false);
            // The failed units are stored by id until the next phase, so they cannot retry in this
            // region before then.
            Modificator modifier = new Modificator(ModificatorEffectType.ReconTestDone, ModificatorType.Alteration,
                ModificatorDurationType.NextPhase, "Units that have performed a recon test in this regions",
                alreadyReconned.ToList().coreModelsToGuidList(), GM.currentPhase.type, null , true);
            reg.AddModifier(modifier);
        }

        MsgIgShow(pLastOccupiedRegion.position);
    }
    #endregion

    #region Arrow
    /// <summary>
    /// Does nothing without showPath or an arrow model; the arrow starts with two points at the
    /// moving view.
    /// </summary>
    protected void CreateArrowView()
    {
        if (!showPath)
            return;

        var theme = UIM.theme;
        var arrowModel = theme.arrowModel;
        if (arrowModel != null)
        {
            pMovementArrow = ArrowBuilder.create("PELVABEXMovementArrow", new List<Vector3>() { movingView.mapPosition, movingView.mapPosition },
                arrowModel.model, GSM.map.transform);
        }
    }

    /// <summary>
    /// Redraws the arrow from the path positions, with the first point pinned to the view's
    /// position. An in-region move collapses to a two-point arrow. The colour follows the last
    /// region's state with its HSV value changed by 0.3.
    /// </summary>
    protected void RebuildArrow()
    {
        if (pMovementArrow == null || pStackMovement == null || movingView == null)
            return;

        if (pStackMovement.count > 1)
        {
            var posList = pStackMovement.ToPosList();
            if (posList.isNullOrEmpty())
                return;

            posList[0] = movingView.mapPosition;
            pMovementArrow.set(posList);
        }

        // A move inside one region only needs the segment from the view to the arrow's first
        // point.
        if (pStackMovement.moveInsideCurrentRegion && pMovementArrow.count > 2)
        {
            var relativePosList = new List<Vector3>(2);
            relativePosList.Add(movingView.mapPosition);
            relativePosList.Add(pMovementArrow.getAt(0));
            pMovementArrow.set(relativePosList);
        }

        // color
        if (pStackMovement.count != 0)
        {
            Color col = SharedData.colorForState(pStackMovement.lastRegion.state, true);
            col = Colors.changeHSVValue(col, 0.3f);
            pMovementArrow.color = col;
        }
    }

    /// <summary>
    /// Lets the arrow head follow the pointer between region changes.
    /// </summary>
    public void UpdateArrow(Vector3 arrowDest)
    {
        if (pMovementArrow != null)
        {
            pMovementArrow.setHeadPos(arrowDest);
        }
    }

    /// <summary>
    /// Safe to call repeatedly; the field is nulled after the arrow is destroyed.
    /// </summary>
    protected void DestroyArrowView()
    {
        if (pMovementArrow != null)
        {
            pMovementArrow.destroy();
            pMovementArrow = null;
        }
    }
    #endregion

    #region Others
    /// <summary>
    /// Picks and highlights the destination that matches the planned state. Embarking selects the
    /// first friendly stack view in the region able to carry the moving stack; loading into a
    /// structure or moving to port selects the region's port view. Any other state, or an embark
    /// with no suitable carrier, clears both highlights and references.
    /// </summary>
    protected void UpdateDestinationAnchors(RegionState selState, RegionView destRegionView)
    {
        if (selState == RegionState.MoveSelectedPassEmbark)
        {
            NationSide ns = GM.nationSides[movingStack];
            var ranchs = destRegionView.unitViewsForSide(ns);
            if (ranchs != null)
            {
                for (int i = 0; i < ranchs.Count; ++i)
                {
                    UnitStack us = ranchs[i].units;
                    if (us == null)
                        continue;
                    if (us.canTransport(movingStack) == TransportCasesType.Ok)
                    {
                        pDestinationUnitView = destRegionView.unitViewFor(us);
                        pDestinationUnitView.SetHighlighted(true, Color.green);
                        return;
                    }
                }
            }
        }
        else if (selState == RegionState.MoveSelectedPassLoadInStructure || selState == RegionState.MoveSelectedPassToPort)
        {
            RegionAnchorStructure s = destRegionView.region.port;
            pDestinationStructureView = (RegionAnchorStructureView)destRegionView.viewFor(s);
            pDestinationStructureView.setHighlighted(true, Color.green);
            return;
        }

        if (pDestinationUnitView != null)
        {
            pDestinationUnitView.StopHighlight();
        }

        if (pDestinationStructureView != null)
        {
            pDestinationStructureView.stopHighlight();
        }

        pDestinationUnitView = null;
        pDestinationStructureView = null;
    }

    /// <summary>
    /// Removes failing regions from the path unless the last region itself fails, in which case the
    /// path is kept so the failure stays visible. The loop runs from the end so removals do not
    /// shift unvisited indices. The move cost is then recomputed.
    /// </summary>
    protected void CleanStackMovement()
    {
        if (pStackMovement == null || pStackMovement.count == 0)
            return;

        Region lastRegion = pStackMovement.lastRegion;
        if (lastRegion != null && MovementRules.MovementFails(lastRegion.state))
        {
            return;
        }

        for (int i = pStackMovement.count - 1; i >= 0; i--)
        {
            if (MovementRules.MovementFails(pStackMovement[i].state))
                pStackMovement.Remove(i, true);
        }

        pStackMovement.UpdateMoveCost();

        if (showPath)
            RebuildArrow();
    }
    #endregion

    #region Messages
    /// <summary>
    /// All message helpers target the dynamic in-game message.
    /// </summary>
    protected static void MsgIgHide()
    {
        MonoSingleton<InGameMessageManager>.Instance.hide(UIMessageType.Dynamic);
    }

    protected static void MsgIgAppend(string text, Color color = default, bool localize = true)
    {
        MonoSingleton<InGameMessageManager>.Instance.setColor(color);
        MonoSingleton<InGameMessageManager>.Instance.appendText(text, localize, UIMessageType.Dynamic);
    }

    protected static void MsgIgSet(string msg, Color color, bool localize = true)
    {
        MonoSingleton<InGameMessageManager>.Instance.setColor(color);
        MonoSingleton<InGameMessageManager>.Instance.setText(msg, localize, UIMessageType.Dynamic);
    }

    /// <summary>
    /// When the structure is full, the message quotes the stacking the structure would hold in the
    /// move domain with the mover added; for example 4 already inside plus a stack worth 3 gives 7.
    /// </summary>
    public static void DisplayEntranceErrorMessage(Structure destStruct, UnitStack stackMoving, DomainType moveDomain, StructureEntrance entrance, Vector3 pos)
    {
        int howManyMore = 0;
        if (entrance == StructureEntrance.Full)
        {
            var struct_stack = destStruct.ToStack;
            if (struct_stack != null)
                // np to test if struct_stack is null/empty: stackMoving is never and destStruct shall not be (doubtful atm)
                //  however sidestep of null reference exception just in case something is very wrong about contradictory pieces of data
                howManyMore = struct_stack.withMoveDomain(moveDomain).stackingValue + stackMoving.stackingValue;
        }

        MsgIgShow(LocalTypes.structureEntranceErrorMsg(destStruct, entrance, moveDomain, howManyMore), pos, Color.yellow);
    }

    protected static void MsgIgShow(string msg, Vector3 pos, Color color, bool localize = true)
    {
        MonoSingleton<InGameMessageManager>.Instance.setColor(color);
        MonoSingleton<InGameMessageManager>.Instance.showDynamic(msg, pos, localize);
    }

    protected static void MsgIgShow(Vector3 pos)
    {
        MonoSingleton<InGameMessageManager>.Instance.showDynamic(pos);
    }

    /// <summary>
    /// Builds the available-range and cost line, or an empty string when no units move; infinite
    /// movement shows the infinity symbol instead of a range.
    /// </summary>
    protected static string MsgMoveCost(double cost, UnitStack movingStack)
    {
        if (movingStack.isNullOrEmpty())
            return string.Empty;

        string actualMoveRange = movingStack.infiniteMovement() ? SharedData.InfiniteSymbol : movingStack.moveRange().ToString();
        return $"{L.str("General_MovePoints")} {L.str("General_Available_Shortened")}: {actualMoveRange} / {L.str("General_Cost")}: {cost.ToString()}";
    }

    /// <summary>
    /// Shows the planning message for a region state: the localised text for the state, the
    /// immobile-units warning when units stay behind, the path for land moves, and the card or
    /// event behind the region's acceptance rule. The move cost line is always appended, so an
    /// active movement is required.
    /// </summary>
    protected void ShowSelectStateMessage(RegionState state, Region region, Vector2 pos, DomainType domain)
    {
        Color col = SharedData.colorForState(state, false);
        string msg = string.Empty;

        // Air moves use the scenario's air stacking limit; others use the region's limit or the
        // terrain default when no region is given.
        int stackLimit = domain == DomainType.Air ? GM.currentScenario.RegionAirStackingLimit(region) : (region?.GetStackingLimit ?? SharedData.TerrainDefaultStackingLimit);

        switch (state)
        {
            case RegionState.MoveNotPlayable:
                msg = L.str("Movement_Region_Not_Playable");
                break;
            case RegionState.MoveSelectedNoCombatUnit:
                msg = L.str("Movement_Stack_Has_No_UC");
                break;
            case RegionState.MoveSelectedCrush:
                msg = L.str("Movement_Stack_Crush_Enemy");
                break;
            case RegionState.MoveSelectedCrushNoCombatUnit:
                msg = L.str("Movement_Stack_Crush_Enemy");
                break;
            case RegionState.MoveSelectedBattle:
                msg = L.str("Movement_Engage_Battle");
                break;
            case RegionState.MoveSelectedBattleAndOverstacking:
                msg = string.Format(L.str("Movement_Battle_And_Overstacking"), stackLimit);
                break;
            case RegionState.MoveSelectedNoLeader:
                msg = L.str("Movement_Stack_Leader_Needed");
                break;
            case RegionState.MoveSelectedIsolatedSeaLeaders:
                msg = L.str("Movement_Stack_SeaLeaders_Isolated");
                break;
            case RegionState.MoveSelectedNoUnitCanFight:
                msg = L.str("Movement_No_Unit_Can_Fight");
                break;
            case RegionState.MoveSelectedNoMoveLeft:
                msg = L.str("Movement_No_More_Remaining_Moves");
                break;
            case RegionState.MoveSelectedSiege:
                msg = L.str("Movement_Engage_Siege");
                break;
            case RegionState.MoveSelectedBlockade:
                msg = L.str("Movement_Engage_Blocus");
                break;
            case RegionState.MoveSelectedBreaksBlockade:
                msg = L.str("Movement_Breaks_Blocus");
                break;
            case RegionState.MoveSelectedConquer:
                msg = L.str("Movement_Conquer_Region");
                break;

            case RegionState.MoveSelectedPass:
                if (pStackMovement != null && pStackMovement.disembark)
                {
                    msg = L.str("Movement_Disembark");
                }
                else
                {
                    msg = L.str("Movement_Valid_Move");
                }
                break;
            case RegionState.MoveSelectedPassLoadInUnit:
                msg = L.str("Movement_Load_In_Unit");
                break;
            case RegionState.MoveSelectedPassLoadInStructure:
                msg = L.str("Movement_Load_In_Structure");
                break;
            case RegionState.MoveSelectedPassFromPort:
                msg = L.str("Movement_From_Port");
                break;
            case RegionState.MoveSelectedPassToPort:
                msg = L.str("Movement_To_Port");
                break;
            case RegionState.MoveSelectedPassEmbark:
                msg = L.str("Movement_Embark");
                break;
            case RegionState.MoveSelectedInvalidEmbarkNoTransport:
                msg = L.str("Movement_Invalid_Embark_No_Transport");
                break;
            case RegionState.MoveSelectedInvalidEmbarkNoTransportCapacity:
                msg = L.str("Movement_Invalid_Embark_No_Transport_Capacity");
                break;
            case RegionState.MoveSelectedInvalidEmbarkNoValidConnection:
                msg = L.str("Movement_Invalid_Embark_No_Valid_Connection");
                break;
            case RegionState.MoveSelectedPassDisembark:
                msg = L.str("Movement_Disembark");
                break;
            case RegionState.MoveSelectedOverstacking:
                msg = string.Format(L.str("Movement_Region_Is_Difficult"), stackLimit);
                break;
            case RegionState.MoveSelectedCrossedEnemy:
                msg = L.str("Movement_Stack_Cross_Enemy");
                break;
            case RegionState.MoveSelectedRegionInBattle:
                msg = L.str("Movement_Stack_Allied_In_Battle");
                break;
            case RegionState.MoveUnitNotAccepted:
                msg = L.str("Movement_Stack_Not_Accepted");
                break;
            case RegionState.MoveUnitIndigenousCannotLeave:
                msg = L.str("Movement_Stack_Indigenous_Cannot_Leave");
                break;
            case RegionState.MoveUnitNotAcceptedDiplomacy:
                msg = L.str("Movement_Stack_Not_Accepted");
                break;
            case RegionState.MoveNotAuthorized:
                msg = L.str("Movement_Stack_Not_Accepted");
                break;

            case RegionState.MoveSelectedInvalidDomain:
                msg = L.str("Movement_Domain_Invalid");
                break;

            case RegionState.MoveSelectedInvalidDisembark:
                msg = L.str("Movement_Disembark_Invalid");
                break;

            case RegionState.MoveSelectedAntiAircraft:
                msg = L.str("Movement_AntiAircraft_Presence");
                break;

            case RegionState.MoveSelectedIntercept:
                msg = L.str("Movement_Possible_Interception");
                break;

            case RegionState.MoveSelectedAntiAircraftAndOverstacking:
                msg = string.Format(L.str("Movement_AntiAircraftAndOverstacking_Presence"), stackLimit);
                break;

            case RegionState.MoveSelectedInterceptAndOverstacking:
                msg = string.Format(L.str("Movement_Possible_InterceptionAndOverstacking"), stackLimit);
                break;

            case RegionState.MoveSelectedInvalidConnection:
                if (pStackMovement != null && !TextUtil.isNullOrEmpty(pStackMovement.lastError))
                {
                    msg = pStackMovement.lastError;
                }
                else
                {
                    msg = L.str("Movement_Connexion_Invalid");
                }
                break;
            case RegionState.MoveSelectedFail:
                msg = L.str("Movement_Not_Valid_Move");
                break;
        }

        // Non-land stacks with infinite movement show no message for a valid pass.
        if (movingStack.mainMoveDomain != DomainType.Land && state == RegionState.MoveSelectedPass && movingStack.infiniteMovement())
        {
            if (state == RegionState.MoveSelectedPass)
                MsgIgHide();
            return;
        }

        // For valid moves the immobile-units warning comes first and the state text is appended
        // below it in the state's colour.
        if (MovementRules.MovementPossibleWithEvent(state) || MovementRules.MovementPossible(state))
        {
            if (unitsWillBeLeftBehind)
            {
                MsgIgSet("Movement_Stack_SomeUnitsImmobile", Color.red);
                // append below
                MsgIgAppend(msg, col, false);
            }
            else
            {
                MsgIgSet(msg, col, false);
            }
        }
        else
        {
            MsgIgSet(msg, col, false);
        }

        if (pStackMovement != null && movingStack.mainMoveDomain == DomainType.Land)
            MsgIgAppend(pStackMovement.PathToString("\n"), Color.white);

        // try to find the game event effect if any (fetch the origin of the blocus) [Cards for ex]
        if (region.acceptModificator != null && region.acceptModificator?.originObject != null)
        {
            var effect = region.acceptModificator?.originObject as GameEventEffect;
            if (effect != null)
            {
                if (effect.evt is Card)
                {
                    MsgIgAppend(L.str("Tooltip_Card") + " " + L.str(effect.evt.name));
                }
                else if (effect.evt is ScenarioEvent)
                {
                    MsgIgAppend(L.str("Tooltip_Event") + " " + L.str(effect.evt.name));
                }
            }
        }

        MsgIgAppend(MsgMoveCost(pStackMovement.ComputeMoveCost(true), movingStack), col, false);
        MsgIgShow(pos);
    }

    /// <summary>
    /// Places the message at the next-to-last path region, or the last one for a single-entry path,
    /// so it sits just before the hovered region; without a path it goes to the origin.
    /// </summary>
    protected void ShowSelectStateMessage(Region region, DomainType domain)
    {
        Vector2 pos = Vector2.zero;
        if (pStackMovement != null && pStackMovement.count != 0)
        {
            Region reg = pStackMovement.nextToLastRegion;
            if (reg == null)
                reg = pStackMovement.lastRegion;
            if (reg != null)
                pos = reg.position;
        }

        ShowSelectStateMessage(region.state, region, pos, domain);
    }
    #endregion
}
