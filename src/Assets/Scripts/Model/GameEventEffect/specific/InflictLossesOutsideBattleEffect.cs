/*
 * Computes step losses for units or stacks on the map outside battle, optionally limited to chosen
 * regions or structures, and returns them as damage feedback instead of changing units itself.
 * canBeAppliedImpl checks the setup and builds candidates, so it runs before initImpl. initImpl
 * settles finalTargetType, including from a previous effect's targets, narrows candidates by
 * location and then fixes targets directly, at random, or through user selection requests. When
 * the user picks the location, onLocationSelected runs as that request's callback and filters the
 * pending unit or stack request or the already fixed targets. onSelectionsCompleteImpl gathers the
 * picks and applyImpl turns each target into a damage record, optionally gated by a dice roll.
 */
using System.Collections.Generic;
using System;
using System.Collections;


public class InflictLossesOutsideBattleEffect : GameEventEffect
{
	/// <summary>
	/// When true, location and locationChoice must both be set and valid, or canBeAppliedImpl
	/// returns false.
	/// </summary>
	public bool restrictToLocation
	{
		get; protected set;
	}
	public GameEventEffectTargetChoice locationChoice
	{
		get; protected set;
	}
	/// <summary>
	/// Where losses may fall; a location of type Stacks is rejected by canBeAppliedImpl.
	/// </summary>
	public LocationSelection location;
	/// <summary>
	/// How a stack's loss is spread among its units; read only for the Stacks target type and
	/// Random by default.
	/// </summary>
	public LossDistribution lossDistribInStacks
	{
		get; protected set;
	}
	/// <summary>
	/// When false, units and stacks inside structures are taken out of the candidates.
	/// </summary>
	public bool insideStructures
	{
		get; protected set;
	}

	/// <summary>
	/// Each request is non-null only if the latest initImpl issued it; the null checks in
	/// onLocationSelected and onSelectionsCompleteImpl rely on this to tell which choices are
	/// pending.
	/// </summary>
	private UnitSelectionRequest unitRequest;
	private StackSelectionRequest stackRequest;
	private RegionSelectionRequest regionRequest;
	private StructureSelectionRequest structureRequest;

	/// <summary>
	/// Filled in canBeAppliedImpl for a Structures location and narrowed in initImpl by the
	/// candidates.
	/// </summary>
	private StructureList selectedStructures;
	/// <summary>
	/// Units or Stacks once initImpl has run, with PreviousTarget resolved from the item type of
	/// the previous targets; read by the location callback, completion and apply.
	/// </summary>
	private GameEventEffectTargetType finalTargetType;

	public InflictLossesOutsideBattleEffect() : base()
	{
		this.restrictToLocation = false;
		this.location = null;
		this.locationChoice = null;
		this.lossDistribInStacks = LossDistribution.Random;
		this.selectedStructures = null;
		this.possibleTargetTypes = new List<GameEventEffectTargetType>()
		{ GameEventEffectTargetType.Units, GameEventEffectTargetType.Stacks };
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		// valueChange supplies the loss amount, so the effect cannot apply without it.
		if (this.valueChange == null || this.targetChoice == null || !this.targetChoice.isValid)
		{
			return false;
		}
		if (this.restrictToLocation)
		{
			// Also fails when the location counts zero entries among the scenario's regions.
			if (this.location == null || this.locationChoice == null || !this.locationChoice.isValid ||
				this.location.type == LocationType.Stacks || this.location.count(sc.Regions, null) == 0)
			{
				return false;
			}
			if (this.location.type == LocationType.Structures)
			{
				this.selectedStructures = this.location.structures(this.evt.Side, sc.Regions);
			}
		}
		if (this.targetType == GameEventEffectTargetType.Units)
		{
			if (this.unitSelection == null)
			{
				return false;
			}
			UnitStack stack;
			if (restrictToLocation)
			{
				// With a location, units outside it are removed; without one, only units with
				// On_Map status are candidates.
				stack = this.location.removeUnitsOutside(this.unitSelection.units(), sc.Regions, this.evt.Side);
			}
			else
			{
				stack = this.unitSelection.units().withStatus(UnitStatusType.On_Map);
			}
			if (stack == null || stack.count == 0)
			{
				return false;
			}
			if (!this.insideStructures)
			{
				stack.removeAll(u => u.InsideStructure);
			}
			this.possibleTargets = stack.ToList();
		}
		else if (this.targetType == GameEventEffectTargetType.Stacks)
		{
			if (this.stackSelection == null)
			{
				return false;
			}
			// Null stack lists are dropped; when stacks inside structures are excluded, a list
			// emptied that way is still kept as a candidate.
			List<UnitStackList> ls = this.stackSelection.stacks(sc.Regions);
			ls.RemoveAll(st => st == null);
			if (ls.Count == 0)
			{
				return false;
			}
			if (!this.insideStructures)
			{
				ls.ForEach(sl => sl.removeAll(s => s.insideStructure));
			}
			this.possibleTargets = ls;
		}
		else if (this.targetType == GameEventEffectTargetType.PreviousTarget)
		{
			// Only accepts a previous effect that targeted Units or Stacks; the candidates
			// themselves come from previousTargets in initImpl.
			if (!this.possibleTargetTypes.Contains(prevTargetType))
			{
				return false;
			}
		}
		else
		{
			return false;
		}
		return true;
	}

