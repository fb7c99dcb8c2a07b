/*
 * Forces the battle dice to the configured values. canBeAppliedImpl only requires a non-empty
 * list, so it does not depend on a running battle. applyImpl stores the values as strings in a
 * modifier, registers it on the running battle or else on the battle phase, and returns the base
 * class result.
 */
using System.Collections.Generic;

using UnityEngine;

public class ForceBattleDicesEffect : GameEventEffect
{
	public List<int> diceValues { get; protected set; }

	public ForceBattleDicesEffect()
	{
		diceValues = null;

		canBeAppliedInBattle = true;
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		return !ListUtil.isNullOrEmpty(diceValues);
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		if (ListUtil.isNullOrEmpty(diceValues))
		{
			return null;
		}
		// The modifier takes the values as strings; for example, [6, 1] becomes ["6", "1"].
		List<string> helper = new List<string>();
		for (int i = 0; i < diceValues.Count; i++)
		{
			helper.Add(diceValues[i].ToString());
		}

		Modificator mod = new Modificator(ModificatorEffectType.BattleForceDices, ModificatorType.Alteration, ModificatorDurationType.NextPhase, 
										  getModificatorDesc("CardModificator_BattleForceDices"), helper, GamePhaseType.Battle, this, false);
		mod.removable = false;
		// Without a running battle the modifier is parked on the battle phase; if neither a battle
		// nor a battle phase exists, it is not registered at all.
		if (bc != null)
		{
			bc.AddModifier(mod);
		}
		else
		{
			PhaseBattle phase = sc.Phases.getPhase(GamePhaseType.Battle) as PhaseBattle;
			if (phase != null)
			{
				phase.AddModifier(mod);
			}
		}

		return base.applyImpl(sc, bc);
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
	{
		if (fromSave)
		{
			return true;
		}

		// Reads the "list" key; a missing key leaves diceValues null, which canBeAppliedImpl
		// rejects.
		diceValues = ParserUtil.GetIntList(paramsDict, "list", null);
		
		return true;
	}
}
