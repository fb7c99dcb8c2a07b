/*
 * Multiplies the battle's VP through a modifier: multiplier comes from card data, canBeAppliedImpl
 * only needs a battle that still allows non-pursuit cards, and applyImpl adds a BattleMultiplyVP
 * Alteration modifier to the battle that lasts until the next phase.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiplyBattleVPEffect : GameEventEffect
{
    public int multiplier { get; protected set; }

    public MultiplyBattleVPEffect() : base()
    {
        multiplier = 1;
        canBeAppliedInBattle = true;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Unlike the add-VP effect, no scenario controller is checked here.
        if (bc == null || !bc.CanPlayNonPursuitCards)
            return false;
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;
        var multiVP = new Modificator(ModificatorEffectType.BattleMultiplyVP, ModificatorType.Alteration, ModificatorDurationType.NextPhase,
            getModificatorDesc("CardModificator_MultiplyVP"), multiplier, GamePhaseType.Battle, this, false);
        bc.AddModifier(multiVP);
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave) return true;
        multiplier = ParserUtil.GetInt32(paramsDict, "multiplier", 0);
        return true;
    }


}