	protected override List<UserSelectionRequest> initImpl(IList previousTargets)
	{
		// Cleared first so each request is non-null only if this call issues it, which later null
		// checks depend on.
		this.regionRequest = null;
		this.structureRequest = null;
		this.unitRequest = null;
		this.stackRequest = null;

		RegionList selectedRegions = null;
		StructureList selectedStructs = null;
		List<UnitStackList> selectableStacks = null;
		List<Unit> selectableUnits = null;

		if (this.targetType == GameEventEffectTargetType.PreviousTarget)
		{
			// The item type picks the branch; a null type aborts with null, meaning no requests.
			Type itemType = ListUtil.itemType(previousTargets);
			if (itemType == null)
			{
				return null;
			}
			if (itemType == typeof(Unit))
			{
				this.finalTargetType = GameEventEffectTargetType.Units;
				selectableUnits = previousTargets as List<Unit>;
				if (ListUtil.isNullOrEmpty(selectableUnits))
				{
					return null;
				}
			}
			else if (itemType == typeof(UnitStackList))
			{
				this.finalTargetType = GameEventEffectTargetType.Stacks;
				List<UnitStackList> stacks = previousTargets as List<UnitStackList>;
				if (ListUtil.isNullOrEmpty(stacks))
				{
					return null;
				}
				// A stack list is kept only if it still contains at least one unit.
				selectableStacks = new List<UnitStackList>();
				for (int i = 0; i < stacks.Count; i++)
				{
					UnitStackList sl = stacks[i];
					if (sl != null && sl.ToUnitStack().count > 0)
					{
						selectableStacks.Add(sl);
					}
				}
				if (selectableStacks.Count == 0)
				{
					return null;
				}
			}
		}
		else if (this.targetType == GameEventEffectTargetType.Stacks)
		{
			this.finalTargetType = GameEventEffectTargetType.Stacks;
			selectableStacks = this.possibleTargets as List<UnitStackList>;
		}
		else if (this.targetType == GameEventEffectTargetType.Units)
		{
			this.finalTargetType = GameEventEffectTargetType.Units;
			selectableUnits = this.possibleTargets as List<Unit>;
		}

		if (this.restrictToLocation)
		{
			if (this.location.type == LocationType.Regions)
			{
				RegionList regs = this.location.regions(this.evt.Side);
				if (this.finalTargetType == GameEventEffectTargetType.Stacks)
				{
					regs = Region.filterRegions(regs, this.possibleTargets as List<UnitStackList>);
				}
				else
				{
					regs = Region.filterRegions(regs, new UnitStack(this.possibleTargets as List<Unit>));
				}
				// Regions are settled in one of three ways: all of them when no choice is needed,
				// a user request whose callback is onLocationSelected, or a random draw; only the
				// first and last know the regions at this point.
				if (!this.locationChoice.needsChoice(regs))
				{
					selectedRegions = regs;
				}
				else if (this.locationChoice.type == ChoiceType.UserChoice)
				{
					regionRequest = new RegionSelectionRequest(this, regs, this.locationChoice.choosingSide,
						this.locationChoice.minNumber, this.locationChoice.maxNumber, this.getRequestMessage("CardsGUI_SelectTargetRegions"));
					regionRequest.onSelectionOverCallback = this.onLocationSelected;
					this.selectionRequests.Add(regionRequest);
				}
				else
				{
					selectedRegions = Util.toRegionList(this.locationChoice.selectRandomItems(regs.toList));
				}
				// While a region request is pending selectedRegions is null, so candidates are not
				// narrowed yet; onLocationSelected does that once the regions are picked.
				if (selectedRegions != null)
				{
					if (selectableUnits != null)
					{
						selectableUnits = Region.filterUnits(selectedRegions, selectableUnits);
					}
					else if (selectableStacks != null)
					{
						selectableStacks = Region.filterStacks(selectedRegions, selectableStacks);
					}
				}
			}
			else if (this.location.type == LocationType.Structures)
			{
				// Same pattern for structures, starting from the list built in canBeAppliedImpl.
				if (this.finalTargetType == GameEventEffectTargetType.Stacks)
				{
					this.selectedStructures = StructureController.filterStructures(this.selectedStructures, this.possibleTargets as List<UnitStackList>);
				}
				else
				{
					this.selectedStructures = StructureController.filterStructures(this.selectedStructures, new UnitStack(this.possibleTargets as List<Unit>));
				}
				if (!this.locationChoice.needsChoice(selectedStructures))
				{
					selectedStructs = this.selectedStructures;
				}
				else if (this.locationChoice.type == ChoiceType.UserChoice)
				{
					structureRequest = new StructureSelectionRequest(this, selectedStructures, this.locationChoice.choosingSide,
						this.locationChoice.minNumber, this.locationChoice.maxNumber, this.getRequestMessage("CardsGUI_SelectTargetRegions"));
					structureRequest.onSelectionOverCallback = this.onLocationSelected;
					this.selectionRequests.Add(structureRequest);
				}
				else
				{
					selectedStructs = Util.toStructureList(this.locationChoice.selectRandomItems(selectedStructures.toList));
				}
				// selectedStructs stays null while a structure request is pending, so narrowing is
				// left to onLocationSelected.
				if (selectedStructs)
				{
					if (selectableUnits != null)
					{
						selectableUnits = StructureController.removeUnitsOutside(selectedStructs, selectableUnits);
					}
					else if (selectableStacks != null)
					{
						selectableStacks = StructureController.removeStacksOutside(selectedStructs, selectableStacks);
					}
				}
			}
		}

		// itemCount comes from whichever list was set, and an empty list after location filtering
		// aborts with null; for example, three candidate units with none in the chosen regions
		// leave nothing to target and no requests.
		int itemCount = 0;
		if (selectableUnits != null)
		{
			if (selectableUnits.Count == 0)
			{
				return null;
			}
			itemCount = selectableUnits.Count;
		}
		if (selectableStacks != null)
		{
			if (selectableStacks.Count == 0)
			{
				return null;
			}
			itemCount = selectableStacks.Count;
		}
		// If a location request is pending, the count and lists here are still unfiltered; the
		// target request or targets set below are narrowed later by onLocationSelected.
		if (!this.targetChoice.needsChoice(itemCount))
		{
			if (this.finalTargetType == GameEventEffectTargetType.Stacks)
			{
				this.targets = selectableStacks;
			}
			else if (this.finalTargetType == GameEventEffectTargetType.Units)
			{
				this.targets = selectableUnits;
			}
		}
		else if (this.targetChoiceType == ChoiceType.UserChoice)
		{
			// Tells the new request whether a region or structure request was also issued in this
			// call.
			bool chosenRegionOrStructure = this.structureRequest != null || this.regionRequest != null;
			if (this.finalTargetType == GameEventEffectTargetType.Stacks)
			{
				this.stackRequest = new StackSelectionRequest(this, selectableStacks,
					this.targetChoice.choosingSide,
					this.targetChoice.minNumber, this.targetChoice.maxNumber,
					this.getRequestMessage("CardsGUI_SelectTargetStacks"), chosenRegionOrStructure);
				this.selectionRequests.Add(this.stackRequest);
			}
			else if (this.finalTargetType == GameEventEffectTargetType.Units)
			{
				this.unitRequest = new UnitSelectionRequest(this, selectableUnits,
					this.targetChoice.choosingSide,
					this.targetChoice.minNumber, this.targetChoice.maxNumber,
					this.getRequestMessage("CardsGUI_SelectTargetUnits"), chosenRegionOrStructure);
				this.selectionRequests.Add(this.unitRequest);
			}
		}
		else
		{
			if (this.finalTargetType == GameEventEffectTargetType.Stacks)
			{
				this.targets = this.targetChoice.selectRandomItems(selectableStacks);
			}
			else if (this.finalTargetType == GameEventEffectTargetType.Units)
			{
				this.targets = this.targetChoice.selectRandomItems(selectableUnits);
			}
		}

		return this.selectionRequests;
	}

