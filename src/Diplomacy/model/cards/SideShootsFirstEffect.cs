/*
 * A battle card effect that adds a non-removable Bonus modifier for the next phase, letting one
 * side shoot first. The side is the card owner's, or the opponent's when targetSide is
 * SideOpponent.
 */
using System.Collections.Generic;

public class SideShootsFirstEffect : GameEventEffect
{
    public CardPlaySide targetSide { get; protected set; }

    public SideShootsFirstEffect() 
    {
        canBeAppliedInBattle = true;
        targetSide = CardPlaySide.SideSelf;

        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Side };
    }
    
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        return (bc != null && bc.CanPlayNonPursuitCards);
    }
    
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // The playability check is repeated here. A card that can no longer be played does nothing
        // and returns null.
        if (bc == null || !bc.CanPlayNonPursuitCards)
            return null;

        BattleRole role;
        // Any targetSide other than SideOpponent, including the default SideSelf, targets the card
        // owner.
        if (targetSide == CardPlaySide.SideOpponent)
            role = getOpponentRole(sc, bc);
        else
            role = getCardOwnerRole(sc, bc);

        // The modifier's only string value is the effect duration's type, so duration must be set
        // before applying.
        List<string> values = new List<string>{ duration.type.ToString() };

        // Effect / Modifier
        ModificatorEffectType modifType = ModificatorEffectType.BattleSideShootsFirst;
        Modificator shotFirstModifier = new Modificator(modifType, ModificatorType.Bonus, ModificatorDurationType.NextPhase,
                                                        getModificatorDesc("CardModificator_SideShootsFirst"), values,
                                                        GamePhaseType.Battle, this);
        shotFirstModifier.removable = false;
        bc.AddModifier(shotFirstModifier, role);

        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string,object> paramsDict, bool fromSave)
    {
        if (fromSave)
            return true;

        targetSide = EnumTypes.str2EnumType<CardPlaySide>(ParserUtil.GetString(paramsDict, "side"), CardPlaySide.SideSelf);
        return true;
    }
}
