/*
 * A battle card effect that, while its configured leader commands either side of the current
 * battle, adds a modifier for the next phase telling the battle controller to skip that leader's
 * survival roll. The leader is first loaded as a placeholder holding only an id.
 * updateIdModelsImpl then swaps it for the scenario's unit with the same id, so it can be compared
 * with the battle's combat leaders.
 */
using System;
using System.Collections.Generic;

public class NoLeaderSurvivalRollEffect : GameEventEffect
{
    public Unit leader { get; protected set; }

    public NoLeaderSurvivalRollEffect() 
    {
        leader = null;
        canBeAppliedInBattle = true;
    }
    
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (bc == null || !bc.CanPlayNonPursuitCards || leader == null)
            return false;

        // The card is playable only while the leader heads the attacker or the defender. A match
        // on either side is enough.
        if (bc.CombatLeader(BattleRole.Attacker, false, true) != leader && bc.CombatLeader(BattleRole.Defender, false, true) != leader)
            return false;

        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;

        Modificator effect = new Modificator(ModificatorEffectType.BattleSkipLeaderSurvivalRoll,
                                             ModificatorType.Alteration, ModificatorDurationType.NextPhase,
                                             getModificatorDesc("CardModificator_SkipLeaderSurvivalRoll"),
                                             new List<Guid>{leader.id}, GamePhaseType.Battle, this);
        bc.AddModifier(effect);
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string,object> paramsDict, bool fromSave)
    {
        // When loading from a save, nothing is read and leader keeps whatever value it already
        // has.
        if (fromSave)
            return true;

        leader = new Unit(ParserUtil.GetGuid(paramsDict, "leader"));
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (leader != null)
            leader = sc.Units[leader.id];
    }
}
