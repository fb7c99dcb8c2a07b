/*
 * Tests that start the program through GameHost and check its main menu and start-up: the user's
 * debug parameters and saved options, the key window, the options screen's cancel and confirm
 * paths, the file browser, credits and document viewers, the tutorial list, the news feed,
 * quitting, mistyped host input, the bug report and alerts. Each test records every log message
 * from construction until Dispose, so assertions can look for text the program logged. Dispose
 * unhooks that listener and puts the screen back to 1920 by 1080 fullscreen before the base class
 * resets the engine and deletes the user folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELSARA;
using ZalviVan.FeedReader;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	/// <summary>
	/// Every message logged since this instance was built; xUnit builds one instance per test, so
	/// each test starts with an empty list.
	/// </summary>
	readonly List<string> logs = new List<string>();

	public StartTests() { Application.logMessageReceived += onLog; }

	void onLog(string message, string stackTrace, LogType type) { logs.Add(message); }

	/// <summary>
	/// True when any logged message contains text as a substring, so a longer message that embeds
	/// it also matches.
	/// </summary>
	bool logged(string text) { return logs.Exists(l => l.Contains(text)); }

	/// <summary>
	/// Read again on each access, so it shows the file as last saved; it throws if the options were
	/// never saved.
	/// </summary>
	string userCfg => File.ReadAllText(Path.Combine(userDir, "cfg.json"));

	public override void Dispose()
	{
		Application.logMessageReceived -= onLog;
		// The resolution tests change the screen; the cancel test expects each test to begin at
		// 1920 by 1080 fullscreen.
		Screen.SetResolution(1920, 1080, true);
		base.Dispose();
	}

	[Fact]
	public void J01_J02_TheProgramStartsAndShowsTheMainMenu()
	{
		Assert.True(boot());
		Assert.NotNull(live<MainMenu>());
		Assert.NotNull(GM.sc);
		Assert.NotNull(GM.userProfile);
	}

	[Fact]
	public void J01_TheUsersDebugParamsAreReadAtTheStart()
	{
		// Created before boot so the parameters file is already there when the start reads it.
		Directory.CreateDirectory(userDir);
		// saved as UTF-8 with a byte-order mark, as Windows editors do
		File.WriteAllText(Path.Combine(userDir, "debugParams.json"), "{\"debugParams\": {\"pelvabexDebugMode\": true, \"noRailroad\": true, \"Supply\": false}}", System.Text.Encoding.UTF8);
		try
		{
			Assert.True(boot());
			Assert.True(SharedData.debugMode);
			Assert.True(SharedData.debugNoRailroad);
			Assert.False(GM.userProfile.isEnabled(GamePhaseType.Supply));
			Assert.True(GM.userProfile.isEnabled(GamePhaseType.Purchase));
		}
		finally
		{
			// Cleared even when an assertion above fails.
			SharedData.debugMode = SharedData.debugNoRailroad = false;
		}
	}

	[Fact]
	public void J03_TheKeyWindowRefusesATypedKeyAndCancelQuits()
	{
		Assert.True(boot());
		Assert.NotNull(live<Guards>());
		// A made-up key: it must be logged as invalid, the window must stay up and nothing may be
		// stored under the guard's prefs key.
		act("set Guards.keyField ABCDEF-123456-ABCDEF-123456");
		act("Guards.onOk");
		Assert.True(logged("Invalid Key ABCDEF-123456-ABCDEF-123456"));
		Assert.NotNull(live<Guards>());
		Assert.Equal(string.Empty, PlayerPrefs.GetString(SharedData.guardianPrefK));
		// act returns false here because the host has been asked to quit, which quitRequested then
		// confirms.
		Assert.False(act("Guards.onCancel"));
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void J15_OptionsAreSavedAndReadBackAtTheNextStart()
	{
		Assert.True(boot());
		act("MainMenu.onOptionsMenu");
		// One step from the start language reaches French, as the saved file and the second start
		// below show.
		act("GameLanguage.onNextLanguage");
		act("set OptionsMainMenu.fogOfWar false");
		act("set OptionsMainMenu.vSyncToggle false");
		act("set OptionsMainMenu.optionMusic 0.3");
		// The slider value is set first, then its change handler is called with the field's name,
		// as a drag in the UI would.
		act("OptionsMainMenu.onChangeMusicVolume optionMusic");
		act("GameDifficulty.onNextDifficulty");
		act("MainMenu.onValidate");
		Assert.Contains("\"language\": \"French\"", userCfg);
		UserProfile before = GM.userProfile;
		// Ends this run; the second boot builds a new profile (NotSame), so each value checked
		// below must have been read back from the saved options.
		EngineLoop.Reset();

		Assert.True(boot());
		Assert.NotSame(before, GM.userProfile);
		Assert.Equal(SystemLanguage.French, GM.userProfile.language);
		Assert.Equal(SystemLanguage.French, L.currentLocale);
		Assert.False(GM.userProfile.enableFogOfWar);
		Assert.False(GM.userProfile.enableVSync);
		Assert.Equal(DifficultyLevelType.Expert, GM.userProfile.aiLevel);
		Assert.Equal(0.3f, MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_MUSIC));
	}

	[Fact]
	public void J15_CancelRestoresTheLanguageTheVolumeAndTheScreen()
	{
		Assert.True(boot());
		act("MainMenu.onOptionsMenu");
		act("GameLanguage.onNextLanguage");
		Assert.Equal(SystemLanguage.French, L.currentLocale);
		act("set OptionsMainMenu.optionMusic 0.1");
		act("OptionsMainMenu.onChangeMusicVolume optionMusic");
		Assert.Equal(0.1f, MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_MUSIC));
		act("set OptionsMainMenu.fullscreenToggle false");
		Assert.False(Screen.fullScreen);
		// The next resolution is 2560 wide; confirming it in the box does not stop Cancel on the
		// options from restoring 1920 by 1080 and fullscreen, along with English and the 0.6 music
		// volume.
		act("GameResolution.onNextResolution");
		act("GameResolution.applyChange");
		act("GUIMessageBox.onOkButton");
		Assert.Equal(2560, Screen.width);
		act("MainMenu.onCancel");
		Assert.Equal(SystemLanguage.English, L.currentLocale);
		Assert.Equal(0.6f, MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_MUSIC));
		Assert.True(Screen.fullScreen);
		Assert.Equal((1920, 1080), (Screen.width, Screen.height));
	}

	[Fact]
	public void J15_J31_ANewResolutionIsKeptOnlyWhenConfirmed()
	{
		Assert.True(boot());
		act("MainMenu.onOptionsMenu");
		act("GameResolution.onNextResolution");
		act("GameResolution.applyChange");
		Assert.Equal(2560, Screen.width);
		// Cancelling the confirmation box puts the width back to 1920; one step back from there is
		// 1600.
		act("GUIMessageBox.onCancelButton");
		Assert.Equal(1920, Screen.width);
		act("GameResolution.onPreviousResolution");
		act("GameResolution.applyChange");
		act("GUIMessageBox.onOkButton");
		Assert.Equal(1600, Screen.width);
	}

	[Fact]
	public void J16_TheFileBrowserListsFoldersAndHandsTheChosenOneBack()
	{
		Assert.True(boot());
		// Two subfolders and one file, so the browser must list both kinds and flag exactly two as
		// folders.
		string pbem = Directory.CreateDirectory(Path.Combine(userDir, "PBEM")).FullName, saves = Directory.CreateDirectory(Path.Combine(pbem, "Saves")).FullName;
		Directory.CreateDirectory(Path.Combine(pbem, "Old"));
		File.WriteAllText(Path.Combine(pbem, "notes.txt"), "");
		GM.userProfile.pathToPBEMSavesDir = pbem;
		act("MainMenu.onOptionsMenu");
		OptionsMainMenu options = live<OptionsMainMenu>();
		act("OptionsMainMenu.onChangePBEMSavesPath");
		Assert.Single(Object.FindObjectsOfType<GUIFileBrowser>());
		FileSelector[] items = live<GUIFileBrowser>().m_contentGO.GetComponentsInChildren<FileSelector>();
		// The ordinal sort makes the check independent of the browser's listing order and of
		// culture.
		Assert.Equal(new[] { "Old", "Saves", "notes.txt" }, items.Select(f => f.itemName).OrderBy(n => n, System.StringComparer.Ordinal));
		Assert.Equal(2, items.Count(f => f.isFolder));
		// Selecting Saves, then the name field's change handler, then the callback hands the full
		// path to the options screen; the profile only takes it on validate.
		act("FileSelector#Saves.Select");
		act("GUIFileBrowser.onInputFieldChanged m_itemNameInput");
		act("GUIFileBrowser.TryExecuteCallback");
		Assert.Null(live<GUIFileBrowser>());
		Assert.Equal(saves, options.pbemSavesPathText.text);
		act("MainMenu.onValidate");
		Assert.Equal(saves, GM.userProfile.pathToPBEMSavesDir);
	}

	[Fact]
	public void J17_CreditsAndPrivacyOpenAndLinksGoToTheBrowser()
	{
		Assert.True(boot());
		act("OptionsMainMenu.showCredits");
		Assert.NotNull(live<GameCredits>());
		act("GameCredits.close");
		Assert.Null(live<GameCredits>());
		act("OptionsMainMenu.showPrivacyPolicy");
		act("GUIPrivacyPolicy.showContact");
		// Opening a link shows up as a logged line, which the listener records.
		Assert.True(logged("Application.OpenURL: mailto:support@gamestudio.example"));
		act("GUIPrivacyPolicy.close");
		Assert.Null(live<GUIPrivacyPolicy>());

		act("MainMenu.onOpenStore");
		Assert.True(logged("Application.OpenURL: https://games.example/en/products"));
	}

	[Fact]
	public void J18_TheRulesAndThePBEMManualOpenInThePDFViewer()
	{
		Assert.True(boot());
		act("GameRules.show");
		Assert.True(live<GameRules>().viewer.Document.PageCount > 0);
		act("OptionsMainMenu.showPBEMManual");
		GUIPDFScene pdf = live<GUIPDFScene>();
		Assert.EndsWith("PBEM_Manual_English.pdf", pdf.viewer.Document.FilePath);
		Assert.True(pdf.viewer.Document.PageCount > 0);
		act("GUIPDFScene.closeScene");
		Assert.Null(live<GUIPDFScene>());
	}

	[Fact]
	public void J18_TheScenarioDescriptionFallsBackToEnglish()
	{
		Assert.True(boot());
		act("GameLanguage.onNextLanguage");
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(scenarioDir, PathGameData.ScenarioDataFileName), false, out ScenarioModel scenario));
		// onScenarioSelected is not public, so reflection calls it on the live scenario menu, as
		// picking the scenario would.
		typeof(ScenarioMainMenu).GetMethod("onScenarioSelected", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(live<ScenarioMainMenu>(), new object[] { scenario });
		act("ScenarioMainMenu.showScenarioInformation");
		// With French chosen, the description still resolves to the English file.
		Assert.EndsWith("Default_Desc_English.pdf", live<GUIScenarioDescriptionScene>().viewer.Document.FilePath);
	}

	[Fact]
	public void J19_TheTutorialListComesFromTutoVideosAndAnEntryPlays()
	{
		Assert.True(boot());
		Assert.True(GlobalManager.Instance.videosTutoAvailable);
		act("MainMenu.onTutorialVideos");
		TutorialVideosMenu menu = live<TutorialVideosMenu>();
		VideoTutorialEntry[] entries = menu.listRoot.GetComponentsInChildren<VideoTutorialEntry>();
		Assert.Equal(new[] { "Moving your armies", "Fighting battles" }, System.Array.ConvertAll(entries, e => e.entryName.text));
		// The whole action is quoted because the entry's name contains a space.
		act("\"VideoTutorialEntry#Fighting battles.onClick\"");
		Assert.Equal("Tutorials/Battles.mp4", menu.player.url);
	}

	[Fact]
	public void J20_TheNewsFeedIsReadFromThisMachineAndShowsItsItems()
	{
		Assert.True(boot());
		// The feed arrives over frames, so this waits up to 100 frames for cells before checking
		// that exactly two are shown.
		EngineLoop.RunUntil(() => live<RssItemsScroller>().GetNumberOfCells(null) > 0, 100);
		Assert.Equal(2, live<RssItemsScroller>().GetNumberOfCells(null));
		Assert.Equal("Tue, 01 Dec 2026 10:00:00 +00:00", PlayerPrefs.GetString("ZalviVan.FeedReader.LastItemDate"));
	}

	[Fact]
	public void J20_AFeedThatCannotBeReadShowsNoItems()
	{
		// A file URI in the user folder that is never created; the finally clears it again so
		// later starts do not use it.
		GameHost.newsFeedUrl = new System.Uri(Path.Combine(userDir, "missing.xml")).AbsoluteUri;
		try
		{
			Assert.True(boot());
			EngineLoop.RunFrames(20);
			Assert.Equal(0, live<RssItemsScroller>().GetNumberOfCells(null));
			Assert.Equal(string.Empty, PlayerPrefs.GetString("ZalviVan.FeedReader.LastItemDate"));
		}
		finally
		{
			GameHost.newsFeedUrl = null;
		}
	}

	[Fact]
	public void J21_QuitAsksToConfirmThenEndsTheProgram()
	{
		Assert.True(boot());
		act("MainMenu.onQuitMenu");
		Assert.Equal("Quit the game?", live<GUIMessageBox>().message.text);
		Assert.True(act("GUIMessageBox.onCancelButton"));
		Assert.Null(live<GUIMessageBox>());
		act("MainMenu.onQuitMenu");
		Assert.False(act("GUIMessageBox.onOkButton"));
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void Host_AMistypedActionIsAnsweredInOneLineAndTheProgramGoesOn()
	{
		Assert.True(boot());
		// Five lines, each malformed in its own way; act must still return true for every one.
		string[] mistyped = { "key Sideways", "frames many", "MainMenu#nobody.onQuitMenu", "OptionsMainMenu.onChangeMusicVolume loud", "ScenarioMainMenu.selectScenario first" };
		var errors = new StringWriter();
		TextWriter stderr = System.Console.Error;
		// Standard error is captured to count the host's answers and restored in the finally even
		// when an assertion fails.
		System.Console.SetError(errors);
		try
		{
			foreach (string line in mistyped) Assert.True(act(line));
		}
		finally
		{
			System.Console.SetError(stderr);
		}
		// Every answer starts with "host: " and there is exactly one line per mistyped action.
		Assert.All(errors.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries), l => Assert.StartsWith("host: ", l));
		Assert.Equal(mistyped.Length, errors.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Length);
		// The menu still responds after the errors.
		act("MainMenu.onQuitMenu");
		Assert.NotNull(live<GUIMessageBox>());
	}

	[Fact]
	public void J21_QuitFromTheGameAlsoAsksFirst()
	{
		Assert.True(startNewGame());
		act("GlobalManager.showInGameOptions");
		act("InGameMenu.onQuitApp");
		Assert.NotNull(live<GUIMessageBox>());
		// Nothing is requested until the box is confirmed.
		Assert.False(Application.quitRequested);
		Assert.False(act("GUIMessageBox.onOkButton"));
	}

	[Fact]
	public void J23_F10OpensTheBugReportWhichIsSavedToTheLogs()
	{
		Assert.True(boot());
		act("key F10");
		BugReporterView bug = DG.Util.Singleton<BugReporterView>.Instance;
		Assert.True(bug.isOpen);
		act("BugReporterView.Send");
		// Send with an empty description keeps the window open; only after text is set does it
		// close and write the report.
		Assert.True(bug.isOpen);
		act("set BugReporterView.descriptionInput \"The map does not scroll\"");
		act("BugReporterView.Send");
		Assert.False(bug.isOpen);
		Assert.Contains("The map does not scroll", File.ReadAllText(bug.lastReportPath));
	}

	[Fact]
	public void J31_AnAlertRunsTheCallbackOfTheButtonClicked()
	{
		Assert.True(boot());
		string clicked = "";
		// Each callback appends its own word, so the result shows which one ran and how often.
		MonoSingleton<AlertManager>.Instance.showAlert("Title", "Message", MsBoxType.QUESTION, () => clicked += "ok", () => clicked += "cancel");
		// settleFrames frames give the box time to appear before it is looked up.
		EngineLoop.RunFrames(GameHost.settleFrames);
		GUIMessageBox box = live<GUIMessageBox>();
		Assert.Equal("Title", box.title.text);
		Assert.True(box.cancelButton.activeSelf);
		act("GUIMessageBox.onOkButton");
		Assert.Equal("ok", clicked);
		// A blocking alert with no callback shows no OK button.
		MonoSingleton<AlertManager>.Instance.showAlert("", "Wait", MsBoxType.BLOCKING, null);
		EngineLoop.RunFrames(GameHost.settleFrames);
		Assert.False(live<GUIMessageBox>().okButton.activeSelf);
	}
}
