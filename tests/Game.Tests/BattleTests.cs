using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Battles and sieges (issue 8): battle lists, the battle screen, details and summary, sieges, bombing.</summary>
public class BattleTests : GameTest
{
	/// <summary>
	/// Names are given without the "SK_Region_" prefix; First throws if no region matches.
	/// </summary>
	protected static Region region(string name) { return GM.regions.toArray.First(r => r.name == "SK_Region_" + name); }
	protected static Unit unit(string name) { return GM.units.First(u => u.name == "SK_Unit_" + name); }
	protected static Region at(Unit u) { return GSM.map.regionFor(u); }
	protected static PhaseBattle phaseBattle => GM.phases[GamePhaseType.Battle] as PhaseBattle;
	protected static BattleController battle => phaseBattle.battleCtlr;

	/// <summary>The HUD's next phase button.</summary>
	protected static void nextPhase()
	{
		// Ten frames let the new phase's screens come up before the test checks them.
		GM.phases.startNextPhase();
		EngineLoop.RunFrames(10);
	}

	/// <summary>A new game of the shipped scenario, run by the next phase button to the given phase.</summary>
	protected void startIn(GamePhaseType type)
	{
		Assert.True(startNewGame());
		// At most 20 clicks, so a phase that is never reached fails the assert instead of looping
		// forever.
		for (int i = 0; i < 20 && GM.phases.currentPhaseType != type; i++)
			nextPhase();
		Assert.Equal(type, GM.phases.currentPhaseType);
	}

	/// <summary>The map's drag of a stack along regions; returns the move's code once the move is over.</summary>
	protected static string drag(Unit u, params string[] path)
	{
		Map map = GSM.map;
		RegionAnchorUnitView view = map.viewFor(u);
		MovementManager mm = map.moveManager;
		// The stack is focused with whether the current player owns it, then planning starts; drag
		// returns null when planning cannot start.
		mm.UnitFocused(view, map.allowedMovingDomain, GM.currentPlayer.owns(view.units), GM.phases.currentPhaseType);
		if (!mm.StartPlanningMove(true)) return null;
		// The regions are added in the given order, and the last one is where the move ends.
		foreach (string r in path) mm.Add(map.viewFor(region(r)));
		string code = mm.EndPlanningMove(region(path[path.Length - 1]), SharedData.invalidVector3);
		EngineLoop.RunUntil(() => mm.stackAtRest, 1000);
		return code;
	}

	/// <summary>A unit taken out of its stack and put in a region (or its fortress) as a forced move puts it, as a retreat does.</summary>
	protected static void place(Unit u, string to, bool inFortress = false)
	{
		RegionAnchorUnitView view = GSM.map.viewFor(u);
		// A unit that shares its stack is split off first, so only that unit moves.
		if (view.units.count > 1) view = view.Split(new UnitStack(u), true);
		// Marked as a forced move, as a retreat would be.
		view.SetForceMove();
		bool done = false;
		CommonDelegates.UnitRegionViewBoolDelegate end = (v, ok) => done = true;
		if (inFortress) Assert.Equal(MovementManager.NoMoveError, view.Move(region(to).structure, true, default, end));
		else
		{
			RegionList path = null;
			// The path holds only the destination region.
			path += region(to);
			Assert.Equal(MovementManager.NoMoveError, view.Move(path, true, default, end));
		}
		// done is set by the move's end callback; the assert fails after 1000 frames if it never
		// comes.
		Assert.True(EngineLoop.RunUntil(() => done, 1000));
	}

	/// <summary>Before the battle, as a card that forces the battle dice: the shots roll these values in turn.</summary>
	protected static void forceShots(params int[] dice)
	{
		var mod = new Modificator(ModificatorEffectType.BattleForceDices, ModificatorType.Alteration, ModificatorDurationType.NextPhase,
			"forced dice", dice.Select(d => d.ToString()).ToList(), GamePhaseType.Battle, null, false);
		phaseBattle.AddModifier(mod);
	}

