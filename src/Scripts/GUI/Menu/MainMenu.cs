/*
 * Drives the main menu screen. Awake sets up data paths, loads the background and fills the
 * scenario list if it is empty. It also subscribes to events from the load-game menu, the scenario
 * menu, the tutorial-video menu and the global manager, and OnDestroy removes those same
 * subscriptions. Navigation is a stack of shown menus in pMenuList, whose top is lastMenu:
 * changeMenu hides the top and pushes the new menu, while onBackMenu hides and pops the top and
 * reshows the one beneath. The shared sub-menu frame shows the current menu's title and background
 * for every menu except menuMain. Starting a battle either reloads the last saved match or
 * launches the chosen scenario through the loading screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class MainMenu : MonoBehaviour
{
	public MainMenuMenu menuMain;
	public PELVABEXMenu menuOptions;
	public GUISubMenuCommon subMenuCommon;
	public TutorialVideosMenu menuTutoVideos;
	public ScenarioMainMenu menuScenario;
	public MenuSaveLoadGame menuLoadGame;
	public TooltipWindow tooltipWindow;

	public LoadGameButton loadGameButton;

	// The Graphic must also be set to toggable for the fade in/out effect of the opening of the store.
	public RawImage pelvabexLogo;

	public LoadingScreen loadingScreen;

	public AudioClip clickMenu;
	public AudioClip backMenu;

	/// <summary>
	/// The background image
	/// </summary>
	public RawImage backgroundImage;

	/// <summary>
	/// Navigation stack whose last element is the visible menu. Start must fill it before
	/// changeMenu, onBackMenu, the store handlers or onStartBattle read lastMenu.
	/// </summary>
	private List<PELVABEXMenu> pMenuList;

	public void Awake()
	{
		// Paths are set up before loadBackground, which reads its path from PathGameData.
		PathGameData.Init(UIM.theme.defaultScenario);

		loadBackground();

		// The scenario list is rebuilt only when it is empty, so a list that is already filled is
		// kept.
		if (GM.sc.CountScenarios == 0)
		{
			GM.sc.updateAvailableScenarios();
		}

		if (menuLoadGame != null)
		{
			menuLoadGame.onNewPBEMSavesDisplayedEvent += onNewPBEMSavesDisplayed;
		}

		if (menuScenario != null)
		{
			menuScenario.onStartBattleEvent += onStartBattle;
		}

		MonoSingleton<GlobalManager>.Instance.onStoreOpenEvent += onStoreOpenHandler;
		MonoSingleton<GlobalManager>.Instance.onStoreClosedEvent += onStoreClosedHandler;

		if (menuTutoVideos != null)
		{
			menuTutoVideos.OnInitialized += onTutorialVideosInitialized;
		}

		GM.sc.updateEmailMatches();

		if (tooltipWindow != null)
		{
			MonoSingleton<TooltipManager>.Instance.tooltipWindow = tooltipWindow;
		}

		if (SharedData.debugMode && SharedData.debugRandom)
		{
			SharedData.initRandomLog();
		}
	}

	public void Start()
	{
		IM.setMouseCursor(CursorType.Standard);

		// menuMain is pushed first because changeMenu starts by hiding lastMenu. After the call
		// the stack holds menuMain twice, and passing false means no click sound plays at startup.
		pMenuList = new List<PELVABEXMenu>();
		pMenuList.Add(menuMain);
		changeMenu(menuMain, false);

		MonoSingleton<SoundManager>.Instance.loopMusic = true;
		MonoSingleton<SoundManager>.Instance.stop(AudioType.SOUND_MUSIC);
		MonoSingleton<SoundManager>.Instance.loadAudioClip(PathGameData.PathToMainMenuMusic(UIM.theme.defaultMainMenuMusic), ".ogg", AudioType.SOUND_MUSIC, SM.play, false);

		if (menuScenario != null)
		{
			menuScenario.loadScenarios();
		}

		// At most one of the two PBEM alerts is raised per Start. Each flag is cleared once its
		// alert is shown so it is not raised again.
		if (MonoSingleton<GlobalManager>.Instance.sendingSaveFailed)
		{
			MonoSingleton<AlertManager>.Instance.alertCannotSendPBEMSave(displaySaveDir, cancelAlert);
			MonoSingleton<GlobalManager>.Instance.sendingSaveFailed = false;
		}
		else if (MonoSingleton<GlobalManager>.Instance.displayManualPBEMZipSendAlert)
		{
			MonoSingleton<AlertManager>.Instance.alertManualPBEMZipSend(displaySaveDir, cancelAlert);
			MonoSingleton<GlobalManager>.Instance.displayManualPBEMZipSendAlert = false;
		}

		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	public void loadBackground()
	{
		string path = PathGameData.PathToMainMenuBackground();

		// Load the main menu background if one is defined
		if (TextUtil.isNotEmpty(path))
		{
			Texture2D image = AM.LoadTexture(path, false, true);
			if (image != null)
			{
				backgroundImage.texture = image;

				AspectRatioFitter aspectRatio = backgroundImage.GetComponent<AspectRatioFitter>();

				if (aspectRatio != null)
				{
					// Keeps the fitter in step with the loaded image; for example, a 1920x1080
					// texture gives 1920 / 1080 ≈ 1.78.
					aspectRatio.aspectRatio = (float)image.width / (float)image.height;
				}
			}
		}
	}

	public void onNewGame()
	{
		changeMenu(menuScenario);
	}

	public void onOptionsMenu()
	{
		changeMenu(menuOptions);
	}

	public void onTutorialVideos()
	{
		// Fallback order is the in-game video menu, then the theme's tutorial URL, then the
		// default URL. Music is muted only in the first case, and onBackMenu unmutes it when
		// leaving that menu.
		if (MonoSingleton<GlobalManager>.Instance.videosTutoAvailable)
		{
			MonoSingleton<SoundManager>.Instance.mute(AudioType.SOUND_MUSIC);
			changeMenu(menuTutoVideos);
			return;
		}

		if (TextUtil.isNotEmpty(UIM.theme.tutoURL))
		{
			Application.OpenURL(UIM.theme.tutoURL);
			return;
		}

		Application.OpenURL(SharedData.defaultTutoURL);
	}

	protected void onTutorialVideosInitialized(bool videosAvailable)
	{
		// Stored on the global manager so that onTutorialVideos can read it later.
		MonoSingleton<GlobalManager>.Instance.videosTutoAvailable = videosAvailable;
	}

	public void onOtherGames()
	{
		// Opens the publisher page in the store client when its API is initialised, otherwise in
		// the web browser.
		Application.OpenURL(SteamWrapper.IsSteamInitialized ? "steam://publisher/Example%20Publisher" : "https://publisher.example");
	}

	public void onLoadGameMenu()
	{
		// With no scenarios the load menu is never pushed.
		if (GM.sc.CountScenarios == 0)
		{
			return;
		}

		changeMenu(menuLoadGame);
	}

	public void onOpenStore()
	{
		if (MonoSingleton<GlobalManager>.Instance.isSteamVersion)
		{
			Application.OpenURL("steam://store/STEAM_APP_ID");
			return;
		}

		// Outside the store version, the web page is chosen by profile language: French or
		// English.
		if (GM.userProfile.language == SystemLanguage.French)
		{
			Application.OpenURL("https://games.example/fr/products");
			return;
		}

		Application.OpenURL("https://games.example/en/products");
	}

	protected void onStoreOpenHandler()
	{
		// Only the visibility of the top menu changes while the store is open; the stack itself is
		// untouched, so onStoreClosedHandler reshows the same menu.
		lastMenu.hide();

		pelvabexLogo?.DOFade(0, SharedData.guiCommonFadeTime);
	}

	protected void onStoreClosedHandler()
	{
		lastMenu.show();

		pelvabexLogo?.DOFade(1, SharedData.guiCommonFadeTime);

		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	public void OnContinueButtonAvailable()
	{
		if (menuMain != null)
		{
			menuMain.OnContinueButtonAvailable();
		}
	}

	public void onQuitMenu()
	{
		MonoSingleton<AlertManager>.Instance.alertConfirmQuitGame(okQuitGameAlert, cancelAlert);
	}

	public void displaySaveDir()
	{
		// A folder is opened only while the PBEM zip still exists, and it is that file's parent
		// directory.
		if (SystemUtil.fileExists(MonoSingleton<GlobalManager>.Instance.pathToPBEMZipToSend))
		{
			displaySystemFileBrowser(System.IO.Path.GetDirectoryName(MonoSingleton<GlobalManager>.Instance.pathToPBEMZipToSend));
		}
	}

	public void displaySystemFileBrowser(string path)
	{
		if (SystemUtil.dirExists(path))
        {
            PELSARAEngine.Debugger.Log(path);
            Application.OpenURL("file://" + path);
		}
	}

	protected void okQuitGameAlert()
	{
		// Clear the logs if needed.
		if (SharedData.randomLog != null)
		{
			SharedData.randomLog.closeLogFile();
		}

		Application.Quit();
	}

	/// <summary>
	/// Empty handler for alerts that require a cancel callback but need no action.
	/// </summary>
	protected void cancelAlert()
	{
	}

	/// <summary>
	/// Return to the last menu
	/// When we return to the main menu, hide the sub menu common
	/// When we return to the tutorial videos menu, mute the music as it was playing during the loop for a few ms
	/// Play the back menu sound
	/// </summary>
	protected void onBackMenu()
	{
		// Needs at least two entries in the stack, because index Count - 2 is read below.
		lastMenu.hide();

		if (lastMenu == (PELVABEXMenu)menuTutoVideos)
		{
			SM.unmute(AudioType.SOUND_MUSIC);
		}

		// Show the previous menu 
		pMenuList[pMenuList.Count - 2].show();

		// Remove last item from the menu list
		pMenuList.Remove(pMenuList[pMenuList.Count - 1]);

		MonoSingleton<SoundManager>.Instance.play(backMenu, AudioType.SOUND_UI);

		// We're switching back to the main menu : hide the sub menu common
		if (lastMenu == (PELVABEXMenu)menuMain)
		{
			// At this point lastMenu already refers to the menu just reshown, because the pop
			// happened above.
			subMenuCommon.hide();
			return;
		}

		// Update the sub menu parameters
		subMenuCommon.SetTitle(lastMenu.titleLocalizationKey);
		subMenuCommon.SetBackground(lastMenu.background);
	}

	public void onNewPBEMSavesDisplayed()
	{
		GM.sc.onNewPBEMSavesDisplayed();
		
		if (loadGameButton != null)
		{
			loadGameButton.update();
		}
	}

	public void onStartBattle()
	{
		ScenarioModel scenario = null;
		// A battle started while menuMain is on top comes from continuing, so the last saved match
		// is reloaded. From any other menu it is a new game on GM.currentScenario.
		bool newGame = lastMenu != (PELVABEXMenu)menuMain;

		if (!newGame)
		{
			// The match is built from the profile's last id, type and name only to locate its save
			// directory. The scenario data file found there fills scenario through the out
			// parameter.
			scenario = new ScenarioModel(string.Empty);
			GameMatch loadedMatch = new GameMatch(GM.userProfile.lastMatchId, System.Guid.Empty);
			loadedMatch.type = GM.userProfile.lastMatchType;
			loadedMatch.name = GM.userProfile.lastMatchName;
			ScenarioController.loadScenarioFile(SystemUtil.combinePath(PathGameData.PathToSaveDir(GM.userProfile.lastSave, loadedMatch), PathGameData.ScenarioDataFileName, "", ""), true, out scenario);

			// Update baseDirPath to point to the current location of the scenario files.
			ScenarioModel availableScenario = GM.sc[scenario.name];
			// When an installed scenario with the same name exists, its base directory replaces
			// the one read from the save.
			if (availableScenario != null)
			{
				scenario.baseDirPath = availableScenario.baseDirPath;
			}
		}
		else
		{
			scenario = GM.currentScenario;
		}

		// Need to stop music before new game start to avoid a bug in audiosource which does not play anymore after the loading screen
		MonoSingleton<SoundManager>.Instance.stop(AudioType.SOUND_MUSIC);

		// Test if we have a loading screen bound to the menu
		if (loadingScreen == null)
		{
			// Without a loading screen the method ends here, after music was stopped, and nothing
			// is launched.
			return;
		}

		lastMenu.hide();
		loadingScreen.launchGame(scenario, newGame);
	}

	private void OnDestroy()
	{
		if (menuLoadGame != null)
		{
			menuLoadGame.onNewPBEMSavesDisplayedEvent -= onNewPBEMSavesDisplayed;
		}

		if (menuScenario != null)
		{
			menuScenario.onStartBattleEvent -= onStartBattle;
		}

		// Unsubscribes from the global manager only while its instance is still reachable.
		if (MonoSingleton<GlobalManager>.Instance != null)
		{
			MonoSingleton<GlobalManager>.Instance.onStoreOpenEvent -= onStoreOpenHandler;
			MonoSingleton<GlobalManager>.Instance.onStoreClosedEvent -= onStoreClosedHandler;
		}

		if (menuTutoVideos != null)
		{
			menuTutoVideos.OnInitialized -= onTutorialVideosInitialized;
		}
	}

	public void onCancel()
	{
		// The top menu handles the cancel first, and only then is the stack popped.
		lastMenu.onCancel();
		onBackMenu();
	}

	public void onValidate()
	{
		lastMenu.onValidate();
		onBackMenu();
	}

	public void resetState(Button button)
	{
		if (button != null)
		{
			// Clears the button's selection mark by calling OnDeselect with no event data; a null
			// button is ignored.
			button.OnDeselect(null);
		}
	}

	protected void changeMenu(PELVABEXMenu newMenu, bool playSound = true)
	{
		// The old top is hidden before the new menu is pushed, so lastMenu still refers to it
		// here.
		lastMenu.hide();

		// The frame is configured and shown for every menu except menuMain. It is not hidden here
		// on a switch to menuMain; only onBackMenu hides it.
		if (newMenu != (PELVABEXMenu)menuMain)
		{
			subMenuCommon.SetTitle(newMenu.titleLocalizationKey);
			subMenuCommon.SetBackground(newMenu.background);
			subMenuCommon.show();
		}

		newMenu.show();
		pMenuList.Add(newMenu);

		if (playSound)
		{
			MonoSingleton<SoundManager>.Instance.play(clickMenu, AudioType.SOUND_UI);
		}
	}

	protected PELVABEXMenu lastMenu
	{
		// Throws before Start creates and fills pMenuList.
		get { return pMenuList[pMenuList.Count - 1]; }
	}

	public void unlockScenarios()
	{
		// Rebuilds the scenario list, then refreshes the two views that read it.
		GM.sc.updateAvailableScenarios();

		if (menuMain != null)
		{
			menuMain.updateNewGameButton();
		}

		if (menuScenario != null)
		{
			menuScenario.loadScenarios();
		}
	}

	public void freeMemory()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	public void changeResolution(int width, int height)
	{
		Debug.LogFormat("Setting resolution to {0}x{1}", width, height);
		// Always windowed, because the fullscreen argument is false.
		Screen.SetResolution(width, height, false);
	}
}
