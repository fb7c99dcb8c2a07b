using System.Collections.Generic;
using System.IO;
using PELSARA;
using UnityEngine.UI;
using ZalviVan.FeedReader;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	readonly List<string> logs = new List<string>();

	public StartTests() { Application.logMessageReceived += onLog; }

	void onLog(string message, string stackTrace, LogType type) { logs.Add(message); }

	bool logged(string text) { return logs.Exists(l => l.Contains(text)); }

	string userCfg => File.ReadAllText(Path.Combine(userDir, "cfg.json"));

	public override void Dispose()
	{
		Application.logMessageReceived -= onLog;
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
	public void J03_TheKeyWindowRefusesATypedKeyAndCancelQuits()
	{
		Assert.True(boot());
		Guards guards = live<Guards>();
		Assert.NotNull(guards);
		guards.keyField.text = "ABCDEF-123456-ABCDEF-123456";
		act("Guards.onOk");
		Assert.True(logged("Invalid Key ABCDEF-123456-ABCDEF-123456"));
		Assert.NotNull(live<Guards>());
		Assert.Equal(string.Empty, PlayerPrefs.GetString(SharedData.guardianPrefK));
		Assert.False(act("Guards.onCancel"));
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void J15_OptionsAreSavedAndReadBackAtTheNextStart()
	{
		Assert.True(boot());
		act("MainMenu.onOptionsMenu");
		act("GameLanguage.onNextLanguage");
		OptionsMainMenu options = live<OptionsMainMenu>();
		options.fogOfWar.isOn = false;
		options.vSyncToggle.isOn = false;
		act("GameDifficulty.onNextDifficulty");
		act("MainMenu.onValidate");
		Assert.Contains("\"language\": \"French\"", userCfg);
		UserProfile before = GM.userProfile;
		EngineLoop.Reset();

		Assert.True(boot());
		Assert.NotSame(before, GM.userProfile);
		Assert.Equal(SystemLanguage.French, GM.userProfile.language);
		Assert.Equal(SystemLanguage.French, L.currentLocale);
		Assert.False(GM.userProfile.enableFogOfWar);
		Assert.False(GM.userProfile.enableVSync);
		Assert.Equal(DifficultyLevelType.Expert, GM.userProfile.aiLevel);
	}

	[Fact]
	public void J16_TheFileBrowserListsFoldersAndHandsTheChosenOneBack()
	{
		Assert.True(boot());
		string saves = Directory.CreateDirectory(Path.Combine(userDir, "PBEM")).FullName;
		act("MainMenu.onOptionsMenu");
		OptionsMainMenu options = live<OptionsMainMenu>();
		options.pbemSavesPathText.text = userDir;
		act("OptionsMainMenu.onChangePBEMSavesPath");
		GUIFileBrowser browser = live<GUIFileBrowser>();
		Assert.Contains(browser.m_contentGO.GetComponentsInChildren<FileSelector>(), f => f.itemName == "PBEM" && f.isFolder);
		browser.m_itemNameInput.text = "PBEM";
		browser.onInputFieldChanged(browser.m_itemNameInput);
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
	public void J19_TheTutorialListComesFromTutoVideosAndAnEntryPlays()
	{
		Assert.True(boot());
		Assert.True(GlobalManager.Instance.videosTutoAvailable);
		act("MainMenu.onTutorialVideos");
		TutorialVideosMenu menu = live<TutorialVideosMenu>();
		VideoTutorialEntry[] entries = menu.listRoot.GetComponentsInChildren<VideoTutorialEntry>();
		Assert.Equal(new[] { "Moving your armies", "Fighting battles" }, System.Array.ConvertAll(entries, e => e.entryName.text));
		entries[1].onClick();
		Assert.Equal("Tutorials/Battles.mp4", menu.player.url);
	}

	[Fact]
	public void J20_TheNewsFeedIsReadFromThisMachineAndShowsItsItems()
	{
		Assert.True(boot());
		EngineLoop.RunUntil(() => live<RssItemsScroller>().GetNumberOfCells(null) > 0, 100);
		Assert.Equal(2, live<RssItemsScroller>().GetNumberOfCells(null));
		Assert.Equal("Tue, 01 Dec 2026 10:00:00 +00:00", PlayerPrefs.GetString("ZalviVan.FeedReader.LastItemDate"));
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
	public void J23_F10OpensTheBugReportWhichIsSavedToTheLogs()
	{
		Assert.True(boot());
		act("key F10");
		BugReporterView bug = DG.Util.Singleton<BugReporterView>.Instance;
		Assert.True(bug.isOpen);
		act("BugReporterView.Send");
		Assert.True(bug.isOpen);
		bug.GetComponentInChildren<InputField>(true).text = "The map does not scroll";
		act("BugReporterView.Send");
		Assert.False(bug.isOpen);
		Assert.Contains("The map does not scroll", File.ReadAllText(bug.lastReportPath));
	}

	[Fact]
	public void J31_AnAlertRunsTheCallbackOfTheButtonClicked()
	{
		Assert.True(boot());
		string clicked = "";
		MonoSingleton<AlertManager>.Instance.showAlert("Title", "Message", MsBoxType.QUESTION, () => clicked += "ok", () => clicked += "cancel");
		EngineLoop.RunFrames(GameHost.settleFrames);
		GUIMessageBox box = live<GUIMessageBox>();
		Assert.Equal("Title", box.title.text);
		Assert.True(box.cancelButton.activeSelf);
		act("GUIMessageBox.onOkButton");
		Assert.Equal("ok", clicked);
		MonoSingleton<AlertManager>.Instance.showAlert("", "Wait", MsBoxType.BLOCKING, null);
		EngineLoop.RunFrames(GameHost.settleFrames);
		Assert.False(live<GUIMessageBox>().okButton.activeSelf);
	}
}