	/// <summary>
	/// Callback of the region or structure request: it turns the picked locations into lists and
	/// filters either the selectable items of a pending unit or stack request or, when targets were
	/// fixed earlier, the targets themselves.
	/// </summary>
	private void onLocationSelected()
	{
		// Does nothing unless a location request was issued.
		if (!this.restrictToLocation || (this.regionRequest == null && this.structureRequest == null))
		{
			return;
		}
		RegionList selectedRegs = null;
		StructureList selectedStructs = null;
		if (this.regionRequest != null)
		{
			selectedRegs = new RegionList(this.regionRequest.getSelection() as List<Region>);
		}
		if (this.structureRequest != null)
		{
			selectedStructs = new StructureList(this.structureRequest.getSelection() as List<Structure>);
		}
		if (this.finalTargetType == GameEventEffectTargetType.Stacks)
		{
			if (this.stackRequest != null)
			{
				List<UnitStackList> selectables = this.stackRequest.selectableItems as List<UnitStackList>;
				this.stackRequest.selectableItems = this.filterStacks(selectables, selectedRegs, selectedStructs);
			}
			else if (ListUtil.isNotEmpty(this.targets))
			{
				List<UnitStackList> selectedTargets = this.targets as List<UnitStackList>;
				if (selectedTargets != null)
				{
					this.targets = this.filterStacks(selectedTargets, selectedRegs, selectedStructs);
				}
			}
		}
		else if (this.finalTargetType == GameEventEffectTargetType.Units)
		{
			if (this.unitRequest != null)
			{
				List<Unit> selectables = this.unitRequest.selectableItems as List<Unit>;
				this.unitRequest.selectableItems = this.filterUnits(selectables, selectedRegs, selectedStructs);
			}
			else if (ListUtil.isNotEmpty(this.targets))
			{
				List<Unit> selectedTargets = this.targets as List<Unit>;
				if (selectedTargets != null)
				{
					this.targets = this.filterUnits(selectedTargets, selectedRegs, selectedStructs);
				}
			}
		}
	}

