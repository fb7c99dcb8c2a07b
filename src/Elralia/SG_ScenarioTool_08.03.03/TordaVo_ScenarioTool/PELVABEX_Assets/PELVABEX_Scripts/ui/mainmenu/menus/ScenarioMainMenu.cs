/*
 * Scenario picker: it lists the available scenarios as toggle entries, shows the chosen one's text
 * and background, and sets up the player sides before a battle starts. loadScenarios builds the
 * entries, whose onSelect calls onScenarioSelected; that sets GM.sc.Current and calls updateSides.
 * The NationEntry callbacks wired there change player types and keep numEmailPlayers up to date.
 * onStartGamePressed either raises onStartBattleEvent at once or, when email players exist, opens
 * the PBEM window, whose confirm callback fills in match identifiers before raising the same
 * event.
 */
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using PELSARAEngine;
using PELSARA;

public class ScenarioMainMenu : PELVABEXMenu {
    [SerializeField]
    protected GUISubMenuCommon subMenuCommon;
    public ScenarioEntry prefabScenarioListEntry;
    public UnityEngine.UI.ToggleGroup toggleGroup;
    public GameObject rootScenarioList;
    public UnityEngine.UI.Image scenarioImage;
    public TMPro.TextMeshProUGUI scenarioDescription;
    public UnityEngine.UI.Button okButton;
    public UnityEngine.UI.Button storeButton;
    public WaitingGears waitingGears;
    public NationEntry[] sides;
    public GameObject matchName;
    /// <summary>
    /// Raised either straight from onStartGamePressed or from onStartGamePBEM once the PBEM window
    /// is confirmed.
    /// </summary>
    public event CommonDelegates.VoidDelegate onStartBattleEvent;

    public NewPBEMGameWindow newPBEMMatchWindow;
    public RectTransform descTransform;

    /// <summary>
    /// Keeps creation order, which is the order selectScenario(int) indexes; sortEntries reorders
    /// only the hierarchy, not this list.
    /// </summary>
    protected List<ScenarioEntry> pScenarioEntries = new List<ScenarioEntry>();
    /// <summary>
    /// Count of players marked Human whose matchIdentifier is not the local email; any value above
    /// zero sends the start through the PBEM window.
    /// </summary>
    protected int numEmailPlayers;
    protected ScenarioModel selectedScenario;

    // --- Unity Methods --------------------------------------------------------------
    void Start() {
        // Turns the button back on; onStartGamePressed disables it while the PBEM window is open.
        if (okButton != null) okButton.interactable = true;

        if (storeButton != null)
            storeButton.gameObject.SetActive(SystemUtil.currentPlatformHasStore);
    }
    public override void show(bool state = true) {
        base.show(state);

        // With nothing chosen yet the first entry is selected; otherwise GM.sc.Current is restored
        // from selectedScenario, since onCancel sets it to null.
        if (state) {
            if (selectedScenario == null) {
                selectScenario(0);
            } else {
                GM.sc.Current = selectedScenario;
                selectScenario(selectedScenario);
            }
        }

        // Selectable.OnPointerExit resets the button's pointer-inside state, so a hover look does
        // not linger when the menu appears or goes away.
        if (okButton != null) okButton.OnPointerExit(null);
    }
    public override void onCancel() {
        GM.sc.Current = null;
    }

