/*
 * Holds the scenario being played and its fourteen model controllers, and drives them through
 * loading, saving and turn progress. Loading runs in stages: loadNewScenario picks a scenario
 * directory as Current, loadNewPlayersSides and loadNewGame read the controllers in the dependency
 * order of the controllers array, loadSavedGame may lay a save over that, and initControllers
 * finalizes and initializes everything once. Saving writes Current plus each controller's
 * dictionary to the file fileFor picks, merging controllers that share a file. OnPhaseChanged
 * compares the remembered turn, player and phase with the new ones to hand over players, advance
 * turns and raise the change events. It also lists the scenarios found on disk and the
 * play-by-email matches, importing received save zips first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Owns the scenario being played (Current) and every model controller of the game; loads scenarios and saves,
/// keeps the list of available scenarios and of play-by-email matches, and knows the players' turn order.
/// </summary>
public class ScenarioController
{
    #region Controllers
    /// <summary>
    /// Settable from outside; most members below fall back to a neutral value (0, the default die,
    /// empty list, false) while it is null.
    /// </summary>
    public ScenarioModel Current { get; set; }
    public PlayerController Players { get; private set; }
    public NationSideController NationSides { get; private set; }
    public RegionController Regions { get; private set; }
    public RegionConnectionController RegionsConnections { get; private set; }
    public StructureController Structures { get; private set; }
    public UnitController Units { get; private set; }
    public UnitSetsController UnitSets { get; private set; }
    public CardController Cards { get; private set; }
    public ScenarioEventController Events { get; private set; }
    public PhaseController Phases { get; private set; }
    public TerrainController Terrains { get; private set; }
    public ConnectionTypeController ConnectionTypes { get; private set; }
    public TheaterController Theaters { get; private set; }
    public AIRolesController AIRoles { get; private set; }

    public int CurrentTurn { get { return this.Current != null ? this.Current.currentTurn : 0; } }
    /// <summary>
    /// DiceScale compares faces counted from zero: a scenario maximum of 11 against a default of 5
    /// gives (11 + 1) / (5 + 1) = 2, and with no Current the ratio is exactly 1.
    /// </summary>
    public int DiceMaxValue { get { return this.Current != null ? this.Current.diceMaxValue : SharedData.defaultDiceMaxValue; } }
    /// <summary>Ratio of the scenario's die to the default die the rules' thresholds are written for.</summary>
    public float DiceScale { get { return (this.DiceMaxValue + 1f) / (SharedData.defaultDiceMaxValue + 1f); } }

    /// <summary>
    /// clear() sets these events to null, so listeners must subscribe again after every new game or
    /// load.
    /// </summary>
    public event CommonDelegates.VoidDelegate OnCurrentPhaseChangedEvent;
    public event CommonDelegates.VoidDelegate OnTurnChangedEvent;
    public event CommonDelegates.VoidDelegate OnPlayerChangedEvent;

    /// <summary>
    /// Snapshot of the game's position taken by initControllers and refreshed by OnPhaseChanged;
    /// each change event fires only when the new value differs from its snapshot.
    /// </summary>
    private bool pFromSave = false;
    private int pLastTurn = -1;
    private Player pLastPlayer = null;
    /// <summary>
    /// Count of loosing conditions at the start of the turn, the baseline for
    /// HasNewLoosingConditions.
    /// </summary>
    private int pLoosingConditionsAtTurnStart = 0;
    private GamePhaseType pLastPhase = GamePhaseType.None;

    /// <summary>
    /// Each controller is created once here; clear() only resets them, so references taken from
    /// these properties stay the same objects for the controller's whole life.
    /// </summary>
    public ScenarioController()
    {
        this.Players = new PlayerController();
        this.NationSides = new NationSideController();
        this.Regions = new RegionController();
        this.RegionsConnections = new RegionConnectionController();
        this.Structures = new StructureController();
        this.Units = new UnitController();
        this.UnitSets = new UnitSetsController();
        this.Cards = new CardController();
        this.Events = new ScenarioEventController();
        this.Phases = new PhaseController();
        this.Terrains = new TerrainController();
        this.ConnectionTypes = new ConnectionTypeController();
        this.Theaters = new TheaterController();
        this.AIRoles = new AIRolesController();
    }

    /// <summary>Every controller, in loading order: a controller only refers to those before it.</summary>
    private CoreController[] controllers
    {
        get
        {
            // A new array on each access; its order is the order of loading, id resolution,
            // finalizing, initializing and saving alike.
            return new CoreController[] { this.Terrains, this.ConnectionTypes, this.NationSides, this.Players, this.Regions, this.RegionsConnections,
                this.Theaters, this.Structures, this.UnitSets, this.Units, this.AIRoles, this.Cards, this.Events, this.Phases };
        }
    }

    /// <summary>The file of a scenario or save directory each controller is read from and written to.</summary>
    private string fileFor(CoreController c)
    {
        if (c == this.Terrains) return PathGameData.TerrainsDataFileName;
        if (c == this.ConnectionTypes) return PathGameData.ConnectionTypesDataFileName;
        if (c == this.NationSides) return PathGameData.NationsDataFileName;
        if (c == this.Players) return PathGameData.PlayersDataFileName;
        // Regions and connections share one file: save merges both dictionaries into it, and
        // loadController accepts a regions file without connections.
        if (c == this.Regions || c == this.RegionsConnections) return PathGameData.RegionsDataFilename;
        if (c == this.Theaters) return PathGameData.TheatersDataFileName;
        if (c == this.Structures) return PathGameData.StructuresDataFilename;
        if (c == this.UnitSets) return PathGameData.UnitSetsDataFileName;
        if (c == this.Units) return PathGameData.UnitsDataFileName;
        if (c == this.AIRoles) return PathGameData.AIRolesDataFileName;
        if (c == this.Cards) return PathGameData.CardsDataFileName;
        if (c == this.Events) return PathGameData.EventsDataFileName;
        // Phases, and any controller not matched above, map to the phases file.
        return PathGameData.PhasesDataFileName;
    }
    #endregion

    #region Scenario list
    private List<ScenarioModel> pAvailableScenarios = new List<ScenarioModel>();
    private List<string> pInvalidScenarios = new List<string>();

    public List<ScenarioModel> AvailableScenarios { get { return this.pAvailableScenarios; } }
    public List<string> InvalidScenarios { get { return this.pInvalidScenarios; } }
    public int CountScenarios { get { return this.pAvailableScenarios.Count; } }
    public string PreviousScenarioName { get; set; }

    /// <summary>The available scenario with the given name, null if none.</summary>
    public ScenarioModel this[string name]
    {
        get
        {
            // Exact, case-sensitive match by linear search; addScenarioFromDir keeps names unique
            // in the list, so at most one scenario matches.
            if (TextUtil.isNullOrEmpty(name))
                return null;
            for (int i = 0; i < this.pAvailableScenarios.Count; i++)
            {
                if (this.pAvailableScenarios[i].name == name)
                    return this.pAvailableScenarios[i];
            }
            return null;
        }
    }

    /// <summary>
    /// Scans the scenario directories: each directory holds a scenario.json, or a Scenarios directory of sub-scenarios sharing
    /// the package's graphics. A scenario whose licence hash does not check out is listed in InvalidScenarios.
    /// </summary>
    public void updateAvailableScenarios()
    {
        // Both lists are rebuilt from scratch, so a scenario deleted from disk drops out of them.
        this.pAvailableScenarios.Clear();
        this.pInvalidScenarios.Clear();
        DirectoryInfo[] dirs = PathGameData.ScenarioDirs();
        if (dirs == null)
            return;
        for (int i = 0; i < dirs.Length; i++)
        {
            // The package directory itself is tried first, then each sub-scenario of its Scenarios
            // directory, with the package passed along as the place to look for a shared hash
            // file.
            this.addScenarioFromDir(dirs[i].FullName, dirs[i].FullName);
            DirectoryInfo[] subDirs = SystemUtil.getAllDirNameFromPath(SystemUtil.combinePath(dirs[i].FullName, PathGameData.GameScenariosDir));
            for (int j = 0; subDirs != null && j < subDirs.Length; j++)
            {
                this.addScenarioFromDir(subDirs[j].FullName, dirs[i].FullName);
            }
        }
        // Localization is loaded only after the scan, once the list is complete.
        this.loadScenariosLocalization();
    }

    private void addScenarioFromDir(string dir, string packageDir)
    {
        ScenarioModel scenario;
        if (!ScenarioController.loadScenarioFile(SystemUtil.combinePath(dir, PathGameData.ScenarioDataFileName), false, out scenario))
            return;
        // A name already available keeps its first directory; later directories of that name are
        // skipped without being listed invalid. Only the available list is checked, so a name
        // refused once can still be accepted from a later directory.
        if (this[scenario.name] != null)
            return;
        // The scenario's own hash file wins; the package's is the fallback for sub-scenarios
        // without one.
        string hashFile = SystemUtil.combinePath(dir, PathGameData.ScenarioHashFilename);
        if (!SystemUtil.fileExists(hashFile))
            hashFile = SystemUtil.combinePath(packageDir, PathGameData.ScenarioHashFilename);
        if (ScenarioController.hasValidHash(hashFile, scenario.name))
        {
            this.pAvailableScenarios.Add(scenario);
        }
        else
        {
            this.pInvalidScenarios.Add(scenario.name);
        }
    }

    /// <summary>The licence check: the scenario's hash file must match this user's key.</summary>
    private static bool hasValidHash(string hashFile, string scenarioName)
    {
        // A missing hash file, or any exception while reading or checking it, counts as invalid;
        // the exception is logged, not rethrown.
        if (!SystemUtil.fileExists(hashFile))
            return false;
        try
        {
            return new ScenarioHashcode(hashFile, scenarioName).isValid();
        }
        catch (Exception e)
        {
            Debug.LogWarning("Cannot check scenario hash " + hashFile + ": " + e.Message);
            return false;
        }
    }

    public string getLocalizedScenarioName(ScenarioModel scenario)
    {
        if (scenario == null)
            return string.Empty;
        // The long name is preferred when not empty, and either one goes through L.str as a
        // localization key.
        return L.str(TextUtil.isNullOrEmpty(scenario.longName) ? scenario.name : scenario.longName);
    }
    #endregion

    #region Localization
    /// <summary>Loads the current scenario's localization file, its keys taking precedence.</summary>
    public void updateLocalization()
    {
        if (this.Current == null)
            return;
        // The file lives with Current's data; a scenario without one simply keeps the localization
        // already loaded.
        string path = this.Current.pathToLocalization();
        if (SystemUtil.fileExists(path))
            L.loadScenarioLocalization(path);
    }

    private void loadScenariosLocalization()
    {
        for (int i = 0; i < this.pAvailableScenarios.Count; i++)
        {
            string path = this.pAvailableScenarios[i].pathToLocalization();
            if (SystemUtil.fileExists(path))
                L.loadScenarioLocalization(path);
        }
        // Current's file is loaded after every listed scenario's file.
        this.updateLocalization();
    }

    public void onChangeLocalization(SystemLanguage locale)
    {
        // The new locale is not read here; reloading the scenario files is what refreshes the
        // texts.
        this.loadScenariosLocalization();
    }
    #endregion

    #region Loading
    /// <summary>Reads a scenario.json (of a scenario directory, or of a save when fromSave) into a new model.</summary>
    public static bool loadScenarioFile(string path, bool fromSave, out ScenarioModel scenario)
    {
        // The out model is always assigned, even on failure, so callers must test the return value
        // rather than the model.
        scenario = new ScenarioModel(string.Empty);
        Dictionary<string, object> data = ScenarioController.loadFile(path);
        if (data == null)
            return false;
        Dictionary<string, object> root = data;
        // A file may wrap the scenario under a "scenario" key; a root-level eraYears is copied
        // into the wrapped data when it has none of its own. A "scenario" value that is not a
        // dictionary fails the read.
        if (data.ContainsKey("scenario"))
        {
            data = data["scenario"] as Dictionary<string, object>;
            if (data == null)
                return false;
            if (root.ContainsKey("eraYears") && !data.ContainsKey("eraYears"))
                data["eraYears"] = root["eraYears"];
        }
        if (!scenario.fromDictionary(data, fromSave))
            return false;
        // The directory holding the file is recorded as savePath for a save or as baseDirPath for
        // a scenario; the other path is left unset.
        string dir = Path.GetDirectoryName(Path.GetFullPath(path));
        if (fromSave)
            scenario.savePath = dir;
        else
            scenario.baseDirPath = dir;
        return true;
    }

    private static Dictionary<string, object> loadFile(string path)
    {
        // An empty path or a missing file gives null without a log; a parse exception is logged
        // and also gives null, so callers handle a single failure value.
        if (TextUtil.isNullOrEmpty(path) || !SystemUtil.fileExists(path))
            return null;
        try
        {
            return ParserUtil.Load(path);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Cannot read " + path + ": " + e.Message);
            return null;
        }
    }

    /// <summary>Reads a controller's file of the given directory; a missing file reads as nothing, a broken one fails.</summary>
    private bool loadController(CoreController c, string dir, bool fromSave, bool required)
    {
        // Required: a missing file logs a warning and fails. Optional: a missing file succeeds
        // with nothing read. A file that exists but cannot be parsed fails either way.
        string path = SystemUtil.combinePath(dir, this.fileFor(c));
        if (!SystemUtil.fileExists(path))
        {
            if (required)
                Debug.LogWarning("Missing scenario file " + path);
            return !required;
        }
        Dictionary<string, object> data = ScenarioController.loadFile(path);
        if (data == null)
            return false;
        // RegionsConnections read the regions file too; when it has no "connections" key a failed
        // read is accepted, so a map without connections still loads.
        return c.fromDictionary(data, fromSave) || (c == this.RegionsConnections && !data.ContainsKey("connections"));
    }

    /// <summary>Starts over with the scenario of the given directory as Current.</summary>
    public bool loadNewScenario(string scenarioDirPath)
    {
        // The previous game is cleared first, so a failed load leaves no scenario current and no
        // listeners attached.
        this.clear();
        ScenarioModel scenario;
        if (TextUtil.isNullOrEmpty(scenarioDirPath)
            || !ScenarioController.loadScenarioFile(SystemUtil.combinePath(scenarioDirPath, PathGameData.ScenarioDataFileName), false, out scenario))
        {
            return false;
        }
        this.Current = scenario;
        return true;
    }

    /// <summary>Loads the sides and players of Current (scenario files, else the game's default ones).</summary>
    public bool loadNewPlayersSides(bool reset)
    {
        if (this.Current == null)
            return false;
        if (reset)
        {
            // Without reset, the files are read into the controllers as they already stand.
            this.NationSides.reset();
            this.Players.reset();
        }
        string dir = this.Current.baseDirPath;
        // &= does not short-circuit, so players are still read when the sides fail, and the result
        // is false if either failed.
        bool result = this.loadFromScenarioOrDefault(this.NationSides, dir, PathGameData.GameDefaultNationsDataFile);
        result &= this.loadFromScenarioOrDefault(this.Players, dir, PathGameData.GameDefaultPlayersDataFile);
        // Run after both reads so players can resolve the ids of the sides just loaded.
        this.Players.updateIdModels(this, false);
        return result;
    }

    private bool loadFromScenarioOrDefault(CoreController c, string dir, string defaultFile)
    {
        // The scenario's own file is required once present; only when it is absent is the
        // game-wide default file read instead.
        if (SystemUtil.fileExists(SystemUtil.combinePath(dir, this.fileFor(c))))
            return this.loadController(c, dir, false, true);
        return c.fromDictionary(ScenarioController.loadFile(defaultFile), false);
    }

    /// <summary>Loads Current's scenario afresh, every controller from its files; the players stay as chosen in the menu.</summary>
    public bool loadNewGame()
    {
        if (this.Current == null)
            return false;
        // Current is replaced by a fresh copy read from disk before the players are reloaded
        // around it.
        this.refreshCurrentFromList();
        if (!this.reloadPlayersSides())
            return false;

        string dir = this.Current.baseDirPath;
        bool result = true;
        CoreController[] all = this.controllers;
        for (int i = 0; i < all.Length; i++)
        {
            CoreController c = all[i];
            // Sides and players were already reloaded by reloadPlayersSides, with the menu choices
            // kept.
            if (c == this.Players || c == this.NationSides)
                continue;
            c.reset();
            // The AI roles file is optional: a missing one reads as an empty dictionary, and the
            // CSV data is loaded on top in either case.
            if (c == this.AIRoles)
            {
                Dictionary<string, object> roles = ScenarioController.loadFile(SystemUtil.combinePath(dir, this.fileFor(c)));
                result &= this.AIRoles.fromDictionary(roles ?? new Dictionary<string, object>(), false);
                this.AIRoles.loadFromCSVFile();
                continue;
            }
            // Only regions and units must exist; for example a scenario without a cards file loads
            // with Cards left empty.
            result &= this.loadController(c, dir, false, c == this.Regions || c == this.Units);
        }
        // On failure the ids are not resolved and the controllers stay partly loaded; the caller
        // must not start the game.
        if (!result)
            return false;
        // Off-board regions are found from the board area before id resolution runs.
        this.Regions.FindOffBoardRegions(this.Current.boardArea);
        this.updateIdModels(false);
        this.pFromSave = false;
        return true;
    }

    /// <summary>A new game (or a restart) plays a fresh copy of the scenario, not the list's own model, keeping the chosen match.</summary>
    private void refreshCurrentFromList()
    {
        ScenarioModel fresh;
        if (ScenarioController.loadScenarioFile(SystemUtil.combinePath(this.Current.baseDirPath, PathGameData.ScenarioDataFileName), false, out fresh))
        {
            // Only the match type and name survive from the list's model; everything else comes
            // from disk. If the re-read fails, Current is left as it was.
            fresh.match.type = this.Current.match.type;
            fresh.match.name = this.Current.match.name;
            this.Current = fresh;
        }
    }

    /// <summary>Sides and players afresh from the scenario, each player kept as chosen in the menu (human, computer or by e-mail).</summary>
    private bool reloadPlayersSides()
    {
        // Seats are keyed by player id, so a player keeps its menu choice only when the scenario
        // file still gives it the same id; other players take the file's values.
        Dictionary<Guid, KeyValuePair<PlayerType, string>> seats = new Dictionary<Guid, KeyValuePair<PlayerType, string>>();
        for (int i = 0; i < this.Players.count; i++)
            seats[this.Players[i].id] = new KeyValuePair<PlayerType, string>(this.Players[i].playerType, this.Players[i].matchIdentifier);
        if (!this.loadNewPlayersSides(true))
            return false;
        KeyValuePair<PlayerType, string> seat;
        for (int i = 0; i < this.Players.count; i++)
        {
            if (!seats.TryGetValue(this.Players[i].id, out seat))
                continue;
            this.Players[i].playerType = seat.Key;
            this.Players[i].matchIdentifier = seat.Value;
        }
        return true;
    }

    /// <summary>Applies a save over the scenario loaded by loadNewScenario/loadNewGame.</summary>
    public bool loadSavedGame(string savePath)
    {
        // A save needs Current already loaded; its data is applied over that scenario rather than
        // building one from nothing.
        if (this.Current == null || !SystemUtil.dirExists(savePath))
            return false;
        Dictionary<string, object> data = ScenarioController.loadFile(SystemUtil.combinePath(savePath, PathGameData.ScenarioDataFileName));
        if (data == null)
            return false;
        if (data.ContainsKey("scenario"))
            data = data["scenario"] as Dictionary<string, object>;
        if (!this.Current.fromDictionary(data, true))
            return false;
        this.Current.savePath = savePath;

        bool result = true;
        CoreController[] all = this.controllers;
        for (int i = 0; i < all.Length; i++)
        {
            // Only players and phases must be in a save; the others are optional because save()
            // writes no file for a controller with an empty dictionary.
            result &= this.loadController(all[i], savePath, true, all[i] == this.Players || all[i] == this.Phases);
        }
        // Statistics are read from the save whatever the controllers' result.
        MonoSingleton<StatisticManager>.Instance.loadFromFile(SystemUtil.combinePath(savePath, PathGameData.StatisticsDataFileName));
        this.updateIdModels(true);
        // Marks the game as loaded from a save, so initCurrentPlayer keeps the saved current
        // player.
        this.pFromSave = true;
        return result;
    }

    /// <summary>
    /// Runs once every file is read, so each controller can resolve ids to models held by any
    /// other; Current resolves its own ids last.
    /// </summary>
    private void updateIdModels(bool fromSave)
    {
        CoreController[] all = this.controllers;
        for (int i = 0; i < all.Length; i++)
        {
            all[i].updateIdModels(this, fromSave);
        }
        this.Current.updateIdModels(this);
    }

    /// <summary>Last step of loading, once per game: finalize every controller, then let them hook to the game's events.</summary>
    public void initControllers()
    {
        // Two full passes: every controller is finalized before any is initialized, so init may
        // rely on all of them being finalized.
        CoreController[] all = this.controllers;
        for (int i = 0; i < all.Length; i++)
        {
            all[i].finalizeLoading(this);
        }
        for (int i = 0; i < all.Length; i++)
        {
            all[i].init(this);
        }
        // The current player is chosen before the snapshot, so the first OnPhaseChanged compares
        // against the game's starting position.
        this.initCurrentPlayer();
        this.pLastTurn = this.CurrentTurn;
        this.pLastPlayer = this.Players.current;
        this.pLoosingConditionsAtTurnStart = this.loosingConditionsCount;
        this.pLastPhase = this.Phases.current != null ? this.Phases.current.type : GamePhaseType.None;
    }

    /// <summary>A new game starts with the side that plays first; a saved game keeps its current player.</summary>
    public void initCurrentPlayer()
    {
        // Only a saved game with a current player keeps it; a new game, or a save without one,
        // picks the first side's player.
        if (this.pFromSave && this.Players.current != null)
            return;
        Player first = null;
        if (this.Current != null)
        {
            // The player of the scenario's first playing side; when none is found, the first
            // player of the list.
            first = this.Players.with(this.NationSides[this.Current.firstPlayingSide()]);
        }
        this.Players.current = first ?? this.Players.first;
    }

    /// <summary>Forgets the game: controllers emptied, listeners of the game's events dropped.</summary>
    public void clear()
    {
        // Controllers are reset in place, not recreated, so the objects returned by the properties
        // remain the same.
        CoreController[] all = this.controllers;
        for (int i = 0; i < all.Length; i++)
        {
            all[i].reset();
        }
        this.Current = null;
        this.OnCurrentPhaseChangedEvent = null;
        this.OnTurnChangedEvent = null;
        this.OnPlayerChangedEvent = null;
        this.pFromSave = false;
        this.pLastTurn = -1;
        this.pLastPlayer = null;
        this.pLoosingConditionsAtTurnStart = 0;
        this.pLastPhase = GamePhaseType.None;
    }
    #endregion

    #region Saving
    /// <summary>Writes Current and every controller holding state into the save directory.</summary>
    public void save(string path, bool force)
    {
        if (this.Current == null || TextUtil.isNullOrEmpty(path))
            return;
        // An existing directory is refused unless force; with force the files are written over the
        // existing ones.
        if (SystemUtil.dirExists(path) && !force)
            throw new FileExistsException();
        Directory.CreateDirectory(path);
        this.Current.lastDatePlayed = DateTime.Now;
        this.Current.savePath = path;

        // File name to merged contents: controllers mapped to one file, such as regions and
        // connections, share a dictionary, and a key written by a later controller replaces an
        // earlier one.
        Dictionary<string, Dictionary<string, object>> files = new Dictionary<string, Dictionary<string, object>>();
        files[PathGameData.ScenarioDataFileName] = this.Current.toDictionary();
        CoreController[] all = this.controllers;
        for (int i = 0; i < all.Length; i++)
        {
            Dictionary<string, object> dict = all[i].toDictionary();
            // Controllers with nothing to save get no file, which loadSavedGame tolerates for all
            // but players and phases.
            if (dict == null || dict.Count == 0)
                continue;
            string file = this.fileFor(all[i]);
            if (!files.ContainsKey(file))
                files[file] = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in dict)
                files[file][pair.Key] = pair.Value;
        }
        foreach (KeyValuePair<string, Dictionary<string, object>> file in files)
        {
            // The first failed write throws; files already written stay on disk and the statistics
            // are not written.
            if (!DatabaseManager.save(file.Value, SystemUtil.combinePath(path, file.Key), true))
                throw new IOException("Could not write " + file.Key + " in " + path);
        }
        MonoSingleton<StatisticManager>.Instance.saveToFile(SystemUtil.combinePath(path, PathGameData.StatisticsDataFileName));
    }
    #endregion

    #region Game events
    public void gameStartedEvent()
    {
        this.Players.gameStartedEvent();
    }

    public void gameSceneLoadedEvent()
    {
        this.Players.gameSceneLoadedEvent();
    }

    public void gameEndedEvent()
    {
        this.Players.gameEndedEvent();
    }

    /// <summary>
    /// Called once the next phase is current. Coming back to the turn's first phase hands over to the next player, and
    /// to the next turn after the last player; then tells the listeners what changed.
    /// </summary>
    public void OnPhaseChanged()
    {
        // Hand-over happens only on entering BeginTurn from another phase, so repeated calls while
        // BeginTurn stays current do not advance twice.
        if (this.Phases.currentPhaseType == GamePhaseType.BeginTurn && this.pLastPhase != GamePhaseType.BeginTurn)
        {
            Player next = this.nextPlayer(true);
            if (next != null)
            {
                // A next player not later in play order means the order wrapped: with players at
                // orders 0, 1 and 2, passing from 2 to 0 starts a new turn before the player
                // changes.
                if (this.playOrderOf(next) <= this.playOrderOf(this.Players.current))
                    this.Current.nextTurn();
                this.Players.current = next;
            }
        }
        this.pLastPhase = this.Phases.currentPhaseType;
        // A new turn also moves the loosing-conditions baseline to the current count.
        if (this.CurrentTurn != this.pLastTurn)
        {
            this.pLastTurn = this.CurrentTurn;
            this.pLoosingConditionsAtTurnStart = this.loosingConditionsCount;
            this.OnTurnChangedEvent?.Invoke();
        }
        if (this.Players.current != this.pLastPlayer)
        {
            this.pLastPlayer = this.Players.current;
            this.OnPlayerChangedEvent?.Invoke();
        }
        // The phase event always fires, after any turn and player events.
        this.OnCurrentPhaseChangedEvent?.Invoke();
    }

    private int loosingConditionsCount
    {
        get { return (this.Current == null || this.Current.loosingConditions == null) ? 0 : this.Current.loosingConditions.Count; }
    }

    /// <summary>Some side has met a loosing condition during this turn.</summary>
    public bool HasNewLoosingConditions
    {
        // True once more loosing conditions exist than at the turn's start, as captured by
        // initControllers or the last turn change.
        get { return this.loosingConditionsCount > this.pLoosingConditionsAtTurnStart; }
    }
    #endregion

    #region Turn order
    private int playOrderOf(Player p)
    {
        if (p == null)
            return -1;
        // A side missing from the scenario's order (a negative result) falls back to the player's
        // index in the list.
        int order = this.usesSideOrder ? this.Current.playOrder(p.nationSide) : -1;
        return order >= 0 ? order : this.Players.indexOf(p);
    }

    /// <summary>The scenario's side order gives the turn order when it names every player's side; else the players' list does.</summary>
    private bool usesSideOrder
    {
        // Only the counts are compared: the side order must have exactly one entry per player.
        get { return this.Current != null && this.Current.sideOrder != null && this.Current.sideOrder.Count == this.Players.count; }
    }

    private Player playerAtOrder(int order)
    {
        if (this.usesSideOrder)
        {
            Player p = this.Players.with(this.NationSides[this.Current.sideInPlayOrder(order)]);
            if (p != null)
                return p;
        }
        // Used when there is no side order, or no player holds the side at that order.
        return this.Players[order];
    }

    private static bool isActive(Player p)
    {
        return p != null && !p.eliminated && p.playerType != PlayerType.Disabled;
    }

    private Player stepPlayer(Player from, int step, bool activeOnly)
    {
        int count = this.Players.count;
        if (count == 0 || from == null)
            return null;
        int order = this.playOrderOf(from);
        for (int i = 1; i <= count; i++)
        {
            // The double modulo keeps the index in range when stepping backwards: 3 players, order
            // 0, step -1 gives ((-1 % 3) + 3) % 3 = 2. With i equal to count the walk returns to
            // the starting player itself.
            Player p = this.playerAtOrder(((order + step * i) % count + count) % count);
            if (!activeOnly || ScenarioController.isActive(p))
                return p;
        }
        // Null only when no player in the whole cycle is active.
        return null;
    }

    /// <summary>The player playing after the given one (wrapping around); activeOnly skips eliminated and disabled players.</summary>
    public Player nextPlayer(Player from, bool activeOnly)
    {
        return this.stepPlayer(from, 1, activeOnly);
    }

    public Player nextPlayer(bool activeOnly)
    {
        return this.nextPlayer(this.Players.current, activeOnly);
    }

    public Player previousPlayer(bool activeOnly)
    {
        return this.stepPlayer(this.Players.current, -1, activeOnly);
    }

    /// <summary>The current player is the last to play this turn.</summary>
    public bool currentPlayerIsLast()
    {
        Player next = this.nextPlayer(true);
        // The current player is last when no active player follows, or when the next one wraps to
        // an earlier or equal order; a lone active player is its own next, so it is always last.
        return next == null || this.playOrderOf(next) <= this.playOrderOf(this.Players.current);
    }

    public bool playsBefore(Player a, Player b)
    {
        // Players at equal order do not play before one another.
        return a != null && b != null && this.playOrderOf(a) < this.playOrderOf(b);
    }
    #endregion

    #region Players' seats
    /// <summary>
    /// Null without a user profile.
    /// </summary>
    private string localEmail { get { return GM.userProfile != null ? GM.userProfile.userEmail : null; } }

    /// <summary>A human playing by e-mail on another computer.</summary>
    public bool isEmailHuman(Player p)
    {
        // A human whose match identifier differs from this computer's e-mail; without a profile,
        // any human with a non-null identifier counts.
        return p != null && p.isHuman && p.matchIdentifier != this.localEmail;
    }

    public bool isLocalHuman(Player p)
    {
        return p != null && p.isHuman && !this.isEmailHuman(p);
    }

    /// <summary>In a play-by-email match, a player whose turns are played on another computer.</summary>
    public bool isEmailPlayer(Player p)
    {
        return this.Current != null && this.Current.match.type == MatchType.Email && this.isEmailHuman(p);
    }

    /// <summary>A player whose turns are played on this computer.</summary>
    public bool isLocalPlayer(Player p)
    {
        // Outside play-by-email every player is local, computer players included; in an e-mail
        // match only players whose identifier equals this computer's e-mail are.
        return p != null && (this.Current == null || this.Current.match.type != MatchType.Email || p.matchIdentifier == this.localEmail);
    }

    /// <summary>
    /// The player looking at the screen: the current player if a local human, else the last local human to have played.
    /// Without a local human: the current player, or null when humanOnly.
    /// </summary>
    public Player currentGameWatcher(bool humanOnly = false)
    {
        // Walks backwards through play order, eliminated and disabled players included, at most
        // once around the list.
        Player p = this.Players.current;
        for (int i = 0; p != null && i < this.Players.count; i++)
        {
            if (this.isLocalHuman(p))
                return p;
            p = this.stepPlayer(p, -1, false);
        }
        return humanOnly ? null : this.Players.current;
    }
    #endregion

    #region Map
    /// <summary>A region taken by a side: new owner, and the resources and VPs that come with it.</summary>
    public bool changeNationality(Region region, NationSide side)
    {
        if (region == null || side == null || this.Current == null)
            return false;
        // The change is dated by the current year; the returned changes are applied at once,
        // unlike updateBattleStatus.
        List<SideResourcesTension> changes = this.Regions.changeNationality(this, region, side, this.Current.currentDate.date.Year, false, false);
        return this.applyResourcesTension(changes);
    }

    private bool applyResourcesTension(List<SideResourcesTension> changes)
    {
        if (ListUtil.isNullOrEmpty(changes))
            return false;
        // |= still runs the VP update when the treasury update already reported a change.
        bool changed = this.Players.updateTreasury(changes);
        changed |= this.Players.updateVPs(changes);
        // The summed tension change is added to the scenario's index; true when any treasury, VP
        // or tension value moved.
        int tension = SideResourcesTension.sumTIChanges(changes);
        this.Current.tensionIndex += tension;
        return changed || tension != 0;
    }

    /// <summary>
    /// Puts the region in battle when units of two sides stand in it (hidden ones apart); when its battle ends this way (the
    /// units of one side only are left), the region passes to that side, unless onlyBattleState. Control itself is changed by
    /// moves, battles and effects: a region out of battle keeps its side. Returns the resource changes, for the caller to apply.
    /// </summary>
    public List<SideResourcesTension> updateBattleStatus(Region region, bool onlyBattleState = false)
    {
        List<SideResourcesTension> changes = new List<SideResourcesTension>();
        if (region == null)
            return changes;
        NationSide occupant = null;
        bool battle = false;
        // The first side with visible units becomes the occupant; any second such side means
        // battle. Sides whose units are all hidden are ignored.
        for (int i = 0; i < this.NationSides.count; i++)
        {
            NationSide side = this.NationSides[i];
            UnitStack units = region.unitsAllied(side);
            if (side == null || units == null || Util.isNullOrEmpty(units.withoutHidden()))
                continue;
            if (occupant == null)
                occupant = side;
            else
                battle = true;
        }
        // True only on the transition from battle to no battle, not for a region that was never in
        // battle.
        bool battleEnded = region.isInBattle && !battle;
        if (region.isInBattle != battle)
            region.setInBattle(battle);
        // Ownership passes only when exactly one side is left in the region and it is not already
        // the owner; the changes are returned for the caller to apply.
        if (battleEnded && !onlyBattleState && occupant != null && region.nationSide != occupant)
        {
            changes = this.Regions.changeNationality(this, region, occupant, this.Current.currentDate.date.Year, false, false);
        }
        return changes;
    }

    /// <summary>A model read from a save as a bare id of its type: the game's own model with that id.</summary>
    public CoreModel GetCoreModelFromStub(CoreModel stub)
    {
        if (stub == null)
            return null;
        Guid id = stub.id;
        CoreModel found = null;
        // Chosen by the stub's runtime type; an unlisted type, or an id not found, returns the
        // stub itself.
        if (stub is Card) found = this.Cards[id];
        else if (stub is ScenarioEvent) found = this.Events[id];
        else if (stub is Unit) found = this.Units[id];
        else if (stub is Region) found = this.Regions[id];
        else if (stub is Structure) found = this.Structures[id];
        else if (stub is NationSide) found = this.NationSides[id];
        else if (stub is Player) found = this.Players[id];
        else if (stub is RegionConnection) found = this.RegionsConnections[id];
        else if (stub is Terrain) found = this.Terrains[id];
        else if (stub is Theater) found = this.Theaters[id];
        else if (stub is VictoryCondition) found = this.Current?.victoryCondition(id);
        else if (stub is GameEventEffect) found = this.effectWithId(id);
        return found ?? stub;
    }

    private GameEventEffect effectWithId(Guid id)
    {
        // Cards are searched before events, main effects before alternative ones; the first effect
        // with the id wins.
        List<AbstractGameEvent> owners = new List<AbstractGameEvent>();
        for (int i = 0; i < this.Cards.count; i++) owners.Add(this.Cards[i]);
        for (int i = 0; i < this.Events.Count; i++) owners.Add(this.Events[i]);
        foreach (AbstractGameEvent owner in owners)
        {
            GameEventEffect e = ScenarioController.effectWithId(owner?.MainEffects, id) ?? ScenarioController.effectWithId(owner?.AltEffects, id);
            if (e != null)
                return e;
        }
        return null;
    }

    private static GameEventEffect effectWithId(List<GameEventEffect> effects, Guid id)
    {
        for (int i = 0; effects != null && i < effects.Count; i++)
        {
            if (effects[i] != null && effects[i].id == id)
                return effects[i];
        }
        return null;
    }
    #endregion

    #region Play-by-email matches
    private List<GameMatch> pEmailMatches = new List<GameMatch>();
    private List<Guid> pNewPbemMatches = new List<Guid>();

    public List<Guid> NewPbemMatches { get { return this.pNewPbemMatches; } }
    public bool HasNewPbemSaves { get { return this.pNewPbemMatches.Count > 0; } }

    public void onNewPBEMSavesDisplayed()
    {
        this.pNewPbemMatches.Clear();
    }

    /// <summary>
    /// Imports the save zips received in the PBEM folder into their match directories, then lists the matches
    /// (one per match directory, with its saves).
    /// </summary>
    public GameMatch[] updateEmailMatches()
    {
        // Zips are imported before the directories are scanned, so saves arriving in this call are
        // listed at once.
        this.pEmailMatches.Clear();
        string root = GM.userProfile != null ? GM.userProfile.pathToPBEMSavesDir : null;
        if (TextUtil.isNullOrEmpty(root) || !SystemUtil.dirExists(root))
            return this.pEmailMatches.ToArray();

        // Only zips lying directly in the PBEM folder are imported.
        foreach (string zip in Directory.GetFiles(root, "*" + SharedData.zipFileExtension))
        {
            this.importPBEMZip(root, zip);
        }

        DirectoryInfo[] matchDirs = SystemUtil.getAllDirNameFromPath(root);
        for (int i = 0; matchDirs != null && i < matchDirs.Length; i++)
        {
            DirectoryInfo[] saveDirs = SystemUtil.getAllDirNameFromPath(matchDirs[i].FullName);
            for (int j = 0; saveDirs != null && j < saveDirs.Length; j++)
            {
                ScenarioModel save;
                // Unreadable saves and saves of other match types are skipped; saves are grouped
                // by match id, and the first save read supplies the listed match object.
                if (!ScenarioController.loadScenarioFile(SystemUtil.combinePath(saveDirs[j].FullName, PathGameData.ScenarioDataFileName), true, out save)
                    || save.match.type != MatchType.Email)
                {
                    continue;
                }
                GameMatch match = GameMatch.getMatchWithId(this.pEmailMatches, save.match.id);
                if (match == null)
                {
                    match = save.match;
                    this.pEmailMatches.Add(match);
                }
                match.addSave(saveDirs[j].FullName);
            }
        }
        return this.pEmailMatches.ToArray();
    }

    private void importPBEMZip(string root, string zip)
    {
        // One fixed scratch directory, emptied before the extract and deleted again in finally,
        // even after a failure.
        string temp = SystemUtil.combinePath(root, "_import");
        try
        {
            if (Directory.Exists(temp))
                Directory.Delete(temp, true);
            ZipFile.ExtractToDirectory(zip, temp);
            // The first scenario file found in the extract decides; the whole directory holding it
            // is moved as the save.
            string[] found = Directory.GetFiles(temp, PathGameData.ScenarioDataFileName, SearchOption.AllDirectories);
            ScenarioModel save;
            if (found.Length == 0 || !ScenarioController.loadScenarioFile(found[0], true, out save) || save.match.type != MatchType.Email)
            {
                Debug.LogWarning("Not a play-by-email save: " + zip);
                return;
            }
            // The target is built from the zip's name and the match; when it already exists
            // nothing is moved, yet the zip is still deleted or archived below.
            string target = PathGameData.PathToSaveDir(Path.GetFileNameWithoutExtension(zip), save.match);
            if (!Directory.Exists(target))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                Directory.Move(Path.GetDirectoryName(found[0]), target);
                // A match is flagged new only when a save was actually moved;
                // onNewPBEMSavesDisplayed clears the flags.
                if (!this.pNewPbemMatches.Contains(save.match.id))
                    this.pNewPbemMatches.Add(save.match.id);
            }
            if (GM.userProfile.deletePBEMZipSavesAfterImport)
            {
                File.Delete(zip);
            }
            else
            {
                Directory.CreateDirectory(PathGameData.PathToPbemZipBackupDir);
                // The backup overwrites a zip of the same name already there.
                File.Move(zip, SystemUtil.combinePath(PathGameData.PathToPbemZipBackupDir, Path.GetFileName(zip)), true);
            }
        }
        catch (Exception e)
        {
            // The zip stays in the PBEM folder when an exception stops the import before it is
            // deleted or moved, so the next call tries it again.
            Debug.LogWarning("Cannot import play-by-email save " + zip + ": " + e.Message);
        }
        finally
        {
            if (Directory.Exists(temp))
                Directory.Delete(temp, true);
        }
    }

    /// <summary>Forgets a match whose saves were deleted, with its directory once empty.</summary>
    public void removeMatch(GameMatch match)
    {
        if (match == null)
            return;
        // Removed by id, from the list and from the new-match flags alike; the directory is
        // deleted only when it holds nothing.
        this.pEmailMatches.RemoveAll(m => m.id == match.id);
        this.pNewPbemMatches.Remove(match.id);
        string dir = PathGameData.PathToSaveDir(string.Empty, match);
        if (!TextUtil.isNullOrEmpty(dir) && Directory.Exists(dir) && Directory.GetFileSystemEntries(dir).Length == 0)
            Directory.Delete(dir);
    }

    public bool hasMatchWithName(string name)
    {
        // An empty list triggers a scan, which also imports pending zips; names compare ignoring
        // case.
        if (this.pEmailMatches.Count == 0)
            this.updateEmailMatches();
        return this.pEmailMatches.Exists(m => string.Equals(m.name, name, StringComparison.OrdinalIgnoreCase));
    }
    #endregion
}
