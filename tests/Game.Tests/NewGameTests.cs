using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class NewGameTests : GameTest
{
	const string me = "me@home.example", rival = "rival@away.example";

	/// <summary>
	/// Takes the first instance method, public or not, with this name and this many parameters.
	/// Overloads with equal counts are not told apart, and First throws when nothing matches.
	/// </summary>
	static object call(object target, string method, params object[] args)
	{
		MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First(x => x.Name == method && x.GetParameters().Length == args.Length);
		return m.Invoke(target, args);
	}

	/// <summary>
	/// Reads the match from GM.currentScenario, so it only works while a scenario is loaded. After
	/// abandoning, the scenario is null (see J36), and J07 builds the match itself.
	/// </summary>
	static string saveDir(string name) { return PathGameData.PathToSaveDir(name, GM.currentScenario.match); }

	/// <summary>Behind the licence check: the new-game menu with the shipped scenario selected as a click on its entry would.</summary>
	ScenarioMainMenu chooseScenario()
	{
		Assert.True(boot());
		Assert.True(act("MainMenu.onNewGame"));
		ScenarioMainMenu menu = live<ScenarioMainMenu>();
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(scenarioDir, PathGameData.ScenarioDataFileName), false, out ScenarioModel scenario));
		// onScenarioSelected is non-public (StartTests binds it with NonPublic), so it is reached
		// through call.
		call(menu, "onScenarioSelected", scenario);
		return menu;
	}

	/// <summary>
	/// Both conditions must hold, because callers read GM.currentPhase as soon as this returns
	/// true.
	/// </summary>
	bool gameSceneUp() { return EngineLoop.RunUntil(() => live<GameSceneManager>() != null && GM.currentPhase != null, 600); }

	/// <summary>Behind the licence check, as the menu's Continue and the save list do: the save read by its path, the scenario's folder its own.</summary>
	bool loadSave(string dir)
	{
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(dir, PathGameData.ScenarioDataFileName), true, out ScenarioModel save));
		// The save is pointed at the shipped scenario's folder, as the summary says the menus' own
		// load does.
		save.baseDirPath = scenarioDir;
		live<LoadingScreen>().launchGame(save, false);
		return gameSceneUp();
	}

	/// <summary>The in-game options' Main Menu button, confirmed.</summary>
	void abandon()
	{
		Assert.True(act("HUD.onOptionButton"));
		Assert.True(act("InGameMenu.onShowMainMenuMenu"));
		Assert.True(act("GUIMessageBox.onOkButton"));
	}

	void pbemProfile()
	{
		GM.userProfile.userEmail = me;
		// CreateDirectory also returns a folder that already exists. J12 and
		// Rules_OnlyPBEMSavesAreImportedFromThePBEMFolder read this same path back from the
		// profile.
		GM.userProfile.pathToPBEMSavesDir = Directory.CreateDirectory(Path.Combine(userDir, "PBEM")).FullName;
		GM.userProfile.sendPBEMSavesWithUserClient = true;
	}

	[Fact]
	public void J04_ChoosingTheScenarioSetsUpItsSidesAndTheirPlayers()
	{
		ScenarioMainMenu menu = chooseScenario();
		Assert.Equal(2, GM.players.count);
		// The menu's first side holds the same Player object the game keeps for the nation of the
		// scenario's first side.
		Assert.Same(menu.sides[0].player, GM.players.with(GM.nationSides[GM.currentScenario.sideOrder[0]]));
		Assert.True(menu.sides[0].player.isHuman);
		Assert.True(menu.sides[1].player.isComputer);
		menu.sides[1].humanSelected(true);
		Assert.True(GM.sc.isLocalHuman(menu.sides[1].player));
	}

	[Fact]
	public void J05_ANewGameStartsFromTheMenuWithTheSidesAsChosen()
	{
		ScenarioMainMenu menu = chooseScenario();
		menu.sides[0].aiSelected(true);
		menu.sides[1].humanSelected(true);
		Assert.True(act("ScenarioMainMenu.onStartGamePressed"));
		Assert.True(gameSceneUp());
		Assert.True(GM.players[1].isHuman && GM.players[0].isComputer);
		Assert.Equal(1, GM.currentScenario.currentTurn);
	}

	[Fact]
	public void J24_TheGameSceneBuildsAViewForEveryRegionAndItsAnchorsAndStartsTheFirstPhase()
	{
		Assert.True(startNewGame());
		Assert.True(EngineLoop.RunUntil(() => live<Map>().regionViews.Count > 0, 300));
		// There is one view per region that is not off board, so off-board regions must get none.
		Assert.Equal(Enumerable.Range(0, GM.regions.count).Count(i => !GM.regions[i].offBoard), live<Map>().regionViews.Count);
		foreach (RegionView view in live<Map>().regionViews)
		{
			// Enumerating a transform yields only its direct children, so only anchor views one
			// level below the region view count.
			var shown = view.transform.Cast<Transform>().SelectMany(t => t.gameObject.GetComponents<RegionAnchorView>()).Select(a => a.getAnchor()).ToList();
			var anchors = Enumerable.Range(0, view.region.anchors.count).Select(i => view.region.anchors[i]).ToList();
			Assert.Subset(anchors.ToHashSet(), shown.ToHashSet());		// each view is one of the region's anchors
			Assert.Subset(shown.ToHashSet(), anchors.Where(a => a.enabled && !(a is RegionAnchorUnit u && u.unitCount == 0)).ToHashSet());	// each anchor in use has its view
		}
		// At least one region has several anchors, so the subset checks cover more than a single
		// anchor per view.
		Assert.Contains(live<Map>().regionViews, v => v.region.anchors.count > 1);
		Assert.Equal(GamePhaseType.BeginTurn, GM.currentPhase.type);
	}

	/// <summary>
	/// A save's files, each as its sorted lines but the time played and the date saved: a load lists a region's unit anchors
	/// last, and a phase's missing list of inactive turns reads back as an empty one.
	/// </summary>
	static string[] canonical(string dir)
	{
		// Files are ordered by path so the two arrays line up entry by entry, and each entry
		// starts with the file name that StartsWith matches on. Lines are sorted ordinally and
		// lose their trailing comma, because reordering changes which line comes last and so lacks
		// the comma. For example, "a": 1, and "a": 1 compare equal.
		return Directory.GetFiles(dir).OrderBy(f => f).Select(f => Path.GetFileName(f) + "\n" + string.Join("\n", File.ReadAllLines(f).Where(l => !l.Contains("playedTime") && !l.Contains("lastDatePlayed"))
			.Select(l => l.Trim().TrimEnd(',').Replace("\"inactiveTurns\": null", "\"inactiveTurns\": []")).OrderBy(l => l, System.StringComparer.Ordinal))).ToArray();
	}

	/// <summary>The in-game options' load menu, which lists the saves.</summary>
	void inGameLoadMenu()
	{
		Assert.True(act("HUD.onOptionButton"));
		Assert.True(act("InGameMenu.onLoadGameMenu"));
	}

	/// <summary>The in-game options' save menu.</summary>
	MenuSaveLoadGame inGameSaveMenu()
	{
		Assert.True(act("HUD.onOptionButton"));
		Assert.True(act("InGameMenu.onSaveGameMenu"));
		return live<MenuSaveLoadGame>();
	}

	[Fact]
	public void J09_J08_ASavedGameLoadsBackTheSameState()
	{
		Assert.True(startNewGame());
		nextPhase();		// the shipped event fires in this phase
		GM.players[0].addTreasury(7);
		// The treasury is read after the addition, so the load must bring back the 7 as well.
		int treasury = GM.players[0].treasury;
		inGameSaveMenu().inputField.text = "First";
		Assert.True(act("MenuSaveLoadGame.onSave"));
		string first = saveDir("First");
		string[] saved = canonical(first);
		Assert.Contains(saved, f => f.StartsWith(PathGameData.UnitsDataFileName));
		Assert.Equal("First", GM.userProfile.lastSave);
		GlobalManager.Instance.backToMainMenu();
		EngineLoop.RunFrames(10);
		Assert.True(act("MenuSaveLoadGame.onLoad"));	// the main menu's Load menu (its button waits for a listed scenario)
		Assert.True(act("SaveLoadListEntry#First.onClick"));
		Assert.NotNull(live<GUIMessageBox>());	// behind the licence check the save's scenario is not listed: it cannot be loaded
		Assert.True(act("GUIMessageBox.onOkButton"));
		Assert.True(loadSave(first));
		// One nextPhase from the start reaches DrawCard (see J10), the phase the save was made in.
		Assert.Equal(GamePhaseType.DrawCard, GM.currentPhase.type);
		Assert.Equal(treasury, GM.players[0].treasury);
		// Saving the loaded game again and comparing canonical forms checks the whole round trip,
		// not just the treasury.
		GlobalManager.Instance.save(saveDir("Again"));
		Assert.Equal(saved, canonical(saveDir("Again")));
	}

	[Fact]
	public void J36_AbandoningTheGameClearsItAndShowsTheMainMenu()
	{
		Assert.True(startNewGame());
		abandon();
		Assert.True(EngineLoop.RunUntil(() => live<MainMenu>() != null, 100));
		Assert.Null(live<GameSceneManager>());
		Assert.Null(GM.currentScenario);
		Assert.Equal(0, GM.regions.count);
		// The one-argument path is used because no current scenario is left to take a match from.
		Assert.True(Directory.Exists(PathGameData.PathToSaveDir("Autosave")));
	}

	/// <summary>What the HUD's next-phase button does (the phase's own screen, which shows it, is not this test's).</summary>
	static void nextPhase()
	{
		live<HUD>().nextPhaseButton.onClick();
		EngineLoop.RunFrames(10);
	}

	[Fact]
	public void J10_EachNewPhaseIsAutosavedAndThePreviousPhaseKept()
	{
		Assert.True(startNewGame());
		Assert.False(Directory.Exists(saveDir("Autosave")));	// the game's first phase is not saved
		nextPhase();
		Assert.Equal(GamePhaseType.DrawCard, GM.currentPhase.type);
		string[] drawCard = canonical(saveDir("Autosave"));
		Assert.Equal("Autosave", GM.userProfile.lastSave);
		nextPhase();
		Assert.NotEqual(GamePhaseType.DrawCard, GM.currentPhase.type);
		// After the second phase change, the DrawCard autosave has moved to AutosavePrevPhase and
		// Autosave holds the new phase.
		Assert.Equal(drawCard, canonical(saveDir("AutosavePrevPhase")));
		Assert.NotEqual(drawCard, canonical(saveDir("Autosave")));
	}

	[Fact]
	public void J07_ContinueLoadsTheLastSaveOfTheAbandonedGame()
	{
		Assert.True(startNewGame());
		GM.currentScenario.nextTurn();
		Player current = GM.currentPlayer;
		abandon();
		Assert.NotNull(live<MainMenu>());
		Assert.Null(live<ContinueButton>());	// behind the licence check the scenario is not listed, so no Continue
		// After abandoning there is no current scenario, so the match is rebuilt from what the
		// profile kept.
		var match = new GameMatch(GM.userProfile.lastMatchId, System.Guid.Empty) { type = GM.userProfile.lastMatchType, name = GM.userProfile.lastMatchName };
		Assert.True(loadSave(PathGameData.PathToSaveDir(GM.userProfile.lastSave, match)));
		// Turn 2 comes back, so the last save the profile names was made after nextTurn.
		Assert.Equal(2, GM.currentScenario.currentTurn);
		Assert.Equal(current.id, GM.currentPlayer.id);
	}

	[Fact]
	public void J11_DeletingASaveFromTheListRemovesItsFolder()
	{
		Assert.True(startNewGame());
		GlobalManager.Instance.save(saveDir("Old"));
		inGameLoadMenu();
		Assert.Equal("Old", live<SaveLoadListEntry>().saveName.text);
		Assert.True(act("SaveLoadListEntry.delete"));
		// The first delete press only asks; the folder stays until OK.
		Assert.True(Directory.Exists(saveDir("Old")));
		Assert.True(act("GUIMessageBox.onOkButton"));
		Assert.False(Directory.Exists(saveDir("Old")));
	}

	[Fact]
	public void J11_DeletingASaveJustMadeRemovesItsOwnFolder()
	{
		Assert.True(startNewGame());
		MenuSaveLoadGame menu = inGameSaveMenu();
		menu.inputField.text = "Keep";
		Assert.True(act("MenuSaveLoadGame.onSave"));
		menu.inputField.text = "Drop";
		Assert.True(act("MenuSaveLoadGame.onSave"));
		// The older save is deleted while another was made after it, so the entry must remove its
		// own folder rather than the latest one.
		Assert.True(act("SaveLoadListEntry#Keep.delete"));
		Assert.NotNull(live<GUIMessageBox>());		// the question, on the first press
		Assert.True(act("GUIMessageBox.onOkButton"));
		Assert.False(Directory.Exists(saveDir("Keep")));
		Assert.True(Directory.Exists(saveDir("Drop")));
	}

	/// <summary>Behind the licence check, the new-game menu set for a play-by-email match: the rival's side played by e-mail, the window asking for its opponent.</summary>
	NewPBEMGameWindow pbemWindow()
	{
		ScenarioMainMenu menu = chooseScenario();
		pbemProfile();
		menu.sides[1].emailSelected(true);
		Assert.True(act("ScenarioMainMenu.onStartGamePressed"));
		NewPBEMGameWindow window = live<NewPBEMGameWindow>();
		Assert.NotNull(window);
		return window;
	}

	/// <summary>The rival picked (added as a new opponent the first time) and the match named: true when its game scene comes up.</summary>
	bool validateMatch(NewPBEMGameWindow window, string matchName)
	{
		// The rival is added only once per profile. Later calls, as in
		// Rules_APBEMMatchNeedsANameNoOtherMatchHas, pick the stored opponent.
		if (!GM.userProfile.hasPBEMOpponentWithEmail(rival))
		{
			window.newOpponentName.text = "Rival";
			window.newOpponentEmail.text = rival;
			Assert.True(act("NewPBEMGameWindow.onNewOpponentAdded"));
		}
		window.matchNameInput.text = matchName;
		Assert.True(act("NewPBEMGameWindow.onOpponentValidated"));
		// Returns false when the name is refused, leaving the message box open for the caller to
		// close.
		return EngineLoop.RunUntil(() => live<GameSceneManager>() != null && GM.currentPhase != null, 60);
	}

	/// <summary>A new play-by-email match against the rival, as set up in the menu's window; returns when its game scene is up.</summary>
	void startPBEMMatch()
	{
		Assert.True(validateMatch(pbemWindow(), "Duel"));
	}

	[Fact]
	public void J06_ANewPBEMMatchIsPlayedAgainstTheChosenOpponent()
	{
		pbemWindow();
		// Two opponents are added, so selecting the rival proves the choice is not simply the
		// first in the list.
		foreach (string[] opponent in new[] { new[] { "Friend", "friend@near.example" }, new[] { "Rival", rival } })
		{
			Assert.True(act("set NewPBEMGameWindow.newOpponentName " + opponent[0]));
			Assert.True(act("set NewPBEMGameWindow.newOpponentEmail " + opponent[1]));
			Assert.True(act("NewPBEMGameWindow.onNewOpponentAdded"));
		}
		Assert.True(act("PBEMOpponentListEntry#Rival.select"));		// the second of the list
		Assert.True(act("set NewPBEMGameWindow.matchNameInput Duel"));
		Assert.True(act("NewPBEMGameWindow.onOpponentValidated"));
		Assert.True(gameSceneUp());
		Assert.Equal(MatchType.Email, GM.currentScenario.match.type);
		Assert.Equal("Duel", GM.currentScenario.match.name);
		Assert.Equal(rival, GM.players.with(GM.nationSides[GM.currentScenario.sideOrder[1]]).matchIdentifier);
		Assert.True(GM.userProfile.hasPBEMOpponentWithEmail(rival));
		Assert.True(GM.sc.isLocalPlayer(GM.currentPlayer));
	}

	[Fact]
	public void J47_InANewPBEMMatchEachMovementPhaseWhereNothingMovedPassesOnItsConfirmedQuestion()
	{
		startPBEMMatch();
		var passed = new System.Collections.Generic.List<GamePhaseType>();
		Assert.Empty(exceptionsLogged(() =>
		{
			// The loop stops at EndTurn, since that is not a move phase, or when answerUntil gives
			// up.
			while (answerUntil(() => GM.currentPhase.type == GamePhaseType.EndTurn || GM.phases.currentIsMovePhase && live<HUD>().nextPhaseButton.gameObject.activeInHierarchy) && GM.phases.currentIsMovePhase)
			{
				GamePhaseType phase = GM.currentPhase.type;
				Assert.True(act("NextPhaseButton.OnPointerClick null"));
				Assert.True(act("GUIMessageBox.onOkButton"));		// continue without moving
				Assert.NotEqual(phase, GM.currentPhase.type);
				passed.Add(phase);
			}
		}));
		// All four movement phases must be passed, in this order, each with its question answered.
		Assert.Equal(new[] { GamePhaseType.NavalMovement, GamePhaseType.AerialMovement, GamePhaseType.LandMovement, GamePhaseType.AerialDefenseMovement }, passed);
	}

	/// <summary>The first player ends the turn of a new match: the end-turn screen's Send button. Returns the mail written.</summary>
	string sendTurn()
	{
		startPBEMMatch();
		// The first player's turn played up to its last phase (the turn's phases are not this test's): the phase engine moves on to the end of turn.
		GM.phases.setPhase(GamePhaseType.Replacement);
		// setPhase alone is followed by setting the order index, through reflection, so advancing
		// continues from Replacement's place in the order.
		typeof(PhaseController).GetProperty("pCurrentOrderIndex", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GM.phases, GM.phases.orderIndexOf(GamePhaseType.Replacement));
		GM.phases.advanceToNextPhase();
		Assert.Equal(GamePhaseType.EndTurn, GM.currentPhase.type);
		// The end-turn screen is pushed by hand because the turn's own phases were skipped.
		GM.sceneLoader.pushScene(SharedData.guiPhaseScenePrefix + "PhaseEndTurn", true, true);
		EngineLoop.RunFrames(5);
		Assert.True(act("GUIPhaseEndTurn.onSendSaveButtonPressed"));
		Assert.True(EngineLoop.RunUntil(() => live<MainMenu>() != null, 100));
		// Single requires exactly one mail in the outbox.
		return Directory.GetFiles(UT.Mail.OutboxPath, "*.eml").Single();
	}

	[Fact]
	public void J13_SendingTheTurnMailsTheZippedSaveToTheOpponent()
	{
		string mail = File.ReadAllText(sendTurn());
		Assert.Contains("To: " + rival, mail);
		const string save = "SK_Scenario_Duel_SK_Side_Red_Turn1_Start";	// scenario, match, the player to play next, turn
		Assert.Equal(save, GM.userProfile.lastSave);
		Assert.Contains(save + ".zip", mail);
		// The zip sits next to the save folder, under the match's path.
		Assert.True(File.Exists(PathGameData.PathToSaveDir(save, new GameMatch(GM.userProfile.lastMatchId, System.Guid.Empty) { type = MatchType.Email, name = "Duel" }) + ".zip"));
	}

	[Fact]
	public void J12_TheOpponentPicksUpTheMailedSaveFromThePBEMFolderAndPlaysOn()
	{
		sendTurn();
		// The rival's computer: the mailed zip dropped into the play-by-email folder, no copy of the match yet.
		string root = GM.userProfile.pathToPBEMSavesDir, zip = Directory.GetFiles(root, "*.zip", SearchOption.AllDirectories).Single();
		File.Move(zip, Path.Combine(root, Path.GetFileName(zip)));
		// Every match folder is removed, including the sender's copy, so the match can only come
		// from the zip.
		foreach (string dir in Directory.GetDirectories(root)) Directory.Delete(dir, true);
		// With the rival's address, the player to move is the local one.
		GM.userProfile.userEmail = rival;
		Assert.True(act("MenuSaveLoadGame.onTabEmail"));
		Assert.True(act("MenuSaveLoadGame.onRefreshPBEMList"));
		MatchListEntry entry = live<MatchListEntry>();
		Assert.Equal("Duel", entry.matchName.text);
		Assert.True(entry.currentPlayerIsLocal);
		GameMatch match = GM.sc.updateEmailMatches().Single();
		Assert.True(loadSave(match.savesPath.Single()));
		Assert.Equal(rival, GM.currentPlayer.matchIdentifier);
		Assert.True(GM.sc.isLocalPlayer(GM.currentPlayer));
	}

	[Fact]
	public void J14_TheSendSaveScreenMailsTheZippedSaveToTheDevelopers()
	{
		Assert.True(startNewGame());
		GlobalManager.Instance.save(saveDir("Even"));
		GlobalManager.Instance.save(saveDir("Odd"));
		inGameLoadMenu();
		Assert.True(act("SaveLoadListEntry#Odd.emailSave"));
		GUISendSave screen = live<GUISendSave>();
		screen.userNameField.text = "Me";
		screen.userEmailField.text = me;
		screen.saveDescriptionField.text = "The units vanished.";
		Assert.True(act("GUISendSave.onSend"));
		EngineLoop.RunFrames(10);
		Assert.Null(live<GUISendSave>());
		Assert.Equal(me, GM.userProfile.userEmail);
		string mail = File.ReadAllText(Directory.GetFiles(UT.Mail.OutboxPath, "*.eml").Single());
		Assert.Contains("Odd.zip", mail);
		Assert.Contains("The units vanished.", mail);
	}

	[Fact]
	public void Licence_WithoutAKeyTheShippedScenarioIsListedInvalidAndCannotBeContinued()
	{
		Assert.True(boot());
		Assert.Empty(GM.sc.AvailableScenarios);
		Assert.Contains("SK_Scenario", GM.sc.InvalidScenarios);
		Assert.True(startNewGame());
		GlobalManager.Instance.autoSave(false);
		GlobalManager.Instance.autoSave(false);
		abandon();
		Assert.True(act("MainMenu.onStartBattle"));	// Continue: the last save's scenario is not at hand
		Assert.Null(live<GameSceneManager>());
		Assert.NotNull(live<MainMenu>());
	}

	/// <summary>The current player's turn played up to its last phase (the turn's phases are not these tests'), then the phase engine moves on.</summary>
	static void endTurn()
	{
		GM.phases.setPhase(GamePhaseType.Replacement);
		typeof(PhaseController).GetProperty("pCurrentOrderIndex", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GM.phases, GM.phases.orderIndexOf(GamePhaseType.Replacement));
		GM.phases.advanceToNextPhase();
		Assert.Equal(GamePhaseType.EndTurn, GM.currentPhase.type);
		// The second advance goes from EndTurn to the next player's turn.
		GM.phases.advanceToNextPhase();
	}

	[Fact]
	public void Rules_TheTurnPassesInSideOrderAndTheNextTurnComesAfterTheLastActivePlayer()
	{
		Assert.True(startNewGame());
		Player blue = GM.currentPlayer, red = GM.sc.nextPlayer(true);
		Assert.NotSame(blue, red);
		endTurn();
		Assert.Same(red, GM.currentPlayer);
		Assert.Equal(1, GM.currentScenario.currentTurn);
		endTurn();
		Assert.Same(blue, GM.currentPlayer);
		Assert.Equal(2, GM.currentScenario.currentTurn);
		// With red eliminated, blue plays again and a new turn begins after blue, the last active
		// player.
		red.eliminate();
		endTurn();
		Assert.Same(blue, GM.currentPlayer);
		Assert.Equal(3, GM.currentScenario.currentTurn);
	}

	[Fact]
	public void Rules_AutosaveKeepsTheTurnStartsAndSkipsTheComputersOtherPhases()
	{
		Assert.True(startNewGame());
		GlobalManager.Instance.autoSave(false);		// skipped: the game's first phase
		GlobalManager.Instance.autoSave(false);
		GM.players[0].addTreasury(5);
		GlobalManager.Instance.autoSave(false);
		// The third autosave is also kept as the turn start. The previous player's turn differs
		// from it because the treasury changed.
		Assert.Equal(canonical(saveDir("Autosave")), canonical(saveDir("AutosaveTurnStart")));
		Assert.NotEqual(canonical(saveDir("Autosave")), canonical(saveDir("AutosavePrevPlayerTurn")));
		Assert.Equal(canonical(saveDir("AutosavePrevPhase")), canonical(saveDir("AutosavePrevPlayerTurn")));
		Directory.Delete(saveDir("Autosave"), true);
		GM.currentPlayer.playerType = PlayerType.Computer;
		// A computer player's turn is still autosaved in this phase.
		GlobalManager.Instance.autoSave(false);
		Assert.True(Directory.Exists(saveDir("Autosave")));
		Directory.Delete(saveDir("Autosave"), true);
		GM.phases.setPhase(GamePhaseType.Supply);
		GlobalManager.Instance.autoSave(false);
		// A computer player's Supply phase is not autosaved.
		Assert.False(Directory.Exists(saveDir("Autosave")));
	}

	[Fact]
	public void Rules_SavingUnderATakenNameAsksBeforeOverwriting()
	{
		Assert.True(startNewGame());
		GlobalManager.Instance.save(saveDir("Slot"));
		// A direct save never overwrites an existing folder; only the menu offers that, after
		// asking.
		Assert.Throws<FileExistsException>(() => GlobalManager.Instance.save(saveDir("Slot")));
		GM.currentScenario.nextTurn();
		inGameSaveMenu().inputField.text = "Slot";
		Assert.True(act("MenuSaveLoadGame.onSave"));
		Assert.True(act("GUIMessageBox.onCancelButton"));
		// Cancel keeps the earlier save, made at turn 1.
		Assert.DoesNotContain("\"turnCount\": 2", File.ReadAllText(Path.Combine(saveDir("Slot"), PathGameData.ScenarioDataFileName)));
		Assert.True(act("MenuSaveLoadGame.onSave"));
		Assert.True(act("GUIMessageBox.onOkButton"));
		Assert.Contains("\"turnCount\": 2", File.ReadAllText(Path.Combine(saveDir("Slot"), PathGameData.ScenarioDataFileName)));
	}

	[Fact]
	public void Rules_APBEMMatchNeedsANameNoOtherMatchHas()
	{
		startPBEMMatch();
		// The first autosave is skipped as the game's first phase (see
		// Rules_AutosaveKeepsTheTurnStartsAndSkipsTheComputersOtherPhases), so the second one
		// leaves the Duel match on disk.
		GlobalManager.Instance.autoSave(false);
		GlobalManager.Instance.autoSave(false);
		GlobalManager.Instance.backToMainMenu();
		EngineLoop.RunFrames(10);
		NewPBEMGameWindow window = pbemWindow();
		Assert.False(validateMatch(window, ""));
		Assert.True(act("GUIMessageBox.onOkButton"));
		// "duel" is refused against the existing "Duel", so names are compared regardless of case.
		Assert.False(validateMatch(window, "duel"));
		Assert.True(act("GUIMessageBox.onOkButton"));
		Assert.True(validateMatch(window, "Rematch"));
		Assert.Equal("Rematch", GM.currentScenario.match.name);
	}

	[Fact]
	public void Rules_OnlyPBEMSavesAreImportedFromThePBEMFolder()
	{
		Assert.True(startNewGame());
		pbemProfile();
		GlobalManager.Instance.save(saveDir("Local"));
		string root = GM.userProfile.pathToPBEMSavesDir, stray = Path.Combine(root, "Local.zip");
		// The zip holds a save of a match that is not play-by-email, so it must not be imported or
		// given a folder.
		Assert.True(ZipUtils.CompressDirectory(stray, saveDir("Local")));
		Assert.Empty(GM.sc.updateEmailMatches());
		Assert.Empty(Directory.GetDirectories(root));
		Assert.False(GM.sc.HasNewPbemSaves);
	}

	[Fact]
	public void J08_ASaveLoadedDuringAGameReplacesIt()
	{
		Assert.True(startNewGame());
		GlobalManager.Instance.save(saveDir("Start"));
		GM.currentScenario.nextTurn();
		GM.players[1].addTreasury(9);
		string[] before = canonical(saveDir("Start"));
		Assert.Contains(before, f => f.StartsWith(PathGameData.StatisticsDataFileName));	// the statistics, read back below
		inGameLoadMenu();
		Assert.True(act("SaveLoadListEntry#Start.onClick"));
		Assert.NotNull(live<GUIMessageBox>());	// behind the licence check the save's scenario is not listed: it cannot be loaded
		Assert.True(act("GUIMessageBox.onOkButton"));
		// The entry does not know the scenario's folder: what its load does, with it.
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(saveDir("Start"), PathGameData.ScenarioDataFileName), true, out ScenarioModel save));
		save.baseDirPath = scenarioDir;
		// The load happens while a game is already running.
		GlobalManager.Instance.launchSavedGame(save);
		Assert.True(gameSceneUp());
		EngineLoop.RunFrames(10);
		// The running game's scene is replaced, not kept alongside the new one.
		Assert.Single(Object.FindObjectsOfType<GameSceneManager>());
		Assert.Null(live<InGameMenu>());
		Assert.Equal(1, GM.currentScenario.currentTurn);
		GlobalManager.Instance.save(saveDir("Again"));
		Assert.Equal(before, canonical(saveDir("Again")));
	}

	[Fact]
	public void J36_RestartingStartsTheScenarioAgainWithTheSameSides()
	{
		ScenarioMainMenu menu = chooseScenario();
		menu.sides[0].aiSelected(true);
		menu.sides[1].humanSelected(true);
		Assert.True(act("ScenarioMainMenu.onStartGamePressed"));
		Assert.True(gameSceneUp());
		GM.currentScenario.nextTurn();
		GM.players[0].addTreasury(3);
		// This is the value before the added 3. For example, 10 becomes 13 and a restart must show
		// 10 again.
		int treasury = GM.players[0].treasury - 3;
		Assert.True(act("HUD.onOptionButton"));
		Assert.True(act("InGameMenu.startGame"));
		Assert.True(gameSceneUp());
		EngineLoop.RunFrames(10);
		Assert.Equal(1, GM.currentScenario.currentTurn);
		Assert.Equal(treasury, GM.players[0].treasury);
		Assert.True(GM.players[1].isHuman && GM.players[0].isComputer);
	}

	[Fact]
	public void J11_DeletingAPBEMMatchRemovesItsSavesAndItsFolder()
	{
		startPBEMMatch();
		GlobalManager.Instance.autoSave(false);
		GlobalManager.Instance.autoSave(false);
		// The match folder is the parent of its saves' folders.
		string matchDir = Path.GetDirectoryName(saveDir("Autosave"));
		GlobalManager.Instance.backToMainMenu();
		EngineLoop.RunFrames(10);
		Assert.True(act("MenuSaveLoadGame.onTabEmail"));
		Assert.True(act("MenuSaveLoadGame.onRefreshPBEMList"));
		Assert.True(act("MatchListEntry.delete"));
		Assert.True(act("GUIMessageBox.onOkButton"));
		Assert.False(Directory.Exists(matchDir));
		Assert.Empty(GM.sc.updateEmailMatches());
	}
}
