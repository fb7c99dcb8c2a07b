/*
 * A battle card effect that adds a modifier to the battle controller setting the number of battle
 * rounds for the next phase to numberOfRounds.
 */
using System.Collections.Generic;

public class SetNumberOfRoundsEffect : GameEventEffect
{
    public int numberOfRounds { get; protected set; }

    public SetNumberOfRoundsEffect() 
    {
        canBeAppliedInBattle = true;
        numberOfRounds = 0;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // A round count below one makes the card unplayable. This includes the constructor's zero
        // if loading never set a count.
        if (bc == null || !bc.CanPlayNonPursuitCards || numberOfRounds < 1)
            return false;

        return true;
    }
    
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;

        // The count is passed directly as the modifier's value. For example, numRounds 3 produces
        // a BattleSetNumberRounds modifier with value 3.
        Modificator roundsModif = new Modificator(ModificatorEffectType.BattleSetNumberRounds, 
                                                  ModificatorType.Alteration, ModificatorDurationType.NextPhase,
                                                  getModificatorDesc("CardModificator_ChangeNumberRounds"), numberOfRounds,
                                                  GamePhaseType.Battle, this);
        bc.AddModifier(roundsModif);

        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string,object> paramsDict, bool fromSave)
    {
        // When loading from a save, nothing is read and numberOfRounds keeps its current value.
        if (fromSave)
            return true;

        numberOfRounds = ParserUtil.GetInt32(paramsDict, "numRounds");
        return true;
    }
}
