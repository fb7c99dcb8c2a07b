/*
 * A battle card effect that forces the card owner's side to retreat. In land battles configured
 * with retreatToSea, it also allows the retreat to go by sea. canBeAppliedImpl checks the battle
 * domain. For the naval option, it also checks that some adjacent sea region holds allied units
 * able to carry the player's stack. applyImpl then adds non-removable modifiers and returns
 * StopBattleCardPlay feedback.
 */
using System;
using System.Collections.Generic;

public class RetreatEffect : GameEventEffect
{
    public DomainType domain { get; protected set; }
    public bool retreatToSea { get; protected set; }

    public RetreatEffect() 
    {
        canBeAppliedInBattle = true;
        retreatToSea = false;
        domain = DomainType.None;

        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Side };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (bc == null || !bc.CanPlayNonPursuitCards)
            return false;

        // Test Domain
        if (domain != DomainType.None && domain != bc.Domain)
            return false;

        /*
         * 2nd Optional Object: RetreatToSea -> only for domain Land
         **/
        if (domain == DomainType.Land && retreatToSea)
        {
            // checks if i can transport to any connected sea region
            UnitStack stack = getCardPlayerStack(sc, bc);
            RegionList seaRegions = new RegionList(bc.Region.connectedRegions);

            seaRegions.RemoveAll(r => r.domain != DomainType.Sea);
            bool possible = false;
            // The check succeeds as soon as one sea region's allied units can transport some of
            // the stack. If there is no adjacent sea region, possible stays false and the card is
            // rejected.
            for (int i = 0; i < seaRegions.Count; i++)
            {
                possible = seaRegions[i].unitsAllied(evt.Side).canTransportSome(stack) == TransportCasesType.Ok;
                if (possible)
                    break;
            }

            if (!possible)
                return false;
        }

        return true;
    }
    
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;

        BattleRole playerRole = getCardOwnerRole(sc, bc);

        // Card that forces the player's side to retreat
        Modificator modif1 = new Modificator(ModificatorEffectType.BattleRetreatCard,
                                             ModificatorType.Alteration, ModificatorDurationType.NextPhase,
                                             getModificatorDesc("CardModificator_Retreat"), 0, GamePhaseType.Battle, this, true);
        modif1.removable = false;
        // The retreat modifier is attached to the owner's role only. The naval modifier below is
        // added without a role.
        bc.AddModifier(modif1, playerRole);

        // Naval Retreat
        if (retreatToSea && domain == DomainType.Land)
        {
            Modificator modif2 = new Modificator(ModificatorEffectType.BattleRetreatToSea,
                                                 ModificatorType.Alteration, ModificatorDurationType.NextPhase,
                                                 getModificatorDesc("CardModificator_NavalRetreat"), 0, GamePhaseType.Battle, this, true);
            modif2.removable = false;
            bc.AddModifier(modif2);
        }

        // The returned feedback type is StopBattleCardPlay, passed back to the caller together
        // with this effect.
        GEEFeedback feedbackEvt = new GEEFeedback(GEEFeedbackType.StopBattleCardPlay, this);
        return new List<GEEFeedback>{feedbackEvt};
    }

    protected override bool fromDictionaryImpl(Dictionary<string,object> paramsDict, bool fromSave)
    {
        if (fromSave)
            return true;

        domain = EnumTypes.str2EnumType<DomainType>(ParserUtil.GetString(paramsDict, "domain"), DomainType.None);
        // retreatToSea is read only for land. For any other domain it keeps its default of false,
        // so neither naval branch can run.
        if (domain == DomainType.Land)
            retreatToSea = ParserUtil.GetBoolean(paramsDict, "retreatToSea", false);

        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
    }
}