	/// <summary>Blue's Westmark stack (Arden, BlueFoot1) enters Ashmoor, where Red's RedFoot1 stands; the battle list comes up.</summary>
	protected void battleInAshmoor(params int[] dice)
	{
		startIn(GamePhaseType.LandMovement);
		// RedFoot1 is placed in Ashmoor first, so that Blue's drag ends in a battle.
		place(unit("RedFoot1"), "Ashmoor");
		Assert.Equal(MovementManager.NoMoveError, drag(unit("BlueFoot1"), "Ashmoor"));
		Assert.True(region("Ashmoor").isInBattle);
		SystemUtil.initRNG(1);		// the rolls that are not forced (panics, rout, leader loss)
		forceShots(dice);
		nextPhase();
		Assert.Equal(GamePhaseType.PreGroundBattle, GM.phases.currentPhaseType);
	}

	/// <summary>Fight clicks until the battle is over, then the next phase button of the battle screen.</summary>
	protected void fightToTheEnd()
	{
		// At most ten fight clicks, so a battle that never reaches its retreat phase fails the
		// assert below.
		for (int i = 0; i < 10 && battle.CurrentBattlePhase != BattlePhaseType.Retreat; i++)
			Assert.True(act("GUIBattle.onFightClicked"));
		Assert.Equal(BattlePhaseType.Retreat, battle.CurrentBattlePhase);
		Assert.True(act("GUIBattle.onNextPhase"));
		// 300 frames let the phases after the battle run.
		EngineLoop.RunFrames(300);
	}

	[Fact]
	public void J49_ThePreBattleListShowsTheBattleAndLaunchingItOpensTheBattleScreen()
	{
		battleInAshmoor();
		Assert.NotNull(live<GUIPhasePreBattleList>());
		Assert.NotNull(live<BattleListEntry>());

		Assert.True(act("BattleListEntry.launchBattle"));
		Assert.Equal(GamePhaseType.Battle, GM.phases.currentPhaseType);
		Assert.NotNull(live<GUIBattle>());
		Assert.Equal(region("Ashmoor"), battle.Region);
		Assert.Equal(GM.players.current, battle.Attacker);
		Assert.Equal(BattlePhaseType.Start, battle.CurrentBattlePhase);
		Assert.True(battle.CurrentRound.isMain);
	}

	[Fact]
	public void J51_TheBattleGoesThroughItsRoundsToAWinnerWithLossesOnBothSidesAndTheStatisticsRecordIt()
	{
		// round 1: both hit; round 2: Blue hits, Red misses: RedFoot1 is eliminated, BlueFoot1 has lost a step
		battleInAshmoor(0, 0, 0, 6);
		act("BattleListEntry.launchBattle");
		act("GUIBattle.onFightClicked");
		Assert.Equal(2, battle.CurrentRound.number);
		Assert.Equal(1, unit("BlueFoot1").StepsCurrent);
		Assert.Equal(1, unit("RedFoot1").StepsCurrent);

		BattleController bc = battle;
		fightToTheEnd();
		Assert.Equal(BattleRole.Attacker, bc.Winner());
		Assert.Equal(BattleRole.Defender, bc.RoutedRole);		// eliminated
		Assert.NotEqual(UnitStatusType.On_Map, unit("RedFoot1").PoolStatus);
		Assert.Equal(1, unit("BlueFoot1").StepsCurrent);
		Assert.Equal(region("Ashmoor"), at(unit("BlueFoot1")));
		Assert.Equal(GM.players.current.nationSide, region("Ashmoor").nationSide);		// the winner takes the region
		Assert.False(region("Ashmoor").isInBattle);

		List<StatisticBattle> stats = MonoSingleton<StatisticManager>.Instance.statisticBattle(GM.sc.CurrentTurn, GM.currentPlayer, DomainType.Land);
		Assert.Single(stats);
		Assert.Equal(GM.players.current.nationSide, stats[0].winnerSide);
		Assert.Contains(unit("RedFoot1"), stats[0].killedUnits);
		Assert.Equal(GamePhaseType.Breakthrough, GM.phases.currentPhaseType);		// BlueFoot1 breaks through (J53)
	}

