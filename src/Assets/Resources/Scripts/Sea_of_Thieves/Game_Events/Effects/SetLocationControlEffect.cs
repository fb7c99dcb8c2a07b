using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands regions or structures of a location to controllingSide and applies the resulting treasury,
/// VP and tension changes. The previous occupants are moved to destinations, and units that cannot
/// move are killed.
/// </summary>
public class SetLocationControlEffect : GameEventEffect
{
	// Instance
	public NationSide controllingSide { get; protected set; }
	public LocationSelection location { get; protected set; }
	public List<SideDestinationArea> destinations { get; protected set; }

	// Selection requests
	public StructureSelectionRequest structureRequest;
	public RegionSelectionRequest regionRequest;

	public SetLocationControlEffect() : base()
	{
		this.controllingSide = null;
		this.location = null;
		this.destinations = null; // Added to a request on activation
		this.possibleTargetTypes = new List<GameEventEffectTargetType>()
		{
			GameEventEffectTargetType.RegionsOrStructures
		};
	}

	// Returns false if cannot currently be applied for game state reasons, although they may become applicable in the future
	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		// Reject if the req data are not provided or if all targets belong to the controlling power
		if (this.location == null || this.location.count(sc.Regions, this.controllingSide) < 1 || this.controllingSide == null || this.targetChoice == null || !this.targetChoice.isValid)
			return false;

		// possibleTargets is rebuilt on every check, and initImpl sizes the choice with it.
		if (this.location.type == LocationType.Regions)
		{
			// Reject if no target exist to change side
			RegionList iniRegions = this.location.regions(this.controllingSide);
			if (!iniRegions)
				return false;

			// Filter regions that we need to convert only. Reject if there are no eligible
			// possible targets
			this.possibleTargets = new List<Region>();
			// Keeps only regions not already on controllingSide.
			for (int i = 0; i < iniRegions; i++)
				if (iniRegions[i].nationSide != this.controllingSide)
					this.possibleTargets.Add(iniRegions[i]);
			if (ListUtil.isNullOrEmpty(this.possibleTargets))
				return false;
		}
		else if (this.location.type == LocationType.Structures)
		{
			// Reject if there are no valid candidates either
			StructureList iniStructures = this.location.structures(this.controllingSide, sc.Regions);
			if (!iniStructures)
				return false;

			// Filter regions that we need to convert only. Reject if there are no eligible
			// possible targets
			this.possibleTargets = new List<Structure>();
			// Structures are compared by nation membership, since a side can hold several nations.
			for (int i = 0; i < iniStructures; i++)
				if (this.controllingSide.contains(iniStructures[i].Nation) == false)
					this.possibleTargets.Add(iniStructures[i]);
			if (ListUtil.isNullOrEmpty(this.possibleTargets))
				return false;
		}
		else
			return false;

