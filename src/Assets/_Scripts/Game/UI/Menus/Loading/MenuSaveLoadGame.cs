/*
 * Shows a menu that lists saved games in two panels, one for local saves and one for play-by-email
 * matches, and either saves the current game or lets the player pick a save to load, depending on
 * loadMode. The first time the menu is shown, onLoad clears both panels and rebuilds them.
 * displaySaves reads each save directory's scenario, players and phases files, filters them by
 * match type and id, and adds one entry per save. displayEmailMatches groups saves by email match
 * and shows only the latest save of each match. The tab handlers set displayedMatchType, and
 * updateRoots then chooses which panel and tab button are active. Saving goes through onSave,
 * which asks before overwriting; okOverwriteSave then reuses the name kept in pLastSaveName.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuSaveLoadGame : PELVABEXMenu {
	public Button localTabButton;
	public Button emailTabButton;
	public Transform localMatchesRoot;
	public Transform emailMatchesRoot;
	public InputField inputField;
	/// <summary>
	/// Chooses which click callback each local entry gets and is passed on to the entry's update.
	/// </summary>
	public bool loadMode;
	public Button saveButton;
	public Button emailRefreshMatches;
	public GameObject pbemNotificationIcon;
	/// <summary>
	/// Set after the first onLoad, so later calls to show keep the lists already built.
	/// </summary>
	protected bool isLoaded = false;
	/// <summary>
	/// Kept in step with the input field by onInputFieldChanged, so the Enter key in Update saves
	/// only when a name has been typed.
	/// </summary>
	protected bool canValidate = false;
	/// <summary>
	/// Drives updateRoots, the choice of panel in rootForCurrentMatchType, and the pbem flag on
	/// entries added by saving.
	/// </summary>
	protected MatchType displayedMatchType = MatchType.Local;
	/// <summary>
	/// Holds the result of the last GM.sc.updateEmailMatches call made by displayEmailMatches.
	/// </summary>
	protected GameMatch[] emailMatches;
	/// <summary>
	/// Stores the name from the last onSave so okOverwriteSave can use it once the overwrite dialog
	/// is confirmed.
	/// </summary>
	protected string pLastSaveName = string.Empty;
	
	/// <summary>
	/// Raised when the email tab opens and when the email list is refreshed.
	/// </summary>
	public event CommonDelegates.VoidDelegate onNewPBEMSavesDisplayedEvent;
	
	/// <summary>
	/// The tab buttons are only visible in pbem mode, so outside it the menu stays on the local
	/// panel that onLoad selects.
	/// </summary>
	void Start() {
		updateRoots();

		if (localTabButton != null) {
			localTabButton.gameObject.SetActive(SharedData.pbemMode);
		}
		if (emailTabButton != null) {
			emailTabButton.gameObject.SetActive(SharedData.pbemMode);
		}

		if (inputField != null) {
			// Each typed character is passed to validateCharForFilesystem, and the character it
			// returns is what the field inserts; in Unity's InputField, returning '\0' rejects the
			// character.
			inputField.onValidateInput += ((string input, int charIndex, char addedChar) => {
				return SystemUtil.validateCharForFilesystem(addedChar);
			});
		}

		if (pbemNotificationIcon != null) {
			pbemNotificationIcon.SetActive(GM.sc.HasNewPbemSaves);
		}
	}

	/// <summary>
	/// The tab that is shown has its button made non-interactable so it reads as selected. The two
	/// checks are separate, so any match type other than Local or Email hides both panels and
	/// enables both buttons. The refresh button is only visible with the email panel.
	/// </summary>
	protected void updateRoots() {
		if (displayedMatchType == MatchType.Local) {
			if (localTabButton != null) {
				localTabButton.interactable = false;
			}
			if (localMatchesRoot != null) {
				localMatchesRoot.gameObject.SetActive(true);
			}
		} else {
			if (localTabButton != null) {
				localTabButton.interactable = true;
			}
			if (localMatchesRoot != null) {
				localMatchesRoot.gameObject.SetActive(false);
			}
		}
		
		if (displayedMatchType == MatchType.Email) {
			if (emailTabButton != null) {
				emailTabButton.interactable = false;
			}
			if (emailMatchesRoot != null) {
				emailMatchesRoot.gameObject.SetActive(true);
			}
			if (emailRefreshMatches != null) {
				emailRefreshMatches.gameObject.SetActive(true);
			}
		} else {
			if (emailTabButton != null) {
				emailTabButton.interactable = true;
			}
			if (emailMatchesRoot != null) {
				emailMatchesRoot.gameObject.SetActive(false);
			}
			if (emailRefreshMatches != null) {
				emailRefreshMatches.gameObject.SetActive(false);
			}
		}
	}

	void Update() {
		if (isDisplayed && inputField != null && inputField.isFocused && canValidate) {
			// Return is caught on key release but KeypadEnter on key press, so either key triggers
			// one save per press.
			if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
				onSave();
			}
		}
	}

	/// <summary>
	/// The base class is called first; then the lists are built on the first show only.
	/// </summary>
	public override void show(bool state = true) {
		base.show(state);

		if (state && !isLoaded) {
			onLoad();
			isLoaded = true;
		}
	}
	
	public void onTabLocal() {
		displayedMatchType = MatchType.Local;
		updateRoots();
	}

	public void onTabEmail() {
		// A missing user email or a missing saves path stops the switch with an alert. A path that
		// does not exist only raises an alert, and the tab still switches.
		if (TextUtil.isNullOrEmpty(GM.userProfile.userEmail)) {
			MonoSingleton<AlertManager>.Instance.alertCannotLoadPBEMUserDetails();
			return;
		}

		if (TextUtil.isNullOrEmpty(GM.userProfile.pathToPBEMSavesDir)) {
			MonoSingleton<AlertManager>.Instance.alertCannotLoadPBEMMissingPath();
			return;
		}

		if (!Directory.Exists(GM.userProfile.pathToPBEMSavesDir)) {
			MonoSingleton<AlertManager>.Instance.alertInvalidPBEMPath();
		}

		if (pbemNotificationIcon != null) {
			pbemNotificationIcon.SetActive(false);
		}
		
		// Remove all the new status on the pbem saves
		onNewPBEMSavesDisplayedEvent?.Invoke();

		displayedMatchType = MatchType.Email;
		updateRoots();
	}

	public void onRefreshPBEMList() {
		displayEmailMatches();
		onNewPBEMSavesDisplayedEvent?.Invoke();
	}

	public void onOpenSavesFolder() {
		string path;
		if (displayedMatchType == MatchType.Email) {
			path = GM.userProfile.pathToPBEMSavesDir;
			if (!Directory.Exists(path)) {
				MonoSingleton<AlertManager>.Instance.alertInvalidPBEMPath();
				return;
			}
		} else {
			path = PathGameData.PathToSavesDir;
		}

		// In the editor, spaces in the path are encoded as %20 before it is turned into a file
		// URL.
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
			path = path.Replace(" ", "%20");
		}
		
		Debug.Log("Telling system to open URL file://" + path);
		Application.OpenURL("file://" + path);
	}

	/// <summary>
	/// Resets to the local tab and fills both panels. The save button stays disabled until a name
	/// is typed or a local entry is clicked.
	/// </summary>
	public void onLoad() {
		clearRoot(localMatchesRoot);
		clearRoot(emailMatchesRoot);
		
		displayedMatchType = MatchType.Local;
		
		displayLocalSaves();
		displayEmailMatches();
		updateRoots();

		if (saveButton != null) {
			saveButton.interactable = false;
		}
	}

	protected void displayLocalSaves() {
		displaySaves (localMatchesRoot, null);
	}

	/// <summary>
	/// Used when a match entry asks for its saves to be expanded into transform t; only saves whose
	/// current player is this user are marked playable.
	/// </summary>
	protected void displayMatchSaves(GameMatch match, Transform t) {
		if (t == null || match == null) {
			return;
		}

		displaySaves (t, match, true);
	}

	/// <summary>
	/// With no match, the candidates are every directory in the local saves dir. With a match, they
	/// come from match.savesPath. Each directory must hold loadable scenario, players and phases
	/// files and match the expected type and id, or it is skipped.
	/// </summary>
	protected void displaySaves(Transform root, GameMatch match=null, bool localPlayersOnly=false) {
		bool isPBEMSave = false;
		if (root == null) {
			return;
		}
		
		clearRoot(root);

		MatchType type = (match == null) ? MatchType.Local : match.type;
		// For the local listing, matchId keeps its default value, so the id filter below is
		// skipped and only the match type is checked.
		Guid matchId = (match != null) ? match.id : new Guid();

		DirectoryInfo[] dirs;
		if (match == null) {
			dirs = SystemUtil.getAllDirNameFromPath (PathGameData.PathToSavesDir);
			if (dirs == null) {
				return;
			}
		} else {
			isPBEMSave = true;
			if (ListUtil.isNullOrEmpty (match.savesPath)) {
				return;
			}
			List<DirectoryInfo> dirList = new List<DirectoryInfo>();
			for (int k = 0, count = match.savesPath.Count; k < count; k++) {
				dirList.Add(new DirectoryInfo(match.savesPath[k]));
			}
			dirs = dirList.ToArray();
		}

		int numDirs = dirs.Length;
		ScenarioModel tempScenario = null;
		ScenarioModel originalScenario = null;
		PlayerController playerController = null;
		NationSideController nationSideController = null;
		PhaseController phaseController = null;

		var scenModels = new List<ScenarioModel>();
		var sortModels = new List<SaveMetaData>();
		var scenToPlayer = new Dictionary<ScenarioModel, PlayerController>();
		var scenToSide = new Dictionary<ScenarioModel, NationSide>();
		var scenToPhase = new Dictionary<ScenarioModel, GamePhaseType>();
		var scenToDirName = new Dictionary<ScenarioModel, string>();
		
		for (int k = 0; k < numDirs; k++) {
			var pathToFile = PathGameData.PathToSaveDir (dirs [k].Name, match);
			tempScenario = new ScenarioModel (string.Empty);
			playerController = null;
			phaseController = null;
			nationSideController = null;
			
			if (!ScenarioController.loadScenarioFile (SystemUtil.combinePath (pathToFile, PathGameData.ScenarioDataFileName), true, out tempScenario)) {
				continue;
			}
			
			originalScenario = GM.sc [tempScenario.name];
			if (originalScenario != null) {
				// Saves take their base directory from the registered scenario with the same name,
				// because the nations file is read from that directory. If no such scenario
				// exists, the path is empty and the nations load below is expected to fail.
				tempScenario.baseDirPath = originalScenario.baseDirPath;
			} else {
				tempScenario.baseDirPath = string.Empty;
			}
			
			if (tempScenario.match.type != type) {
				continue;
			}
			
			if (matchId != new Guid () && tempScenario.match.id != matchId) {
				continue;
			}
			
			if (!DatabaseManager.load<PlayerController>(SystemUtil.combinePath (pathToFile, PathGameData.PlayersDataFileName), out playerController, true)) {
				continue;
			}
			
			if (!DatabaseManager.load<PhaseController> (SystemUtil.combinePath (pathToFile, PathGameData.PhasesDataFileName), out phaseController, true)) {
				continue;
			}
			
			// A missing nations file does not skip the save: the side becomes null and
			// playerNumber becomes -1.
			if (!DatabaseManager.load<NationSideController>(SystemUtil.combinePath(tempScenario.baseDirPath, PathGameData.NationsDataFileName), out nationSideController, false)) {
				nationSideController = null;
			}

			scenToPlayer[tempScenario] = playerController;
			if (nationSideController != null) {
				scenToSide[tempScenario] = nationSideController[playerController.current.nationSide.id];
			} else {
				scenToSide[tempScenario] = null;
			}
			scenToPhase[tempScenario] = phaseController.current.type;
			scenToDirName[tempScenario] = dirs[k].Name;

			SaveMetaData metadata = new SaveMetaData();
			metadata.scenario = tempScenario;
			metadata.turnNumber = tempScenario.currentTurn;
			metadata.phaseNumber = phaseController.orderIndexOf(phaseController.currentPhaseType);
			if (nationSideController != null && playerController.current != null && playerController.current.nationSide != null) {
				metadata.playerNumber = nationSideController.indexOf(playerController.current.nationSide);
			} else {
				metadata.playerNumber = -1;
			}
			
			scenModels.Add(tempScenario);
			sortModels.Add(metadata);
		}

		// PBEM saves are ordered by turn, then player, then phase, then last played. For example,
		// (turn 3, player 1), (turn 2, player 1) and (turn 3, player 0) become turn2/p1, turn3/p0,
		// turn3/p1. Local saves are ordered only by lastDatePlayed, ascending.
		if (isPBEMSave) {
			sortModels = sortModels.OrderBy(save => save.turnNumber).ThenBy(save => save.playerNumber).ThenBy(save => save.phaseNumber).ThenBy(save => save.scenario.lastDatePlayed).ToList();
		} else {
			scenModels.Sort((x, y) => x.lastDatePlayed.CompareTo(y.lastDatePlayed));
		}

		// Entries are added in sorted order, and each one becomes the first sibling, so the last
		// one added ends up on top. For example, saves played Monday, Tuesday and Wednesday are
		// listed Wednesday first. scenModels and sortModels always have the same count, because
		// both lists get an item at the same time.
		for (int k = 0; k < scenModels.Count; k++) {
			if (isPBEMSave) {
				tempScenario = sortModels[k].scenario;
			} else {
				tempScenario = scenModels[k];
			}
			
			playerController = scenToPlayer[tempScenario];
			
			// Without localPlayersOnly, every save is playable. With it, a save is playable only
			// if its current player's matchIdentifier equals the user's email.
			var hasMyPlayersState = !localPlayersOnly || playerController.current.matchIdentifier == GM.userProfile.userEmail;
			var saveEntry = addLocalEntry(root, scenToDirName[tempScenario], tempScenario, GM.sc[tempScenario.name], scenToSide[tempScenario], scenToPhase[tempScenario], match != null, hasMyPlayersState);
			// For a match, the last entry added is the latest save in turn order, now the top of
			// the list, and it cannot be deleted.
			if (match != null && k == scenModels.Count - 1 && saveEntry != null) {
				saveEntry.enableDelete(false);
			}
		}

		scenModels = null;
		sortModels = null;
	}

	/// <summary>
	/// For each email match, loads every save in match.savesPath, sorts them in the same turn,
	/// player, phase and date order as displaySaves, and keeps only the last one. The matches are
	/// then ordered by that save's lastDatePlayed, so the most recently played match ends up on
	/// top.
	/// </summary>
	public void displayEmailMatches() {
		if (emailMatchesRoot == null) {
			return;
		}

		clearRoot(emailMatchesRoot);
		
		emailMatches = GM.sc.updateEmailMatches();
		int matchCount = (emailMatches == null) ? 0 : emailMatches.Length;
		int matchSaveCount;
		
		string pathToFile = string.Empty;
		ScenarioModel tempScenario = null;
		ScenarioModel originalScenario = null;
		PlayerController playerController = null;
		PhaseController phaseController = null;
		NationSideController nationSideController = null;
		GameMatch match;
		
		var scenModels = new List<ScenarioModel>();
		var sortModels = new List<SaveMetaData>();
		var scenToMatch = new Dictionary<ScenarioModel, GameMatch>();
		var scenToPlayer = new Dictionary<ScenarioModel, PlayerController>();
		var scenToSide = new Dictionary<ScenarioModel, NationSide>();
		var scenToPhase = new Dictionary<ScenarioModel, GamePhaseType>();
		
		for (int k = 0; k < matchCount; k++) {
			match = emailMatches[k];
			if (match == null || ListUtil.isNullOrEmpty(match.savesPath)) {
				continue;
			}
			
			matchSaveCount = match.savesPath.Count;
			// The per-match list is emptied so earlier matches' saves don't take part in this
			// match's sort.
			sortModels.Clear();
			
			for (int i = 0; i < matchSaveCount; i++) {
				pathToFile = PathGameData.PathToSaveDir(new DirectoryInfo(match.savesPath[i]).Name, match);
				tempScenario = new ScenarioModel (string.Empty);
				
				if (!ScenarioController.loadScenarioFile (SystemUtil.combinePath (pathToFile, PathGameData.ScenarioDataFileName), true, out tempScenario)) {
					continue;
				}
				
				originalScenario = GM.sc [tempScenario.name];
				if (originalScenario != null) {
					tempScenario.baseDirPath = originalScenario.baseDirPath;
				} else {
					tempScenario.baseDirPath = string.Empty;
				}
				
				if (tempScenario.match.type != MatchType.Email) {
					continue;
				}
				
				playerController = null;
				phaseController = null;

				if (!DatabaseManager.load<PlayerController>(SystemUtil.combinePath (pathToFile, PathGameData.PlayersDataFileName), out playerController, true)) {
					continue;
				}

				if (!DatabaseManager.load<PhaseController> (SystemUtil.combinePath (pathToFile, PathGameData.PhasesDataFileName), out phaseController, true)) {
					continue;
				}

				if (!DatabaseManager.load<NationSideController>(SystemUtil.combinePath(tempScenario.baseDirPath, PathGameData.NationsDataFileName), out nationSideController, false)) {
					nationSideController = null;
				}

				SaveMetaData metadata = new SaveMetaData();
				metadata.scenario = tempScenario;
				metadata.playerController = playerController;
				metadata.phaseController = phaseController;
				metadata.nationSideController = nationSideController;
				metadata.turnNumber = tempScenario.currentTurn;
				metadata.phaseNumber = phaseController.orderIndexOf(phaseController.currentPhaseType);
				if (nationSideController != null && playerController.current != null && playerController.current.nationSide != null) {
					metadata.playerNumber = nationSideController.indexOf(playerController.current.nationSide);
				} else {
					metadata.playerNumber = -1;
				}
				
				sortModels.Add(metadata);
			}

			// A match with no loadable email saves gets no entry.
			if (sortModels.Count == 0) {
				continue;
			}

			sortModels = sortModels.OrderBy(save => save.turnNumber).ThenBy(save => save.playerNumber).ThenBy(save => save.phaseNumber).ThenBy(save => save.scenario.lastDatePlayed).ToList();
			
			var lastSave = sortModels.Last();
			tempScenario = lastSave.scenario;
			playerController = lastSave.playerController;
			phaseController = lastSave.phaseController;
			nationSideController = lastSave.nationSideController;
			
			scenModels.Add(tempScenario);
			scenToMatch[tempScenario] = match;
			scenToPlayer[tempScenario] = playerController;
			if (nationSideController != null) {
				scenToSide[tempScenario] = nationSideController[playerController.current.nationSide.id];
			} else {
				scenToSide[tempScenario] = null;
			}
			scenToPhase[tempScenario] = phaseController.current.type;
		}
		
		scenModels.Sort((x, y) => x.lastDatePlayed.CompareTo(y.lastDatePlayed));
		var windowsCount = scenModels.Count;
		for (int k = 0; k < windowsCount; k++) {
			tempScenario = scenModels[k];
			playerController = scenToPlayer[tempScenario];
			match = scenToMatch[tempScenario];
			originalScenario = GM.sc [tempScenario.name];

			// isMyTurn makes the entry playable only when the current player's matchIdentifier
			// equals the user's email.
			var isMyTurn = playerController.current.matchIdentifier == GM.userProfile.userEmail;
			// A match is flagged new only while the global new-saves flag is set and its id is in
			// the new-match set.
			var isNew = GM.sc.HasNewPbemSaves && GM.sc.NewPbemMatches.Contains(match.id);
			
			addEmailEntry(emailMatchesRoot, match, tempScenario, originalScenario, playerController.players, scenToSide[tempScenario], scenToPhase[tempScenario], isMyTurn, isNew);
		}
		
		scenModels = null;
		sortModels = null;
	}

	/// <summary>
	/// An empty name raises an alert. An existing save directory triggers a confirm dialog whose OK
	/// handler is okOverwriteSave. Otherwise the last-save details are written to the user profile,
	/// the game is saved, and an entry is added at the top of the panel being shown.
	/// </summary>
	public void onSave() {
		if (inputField == null) {
			return;
		}

		if (String.IsNullOrEmpty(inputField.text)) {
			MonoSingleton<AlertManager>.Instance.alertSaveNameNeeded(null);
			return;
		}

		string fileName = inputField.text;
		pLastSaveName = fileName;
		string pathToFile = PathGameData.PathToSaveDir(fileName, GM.currentScenario.match);

		if (SystemUtil.dirExists(pathToFile)) {
			MonoSingleton<AlertManager>.Instance.alertOverwriteSavedGame (new SimpleMsBoxEvent (okOverwriteSave), new SimpleMsBoxEvent (cancelOverwriteSave));
		} else {
			GM.userProfile.lastSave = fileName;
			GM.userProfile.lastMatchType = GM.currentScenario.match.type;
			GM.userProfile.lastMatchName = GM.currentScenario.match.name;
			GM.userProfile.lastMatchId = GM.currentScenario.match.id;
			MonoSingleton<GlobalManager>.Instance.save(pathToFile);
			addLocalEntry(rootForCurrentMatchType, fileName, GM.currentScenario, GM.currentScenario, GM.currentPlayer.nationSide, GM.currentPhase.type, displayedMatchType == MatchType.Email, true);
		}
	}

	/// <summary>
	/// The old entry with the same name is removed before saving, so the list does not show the
	/// name twice after the overwrite.
	/// </summary>
	protected void okOverwriteSave() {
		string pathToFile = PathGameData.PathToSaveDir(pLastSaveName, GM.currentScenario.match);
		GM.userProfile.lastSave = pLastSaveName;
		GM.userProfile.lastMatchType = GM.currentScenario.match.type;
		GM.userProfile.lastMatchName = GM.currentScenario.match.name;
		GM.userProfile.lastMatchId = GM.currentScenario.match.id;
		removeEntry(rootForCurrentMatchType, pLastSaveName);
		MonoSingleton<GlobalManager>.Instance.save(pathToFile);
		addLocalEntry(rootForCurrentMatchType, pLastSaveName, GM.currentScenario, GM.currentScenario, GM.currentPlayer.nationSide, GM.currentPhase.type, displayedMatchType == MatchType.Email, true);
	}

	/// <summary>
	/// Does nothing: the existing save and its entry stay as they are, and pLastSaveName keeps the
	/// rejected name.
	/// </summary>
	protected void cancelOverwriteSave() {

	}

	/// <summary>
	/// Returns null for match types other than Local and Email; removeEntry and addLocalEntry then
	/// return without doing anything.
	/// </summary>
	protected Transform rootForCurrentMatchType {
		get {
			if (displayedMatchType == MatchType.Local) {
				return localMatchesRoot;
			}
			if (displayedMatchType == MatchType.Email) {
				return emailMatchesRoot;
			}

			return null;
		}
	}

	/// <summary>
	/// Scans children from the last to the first and deletes only the first entry whose shown save
	/// name matches exactly.
	/// </summary>
	protected void removeEntry(Transform parent, string saveName) {
		if (parent == null) {
			return;
		}

		bool found = false;
		SaveLoadListEntry listEntry = null;
		for (int k = parent.childCount - 1; k >= 0 && !found; k--) {
			listEntry = parent.GetChild(k).GetComponent<SaveLoadListEntry>();
			if (listEntry != null && listEntry.saveName.text == saveName) {
				listEntry.delete(true);
				break;
			}
		}
	}

	/// <summary>
	/// Unity defers Destroy until the end of the frame, so children are still counted under root
	/// until then.
	/// </summary>
	protected void clearRoot(Transform root) {
		if (root == null) {
			return;
		}
		foreach (Transform child in root) {
			Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Returns null if the prefab can't be loaded or there is no parent. Passing false to SetParent
	/// keeps the prefab's local layout, and SetAsFirstSibling puts each new entry at the top.
	/// </summary>
	protected SaveLoadListEntry addLocalEntry(Transform parent, string saveName, ScenarioModel scenario, ScenarioModel originalScenario, NationSide currentSide, GamePhaseType phaseType, bool pbem, bool playable) {
		var saveListEntry = MonoSingleton<AssetManager>.Instance.loadPrefab<SaveLoadListEntry> (PathGameData.PrefabsSaveLoadListEntryPath);
		if (saveListEntry == null || parent == null) {
			return null;
		}

		if (saveListEntry == null) {
			return null;
		}
		
		saveListEntry.update(saveName, scenario, originalScenario, currentSide, phaseType, loadMode, pbem, playable);
		if (loadMode) {
			saveListEntry.onClickCallback = onEntryClickedLoadMode;
		} else {
			saveListEntry.onClickCallback = onEntryClickedSaveMode;
		}

		saveListEntry.transform.SetParent (parent, false);
		saveListEntry.transform.SetAsFirstSibling();
		return saveListEntry;
	}

	/// <summary>
	/// Match entries always get the load-mode click callback, whatever loadMode is. Their save-list
	/// callback expands that match's saves into a transform the entry provides.
	/// </summary>
	protected bool addEmailEntry(Transform parent, GameMatch match, ScenarioModel scenario, ScenarioModel originalScenario, List<Player> players, NationSide currentSide, GamePhaseType phaseType, bool playable, bool isNew) {
		if (parent == null || match == null) {
			return false;
		}
		var matchListEntry = MonoSingleton<AssetManager>.Instance.loadPrefab<MatchListEntry> (PathGameData.PrefabsLoadMatchEntryPath);
		if (matchListEntry == null) {
			return false;
		}
		
		matchListEntry.update (match, scenario, originalScenario, players, currentSide, phaseType, playable, isNew);
		matchListEntry.onClickCallback = onEntryClickedLoadMode;
		matchListEntry.onSaveListClickedCallback = onPBEMSaveListClicked;
		matchListEntry.transform.SetParent (parent, false);
		matchListEntry.transform.SetAsFirstSibling();
		return true;
	}

	/// <summary>
	/// Fills the name field with the clicked save's name and enables the save button, so saving to
	/// that name goes through the overwrite prompt.
	/// </summary>
	public void onEntryClickedSaveMode(string saveName) {
		if (inputField != null && !TextUtil.isNullOrEmpty(saveName)) {
			inputField.text = saveName;
			if (saveButton != null) {
				saveButton.interactable = true;
			}
		}
	}

	/// <summary>
	/// The saveName is not used here: the method makes both panels non-interactable through their
	/// CanvasGroups, so no second entry can be picked.
	/// </summary>
	public void onEntryClickedLoadMode(string saveName) {
		CanvasGroup group;

		if (localMatchesRoot != null) {
			group = localMatchesRoot.GetComponent<CanvasGroup>();
			if (group != null) {
				group.interactable = false;
			}
		}

		if (emailMatchesRoot != null) {
			group = emailMatchesRoot.GetComponent<CanvasGroup>();
			if (group != null) {
				group.interactable = false;
			}
		}
	}

	public void onPBEMSaveListClicked(GameMatch match, Transform t) {
		displayMatchSaves (match, t);
	}

	/// <summary>
	/// If either the save button or the input field is missing, nothing changes and canValidate
	/// stays false, so Enter never saves.
	/// </summary>
	public void onInputFieldChanged() {
		if (saveButton != null && inputField != null) {
			if (!TextUtil.isNullOrEmpty(inputField.text)) {
				saveButton.interactable = true;
				canValidate = true;
			} else {
				saveButton.interactable = false;
				canValidate = false;
			}
		}
	}
}