	[Fact]
	public void J52_TheBattleDetailsListTheBattleAndItsDetailsOpenTheBattleSummary()
	{
		battleInAshmoor(0, 0, 0, 6);
		act("BattleListEntry.launchBattle");
		fightToTheEnd();
		GSM.map.onRegionSelected(region("Ashmoor"), null);		// no breakthrough: the unit stays
		EngineLoop.RunFrames(300);
		Assert.NotNull(live<GUIBattleGroundDetails>());
		Assert.NotNull(live<BattleDetailsEntry>());

		Assert.True(act("BattleDetailsEntry.onDetailsButtonClick"));
		Assert.NotNull(live<GUIBattleSummary>());
		Assert.Equal(region("Ashmoor"), GM.gameScene.summaryBattle.region);
	}

	[Fact]
	public void ARetreatClickedInARoundLosesTheBattleAndTheAttackerGoesBackWhereItCameFrom()
	{
		battleInAshmoor(5, 5);
		act("BattleListEntry.launchBattle");
		BattleController bc = battle;
		Assert.True(act("GUIBattle.onRetreatAttackerClicked"));
		Assert.True(bc.VoluntaryRetreat);
		Assert.Equal(BattlePhaseType.Retreat, bc.CurrentBattlePhase);
		Assert.Equal(BattleRole.Defender, bc.Winner());

		fightToTheEnd();
		Assert.Equal(region("Westmark"), at(unit("BlueFoot1")));
		Assert.Equal(region("Westmark"), at(unit("Arden")));
		Assert.Equal(region("Ashmoor"), at(unit("RedFoot1")));
		Assert.NotEqual(GM.players.current.nationSide, region("Ashmoor").nationSide);
	}

	[Fact]
	public void ASideWhoseUnitsAllPanicIsRoutedAndRetreatsWhereItCameFrom()
	{
		// round 1: only Red hits; BlueFoot1 fails its panic test (seeded roll): Blue is demoralized and routed
		battleInAshmoor(5, 0, 5, 0);
		SystemUtil.initRNG(1);
		act("BattleListEntry.launchBattle");
		BattleController bc = battle;
		act("GUIBattle.onFightClicked");
		Assert.True(unit("BlueFoot1").IsInPanic);
		Assert.Equal(BattleRole.Attacker, bc.RoutedRole);
		Assert.Equal(BattleRole.Defender, bc.Winner());

		fightToTheEnd();
		Assert.Equal(region("Westmark"), at(unit("BlueFoot1")));
		Assert.Equal(1, unit("BlueFoot1").StepsCurrent);
		Assert.False(unit("BlueFoot1").IsInPanic);
		Assert.Equal(region("Ashmoor"), at(unit("RedFoot1")));
	}

	[Fact]
	public void AnAttackerWithNoCombatUnitLeftIsEliminatedAndItsLeaderRetreats()
	{
		battleInAshmoor(5, 0, 5, 0);
		SystemUtil.initRNG(3);		// no panic: BlueFoot1 stays to be killed in round 2
		act("BattleListEntry.launchBattle");
		BattleController bc = battle;
		fightToTheEnd();
		Assert.Equal(BattleRole.Attacker, bc.RoutedRole);
		Assert.Equal(BattleRole.Defender, bc.Winner());
		Assert.NotEqual(UnitStatusType.On_Map, unit("BlueFoot1").PoolStatus);
		Assert.Equal(region("Westmark"), at(unit("Arden")));
		Assert.Equal(region("Ashmoor"), at(unit("RedFoot1")));
	}

