/*
 * A pursuit card effect that changes the combat factors of every unit on one side of the battle
 * for the next phase. targetSide picks either the card owner's side or its opponent. applyImpl
 * gets that side's combat units and records them as modifiedModels. It then adds one modifier for
 * each combat domain a unit has, and valueChange computes each amount from the unit's current
 * factor in that domain. isBonusForSide and isMalusForSide let callers classify the card by the
 * sign of valueChange.
 */
using System.Collections.Generic;

public class PursuitModifierEffect : GameEventEffect
{
    public CardPlaySide targetSide { get; protected set; }

    public PursuitModifierEffect() 
    {
        canBeAppliedInBattle = true;
        targetSide = CardPlaySide.SideSelf;
        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Side };
    }
    
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // The card is playable only during the pursuit part of a battle and only with a configured
        // value change, because applyImpl reads valueChange for every unit.
        if (bc == null || !bc.CanPlayPursuitCards || valueChange == null)
            return false;
        
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;

        BattleRole unitsRole;
        // Any targetSide other than SideSelf falls to the opponent branch.
        if (targetSide == CardPlaySide.SideSelf)
            unitsRole = getCardOwnerRole(sc, bc);
        else
            unitsRole = getOpponentRole(sc, bc);

        UnitStack units = bc.CombatUnits(unitsRole, true);
        // The whole stack is recorded as the touched models before any unit is examined.
        modifiedModels = units.toList();
       
        for (int i = 0; i < units.count; i++)
        {
            Unit unit = units[i];
            // Empty slots in the stack are skipped.
            if (unit != null)
            {
                // A unit with several combat domains gets one modifier per domain, each derived
                // from its own factor. For example, a unit with air factor 4 and land factor 2
                // gets an air modifier computed from 4 and a land modifier computed from 2.
                if (unit.HasCombatDomain(DomainType.Air))
                {
                    Modificator airModif = new Modificator(ModificatorEffectType.CardAirCFModifier,
                                                           ModificatorType.Alteration, ModificatorDurationType.NextPhase,
                                                           getModificatorDesc("CardModificator_PursuitAirCF"),
                                                           valueChange.getModificatorValue(unit.CombatFactor(DomainType.Air, unitsRole)),
                                                           GamePhaseType.Battle, this);
                    unit.AddModifier(airModif);
                }
                    
                if (unit.HasCombatDomain(DomainType.Land))
                {
                    Modificator landModif = new Modificator(ModificatorEffectType.CardLandCFModifier,
                                                            ModificatorType.Alteration, ModificatorDurationType.NextPhase,
                                                            getModificatorDesc("CardModificator_PursuitLandCF"),
                                                            valueChange.getModificatorValue(unit.CombatFactor(DomainType.Land, unitsRole)),
                                                            GamePhaseType.Battle, this);
                    unit.AddModifier(landModif);
                }
                    
                if (unit.HasCombatDomain(DomainType.Sea))
                {
                    Modificator seaModif = new Modificator(ModificatorEffectType.CardSeaCFModifier,
                                                           ModificatorType.Alteration, ModificatorDurationType.NextPhase,
                                                           getModificatorDesc("CardModificator_PursuitSeaCF"),
                                                           valueChange.getModificatorValue(unit.CombatFactor(DomainType.Sea, unitsRole)),
                                                           GamePhaseType.Battle, this);
                    unit.AddModifier(seaModif);
                }

                if (unit.HasCombatDomain(DomainType.Space))
                {
                    Modificator spaceModif = new Modificator(ModificatorEffectType.CardSpaceCFModifier,
                                                             ModificatorType.Alteration, ModificatorDurationType.NextPhase,
                                                             getModificatorDesc("CardModificator_PursuitSpaceCF"),
                                                             valueChange.getModificatorValue(unit.CombatFactor(DomainType.Space, unitsRole)),
                                                             GamePhaseType.Battle, this);
                    unit.AddModifier(spaceModif);
                }
            }
        }

        return new List<GEEFeedback>();
    }

    public bool isBonusForSide(CardPlaySide side)
    {
        // A bonus needs a strictly positive value for the given side. A value of zero is neither a
        // bonus nor a malus.
        return  targetSide == side && valueChange != null && valueChange.getValue() > 0;
    }

    public bool isMalusForSide(CardPlaySide side)
    {
        return  targetSide == side && valueChange != null && valueChange.getValue() < 0;
    }

    protected override bool fromDictionaryImpl(Dictionary<string,object> paramsDict, bool fromSave)
    {
        if (fromSave)
            return true;

        // SideSelf is passed as the default for a missing or unmatched side string.
        targetSide = EnumTypes.str2EnumType<CardPlaySide>(ParserUtil.GetString(paramsDict, "side"), CardPlaySide.SideSelf);
        return true;
    }
}
