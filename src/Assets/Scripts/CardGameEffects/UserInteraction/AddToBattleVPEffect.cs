/*
 * Adds a fixed amount to the battle's VP through a modifier: fromDictionaryImpl reads addedValue
 * from card data, canBeAppliedImpl requires a scenario and a battle that still accepts non-pursuit
 * cards, and applyImpl registers an Alteration modifier on the battle that lasts until the next
 * phase.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddToBattleVPEffect : GameEventEffect
{
    public int addedValue { get; protected set; }

    public AddToBattleVPEffect() : base()
    {
        addedValue = 0;
        canBeAppliedInBattle = true;

    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (sc == null || bc == null || !bc.CanPlayNonPursuitCards)
            return false;
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;
        var addToVP = new Modificator(ModificatorEffectType.BattleAddToVP, ModificatorType.Alteration, ModificatorDurationType.NextPhase,
            getModificatorDesc("CardModificator_AddToVP"), addedValue, GamePhaseType.Battle, this, false);
        bc.AddModifier(addToVP);
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        // Loading from a save reads nothing here, so addedValue is set only from card definition
        // data.
        if (fromSave) return true;
        addedValue = ParserUtil.GetInt32(paramsDict, "addedValue", 0);
        return true;
    }

}
