/*
 * Makes a battle card ignore terrain bonuses by adding non-removable next-phase modifiers to the
 * battle controller, one for each listed side. The sides list, parsed from card data, says whether
 * the owner's side, the opponent's side or both lose their terrain bonus. The owner's battle role
 * then maps each listed side to the attacker or the defender modifier type.
 */
using System.Collections.Generic;
using UnityEngine;

public class IgnoreTerrainBattleBonusesEffect : GameEventEffect
{
    public List<CardPlaySide> sides { get; protected set; }

    public IgnoreTerrainBattleBonusesEffect()
    {
        sides = null;
        canBeAppliedInBattle = true;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // The battle must still accept non-pursuit cards and at least one side must be listed.
        // With an empty list, applyImpl would add nothing.
        if (bc == null || !bc.CanPlayNonPursuitCards || sides == null || sides.Count == 0)
            return false;
        else
            return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;

        BattleRole cardOwnerRole = getCardOwnerRole(sc, bc);
        ModificatorEffectType mofEffType;
        // Any role other than Attacker is treated as the defender. Example: the owner defends and
        // sides holds SideSelf, so BattleIgnoreDefenderTerrainBonus is added.
        if (sides.Contains(CardPlaySide.SideSelf))
        {
            if (cardOwnerRole == BattleRole.Attacker)
                mofEffType = ModificatorEffectType.BattleIgnoreAttackerTerrainBonus;
            else
                mofEffType = ModificatorEffectType.BattleIgnoreDefenderTerrainBonus;
            Modificator mof = new Modificator(mofEffType, ModificatorType.Alteration, ModificatorDurationType.NextPhase, getModificatorDesc("CardModificator_IgnoreTerrain"), 0, GamePhaseType.Battle, this, false);
            mof.removable = false;
            bc.AddModifier(mof);
        }

        // This is checked independently of SideSelf, so a list with both sides adds two modifiers,
        // one for the attacker and one for the defender.
        if (sides.Contains(CardPlaySide.SideOpponent))
        {
            if (cardOwnerRole == BattleRole.Attacker)
                mofEffType = ModificatorEffectType.BattleIgnoreDefenderTerrainBonus;
            else
                mofEffType = ModificatorEffectType.BattleIgnoreAttackerTerrainBonus;
            Modificator mof = new Modificator(mofEffType, ModificatorType.Alteration, ModificatorDurationType.NextPhase, getModificatorDesc("CardModificator_IgnoreTerrain"), 0, GamePhaseType.Battle, this, false);
            mof.removable = false;
            bc.AddModifier(mof);
        }

        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        // On load from a save the list is not reread; sides comes only from the card definition
        // dictionary.
        if (fromSave)
            return true;

        // SideSelf is the fallback value the parser is given for the "sides" entry.
        sides = ParserUtil.CreateEnumList<CardPlaySide>(paramsDict, "sides", CardPlaySide.SideSelf);

        return true;
    }
}