    public void loadScenarios() {
        bool showTuto = GM.userProfile.showTutorialsOnTop;

        // Without a list root no entry can be parented, so nothing is rebuilt.
        if (rootScenarioList == null) {
            Debugger.LogWarning("MainMenu : scenarioListRoot object NULL.");
            return;
        }

        // Remove previous content
        UnityEngine.UI.Toggle toggle = null;
        ScenarioEntry entry = null;
        int i, m = pScenarioEntries.Count;

        // An entry is destroyed only when it has a Toggle and toggleGroup is set; Clear below
        // drops every reference either way.
        for (i = 0; i < m; ++i) {
            entry = pScenarioEntries[i];
            if (entry == null) continue;

            toggle = entry.gameObject.GetComponent<UnityEngine.UI.Toggle>();
            if (toggle == null || toggleGroup == null) continue;

            toggleGroup.UnregisterToggle(toggle);
            // DestroyImmediate removes the object at once instead of at the end of the frame, so
            // old rows are gone before new ones are parented here.
            DestroyImmediate(entry.gameObject);
        }

        pScenarioEntries.Clear();

        List<ScenarioModel> scenarioList = GM.sc.AvailableScenarios;
        List<string> invalidScenarios = GM.sc.InvalidScenarios;

        // With no valid scenarios, an empty directory gets its own alert; the no-valid-scenario
        // alert needs Steam to be initialised or a non-empty string stored under
        // SharedData.guardianPrefK.
        if (ListUtil.isNullOrEmpty(scenarioList)) {
            if (ListUtil.isNullOrEmpty(invalidScenarios)) {
                AlertManager.Instance.alertScenarioDirEmpty(null);
            } else {
                if (SteamWrapper.IsSteamInitialized
                    || UnityEngine.PlayerPrefs.GetString(SharedData.guardianPrefK) != string.Empty) {
                    AlertManager.Instance.alertNoValidScenarioFound(null);
                }
            }
        } else {
            // Sort
            scenarioList = sortScenarios(scenarioList, showTuto);

            m = scenarioList.Count;
            for (i = 0; i < m; i++) {
                addScenario(scenarioList[i], false);
            }
        }
    }
    /// <summary>
    /// Appends one entry at the end of both the list and the hierarchy, routes its selection to
    /// onScenarioSelected, and joins it to toggleGroup so only one entry stays on.
    /// </summary>
    public void addScenario(ScenarioModel scenario, bool isNew) {
        if (scenario == null) return;

        ScenarioEntry entry = Instantiate(prefabScenarioListEntry);
        if (entry == null) return;

        entry.setScenario(scenario);
        entry.onSelect = onScenarioSelected;
        // worldPositionStays false keeps the prefab's local layout values under the list root.
        entry.transform.SetParent(rootScenarioList.transform, false);
        pScenarioEntries.Add(entry);

        if (toggleGroup == null) return;

        var toggle = entry.GetComponent<UnityEngine.UI.Toggle>();
        if (toggle == null) return;
        toggle.group = toggleGroup;
    }
    /// <summary>
    /// Matches by reference and removes only the first match; the break stops the loop before
    /// RemoveAt can shift later indexes.
    /// </summary>
    public void removeScenario(ScenarioModel scenarioModel) {
        if (scenarioModel == null) return;

        int i, m = pScenarioEntries.Count;
        for (i = 0; i < m; ++i) {
            if (pScenarioEntries[i] == null) continue;

            if (pScenarioEntries[i].scenario == scenarioModel) {
                Destroy(pScenarioEntries[i].gameObject);
                pScenarioEntries.RemoveAt(i);
                break;
            }
        }
    }
    /// <summary>
    /// Sorts the entries' scenarios, then moves each matching entry to the last sibling in that
    /// order, so the hierarchy ends in sorted order.
    /// </summary>
    public void sortEntries() {
        bool showTuto = GM.userProfile.showTutorialsOnTop;

        if (ListUtil.isNullOrEmpty(pScenarioEntries)) return;

        List<ScenarioModel> scenarioList = new List<ScenarioModel>();

        // Reorder list
        int i, m = pScenarioEntries.Count;
        for (i = 0; i < m; ++i) {
            scenarioList.Add(pScenarioEntries[i].scenario);
        }

        scenarioList = sortScenarios(scenarioList, showTuto);

        ScenarioEntry entry = null;

        for (i = 0; i < m; ++i) {
            entry = getEntryForScenarioName(scenarioList[i].name);

            if (entry == null) continue;
            entry.transform.SetAsLastSibling();
        }
    }
    /// <summary>
    /// Returns the first entry whose scenario name equals name, or null for a null name or no
    /// match.
    /// </summary>
    protected ScenarioEntry getEntryForScenarioName(string name) {
        if (name == null) return null;

        int i, m = pScenarioEntries.Count;
        for (i = 0; i < m; ++i) {
            if (pScenarioEntries[i].scenario.name == name)
                return pScenarioEntries[i];
        }

        return null;
    }

