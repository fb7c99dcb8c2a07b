/*
 * Teleports units or whole stacks to a destination, or sends air units to their bases.
 * canBeAppliedImpl builds the candidates from a unit or stack selection, or accepts an earlier
 * effect's targets. It narrows them by the source and destination locations and checks that the
 * effect has somewhere to send them. initImpl either takes the candidates as they are, picks them
 * at random, or creates a selection request whose answer onSelectionsCompleteImpl flattens into
 * units. applyImpl groups the targets by side, asks Reinforcement to build the teleportations, and
 * kills units rejected by stacking when configured.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TeleportUnitsEffect : GameEventEffect
{
	/// <summary>
	/// When set, canBeAppliedImpl needs sourceLocation to resolve to at least one location for the
	/// event side, and drops candidates outside it. sourceLocation is only parsed when this flag is
	/// set.
	/// </summary>
	private bool restrictSourceLocation;
	private LocationSelection sourceLocation;
	private LocationSelection destination;
	/// <summary>
	/// Units that the teleport calls reject for stacking reasons are killed only when this is set.
	/// </summary>
	private bool destroyRejectedUnits;
	/// <summary>
	/// Air units go to their bases instead of the destination. This also lets the effect apply
	/// without a destination when every candidate is an air unit.
	/// </summary>
	private bool sendAirUnitsToBase;
	#region CommonProperties
	/// <summary>
	/// Passed through SetStackingRule to each destination teleport. Base teleports of air units
	/// don't receive it.
	/// </summary>
	public bool respectStackingRule;
	#endregion
	
	// Cached data
	private UnitSelectionRequest tpUnitRequest;
	/// <summary>
	/// initImpl resets both requests and creates at most the one matching targetType.
	/// onSelectionsCompleteImpl reads that request back.
	/// </summary>
	private StackSelectionRequest tpStackRequest;

	public TeleportUnitsEffect() {
		respectStackingRule = false;
		restrictSourceLocation = false;
		sendAirUnitsToBase = false;
		sourceLocation = null;
		destination = null;
		possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Units, GameEventEffectTargetType.Stacks,
		                                                              GameEventEffectTargetType.PreviousTarget };
		tpUnitRequest = null;
		tpStackRequest = null;
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType) {
		// Previous targets come from an earlier effect, so they need neither a target choice nor a
		// source location check.
		if (targetType != GameEventEffectTargetType.PreviousTarget) {
			if (targetChoice == null || !targetChoice.isValid)
				return false;
		}

		if (targetType != GameEventEffectTargetType.PreviousTarget) {
			if (restrictSourceLocation) {
				if (sourceLocation == null || sourceLocation.count(sc.Regions, evt.Side) < 1)
					return false;
			}
		}

		// This stays false for previous targets, so that case always needs a destination.
		bool onlyAirUnits = false;
		// A computer player can't apply it during its move phase
		if (sc.Players.current.isComputer && sc.Phases.currentIsMovePhase) {
			return false;
		}

		if (targetType == GameEventEffectTargetType.Units) {
			if (unitSelection == null)
				return false;
			List<Unit> tp_units = unitSelection.units().withStatus(UnitStatusType.On_Map).ToList();

			if (restrictSourceLocation) {
				tp_units = sourceLocation.removeUnitsOutside(tp_units, sc.Regions, evt.Side, true);
			}
			// With exactly one destination, units already inside it are removed so they aren't
			// teleported onto their own location.
			if (destination != null && destination.count(sc.Regions, evt.Side) == 1) {
				tp_units = destination.removeUnitsInside(tp_units, sc.Regions, evt.Side, true);
			}
			possibleTargets = tp_units;
			UnitStack s = new UnitStack(tp_units).withMoveDomain(DomainType.Air);
			// True only when there are candidates and all of them move by air. For example, 3
			// candidates of which 3 are air units.
			onlyAirUnits = s.count > 0 && s.count == tp_units.Count;

		} else if (targetType == GameEventEffectTargetType.Stacks) {
			if (stackSelection == null)
				return false;
			List<UnitStackList> tp_stacks = stackSelection.stacks(sc.Regions);

			if (restrictSourceLocation) {
				tp_stacks = sourceLocation.removeStacksOutside(tp_stacks, sc.Regions, evt.Side, true);
			}
			if (destination != null && destination.count(sc.Regions, evt.Side) == 1) {
				tp_stacks = destination.removeStacksInside(tp_stacks, sc.Regions, evt.Side, true);
			}
			possibleTargets = tp_stacks;

			int max = tp_stacks.Count;
			int total_units = 0, air_units = 0;
			UnitStack ts;
			for (int i = 0; i < max; i++) {
				ts = tp_stacks[i].ToUnitStack();
				total_units += ts.count;
				air_units += ts.withMoveDomain(DomainType.Air).count;
			}
			// Counts units across all candidate stacks. Two stacks holding 4 units, all of them
			// air, give total 4 and air 4, so onlyAirUnits is true.
			onlyAirUnits = air_units > 0 && total_units == air_units;
		}
		// Validate destination
		if (destination == null || destination.count(sc.Regions, evt.Side) < 1) {
			// Without a usable destination, the effect is possible only if air units are sent to
			// base and every candidate is an air unit.
			if (!sendAirUnitsToBase || !onlyAirUnits)
				return false;
		}
		// Validate application
		return (targetType == GameEventEffectTargetType.PreviousTarget ||
		        !ListUtil.isNullOrEmpty(possibleTargets));
	}

	protected override List<UserSelectionRequest> initImpl(IList previousTargets) {
		tpUnitRequest = null;
		tpStackRequest = null;

		// Previous targets are filtered to the event's side. Units must also be on the map, and a
		// stack is kept when the nation it reports belongs to that side.
		if (targetType == GameEventEffectTargetType.PreviousTarget) {
			Type targetsType = ListUtil.itemType(previousTargets);
			if (targetsType == null)
				return null;

			if (targetsType == typeof(Unit)) {
				UnitStack us = new UnitStack(previousTargets as List<Unit>);
				targets = us.withStatus(UnitStatusType.On_Map).withSide(evt.Side).ToList();
			} else if (targetsType == typeof(UnitStackList)) {
				List<UnitStackList> tsl = previousTargets as List<UnitStackList>;
				targets = new List<UnitStackList>();
				for (int i = 0; i < tsl.Count; i++) {
					UnitStackList usl = tsl[i];
					if (usl != null && evt.Side.contains(usl.getOneNation())) {
						((List<UnitStackList>)targets).Add(usl);
					}
				}
			}
			if (targets.Count == 0)
				return null;
		} else {
			// First check if choice is needed
			if (!targetChoice.needsChoice(possibleTargets.Count)) {
				if (targetType == GameEventEffectTargetType.Units) {
					targets = possibleTargets;
				} else if (targetType == GameEventEffectTargetType.Stacks) {
					List<UnitStackList> tpsl = possibleTargets as List<UnitStackList>;
					if (tpsl == null)
						return null;

					targets = unitsOf(tpsl);
				} else {
					return null;
				}
			} else {
				// Check single or group selection
				if (targetType == GameEventEffectTargetType.Units) {
					if (targetChoiceType == ChoiceType.UserChoice) {
						tpUnitRequest = new UnitSelectionRequest(this, possibleTargets as List<Unit>, targetChoice.choosingSide,
						                                         targetChoice.minNumber, targetChoice.maxNumber,
						                                         getRequestMessage("CardsGUI_SelectTargetUnits", "CardsGUI_TP"), false);
						selectionRequests.Add(tpUnitRequest);
					} else {
						targets = targetChoice.selectRandomItems<Unit>(possibleTargets as List<Unit>);
					}
				} else if (targetType == GameEventEffectTargetType.Stacks) {
					if (targetChoiceType == ChoiceType.UserChoice) {
						tpStackRequest = new StackSelectionRequest(this, possibleTargets as List<UnitStackList>, targetChoice.choosingSide,
						                                           targetChoice.minNumber, targetChoice.maxNumber,
						                                           getRequestMessage("CardsGUI_SelectTargetStacks", "CardsGUI_TP"), false);
						selectionRequests.Add(tpStackRequest);
					} else {
						targets = unitsOf(targetChoice.selectRandomItems<UnitStackList>(possibleTargets as List<UnitStackList>));
					}

				} else {
					return null;
				}
			}
		}
		// Returns any requests added above for the user to answer. On the automatic and random
		// paths, targets are already set.
		return selectionRequests;
	}

	protected override bool onSelectionsCompleteImpl() {
		if (targetType == GameEventEffectTargetType.Units) {
			// Returns false when no request was made or too few items were picked, and targets is
			// left unchanged.
			if (tpUnitRequest != null && tpUnitRequest.hasEnoughItems) {
				targets = tpUnitRequest.getSelection();
				return true;
			}
		} else if (targetType == GameEventEffectTargetType.Stacks) {
			if (tpStackRequest != null && tpStackRequest.hasEnoughItems) {
				List<UnitStackList> tpsl = tpStackRequest.getSelection() as List<UnitStackList>;
				if (ListUtil.isNullOrEmpty(tpsl))
					return false;

				// Flattens the chosen stacks into units. The Contains check stops a unit from
				// being added twice.
				targets = new List<Unit>();
				for (int i = 0; i < tpsl.Count; i++) {
					UnitStackList usl = tpsl[i];
					if (usl != null) {
						List<Unit> units_from_stack = usl.ToUnitList();
						for (int j = 0; j < units_from_stack.Count; j++) {
							Unit u = units_from_stack[j];
							if (u != null && !targets.Contains(u)) {
								targets.Add(u);
							}
						}
					}				
				}

				if (targets.Count > 0)
					return true;
			}
		}
		return false;
	}

	// The units of the given stacks, in order
	private static List<Unit> unitsOf(List<UnitStackList> stacks) {
		// Null stacks are skipped and duplicate units are kept, unlike the flattening in
		// onSelectionsCompleteImpl.
		List<Unit> units = new List<Unit>();
		for (int i = 0; i < stacks.Count; i++) {
			if (stacks[i] != null) {
				units.AddRange(stacks[i].ToUnitList());
			}
		}
		return units;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc) {
		if (sc == null)
			return null;
		List<GEEFeedback> feedback = new List<GEEFeedback>();

		// targets may hold stacks, as previous targets, or units, so both forms are turned into
		// one UnitStack.
		List<UnitStackList> targetStacks = targets as List<UnitStackList>;
		UnitStack units = new UnitStack(targetStacks != null ? unitsOf(targetStacks) : targets as List<Unit>);
		if (Util.isNullOrEmpty(units)) {
			return null;
		}
		// Separate units per side
		List<NationSide> sides = sc.NationSides.toList;
		List<Reinforcement> teleportations = new List<Reinforcement>();
		// Each side is handled on its own because destination regions, structures and bases are
		// resolved per side.
		for (int i = 0; i < sides.Count; i++) {
			// A new rejection list starts for each side, so the kill step below only touches that
			// side's rejected units.
			UnitStackList rejected = null;
			UnitStack sideUnits = units.withSide(sides[i]);
			if (Util.isNullOrEmpty(sideUnits))
				continue;

			List<Reinforcement> sideTeleports = new List<Reinforcement>();
			List<Reinforcement> newTeleports = null;
			// Send air units to their bases when requested
			if (sendAirUnitsToBase) {
				UnitStack airUnits = sideUnits.withMainMoveDomain(DomainType.Air);
				if (airUnits.count > 0) {
					// Removing the air units first keeps them out of the destination teleport
					// below.
					sideUnits.remove(airUnits);
					newTeleports = Reinforcement.CreateTeleportationsToBase(airUnits, destroyRejectedUnits, 
					                                                        evt, sc, ref rejected);
					
					if (newTeleports != null) {
						sideTeleports.AddRange(newTeleports);
					}
				}
			}
			if (destination != null) {
				if (destination.type == LocationType.Regions) {
					newTeleports = Reinforcement.CreateTeleportations(sideUnits, destination.regions(sides[i]), false,
					                                                  destroyRejectedUnits, evt, sc, ref rejected);
				} else if (destination.type == LocationType.Structures) {
					newTeleports = Reinforcement.CreateTeleportations(sideUnits, destination.structures(sides[i], sc.Regions),
					                                                  destroyRejectedUnits, evt, sc, ref rejected);
				}
				if (newTeleports != null) {
					newTeleports.ForEach((r) =>
					                     {
						r.SetStackingRule(respectStackingRule);
					} );
					sideTeleports.AddRange(newTeleports);
				}
			}
			// A side with no teleportations also skips the kill step, even if some of its units
			// were rejected.
			if (sideTeleports.Count == 0)
				continue;

			teleportations.AddRange(sideTeleports);

			// Destroy rejected over stacking when applicable
			if (destroyRejectedUnits && rejected != null && rejected.unitCount > 0) {
				for (int j = 0; j < rejected.stackCount; j++) {
					UnitStack rejectedStack = rejected[j];
					if (rejectedStack == null)
						continue;
					List<GEEFeedback> newKillFeedback = killUnits(sc, rejectedStack);
					if (newKillFeedback != null) {
						feedback.AddRange(newKillFeedback);
					}
				}
			}
		}
		// Create feedback if reinforcements have been created
		if (teleportations.Count > 0) {
			// Each teleportation gets its own TeleportUnits feedback wrapping a one-item list.
			for (int i = 0; i < teleportations.Count; i++) {
				feedback.Add(new GEEFeedback(GEEFeedbackType.TeleportUnits,
				                             new List<Reinforcement>() { teleportations[i] }, this));
			}
		}

		return feedback;
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave) {
		// Loading from a save reads nothing here.
		if (fromSave)
			return true;

		destroyRejectedUnits = ParserUtil.GetBoolean(paramsDict, "destroyRejected", false);
		respectStackingRule = ParserUtil.GetBoolean(paramsDict, "respectStackingRule", false);
		restrictSourceLocation = ParserUtil.GetBoolean(paramsDict, "restrSourceLoc", false);
		sendAirUnitsToBase = ParserUtil.GetBoolean(paramsDict, "sendAirUnitsToBase", false);
		if (restrictSourceLocation && paramsDict.ContainsKey("sourceLocation")) {
			sourceLocation = new LocationSelection();
			sourceLocation.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "sourceLocation"));
		}

		if (paramsDict.ContainsKey("destination")) {
			destination = new LocationSelection();
			destination.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "destination"));
		}
		return true;
	}

	/// <summary>
	/// Rebinds the source and destination selections to the live scenario models.
	/// </summary>
	protected override void updateIdModelsImpl(ScenarioController sc) {
		if (sourceLocation != null) {
			sourceLocation.updateIdModels(sc);
		}
		if (destination != null) {
			destination.updateIdModels(sc);
		}
	}
}
