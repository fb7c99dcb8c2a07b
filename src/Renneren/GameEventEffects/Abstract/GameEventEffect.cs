using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base class for a GameEventEffect (the effect of a Card or a ScenarioEvent on the game state)
/// </summary>
public abstract class GameEventEffect : CoreModel {
  // For Unit selection by user
  protected List<UserSelectionRequest> selectionRequests;
  // When a choice has 0 possibilities to choose from, for example a stack that the player can't see is supposed to be the only target possible
  protected bool forceRandomTargetChoice;

  // For link between a string (used to store this Effect in an Xml) and this class
  public static readonly Dictionary<GameEventEffectType, Type> effectTypesClassMapping = new() {
    {
      GameEventEffectType.CE_AddStructureAccessRoll, typeof(CloseStructureAccessEffect)
    }, {
      GameEventEffectType.CE_AddToBattleVP, typeof(AddToBattleVPEffect)
    }, {
      GameEventEffectType.CE_AddUnitTransporter, typeof(AddUnitTransporterEffect)
    }, {
      GameEventEffectType.CE_AirSupremacy, typeof(AirSupremacyEffect)
    }, {
      GameEventEffectType.CE_AllCombatUnitsPursue, typeof(AllCombatUnitsPursueEffect)
    }, {
      GameEventEffectType.CE_AllowBreakthrough, typeof(AllowBreakthroughEffect)
    }, {
      GameEventEffectType.CE_AllowUnitsInZone, typeof(AllowUnitsInZoneEffect)
    }, {
      GameEventEffectType.CE_AttackChange, typeof(AttackChangeEffect)
    }, {
      GameEventEffectType.CE_BlockPortSupply, typeof(BlockPortSupplyEffect)
    }, {
      GameEventEffectType.CE_CancelCards, typeof(CancelCardsEffect)
    }, {
      GameEventEffectType.CE_CancelPlayedCard, typeof(CancelPlayedCardEffect)
    }, {
      GameEventEffectType.CE_CancelConnectionBattleEffect, typeof(CancelConnectionBattleEffect)
    }, {
      GameEventEffectType.CE_CancelBattleDamages, typeof(CancelBattleDamagesEffect)
    }, {
      GameEventEffectType.CE_CancelPursuit, typeof(CancelPursuitEffect)
    }, {
      GameEventEffectType.CE_ChangeAIEffect, typeof(ChangeAIEffect)
    }, {
      GameEventEffectType.CE_ChangeAnonymousUnitsStatus, typeof(ChangeAnonymousUnitsStatusEffect)
    }, {
      GameEventEffectType.CE_CloseStructureAccess, typeof(CloseStructureAccessEffect)
    }, {
      GameEventEffectType.CE_ConnectionTransformation, typeof(ConnectionTransformationEffect)
    }, {
      GameEventEffectType.CE_ConvertStructures, typeof(ConvertStructuresEffect)
    }, {
      GameEventEffectType.CE_ConvertUnits, typeof(ConvertUnitsEffect)
    }, {
      GameEventEffectType.CE_CreateStructure, typeof(CreateStructureEffect)
    }, {
      GameEventEffectType.CE_DelayReinforcements, typeof(DelayReinforcementsEffect)
    }, {
      GameEventEffectType.CE_DiscardOpponentsCards, typeof(DiscardOpponentsCardsEffect)
    }, {
      GameEventEffectType.CE_DiscoveryRollModifier, typeof(DiscoveryRollModifierEffect)
    }, {
      GameEventEffectType.CE_DisplayMessage, typeof(DisplayMessageEffect)
    }, {
      GameEventEffectType.CE_DrawExtraCards, typeof(DrawExtraCardsEffect)
    }, {
      GameEventEffectType.CE_ExamineDeck, typeof(ExamineDeckEffect)
    }, {
      GameEventEffectType.CE_ExamineOpponentsStacks, typeof(ExamineOpponentStacksEffect)
    }, {
      GameEventEffectType.CE_ExtraBattleLoss, typeof(ExtraBattleLossEffect)
    }, {
      GameEventEffectType.CE_ExtraBattleRoll, typeof(ExtraBattleRollsEffect)
    }, {
      GameEventEffectType.CE_ExtraRegionIncome, typeof(ExtraRegionIncomeEffect)
    }, {
      GameEventEffectType.CE_ExtraSupportUnit, typeof(VirtualArtilleryUnitEffect)
    }, {
      GameEventEffectType.CE_FriendlyFire, typeof(FriendlyFireEffect)
    }, {
      GameEventEffectType.CE_ForbidCardPlay, typeof(ForbidCardPlayEffect)
    }, {
      GameEventEffectType.CE_ForbidHiddenUnits, typeof(ForbidHiddenUnitsEffect)
    }, {
      GameEventEffectType.CE_ForbidDomainMoves, typeof(ForbidDomainMovesEffect)
    }, {
      GameEventEffectType.CE_ForbidMovesDiplomacy, typeof(ForbidMovesDiplomacy)
    }, {
      GameEventEffectType.CE_ForceBattleDices, typeof(ForceBattleDicesEffect)
    }, {
      GameEventEffectType.CE_HealUnits, typeof(HealUnitsEffect)
    }, {
      GameEventEffectType.CE_IgnoreTerrainBattleBonuses, typeof(IgnoreTerrainBattleBonusesEffect)
    }, {
      GameEventEffectType.CE_IgnoreUnitsForBattle, typeof(IgnoreUnitsForBattleEffect)
    }, {
      GameEventEffectType.CE_ImmobilizeUnits, typeof(LockUnitsEffect)
    }, {
      GameEventEffectType.CE_InflictLossesBeforeBattle, typeof(InflictDamagesBeforeBattleEffect)
    }, {
      GameEventEffectType.CE_InflictLossesOutsideBattle, typeof(InflictLossesOutsideBattleEffect)
    }, {
      GameEventEffectType.CE_LeaderSurvivalRollModifier, typeof(LeaderSurvivalRollModifierEffect)
    }, {
      GameEventEffectType.CE_ModifyReplacements, typeof(ModifyReplacementsEffect)
    }, {
      GameEventEffectType.CE_MoraleChange, typeof(MoraleChangeEffect)
    }, {
      GameEventEffectType.CE_MPChange, typeof(MovementPointsChangeEffect)
    }, {
      GameEventEffectType.CE_MultiplyBattleVP, typeof(MultiplyBattleVPEffect)
    }, {
      GameEventEffectType.CE_MultiStackAttack, typeof(MultiStackAttackEffect)
    }, {
      GameEventEffectType.CE_NationSideChange, typeof(NationSideChangeEffect)
    }, {
      GameEventEffectType.CE_NavalManeuverModifier, typeof(NavalManeuverModifierEffect)
    }, {
      GameEventEffectType.CE_NoBattleRoll, typeof(NoBattleRollEffect)
    }, {
      GameEventEffectType.CE_NoLeaderBonus, typeof(NoLeaderBonusEffect)
    }, {
      GameEventEffectType.CE_NoLeaderSurvivalRoll, typeof(NoLeaderSurvivalRollEffect)
    }, {
      GameEventEffectType.CE_Null, typeof(NullEffect)
    }, {
      GameEventEffectType.CE_OneWayConnections, typeof(OneWayConnectionsEffect)
    }, {
      GameEventEffectType.CE_PursuitModifier, typeof(PursuitModifierEffect)
    }, {
      GameEventEffectType.CE_ReplaceLeaderForBattle, typeof(ReplaceLeaderForBattleEffect)
    }, {
      GameEventEffectType.CE_Retreat, typeof(RetreatEffect)
    }, {
      GameEventEffectType.CE_RemoveCards, typeof(RemoveCardsEffect)
    }, {
      GameEventEffectType.CE_RemoveStructures, typeof(RemoveStructuresEffect)
    }, {
      GameEventEffectType.CE_RevealHiddenUnits, typeof(RevealHiddenUnitsEffect)
    }, {
      GameEventEffectType.CE_ReviveUnits, typeof(ReviveUnitsEffect)
    }, {
      GameEventEffectType.CE_SeeOpponentsHand, typeof(SeeOpponentsHandEffect)
    }, {
      GameEventEffectType.CE_SetAreaVariant, typeof(SetAreaVariantEffect)
    }, {
      GameEventEffectType.CE_SetGameDuration, typeof(SetGameDurationEffect)
    }, {
      GameEventEffectType.CE_SetLocationControl, typeof(SetLocationControlEffect)
    }, {
      GameEventEffectType.CE_SetConnectionLocomotionType, typeof(SetConnectionLocomotionTypeEffect)
    }, {
      GameEventEffectType.CE_SetNumberOfRounds, typeof(SetNumberOfRoundsEffect)
    }, {
      GameEventEffectType.CE_SetRegionIncome, typeof(SetRegionIncomeEffect)
    }, {
      GameEventEffectType.CE_SetStructureIncome, typeof(SetStructureIncomeEffect)
    }, {
      GameEventEffectType.CE_SetSuppliedSides, typeof(SetSuppliedSidesEffect)
    }, {
      GameEventEffectType.CE_SetUnitProduction, typeof(SetUnitProductionEffect)
    }, {
      GameEventEffectType.CE_SetVictoryCondition, typeof(SetVictoryConditionEffect)
    }, {
      GameEventEffectType.CE_SetUnitCost, typeof(SetUnitCostEffect)
    }, {
      GameEventEffectType.CE_SideAttackChange, typeof(SideAttackChangeEffect)
    }, {
      GameEventEffectType.CE_SideMoraleChange, typeof(SideMoraleChangeEffect)
    }, {
      GameEventEffectType.CE_StackEntrenchment, typeof(StackEntrenchmentEffect)
    }, {
      GameEventEffectType.CE_SideIncomeChange, typeof(SideIncomeChangeEffect)
    }, {
      GameEventEffectType.CE_SideShootsFirst, typeof(SideShootsFirstEffect)
    }, {
      GameEventEffectType.CE_SkipPhases, typeof(SkipPhaseEffect)
    }, {
      GameEventEffectType.CE_SiegeRollModifier, typeof(SiegeRollModifierEffect)
    }, {
      GameEventEffectType.CE_StopIncome, typeof(StopIncomeEffect)
    }, {
      GameEventEffectType.CE_StructureSiegeModifier, typeof(StructureSiegeModifierEffect)
    }, {
      GameEventEffectType.CE_SupplyStackEffect, typeof(SupplyStackEffect)
    }, {
      GameEventEffectType.CE_TeleportUnits, typeof(TeleportUnitsEffect)
    }, {
      GameEventEffectType.CE_TensionIndexChange, typeof(TensionIndexChangeEffect)
    }, {
      GameEventEffectType.CE_UnitsEnterPlay, typeof(UnitsEnterPlayEffect)
    }, {
      GameEventEffectType.CE_UnitsRemoved, typeof(UnitsRemovedEffect)
    }, {
      GameEventEffectType.CE_UnlimitedMoves, typeof(UnlimitedMovesEffect)
    }, {
      GameEventEffectType.CE_VPChange, typeof(VPChangeEffect)
    }
  };