    /// <summary>
    /// Finds the entry by reference, selects it and turns its toggle on; if none matches, only the
    /// background is refreshed for the current selectedScenario.
    /// </summary>
    public void selectScenario(ScenarioModel scenario) {
        ScenarioEntry entry = null;
        int i, m = pScenarioEntries.Count;
        for (i = 0; i < m; ++i) {
            entry = pScenarioEntries[i];
            if (entry == null) continue;

            if (entry.scenario == scenario) {
                entry.select();
                entry.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                if (scenario != selectedScenario) {
                    selectedScenario = scenario;
                }
                break;
            }
        }
        updateBackground();
    }
    public void selectScenario(int index) {
        ScenarioEntry entry = null;

        // An empty list or an out-of-range index returns before the background is touched.
        if (index >= pScenarioEntries.Count || index < 0) return;

        entry = pScenarioEntries[index];
        entry.select();
        entry.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
        if (entry.scenario != selectedScenario) {
            selectedScenario = entry.scenario;
        }
        updateBackground();
    }
    /// <summary>
    /// Entry selection callback: it makes the scenario current and refreshes localization before
    /// L.str reads its texts. The description is shown as short text, a "_" line, then long text.
    /// </summary>
    protected void onScenarioSelected(ScenarioModel scenario) {
        GM.sc.Current = scenario;
        GM.sc.updateLocalization();

        string shortDesc = L.str(scenario.shortDescription);
        string description = L.str(scenario.longDescription);

        if (scenarioDescription != null) {
            scenarioDescription.text = shortDesc + "\n\n_\n\n" + description;
        }

        selectedScenario = scenario;
        updateBackground();
        updateSides();

        // Setting the anchored y to 0 scrolls the description back to its top for each new
        // scenario.
        descTransform.anchoredPosition = new Vector2(descTransform.anchoredPosition.x, 0.0f);
    }
    /// <summary>
    /// A null selection clears the background; a texture that fails to load leaves the previous one
    /// showing.
    /// </summary>
    protected void updateBackground() {

        if (selectedScenario == null) {
            subMenuCommon.SetBackground(null);
            return;
        }

        Texture2D background = MonoSingleton<AssetManager>.Instance.loadTexture(selectedScenario.pathToScenarioGraphx(selectedScenario.backgroundMap), false, true, false, true, false);

        if (background != null) {
            subMenuCommon.SetBackground(background);
        }
    }

    /// <summary>
    /// Reloads the current scenario's sides, then fills one NationEntry per player, in sideOrder
    /// order, and hides slots beyond the player count. The first player whose side is not aiOnly
    /// becomes Human and the rest Computer. With sideOrder giving A (aiOnly), B, C, that yields A
    /// Computer, B Human, C Computer.
    /// </summary>
    public void updateSides() {
        if (GM.sc == null || GM.sc.Current == null) { return; }

        GM.sc.loadNewPlayersSides(true);

        GM.sc.initCurrentPlayer();
        if (GM.players == null) { return; }

        NationEntry entry = null;
        int i, n = GM.players.count;
        bool atLeastOneHuman = false;
        Player player;

        for (i = 0; i < sides.Length; i++) {
            if (i >= n) {
                sides[i].gameObject.SetActive(false);
                continue;
            }

            sides[i].gameObject.SetActive(true);

            player = GM.players.with(GM.nationSides[GM.currentScenario.sideOrder[i]]);

            if (atLeastOneHuman || player.nationSide.aiOnly) {
                player.playerType = PlayerType.Computer;
            } else {
                player.playerType = PlayerType.Human;
                atLeastOneHuman = true;
            }
            // Every player gets the local email, so none count as email players and
            // numEmailPlayers is reset to 0.
            player.matchIdentifier = GM.userProfile.userEmail;

            entry = sides[i];

            if (entry == null) continue;

            entry.updatePlayer(player);
            entry.onSelect = onSelectedPlayer;
            entry.onAISelected = onAISelected;
            entry.onHumanSelected = onHumanSelected;
            entry.onEmailSelected = onEmailSelected;
            // The email option stays off for the first slot and for tutorial scenarios.
            entry.enableEmail(i != 0 && !GM.currentScenario.tutorial);
            numEmailPlayers = 0;
        }
    }
    /// <summary>
    /// Makes the chosen player the only local Human: every other player is set to Computer in the
    /// model and each other NationEntry is switched to AI.
    /// </summary>
    protected void onSelectedPlayer(Player player) {
        if (GM.players == null || player == null) return;

        onHumanSelected(player);

        int i, m = GM.players.count;
        for (i = 0; i < m; ++i) {
            if (GM.players[i] == null
                || GM.players[i] == player) continue;
            GM.players[i].playerType = PlayerType.Computer;
        }

        if (sides == null) return;

        m = sides.Length;
        NationEntry entry = null;

        for (i = 0; i < m; ++i) {
            entry = sides[i];
            if (entry == null || entry.player == player) continue;

            entry.selectAI();
        }
    }
    protected void onAISelected(Player player) {
        if (player != null) {
            // The check runs before the type and identifier change, because afterwards the player
            // would no longer count as an email human and the counter would stay too high.
            if (isEmailHuman(player)) {
                numEmailPlayers--;
            }

            player.playerType = PlayerType.Computer;
            player.matchIdentifier = GM.userProfile.userEmail;
        }
    }
    protected void onHumanSelected(Player player) {
        if (player != null) {
            if (isEmailHuman(player)) {
                numEmailPlayers--;
            }

            player.playerType = PlayerType.Human;
            player.matchIdentifier = GM.userProfile.userEmail;
        }
    }
    protected void onEmailSelected(Player player) {
        if (player != null) {
            // Counting only when the player was not already an email human keeps repeated email
            // selections from counting twice.
            if (!isEmailHuman(player)) {
                numEmailPlayers++;
            }

            player.playerType = PlayerType.Human;
            // Any identifier other than the local email is what makes isEmailHuman true for this
            // player.
            player.matchIdentifier = "<MissingData>";
        }
    }
    private bool isEmailHuman(Player player) {
        return player.playerType == PlayerType.Human
                && player.matchIdentifier != GM.userProfile.userEmail;
    }

