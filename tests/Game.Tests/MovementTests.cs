using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Moving on the map (issue 7): movement phases, paths, stack moves, split/merge, special orders, the map's screens.</summary>
public class MovementTests : GameTest
{
	/// <summary>
	/// A new game of the shipped scenario, past its begin-turn screen, straight in the given phase: entered as
	/// PhaseController.executeCurrentPhase enters it for a human player (for the tests of what happens within a phase;
	/// reach() runs the turn to it).
	/// </summary>
	protected void startIn(GamePhaseType type)
	{
		Assert.True(startNewGame());
		// Sixty frames let the game scene run before the phase is forced.
		EngineLoop.RunFrames(60);
		// The phase is set, reset and initialised in executeCurrentPhase's order; Init must come
		// before execute.
		GM.phases.setPhase(type);
		Phase p = GM.phases.current;
		p.reset(false);
		p.EarlyInit(GM.sc);
		// This is set before Init and execute, so a phase that passes by itself hands over to the
		// next one as it does in play.
		p.onAutoPass = GM.phases.startNextPhase;
		// Short-circuit: the map is changed only once Init has succeeded.
		Assert.True(p.Init(GM.sc) && p.applyMapModification(GSM.map));
		GSM.hud.showStackCycle(true);
		Assert.True(p.execute(GM.sc));
		p.onExecutionSuccess();
		EngineLoop.RunFrames(5);
	}

	/// <summary>A new game of the shipped scenario run by typed clicks to the given phase of the first player's turn:
	/// each question, phase screen, card play or next-phase button answered as the player would.</summary>
	protected void reach(GamePhaseType type)
	{
		Assert.True(startNewGame());
		Assert.True(answerUntil(() => GM.phases.currentPhaseType == type));
		EngineLoop.RunFrames(10);
	}

	protected static Region region(string name) { return GM.regions.toArray.First(r => r.name == "SK_Region_" + name); }
	protected static Unit unit(string name) { return GM.units.First(u => u.name == "SK_Unit_" + name); }
	protected static Region at(Unit u) { return GM.regions.regionWith(u, true, true); }
	/// <summary>
	/// The message window's text, read before a move ends (see lastMessage).
	/// </summary>
	protected static string message => MonoSingleton<InGameMessageManager>.Instance.dynamicMessageWindow.text.text;

	/// <summary>The drag released on another stack (Map.onClickUpMain → MovementManager.EndPlanningMove(RegionAnchorUnitView)).</summary>
	protected string dragOnto(Unit u, Unit target, params string[] path)
	{
		Map map = GSM.map;
		RegionAnchorUnitView view = map.viewFor(u);
		MovementManager mm = map.moveManager;
		// Ownership is given as true because dragOnto is used only on the player's own stacks.
		mm.UnitFocused(view, map.allowedMovingDomain, true, GM.phases.currentPhaseType);
		// Null when planning cannot start, which is distinct from any move code.
		if (!mm.StartPlanningMove(true)) return null;
		foreach (string r in path) mm.Add(map.viewFor(region(r)));
		// The stack is released on the target's view; what it is released on decides between
		// joining a stack and boarding a fleet.
		string code = mm.EndPlanningMove(map.viewFor(target));
		EngineLoop.RunUntil(() => mm.stackAtRest, 900);
		// Thirty more frames after the stack comes to rest before the views are checked.
		EngineLoop.RunFrames(30);
		return code;
	}

	/// <summary>
	/// Kept from before the release, because the release changes the region's state and the
	/// message.
	/// </summary>
	protected RegionState lastState;
	protected string lastMessage;

