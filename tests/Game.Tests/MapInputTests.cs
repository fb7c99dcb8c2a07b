using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The map by typed pointer lines (issue 7): `drag` and `click` go through the map's own input handlers.</summary>
public class MapInputTests : GameTest
{
	/// <summary>A new game of the shipped scenario run by typed clicks to the given phase (as MovementTests.reach).</summary>
	void reach(GamePhaseType type, System.Func<string> copy = null)
	{
		Assert.True(startNewGame(copy));
		Assert.True(answerUntil(() => GM.phases.currentPhaseType == type));
		EngineLoop.RunFrames(10);
	}

	static Region region(string name) { return GM.regions.toArray.First(r => r.name == "SK_Region_" + name); }
	static Unit unit(string name) { return GM.units.First(u => u.name == "SK_Unit_" + name); }
	static Region at(Unit u) { return GM.regions.regionWith(u, true, true); }

	void drag(string line)
	{
		Assert.True(act("drag " + line));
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
		Assert.Equal(region("Westmark"), at(foot));
		Assert.Equal(2, foot.MovePointsLeft);
		Assert.False(foot.HasMoved);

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
		// Westmark's resources are Red's conquest and Blue's loss: the window shows the human's side, Blue, and its loss
		InfoWindowResources resources = info.inspector.resources;
		NationSide blue = region("Westmark").nationSide, red = region("Redfield").nationSide;
		act("click SK_Region_Westmark Right");
		Assert.Equal(L.str("SK_Region_Westmark"), info.inspector.title.title.text);
		Assert.Equal(new[] { "-2", "0", "+1" }, new[] { resources.vpValue.text, resources.treasuryValue.text, resources.tensionIndexValue.text });
		Assert.Equal(blue.sideColor, resources.background.color);
		Structure fort = region("Westmark").structure;
		act("click " + fort.name + " Right");
		Assert.Equal(L.str(fort.name), info.inspector.title.title.text);
		// its fort's only Red's conquest (3 VP)
		Assert.Equal(new[] { "+3", "0", "0" }, new[] { resources.vpValue.text, resources.treasuryValue.text, resources.tensionIndexValue.text });
		Assert.Equal(red.sideColor, resources.background.color);
	}

	[Fact]
	public void J28_ATypedClickOnAnOwnedStructureOpensItsDetailsWindowAndOnTheEnemysDoesNot()
	{
		reach(GamePhaseType.LandMovement);
		act("click " + region("Redfield").structure.name);
		EngineLoop.RunFrames(10);
		Assert.Null(live<GUIStructureInfos>());

		Structure fort = region("Westmark").structure;
		act("click " + fort.name);
		Assert.True(EngineLoop.RunUntil(() => live<GUIStructureInfos>() != null, 100));
		EngineLoop.RunFrames(5);
		Assert.Equal(L.str(fort.name), live<GUIStructureInfos>().title.text);
	}

	[Fact]
	public void J28_TheDetailsWindowOfABlockadedStructureShowsTheBlockadeIcon()
	{
		// a copy of the shipped scenario that names a blockade icon (the shipped one names none, so it can show none)
		reach(GamePhaseType.LandMovement, () => scenarioCopy(("scenario.json", "\"activateBlocusRule\": true,", "\"activateBlocusRule\": true, \"blockadeIcon\": \"../Units/SK_Unit.png\",")));
		Region westmark = region("Westmark");
		PhaseSiege.SetBlockade(westmark, true);		// as the siege rules mark a port whose sea an enemy fleet holds: blockaded, not besieged
		act("click " + westmark.structure.name);
		Assert.True(EngineLoop.RunUntil(() => live<GUIStructureInfos>() != null, 100));
		EngineLoop.RunFrames(5);
		Assert.True(live<GUIStructureInfos>().blockade.gameObject.activeSelf);
		Assert.False(live<GUIStructureInfos>().siege.gameObject.activeSelf);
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
		Assert.Empty(Object.FindObjectsOfType<StackContextInfo>());
		Assert.Equal(L.str(GM.nationSides.sideFor(unit("RedFoot1")).DisplayName), MonoSingleton<TooltipManager>.Instance.text);
		act("hover Greenvale");
		Assert.Equal("", MonoSingleton<TooltipManager>.Instance.text);
	}

	[Fact]
	public void J25_TheWheelZoomsAndAClickOnTheMinimapMovesTheCameraThereAndItsFrameFollows()
	{
		reach(GamePhaseType.LandMovement);
		CameraManager cam = MonoSingleton<CameraManager>.Instance;
		float size = cam.orthographicSize;
		act("scroll 1 BlueFoot1");
		Assert.Equal(size - SharedData.zoomMouseSensibility, cam.orthographicSize, 0.01f);
		act("Map.onZoom 1000");
		act("click 1900 20");		// the minimap (300 by 200 for a 1200 by 800 map) in the screen's bottom-right corner
		EngineLoop.RunFrames(30);
		Assert.Equal(new Vector3(520, -320, cam.localPosition.z), cam.localPosition);
		HUDMiniMap minimap = live<HUDMiniMap>();
		Assert.Equal(0.25f, minimap.mainToMiniScale);
		Assert.Equal(new Vector3(130, -80), minimap.GetComponentsInChildren<RectTransform>().Single(r => r.name == "mainCamIndicator").localPosition with { z = 0 });
	}
}
