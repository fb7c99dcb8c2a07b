/*
 * Sets up and runs the game scene. Awake registers the scene's windows with the global singletons.
 * If no scenario is loaded yet, it loads either a saved game or a new scenario, then blocks user
 * input and shows the loading screen. When the map reports it has loaded, onMapLoaded re-enables
 * input, refreshes the supply state and fog of war, hides the loading screen and starts music.
 * Update handles keyboard shortcuts while in game. Escape needs a key-down/key-up pair plus a
 * one-frame delay, and a closing overlay can cancel that delay. The remaining methods forward
 * phase, HUD, elimination and highlight calls.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PELSARAEngine;


public class GameSceneManager : MonoBehaviour
{
	public bool blockAutoPhaseInit;
	[HideInInspector] public string scenarioToLoad = string.Empty;
	/// <summary>
	/// Takes priority over scenarioToLoad. It is cleared when the save fails to load, so that a new
	/// scenario is started instead.
	/// </summary>
	[HideInInspector] public string saveToLoad;
	// Views refs -------------
	public Map map;
	public HUD hud;
	public GUICards guiCards;
	public TooltipWindow tooltipWindow;
	public InGameDynamicMessageWindow inGameDynamicMessageWindow;
	public InGameStaticMessageCanvas inGameStaticMessageCanvas;
	public GameSceneLoadingScreen loadingScreen;
	public StatisticBattle summaryBattle;
	public UserSelectionRequestManager requestManager;
	public TeleportManager teleportManager;
	public Canvas contextInfoCanvas;
	
	public delegate void HighlightRequest(UIHighlightableElement type, params object[] args);
	public HighlightRequest highlightRequestEvent;
	public HighlightRequest cancelHighlightEvent;


	public DiceWindowData diceWindowData;

	/// <summary>
	/// Set on an Escape key-down that happens with no overlay open. A key-up only counts while this
	/// is set.
	/// </summary>
	protected bool EscapeKeyDownRegistered = false;
	/// <summary>
	/// Pending request from openInGameOptions, which LateUpdate can cancel during the one-frame
	/// wait.
	/// </summary>
	protected bool openOptionsOnNextFrame = false;
	protected bool sceneOverlayClosing = false;



	private void Awake()
	{
		MonoSingleton<GlobalManager>.Instance.registerGameScene(this);
		MonoSingleton<UIManager>.Instance.contextInfoCanvas = contextInfoCanvas;
		
		// Depth of field is switched off on the main camera unless D3D11 is in use.
		if (!SystemUtil.useD3D11 && MonoSingleton<CameraManager>.Instance.current != null)
		{
			UnityStandardAssets.ImageEffects.DepthOfField dof = MonoSingleton<CameraManager>.Instance.current.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
			if (dof != null)
				dof.enabled = false;
		}
		
		if (tooltipWindow != null)
			MonoSingleton<TooltipManager>.Instance.tooltipWindow = tooltipWindow;

		if (inGameDynamicMessageWindow != null)
			MonoSingleton<InGameMessageManager>.Instance.dynamicMessageWindow = inGameDynamicMessageWindow;
		if (inGameStaticMessageCanvas != null)
			MonoSingleton<InGameMessageManager>.Instance.staticMessageCanvas = inGameStaticMessageCanvas;

		MonoSingleton<PhaseMessageManager>.Instance.init();


		MonoSingleton<CameraManager>.Instance.updateGameCamera();


		// A non-positive debug time scale is ignored and the current scale is kept.
		if (SharedData.debugMode && SharedData.mainTimeScale > 0f)
			Time.timeScale = SharedData.mainTimeScale;

		// Scenario data is loaded only when none is current or the current one has no base
		// directory. Otherwise the already loaded data is reused.
		if (GM.sc.Current == null || TextUtil.isNullOrEmpty(GM.sc.Current.baseDirPath))
		{
			GM.sc.updateAvailableScenarios();
			if (!TextUtil.isNullOrEmpty(saveToLoad))
			{
				// Placeholder; loadScenarioFile replaces it through its out parameter.
				ScenarioModel sm = new ScenarioModel(string.Empty);
				// Load game file whether it be standalone or by scenario		 
				if (ScenarioController.loadScenarioFile(
					SystemUtil.combinePath(PathGameData.PathToSaveDir(saveToLoad)
						, PathGameData.ScenarioDataFileName), true, out sm))
				{
					ScenarioModel usm = GM.sc[sm.name];
					if (usm != null)
					{
						// Copies the base directory from the available scenario that has the same
						// name, when one exists.
						sm.baseDirPath = usm.baseDirPath;
					}

					MonoSingleton<GlobalManager>.Instance.launchSavedGame(sm, false);
				}
				else
				{
					saveToLoad = string.Empty;
				}
			}

			if (TextUtil.isNullOrEmpty(saveToLoad))
			{
				// An unknown scenario name leaves the path empty, and that empty path is passed to
				// loadNewScenario.
				ScenarioModel scenario = GM.sc[scenarioToLoad];
				string scenarioPath = scenario == null ? string.Empty : scenario.baseDirPath;
				GM.sc.loadNewScenario(scenarioPath);
				GM.sc.updateLocalization();
				GM.sc.loadNewPlayersSides(true);
				GM.sc.loadNewGame();
				MonoSingleton<GlobalManager>.Instance.onScenarioDataLoaded(false, false);
			}

			GM.sc.initCurrentPlayer();

			// These early returns skip the rest of Awake: input is not blocked, no loading screen
			// is shown and the map callback is not hooked.
			if(GM.currentPlayer == null)
			{
				Debugger.LogError("No current Player !! ");
				return;
			}
			NationSide ns = GM.currentPlayer.nationSide;
			if (ns == null)
			{
				Debugger.LogWarning("NationSide == null");
				return;
			}
			if (ns.mainNation == null)
			{
				Debugger.LogWarning("mainNation == null");
				return;
			}
		}

		// Input stays blocked until onMapLoaded turns it back on.
		setUserInteractions(false);

		MonoSingleton<GlobalManager>.Instance.gameStartedEvent();

		// Keep Sprites in persitance manager  while playing several times the same scenario
		tryCleanCachedAssets();

		if( map != null)
        {
			map.onMapLoaded = onMapLoaded;
        }
		if(loadingScreen != null)
		{
			loadingScreen.show(GM.currentScenario, GM.players);
		}

		if(!ACHM.initialized)
		{
			ACHM.init();
		}

		// Ensure mouse cursor is reset after battle sequence (or any potential previous issue happened with it)
		IM.setMouseCursor(CursorType.Standard);
	}


	void Start()
	{
		if (hud != null)
		{
			hud.updateHUDPhaseInfo();
		}
	}


	protected void onMapLoaded()
	{

		// Runs once the map is ready, undoing the block set in Awake.
		setUserInteractions(true);
		PhaseSupply supplyPhase = GM.sc.Phases.getPhase(GamePhaseType.Supply) as PhaseSupply;
		// The supply state is refreshed only when a supply phase exists and is active.
		if (supplyPhase != null && supplyPhase.isActive(GM.sc))
		{
			supplyPhase.updateSupplyState(GM.sc, false, true);
		}

		GM.phases.onNewPhaseStarted();

		MonoSingleton<GlobalManager>.Instance.gameSceneLoadedEvent();
		// Fix bug : launched scenario after playing several might show fog of war visuals even if players have "Normal" or "Hidden" visible Mode.
		map.updateFOW(false);

		if(loadingScreen != null)
		{
			loadingScreen.hide();
			// Dropping the reference makes later updateLoadProgres calls do nothing.
			loadingScreen = null;
		}

		MonoSingleton<SoundManager>.Instance.loopMusic = false;
		MonoSingleton<SoundManager>.Instance.randomMusic = true;
		MonoSingleton<SoundManager>.Instance.playPlaylist(MonoSingleton<GlobalManager>.Instance.getMusicPlaylist());


	}


	public void updateLoadProgres(float progress)
	{
		if(loadingScreen != null)
		{
			loadingScreen.setLoadLabel(string.Format(
				"{0} ({1}%)", L.str("LoadingScreen_Label"), (int)(progress * 100)));
		}
	}

	protected void tryCleanCachedAssets()
	{
		// Textures and audio clips are cleared only when a different scenario was played before.
		// Replaying the same scenario keeps them cached.
		if (!TextUtil.isNullOrEmpty(GM.sc.PreviousScenarioName) && GM.currentScenario.name != GM.sc.PreviousScenarioName)
		{
			MonoSingleton<AssetManager>.Instance.clearTextures();
			MonoSingleton<AssetManager>.Instance.clearAudioClips();
		}
	}


	private void Update()
	{
		if (MonoSingleton<GlobalManager>.Instance != null && MonoSingleton<GlobalManager>.Instance.inGame)
		{
			ManageKeyboardShortcuts();
		}
	}



	private void ManageKeyboardShortcuts()
	{
		// Start the process of opening the instance window with keyboard shortcut
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// A key-down while an overlay is open is not registered, so the Escape that closes an
			// overlay cannot also open the options.
			if (!HasOverlay)
			{
				EscapeKeyDownRegistered = true;
			}
		}

		// Complete the process of opening the instance window with keyboard shortcut
		if (Input.GetKeyUp(KeyCode.Escape) && EscapeKeyDownRegistered)
		{
			EscapeKeyDownRegistered = false;
			if (!HasOverlay)
			{
				// The options window opens one frame later, which gives LateUpdate a chance to
				// cancel it.
				StartCoroutine(openInGameOptions());
			}
		}
		else if (Input.GetKeyDown(InputManager.keyShortcutScreenshot))
		{
			// Supersize 1 captures at screen resolution and 4 at four times that. Time.time in the
			// file name keeps the names distinct.
			ScreenCapture.CaptureScreenshot("Capture_" + Time.time + ".png", 1);
		}
		else if (Input.GetKeyDown(InputManager.keyShortcutScreenshotHD))
		{
			ScreenCapture.CaptureScreenshot("Capture_" + Time.time + ".png", 4);
		}
		else if (Input.GetKey(InputManager.keyShortcutZoomIn) ||
			Input.GetKey(InputManager.keyShortcutZoomInAlt))
		{
			if (map != null)
				map.onZoom(SharedData.zoomKeySensibility * Time.deltaTime, Rect.zero);
		}
		else if (Input.GetKey(InputManager.keyShortcutZoomOut) ||
			Input.GetKey(InputManager.keyShortcutZoomOutAlt))
		{
			if (map != null)
				map.onZoom(-SharedData.zoomKeySensibility * Time.deltaTime, Rect.zero);
		}

		else if (SharedData.debugMode)
		{
			if (Input.GetKeyDown(InputManager.keyShortcutDebug))
			{
				showDebugConsole(!debugConsoleVisible());
			}

			if (Input.GetKeyDown(InputManager.keyShortcutDebugRegionGradeSwitch))
			{
				if (map != null)
					map.showDebugRegionGrade(true);
			}

			if (Input.GetKeyDown(InputManager.keyShortcutDebugRegionGradeUpdate))
			{
				if (map != null)
				{
					map.updateDebugRegionGrade();
				}
			}


			if (Input.GetKeyDown(InputManager.keyShortcutDebugRegionGradeHide))
			{
				if (map != null)
				{
					map.hideDebugRegionGrade();
				}
			}

			// Of these three debug actions, at most one runs in a frame.
			if (Input.GetKeyDown(InputManager.keyShortcutDebugRegionStateShow))
			{
				if (map != null)
				{
					map.showDebugRegionState();
				}
			}
			else if (Input.GetKeyDown(InputManager.keyShortcutDebugUnitsGradeShow))
			{
				if (map != null)
				{
					map.showDebugUnitGrade();
				}
			}
			else if (Input.GetKeyDown(InputManager.keyShortcutDebugAIPathConfig))
			{
				GM.sceneLoader.pushScene(SharedData.sceneNameGUIAIConfigPath, true);
			}
		}

		if (MonoSingleton<GlobalManager>.Instance.isDebugging)
		{
			if (Input.GetKeyDown(InputManager.keyShortcutDebugTimeScaleUp))
			{
				// Below 0.5 the scale steps up by 0.1, otherwise by 0.5; for example 0.4 becomes
				// 0.5, then 1.0, then 1.5.
				if (Time.timeScale < 0.5f)
					Time.timeScale = Time.timeScale + 0.1f;
				else
					Time.timeScale = Time.timeScale + 0.5f;
				Debug.Log(string.Format("TimeScale {0}", Time.timeScale));
			}
			else if (Input.GetKeyDown(InputManager.keyShortcutDebugTimeScaleDown))
			{
				// Above 1 the scale steps down by 0.5, from 0.2 it steps down by 0.1, and below
				// that it is held at 0.1; for example 1.0 becomes 0.5, then 0.4, down to 0.1.
				if (Time.timeScale >= 1.0f)
					Time.timeScale = Time.timeScale - 0.5f;
				else if (Time.timeScale >= 0.2f)
					Time.timeScale = Time.timeScale - 0.1f;
				else
					Time.timeScale = 0.1f;
				Debug.Log(string.Format("TimeScale {0}", Time.timeScale));
			}
		}
	}

	void LateUpdate()
	{
		// Runs after Update in the frame in which an overlay reports closing, so it cancels an
		// options open still waiting in openInGameOptions.
		if (sceneOverlayClosing)
		{
			openOptionsOnNextFrame = false;
			sceneOverlayClosing = false;
		}
	}


	protected IEnumerator openInGameOptions()
	{
		openOptionsOnNextFrame = true;
		yield return null;
		// The flag is false here if LateUpdate cancelled the request during the wait.
		if (openOptionsOnNextFrame)
		{
			openOptionsOnNextFrame = false;
			onOptionsCommand();
		}
	}



	public void OnPopUpOrOverlayClosing()
	{
		sceneOverlayClosing = true;
	}



	public void OnPhaseChanged()
	{
		hud.showInfoWindow(false);
		showUnitStackListHUD(false);
		hud.showNextPhaseButton(false);
		hud.showStackCycle(false);
		hud.updateHUDPhaseInfo();
	}

	public void OnPhaseExecuted()
	{
		if (hud != null)
		{
			Phase p = GM.phases.current; 
			// Each phase decides whether the HUD is visible. The HUD is re-shown and refreshed
			// only when the phase allows it.
			if (!p.hideHUD)
			{
				if(hud.hidden)
				{
					hud.show(true);
				}
				hud.updateHUDNationFlags();
				hud.updateHUDInfos();
			}
			else
			{
				hud.show(false);
			}
		}
	}


	public void onOptionsCommand()
    {
		// The options window is refused while an overlay is open or input is blocked, for example
		// during loading.
		if (HasOverlay || !MonoSingleton<GlobalManager>.Instance.allowUserInteraction)
			return;

		MonoSingleton<GlobalManager>.Instance.showInGameOptions();
	}


	public bool HasOverlay
	{
		get
		{
			return MonoSingleton<GlobalManager>.Instance.sceneLoader != null && MonoSingleton<GlobalManager>.Instance.sceneLoader.gameSceneHasOverlay;
		}
	}

	// Draggable unit
	public GUIDraggedUnitStack draggedStack
	{
		get
		{
			return hud != null ? hud.draggedStack : null;
		}
	}


	public void onAllUnitsMoved()
	{
		if(hud != null)
        {
			hud.onAllUnitsMoved();
        }
	}

	// DEBUG

	public void showDebugConsole(bool show)
	{
		if(map != null)
			map.showHUDDebugConsole(show);
	}

	public bool debugConsoleVisible()
	{
		return map != null && map.debugConsoleVisible();
	}


	public void showUnitStackListHUD(bool show)
	{
		if (hud != null)
			hud.showUnitList(show);
	}


	/// Dynamic players elimination, if a player has no region anymore (eg all cities captured, not any region with friendly unit)
	public void updateEliminatedPlayers()
	{
		Player player = null;
		for (int i = 0, count = GM.players.count; i < count; i++)
		{
			player = GM.players.playerAtIndex(i);
			// Players who are already eliminated are skipped, so eliminate runs at most once per
			// player in each pass.
			if (player != null && !player.eliminated && !GM.regions.regionsFor(player.nationSide))
			{
				player.eliminate();
			}
		}
	
	}
	

	public void setUserInteractions(bool allowed)
	{
		MonoSingleton<GlobalManager>.Instance.allowUserInteraction = allowed;
		// The HUD is updated only when both the map and the HUD are set.
		if (map != null && hud != null)
		{
			hud.setUserInteractions(allowed);
		}
		if (map != null)
		{
			map.setUserInteractions(allowed, true);
		}
	}



	public void showNextPhaseButton(bool state)
	{
		if (hud != null)
			hud.showNextPhaseButton(state);
	}


	protected void soundForRegionType(RegionView regView)
	{
		if (regView == null)
			return;
	}
	


    private void OnDestroy()
    {
		cancelHighlightEvent = null;
		// The delegates are cleared so that the destroyed scene keeps no callbacks to its
		// subscribers.
		diceWindowData.onResultDisplayed = null;
		diceWindowData.onWindowClosed = null;
		highlightRequestEvent = null;
    }

    public void sendHighlightRequest(UIHighlightableElement type, params object[] args)
    {
	    // With no subscribers, the request is silently ignored.
	    highlightRequestEvent?.Invoke(type, args);
    }

	public void cancelHighlight(UIHighlightableElement type = UIHighlightableElement.None, params object[] args)
    {
		cancelHighlightEvent?.Invoke(type, args);
	}
}