	/// <summary>
	/// The map's drag of a stack (Map.onClickDownMain/OnDrag/onClickUpMain): the stack is focused, each region the
	/// pointer enters is added to the path, the release on the last region ends the move (the map's end-of-move
	/// handler is set as onClickUpMain sets it); returns the move's code, null when the drag cannot start.
	/// </summary>
	protected string drag(Unit u, params string[] path)
	{
		Map map = GSM.map;
		RegionAnchorUnitView view = map.viewFor(u);
		MovementManager mm = map.moveManager;
		// Ownership is computed as the map does; for the enemy's stack the drag below is refused
		// with null.
		mm.UnitFocused(view, map.allowedMovingDomain, GM.currentPlayer.owns(view.units), GM.phases.currentPhaseType);
		// With the path and message shown, the last region's state and the message tell what the
		// release would do.
		mm.showPath = mm.showMessage = true;
		// Map.OnDrag starts planning only for the player's own stack that has the phase's domain
		if (!mm.isFocusingUnit || !view.units.hasMoveDomain(map.allowedMovingDomain) || !mm.StartPlanningMove(true))
		{
			mm.UnitFocusedCancel();		// the pointer is released (Map.onClickUpMain)
			return null;
		}
		foreach (string r in path) mm.Add(map.viewFor(region(r)));
		// The last region's state before the release: pass, conquer, battle, fail or the reason
		// for a refusal.
		lastState = region(path[path.Length - 1]).state;
		lastMessage = message;
		string code = mm.EndPlanningMove(region(path[path.Length - 1]), SharedData.invalidVector3);
		// The map's own end-of-move handler is bound by its name, and only when the stack has set
		// off. A refused move keeps the stack at rest and sets nothing.
		if (!mm.stackAtRest) mm.onEndMovement = (CommonDelegates.UnitRegionViewBoolDelegate)Delegate.CreateDelegate(typeof(CommonDelegates.UnitRegionViewBoolDelegate), map, "onEndMovement");
		EngineLoop.RunUntil(() => mm.stackAtRest, 900);
		EngineLoop.RunFrames(5);
		return code;
	}

