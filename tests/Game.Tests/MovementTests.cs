using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Moving on the map (issue 7): movement phases, paths, stack moves, split/merge, special orders, the map's screens.</summary>
public class MovementTests : GameTest
{
	/// <summary>
	/// A new game of the shipped scenario, past its begin-turn screen, in the given phase: entered as
	/// PhaseController.executeCurrentPhase enters it for a human player (the turn's own run to it is issue 6's).
	/// </summary>
	protected void startIn(GamePhaseType type)
	{
		Assert.True(startNewGame());
		EngineLoop.RunFrames(60);
		GM.phases.setPhase(type);
		Phase p = GM.phases.current;
		p.reset(false);
		p.EarlyInit(GM.sc);
		p.onAutoPass = GM.phases.startNextPhase;
		Assert.True(p.Init(GM.sc) && p.applyMapModification(GSM.map));
		GSM.hud.showStackCycle(true);
		Assert.True(p.execute(GM.sc));
		p.onExecutionSuccess();
		EngineLoop.RunFrames(5);
	}

	protected static Region region(string name) { return GM.regions.toArray.First(r => r.name == "SK_Region_" + name); }
	protected static Unit unit(string name) { return GM.units.First(u => u.name == "SK_Unit_" + name); }
	protected static Region at(Unit u) { return GSM.map.regionFor(u); }
	protected static string message => MonoSingleton<InGameMessageManager>.Instance.dynamicMessageWindow.text.text;

	/// <summary>
	/// The map's drag of a stack (Map.onClickDownMain/OnDrag/onClickUpMain): the stack is focused, each region the
	/// pointer enters is added to the path, the release on the last region ends the move; returns the move's code.
	/// </summary>
	/// <summary>The drag released on another stack (Map.onClickUpMain → MovementManager.EndPlanningMove(RegionAnchorUnitView)).</summary>
	protected string dragOnto(Unit u, Unit target, params string[] path)
	{
		Map map = GSM.map;
		RegionAnchorUnitView view = map.viewFor(u);
		MovementManager mm = map.moveManager;
		mm.UnitFocused(view, map.allowedMovingDomain, true, GM.phases.currentPhaseType);
		if (!mm.StartPlanningMove(true)) return null;
		foreach (string r in path) mm.Add(map.viewFor(region(r)));
		string code = mm.EndPlanningMove(map.viewFor(target));
		EngineLoop.RunUntil(() => mm.stackAtRest, 900);
		EngineLoop.RunFrames(30);
		return code;
	}

	protected RegionState lastState;
	protected string lastMessage;
	protected string drag(Unit u, params string[] path)
	{
		Map map = GSM.map;
		RegionAnchorUnitView view = map.viewFor(u);
		MovementManager mm = map.moveManager;
		mm.UnitFocused(view, map.allowedMovingDomain, GM.currentPlayer.owns(view.units), GM.phases.currentPhaseType);
		mm.showPath = mm.showMessage = true;
		if (!mm.StartPlanningMove(true)) return null;
		foreach (string r in path) mm.Add(map.viewFor(region(r)));
		lastState = region(path[path.Length - 1]).state;
		lastMessage = message;
		string code = mm.EndPlanningMove(region(path[path.Length - 1]), SharedData.invalidVector3);
		if (!mm.stackAtRest) mm.onEndMovement = (CommonDelegates.UnitRegionViewBoolDelegate)Delegate.CreateDelegate(typeof(CommonDelegates.UnitRegionViewBoolDelegate), map, "onEndMovement");
		EngineLoop.RunUntil(() => mm.stackAtRest, 900);
		EngineLoop.RunFrames(5);
		return code;
	}

	[Fact]
	public void J47_J61_InTheLandMovementPhaseAStackMovesAlongALegalPathAndSpendsItsPoints()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot1"), leader = unit("Arden");
		Assert.Equal(DomainType.Land, GSM.map.allowedMovingDomain);
		Assert.Equal(2, foot.MovePointsLeft);

