/*
 * Walks the user through choosing a play-by-email opponent for each player in turn, then a match
 * name. init stores the players and callbacks and fills the opponent list from the profile's saved
 * opponents; selecting an entry enables the validate button. onOpponentValidated writes the chosen
 * opponent's email into the current player's matchIdentifier and moves on to the next player.
 * After the last player it needs a non-empty, unused match name, passes that name to the validate
 * callback, and calls close, which resets all state, hides the window and then runs the cancel
 * callback. New opponents typed into the fields are checked, stored in the profile, saved and
 * added to the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewPBEMGameWindow : MonoBehaviour {

	/// <summary>
	/// Holds the entries under opponentsRoot in creation order; initForCurrentPlayer selects
	/// entries[0].
	/// </summary>
	protected List<PBEMOpponentListEntry> entries = new List<PBEMOpponentListEntry>();

	public RawImage playerFlag;
	public InputField newOpponentName;
	public InputField newOpponentEmail;
	public Button addNewOpponentButton;
	public Button validateOpponentButton;
	public Transform opponentsRoot;
	public InputField matchNameInput;
	public ToggleGroup toggleGroup;

	private List<Player> playersToAssign;
	private Player currentPlayer;
	private CommonDelegates.StringDelegate onValidateCallback;
	private CommonDelegates.VoidDelegate onCancelCallback;

	/// <summary>
	/// Position in playersToAssign of the player whose opponent is being chosen; only
	/// onOpponentValidated advances it.
	/// </summary>
	private int currentPlayerIndex = 0;
	private PBEMOpponentListEntry currentOpponentEntry;

	protected ColorBlock errorColorBlock;


//	=============================================================================================
	#region UNITY/UI

	void Awake() {

		// Each typed character is replaced by what SystemUtil.validateCharForFilesystem returns;
		// in Unity, returning '\0' drops the character.
		matchNameInput.onValidateInput += (string input, int charIndex, char addedChar) => {
			return SystemUtil.validateCharForFilesystem(addedChar);
		};

		// Pale red colours applied to matchNameInput when the match name is missing or already
		// taken.
		this.errorColorBlock = ColorBlock.defaultColorBlock;
		this.errorColorBlock.normalColor = new Color(1f, 0.7f, 0.7f);
		this.errorColorBlock.highlightedColor = new Color(1f, 0.7f, 0.7f);
		this.errorColorBlock.pressedColor = new Color(1f, 0.7f, 0.7f);
	}

	#endregion

//	=============================================================================================
	#region PUBLIC

	public void open() {
		gameObject.SetActive(true);
	}

	public void close() {

		// destroy the list
		if (this.opponentsRoot != null) {
			// Destroy takes effect at the end of the frame, so these children still count in
			// childCount until then.
			foreach (Transform entry in this.opponentsRoot) {
				Destroy(entry.gameObject);
			}
		}

		// reset elements
		if (this.addNewOpponentButton != null) {
			this.addNewOpponentButton.interactable = false;
		}

		if (this.validateOpponentButton != null) {
			this.validateOpponentButton.interactable = false;
		}

		if (this.newOpponentName != null) {
			newOpponentName.text = string.Empty;
		}

		if (this.newOpponentEmail != null) {
			newOpponentEmail.text = string.Empty;
		}

		// reset all for next time
		this.entries.Clear();
		this.playersToAssign = null;
		this.currentPlayer = null;
		this.currentPlayerIndex = 0;
		this.currentOpponentEntry = null;

		// hide the window
		gameObject.SetActive(false);

		if (this.onCancelCallback != null) {
			this.onCancelCallback();
		}

	}

	public void init(List<Player> players, CommonDelegates.StringDelegate validateCallback, CommonDelegates.VoidDelegate cancelCallback) {

		// destroy all we generated before
		if (this.opponentsRoot != null) {
			foreach (Transform opponent in this.opponentsRoot) {
				// DestroyImmediate removes the children at once, so initForCurrentPlayer sees
				// childCount 0 and rebuilds the opponent list.
				DestroyImmediate(opponent.gameObject);
			}
		}

		// With a null or empty list, the old entries are already gone but the stored players and
		// callbacks are kept.
		if (ListUtil.isNullOrEmpty(players)) {
			return;
		}

		this.playersToAssign = players;
		this.onValidateCallback = validateCallback;
		this.onCancelCallback = cancelCallback;

		// data init
		this.currentPlayerIndex = 0;
		this.currentPlayer = this.playersToAssign[this.currentPlayerIndex];


		// ui init
		this.initForCurrentPlayer();

	}

	/// <summary>
	/// Entries call this through the onSelectCallback set in addOpponent.
	/// </summary>
	public void onOpponentSelected(PBEMOpponentListEntry selEntry) {

		if (selEntry == null) {
			return;
		}

		if (this.validateOpponentButton != null) {
			this.validateOpponentButton.interactable = true;
		}

		// data
		this.currentOpponentEntry = selEntry;

	}

	public void onOpponentDeleted(PBEMOpponentListEntry delEntry) {

		// Called through onDeletedCallback; only the tracking list is updated here.
		this.entries.Remove(delEntry);

	}

	public void onOpponentValidated() {

		if (this.currentOpponentEntry == null) {
			return;
		}

		if (this.currentPlayer != null) {
			// The player's matchIdentifier is the selected opponent's email.
			this.currentPlayer.matchIdentifier = this.currentOpponentEntry.emailStr;
		}

		// this was the last opponent to meet
		if (this.currentPlayerIndex == (this.playersToAssign.Count -1)) {

			if (matchNameInput.text == string.Empty) {

				MonoSingleton<AlertManager>.Instance.alertEnterMatchName();

				// explain the user that he must enter a match name
				this.matchNameInput.colors = this.errorColorBlock;
				// Returning here keeps the window on the last player; validating again rewrites
				// the same matchIdentifier and checks the name again.
				return;
			} else if (GM.sc.hasMatchWithName(matchNameInput.text) == true) {

				MonoSingleton<AlertManager>.Instance.alertMatchNameAlreadyExists();

				// explain the user that the match name is already taken
				this.matchNameInput.colors = this.errorColorBlock;
				return;
			}

			if (this.onValidateCallback != null) {
				this.onValidateCallback(this.matchNameInput.text);
			}

			// close runs after the validate callback, so the cancel callback is also invoked on
			// this path.
			this.close();
		} else {
			// Otherwise move to the next player; e.g. with 3 players, validations at index 0 and 1
			// advance here and the one at index 2 takes the branch above.
			this.currentPlayerIndex++;
			this.currentPlayer = this.playersToAssign[this.currentPlayerIndex];
			// initForCurrentPlayer then selects the first entry again, because the list is reused.
			this.currentOpponentEntry = null;

			this.initForCurrentPlayer();
		}

	}

	/// <summary>
	/// The str argument is not used; both input fields are read again on every change.
	/// </summary>
	public void onNewOpponentInfoChanged(string str) {

		if (this.addNewOpponentButton != null) {

			string opEmailStr = null;
			string opNameStr = null;

			if (this.newOpponentName != null) {
				opNameStr = this.newOpponentName.text;
			}

			if (this.newOpponentEmail != null) {
				opEmailStr = this.newOpponentEmail.text;
			}

			bool validNewOpponent = this.isValidNewOpponent(opEmailStr, opNameStr);
			this.addNewOpponentButton.interactable = validNewOpponent;

			// paint the email in red if there's a problem
			if (this.newOpponentEmail != null) {
				
				// Red marks an email that is already a saved opponent or is the user's own; a
				// badly formed email stays black but still disables the add button.
				if (GM.userProfile.hasPBEMOpponentWithEmail(opEmailStr) == true ||
					GM.userProfile.userEmail == opEmailStr) {
					
					this.newOpponentEmail.textComponent.color = Color.red;
				} else {
					this.newOpponentEmail.textComponent.color = Color.black;
				}
			}

		}

	}

	public void onNewOpponentAdded() {

		// validate
		string opEmailStr = null;
		string opNameStr = null;

		if (this.newOpponentName != null) {
			opNameStr = this.newOpponentName.text;
			// The fields are cleared before validation, so rejected input is thrown away too.
			this.newOpponentName.text = string.Empty;
		}

		if (this.newOpponentEmail != null) {
			opEmailStr = this.newOpponentEmail.text;
			this.newOpponentEmail.text = string.Empty;
		}

		if (this.isValidNewOpponent(opEmailStr, opNameStr) == true) {
			GM.userProfile.addPBEMOpponent(opEmailStr, opNameStr);
			// The profile is saved at once, so the new opponent remains even if the window is
			// later cancelled.
			GM.saveUserProfile();

			this.addOpponent(opEmailStr, opNameStr);
		}

	}

	#endregion

//	=============================================================================================
	#region PROTECTED/PRIVATE

	protected void initForCurrentPlayer() {

		if (this.currentPlayer == null || this.opponentsRoot == null) {
			return;
		}

		// fill opponent list
		if (this.opponentsRoot.childCount == 0) {
			
			var pbemOpponents = GM.userProfile.pbemOpponents;
			if (pbemOpponents != null) {
				foreach (string email in pbemOpponents.Keys) {
					this.addOpponent(email, pbemOpponents[email]);
				}
			}
		}

		// make sure one is selected when they appear
		if (this.entries.Count > 0) {
			this.entries[0].select();
		}

		// update the player's flag at the top
		if (this.playerFlag != null) {
			this.playerFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.sc.Current.pathToScenarioGraphx(
				this.currentPlayer.nationSide.flag), false, true, false, true, false);

			// If the texture failed to load, the flag is hidden, and nothing in this class shows
			// it again.
			if (MonoSingleton<AssetManager>.Instance.hadError == true) {
				this.playerFlag.gameObject.SetActive(false);
			}
		}

	}

	protected void addOpponent(string email, string name) {
		
		// The name may be empty but not null; the email must be non-empty.
		if (this.opponentsRoot == null || name == null || TextUtil.isNullOrEmpty(email)) {
			return;
		}

		var entryInst = AM.loadPrefab<PBEMOpponentListEntry>(PathGameData.PrefabsPbemOpponentListEntryPath, false);
		if (entryInst == null) {
			return;
		}

		// setup entry
		entryInst.init(name, email);
		entryInst.toggle.group = this.toggleGroup;
		entryInst.onDeletedCallback = this.onOpponentDeleted;
		entryInst.onSelectCallback = this.onOpponentSelected;

		entryInst.transform.SetParent(this.opponentsRoot, false);
		this.entries.Add(entryInst);

		// always select first element
		if (this.entries.Count == 1) {
			entryInst.select();
		}

	}

	protected bool isValidNewOpponent(string opEmail, string opName) {
		bool res = false;

		// Valid when the name is not null, NetworkManager.isValidEmail accepts the email, and the
		// email is neither a saved opponent nor the user's own; e.g. an empty name "" still
		// passes.
		res = ((opName != null) &&
			NetworkManager.isValidEmail(opEmail) &&
			GM.userProfile.hasPBEMOpponentWithEmail(opEmail) == false &&
			GM.userProfile.userEmail != opEmail);

		return res;
	}

	#endregion

}
