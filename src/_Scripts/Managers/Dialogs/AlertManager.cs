/*
 * Holds the content of one pending alert (title, message, box type and callbacks) in the
 * properties of a singleton and asks GlobalManager to show it. Every shortcut goes through
 * showAlert with a localized text key and a box type, so each call replaces the fields of the
 * previous alert. reset drops the callbacks but keeps the title and message.
 */
using UnityEngine;

public class AlertManager : MonoSingleton<AlertManager>
{
	#region Properties
	public string title	{ get; set; }
	public string message	{ get; set; }
	/// <summary>
	/// showAlert never assigns buttonType, so it keeps whatever value was last set elsewhere.
	/// </summary>
	public MsBoxButtonsType	buttonType { get; set; }
	public MsBoxType msType { get; set; }
	public SimpleMsBoxEvent	onOk { get; set; }
	public SimpleMsBoxEvent	onCancel { get; set; }
	public BooleanMsBoxEvent	onDontShow { get; set; }
	#endregion

	#region Alerts
	/// <summary>
	/// All fields are assigned before GlobalManager.showAlert is called, so anything read during
	/// that call sees this alert. Optional callbacks left out are set to null, which replaces
	/// earlier ones.
	/// </summary>
	public void showAlert(string title, string mesg, MsBoxType type, SimpleMsBoxEvent okDelegate, SimpleMsBoxEvent cancelDelegate=null, BooleanMsBoxEvent dontShowDelegate=null)
	{
		this.title = title;
		this.message = mesg;
		this.msType = type;
		this.onOk = okDelegate;
		this.onCancel = cancelDelegate;
		this.onDontShow = dontShowDelegate;

		MonoSingleton<GlobalManager>.Instance.showAlert();
	}

	/// <summary>
	/// Appends to the current message in place, and a null or empty line is ignored. A null message
	/// becomes the line itself; any other message gets a newline and then the line, so message A
	/// plus line B gives A, a newline, then B, and an empty message gives a leading newline.
	/// </summary>
	public void appendLine(string line)
	{
		if (!TextUtil.isNullOrEmpty(line))
		{
			if (this.message == null)
			{
				this.message = line;
			}
			else
			{
				this.message = string.Format("{0}\n{1}", this.message, line);
			}
		}
	}
	#endregion

	#region Alert Shortcuts
	/// <summary>
	/// Most shortcuts below pass an empty title and put the localized text in the message; the ok
	/// and cancel delegates are passed through, and the dont-show callback is always null.
	/// </summary>
	public void alertPurchaseCannotDropUnit(SimpleMsBoxEvent ok)
	{
		this.showAlert(string.Empty, L.str("Alert_PurchaseCannotProduceUnit_Msg"), MsBoxType.WARNING, ok, null, null);
	}
	public void alertDeleteSavedGame(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(string.Empty, L.str("Alert_DeleteSavedGame_Msg"), MsBoxType.QUESTION, ok, cancel, null);
	}
	public void alertDeleteSavedMatch(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(string.Empty, L.str("Alert_DeleteSavedMatch_Msg"), MsBoxType.QUESTION, ok, cancel, null);
	}
	public void alertSaveNameNeeded(SimpleMsBoxEvent ok)
	{
		this.showAlert(string.Empty, L.str("Alert_SaveNameNeeded_Msg"), MsBoxType.WARNING, ok, null, null);
	}
	public void alertCancelUnitProduction(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(string.Empty, L.str("Alert_ConfirmCancelUnitProduction"), MsBoxType.QUESTION, ok, cancel, null);
	}
	/// <summary>
	/// Uses the WARNING box type while still passing a cancel callback, whereas the other
	/// confirmations use QUESTION.
	/// </summary>
	public void alertDisbandUnit(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(string.Empty, L.str("Alert_DisbandUnit_Msg"), MsBoxType.WARNING, ok, cancel, null);
	}
	public void alertReplacementRemaining(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(string.Empty, L.str("Alert_ReplacementRemaining_Msg"), MsBoxType.QUESTION, ok, cancel, null);
	}
	public void alertNoReplacementRemaining(SimpleMsBoxEvent ok)
	{
		this.showAlert(string.Empty, L.str("Alert_NoReplacementRemaining_Msg"), MsBoxType.WARNING, ok, null, null);
	}
	
