using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The debug console and its commands, achievements, and the game-state check (issue 13).</summary>
public class DebugTests : GameTest
{
	const string debugParams = "{\"debugParams\": {\"pelvabexDebugMode\": true}}";

	/// <summary>A new game with the user's debug parameters on (the game's own debugParams.json in the user folder), then its console key.</summary>
	DebugCommand openConsole(GamePhaseType phase = GamePhaseType.None)
	{
		Directory.CreateDirectory(userDir);
		// The file is written before startNewGame, since the parameters must be there when the
		// game starts.
		File.WriteAllText(Path.Combine(userDir, PathGameData.DebugParamsFileName), debugParams);
		Assert.True(startNewGame());
		Assert.True(EngineLoop.RunUntil(() => !live<GameSceneManager>().HasOverlay, 300));		// the first phase's screen has passed
		// At most 20 phases are passed. With None no phase is passed, and the console opens in
		// whatever phase the game is in.
		for (int i = 0; i < 20 && phase != GamePhaseType.None && GM.phases.currentPhaseType != phase; i++)
		{
			GM.phases.startNextPhase();		// the HUD's next phase button
			EngineLoop.RunFrames(10);
		}
		Assert.True(act("key " + InputManager.keyShortcutDebug));
		DebugCommand console = live<DebugCommand>();
		Assert.NotNull(console);
		return console;
	}

	/// <summary>The user types a command into the console and validates it; returns the console's output.</summary>
	static string type(DebugCommand console, string command)
	{
		// The text is set directly and then validated, as the user's typing and Return would do.
		console.inputCommand.text = command;
		Assert.True(GameHost.act("DebugCommand.onValidateCommand"));
		return console.outputCommand.text;
	}

	[Fact]
	public void J84_TheConsoleOpensFromItsKeyRunsCommandsKeepsHistoryAndAliasesShowsHelpAndSavesItsLog()
	{
		DebugCommand console = openConsole();
		Assert.Contains("listRegions", type(console, "help"));
		Assert.Contains("Alias added", type(console, "alias regs listRegions"));
		Assert.Contains("SK_Region_Ashmoor", type(console, "!regs"));
		Assert.Contains("alias regs listRegions", type(console, "cmdHistory"));
		Assert.Contains("Unknown command : nope", type(console, "nope"));
		Assert.Contains("Log output saved", type(console, "saveLog"));
		// The saved log also holds the refused command typed earlier.
		Assert.Contains("Unknown command : nope", File.ReadAllText(Path.Combine(PathGameData.PathToLogDir, DebugCommandDefs.pSaveLogFileName)));
		type(console, "close");
		Assert.False(console.isVisible);

		// After a restart with the same user folder: the history and the alias are still there.
		EngineLoop.Reset();
		// openConsole writes the debug parameters again before the new start.
		console = openConsole();
		Assert.Contains("alias regs listRegions", type(console, "cmdHistory"));
		Assert.Contains("SK_Region_Ashmoor", type(console, "!regs"));
	}

	[Fact]
	public void J84_WrongCommandsAreRefusedWithTheirReasonAndOnlyDoneOnesEnterTheHistoryWhichTheArrowsRecall()
	{
		DebugCommand console = openConsole();
		// The next four commands are refused, and the history check below requires that none of
		// them entered it.
		Assert.Contains("Command Warning : Usage : unitAdd <Count>", type(console, "unitAdd ?"));
		Assert.Contains("Unit categorie type should be in", type(console, "unitAdd 1 UX L A SK_Region_Westmark"));
		Assert.Contains("Region name is not valid", type(console, "unitAdd 1 UC L A Nowhere"));
		Assert.Contains("Unknown alias : !nothing", type(console, "!nothing"));
		Assert.Contains("Alias not found !nothing", type(console, "unalias nothing"));
		Assert.Contains("Command OK", type(console, "listPlayers"));
		Assert.Contains("Command OK", type(console, "listNations"));
		string history = type(console, "cmdHistory");
		Assert.Contains("listPlayers", history);
		Assert.DoesNotContain("unitAdd", history);
		Assert.Equal("", console.inputCommand.text);		// a done command clears the input

		// The arrows recall the done commands, the newest first; the tab key completes a command's name.
		act("key UpArrow");
		Assert.Equal("cmdHistory", console.inputCommand.text);
		act("key UpArrow");
		Assert.Equal("listNations", console.inputCommand.text);
		act("key DownArrow");
		Assert.Equal("cmdHistory", console.inputCommand.text);
		console.inputCommand.text = "listRegionsU";
		act("key Tab");
		Assert.Equal("listRegionsUnits", console.inputCommand.text);
	}

	static Unit unit(string name) { return GM.units.First(u => u.name == "SK_Unit_" + name); }
	/// <summary>
	/// A unit that is not on the map has no region, so it matches no name.
	/// </summary>
	static Unit[] unitsIn(string region) { return GM.units.Where(u => GSM.map.regionFor(u)?.name == "SK_Region_" + region).ToArray(); }