    /// <summary>
    /// With email players present, the button is disabled until the window's cancel callback runs.
    /// The first side in sideOrder gets the local email, and every player with a different
    /// identifier is handed to the PBEM window.
    /// </summary>
    public void onStartGamePressed() {
        if (numEmailPlayers > 0) {
            okButton.interactable = false;

            List<Player> emailPlayers = new List<Player>();

            Player player;

            //Add local human
            player = GM.players.with(GM.nationSides[GM.currentScenario.sideOrder[0]]);
            player.matchIdentifier = GM.userProfile.userEmail;

            //Add remote human players
            for (int i = 0; i < GM.players.count; i++) {
                player = GM.players[i];
                if (player != null && player.matchIdentifier != GM.userProfile.userEmail) {
                    emailPlayers.Add(player);
                }
            }

            newPBEMMatchWindow.init(emailPlayers, onStartGamePBEM, onPBEMGameConfigCancelled);
            newPBEMMatchWindow.open();
        } else {
            // With no email players the battle starts at once.
            if (onStartBattleEvent != null) {
                onStartBattleEvent();
            }
        }
    }
    public void onPBEMGameConfigCancelled() {
        okButton.interactable = true;
    }
    public void showPBEMManual() {
        GlobalManager.Instance.showPBEMManual();
    }
    public void showScenarioInformation() {
        // Hands the scenario over through GlobalManager and pushes the description scene; does
        // nothing when no scenario is selected.
        if (selectedScenario != null) {
            GlobalManager.Instance.scenarioForDescription = selectedScenario;
            GlobalManager.Instance.sceneLoader.pushScene
                (SharedData.sceneNameGUIScenarioDescription, true, true);
        }
    }
    /// <summary>
    /// An empty match name falls back to the scenario name. Walking from index 1, each computer
    /// player takes the identifier of the nearest human before it: identifiers [L, AI, R, AI]
    /// become [L, L, R, R].
    /// </summary>
    protected void onStartGamePBEM(string matchName) {
        if (TextUtil.isNullOrEmpty(matchName)) {
            GM.sc.Current.match.name = GM.sc.Current.name;
        } else {
            GM.sc.Current.match.name = matchName;
        }
        GM.sc.Current.match.type = MatchType.Email;

        string matchId = GM.userProfile.userEmail;
        GM.players[0].matchIdentifier = matchId;

        for (int i = 1; i < GM.players.count; i++) {
            if (GM.players[i].isComputer) {
                GM.players[i].matchIdentifier = matchId;
            } else {
                matchId = GM.players[i].matchIdentifier;
            }
        }

        if (onStartBattleEvent != null) {
            onStartBattleEvent();
        }
    }
    /// <summary>
    /// Returns a new list, or null for null input. With tutosOnTop, tutorials come first because
    /// false sorts before true on !tutorial. Then come earlier start dates, more turns first and
    /// long name ascending.
    /// </summary>
    protected List<ScenarioModel> sortScenarios(List<ScenarioModel> list, bool tutosOnTop) {
        if (list == null) return null;

        List<ScenarioModel> sorted = null;

        if (tutosOnTop) {
            sorted = list.OrderBy(s => !s.tutorial)
                .ThenBy(s => s.startDate)
                .ThenByDescending(s => s.TrueNumberOfTurns)
                .ThenBy(s => s.longName).ToList();
        } else {
            sorted = list.OrderBy(s => s.startDate)
                .ThenByDescending(s => s.TrueNumberOfTurns)
                .ThenBy(s => s.longName).ToList();
        }

        return sorted;
    }
    void OnDestroy() {
    }
}
