/*
 * Represents a structure on the map that holds unit stacks, tracks siege and garrison state,
 * carries modifiers, and stores side-specific resource rewards for conquest, loss and game end.
 * Entry checks go from Accepts (side and closed-access modifiers) to AcceptPhysical for the stack
 * (stacking caps) to AcceptPhysical for each unit (port, airport, already inside). AddUnit and
 * AddStack use only the per-unit check. SetSiege, OnAssaultOver and OnSiegeContinues keep
 * SiegeDuration and the GarrisonUnits step values in step. Loading calls fromDictionary, which
 * uses current values as fallbacks, and then UpdateIdModels, which resolves references by id once
 * the scenario's structures and units exist. toDictionary writes back only runtime state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Units;
using UnityEngine;

public class Structure : CoreModel, IModifiable, IUnitContainer {
	public readonly UnitStackList Stacks;
	/// <summary>
	/// Each cap defaults to Int32.MaxValue, so a domain has no practical limit until data sets
	/// maxUnitsAir, maxUnitsLand or maxUnitsSea; AcceptPhysical also ignores a negative cap.
	/// </summary>
	public int MaxStackingAir = Int32.MaxValue;
	public int MaxStackingLand = Int32.MaxValue;
	public int MaxStackingSea = Int32.MaxValue;

	public Structure() : this(Guid.NewGuid()) { }
	/// <summary>
	/// Resources, modifiers, stacks and strings get non-null defaults because fromDictionary reads
	/// current values as fallbacks; Nation and the three resource-tension lists stay null until
	/// data fills them.
	/// </summary>
	public Structure(Guid id) : base(id) {
		IsColony = false;
		BaseFortificationLevel = 0;
		ConvertInto = null;
		description = string.Empty;
		IsAirport = false;
		IsFortification = false;
		IsPort = false;
		IsSupplyRelay = false;
		IsTradingPost = false;
		Losing = new BasicResources(0, 0);
		modifiers = new ModificatorList();
		name = string.Empty;
		production = new BasicResources(0, 0);
		Stacks = new UnitStackList();
		Stamp = string.Empty;
		StructureSize = StructureSizeType.None;
		won = new BasicResources(0, 0);
	}

	public Nation Nation { get; set; }

	/// <summary>
	/// Null when there is no Nation, or when GM.sc or its NationSides is null, so callers must
	/// handle a missing side.
	/// </summary>
	public NationSide Side => (Nation == null) ? null : GM.sc?.NationSides?.sideFor(Nation);
	private string description;

	/// <summary>
	/// A StructureNoSiege modifier hides the stored flag and reports no siege; pass false to read
	/// the raw flag set by SetSiege or fromDictionary.
	/// </summary>
	public bool HasSiege(bool withModificators = true) {
		if (withModificators && GetModifiers().hasEffect(ModificatorEffectType.StructureNoSiege)) {
			return false;
		}
		return pHasSiege;
	}

	/// <summary>
	/// Lifting the siege resets SiegeDuration and refills the garrison through OnSiegeOver; setting
	/// true only stores the flag and leaves counting to OnSiegeContinues.
	/// </summary>
	public void SetSiege(bool hasSiege) {
		pHasSiege = hasSiege;
		if (!pHasSiege) {
			OnSiegeOver();
		}
	}

	/// <summary>
	/// When the defender wins, each garrison entry takes its unit's current steps, so damage from
	/// this assault stays recorded for the next one; any other winner ends the siege and refills
	/// the garrison.
	/// </summary>
	public void OnAssaultOver(BattleRole winner) {
		Debug.Log($"Assault on {name} over, Winner = {winner}");
		if (winner == BattleRole.Defender) {
			// Update the Garrison
			foreach (Guid cUnit in GarrisonUnits.Keys.ToList()) {
				Unit unit = GM.units[cUnit];
				if (unit != null) {
					GarrisonUnits[cUnit] = unit.StepsCurrent;
				}
			}
		} else {
			// Remove Siege
			OnSiegeOver();
		}
	}

	public void OnSiegeContinues() {
		SiegeDuration++;
	}

	/// <summary>
	/// Duration resets even when there is no garrison; with one, every listed unit's entry goes
	/// back to its StepsMax. Example: an entry at 1 for a unit with StepsMax 4 becomes 4.
	/// </summary>
	private void OnSiegeOver() {
		SiegeDuration = 0;
		if (GarrisonUnits.isNullOrEmpty()) {
			return;
		}

		// Refill Garrison
		foreach (Guid cUnit in GarrisonUnits.Keys.ToList()) {
			Unit unit = GM.units[cUnit];
			GarrisonUnits[cUnit] = unit.StepsMax;
		}
	}

	public int UnitCount => Stacks.unitCount;

	public int CountAllUnits(DomainType domain) {
		return Stacks.CountAllUnits(domain);
	}

	/// <summary>
	/// This method is to properly handle the death of units inside a Structure.
	/// </summary>
	public void KillUnits(ScenarioController sc, DomainType domain, UnitDamageCause cause, UnitStack subStack = null) {
		if (UnitCount == 0) {
			return;
		}

		UnitStack stack2Kill = Stacks.ToUnitStack();
		if (domain != DomainType.All) {
			// Apply filtering per Move Domain (e.g., Land/Air/Sea)
			stack2Kill = stack2Kill.withMoveDomain(domain);
		}
		if (subStack != null) {
			// Apply other filtering
			stack2Kill = stack2Kill.commonUnits(subStack);
		}
		if (stack2Kill.count == 0) {
			// Nothing to kill here
			return;
		}

		sc.Units.KillStack(stack2Kill, cause, id, false);

		// Managing Leaders (e.g., might remove control of Regions)
		UnitStack okLeaders = stack2Kill.withCategory(UnitCategoryType.Leader);
		sc.Units.ManageDeadLeaders(sc, okLeaders, null, this);
	}

	/// <summary>
	/// Use Accepts() to add checks on owner.
	/// </summary>
	public StructureEntrance AcceptPhysical(Unit unit) {
		if (unit.HasSingleMoveDomain(DomainType.Sea) && !IsPort) {
			return StructureEntrance.NotPort;
		}
		if (unit.HasSingleMoveDomain(DomainType.Air) && !IsAirport) {
			return StructureEntrance.NotAirport;
		}
		if (!unit.HasMoveDomain(DomainType.Land) && !IsPort && !IsAirport) {
			return StructureEntrance.NotAirport;
		}
		if (Contains(unit)) {
			return StructureEntrance.AlreadyInside;
		}
		return StructureEntrance.Ok;
	}

	/// <summary>
	/// Use Accepts() to add checks on owner.
	/// </summary>
	public StructureEntrance AcceptPhysical(UnitStack stack, DomainType moveDomain) {
		// Null stacks and the All or None domains are refused before any counting, since only Air,
		// Land and Sea map to a cap.
		if (stack == null || moveDomain == DomainType.All || moveDomain == DomainType.None) {
			return StructureEntrance.AccessClosed;
		}

		// Compute new stacking value
		int oldMoveDom = this.Stacks.ToUnitStack().withMainMoveDomain(moveDomain).stackingValue;
		int push = stack.stackingValue;
		if (this.scheduledStack != null) {
			// Units of the incoming stack are taken out of the scheduled stack so units already
			// scheduled are not counted twice. Example: 6 present in Land, incoming 2, scheduled 3
			// others, gives 11, which is Full against a cap of 10.
			UnitStack addingToAnchor = scheduledStack.without(stack);
			push += addingToAnchor.stackingValue;
		}
		int newMoveDom = oldMoveDom + push;

		// Check stacking capabilities
		int moDomMax = int.MaxValue;
		switch (moveDomain) {
			case DomainType.Air:
				moDomMax = MaxStackingAir;
				break;
			case DomainType.Land:
				moDomMax = MaxStackingLand;
				break;
			case DomainType.Sea:
				moDomMax = MaxStackingSea;
				break;
		}
		// A negative cap disables the limit; a domain not in the switch keeps int.MaxValue.
		if (moDomMax >= 0 && newMoveDom > moDomMax) {
			return StructureEntrance.Full;
		}

		// Units are checked from last to first and the first refusal is returned, so the reported
		// reason belongs to the highest-index failing unit.
		for (int i = stack.count - 1; i >= 0; --i) {
			StructureEntrance entrance = AcceptPhysical(stack[i]);
			if (entrance != StructureEntrance.Ok) {
				return entrance;
			}
		}
		return StructureEntrance.Ok;
	}

	/// <summary>
	/// The side is checked before capacity, so a stack whose side does not contain this Nation gets
	/// WrongSide even when the structure is full. A StructureCloseAccess modifier closes entry only
	/// to sides whose id is in its refIds; one with no refIds closes nothing.
	/// </summary>
	public StructureEntrance Accepts(UnitStack stack, NationSide stackSide, DomainType moveDomain) {
		if (!stackSide.contains(Nation)) {
			return StructureEntrance.WrongSide; // Enemies cannot enter
		}
		StructureEntrance phy = AcceptPhysical(stack, moveDomain);
		if (phy != StructureEntrance.Ok) {
			return phy;
		}
		if (GetModifiers().hasEffect(ModificatorEffectType.StructureCloseAccess)) {
			foreach (Modificator modI in GetModifiers().withEffect(ModificatorEffectType.StructureCloseAccess)) {
				if (modI.refIds.isNullOrEmpty()) {
					continue;
				}
				if (modI.refIds.Contains(stackSide.id)) {
					return StructureEntrance.AccessClosed;
				}
			}
		}
		return StructureEntrance.Ok;
	}

	public int StackCount => Stacks.stackCount;

	public UnitStack ToStack => Stacks.ToUnitStack();

	/// <summary>
	/// Replaces all contents, unlike AddStack; returns the refused units, or null if every unit
	/// entered.
	/// </summary>
	public UnitStack SetStack(UnitController uc, UnitStack stack) {
		Stacks.Clear();
		return AddStack(uc, stack);
	}

	/// <summary>
	/// The unit is wrapped in its own new stack, so it is stored as a separate stack rather than
	/// joined to an existing one.
	/// </summary>
	public bool AddUnit(UnitController uc, Unit unit) {
		if (AcceptPhysical(unit) != StructureEntrance.Ok) {
			return false;
		}

		UnitStack temp = new UnitStack();
		temp.addUnit(unit);
		temp.setPoolStatus(uc, UnitStatusType.On_Map);
		Stacks.addStack(temp);
		unit.SetInsideStructure(true);
		unit.LastStructure = this;
		return true;
	}

	/// <summary>
	/// Null is ignored; the unit's inside flag is cleared after the removal call.
	/// </summary>
	public void RemoveUnit(Unit unit) {
		if (unit == null) {
			return;
		}
		Stacks.removeUnit(unit);
		unit.SetInsideStructure(false);
	}
	
	/// <summary>
	/// !! MUST KEEP ALREADY DEPLOYED UNITS..
	/// </summary>
	public UnitStack AddStack(UnitController uc, UnitStack stack) {
		// Adds to the current contents without clearing them, and a null or empty input comes back
		// unchanged. Each unit is tested alone with AcceptPhysical(Unit), so stacking caps are not
		// checked here. Returns the refused units, or null when all entered.
		if (stack.isNullOrEmpty()) {
			return stack;
		}
		// Keep un-accepted unit
		UnitStack rejectedUnits = null;
		UnitStack stack2Add = null;
		for (int i = stack.count - 1; i >= 0; --i) {
			if (AcceptPhysical(stack[i]) != StructureEntrance.Ok) {
				if (rejectedUnits == null) {
					rejectedUnits = new UnitStack();
				}
				rejectedUnits.addUnit(stack[i]);
			} else {
				if (stack2Add == null) {
					stack2Add = new UnitStack();
				}
				stack2Add.addUnit(stack[i]);
			}

		}
		// No unit was accepted, so nothing is added and the refused set, holding every unit, is
		// returned.
		if (stack2Add == null) {
			return rejectedUnits;
		}

		// Accepted units go in as one new stack, in reverse input order because the loop runs
		// backwards, and are then marked on map, inside, and with this as last structure.
		Stacks.addStack(stack2Add);
		stack2Add.setPoolStatus(uc, UnitStatusType.On_Map);
		stack2Add.insideStructure = true;
		stack2Add.setLastStructure(this);
		return rejectedUnits;
	}

	public void RemoveStack(UnitStack stack) {
		if (Stacks != null) {
			Stacks.removeStack(stack);
			// The stack argument must not be null, since its flag is set after removal.
			stack.insideStructure = false;
		}
	}

	public void RemoveUnits() {
		if (Stacks != null) {
			Stacks.Clear();
		}
	}

	public void RemoveDeadUnits(UnitController uc) {
		if (Stacks != null) {
			Stacks.removeDeadUnits(uc);
		}
	}

	public void ClearEnemyUnits(UnitController uc, NationSide ownSide) {
		if (Stacks != null) {
			Stacks.clearEnemyUnits(uc, ownSide);
		}
	}

	public bool Contains(Unit unit) {
		return Stacks.contains(unit);
	}

	public void FusionAnchorUnitStacks() {
		if (UnitCount == 0) {
			return;
		}
		Stacks.fusion();
	}

	/// <summary>
	/// True when any entry has a side and, with toApply, is not an apply-once entry already
	/// applied; with toApply false every entry with a side counts. Example: a single entry that is
	/// applied and applyOnce gives false with toApply, true without.
	/// </summary>
	public bool HasConquestResources(bool toApply = true) {
		if (ConquestResourcesTension.isNullOrEmpty()) return false;
		for (int i = 0; i < ConquestResourcesTension.Count; ++i) {
			SideResourcesTension srtI = ConquestResourcesTension[i];
			if (srtI.side == null) {
				continue;
			}

			if (toApply && srtI.applied && srtI.applyOnce) {
				continue;
			} else {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same test as HasConquestResources, over the loss entries.
	/// </summary>
	public bool HasLossResources(bool toApply = true) {
		if (LossResourcesTension.isNullOrEmpty()) return false;
		for (int i = 0; i < LossResourcesTension.Count; ++i) {
			SideResourcesTension srtI = LossResourcesTension[i];
			if (srtI.side == null) {
				continue;
			}

			if (toApply && srtI.applied && srtI.applyOnce) {
				continue;
			} else {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same test over the end-game entries; fromDictionary makes all of them applyOnce, so with
	/// toApply each drops out once applied.
	/// </summary>
	public bool HasEndGameResources(bool toApply = true) {
		if (EndGameResourcesTension.isNullOrEmpty()) return false;
		for (int i = 0; i < EndGameResourcesTension.Count; ++i) {
			SideResourcesTension srtI = EndGameResourcesTension[i];
			if (srtI.side == null) {
				continue;
			}

			if (toApply && srtI.applied && srtI.applyOnce) {
				continue;
			} else {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first entry whose side equals the given one and is still usable under the same
	/// applied and applyOnce rule, or default when none matches or the list is null.
	/// </summary>
	public SideResourcesTension ConquestResources(NationSide side, bool toApply = true) {
		int max = ConquestResourcesTension?.Count ?? 0;
		for (int i = 0; i < max; ++i) {
			SideResourcesTension srtI = ConquestResourcesTension[i];
			if (srtI.side == side) {
				if (toApply && srtI.applied && srtI.applyOnce) {
					continue;
				} else {
					return ConquestResourcesTension[i];
				}
			}
		}
		return default;
	}

	/// <summary>
	/// Same lookup as ConquestResources, over the loss entries.
	/// </summary>
	public SideResourcesTension LossResources(NationSide side, bool toApply = true) {
		int max = LossResourcesTension?.Count ?? 0;
		for (int i = 0; i < max; ++i) {
			SideResourcesTension srtI = LossResourcesTension[i];
			if (srtI.side == side) {
				if (toApply && srtI.applied && srtI.applyOnce) {
					continue;
				} else {
					return LossResourcesTension[i];
				}
			}
		}
		return default;
	}

	/// <summary>
	/// Same lookup over the end-game entries.
	/// </summary>
	public SideResourcesTension EndGameResources(NationSide side, bool toApply = true) {
		int max = EndGameResourcesTension?.Count ?? 0;
		for (int i = 0; i < max; ++i) {
			SideResourcesTension srtI = EndGameResourcesTension[i];
			if (srtI.side == side) {
				if (toApply && srtI.applied && srtI.applyOnce) {
					continue;
				} else {
					return EndGameResourcesTension[i];
				}
			}
		}
		return default;
	}

	/// <summary>
	/// True as soon as one contained unit has resources value; null entries are skipped.
	/// </summary>
	public bool HasValuableUnits() {
		if (Util.isNullOrEmpty(Stacks)) {
			return false;
		}
		UnitStack stack = Stacks.ToUnitStack();
		int max = stack.count;
		for (int i = 0; i < max; ++i) {
			Unit unit = stack[i];
			if (unit == null) {
				continue;
			}
			if (unit.HasResourcesValue) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// This and the two accessors below use ConquestResources' lookup, so its toApply rule applies
	/// to them too.
	/// </summary>
	public int ConquestVp(NationSide side, bool toApply = true) {
		return ConquestResources(side, toApply).vpChange;
	}

	public int ConquestTreasury(NationSide side, bool toApply = true) {
		return ConquestResources(side, toApply).goldChange;
	}

	public int ConquestTension(NationSide side, bool toApply = true) {
		return ConquestResources(side, toApply).tiChange;
	}

    #region Modifiers
    /// <summary>
    /// Creates the list if it is null before adding.
    /// </summary>
    public void AddModifier(Modificator modificator) {
		if (modifiers == null) {
			modifiers = new ModificatorList();
		}
		modifiers.Add(modificator);
	}

	public void AddModifiers(ModificatorList modList) {
		if (modList == null) {
			return;
		}
		if (modifiers == null) {
			modifiers = new ModificatorList();
		}
		modifiers.add(modList);
	}

	public void RemoveModifier(Modificator modificator, bool force = false) {
		if (modifiers != null) {
			modifiers.remove(modificator, force);
		}
	}

	public void RemoveModifiers(CoreModel origin, bool force = false) {
		if (modifiers != null) {
			modifiers.remove(origin, force);
		}
	}

	public void RemoveModifiers(ModificatorEffectType modType, bool force = false) {
		if (modifiers != null) {
			modifiers.remove(modType, force);
		}
	}

	public void ClearModificators() {
		modifiers.clear(false);
	}

	/// <summary>
	/// Returns a new list built from the stored one, or an empty list when there is none, so
	/// callers that filter the result work on that new list.
	/// </summary>
	public ModificatorList GetModifiers() {
		if (modifiers == null) {
			return new ModificatorList();
		}
		return new ModificatorList(modifiers);
	}
    #endregion Modifiers
    /// <summary>
    /// Only AnyStructure is true without a check; NoStructure, None and unknown values are false,
    /// and the other options map to one flag each.
    /// </summary>
    public bool MeetsTypeCondition(StructureTypeCondOption condition) {
		switch (condition) {
			case StructureTypeCondOption.Airport:
				return IsAirport;
			case StructureTypeCondOption.AnyStructure:
				return true;
			case StructureTypeCondOption.Fortification:
				return IsFortification;
			case StructureTypeCondOption.NoStructure:
				return false;
			case StructureTypeCondOption.None:
				return false;
			case StructureTypeCondOption.Port:
				return IsPort;
			case StructureTypeCondOption.TradingPost:
				return IsTradingPost;
			default:
				return false;
		}
	}

	/// <summary>
	/// Writes runtime state only: units, nation, siege, blockade, gain and loss entries, garrison
	/// steps and modifiers. Setup fields such as port flags or prices are not written.
	/// </summary>
	public override Dictionary<string, object> toDictionary() {
		Dictionary<string, object> cityDic = base.toDictionary();
		cityDic["siegeDuration"] = SiegeDuration;
		// siegeDuration is added before countCore is taken, so it counts as core data and alone
		// does not make the result non-null.
		int countCore = cityDic.Count;

		if (Stacks != null) {
			cityDic["unitsId"] = Stacks.toStringList();
		}

		if (Nation != null) {
			cityDic["nationId"] = Nation.id.ToString();
		}

		if (pHasSiege) {
			cityDic["hasSiege"] = true;
		}

		if (HasBlockade) {
			cityDic["hasBlockade"] = true;
		}

		if (ConquestResourcesTension != null) {
			List<Dictionary<string, object>> sideGainsDic = new List<Dictionary<string, object>>();
			for (int i = 0; i < ConquestResourcesTension.Count; ++i) {
				sideGainsDic.Add(ConquestResourcesTension[i].toDictionary());
			}
			cityDic["sideGains"] = sideGainsDic;
		}

		if (LossResourcesTension != null) {
			List<Dictionary<string, object>> sideLossesDic = new List<Dictionary<string, object>>();
			for (int i = 0; i < LossResourcesTension.Count; ++i) {
				sideLossesDic.Add(LossResourcesTension[i].toDictionary());
			}
			cityDic["sideLosses"] = sideLossesDic;
		}

        if (GarrisonUnits.isNotEmpty()) {
			var garrisonHealthSdic = new Dictionary<Guid, int>();
			// Copied into a new Guid-keyed dictionary; fromDictionary reads the keys back as
			// strings with Guid.TryParse.
			foreach (var kp in GarrisonUnits) {
				garrisonHealthSdic[kp.Key] = kp.Value;
			}
			cityDic["garrisonHealth"] = garrisonHealthSdic;
        }
        if (modifiers != null && modifiers.count > 0) {
			cityDic["bonus"] = modifiers.toDictionary();
		}
		return (cityDic.Count != countCore) ? cityDic : null; // Don't save if only CoreData is saved
	}

	/// <summary>
	/// Most fields keep their current value when a key is missing, so a save parsed after setup
	/// data is applied on top of it. Returns false only for a null parser.
	/// </summary>
	public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
		if (parser == null) {
			return false;
		}
		base.fromDictionary(parser, fromSave);

		// Nation is replaced on every call with a new Nation built from the parsed id.
		Nation = new Nation(parser.GetGuid("nationId"));
		ShortName = parser.GetString("shortName", ShortName);
		Stamp = parser.GetString("stamp", Stamp);
		description = parser.GetString("description", description);
		CityIcon = parser.GetPath("cityIcon", CityIcon);
		MainBackgroundBorderImage = parser.GetString("mainBackgroundBorderImage", MainBackgroundBorderImage);
		MainBackgroundImage = parser.GetString("mainBackgroundImage", MainBackgroundImage);

		HasBlockade = parser.GetBoolean("hasBlockade", HasBlockade);
		IsAirport = parser.GetBoolean("isAirport", IsAirport);
		IsFortification = parser.GetBoolean("isFortification", IsFortification);
		IsPort = parser.GetBoolean("isPort", IsPort);
		IsSupplyRelay = parser.GetBoolean("isSupplyRelay", IsSupplyRelay);
		IsTradingPost = parser.GetBoolean("isTradingPost", IsTradingPost);
		pHasSiege = parser.GetBoolean("hasSiege", pHasSiege);
		EnableSdm = parser.GetBoolean("enableSiegeDurationModifier", EnableSdm);

		int commonProdGold = parser.GetInt32("commonProductionIncome", production.gold);
		int commonProdVP = parser.GetInt32("commonProductionVP", production.victoryPoints);
		production = new BasicResources(commonProdGold, commonProdVP);

		int commonLostGold = parser.GetInt32("commonLosingIncome", Losing.gold);
		int commonLostVP = parser.GetInt32("commonLosingVP", Losing.victoryPoints);
		Losing = new BasicResources(commonLostGold, commonLostVP);

		int wonGold = parser.GetInt32("wonIncome", won.gold);
		int wonVP = parser.GetInt32("wonVP", won.victoryPoints);
		won = new BasicResources(wonGold, wonVP);

		// Several keys differ from the members they fill, e.g. maxDefensePoints feeds
		// BaseFortificationLevel and minLifePointsToBesiege feeds MinStepsToBesiege.
		BaseFortificationLevel = parser.GetInt32("maxDefensePoints", BaseFortificationLevel);
		Price = parser.GetInt32("structurePrice", Price);
		AssaultAtkCfMod = parser.GetInt32("assaultAttackCFModifier", AssaultAtkCfMod);
		AssaultDefCfMod = parser.GetInt32("assaultDefenceCFModifier", AssaultDefCfMod);
		MinStepsToBesiege = parser.GetInt32("minLifePointsToBesiege", MinStepsToBesiege);
		Sdm = parser.GetInt32("siegeDurationModifier", Sdm);
		SdmFrequency = parser.GetInt32("siegeDurationModifierFrequency", SdmFrequency);
		MaxStackingAir = parser.GetInt32("maxUnitsAir", MaxStackingAir);
		MaxStackingLand = parser.GetInt32("maxUnitsLand", MaxStackingLand);
		MaxStackingSea = parser.GetInt32("maxUnitsSea", MaxStackingSea);
		StructureSize = EnumTypes.str2EnumType<StructureSizeType>(parser.GetString("citySize", StructureSize.ToString()), StructureSize);

		if (parser.ContainsKey("conversionStructure")) {
			Guid convIdI = parser.GetGuid("conversionStructure");
			// An empty Guid leaves ConvertInto as it was; otherwise a new Structure holding that
			// id is stored until UpdateIdModels swaps in the scenario's instance.
			if (convIdI != Guid.Empty) {
				ConvertInto = new Structure(convIdI);
			}
		}


		// Current units are cleared only when the key is present, so data without unitsId keeps
		// them.
		if (parser.ContainsKey("unitsId")) {
			Stacks.Clear();
			Stacks.fromStringList(parser["unitsId"] as List<object>);
		}

		if (parser.ContainsKey("sideGains")) {
			var sGainsList = parser["sideGains"] as List<object>;
			if (sGainsList != null) {
				// A null list means a first load, and entries are built from data with their type
				// forced. An existing list means earlier data filled it, and only the applied flag
				// is copied from the entry with the same side id; data for sides not in the list
				// is ignored.
				if (ConquestResourcesTension == null) {
					ConquestResourcesTension = new List<SideResourcesTension>();
					for (int i = 0; i < sGainsList.Count; ++i) {
						SideResourcesTension temp = new SideResourcesTension();
						temp.fromDictionary(sGainsList[i] as Dictionary<string, object>);
						temp.type = SideResourcesTensionType.Structure; // Forcing structure type, in case JSON was screwed.
						ConquestResourcesTension.Add(temp);
					}
				} else {
					// prefilled. just retrieve data
					for (int i = 0; i < sGainsList.Count; ++i) {
						SideResourcesTension srcTemp = new SideResourcesTension();
						srcTemp.fromDictionary(sGainsList[i] as Dictionary<string, object>);
						for (int j = 0; j < ConquestResourcesTension.Count; ++j) {
							SideResourcesTension curr = ConquestResourcesTension[j];
							if (curr.side.id == srcTemp.side.id) {
								curr.applied = srcTemp.applied;
								// The changed copy is written back to the list, which is needed if
								// SideResourcesTension is a value type.
								ConquestResourcesTension[j] = curr;
								break;
							}
						}
					}
				}

			}
		}

		// Siege duration and garrison steps come only from saves; setup data supplies the garrison
		// unit ids instead.
		if (fromSave) {
			SiegeDuration = parser.GetInt32("siegeDuration", SiegeDuration);
			if (parser.ContainsKey("garrisonHealth")) {
				// FROM SAVE
				Dictionary<string, object> garrisonHealth = parser["garrisonHealth"] as Dictionary<string, object>;
				if (garrisonHealth != null) {
                    foreach (var kp in garrisonHealth) {
						// The value is turned into an invariant-culture string before
						// int.TryParse, so it parses whether the deserializer gave a string or a
						// number; bad keys or values are skipped. Only ids already in
						// GarrisonUnits are updated, so the garrison list must come from an
						// earlier setup parse.
						if (Guid.TryParse(kp.Key, out Guid unitId) && int.TryParse(Convert.ToString(kp.Value, System.Globalization.CultureInfo.InvariantCulture), out int val)){
							if (GarrisonUnits.ContainsKey(unitId)) {
								GarrisonUnits[unitId] = val;
							}
						}
                    }
				}
            }
		} else if (parser.ContainsKey("garrisonUnits")) {
			// FROM SETUP
			GarrisonUnits = new Dictionary<Guid, int>();
			// Each id starts at 0; UpdateIdModels with fromSave false later sets it to the unit's
			// StepsMax.
			foreach (Guid gUnit in parser.GetGuidList("garrisonUnits")) {
                GarrisonUnits[gUnit] = 0;
            }
		}


		if (parser.ContainsKey("sideLosses")) {
			var sLosesList = parser["sideLosses"] as List<object>;
			if (sLosesList != null) {
				if (LossResourcesTension == null) {
					LossResourcesTension = new List<SideResourcesTension>();
					for (int i = 0; i < sLosesList.Count; ++i) {
						SideResourcesTension temp = new SideResourcesTension();
						temp.fromDictionary(sLosesList[i] as Dictionary<string, object>);
						temp.type = SideResourcesTensionType.Structure; // Forcing structure type, in case JSON was screwed.
						LossResourcesTension.Add(temp);
					}
				} else {
					// prefilled. just retrieve data
					for (int i = 0; i < sLosesList.Count; ++i) {
						SideResourcesTension srcTemp = new SideResourcesTension();
						srcTemp.fromDictionary(sLosesList[i] as Dictionary<string, object>);
						for (int j = 0; j < LossResourcesTension.Count; ++j) {
							SideResourcesTension curr = LossResourcesTension[j];
							if (curr.side.id == srcTemp.side.id) {
								curr.applied = srcTemp.applied;
								LossResourcesTension[j] = curr;
								break;
							}
						}
					}
				}
			}
		}

		if (parser.ContainsKey("sideGainsEndGame")) {
			var scList = parser["sideGainsEndGame"] as List<object>;
			// End-game entries load only while the list is null, and each is made apply-once, so
			// it counts only until applied.
			if (scList != null && EndGameResourcesTension == null) {
				EndGameResourcesTension = new List<SideResourcesTension>();
				for (int i = 0; i < scList.Count; ++i) {
					SideResourcesTension temp = new SideResourcesTension();
					temp.fromDictionary(scList[i] as Dictionary<string, object>);
					temp.type = SideResourcesTensionType.Structure; // Forcing structure type, in case JSON was screwed.
					temp.applyOnce = true;
					EndGameResourcesTension.Add(temp);
				}
			}
		}
		
		// Modifiers in the data replace the current ones instead of adding to them.
		if (parser.ContainsKey("bonus")) {
			if (modifiers == null) {
				modifiers = new ModificatorList();
			} else {
				modifiers.clear(false);
			}
			modifiers.fromDictionary(parser["bonus"] as Dictionary<string, object>);
		}
		return true;
	}

	/// <summary>
	/// Must run after all structures and units are in the scenario, since it resolves ConvertInto
	/// by id through sc.Structures and reads units' StepsMax; a garrison unit that resolves to null
	/// keeps its stored value.
	/// </summary>
	public void UpdateIdModels(ScenarioController sc, bool fromSave) {
		modifiers?.updateIdModels(sc);
		if (ConvertInto != null) {
			ConvertInto = sc.Structures[ConvertInto.id];
		}

		if (!fromSave && GarrisonUnits.isNotEmpty()) {
			// Pre-fill the Garrison with max steps
			foreach (Guid cUnit in GarrisonUnits.Keys.ToList()) {
				Unit unit = sc.Units[cUnit];
				if (unit != null) {
					GarrisonUnits[cUnit] = unit.StepsMax;
				}
			}
		}
	}

	/// <summary>
	/// Logs once and stops at the first unit that brings a second side; a structure whose units
	/// share one side logs nothing.
	/// </summary>
	public void DebugCheckSides() {
		HashSet<NationSide> unitSides = new HashSet<NationSide>();
		if (Util.isNullOrEmpty(Stacks)) {
			return;
		}
		List<Unit> units = Stacks.ToUnitList();
		for (int i = units.Count - 1; i >= 0; --i) {
			Unit unit = units[i];
			NationSide side = GM.nationSides.sideFor(unit);
			if (!unitSides.Contains(side)) {
				unitSides.Add(side);
			}
			if (unitSides.Count > 1) {
				Debug.Log(TextUtil.toColor("MIXED SIDES IN STRUCTURE " + name + "!!", TextUtil.TextColorType.purple));
				return;
			}
		}
	}

#region FromDeckEditor_CityNodeController

	public StructureSizeType StructureSize { get; private set; }

	public bool IsAirport { get; private set; }

	public bool IsPort { get; private set; }

	public bool IsTradingPost { get; private set; }

	public bool IsFortification { get; private set; }

	public bool IsColony { get; private set; }

	public bool IsSupplyRelay { get; private set; }

	public bool HasBlockade { get; set; }

	public string ShortName { get; private set; }

	public string CityIcon { get; private set; }

	public string MainBackgroundBorderImage { get; private set; }

	public string MainBackgroundImage { get; private set; }

	public string Stamp { get; private set; }

	/// <summary>
	/// True if any conquest, loss or end-game entry still applies under toApply true, or any
	/// contained unit has resources value.
	/// </summary>
	public bool IsStrategic {
		get {
			return HasConquestResources() || HasLossResources() || HasEndGameResources() || HasValuableUnits();
		}
	}
	public int Price { get; private set; }

	public int SiegeDuration { get; private set; }

	public int BaseIncome => production?.gold ?? 0;

	/// <summary>
	/// Base gold plus the integer value of each StructureIncomeChange modifier. Example: base 5
	/// with modifiers +2 and -1 gives 6.
	/// </summary>
	public int ProductionIncome {
		get {
			int totalIncome = this.BaseIncome;
			ModificatorList modifs = this.GetModifiers().withEffect(ModificatorEffectType.StructureIncomeChange);
			if (Util.isNullOrEmpty(modifs)) {
				return totalIncome;
			}
			for (int i = 0; i < modifs.count; ++i) {
				totalIncome += modifs[i].valueAsInt();
			}
			return totalIncome;
		}
	}

	/// <summary>
	/// Raw siege flag; HasSiege(false) reads it without the modifier check.
	/// </summary>
	private bool pHasSiege = false;

	public int ProductionVictoryPoints => production?.victoryPoints ?? 0;

	protected BasicResources Losing { get; set; }

	public int LosingIncome => Losing?.gold ?? 0;

	public int LosingVictoryPoints => Losing?.victoryPoints ?? 0;

	public int WonIncome => won?.gold ?? 0;

	public int WonVictoryPoints => won?.victoryPoints ?? 0;

	public int BaseFortificationLevel { get; private set; }

	public Structure ConvertInto { get; private set; }

	#endregion

	public int AssaultAtkCfMod;

	public int AssaultDefCfMod;

	public int MinStepsToBesiege;

	public bool EnableSdm;

	public int Sdm;

	public int SdmFrequency;

	private ModificatorList modifiers;

	/// <summary>
	/// Id of the units that should/could be present in order for the Structure to have Garrison units.
	/// The value is the units Steps when the siege ended.
	/// </summary>
	public Dictionary<Guid, int> GarrisonUnits = new Dictionary<Guid, int>();

	#region Backup

	private BasicResources production;
	private BasicResources won;

	public List<SideResourcesTension> ConquestResourcesTension;

	public List<SideResourcesTension> LossResourcesTension;

	public List<SideResourcesTension> EndGameResourcesTension;

	/// <summary>
	/// Units expected to enter; AcceptPhysical(UnitStack, DomainType) adds them to the stacking
	/// total until ClearScheduledStack drops them.
	/// </summary>
	private UnitStack scheduledStack;

	#endregion

	public void AddScheduledStack(UnitStack stack) {
		// Null or empty stacks are ignored; others are merged into the scheduled stack, which is
		// created on first use.
		if (Util.isNullOrEmpty(stack)) { return; }
		if (this.scheduledStack == null) {
			this.scheduledStack = new UnitStack();
		}
		this.scheduledStack.AddStack(stack);
	}

	public void ClearScheduledStack() {
		this.scheduledStack = null;
	}

}