	public void alertNotEnoughTreasury(SimpleMsBoxEvent ok)
	{
		this.showAlert(string.Empty, L.str("Alert_NotEnoughTreasury_Msg"), MsBoxType.WARNING, ok, null, null);
	}

	public void alertNoMoreCardsToBuy(SimpleMsBoxEvent ok)
	{
		this.showAlert(string.Empty, L.str("Alert_NoMoreCardsToBuy"), MsBoxType.WARNING, ok, null, null);
	}

	public void alertOverwriteSavedGame(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(string.Empty, L.str("Alert_OverwriteSavedGame_Msg"), MsBoxType.QUESTION, ok, cancel, null);
	}
	public void alertNoLocalizationFileFound(SimpleMsBoxEvent ok)
	{
		this.showAlert(string.Empty, L.str("Alert_NoLocalizationFileFound_Msg"), MsBoxType.ERROR, ok, null, null);
	}
	public void alertNoConfigurationFileFound(SimpleMsBoxEvent ok)
	{
		this.showAlert(string.Empty, L.str("Alert_NoConfigurationFileFound_Msg"), MsBoxType.ERROR, ok, null, null);
	}
	public void alertConfirmQuitGame(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(string.Empty, L.str("Alert_ConfirmQuitGame_Msg"), MsBoxType.QUESTION, ok, cancel, null);
	}
	public void alertConfirmQuitGameWithoutSave(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(string.Empty, L.str("Alert_ConfirmQuitGameWithoutSave_Msg"), MsBoxType.QUESTION, ok, cancel, null);
	}
	public void alertConfirmReturnToMainMenu(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(string.Empty, L.str("Alert_ConfirmReturnToMainMenu_Msg"), MsBoxType.QUESTION, ok, cancel, null);
	}
	public void alertScenarioFailedToLoad(SimpleMsBoxEvent ok)
	{
		this.showAlert(string.Empty, L.str("Alert_ScenarioFailedToLoad_Msg"), MsBoxType.ERROR, ok, null, null);
	}
	/// <summary>
	/// Here the localized text is the title, and the message is the scenarios directory path
	/// itself.
	/// </summary>
	public void alertScenarioDirEmpty(SimpleMsBoxEvent ok)
	{
		this.showAlert(L.str("Alert_ScenarioDirEmpty_Msg"), PathGameData.PathToMainScenariosDirectory, MsBoxType.ERROR, ok, null, null);
	}
	public void alertNoValidScenarioFound(SimpleMsBoxEvent ok)
	{
		// Title-only alert: the message is an empty string.
		this.showAlert(L.str("Alert_NoValidScenarioFound_Msg"), "", MsBoxType.ERROR, ok, null, null);
	}

	public void alertSoundFileNotFound(SimpleMsBoxEvent ok)
	{
		this.showAlert(string.Empty, L.str("Alert_SoundFileNotFound_Msg"), MsBoxType.ERROR, ok, null, null);
	}
	public void alertConfirmAbandonGame(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(string.Empty, L.str("Alert_ConfirmAbandonGame_Msg"), MsBoxType.QUESTION, ok, cancel, null);
	}
	/// <summary>
	/// Both the title and the message are localized here.
	/// </summary>
	public void alertCannotDrawCard(SimpleMsBoxEvent ok)
	{
		this.showAlert(L.str("CardsGUI_CannotDrawCard"), L.str("CardsGUI_NoCardToDraw"), MsBoxType.INFO, ok, null, null);
	}