	/// <summary>Red's RedFoot2 shuts itself in the Ironhold fortress and Blue's BlueFoot2 enters the region: the fortress is
	/// besieged (as a move that ends in a siege marks it); the land movement ends, the fortress assault list comes up.</summary>
	protected void fortressBesieged()
	{
		startIn(GamePhaseType.LandMovement);
		place(unit("RedFoot2"), "Ironhold", true);
		place(unit("BlueFoot2"), "Ironhold");
		Region iron = region("Ironhold");
		// Marks the siege the way the end of a move would, using IsInSiege's result.
		PhaseSiege.SetSiege(iron, SiegeRules.IsInSiege(iron, GM.sc));
		Assert.True(PhaseSiege.hasSiege(iron, true));
		SystemUtil.initRNG(1);
		nextPhase();
		Assert.Equal(GamePhaseType.PreGroundBattle, GM.phases.currentPhaseType);
		Assert.NotNull(live<FortressAssaultListEntry>());
	}

	[Fact]
	public void AFortressAssaultFightsTheGarrisonWithTheFortressModifiersAndTheFortressHoldsOnATie()
	{
		// the garrison's combat factor with the fortress (+1) and the hills hits on every roll: both units fall in round 2
		fortressBesieged();
		forceShots(0, 5, 0, 5);
		Assert.True(act("FortressAssaultListEntry.LaunchBattleConfirmed"));
		BattleController bc = battle;
		Assert.True(bc.IsFortressAssault);
		Assert.Equal(BattleType.FortressAssault, bc.CurrentBattleType);
		Assert.Equal(new[] { unit("RedFoot2") }, bc.DefenderUnits.ToArray());

		fightToTheEnd();
		Assert.Equal(BattleRole.Defender, bc.Winner());
		Assert.NotEqual(UnitStatusType.On_Map, unit("RedFoot2").PoolStatus);
		Assert.NotEqual(UnitStatusType.On_Map, unit("BlueFoot2").PoolStatus);
		Assert.NotEqual(GM.players.current.nationSide, region("Ironhold").structure.Side);
		Assert.True(GM.structures.hadAssault(region("Ironhold").structure));
		Assert.Null(GM.regions.possibleFortressAssaults(GM.sc));		// one assault a turn
	}

	[Fact]
	public void J54_J55_J56_TheSiegeListLaunchesTheSiegeItsDiceDecideItAndTheDetailsShowIt()
	{
		fortressBesieged();
		Assert.True(act("FortressAssaultListEntry.DiscardAssault"));
		Assert.Equal(GamePhaseType.PreSiege, GM.phases.currentPhaseType);
		Assert.NotNull(live<GUIPhasePreSiege>());

		Assert.True(act("SiegeListEntry.launchSiege"));
		EngineLoop.RunFrames(60);
		PhaseSiege siege = GM.currentPhase as PhaseSiege;
		Assert.NotNull(siege);
		Assert.Equal(region("Ironhold").structure, siege.Siege.structure);
		Assert.NotNull(live<GUIPhaseSiege>());

		Assert.True(act("GUIPhaseSiege.launchDice"));
		EngineLoop.RunFrames(120);
		// The outcome comes from the siege dice, so the test reads it here and checks the fortress
		// side against it.
		bool won = siege.attackerWon;
		Assert.True(act("GUIPhaseSiege.onSiegeOver"));
		EngineLoop.RunFrames(60);
		StatisticSiege stat = StatisticManager.Instance.statisticSiege(GM.sc.CurrentTurn, GM.currentPlayer, region("Ironhold"));
		Assert.NotNull(stat);
		Assert.Equal(won, region("Ironhold").structure.Side == GM.players.current.nationSide);
		Assert.Equal(GamePhaseType.SiegeDetails, GM.phases.currentPhaseType);
		Assert.NotNull(live<GUISiegeDetails>());
		Assert.NotNull(live<SiegeDetailsEntry>());
	}

