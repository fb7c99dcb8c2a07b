using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	static void log(string s) { File.AppendAllText("/tmp/i8/log.txt", s + "\n"); }

	protected static Region region(string name) { return GM.regions.toArray.First(r => r.name == "SK_Region_" + name); }
	protected static Unit unit(string name) { return GM.units.First(u => u.name == "SK_Unit_" + name); }
	protected static Region at(Unit u) { return GSM.map.regionFor(u); }
	static string units(Region r) { return string.Join(",", r.unitsAnchors().SelectMany(a => a.toStack).Select(u => u.name.Replace("SK_Unit_", "") + (u.IsDead ? "+" : "") + u.StepsCurrent)); }

	/// <summary>A new game of the shipped scenario in the given phase, entered as PhaseController.executeCurrentPhase enters it.</summary>
	protected void startIn(GamePhaseType type)
	{
		Assert.True(startNewGame());
		for (int i = 0; i < 20 && GM.phases.currentPhaseType != type; i++)
			nextPhase();
		Assert.Equal(type, GM.phases.currentPhaseType);
	}

	/// <summary>The HUD's next phase button.</summary>
	protected static void nextPhase()
	{
		GM.phases.startNextPhase();
		EngineLoop.RunFrames(10);
	}

	/// <summary>The map's drag of a stack along regions; returns the move's code.</summary>
	protected string drag(Unit u, params string[] path)
	{
		Map map = GSM.map;
		RegionAnchorUnitView view = map.viewFor(u);
		MovementManager mm = map.moveManager;
		mm.UnitFocused(view, map.allowedMovingDomain, GM.currentPlayer.owns(view.units), GM.phases.currentPhaseType);
		if (!mm.StartPlanningMove(true)) return null;
		foreach (string r in path) mm.Add(map.viewFor(region(r)));
		log("state " + region(path[path.Length - 1]).state + " side " + region(path[path.Length - 1]).nationSide?.name);
		string code = mm.EndPlanningMove(region(path[path.Length - 1]), SharedData.invalidVector3);
		log("end state " + typeof(MovementManager).GetField("pEndMovementState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mm) + " region state " + region(path[path.Length - 1]).state);
		EngineLoop.RunUntil(() => mm.stackAtRest, 1000);
		EngineLoop.RunFrames(5);
		return code;
	}

	/// <summary>A stack put in a region as a forced move puts it (as a retreat does).</summary>
	protected static void place(Unit u, string to)
	{
		RegionAnchorUnitView view = GSM.map.viewFor(u);
		if (view.units.count > 1) view = view.Split(new UnitStack(u), true);
		view.SetForceMove();
		log("place " + view.units.count + " dom " + view.mainMoveDomain + " immobile " + view.units.withoutImmobile().count);
		RegionList path = null;
		path += region(to);
		bool done = false;
		Assert.Equal(MovementManager.NoMoveError, view.Move(path, true, default, (v, ok) => done = true));
		Assert.True(EngineLoop.RunUntil(() => done, 1000));
	}

	[Fact]
	public void Explore()
	{
		var w = new StreamWriter("/tmp/i8/console.txt"){AutoFlush=true}; Console.SetOut(w); Console.SetError(w);
		startIn(GamePhaseType.LandMovement);
		place(unit("RedFoot1"), "Ashmoor");
		log("ash " + units(region("Ashmoor")) + " red " + units(region("Redfield")));
		log("drag " + drag(unit("BlueFoot1"), "Ashmoor"));
		log("anchors " + string.Join(",", Enumerable.Range(0, region("Ashmoor").anchors.count).Select(i => region("Ashmoor").anchors[i]).Select(a => a.type + ":" + a.enabled + ":" + a.GetType().Name)));
		log("ash " + units(region("Ashmoor")) + " inBattle " + region("Ashmoor").isInBattle + " battles " + GM.regions.battleList(DomainType.Land, GM.players.current)?.Count);
		nextPhase();
		Assert.True(act("BattleListEntry.launchBattle"));
		EngineLoop.RunFrames(20);
		log("=> " + GM.phases.currentPhaseType + " " + live<GUIBattle>() + " bc " + (GM.currentPhase as PhaseBattle)?.battleCtlr?.CurrentBattlePhase + " round " + (GM.currentPhase as PhaseBattle)?.battleCtlr?.CurrentRound?.type?.name);
		for (int i = 0; i < 10 && live<GUIBattle>() != null; i++)
		{
			act("GUIBattle.onFightClicked");
			var bc = (GM.phases[GamePhaseType.Battle] as PhaseBattle).battleCtlr;
			log("fight " + bc?.CurrentBattlePhase + " round " + bc?.CurrentRound?.number + " dices " + string.Join(" ", bc?.Dices ?? new System.Collections.Generic.List<int>()) + " ash " + units(region("Ashmoor")));
		}
		log("-> " + GM.phases.currentPhaseType + " " + live<GUIPhasePreBattleList>() + " " + live<BattleListEntry>());
	}
}
