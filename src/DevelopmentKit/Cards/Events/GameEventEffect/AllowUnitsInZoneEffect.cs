/*
 * Adds a permanent, non-removable modifier to every non-null region of a zone that either forbids
 * or allows a set of units: every scenario unit when allUnits is set, otherwise the units from the
 * unit selection. canBeAppliedImpl checks the configuration and caches the selected units in
 * possibleTargets, initImpl copies them into targets without asking the user, and applyImpl builds
 * the modifier. On Forbid, units of the set that the zone's filter keeps are teleported to the
 * destinations, and units CreateTeleportations leaves in its ref list are killed. Regions touched
 * are stored in modifiedModels for cancelImpl and saves, and updateIdModelsImpl re-links them by
 * id.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Game event effect that allows or forbids units in a zone; forbidden units already in the zone are teleported out or killed.
/// </summary>
public class AllowUnitsInZoneEffect : GameEventEffect
{
    /// <summary>
    /// Action that will be perform.
    /// </summary>
    public ForbidAction action { get; protected set; }

    /// <summary>
    /// True if the action applies to all units, false for units specified in the effect.
    /// </summary>
    public bool allUnits { get; protected set; }

    /// <summary>
    /// Zone affected.
    /// </summary>
    public MapZone zone { get; protected set; }

    /// <summary>
    /// List of destination areas for units.
    /// </summary>
    public List<SideDestinationArea> destinations { get; protected set; }

    /// <summary>
    /// Constructs a new instance of the class.
    /// </summary>
    public AllowUnitsInZoneEffect()
    {
        // With action at None, canBeAppliedImpl rejects the effect until fromDictionaryImpl parses
        // a real action.
        action = ForbidAction.None;
        allUnits = false;
        zone = null;
        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Units };
        destinations = null;
    }

    /// <summary>
    /// Gets whether the effect can be applied in the given controller.
    /// </summary>
    /// <param name="sc">The scenario controller.</param>
    /// <param name="bc">The battle controller.</param>
    /// <param name="prevTargetType">The target type for the previous effect in a card.</param>
    /// <returns>True if the effect can be applied, false otherwise.</returns>
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc,
        GameEventEffectTargetType prevTargetType)
    {
        // Zone, a valid duration and a non-None action are required in both modes.
        if (zone == null || duration == null || !duration.isValid || action == ForbidAction.None)
        {
            return false;
        }
        if (!allUnits)
        {
            if (unitSelection == null)
            {
                return false;
            }
            // Only when allUnits is false are the selected units cached in possibleTargets; an
            // empty selection rejects the effect.
            var units = unitSelection.units().ToList();
            if (units.Count == 0)
            {
                return false;
            }
            possibleTargets = units;
        }
        return true;
    }

    /// <summary>
    /// Implementation for initializing an effect.
    /// </summary>
    /// <param name="previousTargets">List of targets from the previous effect, if any.</param>
    /// <returns>A list of user requests required by the effect.</returns>
    protected override List<UserSelectionRequest> initImpl(System.Collections.IList previousTargets)
    {
        // No user choice is made and previousTargets is ignored; targets come from
        // canBeAppliedImpl, so that call must come first.
        targets = possibleTargets;
        return new List<UserSelectionRequest>();
    }

    /// <summary>
    /// Applies the allow or forbid modifier to the regions of the zone.
    /// </summary>
    /// <param name="sc">The ScenarioController instance.</param>
    /// <param name="bc">The battle controller.</param>
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        var feedbacks = new List<GEEFeedback>();
        var regions = zone.regions();
        // Recording the regions here lets cancelImpl and the save/load path reach them later.
        modifiedModels = regions.toList;
        UnitStack units;
        if (allUnits)
        {
            // allUnits ignores targets and wraps every unit in the scenario.
            units = new UnitStack(sc.Units.Units);
        }
        else
        {
            units = new UnitStack(targets as List<Unit>);
        }

        Modificator mod;
        if (action == ForbidAction.Forbid)
        {
            // The modifier stores the unit GUIDs, and this single Modificator instance is added to
            // every region of the zone.
            mod = new Modificator(ModificatorEffectType.ForbidUnits,
                ModificatorType.Alteration, ModificatorDurationType.Permanent,
                getModificatorDesc("CardModificator_ForbidUnits"), Util.coreModelsToGuidList(units.ToList()),
                GamePhaseType.None, this);
            mod.removable = false;
            for(var i = 0; i < regions.count; i++)
            {
                var region = regions[i];
                if (region == null)
                {
                    continue;
                }
                region.AddModifier(mod);
            }
            // Teleport out existing units
            var unatachedUnits = new UnitStack(zone.filterUnits(units));
            // When no unit of the set passes zone.filterUnits, nothing is teleported or killed.
            if (!Util.isNullOrEmpty(unatachedUnits))
            {
                UnitStackList unitList = null;
                // unitList starts null and is filled through the ref argument; each returned
                // Reinforcement gets its own TeleportUnits feedback.
                var res = Reinforcement.CreateTeleportations(unatachedUnits, destinations, true, true, evt, sc, ref unitList);
                if (!ListUtil.isNullOrEmpty(res))
                {
                    for (var i = 0; i < res.Count; i++)
                    {
                        feedbacks.Add(new GEEFeedback(GEEFeedbackType.TeleportUnits, new List<Reinforcement> { res[i] }, this));
                    }
                }
                // Units still left in unitList after teleporting are killed one stack at a time,
                // and their feedback follows the teleport feedback.
                if (unitList.unitCount > 0)
                {
                    // Kill units
                    for (var j = 0; j < unitList.stackCount; j++)
                    {
                        var uStack = unitList[j];
                        if (uStack == null) { continue; }
                        var killFeedbacks = killUnits(sc, uStack);
                        if (killFeedbacks != null)
                        {
                            feedbacks.AddRange(killFeedbacks);
                        }
                    }
                }
            }
        }
        else
        {
            // Allow only adds the AllowUnits modifier to the regions; no unit is moved or killed.
            mod = new Modificator(ModificatorEffectType.AllowUnits,
                ModificatorType.Alteration, ModificatorDurationType.Permanent,
                getModificatorDesc("CardModificator_AllowUnits"), Util.coreModelsToGuidList(units.ToList()),
                GamePhaseType.None, this);
            mod.removable = false;
            for (var i = 0; i < regions.count; i++)
            {
                var region = regions[i];
                if (region == null)
                {
                    continue;
                }
                region.AddModifier(mod);
            }
        }

        GEEFeedback feedback;
        if (action == ForbidAction.Forbid)
        {
            feedback = new GEEFeedback(GEEFeedbackType.ForbiddenRegions, regions, this);
        }
        else
        {
            feedback = new GEEFeedback(GEEFeedbackType.AllowedRegions, regions, this);
        }
        // Inserting at index 0 puts the region feedback first, e.g. a Forbid with two teleports
        // gives [ForbiddenRegions, TeleportUnits, TeleportUnits, then any kill feedback].
        feedbacks.Insert(0, feedback);
        return feedbacks;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, System.Object> paramsDict, bool fromSave)
    {
        if (paramsDict == null)
        {
            return false;
        }
        if (!fromSave)
        {
            // A missing or unknown action string falls back to None, which canBeAppliedImpl
            // rejects.
            action = EnumTypes.str2EnumType(ParserUtil.GetString(paramsDict, "action", ""), ForbidAction.None);
            allUnits = ParserUtil.GetBoolean(paramsDict, "allUnits", false);
            if (paramsDict.ContainsKey("zone"))
            {
                zone = new MapZone();
                zone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, System.Object>>(paramsDict, "zone", null));
            }
            // Destinations are parsed only for Forbid; list entries that are not dictionaries are
            // skipped, and with Allow the list stays null.
            if (action == ForbidAction.Forbid && paramsDict.ContainsKey("destinations"))
            {
                var destList = paramsDict["destinations"] as List<System.Object>;
                if (destList != null)
                {
                    destinations = new List<SideDestinationArea>();
                    for (var i = 0; i < destList.Count; i++)
                    {
                        var sdaDict = destList[i] as Dictionary<string, System.Object>;
                        if (sdaDict != null)
                        {
                            destinations.Add(new SideDestinationArea(sdaDict));
                        }
                    }
                }
            }
        }
        else
        {
            // From a save only the modified regions are read; updateIdModelsImpl then swaps them
            // for scenario regions with the same id.
            modifiedModels = Util.createModelListFromDict<Region>(paramsDict, "modifiedModels", null);
        }
        return true;
    }
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (zone != null)
        {
            zone.updateIdModels(sc);
        }
        if (destinations != null)
        {
            for (var i = 0; i < destinations.Count; i++)
            {
                destinations[i].updateIdModels(sc);
            }
        }
        if (modifiedModels != null)
        {
            // Each saved region is looked up by id in sc.Regions, and lookups that yield null are
            // dropped from the list.
            var regions = new List<Region>();
            for(var i = 0; i < (modifiedModels as List<Region>).Count; i++)
            {
                var region = sc.Regions[(modifiedModels[i] as Region).id];
                if (region != null)
                {
                    regions.Add(region);
                }
            }
            modifiedModels = regions;
        }
    }

    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        var feedbacks = new List<GEEFeedback>();
        GEEFeedback feedback;
        // Cancelling reports the opposite feedback type over the recorded regions; this method
        // itself adds or removes no modifier.
        if (action == ForbidAction.Forbid)
        {
            feedback = new GEEFeedback(GEEFeedbackType.AllowedRegions, modifiedModels as List<Region>, this);
        }
        else
        {
            feedback = new GEEFeedback(GEEFeedbackType.ForbiddenRegions, modifiedModels as List<Region>, this);
        }
        feedbacks.Add(feedback);
        return feedbacks;
    }
}
