/*
 * Carries out a reinforcement's teleport of units to a destination on the map. Init stores the
 * reinforcement and optional UI pieces. StartTeleportation may ask the user for units and then a
 * destination through the shared request manager, and Execute then branches on the destination
 * type. Unit and stack destinations are turned into the structure or region that holds them, and
 * the gathered unit views are then popped one at a time and each is moved along a two-region path,
 * with every move's callback starting the next. Terminate clears the run's state, refreshes
 * anchors, fog of war and the battle and siege status of touched regions, applies resource and
 * tension changes, and finally calls the completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class TeleportManager : MonoBehaviour
{
    /// <summary>
    /// Added to a split-off view's map position, so the new view sits 3 units right and up from
    /// where it was cut out.
    /// </summary>
    private readonly Vector3 splitDelta = new Vector3(3f, 3f, 0f);
    private Reinforcement teleportation;
    private CommonDelegates.VoidDelegate completionCallback;
    private GUITextArrowButton confirmButton;
    private UnitStackContainerView stackContainer;
    private UnitSelectionRequest unitRequest;
    /// <summary>
    /// Views still waiting to move: filled by GetTeleportedViews, popped once per move step, and
    /// set to null by Terminate.
    /// </summary>
    private Stack<RegionAnchorUnitView> viewsLifo;
    private Region destRegion;
    private UnitStackList destStack;
    private Structure destStructure;
    private Unit destUnit;
    private RegionAnchorUnitView destUnitView;
    private RegionAnchorStructureView destStructureView;
    /// <summary>
    /// Side of the teleported units, found in Execute and used to look for a friendly unit view
    /// already in the destination region.
    /// </summary>
    private NationSide tpSide;
    private List<RegionView> regionWithStructureStacks;
    /// <summary>
    /// Origin and destination regions touched in this run, refreshed one by one in Terminate; Init
    /// clears it but Terminate does not, and a region can appear more than once.
    /// </summary>
    private List<Region> regionsToUpdate;
    private ScenarioController sc;
    private Map map;
    /// <summary>
    /// Makes the camera move to the destination only before the first unit moves; Execute resets it
    /// for each run.
    /// </summary>
    private bool zoomToDestinationDone;

    /// <summary>
    /// Must run before StartTeleportation, because it sets the scenario and map references that the
    /// later steps read; the callback, button and container may be null.
    /// </summary>
    public void Init(Reinforcement tp, CommonDelegates.VoidDelegate callback = null, GUITextArrowButton button = null, UnitStackContainerView container = null)
    {
        sc = GM.sc;
        map = GM.gameScene.map;
        teleportation = tp;
        completionCallback = callback;
        confirmButton = button;
        stackContainer = container;
        unitRequest = null;
        if (regionsToUpdate == null)
            regionsToUpdate = new List<Region>();
        else
            regionsToUpdate.Clear();
    }

    /// <summary>
    /// If there is no reinforcement or it cannot be applied, the callback runs straight away
    /// without Terminate, so no map refresh happens. When the reinforcement needs a unit choice,
    /// the request manager runs it and then calls GetDestinationRequest as its continuation.
    /// </summary>
    public void StartTeleportation()
    {
        if (teleportation == null)
        {
            if (completionCallback != null)
                completionCallback();
        }
        else if (teleportation.CanBeApplied(sc))
        {
            unitRequest = teleportation.GetUnitRequest();
            if (unitRequest != null)
            {
                UserSelectionRequestManager requestManager = GM.gameScene.requestManager;
                requestManager.init(new List<UserSelectionRequest>() { unitRequest }, GetDestinationRequest, confirmButton, stackContainer);
                requestManager.start();
            }
            else
                GetDestinationRequest();
        }
        else if (completionCallback != null)
            completionCallback();
    }

    /// <summary>
    /// A null destination request means the destination is already fixed, so Execute runs at once;
    /// otherwise the units being teleported are shown in the container while the user picks.
    /// </summary>
    private void GetDestinationRequest()
    {
        UserSelectionRequest destinationRequest = teleportation.GetDestinationRequest(sc.Regions);
        if (destinationRequest == null)
        {
            Execute();
        }
        else
        {
            if (stackContainer != null)
            {
                stackContainer.reset();
                stackContainer.AddStack(GetTeleportedUnits(), false);
                stackContainer.show(true);
            }
            UserSelectionRequestManager requestManager = GM.gameScene.requestManager;
            requestManager.init(new List<UserSelectionRequest>() { destinationRequest }, Execute, confirmButton, stackContainer);
            requestManager.start();
        }
    }

    private void Execute()
    {
        zoomToDestinationDone = false;
        viewsLifo = GetTeleportedViews();
        // With nothing to move, such as every unit already at the destination or off the map,
        // Terminate still runs, so regions gathered so far get refreshed and the callback fires.
        if (viewsLifo == null || viewsLifo.Count == 0)
        {
            Terminate();
        }
        else
        {
            // The side is looked up with the whole teleported stack as the key.
            tpSide = sc.NationSides[GetTeleportedUnits()];
            if (stackContainer != null)
            {
                stackContainer.reset();
                stackContainer.show(false);
            }
            // Each branch either finishes its moves and ends in Terminate or calls Terminate when
            // the destination cannot be resolved.
            switch (teleportation.destType)
            {
                case ReinforcementDestination.OnFriendlyStack:
                    destStack = teleportation.GetDestinationStack();
                    TeleportToStack();
                    break;
                case ReinforcementDestination.IntoSpecifiedUnit:
                    destUnit = teleportation.targetUnit;
                    TeleportToUnit();
                    break;
                case ReinforcementDestination.OnSpecifiedStructure:
                    destStructure = teleportation.GetDestinationStructure();
                    TeleportToStructure();
                    break;
                case ReinforcementDestination.OnSpecifiedRegion:
                case ReinforcementDestination.OnUserChoosenRegion:
                    destRegion = teleportation.GetDestinationRegion();
                    TeleportToRegion();
                    break;
                default:
                    Terminate();
                    break;
            }
        }
    }

    /// <summary>
    /// A target unit inside a structure sends the units to that structure; otherwise they go to the
    /// region that holds the target unit.
    /// </summary>
    protected void TeleportToUnit()
    {
        if (viewsLifo.Count == 0 || destUnit == null)
        {
            Terminate();
        }
        else
        {
            Structure structure = sc.Structures.withUnit(destUnit);
            if (structure != null)
            {
                destStructure = structure;
                TeleportToStructure();
            }
            else
            {
                Region region = sc.Regions.regionWith(destUnit);
                if (region == null)
                    Terminate();
                else
                {
                    destRegion = region;
                    TeleportToRegion();
                }
            }
        }
    }

    /// <summary>
    /// Resolves the destination the same way as TeleportToUnit, using the stack's first unit as the
    /// reference.
    /// </summary>
    protected void TeleportToStack()
    {
        if (viewsLifo.Count == 0 || destStack == null)
        {
            Terminate();
        }
        else
        {
            Structure structure = sc.Structures.withUnit(destStack.firstUnit);
            if (structure != null)
            {
                destStructure = structure;
                TeleportToStructure();
            }
            else
            {
                Region region = sc.Regions.regionWith(destStack.firstUnit);
                if (region == null)
                    Terminate();
                else
                {
                    destRegion = region;
                    TeleportToRegion();
                }
            }
        }
    }

    protected void TeleportToStructure()
    {
        if (destStructure == null)
        {
            Terminate();
        }
        else
        {
            Region region = sc.Regions.withStructure(destStructure);
            RegionView regionView = map.viewFor(region);
            if (regionView == null)
            {
                Terminate();
            }
            else
            {
                destStructureView = regionView.structureView();
                // Starts the move chain; each later step is driven by the move callbacks, not by
                // this method.
                TeleportToStructureRec();
                regionsToUpdate.Add(region);
            }
        }
    }

    /// <summary>
    /// One step of a loop spread over callbacks: it pops a view, moves it, and
    /// NextTeleportToStructure comes back here until the stack is empty, and then Terminate runs.
    /// </summary>
    protected void TeleportToStructureRec()
    {
        if (viewsLifo == null || viewsLifo.Count == 0 || destStructure == null)
        {
            Terminate();
        }
        else
        {
            Region region = GM.regions.withStructure(destStructure);
            if (region == null)
            {
                Terminate();
            }
            else
            {
                RegionAnchorUnitView regionAnchorUnitView = viewsLifo.Pop();
                // Views whose main move domain is All are dropped without moving, and the next
                // view is handled at once.
                if (regionAnchorUnitView.stacks.mainMoveDomain == DomainType.All)
                {
                    TeleportToStructureRec();
                }
                else
                {
                    // The path holds only the view's current region and the destination. The
                    // force-move flags, and skipping stacking rules when the reinforcement allows
                    // it, let the unit get there in one step.
                    RegionList path = new RegionList();
                    path += regionAnchorUnitView.region;
                    path += region;
                    if (!zoomToDestinationDone)
                    {
                        GSM.map.moveTo(region.position, SharedData.zoomMapExamineRegion);
                        zoomToDestinationDone = true;
                    }
                    regionAnchorUnitView.SetForceMove();
                    regionAnchorUnitView.SetForceImmobileMove();
                    if (!teleportation.respectStackingRule)
                        regionAnchorUnitView.SetIgnoreStacking();
                    regionAnchorUnitView.Move(path, destStructureView, NextTeleportToStructure);
                }
            }
        }
    }

    /// <summary>
    /// After a successful move the next step waits 0.5 seconds; after a failed move it goes on at
    /// once. Invoke finds the method by its name string, so renaming TeleportToStructureRec would
    /// stop the chain.
    /// </summary>
    private void NextTeleportToStructure(RegionAnchorUnitView view, bool noMoveError)
    {
        if (noMoveError)
            Invoke("TeleportToStructureRec", 0.5f);
        else
            TeleportToStructureRec();
    }

    protected void TeleportToRegion()
    {
        if (destRegion == null)
        {
            Terminate();
        }
        else
        {
            // Starts the chain of moves into the region; the region is also queued for the final
            // refresh.
            TeleportToRegionRec();
            regionsToUpdate.Add(destRegion);
        }
    }

    /// <summary>
    /// Works like TeleportToStructureRec, but each view lands on a friendly unit view in the region
    /// when one exists, or is placed freely when none does.
    /// </summary>
    protected void TeleportToRegionRec()
    {
        if (viewsLifo.Count == 0)
        {
            Terminate();
        }
        else
        {
            RegionAnchorUnitView regionAnchorUnitView = viewsLifo.Pop();
            if (regionAnchorUnitView.stacks.mainMoveDomain == DomainType.All)
            {
                TeleportToRegionRec();
            }
            else
            {
                RegionList path = new RegionList();
                path += regionAnchorUnitView.region;
                path += destRegion;
                if (!zoomToDestinationDone)
                {
                    GSM.map.moveTo(destRegion.position, SharedData.zoomMapExamineRegion);
                    zoomToDestinationDone = true;
                }
                // The first time the destination holds units of the same side, the first such unit
                // view is kept, and every later view in this run is moved onto that same view.
                // Terminate clears it.
                if (destUnitView == null && destRegion.hasUnits(tpSide))
                {
                    List<RegionAnchorUnitView> anchorViews = map.viewFor(destRegion)?.unitViewsForSide(tpSide);
                    if (!ListUtil.isNullOrEmpty(anchorViews))
                        destUnitView = anchorViews[0];
                }
                regionAnchorUnitView.SetForceMove();
                regionAnchorUnitView.SetForceImmobileMove();
                if (!teleportation.respectStackingRule)
                    regionAnchorUnitView.SetIgnoreStacking();
                if (destUnitView != null)
                    regionAnchorUnitView.Move(path, destUnitView, NextTeleportToRegion);
                else
                    regionAnchorUnitView.Move(path, true, default(Vector3), NextTeleportToRegion);
            }
        }
    }

    /// <summary>
    /// Same pacing as NextTeleportToStructure: 0.5 seconds after a successful move, at once after
    /// an error.
    /// </summary>
    private void NextTeleportToRegion(RegionAnchorUnitView view, bool noMoveError)
    {
        if (noMoveError)
            Invoke("TeleportToRegionRec", 0.5f);
        else
            TeleportToRegionRec();
    }

    /// <summary>
    /// Clears the per-run fields, but keeps completionCallback, regionsToUpdate, destUnit and
    /// tpSide.
    /// </summary>
    protected void Terminate()
    {
        confirmButton = null;
        stackContainer = null;
        teleportation = null;
        unitRequest = null;
        viewsLifo = null;
        destRegion = null;
        destStack = null;
        destStructure = null;
        destUnitView = null;
        destStructureView = null;
        // For the current side, anchors are hidden for every domain except the current phase's
        // move domain; for example, in a Land phase the list is Air and Sea. Other sides get null.
        List<DomainType> typeList = new List<DomainType>()
    {
      DomainType.Air,
      DomainType.Land,
      DomainType.Sea
    };
        typeList.Remove(GM.phases.currentMoveDomain);
        NationSide currentSide = GM.currentSide;
        int sideCount = GM.nationSides.count;
        List<RegionView> regionViews = map.regionViews;
        int regionViewCount = regionViews == null ? 0 : regionViews.Count;
        RegionView regionView = null;
        for (int index = 0; index < regionViewCount; ++index)
        {
            regionView = regionViews[index];
            if (!(regionView == null))
            {
                for (int idx = 0; idx < sideCount; ++idx)
                {
                    NationSide nation = GM.nationSides[idx];
                    if (nation != currentSide)
                    {
                        regionView.hideAnchorsOut(nation, null);
                    }
                    else
                    {
                        regionView.hideAnchorsOut(nation, typeList);
                        regionView.updateUnitAnchorsView(false);
                    }
                }
            }
        }
        // Fog of war is refreshed once, after the anchors in every region view have been updated.
        GSM.map.updateFOW(true);
        List<SideResourcesTension> stiList = new List<SideResourcesTension>();
        for (int index = 0; index < regionsToUpdate.Count; ++index)
        {
            Region region = regionsToUpdate[index];
            RegionView updatedRegionView = map.viewFor(region);
            if (!(updatedRegionView == null))
            {
                if (updatedRegionView.sideColorOn)
                    updatedRegionView.showSideColor(true);
                // Battle status updates return resource and tension changes, which are gathered so
                // that they can be applied together after the loop.
                stiList.AddRange(sc.updateBattleStatus(region, false));
                updatedRegionView.setInBattle(region.isInBattle);
                updatedRegionView.updateAnchorsView(RegionAnchorType.NationFlag, false);
                updatedRegionView.updateColor();
                updatedRegionView.region.RemoveModifiers(ModificatorEffectType.ReconTestDone, false);
                PhaseSiege.SetSiege(region, SiegeRules.IsInSiege(region, sc));
                updatedRegionView.updateAnchorsView(RegionAnchorType.Structure, false);
            }
        }
        // Treasury and victory points are updated and the summed tension change is added to the
        // current index; the HUD is refreshed once, only if any of the three changed.
        if (stiList.Count > 0)
        {
            bool treasuryChanged = GM.sc.Players.updateTreasury(stiList);
            bool vpsChanged = GM.sc.Players.updateVPs(stiList);
            bool tensionChanged = false;
            int tensionChange = SideResourcesTension.sumTIChanges(stiList);
            if (tensionChange != 0)
            {
                GM.sc.Current.tensionIndex += tensionChange;
                tensionChanged = true;
            }
            if (treasuryChanged | vpsChanged | tensionChanged)
                GSM.hud.updateHUDInfos();
        }
        if (completionCallback == null)
            return;
        completionCallback();
    }

    /// <summary>
    /// Uses the user's selection when there was a unit request, and otherwise the reinforcement's
    /// own units; a new UnitStack is built on each call.
    /// </summary>
    protected UnitStack GetTeleportedUnits()
    {
        return teleportation == null ? null : unitRequest == null ? new UnitStack(teleportation.actualUnits) : new UnitStack(unitRequest.getSelection() as List<Unit>);
    }

    /// <summary>
    /// Builds one view for each anchor group of teleported units. A unit inside a structure uses
    /// the region's out-of-structure view. When an anchor also holds units that are not being
    /// teleported, only the shared units are split into a new view. Every unit of a handled group
    /// is marked as gathered, so for an anchor holding A, B and C with A and C teleported, A yields
    /// a split view of A and C, and C is then skipped.
    /// </summary>
    protected Stack<RegionAnchorUnitView> GetTeleportedViews()
    {
        if (map == null)
            map = GM.gameScene.map;
        UnitStack tpUnits = GetTeleportedUnits();
        UnitStack gatheredUnits = new UnitStack();
        Stack<RegionAnchorUnitView> stack = new Stack<RegionAnchorUnitView>();
        if (Util.isNullOrEmpty(tpUnits))
            return stack;
        for (int index = 0; index < tpUnits.count; ++index)
        {
            UnitStack anchorUnits = null;
            Unit unit = tpUnits[index];
            if (!gatheredUnits.contains(unit) && !AlreadyInDestination(unit))
            {
                Region region = sc.Regions.regionWith(unit);
                if (!(region == null))
                {
                    RegionView regionView = map.viewFor(region);
                    if (!(regionView == null))
                    {
                        bool forceRefreshAnchor = false;
                        RegionAnchorUnit anchor = region.anchors.anchorUnit(unit);
                        RegionAnchorUnitView regionAnchorUnitView;
                        if (anchor == null)
                        {
                            RegionAnchorStructure regionAnchorStructure = region.anchors.anchorStructure();
                            // A unit that has no anchor of its own and is not in the region's
                            // structure is skipped.
                            if (regionAnchorStructure == null || regionAnchorStructure.structure == null || regionAnchorStructure.structure.Stacks == null || !regionAnchorStructure.structure.Stacks.contains(unit))
                                continue;
                            anchorUnits = regionAnchorStructure.structure.Stacks.ToUnitStack();
                            regionAnchorUnitView = regionView.outOfStructure();
                            forceRefreshAnchor = true;
                        }
                        else
                        {
                            regionAnchorUnitView = regionView.unitViewFor(unit);
                            anchorUnits = anchor.stacks.ToUnitStack();
                        }
                        // Splits only when the teleported set does not contain all of the anchor's
                        // units; a structure region is also recorded when the split comes out of a
                        // structure.
                        if (!tpUnits.contains(anchorUnits))
                        {
                            anchorUnits = anchorUnits.commonUnits(tpUnits);
                            if (forceRefreshAnchor)
                            {
                                if (regionWithStructureStacks == null)
                                    regionWithStructureStacks = new List<RegionView>();
                                regionWithStructureStacks.Add(regionView);
                            }
                            regionAnchorUnitView = regionAnchorUnitView.Split(anchorUnits);
                            regionAnchorUnitView.MoveGameObject(regionAnchorUnitView.mapPosition + splitDelta);
                        }
                        if (regionAnchorUnitView != null)
                        {
                            // Views are pushed here and popped later, so they move in the reverse
                            // of the order they were gathered.
                            stack.Push(regionAnchorUnitView);
                            regionsToUpdate.Add(region);
                        }
                        if (anchorUnits != null)
                            gatheredUnits.AddStack(anchorUnits);
                    }
                }
            }
        }
        return stack;
    }

    /// <summary>
    /// Checks the unit against the destination for each destination type; units found there are
    /// never gathered or moved.
    /// </summary>
    protected bool AlreadyInDestination(Unit unit)
    {
        if (unit == null || teleportation == null)
            return false;
        switch (teleportation.destType)
        {
            case ReinforcementDestination.OnFriendlyStack:
                return teleportation.GetDestinationStack().contains(unit);
            case ReinforcementDestination.OnSpecifiedStructure:
                return teleportation.GetDestinationStructure().Stacks != null && teleportation.GetDestinationStructure().Stacks.contains(unit);
            case ReinforcementDestination.OnSpecifiedRegion:
            case ReinforcementDestination.OnUserChoosenRegion:
                return teleportation.GetDestinationRegion().contains(unit);
            case ReinforcementDestination.IntoSpecifiedUnit:
                return teleportation.targetUnit != null && teleportation.targetUnit.TransportedUnits != null && teleportation.targetUnit.TransportedUnits.contains(unit);
            default:
                return false;
        }
    }

    /// <summary>
    /// Drops only the UI references and the callback; the state of the run is left as it is.
    /// </summary>
    public void Reset()
    {
        stackContainer = null;
        confirmButton = null;
        completionCallback = null;
    }

    /// <summary>
    /// Drops the callback so that a destroyed manager keeps no reference to it.
    /// </summary>
    private void OnDestroy()
    {
        completionCallback = null;
    }
}