  #region Effect attributes

  public GameEventEffectType type { get; set; }

  public int delay { get; protected set; } // delay, in turns

  // Occurs when a dice is rolled, who rolls and if the roll must be over or under a threshold
  public bool onDiceRoll { get; protected set; }
  public NationSide rollingSide { get; protected set; }
  public int minDice { get; protected set; }
  public int maxDice { get; protected set; }
  public int diceResult { get; protected set; }
  /// <summary>
  /// reset() sets diceResult to -1, which means no roll yet; setDiceResult stores a roll. A roll
  /// counts as a success only when it falls inside minDice..maxDice, both ends included. For
  /// example, with minDice 4 and maxDice 6, a 4 or a 6 succeeds and a 3 fails. Before a roll, both
  /// the success and failure flags are false.
  /// </summary>
  public bool diceLaunched => diceResult != -1;

  // the dice roll is a success (-1 if not launched yet)
  public bool activationDiceRollSuccess =>
      onDiceRoll && diceResult != -1 && diceResult >= minDice && diceResult <= maxDice;

  // the dice roll is a failure (-1 if not launched yet)
  public bool activationDiceRollFailed =>
      onDiceRoll && diceResult != -1 && (diceResult < minDice || diceResult > maxDice);

  // CARD/EVENT TARGET
  public GameEventEffectTargetType targetType { get; protected set; }
  public GameEventEffectTargetChoice targetChoice { get; protected set; }
  public GameEventEffectDuration duration { get; protected set; }
  // while over 1, effect won't be deactivated
  public int activationTestLock { get; protected set; }

