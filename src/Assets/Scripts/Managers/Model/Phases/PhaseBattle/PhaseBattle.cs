/*
 * Runs one battle phase from setup to aftermath: execute builds a BattleController for the region
 * (and optional fortress) that the region controller last recorded, getNextRound then hands out
 * rounds by walking a domain-specific order of round types, and endExecute(ScenarioController)
 * settles the result. Settling records statistics, resolves dead leaders, retreats the retreating
 * side, turns killed units into captures for the winner, applies victory points, treasury and
 * achievements, and queues the next phase. Retreat planning shares one stacking-balance dictionary
 * across anchors, and justLostEmptyRegions, filled while planning a defender retreat, is read by
 * isRegionValidForRetreat. Retreat moves run asynchronously, and movingRetreatAnchors counts them
 * so that the last one to finish triggers a single autosave. fromDictionary loads round orders as
 * ids, and updateIdModels must resolve them before getNextRound uses them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;
using System.Linq;

public class PhaseBattle : Phase {

    #region data struct methods

    private readonly Vector3 pDeltaSplit = new Vector3(3f, 3f, 0);

    /// <summary>
    /// Set only by execute and nulled by resetImpl. endExecute, retreat, breakthrough and
    /// removeBattleModificators read its members directly, so they need a prior successful execute;
    /// getNextRound and remainingRounds instead return null or 0 while it is null.
    /// </summary>
    public BattleController battleCtlr;

    /// <summary>
    /// Becomes true in getNextRound on the first call after the controller's current round is
    /// flagged as main; from then on every round handed out also increments
    /// roundsExecutedAfterMain.
    /// </summary>
    public bool mainRoundExecuted { get; private set; }

    /// <summary>
    /// Counts the main round itself plus every later round: the main round increments it when it is
    /// created, and each following round increments it once mainRoundExecuted is set, so after the
    /// main round and one more round it is 2.
    /// </summary>
    public int roundsExecutedAfterMain { get; private set; }

    /// <summary>
    /// Cap used only while overrideRoundNumber is true; -1 means no cap was set. getNextRound stops
    /// once roundsExecutedAfterMain reaches it, so a cap of 1 set right after the main round ends
    /// the battle at once.
    /// </summary>
    public int roundsToExecuteAfterMain = -1;

    /// <summary>
    /// When true, getNextRound and remainingRounds follow the roundsToExecuteAfterMain cap, and
    /// running past the end of the round order reuses the last round type instead of ending the
    /// battle, provided the main round has already happened.
    /// </summary>
    public bool overrideRoundNumber;

    /// <summary>
    /// Number of retreat moves started and not yet finished: each retreatMove overload adds one on
    /// success, the origin moves add one per destination they return, and onEndRetreatMove
    /// subtracts one.
    /// </summary>
    private int movingRetreatAnchors = 0;
    /// <summary>
    /// Makes onEndRetreatMove autosave only once per retreat, the first time movingRetreatAnchors
    /// drops back to zero.
    /// </summary>
    private bool autoSaveDone = false;

    /// <summary>
    /// Regions the retreating defender held in its previous turn that now belong to another side
    /// and contain no enemy units. Built in GetRetreatRegionsGenericCase and read by
    /// isRegionValidForRetreat, where a null or empty set means every region owned by another side
    /// is refused.
    /// </summary>
    private HashSet<Region> justLostEmptyRegions;
    /// <summary>
    /// Elimination gains for each side, reset at the start of endExecute and summed by
    /// CountEliminationGains over the fought units and over every stack killed during the retreat,
    /// then written into the battle statistics.
    /// </summary>
    private UnitEliminationGains defenseEliminationGains;
    private UnitEliminationGains attackEliminationGains;

    /// <summary>
    /// Handed to the path finder in GetRetreatRegionsGenericCase; it holds EnumTypes.complementSet
    /// applied to the listed move states, among them MoveRetreatBattle, which the retreat code sets
    /// on the battle region and on its retreat targets.
    /// </summary>
    public readonly List<RegionState> invalidStatesForRetreat = EnumTypes.complementSet(new List<RegionState> {
        RegionState.MoveSelectedConquer,
        RegionState.MoveSelectedPass,
        RegionState.MoveSelectedSiege,
        RegionState.MoveSelectedBlockade,
        RegionState.MoveSelectedBreaksBlockade,
        RegionState.MoveSelectedNoMoveLeft,
        RegionState.MoveSelectedOverstacking,
        RegionState.MoveSelectedPassLoadInUnit,
        RegionState.MoveSelectedPassLoadInStructure,
        RegionState.MoveSelectedPassFromPort,
        RegionState.MoveSelectedPassToPort,
        RegionState.MoveSelectedPassEmbark,
        RegionState.MoveSelectedPassDisembark,
        RegionState.MoveRetreatBattle
    });

    #endregion

    /// <summary>
    /// Clears per-battle progress. The round-type catalogue and the land, naval and assault orders
    /// are nulled only when loading, because fromDictionary then refills them from the save; on an
    /// ordinary reset they are kept for the next battle.
    /// </summary>
    public override void resetImpl(bool loading = false) {
        initSceneName = SharedData.guiPhaseScenePrefix + "PhaseBattle";
        hideHUD = true;
        type = GamePhaseType.Battle;
        name = SharedData.phaseNames[type];

        battleCtlr = null;
        roundTypeOrderIndex = -1;
        mainRoundExecuted = false;
        currentRoundType = null;
        roundsExecutedAfterMain = 0;
        overrideRoundNumber = false;
        roundsToExecuteAfterMain = -1;
        justLostEmptyRegions = null;

        if (loading) {
            roundTypes = null;
            landRoundOrder = null;
            navalRoundOrder = null;
            assaultRoundOrder = null;
        }
    }

    #region game methods

    /// <summary>
    /// Adds no condition of its own: the phase can run whenever the base phase allows it.
    /// </summary>
    public override bool canExecute(ScenarioController sController) {
		if (!base.canExecute(sController)) return false;
        return true;
	}

    /// <summary>
    /// Fails without starting the battle when TryCreateBattleController yields no controller for
    /// the last recorded battle region. On success it registers a fortress assault if one was
    /// recorded, gives the controller the phase modifiers and clears round progress, so that the
    /// first getNextRound call starts at the first round type.
    /// </summary>
    public override bool execute(ScenarioController sController) {
        if (!base.execute(sController)) return false;

        Region battleRegion = sController.Regions.lastBattleRegion;
        Structure assaultedFortress = sController.Regions.lastAssaultedFortress;

        BattleController.TryCreateBattleController(battleRegion, GM.currentSide, out battleCtlr, assaultedFortress);
        if (battleCtlr == null) {
            sController.Regions.ResetBattleData();  // to recreate the data if the attacker canceled the first battle fase
            return false;
        }

        if (assaultedFortress != null) {
            sController.Structures.addAssault(GM.regions.lastAssaultedFortress);
        }
            
        // Order matters here: the controller receives the full modifier set, BattleForceDices
        // included, before those modifiers are removed from the phase.
        battleCtlr.UpdateModificators(GetModifiers());
        RemoveModifiers(ModificatorEffectType.BattleForceDices, true);
           
        sController.Phases.onNewBattleStarted(battleCtlr);

        // Set to -1 so the first getNextRound call increments it to 0 and selects the first round
        // type of the order for this battle's domain.
        roundTypeOrderIndex = -1;
        currentRoundType = null;
        mainRoundExecuted = false;    
        roundsExecutedAfterMain = 0;
        overrideRoundNumber = false;
        roundsToExecuteAfterMain = -1;

        return true;
    }

    /// <summary>
    /// Locks the map for the battle scene: user interaction is turned off, anchors are hidden and
    /// the HUD stacking value is hidden. endExecute(Map) shows the anchors again and retreat turns
    /// user interaction back on.
    /// </summary>
    public override bool applyMapModification(Map map) {
        if (!base.applyMapModification(map)) return false;
        
        map.setUserInteractions(false, true);
        map.showAnchors(false);

        GSM.hud.OnStackingValueHidden();
        return true;
    }

    /// <summary>
    /// Cleans the map after the battle scene: dead units are removed, the battle region's outgoing
    /// anchors are hidden when the region has a view, the HUD is refreshed and anchors are shown
    /// again.
    /// </summary>
    public override bool endExecute(Map map) {
        if (!base.endExecute(map)) return false;

        map.removeDeadUnits(true);

        RegionView regionView = map.viewFor(battleCtlr.Region);
        if (regionView != null)
        {
            regionView.hideAnchorsOut();
        }
        
        GSM.hud.updateHUDInfos();
        map.showAnchors(true);
        return true;
    }

    /// <summary>
    /// Settles the battle in a fixed order. Statistics are taken from the controller first; then
    /// leaders, retreat and captures change the board; then the elimination gains, which include
    /// units killed while retreating, are stored before victory points and treasury are applied;
    /// the next phase is chosen last.
    /// </summary>
    public override bool endExecute(ScenarioController sc) {
        if (!base.endExecute(sc)) return false;

        sc.Regions.ResetBattleData();  // to recreate the data if the attacker canceled the first battle fase

        // Taking statistics
        StatisticBattle sBattle = StatisticBattle.getBattleStatistics(battleCtlr);
        MonoSingleton<StatisticManager>.Instance.addStatisticBattle(sc.Current.currentTurn, sc.Players.current, sBattle);
        // Both accumulators start from default. The next two calls add what getEliminationGains
        // reports for each side's actual units, and killStackOnFailedRetreat and the immobile-unit
        // step in retreat add to the same totals later.
        attackEliminationGains = default;
        defenseEliminationGains = default;
        CountEliminationGains(battleCtlr.AttackerActualUnits);
        CountEliminationGains(battleCtlr.DefenderActualUnits);

        // The combat leader of each side is passed to ManageDeadLeader before the retreat moves
        // stacks away from the battle region.
        sc.Units.ManageDeadLeader(sc, battleCtlr.CombatLeader(BattleRole.Defender), battleCtlr.Region, null);
        sc.Units.ManageDeadLeader(sc, battleCtlr.CombatLeader(BattleRole.Attacker), battleCtlr.Region, null);

        // Units of the losing side that withoutDead keeps but that are dead or not On_Map;
        // captureUnits treats them like killed units. Any result of Loser() other than Attacker
        // selects the defender's units.
        UnitStack extraDead =
            (battleCtlr.Loser() == BattleRole.Attacker ? battleCtlr.AttackerActualUnits : battleCtlr.DefenderActualUnits)
            .withoutDead()
            .NewStackWith(unit => unit.IsDead || unit.PoolStatus != UnitStatusType.On_Map);

        // Retreat runs before captures, so the anchor lists it walks do not yet contain units
        // converted for the winner.
        retreat(sc, sBattle);
        captureUnits(sc, sBattle, false, extraDead);

        // Eliminate unit gains
        sBattle.setKilledUnitGains(attackEliminationGains);
        sBattle.setKilledUnitGains(defenseEliminationGains);

        updateVP(sBattle);
        updateTreasury(sBattle);

        // For a fortress assault the region's structure is told who won, after retreat may already
        // have changed the fortress's nationality.
        if (battleCtlr.IsFortressAssault) {
            battleCtlr.Region.structure.OnAssaultOver(battleCtlr.Winner());
        }

        // Achievements are tracked only for a human current player. The battle count and that
        // player's kills are added whatever the outcome, while domain wins, ACH_CAESAR and VP are
        // added only when that player's side won.
        if (sc.Players.current.isHuman) {
            ACHM.add(AchievementStatType.StatBattleDone, 1);

            if (sBattle.winnerSide == sc.Players.current.nationSide) {
                if (battleCtlr.Domain == DomainType.Sea) {
                    ACHM.add(AchievementStatType.StatBattleSeaWon, 1);
                }
                else if (battleCtlr.Domain == DomainType.Land) {
                    ACHM.add(AchievementStatType.StatBattleLandWon, 1);
                }

                if (sBattle.winnerHasNoDeathAndPanics) {
                    ACHM.set(AchievementType.ACH_CAESAR);
                }

                ACHM.add(AchievementStatType.StatVP, sBattle.battleVP);
            }

            ACHM.add(AchievementStatType.StatKilledUnit, sBattle.killedBySide(sc.Players.current.nationSide));
        }

        // Breakthrough takes precedence. Otherwise, if the current player still has battles in
        // this domain, or, for a land battle, possible fortress assaults, the matching pre-battle
        // phase is queued again; if none remain, discarded assaults are cleared and the domain's
        // details phase follows. A domain other than Land or Sea leaves overrideNextPhase
        // unchanged.
        if (breakthrough()) {
            sc.Phases.overrideNextPhase = GamePhaseType.Breakthrough;
        }
        else {
            List<Region> battleRegions = sc.Regions.battleList(battleCtlr.Domain, sc.Players.current);
            if (sBattle.domain == DomainType.Land) {
                List<Region> assaults = sc.Regions.possibleFortressAssaults(sc);
                if (!ListUtil.isNullOrEmpty(assaults)) {
                    // battleList may return null, so a list is created only when there are
                    // assaults to add.
                    if (battleRegions == null) battleRegions = new List<Region>();
                    battleRegions.AddRange(assaults);
                }
            }

            if (!ListUtil.isNullOrEmpty(battleRegions)) {
                if (battleCtlr.Domain == DomainType.Land) {
                    sc.Phases.overrideNextPhase = GamePhaseType.PreGroundBattle;
                }
                else if (battleCtlr.Domain == DomainType.Sea) {
                    sc.Phases.overrideNextPhase = GamePhaseType.PreNavalBattle;
                }
            }
            else {
                PhasePreGroundBattle.clearDiscardedAssaults();

                if (battleCtlr.Domain == DomainType.Land) {
                    sc.Phases.overrideNextPhase = GamePhaseType.BattleGroundDetails;
                }
                else if (battleCtlr.Domain == DomainType.Sea) {
                    sc.Phases.overrideNextPhase = GamePhaseType.BattleNavalDetails;
                }
            }
        }

        this.removeBattleModificators();
        // Para reiniciar el estado de resupply
        battleCtlr.AttackerUnits.resetShoots();
        battleCtlr.DefenderUnits.resetShoots();
        
        return true;
    }

    /// <summary>
    /// Strips the modificators tied to the Battle phase from both sides' unit stacks; endExecute
    /// calls it after the next phase has been chosen.
    /// </summary>
    public void removeBattleModificators() {
        battleCtlr.AttackerUnits.removeModificators(GamePhaseType.Battle, true);
        battleCtlr.DefenderUnits.removeModificators(GamePhaseType.Battle, true);
    }

    /// <summary>
    /// Makes each side's units visible, skipping a side whose stack is empty.
    /// </summary>
    public void revealHiddenUnits() {
        if (Util.isNotEmpty(battleCtlr.AttackerUnits))
        {
            battleCtlr.AttackerUnits.setHidden(false);
        }

        if (Util.isNotEmpty(battleCtlr.DefenderUnits))
        {
            battleCtlr.DefenderUnits.setHidden(false);
        }
    }

    /// <summary>
    /// Removes dead units and clears panics in every unit anchor of the region, tolerating a null
    /// anchor list or null entries. retreat calls it before deciding who retreats, so dead units
    /// are not moved, and again after all moves are scheduled.
    /// </summary>
    static void UpdateDeathAndPanic(Region region)
    {
        List<RegionAnchorUnit> units = region.unitsAnchors();
        int count = units?.Count ?? 0;

        for (int i = 0; i < count; ++i)
        {
            units[i]?.removeDeadUnits(GM.units);
            units[i]?.resetPanics();
        }
    }

    #endregion

    #region scenario controller methods

    /// <summary>
    /// True only when the attacker won, the winner's side allows breakthroughs, and the stack
    /// CombatUnits returns for the winner has breakthrough units for the side's
    /// consecutiveBreakthroughs count. A null winner side skips the canBreakthrough test.
    /// </summary>
    public bool breakthrough() {
        if (battleCtlr.WinnerPlayer != battleCtlr.Attacker) return false;

        NationSide? side = battleCtlr.WinnerPlayer?.nationSide;
        if (side != null && !side.canBreakthrough) return false;

        UnitStack stack = battleCtlr.CombatUnits(battleCtlr.Winner(), true, false);
        return stack != null && stack.hasBreakthroughUnits(battleCtlr.WinnerPlayer.nationSide.consecutiveBreakthroughs);
    }

    #endregion

    #region unit controller methods

    /// <summary>
    /// Turns killed units into captured units for the winner. A dead unit qualifies when it has a
    /// ConvertInto unit that is not already On_Map, the dead unit's nation was on the losing side
    /// and the converted unit's nation is on the winning side. With simulate true only the capture
    /// is recorded in the statistics; unit status, anchors and views are left alone.
    /// </summary>
    public static void captureUnits(ScenarioController sc, StatisticBattle sBattle, bool simulate = false, UnitStack extraDeadUnits=null) {
        if (sc == null || sBattle == null) throw new ArgumentNullException();
        // Nothing is captured unless the winner still has at least one engaged unit that is not
        // dead and has a land move domain, so a victory held only by units without a land move
        // domain captures nothing.
        if (sBattle.engagedUnits.withoutDead().withSide(sBattle.winnerSide).withMoveDomain(DomainType.Land).count == 0) return;

        UnitStack deadUnits = new UnitStack();
        deadUnits.AddStack(sBattle.killedUnits);
        deadUnits.AddStack(extraDeadUnits);
        // Killed units and extraDeadUnits together; an empty set ends here, before the region view
        // is needed.
        if (deadUnits.count == 0) return;

        RegionView regionView = sc.Regions.viewForRegion(sBattle.region);
        if (regionView == null) throw new Exception("Cannot find battle region");

        List<RegionAnchorUnit> units = sBattle.region.unitsAnchors();

        DomainType newUnitDomain = sBattle.domain;
        for (int i = 0; i < deadUnits.count; i++) {
            Unit deadUnit = deadUnits[i];
            if (deadUnit == null || deadUnit.ConvertInto == null || deadUnit.ConvertInto.PoolStatus == UnitStatusType.On_Map) continue;

            Unit unit = deadUnit.ConvertInto;
            NationSide side = GM.nationSides.sideFor(deadUnit.Nation);         // Que hubiese sido mio antes del combate
            NationSide newUnitSide = GM.nationSides.sideFor(unit.Nation);   // Que son suyas ahora
            if (side != sBattle.loserSide || newUnitSide != sBattle.winnerSide) continue;

            // Open field: the converted unit must move in the battle domain, otherwise it goes to
            // an air anchor if it can fly, else it is skipped. In a naval battle, a unit with land
            // and air domains joins an air anchor and a land-only unit is not captured. In an
            // assault, only pure-air units without an airport and pure-sea units without a port
            // are skipped.
            if (sBattle.assaultedFortress == null) {
                if (!unit.HasMoveDomain(sBattle.domain)) {
                    if (!unit.HasMoveDomain(DomainType.Air)) continue;
                    newUnitDomain = DomainType.Air;
                }
                else {
                    newUnitDomain = sBattle.domain;
                }
            }
            else {
                if ((unit.HasSingleMoveDomain(DomainType.Air) && !sBattle.assaultedFortress.IsAirport) ||
                    (unit.HasSingleMoveDomain(DomainType.Sea) && !sBattle.assaultedFortress.IsPort)) {
                    continue;
                }
            }

            if (!simulate) {
                GM.units.SetUnitStatus(unit, UnitStatusType.On_Map);
            }

            // Recorded in simulate mode as well.
            sBattle.addCapture(deadUnit, unit);

            if (!simulate) {
                if (sBattle.assaultedFortress == null) {
                    // Joins the first anchor in the region that has the unit's domain and a nation
                    // on the winning side; when there is none, a new anchor and its view are
                    // created holding that unit alone.
                    RegionAnchorUnit? unitAnchor = units.FirstOrDefault(anchor => anchor.hasMoveDomain(newUnitDomain) && newUnitSide.contains(anchor.nation));
                    if (unitAnchor != null) {
                        unitAnchor.addUnit(sc.Units, unit);
                    }
                    else {
                        RegionAnchorUnit newUnitAnchor = new RegionAnchorUnit(sBattle.region, sc.Units, new UnitStack(unit));
                        sBattle.region.addAnchor(newUnitAnchor);
                        regionView.createNewAnchorView(newUnitAnchor);
                    }
                }
                else {
                    sBattle.assaultedFortress.AddUnit(sc.Units, unit);
                }
            }
        }

        // Battle symbols are refreshed once after all captures rather than per unit.
        if (!simulate) regionView.updateAnchorsView(RegionAnchorType.BattleSymbol);
    }

    /// <remarks>Si el atacante es derrotado a campo abierto,
    /// irá cayendo en retirada ordenada (uno a uno, según el orden de entrada en combate)
    /// hacia la provincia de la que procedía con independencia del grado de ocupación, fortificación o hostilidad existente.
    /// 
    /// El derrotado por cualquier causa distinta a lo anterior
    /// deberá cumplir las condiciones generales anteriormente indicadas,  intentando replegarse en primer lugar hacia la
    /// provincia que fue origen de la invasión</remarks>
    private void retreat(ScenarioController sController, StatisticBattle sBattle) {
        // Restores the map (HUD, interaction, camera on the region) and, when a land battle is won
        // by an attacker that still has usable land units, hands the region or the assaulted
        // fortress to the winner. It then picks the retreating side, merges that side's support
        // units into a combat anchor and sends each of its anchors away, killing what cannot
        // leave. Finally it updates leaders, siege, blockades and views, and clears scheduled
        // loads.
        Region region = battleCtlr.Region;
        movingRetreatAnchors = 0;
        autoSaveDone = false;
        // Set only when the region itself changes nationality, so blockades are recomputed at the
        // end.
        bool atkWinNationChanged = false;

        // True for a land battle in which the attacker still has at least one unit that is not
        // panicked, not dead, not a leader and can move on land; it gates both the change of
        // nationality and whether a winning attacker must retreat.
        bool atkWonButFled = battleCtlr.Domain == DomainType.Land
            && battleCtlr.AttackerUnits != null
            && battleCtlr.AttackerUnits.withoutPanicked()
            .withoutDead()
            .withoutCategory(UnitCategoryType.Leader)
            .withMoveDomain(DomainType.Land)
            .count > 0;

        GSM.hud.show();
        GSM.map.setUserInteractions(true);
        // The camera keeps its current z and centres on the region.
        GSM.map.moveTo(new Vector3(region.position.x, region.position.y, MonoSingleton<CameraManager>.Instance.localPosition.z));

        region.setInBattle(false);

        // Kept in a field because RegroupUnitsForRetreat reads it; without a view for the battle
        // region the whole retreat is skipped.
        battleRegionView = sController.Regions.viewForRegion(region);
        if (battleRegionView == null) return;
        
        battleRegionView.updateAnchorsView(RegionAnchorType.BattleSymbol);

		// Ownership changes only when the land attacker won and kept usable units: an assault
		// changes the fortress's nationality from its current side to the winner's side, and an
		// open-field battle changes the region's nationality using the current scenario year. The
		// tension changes either call reports are summed into the scenario's tensionIndex.
		if (region.domain == DomainType.Land && battleCtlr.Winner() == BattleRole.Attacker && atkWonButFled) {
            List<SideResourcesTension> srtList;

            if (battleCtlr.IsFortressAssault) {
                Structure fortress = sBattle.region.structure;
                NationSide fortressSide = sController.NationSides.sideFor(fortress.Nation);
                srtList = GM.structures.changeNationality(fortress, true, sController, sBattle.region.nation, fortressSide, sBattle.winnerSide);
            }
            else {
                atkWinNationChanged = true;
                srtList = sController.Regions.changeNationality(sController, region, battleCtlr.WinnerPlayer.nationSide, GM.currentScenario.currentDate.date.Year, false, false);
            }

            if (srtList.Count > 0) {
                sBattle.setSRT(srtList);
                int tiSum = SideResourcesTension.sumTIChanges(srtList);

                if (tiSum != 0) {
                    sController.Current.tensionIndex += tiSum;
                }
            }

            battleRegionView.updateAnchorsView(RegionAnchorType.NationFlag);
            battleRegionView.updateColor();
            if (battleRegionView.sideColorOn) {
                battleRegionView.showSideColor();
            }
        }

        // First pass, so dead units and panics from the battle do not affect the retreat decisions
        // below.
        UpdateDeathAndPanic(region);

        BattleRole retreatingRole;

        // The attacker retreats when it lost, or in a land battle when it has no usable land unit
        // left and VoluntaryRetreat is not set; otherwise the defender retreats. For example, an
        // attacker that wins a land battle with all its land units panicked still retreats.
        if (battleCtlr.Loser() == BattleRole.Attacker || (battleCtlr.Domain == DomainType.Land && !atkWonButFled && !battleCtlr.VoluntaryRetreat)) {
            retreatingRole = BattleRole.Attacker;
        }
        else {
            retreatingRole = BattleRole.Defender;
        }

        // An attacker of a fortress assault never retreats; this return also skips the leader,
        // siege, view and cleanup steps below.
        if (retreatingRole == BattleRole.Attacker && battleCtlr.IsFortressAssault) return;

        // Done before the anchor list is read, so the merged support anchors are gone and their
        // units move with the combat anchor.
        RegroupUnitsForRetreat(retreatingRole);

        List<RegionAnchorUnit>? anchorList;
        if (retreatingRole == BattleRole.Attacker) {
            anchorList = region.getAlliedUnitAnchors(battleCtlr.Attacker);
        }
        else {
            anchorList = region.getAlliedUnitAnchors(battleCtlr.Defender);
        }

        if (anchorList == null) return;

        // Shared by every anchor in this retreat, so units that GetRetreatRegionsGenericCase
        // schedules into a region for one anchor count against that region's stacking for the
        // anchors that follow.
        Dictionary<Region, UnitStack> stackingBalance = new Dictionary<Region, UnitStack>();
        for (int i = 0; i < anchorList.Count; i++) {
            RegionAnchorUnit anchor = anchorList[i];
            if (anchor == null || anchor.unitCount == 0) continue;

            UnitStack stack = anchor.toStack;
            RegionAnchorUnitView? unitView = battleRegionView.unitViewFor(anchor);

            // Units that cannot move die with cause CannotRetreat before any move is made, and
            // their value is added to the elimination gains.
            UnitStack immobileStack = stack.immobileUnits();
            if (Util.isNotEmpty(immobileStack)) {
                stack.remove(immobileStack);
                sController.Units.KillStack(immobileStack, UnitDamageCause.CannotRetreat, unitView.region.id);
                CountEliminationGains(immobileStack);
                unitView.RemoveDeadUnits(true);
            }

            // Air anchors go back to their origin whichever side retreats. An anchor made only of
            // non-bombing helicopters moves as a whole; otherwise helicopters are split off and
            // sent back first, then the non-bombing remainder is split off and sent to its origin.
            // With no such remainder, the original view is sent with whatever is left in it.
            if (anchor.mainMoveDomain == DomainType.Air) {
                if (unitView == null) continue;

                UnitStack helicopters = stack.helicopters().withoutBombing();
                if (helicopters.count != 0 && stack.count == helicopters.count) {
                    retreatMoveToOriginHelicopter(unitView);
                }
                else {
                    if (helicopters.count > 0) {
                        RegionAnchorUnitView? helicopterView = unitView.Split(helicopters, true);
                        retreatMoveToOriginHelicopter(helicopterView);
                    }
                    UnitStack airplanes = stack.withoutBombing();
                    if (helicopters.count > 0) {
                        airplanes.remove(helicopters);
                    }
                    if (airplanes.count > 0) {
                        unitView = unitView.Split(airplanes, true);
                    }
                    retreatMoveToOrigin(unitView);
                }
                continue;
            }

            if (retreatingRole == BattleRole.Attacker) {
                retreatForAttacker(sController, unitView, stackingBalance);
            }
            else {
                retreatForDefender(sController, anchor, stackingBalance);
            }
        }

        // Runs after the retreat moves are scheduled and after the units that could not retreat
        // were killed.
        sController.Units.ManageDeadLeaders(sController, sBattle.engagedUnits, region, region.structure);

        UpdateDeathAndPanic(region);

        // Siege state is recomputed for the region's current ownership and occupants.
        PhaseSiege.SetSiege(region, SiegeRules.IsInSiege(region, sController));

        if (battleRegionView != null) {
            battleRegionView.updateAnchorsView(RegionAnchorType.Structure);
            battleRegionView.updateUnitAnchorsView();
        }

        if (atkWinNationChanged) {
            PhaseSiege.updateBlockades(region, sController, GSM.map);
        }

        // While moves are pending the next automatic save is skipped; onEndRetreatMove saves
        // instead once the last move finishes.
        if (movingRetreatAnchors > 0) {
            MonoSingleton<GlobalManager>.Instance.skipNextAutoSave = true;
        }

        GM.units.ClearScheduledLoads();
        GM.structures.resetVirtualStackingValue();
    }

    /// <summary>
    /// Sends one defender anchor away. Air anchors are left to the air handling in retreat. With
    /// the BattleRetreatToSea effect the stack is handed to an adjacent fleet and nothing else is
    /// tried. Otherwise a friendly fortress in the battle region is tried first or last depending
    /// on sRule_retreatPriorToFortress, the units are split across the regions
    /// GetRetreatRegionsGenericCase found, and whatever stays in the original view dies.
    /// </summary>
    private void retreatForDefender(ScenarioController sController, RegionAnchorUnit retreatAnchor, Dictionary<Region, UnitStack> stackingBalance) {
        if(retreatAnchor == null)
        {
            return;
        }
        DomainType anchorDomain = retreatAnchor.mainMoveDomain;
        if (anchorDomain == DomainType.Air) return;

        // Special effect: They are magically transported to the nearest port
        if (battleCtlr.GetModifiers().hasEffect(ModificatorEffectType.BattleRetreatToSea)) {
            retreatAdjacentFleet(sController, retreatAnchor);
            return;
        }

        RegionAnchorUnitView? retreatAnchorView = sController.Regions.viewForRegion(battleCtlr.Region).unitViewFor(retreatAnchor);
        if (sController.Current.sRule_retreatPriorToFortress &&
            retreatToFortress(sController, battleCtlr.Region, retreatAnchorView)) {
            return;
        }

        Dictionary<Region, UnitStack> retreatRegions = GetRetreatRegionsGenericCase(
            BattleRole.Defender,
            retreatAnchor.toStack,
            battleCtlr.Region,
            stackingBalance);

        // With the fortress-priority rule off, the fortress is the fallback only when no retreat
        // region was found.
        if (DictionaryUtil.isNullOrEmpty(retreatRegions) &&
            !sController.Current.sRule_retreatPriorToFortress &&
            retreatToFortress(sController, battleCtlr.Region, retreatAnchorView)) {
            return;
        }

        if (DictionaryUtil.isNotEmpty(retreatRegions)) {
            foreach (var retreatRegionToUnitStackArg in retreatRegions) {
                if (Util.isNullOrEmpty(retreatRegionToUnitStackArg.Value)) continue;

                // Each part is split out of the original view, so the units still in it afterwards
                // are the ones no region took.
                RegionAnchorUnitView? splittedAnchorView = retreatAnchorView.Split(retreatRegionToUnitStackArg.Value, true);
                retreatCommon(battleCtlr.Defender.nationSide, retreatRegionToUnitStackArg.Key, splittedAnchorView, anchorDomain, stackingBalance);
            }

            if (!retreatAnchorView.destroyed && Util.isNotEmpty(retreatAnchorView.units)) {
                killStackOnFailedRetreat(GM.units, retreatAnchorView?.units);
            }
        }
        else {
            killStackOnFailedRetreat(GM.units, retreatAnchorView?.units);
        }
    }

    /// <summary>
    /// Sends one attacker anchor view away group by group: SplitByPreviousRegion yields one view
    /// per region the units came from. Each non-air group tries, in order, an adjacent fleet under
    /// BattleRetreatToSea, the battle region's fortress, the second-to-last region of its last
    /// movement path, and then the generic retreat regions; units that nothing takes die.
    /// </summary>
    private void retreatForAttacker(ScenarioController sController, RegionAnchorUnitView retreatAnchorView, Dictionary<Region, UnitStack> stackingBalance) {
        if (retreatAnchorView == null) {
            return;
        }
        List<RegionAnchorUnitView> splittedAnchorViews = retreatAnchorView.SplitByPreviousRegion();
        if (ListUtil.isNullOrEmpty(splittedAnchorViews)) {
            return;
        }
        for(int i=0; i < splittedAnchorViews.Count; i++) {
            RegionAnchorUnitView splittedAnchorView = splittedAnchorViews[i];
            RegionAnchorUnit splittedAnchor = splittedAnchorView.GetAnchorUnit();
            DomainType anchorDomain = splittedAnchor.mainMoveDomain;

            if (anchorDomain == DomainType.Air) {
                continue;
            }

            // Special effect: They are magically transported to the nearest port
            if (battleCtlr.GetModifiers().hasEffect(ModificatorEffectType.BattleRetreatToSea)) {
                if (!retreatAdjacentFleet(sController, splittedAnchor)) {
                    killStackOnFailedRetreat(sController.Units, splittedAnchor?.toStack);
                }
                continue;
            }

            UnitStack stack = splittedAnchor.toStack;

            // The fortress is tried first only when the last movement path has exactly one region
            // and the fortress-priority rule is on.
            RegionList path = splittedAnchor.LastMovementPath(0);
            Region retreatRegion = null;
            if (path != null
                && path.Count == 1
                && sController.Current.sRule_retreatPriorToFortress
                && retreatToFortress(sController, battleCtlr.Region, splittedAnchorView)) {
                continue;
            }

            if (path != null && path.Count > 1) {
                // A land group whose candidate is a sea region tries a fleet there and falls
                // through to the generic search if none takes it; any other candidate must pass
                // isRegionValidForRetreat with overstacking counted against the units already
                // scheduled there.
                Region possibleRetreatRegion = path[path.Count - 2];
                if (anchorDomain == DomainType.Land && possibleRetreatRegion.domain == DomainType.Sea) {
                    if (retreatAdjacentFleet(GM.sc, splittedAnchor, possibleRetreatRegion)) {
                        continue;
                    }
                }
                else {
                    UnitStack regionScheduledUnitStack = new UnitStack();
                    if (stackingBalance.ContainsKey(possibleRetreatRegion)) {
                        regionScheduledUnitStack = stackingBalance[possibleRetreatRegion];
                    }

                    int freeStackingValue;
                    if (isRegionValidForRetreat(possibleRetreatRegion, stack, battleCtlr.Attacker.nationSide, regionScheduledUnitStack, false, out freeStackingValue)) {
                        retreatRegion = possibleRetreatRegion;
                    }
                }
            }

            if (retreatRegion != null) {
                retreatCommon(battleCtlr.Attacker.nationSide, retreatRegion, splittedAnchorView, anchorDomain, stackingBalance);
            }
            else {
                // If the loser cannot retreat to the Battle region provide advanced steps for retreating
                Dictionary<Region, UnitStack> retreatRegions = GetRetreatRegionsGenericCase(
                    BattleRole.Attacker,
                    splittedAnchor.toStack,
                    battleCtlr.Region,
                    stackingBalance);

                // Read with short-circuiting: when regions were found or the fortress-priority
                // rule is on, retreatToFortress is not called and the block runs; otherwise the
                // fortress is tried and the block runs only if that fails. With the rule on and no
                // regions found, every unit of the group dies without a fortress attempt here.
                if (!DictionaryUtil.isNullOrEmpty(retreatRegions)
                    || sController.Current.sRule_retreatPriorToFortress
                    || !retreatToFortress(sController, battleCtlr.Region, splittedAnchorView)) {
                    if (DictionaryUtil.isNotEmpty(retreatRegions)) {
                        foreach (var retreatRegionToUnitStackArg in retreatRegions) {
                            if (Util.isNullOrEmpty(retreatRegionToUnitStackArg.Value)) continue;

                            // Partitionated unit stack view between all retreat regions
                            RegionAnchorUnitView? partitionedAnchorView = splittedAnchorView.Split(retreatRegionToUnitStackArg.Value, true);
                            if (partitionedAnchorView == null) continue;

                            retreatCommon(battleCtlr.Attacker.nationSide, retreatRegionToUnitStackArg.Key, partitionedAnchorView, anchorDomain, stackingBalance);
                        }

                        if (!splittedAnchorView.destroyed && Util.isNotEmpty(splittedAnchorView.units)) {
                            killStackOnFailedRetreat(GM.units, splittedAnchorView?.units);
                        }
                    }
                    else {
                        killStackOnFailedRetreat(GM.units, splittedAnchorView?.units);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves one view into one retreat region. Both regions are marked MoveRetreatBattle before the
    /// move. If the units exceed the stacking the region has left after the units already scheduled
    /// there, the excess is killed first. The view then joins the last-listed allied anchor of the
    /// same main domain in the target, or moves on its own when there is none.
    /// </summary>
    private void retreatCommon(NationSide side, Region retreatRegion, RegionAnchorUnitView retreatAnchorView, DomainType retreatDomain, Dictionary<Region, UnitStack> stackingBalance) {
        if (retreatAnchorView == null) {
            return;
        }
        // A null region kills all the view's units.
        if (retreatRegion == null) {
            killStackOnFailedRetreat(GM.units, retreatAnchorView?.units);
            return;
        }

        RegionList path = null;
        retreatRegion.state = RegionState.MoveRetreatBattle;
        battleCtlr.Region.state = RegionState.MoveRetreatBattle;

        path += retreatRegion;

        UnitStack regionScheduledUnitStack = new UnitStack();
        if (stackingBalance.ContainsKey(retreatRegion)) {
            regionScheduledUnitStack = stackingBalance[retreatRegion];
        }

        // Kill units exceeded due to difficult retreat
        int localFreeStackingValue;
        float excess = MovementRules.GetExcessStackingValue(
            side,
            retreatRegion,
            retreatAnchorView.units,
            retreatDomain,
            regionScheduledUnitStack,
            out localFreeStackingValue);
        if (excess > 0) {
            applyDifficultRegionDeaths(GM.sc, excess, retreatAnchorView);
        }

        RegionAnchorUnit? retreatTo = null;
        List<RegionAnchorUnit> anchors = retreatRegion.getAlliedUnitAnchors(side);

        if (ListUtil.isNotEmpty(anchors)) {
            for (int i = anchors.Count - 1; i >= 0 && retreatTo == null; i--) {
                if (anchors[i].mainMoveDomain == retreatDomain) {
                    retreatTo = anchors[i];
                }
            }
        }

        RegionAnchorUnitView? retreatRegionView = GM.sc.Regions.viewForRegion(retreatRegion)?.unitViewFor(retreatTo);
        if (retreatTo != null) {
            retreatMove(retreatAnchorView, retreatRegionView, path);
        }
        else {
            retreatMove(retreatAnchorView, path);
        }
    }

    /// <summary>
    /// Regroups the support units of the retreating side's non-air anchors in the battle region
    /// into its largest combat anchor, so that combat units are not left without support.
    /// </summary>
    private void RegroupUnitsForRetreat(BattleRole retreatingRole) {
        List<RegionAnchorUnit>? retreatingAnchors = retreatingRole == BattleRole.Attacker
            ? battleCtlr.Region.getAlliedUnitAnchors(battleCtlr.Attacker)
            : battleCtlr.Region.getAlliedUnitAnchors(battleCtlr.Defender);

        if (retreatingAnchors == null) {
            return;
        }

        List<RegionAnchorUnit> combatAnchors = retreatingAnchors.Where(a =>
            a.mainMoveDomain != DomainType.Air &&
            a.toStack.withCategory(UnitCategoryType.Combat).count > 0).ToList();

        List<RegionAnchorUnit> supportAnchors = retreatingAnchors.Where(a =>
            a.mainMoveDomain != DomainType.Air &&
            a.toStack.withCategory(UnitCategoryType.Combat).count == 0).ToList();

        if (combatAnchors.Count == 0 || supportAnchors.Count == 0) {
            return;
        }

        // OrderByDescending keeps list order for equal counts, so on a tie the first of the
        // largest anchors is chosen.
        RegionAnchorUnit combatAnchor = combatAnchors.OrderByDescending(a => a.toStack.count).First();

        RegionAnchorUnitView? combatAnchorView = battleRegionView.unitViewFor(combatAnchor);
        if (combatAnchorView == null || combatAnchorView.destroyed) {
            return;
        }

        for (int i = 0; i < supportAnchors.Count; i++) {
            RegionAnchorUnit supportAnchor = supportAnchors[i];
            // Support anchors without a view are left where they are.
            if (battleRegionView.unitViewFor(supportAnchor) == null) {
                continue;
            }

            UnitStack supportStack = supportAnchor.toStack;

            // Not updating anchors mainMoveDomain after removing stacks because they stay on the same region on the moment.
            supportAnchor.removeStack(supportStack);
            combatAnchor.addStack(GM.units, supportStack);

            // Remove the old support anchor that stayed without any unit
            battleRegionView.removeAnchorView(supportAnchor, false);
        }

        // Make the main anchor recalculate the mainMoveDomain for reflecting the change.
        combatAnchorView.UpdateView();
    }

    /// <summary>
    /// Kills the stack with cause CannotRetreat in the battle region and adds its elimination
    /// gains; a null or empty stack does nothing.
    /// </summary>
    private void killStackOnFailedRetreat(UnitController unitCtrl, UnitStack stack)
    {
        if (!Util.isNullOrEmpty(stack))
        {
            unitCtrl.KillStack(stack, UnitDamageCause.CannotRetreat, battleCtlr.Region.id);
            CountEliminationGains(stack);
        }
    }

    /// <summary>
    /// Values the same stack twice, once for each side, and adds each result to that side's
    /// accumulator.
    /// </summary>
    private void CountEliminationGains(UnitStack stack)
    {
        defenseEliminationGains.Add(stack.getEliminationGains(battleCtlr.Defender.nationSide));
        attackEliminationGains.Add(stack.getEliminationGains(battleCtlr.Attacker.nationSide));
    }

    /// <summary>
    /// Loads the anchor's units onto allied fleets in adjacent sea regions, or only in the given
    /// region when one is passed. Each fleet's transportableUnits are taken out of the stack; when
    /// nothing is left, the whole view moves onto that fleet's anchor, otherwise the transportable
    /// units are split off and moved. Returns true only when every unit found a fleet.
    /// </summary>
    private bool retreatAdjacentFleet(ScenarioController sController, RegionAnchorUnit? retreatAnchor, Region? region = null) {
        // if all region accept the stack of fleet so retreat move can be executed
        if (retreatAnchor == null) {
            return false;
        }

        Region[] neighbours;
        if (region == null) {
            neighbours = battleCtlr.Region.connectedRegions;
        }
        else {
            neighbours = new Region[]{ region };
        }

        UnitStack cStack = retreatAnchor.toStack;
        NationSide retreatSide = sController.NationSides[cStack];

        RegionView regionView = sController.Regions.viewForRegion(battleCtlr.Region);
        if (regionView == null) {
            return false;
        }

        RegionAnchorUnitView retreatAnchorView = regionView.unitViewFor(retreatAnchor);

        for (int i = 0; i < neighbours.Length; i++) {
            Region neighbour = neighbours[i];
            if (neighbour.domain != DomainType.Sea) continue;
            
            List<RegionAnchorUnit> alliedAnchors = neighbour.getAlliedUnitAnchors(retreatSide);
            if (ListUtil.isNullOrEmpty(alliedAnchors)) continue;

            for (int j = 0; j < alliedAnchors.Count; j++) {
                RegionAnchorUnit? seaAnchor = alliedAnchors[j];
                if (seaAnchor == null) {
                    continue;
                }

                UnitStack seaStack = seaAnchor.stacks.ToUnitStack();
                // A fleet is used only when its stack is not empty, its main domain is sea and
                // canTransportSome returns 0 for the retreating stack.
                if (Util.isNullOrEmpty(seaStack) || seaStack.mainMoveDomain != DomainType.Sea
                    || seaStack.canTransportSome(cStack) != 0) {
                    continue;
                }

                UnitStack transportableUnits = seaStack.transportableUnits(cStack);
                if (Util.isNotEmpty(transportableUnits)) {
                    // Join view of two anchors of the same sea stack, execute move
                    RegionView regionSea = sController.Regions.viewForRegion(neighbour);

                    cStack.remove(transportableUnits);

                    RegionAnchorUnitView? retreatSeaView = (RegionAnchorUnitView)regionSea.viewFor(seaAnchor);
                    if (retreatSeaView != null) {
                        if (cStack.count == 0) {
                            RegionList path = new RegionList();
                            path.add(neighbour);

                            // We need to set this attribute just because it is taken into account by the method that reorders the moves.
                            retreatAnchorView.showMessageOnMove = true;
                            retreatAnchorView.SetForceMove();
                            neighbour.state = RegionState.MoveRetreatBattle;

                            retreatMove(retreatAnchorView, retreatSeaView, path);
                        }
                        else {
                            RegionAnchorUnitView? splited = retreatAnchorView.Split(transportableUnits, true);
                            if (splited != null) {
                                splited.SetForceMove();
                                neighbour.state = RegionState.MoveRetreatBattle;
                                retreatMove(splited, retreatSeaView);
                            }
                        }
                    }
                }
            }

            // Stops scanning further sea regions once all units are loaded.
            if (cStack.count == 0) break;
        }

        // if the stack wasn't empty so we couldn't retreat the fleet
        return cStack.count <= 0;    
    }

    /// <summary>
    /// Moves the view into the battle region's fortification when that structure's side is the
    /// view's side. The region is marked MoveRetreatBattle before the side test, so it is marked
    /// even when the test fails; returns true only when the move started.
    /// </summary>
    private bool retreatToFortress(ScenarioController sController, Region region, RegionAnchorUnitView retreatAnchorView) {
        if (region == null || retreatAnchorView == null)
        {
            return false;
        }

        Structure structure = region.structure;
        if(structure == null || !structure.IsFortification)
        {
            return false;
        }

        NationSide structureSide = sController.NationSides[structure.Nation];
        region.state = RegionState.MoveRetreatBattle;

        return structureSide == retreatAnchorView.nationSide && retreatMove(retreatAnchorView, structure);
    }

    /// <summary>
    /// Dice the available movement areas for a unit to retreat
    /// </summary>
    private bool isRegionValidForRetreat(Region region, UnitStack stack, NationSide side, UnitStack scheduledStack, bool ignoreOverstacking, out int freeStackingValue) {
        // Checks run in order: a non-empty stack, a playable region not in battle, no stacking
        // excess over the scheduled units unless ignoreOverstacking is set, and region.accept
        // returning MoveSelectedPass. A hidden stack is then accepted; otherwise a region owned by
        // another side is refused unless it is in justLostEmptyRegions, and the region must hold
        // no enemy units. freeStackingValue stays 0 when the method returns before the stacking
        // check.
        freeStackingValue = 0;
        if (region == null || Util.isNullOrEmpty(stack)) return false;
        if (!region.playable) return false;

        if (region.isInBattle) return false;

        int excessStacking = MovementRules.GetExcessStackingValue(side, region, stack, stack.mainMoveDomain, scheduledStack, out freeStackingValue);
        if (!ignoreOverstacking && excessStacking > 0) return false;

        Modificator? mod;
        if (region.accept(stack, side, true, out mod, true) != RegionState.MoveSelectedPass) return false;

        if (stack.isHidden()) return true;

        if (side != region.nationSide && region.nationSide != null && (ListUtil.isNullOrEmpty(justLostEmptyRegions) || !justLostEmptyRegions.Contains(region))) {
            return false;
        }

        return !region.hasEnemyUnits(side, false, true);
    }

    #endregion endregion

    #region statistics/player

    /// <summary>
    /// Victory points move by battleVP in opposite directions, plus each side's own structure and
    /// unit amounts. For example, battleVP 3 with winner structure 1 and units 2 gives the winner
    /// +6, and loser structure 0 with units 1 gives the loser -2.
    /// </summary>
    private void updateVP(StatisticBattle sBattle) {
        sBattle.winnerSide.victoryPoints += sBattle.battleVP + sBattle.winnerVPFromRegionStructure + sBattle.winnerVPFromUnits;
        sBattle.loserSide.victoryPoints += -sBattle.battleVP + sBattle.loserVPFromRegionStructure + sBattle.loserVPFromUnits;
    }

    /// <summary>
    /// Each side gets its own unit and region-structure treasury amounts; unlike victory points
    /// there is no shared amount moving between the sides.
    /// </summary>
    private void updateTreasury(StatisticBattle sBattle) {
        sBattle.winnerSide.treasury += sBattle.winnerTreasuryFromUnits + sBattle.winnerTreasuryFromRegionStructure;
        sBattle.loserSide.treasury += sBattle.loserTreasuryFromUnits + sBattle.loserTreasuryFromRegionStructure;
    }

    #endregion

    #region region

    /// <summary>
    /// Completion callback of every retreat move. It resets the moved units' movement, and when the
    /// counter reaches zero it performs the autosave that retreat put off with skipNextAutoSave.
    /// </summary>
    private void onEndRetreatMove(RegionAnchorUnitView unitView, bool noMoveError) {
        unitView.units.resetMove();
        movingRetreatAnchors--;
        if (movingRetreatAnchors == 0 && !autoSaveDone) {
            MonoSingleton<GlobalManager>.Instance.autoSave(true);
            autoSaveDone = true;
        }
    }

    /// <summary>
    /// Sends the view into the fortress. Like the other overloads it hides the path, forces the
    /// move and counts it only when Move returns NoMoveError, so each count has a matching
    /// decrement in onEndRetreatMove.
    /// </summary>
    private bool retreatMove(RegionAnchorUnitView anchorRetreat, Structure fortress) {
        if (anchorRetreat == null) {
            return false;
        }

        anchorRetreat.showPathOnMove = false;
        anchorRetreat.SetForceMove();
        bool result = anchorRetreat.Move(fortress, true, onEndMove: onEndRetreatMove) == MovementManager.NoMoveError;

        if (result) {
            movingRetreatAnchors++;
        }
        return result;
    }

    /// <summary>
    /// Joins an existing anchor without an explicit path; retreatAdjacentFleet uses it for the
    /// units split off onto a fleet.
    /// </summary>
    private bool retreatMove(RegionAnchorUnitView anchorRetreat, RegionAnchorUnitView anchorTo) {
        if (anchorRetreat == null) {
            return false;
        }

        anchorRetreat.showPathOnMove = false;
        anchorRetreat.SetForceMove();
        bool result = anchorRetreat.Move(anchorTo, onEndMove: onEndRetreatMove) == MovementManager.NoMoveError;

        if (result) {
            movingRetreatAnchors++;
        }
        return result;
    }

    /// <summary>
    /// Follows the given path and merges into the target anchor view.
    /// </summary>
    private bool retreatMove(RegionAnchorUnitView anchorRetreat, RegionAnchorUnitView anchorTo, RegionList regionPath) {
        if (anchorRetreat == null) {
            return false;
        }

        anchorRetreat.showPathOnMove = false;
        anchorRetreat.SetForceMove();
        bool result = anchorRetreat.Move(regionPath, anchorTo, onEndRetreatMove) == MovementManager.NoMoveError;

        if (result) {
            movingRetreatAnchors++;
        }
        return result;
    }

    /// <summary>
    /// Follows the given path without a target anchor.
    /// </summary>
    private bool retreatMove(RegionAnchorUnitView anchorRetreat, RegionList regionPath) {
        if (anchorRetreat == null) {
            return false;
        }

        anchorRetreat.showPathOnMove = false;
        anchorRetreat.SetForceMove();
        bool result = anchorRetreat.Move(regionPath, true, onEndMove: onEndRetreatMove) == MovementManager.NoMoveError;

        if (result) {
            movingRetreatAnchors++;
        }
        return result;
    }

    /// <summary>
    /// Sends the units back towards where they came from; MoveToOrigin may split them into several
    /// moves, one per returned entry, and each is counted.
    /// </summary>
    private bool retreatMoveToOrigin(RegionAnchorUnitView anchorRetreat) {
        if (anchorRetreat == null) {
            return false;
        }

        anchorRetreat.showPathOnMove = false;
        anchorRetreat.SetForceMove();
        Dictionary<RegionView, UnitStack> movesToMake = anchorRetreat.MoveToOrigin(onEndMove: onEndRetreatMove);

        bool result = DictionaryUtil.isNotEmpty(movesToMake);
        if (result) {
            movingRetreatAnchors += movesToMake.Count;
        }
        return result;
    }

    /// <summary>
    /// Helicopter variant of the origin move, counted per returned entry in the same way.
    /// </summary>
    private bool retreatMoveToOriginHelicopter(RegionAnchorUnitView? anchorRetreat) {
        if (anchorRetreat == null) {
            return false;
        }

        anchorRetreat.showPathOnMove = false;
        anchorRetreat.SetForceMove();
        Dictionary<RegionView, UnitStack>? movesToMake = anchorRetreat.MoveToOriginHelicopter(onEndRetreatMove);

        bool result = DictionaryUtil.isNotEmpty(movesToMake);
        if (result) {
            movingRetreatAnchors += movesToMake.Count;
        }
        return result;
    }

    /// <summary>
    /// Passes the integer part of the excess to DecimateStack with random loss distribution, so an
    /// excess of 2.5 passes 2 and an excess of 0.5 passes 0; the view is then cleared of dead
    /// units.
    /// </summary>
    private void applyDifficultRegionDeaths(ScenarioController sc, float excessStacking, RegionAnchorUnitView unitView) {
        if (unitView == null || excessStacking <= 0) {
            return;
        }

        UnitStack stack = unitView.GetAnchorUnit().toStack;
        if(Util.isNotEmpty(stack))
        {
            sc.Units.DecimateStack(stack, UnitDamageCause.CannotRetreat, unitView.region.id, (int)excessStacking, LossDistribution.Random);
            unitView.RemoveDeadUnits(true);
        }

        
    }
    #endregion endregion

    #region json methods

    /// <summary>
    /// Reads the round-type catalogue as full entries, dropping any that fail to parse, and the
    /// three domain orders as lists of ids wrapped in placeholder BattleRoundType objects.
    /// updateIdModels must run afterwards to swap the placeholders for catalogue entries. Missing
    /// keys or empty id lists leave the field as it was.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
        if (!base.fromDictionary(parser, fromSave)) {
            return false;
        }

        BattleRoundType roundType;
        if (parser.ContainsKey("roundTypes")) {
            roundTypes = new List<BattleRoundType>();
            List<object> rawRoundTypes = parser["roundTypes"] as List<object>;
            int count = rawRoundTypes.Count;

            for (int i = 0; i < count; i++) {
                roundType = new BattleRoundType();
                if (roundType.fromDictionary(rawRoundTypes[i] as Dictionary<string, object>, fromSave)) {
                    roundTypes.Add(roundType);
                }
            }
        }

        if (parser.ContainsKey("landRoundTypesOrder")) {
            List<Guid> rawLandRoundOrder = ParserUtil.GetGuidList(parser, "landRoundTypesOrder");

            if (ListUtil.isNotEmpty(rawLandRoundOrder)) {
                landRoundOrder = new List<BattleRoundType>();
                int count = rawLandRoundOrder.Count;

                for (int i = 0; i < count; i++) {
                    roundType = new BattleRoundType(rawLandRoundOrder[i]);
                    landRoundOrder.Add(roundType);
                }
            }
        }
        
        if (parser.ContainsKey("assaultRoundTypesOrder")) {
            List<Guid> rawAssaultRoundOrder = ParserUtil.GetGuidList(parser, "assaultRoundTypesOrder");

            if (ListUtil.isNotEmpty(rawAssaultRoundOrder)) {
                assaultRoundOrder = new List<BattleRoundType>();
                int count = rawAssaultRoundOrder.Count;

                for (int i = 0; i < count; i++) {
                    roundType = new BattleRoundType(rawAssaultRoundOrder[i]);
                    assaultRoundOrder.Add(roundType);
                }
            }
        }

        if (parser.ContainsKey("navalRoundTypesOrder")) {
            List<Guid> rawNavalRoundOrder = ParserUtil.GetGuidList(parser, "navalRoundTypesOrder");

            if (ListUtil.isNotEmpty(rawNavalRoundOrder)) {
                navalRoundOrder = new List<BattleRoundType>();
                int count = rawNavalRoundOrder.Count;

                for (int i = 0; i < count; i++) {
                    roundType = new BattleRoundType(rawNavalRoundOrder[i]);
                    navalRoundOrder.Add(roundType);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Resolves the catalogue's own references, then replaces each order placeholder with the
    /// catalogue entry that has the same id. Ids with no match become null and are removed, so an
    /// order can end up shorter than the one in the save.
    /// </summary>
    public override void updateIdModels(ScenarioController sc) {
        if (ListUtil.isNotEmpty(roundTypes)) {
            int count = roundTypes.Count;
            for (int i = 0; i < count; i++) {
                roundTypes[i].updateIdModels(sc);
            }
        }

        if (ListUtil.isNotEmpty(landRoundOrder)) {
            int count = landRoundOrder.Count;
            for (int i = 0; i < count; i++) {
                landRoundOrder[i] = getRoundType(landRoundOrder[i].id);
            }

            landRoundOrder.RemoveAll(item => item == null);
        }
        
        if (ListUtil.isNotEmpty(navalRoundOrder)) {
            int count = navalRoundOrder.Count;
            for (int i = 0; i < count; i++) {
                navalRoundOrder[i] = getRoundType(navalRoundOrder[i].id);
            }

            navalRoundOrder.RemoveAll(item => item == null);
        }
        
        if (ListUtil.isNotEmpty(assaultRoundOrder)) {
            int count = assaultRoundOrder.Count;
            for (int i = 0; i < count; i++) {
                assaultRoundOrder[i] = getRoundType(assaultRoundOrder[i].id);
            }

            assaultRoundOrder.RemoveAll(item => item == null);
        }
    }
    #endregion endregion
    /// <summary>
    /// First catalogue entry with the id, or null when the id is unknown or the catalogue is null
    /// or empty.
    /// </summary>
    public BattleRoundType? getRoundType(Guid id) {
        return ListUtil.isNullOrEmpty(roundTypes) ? null : roundTypes.Find(item => item.id == id);
    }
    #region battle types
    /// <summary>
    /// Position in the active domain order; -1 before the first round, advanced by getNextRound.
    /// </summary>
    private int roundTypeOrderIndex = -1;
    private List<BattleRoundType> roundTypes;
    private List<BattleRoundType> landRoundOrder;
    private List<BattleRoundType> navalRoundOrder;
    private List<BattleRoundType> assaultRoundOrder;
    private BattleRoundType? currentRoundType;
    /// <summary>
    /// Set by retreat for the battle region and read by RegroupUnitsForRetreat.
    /// </summary>
    RegionView? battleRegionView = null;

    /// <summary>
    /// Returns the next round, or null when the battle is over. It stays on the current round type
    /// until that type reports maxExecutionsReached, then advances to the next type in the assault,
    /// land or naval order, checked in that priority; any other domain yields no rounds.
    /// </summary>
    public BattleRound? getNextRound() {
        if (battleCtlr == null) {
            return null;
        }

        // With a cap in force the battle ends once the rounds counted from the main round reach
        // it.
        if (overrideRoundNumber && roundsExecutedAfterMain >= roundsToExecuteAfterMain) {
            return null;
        }

        bool lastRoundType = false;
        // The main flag comes from the round the controller last played, so it becomes true on the
        // call after the main round was handed out.
        if (battleCtlr.CurrentRound != null && battleCtlr.CurrentRound.isMain) {
            mainRoundExecuted = true;
        }

        if (currentRoundType == null || currentRoundType.maxExecutionsReached) {
            roundTypeOrderIndex++;

            List<BattleRoundType>? roundOrder = null;
            if (battleCtlr.IsFortressAssault) {
                roundOrder = assaultRoundOrder;
            }
            else if (battleCtlr.Domain == DomainType.Land) {
                roundOrder = landRoundOrder;
            }
            else if (battleCtlr.Domain == DomainType.Sea) {
                roundOrder = navalRoundOrder;
            }
            else {
                return null;
            }

            // Running off the end of the order normally ends the battle. Under a cap, if the main
            // round has happened, the index steps back so the last round type is reset and reused
            // until the cap is reached; if the main round never happened the battle ends.
            if (roundTypeOrderIndex >= roundOrder.Count) {
                if (overrideRoundNumber) {
                    if (!mainRoundExecuted) {
                        return null;
                    }
                    roundTypeOrderIndex--;
                }
                else {
                    return null;
                }
            }

            currentRoundType = roundOrder[roundTypeOrderIndex];
            currentRoundType.resetExecutions();
            lastRoundType = roundTypeOrderIndex == roundOrder.Count - 1;
        }

        BattleRound? round = currentRoundType.getNextInstance(battleCtlr, overrideRoundNumber);
        if (round != null) {
            round.cardsDone = round.number > 1;

            if (!mainRoundExecuted) {
                // The first instance of a type listed as main for this domain becomes the main
                // round and already counts toward roundsExecutedAfterMain; the check below does
                // not count it again because mainRoundExecuted is still false at this point.
                if ((currentRoundType.mainRoundForDomains?.Contains(battleCtlr.Domain) ?? false) && round.number == 1) {
                    round.isMain = true;
                    roundsExecutedAfterMain++;
                }
            }
            if (mainRoundExecuted) {
                roundsExecutedAfterMain++;
            }

            // isLast needs the type to have been selected during this same call and the round
            // number to equal maxConsecutiveExecutions.
            if (lastRoundType && round.number == currentRoundType.maxConsecutiveExecutions) {
                round.isLast = true;
            }
        }

        return round;
    }

    /// <summary>
    /// Turns the cap on. battleEnds reports whether the rounds already counted meet it: with a cap
    /// of 1 set right after the main round, the count is already 1 and the battle ends.
    /// </summary>
    public void setNumberRoundsAfterMain(int number, out bool battleEnds) {
        overrideRoundNumber = true;
        roundsToExecuteAfterMain = number;
        battleEnds = roundsExecutedAfterMain >= roundsToExecuteAfterMain;
    }

    #endregion battle types

    /// <summary>
    /// Without a cap: the current type's remaining executions plus 1, plus maxConsecutiveExecutions
    /// of every later type, so 1 remaining with later maxima 2 and 3 gives 7. With a cap: the cap
    /// while the main round is current, the cap minus executed plus 1 after it, and before it the
    /// types up to the next main type plus the current remainder, 1 and the cap. Needs
    /// currentRoundType set by getNextRound.
    /// </summary>
    public int remainingRounds() {
        if (battleCtlr == null) {
            return 0;
        }

        int remainingRounds = 0;

        List<BattleRoundType> roundOrder = null;
        if (battleCtlr.IsFortressAssault) {
            roundOrder = assaultRoundOrder;
        }
        else if (battleCtlr.Domain == DomainType.Land) {
            roundOrder = landRoundOrder;
        }
        else if (battleCtlr.Domain == DomainType.Sea) {
            roundOrder = navalRoundOrder;
        }
        if (roundOrder == null) {
            return 0;
        }

        if (overrideRoundNumber) {
            if (battleCtlr.CurrentRound != null && battleCtlr.CurrentRound.isMain) {
                return roundsToExecuteAfterMain;
            }
            else if (mainRoundExecuted) {
                return roundsToExecuteAfterMain - roundsExecutedAfterMain + 1;
            }

            for (int i = roundTypeOrderIndex + 1; i < roundOrder.Count; i++) { // Doesn't enter so remainingRounds == 0 if roundTypeOrderIndex == landRoundOrder.Count - 1
                if (roundOrder[i].mainRoundForDomains != null && roundOrder[i].mainRoundForDomains.Contains(battleCtlr.Domain)) {
                    break;
                }
                else {
                    remainingRounds += roundOrder[i].maxConsecutiveExecutions;
                }
            }

            return currentRoundType.remainingExecutions + 1 + remainingRounds + roundsToExecuteAfterMain;
        }
        else {
            for (int i = roundTypeOrderIndex + 1; i < roundOrder.Count; i++) {
                remainingRounds += roundOrder[i].maxConsecutiveExecutions;
            }

            return currentRoundType.remainingExecutions + 1 + remainingRounds;
        }
    }

    /// <summary>
    /// Plans where a losing stack can go, as a map from region to the units assigned there; units
    /// in no entry cannot retreat and the callers kill them. Path finding starts at the battle
    /// region with regions of other sides excluded, then up to four passes each try at most 10
    /// destinations sorted by the path finder. invalidRegions and stackingBalance carry over
    /// between passes. Returns null for roles Both or None, null inputs, or when the stack cannot
    /// leave the battle region.
    /// </summary>
    public Dictionary<Region, UnitStack> GetRetreatRegionsGenericCase(BattleRole role, UnitStack stack, Region battleRegion, Dictionary<Region, UnitStack> stackingBalance) {
        if (role == BattleRole.Both || role == BattleRole.None || stack == null || battleRegion == null) {
            return null;
        }

        Dictionary<Region, UnitStack> retreatingRegions = new Dictionary<Region, UnitStack>();

        Player retreatingPlayer = role == BattleRole.Attacker ? battleCtlr.Attacker : battleCtlr.Defender;
        NationSide retreatingSide = retreatingPlayer.nationSide;
        DomainType stackDomain = stack.mainMoveDomain;

        PathFinding pf = new PathFinding(battleRegion: battleRegion, stack: stack, domain: stackDomain, movableUnitNation: null);

        if (role == BattleRole.Defender) {
            // Defender cannot retreat through attacked regions
            pf.AddIgnoredRegions(battleCtlr.AttackRegions);

            GM.players.@with(retreatingSide);

            // Allow retreating to just-lost-defense regions only if empty (we cache these regions before the round starts).
            Dictionary<Guid, List<Guid>> lastTurnRegionOwners = new Dictionary<Guid, List<Guid>>();
            // Uses the statistics of this player's previous turn; when there are none, no region
            // counts as just lost.
            StatisticPlayerTurn lastPlayerTurn = MonoSingleton<StatisticManager>.Instance.getPreviousPlayerTurn(GM.sc.CurrentTurn, retreatingPlayer);
            if (lastPlayerTurn != null) {
                lastTurnRegionOwners = lastPlayerTurn.regionOwners;
            }

            justLostEmptyRegions = new HashSet<Region>();
            if (DictionaryUtil.isNotEmpty(lastTurnRegionOwners) && lastTurnRegionOwners.ContainsKey(retreatingPlayer.id)) {
                foreach (Guid gId in lastTurnRegionOwners[retreatingPlayer.id]) {
                    Region regionTryingRet = GM.regions[gId];
                    // A region qualifies when it was listed for this player in that turn, now
                    // belongs to another side, and hasEnemyUnits with arguments true and false
                    // reports no enemy units.
                    if (regionTryingRet.nationSide != null && regionTryingRet.nationSide != retreatingSide && !regionTryingRet.hasEnemyUnits(retreatingSide, true, false)) {
                        justLostEmptyRegions.Add(regionTryingRet);
                    }
                }
            }

            // Player who loses this fight cannot retreat through regions controlled by its
            // enemy, unless just lost and empty; if it's controlled by no one it could retreat
            pf.AddIgnoredRegions(GM.regions.toList.FindAll(r => r.nationSide != null && r.nationSide != retreatingSide && !justLostEmptyRegions.Contains(r) && r != battleRegion));

        }
        else {
            // Player who loses this fight cannot retreat through regions controlled by its
            // enemy, if it's controlled by no one it could retreat
            pf.AddIgnoredRegions(GM.regions.toList.FindAll(r => r.nationSide != null && r.nationSide != retreatingSide && r != battleRegion));
        }

        if (pf.CannotLeaveStartRegion) {
            return null; // The only place left to retreat was the battle region
        }

        // Unit will prefer to not change domain 
        List<DomainType> domainPriority = new List<DomainType>();
        if (stackDomain == DomainType.Land) {
            domainPriority.Add(DomainType.Sea);
        }
        else if (stackDomain == DomainType.Sea) {
            domainPriority.Add(DomainType.Land);
        }

        pf.SetParameters(
            ignoreOverstacking: false,
            ignoreUnexploredCost: true,
            invalidStatesForRetreat: invalidStatesForRetreat,
            domainPriority: domainPriority,
            getEntryExtraCostFromRegion: (r => r.currentTerrain?.allowSupply ?? false ? 0 : 3), // Costs 3 points to enter non-supply regions
            uFloatMaxValue: float.MaxValue,
            forceNationSide: false,
            ignoreExploredCost: true
        );
        
        pf.UpdateRegionCosts(false, Double.MaxValue);
        
        // Set of regions that cannot stack more units in this retreat attempt
        HashSet<Region> invalidRegions = new HashSet<Region>();

        // First retreat using rule constraints:
        //  1- We do not travel across other enemies (unless empty and just lost by us)
        //  2- We only retreat to friendly regions that are connected to supply (and not empty)
        //  4- We only retreat to friendly and neutral empty regions 
        //  5- Note that we do not check neutral controlled regions yet, because we prefer to move to empty regions if possible

        UnitStack toRetreatUnits = new UnitStack(stack);

        // 1 & 2 & 3
        Region[] orderedRegions = pf.GetSortedRegionsWith(
            r1 => regionHasAlliedSupply(r1, retreatingSide),
            false
            );
        // Pass one: destinations that regionHasAlliedSupply accepts, meaning an owned supply
        // source or an allied supply unit present.
        tryRetreatingTowards(toRetreatUnits, retreatingRegions, battleRegion, pf, orderedRegions, retreatingSide, stackingBalance, invalidRegions, 10);
        if (toRetreatUnits.count == 0) {
            return retreatingRegions; // Finish if all units are placed
        }

        // 4
        orderedRegions = pf.GetSortedRegionsWith(
            r2 => (r2.nationSide == retreatingSide || r2.nationSide == null) && !invalidRegions.Contains(r2) && !r2.isInBattle,
            false
            );
        // Pass two: friendly or unowned regions that are not in battle and were not already found
        // invalid.
        tryRetreatingTowards(toRetreatUnits, retreatingRegions, battleRegion, pf, orderedRegions, retreatingSide, stackingBalance, invalidRegions, 10);
        if (toRetreatUnits.count == 0) {
            return retreatingRegions; // Finish if all units are placed
        }

        // Now retreat using rule constraints, but with regions we had previously discarded due to lack of friendly supply regions.

        Region[] neighbours = battleRegion.connectedRegions;

        //  1-  If we still could not retreat, try with neighbore regions (if empty of enemies).
        orderedRegions = pf.GetSortedRegionsWith(
            r4 => (r4.nationSide == retreatingSide || r4.nationSide == null) && neighbours.Contains(r4),
            false
            );
        // Pass three: friendly or unowned regions adjacent to the battle region; invalid ones are
        // not filtered here, but tryRetreatingAlongPath skips them on the path.
        tryRetreatingTowards(toRetreatUnits, retreatingRegions, battleRegion, pf, orderedRegions, retreatingSide, stackingBalance, invalidRegions, 10);
        if (toRetreatUnits.count == 0) {
            return retreatingRegions; // Finish if all units are placed
        }

        //  2-  Try with all other regions, neutral or friendly, empty of enemies or stacking. Visiting enemy-controlled regions is allowed.
        orderedRegions = pf.GetSortedRegionsWith(
            r3 => !r3.hasEnemyUnits(retreatingSide, false, true) && !invalidRegions.Contains(r3),
            false
            );
        // Pass four: any region without enemy units, whoever owns it; anything still unplaced
        // afterwards is left out of the result.
        tryRetreatingTowards(toRetreatUnits, retreatingRegions, battleRegion, pf, orderedRegions, retreatingSide, stackingBalance, invalidRegions, 10);
        return retreatingRegions; // Finish, even if all units were not placed
    }

    /// <summary>
    /// List of regions already marked as invalid is currentRetreatAttempt
    /// List of allocations already understood as valid
    /// Battleregion at the moment of the attempt
    /// Path Finding with the arguments that define if regions can/cannot be
    ///     accepted due to accessibility at the moment of the declaration.
    /// Array of regions to try retreat towards
    /// Side that is retreating
    /// </summary>
    private void tryRetreatingTowards(UnitStack unitsToPlace, Dictionary<Region, UnitStack> resultDict, Region battleRegion, PathFinding pf, Region[] destinations, NationSide side, Dictionary<Region, UnitStack> stackingBalance, HashSet<Region> invalidRegions, int numTries = Int32.MaxValue) {
        // numTries caps the destinations examined; the callers pass 10, so with 25 sorted regions
        // only the first 10 are tried.
        int count = destinations.Length;
        int maxTries = Math.Min(count, numTries);

        for (int i = 0; i < maxTries; i++) {
            Region dest = destinations[i];
            if (dest == null || dest == battleRegion) {
                continue;
            }

            pf.Objective = dest;
            StackPath? path = pf.GetCheapestPath(true);
            if (path == null) {
                // An unreachable destination is marked invalid, so later passes skip it when it
                // lies on their paths.
                invalidRegions.Add(dest);
                continue; // Do not retreat to regions that could not be accessed after raining rules with the given stacks.
            }

            tryRetreatingAlongPath(unitsToPlace, resultDict, path, side, invalidRegions, stackingBalance);
            if (unitsToPlace.count == 0) {
                break; // Finish if all units are placed
            }
        }
    }

    /// <summary>
    /// Basic retreating method, traveling across full path of regions
    /// </summary>
    private void tryRetreatingAlongPath(UnitStack unitsToPlace, Dictionary<Region, UnitStack> resultDict, StackPath path, NationSide side, HashSet<Region> invalidRegions, Dictionary<Region, UnitStack> stackingBalance) {
        // Places units region by region along the path, not only at its end.
        if (path == null || path.Count == 0) {
            return;
        }

        int count = path.Count;
        UnitStack auxStackInFail = new UnitStack();
        // Starts at index 1, skipping the path's first entry. Each region must pass
        // isRegionValidForRetreat with overstacking ignored; a region that fails is marked invalid
        // for the rest of the attempt.
        for (int i = 1; i < count; i++) {
            if (unitsToPlace.count == 0) {
                break;  // Finish if all units are placed
            }

            Region region = path[i].region;
            if (invalidRegions.Contains(region)) {
                continue;
            }

            UnitStack regionScheduledUnitStack = new UnitStack();
            if (stackingBalance.ContainsKey(region)) {
                regionScheduledUnitStack = stackingBalance[region];
            }

            int freeStackingValue;
            if (isRegionValidForRetreat(region, unitsToPlace, side, regionScheduledUnitStack, true, out freeStackingValue)) {
                // Units the region would not authorise to pass are collected in auxStackInFail,
                // which is never emptied while this path is walked, so a unit refused by one
                // region is held back from every later region of the same path; the rest is
                // trimmed by getSubStack to the region's free stacking value.
                auxStackInFail.AddUnits(unitsToPlace.Where(u =>
                    {
                        Modificator? mod;
                        return region.CheckMoveAuthorisation(u, out mod) != RegionState.MoveSelectedPass;
                    }
                ));

                // The retreating region stacking might not be empty. In that case, we remove
                // exdictent units from the retreat set.
                UnitStack valid = unitsToPlace.without(auxStackInFail).getSubStack(freeStackingValue);

                // Units that must die are not retreating, thus are not being added
                // to the unitsToPlace, but they're being added to the result dict.
                if (valid.count > 0) {
                    // When 'valid' is equal to 'toRetreat', the region-index pair will be the same
                    if (!resultDict.ContainsKey(region)) {
                        resultDict[region] = new UnitStack();
                    }
                    resultDict[region].AddStack(valid);

                    // We also need to store the units we've just added in the scheduled units
                    // per region stack balance. So that we don't add more units than stacking
                    // value of the region allows.
                    if (!stackingBalance.ContainsKey(region)) {
                        stackingBalance[region] = new UnitStack();
                    }
                    stackingBalance[region].AddStack(valid);
                    
                    // Remove from the stack of units that are left to place.
                    unitsToPlace.remove(valid);
                }
            }
            else {
                invalidRegions.Add(region);
            }
        }
    }

    /// <summary>
    /// True when the side owns the region and it is a supply source for that side, or when any
    /// allied unit there is a supply unit; false for null arguments.
    /// </summary>
    private bool regionHasAlliedSupply(Region region, NationSide side) {
        if (region == null || side == null) {
            return false;
        }

        if (region.nationSide == side && region.isSupplySourceFor(side)) {
            return true;
        }

        if (Util.isNotEmpty(region.unitsAllied(side).NewStackWith(u => u.IsSupply))) {
            return true;
        }

        return false;
    }
}
