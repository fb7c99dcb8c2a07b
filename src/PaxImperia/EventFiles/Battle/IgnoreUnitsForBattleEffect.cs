/*
 * Takes chosen units out of a battle by giving each a permanent UnitIgnoredForBattle modifier.
 * canBeAppliedImpl works out the eligible units from either a general unit selection or an
 * engaged-unit filter. It refuses a choice that would take a side's full combat force, and stores
 * the result as both possibleTargets and targets. applyImpl then tags each target and records it
 * in modifiedModels.
 */
using System.Collections.Generic;
using UnityEngine;

public class IgnoreUnitsForBattleEffect : GameEventEffect
{
    public IgnoreUnitsForBattleEffect()
    {
        canBeAppliedInBattle     = true;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Units, GameEventEffectTargetType.UnitsEngagedInBattle };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (bc == null || !bc.CanPlayNonPursuitCards)
            return false;

        if (targetType == GameEventEffectTargetType.Units)
        {
            if (unitSelection == null)
                return false;

            UnitStack usts = unitSelection.units();
            // A selection is rejected if it contains either side's full combat units, as
            // UnitStack.contains judges it.
            if (usts.contains(bc.CombatUnits(BattleRole.Attacker, true, true)))
                return false;
            if (usts.contains(bc.CombatUnits(BattleRole.Defender, true, true)))
                return false;

            UnitStack existing = new UnitStack();
            existing.AddStack(bc.AttackerUnits);
            existing.AddStack(bc.DefenderUnits);

            // Only selected units actually present in the attacker or defender stacks stay
            // eligible.
            UnitStack possible = usts.commonUnits(existing);
            if (possible.count == 0)
                return false;

            possibleTargets = possible.ToList();
        }
        else if (targetType == GameEventEffectTargetType.UnitsEngagedInBattle)
        {
            if (engagedUnitsSelection == null)
                return false;

            UnitStack battleStack = getBattleStack(engagedUnitsSelection.targetStack, sc, bc);
            if (battleStack == null)
                return false;

            List<Unit> usts = engagedUnitsSelection.filterUnits(battleStack.ToList());
            BattleRole bRole = getBattleRole(engagedUnitsSelection.targetStack, sc, bc);
            // At least one combat unit of the targeted role must remain. Example: the attacker
            // fields 3 combat units, so a filter matching 3 is refused and one matching 2 is
            // allowed.
            if (bRole == BattleRole.Attacker && usts.Count >= bc.CombatUnits(BattleRole.Attacker, true, true).count)
                return false;
            if (bRole == BattleRole.Defender && usts.Count >= bc.CombatUnits(BattleRole.Defender, true, true).count)
                return false;

            if (usts.Count == 0)
                return false;

            possibleTargets = usts;
        }

        // Every possible target becomes a target; no user choice is requested.
        targets = possibleTargets;
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;

        // One modifier instance is shared by every target unit.
        Modificator mof = new Modificator(ModificatorEffectType.UnitIgnoredForBattle, ModificatorType.Alteration, ModificatorDurationType.Permanent, 
                                          getModificatorDesc("Card_Modificator_UnitIgnoredForBattle"), 0, GamePhaseType.Battle, this, false);
        mof.removable = false;
        // The targets are copied into a new list before the loop, so the record of modified units
        // is its own list.
        modifiedModels = new List<Unit>(targets as List<Unit>);
        for (int i = 0; i < targets.Count; i++)
        {
            Unit u = targets[i] as Unit;
            if (u != null)
                u.AddModifier(mof);
        }
        return new List<GEEFeedback>();
    }

}