	[Fact]
	public void J85_TheGameModelCommandsListAndChangeTheLoadedGame()
	{
		DebugCommand console = openConsole();
		Assert.Contains("SK_Region_Westmark - ID", type(console, "listRegions"));
		Assert.Contains("Region SK_Region_", type(console, "connectedRegions SK_Region_Westmark"));
		foreach (string cmd in new[] { "listTheaters", "listStructures", "listNations", "listPlayers", "listPhases", "listCards", "listEvents", "controllers", "gameDifficulty", "paths", "version" })
			Assert.Contains("Command OK", type(console, cmd));

		// A unit added on an empty region stands there on the map.
		Assert.Empty(unitsIn("Greenvale"));
		// With this seed, the unit drawn is BlueReserve. Another seed or another force pool draws
		// another unit.
		SystemUtil.initRNG(2);		// the unit drawn from the side's units: its reserve, in the force pool
		Assert.Contains("Added 1 unit(s)", type(console, "unitAdd 1 UC L A SK_Region_Greenvale"));
		Unit added = Assert.Single(unitsIn("Greenvale"));
		Assert.Equal("SK_Unit_BlueReserve", added.name);
		Assert.NotNull(GSM.map.viewFor(added));

		Unit foot = unit("BlueFoot1");
		double range = foot.MoveRange;
		Assert.Contains("Move range modified : +2", type(console, "addMoveRange 2 " + foot.id));
		Assert.Equal(range + 2, foot.MoveRange);
		int steps = foot.StepsCurrent;
		Assert.Contains("1 unit(s) shot", type(console, "unitHit 1 " + foot.id));
		Assert.Equal(steps - 1, foot.StepsCurrent);
		// Killing the added unit leaves Greenvale empty again.
		Assert.Contains("1 unit(s) killed", type(console, "unitKill " + added.id));
		Assert.Empty(unitsIn("Greenvale"));
	}

	[Fact]
	public void J86_TheAICommandsShowGradesAndPathCostsAndTheDebugHotkeysWork()
	{
		DebugCommand console = openConsole(GamePhaseType.LandMovement);
		Assert.Contains("Objective Grade Values", type(console, "aiRegionsGradeValue Land"));
		Assert.Contains("Domain is not valid", type(console, "aiRegionsGradeValue Moon"));

		// The AI path configuration window: its choices come from the game; validating shows each region's path cost.
		Assert.Contains("Command OK", type(console, "aiShowPathConfig"));
		GUIAIConfigPath config = live<GUIAIConfigPath>();
		Assert.NotNull(config);
		EngineLoop.RunFrames(5);
		// From Highcrag, with its stack (as the choice's change event updates the other choices).
		config.regionFromChoice.value = config.regionFromChoice.options.FindIndex(o => o.text == "SK_Region_Highcrag");
		config.updateStackChoices();
		config.updateRegionToChoices();
		Assert.True(act("GUIAIConfigPath.onValidate"));
		Assert.Null(live<GUIAIConfigPath>());
		Assert.False(console.isVisible);
		// The path costs from Highcrag: 0 at Highcrag itself, 1 at Greenvale, 2 at Westmark.
		Assert.Equal(new[] { "0", "1", "2" }, new[] { "Highcrag", "Greenvale", "Westmark" }.Select(r => GSM.map.regionViews.First(v => v.region.name == "SK_Region_" + r).infoText.text));

		// Hotkeys: the region grades, the AI path window, the time scale (in a debug build).
		Assert.True(act("key " + InputManager.keyShortcutDebugRegionGradeSwitch));
		// One press shows the grades on every region view.
		Assert.All(GSM.map.regionViews, v => Assert.Contains(" (x 1)", v.infoText.text));		// each region's grade for the first AI profile
		Assert.True(act("key " + InputManager.keyShortcutDebugRegionGradeHide));
		Assert.All(GSM.map.regionViews, v => Assert.False(v.infoText.gameObject.activeSelf));
		Assert.True(act("key " + InputManager.keyShortcutDebugAIPathConfig));
		Assert.NotNull(live<GUIAIConfigPath>());
		Assert.True(act("GUIAIConfigPath.onCancel"));
		// The time scale hotkey only works in a debug build. The finally block restores the flag
		// and a scale of 1, so later tests run at normal speed.
		Debug.isDebugBuild = true;
		try
		{
			float scale = Time.timeScale;
			Assert.True(act("key " + InputManager.keyShortcutDebugTimeScaleUp));
			// One press raises the scale by 0.5, for example from 1 to 1.5.
			Assert.Equal(scale + 0.5f, Time.timeScale);
		}
		finally { Debug.isDebugBuild = false; Time.timeScale = 1f; }
	}