	[Fact]
	public void J47_J61_InTheLandMovementPhaseAStackMovesAlongALegalPathAndSpendsItsPoints()
	{
		reach(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot1"), leader = unit("Arden");
		Assert.Equal(DomainType.Land, GSM.map.allowedMovingDomain);
		Assert.Equal(2, foot.MovePointsLeft);

		// NoMoveError is the code a completed move returns.
		Assert.Equal(MovementManager.NoMoveError, drag(foot, "Greenvale"));
		Assert.Equal(region("Greenvale"), at(foot));
		Assert.Equal(region("Greenvale"), at(leader));
		Assert.Equal(region("Westmark"), at(unit("BlueFighters")));		// the air unit is not moved by land
		// Plains cost 1: 2 − 1 = 1 left.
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
		// The refused stack stays put with all its points.
		Assert.Equal(region("Westmark"), at(foot));
		Assert.Equal(2, foot.MovePointsLeft);
		Assert.False(foot.HasMoved);
	}

	/// <summary>
	/// Region names without their SK_Region_ prefix, separated by spaces.
	/// </summary>
	protected static string names(RegionList list) { return string.Join(" ", list.toArray.Select(r => r.name.Replace("SK_Region_", ""))); }

	PathFinding paths(bool ignoreUnexplored = false, bool forceSide = false, params string[] ignored)
	{
		// The search starts from Westmark, using the land units of BlueFoot1's stack.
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
		// 1 for the plains plus 2 for the hills = 3.
		Assert.Equal(3, pf.PathFindingCost(region("Highcrag")));
		// Regions within 2 points, most costly first: Ashmoor (river, 1 + 1 = 2) comes first and
		// the start (0) last; Highcrag (3) is left out.
		Region[] near = pf.RegionsWithDecreasingCost(2);
		Assert.Equal(region("Ashmoor"), near.First());
		Assert.Equal(region("Westmark"), near.Last());
		Assert.DoesNotContain(region("Highcrag"), near);

		pf = paths(false, false, "Greenvale");
		Assert.Equal("Westmark Ashmoor Highcrag", names(pf.GetCheapestPathTo(region("Highcrag")).ToRegionList));
		// The way round costs Ashmoor's 2 plus 2 for the hills = 4.
		Assert.Equal(4, pf.PathFindingCost(region("Highcrag")));
		// An ignored region is never a destination.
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
		// With unexplored regions left out and costs recomputed, Highcrag cannot be reached: its
		// cost is infinite and there is no path.
		Assert.Equal(double.PositiveInfinity, pf.PathFindingCost(region("Highcrag")));
		Assert.Null(pf.GetCheapestPathTo(region("Highcrag")));
		Assert.NotNull(pf.GetCheapestPathTo(region("Ashmoor")));

		Assert.False(pf.CannotLeaveStartRegion);
		// Every way out, and the start region itself, is ignored.
		pf = paths(false, false, "Greenvale", "Ashmoor", "WestSea", "Westmark");
		Assert.True(pf.CannotLeaveStartRegion);
		// Only the start remains reachable.
		Assert.Equal(new[] { region("Westmark") }, pf.ReachableRegions());
	}

	[Fact]
	public void J47_TheLandPhaseEndsWithItsMovedStacksMergedAndTheirPointsBack()
	{
		reach(GamePhaseType.LandMovement);
		int ended = 0;
		// Counts each completed move.
		GSM.map.onMoveEndedEvent += (v, d) => ended++;
		Assert.Equal(MovementManager.NoMoveError, drag(unit("BlueFoot1"), "Greenvale"));
		Assert.Equal(MovementManager.NoMoveError, drag(unit("BlueFoot2"), "Greenvale"));
		Assert.Equal(2, ended);
		RegionView greenvale = GSM.map.viewFor(region("Greenvale"));
		// Two separate stacks, one per move, until the phase ends.
		Assert.Equal(2, greenvale.unitViewsForSide(GM.currentSide).Count);

		// as PhaseController.advanceToNextPhase ends it
		Phase phase = GM.phases.current;
		// Both ends are called, on the scenario and then on the map, in this order.
		phase.endExecute(GM.sc);
		phase.endExecute(GSM.map);
		EngineLoop.RunFrames(30);
		Assert.Single(greenvale.unitViewsForSide(GM.currentSide));
		// Arden, BlueFoot1 and BlueFoot2 end up in one stack.
		Assert.Equal(3, greenvale.unitViewsForSide(GM.currentSide)[0].unitCount);
		// The moved stacks get their points back once the phase has ended.
		Assert.Equal(2, unit("BlueFoot2").MovePointsLeft);
		// No domain may move once the phase is over.
		Assert.Equal(DomainType.None, GSM.map.allowedMovingDomain);
	}

	[Fact]
	public void J61_AStackEnteringAnEmptyEnemyRegionConquersIt()
	{
		startIn(GamePhaseType.LandMovement);
		// Ashmoor belongs to Red before the move.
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
		reach(GamePhaseType.NavalMovement);
		Assert.Equal(DomainType.Sea, GSM.map.allowedMovingDomain);
		Assert.Equal(MovementManager.NoMoveError, drag(unit("BlueFleet"), "EastSea"));
		Assert.Equal(RegionState.MoveSelectedBattle, lastState);
		Assert.Equal(region("EastSea"), at(unit("BlueFleet")));
		// Both the region and its view are in battle.
		Assert.True(region("EastSea").isInBattle);
		Assert.True(GSM.map.viewFor(region("EastSea")).isInBattle);
	}

	[Fact]
	public void J47_J62_InTheAerialPhaseFightersInterceptedOnTheirPathDogfightTheEnemyBombers()
	{
		reach(GamePhaseType.AerialMovement);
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
		// As the map does it: the stack is selected, then the viewer is opened on it.
		GSM.hud.activateUnitStackViewer(true, view.units, true);
		EngineLoop.RunFrames(10);
		UnitStackViewer viewer = GSM.hud.unitStackViewer;
		// Picking a subset changes which buttons show; split needs only part of a stack to be
		// picked.
		if (picked.Length > 0) viewer.updateButtons(new UnitStack(picked.ToList()));		// units picked in the viewer
		return viewer;
	}

	protected static T button<T>(UnitStackViewer viewer) where T : UnitActionButton
	{
		// Returns the first button of type T under the viewer's button root, or null when there is
		// none.
		for (int i = 0; i < viewer.buttonRoot.childCount; i++)
		{
			T b = viewer.buttonRoot.GetChild(i).GetComponent<T>();
			if (b != null) return b;
		}
		return null;
	}


	[Fact]
	public void J64_TheStackViewersEntrenchButtonEntrenchesTheStackOnce()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot2");
		UnitStackViewer viewer = select(foot);
		var entrench = button<EntrenchedUnitActionButton>(viewer);
		Assert.NotNull(entrench);
		Assert.Null(button<SplitStackActionButton>(viewer));		// the whole stack is shown: nothing to split off
		// The button is clicked by its type name with a null pointer event.
		Assert.True(act("EntrenchedUnitActionButton.OnPointerClick null"));
		Assert.True(new UnitStack(foot).isEntrenched());
		// The button is disabled afterwards, so the stack entrenches only once.
		Assert.False(entrench.GetComponent<UnityEngine.UI.Button>().interactable);

		// a stack that has moved cannot entrench
		Assert.Equal(MovementManager.NoMoveError, drag(foot, "Greenvale"));
		// The move ends the entrenchment.
		Assert.False(new UnitStack(foot).isEntrenched());
		Assert.Null(button<EntrenchedUnitActionButton>(select(foot)));
	}