  public GameEventEffectValueChange valueChange { get; protected set; }

  // defines units involved by effect
  public UnitSelection unitSelection { get; protected set; }
  // defines a stack that's on the map or an offmap cell or a structure Cell to be spawned
  public StackSelection stackSelection { get; protected set; }
  // defines virtual units supporting other units (unit2 supports unit1 : if unit1 loses a battle, they inflict damage instead of the attacker)
  public EngagedUnitSelection engagedUnitsSelection { get; protected set; }
  public StructureSelection structureSelection { get; protected set; }
  public MapZone regionSelection { get; protected set; }
  #endregion

  // Card or event wich uses this effect
  public AbstractGameEvent evt { get; set; }
  // OnTargetRoll is a modifier for a to-hit calculation with a custom formula (currently - formula for sink an enemy ship)
  public bool onTargetRoll { get; protected set; }
  public int targetRollMin { get; protected set; }
  public int targetRollMax { get; protected set; }
  // possibilities on the ModifiableParameter of the GameEventEffectTargetType enum this effect can target
  public List<GameEventEffectTargetType> possibleTargetTypes { get; protected set; }
  // the actual things that can be target by this effect
  public IList possibleTargets { get; protected set; }
  // the actual things targeted by this effect (could be null). null is valid just because it means there's no possible target
  public IList targets { get; protected set; }
  // some targets need to be modified via a Modifier. This property is to keep track of those models
  public IList modifiedModels { get; protected set; }

  /// <summary>
  /// Used only when canBeApplied is called with delayed = true. The effect then passes only while
  /// the current phase is this one.
  /// </summary>
  public GamePhaseType delayedApplicationPhase { get; protected set; } // the phase in wich a delayed effect can be applied

  // an effecte can be valid, but not applied (example : waiting for a player to roll the designated dice)
  public bool applied { get; protected set; }
  public bool active { get; protected set; }

  // temporary effect on a model : causes a model to be modified then undone immediately
  protected bool instantaneous { get; set; }

  /// <summary>
  /// A SpecifiedNumberOfTurns duration of 1 turn gives false here and one of 2 turns gives true.
  /// Permanent and ThisGameTurnThenRoll always give true, and a null duration gives false.
  /// </summary>
  protected bool lastsMoreThanOneTurn => duration != null &&
                                         (duration.type == GameEventEffectDurationType.Permanent ||
                                          (duration.type == GameEventEffectDurationType.SpecifiedNumberOfTurns &&
                                           duration.numberTurns > 1) ||
                                          duration.type == GameEventEffectDurationType.ThisGameTurnThenRoll);

  /// <summary>
  /// None means the effect lasts only for the turn and phase in which its event was last played,
  /// unless a valid duration decides instead.
  /// </summary>
  public GamePhaseType activeUntilPhase { get; protected set; } // persists until the specified phase ends

  public bool canBeAppliedInBattle { get; protected set; }
  public bool canBeAppliedInSiege { get; protected set; }

  public bool spansSeveralTurns => duration != null && duration.spansSeveralTurns;