	[Fact]
	public void J83_TheGameStateCheckRemovesANavalStackFromALandRegionWithoutAPortOfItsSide()
	{
		Assert.True(startNewGame());
		// A broken game state, as an older save could hold: Blue's fleet in a stack of Greenvale, inland.
		Unit fleet = unit("BlueFleet");
		Region greenvale = GM.regions.toArray.First(r => r.name == "SK_Region_Greenvale");
		RegionAnchorUnit anchor = greenvale.anchors.anchorUnits()[0];
		// The fleet's stack is put directly into an inland anchor, without any movement rules, to
		// build the broken state.
		anchor.addStack(GM.units, new UnitStack(fleet));
		// The anchor then counts as a sea anchor in a land region without a port of Blue's.
		Assert.Equal(DomainType.Sea, anchor.mainMoveDomain);

		MonoSingleton<GlobalManager>.Instance.CheckGameState(true);		// only reports it
		Assert.False(fleet.IsDead);
		// With false, the check acts on what it finds and the fleet is removed.
		MonoSingleton<GlobalManager>.Instance.CheckGameState(false);
		Assert.True(fleet.IsDead);
		Assert.False(unit("BlueFoot1").IsDead);		// land stacks are left alone
	}

	[Fact]
	public void J86_TheAchievementCommandsAddToAStatPushItAndClearIt()
	{
		DebugCommand console = openConsole();
		Assert.Contains("Usage : achievementStatAdd", type(console, "achievementStatAdd StatNope 1"));
		// The stat adds up across restarts: 3 now, and 4 after the next restart, once pushed.
		Assert.Contains("Added 3 to StatKilledUnit (3)", type(console, "achievementStatAdd StatKilledUnit 3"));
		Assert.Contains("ACH_CAESAR", type(console, "achievementTypeList"));
		Assert.Contains("pushed", type(console, "achievementPush"));

		EngineLoop.Reset();
		console = openConsole();
		Assert.Equal(3, MonoSingleton<AchievementManager>.Instance.statValue(AchievementStatType.StatKilledUnit));
		Assert.Contains("Added 1 to StatKilledUnit (4)", type(console, "achievementStatAdd StatKilledUnit 1"));
		Assert.Contains("cleared OK", type(console, "achievementClearAll"));
		Assert.Equal(0, MonoSingleton<AchievementManager>.Instance.statValue(AchievementStatType.StatKilledUnit));
		// The cleared value is pushed, so the restart below must read 0 and not 4.
		type(console, "achievementPush");

		EngineLoop.Reset();
		openConsole();
		Assert.Equal(0, MonoSingleton<AchievementManager>.Instance.statValue(AchievementStatType.StatKilledUnit));
	}

	/// <summary>A battle of the battle tests, played in its own user folder (not a test class of its own).</summary>
	class Battle : BattleTests
	{
		public void winWithoutLosses()
		{
			battleInAshmoor(0, 6, 0, 6);		// Blue hits twice, Red misses twice
			Assert.True(act("BattleListEntry.launchBattle"));
			fightToTheEnd();
		}
		public bool restartInDebugMode()
		{
			File.WriteAllText(Path.Combine(userDir, PathGameData.DebugParamsFileName), debugParams);
			return startNewGame();
		}
	}

	[Fact]
	public void J22_ABattleWonWithoutLossesUnlocksItsAchievementWhichIsListedAndKeptAfterARestart()
	{
		// The battle runs in its own game and user folder, and disposing it at the end of the test
		// ends that game.
		using var game = new Battle();
		game.winWithoutLosses();
		AchievementManager achievements = MonoSingleton<AchievementManager>.Instance;
		Assert.True(ACHM.initialized);
		Assert.True(achievements[AchievementType.ACH_CAESAR].achieved);
		Assert.Equal(1, achievements.statValue(AchievementStatType.StatBattleDone));
		Assert.Equal(1, achievements.statValue(AchievementStatType.StatBattleLandWon));
		Assert.True(File.Exists(PathGameData.GameAchievementFile));

		// The program starts again with the same user folder: the achievement is still unlocked, and the list shows it.
		EngineLoop.Reset();
		// The restart writes the debug parameters again, so the console key used below works.
		Assert.True(game.restartInDebugMode());
		achievements = MonoSingleton<AchievementManager>.Instance;
		Assert.True(achievements[AchievementType.ACH_CAESAR].achieved);
		Assert.False(achievements[AchievementType.ACH_DEALER].achieved);
		Assert.Equal(1, achievements.statValue(AchievementStatType.StatBattleDone));
		Assert.True(EngineLoop.RunUntil(() => !live<GameSceneManager>().HasOverlay, 300));
		Assert.True(act("key " + InputManager.keyShortcutDebug));
		Assert.Contains("Command OK", type(live<DebugCommand>(), "achievements"));
		AchievementListEntry[] entries = live<GUIAchievements>().listRoot.GetComponentsInChildren<AchievementListEntry>(true);
		// The list holds one entry for every achievement, achieved or not. Only ACH_CAESAR is
		// marked achieved.
		Assert.Equal(achievements.count, entries.Length);
		Assert.Equal(new[] { "ACH_CAESAR" }, entries.Where(e => e.achieved.activeSelf).Select(e => e.title.text));
	}
}
