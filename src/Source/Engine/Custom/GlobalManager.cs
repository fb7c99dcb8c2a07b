/*
 * Serves as the singleton hub for a game session. On awake it loads the user profile and creates
 * the scene loader, the scenario controller and the file browser manager. New and saved games load
 * scenario data through the scenario controller, seed the random generator in
 * onScenarioDataLoaded, initialize the controllers and push the main game scene. The show methods
 * push named scenes through the scene loader. Scene load and close notifications come back through
 * onGUISceneLoaded and onGUISceneClosed, which raise the phase-scene events and per-type
 * callbacks. Flags such as inGame, loadingGame and playingScenario live in a private GameModel
 * that the lifecycle methods share.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

using PELSARAEngine;

public class GlobalManager : MonoSingleton<GlobalManager>
{
    /// <summary>
    /// Set only by registerGameScene and cleared by showMainMenu, so gameScene is null before a
    /// game scene registers and after returning to the menu; callers such as backToMainMenu use
    /// null-conditional access for that reason.
    /// </summary>
    private GameSceneManager pGameScene = null;
    public GameSceneManager gameScene { get { return this.pGameScene; } }

    public SceneLoaderController sceneLoader { get; private set; }
    public ScenarioController scenarioCtrl { get; private set; }
    public UserProfileManager UserProfileManager { get; private set; }
    /// <summary>
    /// Null-propagates while UserProfileManager is unset, which is the case until OnSingletonAwake
    /// has run.
    /// </summary>
    public UserProfile UserProfile => UserProfileManager?.UserProfile;

    private FileBrowserManager pFileBrowserManager;
    public FileBrowserManager fileBrowserManager { get => pFileBrowserManager; }

    /// <summary>
    /// These three read the GameModel built in OnSingletonAwake, so they are only valid after awake
    /// has created model.
    /// </summary>
    public bool inGame { get { return this.model.inGame; } }
    public bool pausedGame { get { return this.model.gamePaused; } }
    public bool loadingGame { get { return this.model.loadingGame; } }

    private GameModel model = null;

    protected override void OnSingletonAwake()
    {
        base.OnSingletonAwake();
        ZipUtils.init();
        this.model = new GameModel();
        UserProfileManager = new UserProfileManager();
        // A failed profile load raises an alert, but startup goes on and the remaining members are
        // still created.
        if (!UserProfileManager.Load())
        {
            MonoSingleton<AlertManager>.Instance.alertNoConfigurationFileFound(null);
        }
        this.sceneLoader = new SceneLoaderController();
        this.scenarioCtrl = new ScenarioController();
        // Interaction flags start in a known state: user input allowed, no failed PBEM send
        // recorded, and the AI idle.
        this.allowUserInteraction = true;
        this.sendingSaveFailed = false;
        this.aiIsComputing = false;
        this.pFileBrowserManager = new FileBrowserManager();
    }

    /// <summary>
    /// Callbacks keyed by scene type, run by onGUISceneLoaded and onGUISceneClosed; created lazily,
    /// so null means nothing is registered. Each type holds one callback, and a new assignment
    /// replaces the old one.
    /// </summary>
    private Dictionary<Type, CommonDelegates.VoidDelegate> sceneLoadedDelegates = null;
    private Dictionary<Type, CommonDelegates.VoidDelegate> sceneClosedDelegates = null;


    /// <summary>
    /// A null argument is ignored, so this method cannot clear the reference; only showMainMenu
    /// resets it to null.
    /// </summary>
    public void registerGameScene(GameSceneManager gameScene)
    {
        if(gameScene != null)
        {
            this.pGameScene = gameScene;
        }
    }

    public bool isSteamVersion => SteamWrapper.IsSteamInitialized;

    /// <summary>
    /// True exactly when Unity reports a development build.
    /// </summary>
    public bool isDebugging
    { 
        get
        {
            if (Debug.isDebugBuild)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public bool allAutoPass
    {
        get
        {
            return false;
        }
    }

    public bool errorLoading { get; set; }

    public bool allowUserInteraction { get; set; }
    public bool aiIsComputing { get; set; }

    public event CommonDelegates.VoidDelegate onStoreOpenEvent;
    public event CommonDelegates.VoidDelegate onStoreClosedEvent;
    public event CommonDelegates.VoidDelegate onPhaseSceneClosedEvent;
    public event CommonDelegates.VoidDelegate onPhaseSceneLoadedEvent;

    /// <summary>
    /// Set when a phase scene loads and cleared when a phase scene closes, in the two scene
    /// callbacks below.
    /// </summary>
    private bool pPhaseSceneLoaded = false;
    public bool phaseSceneLoaded
    {
        get
        {
            return this.pPhaseSceneLoaded;
        }
    }

    /// <summary>
    /// Polled every frame while this object is active, so F10 opens the bug reporter from any
    /// scene.
    /// </summary>
    private void Update()
    {
        // Toggle Bug Reporter
        if(Input.GetKeyDown(KeyCode.F10))
        {
            BugReporterView bug = DG.Util.Singleton<BugReporterView>.Instance;
            bug.Open();
        }
    }

    public ScenarioModel scenarioForDescription;
    public ScenarioModel saveToSend;
    public string saveToSendName;
    /// <summary>
    /// Set by sendPBEMSave to the save folder path plus the zip extension. It is assigned before
    /// either send path runs, whether or not a zip is later produced.
    /// </summary>
    public string pathToPBEMZipToSend { get; protected set; }
    /// <summary>
    /// Written by showPBEMManual just before the PDF viewer scene is pushed.
    /// </summary>
    public string pathTOPDFToLoad;
    public bool sendingSaveFailed;
    public bool displayManualPBEMZipSendAlert;

    /// <summary>
    /// Stores the current scenario's name in the profile and saves the profile before loading, so
    /// the choice persists even if loading fails. Requires scenarioCtrl.Current to be set.
    /// loadingGame is true only while this call runs, and a failed load returns to the main menu.
    /// </summary>
    public void launchNewGame()
    {
        MonoSingleton<GlobalManager>.Instance.UserProfile.lastScenario = this.scenarioCtrl.Current.name;
        UserProfileManager.Save();
        this.model.loadingGame = true;
        if(this.scenarioCtrl.loadNewGame())
        {
            this.onScenarioDataLoaded(false, true);
        }
        else
        {
            this.showMainMenu();
        }
        this.model.loadingGame = false;
    }

    /// <summary>
    /// Loads the scenario definition, localization, player sides and base game state in that order,
    /// AND-ing each success into result. The saved state at s.savePath is then applied regardless
    /// of result, but only full success goes on to onScenarioDataLoaded; otherwise the main menu is
    /// shown.
    /// </summary>
    public void launchSavedGame(ScenarioModel s, bool launchGameScene = true)
    {
        this.model.loadingGame = true;
        bool result = this.scenarioCtrl.loadNewScenario(s.baseDirPath);
        this.scenarioCtrl.updateLocalization();
        result &= this.scenarioCtrl.loadNewPlayersSides(false);
        result &= this.scenarioCtrl.loadNewGame();

        this.scenarioCtrl.loadSavedGame(s.savePath);

        if(result)
        {
            this.onScenarioDataLoaded(true, launchGameScene);
            // For email matches, the players' identifiers are added to the profile's known PBEM
            // opponents.
            if(s.match.type == MatchType.Email)
            {
                updateKnownEmailOpponents();
            }
        }
        else
        {
            this.showMainMenu();
        }
        this.model.loadingGame = false;
    }

    /// <summary>
    /// Set at the end of every onScenarioDataLoaded so that the first autoSave afterwards only
    /// clears it and returns.
    /// </summary>
    public bool skipNextAutoSave;
    /// <summary>
    /// Seeds the RNG before AI and controllers are initialized. From a save, it seeds with the
    /// stored initial seed so initAI draws the same values as at game start, then reseeds with the
    /// stored current seed. For a new game, a non-empty debug seed string is parsed with
    /// Int32.Parse (a non-numeric string throws FormatException); otherwise a random value is
    /// drawn. Both stored seeds are set to that value.
    /// </summary>
    public void onScenarioDataLoaded(bool fromSave, bool launchGameScene)
    {
        int initialRandomSeed;
        if(fromSave)
        {
            initialRandomSeed = this.scenarioCtrl.Current.initialRandomSeed;
            SystemUtil.initRNG(initialRandomSeed);
            if (SharedData.randomLog != null)
            {
                SharedData.randomLog.write("Initial random seed = " + initialRandomSeed, true);
            }
            this.scenarioCtrl.Players.initAI();
            // Reseeding after initAI makes later draws follow the current seed rather than replay
            // the sequence from the start.
            initialRandomSeed = this.scenarioCtrl.Current.currentRandomSeed; //change initial seed to current seed;
            SystemUtil.initRNG(initialRandomSeed);
            if (SharedData.randomLog != null)
            {
                SharedData.randomLog.write("Random seed set to " + initialRandomSeed, true);
            }
            if(SharedData.debugMode)
            {
                Debugger.Log("Initial random seed = " + this.scenarioCtrl.Current.initialRandomSeed + " current random seed = " + this.scenarioCtrl.Current.currentRandomSeed);
            }
        }
        else
        {
            // Use a random seed or user input string
            if (SharedData.debugRandomSeedString != "")
                initialRandomSeed = Int32.Parse(SharedData.debugRandomSeedString);
            else
                initialRandomSeed = SystemUtil.randomRange(Int32.MinValue, Int32.MaxValue - 1);
            
            if (SharedData.debugMode)
            {
                Debugger.Log("Initial random seed = " + initialRandomSeed);
            }
            if (SharedData.randomLog != null)
            {
                SharedData.randomLog.write("Initial random seed = " + initialRandomSeed, true);
            }
            this.scenarioCtrl.Current.initialRandomSeed = initialRandomSeed;
            this.scenarioCtrl.Current.currentRandomSeed = initialRandomSeed; //at the beginning they are the same;
            // initAI and initMapVariant run after seeding, so their random choices are
            // reproducible from the stored initial seed.
            SystemUtil.initRNG(this.scenarioCtrl.Current.initialRandomSeed);
            this.scenarioCtrl.Players.initAI();
            this.scenarioCtrl.Regions.initMapVariant(this.scenarioCtrl.Current.initialMapVariant);
        }
        this.scenarioCtrl.initControllers();
        // Arms the skip so that the autosave triggered right after loading does not overwrite the
        // previous autosave.
        skipNextAutoSave = true;
        if(launchGameScene)
        {
            this.sceneLoader.pushScene(SharedData.sceneNameMainGameScene, false, true); 
        }
        // Music is stopped whether or not the game scene is pushed.
        MonoSingleton<SoundManager>.Instance.stop(AudioType.SOUND_MUSIC, false, false, null);
    }

    public void showMainMenu()
    {

        // inGame is cleared before the null check, so it resets even when no scene loader exists.
        // The game scene reference is dropped only after the menu scene is pushed.
        this.model.inGame = false;
        if (this.sceneLoader == null)
            return;

        this.sceneLoader.pushScene(SharedData.sceneNameMainMenuScene, false, true);
        this.pGameScene = null;
    }

    public void showInGameOptions()
    {
        this.model.inGame = false;
        if (this.sceneLoader == null)
            return;
        this.sceneLoader.pushScene(SharedData.sceneNameOptionsInGameScene, true, true);
        GSM.map.onGamePaused();
    }

    public void showPBEMManual()
    {
        // Tries the manual for the current locale, then the English one. If neither file exists,
        // it opens the online manual in the browser instead of the PDF viewer.
        string manualPath = PathGameData.FullNameToPbemManualFile(L.currentLocale);
        if(!SystemUtil.fileExists(manualPath))
        {
            manualPath = PathGameData.FullNameToPbemManualFile(SystemLanguage.English);
        }
        if(SystemUtil.fileExists(manualPath))
        {
            this.pathTOPDFToLoad = manualPath;
            this.sceneLoader.pushScene(SharedData.sceneNamePDFViewer, true, true);
        }
        else
        {
            Application.OpenURL("https://manual.example/multiplayer/pbem-instructions/");
        }
    }

    public void showStructureInfos()
    {
        if(this.sceneLoader == null)
            return;
        this.sceneLoader.pushScene(SharedData.sceneNameStructureInfos, true, true);
    }

    public void showCardDiceWindow()
    {
        if(this.sceneLoader == null)
            return;
        this.sceneLoader.pushScene(SharedData.sceneNameGUICardDiceWindowScene, true, true);
    }

    /// <summary>
    /// A non-null callback is stored under the GUIBattleSummary type and run by onGUISceneClosed
    /// when that type closes. The entry is not removed after running, and a null callback leaves
    /// any earlier entry in place.
    /// </summary>
    public void showBattleSummary(CommonDelegates.VoidDelegate closeCallback)
    {
        if(this.sceneLoader == null)
            return;
        if(closeCallback != null)
        {
            if(this.sceneClosedDelegates == null)
            {
                this.sceneClosedDelegates = new Dictionary<Type, CommonDelegates.VoidDelegate>();
            }
            this.sceneClosedDelegates[typeof(GUIBattleSummary)] = closeCallback;
        }
        this.sceneLoader.pushScene(SharedData.sceneNameBattleSummary, true, true);
    }

    public void showCredits()
    {
        if(this.sceneLoader != null)
        {
            this.sceneLoader.pushScene(SharedData.sceneNameCreditsScene, true, true);
        }
    }

    public void showPrivacyPolicy()
    {
        if(this.sceneLoader != null)
        {
            this.sceneLoader.pushScene(SharedData.sceneNamePrivacy, true, true);
        }
    }

    /// <summary>
    /// Both arguments must be non-null. They are kept in saveToSend and saveToSendName, which
    /// emailSaveCoroutine reads later and clears.
    /// </summary>
    public void showSendSave(ScenarioModel scenario, string saveName)
    {
        if(scenario == null || saveName == null)
        {
            return;
        }
        this.saveToSend = scenario;
        this.saveToSendName = saveName;
        if(this.sceneLoader != null)
        {
            this.sceneLoader.pushScene(SharedData.sceneNameSendSave, true, true);
        }
    }

    public void showFileBrowser()
    {
        if(this.sceneLoader != null)
        {
            sceneLoader.pushScene(SharedData.sceneFileBrowser, true, true);
        }
    }

    /// <summary>
    /// False when no scene loader exists.
    /// </summary>
    public bool alertIsDisplayed
    {
        get
        {
            return this.sceneLoader != null && sceneLoader.visibleSceneIsAlert;
        }
    }

    /// <summary>
    /// A phase scene sets phaseSceneLoaded and raises onPhaseSceneLoadedEvent before any per-type
    /// callback runs. A null type, an empty table, or a type with no entry skips the callback.
    /// </summary>
    public void onGUISceneLoaded(Type sceneType, bool isPhaseScene)
    {
        if(isPhaseScene)
        {
            this.pPhaseSceneLoaded = true;
            this.onPhaseSceneLoadedEvent?.Invoke();
        }
        if (sceneType != null && !DictionaryUtil.isNullOrEmpty(this.sceneLoadedDelegates) && this.sceneLoadedDelegates.ContainsKey(sceneType))
        {
            this.sceneLoadedDelegates[sceneType]();
        }
    }

    /// <summary>
    /// Mirror of onGUISceneLoaded: a phase scene clears phaseSceneLoaded and raises
    /// onPhaseSceneClosedEvent, then any close callback registered for the type runs, such as the
    /// one from showBattleSummary.
    /// </summary>
    public void onGUISceneClosed(Type sceneType, bool isPhaseScene)
    {
        if(isPhaseScene)
        {
            this.pPhaseSceneLoaded = false;
            this.onPhaseSceneClosedEvent?.Invoke();
        }
        if(sceneType != null && !DictionaryUtil.isNullOrEmpty(this.sceneClosedDelegates) && this.sceneClosedDelegates.ContainsKey(sceneType))
        {
            this.sceneClosedDelegates[sceneType]();
        }
    }

    /// <summary>
    /// Resets per-game state in each singleton manager; called only from backToMainMenu, after the
    /// scenario controller is cleared.
    /// </summary>
    private void resetManagers()
    {
        MonoSingleton<GEEFeedbackManager>.Instance.Reset();
        MonoSingleton<UserActionsManager>.Instance.reset();
        MonoSingleton<StatisticManager>.Instance.reset();
        MonoSingleton<PhaseMessageManager>.Instance.reset();
        MonoSingleton<InGameMessageManager>.Instance.reset();
        MonoSingleton<GameEventActivator>.Instance.Reset();
    }

    /// <summary>
    /// Keeps the current scenario's name as PreviousScenarioName before scenarioCtrl.clear runs. It
    /// then resets the managers, frees cached textures and audio clips, notifies the map through
    /// null-conditional calls, and shows the main menu, which also drops the game scene reference.
    /// </summary>
    public void backToMainMenu()
    {
        if(this.scenarioCtrl.Current != null)
        {
            this.scenarioCtrl.PreviousScenarioName = this.scenarioCtrl.Current.name;
        }
        this.scenarioCtrl.clear();
        this.resetManagers();

        MonoSingleton<AssetManager>.Instance.clearTextures();
        MonoSingleton<AssetManager>.Instance.clearAudioClips();
        this.gameScene?.map?.OnGameSceneClosing();
        this.showMainMenu();
    }

    /// <summary>
    /// The profile is saved before the scenario, so profile changes persist even if the scenario
    /// save throws. A FileExistsException from the scenario save reaches the caller as a new
    /// FileExistsException. autoSave and sendPBEMSave both pass force as true.
    /// </summary>
    public void save(string path, bool force = false)
    {
        this.UserProfileManager.Save();
        try
        {
            this.scenarioCtrl.save(path, force);
        }
        catch (FileExistsException)
        {
            throw new FileExistsException();
        }
    }

    /// <summary>
    /// Returns without saving once after each scenario load. It also returns when no scenario is
    /// loaded, during a computer player's turn outside the BeginTurn phase, and in the Summary
    /// phase.
    /// </summary>
    public void autoSave(bool onlyCurrentPhase)
    {
        if(this.skipNextAutoSave)
        {
            this.skipNextAutoSave = false;
            return;
        }

        if(this.scenarioCtrl.Current == null || ((this.scenarioCtrl.Players.current.isComputer
            && this.scenarioCtrl.Phases.current.type != GamePhaseType.BeginTurn) || this.scenarioCtrl.Phases.current.type == GamePhaseType.Summary))
        {
            return;
        }

        GameMatch m = this.scenarioCtrl.Current.match;
        // Each match has one fixed Autosave folder, which is also recorded as the profile's last
        // save along with the match type, name and id.
        string autoSavePath = PathGameData.PathToSaveDir("Autosave", m);

        this.UserProfile.lastSave = SystemUtil.fileName(autoSavePath);
        this.UserProfile.lastMatchType = m.type;
        this.UserProfile.lastMatchName = m.name;
        this.UserProfile.lastMatchId = m.id;

        // Before the folder is overwritten, its contents are copied to AutosavePrevPhase, keeping
        // one step of phase history; onlyCurrentPhase skips this.
        if(!onlyCurrentPhase)
        {
            //From AutoSave copy as previously played phase state
            try
            {
                if (SystemUtil.dirExists(autoSavePath))
                {
                    SystemUtil.copyDir(autoSavePath, PathGameData.PathToSaveDir("AutosavePrevPhase", m), true, false, true);
                }
            }
            catch (System.IO.IOException e)
            {
                Debugger.LogError("Could not copy Autosave as Previous Phase Autosave: " + e);
            }
        }
        
        // IO failures are logged rather than propagated, so play continues after a failed
        // autosave.
        try
        {
            //Save current state
            this.save(autoSavePath, true);
        } 
        catch(System.IO.IOException e)
        {
            Debugger.LogError("Could not Autosave the game: " + e);
        }

        if (!onlyCurrentPhase)
        {
            //From AutoSave copy as player turn start state to avoid replaying some of the turns
            try
            {
                // At BeginTurn, the old AutosaveTurnStart is rotated into AutosavePrevPlayerTurn,
                // and the fresh autosave becomes the new AutosaveTurnStart. For example, after
                // BeginTurn autosaves A and then B, TurnStart holds B and PrevPlayerTurn holds A.
                if (this.scenarioCtrl.Phases.current.type == GamePhaseType.BeginTurn)
                {
                    if (SystemUtil.dirExists(PathGameData.PathToSaveDir("AutosaveTurnStart", m)))
                    {
                        SystemUtil.copyDir(PathGameData.PathToSaveDir("AutosaveTurnStart", m), PathGameData.PathToSaveDir("AutosavePrevPlayerTurn", m), true, false, true);
                    }
                    SystemUtil.copyDir(autoSavePath, PathGameData.PathToSaveDir("AutosaveTurnStart", m), true, false, true);
                }
            }
            catch (System.IO.IOException e)
            {
                Debugger.LogError("Could not copy current autosave as Turn Start Autosave: " + e);
            }
        }
    }

    /// <summary>
    /// With VSync on, each frame waits for one vertical sync and targetFrameRate -1 leaves pacing
    /// to the platform. With VSync off, sync is disabled and frames are capped at 60.
    /// </summary>
    public void updateVSyncCount()
    {
        if(this.UserProfile.enableVSync)
        {
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 1;
        }
        else
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
        }
    }

    /// <summary>
    /// The choice is persisted to the profile before it is applied.
    /// </summary>
    public void setVSyncCount(bool enabled)
    {
        this.UserProfile.enableVSync = enabled;
        this.UserProfileManager.Save();
        this.updateVSyncCount();
    }

    public void storeOpenEvent()
    {
        this.onStoreOpenEvent?.Invoke();
    }

    public void storeClosedEvent()
    {
        this.onStoreClosedEvent?.Invoke();
    }

    /// <summary>
    /// Game start sets playingScenario but leaves inGame false; gameSceneLoadedEvent later sets
    /// inGame, and gameEndedEvent clears both flags.
    /// </summary>
    public void gameStartedEvent()
    {
        this.model.inGame = false;
        this.model.playingScenario = true;
        if(this.scenarioCtrl != null)
        {
            this.scenarioCtrl.gameStartedEvent();
        }
    }

    public void gameSceneLoadedEvent()
    {
        this.model.inGame = true;
        if(this.scenarioCtrl != null)
        {
            this.scenarioCtrl.gameSceneLoadedEvent();
        }
    }

    public void gameEndedEvent()
    {
        this.model.inGame = false;
        this.model.playingScenario = false;
        if(this.scenarioCtrl != null)
        {
            this.scenarioCtrl.gameEndedEvent();
        }
    }

    /// <summary>
    /// Sets inGame back to true, undoing showInGameOptions, and resumes the map.
    /// </summary>
    public void gameResumedEvent()
    {
        this.model.inGame = true;
        GSM.map.onGameResumed();
    }

    public void onChangeLocalization(SystemLanguage locale)
    {
        // Both the scenario data and the profile receive the new locale.
        this.scenarioCtrl.onChangeLocalization(locale);
        this.UserProfile.onChangeLocalization(locale);
    }
    
    public void showAlert()
    {
        if(this.sceneLoader == null)
            return;
        this.sceneLoader.pushScene(SharedData.sceneNameGUIMsBoxScene, true, false);
    }
    
    public bool videosTutoAvailable = false;
    
    /// <summary>
    /// Requires a current scenario. A non-empty scenario music folder is used alone unless
    /// localMusicAddedToDefault is set; with that flag, the scenario tracks come first and the
    /// engine playlist follows. For example, 2 scenario tracks plus 5 engine tracks gives 7 tracks.
    /// A missing folder yields the engine playlist, and if the engine list is empty the scenario
    /// list is returned, which may be null.
    /// </summary>
    public List<string> getMusicPlaylist()
    {
        string scenarioPlaylistPath = PathGameData.PathToScenarioMusicPlaylist(this.scenarioCtrl.Current);
        List<string> music = null;
        if(SystemUtil.dirExists(scenarioPlaylistPath) && !SystemUtil.dirIsEmpty(scenarioPlaylistPath))
        {
            music = SoundManager.getMusicFilesFromDir(scenarioPlaylistPath);
            if(!ListUtil.isNullOrEmpty(music) && !this.scenarioCtrl.Current.localMusicAddedToDefault)
            {
                return music;
            }
        }
        if(PathGameData.EngineMusicPlaylist.Length > 0)
        {
            List<string> defaultplaylist = new List<string>(PathGameData.EngineMusicPlaylist);
            if(this.scenarioCtrl.Current.localMusicAddedToDefault && music != null)
            {
                music.AddRange(defaultplaylist);
                return music;
            }
            else
            {
                return defaultplaylist;
            }
        }
        return music;
    }

    /// <summary>
    /// Names the save after the scenario, match and current player. Unless it is an end-game save,
    /// the turn is added, for example S_M_P_Turn4_Start for scenario S, match M, player P at turn
    /// 4. The profile's last-save fields point at it, and the save is forced.
    /// </summary>
    public void sendPBEMSave(bool endGame)
    {
        string SAVE_NAME;
        if(endGame)
        {
            SAVE_NAME = string.Format("{0}_{1}_{2}_EndGame", this.scenarioCtrl.Current.name, this.scenarioCtrl.Current.match.name, this.scenarioCtrl.Players.current.DisplayName);
        }
        else
        {
            SAVE_NAME = string.Format("{0}_{1}_{2}_Turn{3}_Start", this.scenarioCtrl.Current.name, this.scenarioCtrl.Current.match.name, this.scenarioCtrl.Players.current.DisplayName, this.scenarioCtrl.Current.currentTurn);
        }
        string path = PathGameData.PathToSaveDir(SAVE_NAME, this.scenarioCtrl.Current.match);

        this.UserProfile.lastSave = SAVE_NAME;
        this.UserProfile.lastMatchType = this.scenarioCtrl.Current.match.type;
        this.UserProfile.lastMatchName = this.scenarioCtrl.Current.match.name;
        this.UserProfile.lastMatchId = this.scenarioCtrl.Current.match.id;

        MonoSingleton<GlobalManager>.Instance.save(path, true);
        this.pathToPBEMZipToSend = path + SharedData.zipFileExtension;
        // Either the files are emailed through the user's mail client, with sendingSaveFailed
        // recording whether that threw, or the folder is zipped beside itself and, on success, the
        // manual-send alert flag is set.
        if(this.UserProfile.sendPBEMSavesWithUserClient)
        {
            try
            {
                MonoSingleton<NetworkManager>.Instance.emailFiles(this.scenarioCtrl.Players.current.matchIdentifier, SAVE_NAME, "", path, "", true);
                this.sendingSaveFailed = false;
            }
            catch(Exception)
            {
                this.sendingSaveFailed = true;
            }
        }
        else
        {
            if(ZipUtils.CompressDirectory(path + SharedData.zipFileExtension, path, null))
            {
                this.displayManualPBEMZipSendAlert = true;
            }
        }
    }
    

    /// <summary>
    /// Only for email matches: each player's non-empty match identifier that is not the user's own
    /// email and not already known is added once as a PBEM opponent with an empty name.
    /// </summary>
    private void updateKnownEmailOpponents()
    {
        if(this.scenarioCtrl?.Players == null || this.scenarioCtrl.Current.match.type != MatchType.Email)
        {
            return;
        }

        int playerCount = this.scenarioCtrl.Players.count;
        for(int i = 0; i < playerCount; i++)
        {
            Player opponent = this.scenarioCtrl.Players[i];
            if(opponent != null)
            {
                string opponentEmail = opponent.matchIdentifier;
                if(!TextUtil.isNullOrEmpty(opponentEmail) && this.UserProfile.userEmail != opponentEmail && !this.UserProfile.hasPBEMOpponentWithEmail(opponentEmail))
                {
                    this.UserProfile.addPBEMOpponent(opponentEmail, "");
                }
            }
        }
    }

    public void CheckGameState(bool checkOnly)
    {
        MapRules.FixAllStacks(checkOnly);        
    }

    /// <summary>
    /// Runs as a coroutine so the current scene can be popped first.
    /// </summary>
    public void emailSave(string userName, string userEmail, string description)
    {
        this.StartCoroutine(this.emailSaveCoroutine(userName, userEmail, description));
    }

    /// <summary>
    /// Waits for the pop to finish plus one more frame, then stops if saveToSend is null. The body
    /// lists the device, OS, build, scenario, user (with "unknown" for blanks) and save, followed
    /// by the description. saveToSend is cleared after sending, so a repeat call sends nothing.
    /// </summary>
    private System.Collections.IEnumerator emailSaveCoroutine(string userName, string userEmail, string description)
    {
        AsyncOperation op = MonoSingleton<GlobalManager>.Instance.sceneLoader.popScene();
        while(!op.isDone)
        {
            yield return null;
        }
        yield return null;
        if (this.saveToSend == null)
        {
            yield break;
        }
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("Device: {0} - OS: {1}\n", SystemInfo.deviceModel, SystemInfo.operatingSystem);
        sb.AppendFormat("Game version: {0}\n", BuildInfo.dateVers);
        sb.AppendFormat("Scenario: {0} ({1})\n", this.saveToSend.name, this.saveToSend.versionNumber);
        sb.AppendFormat("User: {0} (email: {1})\n", TextUtil.isNullOrEmpty(userName) ? "unknown" : userName, TextUtil.isNullOrEmpty(userEmail) ? "unknown" : userEmail);
        sb.AppendFormat("Save: {0} ({1})\n", this.saveToSendName, this.saveToSend.lastDatePlayed);
        sb.AppendLine();
        if(description != null)
        {
            sb.Append(description);
        }

        MonoSingleton<NetworkManager>.Instance.emailFiles("betatest.saves@feedback.example", saveToSend.name, sb.ToString(), this.saveToSend.savePath, userName + "_", true);
        this.saveToSend = null;
    }

    private void OnApplicationFocus(bool focus)
    {
        // On mobile, losing focus while a scenario is played autosaves only the current phase,
        // skipping the previous-phase and turn-start copies; skipNextAutoSave still applies.
        if(SystemUtil.isOnMobileDevice && !focus && this.model.playingScenario)
        {
            Debugger.Log("Application goes to background while a scenario is played : autosaving.");
            this.autoSave(true);
        }
    }

    /// <summary>
    /// Releases every event subscriber and both callback tables before the base singleton teardown.
    /// </summary>
    private void OnDestroy()
    {
        this.onStoreOpenEvent = null;
        this.onStoreClosedEvent = null;
        this.onPhaseSceneClosedEvent = null;
        this.onPhaseSceneLoadedEvent = null;
        this.sceneClosedDelegates = null;
        this.sceneLoadedDelegates = null;
        base.OnDestroy();
    }
}