  /// <summary>
  /// Order matters here. A missing or invalid targetChoice gives NoChoice even when a random choice
  /// is forced by the fog-of-war filter.
  /// </summary>
  protected ChoiceType targetChoiceType {
    get {
      if (targetChoice == null || !targetChoice.isValid) {
        return ChoiceType.NoChoice; // no choice available
      }

      if (forceRandomTargetChoice) {
        return ChoiceType.RandomChoice;
      }

      return targetChoice.type;
    }
  }

  #region Constructors
  /// <summary>
  /// possibleTargetTypes starts as [None], so a PreviousTarget effect passes canBeApplied only when
  /// the previous target type was None, unless a subclass widens the list.
  /// </summary>
  protected GameEventEffect() {
    activeUntilPhase = GamePhaseType.None;
    delay = 0;
    duration = null;
    engagedUnitsSelection = null;
    maxDice = 0;
    minDice = 0;
    onDiceRoll = false;
    regionSelection = null;
    rollingSide = null;
    onTargetRoll = false;
    targetRollMax = 0;
    targetRollMin = 0;
    stackSelection = null;
    structureSelection = null;
    targetChoice = null;
    targetType = GameEventEffectTargetType.None;
    possibleTargets = null;
    targets = null;
    modifiedModels = null;
    unitSelection = null;
    valueChange = null;
    possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.None };
    selectionRequests = new List<UserSelectionRequest>();

    applied = false;
    active = false;

    // by default, most of effects have a delayed application to the DrawCard phase
    delayedApplicationPhase = GamePhaseType.DrawCard;
    canBeAppliedInBattle = false;
    canBeAppliedInSiege = false;

    instantaneous = false;

