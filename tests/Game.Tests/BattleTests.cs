using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Battles and sieges (issue 8): battle lists, the battle screen, details and summary, sieges, bombing.</summary>
public class BattleTests : GameTest
{
	protected static Region region(string name) { return GM.regions.toArray.First(r => r.name == "SK_Region_" + name); }
	protected static Unit unit(string name) { return GM.units.First(u => u.name == "SK_Unit_" + name); }
	protected static Region at(Unit u) { return GSM.map.regionFor(u); }
	protected static PhaseBattle phaseBattle => GM.phases[GamePhaseType.Battle] as PhaseBattle;
	protected static BattleController battle => phaseBattle.battleCtlr;

	/// <summary>The HUD's next phase button.</summary>
	protected static void nextPhase()
	{
		GM.phases.startNextPhase();
		EngineLoop.RunFrames(10);
	}

	/// <summary>A new game of the shipped scenario, run by the next phase button to the given phase.</summary>
	protected void startIn(GamePhaseType type)
	{
		Assert.True(startNewGame());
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
		mm.UnitFocused(view, map.allowedMovingDomain, GM.currentPlayer.owns(view.units), GM.phases.currentPhaseType);
		if (!mm.StartPlanningMove(true)) return null;
		foreach (string r in path) mm.Add(map.viewFor(region(r)));
		string code = mm.EndPlanningMove(region(path[path.Length - 1]), SharedData.invalidVector3);
		EngineLoop.RunUntil(() => mm.stackAtRest, 1000);
		return code;
	}

	/// <summary>A unit taken out of its stack and put in a region (or its fortress) as a forced move puts it, as a retreat does.</summary>
	protected static void place(Unit u, string to, bool inFortress = false)
	{
		RegionAnchorUnitView view = GSM.map.viewFor(u);
		if (view.units.count > 1) view = view.Split(new UnitStack(u), true);
		view.SetForceMove();
		bool done = false;
		CommonDelegates.UnitRegionViewBoolDelegate end = (v, ok) => done = true;
		if (inFortress) Assert.Equal(MovementManager.NoMoveError, view.Move(region(to).structure, true, default, end));
		else
		{
			RegionList path = null;
			path += region(to);
			Assert.Equal(MovementManager.NoMoveError, view.Move(path, true, default, end));
		}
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
		for (int i = 0; i < 10 && battle.CurrentBattlePhase != BattlePhaseType.Retreat; i++)
			Assert.True(act("GUIBattle.onFightClicked"));
		Assert.Equal(BattlePhaseType.Retreat, battle.CurrentBattlePhase);
		Assert.True(act("GUIBattle.onNextPhase"));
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
		Assert.Equal(GamePhaseType.BattleGroundDetails, GM.phases.currentPhaseType);
	}

	[Fact]
	public void J52_TheBattleDetailsListTheBattleAndItsDetailsOpenTheBattleSummary()
	{
		battleInAshmoor(0, 0, 0, 6);
		act("BattleListEntry.launchBattle");
		fightToTheEnd();
		Assert.NotNull(live<GUIBattleGroundDetails>());
		Assert.NotNull(live<BattleDetailsEntry>());

		Assert.True(act("BattleDetailsEntry.onDetailsButtonClick"));
		Assert.NotNull(live<GUIBattleSummary>());
		Assert.Equal(region("Ashmoor"), GM.gameScene.summaryBattle.region);
	}
}
