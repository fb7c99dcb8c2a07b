/*
 * Brings off-map units into play as reinforcements. canBeAppliedImpl takes the selected units not
 * yet on the map, groups them by nation side and builds one Reinforcement per side that passes its
 * own check; applyImpl then queues those in the Reinforcements phase, and cancelImpl withdraws
 * what this effect queued. Each Reinforcement is built with this effect, whose destination
 * settings, parsed by fromDictionaryImpl, are exposed as properties. canBeAppliedImpl must run
 * before applyImpl, since the reinforcements list only exists after it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitsEnterPlayEffect : GameEventEffect
{
    public bool initiallyAltered { get; private set; }
    public Unit targetUnit { get; private set; }
    public bool onlyWithTarget { get; private set; }
    public bool replaceUnit { get; private set; }

    public ReinforcementDestination destinationType { get; private set; }
    public Region destRegion { get; private set; }
    public StructureList destStructures { get; private set; }
    public string destArea { get; private set; }
    public List<string> biggestStackExclusionAreas { get; private set; }
    public bool ifRegionControlled { get; private set; }
    public bool destMustBeEnnemyFree { get; private set; }
    public ChoiceType destChoice { get; private set; }
    public bool ifRegionHasStructure { get; private set; }
    public StructureTypeCondOption structureType { get; private set; }
    public bool arrivesInRegionStructure { get; private set; }
    public bool destMustBeSupplied { get; private set; }

    /// <summary>
    /// Filled by canBeAppliedImpl and read by applyImpl; null until the first check.
    /// </summary>
    private List<Reinforcement> reinforcements;

    public UnitsEnterPlayEffect() : base()
    {
        // Stays active up to the Reinforcements phase, the phase applyImpl queues into.
        activeUntilPhase = GamePhaseType.Reinforcements;

        destArea = "";
        destChoice = ChoiceType.NoChoice;
        destinationType = ReinforcementDestination.None;
        destMustBeEnnemyFree = false;
        destMustBeSupplied = false;
        destRegion = null;
        destStructures = null;
        ifRegionHasStructure = false;
        ifRegionControlled = false;
        initiallyAltered = false;
        arrivesInRegionStructure = false;
        onlyWithTarget = false;
        replaceUnit = false;
        structureType = StructureTypeCondOption.None;
        targetUnit = null;
        reinforcements = null;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Units };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (sc == null) return false;
        // Only units without On_Map status qualify; a null unitSelection also ends the check here.
        var reinfUnits = unitSelection?.units().withoutStatus(UnitStatusType.On_Map);
        if (Util.isNullOrEmpty(reinfUnits))
            return false;
        List<NationSide> sides = sc.NationSides.sidesFor(reinfUnits.nations);
        if (ListUtil.isNullOrEmpty(sides))
            return false;
        // Rebuilt on every check, so a later call discards reinforcements from an earlier one.
        reinforcements = new List<Reinforcement>();
        var isValid = false;
        for (int i = 0; i < sides.Count; i++)
        {
            if (sides[i] == null) continue;
            var reinf = new Reinforcement(this, sides[i], sc, evt);
            // Each side is kept only if its Reinforcement passes; the effect is applicable when at
            // least one does, e.g. two sides with one failing leaves a single reinforcement.
            if (reinf.CanBeApplied(sc, false, 0))
            {
                reinforcements.Add(reinf);
                isValid = true;
            }
        }
        return isValid;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (sc == null || ListUtil.isNullOrEmpty(reinforcements))
            return null;
        // If the scenario has no PhaseReinforcement for that phase type, nothing is queued and
        // null is returned.
        var reinfPhase = sc.Phases.getPhase(GamePhaseType.Reinforcements) as PhaseReinforcement;
        if (reinfPhase == null)
            return null;
        for (int i = 0; i < reinforcements.Count; i++)
        {
            reinfPhase.addReinforcement(reinforcements[i]);
            lockActivationTest();
        }
        return new List<GEEFeedback>();
    }
    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        (sc.Phases.getPhase(GamePhaseType.Reinforcements) as PhaseReinforcement)?.removeReinforcements(this);
        return null;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave) return true;
        // The data key initiallyReduced sets initiallyAltered.
        initiallyAltered = ParserUtil.GetBoolean(paramsDict, "initiallyReduced", false);
        if (paramsDict.ContainsKey("withUnit"))
            targetUnit = new Unit(ParserUtil.GetGuid(paramsDict, "withUnit", Guid.Empty));
        // withUnit wins over withLeader when both are present; either gives an id-only placeholder
        // resolved later in updateIdModelsImpl.
        if (targetUnit == null && paramsDict.ContainsKey("withLeader"))
            targetUnit = new Unit(ParserUtil.GetGuid(paramsDict, "withLeader", Guid.Empty));
        // onlyWithUnit and replaceUnit are read only when a target unit was given; otherwise they
        // stay false.
        if (targetUnit != null)
        {
            onlyWithTarget = ParserUtil.GetBoolean(paramsDict, "onlyWithUnit", false);
            replaceUnit = ParserUtil.GetBoolean(paramsDict, "replaceUnit", false);
        }
        // With onlyWithTarget set, no destination is parsed, so destinationType stays None and
        // every destination field keeps its default.
        if (onlyWithTarget)
            return true;

        destinationType = EnumTypes.str2EnumType<ReinforcementDestination>(ParserUtil.GetString(paramsDict, "destinationType", ""), ReinforcementDestination.None);
        destMustBeSupplied = ParserUtil.GetBoolean(paramsDict, "destSupplied", false);
        // Each destination type reads only its own parameter; the other destination fields keep
        // their defaults.
        switch (destinationType)
        {
            case ReinforcementDestination.OnSpecifiedRegion:
                destRegion = new Region(ParserUtil.GetGuid(paramsDict, "destRegionId", Guid.Empty));
                break;
            case ReinforcementDestination.OnSpecifiedStructure:
                destStructures = new StructureList(Util.createModelListFromDict<Structure>(paramsDict, "destStructIds", destStructures == null ? null : destStructures.toList));
                break;
            case ReinforcementDestination.OnUserChoosenRegion:
                destArea = ParserUtil.GetString(paramsDict, "destArea", "");
                break;
            case ReinforcementDestination.OnBiggestStack:
                biggestStackExclusionAreas = ParserUtil.GetStringList(paramsDict, "exclusionAreas", null);
                break;
        }

        // Control, enemy-free and structure conditions are read only for region destinations;
        // structType and arriveInStructure only when ifRegionHasStruct is true.
        if (destinationType == ReinforcementDestination.OnSpecifiedRegion || destinationType == ReinforcementDestination.OnUserChoosenRegion)
        {
            ifRegionControlled = ParserUtil.GetBoolean(paramsDict, "ifRegionOwned", false);
            destMustBeEnnemyFree = ParserUtil.GetBoolean(paramsDict, "ifRegionFree", false);

            ifRegionHasStructure = ParserUtil.GetBoolean(paramsDict, "ifRegionHasStruct", false);
            if (ifRegionHasStructure)
            {
                structureType = EnumTypes.str2EnumType<StructureTypeCondOption>(ParserUtil.GetString(paramsDict, "structType", ""), StructureTypeCondOption.None);
                arrivesInRegionStructure = ParserUtil.GetBoolean(paramsDict, "arriveInStructure", false);
            }
        }

        // destChoice is read for destination types other than None, OnBiggestStack and
        // OnSpecifiedRegion, such as OnUserChoosenRegion or OnSpecifiedStructure; for the rest it
        // stays NoChoice.
        if (destinationType != ReinforcementDestination.OnBiggestStack && destinationType != ReinforcementDestination.None && destinationType != ReinforcementDestination.OnSpecifiedRegion)
        {
            if (paramsDict.ContainsKey("destChoice"))
                destChoice = EnumTypes.str2EnumType<ChoiceType>(ParserUtil.GetString(paramsDict, "destChoice", ""), ChoiceType.NoChoice);
        }

        return true;
    }

    /// <summary>
    /// Swaps the id placeholders for scenario models; structures that resolve to null are removed
    /// from destStructures.
    /// </summary>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetUnit != null)
            targetUnit = sc.Units[targetUnit.id];
        if (destRegion != null)
            destRegion = sc.Regions[destRegion.id];
        if (destStructures)
        {
            for (int i = 0; i < destStructures; i++)
                destStructures[i] = sc.Structures[destStructures[i].id];
            destStructures.removeAll((e) => { return e == null; });
        }
    }
}
