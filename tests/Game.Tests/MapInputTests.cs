using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The map by typed pointer lines (issue 7): `drag` and `click` go through the map's own input handlers.</summary>
public class MapInputTests : GameTest
{
	/// <summary>A new game of the shipped scenario run by typed clicks to the given phase (as MovementTests.reach).</summary>
	void reach(GamePhaseType type)
	{
		Assert.True(startNewGame());
		// At most 60 answers, answerUntil's default.
		Assert.True(answerUntil(() => GM.phases.currentPhaseType == type));
		EngineLoop.RunFrames(10);
	}

	/// <summary>
	/// First throws when no region bears the name, so the test fails at once.
	/// </summary>
	static Region region(string name) { return GM.regions.toArray.First(r => r.name == "SK_Region_" + name); }
	static Unit unit(string name) { return GM.units.First(u => u.name == "SK_Unit_" + name); }
	static Region at(Unit u) { return GM.regions.regionWith(u, true, true); }

	void drag(string line)
	{
		Assert.True(act("drag " + line));
		// The wait's result is not checked, because a refused drag leaves the stack at rest
		// straight away.
		EngineLoop.RunUntil(() => GSM.map.moveManager.stackAtRest, 900);
		EngineLoop.RunFrames(5);
	}

	[Fact]
	public void J47_J61_ATypedDragMovesTheStackAlongALegalPathAndRefusesAnIllegalOne()
	{
		reach(GamePhaseType.LandMovement);
		Unit foot = unit("BlueFoot1");
		// over Greenvale (plains, 1) to Highcrag (hills, 2): 3 points for a stack that has 2
		drag("BlueFoot1 Greenvale Highcrag");
		// The drag was refused: the stack stays where it was, keeps its 2 points and counts as not
		// moved.
		Assert.Equal(region("Westmark"), at(foot));
		Assert.Equal(2, foot.MovePointsLeft);
		Assert.False(foot.HasMoved);

		// Greenvale alone costs 1, leaving 2 − 1 = 1. The leader goes along and the fighters stay
		// behind.
		drag("BlueFoot1 Greenvale");
		Assert.Equal(region("Greenvale"), at(foot));
		Assert.Equal(region("Greenvale"), at(unit("Arden")));
		Assert.Equal(region("Westmark"), at(unit("BlueFighters")));
		Assert.Equal(1, foot.MovePointsLeft);
		Assert.True(foot.HasMoved);
	}

	[Fact]
	public void J27_ATypedRightClickOnARegionOrStructureShowsItsInformation()
	{
		reach(GamePhaseType.LandMovement);
		InfoWindow info = GSM.hud.infoWindow;
		act("click Highcrag Right");
		Assert.Equal(L.str("SK_Region_Highcrag"), info.inspector.title.title.text);
		Structure fort = region("Westmark").structure;
		act("click " + fort.name + " Right");
		Assert.Equal(L.str(fort.name), info.inspector.title.title.text);
	}

	[Fact]
	public void J28_ATypedClickOnAnOwnedStructureOpensItsDetailsWindowAndOnTheEnemysDoesNot()
	{
		reach(GamePhaseType.LandMovement);
		act("click " + region("Redfield").structure.name);
		EngineLoop.RunFrames(10);
		// The enemy's structure opens no details window.
		Assert.Null(live<GUIStructureInfos>());

		Structure fort = region("Westmark").structure;
		act("click " + fort.name);
		Assert.True(EngineLoop.RunUntil(() => live<GUIStructureInfos>() != null, 100));
		EngineLoop.RunFrames(5);
		Assert.Equal(L.str(fort.name), live<GUIStructureInfos>().title.text);
	}

	[Fact]
	public void J27_HoveringAStackShowsItsTooltipOrContextWindowAndLeavingItHidesThem()
	{
		reach(GamePhaseType.LandMovement);
		act("hover BlueFoot1");
		EngineLoop.RunFrames(30);		// the context window's delay
		StackContextInfo window = Assert.Single(Object.FindObjectsOfType<StackContextInfo>());
		Assert.Equal(2, window.GetComponentsInChildren<GUIUnit>().Length);	// Arden and BlueFoot1
		act("hover RedFoot1");		// the enemy's stack: its side in the tooltip, no context window
		EngineLoop.RunFrames(30);
		// On the enemy's stack only the tooltip shows.
		Assert.Empty(Object.FindObjectsOfType<StackContextInfo>());
		Assert.Equal(L.str(GM.nationSides.sideFor(unit("RedFoot1")).DisplayName), MonoSingleton<TooltipManager>.Instance.text);
		act("hover Greenvale");
		// Hovering a region clears the tooltip's text.
		Assert.Equal("", MonoSingleton<TooltipManager>.Instance.text);
	}

	[Fact]
	public void J25_TheWheelZoomsAndAClickOnTheMinimapMovesTheCameraThereAndItsFrameFollows()
	{
		reach(GamePhaseType.LandMovement);
		CameraManager cam = MonoSingleton<CameraManager>.Instance;
		float size = cam.orthographicSize;
		act("scroll 1 BlueFoot1");
		// One wheel step in takes zoomMouseSensibility off the orthographic size.
		Assert.Equal(size - SharedData.zoomMouseSensibility, cam.orthographicSize, 0.01f);
		act("Map.onZoom 1000");
		act("click 1900 20");		// the minimap (300 by 200 for a 1200 by 800 map) in the screen's bottom-right corner
		EngineLoop.RunFrames(30);
		Assert.Equal(new Vector3(520, -320, cam.localPosition.z), cam.localPosition);
		HUDMiniMap minimap = live<HUDMiniMap>();
		// The minimap is 300 wide for a 1200-wide map: 300 / 1200 = 0.25.
		Assert.Equal(0.25f, minimap.mainToMiniScale);
		// The frame sits at the camera's position scaled: 520 × 0.25 = 130 and −320 × 0.25 = −80;
		// z is left out of the comparison.
		Assert.Equal(new Vector3(130, -80), minimap.GetComponentsInChildren<RectTransform>().Single(r => r.name == "mainCamIndicator").localPosition with { z = 0 });
	}
}
