/*
 * Puts one permanent, non-removable StructureSiegeModifier alteration, worth the value of
 * valueChange, on every structure of the structure selection. Its reference ids are the configured
 * sides, or the event's own side when none are set. Scenario data supply the sides by id, while a
 * save supplies the modified structures. updateIdModelsImpl then swaps both for the scenario's
 * objects and drops any it no longer finds.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Game event effect that changes the siege surrender value of the selected structures, for the sieges led by the target sides
/// (StructureSiegeModifier, whose refIds are the sides it counts for).
/// </summary>
public class StructureSiegeModifierEffect : GameEventEffect
{
    public List<NationSide> targetSides { get; protected set; }

    public StructureSiegeModifierEffect()
    {
        targetSides = null;
        canBeAppliedInSiege = true;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Structures };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // The selection must yield at least one structure, and valueChange must be set because
        // apply reads its value.
        return valueChange != null && structureSelection != null && !Util.isNullOrEmpty(structureSelection.structures());
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // When targetSides is null or empty, the fallback is evt.Side, so an effect with no
        // sideIds counts only for the sieges of the event's side.
        List<NationSide> sides = !ListUtil.isNullOrEmpty(targetSides) ? targetSides : new List<NationSide>() { evt.Side };
        List<Guid> sideIds = Util.coreModelsToGuidList(sides);
        Modificator mod = new Modificator(ModificatorEffectType.StructureSiegeModifier, ModificatorType.Alteration, ModificatorDurationType.Permanent,
            getModificatorDesc("CardModificator_StructureSiegeModifier"), valueChange.getValue(), sideIds, GamePhaseType.None, this);
        mod.removable = false;

        // All selected structures share one Modificator instance, and modifiedModels records them.
        List<Structure> structures = structureSelection.structures().toList;
        for (int i = 0; i < structures.Count; i++)
            structures[i].AddModifier(mod);
        modifiedModels = structures;
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            // From a save only the modified structures are read; targetSides is not read here.
            if (paramsDict.ContainsKey("modifiedModels"))
                modifiedModels = Util.createModelListFromDict<Structure>(paramsDict, "modifiedModels", null);
            return true;
        }
        targetSides = Util.createModelListFromDict<NationSide>(paramsDict, "sideIds", null);
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSides != null)
        {
            for (int i = 0; i < targetSides.Count; i++)
                targetSides[i] = sc.NationSides[targetSides[i].id];
            targetSides.RemoveAll(e => e == null);
        }
        if (modifiedModels != null)
        {
            List<Structure> structures = new List<Structure>();
            for (int i = 0; i < modifiedModels.Count; i++)
            {
                // Each structure is found again by id, and one that is not found is left out, so
                // the list can shrink.
                Structure structure = sc.Structures[((Structure)modifiedModels[i]).id];
                if (structure != null)
                    structures.Add(structure);
            }
            modifiedModels = structures;
        }
    }
}
