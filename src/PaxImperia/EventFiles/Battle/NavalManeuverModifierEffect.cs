/*
 * Changes a side's naval maneuver value in battle through a next-phase BattleNavalManeuver
 * modifier. targetSide picks either the card owner's battle role or the opponent's. applyImpl adds
 * the modifier carrying valueChange to that role. cancelImpl recomputes the same role and removes
 * the modifiers this effect added to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class NavalManeuverModifierEffect : GameEventEffect
{
    public CardPlaySide targetSide { get; protected set; }

    public NavalManeuverModifierEffect()
    {
        canBeAppliedInBattle     = true;
        targetSide = CardPlaySide.SideSelf;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // The only requirement is a battle that still accepts non-pursuit cards.
        if (bc == null || !bc.CanPlayNonPursuitCards)
            return false;

        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null || sc == null)
            return null;

        BattleRole btlRole;
        if (targetSide == CardPlaySide.SideSelf)
            btlRole = getCardOwnerRole(sc, bc);
        else
            btlRole = getOpponentRole(sc, bc);
        ModificatorEffectType mofEffType = ModificatorEffectType.BattleNavalManeuver;
        Modificator mof = new Modificator(mofEffType, ModificatorType.Alteration, ModificatorDurationType.NextPhase, getModificatorDesc("CardModificator_NavalManeuver"), 
                                          valueChange.getValue(), GamePhaseType.Battle, this, false);
        bc.AddModifier(mof, btlRole);
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
            return true;

        // SideSelf is the fallback for the "side" entry.
        targetSide = EnumTypes.str2EnumType<CardPlaySide>(ParserUtil.GetString(paramsDict, "side", ""), CardPlaySide.SideSelf);
        return true;
    }

    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        BattleRole btlRole;
        // The role must be derived exactly as in applyImpl so that the removal finds this effect's
        // modifiers.
        if (targetSide == CardPlaySide.SideSelf)
            btlRole = getCardOwnerRole(sc, bc);
        else
            btlRole = getOpponentRole(sc, bc);

        bc.RemoveModifiers(this, btlRole, true);
        return null;
    }

}