	/// <summary>
	/// From here on, several shortcuts take no delegates and pass null for all three callbacks, so
	/// the alert has no response handlers.
	/// </summary>
	public void alertForcedCards()
	{
		this.showAlert(L.str("CardsGUI_PlayForcedCardFirstTitle"), L.str("CardsGUI_PlayForcedCardFirstDesc"), MsBoxType.INFO, null, null, null);
	}
	/// <summary>
	/// The PBEM alerts that follow use one localized title for a game that cannot load and another
	/// for one that cannot start, each with a message saying what to provide or fix first.
	/// </summary>
	public void alertCannotLoadPBEMUserDetails()
	{
		this.showAlert(L.str("PBEM_CannotLoadGame"), L.str("PBEM_ProvideUserDetailsFirst"), MsBoxType.INFO, null, null, null);
	}
	public void alertCannotStartPBEMUserDetails()
	{
		this.showAlert(L.str("PBEM_CannotStartGame"), L.str("PBEM_ProvideUserDetailsFirst"), MsBoxType.INFO, null, null, null);
	}
	public void alertCannotLoadPBEMMissingPath()
	{
		this.showAlert(L.str("PBEM_CannotLoadGame"), L.str("PBEM_ProvideSavesPathFirst"), MsBoxType.INFO, null, null, null);
	}
	public void alertInvalidPBEMPath()
	{
		this.showAlert(L.str("PBEM_CannotLoadGame"), L.str("PBEM_InvalidSavesPath"), MsBoxType.INFO, null, null, null);
	}
	public void alertCannotStartPBEMMissingPath()
	{
		this.showAlert(L.str("PBEM_CannotStartGame"), L.str("PBEM_ProvideSavesPathFirst"), MsBoxType.INFO, null, null, null);
	}
	public void alertEnterMatchName()
	{
		this.showAlert(L.str("PBEM_CannotStartGame"), L.str("SelectNation_EnterMatchName"), MsBoxType.INFO, null, null, null);
	}
	public void alertMatchNameAlreadyExists()
	{
		this.showAlert(L.str("PBEM_CannotStartGame"), L.str("SelectNation_MatchNameAlreadyExists"), MsBoxType.WARNING, null, null, null);
	}
	/// <summary>
	/// These three use the ERROR type with an empty title and no callbacks.
	/// </summary>
	public void alertCannotLoadSave()
	{
		this.showAlert("", L.str("Tooltip_Menu_ScenarioLoad_OriginalNotFound"), MsBoxType.ERROR, null, null, null);
	}
	public void alertCannotLoadMatchDistantPlayer()
	{
		this.showAlert("", L.str("Alert_LoadMatch_NotYourTurn"), MsBoxType.ERROR, null, null, null);
	}
	public void alertCannotLoadSaveDistantPlayer()
	{
		this.showAlert("", L.str("Alert_LoadSave_NotYourTurn"), MsBoxType.ERROR, null, null, null);
	}

	/// <summary>
	/// Both PBEM save alerts share the same question text and pass ok and cancel through.
	/// </summary>
	public void alertCannotSendPBEMSave(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(L.str("PBEM_CannotSendSave"), L.str("PBEM_OpenSaveDir"), MsBoxType.QUESTION, ok, cancel, null);
	}
	public void alertManualPBEMZipSend(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert(L.str("PBEM_ManualSendSave"), L.str("PBEM_OpenSaveDir"), MsBoxType.QUESTION, ok, cancel, null);
	}

	/// <summary>
	/// The store alerts are informational and have no callbacks.
	/// </summary>
	public void alertNoScenarioInStoreCategory()
	{
		this.showAlert("", L.str("Store_NoScenarioInCategory"),  MsBoxType.INFO, null, null, null);
	}
	public void alertUnavailableDuringInstall()
	{
		this.showAlert("", L.str("Store_UnavailableDuringDownloads"), MsBoxType.INFO, null, null, null);
	}
	public void alertNoMove(SimpleMsBoxEvent ok, SimpleMsBoxEvent cancel)
	{
		this.showAlert("", L.str("Alert_ConfirmContinueWithoutMoving"), MsBoxType.QUESTION, ok, cancel, null);
	}
	#endregion

	#region Reset
	/// <summary>
	/// Clears only the callbacks; the title, message and types keep their values until the next
	/// showAlert.
	/// </summary>
	public void reset()
	{
		this.onOk = null;
		this.onCancel = null;
		this.onDontShow = null;
	}
	#endregion
}