    activationTestLock = 0;
  }
  #endregion

  /// <summary>
  /// Only the duration counts turns. An effect without a duration is not affected by turn changes
  /// here.
  /// </summary>
  public virtual void OnTurnChanged() {
    if (duration != null) {
      duration.onTurnChanged();
    }
  }

  /// <summary>
  /// This is a counter, not a flag. While it is 1 or more, staysActive returns true before any
  /// duration check. Each lock needs a matching unlock.
  /// </summary>
  public int lockActivationTest() {
    activationTestLock++;
    return activationTestLock;
  }

  /// <summary>
  /// The counter never goes below zero, so extra unlocks are harmless.
  /// </summary>
  public int unlockActivationTest() {
    if (activationTestLock >= 1) {
      activationTestLock--;
    }
    return activationTestLock;
  }

  #region Serialization
  /// <summary>
  /// A null parser returns false. With fromSave, only runtime state is restored (applied, active,
  /// lock and duration progress). The definition fields must already be loaded, because the
  /// duration is restored only if an instance already exists. Without fromSave, the definition is
  /// read, and a missing "effectParameters" returns false after the dice fields have been read.
  /// </summary>
  public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
    if (parser == null) {
      return false;
    }

    base.fromDictionary(parser, fromSave);

    var d = ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "effectParameters");

    if (fromSave) {
      applied = ParserUtil.GetBoolean(parser, "applied");
      active = ParserUtil.GetBoolean(parser, "active");

      if (duration != null) { // exist only for permanent effects
        duration.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(d, "duration"), fromSave);
      }

      // TestLock
      activationTestLock = ParserUtil.GetInt32(parser, "activationTestLock");
    }
    else {
      // delay, in turns
      delay = ParserUtil.GetInt32(parser, "delay");

      // Dice activation
      onDiceRoll = ParserUtil.GetBoolean(parser, "diceRollCondition");
      if (onDiceRoll) {
        // The rolling side and bounds are read only when the dice condition is set. Otherwise they
        // keep their constructor values.
        rollingSide = new NationSide(ParserUtil.GetGuid(parser, "drcSide"));
        minDice = ParserUtil.GetInt32(parser, "drcMinimum");
        maxDice = ParserUtil.GetInt32(parser, "drcMaximum");
      }

      // The target type is read with its "CET_" prefix removed. An unknown name falls back to
      // None.
      if (d == null) {
        return false;
      }

      // Target type
      targetType = EnumTypes.str2EnumType(ParserUtil.GetString(d, "targetType").Replace("CET_", ""),
        GameEventEffectTargetType.None);

      // Choice type
      if (d.ContainsKey("targetChoice")) {
        targetChoice = new GameEventEffectTargetChoice();
        targetChoice.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(d, "targetChoice"));
      }

      // Duration
      if (d.ContainsKey("duration")) {
        duration = new GameEventEffectDuration();
        duration.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(d, "duration"), fromSave);
      }

      // value change
      if (d.ContainsKey("valueChange")) {
        valueChange = new GameEventEffectValueChange();
        valueChange.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(d, "valueChange"));
      }

      // engagedUnitsSelection
      if (d.ContainsKey("engagedUnitsSelection")) {
        engagedUnitsSelection = new EngagedUnitSelection();
        engagedUnitsSelection.fromDictionary(
          ParserUtil.GetGeneric<Dictionary<string, object>>(d, "engagedUnitsSelection"));
      }

      // Units selection
      if (d.ContainsKey("unitSelection")) {
        unitSelection = new UnitSelection();
        unitSelection.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(d, "unitSelection"));
      }

      // Stack selection
      if (d.ContainsKey("stackSelection")) {
        stackSelection = new StackSelection();
        stackSelection.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(d, "stackSelection"));
      }

      // Structure selection
      if (d.ContainsKey("structureSelection")) {
        structureSelection = new StructureSelection();
        structureSelection.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(d, "structureSelection"));
      }

      // Regions selection
      if (d.ContainsKey("regionsSelection")) {
        regionSelection = new MapZone();
        regionSelection.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(d, "regionsSelection"));
      }

      // options used by some effect types
      onTargetRoll = ParserUtil.GetBoolean(d, "onTargetRoll", onTargetRoll);
      targetRollMin = ParserUtil.GetInt32(d, "rollMin");
      targetRollMax = ParserUtil.GetInt32(d, "rollMax");
    }

    // The subclass parser runs only when "effectParameters" exists. A save entry without it still
    // counts as loaded.
    return d == null || fromDictionaryImpl(d, fromSave);
  }

  protected virtual bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave) {
    return true;
  }

  /// <summary>
  /// Sealed so that every effect saves the same runtime shape, which the fromSave branch of
  /// fromDictionary reads back. Definition fields such as delay, dice bounds and target type are
  /// not written. Duration is written after toDictionaryImpl, so it overwrites any "duration" key a
  /// subclass sets.
  /// </summary>
  public sealed override Dictionary<string, object> toDictionary() {
    var d = new Dictionary<string, object>();
    var paramsDict = new Dictionary<string, object>();

    d["id"] = id.ToString();
    d["applied"] = applied;
    d["active"] = active;
    d["activationTestLock"] = activationTestLock;
    // Modified models are stored as GUIDs, and the key is left out when the list is null or empty.
    var models = Util.coreModelsToGuidList(modifiedModels);
    if (models != null && models.Count > 0) {
      paramsDict["modifiedModels"] = models;
    }

    toDictionaryImpl(paramsDict);

    if (duration != null) {
      paramsDict["duration"] = duration.toDictionary();
    }

    d["effectParameters"] = paramsDict;

    return d;
  }
  protected virtual void toDictionaryImpl(Dictionary<string, object> paramsDict) {
  }
  #endregion

  // Convert ids in real models
  public void updateIdModels(ScenarioController sc) {
    if (sc == null) {
      return;
    }

    if (duration != null) {
      duration.updateIdModels(sc);
    }

    if (engagedUnitsSelection != null) {
      engagedUnitsSelection.updateIdModels(sc);
    }

    if (regionSelection != null) {
      regionSelection.updateIdModels(sc);
    }

    if (stackSelection != null) {
      stackSelection.updateIdModels(sc);
    }

    if (structureSelection != null) {
      structureSelection.updateIdModels(sc);
    }

    if (targetChoice != null) {
      targetChoice.updateIdModels(sc);
    }

    if (unitSelection != null) {
      unitSelection.updateIdModels(sc);
    }

    if (evt != null) {
      // I can't just use this effect event because teh EventDeck can wrap an event to a Card
      // if the Card has no event linked
      if (evt is Card) {
        // The live instance is looked up by id in the collection that matches the runtime kind of
        // evt.
        evt = sc.Cards[evt.id];
      }
      else if (evt is ScenarioEvent) {
        evt = sc.Events[evt.id];
      }
    }

    updateIdModelsImpl(sc);
  }

  protected virtual void updateIdModelsImpl(ScenarioController sc) {
  }

  #region GameState methods
  /// <summary>
  /// The checks run from cheapest to most specific, and the first failing one returns false.
  /// filterPossibleTargets runs after canBeAppliedImpl because the implementation is what fills
  /// possibleTargets. It runs even when the result is false.
  /// </summary>
  public bool canBeApplied(ScenarioController sc, BattleController bc = null, GameEventEffectTargetType prevTargetType = GameEventEffectTargetType.None,
                           bool delayed = false, bool reapplying = false) {
    // No effect in online game
    if (sc == null) {
      return false;
    }

    // nothing to apply if already applied
    if (applied && !reapplying) {
      return false;
    }

    // We must be able to apply this during this target type
    if (targetType == GameEventEffectTargetType.PreviousTarget && !possibleTargetTypes.Contains(prevTargetType)) {
      return false;
    }

    // Check for delayed application
    if (delayed && delayedApplicationPhase != sc.Phases.current.type) {
      return false;
    }

    // Skip some phases
    if (sc.Phases.current.type == GamePhaseType.Summary || sc.Phases.current.type == GamePhaseType.BeginTurn) {
      return false;
    }

    // Apply effect when not in battle
    if (bc == null) {
      // Efects with engagedUnitsSelection can be applied only during battle
      if (engagedUnitsSelection != null) {
        // The engaged unit selection only makes sense against battle participants, so it needs a
        // BattleController.
        return false;
      }

      // Duration in battle can be applied only during battle
      if (duration != null) {
        if (duration.type == GameEventEffectDurationType.ThisBattle ||
            duration.type == GameEventEffectDurationType.ThisBattle1stRound) {
          return false;
        }
      }

      // By default you cannot apply a card in a siege
      if (sc.Phases.currentPhaseType == GamePhaseType.Siege && !canBeAppliedInSiege) {
        return false;
      }
    }
    else {
      // no effect in battle
      if (!canBeAppliedInBattle) {
        return false;
      }

      // In battle, an effect whose target is chosen by the user is never applied.
      if (targetChoice != null && targetChoice.type == ChoiceType.UserChoice) {
        return false;
      }
    }

    var res = canBeAppliedImpl(sc, bc, prevTargetType);

    // filter possible targets - Fow rules
    filterPossibleTargets(sc);

    return res;
  }

  protected virtual bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType) {
    // The base refuses. Each effect type must override this to become applicable at all.
    return false;
  }
  #endregion

  #region Interface with UI
  /// <summary>
  /// testDice stays -1 unless duration.isOver reports a roll. The activation lock wins over every
  /// other rule. evt must be set for the instantaneous and duration checks.
  /// </summary>
  public bool staysActive(ScenarioController sc, BattleController bc, out int testDice) {
    testDice = -1;

    if (!active || sc == null) {
      return false;
    }

    if (activationTestLock >= 1) {
      return true;
    }

    // temporary effect on a model : cau active the first time a turn only
    if (instantaneous && !lastsMoreThanOneTurn && sc.Phases.currentPhaseType != evt.PhaseLastPlayed) {
      // A single-turn instantaneous effect is active only during the phase in which its event was
      // last played.
      return false;
    }

    // Duration
    if (duration == null || !duration.isValid) {
      if (activeUntilPhase == GamePhaseType.None) {
        if (sc.Current.currentTurn == evt.LastPlayTurn && sc.Phases.currentPhaseType == evt.PhaseLastPlayed) {
          return true;
        }
        else {
          return false;
        }
      }
      else if (activeUntilPhase == GamePhaseType.EndTurn) { // Special case, as we need to add a supplemental move in Reinforcement
        // Active for the rest of the turn. It ends only when the next turn begins.
        return sc.Phases.currentPhaseType != GamePhaseType.BeginTurn;
      }
      else {
        // Active up to and including activeUntilPhase.
        return !sc.Phases.currentIsAfter(activeUntilPhase);
      }
    }

    // duration not over : may depend on variables like "GetBool" or "RandomResult"
    if (!duration.isOver(evt, (evt.LastPlayTurn + delay), sc, bc, sc.Phases.currentPhaseType, out testDice)) {
      return staysActiveImpl(sc);
    }

    return false;
  }

  /// <summary>
  /// Same rules as staysActive, but evaluated against the next phase. Unlike staysActive, the
  /// activation lock is not consulted here.
  /// </summary>
  public bool staysActiveOnNextPhase(ScenarioController sc, BattleController bc) {
    if (!active || sc == null) {
      return false;
    }

    // temporary effect on a model : one turn only
    if (instantaneous && !lastsMoreThanOneTurn) {
      return false;
    }

    var nextPhase = sc.Phases.getNextPhase(sc).type;

    // Duration
    if (duration == null || !duration.isValid) {
      if (activeUntilPhase == GamePhaseType.None) {
        // Without a duration or end phase, the effect covers only the phase it was played in, so
        // it never carries into the next one.
        return false;
      }
      else if (activeUntilPhase == GamePhaseType.EndTurn) { // Special case, as we need to add a supplemental move in Reinforcement
        return nextPhase != GamePhaseType.BeginTurn;
      }
      else {
        return !sc.Phases.phaseIsAfter(nextPhase, activeUntilPhase);
      }
    }

    // duration not over
    if (!duration.isOver(evt, (evt.LastPlayTurn + delay), sc, bc, nextPhase, out _)) {
      return staysActiveImpl(sc);
    }

    return false;
  }

  protected virtual bool staysActiveImpl(ScenarioController sc) {
    // The subclasses are supposed to check conditions, if any, in this method
    if (sc == null) {
      return false;
    }

    return true;
  }
  #endregion

  #region Interface with ScenarioController during the effect use process
  /// <summary>
  /// For a PreviousTarget effect with no previous targets, this returns null before touching any
  /// state. Callers must tell null (cannot start) apart from an empty list (nothing to select). The
  /// duration is reset so that each new use counts from zero.
  /// </summary>
  public List<UserSelectionRequest> init(IList previousTargets) {
    if (targetType == GameEventEffectTargetType.PreviousTarget) {
      if (previousTargets == null || previousTargets.Count == 0) {
        return null;
      }
    }

    selectionRequests.Clear();
    modifiedModels = null;

    if (duration != null) {
      duration.reset();
    }

    return initImpl(previousTargets);
  }

  protected virtual List<UserSelectionRequest> initImpl(IList previousTargets) {
    return new List<UserSelectionRequest>();
  }

  /// <summary>
  /// Applies only to user-chosen stack targets under fog of war. Opponent stacks in fogged regions
  /// are removed so the player cannot learn of them by seeing the choices.
  /// </summary>
  protected void filterPossibleTargets(ScenarioController sc) {
    if (sc == null || ListUtil.isNullOrEmpty(possibleTargets)) { // possibleTargets can't be null, so this test is useless, but still ...
      return;
    }

    forceRandomTargetChoice = false;

    var side = sc.Players.current.nationSide;
    if (side == null) {
      return;
    }

    if (sc.Players.current.hasFOW && targetChoice != null && targetChoice.isValid &&
        targetChoice.type == ChoiceType.UserChoice && targetType == GameEventEffectTargetType.Stacks) {
      // we have to filter potential target to be fair with FOW rules
      // if the player can only self target, no choice is needed and the effect must be applied to the possible target

      var forbidden = new List<UnitStackList>();

      var count = possibleTargets.Count;
      UnitStackList stack;
      for (var i = 0; i < count; i++) {
        stack = possibleTargets[i] as UnitStackList;

        // A stack is judged by one of its nations. Stacks belonging to the current player's side
        // are never filtered, even under fog.
        if (stack != null && !side.contains(stack.getOneNation())) {
          // This is a stack with nations of an opponent of the current player
          var r = sc.Regions.regionWith(stack.firstUnit);
          if (r != null && r.isUnderFOW) {
            // This stack is not visible for the current Player
            forbidden.Add(stack);
          }
        }
      }

      if (forbidden.Count > 0) {
        // For example, if 3 of 3 candidates are hidden, the list is kept and the choice is forced
        // to random. If 1 of 3 is hidden, the 2 visible ones remain.
        if (forbidden.Count == possibleTargets.Count) { // no possible target to choose from
          forceRandomTargetChoice = true;
        }
        else { // remove forbidden choice
          // This works on a copy, so the original candidate list is never modified in place.
          // possibleTargets must be a List<UnitStackList> here.
          var targetStacks = new List<UnitStackList>(possibleTargets as List<UnitStackList>);
          count = forbidden.Count;
          for (var i = 0; i < count; i++) {
            targetStacks.Remove(forbidden[i]);
          }

          possibleTargets = targetStacks;
        }
      }
    }
  }

  public bool continueAfterSelection(UserSelectionRequest request) {
    return continueAfterSelectionImpl(request);
  }

  protected virtual bool continueAfterSelectionImpl(UserSelectionRequest request) {
    return true;
  }

  /// <summary>
  /// Any request still short of items stops completion before the subclass is asked.
  /// </summary>
  public bool onSelectionsComplete() {
    if (selectionRequests != null) {
      for (var i = 0; i < selectionRequests.Count; i++) {
        if (!selectionRequests[i].hasEnoughItems) {
          return false;
        }
      }
    }

    return onSelectionsCompleteImpl();
  }

  protected virtual bool onSelectionsCompleteImpl() {
    return true;
  }

  /// <summary>
  /// The flags are set before applyImpl, so the subclass already sees applied and active as true. A
  /// null controller leaves them unchanged.
  /// </summary>
  public List<GEEFeedback> apply(ScenarioController sc, BattleController bc) {
    if (sc == null) {
      // No effect on online game
      return null;
    }

    applied = true;
    active = true;

    return applyImpl(sc, bc);
  }

  protected virtual List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc) {
    return null;
  }
  #endregion

  public void setDiceResult(int dice) {
    diceResult = dice;
  }

  public List<GEEFeedback> deactivate(ScenarioController sc, BattleController bc) {
    active = false;

    // The subclass cancel runs first, while targets and modifiedModels are still available to it.
    var feedbacks = cancelImpl(sc, bc);

    // bug fix : a model must not remain modified by an Effect that expired
    if (modifiedModels != null) {
      var t = ListUtil.itemType(modifiedModels);
      // Modifiers are removed only when the list's item type implements IModifiable. Other lists
      // are cleared without this step.
      if (typeof(IModifiable).IsAssignableFrom(t)) {
        for (var i = 0; i < modifiedModels.Count; i++) {
          ((IModifiable)modifiedModels[i]).RemoveModifiers(this);
        }
      }
    }
    // Battle modifiers are left in place during the Retreat, LeaderLoss and NoValidTarget battle
    // phases.
    if (bc != null && bc.CurrentBattlePhase != BattlePhaseType.Retreat && bc.CurrentBattlePhase != BattlePhaseType.LeaderLoss && bc.CurrentBattlePhase != BattlePhaseType.NoValidTarget) {
      bc.RemoveModifiers(this);
    }

    // memory clean up
    modifiedModels = null;
    targets = null;
    possibleTargets = null;
    selectionRequests.Clear();

    return feedbacks;
  }

  // reset for reapplying on the next turn if effect is permanent for example
  public void reset() {
    applied = false;
    active = false;

    diceResult = -1;
  }

  protected virtual List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc) {
    return null;
  }

  public override string ToString() {
    return $"Event = {evt?.name ?? "None"}, Type = {type}, Active={active}, Applied={applied}";
  }

  #region Utilities
  // Attempt at finding which side of the battle is "source" and which is "opponent" depending of which side both are
  protected UnitStack getBattleStack(CardPlaySide cpSide, ScenarioController sc, BattleController bc) {
    if (sc == null || bc == null) {
      return null;
    }

    var role = getCardOwnerRole(sc, bc);

    if (cpSide == CardPlaySide.CardSideOnly) {
      if (role == BattleRole.Attacker) {
        return bc.AttackerUnits;
      }

      if (role == BattleRole.Defender) {
        return bc.DefenderUnits;
      }
    }
    else {
      if (role == BattleRole.Attacker) {
        return bc.DefenderUnits;
      }

      if (role == BattleRole.Defender) {
        return bc.AttackerUnits;
      }
    }

    return null;
  }

  // depends on CardPlaySide
  protected BattleRole getBattleRole(CardPlaySide cpSide, ScenarioController sc, BattleController bc) {
    if (sc == null || bc == null) {
      return BattleRole.None;
    }

    // Only SideOpponent selects the opposing role. Every other value selects the owner's role.
    if (cpSide == CardPlaySide.SideOpponent) {
      return getOpponentRole(sc, bc);
    }

    return getCardOwnerRole(sc, bc);
  }

  // Attempt at finding which side of the battle is "source" 
  protected BattleRole getCardOwnerRole(ScenarioController sc, BattleController bc) {
    // evt must be non-null, because its Side is read directly.
    return getSideRoleInBattle(evt.Side, sc, bc);
  }

  // Attempt at finding which side of the battle is "opponent" (the other one)
  protected BattleRole getOpponentRole(ScenarioController sc, BattleController bc) {
    return getOppositeRole(getSideRoleInBattle(evt.Side, sc, bc));
  }

  protected BattleRole getOppositeRole(BattleRole battleRole) {
    if (battleRole == BattleRole.Attacker) {
      return BattleRole.Defender;
    }

    if (battleRole == BattleRole.Defender) {
      return BattleRole.Attacker;
    }

    return BattleRole.None;
  }

  // Is this side attacking or defending
  protected BattleRole getSideRoleInBattle(NationSide side, ScenarioController sc, BattleController bc) {
    if (side == null || bc == null || sc == null) {
      return BattleRole.None;
    }

    var attackerNationSide = bc.Attacker?.nationSide;
    var defenderNationSide = bc.Defender?.nationSide;

    if (side == attackerNationSide) {
      return BattleRole.Attacker;
    }

    if (side == defenderNationSide) {
      return BattleRole.Defender;
    }

    return BattleRole.None;
  }

  // Opposite side
  protected NationSide getOpponentSide(ScenarioController sc, BattleController bc) {
    if (sc == null || bc == null) {
      return null;
    }

    var attackerNationSide = bc.Attacker?.nationSide;
    var defenderNationSide = bc.Defender?.nationSide;

    if (evt.Side == attackerNationSide) {
      return defenderNationSide;
    }

    if (evt.Side == defenderNationSide) {
      return attackerNationSide;
    }

    return null;
  }

  // the unit stack of the player having the event card
  protected UnitStack getCardPlayerStack(ScenarioController sc, BattleController bc) {
    if (sc == null || bc == null || evt == null) {
      return null;
    }

    var r = getCardOwnerRole(sc, bc);
    if (r == BattleRole.Attacker) {
      return bc.AttackerUnits;
    }

    if (r == BattleRole.Defender) {
      return bc.DefenderUnits;
    }

    return null;
  }

  // Provides a list that can be modified : list of units or a list of modifiable thing like nations
  protected IList getModelsToModify() {
    if (targets == null) {
      return null;
    }

    var t = ListUtil.itemType(targets);
    if (t == null) {
      return null;
    }

    // Model lists are returned as they are, not copied, so changes to the returned list affect
    // targets. IsSubclassOf excludes CoreModel itself.
    if (t.IsSubclassOf(typeof(CoreModel))) {
      return targets;
    }

    // Stack lists are flattened into a new list of their units.
    if (t == typeof(UnitStackList)) {
      var units = new List<Unit>();

      for (var i = 0; i < targets.Count; i++) {
        var sl = targets[i] as UnitStackList;
        if (sl != null) {
          units.AddRange(sl.ToUnitStack().ToList());
        }
      }

      return units;
    }

    return null;
  }

  /// <summary>
  /// sc must be non-null. Only units that are on the map are killed. Units in a structure only mark
  /// the structure's region, while other units are also removed from their region right away. Each
  /// region appears once in the feedback. The removed-units feedback lists the whole stack,
  /// including units that were skipped.
  /// </summary>
  public List<GEEFeedback> killUnits(ScenarioController sc, UnitStack stack) {
    if (stack == null) {
      return null;
    }

    var targetedRegions = new List<Region>();

    for (var i = 0; i < stack.count; i++) {
      var u = stack[i];
      if (u != null && u.PoolStatus == UnitStatusType.On_Map) {
        sc.Units.KillUnit(u, UnitDamageCause.Card, evt.id);

        var s = sc.Structures.withUnit(u);
        if (s != null) {
          var r = sc.Regions.withStructure(s);
          if (r != null && !targetedRegions.Contains(r)) {
            targetedRegions.Add(r);
          }
        }
        else {
          var r = sc.Regions.regionWith(u);
          if (r != null) {
            r.removeDeadUnits(sc.Units);

            if (!targetedRegions.Contains(r)) {
              targetedRegions.Add(r);
            }
          }
        }

        u.ResetIfDead(sc.Units); // once out of its region (removeDeadUnits only takes units still dead)
      }
    }

    return new List<GEEFeedback> {
      new(GEEFeedbackType.UpdateRegionStacks, targetedRegions, this),
      new(GEEFeedbackType.RemovedUnits, stack.ToList(), this)
    };
  }

  protected string getRequestMessage(string mainKey, string complementKey = null) {
    string evtName = null;
    if (evt != null) {
      if (evt is ScenarioEvent scenarioEvent) {
        // Events marked as not listed are not named in the request message.
        if (!scenarioEvent.notListed) {
          evtName = evt.name;
        }
      }
      else {
        evtName = evt.name;
      }
    }

    return UserSelectionRequest.getRequestMessage(evtName, mainKey, complementKey);
  }

  protected string getModificatorDesc(string locaKey) {
    return L.str(locaKey);
  }
  #endregion
}