	/// <summary>
	/// Works on a copy of units, applying the region filter and then the structure filter, each
	/// only when its list is non-empty; a null or empty input gives null.
	/// </summary>
	private List<Unit> filterUnits(List<Unit> units, RegionList regions, StructureList structures)
	{
		if (ListUtil.isNullOrEmpty(units))
		{
			return null;
		}
		List<Unit> unitsCopy = new List<Unit>(units);
		if (Util.isNotEmpty(regions))
		{
			unitsCopy = Region.filterUnits(regions, unitsCopy);
		}
		if (Util.isNotEmpty(structures))
		{
			unitsCopy = StructureController.filterUnits(structures, unitsCopy);
		}
		return unitsCopy;
	}

	/// <summary>
	/// Stack counterpart of filterUnits, with the same rules.
	/// </summary>
	private List<UnitStackList> filterStacks(List<UnitStackList> stacks, RegionList regions, StructureList structures)
	{
		if (ListUtil.isNullOrEmpty(stacks))
		{
			return null;
		}
		List<UnitStackList> stacksCopy = new List<UnitStackList>(stacks);
		if (Util.isNotEmpty(regions))
		{
			stacksCopy = Region.filterStacks(regions, stacksCopy);
		}
		if (Util.isNotEmpty(structures))
		{
			stacksCopy = StructureController.filterStacks(structures, stacksCopy);
		}
		return stacksCopy;
	}

