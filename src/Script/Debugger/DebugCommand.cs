/*
 * Runs an in-game debug console. Keystrokes read in Update drive history recall, Tab completion
 * and submission of the text typed in an input field. A submitted line is split on spaces and
 * dispatched by its first token to a handler stored in a name-to-delegate table. Start first
 * resolves the log and user-configuration directories, then reloads the saved history and aliases,
 * then fills that table, so the directories are set before any load or save runs. Most handlers
 * pass the whole token array to a static helper and print the returned result through log, which
 * replaces the output text instead of appending to it. Successful lines go into a bounded history
 * written to disk when the console closes, while aliases are rewritten to their own file on every
 * change.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PELSARAEngine;
using System.Text;
using UnityEngine.EventSystems;

/// <summary>
/// Attached to the console window's object. Showing or hiding that object is how the console opens
/// and closes, and Unity calls Update only while the object is active, so keyboard handling stops
/// while the window is hidden.
/// </summary>
public class DebugCommand : MonoBehaviour, ISubmitHandler
{
    #region Controls
    /// <summary>
    /// Holds the line being edited. History recall, completion, alias expansion, addModel and
    /// addStack all write their results into this field, and onValidateCommand reads the submitted
    /// line from it.
    /// </summary>
    public InputField inputCommand;
    /// <summary>
    /// Receives every message from log. Its text is overwritten on each call, so it only ever holds
    /// the latest result, and onSaveLog saves exactly what it holds at that moment.
    /// </summary>
    public Text outputCommand;
    /// <summary>
    /// Scrolled back to the top by resetOutputAreaPos before new output is shown. It may be left
    /// unset, in which case that reset does nothing.
    /// </summary>
    public ScrollRect scrollView;
    #endregion
    #region Members
    /// <summary>
    /// How far back from the newest history entry the field currently is. 0 means nothing is
    /// recalled, 1 is the most recent line, and pHistory.Count is the oldest. It returns to 0 each
    /// time updateHistory adds a line.
    /// </summary>
    protected int pRecallIndex = 0;
    /// <summary>
    /// Number of consecutive Tab presses in the current completion cycle. Any key other than Tab,
    /// Up, Down and Return resets it to 0, because those four keys return before the reset in
    /// Update.
    /// </summary>
    protected int pCompletionCall = 0;
    /// <summary>
    /// Successful command lines, oldest first, capped at DebugCommandDefs.pHistoryStack entries. It
    /// stays null until the first successful command or a load that finds a non-empty list.
    /// </summary>
    protected List<string> pHistory = null;
    /// <summary>
    /// Directory holding both the saved console output and the history file. It is set in Start
    /// before anything is loaded.
    /// </summary>
    protected string pLogDir = string.Empty;
    /// <summary>
    /// File name combined with pAliasDir to locate the alias file, in both loadAliases and
    /// saveAliases.
    /// </summary>
    protected string pCmdFilename = string.Empty;
    /// <summary>
    /// Liste des fonctions qu'on peut exécuter sous forme de commandes
    /// </summary>
    protected Dictionary<string, DebugCommandStruct> pCommands = null;
    /// <summary>
    /// Liste des alias sous forme de couple nom / commande
    /// </summary>
    protected Dictionary<string, object> pAliases = null;
    /// <summary>
    /// Persistance des alias. Chemin vers le fichier.
    /// </summary>
    protected string pAliasDir = "";
    /// <summary>
    /// Prefix captured on the first Tab of a completion cycle. Later presses match against this
    /// value, not against the candidate they have since placed in the field.
    /// </summary>
    protected string pLastInputValue = string.Empty;
    /// <summary>
    /// Trimmed and filtered line last submitted through onValidateCommand. updateHistory stores
    /// this value, so it must be assigned before that call.
    /// </summary>
    protected string pLastCommand = string.Empty;

    /// <summary>
    /// Signature shared by every command handler. It receives all tokens of the line, with the
    /// command name at index 0. Its return value decides whether the line enters history and
    /// whether the input field is cleared.
    /// </summary>
    protected delegate bool DebugCommandDelegate(string[] listParams);

    /// <summary>
    /// Entry stored in pCommands under its own name. commandMan is the text showHelp prints under
    /// that name.
    /// </summary>
    protected struct DebugCommandStruct
    {
        public string commandName;
        public string commandMan;
        public DebugCommandDelegate commandFunc;

        public DebugCommandStruct(string commandName, DebugCommandDelegate commandFunc, string commandMan)
        {
            this.commandMan = commandMan;
            this.commandName = commandName;
            this.commandFunc = commandFunc;
        }
    }

    #endregion
    #region Unity
    /// <summary>
    /// Gestion des entrées de touches pour faire des intéractions au clavier
    /// </summary>
    public void Update()
    {
        // The key checks run in priority order and each returns after acting, so at most one of
        // these keys is handled per frame.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            recallPreviousCommand();
            return;
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            recallNextCommand();
            return;
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            commandCompletion();
            return;
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            // Return on an empty field executes nothing; it only gives the field focus again so
            // typing can continue.
            if (inputCommand != null)
            {
                if (!string.IsNullOrEmpty(inputCommand.text))
                {
                    onValidateCommand();
                } else
                {
                    inputCommand.ActivateInputField();
                }
            }
            return;
        }
        // Any other key ends the current Tab cycle, so the next Tab reads a fresh prefix from
        // whatever the field now holds.
        if (Input.anyKeyDown)
        {
            pCompletionCall = 0;
        }
    }

    /// <summary>
    /// Satisfies the submit-event interface but only writes a warning. Commands are executed by the
    /// Return check in Update, not here.
    /// </summary>
    public void OnSubmit(BaseEventData eventData)
    {
        PELSARAEngine.Debugger.LogWarning("SUBMIT HANDLER !!!");
    }

    /// <summary>
    /// The three paths are read before onLoadHistory and loadAliases because both build their file
    /// paths from these fields. Registration follows, and because addCommand stores by name, a
    /// second registration under an existing name replaces the first. showHelp and completion list
    /// the names sorted, not in this order.
    /// </summary>
    public void Start()
    {
        pLogDir = PathGameData.PathToLogDir;
        pCmdFilename = PathGameData.DebugCmdFilename;
        pAliasDir = PathGameData.PathToGameUserConfigDir;
        onLoadHistory();
        loadAliases();

        // The third argument becomes the help text shown by showHelp. Each handler receives the
        // full token array, with the command name first.
        addCommand("aiRegionsGradeValue", new DebugCommandDelegate(aiObjectiveGradeRegionValue), "Display computed objective value for one or each region (side = current player).", null);
        addCommand("aiScenarioValues", new DebugCommandDelegate(aiScenarioAILogs), "Display all scenario AI parameters value.", null);
        // Registers the command that creates aliases. Recalling one uses the alias-key prefix
        // recognised in parseCommand, not a registered command name.
        addCommand("alias", new DebugCommandDelegate(addAlias), "Permet de creer des alias de commande.", null);
        addCommand("aiEnable", new DebugCommandDelegate(enableAI), "Enable / Desable Artificial Intelligence for current player.", null);
        addCommand("aiShowPathFindingCost", new DebugCommandDelegate(aiShowPathFindingCost), "Show / Hide Djikstra path finding cost for each region.", null);
        addCommand("aiShowPathConfig", new DebugCommandDelegate(aiShowPathConfig), "Display AI path finding configuration window", null);
        addCommand("aiReachableStructure", new DebugCommandDelegate(aiListReachableStructure), "List all reachable regions containing allied or enemy structure for a given unit stack", null);
        addCommand("achievements", new DebugCommandDelegate(achievementShow), "Display achievements list window", null);
        addCommand("achievementTypeList", new DebugCommandDelegate(achievementTypeList), "Show achievements type list", null);
        addCommand("achievementStatTypeList", new DebugCommandDelegate(achievementTypeStatList), "Show achievements stat type list", null);
        addCommand("achievementStatAdd", new DebugCommandDelegate(achievementStatAdd), "Add 'Value' to given achievement", null);
        addCommand("achievementPush", new DebugCommandDelegate(achievementPush), "Saves all achievement informations", null);
        addCommand("achievementClearAll", new DebugCommandDelegate(achievementClearAll), "Reset all achievements and stats", null);
        addCommand("achievementClearAllAchievements", new DebugCommandDelegate(achievementClearAchievements), "Reset all achievements", null);
        addCommand("achievementClearAllStats", new DebugCommandDelegate(achievementClearStats), "Reset all achievements stats", null);
        addCommand("addIncomePlayer", new DebugCommandDelegate(addIncomePlayer), "Add desired income to the current player.", null);
        addCommand("addMoveRange", new DebugCommandDelegate(addMoveRange), "Add desired move count to the selected unit(s) id.", null);
        // Closing through this command follows the same path as onClose, so history is saved
        // before the window is hidden.
        addCommand("close", new DebugCommandDelegate(closeCmd), "Ferme la fenetre de commandes.", null);
        addCommand("cmdHistory", new DebugCommandDelegate(commandHistory), "Affiche les dernieres commandes utilisees.", null);
        addCommand("connectedRegions", new DebugCommandDelegate(connections), "List connected regions to given region.", null);
        addCommand("connectionsShow", new DebugCommandDelegate(connectionsShow), "Show / Hide connections name for region under mouse", null);
        addCommand("controllers", new DebugCommandDelegate(controllersInfos), "List controllers with few infos", null);
        addCommand("changeNationality", new DebugCommandDelegate(changeNationality), "Change the nationality of given regions", null);
        addCommand("gameDifficulty", new DebugCommandDelegate(gameDifficulty), "Modifie la difficulte du jeu.", null);
        addCommand("help", new DebugCommandDelegate(showHelp), "Affiche la liste des commandes disponibles.", null);
        addCommand("infosUnit", new DebugCommandDelegate(unitInfos), "Display infos about selected units.", null);
        addCommand("infosScenario", new DebugCommandDelegate(scenarioInfos), "Display infos about current scenario.", null);
        addCommand("infosPlayer", new DebugCommandDelegate(playerInfos), "Display infos about given player.", null);
        addCommand("infosRegion", new DebugCommandDelegate(regionInfos), "Display infos about given region.", null);
        addCommand("killPlayer", new DebugCommandDelegate(killPlayer), "Detruit une nation de la partie.", null);
        addCommand("listRegionsAnchors", new DebugCommandDelegate(listRegionsAnchors), "Affiche la liste des ancres d'une région avec un minimum d'infos.", null);
        addCommand("listRegions", new DebugCommandDelegate(listRegions), "Affiche la liste des regions avec un minimum d'infos.", null);
        addCommand("listStructures", new DebugCommandDelegate(listStructures), "Display the list of structures existing in the scenario.", null);
        addCommand("listRegionsUnits", new DebugCommandDelegate(listRegionsUnits), "Affiche la liste des unites pour chaque region, avec un minimum d'infos.", null);
        addCommand("listNations", new DebugCommandDelegate(listNations), "Affiche la liste des nations avec un minimum d'infos.", null);
        addCommand("listPlayers", new DebugCommandDelegate(listPlayers), "Affiche la liste des joueurs avec un minimum d'infos.", null);
        addCommand("listMoveOrders", new DebugCommandDelegate(listMoveOrders), "Affiche la liste des ordres de mouvements avec un minimum d'infos.", null);
        addCommand("listPhasesOrder", new DebugCommandDelegate(listPhasesOrder), "Affiche la liste des phases dans l'ordre d'appel.", null);
        addCommand("listPhases", new DebugCommandDelegate(listPhases), "Affiche la liste phases existantes dans le jeu avec leurs propriétés.", null);
        addCommand("listNationsBonus", new DebugCommandDelegate(listNationsBonus), "Affiche la liste des bonus pour chaque nation.", null);
        addCommand("listRegionsBonus", new DebugCommandDelegate(listRegionsBonus), "Affiche la liste des bonus pour chaque region.", null);
        addCommand("listRegionsState", new DebugCommandDelegate(listRegionsState), "Display region state for each region.", null);
        addCommand("listAliases", new DebugCommandDelegate(listAliases), "Affiche la liste des aliases.", null);
        addCommand("listCards", new DebugCommandDelegate(listCards), "Display cards list.", null);
        addCommand("listEvents", new DebugCommandDelegate(listEvents), "Display events list.", null);
        addCommand("listPlayerRegions", new DebugCommandDelegate(listPlayerRegions), "Affiche la liste des regions pour un joueur donne, avec un minimum d'infos.", null);
        addCommand("listTheaters", new DebugCommandDelegate(listTheaters), "Affiche la liste des theatres.", null);
        addCommand("listTheatersRegions", new DebugCommandDelegate(listTheatersRegions), "Affiche la liste des regions constituant un theatre donne.", null);
        addCommand("listScenarios", new DebugCommandDelegate(listScenarios), "Affiche la liste des scenarios.", null);
        addCommand("listAiProfils", new DebugCommandDelegate(listAIProfils), "Affiche la liste des profils d'IA.", null);
        addCommand("nationsRegionsCount", new DebugCommandDelegate(nationsRegionsCount), "Nombre de régions pour chaque nation.", null);
        addCommand("playerType", new DebugCommandDelegate(playerType), "Affiche / Modifie le type d'un joueur (IA / Humain / Désactive).", null);
        addCommand("paths", new DebugCommandDelegate(paths), "Affiche les chemins des fichiers utilises.", null);
        addCommand("region", new DebugCommandDelegate(region), "Affiche les informations d'une region.", null);
        addCommand("regionVP", new DebugCommandDelegate(regionVP), "Affiche / Modifie le nombre de points de victoire d'une region.", null);
        addCommand("regionIncome", new DebugCommandDelegate(regionIncome), "Affiche / Modifie le revenu d'une region.", null);
        addCommand("regionNation", new DebugCommandDelegate(regionNation), "Affiche / Modifie la Nation associée à une region.", null);
        addCommand("regionTheater", new DebugCommandDelegate(regionTheater), "Affiche / Modifie le theatre d'une region.", null);
        addCommand("relationNations", new DebugCommandDelegate(relationNations), "Affiche / Modifie la relation entre les Nation A et B.", null);
        addCommand("replacementCount", new DebugCommandDelegate(replacementCount), "Display / Modify remaining replacement for current player.", null);
        addCommand("regionAllowSupply", new DebugCommandDelegate(regionAllowSupply), "Allow or disallow a region to receive supply.", null);
        addCommand("saveLog", new DebugCommandDelegate(saveLogCmd), "Sauvegarde la sortie texte de la console de debug dans un fichier.", null);
        addCommand("savegame", new DebugCommandDelegate(saveGame), "Force une sauvegarde de la partie en cours.", null);
        addCommand("showFps", new DebugCommandDelegate(showFPS), "Show / Hide FPS.", null);
        addCommand("switchMouseInput", new DebugCommandDelegate(switchMouseInput), "Switch the input button of the mouse controller (Left button <-> Right button). Useful on Mac Os X.", null);
        
        addCommand("supplyUnits", new DebugCommandDelegate(supplyUnits), "Modify supplied state of given units", null);
        addCommand("theaterNations", new DebugCommandDelegate(theaterNations), "Affiche / Modifie les nations presentes sur un théatre.", null);
        addCommand("unalias", new DebugCommandDelegate(removeAlias), "Supprime un alias existant.", null);
        addCommand("unitModificatorList", new DebugCommandDelegate(unitModificatorList), "List of modificator applied to a list of unit", null);
        addCommand("unitCategories", new DebugCommandDelegate(unitCategories), "Count categories for given units", null);
        addCommand("unitAdd", new DebugCommandDelegate(unitAdd), "Add X units on designated region. Category, domain, nation side can be chosen.", null);
        addCommand("unitKill", new DebugCommandDelegate(killUnits), "Kill selected units", null);
        addCommand("unitHit", new DebugCommandDelegate(shotUnits), "Remove X hit to given units", null);
        addCommand("version", new DebugCommandDelegate(version), "Display game version and save version", null);

    }
    #endregion
    #region Public

    /// <summary>
    /// Affiche, ou non, la fenetre de commandes de la console
    /// </summary>
    /// <param name="show"></param>
    public void show(bool show = true)
    {
        // Activating or deactivating the object also starts or stops Update, so keyboard input is
        // read only while the window is shown.
        this.gameObject.SetActive(show);
    }

    /// <summary>
    /// Renvoie vrai si la fenetre de debug est visible
    /// </summary>
    public bool isVisible { get { return this.gameObject.activeSelf; } }


    /// <summary>
    /// Fermeture de la fenêtre de commandes
    /// </summary>
    public void onClose()
    {
        // History is written before the window is hidden so that the file on disk reflects the
        // session's successful commands up to this point.
        onSaveHistory();
        show(false);
    }

    /// <summary>
    /// Repositionne la fenetre de sortie en haut du texte
    /// </summary>
    protected void resetOutputAreaPos()
    {
        if (scrollView != null)
        {
            // In a ScrollRect a normalized vertical position of 1 is the top, so long output is
            // read from its first line.
            scrollView.verticalNormalizedPosition = 1.0f;
        }
    }

    /// <summary>
    /// Handler for "close". Extra tokens are ignored.
    /// </summary>
    protected bool closeCmd(string[] parameters)
    {
        onClose();
        return true;
    }

    /// <summary>
    /// Handler for "saveLog". It returns true even when onSaveLog could not open the file and wrote
    /// nothing.
    /// </summary>
    protected bool saveLogCmd(string[] parameters)
    {
        onSaveLog();
        return true;
    }

    /// <summary>
    /// Ajoute une commande à la liste des commandes disponibles.
    /// Les fonctions doivent respecter la même signature que les commandes existantes : bool nomCommande(string[] parameters).
    /// </summary>
    /// <param name="str">Nom de la commande à utiliser (ex : "help")</param>
    /// <param name="del">Méthodes qu'elle va appeler</param>
    protected bool addCommand(string str, DebugCommandDelegate del, string commandMan = null, string errorMsg = null)
    {
        // The table is created lazily, so a registration can come before anything else touches it.
        if (pCommands == null)
        {
            pCommands = new Dictionary<string, DebugCommandStruct>();
        }
        // An empty name or a null handler is refused with false, and nothing is stored.
        if (str == string.Empty)
        {
            return false;
        }
        if (del == null)
        {
            return false;
        }
        // Assigning through the indexer replaces an existing entry of the same name instead of
        // throwing.
        pCommands[str] = new DebugCommandStruct(str, del, commandMan);
        return true;
    }

    /// <summary>
    /// Ajoute la commande précédente à l'historique des commandes
    /// </summary>
    protected void updateHistory()
    {
        if (pHistory == null)
        {
            pHistory = new List<string>();
        }
        // When the list already holds pHistoryStack lines, the oldest is dropped first, so the
        // count never grows past that limit. Repeated lines are kept as separate entries.
        if (pHistory.Count == DebugCommandDefs.pHistoryStack)
        {
            pHistory.RemoveAt(0);
        }
        pHistory.Add(pLastCommand);
        // Any new entry ends a recall session, so the next Up arrow starts again from the newest
        // line.
        pRecallIndex = 0;
    }

    /// <summary>
    /// Steps one line back in history. Example with history [a, b, c]: successive calls set
    /// pRecallIndex to 1, 2 and 3 and show c, b and a. Further calls stay clamped at 3 and keep
    /// showing a.
    /// </summary>
    protected void recallPreviousCommand()
    {
        if (pHistory == null)
        {
            return;
        }
        pRecallIndex++;
        if (pRecallIndex > pHistory.Count)
        {
            pRecallIndex = pHistory.Count;
        }
        inputCommand.text = pHistory[pHistory.Count - pRecallIndex];
    }

    /// <summary>
    /// Steps one line toward the newest entry. Continuing from index 3 in [a, b, c]: calls show b
    /// at 2 and c at 1. The next call reaches 0 and returns without touching the field, so c stays
    /// as editable text.
    /// </summary>
    protected void recallNextCommand()
    {
        if (pHistory == null)
        {
            return;
        }
        pRecallIndex--;
        if (pRecallIndex <= 0)
        {
            pRecallIndex = 0;
            return;
        }
        inputCommand.text = pHistory[pHistory.Count - pRecallIndex];
    }

    /// <summary>
    /// Tentative d'auto-complétion de la commande en cours de saisie
    /// </summary>
    protected void commandCompletion()
    {
        // Completion does nothing without a command table or an input field. An empty field shows
        // the full help list instead.
        if (pCommands == null || inputCommand == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(inputCommand.text))
        {
            onShowHelp();
            return;
        }
        // Only the first press of a cycle reads the field, so writing a candidate into it does not
        // narrow the next search.
        if (pCompletionCall == 0)
        {
            pLastInputValue = inputCommand.text;
        }
        pCompletionCall++;
        // Candidates come from a sorted copy of the names, so the cycling order is stable. The
        // order is alphabetical under the current culture's string comparison, and the prefix test
        // below is culture-sensitive too.
        List<string> keys = new List<string>(pCommands.Keys);
        keys.Sort(delegate(string first, string second)
        {
            return first.CompareTo(second);
        });
        int count = 0;
        string lastKey = string.Empty;
        List<string> matchingKeys = new List<string>();
        foreach (string key in keys)
        {
            if (key.StartsWith(pLastInputValue))
            {
                matchingKeys.Add(key);
                lastKey = key;
                count++;
            }
        }
        // No match reports an error and keeps the text. The counter has still advanced, so further
        // Tabs repeat the same error until another key resets it.
        if (count == 0)
        {
            log("No command found starting with " + inputCommand.text, LogType.Error);
            return;
        }
        // With a single match, the field receives the full name and the caret moves to its end on
        // every press of the cycle.
        if (count == 1)
        {
            inputCommand.text = lastKey;
            inputCommand.MoveTextEnd(true);
        }
        else
        {
            if (matchingKeys.Count != 0)
            {
                // With several matches, the first press only lists them; from the second press on,
                // the field cycles through them. Example: prefix "listThe" matches listTheaters
                // and listTheatersRegions. Press 2 gives index (2-2)%2 = 0, press 3 gives 1, and
                // press 4 wraps back to 0.
                if (pCompletionCall > 1)
                {
                    inputCommand.text = matchingKeys[(pCompletionCall - 2) % matchingKeys.Count];
                }
            }
        }

        resetOutputAreaPos();
        // The candidate list is printed on every press, including the presses that changed the
        // field.
        log("List " + matchingKeys.Count.ToString() + " commands starting with " + pLastInputValue + "\n", LogType.Log, string.Join("\n", matchingKeys.ToArray()));
    }

    /// <summary>
    /// Supprime une commande de la liste des commandes de la console de debug
    /// </summary>
    /// <param name="command"></param>
    protected bool removeCommand(string command)
    {
        // Returns true whenever the table exists and the name is non-empty, whether or not that
        // name was registered.
        if (pCommands == null)
        {
            return false;
        }
        if (string.IsNullOrEmpty(command))
        {
            return false;
        }
        pCommands.Remove(command);
        return true;
    }

    /// <summary>
    /// Retire les caractères gênant suite à des items omis en pressant l'un des boutons correspondants à des fonctions : CMD+c,  CMD+x, ...
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    protected string removeInconsistentChars(string input)
    {
        // Null or empty input is returned unchanged.
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }
        int length = input.Length;
        string output = string.Empty;
        for (int i = 0; i < length; i++)
        {
            // These four code points are dropped, and every other character is copied in its
            // original order.
            if (input[i] == 63232 || input[i] == 63233 || input[i] == 63234 || input[i] == 63235)
            {
                continue;
            }
            // Each kept character is appended by formatting a new string, so the output is rebuilt
            // once per character.
            output = string.Format("{0}{1}", output, input[i]);
        }
        return output;
    }

    /// <summary>
    /// Appelé par l'interface graphique en cas de validation par "return" d'une commande saisie sur le clavier
    /// </summary>
    public void onValidateCommand()
    {
        // The line is trimmed, then filtered. History receives it only when the handler returns
        // true. On failure the text stays in the field so it can be corrected and submitted again.
        if (inputCommand != null && !string.IsNullOrEmpty(inputCommand.text))
        {
            pLastCommand = removeInconsistentChars(inputCommand.text.Trim());
            if (parseCommand(pLastCommand))
            {
                updateHistory();
                inputCommand.text = "";
            }
        }
    }

    /// <summary>
    /// Interprétation d'une commande du type "texto variable1 variable2 ..."
    /// </summary>
    /// <param name="command"></param>
    /// <returns></returns>
    public bool parseCommand(string command)
    {
        if (string.IsNullOrEmpty(command))
        {
            return false;
        }
        char[] delimiterChars = { ' ' };
        // Splitting on spaces with empty entries removed makes runs of spaces act as one
        // separator. A line made only of spaces yields no tokens and returns false.
        string[] commands = command.Split(delimiterChars, System.StringSplitOptions.RemoveEmptyEntries);
        if (commands.Length == 0)
        {
            return false;
        }
        bool result = false;
        if (pCommands == null)
        {
            return false;
        }
        // Scrolling is reset before the handler runs because handlers print their results through
        // log.
        resetOutputAreaPos();

        // The whole token array, name included, goes to the handler. addAlias, removeAlias,
        // listScenarios and showFPS read index 0 to build their usage text.
        if (pCommands.ContainsKey(commands[0]))
        {
            result = pCommands[commands[0]].commandFunc(commands);
        }
        else
        {
            // A name missing from the table is tried as an alias recall when it begins with the
            // alias key. The key is cut off to get the stored alias name.
            if (commands[0].StartsWith(DebugCommandDefs.pAliasKey))
            {
                string commandName = commands[0].Substring(DebugCommandDefs.pAliasKey.Length);
                if (pAliases != null && pAliases.ContainsKey(commandName))
                {
                    // Without an input field, the stored line is parsed directly. Otherwise it is
                    // placed in the field and submitted, so on success the expanded line, not the
                    // alias token, enters history and the field is cleared.
                    if (inputCommand == null)
                    {
                        parseCommand(pAliases[commandName].ToString());
                    } else
                    {
                        inputCommand.text = pAliases[commandName].ToString();
                        onValidateCommand();
                    }
                    
                } else
                {
                    log("Unknown alias : " + commands[0], LogType.Error);
                }
            }
            else
            {
                log("Unknown command : " + commands[0], LogType.Error);
            }
        }
        // The alias and unknown-name paths leave result false, so the calling onValidateCommand
        // never records the alias token itself.
        return result;
    }

    /// <summary>
    /// Replaces the output text rather than appending to it. Only Log, Error and Warning produce
    /// output. Only the Log form shows the extra output argument, placed on the next line between
    /// the output colour markers.
    /// </summary>
    public void log(string text, LogType type, string output = null)
    {
        if (outputCommand == null)
        {
            return;
        }
        if (type == LogType.Log)
        {
            outputCommand.text = string.Format("{0}> Command OK : {1}{2}\n{3}{4}{5}", DebugCommandDefs.commandOkColor, text, DebugCommandDefs.commandEndColor, DebugCommandDefs.commandOutputColor, output, DebugCommandDefs.commandEndColor);
            return;
        }
        if (type == LogType.Error)
        {
            outputCommand.text = string.Format("{0}> Command Error : {1}{2}", DebugCommandDefs.commandErrorColor, text, DebugCommandDefs.commandEndColor);
            return;
        }
        if (type == LogType.Warning)
        {
            outputCommand.text = string.Format("{0}> Command Warning : {1}{2}", DebugCommandDefs.commandWarningColor, text, DebugCommandDefs.commandEndColor);
            return;
        }
    }

    /// <summary>
    /// Sauvegarde la sortie texte de la console dans un fichier
    /// </summary>
    public void onSaveLog()
    {
        // Nothing is written when there is no output component.
        if (outputCommand == null || outputCommand.text == null)
        {
            return;
        }
        // The log directory is created on demand before the file is opened.
        if (!SystemUtil.dirExists(pLogDir))
        {
            SystemUtil.createDir(pLogDir);
        }
        string path = SystemUtil.combinePath(pLogDir, DebugCommandDefs.pSaveLogFileName, "", "");
        System.IO.StreamWriter writer = null;
        try
        {
            // File.CreateText overwrites any earlier save under this fixed name. If the file
            // cannot be opened, the method ends without a message.
            writer = System.IO.File.CreateText(path);
        }
        catch
        {
            writer = null;
        }
        if (writer == null)
        {
            return;
        }
        writer.Write(outputCommand.text);
        writer.Close();
        // The confirmation replaces the output only after the write, so the file holds the output
        // that was on screen before this call.
        resetOutputAreaPos();
        log("Log output saved in file " + path, LogType.Log);
        // Opens the saved file through a file URL, using whatever the system associates with it.
        Application.OpenURL("file://" + path);
    }

    public void onSaveHistory()
    {
        // History is saved in the log directory as a one-key object whose value is the pHistory
        // list, which is the shape onLoadHistory reads back.
        string path = SystemUtil.combinePath(pLogDir, DebugCommandDefs.pHistoryFileName, "", "");
        ParserUtil.Save(new Dictionary<string, object>(1) { { DebugCommandDefs.pHistoryJSONKey, pHistory } }, path, true);
    }

    public void onLoadHistory()
    {
        string path = SystemUtil.combinePath(pLogDir, DebugCommandDefs.pHistoryFileName, "", "");
        // A missing file, or a load that throws, leaves pHistory as it was.
        if (!SystemUtil.fileExists(path))
        {
            return;
        }
        System.Object data = null;
        try
        {
            data = ParserUtil.Load(path);
        }
        catch
        {
            return;
        }
        Dictionary<string, object> dict = (Dictionary<string, object>)data;
        if (dict != null)
        {
            if (dict.ContainsKey(DebugCommandDefs.pHistoryJSONKey))
            {
                // The stored list comes back as plain objects, so each entry is converted with
                // ToString. An empty or null list also leaves pHistory unchanged.
                List<object> history = (List<object>)dict[DebugCommandDefs.pHistoryJSONKey];
                if (history == null || history.Count == 0)
                {
                    return;
                }
                int count = history.Count;
                // A loaded list replaces any history held so far, rather than merging with it.
                pHistory = new List<string>(count);
                for (int i = 0; i < count; i++)
                {
                    pHistory.Add(history[i].ToString());
                }
            }
        }
    }

    /// <summary>
    /// Affiche la liste des commandes disponibles dans la console de debug
    /// </summary>
    public void onShowHelp()
    {
        // Used by Tab on an empty field and callable from the interface. showHelp does not read
        // its argument, so null is passed.
        resetOutputAreaPos();
        showHelp(null);
    }

    /// <summary>
    /// Raz partielle de la commande entrée dans l'interface
    /// </summary>
    public void onClearInput()
    {
        // Only the field is emptied. The recall index and the Tab counter keep their current
        // values.
        if (inputCommand != null)
        {
            inputCommand.text = "";
        }
    }

    public void addModel(CoreModel model)
    {
        // Appends the model's name after a space, so that once the line is split it becomes one
        // more argument of the command being typed.
        if (inputCommand != null && model != null)
        {
            inputCommand.text = string.Format("{0} {1}", inputCommand.text, model.name);
        }
    }

    public void addStack(UnitStack stack)
    {
        // Same as addModel, appending the text that toStringId(' ') returns for the stack.
        if (inputCommand != null && stack != null)
        {
            inputCommand.text = string.Format("{0} {1}", inputCommand.text, stack.toStringId(' '));
        }
    }
    #endregion

    #region Alias

    /// <summary>
    /// Handler for "alias": token 1 is the alias name, and tokens 2 onward form the stored command.
    /// Example: "alias lr listRegions x" stores "listRegions x " under lr, recalled by typing the
    /// alias key followed by lr.
    /// </summary>
    protected bool addAlias(string[] parameters)
    {
        if (parameters == null)
        {
            return false;
        }
        string helpMessage = DebugCommandDefs.helpMessage + parameters[0] + " <aliasName> <command> - Recall an alias using \"" + DebugCommandDefs.pAliasKey + "\", e.g. : " + DebugCommandDefs.pAliasKey + "myAlias";
        // Fewer than three tokens, or a '?' in place of the name, prints the usage text instead.
        if (parameters.Length < 3 || parameters[1].Equals("?"))
        {
            log(helpMessage, LogType.Warning);
            return false;
        }
        string aliasName = parameters[1];
        var aliasCommandBuilder = new System.Text.StringBuilder(parameters.Length - 2);
        int count = parameters.Length;
        for (int i = 2; i < count; i++)
        {
            // Each token is followed by a space, so the stored line ends with one. The split in
            // parseCommand discards it when the alias is recalled.
            aliasCommandBuilder.Append(string.Format("{0} ",parameters[i]));
        }
        if (pAliases == null)
        {
            pAliases = new Dictionary<string, object>();
        }
        // Assigning by key replaces an existing alias of the same name.
        pAliases[aliasName] = aliasCommandBuilder.ToString();
        log("Alias added " + DebugCommandDefs.pAliasKey + aliasName + " for command " + aliasCommandBuilder.ToString(), LogType.Log);
        // The alias file is rewritten on every change, whereas history is written only on close.
        saveAliases();
        return true;
    }

    protected bool removeAlias(string[] parameters)
    {
        if (parameters == null)
        {
            return false;
        }
        string helpMessage = DebugCommandDefs.helpMessage + parameters[0] + " <aliasName>";
        // The alias name must be token 1. A missing name, or a '?', prints the usage text.
        if (parameters.Length == 1 || parameters[1].Equals("?"))
        {
            log(helpMessage, LogType.Warning);
            return false;
        }
        // An unknown name is reported as an error, and nothing is saved.
        if (pAliases != null && pAliases.ContainsKey(parameters[1]))
        {
            pAliases.Remove(parameters[1]);
        }
        else
        {
            log("Alias not found " + DebugCommandDefs.pAliasKey + parameters[1], LogType.Error);
            return false;
        }
        log("Alias removed " + DebugCommandDefs.pAliasKey + parameters[1], LogType.Log);
        saveAliases();
        return true;
    }

    protected bool listAliases(string[] parameters)
    {
        if (parameters == null)
        {
            return false;
        }

        var output = new System.Text.StringBuilder();
        if (pAliases != null)
        {
            // Each alias is printed with the recall prefix so that the line can be typed exactly
            // as shown. With no aliases the printed list is simply empty.
            foreach (var pair in pAliases)
            {
                output.Append(string.Format("\n{0}{1}   ->   {2}", DebugCommandDefs.pAliasKey, pair.Key, pair.Value.ToString()));
            }
        }
        log("Alias list : ", LogType.Log, output.ToString());
        return true;
    }

    protected void loadAliases()
    {
        // The alias file is in the user configuration directory, separate from the history file in
        // the log directory.
        string path = SystemUtil.combinePath(pAliasDir, pCmdFilename, "", "");
        if (!SystemUtil.fileExists(path))
        {
            return;
        }
        pAliases = ParserUtil.Load(path);
        // A file that loads as null is reported and replaced by an empty table, so later alias
        // commands still have a dictionary to write into.
        if (pAliases == null)
        {
            Debugger.LogWarning("Can't load file : " + path);
            pAliases = new Dictionary<string, object>();
        }
        Debugger.Dictionary<string, object>(pAliases);
    }

    protected bool saveAliases()
    {
        string path = SystemUtil.combinePath(pAliasDir, pCmdFilename, "", "");
        // Only FileExistsException is turned into false. Any other exception from the save reaches
        // the caller, and the callers shown here ignore the returned value.
        try
        {
            ParserUtil.Save(pAliases, path, true);
        }
        catch (FileExistsException)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Prints every registered name in sorted order, with its help text indented beneath it. The
    /// parameters are not read.
    /// </summary>
    protected bool showHelp(string[] parameters)
    {
        if (pCommands == null)
        {
            return false;
        }

        // Ajout des commandes triées par ordre alphabétique
        List<string> keys = new List<string>(pCommands.Keys);
        keys.Sort(delegate(string first, string second)
        {
            return first.CompareTo(second);
        });
        var output = new System.Text.StringBuilder();
        foreach (string key in keys)
        {
            output.Append(string.Format("\n{0}\n   {1}{2}{3}\n", key, DebugCommandDefs.commandHelpColor, pCommands[key].commandMan, DebugCommandDefs.commandEndColor));
        }
        log("List all commands (" + keys.Count.ToString() + "). Type a command followed by '?' for more info (ex : \"aics ?\").", LogType.Log, output.ToString());
        return true;
    }

    protected bool commandHistory(string[] parameters)
    {
        // Fails without any output when nothing has been recorded yet. Otherwise it prints the
        // lines oldest first.
        if (pHistory == null)
        {
            return false;
        }
        var output = new System.Text.StringBuilder();
        foreach (string h in pHistory)
        {
            output.Append(string.Format("\n{0}", h));
        }
        log("Command history :", LogType.Log, output.ToString());
        return true;
    }


    #endregion


    #region Nation

    protected bool treasury(string[] parameters)
    {
        // Helper-backed handlers share this shape: the static helper receives the tokens and
        // returns a CommandResult. Its message, log type and detail text are printed, and its isOk
        // becomes the handler's return value, which decides whether the line is kept in history.
        DebugCommandDefs.CommandResult result = DebugCommandNations.treasury(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Structures

    protected bool listStructures(string[] parameters)
    {
        // Output and success both come from the structures helper. This handler only prints and
        // forwards them.
        DebugCommandDefs.CommandResult result = DebugCommandStructures.listStructures(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Regions

    protected bool listRegions(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.listRegions(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool listRegionsAnchors(string[] parameters)
    {
        // Registered as listRegionsAnchors but forwards to DebugCommandRegions.regionAnchors.
        DebugCommandDefs.CommandResult result = DebugCommandRegions.regionAnchors(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    /// <summary>
    /// Affiche une liste des informations sommaires concernant chaque région
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    protected bool listRegionsUnits(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.listRegionsUnits(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Scenarios
    protected bool listScenarios(string[] parameters)
    {
        if (parameters == null)
        {
            return false;
        }
        string helpMessage = DebugCommandDefs.helpMessage + parameters[0] + " <User|Game>";
        // Usage is printed when no argument is given, or when a '?' is the sole argument.
        if (parameters.Length < 2 || (parameters.Length == 2 && parameters[1].Equals("?")))
        {
            log(helpMessage, LogType.Warning);
            return false;
        }
        return true;
    }

    #endregion

    #region Units

    protected bool unitModificatorList(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandUnits.showModificatorList(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool killUnits(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandUnits.killUnits(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool unitInfos(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandUnits.infosUnit(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool shotUnits(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandUnits.shotUnits(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool supplyUnits(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandUnits.supplyUnits(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool scenarioInfos(string[] parameters)
    {
        // Grouped with the unit commands, but forwards to the controllers helper.
        DebugCommandDefs.CommandResult result = DebugCommandControllers.infosScenario(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool unitCategories(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandUnits.categories(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool unitAdd(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandUnits.addUnit(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool addMoveRange(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandUnits.addMoveRange(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }


    #endregion

    #region Nations

    protected bool listNations(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandNations.listNations(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool nationsRegionsCount(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandNations.nationsRegionsCount(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool listNationsBonus(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandNations.listNationBonus(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool relationNations(string[] parameters)
    {
        // Registered as relationNations; forwards to DebugCommandNations.relation.
        DebugCommandDefs.CommandResult result = DebugCommandNations.relation(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }


    #endregion

    #region Regions

    protected bool listRegionsBonus(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.listRegionBonus(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool listRegionsState(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.listRegionState(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Theaters
    protected bool listTheaters(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.listTheaters(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool listTheatersRegions(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.listTheatersRegions(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Players

    protected bool addIncomePlayer(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandPlayers.addIncome(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    /// <summary>
    /// Affiche les informations concernant un joueur 
    /// </summary>
    /// <param name="parameters">Joueur ciblé</param>
    protected bool playerInfos(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandPlayers.playerInfos(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }
  
    protected bool listPlayers(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandPlayers.listPlayers(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool playerType(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandPlayers.playerType(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool killPlayer(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandPlayers.killPlayer(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion 

    #region Regions

    protected bool region(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.region(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool regionVP(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.regionVP(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool regionIncome(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.regionIncome(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool regionTheater(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.regionTheater(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool regionAllowSupply(string[] parameters)
    {
        // Registered as regionAllowSupply; forwards to DebugCommandRegions.allowSupply.
        DebugCommandDefs.CommandResult result = DebugCommandRegions.allowSupply(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool regionNation(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.regionNation(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }
    
    protected bool regionInfos(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.infosRegion(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool changeNationality(string[] parameters)
    {
        // Registered as changeNationality; forwards the token list to the regions helper.
        DebugCommandDefs.CommandResult result = DebugCommandRegions.changeNationality(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }
    
    #endregion

    #region IA

    protected bool aiObjectiveGradeRegionValue(string[] parameters)
    {
        // Registered as aiRegionsGradeValue; forwards to
        // DebugCommandAI.objectiveGradeRegionValues.
        DebugCommandDefs.CommandResult result = DebugCommandAI.objectiveGradeRegionValues(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool aiScenarioAILogs(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAI.scenarioAILogs(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool aiShowPathFindingCost(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAI.showPathFindingCost(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool aiShowPathConfig(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAI.showPathConfig(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool aiListReachableStructure(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAI.listReachableStructure(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool listAIProfils(string[] parameters)
    {
        return false;
    }

    #endregion

    #region Achievements

    protected bool achievementShow(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAchievements.showAchievements(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool achievementTypeList(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAchievements.listAchievementType(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool achievementTypeStatList(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAchievements.listStatType(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool achievementStatAdd(string[] parameters)
    {
        // Registered as achievementStatAdd; forwards to DebugCommandAchievements.addAchievedStat.
        DebugCommandDefs.CommandResult result = DebugCommandAchievements.addAchievedStat(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool achievementPush(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAchievements.push(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool achievementClearAll(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAchievements.clearAll(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool achievementClearStats(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAchievements.clearStat(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool achievementClearAchievements(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandAchievements.clearAchievement(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Preferences

    protected bool gameDifficulty(string[] parameters)
    {
        // Registered as gameDifficulty but forwards to the preferences helper's gameAILevel.
        DebugCommandDefs.CommandResult result = DebugCommandPreferences.gameAILevel(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Cards

    protected bool listCards(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandCards.list(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Players

    protected bool listPlayerRegions(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandPlayers.listPlayerRegions(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool replacementCount(string[] parameters)
    {
        // Registered as replacementCount; forwards to DebugCommandPlayers.setReplacement.
        DebugCommandDefs.CommandResult result = DebugCommandPlayers.setReplacement(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion


    #region Controllers

    protected bool controllersInfos(string[] parameters)
    {
        // Registered as controllers; forwards to DebugCommandControllers.listController.
        DebugCommandDefs.CommandResult result = DebugCommandControllers.listController(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion
    
    #region Connections

    protected bool connections(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandRegions.connections(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool connectionsShow(string[] parameters)
    {
        // Registered as connectionsShow; forwards to DebugCommandRegions.showConnections.
        DebugCommandDefs.CommandResult result = DebugCommandRegions.showConnections(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Paths

    protected bool paths(string[] parameters)
    {
        // Registered as paths; forwards to the preferences helper.
        DebugCommandDefs.CommandResult result = DebugCommandPreferences.paths(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Version

    protected bool version(string[] parameters)
    {
        // Registered as version; forwards to the preferences helper.
        DebugCommandDefs.CommandResult result = DebugCommandPreferences.version(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region General

    protected bool showFPS(string[] parameters)
    {
        if (parameters == null)
        {
            return false;
        }
        string helpMessage = DebugCommandDefs.helpMessage + parameters[0] + " (<0|1>) ";
        // Help is shown only when the sole argument is '?'. Any tokens after the first argument
        // are ignored.
        if (parameters.Length == 2 && parameters[1].Equals("?"))
        {
            log(helpMessage, LogType.Warning);
            return false;
        }
        // With no argument the current flag is kept and only reported. With one, any integer above
        // 0 turns the display on, and 0 or below turns it off. Example: "showFps 2" sets it on;
        // "showFps x" fails int.Parse and prints the format error.
        int show = SharedData.showFPS ? 1 : 0;
        if (parameters.Length > 1)
        {
            try
            {
                show = int.Parse(parameters[1]);
            }
            catch
            {
                log(DebugCommandDefs.wrongFormatError, LogType.Error);
                return false;
            }
        }
        SharedData.showFPS = show > 0 ? true : false;
        log("Showing frame per second is " + (SharedData.showFPS ? "ON" : "OFF"), LogType.Log);
        return true;
    }

    protected bool saveGame(string[] parameters)
    {
        if (parameters == null)
        {
            return false;
        }
        // Saving is refused when GM.sc is null, and this is reported as missing scenario data.
        if (GM.sc == null)
        {
            log("Scenario data not available.", LogType.Error);
            return false;
        }
        // Calls autoSave(true) on the GlobalManager singleton. The confirmation message refers to
        // the autosave directory.
        MonoSingleton<GlobalManager>.Instance.autoSave(true);
        log("Game saved in autosave directory", LogType.Log);
        return true;
    }

    #endregion

    #region Events

    protected bool listEvents(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandEvents.list(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    #region Inputs

    protected bool switchMouseInput(string[] parameters)
    {
        // Registered as switchMouseInput; forwards to DebugCommandInput.
        DebugCommandDefs.CommandResult result = DebugCommandInput.switchMouseInput(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion

    protected bool enableAI(string[] parameters)
    {
        // Registered as aiEnable; forwards to DebugCommandPreferences.enableAI.
        DebugCommandDefs.CommandResult result = DebugCommandPreferences.enableAI(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }
    #region Phases

    protected bool listPhasesOrder(string[] parameters)
    {
        // Registered as listPhasesOrder; forwards to DebugCommandPhases.listOrder.
        DebugCommandDefs.CommandResult result = DebugCommandPhases.listOrder(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool listPhases(string[] parameters)
    {
        DebugCommandDefs.CommandResult result = DebugCommandPhases.listPhases(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    protected bool listMoveOrders(string[] parameters)
    {
        return false;
    }

    protected bool theaterNations(string[] parameters)
    {
        // Registered as theaterNations; forwards to the regions helper.
        DebugCommandDefs.CommandResult result = DebugCommandRegions.theaterNations(parameters);
        log(result.message, result.logType, result.result);
        return result.isOk;
    }

    #endregion
}
