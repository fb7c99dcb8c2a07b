/*
 * Exposes the target side's unit stacks for examination. Scenario data chooses either all stacks
 * or a count. canBeAppliedImpl needs a resolved side and either allStacks or a count of at least
 * one. applyImpl always returns one ExamineOpponentStacks feedback carrying the side and the
 * count. In the all-stacks case it also marks every on-map stack of that side as examinable until
 * the end of the turn.
 */
using System;
using System.Collections.Generic;

public class ExamineOpponentStacksEffect : GameEventEffect
{
    public NationSide targetSide { get; protected set; }
    public bool allStacks { get; protected set; }
    public int numberOfStacks { get; protected set; }

    public ExamineOpponentStacksEffect()
    {
        allStacks = false;
        numberOfStacks = 0;
        targetSide = null;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Sides };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        return targetSide != null && (numberOfStacks >= 1 || allStacks);
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        GEEFeedback fb;
        if (allStacks)
        {
            // The modificator lasts until end of turn. It is tagged with the current phase type
            // from GM and with the event itself rather than this effect.
            Modificator mod = new Modificator(   ModificatorEffectType.ExaminableByEnemy,
                                                ModificatorType.Alteration,
                                                ModificatorDurationType.EndOfTurn,
                                                string.Empty,
                                                new List<Guid>(),
                                                GM.currentPhase.type,
                                                evt,
                                                true);
            sc.Units.ToStack.withStatus(UnitStatusType.On_Map).withSide(targetSide).AddModifier(mod);
        }
        fb = new GEEFeedback(GEEFeedbackType.ExamineOpponentStacks, new List<NationSide>() { targetSide }, numberOfStacks, this);
        return new List<GEEFeedback>() { fb };
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            return true;
        }
        targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId"));
        allStacks = ParserUtil.GetBoolean(paramsDict, "allStacks", false);
        // numStacks is read only when allStacks is false, so with allStacks the feedback carries a
        // count of 0.
        if (!allStacks)
        {
            numberOfStacks = ParserUtil.GetInt32(paramsDict, "numStacks", 0);
        }
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSide != null)
        {
            targetSide = sc.NationSides[targetSide.id];
        }
    }
}
