/*
 * Gives one battle side a modifier to its leader survival roll. The target is a specific leader or
 * a nation side. fromDictionaryImpl builds both as id-only objects, and updateIdModelsImpl must
 * run before use to swap them for the scenario's instances. canBeAppliedImpl checks that the
 * leader actually commands in this battle, or that the side takes part. applyImpl adds a
 * next-phase BattleLeaderRollModifier carrying valueChange to that side's battle role.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class LeaderSurvivalRollModifierEffect : GameEventEffect
{
    public Unit leader { get; protected set; }
    public NationSide side { get; protected set; }
    
    public LeaderSurvivalRollModifierEffect()
    {
        canBeAppliedInBattle = true;
        leader = null;
        side = null;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Units };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // A change of zero would do nothing, so it is refused, as is a battle closed to
        // non-pursuit cards.
        if ((leader == null && side == null) || valueChange == null  || valueChange.getValue() == 0 || bc == null || !bc.CanPlayNonPursuitCards)
            return false;

        if (leader != null)
        {
            NationSide leaderSide = sc.NationSides[leader];
            BattleRole btlRole = getSideRoleInBattle(leaderSide, sc, bc);
            if (btlRole == BattleRole.None)
                return false;

            // The leader must be the current combat leader for its side's role, not merely present
            // in the battle.
            if (bc.CombatLeader(btlRole, false, true) != leader)
                return false;
        }
        else
        {
            if (bc.Attacker.nationSide != side && bc.Defender.nationSide != side)
                return false;
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;

        // This local hides the side property. The leader's side is used when a leader is set;
        // otherwise the configured side is used.
        NationSide side = null;
        if (leader != null)
            side = sc.NationSides[leader];
        else
            side = this.side;

        BattleRole btlRole = getSideRoleInBattle(side, sc, bc);
        // A side holding both roles, or no role, gets no modifier, and null is returned.
        if (btlRole == BattleRole.None || btlRole == BattleRole.Both)
            return null;
        ModificatorEffectType mofEffType = ModificatorEffectType.BattleLeaderRollModifier;
        Modificator mof = new Modificator(mofEffType, ModificatorType.Alteration, ModificatorDurationType.NextPhase, getModificatorDesc("CardModificator_LeaderRoll"), 
                                          valueChange.getValue(), GamePhaseType.Battle, this, false);
        mof.removable = false;
        bc.AddModifier(mof, btlRole);
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
            return true;
        leader = new Unit(ParserUtil.GetGuid(paramsDict, "leader"));
        side   = new NationSide(ParserUtil.GetGuid(paramsDict, "side"));

        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        // Replaces the id-only objects made by fromDictionaryImpl with the matching scenario
        // objects.
        if (leader != null)
            leader = sc.Units[leader.id];
        if (side != null)
            side = sc.NationSides[side.id];
    }

}
