/*
 * Moves the units waiting at each region's production anchor onto the map for the current player.
 * canExecute records that player and allows the phase only when their side has production anchors.
 * applyMapModification, which the AI path also calls, filters each region's production units by
 * what the region can produce and by nation. It sends air-moving units to the airport structure
 * and sea-moving units to the port, places the rest in a new unit anchor, and records one
 * ReinforcementResult per region. endExecute then merges the unit stacks in every region that
 * received units, which needs pCurrentPlayer from canExecute.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Models an unit delivery phase of the game.
/// To get showed use the scene 'GUI_UnitDelivery'.
/// </summary>
public class PhaseUnitDelivery : Phase
{
    /// <summary>
    /// Results gathered across all regions. The public getter returns a new list, so callers cannot
    /// change this one, but they share its elements.
    /// </summary>
    protected List<ReinforcementResult> pDeliveryResults;
    /// <summary>
    /// Provides a copy of the delivery results if available.
    /// </summary>
    public List<ReinforcementResult> deliveryResults
    {
        get
        {
            if (pDeliveryResults == null) return null;
            return new List<ReinforcementResult>(pDeliveryResults);
        }
    }

    /// <summary>
    /// Regions that got a new unit anchor; endExecute merges stacks only in these.
    /// </summary>
    protected List<Region> pDeliveryRegions;

    protected Player pCurrentPlayer;

    /// <summary>
    /// Creates a new PhaseUnitDelivery object.
    /// </summary>
    public PhaseUnitDelivery()
    {
    }

    /// <summary>
    /// <inheritDoc/>
    /// </summary>
    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + GetType().ToString();
        showNextPhaseButton = false;

        pDeliveryResults = null;
        pDeliveryRegions = null;
        pCurrentPlayer = null;

        type = GamePhaseType.UnitDelivery;

        name = SharedData.phaseNames[type];
        // The phase is not marked AI-playable, yet executeAI runs the same placement as the map
        // path.
        isAIPlayable = false;
    }

    /// <summary>
    /// <see cref="Phase#canExecute"/>
    /// </summary>
    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController)) return false;

        // Without regions or a current player the phase is refused, and pCurrentPlayer keeps its
        // previous value.
        if (sController.Regions == null || 
            sController.Players == null || sController.Players.current == null) return false;

        pCurrentPlayer = sController.Players.current;

        // If the player does not control any regions and therefore cannot have any region anchors
        // it can not have the phase.
        // Additionally it can not have any unit production anchors then.
        return !ListUtil.isNullOrEmpty(sController.Regions.productionAnchorsFor(sController.Players.current.nationSide, true));
    }

    public override bool executeAI(ScenarioController sController, Map map)
    {
        return applyMapModification(map);
    }

    public override bool applyMapModification(Map map)
    {
        if (!base.applyMapModification(map)) return false;

        RegionAnchorProduction pa = null;
        RegionAnchorProductionView pav = null;
        List<RegionAnchorView> anchorViews = null;
        RegionAnchorUnit structureUnitAnchor = null;

        int count = map.regionViews.Count;
        for (int i = 0; i < count; i++)
        {
            // Only the first production anchor view of a region is used.
            anchorViews = map.regionViews[i].viewsForType(RegionAnchorType.Production);
            if (anchorViews == null || anchorViews.Count == 0) continue;

            Region productionRegion = map.regionViews[i].region;
            if (productionRegion == null) continue;

            pav = (RegionAnchorProductionView)anchorViews[0];
            if (pav == null) continue;

            pa = (RegionAnchorProduction)pav.getAnchor();
            // An empty anchor is reset and skipped without recording a result.
            if (pa.unitCount() == 0)
            {
                pa.reset();
                continue;
            }

            if (pDeliveryResults == null)
                pDeliveryResults = new List<ReinforcementResult>();

            // removeFromProductionStack starts with every unit in production, and each unit that
            // is placed is removed from it. What remains lists the units that could not be
            // delivered.
            List<Unit> productionUnits = new UnitStack(pa.unitsInProduction).ToList();
            pa.unitsInProduction.setInProduction(false);
            UnitStack removeFromProductionStack = new UnitStack(productionUnits);

            // Units the region cannot produce, or whose nation is not on the current side, are
            // dropped here but stay in removeFromProductionStack.
            productionUnits.RemoveAll(u => { return !productionRegion.canProduce(u); });
            productionUnits.RemoveAll(u => { return !pCurrentPlayer.nationSide.contains(u.Nation); });

            // When nothing survives the filters, a result with no added units, all units listed as
            // removed and a failure text is recorded.
            if (productionUnits.Count == 0)
            {
                pa.reset();
                pav.UpdateView();

                ReinforcementResult reInfResult = new ReinforcementResult(new UnitStack(), L.str(productionRegion.name), productionRegion, new UnitStack(), removeFromProductionStack, L.str("UnitDelivery_CouldNotProduce"));
                pDeliveryResults.Add(reInfResult);

            }
            else
            {
                if (pDeliveryRegions == null)
                    pDeliveryRegions = new List<Region>();
                pDeliveryRegions.Add(productionRegion);

                UnitStack addToAnchor = new UnitStack(productionUnits);
                addToAnchor.setHidden(true);

                // Air-moving units always leave the land anchor. They are placed only if the
                // region has an airport structure; otherwise they stay listed as not delivered.
                // Example: five units, two of them air, and no airport give a land anchor of
                // three, with the two air units reported as removed.
                var airDomainStack = addToAnchor.withMainMoveDomain(DomainType.Air);
                if (airDomainStack.count > 0)
                {
                    addToAnchor.remove(airDomainStack);

                    var airPort = productionRegion.airport;
                    if (airPort != null && airPort.structure != null)
                    {
                        airPort.structure.AddStack(GM.units, airDomainStack);
                        removeFromProductionStack.remove(airDomainStack);
                    }
                }

                var seaDomainStack = addToAnchor.withMainMoveDomain(DomainType.Sea);
                if (seaDomainStack.count > 0)
                {
                    addToAnchor.remove(seaDomainStack);

                    var seaBase = productionRegion.port;
                    if (seaBase != null && seaBase.structure != null)
                    {
                        seaBase.structure.AddStack(GM.units, seaDomainStack);
                        removeFromProductionStack.remove(seaDomainStack);
                    }
                }

                // Structure anchors are refreshed whenever air or sea units were present, even if
                // none could be placed.
                if (seaDomainStack.count > 0 || airDomainStack.count > 0)
                {
                    map.regionViews[i].updateAnchorsView(RegionAnchorType.Structure, false);
                }

                removeFromProductionStack.remove(addToAnchor);

                // The new unit anchor takes the production anchor's map and region positions and
                // is created with the unit creation effect.
                structureUnitAnchor = new RegionAnchorUnit(map.regionViews[i].region, GM.units, addToAnchor);
                structureUnitAnchor.enabled = true;
                structureUnitAnchor.mapPosition = pa.mapPosition;
                structureUnitAnchor.regionPosition = pa.regionPosition;
                var auv = (RegionAnchorUnitView)map.regionViews[i].createNewAnchorView(structureUnitAnchor, true, VisualFXType.Creation_Scale_A, SharedData.visualFXCreateUnit);
                auv.UpdateOpacity(false);

                // Notice the results.
                UnitStack pReinInfAdds = new UnitStack(pa.unitsInProduction);
                pReinInfAdds.remove(removeFromProductionStack);
                
                ReinforcementResult reInfResult = new ReinforcementResult(pReinInfAdds, L.str(productionRegion.name), productionRegion, new UnitStack(), removeFromProductionStack);
                pDeliveryResults.Add(reInfResult);

                // Clear the anchor.
                pa.reset();
                pav.UpdateView();
            }
        }
        return true;
    }

    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map)) return false;

        // Refuses to finish if canExecute never recorded a current player.
        if (pCurrentPlayer == null) return false;

        if (pDeliveryRegions != null)
        {
            RegionView rv = null;

            int count = pDeliveryRegions.Count;
            for (int i = 0; i < count; i++)
            {
                rv = map.viewFor(pDeliveryRegions[i]);
                if (rv == null) continue;

                // Newly placed stacks are merged with the side's existing stacks for air, land and
                // sea.
                rv.mergeAnchorUnitStacks(pCurrentPlayer.nationSide, DomainType.Air);
                rv.mergeAnchorUnitStacks(pCurrentPlayer.nationSide, DomainType.Land);
                rv.mergeAnchorUnitStacks(pCurrentPlayer.nationSide, DomainType.Sea);

                rv.updateUnitAnchorsView(false);
            }

        }

        return true;
    }
}