		Assert.Equal(MovementManager.NoMoveError, drag(foot, "Greenvale"));
		Assert.Equal(region("Greenvale"), at(foot));
		Assert.Equal(region("Greenvale"), at(leader));
		Assert.Equal(region("Westmark"), at(unit("BlueFighters")));		// the air unit is not moved by land
		Assert.Equal(1, foot.MovePointsLeft);
		Assert.True(foot.HasMoved);
	}

	[Fact]
	public void J61_AMoveBeyondTheStacksPointsIsRefusedWithTheReasonAndTheStackStays()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot1");
		// Greenvale (plains, 1) then Highcrag (hills, 2): 3 points for a stack that has 2
		Assert.Equal("C002", drag(foot, "Greenvale", "Highcrag"));
		Assert.Equal(RegionState.MoveSelectedNoMoveLeft, lastState);
		Assert.Contains(L.str("Movement_No_More_Remaining_Moves"), lastMessage);
		Assert.Equal(region("Westmark"), at(foot));
		Assert.Equal(2, foot.MovePointsLeft);
		Assert.False(foot.HasMoved);
	}

	protected static string names(RegionList list) { return string.Join(" ", list.toArray.Select(r => r.name.Replace("SK_Region_", ""))); }

	PathFinding paths(bool ignoreUnexplored = false, bool forceSide = false, params string[] ignored)
	{
		UnitStack stack = GSM.map.viewFor(unit("BlueFoot1")).units.withMoveDomain(DomainType.Land);
		var pf = new PathFinding(region("Westmark"), stack);
		pf.SetParameters(false, ignoreUnexplored, null, forceNationSide: forceSide);
		pf.AddIgnoredRegions(ignored.Select(region));
		return pf;
	}

	[Fact]
	public void PathFindingFindsTheCheapestPathByTerrainAndConnectionCostsAndGoesAroundIgnoredRegions()
	{
		startIn(GamePhaseType.LandMovement);
		PathFinding pf = paths();
		// plains (1) then hills (2), rather than over the river (1 + 1) then hills (2)
		Assert.Equal("Westmark Greenvale Highcrag", names(pf.GetCheapestPathTo(region("Highcrag")).ToRegionList));
		Assert.Equal(3, pf.PathFindingCost(region("Highcrag")));
		Region[] near = pf.RegionsWithDecreasingCost(2);
		Assert.Equal(region("Ashmoor"), near.First());
		Assert.Equal(region("Westmark"), near.Last());
		Assert.DoesNotContain(region("Highcrag"), near);

		pf = paths(false, false, "Greenvale");
		Assert.Equal("Westmark Ashmoor Highcrag", names(pf.GetCheapestPathTo(region("Highcrag")).ToRegionList));
		Assert.Equal(4, pf.PathFindingCost(region("Highcrag")));
		Assert.Null(pf.GetCheapestPathTo(region("Greenvale")));
		// only through its own side's regions: none is left
		Assert.Null(paths(false, true, "Greenvale").GetCheapestPathTo(region("Highcrag")));
	}

	[Fact]
	public void PathFindingLeavesOutRegionsBeyondTheExploredRangeAndKnowsWhenTheStartCannotBeLeft()
	{
		startIn(GamePhaseType.LandMovement);
		PathFinding pf = paths(true);
		pf.UpdateRegionCosts(false, 2);
		Assert.Equal(double.PositiveInfinity, pf.PathFindingCost(region("Highcrag")));
		Assert.Null(pf.GetCheapestPathTo(region("Highcrag")));
		Assert.NotNull(pf.GetCheapestPathTo(region("Ashmoor")));

		Assert.False(pf.CannotLeaveStartRegion);
		pf = paths(false, false, "Greenvale", "Ashmoor", "WestSea", "Westmark");
		Assert.True(pf.CannotLeaveStartRegion);
		Assert.Equal(new[] { region("Westmark") }, pf.ReachableRegions());
	}

	[Fact]
	public void J47_TheLandPhaseEndsWithItsMovedStacksMergedAndTheirPointsBack()
	{
		startIn(GamePhaseType.LandMovement);
		int ended = 0;
		GSM.map.onMoveEndedEvent += (v, d) => ended++;
		Assert.Equal(MovementManager.NoMoveError, drag(unit("BlueFoot1"), "Greenvale"));
		Assert.Equal(MovementManager.NoMoveError, drag(unit("BlueFoot2"), "Greenvale"));
		Assert.Equal(2, ended);
		RegionView greenvale = GSM.map.viewFor(region("Greenvale"));
		Assert.Equal(2, greenvale.unitViewsForSide(GM.currentSide).Count);

		// as PhaseController.advanceToNextPhase ends it
		Phase phase = GM.phases.current;
		phase.endExecute(GM.sc);
		phase.endExecute(GSM.map);
		EngineLoop.RunFrames(30);
		Assert.Single(greenvale.unitViewsForSide(GM.currentSide));
		Assert.Equal(3, greenvale.unitViewsForSide(GM.currentSide)[0].unitCount);
		Assert.Equal(2, unit("BlueFoot2").MovePointsLeft);
		Assert.Equal(DomainType.None, GSM.map.allowedMovingDomain);
	}

	[Fact]
	public void J61_AStackEnteringAnEmptyEnemyRegionConquersIt()
	{
		startIn(GamePhaseType.LandMovement);
		Assert.Equal("SK_Side_Red", region("Ashmoor").nationSide.name);
		Assert.Equal(MovementManager.NoMoveError, drag(unit("BlueFoot1"), "Ashmoor"));
		Assert.Equal(RegionState.MoveSelectedConquer, lastState);
		Assert.Equal(region("Ashmoor"), at(unit("BlueFoot1")));
		Assert.Equal(GM.currentSide, region("Ashmoor").nationSide);
		Assert.Equal(0, unit("BlueFoot1").MovePointsLeft);		// plains (1) over a river (+1)
	}

	[Fact]
	public void J47_J61_InTheNavalPhaseAFleetEnteringTheEnemyFleetsSeaStartsABattle()
	{
		startIn(GamePhaseType.NavalMovement);
		Assert.Equal(DomainType.Sea, GSM.map.allowedMovingDomain);
		Assert.Equal(MovementManager.NoMoveError, drag(unit("BlueFleet"), "EastSea"));
		Assert.Equal(RegionState.MoveSelectedBattle, lastState);
		Assert.Equal(region("EastSea"), at(unit("BlueFleet")));
		Assert.True(region("EastSea").isInBattle);
		Assert.True(GSM.map.viewFor(region("EastSea")).isInBattle);
	}

	[Fact]
	public void J47_J62_InTheAerialPhaseFightersInterceptedOnTheirPathDogfightTheEnemyBombers()
	{
		startIn(GamePhaseType.AerialMovement);
		Assert.Equal(DomainType.Air, GSM.map.allowedMovingDomain);
		Unit fighters = unit("BlueFighters"), bombers = unit("RedBombers");
		SystemUtil.initRNG(1);		// the interception test succeeds
		Assert.Equal(MovementManager.NoMoveError, drag(fighters, "Ashmoor", "Redfield"));
		Assert.Equal(RegionState.MoveSelectedIntercept, lastState);
		Assert.False(region("Redfield").isInBattle);		// settled by the dogfight's quick battle
		Assert.Equal(UnitStatusType.Not_Available, bombers.PoolStatus);
	}

	[Fact]
	public void J62_FightersNotInterceptedReachTheEnemyAndEngageABattleThere()
	{
		startIn(GamePhaseType.AerialMovement);
		Unit fighters = unit("BlueFighters");
		SystemUtil.initRNG(0);		// the interception test fails
		Assert.Equal(MovementManager.NoMoveError, drag(fighters, "Ashmoor", "Redfield"));
		Assert.Equal(region("Redfield"), at(fighters));
		Assert.Equal(2, fighters.MovePointsLeft);
		Assert.True(region("Redfield").isInBattle);
		Assert.Equal(UnitStatusType.On_Map, unit("RedBombers").PoolStatus);
	}

	/// <summary>As Map.onClickUpMain on a stack at rest: the stack is selected and the stack viewer shows it with its action buttons.</summary>
	protected UnitStackViewer select(Unit u, params Unit[] picked)
	{
		RegionAnchorUnitView view = GSM.map.viewFor(u);
		GSM.map.selectStack(view);
		GSM.hud.activateUnitStackViewer(true, view.units, true);
		EngineLoop.RunFrames(10);
		UnitStackViewer viewer = GSM.hud.unitStackViewer;
		if (picked.Length > 0) viewer.updateButtons(new UnitStack(picked.ToList()));		// units picked in the viewer
		return viewer;
	}

	protected static T button<T>(UnitStackViewer viewer) where T : UnitActionButton
	{
		for (int i = 0; i < viewer.buttonRoot.childCount; i++)
		{
			T b = viewer.buttonRoot.GetChild(i).GetComponent<T>();
			if (b != null) return b;
		}
		return null;
	}

	protected static void click(UnitActionButton b) { b.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null)); EngineLoop.RunFrames(5); }

	[Fact]
	public void J64_TheStackViewersEntrenchButtonEntrenchesTheStackOnce()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot2");
		UnitStackViewer viewer = select(foot);
		var entrench = button<EntrenchedUnitActionButton>(viewer);
		Assert.NotNull(entrench);
		Assert.Null(button<SplitStackActionButton>(viewer));		// the whole stack is shown: nothing to split off
		click(entrench);
		Assert.True(new UnitStack(foot).isEntrenched());
		Assert.False(entrench.GetComponent<UnityEngine.UI.Button>().interactable);

		// a stack that has moved cannot entrench
		Assert.Equal(MovementManager.NoMoveError, drag(foot, "Greenvale"));
		Assert.False(new UnitStack(foot).isEntrenched());
		Assert.Null(button<EntrenchedUnitActionButton>(select(foot)));
	}

	[Fact]
	public void J63_AStackDroppedOnAnotherMergesWithItAndTheSplitButtonTakesUnitsApartAgain()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot1 = unit("BlueFoot1"), foot2 = unit("BlueFoot2");
		Assert.Equal(MovementManager.NoMoveError, drag(foot1, "Greenvale"));
		Assert.Equal(MovementManager.NoMoveError, dragOnto(foot2, foot1, "Greenvale"));
		RegionView greenvale = GSM.map.viewFor(region("Greenvale"));
		Assert.Single(greenvale.unitViewsForSide(GM.currentSide));
		Assert.Same(GSM.map.viewFor(foot1), GSM.map.viewFor(foot2));

		UnitStackViewer viewer = select(foot1, foot2);
		var split = button<SplitStackActionButton>(viewer);
		Assert.NotNull(split);
		click(split);
		Assert.Equal(2, greenvale.unitViewsForSide(GM.currentSide).Count);
		Assert.NotSame(GSM.map.viewFor(foot1), GSM.map.viewFor(foot2));
		Assert.Equal(new[] { foot2 }, GSM.map.viewFor(foot2).units.ToList());
	}

	[Fact]
	public void J61_AutoMoveTakesTheCheapestPathToAReachableRegionAndRefusesOthers()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot2");
		Map map = GSM.map;
		// as Map.onClickUpAlternative on a stack of the phase
		RegionAnchorUnitView view = map.viewFor(foot);
		RegionStatePair[] states = MovementRules.GetStatesForStackMovement(view, (MovementPhase)GM.currentPhase, out PathFinding pf);
		map.enterAutoMoveMode(states, pf, view);
		Assert.True(map.autoMoveMode);
		Assert.True(map.canAutomoveTo(region("Westmark"), out RegionState state));
		Assert.False(map.canAutomoveTo(region("Ironhold"), out state));		// hills over a river: 3 points

		map.tryAutoMove(region("Ironhold"), new UnityEngine.EventSystems.PointerEventData(null));
		Assert.True(map.autoMoveMode);
		Assert.Equal(region("Highcrag"), at(foot));

		map.tryAutoMove(region("Westmark"), new UnityEngine.EventSystems.PointerEventData(null));
		EngineLoop.RunUntil(() => foot.HasMoved, 900);
		Assert.False(map.autoMoveMode);
		Assert.Equal(region("Westmark"), at(foot));
		Assert.Equal(0, foot.MovePointsLeft);
		Assert.Equal(new[] { region("Highcrag"), region("Greenvale"), region("Westmark") }, foot.LastMovementPath.toArray);
	}

	[Fact]
	public void J61_TheStackCycleButtonBringsEachStackThatCanStillMoveIntoView()
	{
		startIn(GamePhaseType.LandMovement);
		StackCycleButton cycle = UnityEngine.Object.FindObjectOfType<StackCycleButton>();
		Vector3 start = MonoSingleton<CameraManager>.Instance.localPosition;
		cycle.onClick();
		EngineLoop.RunFrames(60);
		Vector3 first = MonoSingleton<CameraManager>.Instance.localPosition;
		cycle.onClick();
		EngineLoop.RunFrames(60);
		Vector3 second = MonoSingleton<CameraManager>.Instance.localPosition;
		// first the stack in the west (Westmark), then the one in the east (Highcrag)
		Assert.NotEqual(start, first);
		Assert.True(first.x < GSM.map.getUnitMapPosition(unit("BlueFoot2")).x - 400 && second.x > first.x + 400);
	}

	[Fact]
	public void J25_TheMapZoomsByKeysAndWheelWithinItsLimitsAndPans()
	{
		startIn(GamePhaseType.LandMovement);
		CameraManager cam = MonoSingleton<CameraManager>.Instance;
		float size = cam.orthographicSize;
		act("key Plus");				// GameSceneManager's zoom-in shortcut
		Assert.True(cam.orthographicSize < size);
		act("key Minus");
		Assert.Equal(size, cam.orthographicSize, 0.01f);
		act("Map.onZoom 1000");		// wheel far in: stops at the closest zoom
		Assert.Equal(SharedData.zoomMapMax, cam.orthographicSize);
		act("Map.onZoom -1000");
		Assert.True(cam.orthographicSize > SharedData.zoomMapMax);

		Vector3 before = cam.localPosition;
		GSM.map.onDragMap(new Vector2(100, 0), new Vector3(960, 540), new Rect(0, 0, 10000, 10000));		// the map dragged to the right
		Assert.True(cam.localPosition.x < before.x);
		Assert.Equal(before.y, cam.localPosition.y);
	}

	[Fact]
	public void J26_TheOverlayTogglesShowStackingAndSideColorsOnTheRegions()
	{
		startIn(GamePhaseType.LandMovement);
		RegionView westmark = GSM.map.viewFor(region("Westmark")), highcrag = GSM.map.viewFor(region("Highcrag"));
		act("HUDCameraControls.OnToggleStacking true");
		Assert.Equal("1/8", westmark.infoText.text);		// the infantry (the leader counts 0) in plains
		Assert.Equal("1/6", highcrag.infoText.text);		// hills
		act("HUDCameraControls.OnToggleAerialStacking true");
		Assert.Equal("1/3", westmark.infoText.text);		// the fighters
		act("HUDCameraControls.OnToggleAerialStacking false");
		Assert.False(westmark.infoText.gameObject.activeSelf);

		act("HUDCameraControls.OnToggleRegionColors true");
		Assert.True(westmark.sideColorOn);
		Assert.Equal(GM.currentSide.sideColor, westmark.GetComponent<Renderer>().material.GetColor("_Color"));
		Assert.Equal(region("Ironhold").nationSide.sideColor, GSM.map.viewFor(region("Ironhold")).GetComponent<Renderer>().material.GetColor("_Color"));
		act("HUDCameraControls.OnToggleRegionColors false");
		Assert.NotEqual(GM.currentSide.sideColor, westmark.GetComponent<Renderer>().material.GetColor("_Color"));
	}

	[Fact]
	public void Scratch()
	{
		startIn(GamePhaseType.LandMovement);
		var cm = MonoSingleton<CameraManager>.Instance;
		Console.WriteLine("DBG start " + cm.orthographicSize + " " + cm.localPosition);
		act("key Plus");
		Console.WriteLine("DBG plus " + cm.orthographicSize + " " + cm.localPosition);
		act("key Minus");
		Console.WriteLine("DBG minus " + cm.orthographicSize + " " + cm.localPosition);
		act("Map.onZoom 1000");
		Console.WriteLine("DBG zoom " + cm.orthographicSize + " " + cm.localPosition);
		act("Map.onZoom -1000");
		Console.WriteLine("DBG zoom " + cm.orthographicSize + " " + cm.localPosition);
		var mini = UnityEngine.Object.FindObjectOfType<HUDMiniMap>();
		foreach (var v in new[] { new Vector2(10, 10), new Vector2(200, 100), new Vector2(-300, -100) })
		{
		mini.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { position = v });
		EngineLoop.RunFrames(60);
		Console.WriteLine("DBG mini " + cm.orthographicSize + " " + cm.localPosition);
		}
		GSM.map.onDragMap(new Vector2(100, 0), new Vector3(960, 540), new Rect(0, 0, 1200, 750));
		Console.WriteLine("DBG drag " + cm.orthographicSize + " " + cm.localPosition);
	}
}
