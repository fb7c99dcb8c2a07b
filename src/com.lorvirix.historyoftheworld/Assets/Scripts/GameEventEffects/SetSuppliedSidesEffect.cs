/*
 * Opens the supply sources of the selected regions to extra sides and later takes back exactly
 * what it opened. applyImpl adds each target side that a region's source does not already allow
 * and records it in pAddedSides. cancelImpl removes only the recorded sides, so sides allowed
 * beforehand stay. The record is saved by region id; on load, fromDictionaryImpl keeps it as raw
 * data in pSavedAddedSides until updateIdModelsImpl, which has the scenario's models, rebuilds
 * pAddedSides from it.
 */
using System.Collections.Generic;

/// <summary>
/// Game event effect that lets the target sides draw supply from the supply sources of the selected zone.
/// </summary>
public class SetSuppliedSidesEffect : GameEventEffect
{
    public List<NationSide> targetSides { get; protected set; }

    /// supply sources opened by this effect, and the sides added to each
    protected Dictionary<RegionAnchorSupply, List<NationSide>> pAddedSides;
    /// as read from a save: the ids of the sides added, by the id of the source's region
    protected Dictionary<string, object> pSavedAddedSides;

    public SetSuppliedSidesEffect()
    {
        targetSides = null;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Regions };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Needs at least one target side and a non-empty region selection.
        return !ListUtil.isNullOrEmpty(targetSides) && regionSelection != null && regionSelection.count > 0;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // Starts a fresh record for this application.
        pAddedSides = new Dictionary<RegionAnchorSupply, List<NationSide>>();
        List<Region> regions = new List<Region>();
        foreach (Region region in regionSelection.regions(DomainType.All))
        {
            RegionAnchorSupply source = region?.supplySource;
            if (source == null)
                continue;
            for (int i = 0; i < targetSides.Count; i++)
            {
                // Sides the source already allows are not recorded, so cancelling leaves them in
                // place.
                if (source.isAllowed(targetSides[i]))
                    continue;
                source.addAllowedSide(targetSides[i]);
                // Each region enters the feedback list once, when its source gets its first added
                // side.
                if (!pAddedSides.ContainsKey(source))
                {
                    pAddedSides[source] = new List<NationSide>();
                    regions.Add(region);
                }
                pAddedSides[source].Add(targetSides[i]);
            }
        }
        return new List<GEEFeedback>() { new GEEFeedback(GEEFeedbackType.AllowedRegions, regions, this) };
    }

    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        if (pAddedSides == null)
            return null;
        foreach (KeyValuePair<RegionAnchorSupply, List<NationSide>> pair in pAddedSides)
            for (int i = 0; i < pair.Value.Count; i++)
                pair.Key.removeAllowedSide(pair.Value[i]);
        // Clearing the record makes a repeated cancel do nothing.
        pAddedSides = null;
        return null;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        // From a save only the added-sides record is read, and targetSides is not set in this
        // branch.
        if (fromSave)
        {
            pSavedAddedSides = ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "addedSides");
            return true;
        }
        targetSides = Util.createModelListFromDict<NationSide>(paramsDict, "sideIds", null);
        return true;
    }

    protected override void toDictionaryImpl(Dictionary<string, object> paramsDict)
    {
        // Nothing is written before apply or after cancel.
        if (pAddedSides == null)
            return;
        Dictionary<string, object> added = new Dictionary<string, object>();
        foreach (KeyValuePair<RegionAnchorSupply, List<NationSide>> pair in pAddedSides)
            added[pair.Key.region.id.ToString()] = Util.coreModelsToGuidList(pair.Value);
        paramsDict["addedSides"] = added;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSides != null)
        {
            // Swaps each loaded side for the scenario's instance with the same id; any that come
            // back null are dropped on the next line.
            for (int i = 0; i < targetSides.Count; i++)
                targetSides[i] = sc.NationSides[targetSides[i].id];
            targetSides.RemoveAll(e => e == null);
        }
        // after a load the supply sources carry the sides again (saved with the anchors): an active effect keeps track of those it added
        if (active && regionSelection != null && targetSides != null && pSavedAddedSides != null)
        {
            pAddedSides = new Dictionary<RegionAnchorSupply, List<NationSide>>();
            foreach (Region region in regionSelection.regions(DomainType.All))
            {
                RegionAnchorSupply source = region?.supplySource;
                List<System.Guid> added = ParserUtil.GetGuidList(pSavedAddedSides, region?.id.ToString());
                if (source != null && added != null)
                    pAddedSides[source] = targetSides.FindAll(s => source.isAllowed(s) && added.Contains(s.id));
            }
        }
    }
}
