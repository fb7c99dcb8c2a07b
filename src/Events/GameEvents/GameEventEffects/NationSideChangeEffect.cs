using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Moves one nation from its current side to targetSide, carries its capital and regions over with
/// it, and gathers units that are stranded by the change so they can be teleported to the capital.
/// </summary>
public class NationSideChangeEffect : GameEventEffect
{
	public Nation nation { get; protected set; }
	public NationSide targetSide { get; protected set; }

	public NationSideChangeEffect() {
		nation = null;
		targetSide = null;
		possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Nations };
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, 
	                                         GameEventEffectTargetType prevTargetType) {
		if (sc == null || nation == null || targetSide == null)
			return false;

		// Refused when the nation is already on targetSide, leads its current side, is the only
		// member of that side, or has no capital. It is also refused when the capital is held by a
		// side that is neither the old side nor targetSide.
		NationSide side = sc.NationSides.sideFor(nation);
		if (side == null || side == targetSide || side.mainNation == nation || 
		    side.nations.Count == 1 || nation.capital == null || 
		    (nation.capital.nationSide != targetSide && nation.capital.nationSide != side))
			return false;

		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc) {
		List<Reinforcement> teleports = null;
		List<SideResourcesTension> updatedTensionAmounts = new List<SideResourcesTension>();

		if (sc == null)
			return null;
		List<SideResourcesTension> newChanges;
		NationSide oldSide;
		List<Region> updatedRegions = new List<Region>();
		List<GEEFeedback> feedback = new List<GEEFeedback>();
		UnitStack to_teleport = new UnitStack();

		// Membership is switched before any region is examined, so every targetSide-based unit
		// query below sees the nation already on targetSide.
		oldSide = sc.NationSides.sideFor(nation);
		// Update nations's sides
		oldSide.removeNation(nation);
		targetSide.addNation(nation);
		sc.Units.OnNationChangedSide(nation);

		// Update Nation capital
		Region r = nation.capital;
		if (r != null) {
			updatedRegions.Add(r);
			// Change nationality if the capital is not from the same side
			if (r.nationSide != targetSide) {
				// Only the capital change passes the nation along; the other regions below change
				// nationality without it.
				newChanges = sc.Regions.changeNationality(sc, r, targetSide, sc.Current.currentDate.date.Year, false, true, nation);
				updatedTensionAmounts.AddRange(newChanges);
				// Also set nation units as needed to teleport
				to_teleport.AddStack(r.unitsEnemy(targetSide));
			} else {
				// Prevent loosing nation flag during capital change
				r.nation = nation;
			}
			// Update nation flag in case the side owning the flag has changed
			r.updateNationFlag();
		}

		// Update other regions
		List<Region> regions = sc.Regions.toList;
		if (regions != null) {
			for (int i = 0; i < regions.Count; i++) {
				Region region = regions[i];				
				// The capital was handled above and is skipped here.
				if (region == null || !region.enabled || region == r || !region.playable)
					continue;

				// Only change nationality of cities of old side or own region if major
				if (region.nationSide == oldSide) {
					// First get enemy units. If cities are contested better units should retreat to the old capital
					if (!Util.isNullOrEmpty(region.unitsEnemy(targetSide))) {
						// The region is contested, so it stays with the old side and only this
						// nation's units are pulled out for teleport.
						UnitStack us = region.unitsFromNation(nation, targetSide);
						if (!Util.isNullOrEmpty(us)) {
							to_teleport.AddStack(us);
						}
					} else {
						// An uncontested region converts in two cases. Either it is the nation's
						// own region with no allied units in it, or every allied unit there
						// belongs to this nation.
						UnitStack us = region.unitsAllied(targetSide);
						// If it's no contested and there are not friendly units from nation you can change nationality (own region when major)
						if ((region.nation == nation && us.count == 0) ||
						    (us.nations.Count == 1 && us.nations[0] == nation)) {

							newChanges = sc.Regions.changeNationality(sc, region, targetSide, sc.Current.currentDate.date.Year, false, true);
							updatedTensionAmounts.AddRange(newChanges);
						}
					}		
					// If not update control, update regions containing that nation army
				} else {
					// In regions of other sides, only armies that mix this nation with others give
					// up its units. An army made only of this nation's units stays where it is.
					List<RegionAnchorUnit> armies = region.unitsAnchors();
					if (!ListUtil.isNullOrEmpty(armies)) {
						UnitStack army;
						List<Nation> army_ns;

						for (int j = 0; j < armies.Count; j++) {
							if (armies[j] == null)
								continue;

							army = armies[j].stacks == null ? null : armies[j].stacks.ToUnitStack();
							if (Util.isNullOrEmpty(army))
								continue;

							army_ns = army.nations;
							// Only if army from more than one nation
							if (army_ns.Count > 1 && army_ns.Contains(nation)) {
								to_teleport.AddStack(army.withNation(nation));
							}
						}
					}
				}

				// Every enabled, playable region is put in the UpdateRegionSide feedback, whether
				// or not it changed.
				if (!updatedRegions.Contains(region)) {
					updatedRegions.Add(region);
				}
			}
		}
		// Apply increase/decrease of resources and tension index come after changes in region nationality
		if (updatedTensionAmounts.Count > 0) {
			// Treasury and VP changes are applied once, as one batch, after every nationality
			// change has been collected.
			bool changedTreasury = sc.Players.updateTreasury(updatedTensionAmounts);
			bool changedVPs = sc.Players.updateVPs(updatedTensionAmounts);
			// Feedbacks
			if (changedTreasury) {
				feedback.Add(new GEEFeedback(GEEFeedbackType.TreasuryChange, this));
			}
			if (changedVPs) {
				feedback.Add(new GEEFeedback(GEEFeedbackType.VPChange, this));
			}
			// The summed tension change is added to the scenario's index. A net of zero, such as
			// +2 and -2, adds no feedback.
			int changeOnTensionIndex = SideResourcesTension.sumTIChanges(updatedTensionAmounts);
			if (changeOnTensionIndex != 0) {
				sc.Current.tensionIndex += changeOnTensionIndex;
				feedback.Add(new GEEFeedback(GEEFeedbackType.TensionIndexChange, this));
			}
		}

		// Check if we need to move some units, then teleport them and check if 
		// any was rejected because of stacking limit than needs to be destroyed
		UnitStackList rejected = null;
		// Gathered units go to the capital, and any unit rejected by the stacking limit is killed
		// below.
		teleports = Reinforcement.CreateTeleportationsToCapital(to_teleport, true, true, evt, sc, ref rejected);
		if (rejected.unitCount > 0) {
			for (int j = 0; j < rejected.stackCount; j++) {
				UnitStack us = rejected[j];
				if (us == null)
					continue;
				List<GEEFeedback> killFeedbacks = killUnits(sc, us);
				if (killFeedbacks != null)
					feedback.AddRange(killFeedbacks);
			}
		}

		// Create feedback if reinforcements have been created
		if (!ListUtil.isNullOrEmpty(teleports)) {
			for (int i = 0; i < teleports.Count; i++) {
				// Each teleport gets its own feedback entry.
				feedback.Add(new GEEFeedback(GEEFeedbackType.TeleportUnits,
				                             new List<Reinforcement>() { teleports[i] }, this));
			}
		}

		// Update regions nationality
		feedback.Add(new GEEFeedback(GEEFeedbackType.UpdateRegionSide, updatedRegions, this));

		return feedback;
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave) {
		if (fromSave)
			return true;

		// A definition only supplies ids. These objects carry just the id until updateIdModelsImpl
		// swaps in the scenario's instances. Loading from a save reads nothing here.
		nation = new Nation(ParserUtil.GetGuid(paramsDict, "nationId"));
		targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "targetSideId"));
		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc) {
		if (targetSide != null) {
			targetSide = sc.NationSides[targetSide.id];
		}
		if (nation != null) {
			nation = sc.NationSides.nationFor(nation.id);
		}
	}	
}