	[Fact]
	public void J63_AStackDroppedOnAnotherMergesWithItAndTheSplitButtonTakesUnitsApartAgain()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot1 = unit("BlueFoot1"), foot2 = unit("BlueFoot2");
		Assert.Equal(MovementManager.NoMoveError, drag(foot1, "Greenvale"));
		// BlueFoot2 is released on BlueFoot1, which is already in Greenvale.
		Assert.Equal(MovementManager.NoMoveError, dragOnto(foot2, foot1, "Greenvale"));
		RegionView greenvale = GSM.map.viewFor(region("Greenvale"));
		Assert.Single(greenvale.unitViewsForSide(GM.currentSide));
		// After the merge, one view holds both units.
		Assert.Same(GSM.map.viewFor(foot1), GSM.map.viewFor(foot2));

		// Only BlueFoot2 is picked, so the split takes off just that unit.
		UnitStackViewer viewer = select(foot1, foot2);
		var split = button<SplitStackActionButton>(viewer);
		Assert.NotNull(split);
		Assert.True(act("SplitStackActionButton.OnPointerClick null"));
		Assert.Equal(2, greenvale.unitViewsForSide(GM.currentSide).Count);
		Assert.NotSame(GSM.map.viewFor(foot1), GSM.map.viewFor(foot2));
		// BlueFoot2 is now alone in its own stack.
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
		// The phase's state for each region and the path finding behind those states are both
		// handed to the map.
		RegionStatePair[] states = MovementRules.GetStatesForStackMovement(view, (MovementPhase)GM.currentPhase, out PathFinding pf);
		map.enterAutoMoveMode(states, pf, view);
		Assert.True(map.autoMoveMode);
		// Highcrag → Greenvale (1) → Westmark (1): 2 points, all the stack has.
		Assert.True(map.canAutomoveTo(region("Westmark"), out RegionState state));
		Assert.False(map.canAutomoveTo(region("Ironhold"), out state));		// hills over a river: 3 points

		map.tryAutoMove(region("Ironhold"), new UnityEngine.EventSystems.PointerEventData(null));
		// A refused target leaves the mode on and the stack where it was.
		Assert.True(map.autoMoveMode);
		Assert.Equal(region("Highcrag"), at(foot));