	protected override bool onSelectionsCompleteImpl()
	{
		// For Units or Stacks, the matching request must exist and hold enough picks, otherwise
		// false; a location request, if one was issued, must also be satisfied.
		switch (this.finalTargetType)
		{
			case GameEventEffectTargetType.Units:
				if (this.unitRequest != null && this.unitRequest.hasEnoughItems)
				{
					this.targets = this.unitRequest.getSelection();
				}
				else
				{
					return false;
				}
				break;
			case GameEventEffectTargetType.Stacks:
				if (this.stackRequest != null && this.stackRequest.hasEnoughItems)
				{
					this.targets = this.stackRequest.getSelection();
				}
				else
				{
					return false;
				}
				break;
		}
		if (this.location != null)
		{
			switch (this.location.type)
			{
				case LocationType.Regions:
					if (this.regionRequest != null && !this.regionRequest.hasEnoughItems)
					{
						return false;
					}
					break;
				case LocationType.Structures:
					if (this.structureRequest != null && !this.structureRequest.hasEnoughItems)
					{
						return false;
					}
					break;
			}
		}
		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		// Dispatches on finalTargetType first, falling back on the runtime type of targets.
		if (this.finalTargetType == GameEventEffectTargetType.Stacks || this.targets is List<UnitStackList>)
		{
			return this.applyForStacks(sc);
		}
		else if (this.finalTargetType == GameEventEffectTargetType.Units || this.targets is List<Unit>)
		{
			return this.applyForUnits(sc);
		}
		return null;
	}

