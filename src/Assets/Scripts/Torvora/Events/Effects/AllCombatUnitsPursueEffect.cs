/*
 * Gives the battle winner a next-phase bonus that lets all its combat units pursue, and can be
 * played during battle. canBeAppliedImpl needs pursuit cards to be playable and a single
 * demoralized or routed role that is not the card owner's. applyImpl adds the modifier only when
 * the winner belongs to the event's side.
 */
using System.Collections.Generic;

public class AllCombatUnitsPursueEffect : GameEventEffect
{
    public AllCombatUnitsPursueEffect()
    {
        canBeAppliedInBattle = true;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc,
        GameEventEffectTargetType prevTargetType)
    {
        if (bc == null || !bc.CanPlayPursuitCards)
            return false;

        var nid = bc.RoleDemoralizedOrInRout();

        if (nid == BattleRole.None || nid == BattleRole.Both || nid == getCardOwnerRole(sc, bc))
            return false;

        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null) return null;

        // Returns null rather than an empty list when the event's side did not win, so no modifier
        // is added.
        if (bc.WinnerPlayer == null || bc.WinnerPlayer.nationSide != evt.Side)
            return null;

        var mod = new Modificator(ModificatorEffectType.BattleAllCUCanPursue, ModificatorType.Bonus,
            ModificatorDurationType.NextPhase, getModificatorDesc("CardModificator_AllCUPursue"), 0,
            GamePhaseType.Battle, this, false);

        bc.AddModifier(mod, bc.Winner());

        return new List<GEEFeedback>();
    }
}
