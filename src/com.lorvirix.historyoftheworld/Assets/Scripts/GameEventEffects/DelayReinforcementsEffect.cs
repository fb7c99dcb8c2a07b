/*
 * Delays a nation side's reinforcements by adding a permanent, non-removable ReinforcementsDelayed
 * modificator to the reinforcements phase. The side guid and the delay come from scenario data,
 * and updateIdModelsImpl then looks the side up in the scenario by id. applyImpl attaches the
 * modificator with this effect as its source. That is what lets cancelImpl strip it later through
 * RemoveModifiers(this).
 */
using System;
using System.Collections.Generic;

public class DelayReinforcementsEffect : GameEventEffect
{
    public NationSide targetSide { get; protected set; }
    public int reinforcementDelay { get; protected set; }

    public DelayReinforcementsEffect()
    {
        targetSide = null;
        reinforcementDelay = 0;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (targetSide == null)
        {
            return false;
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // A missing scenario, or a scenario without a PhaseReinforcement, yields null instead of
        // an empty feedback list.
        if (sc == null)
        {
            return null;
        }
        PhaseReinforcement ph = sc.Phases.getPhase(GamePhaseType.Reinforcements) as PhaseReinforcement;
        if (ph == null)
        {
            return null;
        }
        // The delay amount is the modificator value and the target side's guid is its only target.
        // For example, a delay of 2 gives value 2 and a one-element guid list.
        Modificator delay = new Modificator(ModificatorEffectType.ReinforcementsDelayed,
                                            ModificatorType.Alteration,
                                            ModificatorDurationType.Permanent,
                                            getModificatorDesc("CardModificator_ReinforcementsDelayed"),
                                            reinforcementDelay,
                                            new List<Guid>() { targetSide.id },
                                            GamePhaseType.None,
                                            this);
        delay.removable = false;
        ph.AddModifier(delay);
        return new List<GEEFeedback>();
    }

    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        PhaseReinforcement ph = sc.Phases.getPhase(GamePhaseType.Reinforcements) as PhaseReinforcement;
        if (ph != null)
        {
            ph.RemoveModifiers(this);
        }
        return null;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            return true;
        }
        targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId"));
        // An absent "delay" key gives 0, which canBeAppliedImpl does not reject.
        reinforcementDelay = ParserUtil.GetInt32(paramsDict, "delay", 0);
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