		return true;
	}

	protected override List<UserSelectionRequest> initImpl(IList previousTargets)
	{
		this.structureRequest = null;
		this.regionRequest = null;

		// NOTE: Initially this part had just a targetChoice.isFixed() if and nothing else. But since the target choice,
		// will have a "max" of all available candidates (because it cannot be Math.MaxValue) it will always work.
		// However, it could cause the targeting of a side to incorret nation, since we cannot be sure there is only one nation
		// in every region of that side, and so to which nation to favor the transformation would be ambigus.
		
		if (this.location.type == LocationType.Structures)
		{
			// A- Perform action directly without request
			if (!this.targetChoice.needsChoice(this.possibleTargets.Count))
				this.targets = possibleTargets;
			// B- Perform a manual selection request
			else if (this.targetChoiceType == ChoiceType.UserChoice)
			{
				// The target choice sets the size limits and the choosing side.
				this.structureRequest = new StructureSelectionRequest(this, new StructureList(this.possibleTargets as List<Structure>),
					this.targetChoice.choosingSide, this.targetChoice.minNumber, this.targetChoice.maxNumber,
					getRequestMessage("CardsGUI_SelectTargetStructures"));
				this.selectionRequests.Add(this.structureRequest);
			}
			// C- Perform a random targets request
			else
				this.targets = this.targetChoice.selectRandomItems<Structure>(this.possibleTargets as List<Structure>);
		}
		else if (this.location.type == LocationType.Regions)
		{
			// A- Perform action on capitals directly without request
			if (!this.targetChoice.needsChoice(this.possibleTargets.Count))
				this.targets = possibleTargets;
			// B- Perform a manual selection request
			else if (this.targetChoiceType == ChoiceType.UserChoice)
			{
				// Only user choice creates a request. Random and fixed choices set targets
				// directly, leaving selectionRequests empty.
				RegionList targetReq = new RegionList(this.possibleTargets as List<Region>);
				this.regionRequest = new RegionSelectionRequest(this, targetReq,
					this.targetChoice.choosingSide, this.targetChoice.minNumber, this.targetChoice.maxNumber,
					getRequestMessage("CardsGUI_SelectTargetRegions"));

				this.selectionRequests.Add(this.regionRequest);
			}
			// C- Perform a random targets request
			else
				this.targets = this.targetChoice.selectRandomItems<Region>(this.possibleTargets as List<Region>);
		}

		// Empty when targets were already set without a request.
		return this.selectionRequests;
	}

	protected override bool onSelectionsCompleteImpl()
	{
		// Ensure we have the correct amount of regions and they are all supporting our power
		if (this.location.type == LocationType.Regions && this.regionRequest.hasEnoughItems)
		{
			// Only the request matching the location type is read, and its selection replaces
			// targets.
			this.targets = this.regionRequest.getSelection();
			return true;
		}
		// Do the same if the targets are structures that we must convert
		else if (this.location.type == LocationType.Structures && this.structureRequest.hasEnoughItems)
		{
			this.targets = this.structureRequest.getSelection();
			return true;
		}

		return false;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		// Prepare for effects
		List<Reinforcement> teleports = null;
		List<GEEFeedback> feedbacks = new List<GEEFeedback>();
		List<SideResourcesTension> resChanges = new List<SideResourcesTension>(); // Save required changes in resources and treasury points
		                                                                          // Reject if no scenario
		if (sc == null)
			return null;

		// Stack for units defending
		UnitStack defendingUnits = new UnitStack();
		UnitStackList savedUnits;

		// Handle region transformation
		if (this.location.type == LocationType.Regions)
		{
			List<Region> regionTargets = new List<Region>();
			for (int i = 0; i < this.targets.Count; i++)
			{
				Region region = this.targets[i] as Region;
				if (region != null)
				{
					// Units hostile to controllingSide are read before changeNationality runs on
					// the region.
					regionTargets.Add(region);

					// Save old units before conversion
					defendingUnits.AddStack(region.unitsEnemy(this.controllingSide));

					// Ensure every region is converted: this function does not check if there is any change needed
					List<SideResourcesTension> resChangesRegion = sc.Regions.changeNationality(sc, region, this.controllingSide,
						sc.Current.currentDate.date.Year, false, false);
					// Collected across all regions, and applied once below.
					resChanges.AddRange(resChangesRegion);
				}
			}

			// Add feedback for the GUI
			feedbacks.Add(new GEEFeedback(GEEFeedbackType.UpdateRegionSide, regionTargets, this));
		}
		// Handle structure transformation
		else if (this.location.type == LocationType.Structures)
		{
			// Every converted structure goes to the side's main nation.
			Nation mainNation = this.controllingSide.mainNation;
			NationSide oldSide;
			List<Structure> structureTargets = new List<Structure>();
			for (int i = 0; i < this.targets.Count; i++)
			{
				Structure structure = this.targets[i] as Structure;

				// Structures already owned by one of the side's nations are skipped, matching the
				// filter in canBeAppliedImpl.
				if (structure != null && !this.controllingSide.nations.Contains(structure.Nation))
				{
					structureTargets.Add(structure);

					// oldSide is taken from the nation before changeNationality is called.
					oldSide = sc.NationSides.sideFor(structure.Nation);
					// We do not care about splitting structures, they will pass to mainNation automatically

					if (structure.Stacks != null)
						defendingUnits.AddStack(structure.Stacks.ToUnitStack());

					// All stacks at the structure were added to defendingUnits before this call.
					resChanges.AddRange(sc.Structures.changeNationality(structure, false, sc,
						mainNation, oldSide, this.controllingSide));
				}
			}

			// Add feedback for the GUI
			feedbacks.Add(new GEEFeedback(GEEFeedbackType.UpdateStructureSide, structureTargets, this));
		}

		// Apply the consequences for teh TI and treasury
		if (resChanges.Count > 0)
		{
			// Treasury and VPs are computed from the same list, and each adds feedback only if it
			// changed.
			bool changedTreasury = sc.Players.updateTreasury(resChanges);
			bool gainedVPs = sc.Players.updateVPs(resChanges);

			// Add feedabck for treasury change
			if (changedTreasury)
				feedbacks.Add(new GEEFeedback(GEEFeedbackType.TreasuryChange, this));
			if (gainedVPs)
				feedbacks.Add(new GEEFeedback(GEEFeedbackType.VPChange, this));

			// Sum resource change values and apply the a TI concordant change.
			int tensionIndexChange = SideResourcesTension.sumTIChanges(resChanges);
			// The tension deltas are summed; a zero sum changes nothing and adds no feedback.
			if (tensionIndexChange != 0)
			{
				sc.Current.tensionIndex += tensionIndexChange;
				feedbacks.Add(new GEEFeedback(GEEFeedbackType.TensionIndexChange, this));
			}
		}

		// Teleport units and kill them accordingly to context
		savedUnits = null;
		// savedUnits is read right after, so this call must leave it non-null. Units it cannot
		// teleport are placed there and killed below.
		teleports = Reinforcement.CreateTeleportations(defendingUnits, this.destinations,
			true, true,
			this.evt, sc, ref savedUnits);

		// Remove unconvertable stack from game and add a feedback
		if (savedUnits.unitCount > 0)
		{
			for (int i = 0; i < savedUnits.stackCount; i++)
			{
				UnitStack stack = savedUnits[i];
				if (stack != null)
				{
					// Kill unit and add feedback
					List<GEEFeedback> killFeedbacks = this.killUnits(sc, stack);
					if (killFeedbacks != null)
						feedbacks.AddRange(killFeedbacks);
				}
			}
		}

		// Add teleportation feedback
		if (!ListUtil.isNullOrEmpty(teleports))
		{
			for (int i = 0; i < teleports.Count; i++)
				feedbacks.Add(new GEEFeedback(GEEFeedbackType.TeleportUnits,
					new List<Reinforcement>() { teleports[i] }, this));
		}

		return feedbacks;
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
	{
		// Saved state carries nothing for this effect.
		if (fromSave)
			return true;

		// If not loading from save...
		this.controllingSide = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId"));


		// Parse selected location
		if (paramsDict.ContainsKey("location"))
		{
			// The side above and the location are id-based until updateIdModelsImpl resolves them.
			this.location = new LocationSelection();
			this.location.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "location"));
		}

		// Add regions or all
		if (paramsDict.ContainsKey("destinations"))
		{
			List<object> areasList = paramsDict["destinations"] as List<object>;
			if (areasList != null)
			{
				this.destinations = new List<SideDestinationArea>();

				for (int i = 0; i < areasList.Count; i++)
				{
					Dictionary<string, object> area = areasList[i] as Dictionary<string, object>;
					if (area != null)
					{
						// Each dictionary entry becomes one destination; other entries are
						// skipped.
						var dest = new SideDestinationArea(area);
						this.destinations.Add(dest);
					}
				}
			}
		}

		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		if (this.controllingSide != null)
			this.controllingSide = sc.NationSides[this.controllingSide.id];

		if (this.location != null)
		{
			// The location resolves its own references.
			this.location.updateIdModels(sc);
		}
	}
}
