/*
 * Adds the selected units to what the production regions of the selected zone may produce. It
 * keeps the unit stack and those regions, so that cancelImpl removes the same stack from the same
 * regions. After a load, updateIdModelsImpl rebuilds both from the selections when the effect is
 * still active.
 */
using System.Collections.Generic;

/// <summary>
/// Game event effect that lets the selected units be produced in the production regions of the selected zone.
/// </summary>
public class SetUnitProductionEffect : GameEventEffect
{
    protected List<Region> pProductionRegions;
    protected UnitStack pUnits;

    public SetUnitProductionEffect()
    {
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Regions };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Needs both selections, at least one unit and at least one selected region.
        return unitSelection != null && regionSelection != null && !Util.isNullOrEmpty(unitSelection.units()) && regionSelection.count > 0;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        pUnits = unitSelection.units();
        pProductionRegions = new List<Region>();
        foreach (Region region in regionSelection.regions(DomainType.All))
        {
            // Regions without a production anchor are skipped, so they stay out of the feedback
            // and the cancel list.
            if (region == null || region.anchors.firstAnchorType(RegionAnchorType.Production) == null)
                continue;
            region.addProductibleUnits(pUnits);
            pProductionRegions.Add(region);
        }
        // The feedback gets its own copy of the region list.
        return new List<GEEFeedback>() { new GEEFeedback(GEEFeedbackType.AllowedRegions, new List<Region>(pProductionRegions), this) };
    }

    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        // Nothing to undo if the effect was never applied or was already cancelled, since both
        // fields are set to null below.
        if (pProductionRegions == null || pUnits == null)
            return null;
        for (int i = 0; i < pProductionRegions.Count; i++)
            pProductionRegions[i].removeProductibleUnits(pUnits);
        pProductionRegions = null;
        pUnits = null;
        return null;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        // after a load, an active effect finds again the regions it opened to the units
        if (active && unitSelection != null && regionSelection != null)
        {
            pUnits = unitSelection.units();
            pProductionRegions = new List<Region>();
            foreach (Region region in regionSelection.regions(DomainType.All))
                if (region != null && region.anchors.firstAnchorType(RegionAnchorType.Production) != null)
                    pProductionRegions.Add(region);
        }
    }
}
