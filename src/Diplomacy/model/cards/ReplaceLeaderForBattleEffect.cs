/*
 * A battle card effect that replaces the card owner's battle leader with a configured temporary
 * leader. It reports the swap through a ReplaceBattleLeader feedback naming the owner's role. The
 * temporary leader is loaded as an id-only placeholder, and updateIdModelsImpl resolves it to the
 * scenario's unit.
 */
using System.Collections.Generic;

public class ReplaceLeaderForBattleEffect : GameEventEffect
{
    public Unit tempLeader { get; protected set; }

    public ReplaceLeaderForBattleEffect() 
    {
        canBeAppliedInBattle = true;
        tempLeader = null;
    }
    
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // The substitute must be a Leader-category unit whose nation belongs to the side of the
        // event that plays the card.
        if (sc == null || bc == null || !bc.CanPlayNonPursuitCards ||
            tempLeader == null || tempLeader.Category != UnitCategoryType.Leader || !evt.Side.contains(tempLeader.Nation))
            return false;

        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;

        BattleRole role = getCardOwnerRole(sc, bc);
        // The leader is replaced only for the card owner's role. The opponent's leader is left
        // alone.
        bc.ReplaceLeaderForSide(role, tempLeader);

        GEEFeedback feedbackEvt = new GEEFeedback(GEEFeedbackType.ReplaceBattleLeader, new List<BattleRole>{role}, this);
        return new List<GEEFeedback>{feedbackEvt};
    }

    protected override bool fromDictionaryImpl(Dictionary<string,object> paramsDict, bool fromSave)
    {
        if (fromSave)
            return true;

        tempLeader = new Unit(ParserUtil.GetGuid(paramsDict, "tempLeader"));
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (tempLeader != null)
            tempLeader = sc.Units[tempLeader.id];
    }
}
