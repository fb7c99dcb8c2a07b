/*
 * Removes concealment from a selection of units and forbids camouflage in a set of regions.
 * canBeAppliedImpl requires a non-empty unit selection and a valid duration. It fills targets with
 * the location's regions as seen by the event side, or with every scenario region when no
 * restriction is set. applyImpl un-hides the selected units and puts one shared
 * RegionForbidCamouflage modificator on each enabled target region. It then recomputes battle
 * status and turns the resulting treasury, victory point and tension changes into feedback. The
 * touched regions are kept in modifiedModels, which save data restores and updateIdModelsImpl
 * re-resolves by id.
 */
using System;
using System.Collections.Generic;

public class ForbidHiddenUnitsEffect : GameEventEffect
{
    public bool restrictLocation { get; protected set; }
    public LocationSelection location { get; protected set; }

    public ForbidHiddenUnitsEffect()
    {
        restrictLocation = false;
        location = null;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (sc == null || unitSelection == null || unitSelection.units().count == 0 || duration == null || !duration.isValid)
        {
            return false;
        }
        // With the restriction on, a missing location, or one with no regions for the event side,
        // blocks the effect.
        if (restrictLocation)
        {
            if (location == null || Util.isNullOrEmpty(location.regions(evt.Side)))
            {
                return false;
            }
            targets = location.regions(evt.Side).toList;
        }
        else
        {
            targets = sc.Regions.toList;
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        List<GEEFeedback> fbs = new List<GEEFeedback>();
        UnitStack units = unitSelection.units();
        // unitGuids is taken from the full selection before any location filter, so the
        // modificator lists every selected unit even when only some are un-hidden.
        List<Unit> unitList = units.ToList();
        List<Guid> unitGuids = Util.coreModelsToGuidList(unitList);
        List<Region> regionsInBattle = new List<Region>();
        if (restrictLocation)
        {
            // Only units inside the location, judged for the event side, stay in the stack that
            // gets revealed.
            units = new UnitStack(location.removeUnitsOutside(units, sc.Regions, evt.Side));
        }
        for (int i = 0; i < units.count; i++)
        {
            units[i].Hidden = false;
        }
        Modificator mod = new Modificator(   ModificatorEffectType.RegionForbidCamouflage,
                                            ModificatorType.Alteration,
                                            ModificatorDurationType.Permanent,
                                            getModificatorDesc("CardModificator_FrobidCamouflage"),
                                            unitGuids,
                                            GamePhaseType.None,
                                            this);
        modifiedModels = new List<Region>();
        List<SideResourcesTension> resTen = new List<SideResourcesTension>();
        // Disabled regions and non-Region targets are skipped. Only regions that received the
        // modificator are recorded in modifiedModels.
        for (int i = 0; i < targets.Count; i++)
        {
            Region r = targets[i] as Region;
            if (r != null && r.enabled)
            {
                modifiedModels.Add(r);
                r.AddModifier(mod);
                // Each region's battle status is recomputed and the per-side changes it returns
                // are gathered, so treasuries and victory points are updated once after the loop.
                resTen.AddRange(sc.updateBattleStatus(r, false));
                if (r.isInBattle)
                {
                    regionsInBattle.Add(r);
                }
            }
        }
        if (resTen.Count > 0)
        {
            bool changedTreasury = sc.Players.updateTreasury(resTen);
            bool changedVPs = sc.Players.updateVPs(resTen);
            if (changedTreasury)
            {
                fbs.Add(new GEEFeedback(GEEFeedbackType.TreasuryChange, this));
            }
            if (changedVPs)
            {
                fbs.Add(new GEEFeedback(GEEFeedbackType.VPChange, this));
            }
            // Tension changes are summed. For example, +2 from one region and -2 from another net
            // to 0, which leaves the index alone and adds no feedback.
            int tiChange = SideResourcesTension.sumTIChanges(resTen);
            if (tiChange != 0)
            {
                sc.Current.tensionIndex += tiChange;
                fbs.Add(new GEEFeedback(GEEFeedbackType.TensionIndexChange, this));
            }
        }
        // These three feedbacks are added even when no region changed. The list cast yields null
        // if targets is not a List<Region>.
        fbs.Add(new GEEFeedback(GEEFeedbackType.UpdateRegionSide, targets as List<Region>, this));
        fbs.Add(new GEEFeedback(GEEFeedbackType.UpdateRegionStacks, targets as List<Region>, this));
        fbs.Add(new GEEFeedback(GEEFeedbackType.RegionSetInBattle, regionsInBattle, this));
        return fbs;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            if (paramsDict.ContainsKey("modifiedModels"))
            {
                modifiedModels = Util.createModelListFromDict<Region>(paramsDict, "modifiedModels");
            }
        }
        else
        {
            restrictLocation = ParserUtil.GetBoolean(paramsDict, "restrLocation", false);
            if (restrictLocation && paramsDict.ContainsKey("location"))
            {
                location = new LocationSelection();
                location.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "location"));
            }
        }
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (location != null)
        {
            location.updateIdModels(sc);
        }
        if (modifiedModels != null)
        {
            List<Region> newList = new List<Region>();
            foreach (Region r in modifiedModels)
            {
                Region mod = sc.Regions[r.id];
                if (mod != null)
                {
                    newList.Add(mod);
                }
            }
            modifiedModels = newList;
        }
    }
}
