/*
 * Runs the reinforcement phase screen as a chain of callbacks. It first pops revive effects one at
 * a time and queues each one's reinforcement, then works through the phase's reinforcements in
 * turn. For each reinforcement, a unit choice and a destination (region, stack or structure) may
 * be taken from the human through map clicks and the main button, or from a random pick and an AI
 * helper. Units are then placed into a region, structure, transporter, existing stack or force
 * pool, and the results are added to a summary list. After that, heal effects are popped in turn,
 * and the scene shows the summary or moves to the next phase. The current reinforcement and the
 * four request fields are shared by every step and are cleared before each new reinforcement.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GUIPhaseSupply;

/// <summary>
/// AwakeGui has to run before anything else, because it sets phase and reinfInfos and starts the
/// callback chain that drives every other private method here.
/// </summary>
public class GUIPhaseReinforcements : GUIRegionListScene
{
    /// <summary>
    /// Highlight colour applied to a stack view when the player picks it as the destination in
    /// onStackClicked.
    /// </summary>
    readonly UnityEngine.Color selectedColor = UnityEngine.Color.green;

    public GameObject summaryListRoot;
    public GUITextArrowButton mainButton;
    public UnitStackContainerView arrivingUnitsContainer;

    /// <summary>
    /// Stays null when the current phase is not a reinforcement phase, and AwakeGui then stops
    /// before starting any step.
    /// </summary>
    PhaseReinforcement phase = null;
    /// <summary>
    /// The reinforcement being processed, replaced by each nextReinforcement call; null once the
    /// phase has none left.
    /// </summary>
    Reinforcement currentReinf = null;
    /// <summary>
    /// Destination requests for the current reinforcement. getDestinationRequest fills at most one
    /// of them, and resetDestinationSelection plus resetRequests clear them before the next
    /// reinforcement.
    /// </summary>
    RegionSelectionRequest regionRequest = null;
    StackSelectionRequest stackRequest = null;
    StructureSelectionRequest structureRequest = null;
    /// <summary>
    /// Set when the reinforcement lets the player choose which units arrive; getArrivingUnits then
    /// reads the selection from it instead of the reinforcement's own unit list.
    /// </summary>
    UnitSelectionRequest unitRequest = null;

    /// <summary>
    /// Successful results shown in the summary; the position of each entry is the index handed to
    /// its summary row and read back by showReinforcementsDetails.
    /// </summary>
    List<ReinforcementResult> reinfInfos = null;

    /// <summary>
    /// The destination request currently shown; updateMainButton uses its title as the button text
    /// while the selection is incomplete.
    /// </summary>
    UserSelectionRequest currentRequest = null;
    RegionAnchorUnitView selectedStackView = null;
    RegionAnchorStructureView selectedStructureView = null;
    RegionView selectedRegionView = null;
    // For Fog Of War: if Stack is selected in a Structure => invalidate the view of the stack
    List<RegionView> regionWithStructureStacks = null;

    /// <summary>
    /// Kept across the recursive applyReviveEffects calls so that, when the effect's callback
    /// re-enters, its reinforcement can be queued before the next effect is popped.
    /// </summary>
    ReviveUnitsEffect currentReviveEffect = null;

    /// <summary>
    /// Stack views switched to selectable for a stack request, kept so resetDestinationSelection
    /// can switch every one of them back off.
    /// </summary>
    List<RegionAnchorUnitView> selectableStackViews = null;

    /// <summary>
    /// Becomes true as soon as addReinforcementsToSummary adds any row; at the end of the heal
    /// effects it decides whether the summary window opens.
    /// </summary>
    bool showSummary = false;

    // =============================== GUI methods

    public override void AwakeGui()
    {
        // Set before the base setup call, so the value is already in place while base.AwakeGui
        // runs.
        isPhaseScene = true;

        base.AwakeGui();

        // If the current phase is not a PhaseReinforcement the method returns here. reinfInfos
        // then stays null, and addReinforcementsToSummary ignores every call.
        phase = GM.currentPhase as PhaseReinforcement;
        if (phase == null)
            return;

        reinfInfos = new List<ReinforcementResult>();

        showSummary = false;

        if (darkFilter != null)
            darkFilter.SetActive(false);

        // Starts the whole chain: revive effects, then each reinforcement, then heal effects, then
        // the summary or the next phase.
        applyReviveEffects();

        // Change Next Phase button Glow
        if (nextPhaseButton != null)
        {
            nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonFullColor);
            nextPhaseButton.glow(true);
        }
    }



    /// <summary>
    /// Handles one effect per call and passes itself as the completion callback. Trace with effects
    /// A and B: call 1 pops A and applies it; call 2 queues A's reinforcement and pops B; call 3
    /// queues B's reinforcement, finds the list empty and moves on to nextReinforcement.
    /// </summary>
    void applyReviveEffects()
    {
        // With no revive list at all, the phase goes straight to the reinforcements.
        if (phase?.reviveEffects == null)
        {
            nextReinforcement();
            return;
        }

        // Only the effect that has just finished is queued here. A popped null leaves
        // currentReviveEffect null, so the recursive call queues nothing for it.
        if (currentReviveEffect?.reinforcement != null)
        {
            phase.addToNextReinforcements(currentReviveEffect.reinforcement);
        }

        if (phase.reviveEffects.Count > 0)
        {
            currentReviveEffect = phase.reviveEffects.Pop();

            if (currentReviveEffect != null)
            {
                GameEventActivator.Instance.ApplySingleEffect(currentReviveEffect, applyReviveEffects);
            }
            else
            {
                applyReviveEffects();
            }
        }
        else
        {
            // nextReinforcement runs before the field is cleared, so the effect is still set
            // during that call and is not queued a second time afterwards.
            nextReinforcement();
            currentReviveEffect = null;
        }
    }

    /// <summary>
    /// Processes one reinforcement. Reinforcements that teleport or cannot be applied are skipped
    /// by recursing, so each skipped one adds one level of call depth. When getNextReinforcement
    /// returns null, the heal effects take over.
    /// </summary>
    void nextReinforcement()
    {
        GUICards guiCards = GM.gameScene.guiCards;
        ScenarioController sc = GM.sc;

        guiCards.stopActiveCardHighlight();

        // Must run before resetRequests, because it reads the request fields to know which map
        // highlights to undo; with the order reversed, the previous selection would stay
        // highlighted.
        resetDestinationSelection();

        resetRequests();

        currentReinf = phase.getNextReinforcement();

        if (currentReinf != null)
        {
            if (currentReinf.eventEffect != null)
            {
                // Prevent effect already used to activate the event to be triggered once again
                currentReinf.eventEffect.unlockActivationTest();
            }

            // Reinforcement cannot be applied
            if (currentReinf.teleport || !currentReinf.CanBeApplied(sc, true))
            {
                nextReinforcement();
                return;
            }

            if (currentReinf.evt != null)
            {
                guiCards.highlightActiveCard(currentReinf.evt as Card);
            }

            // A unit request means the units must be chosen first. For a computer player, random
            // picks up to maxSelectedItems are made at once; for a human, the request manager runs
            // the selection and calls getDestinationRequest when it is done.
            unitRequest = currentReinf.GetUnitRequest();

            if (unitRequest != null)
            {
                if (!GM.currentPlayer.isHuman)
                {
                    unitRequest.selectRandomItems(unitRequest.maxSelectedItems);
                    getDestinationRequest();
                }
                else
                {
                    UserSelectionRequestManager requestManager = GM.gameScene.requestManager;

                    requestManager.init(new List<UserSelectionRequest>() { unitRequest }, getDestinationRequest, mainButton, arrivingUnitsContainer);
                    requestManager.start();
                }
            }
            else
            {
                // Without a unit request, any random unit choice the reinforcement needs is made
                // here before the destination step.
                if (currentReinf.NeedsRandomUnitChoice())
                    currentReinf.MakeRandomUnitChoice();

                getDestinationRequest();
            }
        }
        else
        {
            applyHealEffects();
        }
    }

    /// <summary>
    /// Asks the reinforcement which kind of destination it needs. A null request means the
    /// destination is already fixed, so the units are placed at once and the flow moves to the next
    /// reinforcement.
    /// </summary>
    void getDestinationRequest()
    {
        ScenarioController sc = GM.sc;

        UserSelectionRequest req = currentReinf.GetDestinationRequest(sc.Regions);

        if (req == null)
        {
            // This local list hides the field of the same name; the summary rows are added through
            // addReinforcementsToSummary, and the field itself is not touched here.
            List<ReinforcementResult> reinfInfos = applyCurrentReinforcement();
            if (reinfInfos != null)
            {
                addReinforcementsToSummary(reinfInfos, currentReinf.evt);

                nextReinforcement();
            }
            else
                nextReinforcement();

            return;
        }

        // Save request
        if ((req.GetType() == typeof(RegionSelectionRequest)) && (regionRequest == null))
            regionRequest = req as RegionSelectionRequest;
        else if ((req.GetType() == typeof(StackSelectionRequest)) && (stackRequest == null))
            stackRequest = req as StackSelectionRequest;
        else if ((req.GetType() == typeof(StructureSelectionRequest)) && (structureRequest == null))
            structureRequest = req as StructureSelectionRequest;
        else
            throw new Exception("The selection request returned by the current reinforcement does not allow to select a destination");

        // A computer player gets its destination from the AI helper, which also applies the
        // reinforcement; a human gets clickable map items and the main button.
        if (GM.currentPlayer.isComputer)
        {
            selectDestinationAI();
        }
        else
        {
            // Trigger user selection
            initDestinationSelection();
        }
    }

    /// <summary>
    /// Returns the units the player chose when a unit request exists, otherwise the reinforcement's
    /// own actual units, wrapped in a new UnitStack.
    /// </summary>
    UnitStack getArrivingUnits()
    {
        if (currentReinf == null)
            return null;

        UnitStack regEntryUnits;
        if (unitRequest != null)
            regEntryUnits = new UnitStack(unitRequest.getSelection() as List<Unit>);
        else
            regEntryUnits = new UnitStack(currentReinf.actualUnits);

        return regEntryUnits;
    }

    /// <summary>
    /// Places the arriving units and returns one result per placement, or null when nothing can be
    /// placed. Units are first filtered to the current side and, except for force pool arrivals, to
    /// units not already on the map. A target leader or unit on the map decides the destination
    /// first; the destination type is used only when that placement produced no result.
    /// </summary>
    List<ReinforcementResult> applyCurrentReinforcement()
    {
        List<ReinforcementResult> resultsinfos = new List<ReinforcementResult>();
        NationSide currNationSide = GM.players.current.nationSide;

        // Null is returned before any placement when there is no reinforcement or when a request
        // still lacks items.
        if ((currentReinf == null) || !allRequestsSatisfied())
            return null;

        UnitStack arrivingUnits = getArrivingUnits();
        if (arrivingUnits == null)
            return null;

        arrivingUnits = arrivingUnits.withSide(currNationSide);

        // Example: three arriving units with one already On_Map and a region destination leave
        // two; with InForcePool all three are kept.
        if (currentReinf.destType != ReinforcementDestination.InForcePool)
            arrivingUnits = arrivingUnits.withoutStatus(UnitStatusType.On_Map);

        // When every unit is filtered out, null is returned, so callers skip the summary.
        if (arrivingUnits.count == 0)
            return null;

        arrivingUnits.setHidden(true);

        if (currentReinf.initiallyAltered)
            arrivingUnits.setAltered();

        // Get destination anchor
        Unit destAnchorUnit = currentReinf.targetLeader ?? currentReinf.targetUnit;
        // The target leader is preferred over the target unit. A target that is off the map, or in
        // no region, aborts only when onlyWithTarget is set; otherwise the destination type
        // decides below.
        if (destAnchorUnit != null)
        {
            Region destReg = GM.sc.Regions.regionWith(destAnchorUnit, true, true);
            if ((destReg == null) || (destAnchorUnit.PoolStatus != UnitStatusType.On_Map))
            {
                if (currentReinf.onlyWithTarget)
                    return null;
            }
            else
            {
                // A target inside a structure sends the units into that structure; a target in a
                // transporter loads them into it; otherwise they join the target's region.
                Structure s = (destAnchorUnit.InsideStructure == true) ? GM.sc.Structures.withUnit(destAnchorUnit) : null;
                if (s != null)
                {
                    List<ReinforcementResult> results = addStackToStructure(arrivingUnits, s);
                    if (results != null)
                        resultsinfos.AddRange(results);

                    // Replace unit with arriving units
                    if (hasSuccess(results) && currentReinf.replaceTarget)
                    {
                        // The target is removed only if at least one placement succeeded. The
                        // replacing unit id is the first arriving unit, which exists because count
                        // was checked above, and the dead unit is then cleared from the structure.
                        GM.units.KillUnit(destAnchorUnit, UnitDamageCause.ReplacedByOther, arrivingUnits[0].id, false);
                        s.RemoveDeadUnits(GM.units);
                    }
                }
                else if (destAnchorUnit.InsideTransport)
                {
                    Unit transp = GM.sc.Units.GetTransporter(destAnchorUnit);
                    List<ReinforcementResult> results = addStackToTransporter(arrivingUnits, transp, currNationSide);
                    if (results != null)
                        resultsinfos.AddRange(results);

                    // Replace unit with arriving units
                    if (hasSuccess(results) && currentReinf.replaceTarget)
                    {
                        GM.units.KillUnit(destAnchorUnit, UnitDamageCause.ReplacedByOther, arrivingUnits[0].id, false);
                        // For the transporter case, the replaced target is also unloaded from its
                        // transporter after being killed.
                        transp.RemoveTransportedUnit(destAnchorUnit);
                    }
                }
                else
                {
                    List<ReinforcementResult> results = addStackToRegion(arrivingUnits, destReg, currNationSide);
                    if (results != null)
                        resultsinfos.AddRange(results);

                    // Replace unit with arriving units
                    if (hasSuccess(results) && currentReinf.replaceTarget)
                    {
                        GM.units.KillUnit(destAnchorUnit, UnitDamageCause.ReplacedByOther, arrivingUnits[0].id, false);
                        // Clears the dead target from the region and refreshes its unit anchors,
                        // so the replaced unit's view is removed from the map.
                        destReg.removeDeadUnits(GM.units);

                        RegionView rv = GSM.map.viewFor(destReg);
                        if (rv != null)
                            rv.updateAnchorsView(RegionAnchorType.UnitsStack, false);
                    }
                }
            }
        }
        else if (currentReinf.onlyWithTarget)
            return null;

        // Reached only when target-based placement added nothing, either because there was no
        // target or because the target could not be used.
        if (resultsinfos.Count == 0)
        {
            switch (currentReinf.destType)
            {
                case ReinforcementDestination.None:
                    break;

                case ReinforcementDestination.InForcePool:
                    // With no destination nation, nothing is registered, and an empty list, not
                    // null, is returned.
                    if (currentReinf.destNation != null)
                    {
                        // Register units in Nation Force Pool
                        string infoStr = L.str("Reinforcements_InForcePool") + ": " + L.str(currentReinf.destNation.name);
                        for (int i = 0; i < arrivingUnits.count; i++)
                        {
                            Unit u = arrivingUnits[i];

                            // Each unit becomes a buyable force pool unit of the destination
                            // nation instead of being put on the map.
                            GM.units.SetUnitStatus(u, UnitStatusType.In_Force_Pool);

                            u.CanBeBought = true;
                            u.SetNation(currentReinf.destNation);
                        }

                        resultsinfos.Add(new ReinforcementResult(arrivingUnits, infoStr));
                    }
                    break;

                case ReinforcementDestination.OnBiggestStack:
                    List<UnitStackList> batches = currentReinf.GetSuitableDestinationStacks(GM.sc.Regions);
                    // Candidate stacks are kept only if their main move domain matches the
                    // reinforcement's actual units, so sea units join sea stacks and so on.
                    batches.RemoveAll((e) => { return (e.mainMoveDomain != currentReinf.actualUnits.mainMoveDomain); });
                    if (batches.Count > 0)
                    {
                        // Sorted by unit count, largest first: stacks of 2, 5 and 3 units give 5
                        // first, and the arrivals join that stack.
                        batches.Sort(delegate (UnitStackList x, UnitStackList y)
                        {
                            return y.unitCount.CompareTo(x.unitCount);
                        });

                        List<ReinforcementResult> results = addStackToExistingStack(arrivingUnits, batches[0], currNationSide);
                        if (results != null)
                            resultsinfos.AddRange(results);
                    }
                    break;

                case ReinforcementDestination.OnFriendlyStack:
                    {
                        UnitStackList destStack = currentReinf.GetDestinationStack();
                        if (destStack != null)
                        {
                            List<ReinforcementResult> results = addStackToExistingStack(arrivingUnits, destStack, currNationSide);
                            if (results != null)
                                resultsinfos.AddRange(results);
                        }
                        break;
                    }

                case ReinforcementDestination.OnSpecifiedStructure:
                    Structure s = currentReinf.GetDestinationStructure();
                    if (s != null)
                    {
                        // addStackToStructure always returns a list, never null, so AddRange needs
                        // no null check here.
                        resultsinfos.AddRange(addStackToStructure(arrivingUnits, s));
                    }
                    break;

                case ReinforcementDestination.OnSpecifiedRegion:
                // Both region cases use the region stored on the reinforcement;
                // arrivesInRegionStructure makes the units enter that region's structure instead
                // of the open region.
                case ReinforcementDestination.OnUserChoosenRegion:
                    {
                        Region r = currentReinf.GetDestinationRegion();
                        if (r != null)
                        {
                            List<ReinforcementResult> results = addStackToRegion(arrivingUnits, r, currNationSide, currentReinf.arrivesInRegionStructure);
                            if (results != null)
                                resultsinfos.AddRange(results);
                        }
                    }
                    break;

                default:
                    // Any other destination type gives null, so nothing is reported for it.
                    return null;
            }
        }


        HUD hud = GM.gameScene.hud;
        // If a successful placement joined units that are currently shown as selected in the HUD,
        // the accepted units are added to that view. The loop stops at the first match, so only
        // one result is merged.
        List<Unit> selectedStackUnits = hud.unitStackViewer.unitStackCtnrSelectedView.stack().ToList();
        for (int i = 0; i < resultsinfos.Count; i++)
        { 
            if (resultsinfos[i].isSuccess)
            {
                var currInfo = resultsinfos[i];
                if (currInfo.previousUnits != null)
                {
                    if (currInfo.previousUnits.ToList().FindAll((u) => selectedStackUnits.Contains(u)).Count > 0)
                    {
                        hud.unitStackViewer.unitStackCtnrSelectedView.AddStack(currInfo.acceptedUnits, true, null, null);

                        break;
                    }
                }
            }
        }
        return resultsinfos;
    }

    // Destination is a stack => add units to that existing stack next to the stacked units
    List<ReinforcementResult> addStackToExistingStack(UnitStack stack, UnitStackList destination, NationSide currSide)
    {
        // Joins an existing stack by placing the units where that stack's first unit is: inside
        // the stack's structure if that structure belongs to the current side, otherwise in the
        // open region.
        if ((stack == null) || (destination == null) || (currSide == null))
            return null;

        ScenarioController sc = GM.sc;

        Structure s = sc.Structures.withUnit(destination.firstUnit);
        Region r = sc.Regions.regionWith(destination.firstUnit, true, false);
        // A missing region gives DomainType.None here, so the function returns early and the
        // region-null check below is then always passed.
        if ((r?.domain ?? DomainType.None) == DomainType.None)
            return null;

        // Add new stack in structure...
        if ((s != null) && currSide.contains(s.Nation))
        {
            return addStackToStructure(stack, s);
        }

        // ... or add new stack outside structure
        if (r != null)
        {
            return addStackToRegion(stack, r, currSide);
        }

        return null;
    }

    List<ReinforcementResult> addStackToRegion(UnitStack arrivingUnits, Region r, NationSide currSide, bool inStructure = false)
    {
        // Null inputs give null, not a failure result. A request for the region's structure places
        // units only if that structure is friendly and meets the reinforcement's structure type;
        // otherwise the returned list is empty.
        if ((arrivingUnits == null) || (r == null) || (currSide == null))
            return null;

        List<ReinforcementResult> resultInfos = new List<ReinforcementResult>();
        UnitStack notAcceptedUnits = new UnitStack();

        UnitStack filteredUnits = new UnitStack(arrivingUnits);
        DomainType unitsDomain = arrivingUnits.mainMoveDomain;

        // In structure
        if (inStructure)
        {
            Structure s = r.structure;
            if ((s != null) && currSide.contains(s.Nation) && s.MeetsTypeCondition(currentReinf.structureType))
            {
                resultInfos.AddRange(addStackToStructure(filteredUnits, s));
            }
        }
        // Outside of structure
        else
        {
            // previousStack stays null unless the units join an existing allied anchor, so a
            // result for a new or reused anchor has no earlier units.
            UnitStack previousStack = null;
            UnitStack removedUnits;

            string infoStr = "";
            bool removedAll = false;

            // Remove naval/ground units from region if not adjusted
            if ((unitsDomain == DomainType.Land) || (unitsDomain == DomainType.Sea))
            {
                if (r.domain == DomainType.Sea)
                {
                    removedUnits = filteredUnits.withoutMoveDomain(DomainType.Sea);
                    if (!removedUnits.isNullOrEmpty())
                    {
                        notAcceptedUnits.AddStack(removedUnits);
                        infoStr = L.str("Reinforcements_CannotAddNotSeaUnitsToSeaRegion");
                    }
                }
                else if (r.domain == DomainType.Land)
                {
                    removedUnits = filteredUnits.withoutMoveDomain(DomainType.Land);
                    if (!removedUnits.isNullOrEmpty())
                    {
                        notAcceptedUnits.AddStack(removedUnits);
                        infoStr = L.str("Reinforcements_CannotAddNotLandUnitsToLandRegion");
                    }
                }
            }

            // Remove not suitable forbidden units from region
            removedUnits = r.forbiddenUnits(filteredUnits);
            if (!removedUnits.isNullOrEmpty())
            {
                notAcceptedUnits.AddStack(removedUnits);
                if (!TextUtil.isNullOrEmpty(infoStr))
                    infoStr += "\n";
                infoStr += L.str("Reinforcements_CannotAddForbiddenUnitsToRegion");
            }

            // Every rejected unit, by domain or by the region's forbidden list, is taken out of
            // the stack placed in the open region.
            filteredUnits.remove(notAcceptedUnits);

            if (filteredUnits.count == 0)
                removedAll = true;

            // When the region has a structure, rejected units go into it instead, where the
            // structure's own port and airport filters apply. The rejection list and message are
            // then dropped from this region's result.
            if ((notAcceptedUnits.count > 0) && (r.structure != null))
            {// Place not adjusted units in structure if any
                resultInfos.AddRange(addStackToStructure(notAcceptedUnits, r.structure));
                notAcceptedUnits = null;
                infoStr = null;
            }

            List<SideResourcesTension> trInfos = new List<SideResourcesTension>();

            // Add positioned units in region
            if (!removedAll)
            {
                RegionView rView = GM.gameScene.map.viewFor(r);

                // Add not already positioned units to existing stack in the region
                List<DomainType> otherDomains = filteredUnits.commonMoveDomains();
                otherDomains.Remove(unitsDomain);
                RegionAnchorUnit rFreeAnchor = r.firstAlliedAnchorUnit(currSide, unitsDomain, otherDomains);
                // If no allied anchor fits, a free anchor slot is enabled and reused, and its view
                // is created with the unit creation effect.
                if (rFreeAnchor == null)
                {
                    rFreeAnchor = r.firstFreeAnchorUnit();
                    if (rFreeAnchor != null)
                    {
                        rFreeAnchor.enabled = true;

                        // Add stack to anchor
                        rFreeAnchor.addStack(GM.units, filteredUnits);

                        (rView.addAnchorView(rFreeAnchor, true, false, VisualFXType.Creation_Scale_A, SharedData.visualFXCreateUnit) as RegionAnchorUnitView)?.UpdateOpacity(false);
                    }
                }
                else
                {
                    previousStack = rFreeAnchor.stacks.ToUnitStack();

                    // Add stack to anchor
                    rFreeAnchor.addStack(GM.units, filteredUnits);
                }

                // Create new anchor if necessary
                if (rFreeAnchor == null)
                {
                    // Create Unit Anchor View above Nation Flag if present, otherwise above region pinpoint
                    rFreeAnchor = new RegionAnchorUnit(r);
                    // A new anchor sits at the nation flag's position when the region has one,
                    // otherwise at the region's position, with z set to the anchor view depth
                    // level.
                    if (r.nationFlag != null)
                    {
                        rFreeAnchor.regionPosition = r.nationFlag.regionPosition;
                        rFreeAnchor.mapPosition = r.nationFlag.mapPosition;
                    }
                    else
                    {
                        rFreeAnchor.regionPosition = Vector3.zero;
                        rFreeAnchor.mapPosition = new Vector3(r.position.x, r.position.y, SharedData.regionAnchorUnitViewDepthLevel);
                    }

                    // The final positions start equal to the initial ones.
                    rFreeAnchor.finalMapPosition = rFreeAnchor.mapPosition;
                    rFreeAnchor.finalRegionPosition = rFreeAnchor.regionPosition;

                    // Add stack to anchor
                    rFreeAnchor.addStack(GM.units, filteredUnits);

                    (rView.createNewAnchorView(rFreeAnchor, true, VisualFXType.Creation_Scale_A, SharedData.visualFXCreateUnit) as RegionAnchorUnitView)?.UpdateOpacity(false);
                }

                // Pay necessary points if allied (or free if enemy)
                trInfos.AddRange(GM.sc.updateBattleStatus(r, false));

                // Update siege: new units arrived in siegued region => sieged
                PhaseSiege.SetSiege(r, SiegeRules.IsInSiege(r, GM.sc));

                // Update hex status
                if (rView != null)
                {
                    // Refreshes the unit anchors, the battle marker, the structure and nation flag
                    // anchors and the colour, since new units can change who holds the region or
                    // whether a battle is on.
                    rView.updateUnitAnchorsView(false);
                    rView.setInBattle(r.isInBattle);
                    rView.updateAnchorsView(RegionAnchorType.BattleSymbol, false);
                    rView.updateAnchorsView(RegionAnchorType.Structure, false);
                    rView.updateAnchorsView(RegionAnchorType.NationFlag, false);
                    rView.updateColor();
                    if (rView.sideColorOn)
                        rView.showSideColor(true);
                }
            }

            // Inserted first so the region result comes before any structure result added above
            // for rejected units.
            resultInfos.Insert(0, (notAcceptedUnits != null) ? new ReinforcementResult(filteredUnits, L.str(r.name), r, previousStack, notAcceptedUnits, infoStr)
                                                            : new ReinforcementResult(filteredUnits, L.str(r.name), r, previousStack, null, string.Empty));

            if (trInfos.Count > 0)
            {
                // Treasury, victory points and tension index are updated from the side resource
                // changes of the battle status update. Example: changes of -2 and +5 add +3 to the
                // tension index. The HUD refreshes only when one of the three actually changed.
                bool envRes = GM.sc.Players.updateTreasury(trInfos);

                bool envVP = GM.sc.Players.updateVPs(trInfos);

                bool indexChanged = false;
                int deltaTI = SideResourcesTension.sumTIChanges(trInfos);
                if (deltaTI != 0)
                {
                    GM.sc.Current.tensionIndex += deltaTI;
                    indexChanged = true;
                }

                if (envRes || envVP || indexChanged)
                    GSM.hud.updateHUDInfos();
            }
        }

        return resultInfos;
    }

    List<ReinforcementResult> addStackToTransporter(UnitStack arrivingUnits, Unit transporter, NationSide side)
    {
        // Invalid input, or a transporter of another side, gives a single failure result rather
        // than null.
        List<ReinforcementResult> resultInfos = new List<ReinforcementResult>();

        string infoStr = "";

        if ((arrivingUnits.isNullOrEmpty()) || (transporter == null) || (side == null) || !side.contains(transporter.Nation))
        {
            resultInfos.Add(new ReinforcementResult(false));
            return resultInfos;
        }

        // The transporter's current cargo is read before the load, for the result's earlier units;
        // with no cargo, an empty stack is used.
        UnitStack previousTransportedUnits = transporter.TransportedUnits;
        if (previousTransportedUnits == null)
            previousTransportedUnits = new UnitStack();

        // AddTransportedUnit hands back the units it would not take; the accepted units are the
        // arrivals minus those.
        UnitStack rejectedReinfUnits = transporter.AddTransportedUnit(GM.units, arrivingUnits);

        UnitStack acceptedUnits = new UnitStack(arrivingUnits);

        Region transpReg = GM.regions.regionWith(transporter, false, false);

        if (rejectedReinfUnits.count > 0)
        {
            acceptedUnits.remove(rejectedReinfUnits);
            infoStr = L.str("Reinforcements_CannotLoadUnitsIntoTransporter");
        }

        resultInfos.Add(new ReinforcementResult(acceptedUnits, L.str(transporter.name), transpReg, previousTransportedUnits, rejectedReinfUnits, infoStr));

        return resultInfos;
    }

    List<ReinforcementResult> addStackToStructure(UnitStack arrivingUnits, Structure s)
    {
        // A null stack or structure gives a single failure result. Otherwise the units are
        // filtered and the survivors are added, even if none are left, and one result is always
        // returned.
        List<ReinforcementResult> resultInfos = new List<ReinforcementResult>();
        UnitStack notAcceptedUnits = new UnitStack();

        string infoStr = "";

        if ((arrivingUnits == null) || (s == null))
        {
            resultInfos.Add(new ReinforcementResult(false));
            return resultInfos;
        }

        UnitStack filteredUnits = new UnitStack(arrivingUnits);

        // Remove naval units if structure not port
        if (!s.IsPort)
        {
            UnitStack removedNavalUnits = filteredUnits.withSingleMoveDomain(DomainType.Sea);
            if (removedNavalUnits.count > 0)
            {
                filteredUnits.remove(removedNavalUnits);
                notAcceptedUnits.AddStack(removedNavalUnits);

                infoStr = L.str("Reinforcements_CannotAddSeaUnitsToNotPort");
            }
        }

        // Remove air units if structure not airport
        if (!s.IsAirport)
        {
            UnitStack removedAirUnits = filteredUnits.withSingleMoveDomain(DomainType.Air);
            if (removedAirUnits.count > 0)
            {
                filteredUnits.remove(removedAirUnits);
                notAcceptedUnits.AddStack(removedAirUnits);
                if (infoStr != "")
                    infoStr += "\n";
                infoStr += L.str("Reinforcements_CannotAddAirUnitsToNotAirport");
            }
        }

        // Remove units that cannot be placed in standard structure
        if (!s.IsPort && !s.IsAirport)
        {
            // In a structure that is neither port nor airport, any unit without land movement is
            // rejected as well.
            UnitStack removedUnits = filteredUnits.withoutMoveDomain(DomainType.Land);
            if (removedUnits.count > 0)
            {
                filteredUnits.remove(removedUnits);
                notAcceptedUnits.AddStack(removedUnits);
                if (infoStr != "")
                    infoStr += "\n";
                infoStr += L.str("Reinforcements_CannotAddNotLandUnitsToStandardStructure");
            }
        }

        // Remove not suitable forbidden units from struct region
        Region r = GM.regions.withStructure(s);
        if (r != null)
        {
            UnitStack rRemovedUnits = r.forbiddenUnits(filteredUnits);
            if (rRemovedUnits.count > 0)
            {
                filteredUnits.remove(rRemovedUnits);
                notAcceptedUnits.AddStack(rRemovedUnits);
                if (infoStr != "")
                    infoStr += "\n";
                infoStr += L.str("Reinforcements_CannotAddForbiddenUnitsToRegion");
            }
        }

        // The structure's stacks are read before the add, so the result can show what was there
        // before.
        UnitStack previousStack = s.Stacks?.ToUnitStack();

        // Add in structure
        s.AddStack(GM.units, filteredUnits);

        resultInfos.Add(new ReinforcementResult(filteredUnits, L.str(s.name), r, previousStack, notAcceptedUnits, infoStr));

        // Update structure status
        if (r != null)
        {
            RegionView rView = GM.regions.viewForRegion(r);
            if (rView != null)
            {
                rView.updateAnchorsView(RegionAnchorType.Structure, false);
            }
        }

        return resultInfos;
    }

    /// <summary>
    /// A request that is not set counts as satisfied, so with no requests at all this returns true.
    /// </summary>
    bool allRequestsSatisfied()
    {
        if ((unitRequest != null) && (!unitRequest.hasEnoughItems))
            return false;

        if ((structureRequest != null) && (!structureRequest.hasEnoughItems))
            return false;

        if ((stackRequest != null) && (!stackRequest.hasEnoughItems))
            return false;

        if ((regionRequest != null) && (!regionRequest.hasEnoughItems))
            return false;

        return true;
    }

    /// <summary>
    /// Makes the one destination request interactive. Map click callbacks and the main button
    /// listener are set up, the arriving units are shown, and the matching items are marked
    /// selectable. Region requests are checked first, then stack requests, then structure requests.
    /// </summary>
    void initDestinationSelection()
    {
        RegionController regCtrl = GM.sc.Regions;
        Map map = GM.gameScene.map;

        NationSide currSide = GM.currentPlayer.nationSide;
        int regCount = regCtrl.count;

        // Get arriving units
        UnitStack arrivingUnits = getArrivingUnits();
        if (arrivingUnits == null)
            return;

        // Activate Interactions for selecting region
        map.setRegionInteractions(true, true);
        map.onRegionClicked = onRegionClicked;
        map.onStructureClicked = onStructureClicked;
        map.onUnitStackClicked = onStackClicked;

        // Change main button text
        if (mainButton != null)
        {
            mainButton.show(true, true);
            mainButton.setInteractable(false);

            mainButton.removeAllListeners();
            mainButton.addListener(onSelectionsDone);
        }

        // Reset selected units
        selectedStackView = null;
        selectedRegionView = null;
        selectedStructureView = null;
        selectableStackViews = null;

        if (arrivingUnitsContainer != null)
        {
            arrivingUnitsContainer.AddStack(arrivingUnits);
            arrivingUnitsContainer.show(true);
        }

        // Request required for destination
        if (regionRequest != null)
        {
            // A null list of regions makes every enabled region with a view selectable.
            List<Region> availableRegions = regionRequest.getSelectableItems() as List<Region>;

            // Zoom in on selectable regions if any
            GSM.map.frameRegions(availableRegions);

            for (int i = 0; i < regCount; i++)
            {
                Region r = regCtrl[i];
                if (r.enabled)
                {
                    RegionView rv = map.viewFor(r);
                    if (rv == null)
                        continue;

                    if ((availableRegions == null) || availableRegions.Contains(r))
                        rv.setRegionState(RegionState.Selectable);
                    else
                        rv.setRegionState(RegionState.NotSelectable);
                }
            }

            currentRequest = regionRequest;
        }
        else if (stackRequest != null)
        {
            // For a friendly structure whose stack is selectable, that stack is shown through a
            // view outside the structure. The structure's own stack entry is removed from the
            // request, and the outside view's stacks are added instead when their first unit
            // matches an available stack.
            currentRequest = stackRequest;
            regionWithStructureStacks = new List<RegionView>();

            List<UnitStackList> availableStacks = new List<UnitStackList>(stackRequest.getSelectableItems() as List<UnitStackList>);

            selectableStackViews = new List<RegionAnchorUnitView>();

            for (int i = 0; i < regCount; i++)
            {
                Region r = regCtrl[i];
                if (r.enabled)
                {
                    Structure s = r.structure;
                    RegionAnchorUnitView structAnchor = null;

                    RegionView rv = map.viewFor(r);
                    if (rv == null)
                        continue;

                    // Stack in structure
                    if ((s != null) && (s.Nation != null) && (s.Stacks != null) && currSide.contains(s.Nation) && availableStacks.Contains(s.Stacks))
                    {
                        structAnchor = rv.outOfStructure();
                        // Each such region is recorded so resetDestinationSelection can destroy
                        // the temporary views afterwards.
                        regionWithStructureStacks.Add(rv);
                        stackRequest.removeSelectableItem(s.Stacks);
                    }

                    // Add structure out view if belongs to available stacks
                    if ((structAnchor != null) && (availableStacks.FindAll((e) => e.firstUnit == structAnchor.stacks.firstUnit).Count > 0))
                    {
                        structAnchor.setSelectable(true);
                        selectableStackViews.Add(structAnchor);
                        stackRequest.addSelectableItem(structAnchor.stacks);
                    }

                    List<RegionAnchorUnitView> views = rv.UnitViews();
                    if (views != null)
                    {
                        for (int j = 0; j < views.Count; j++)
                        {
                            if (availableStacks.Contains(views[j].stacks))
                            {
                                views[j].setSelectable(true);
                                selectableStackViews.Add(views[j]);
                            }
                        }
                    }
                }
            }
        }
        else if (structureRequest != null)
        {
            currentRequest = structureRequest;
            regionWithStructureStacks = new List<RegionView>();

            // Only structures of the current side are made selectable, and structure info is
            // hidden while choosing.
            List<Structure> availableStructures = structureRequest.getSelectableItems() as List<Structure>;

            // Hide structure infos
            map.showInfosStructure = false;

            for (int i = 0; i < availableStructures.Count; i++)
            {
                Structure s = availableStructures[i];

                if (!currSide.contains(s.Nation))
                    continue;

                Region r = regCtrl.withStructure(s);
                if (r != null)
                {
                    RegionView rv = map.viewFor(r);
                    if (rv == null)
                        continue;

                    RegionAnchorStructureView structView = rv.structureView();
                    if (structView != null)
                        structView.setSelectable(true);
                }
            }
        }

        // The button stays disabled until updateMainButton finds every request satisfied.
        mainButton.gameObject.SetActive(true);
        mainButton.setInteractable(false);

        updateMainButton();
    }

    /// <summary>
    /// Only drops the references; the on-map cleanup is done by resetDestinationSelection, which
    /// must run first.
    /// </summary>
    void resetRequests()
    {
        regionRequest = null;
        unitRequest = null;
        stackRequest = null;
        structureRequest = null;
    }

    /// <summary>
    /// Undoes whatever initDestinationSelection set up for the request kinds still set: region
    /// states, temporary stack views outside structures, selectable stack views and selectable
    /// structures. Then it hides the main button.
    /// </summary>
    void resetDestinationSelection()
    {
        RegionController regCtrl = GM.sc.Regions;
        Map map = GM.gameScene.map;

        if (regionRequest != null)
        {
            int regCount = regCtrl.count;

            for (int i = 0; i < regCount; i++)
            {
                Region r = regCtrl[i];
                if (r.enabled)
                {
                    RegionView rv = map.viewFor(r);
                    if (rv == null)
                        continue;

                    rv.setRegionState(RegionState.None);
                }
            }

            regionRequest = null;
        }

        if (regionWithStructureStacks != null)
        {
            int count1 = regionWithStructureStacks.Count;
            RegionView rv = null;

            List<RegionAnchorUnit> units = null;
            int count2 = 0;

            // In each recorded region with a structure, every non-empty anchor inside the
            // structure has its view destroyed immediately before the anchors are refreshed.
            for (int i = 0; i < count1; i++)
            {
                rv = regionWithStructureStacks[i];
                if ((rv == null) || (rv.region == null) || !rv.region.hasStructure)
                    continue;

                units = rv.region.unitsAnchors();
                count2 = units.Count;
                for (int j = 0; j < count2; j++)
                {
                    if ((units[j].unitCount != 0) && units[j].insideStructure)
                    {
                        rv.viewFor(units[j]).DestroyViewImmediate(true);
                        rv.updateUnitAnchorsView(false);
                    }
                }
            }

            regionWithStructureStacks = null;
            selectedRegionView = null;
        }

        if (stackRequest != null)
        {
            if (selectableStackViews != null)
            {
                for (int i = 0; i < selectableStackViews.Count; i++)
                {
                    if (selectableStackViews[i] != null)
                        selectableStackViews[i].setSelectable(false);
                }

                selectableStackViews = null;
            }

            stackRequest = null;
            selectedStackView = null;
        }

        if (structureRequest != null)
        {
            List<Structure> availableStructures = structureRequest.getSelectableItems() as List<Structure>;
            for (int i = 0; i < availableStructures.Count; i++)
            {
                Structure s = availableStructures[i];

                Region r = regCtrl.withStructure(s);
                if (r != null)
                {
                    RegionView rv = map.viewFor(r);
                    if (rv == null)
                        continue;

                    RegionAnchorStructureView structView = rv.structureView();
                    if (structView != null)
                        structView.setSelectable(false);
                }
            }

            structureRequest = null;
            selectedStructureView = null;

            // Structure info, hidden while a structure was being chosen, is shown again.
            map.showInfosStructure = true;
        }

        if (mainButton != null)
        {
            mainButton.gameObject.SetActive(false);
            mainButton.setInteractable(false);
        }
    }

    void onRegionClicked(RegionView rv, PointerEventData data)
    {
        // Clicks count only while a region request is active, and only one region stays selected:
        // the previous one goes back to selectable before the new one is taken.
        if (rv == null || currentReinf == null || regionRequest == null)
            return;

        // Un-highlight previous region
        if (selectedRegionView != null && !(selectedStackView == rv) && regionRequest.isSelectable(rv.region))
        {
            selectedRegionView.setRegionState(RegionState.Selectable);
            regionRequest.unselectItem(selectedRegionView.region);
        }

        // Highlight selected region
        if (regionRequest.selectItem(rv.region))
        {
            selectedRegionView = rv;
            rv.setRegionState(RegionState.Selected);
        }

        updateMainButton();
    }

    void onStructureClicked(RegionAnchorStructureView structureView)
    {
        NationSide side = GM.currentPlayer.nationSide;

        // Clicks on a structure of another side are ignored; otherwise the earlier choice is
        // released before the new one is selected and flashed.
        if (structureView == null || currentReinf == null || structureRequest == null)
            return;

        Structure s = structureView.structure;
        if (!side.contains(s.Nation))
            return;

        // Un-highlight previous structure
        if (selectedStructureView != null && structureRequest.isSelectable(s))
        {
            selectedStructureView.setSelectable(true);
            structureRequest.unselectItem(selectedStructureView.structure);
        }

        // Highlight selected structure
        if (structureRequest.selectItem(s))
        {
            selectedStructureView = structureView;
            selectedStructureView.setSelected(true);
            selectedStructureView.setFlashing(true);
        }

        updateMainButton();
    }

    void onStackClicked(RegionAnchorUnitView stackView)
    {
        NationSide side = GM.currentPlayer.nationSide;

        // The side check uses one nation of the clicked stacks; the previous pick returns to
        // selectable before the new stack is highlighted and flashed.
        if (stackView == null || currentReinf == null || stackRequest == null)
            return;

        UnitStackList stacks = stackView.stacks;
        if (!side.contains(stacks.getOneNation()))
            return;

        // Un-highlight previous stack
        if (selectedStackView != null && stackRequest.isSelectable(stacks))
        {
            selectedStackView.setSelectable(true);
            stackRequest.unselectItem(selectedStackView.stacks);
        }

        // Highlight selected stack
        if (stackRequest.selectItem(stackView.stacks))
        {
            selectedStackView = stackView;
            stackView.SetHighlighted(true, selectedColor);
            stackView.SetFlashing(true);
        }

        updateMainButton();
    }

    /// <summary>
    /// Shows the validate text when every request is satisfied, otherwise the title of the current
    /// request with the button disabled.
    /// </summary>
    void updateMainButton()
    {
        if (mainButton == null)
            return;

        if (allRequestsSatisfied())
        {
            mainButton.setInteractable(true);
            if (!GM.currentPlayer.isComputer)
                mainButton.setInteractable(true);

            mainButton.setText(L.str("Reinforcements_Validate"));
        }
        else
        {
            mainButton.setInteractable(false);
            mainButton.setText(L.str(currentRequest.title));
        }
    }

    /// <summary>
    /// Called by the main button and by the AI path. Units are placed only when every request is
    /// satisfied, but the flow moves to the next reinforcement either way.
    /// </summary>
    void onSelectionsDone()
    {
        if (allRequestsSatisfied())
        {
            List<ReinforcementResult> infos = applyCurrentReinforcement();

            if (arrivingUnitsContainer != null)
                arrivingUnitsContainer.reset();

            if (infos != null)
            {
                addReinforcementsToSummary(infos, currentReinf.evt);
            }
        }

        nextReinforcement();
    }

    // =============================== Heal Units

    void applyHealEffects()
    {
        // Uses the same pop-and-callback pattern as the revive effects, and highlights the card
        // holding each effect while it runs. When the list is empty, a human or a debugging
        // session sees the summary if it has rows. Otherwise a computer player closes the scene
        // and a human gets the next phase button.
        GUICards guiCards = GM.gameScene.guiCards;

        if (phase?.healEffects == null)
        {
            return;
        }

        if (phase.healEffects.Count > 0)
        {
            HealUnitsEffect effect = phase.healEffects.Pop();

            if (effect != null)
            {
                Card card = GM.cards.cardWithEffect(effect);
                guiCards.highlightActiveCard(card);

                GameEventActivator.Instance.ApplySingleEffect(effect, applyHealEffects);
            }
        }
        else
        {
            if (showSummary)
            {
                if (GM.currentPlayer.isHuman || MonoSingleton<GlobalManager>.Instance.isDebugging)
                {
                    guiCards.stopActiveCardHighlight();
                    showWindow();
                }
                else
                {
                    guiCards.stopActiveCardHighlight();

                    if (!GM.currentPlayer.isHuman)
                        StartCoroutine(closeScene());
                    else
                        GM.gameScene.showNextPhaseButton(true);
                }
            }
            else
            {
                guiCards.stopActiveCardHighlight();

                if (!GM.currentPlayer.isHuman)
                    StartCoroutine(closeScene());
                else
                    GM.gameScene.showNextPhaseButton(true);
            }
        }
    }

    /// <summary>
    /// Waits one frame before moving to the next phase, so the scene is not closed inside the call
    /// that led here.
    /// </summary>
    IEnumerator closeScene()
    {
        yield return 0;

        onNextPhase();
    }

    /// =============================== Summary

    public override void showWindow()
    {
        // Refreshes the stack viewer and clears the arriving units panel before opening the
        // summary, and blocks map user interaction while it is open; hideWindow restores it.
        HUD hud = GM.gameScene.hud;
        if (hud != null)
            hud.updateStackViewer();

        if (arrivingUnitsContainer != null)
            arrivingUnitsContainer.clear();

        window.SetActive(true);

        base.showWindow();

        GM.gameScene.map.setUserInteractions(false, true);

        // Reset scroll position
        StartCoroutine(resetScrollPosition());
    }

    /// <summary>
    /// Waits one frame, then puts the summary list back at its starting scroll position.
    /// </summary>
    IEnumerator resetScrollPosition()
    {
        yield return 0;

        if (summaryListRoot != null)
        {
            RectTransform rt = summaryListRoot.GetComponent<RectTransform>();
            if (rt != null)
                rt.anchoredPosition = new Vector3(0, 0, 0);
        }
    }

    public override void hideWindow()
    {
        base.hideWindow();

        GM.gameScene.map.setUserInteractions(true, true);
    }

    void addReinforcementsToSummary(List<ReinforcementResult> infos, AbstractGameEvent evt)
    {
        // A null list fails the type test, so it returns here. A result is skipped if it failed
        // and rejected nothing, or if another player is watching and its region is under fog of
        // war.
        if (!(infos is List<ReinforcementResult>) || summaryListRoot == null || reinfInfos == null)
            return;

        bool isAI = GM.currentPlayer.isComputer;
        bool isMonitoring = !(GM.currentPlayer == GM.sc.currentGameWatcher(true));

        for (int i = 0; i < infos.Count; i++)
        {
            ReinforcementResult ret = infos[i];
            if (!ret.isSuccess && Util.isNullOrEmpty(ret.rejectedUnits))
                continue;

            RegionView rg = GSM.map.viewFor(ret.destinationRegion);
            if (isMonitoring && (rg != null) && rg.isUnderFOW)
                continue;

            showSummary = true;
            if (ret.isSuccess)
            {
                GameObject go = AssetManager.Instance.loadPrefab(PathGameData.PrefabsReinforcementsSummaryStackEntry);
                if (go == null)
                    continue;

                ReinforcementsSummaryStackEntry p = go.GetComponent<ReinforcementsSummaryStackEntry>();
                if (p == null)
                    continue;

                if (!Util.isNullOrEmpty(ret.acceptedUnits))
                {
                    // The region is looked up again from the first accepted unit, so the row
                    // points to where the units actually are.
                    ret.destinationRegion = GM.sc.Regions.regionWith(ret.acceptedUnits[0], true, false);
                }

                reinfInfos.Add(ret);

                // The row index is the entry's position in reinfInfos, which
                // showReinforcementsDetails reads back when the row is clicked.
                p.init(reinfInfos.Count - 1, ret.acceptedUnits, ret.destinationName, evt, isAI, showReinforcementsDetails);
                go.transform.SetParent(summaryListRoot.transform, false);
            }

            if (!Util.isNullOrEmpty(ret.rejectedUnits))
            {
                GameObject go = AssetManager.Instance.loadPrefab(PathGameData.PrefabsReinforcementsSummaryRejectedStackEntry);
                if (go == null)
                    continue;

                ReinforcementsSummaryRejectedStackEntry p = go.GetComponent<ReinforcementsSummaryRejectedStackEntry>();
                if (p == null)
                    continue;

                // Rejected units get their own row with index -1 and no callback, with text built
                // as the message followed by the destination in brackets: message X and
                // destination Y give "X (Y)".
                p.init(-1, ret.rejectedUnits, string.Format("{0} ({1})", ret.rejectionMessage, ret.destinationName), evt, isAI, null);
                go.transform.SetParent(summaryListRoot.transform, false);
            }
        }
    }

    /// <summary>
    /// Opens the details of a summary entry by its index in reinfInfos; an index out of range does
    /// nothing.
    /// </summary>
    [Button("Show Reinf Details"), FoldoutGroup("Developpement Toolbox (not visible in standard build)"), ShowIf("isDebug")]
    public void showReinforcementsDetails(int index)
    {
        if ((index < 0) || (index >= reinfInfos.Count))
            return;

        ReinforcementResult info = reinfInfos[index];

        showReinforcementsDetails(info);
    }

    public void showReinforcementsDetails(ReinforcementResult info)
    {
        // The details view is the base scene's region entry view for the result's destination
        // region.
        onRegionEntryClicked(info.destinationRegion);
    }

    /// <summary>
    /// True when at least one result succeeded; a null or empty list gives false.
    /// </summary>
    protected bool hasSuccess(List<ReinforcementResult> list)
    {
        if (list.isNullOrEmpty())
            return false;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].isSuccess)
                return true;
        }

        return false;
    }

    // =============================== AI

    protected void selectDestinationAI()
    {
        // The AI helper fills whichever destination request is set, and onSelectionsDone then
        // places the units and moves on.
        PhaseReinforcementAI ai = new PhaseReinforcementAI();

        if (regionRequest != null)
        {
            ai.selectDestinationRegion(regionRequest);
        }
        else if (stackRequest != null)
        {
            ai.selectDestinationStack(stackRequest);
        }
        else if (structureRequest != null)
        {
            ai.selectDestinationStructure(structureRequest);
        }
        else
        {
            nextReinforcement();
        }

        onSelectionsDone();
    }
}
