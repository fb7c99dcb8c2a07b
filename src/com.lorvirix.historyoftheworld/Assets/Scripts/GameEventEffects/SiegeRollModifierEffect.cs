/*
 * Adds a permanent SiegeCardModifier alteration, worth the value of valueChange, to the siege that
 * the Siege phase is resolving, and asks that phase to remove this effect's modifier from the
 * current siege on cancel. The effect can be applied only while Siege is the current phase and
 * that phase has a siege set. Apply checks the phase and siege again and returns null when either
 * is missing.
 */
using System.Collections.Generic;

/// <summary>
/// Game event effect that changes the surrender roll of the siege being resolved (SiegeCardModifier on the current siege).
/// </summary>
public class SiegeRollModifierEffect : GameEventEffect
{
    public SiegeRollModifierEffect()
    {
        canBeAppliedInSiege = true;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.None };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        PhaseSiege phase = sc.Phases.getPhase(GamePhaseType.Siege) as PhaseSiege;
        // valueChange is required because apply reads its value. The Siege phase must be the
        // current one, not merely exist.
        return valueChange != null && sc.Phases.currentPhaseType == GamePhaseType.Siege && phase != null && phase.Siege != null;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        PhaseSiege phase = sc.Phases.getPhase(GamePhaseType.Siege) as PhaseSiege;
        if (phase == null || phase.Siege == null)
            return null;

        Modificator mod = new Modificator(ModificatorEffectType.SiegeCardModifier, ModificatorType.Alteration, ModificatorDurationType.Permanent,
            getModificatorDesc("CardModificator_SiegeRollModifier"), valueChange.getValue(), GamePhaseType.Siege, this);
        phase.AddCurrentSiegeModifier(mod);
        return new List<GEEFeedback>();
    }

    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        // The ?. guards only sc, so a non-null sc is still expected to have its Phases set.
        PhaseSiege phase = sc?.Phases.getPhase(GamePhaseType.Siege) as PhaseSiege;
        if (phase != null)
            phase.RemoveCurrentSiegeModifier(this, true);
        return null;
    }
}
