/*
 * Puts an enable or disable modificator on the victory conditions that targetConditions picks: the
 * single condition with vcId, or else every condition of vcType that shares a side with the
 * targets. The parameters are read only from the scenario data. On load, updateIdModelsImpl
 * resolves the side stubs and recomputes the conditions of an active effect, so they can be found
 * again.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Game event effect that enables or disables victory conditions of the scenario (a given one, or those of a type for some sides).
/// </summary>
public class SetVictoryConditionEffect : GameEventEffect
{
    public bool enable { get; protected set; }
    public VictoryConditionType vcType { get; protected set; }
    public Guid vcId { get; protected set; }
    public List<NationSide> targetSides { get; protected set; }

    public SetVictoryConditionEffect()
    {
        enable = true;
        vcType = VictoryConditionType.None;
        vcId = Guid.Empty;
        targetSides = null;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Needs a current scenario and at least one matching condition.
        return sc.Current != null && targetConditions(sc).Count > 0;
    }

    /// <summary>The victory conditions concerned: the one with vcId, else those of vcType (for the target sides, if any)</summary>
    protected List<VictoryCondition> targetConditions(ScenarioController sc)
    {
        List<VictoryCondition> result = new List<VictoryCondition>();
        // A set vcId takes precedence: vcType and the target sides are then ignored, and an
        // unknown id gives an empty list.
        if (vcId != Guid.Empty)
        {
            VictoryCondition vc = sc.Current.victoryCondition(vcId);
            if (vc != null)
                result.Add(vc);
            return result;
        }

        foreach (VictoryCondition vc in sc.Current.victoryConditions(vcType))
        {
            // With no target sides, every condition of the type matches. Otherwise a condition
            // matches if any of its sides is a target; for example, targets {A} pick a condition
            // with sides {A, B} but not one with sides {C}.
            if (ListUtil.isNullOrEmpty(targetSides) || vc.sides.Exists(s => targetSides.Contains(s)))
                result.Add(vc);
        }
        return result;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        Modificator mod = new Modificator(enable ? ModificatorEffectType.EnableVictoryCondition : ModificatorEffectType.DisableVictoryCondition,
            ModificatorType.Alteration, ModificatorDurationType.Permanent, getModificatorDesc("CardModificator_SetVictoryCondition"), 0, GamePhaseType.None, this, false);
        // One non-removable modificator instance is shared by all the conditions.
        mod.removable = false;

        List<VictoryCondition> conditions = targetConditions(sc);
        for (int i = 0; i < conditions.Count; i++)
            conditions[i].AddModifier(mod);
        modifiedModels = conditions;
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
            return true;

        // Any action other than Disable, in any letter case, enables; a missing action also
        // enables.
        enable = !string.Equals(ParserUtil.GetString(paramsDict, "action", "Enable"), "Disable", StringComparison.OrdinalIgnoreCase);
        vcType = EnumTypes.str2EnumType<VictoryConditionType>(ParserUtil.GetString(paramsDict, "vcType", "None"), VictoryConditionType.None);
        vcId = ParserUtil.GetGuid(paramsDict, "vcId");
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
        // the victory conditions keep their modificators in the save: an active effect must still be able to remove them
        if (active && sc.Current != null)
            modifiedModels = targetConditions(sc);
    }
}
