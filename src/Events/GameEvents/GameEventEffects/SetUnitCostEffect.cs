/*
 * Applies a permanent, non-removable production-cost modifier to a set of selected units.
 * canBeAppliedImpl rejects a missing selection, an invalid duration or a None value change, and
 * stores the selected units as possible targets. initImpl then takes all of them as targets
 * without asking anyone. applyImpl maps the value-change kind to an add, percent or set cost
 * modifier, attaches one shared Modificator to each target unit and reports them in one feedback.
 * After loading, the saved modified units are rebound to live units by id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetUnitCostEffect : GameEventEffect
{
	public SetUnitCostEffect() {
		possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Units };
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, 
	                                         GameEventEffectTargetType prevTargetType) {
		if (unitSelection == null || duration == null || !duration.isValid ||
		    valueChange == null || valueChange.type == GameEventEffectValueChangeType.None)
			return false;

		UnitStack tmpUnits = unitSelection.units();
		if (tmpUnits.count == 0)
			return false;

		// possibleTargets is filled only here, so initImpl depends on canBeAppliedImpl having run
		// first.
		possibleTargets = tmpUnits.ToList();
		return true;
	}

	protected override List<UserSelectionRequest> initImpl(IList previousTargets) {
		targets = possibleTargets;
		return selectionRequests;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc) {
		List<Unit> tpUnits = new List<Unit>();
		Modificator m;
		ModificatorEffectType effect_type = ModificatorEffectType.None;
		ModificatorType mod_type;
		GEEFeedbackType feedbackType = GEEFeedbackType.None;
		// Each random variant maps to the same modifier as its fixed counterpart. getValue below
		// supplies the actual amount.
		switch (valueChange.type) {
		case GameEventEffectValueChangeType.Add:
		case GameEventEffectValueChangeType.RandomAdd:
			effect_type = ModificatorEffectType.UnitProdCostAdd;
			feedbackType = GEEFeedbackType.UnitCostChangedAdd;
			break;
		case GameEventEffectValueChangeType.AddPercentage:
		case GameEventEffectValueChangeType.RandomAddPercentage:
			effect_type = ModificatorEffectType.UnitProdCostAddPercent;
			feedbackType = GEEFeedbackType.UnitCostChangedPercent;
			break;
		case GameEventEffectValueChangeType.SetTo:
		case GameEventEffectValueChangeType.RandomSetTo:
			effect_type = ModificatorEffectType.UnitProdCostSet;
			feedbackType = GEEFeedbackType.UnitCostChangedSet;
			break;
		}

		int amount = valueChange.getValue();
		// A zero or negative amount counts as a bonus, so -2 gives Bonus and 3 gives Malus.
		if (amount <= 0) {
			mod_type = ModificatorType.Bonus;
		} else {
			mod_type = ModificatorType.Malus;
		}

		m = new Modificator(effect_type, mod_type,
		                    ModificatorDurationType.Permanent, getModificatorDesc("CardModificator_SetUnitCost"),
		                    amount, GamePhaseType.None, this, false);
		m.removable = false;

		for (int i = 0; i < targets.Count; i++) {
			// Entries that are not units are skipped. tpUnits, modifiedModels and the feedback
			// therefore list only units that received the modifier.
			Unit u = targets[i] as Unit;
			if (u != null) {
				u.AddModifier(m);
				tpUnits.Add(u);
			}
		}
		modifiedModels = new List<Unit>(tpUnits);

		GEEFeedback feedback = new GEEFeedback(feedbackType, tpUnits, amount, this);
		return new List<GEEFeedback>() { feedback };
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave) {
		if (fromSave) {
			if (paramsDict.ContainsKey("modifiedModels")) {
				modifiedModels = Util.createModelListFromDict<Unit>(paramsDict, "modifiedModels");
			}
		}
		return true;
	}

	/// <summary>
	/// Entries whose id no longer resolves to a unit in sc.Units are dropped from the list.
	/// </summary>
	protected override void updateIdModelsImpl(ScenarioController sc) {
		if (modifiedModels != null) {
			List<Unit> updated = new List<Unit>();
			Unit u;
			Unit tmp;
			for (int i = 0; i < modifiedModels.Count; i++) {
				u = modifiedModels[i] as Unit;
				tmp = sc.Units[u.id];
				if (tmp != null){
					updated.Add(tmp);
				}
			}
			modifiedModels = updated;
		}
	}
}
