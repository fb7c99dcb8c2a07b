/*
 * Shows one nation's row in a new-game setup menu: its flag, its name and buttons that choose
 * whether the player is human, computer or play-by-email. updatePlayer binds a Player, enables or
 * disables the controls by playability and presets the button that matches the player's current
 * type. aiSelected, humanSelected and emailSelected pass the player on to the matching on*Selected
 * delegate. After disableSelection runs, the buttons are locked, the ones that don't match the
 * player's type are hidden, and the select methods stop changing the selection. Choosing email
 * requires a user email and a PBEM saves directory in the user profile; if either is missing, an
 * alert is shown instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NationEntry : MonoBehaviour {

	public RawImage nationFlag;
	public Button flagButton;
	public Text nationName;

	public Player player;

	public PlayerSelectButton humanPlayer;
	public PlayerSelectButton computerPlayer;
	public PlayerSelectButton emailPlayer;

	public CommonDelegates.PlayerDelegate onSelect;
	public CommonDelegates.PlayerDelegate onHumanSelected;
	public CommonDelegates.PlayerDelegate onAISelected;
	public CommonDelegates.PlayerDelegate onEmailSelected;

	protected List<PlayerSelectButton> playerSelectButtons;
	/// <summary>
	/// Set only by disableSelection and never cleared in this class; while true, selectAI,
	/// selectHuman and selectEmail leave the buttons untouched.
	/// </summary>
	protected bool pSelectionDisabled = false;

//	=============================================================================================
	#region UNITY/UI

	void Awake() {

		if (emailPlayer != null) {
			// The email button is shown only when the shared PBEM mode flag is set; enableEmail
			// can change this later.
			emailPlayer.gameObject.SetActive(SharedData.pbemMode);
		}

	}

	#endregion

//	=============================================================================================
	#region PUBLIC

	public void updatePlayer(Player p) {

		if (p == null) {
			return;
		}
			
		player = p;
		nationName.text = L.str(player.DisplayName);

		// AI-only sides and neutral players are not playable, so the flag button and all three
		// type buttons are disabled for them and the flag is greyed further down.
		bool enabledPlayType = !player.nationSide.aiOnly && !player.neutral;

		if (flagButton != null) {
			flagButton.enabled = enabledPlayType;
		}

		if (humanPlayer != null) {
			humanPlayer.enable(enabledPlayType);
		}

		if (computerPlayer != null) {
			computerPlayer.enable(enabledPlayType);
		}

		if (emailPlayer != null) {
			emailPlayer.enable(enabledPlayType);
		}
			
		// The tests run in this order, so a computer player gets the AI button even if a later
		// test would also match; if none match, no button is preselected.
		if (player.isComputer == true) {
			selectAI();
		} else if (GM.sc.isLocalHuman(player)) {
			selectHuman();
		} else if (GM.sc.isEmailHuman(player)) {
			selectEmail();
		}

		// Scene object name, e.g. side "A" and player "B" give "A_Player_B".
		gameObject.name = player.nationSide.DisplayName + "_Player_" + player.DisplayName;
		if (nationName != null) {
			// Replaces the player's name set at the top of the method with the side's localized
			// name.
			nationName.text = L.str(player.nationSide.DisplayName);
		}

		nationFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(
			player.nationSide.flag), false, true, false, true, false);

		if (player.nationSide.aiOnly || player.neutral) {
			// A 50% grey tint marks the nation as unplayable; playable ones use white, which
			// leaves the texture untinted.
			nationFlag.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		} else {
			nationFlag.color = Color.white;
		}

	}

	/// <summary>
	/// For a playable nation, a flag click also presses the human button and then reports the
	/// player through onSelect.
	/// </summary>
	public void onFlagClick() {

		// only playable nations can be clicked
		if (player.nationSide.aiOnly || player.neutral) {
			return;
		}

		if (humanPlayer != null) {
			humanPlayer.select();
		}

		if (onSelect != null) {
			onSelect(player);
		}

	}

	public void aiSelected(bool sel) {

		// A false flag means a deselection and is ignored, so only the newly selected choice is
		// reported.
		if (sel == false) {
			return;
		}

		if (onAISelected != null) {
			onAISelected(player);
		}

	}
		
	public void humanSelected(bool sel) {

		if (sel == false) {
			return;
		}

		if (onHumanSelected != null) {
			onHumanSelected(player);
		}

	}

	public void emailSelected(bool sel) {

		if (sel == false) {
			return;
		}

		// couldn't create pbem game without user details
		if (TextUtil.isNullOrEmpty(GM.userProfile.userEmail)) {

			MonoSingleton<AlertManager>.Instance.alertCannotStartPBEMUserDetails();

			// Puts the selection back on the button that matches the stored playerType; any other
			// type gets no reselection. selectAI and selectHuman still do nothing once selection
			// is disabled.
			if (player.playerType == PlayerType.AI) {
				this.selectAI();
			} else if (player.playerType == PlayerType.Human) {
				this.selectHuman();
			}

			return;
		}

		// couldn't create pbem game without a pbem saves directory
		if (TextUtil.isNullOrEmpty(GM.userProfile.pathToPBEMSavesDir)) {

			// Unlike the missing-email case above, the button selection is left as it is here.
			MonoSingleton<AlertManager>.Instance.alertCannotStartPBEMMissingPath();
			return;
		}

		if (onEmailSelected != null) {
			onEmailSelected(player);
		}

	}


	public void selectAI() {

		if (pSelectionDisabled == true) {
			return;
		}

		// activate the corresponding button
		if (computerPlayer != null) {
			computerPlayer.select();
		}

	}

	public void selectHuman() {

		if (pSelectionDisabled == true) {
			return;
		}

		// activate the corresponding button
		if (humanPlayer != null) {
			humanPlayer.select();
		}

	}

	public void selectEmail() {

		// couldn't create pbem game without user details
		if (TextUtil.isNullOrEmpty(GM.userProfile.userEmail)) {
			
			MonoSingleton<AlertManager>.Instance.alertCannotStartPBEMUserDetails();
			return;
		}

		// couldn't create pbem game without a pbem saves directory
		if (TextUtil.isNullOrEmpty(GM.userProfile.pathToPBEMSavesDir)) {

			MonoSingleton<AlertManager>.Instance.alertCannotStartPBEMMissingPath();
			return;
		}

		// The profile checks above run first, so their alerts still appear after disableSelection
		// even though no button is selected.
		if (pSelectionDisabled == true) {
			return;
		}

		if (emailPlayer != null) {
			emailPlayer.select();
		}

	}

	/// <summary>
	/// Locks the entry: all three buttons become non-interactive, and each one that doesn't match
	/// the player's current type (local human, computer, email human) is hidden.
	/// </summary>
	public void disableSelection() {

		pSelectionDisabled = true;

		if (humanPlayer != null) {

			humanPlayer.enable(false);

			if (GM.sc.isLocalHuman(this.player) == false) {
				humanPlayer.gameObject.SetActive(false);
			}
		}

		if (computerPlayer != null) {
			
			computerPlayer.enable(false);

			if (player.isComputer == false) {
				computerPlayer.gameObject.SetActive(false);
			}
		}

		if (emailPlayer != null) {

			emailPlayer.enable(false);

			if (GM.sc.isEmailHuman(this.player) == false) {
				emailPlayer.gameObject.SetActive(false);
			}
		}

	}

	public void disableText() {
		if (nationName != null) {
			nationName.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Overrides the visibility that Awake set from the PBEM mode flag.
	/// </summary>
	public void enableEmail(bool enabled) {
		if (emailPlayer != null) {
			emailPlayer.gameObject.SetActive(enabled);
		}
	}

	#endregion

}
