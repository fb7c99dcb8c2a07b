/*
 * Holds one scenario's settings and live state: turn and date counters, map size, display asset
 * names, rule flags, side play order, victory conditions and modifiers. fromDictionary fills the
 * model from a scenario file or a save, with fromSave choosing which keys apply, and it also
 * writes several global SharedData settings. toDictionary writes mostly the runtime state back
 * out, nested under "scenario". nextTurn advances the turn counter and the in-game date together.
 * After loading, updateIdModels must run so winning and losing conditions point at the instances
 * in the master list and default VP conditions exist. A SetLastTurn modifier overrides the loaded
 * last turn.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The IModifiable members near the end all work on the private modificators list, which is created
/// on first add; lastTurn and hideLastTurn read the same list.
/// </summary>
public class ScenarioModel : CoreModel, IModifiable {

	/// <summary>
	/// Loaded from "mainMenuTheme" and empty until then; toDictionary does not write it.
	/// </summary>
	public string mainMenuTheme = string.Empty;

	/// <summary>
	/// Round-trips through the "multi" key.
	/// </summary>
	public bool multiscenario { get; private set; }

	public bool usesTensionIndex { get; private set; }

	public bool hideTreasury { get; private set; }

	/// <summary>
	/// Defaults to 10 and can be set by the "diceSides" key; toDictionary does not write it, so a
	/// save load keeps whatever value the model already had.
	/// </summary>
	protected int diceSides = 10;

	/// <summary>
	/// One less than the side count, so the default 10 sides gives 9.
	/// </summary>
	public int diceMaxValue { get { return diceSides - 1; } }

	/// <summary>
	/// Read from "initialTensionIndex"; fromDictionary resets tensionIndex to this value before it
	/// reads a saved "tensionIndex".
	/// </summary>
	public int initialTensionIndex { get; private set; }

	/// <summary>
	/// fromDictionary fills the existing instance in place, and currentDate is copied from it when
	/// no "currentDate" key is present.
	/// </summary>
	public HistoricalDate startDate { get; protected set; }

	public HistoricalDate endDate { get; protected set; }

	/// <summary>
	/// Advanced by nextTurn according to turnTimeUnit and turnTimeUnitNumber; saved under
	/// "currentDate".
	/// </summary>
	public HistoricalDate currentDate { get; private set; }

	/// <summary>
	/// For email matches the getter caps the value at lastTurn; for example _currentTurn 21 with
	/// lastTurn 20 reads as 20. Other match types return the stored value, which can go past
	/// lastTurn. toDictionary saves the uncapped backing field.
	/// </summary>
	public int currentTurn { 
		get {
			// A null match makes the null-conditional yield null, which is not Email, so the
			// stored value is returned.
			if (match?.type == MatchType.Email && _currentTurn > lastTurn) return lastTurn;
			else return _currentTurn;
		}
		// The only writers are the constructor, nextTurn, fromDictionary and debugSetCurrentTurn.
		private set {
			this._currentTurn = value;
		}    
	}

	/// <summary>
	/// When any modifier carries SetLastTurn, the last such modifier's integer value wins over
	/// _lastTurn. For example, with _lastTurn 30 and SetLastTurn modifiers valued 25 then 28, the
	/// result is 28.
	/// </summary>
	public int lastTurn { 
		get { 
			// With no modifier list the null-conditional gives null, which the ?? turns into
			// false.
			var turns = modificators?.hasEffect(ModificatorEffectType.SetLastTurn) ?? false;
			if (turns) return modificators.withEffect(ModificatorEffectType.SetLastTurn).last().valueAsInt();
			else return this._lastTurn;
		}
	}

	/// <summary>
	/// True only when the winning SetLastTurn modifier came from a SetGameDurationEffect whose
	/// hideLastTurn flag is set; every other case returns false.
	/// </summary>
	public bool hideLastTurn {
		get {
			var turns = modificators?.hasEffect(ModificatorEffectType.SetLastTurn) ?? false;
			if (turns) {
				var source = modificators.withEffect(ModificatorEffectType.SetLastTurn).last();
				if (source.originObject is SetGameDurationEffect eff) return eff.hideLastTurn;
			}
			return false;
		}
	}
									 
	/// <summary>
	/// Read from "firstTurn"; a new game, as opposed to a save, starts its turn counter here.
	/// </summary>
	public int firstTurn { get; protected set; }

	/// <summary>
	/// Counts the turns from the first to the last, inclusive.
	/// </summary>
	public int TrueNumberOfTurns {
		get {
			// A firstTurn of 0 or below counts as 1: firstTurn 0 and lastTurn 20 give 20 turns,
			// while firstTurn 5 and lastTurn 20 give 16.
			var firstTurnCorrected = Math.Max(1, firstTurn);
			return lastTurn - firstTurnCorrected + 1;
		}
	}

	/// <summary>
	/// Defaults to 6000 by 3200; it can be changed by "mapW" and "mapH" or by SetMapSize.
	/// </summary>
	public float mapWidth { get; protected set; }

	public float mapHeight { get; protected set; }

	/// <summary>
	/// How many turnTimeUnit steps one turn advances the date; fromDictionary replaces a loaded 0
	/// with 1.
	/// </summary>
	public int turnTimeUnitNumber { get; protected set; }

	/// <summary>
	/// Defaults to Year; nextTurn matches it against ten date units and leaves the date unchanged
	/// for any other value.
	/// </summary>
	public DateType turnTimeUnit { get; protected set; }

	public string shortDescription { get; private set; }

	/// <summary>
	/// Publicly settable and not read or written by fromDictionary or toDictionary.
	/// </summary>
	public string longName { get; set; }

	public string longDescription { get; private set; }

	public string savePath = string.Empty;

	public string backgroundMap { get; private set; }

	public string loadingScreen { get; private set; }

	/// <summary>
	/// Base directory for fullPathScenarioAIFile.
	/// </summary>
	public string baseDirPath { get; set; }

	/// <summary>
	/// Loaded from the "noLeaderSprite" key.
	/// </summary>
	public string imageNoLeader { get; private set; }

	/// <summary>
	/// Filled from the "tensionIndexIcon" key, the same key that also fills the tensionIndexIcon
	/// field.
	/// </summary>
	public string iconTension { get; private set; }

	public string iconCombatUnitAiming { get; private set; }

	public string iconCombatUnitHit { get; private set; }

	public string iconHiddenUnit { get; private set; }

	public string iconDisbandingUnit { get; private set; }

	public string iconDeadUnit { get; private set; }

	public string iconRoutedUnit { get; private set; }

	public string iconLifePointUnit { get; private set; }

	public string iconLandCombatUnit { get; private set; }

	/// <summary>
	/// Loaded from the "iconWaterCombatUnit" key.
	/// </summary>
	public string iconNavalCombatUnit { get; private set; }

	public string iconAirCombatUnit { get; private set; }

	public string iconReplacement { get; private set; }

	public string iconSupportCombatUnit { get; private set; }

	public string iconLoad { get; private set; }

	/// <summary>
	/// Loaded from the "damagedUnitSprite" key.
	/// </summary>
	public string iconUnitWeakened { get; private set; }

	public string iconTransportUnit { get; private set; }

	/// <summary>
	/// This and iconTransportHalfUnit are the only icon names the constructor sets, taking them
	/// from PathGameData defaults; the other icons stay null until a key supplies them.
	/// </summary>
	public string iconTransportFullUnit { get; private set; }

	public string iconTransportHalfUnit { get; private set; }

	public string iconSiege { get; private set; }

	public string iconSupplyUI { get; private set; }
    
	public string iconSupplySource { get; private set; }

	public string iconSupplySourceBlocked { get; private set; }

	public string iconUnsuppliedUnit { get; private set; }

	public string iconLooting { get; private set; }

	public string iconMinorRiver { get; private set; }

	public string iconMajorRiver { get; private set; }

	public string iconStraits { get; private set; }

	public string iconMountainPass { get; private set; }

	public string iconMountainCrest { get; private set; }

	public string iconLake { get; private set; }

    public string iconExaminableStack { get; private set; }

	public string iconLockedStack { get; private set; }

	public string imageBattle { get; private set; }

	public string imageNavalBattle { get; private set; }

	public string imageBackCommonUnitStack { get; private set; }

	public string imageUnitStep { get; private set; }

	public string iconVP { get; private set; }

	public string iconCards { get; private set; }

	public string iconEvents { get; private set; }

	public string iconMinorBridge { get; private set; }

	public string iconMajorBridge { get; private set; }

	public string iconPossibleBattle { get; private set; }

	public string iconBeach { get; private set; }

	public string iconBombed { get; private set; }

	public string iconRoad { get; private set; }

	public string iconTrench { get; private set; }

	public string iconUnitProduction { get; private set; }

	public string iconRailRoad { get; private set; }

	/// <summary>
	/// The structure icons use the keys "portIcon", "airPortIcon", "blockadeIcon", "siegeIcon",
	/// "fortifiedIcon" and "tradingPostIcon".
	/// </summary>
	public string iconStructurePort { get; private set; }
    
	public string iconStructureAirport { get; private set; }

	public string iconStructureBlockade { get; private set; }

	public string iconStructureSiege { get; private set; }

	public string iconStructureFortified { get; private set; }

	public string iconStructureTradingPost { get; private set; }

	/// <summary>
	/// The only rule flag that defaults to true; read from "activateBlocusRule".
	/// </summary>
	public bool sRule_blockadeStopsSupply { get; private set; }
	
	/// <summary>
	/// Read from "siegeNeedsBlocus".
	/// </summary>
	public bool sRule_siegeNeedsBlockade { get; private set; }

	public bool sRule_noLeaderLossPhase { get; private set; }

	public bool sRule_retreatPriorToFortress { get; private set; }

	public bool sRule_ignoreLeaderMoraleDiff { get; private set; }

	/// <summary>
	/// Read from "strongFortresses"; sRule_sidesKeepEmptyRegions uses "strongRegions".
	/// </summary>
	public bool sRule_fortressesKeepRegions { get; private set; }

	public bool sRule_fortressAssaults { get; private set; }

	public bool sRule_sidesKeepEmptyRegions { get; private set; }

	public bool sRule_ignoreBattleVP { get; private set; }

	/// <summary>
	/// No rule flag is written by toDictionary, so rules come from the scenario data and keep their
	/// values across a save load into the same model.
	/// </summary>
	public bool sRule_disableStrategicBombing { get; protected set; }

	public bool sRule_accumulateReplacements { get; private set; }

	/// <summary>
	/// Play time accumulated before this session; toDictionary adds the time elapsed since
	/// beginPlayTime before writing it.
	/// </summary>
	public TimeSpan playedTime { get; protected set; }

	/// <summary>
	/// Written and parsed with the en-US culture so the text round-trips.
	/// </summary>
	public DateTime lastDatePlayed { get; set; }

	/// <summary>
	/// Set to the construction time, which marks the start of the current play session.
	/// </summary>
	public DateTime beginPlayTime { get; }

	/// <summary>
	/// Set at construction and only printed by log.
	/// </summary>
	public DateTime inGameTime { get; }

	/// <summary>
	/// Created once by the constructor; fromDictionary fills this same instance rather than
	/// replacing it.
	/// </summary>
	public GameMatch match { get; }

	/// <summary>
	/// Saved and loaded under "normalCardDrawAmount".
	/// </summary>
	public int normalCardDrawnPerTurn { get; private set; }

	public bool allowExtraCardsAfterPurchase { get; private set; }

	public int versionNumber { get; private set; }

	/// <summary>
	/// Starts as SharedData.saveSystemVersion and is loaded from "saveVersion", but toDictionary
	/// writes the SharedData value and not this field.
	/// </summary>
	public string saveSystemVersion { get; protected set; }

	public bool localMusicAddedToDefault { get; protected set; }

	/// <summary>
	/// These ambience lists start null and stay null unless the matching key supplies a list.
	/// </summary>
	public List<string> ambientLandBattleSounds { get; protected set; }

	public List<string> ambientAirBattleSounds { get; protected set; }

	public List<string> ambientNavalBattleSounds { get; protected set; }

	public List<string> ambientSiegeBattleSounds { get; protected set; }

	/// <summary>
	/// On load this falls back to None when the key is missing or unknown, not to the previous
	/// value.
	/// </summary>
	public GameOutcomeType outcomeType { get; set; }

	/// <summary>
	/// Holds instances from the master victory condition list; it is saved only as ids and resolved
	/// again on load and in updateIdModels.
	/// </summary>
	public List<VictoryCondition> winningConditions { get; set; }

	public List<VictoryCondition> loosingConditions { get; set; }

	public bool tutorial { get; protected set; }

	public bool isStoreStub { get; protected set; }

	/// <summary>
	/// Null until the first modifier is added or a "bonus" key is loaded; every reader checks for
	/// null.
	/// </summary>
	private ModificatorList modificators;

	/// <summary>
	/// Default air stacking limit that RegionAirStackingLimit uses when a region gives no limit of
	/// its own; defaults to 5 and can be set by "maxAirStacking".
	/// </summary>
	private int maxAirStackingPerRegion;

	/// <summary>
	/// Shares the "tensionIndexIcon" key with iconTension.
	/// </summary>
	public string tensionIndexIcon;

	/// <summary>
	/// toDictionary writes it only when it is nonzero.
	/// </summary>
	public int tensionIndex;

	public string tensionIndexName;

	/// <summary>
	/// Side ids in play order; index 0 is the beginning side, and the play-order helpers wrap
	/// around its ends.
	/// </summary>
	public List<Guid> sideOrder;

#region game options

	/// <summary>
	/// Backing fields; read _lastTurn through lastTurn so that SetLastTurn modifiers apply.
	/// </summary>
	private int _currentTurn;
	private int _lastTurn;

	/// <summary>
	/// Stacking limits default to 0 and are read from "stacking1SLeader", "stacking2SLeader",
	/// "stacking3SLeader" and "stackingMonarch".
	/// </summary>
	public int stackingLimit1StarLeader;

	public int stackingLimit2StarLeader;

	public int stackingLimit3StarLeader;

	public int stackingLimitMonarch;

	/// <summary>
	/// Round-trips through "exportDate".
	/// </summary>
	private string exportDate;

#endregion

#region victory conditions

	/// <summary>
	/// Master list that every victory condition lookup uses; it is null until the first condition
	/// is added, and addVictoryCondition keeps it free of duplicates.
	/// </summary>
	protected List<VictoryCondition> pVictoryConditions;

#endregion // victory conditions

#region algorithmic random

	/// <summary>
	/// Both seeds are saved and loaded by key; initialRandomSeed gets a fresh random value for each
	/// constructed model until a load replaces it.
	/// </summary>
	public int currentRandomSeed;

	public int initialRandomSeed;

#endregion // algorithmic random

#region Game year and turn mapping

	/// <summary>
	/// Maps a year to an era; toDictionary writes it under a top-level "eraYears" key next to
	/// "scenario" rather than inside it.
	/// </summary>
	protected Dictionary<uint,ScenarioEraType> pEraYears;

#endregion // Game year and turn mapping

	/// <summary>
	/// Loaded from the "restrictBoardTo" key and null by default.
	/// </summary>
	public string boardArea;

	/// <summary>
	/// Loaded from the "mapVariant" key.
	/// </summary>
	public int initialMapVariant;

	/// <summary>
	/// Sets the default for each field; fromDictionary passes the current values as fallbacks, so
	/// these defaults remain wherever a loaded dictionary lacks a key.
	/// </summary>
	public ScenarioModel(string name) {
		allowExtraCardsAfterPurchase = true;
		ambientAirBattleSounds = null;
		ambientLandBattleSounds = null;
		ambientNavalBattleSounds = null;
		ambientSiegeBattleSounds = null;
		backgroundMap = string.Empty;
		beginPlayTime = DateTime.Now;
		boardArea = null;
		currentDate = new HistoricalDate();
		currentRandomSeed = this.initialRandomSeed;
		// A provisional value; fromDictionary replaces it with firstTurn for a new game or with
		// the saved turn count.
		currentTurn = SharedData.defaultFirstTurn;
		endDate = new HistoricalDate();
		hideTreasury = false;
		iconTransportFullUnit = PathGameData.DefaultIconTransportFullUnit;
		iconTransportHalfUnit = PathGameData.DefaultIconTransportHalfUnit;
		inGameTime = DateTime.Now;
		initialMapVariant = 0;
		initialRandomSeed = SystemUtil.randomRange(int.MinValue, int.MaxValue-1);
		initialTensionIndex = 0;
		isStoreStub = false;
		// The last turn used when the data gives none and no SetLastTurn modifier is active.
		_lastTurn = SharedData.defaultTurnCountMax;
		loadingScreen = string.Empty;
		longDescription = string.Empty;
		loosingConditions = null;
		mapHeight = 3200;
		mapWidth = 6000;
		match = new GameMatch();
		maxAirStackingPerRegion = 5;
		multiscenario = false;
		this.name = name;
		normalCardDrawnPerTurn = 1;
		outcomeType = GameOutcomeType.None;
		sRule_accumulateReplacements = false;
		sRule_blockadeStopsSupply = true;
		sRule_disableStrategicBombing = false;
		sRule_fortressesKeepRegions = false;
		sRule_fortressAssaults = false;
		sRule_sidesKeepEmptyRegions = false;
		sRule_ignoreBattleVP = false;
		sRule_ignoreLeaderMoraleDiff = false;
		sRule_noLeaderLossPhase = false;
		sRule_retreatPriorToFortress = false;
		sRule_siegeNeedsBlockade = false;
		saveSystemVersion = SharedData.saveSystemVersion;
		shortDescription = string.Empty;
		sideOrder = new List<Guid>();
		stackingLimit1StarLeader = 0;
		stackingLimit2StarLeader = 0;
		stackingLimit3StarLeader = 0;
		stackingLimitMonarch = 0;
		startDate = new HistoricalDate();
		tensionIndex = initialTensionIndex;
		tensionIndexName = string.Empty;
		turnTimeUnit = DateType.Year;
		turnTimeUnitNumber = 1;
		tutorial = false;
		usesTensionIndex = false;
		versionNumber = 1;
		winningConditions = null;
	}

	/// <summary>
	/// Builds a minimal model for a store listing: all the defaults from the main constructor, plus
	/// a fresh start date with only its year set.
	/// </summary>
	public ScenarioModel(string name, bool storeStub, int year) : this(name) {
		isStoreStub = storeStub;
		startDate = new HistoricalDate();
		startDate.setYear(year);
	}

#region methods

	/// <summary>
	/// Advances the turn by one and moves currentDate forward by turnTimeUnitNumber units; with
	/// Month and 3, each call adds three months. The ++ reads through the capped getter, so in an
	/// email match past lastTurn 20 the stored value goes from 21 to 20+1 and stays 21.
	/// </summary>
	public void nextTurn() {
		currentTurn++;
		if (turnTimeUnit == DateType.Year) currentDate.addYear(turnTimeUnitNumber);
		else if (turnTimeUnit == DateType.Month) currentDate.addMonth(turnTimeUnitNumber);
		else if (turnTimeUnit == DateType.Day) currentDate.addDay(turnTimeUnitNumber);
		else if (turnTimeUnit == DateType.Hour) currentDate.addHour(turnTimeUnitNumber);
		else if (turnTimeUnit == DateType.Minute) currentDate.addMinute(turnTimeUnitNumber);
		else if (turnTimeUnit == DateType.Second) currentDate.addSecond(turnTimeUnitNumber);
		else if (turnTimeUnit == DateType.Millenium) currentDate.addMillenium(turnTimeUnitNumber);
		else if (turnTimeUnit == DateType.Century) currentDate.addCentury(turnTimeUnitNumber);
		else if (turnTimeUnit == DateType.Week) currentDate.addWeek(turnTimeUnitNumber);
		else if (turnTimeUnit == DateType.HalfDay) currentDate.addHalfDay(turnTimeUnitNumber);
	}

	/// <summary>
	/// False for a null or empty order or a null side; otherwise true only when the side's id is
	/// first in sideOrder.
	/// </summary>
	public bool isBeginSide(NationSide side) {
		return this.sideOrder != null && this.sideOrder.Count != 0 && side != null && this.sideOrder[0] == side.id;
	}

	/// <summary>
	/// A null region gets the scenario default. A negative region limit also falls back to that
	/// default, and an airport can raise the limit. With a default of 5 and a region limit of -1,
	/// an airport with MaxStackingAir 8 gives 8, one with 3 keeps 5, and one with -1 gives
	/// Int32.MaxValue.
	/// </summary>
	public int RegionAirStackingLimit(Region r) {
		if (r == null) return maxAirStackingPerRegion;
		int lim = r.GetAirStackingLimit;
		int res = (lim < 0) ? maxAirStackingPerRegion : lim;
		// Structure
		var s = r.structure;
		// The airport limit only raises the result and never lowers it; a negative airport limit
		// means no cap.
		if (s != null && s.IsAirport) {
			if (r.structure.MaxStackingAir > res) {
				res = r.structure.MaxStackingAir;
			} else if (r.structure.MaxStackingAir < 0) {
				res = Int32.MaxValue;
			}
		}
		return res;
	}

#region victory conditions handling

	/// <summary>
	/// Ignores null and any condition that the list already Contains, so adding the same condition
	/// twice keeps one entry; the list is created on the first add.
	/// </summary>
	public void addVictoryCondition(VictoryCondition victoryCondition) {
		if (victoryCondition == null) return;
		if (this.pVictoryConditions == null) {
			this.pVictoryConditions = new List<VictoryCondition>(); 
		} else {
			if (this.pVictoryConditions.Contains(victoryCondition)) return;
		}
		this.pVictoryConditions.Add(victoryCondition);
	}

	/// <summary>
	/// Returns false when the list was never created or the condition is not in it.
	/// </summary>
	public bool removeVictoryCondition(VictoryCondition victoryCondition) {
		if (this.pVictoryConditions == null) return false;
		return this.pVictoryConditions.Remove(victoryCondition);
	}

	/// <summary>
	/// Returns null when the list was never created but an empty array once it exists and is empty;
	/// victoryConditionCount reports 0 in both cases.
	/// </summary>
	public VictoryCondition[] victoryConditionsArray() {
		if (pVictoryConditions == null) return null;
		return pVictoryConditions.ToArray();
	}

	public int victoryConditionCount {
		get {
			if (pVictoryConditions == null) return 0;
			return pVictoryConditions.Count;
		}
	}

	/// <summary>
	/// Always returns a new list, which is empty rather than null when nothing matches;
	/// addDefaultVictoryConditions relies on its Count.
	/// </summary>
	public List<VictoryCondition> victoryConditions(VictoryConditionType type) {
		List<VictoryCondition> r = new List<VictoryCondition>();
		if (this.pVictoryConditions != null) {
			for (int i=0; i < this.pVictoryConditions.Count; i++) {
				if (this.pVictoryConditions[i].type == type) r.Add(this.pVictoryConditions[i]);
			}
		}
		return r;
	}

	/// <summary>
	/// Looks up by id in the master list only, so a condition is found only after it has been added
	/// there.
	/// </summary>
	public VictoryCondition victoryCondition(Guid id) {
		return Util.getCoreModelFromList<VictoryCondition>(id, pVictoryConditions);
	}
#endregion // victory condition handling

	/// <summary>
	/// Returns the zero-based turn position, or -1 for a null side or an id that is not in
	/// sideOrder.
	/// </summary>
	public int playOrder(NationSide side) {
		if (side == null) return -1;
		return (this.sideOrder.IndexOf(side.id));
	}

	/// <summary>
	/// Moves a side to a new slot. The bound is checked against the count before removal, so with
	/// [A,B,C] moving A to 2 gives [B,C,A]. A side not yet listed is inserted: D at 1 gives
	/// [A,D,B,C].
	/// </summary>
	public void playOrderChange(NationSide side, int order) {
		if (side == null) return;
		if (order > this.sideOrder.Count - 1 || order < 0) return;
		this.sideOrder.Remove(side.id);
		this.sideOrder.Insert(order, side.id);
	}

	/// <summary>
	/// Returns Guid.Empty for an empty list or an index out of range instead of throwing.
	/// </summary>
	public Guid sideInPlayOrder(int index) {
		if (ListUtil.isNullOrEmpty(this.sideOrder) || index < 0 || index >= this.sideOrder.Count) return Guid.Empty;
		return (this.sideOrder[index]);
	}

	/// <summary>
	/// Wraps from the last side back to the first: with [A,B,C], after C comes A. Returns
	/// Guid.Empty when the side is missing.
	/// </summary>
	public Guid nextPlayingSide(NationSide side) {
		if (this.sideOrder == null || side == null || !this.sideOrder.Contains(side.id)) return Guid.Empty;
		int i = this.sideOrder.IndexOf(side.id);
		if (i == this.sideOrder.Count - 1) i = 0;
		else i = i+1;
		return this.sideOrder[i];
	}

	/// <summary>
	/// Wraps the other way: with [A,B,C], before A comes C.
	/// </summary>
	public Guid previousPlayingSide(NationSide side) {
		if (this.sideOrder == null || side == null || !this.sideOrder.Contains(side.id)) return Guid.Empty;
		int i = this.sideOrder.IndexOf(side.id);
		if (i == 0) i = this.sideOrder.Count - 1;
		else i = i-1;
		return this.sideOrder[i];
	}

	public Guid firstPlayingSide() {
		if (ListUtil.isNullOrEmpty(this.sideOrder)) return Guid.Empty;
		return this.sideOrder[0];
	}

	public Guid lastPlayingSide() {
		if (ListUtil.isNullOrEmpty(this.sideOrder)) return Guid.Empty;
		return this.sideOrder[this.sideOrder.Count - 1];
	}

	/// <summary>
	/// These path helpers pass this model to PathGameData, which builds the full name; log calls
	/// each one with an empty image name.
	/// </summary>
	public string pathToCardsGraphx(string imageName) {
		return PathGameData.FullnameToCardsGraphics(this, imageName);
	}

	public string pathToEventsGraphx(string imageName) {
		return PathGameData.FullnameToEventsGraphics(this, imageName);
	}

	public string pathToLocalization() {
		return PathGameData.PathToScenarioLocalization(this);
	}

	public string pathToNationsGraphx(string imageName) {
		return PathGameData.FullnameToNationsGraphics(this, imageName);
	}

	public string pathToRegionsGraphx(string imageName) {
		return PathGameData.FullnameToRegionsGraphics(this, imageName);
	}

	public string pathToScenarioGraphx(string imageName) {
		return PathGameData.FullnameToScenarioGraphics(this, imageName);
	}

	public string pathToStructuresGraphx(string imageName) {
		return PathGameData.FullnameToStructuresGraphics(this, imageName);
	}

	public string pathToTerrainsGraphx(string imageName) {
		return PathGameData.FullnameToTerrainGraphics(this, imageName);
	}

	public string pathToUnitsGraphx(string imageName) {
		return PathGameData.FullnameToUnitsGraphics(this, imageName);
	}

	public string pathToScenarioDescription(SystemLanguage language) {
		return PathGameData.FullNameToScenarioDescFile(this, language);
	}

	/// <summary>
	/// Joins baseDirPath with the fixed AI file name, so baseDirPath must be set before this is
	/// read.
	/// </summary>
	public string fullPathScenarioAIFile {
		get => SystemUtil.combinePath(baseDirPath, PathGameData.ScenarioAIFilename);
	}

#endregion // methods

	/// <summary>
	/// Returns {"scenario": state, "eraYears": map}. The state holds mostly runtime values: turn,
	/// current date, seeds, victory conditions and their winning and losing ids, play time, and a
	/// set of SharedData settings. Icons, rule flags, map size and start and end dates are not
	/// written.
	/// </summary>
	public override Dictionary<string, object> toDictionary() {
		Dictionary<string, object> d = new Dictionary<string, object>();
		// "bonus" is written only when at least one modifier exists, and fromDictionary merges it
		// back into the list.
		if(modificators != null && modificators.count > 0) d["bonus"] = modificators.toDictionary();
		d["multi"] = multiscenario;
		d["name"] = name;
		d["versionNumber"] = versionNumber;
		d["exportDate"] = exportDate;
		d["saveVersion"] = SharedData.saveSystemVersion;
		// Written for diagnostics; fromDictionary does not read "build" or "steamBeta".
		d["build"] = string.Format("{0}; {1}; {2}", BuildInfo.hash, BuildInfo.date, BuildInfo.dateVers);
		// Records the Steam beta branch name only when Steam is up, with a fixed text for the
		// default branch.
		if (SteamWrapper.IsSteamInitialized) {
			if (Steamworks.SteamApps.GetCurrentBetaName(out string result, 50)) {
				d["steamBeta"] = result;
			}
			else {
				d["steamBeta"] = "none (default branch)";
			}
		}
		d["match"] = match.toDictionary();
		d["currentDate"] = currentDate.toDictionary();
		// The raw backing field, so an email match past lastTurn saves the real count rather than
		// the capped one.
		d["turnCount"] = _currentTurn;
		// Adds this session to the stored play time: 01:00:00 stored plus 30 minutes since
		// beginPlayTime saves "01:30:00".
		d["playedTime"] = playedTime.Add(DateTime.Now.Subtract(beginPlayTime)).ToString();
		d["lastDatePlayed"] = lastDatePlayed.ToString(CultureInfo.CreateSpecificCulture("en-US"));
		d["normalCardDrawAmount"] = normalCardDrawnPerTurn;
		d["allowExtraCardsAfterPurchase"] = allowExtraCardsAfterPurchase;
		d["outcomeType"] = outcomeType;
		d["currentRandomSeed"] = currentRandomSeed;
		d["initialRandomSeed"] = initialRandomSeed;

		// Losing and winning conditions are saved as ids only; fromDictionary resolves them
		// against the saved "victoryConditions" list.
		if (!ListUtil.isNullOrEmpty(loosingConditions)) {
			List<Guid> ids = new List<Guid>();
			for (int i=0; i < loosingConditions.Count; i++) {
				ids.Add(loosingConditions[i].id);
			}
			d["loosingVCs"] = ids;
		}

		if (!ListUtil.isNullOrEmpty(winningConditions)) {
			List<Guid> ids = new List<Guid>();
			for (int i=0; i < winningConditions.Count; i++) {
				ids.Add(winningConditions[i].id);
			}
			d["winningVCs"] = ids;
		}

		if (!ListUtil.isNullOrEmpty(this.pVictoryConditions)) {
			List<Dictionary<string,object>> conds = new List<Dictionary<string, object>>();
			for (int i=0; i < this.pVictoryConditions.Count; i++) {
				conds.Add(this.pVictoryConditions[i].toDictionary());
			}
			d["victoryConditions"] = conds;
		}

		// fromDictionary reads back soundVolume through zoomMouseSensibility, but the sea frontier
		// and AI values written here are not read by it.
		d["soundVolume"] = SharedData.sfxVolume;
		d["maxSoundVolume"] = SharedData.maxSoundVolume;
		d["nbPlayers"] = SharedData.nbPlayers;
		d["playingTurnDuration"] = SharedData.playingTurnDuration;
		d["turnBetweenAutoSave"] = SharedData.turnBetweenAutoSave;
		d["turnBetweenStatSave"] = SharedData.turnBetweenStatSave;
		d["zoomMouseSensibility"] = SharedData.zoomMouseSensibility;
		d["inverseMapZoom"] = SharedData.inverseMapZoom;
		d["seaFrontierEnabled"] = SharedData.seaFrontierEnabled;
		d["aiProvisionCenterGarrisonMultiplier"] = SharedData.aiProvisionCenterGarrisonMultiplier;
		d["aiPresenceCountSameTheater"] = SharedData.aiPresenceCountSameTheater;
		d["aiPresenceCountPredilectionTheaterPeace"] = SharedData.aiPresenceCountPredilectionTheaterPeace;
		d["aiPresenceCountPredilectionTheaterWar"] = SharedData.aiPresenceCountPredilectionTheaterWar;
		d["aiPresenceCountAboveAvgGarrison"] = SharedData.aiPresenceCountAboveAvgGarrison;
		d["aiGarrisonSpyThreshold"] = SharedData.aiGarrisonSpyThreshold;
		d["aiFortifiedDefBasedAttackMultiplier"] = SharedData.aiFortifiedDefBasedAttackMultiplier;
		d["aiDefBasedAttackMultiplier"] = SharedData.aiDefBasedAttackMultiplier;

		// d goes into r by reference, so the tensionIndex added below still ends up under
		// "scenario".
		var r = new Dictionary<string, object>();
		r["scenario"] = d;
		if (pEraYears != null) {
			var ds = new Dictionary<string,object>(pEraYears.Count);
			foreach (var pair in pEraYears) {
				ds[pair.Key.ToString()] = pair.Value.ToString();
			}
			r["eraYears"] = ds;
		}
		// A tension index of 0 is omitted, so on load the value falls back to initialTensionIndex.
		if (tensionIndex != 0) d["tensionIndex"] = tensionIndex;
		return r;
	}

	/// <summary>
	/// Every read passes the current value as its default, so missing keys keep what the model
	/// already holds. fromSave changes how lastTurn, currentTurn and loadingScreen load and is
	/// passed on to the match and victory conditions. Returns false only for a null dictionary.
	/// </summary>
	public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
		if (parser == null) return false;
		base.fromDictionary(parser, fromSave);

		// Merges into any existing modifier list rather than replacing it.
		if (parser.ContainsKey("bonus")) {
			if(modificators == null) modificators = new ModificatorList();
			modificators.fromDictionary(parser["bonus"] as Dictionary<string, object>);
		}

		this.multiscenario = ParserUtil.GetBoolean(parser, "multi", this.multiscenario);
		// Fills the existing match in place; without the key the match is unchanged.
		if (parser.ContainsKey("match")) this.match.fromDictionary(parser["match"] as Dictionary<string, object>, fromSave);
		this.boardArea = ParserUtil.GetString(parser, "restrictBoardTo", this.boardArea);
		this.diceSides = ParserUtil.GetInt32(parser, "diceSides", this.diceSides);
		this.mapWidth = ParserUtil.GetFloat(parser, "mapW", this.mapWidth);
		this.mapHeight = ParserUtil.GetFloat(parser, "mapH", this.mapHeight);
		this.maxAirStackingPerRegion = ParserUtil.GetInt32(parser, "maxAirStacking", this.maxAirStackingPerRegion);
		this.firstTurn = ParserUtil.GetInt32(parser, "firstTurn", this.firstTurn);
		// Note: Do not load lastTurn from savegames
		this._lastTurn = fromSave ? GM.sc[name]?._lastTurn ?? _lastTurn : ParserUtil.GetInt32(parser, "lastTurn", _lastTurn);
		// A new game starts at firstTurn; a save restores its stored "turnCount".
		this.currentTurn = fromSave ? ParserUtil.GetInt32(parser, "turnCount", this.currentTurn) : firstTurn;
		// An unknown unit string falls back to the current unit.
		this.turnTimeUnit = EnumTypes.str2EnumType<DateType>(ParserUtil.GetString(parser, "turnTimeUnit", this.turnTimeUnit.ToString()), this.turnTimeUnit);
		this.turnTimeUnitNumber = ParserUtil.GetInt32(parser, "turnTimeUnitNumber", this.turnTimeUnitNumber);
		if (turnTimeUnitNumber == 0) turnTimeUnitNumber = 1; // secure against 0 value in json (gets compared and exception when parsing dates)
		this.currentRandomSeed = ParserUtil.GetInt32(parser, "currentRandomSeed", this.currentRandomSeed);				// random seed
		this.initialRandomSeed = ParserUtil.GetInt32(parser, "initialRandomSeed", this.initialRandomSeed);
		this.stackingLimit1StarLeader = ParserUtil.GetInt32(parser, "stacking1SLeader", this.stackingLimit1StarLeader);
		this.stackingLimit2StarLeader = ParserUtil.GetInt32(parser, "stacking2SLeader", this.stackingLimit2StarLeader);
		this.stackingLimit3StarLeader = ParserUtil.GetInt32(parser, "stacking3SLeader", this.stackingLimit3StarLeader);
		this.stackingLimitMonarch = ParserUtil.GetInt32(parser, "stackingMonarch", this.stackingLimitMonarch);
		this.initialMapVariant = ParserUtil.GetInt32(parser, "mapVariant", this.initialMapVariant);
		this.hideTreasury = ParserUtil.GetBoolean(parser, "hideTreasury", this.hideTreasury);
		this.sRule_accumulateReplacements = ParserUtil.GetBoolean(parser, "accumulateReplacements", this.sRule_accumulateReplacements);
		this.sRule_blockadeStopsSupply = ParserUtil.GetBoolean(parser, "activateBlocusRule", this.sRule_blockadeStopsSupply);
		this.sRule_disableStrategicBombing = ParserUtil.GetBoolean(parser, "disableStrategicBombing", this.sRule_disableStrategicBombing);
		this.sRule_fortressesKeepRegions = ParserUtil.GetBoolean(parser, "strongFortresses", this.sRule_fortressesKeepRegions);
		this.sRule_fortressAssaults = ParserUtil.GetBoolean(parser, "fortressAssaults", this.sRule_fortressAssaults);
		this.sRule_sidesKeepEmptyRegions = ParserUtil.GetBoolean(parser, "strongRegions", this.sRule_sidesKeepEmptyRegions);
		this.sRule_ignoreBattleVP = ParserUtil.GetBoolean(parser, "ignoreBattleVP", this.sRule_ignoreBattleVP);
		this.sRule_ignoreLeaderMoraleDiff = ParserUtil.GetBoolean(parser, "ignoreLeaderMoraleDiff", this.sRule_ignoreLeaderMoraleDiff);
		this.sRule_noLeaderLossPhase = ParserUtil.GetBoolean(parser, "noLeaderLossPhase", this.sRule_noLeaderLossPhase);
		this.sRule_retreatPriorToFortress = ParserUtil.GetBoolean(parser, "retreatPriorToFortress", this.sRule_retreatPriorToFortress);
		this.sRule_siegeNeedsBlockade = ParserUtil.GetBoolean(parser, "siegeNeedsBlocus", this.sRule_siegeNeedsBlockade);
		DateTime d1;
		// When the key is missing, the fallback is the current time formatted in the current
		// culture; if that text or the stored one does not parse as en-US, lastDatePlayed keeps
		// its previous value.
		if (DateTime.TryParse(ParserUtil.GetString(parser, "lastDatePlayed", DateTime.Now.ToString()), CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out d1)) {
			this.lastDatePlayed = d1;
		}
		// TimeSpan.Parse throws on text it cannot read, and the exception leaves this method.
		this.playedTime = TimeSpan.Parse(ParserUtil.GetString(parser, "playedTime", TimeSpan.Zero.ToString()));
		this.name = ParserUtil.GetString(parser, "name", this.name);
		this.backgroundMap = ParserUtil.GetString(parser, "backgroundMap", this.backgroundMap);
		// The loading screen comes only from scenario data; saves do not change it.
		if (!fromSave) this.loadingScreen = ParserUtil.GetString(parser, "loadingScreen", this.loadingScreen);
		if (parser.ContainsKey("startDate")) this.startDate.fromDictionary(parser["startDate"] as Dictionary<string, object>);
		// When no current date is stored, the start date is copied through a dictionary round-trip
		// into a new instance, so nextTurn advancing currentDate never moves startDate.
		if (parser.ContainsKey("currentDate")) this.currentDate.fromDictionary(parser["currentDate"] as Dictionary<string, object>);
		else {
			this.currentDate = new HistoricalDate();
			this.currentDate.fromDictionary(this.startDate.toDictionary());
		}
		if (parser.ContainsKey("endDate")) this.endDate.fromDictionary(parser["endDate"] as Dictionary<string, object>);
		this.longDescription = ParserUtil.GetString(parser, "longDescription", this.longDescription);
		this.shortDescription = ParserUtil.GetString(parser, "shortDescription", this.shortDescription);
		this.imageNoLeader = ParserUtil.GetString(parser, "noLeaderSprite", this.imageNoLeader);
		// Entries are appended without clearing or de-duplicating, and each must be a valid Guid
		// string, since the Guid constructor throws otherwise.
		if (parser.ContainsKey("sideOrder")) {
			List<object> ss = parser["sideOrder"] as List<object>;
			for (int i=0, m=ss.Count; i < m; i++) this.sideOrder.Add(new Guid(ss[i].ToString()));
		}
		// Replaces the whole era map. Keys that do not parse as uint are skipped by the catch, and
		// unknown era names become None.
		if(parser.ContainsKey("eraYears")) {
			Dictionary<string,object> eraYearDs = parser["eraYears"] as Dictionary<string,object>;
			pEraYears = new Dictionary<uint, ScenarioEraType>(eraYearDs.Count);
			foreach (var era in eraYearDs) {
				try {
					pEraYears[uint.Parse(era.Key)] = EnumTypes.str2EnumType<ScenarioEraType>(era.Value.ToString(), ScenarioEraType.None);
				} catch { } // swallow silently
			}
		}
		this.iconTension = ParserUtil.GetString(parser, "tensionIndexIcon", this.iconTension);
		this.iconCombatUnitAiming = ParserUtil.GetString(parser, "iconCombatUnitAiming", this.iconCombatUnitAiming);
		this.iconCombatUnitHit = ParserUtil.GetString(parser, "iconCombatUnitHit", this.iconCombatUnitHit);
		this.iconDisbandingUnit = ParserUtil.GetString(parser, "iconDisbandingUnit", this.iconDisbandingUnit);
		this.iconDeadUnit = ParserUtil.GetString(parser, "iconDeadUnit", this.iconDeadUnit);
		this.iconRoutedUnit = ParserUtil.GetString(parser, "iconRoutedUnit", this.iconRoutedUnit);
		this.iconLifePointUnit = ParserUtil.GetString(parser, "iconLifePointUnit", this.iconLifePointUnit);
		this.iconLandCombatUnit = ParserUtil.GetString(parser, "iconLandCombatUnit", this.iconLandCombatUnit);
		this.iconNavalCombatUnit = ParserUtil.GetString(parser, "iconWaterCombatUnit", this.iconNavalCombatUnit);
		this.iconAirCombatUnit = ParserUtil.GetString(parser, "iconAirCombatUnit", this.iconAirCombatUnit);
		this.iconReplacement = ParserUtil.GetString(parser, "iconReplacement", this.iconReplacement);
		this.iconSupportCombatUnit = ParserUtil.GetString(parser, "iconSupportCombatUnit", this.iconSupportCombatUnit);
		this.iconLoad = ParserUtil.GetString(parser, "iconLoad", this.iconLoad);
		this.iconTransportUnit = ParserUtil.GetString(parser, "iconTransportUnit", this.iconTransportUnit);
		this.iconTransportFullUnit = ParserUtil.GetString(parser, "iconTransportFullUnit", this.iconTransportFullUnit);
		this.iconTransportHalfUnit = ParserUtil.GetString(parser, "iconTransportHalfUnit", this.iconTransportHalfUnit);
		this.iconSiege = ParserUtil.GetString(parser, "iconSiege", this.iconSiege);
		this.iconSupplySource = ParserUtil.GetString(parser, "iconSupplySource", this.iconSupplySource);
		this.iconSupplySourceBlocked = ParserUtil.GetString(parser, "iconSupplySourceBlocked", this.iconSupplySourceBlocked);
		this.iconSupplyUI = ParserUtil.GetString(parser, "iconSupplyUI", this.iconSupplyUI);
		this.iconUnsuppliedUnit = ParserUtil.GetString(parser, "iconUnsuppliedUnit", this.iconUnsuppliedUnit);
		this.iconLooting = ParserUtil.GetString(parser, "iconLooting", this.iconLooting);
		this.iconVP = ParserUtil.GetString(parser, "iconVP", this.iconVP);
		this.iconCards = ParserUtil.GetString(parser, "iconCards", this.iconCards);
		this.iconEvents = ParserUtil.GetString(parser, "iconEvents", this.iconEvents);
		this.iconMinorRiver = ParserUtil.GetString(parser, "iconMinorRiver", this.iconMinorRiver);
		this.iconMajorRiver = ParserUtil.GetString(parser, "iconMajorRiver", this.iconMajorRiver);
		this.iconStraits = ParserUtil.GetString(parser, "iconStraits", this.iconStraits);
		this.iconMountainPass = ParserUtil.GetString(parser, "iconMountainPass", this.iconMountainPass);
		this.iconMountainCrest = ParserUtil.GetString(parser, "iconMountainCrest", this.iconMountainCrest);
		this.iconLake = ParserUtil.GetString(parser, "iconLake", this.iconLake);
		this.imageBattle = ParserUtil.GetString(parser, "imageBattle", this.imageBattle);
		this.imageNavalBattle = ParserUtil.GetString(parser, "imageNavalBattle", this.imageNavalBattle);
		this.imageBackCommonUnitStack = ParserUtil.GetString(parser, "imageBackCommonUnitStack", imageBackCommonUnitStack);
		this.imageUnitStep = ParserUtil.GetString(parser, "imageUnitStep", this.imageUnitStep);
		this.iconMinorBridge = ParserUtil.GetString(parser, "iconMinorBridge", this.iconMinorBridge);
		this.iconMajorBridge = ParserUtil.GetString(parser, "iconMajorBridge", this.iconMajorBridge);
		this.iconPossibleBattle = ParserUtil.GetString(parser, "iconPossibleBattle", this.iconPossibleBattle);
		this.iconBeach = ParserUtil.GetString(parser, "iconBeach", this.iconBeach);
		this.iconBombed = ParserUtil.GetString(parser, "iconBombed", this.iconBombed);
		this.iconRoad = ParserUtil.GetString(parser, "iconRoad", this.iconRoad);
		this.iconTrench = ParserUtil.GetString(parser, "iconTrench", this.iconTrench);
		this.iconUnitProduction = ParserUtil.GetString(parser, "iconUnitProduction", this.iconUnitProduction);
		this.iconRailRoad = ParserUtil.GetString(parser, "iconRailRoad", this.iconRailRoad);
		this.iconUnitWeakened = ParserUtil.GetString(parser, "damagedUnitSprite", this.iconUnitWeakened);
		// Same key as iconTension a few lines above, so both fields end up equal when it is
		// present.
		this.tensionIndexIcon = ParserUtil.GetString(parser, "tensionIndexIcon", this.tensionIndexIcon);
		this.iconStructurePort = ParserUtil.GetString(parser, "portIcon", this.iconStructurePort);
		this.iconStructureAirport = ParserUtil.GetString(parser, "airPortIcon", this.iconStructureAirport);
		this.iconStructureBlockade = ParserUtil.GetString(parser, "blockadeIcon", this.iconStructureBlockade);
		this.iconStructureSiege = ParserUtil.GetString(parser, "siegeIcon", this.iconStructureSiege);
		this.iconStructureFortified = ParserUtil.GetString(parser, "fortifiedIcon", this.iconStructureFortified);
		this.iconStructureTradingPost = ParserUtil.GetString(parser, "tradingPostIcon", this.iconStructureTradingPost);
		this.iconExaminableStack = ParserUtil.GetString(parser, "iconExaminableStack", this.iconExaminableStack);
		this.iconLockedStack = ParserUtil.GetString(parser, "iconLockedStack", this.iconLockedStack);
		this.mainMenuTheme = ParserUtil.GetString(parser, "mainMenuTheme", this.mainMenuTheme);
		// Each ambience list keeps its previous value, which can be null, when its key is absent.
		this.ambientLandBattleSounds = ParserUtil.GetStringList(parser, "landBattleAmbiences", this.ambientLandBattleSounds);
		this.ambientNavalBattleSounds = ParserUtil.GetStringList(parser, "navalBattleAmbiences", this.ambientNavalBattleSounds);
		this.ambientAirBattleSounds = ParserUtil.GetStringList(parser, "aerialBattleAmbiences", this.ambientAirBattleSounds);
		this.ambientSiegeBattleSounds = ParserUtil.GetStringList(parser, "siegeAmbiences", this.ambientSiegeBattleSounds);
		this.localMusicAddedToDefault = ParserUtil.GetBoolean(parser, "localMusicAddedToDefault", this.localMusicAddedToDefault);
		// These write process-wide SharedData settings, so loading a scenario or a save changes
		// them for the whole game, not only for this model.
		SharedData.sfxVolume = ParserUtil.GetInt32(parser, "soundVolume", SharedData.sfxVolume);
		SharedData.maxSoundVolume = ParserUtil.GetInt32(parser, "maxSoundVolume", SharedData.maxSoundVolume);
		SharedData.nbPlayers = ParserUtil.GetInt32(parser, "nbPlayers", SharedData.nbPlayers);
		SharedData.defaultWinningScore = ParserUtil.GetInt32(parser, "winningScore", SharedData.defaultWinningScore);
		SharedData.playingTurnDuration = ParserUtil.GetInt32(parser, "playingTurnDuration", SharedData.playingTurnDuration);
		SharedData.turnBetweenAutoSave = ParserUtil.GetInt32(parser, "turnBetweenAutoSave", SharedData.turnBetweenAutoSave);
		SharedData.turnBetweenStatSave = ParserUtil.GetInt32(parser, "turnBetweenStatSave", SharedData.turnBetweenStatSave);
		SharedData.inverseMapZoom = ParserUtil.GetBoolean(parser, "inverseMapZoom", SharedData.inverseMapZoom);
		SharedData.zoomMouseSensibility = ParserUtil.GetFloat(parser, "zoomMouseSensibility", SharedData.zoomMouseSensibility);
		SharedData.zoomKeySensibility = ParserUtil.GetFloat(parser, "zoomKeySensibility", SharedData.zoomKeySensibility);
		this.usesTensionIndex = ParserUtil.GetBoolean(parser, "usesTensionIndex", this.usesTensionIndex);
		this.tutorial = ParserUtil.GetBoolean(parser, "tutorial", this.tutorial);
		// The tension index is reset to the initial value and then replaced by a stored
		// "tensionIndex". With an initial value of 5 and a saved index of 0, the key was omitted
		// at save time and the index loads as 5.
		this.initialTensionIndex = ParserUtil.GetInt32(parser, "initialTensionIndex", this.initialTensionIndex);
		this.tensionIndex = this.initialTensionIndex;
		this.tensionIndex = ParserUtil.GetInt32(parser, "tensionIndex", this.tensionIndex);
		this.tensionIndexName = ParserUtil.GetString(parser, "tensionIndexName", this.tensionIndexName);
		this.normalCardDrawnPerTurn = ParserUtil.GetInt32(parser, "normalCardDrawAmount", this.normalCardDrawnPerTurn);
		this.allowExtraCardsAfterPurchase = ParserUtil.GetBoolean(parser, "allowExtraCardsAfterPurchase", this.allowExtraCardsAfterPurchase);
		this.versionNumber = ParserUtil.GetInt32(parser, "versionNumber", this.versionNumber);
		this.exportDate = ParserUtil.GetString(parser, "exportDate", this.exportDate);
		this.saveSystemVersion = ParserUtil.GetString(parser, "saveVersion", saveSystemVersion);

		// When the model already has conditions, entries are merged by id: a matching condition is
		// updated in place and any other entry is built and added. When it has none, every entry
		// is built new. In both cases a type with a null mapping is skipped.
		List<object> vcList = ParserUtil.GetGeneric<List<object>>(parser, "victoryConditions", null);
		if (vcList != null) {
			if (pVictoryConditions != null && pVictoryConditions.Count > 0) { // non-override semantics need another compare flag
				for (int i=0; i < vcList.Count; i++) {
					Dictionary<string, object> d = vcList[i] as Dictionary<string, object>;
					if (d != null) {
						VictoryCondition vc = Util.getCoreModelFromList<VictoryCondition>(ParserUtil.GetGuid(d, "id"), pVictoryConditions);
						if (vc != null) {
							vc.fromDictionary(d, fromSave); // only if exists (no add, add always override)
						} else {
							VictoryConditionType type = EnumTypes.str2EnumType<VictoryConditionType>(ParserUtil.GetString(d, "type"), VictoryConditionType.None);
							// The type name chooses the concrete class through typeMapping, and
							// Activator builds it with its parameterless constructor.
							Type coreType = VictoryCondition.typeMapping[type];
							if (coreType == null) continue;
							vc = Activator.CreateInstance(coreType) as VictoryCondition;
							if (vc != null) {
								vc.fromDictionary(d, fromSave);
								this.addVictoryCondition(vc);
							}
						}
					}
				}
			} else {
				// The list is created here so the id lookups for winning and losing conditions
				// below have a list to search.
				if (pVictoryConditions == null) pVictoryConditions = new List<VictoryCondition>(); // security for save games
				for (int i=0; i < vcList.Count; i++) {
					Dictionary<string, object> d = vcList[i] as Dictionary<string, object>;
					if (d != null) {
						VictoryConditionType type = EnumTypes.str2EnumType<VictoryConditionType>(ParserUtil.GetString(d, "type"), VictoryConditionType.None);
						Type coreType = VictoryCondition.typeMapping[type];
						if (coreType == null) continue;
						VictoryCondition vc = Activator.CreateInstance(coreType) as VictoryCondition;
						if (vc != null) {
							vc.fromDictionary(d, fromSave);
							this.addVictoryCondition(vc);
						}
					}
				}
			}
		}

		// GetString is called with no fallback, so a missing key relies on str2EnumType falling
		// back to None.
		this.outcomeType = EnumTypes.str2EnumType<GameOutcomeType>(ParserUtil.GetString(parser, "outcomeType"), GameOutcomeType.None);
		// This must run after the victory conditions load because ids are resolved against
		// pVictoryConditions; ids with no match are dropped and the existing list is replaced.
		if (parser.ContainsKey("loosingVCs")) {
			List<Guid> ids = ParserUtil.GetGuidList(parser, "loosingVCs");
			if (ids != null) {
				loosingConditions = new List<VictoryCondition>();
				for (int i=0; i < ids.Count; i++) {
					VictoryCondition vc = Util.getCoreModelFromList<VictoryCondition>(ids[i], pVictoryConditions);
					if (vc != null) this.loosingConditions.Add(vc);
				}
			}
		}
		if (parser.ContainsKey("winningVCs")) {
			List<Guid> ids = ParserUtil.GetGuidList(parser, "winningVCs");
			if (ids != null) {
				winningConditions = new List<VictoryCondition>();
				for (int i=0; i < ids.Count; i++) {
					VictoryCondition vc = Util.getCoreModelFromList<VictoryCondition>(ids[i], pVictoryConditions);
					if (vc != null) this.winningConditions.Add(vc);
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Call this after loading. Victory conditions first re-link their own references, then the
	/// winning and losing entries are looked up again by id in the master list, the modifiers are
	/// re-linked, and finally missing default conditions are added. A null controller does nothing.
	/// </summary>
	public void updateIdModels(ScenarioController sc) {
		if (sc == null) return;
		if (this.pVictoryConditions != null) for (int i=0; i < this.pVictoryConditions.Count; i++) this.pVictoryConditions[i].updateIdModels(sc);
		if (this.loosingConditions != null) for (int i=0; i < this.loosingConditions.Count; i++) this.loosingConditions[i] = Util.getCoreModelFromList<VictoryCondition>(this.loosingConditions[i].id, this.pVictoryConditions);
		if (this.winningConditions != null) for (int i=0; i < this.winningConditions.Count; i++) this.winningConditions[i] = Util.getCoreModelFromList<VictoryCondition>(this.winningConditions[i].id, this.pVictoryConditions);
		modificators?.updateIdModels(sc);
		this.addDefaultVictoryConditions(sc);
	}

	/// <summary>
	/// Sets both dimensions at once; fromDictionary uses "mapW" and "mapH" instead.
	/// </summary>
	public void SetMapSize(float width, float height) {
		mapWidth = width; 
		mapHeight = height;
	}

	/// <summary>
	/// The type checks read this model's own list, but new conditions go to sc.Current. For each
	/// player that is not neutral and has a nation side, one GoalVP and one HighestVP condition are
	/// added, each only when none of that type exist. For example, three players with one neutral
	/// yield two of each.
	/// </summary>
	private void addDefaultVictoryConditions(ScenarioController sc) {
		if (sc == null) return;

		// Goal VP
		if (this.victoryConditions(VictoryConditionType.GoalVP).Count == 0) {
			for (int i=0; i < sc.Players.count; i++) {
				Player p = sc.Players[i];
				if (p != null && p.nationSide != null && !p.neutral) {
					var vc = new GoalVPVictoryCondition();
					vc.SetSide(p.nationSide);
					// The display name uses the side's winningScore at the moment the condition is
					// built.
					vc.name = string.Format("Player {0} reaches {1} VPs", p.DisplayName, p.nationSide.winningScore);
					vc.setEnabled(true);
					sc.Current.addVictoryCondition(vc);
				}
			}
		}

		// Max VP
		if (this.victoryConditions(VictoryConditionType.HighestVP).Count == 0) {
			for (int i=0; i < sc.Players.count; i++) {
				Player p = sc.Players[i];
				if (p != null && p.nationSide != null && !p.neutral) {
					var vc = new HighestVPVictoryCondition();
					vc.SetSide(p.nationSide);
					vc.name = string.Format("Player {0} has higher VP score", p.DisplayName);
					vc.setEnabled(true);
					sc.Current.addVictoryCondition(vc);
				}
			}
		}
	}

	/// <summary>
	/// Builds a multi-line text dump of the scenario state, one labelled line per value, ending
	/// with the path helpers, match details, conditions and era years.
	/// </summary>
	public virtual string log() {
		StringBuilder b = new StringBuilder();
		b.AppendFormat("\nUse Tension Index ................. {0}", this.usesTensionIndex);
		b.AppendFormat("\nInitial Tension Index ............. {0}", this.initialTensionIndex);
		b.AppendFormat("\nTension Index Icon ................ {0}", this.tensionIndexIcon);
		b.AppendFormat("\nTension Index ..................... {0}", this.tensionIndex);
		b.AppendFormat("\nTension Index Name ................ {0}", this.tensionIndexName);
		// sideOrder and the victory and era collections are each checked for null before they are
		// walked.
		int m = (this.sideOrder != null) ? this.sideOrder.Count : 0;
		for (int i=0; i < m; i++) b.AppendFormat("\nSide Order {0} .................... {1}", i, this.sideOrder[i].ToString());
		b.AppendFormat("\nStart Date ................ {0}", this.startDate.toDateString());
		b.AppendFormat("\nEnd Date .................. {0}", this.endDate.toDateString());
		b.AppendFormat("\nCurrent Date .............. {0}", this.currentDate.toDateString());
		b.AppendFormat("\nTurn Count ................ {0}", this.currentTurn);
		b.AppendFormat("\nLast Turn ................. {0}", this.lastTurn);
		b.AppendFormat("\nFirst Turn ................ {0}", this.firstTurn);
		b.AppendFormat("\nMap W/H ................... {0} / {1}", this.mapWidth, this.mapHeight);
		b.AppendFormat("\nTurn Time Unit Number ..... {0}", this.turnTimeUnitNumber);
		b.AppendFormat("\nTurn Time Unit ............ {0}", this.turnTimeUnit.ToString());
		b.AppendFormat("\nShort Description ......... {0}", this.shortDescription);
		b.AppendFormat("\nLong Description .......... {0}", this.longDescription);
		b.AppendFormat("\nBackground Map ............ {0}", this.backgroundMap);
		b.AppendFormat("\nLoading Screen ............ {0}", this.loadingScreen);
		b.AppendFormat("\nBase Dir Path ............. {0}", this.baseDirPath);
		b.AppendFormat("\nImage No Leader ........... {0}", this.imageNoLeader);
		b.AppendFormat("\nIcon Tension .............. {0}", this.iconTension);
		b.AppendFormat("\nIcon Combat Unit Aiming ... {0}", this.iconCombatUnitAiming);
		b.AppendFormat("\nIcon Combat Unit Hit ...... {0}", this.iconCombatUnitHit);
		b.AppendFormat("\nIcon Hidden Unit .......... {0}", this.iconHiddenUnit);
		b.AppendFormat("\nIcon Disbanding Unit ...... {0}", this.iconDisbandingUnit);
		b.AppendFormat("\nIcon Dead Unit ............ {0}", this.iconDeadUnit);
		b.AppendFormat("\nIcon Routed Unit .......... {0}", this.iconRoutedUnit);
		b.AppendFormat("\nIcon Life Point Unit ...... {0}", this.iconLifePointUnit);
		b.AppendFormat("\nIcon Land Combat Unit ..... {0}", this.iconLandCombatUnit);
		b.AppendFormat("\nIcon Naval Combat Unit .... {0}", this.iconNavalCombatUnit);
		b.AppendFormat("\nIcon Air Combat Unit ...... {0}", this.iconAirCombatUnit);
		b.AppendFormat("\nIcon Replacement .......... {0}", this.iconReplacement);
		b.AppendFormat("\nIcon Support Combat Unit .. {0}", this.iconSupportCombatUnit);
		b.AppendFormat("\nIcon Load ................. {0}", this.iconLoad);
		b.AppendFormat("\nIcon Unit Weakened ........ {0}", this.iconUnitWeakened);
		b.AppendFormat("\nIcon Transport Unit ....... {0}", this.iconTransportUnit);
		b.AppendFormat("\nIcon Transport Full Unit .. {0}", this.iconTransportFullUnit);
		b.AppendFormat("\nIcon Transport Half Unit .. {0}", this.iconTransportHalfUnit);
		b.AppendFormat("\nIcon Transport Half Unit .. {0}", this.iconTransportHalfUnit);
		b.AppendFormat("\nIcon Siege ................ {0}", this.iconSiege);
		b.AppendFormat("\nIcon Supply Source ........ {0}", this.iconSupplySource);
		b.AppendFormat("\nIcon Supply Source Blocked  {0}", this.iconSupplySourceBlocked);
		b.AppendFormat("\nIcon Unsupplied Unit ...... {0}", this.iconUnsuppliedUnit);
		b.AppendFormat("\nIcon Looting .............. {0}", this.iconLooting);
		b.AppendFormat("\nIcon VP ................... {0}", this.iconVP);
		b.AppendFormat("\nIcon Cards ................ {0}", this.iconCards);
		b.AppendFormat("\nIcon Events ............... {0}", this.iconEvents);
		b.AppendFormat("\nIcon Minor River .......... {0}", this.iconMinorRiver);
		b.AppendFormat("\nIcon Major River .......... {0}", this.iconMajorRiver);
		b.AppendFormat("\nIcon Straits .............. {0}", this.iconStraits);
		b.AppendFormat("\nIcon Mountain Pass ........ {0}", this.iconMountainPass);
		b.AppendFormat("\nIcon Mountain Crest ....... {0}", this.iconMountainCrest);
		b.AppendFormat("\nIcon Mountain Crest ....... {0}", this.iconMountainCrest);
		b.AppendFormat("\nIcon Lake ................. {0}", this.iconLake);
		b.AppendFormat("\nIcon Battle ............... {0}", this.imageBattle);
		b.AppendFormat("\nIcon Naval Battle ......... {0}", this.imageNavalBattle);
		b.AppendFormat("\nIcon Back Common Unit Stack {0}", this.imageBackCommonUnitStack);
		b.AppendFormat("\nIcon Unit Step ............ {0}", this.imageUnitStep);
		b.AppendFormat("\nIcon Minor Bridge ......... {0}", this.iconMinorBridge);
		b.AppendFormat("\nIcon Major Bridge ......... {0}", this.iconMajorBridge);
		b.AppendFormat("\nIcon Possible Battle ...... {0}", this.iconPossibleBattle);
		b.AppendFormat("\nIcon Beach ................ {0}", this.iconBeach);
		b.AppendFormat("\nIcon Bombed ............... {0}", this.iconBombed);
		b.AppendFormat("\nIcon Road ................. {0}", this.iconRoad);
		b.AppendFormat("\nIcon Trench ............... {0}", this.iconTrench);
		b.AppendFormat("\nIcon Unit Production ...... {0}", this.iconUnitProduction);
		b.AppendFormat("\nIcon Rail Road ............ {0}", this.iconRailRoad);
		b.AppendFormat("\nIcon Structure Port ....... {0}", this.iconStructurePort);
		b.AppendFormat("\nIcon Structure Airport .... {0}", this.iconStructureAirport);
		b.AppendFormat("\nIcon Structure Blockade ... {0}", this.iconStructureBlockade);
		b.AppendFormat("\nIcon Structure Fortified .. {0}", this.iconStructureFortified);
		b.AppendFormat("\nIcon Structure Trading Post {0}", this.iconStructureTradingPost);
		b.AppendFormat("\nSiege Needs Blockade ...... {0}", this.sRule_siegeNeedsBlockade);
		b.AppendFormat("\nPlayed Time ............... {0}", playedTime.ToString());
		b.AppendFormat("\nLast Date Played .......... {0}", lastDatePlayed.ToString());
		b.AppendFormat("\nBegin Play Time ........... {0}", this.beginPlayTime.ToString());
		b.AppendFormat("\nIn Game Time .............. {0}", this.inGameTime.ToString());
		b.AppendFormat("\nNormal Card Drawn Per Turn  {0}", this.normalCardDrawnPerTurn);
		// An empty image name shows what each path helper produces for this scenario on its own.
		b.AppendFormat("\nPath Unit Graphx .......... {0}", this.pathToUnitsGraphx(string.Empty));
		b.AppendFormat("\nPath Card Graphx .......... {0}", this.pathToCardsGraphx(string.Empty));
		b.AppendFormat("\nPath Events Graphx ........ {0}", this.pathToEventsGraphx(string.Empty));
		b.AppendFormat("\nPath Nation Graphx ........ {0}", this.pathToNationsGraphx(string.Empty));
		b.AppendFormat("\nPath Region Graphx ........ {0}", this.pathToRegionsGraphx(string.Empty));
		b.AppendFormat("\nPath Scenario Graphx ...... {0}", this.pathToScenarioGraphx(string.Empty));
		b.AppendFormat("\nPath Structure Graphx ..... {0}", this.pathToStructuresGraphx(string.Empty));
		b.AppendFormat("\nPath Terrain Graphx ....... {0}", this.pathToTerrainsGraphx(string.Empty));
		b.AppendFormat("\nMatch type ................ {0}", match.type);
		b.AppendFormat("\nMatch name ................ {0}", match.name);
		b.AppendFormat("\nMatch identifier .......... {0}", match.id);
		m = (this.pVictoryConditions != null) ? this.pVictoryConditions.Count : 0;
		for (int i=0; i < m; i++) b.AppendFormat("\nVictory Conditions {0} .... {1}", i, this.pVictoryConditions[i].type.ToString());
		b.AppendFormat("\nOutcome Type .............. {0}", this.outcomeType);
		m = (this.winningConditions != null) ? this.winningConditions.Count : 0;
		for (int i=0; i < m; i++) b.AppendFormat("\nWinning Conditions {0} .... {1}", i, this.winningConditions[i].type.ToString());
		m = (this.loosingConditions != null) ? this.loosingConditions.Count : 0;
		for (int i=0; i < m; i++) b.AppendFormat("\nLoosing Conditions {0} .... {1}", i, this.loosingConditions[i].type.ToString());
		// Keys are copied into a list first so they can be read by index.
		if (this.pEraYears != null) {
			List<uint> eraYears = new List<uint>(this.pEraYears.Keys);
			m = eraYears.Count;
			for (int i=0; i < m; i++) {
				b.AppendFormat("\nEra Years ................. {0} / {1}", eraYears[i], this.pEraYears[eraYears[i]].ToString());
			}
		}
		return b.ToString();
	}

	/// <summary>
	/// Values of 0 or below are ignored; the value goes through the setter, so reads in an email
	/// match are still capped.
	/// </summary>
	public void debugSetCurrentTurn(int turn) {
		if (turn > 0) currentTurn = turn;
	}

	/// <summary>
	/// Values of 0 or below are ignored; an active SetLastTurn modifier still overrides what is set
	/// here.
	/// </summary>
	public void debugSetLastTurn(int last) {
		if (last > 0) _lastTurn = last;
	}

	/// <summary>
	/// Creates the list on first use so that lastTurn and hideLastTurn can see the modifier.
	/// </summary>
	public void AddModifier(Modificator mod) {
		if (modificators == null) modificators = new ModificatorList();
		this.modificators.Add(mod);
	}

	/// <summary>
	/// A null list is ignored; otherwise its modifiers are added to this model's own list.
	/// </summary>
	public void AddModifiers(ModificatorList modList) {
		if (modList == null) return;
		if (modificators == null) modificators = new ModificatorList();
		this.modificators.add(modList);
	}

	/// <summary>
	/// When no list exists this does nothing; force is passed unchanged to the list's remove.
	/// </summary>
	public void RemoveModifier(Modificator mod, bool force = false) { 
		if (modificators == null) return;
		this.modificators.remove(mod, force);
	}

	/// <summary>
	/// Removes the modifiers whose origin is the given model; force is passed unchanged to the
	/// list.
	/// </summary>
	public void RemoveModifiers(CoreModel origin, bool force = false) { 
		if (modificators == null) return;
		this.modificators.remove(origin, force);
	}

	/// <summary>
	/// Removes every modifier of the given effect type, for example SetLastTurn to return lastTurn
	/// to the loaded value.
	/// </summary>
	public void RemoveModifiers(ModificatorEffectType modType, bool force=false) { 
		if (modificators == null) return;
		this.modificators.remove(modType, force);
	}

	/// <summary>
	/// Always returns a new ModificatorList, which is empty when none exist, so callers never get
	/// null and never get the private list itself.
	/// </summary>
	public ModificatorList GetModifiers() { 
		if (modificators == null) return new ModificatorList();
		return new ModificatorList(modificators);
	}

}
