/*
 * Makes the target sides skip the listed phases. It puts one permanent, non-removable SkipPhase
 * malus, whose reference ids are those sides, on each distinct listed phase. Parsing turns phase
 * names into phase types and reads the sides by id. updateIdModelsImpl then swaps those sides for
 * the scenario's own objects and, for an active effect, recomputes the modified phases from
 * skippedPhases. Apply needs at least one phase and one side.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Game event effect that makes target sides skip some phases (PhaseController skips a phase carrying a SkipPhase
/// modificator that refers to the current side).
/// </summary>
public class SkipPhaseEffect : GameEventEffect
{
    public List<GamePhaseType> skippedPhases { get; protected set; }
    public List<NationSide> targetSides { get; protected set; }

    public SkipPhaseEffect()
    {
        // Both lists stay null until parsed, and canBeAppliedImpl refuses a null or empty list.
        skippedPhases = null;
        targetSides = null;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Side };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        return !ListUtil.isNullOrEmpty(skippedPhases) && !ListUtil.isNullOrEmpty(targetSides);
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        List<Guid> sideIds = Util.coreModelsToGuidList(targetSides);
        Modificator mod = new Modificator(ModificatorEffectType.SkipPhase, ModificatorType.Malus, ModificatorDurationType.Permanent,
            getModificatorDesc("CardModificator_SkipPhase"), sideIds, GamePhaseType.None, this);
        mod.removable = false;

        // Every phase gets the same Modificator instance. modifiedModels records the phases that
        // received it.
        List<Phase> phases = skippedPhasesIn(sc);
        for (int i = 0; i < phases.Count; i++)
            phases[i].AddModifier(mod);
        modifiedModels = phases;
        return new List<GEEFeedback>();
    }

    private List<Phase> skippedPhasesIn(ScenarioController sc)
    {
        List<Phase> phases = new List<Phase>();
        // Types with no phase and repeated types are skipped, so Siege listed twice gives one
        // phase and one modifier.
        for (int i = 0; skippedPhases != null && i < skippedPhases.Count; i++)
        {
            Phase p = sc.Phases.getPhase(skippedPhases[i]);
            if (p != null && !phases.Contains(p))
                phases.Add(p);
        }
        return phases;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        // On a save load neither list is read from paramsDict here.
        if (fromSave)
            return true;

        skippedPhases = new List<GamePhaseType>();
        List<string> phases = ParserUtil.GetStringList(paramsDict, "skippedPhases");
        for (int i = 0; phases != null && i < phases.Count; i++)
        {
            // A name that does not parse falls to None and is dropped, so a list of only bad names
            // leaves skippedPhases empty and the effect inapplicable.
            GamePhaseType t = EnumTypes.str2EnumType<GamePhaseType>(phases[i], GamePhaseType.None);
            if (t != GamePhaseType.None)
                skippedPhases.Add(t);
        }
        targetSides = Util.createModelListFromDict<NationSide>(paramsDict, "sideIds", null);
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSides != null)
        {
            // Each side is looked up again by id in sc.NationSides, and the entries that come back
            // null are then removed.
            for (int i = 0; i < targetSides.Count; i++)
                targetSides[i] = sc.NationSides[targetSides[i].id];
            targetSides.RemoveAll(e => e == null);
        }
        // the phases keep their modificators in the save: an active effect must still be able to remove them
        if (active)
            modifiedModels = skippedPhasesIn(sc);
    }
}