		map.tryAutoMove(region("Westmark"), new UnityEngine.EventSystems.PointerEventData(null));
		EngineLoop.RunUntil(() => foot.HasMoved, 900);
		// A completed auto move ends the mode.
		Assert.False(map.autoMoveMode);
		Assert.Equal(region("Westmark"), at(foot));
		Assert.Equal(0, foot.MovePointsLeft);
		// The path is recorded with its start included.
		Assert.Equal(new[] { region("Highcrag"), region("Greenvale"), region("Westmark") }, foot.LastMovementPath.toArray);
	}

	[Fact]
	public void J61_TheStackCycleButtonBringsEachStackThatCanStillMoveIntoView()
	{
		startIn(GamePhaseType.LandMovement);
		Vector3 start = MonoSingleton<CameraManager>.Instance.localPosition;
		act("StackCycleButton.onClick");
		EngineLoop.RunFrames(60);
		Vector3 first = MonoSingleton<CameraManager>.Instance.localPosition;
		act("StackCycleButton.onClick");
		EngineLoop.RunFrames(60);
		Vector3 second = MonoSingleton<CameraManager>.Instance.localPosition;
		// first the stack in the west (Westmark), then the one in the east (Highcrag)
		Assert.NotEqual(start, first);
		// The camera pans to each stack in turn.
		Assert.True(first.x < GSM.map.getUnitMapPosition(unit("BlueFoot2")).x - 300 && second.x > first.x + 300);		// 400 apart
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
		// Zooming out undoes zooming in, within 0.01.
		Assert.Equal(size, cam.orthographicSize, 0.01f);
		act("Map.onZoom 1000");		// wheel far in: stops at the closest zoom
		Assert.Equal(SharedData.zoomMapMax, cam.orthographicSize);
		act("Map.onZoom -1000");
		// A wheel step out moves the camera off the closest zoom.
		Assert.True(cam.orthographicSize > SharedData.zoomMapMax);

		Vector3 before = cam.localPosition;
		GSM.map.onDragMap(new Vector2(100, 0), new Vector3(960, 540), new Rect(0, 0, 10000, 10000));		// the map dragged to the right
		// Dragging the map to the right moves the camera to the left; the other axis is untouched.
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
		// Turning the toggle off hides the region's text.
		Assert.False(westmark.infoText.gameObject.activeSelf);

		act("HUDCameraControls.OnToggleRegionColors true");
		Assert.True(westmark.sideColorOn);
		// With the toggle on, each region shows its side's color, the player's own and the enemy's
		// alike.
		Assert.Equal(GM.currentSide.sideColor, westmark.GetComponent<Renderer>().material.GetColor("_Color"));
		Assert.Equal(region("Ironhold").nationSide.sideColor, GSM.map.viewFor(region("Ironhold")).GetComponent<Renderer>().material.GetColor("_Color"));
		act("HUDCameraControls.OnToggleRegionColors false");
		// With the toggle off, the side's color is gone.
		Assert.NotEqual(GM.currentSide.sideColor, westmark.GetComponent<Renderer>().material.GetColor("_Color"));
	}

	[Fact]
	public void J27_AClickedRegionStructureOrStackShowsItsInformation()
	{
		startIn(GamePhaseType.LandMovement);
		InfoWindow info = GSM.hud.infoWindow;
		// as Map.onClickUpAlternative on a region, then on a structure
		GSM.hud.showInfoRegion(region("Highcrag"), true);
		Assert.Equal(L.str("SK_Region_Highcrag"), info.inspector.title.title.text);
		Structure fort = region("Westmark").structure;
		GSM.hud.showInfoStructure(fort, true);
		Assert.Equal(L.str(fort.name), info.inspector.title.title.text);

		// as Map.onClickUpMain on a stack: the stack viewer lists its units
		UnitStackViewer viewer = select(unit("BlueFoot1"));
		// The leader is listed first, then the infantry.
		Assert.Equal(new[] { "SK_Unit_Arden", "SK_Unit_BlueFoot1" }, viewer.unitStackCtnrSelectedView.stack().ToList().Select(u => u.name));
	}

	[Fact]
	public void J28_AnOwnedStructureOpensItsDetailsWindow()
	{
		startIn(GamePhaseType.LandMovement);
		Structure fort = region("Westmark").structure;
		// as Map.onClickUpMain on a structure of the player's nation
		Assert.True(GM.currentPlayer.owns(fort.Nation));
		GM.structures.currentSelected = fort;
		MonoSingleton<GlobalManager>.Instance.showStructureInfos();
		Assert.True(EngineLoop.RunUntil(() => live<GUIStructureInfos>() != null, 100));
		EngineLoop.RunFrames(5);
		Assert.Equal(L.str(fort.name), live<GUIStructureInfos>().title.text);
	}

	[Fact]
	public void J32_FogOfWarHidesTheEnemysRegionsAndLiftsWhereTheStackMoves()
	{
		startIn(GamePhaseType.LandMovement);
		Assert.False(GSM.map.hasFOW);		// the shipped scenario plays without fog
		// the side sees its own regions, its stacks' regions and its structures' (range 0)
		typeof(NationSide).GetProperty("fowType").SetValue(GM.currentSide, FOWType.StacksStructuresRegions);
		GSM.map.updateFOW(false);
		Assert.True(GSM.map.hasFOW);
		Assert.False(region("Westmark").isUnderFOW);
		Assert.False(region("WestSea").isUnderFOW);		// the fleet's
		// Enemy regions out of sight are fogged.
		Assert.True(region("Ashmoor").isUnderFOW);
		Assert.True(region("Ironhold").isUnderFOW);
		// The enemy stack under the fog is not drawn.
		Assert.False(GSM.map.viewFor(unit("RedFoot2")).visible);

		Assert.Equal(MovementManager.NoMoveError, drag(unit("BlueFoot1"), "Ashmoor"));
		// The fog lifts only where the stack now stands; Ironhold stays fogged.
		Assert.False(region("Ashmoor").isUnderFOW);
		Assert.True(region("Ironhold").isUnderFOW);
	}

	[Fact]
	public void J34_APlannedMoveDrawsItsArrowAndEffectsPlayOnTheMap()
	{
		startIn(GamePhaseType.LandMovement);
		Map map = GSM.map;
		RegionAnchorUnitView view = map.viewFor(unit("BlueFoot1"));
		MovementManager mm = map.moveManager;
		mm.UnitFocused(view, map.allowedMovingDomain, true, GM.phases.currentPhaseType);
		mm.showPath = true;
		mm.StartPlanningMove(true);
		mm.Add(map.viewFor(region("Greenvale")));
		// The arrow object exists only while a move is being planned.
		Arrow arrow = GameObject.Find("PELVABEXMovementArrow").GetComponent<Arrow>();
		Assert.Equal(2, arrow.count);		// from the stack to Greenvale
		Assert.Contains(view.mapPosition, new[] { arrow.getAt(0), arrow.getAt(1) });
		mm.EndPlanningMove(region("Greenvale"), SharedData.invalidVector3);
		EngineLoop.RunFrames(2);
		// The arrow is gone once the move is released.
		Assert.Null(GameObject.Find("PELVABEXMovementArrow"));

		bool ended = false;
		view = map.viewFor(unit("BlueFoot1"));
		// The callback sets ended when the effect has finished playing.
		VisualEffectsManager.applyFX(view.gameObject, VisualFXType.Dust_A, new VisualFXParams(0.5f), () => ended = true);
		Assert.Single(view.GetComponentsInChildren<VisualEffectDustA>());
		EngineLoop.RunFrames(30);
		Assert.True(ended);
		Assert.Empty(view.GetComponentsInChildren<VisualEffectDustA>());		// destroyed once played
	}

	[Fact]
	public void J63_ALandStackDroppedOnItsFleetAtSeaEmbarks()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot1"), fleet = unit("BlueFleet");
		Assert.Equal(MovementManager.NoMoveError, dragOnto(foot, fleet, "WestSea"));
		Assert.Equal(region("WestSea"), at(foot));
		Assert.True(foot.InsideHost);
		Assert.Equal(fleet, foot.LastHost);
		// 2 = BlueFoot1 and Arden.
		Assert.Equal(2, new UnitStack(fleet).transportedUnitsCount);		// with its leader
		// Boarding the fleet takes all the remaining points.
		Assert.Equal(0, foot.MovePointsLeft);
	}

	[Fact]
	public void J61_MovesTheRulesForbidAreRefused()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot1");
		Assert.Equal("C002", drag(foot, "Highcrag"));		// no border with Westmark
		Assert.Equal(RegionState.MoveSelectedInvalidConnection, lastState);
		Assert.Equal(region("Westmark"), at(foot));
		Assert.Null(drag(unit("BlueFighters"), "Greenvale"));		// not a land unit: it cannot be taken in the land phase
		Assert.Equal(region("Westmark"), at(unit("BlueFighters")));
		Assert.Null(drag(unit("RedFoot2"), "Highcrag"));		// the enemy's
		Assert.Equal(region("Ironhold"), at(unit("RedFoot2")));
	}

	[Fact]
	public void J47_InTheAirDefencePhaseFightersOnlyReachRegionsTheyCanDefend()
	{
		startIn(GamePhaseType.AerialDefenseMovement);
		Assert.Equal(DomainType.Air, GSM.map.allowedMovingDomain);
		Unit fighters = unit("BlueFighters");
		Assert.Equal("C002", drag(fighters, "Greenvale"));		// own but with nothing to defend
		// A refused air-defence move shows the fail state.
		Assert.Equal(RegionState.MoveSelectedFail, lastState);
		Assert.Equal("C002", drag(fighters, "Ashmoor"));		// the enemy's
		Assert.Equal(region("Westmark"), at(fighters));
		// Highcrag holds an infantry: no border with Westmark, but the cheapest air path (2) is in range (4)
		Assert.Equal(MovementManager.NoMoveError, drag(fighters, "Highcrag"));
		// An allowed move shows the pass state.
		Assert.Equal(RegionState.MoveSelectedPass, lastState);
		Assert.Equal(region("Highcrag"), at(fighters));
	}

	[Fact]
	public void J64_TheCamouflageButtonHidesTheStackAndRevealsItAgain()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot2");		// a unit that can camouflage
		Assert.NotNull(button<CamouflageActionButton>(select(foot)));
		Assert.Null(button<CamouflageActionButton>(select(unit("BlueFoot1"))));		// its stack cannot
		select(foot);
		// The button is clicked by its type name, for the stack selected just above.
		Assert.True(act("CamouflageActionButton.OnPointerClick null"));
		Assert.True(new UnitStack(foot).isHidden());
		// A second click reveals the stack again.
		Assert.True(act("CamouflageActionButton.OnPointerClick null"));
		Assert.False(new UnitStack(foot).isHidden());
		Assert.False(region("Highcrag").isInBattle);		// no enemy there to fight
	}

	[Fact]
	public void J61_AStackReleasedOnItsCityEntersTheStructure()
	{
		startIn(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot2");
		Structure city = region("Westmark").structure;
		// ToStack is null when the city holds no stack, which counts as 0.
		Assert.Equal(0, city.ToStack?.count ?? 0);
		// the drag from Highcrag over Greenvale, released on Westmark's city (MovementManager.EndPlanningMove(structure view))
		Map map = GSM.map;
		MovementManager mm = map.moveManager;
		mm.UnitFocused(map.viewFor(foot), map.allowedMovingDomain, true, GM.phases.currentPhaseType);
		Assert.True(mm.StartPlanningMove(true));
		mm.Add(map.viewFor(region("Greenvale")));
		mm.Add(map.viewFor(region("Westmark")));
		// Released on Westmark's structure view rather than on the region, so the stack goes
		// inside the city.
		Assert.Equal(MovementManager.NoMoveError, mm.EndPlanningMove(map.viewFor(region("Westmark")).structureView()));
		EngineLoop.RunUntil(() => mm.stackAtRest, 900);
		Assert.Equal(region("Westmark"), at(foot));
		Assert.True(foot.InsideHost);
		Assert.Equal(city, foot.LastHost);
		// One unit is now inside the city.
		Assert.Equal(1, city.ToStack.count);
	}
}