	[Fact]
	public void J57_AStackSetToBombAnEnemyRegionBombsItInTheAerialBombingPhase()
	{
		startIn(GamePhaseType.AerialMovement);
		Unit fighters = unit("BlueFighters");
		RegionAnchorUnitView view = GSM.map.viewFor(fighters);
		view.Split(new UnitStack(fighters), true);
		Assert.Equal(MovementManager.NoMoveError, drag(fighters, "Ashmoor"));
		Assert.Equal(region("Ashmoor"), at(fighters));

		// the stack's bombing order, by the action button the stack viewer gives an air stack that can bomb
		UnitStack stack = GSM.map.viewFor(fighters).units;
		Assert.True(stack.canGoBombing());
		GameObject buttonObject = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsUnitActionButtonPath, false);
		var button = buttonObject.AddComponent(typeof(StrategicBombingActionButton)) as StrategicBombingActionButton;
		button.update(stack);
		button.execute();
		Assert.True(stack.isBombing);

		// Advances until PreSiege or LandMovement, before seeding, so no earlier phase uses up the
		// bombing's roll.
		while (GM.phases.currentPhaseType != GamePhaseType.PreSiege && GM.phases.currentPhaseType != GamePhaseType.LandMovement)
			nextPhase();
		SystemUtil.initRNG(1);		// the bombing's dice: a hit
		// From there, at most 5 clicks to reach aerial bombing.
		for (int i = 0; i < 5 && GM.phases.currentPhaseType != GamePhaseType.AerialBombing; i++)
			nextPhase();
		Assert.Equal(GamePhaseType.AerialBombing, GM.phases.currentPhaseType);
		EngineLoop.RunFrames(300);
		Assert.True(region("Ashmoor").isBombed);
		Assert.False(region("Westmark").isBombed);
	}

	[Fact]
	public void J57_TheBomberFiresOnceTheCameraHasReachedItWithNoExceptionLogged()
	{
		// exceptionsLogged runs the other test and collects the exceptions it logs; there should
		// be none.
		Assert.Empty(exceptionsLogged(J57_AStackSetToBombAnEnemyRegionBombsItInTheAerialBombingPhase));
	}

	[Fact]
	public void J53_AfterAWonBattleTheBreakthroughUnitAdvancesIntoARegionChosenOnTheMap()
	{
		battleInAshmoor(0, 0, 0, 5);
		act("BattleListEntry.launchBattle");
		fightToTheEnd();
		Assert.Equal(GamePhaseType.Breakthrough, GM.phases.currentPhaseType);
		Assert.NotNull(live<GUIPhaseBreakthrough>());
		PhaseBreakthrough phase = GM.currentPhase as PhaseBreakthrough;
		Assert.Equal(new[] { unit("BlueFoot1") }, phase.breakthroughStack.ToArray());	// the one unit able to break through
		// The valid regions, in this order: the battle's region and the region the attack came
		// from.
		Assert.Equal(new[] { region("Ashmoor"), region("Westmark") }, phase.validRegions);

		GSM.map.onRegionSelected(region("Westmark"), null);		// the map's click on a region
		EngineLoop.RunFrames(300);
		Assert.Equal(region("Westmark"), at(unit("BlueFoot1")));
		Assert.Equal(GamePhaseType.BattleGroundDetails, GM.phases.currentPhaseType);
	}

	[Fact]
	public void J50_AFighterThatInterceptsEnemyAircraftFightsAnAerialBattleShownInTheAerialBattleDetails()
	{
		startIn(GamePhaseType.AerialMovement);
		Unit fighters = unit("BlueFighters");
		GSM.map.viewFor(fighters).Split(new UnitStack(fighters), true);
		SystemUtil.initRNG(3);		// the interception test passes, both aircraft survive
		Assert.Equal(MovementManager.NoMoveError, drag(fighters, "Ashmoor", "Redfield"));
		List<StatisticBattle> stats = MonoSingleton<StatisticManager>.Instance.statisticBattle(GM.sc.CurrentTurn, GM.currentPlayer, DomainType.Air);
		Assert.Single(stats);
		Assert.Equal(region("Redfield"), stats[0].region);
		Assert.Contains(unit("RedBombers"), stats[0].engagedUnits);
		Assert.Equal(region("Redfield"), at(fighters));

		nextPhase();
		Assert.Equal(GamePhaseType.BattleAerialDetails, GM.phases.currentPhaseType);
		Assert.NotNull(live<GUIBattleAerialDetails>());
		Assert.NotNull(live<BattleDetailsEntry>());
	}

	[Fact]
	public void ARoutedDefenderRetreatsToItsOwnRegion()
	{
		// both hit in round 1; the defender's unit fails its panic test (seeded roll) and is routed; the pursuit misses
		battleInAshmoor(0, 0, 5, 5);
		SystemUtil.initRNG(5);
		act("BattleListEntry.launchBattle");
		BattleController bc = battle;
		fightToTheEnd();
		Assert.Equal(BattleRole.Defender, bc.RoutedRole);
		Assert.Equal(BattleRole.Attacker, bc.Winner());
		Assert.Equal(region("Redfield"), at(unit("RedFoot1")));		// not through Westmark, where the attack came from
		Assert.Equal(UnitStatusType.On_Map, unit("RedFoot1").PoolStatus);
		Assert.Equal(GM.players.current.nationSide, region("Ashmoor").nationSide);
	}

	[Fact]
	public void AnAerialBattleThatCostsThePlayerItsAircraftIsShownInTheDetailsToo()
	{
		startIn(GamePhaseType.AerialMovement);
		Unit fighters = unit("BlueFighters");
		GSM.map.viewFor(fighters).Split(new UnitStack(fighters), true);
		SystemUtil.initRNG(1);		// the interception test passes, the fighters are lost
		drag(fighters, "Ashmoor", "Redfield");
		Assert.Single(MonoSingleton<StatisticManager>.Instance.statisticBattle(GM.sc.CurrentTurn, GM.currentPlayer, DomainType.Air));
		Assert.NotEqual(UnitStatusType.On_Map, fighters.PoolStatus);

		nextPhase();
		Assert.Equal(GamePhaseType.BattleAerialDetails, GM.phases.currentPhaseType);
	}

	[Fact]
	public void J49_J51_J52_AFleetThatEntersTheEnemyFleetsSeaFightsANavalBattleToItsDetails()
	{
		startIn(GamePhaseType.NavalMovement);
		Assert.Equal(MovementManager.NoMoveError, drag(unit("BlueFleet"), "EastSea"));
		Assert.True(region("EastSea").isInBattle);
		SystemUtil.initRNG(1);
		forceShots(0, 0, 0, 5);
		nextPhase();		// aerial movement
		// Naval battles come after aerial movement, so two clicks reach their list.
		nextPhase();
		Assert.Equal(GamePhaseType.PreNavalBattle, GM.phases.currentPhaseType);

		Assert.True(act("BattleListEntry.launchBattle"));
		BattleController bc = battle;
		Assert.Equal(DomainType.Sea, bc.Domain);
		fightToTheEnd();
		Assert.Equal(BattleRole.Attacker, bc.Winner());
		Assert.NotEqual(UnitStatusType.On_Map, unit("RedFleet").PoolStatus);
		Assert.Equal(1, unit("BlueFleet").StepsCurrent);
		Assert.Equal(region("EastSea"), at(unit("BlueFleet")));
		Assert.Equal(GamePhaseType.BattleNavalDetails, GM.phases.currentPhaseType);
		Assert.NotNull(live<GUIBattleNavalDetails>());
	}
}