	private List<GEEFeedback> applyForStacks(ScenarioController sc)
	{
		List<GEEFeedback> feedbacks = new List<GEEFeedback>();
		List<UnitStackList> stacks = this.targets as List<UnitStackList>;
		if (stacks == null)
		{
			return null;
		}
		// Null entries are removed from targets itself, not from a copy.
		stacks.RemoveAll(e => e == null);
		List<CardStackDamage> stackDmgs = new List<CardStackDamage>();

		CardStackDamage stackDmg;
		UnitStack attackStk = null;
		UnitStackList stl = null;
		int finalTargetRollModValue;
		for (int i = 0; i < stacks.Count; i++)
		{
			finalTargetRollModValue = 0;
			stackDmg = new CardStackDamage(this.evt.id, null, 0, LossDistribution.Random);
			stl = stacks[i];
			// Loss is based only on the current steps of the stack's combat-category units;
			// valueChange maps those steps to a loss value.
			attackStk = stl.ToUnitStack().withCategory(UnitCategoryType.Combat);
			if (this.onTargetRoll)
			{
				// With onTargetRoll, the loss applies only if the roll lies within
				// targetRollMin..targetRollMax inclusive; with bounds 4 and 6 a roll of 5 keeps
				// the loss and a roll of 2 gives 0, yet a record carrying the roll is still
				// produced.
				int targetRollValue = SystemUtil.randomRange(0, sc.DiceMaxValue);
				if (targetRollValue >= this.targetRollMin && targetRollValue <= this.targetRollMax)
				{
					finalTargetRollModValue = this.valueChange.getModificatorValue(attackStk.stepsCurrent);
				}
				stackDmg = new CardStackDamage(this.evt.id, stl, finalTargetRollModValue, this.lossDistribInStacks, targetRollValue);
			}
			else
			{
				finalTargetRollModValue = this.valueChange.getModificatorValue(attackStk.stepsCurrent);
				stackDmg = new CardStackDamage(this.evt.id, stl, finalTargetRollModValue, this.lossDistribInStacks);
			}
			// Records whose stack is null are left out of the feedback.
			if (stackDmg.stack != null)
			{
				stackDmgs.Add(stackDmg);
			}
		}

		GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.DamagedStacks, stackDmgs, this);
		feedbacks.Add(feedback);
		return feedbacks;
	}

	private List<GEEFeedback> applyForUnits(ScenarioController sc)
	{
		List<GEEFeedback> feedbacks = new List<GEEFeedback>();
		List<Unit> units = this.targets as List<Unit>;
		if (units == null)
		{
			return null;
		}
		// Null entries are removed from targets itself, as for stacks.
		units.RemoveAll(e => e == null);
		List<CardUnitDamage> unitDmgs = new List<CardUnitDamage>();

		Unit un = null;
		int finalTargetRollModValue;
		CardUnitDamage unitDmg;
		for (int i = 0; i < units.Count; i++)
		{
			finalTargetRollModValue = 0;
			un = units[i];
			if (this.onTargetRoll)
			{
				int targetRollValue = SystemUtil.randomRange(0, sc.DiceMaxValue);
				if (targetRollValue >= this.targetRollMin && targetRollValue <= this.targetRollMax)
				{
					// Each unit's loss comes from its own current steps; no unit is skipped, even
					// with a zero loss.
					finalTargetRollModValue = this.valueChange.getModificatorValue(un.StepsCurrent);
				}
				unitDmg = new CardUnitDamage(this.evt.id, un, finalTargetRollModValue, targetRollValue);
			}
			else
			{
				finalTargetRollModValue = this.valueChange.getModificatorValue(un.StepsCurrent);
				unitDmg = new CardUnitDamage(this.evt.id, un, finalTargetRollModValue);
			}
			unitDmgs.Add(unitDmg);
		}

		GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.DamagedUnits, unitDmgs, this);
		feedbacks.Add(feedback);
		return feedbacks;
	}

	protected override bool fromDictionaryImpl(Dictionary<String, object> paramsDict, bool fromSave)
	{
		// Nothing is restored from a save; the configuration is read only from a scenario
		// definition.
		if (fromSave)
		{
			return true;
		}
		this.restrictToLocation = ParserUtil.GetBoolean(paramsDict, "restrLocation", false);
		this.insideStructures = ParserUtil.GetBoolean(paramsDict, "insideStructures", false);
		// The location is parsed only when the flag and both keys are present; otherwise
		// restrictToLocation stays true with no location, and canBeAppliedImpl returns false.
		if (this.restrictToLocation && paramsDict.ContainsKey("location") && paramsDict.ContainsKey("locationChoice"))
		{
			this.locationChoice = new GameEventEffectTargetChoice();
			this.location = new LocationSelection();
			this.locationChoice.fromDictionary(ParserUtil.GetGeneric<Dictionary<String, object>>(paramsDict, "locationChoice"));
			this.location.fromDictionary(ParserUtil.GetGeneric<Dictionary<String, object>>(paramsDict, "location"));
		}
		if (this.targetType == GameEventEffectTargetType.Stacks)
		{
			// Relies on targetType already being set when this runs; the current distribution is
			// passed as the fallback value.
			this.lossDistribInStacks = EnumTypes.str2EnumType<LossDistribution>(ParserUtil.GetString(paramsDict, "lossDitrib", ""), lossDistribInStacks);
		}
		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		// Both location parts resolve their ids against the scenario.
		if (this.locationChoice != null)
		{
			this.locationChoice.updateIdModels(sc);
		}
		if (this.location != null)
		{
			this.location.updateIdModels(sc);
		}
	}
}
