/*
 * Grants unlimited movement to selected units or stacks. canBeAppliedImpl needs a valid duration
 * and target choice, and collects candidates from the unit or stack selection. initImpl takes all
 * of them, asks the choosing side, or picks at random, and onSelectionsCompleteImpl copies the
 * user's pick into targets. applyImpl adds one shared, permanent, non-removable UnlimitedMove
 * modifier to each unit to modify and reports the regions holding them. After loading, the saved
 * modified units are rebound to live units by id.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class UnlimitedMovesEffect : GameEventEffect
{
	// Cached data
	private StackSelectionRequest stackRequest;
	private UnitSelectionRequest unitRequest;

	public UnlimitedMovesEffect() {
		possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Units, GameEventEffectTargetType.Stacks };
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType) {

		if (duration == null || !duration.isValid || targetChoice == null || !targetChoice.isValid)
			return false;

		if (targetType == GameEventEffectTargetType.Stacks) {
			if (stackSelection == null)
				return false;
			// Stacks stay as stack lists in targets. Turning them into units is left to
			// getModelsToModify in applyImpl.
			possibleTargets = stackSelection.stacks(sc.Regions);
		} else if (targetType == GameEventEffectTargetType.Units) {
			if (unitSelection == null)
				return false;
			possibleTargets = unitSelection.units().ToList();
		} else {
			return false;
		}

		return !ListUtil.isNullOrEmpty(possibleTargets);
	}

	protected override List<UserSelectionRequest> initImpl(IList previousTargets) {
		stackRequest = null;
		unitRequest = null;

		// needsChoice decides from the candidate count whether every candidate can be taken
		// without a selection.
		if (!targetChoice.needsChoice(possibleTargets.Count)) {
			targets = possibleTargets;
		} else if (targetChoiceType == ChoiceType.UserChoice) {
			if (targetType == GameEventEffectTargetType.Stacks) {
				stackRequest = new StackSelectionRequest(this, possibleTargets as List<UnitStackList>, targetChoice.choosingSide, 
				                                         targetChoice.minNumber, targetChoice.maxNumber,
				                                         getRequestMessage("CardsGUI_SelectTargetStacks"));
				selectionRequests.Add(stackRequest);
			} else {
				unitRequest = new UnitSelectionRequest(this, possibleTargets as List<Unit>, targetChoice.choosingSide, 
				                                       targetChoice.minNumber, targetChoice.maxNumber,
				                                       getRequestMessage("CardsGUI_SelectTargetUnits"));
				selectionRequests.Add(unitRequest);
			}
		} else {
			if (targetType == GameEventEffectTargetType.Units) {
				targets = targetChoice.selectRandomItems<Unit>(possibleTargets as List<Unit>);
			} else {
				targets = targetChoice.selectRandomItems<UnitStackList>(possibleTargets as List<UnitStackList>);
			}
		}
		return selectionRequests;
	}

	/// <summary>
	/// Returns false when the request for the current target type is missing or has too few items.
	/// </summary>
	protected override bool onSelectionsCompleteImpl() {
		if (targetType == GameEventEffectTargetType.Stacks) {
			if (stackRequest != null && stackRequest.hasEnoughItems) {
				targets = stackRequest.getSelection();
			} else {
				return false;
			}
		} else {
			if (unitRequest != null && unitRequest.hasEnoughItems) {
				targets = unitRequest.getSelection();
			} else {
				return false;
			}
		}
		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc) {
		List<Region> updated_regions = new List<Region>();
		// When this yields null, no modifier is added and no feedback is produced.
		modifiedModels = getModelsToModify();
		if (modifiedModels == null)
			return null;

		Modificator m = new Modificator(ModificatorEffectType.UnlimitedMove, ModificatorType.Bonus, 
		                                ModificatorDurationType.Permanent, getModificatorDesc("CardModificator_UnlimitedMovement"), 
		                                0, GamePhaseType.None, this);
		m.removable = false;

		Unit u;
		Region r;
		for (int i = 0; i < modifiedModels.Count; i++) {
			u = modifiedModels[i] as Unit;
			// Only Unit entries get the modifier. All of them share the same Modificator instance.
			if (u != null) {
				u.AddModifier(m);
				r = sc.Regions.regionWith(u);
				// Each region is listed once, even when several modified units stand in it. This
				// keeps the UpdateRegionStacks feedback free of repeats.
				if (r != null && !updated_regions.Contains(r)) {
					updated_regions.Add(r);
				}
			}
		}

		GEEFeedback fb = new GEEFeedback(GEEFeedbackType.UpdateRegionStacks, updated_regions, this);
		return new List<GEEFeedback>() { fb };
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave) {
		if (fromSave) {
			if (paramsDict.ContainsKey("modifiedModels")) {
				modifiedModels = Util.createModelListFromDict<Unit>(paramsDict, "modifiedModels");
			}
		}
		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc) {
		if (modifiedModels != null) {
			List<Unit> updated = new List<Unit>();
			Unit u;
			Unit tmp;
			for (int i = 0; i < modifiedModels.Count; i++) {
				u = modifiedModels[i] as Unit;
				// Entries whose id no longer resolves to a unit in sc.Units are dropped from the
				// list.
				tmp = sc.Units[u.id];
				if (tmp != null){
					updated.Add(tmp);
				}
			}
			modifiedModels = updated;
		}
	}
}
