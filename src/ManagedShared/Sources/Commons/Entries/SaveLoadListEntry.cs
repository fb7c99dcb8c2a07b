/*
 * A UI row for one saved game. update fills the texts, flag and warning icon from the saved
 * scenario and its original, and keeps the scenario and its folder for later use.
 * updateOriginalScenario sets loadable, which onClick checks before playable; only then does the
 * row fire onClickCallback and, in load mode, launch the save. delete asks for confirmation first,
 * and the OK answer calls it again with force to remove the folder and the row. Pointer enter and
 * exit fade the highlight in and out.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class SaveLoadListEntry : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public GameObject unplayableFilter;
	public Text saveName;
	public Text scenarioName;
	public Text scenarioPhaseTurn;
	public Text saveTime;
	public Image highlightImage; // Usato per l'hover;

	public Button deleteButton;
	public RawImage flag;
	public RawImage warningIcon;
	public Button loadButton;
	public AudioClip onLoadAudioClip;
	public TooltipComponent tooltip;
	
	/// <summary>
	/// Set by update; it decides whether onClick launches the save or only fires the callback.
	/// </summary>
	public bool loadMode;
	public bool loadable = true; // Se il salvataggio si puo' caricare o meno
	public bool playable = true; // Se la prossima fase e' giocabile dal giocatore o e' di un avversario (turni PBEM)

	public CommonDelegates.StringDelegate onClickCallback;

	protected readonly float highlightFadeTime = 0.1f;
	
	// -- Istanza dello scenario --
	protected ScenarioModel scenario = null;
	/// <summary>
	/// Kept from the scenario at update time, so delete still knows which folder to remove.
	/// </summary>
	protected string savePath = null; // La sua cartella: lo scenario di un salvataggio appena fatto e' quello in corso, che i salvataggi seguenti spostano

	private void Awake()
	{
	}
		
	/// <summary>
	/// Aggiorna i dati visivi della barra.
	/// </summary>
	public void update(string name, ScenarioModel s, ScenarioModel original, NationSide currentSide, GamePhaseType ph, bool loadMode, bool pbem, bool playable)
	{
		// With no scenario the row keeps whatever it showed before, and scenario stays as it was.
		if (s == null)
			return;

		this.scenario = s;
		this.savePath = s.savePath;
		this.loadMode = loadMode;
		this.playable = playable;

		// The dimming filter shows only when loading a save whose next phase belongs to another
		// player, unless SharedData.pbemSkipPlayerLocalCheck turns that check off.
		unplayableFilter.SetActive(loadMode && !playable && !SharedData.pbemSkipPlayerLocalCheck);

		if (saveName != null)
		{
			saveName.text = L.str(name);
		}
		if (scenarioName != null)
		{
			string scenName = GM.sc.getLocalizedScenarioName(original);
			if (TextUtil.isNullOrEmpty(scenName))
				scenName = L.str(s.name);
			// The turn is capped at the original's last turn. For example, with lastTurn 10 and
			// currentTurn 11 the row shows turn 10 and the end-game phase name; with currentTurn 7
			// it shows turn 7 and the phase from SharedData.phaseNames.
			int refTurn = s.currentTurn;
			bool endGame = false; // Se la partita e' finita
			if (original != null)
			{
				refTurn = Math.Min(original.lastTurn, s.currentTurn);
				if (s.currentTurn > original.lastTurn)
					endGame = true;
			}
			string strTurnNumber = string.Format(L.str("General_TurnNumber"), refTurn);
			string phaseName = endGame ? L.str("Phase_EndGame") : L.str(SharedData.phaseNames[ph]);

			scenarioPhaseTurn.text = string.Format("{0} - {1}", strTurnNumber, phaseName);

			// There are three layouts. PBEM hides the scenario name and keeps only the turn line.
			// A large screen shows both lines. Otherwise the turn line is hidden and folded into
			// the name text after a newline.
			if (pbem)
			{
				scenarioName.gameObject.SetActive(false);
				scenarioPhaseTurn.gameObject.SetActive(true);
                scenarioPhaseTurn.text = string.Format("{0} - {1}", strTurnNumber, phaseName);
            }
			else if (SystemUtil.isLargeScreen)
			{
				scenarioName.text = scenName;
				scenarioPhaseTurn.gameObject.SetActive(true);
				scenarioPhaseTurn.text = string.Format("{0} - {1}", strTurnNumber, phaseName);
			}
			else
			{
				scenarioPhaseTurn.gameObject.SetActive(false);
				scenarioName.text = string.Format("{0}\n{1} - {2}", scenName, strTurnNumber, phaseName);
			}
		}
		if (saveTime != null)
		{
			saveTime.text = s.lastDatePlayed.ToString("g", LocalizeManager.Instance.currentCulture);
		}
		if (flag != null)
		{
			// With no side the flag is made transparent but keeps its old texture. Otherwise it
			// turns opaque only if AssetManager reported no error while loading the texture.
			if (currentSide == null)
			{
				flag.color = Colors.toTransparentColor(flag.color);
			}
			else
			{
				flag.texture = AssetManager.Instance.loadTexture(s.pathToScenarioGraphx(currentSide.flag), true, true, false, true);
				flag.color = AssetManager.Instance.hadError ? Colors.toTransparentColor(flag.color) : Colors.toOpaqueColor(flag.color);
			}
		}
		
		// Disattivo se mancanza dello scenario originale
		updateOriginalScenario(original);
	}

	protected void updateOriginalScenario(ScenarioModel original)
	{
		// Reset on every call so a reused row does not keep an earlier false.
		loadable = true;

		// A missing original or a store stub is the only case that blocks loading (red icon).
		// Version mismatches just warn in yellow and leave loadable true. The checks run in order,
		// so only the first matching warning is shown.
		if (original == null || original.isStoreStub)
		{
			loadable = false;
			if (warningIcon != null)
			{
				warningIcon.gameObject.SetActive(true);
				warningIcon.color = Color.red;
			}
			if (tooltip != null)
			{
				tooltip.SetText(L.str("Tooltip_Menu_ScenarioLoad_OriginalNotFound"));
				return;
			}
		}
		else if (original.versionNumber != scenario.versionNumber) //Version check
		{
			if (warningIcon != null)
			{
				warningIcon.gameObject.SetActive(true);
				warningIcon.color = Color.yellow;
			}
			if (tooltip != null)
			{
				tooltip.SetText(L.str("Tooltip_Menu_ScenarioLoad_DifferentVersions"));
				return;
			}
		}
		else if (scenario.saveSystemVersion != SharedData.saveSystemVersion) //Version check
		{
			if (warningIcon != null)
			{
				warningIcon.gameObject.SetActive(true);
				warningIcon.color = Color.yellow;
			}
			if (tooltip != null)
			{
				tooltip.SetText(L.str("Tooltip_Menu_ScenarioLoad_DifferentSaveVersions"));
				return;
			}
		}
		else {
			if (warningIcon != null)
			{
				warningIcon.gameObject.SetActive(false);
			}
			if (tooltip != null)
			{
				// With no problem found, the icon is hidden and the whole tooltip component is
				// disabled.
				tooltip.enabled = false;
			}
		}
	}

	public void enableDelete(bool state)
	{
		if (deleteButton != null)
		{
			deleteButton.interactable = state;
		}
	}

	public void enableScenarioName(bool state)
	{
		if (scenarioName != null)
		{
			scenarioName.gameObject.SetActive(state);
		}
	}

	/// <summary>
	/// force skips the alert; the alert's OK handler calls back with force set.
	/// </summary>
	public void delete(bool force = false)
	{
		if (force)
		{
			SystemUtil.deleteDir(savePath, true);
			Destroy(gameObject);
			return;
		}
		else
			AlertManager.Instance.alertDeleteSavedGame(onOkDelete, onCancelDelete);
	}

	protected void load()
	{
		SM.playUI(onLoadAudioClip);

		GlobalManager.Instance.launchSavedGame(scenario, true);
	}

	protected void onOkDelete()
	{
		delete(true);
	}

	protected void onCancelDelete()
	{ }

	public void onClick()
	{		
		// The order matters: a missing original is reported before a distant player's turn, and
		// the callback and load run only when both checks pass.
		if (loadMode && !loadable)
		{
			AlertManager.Instance.alertCannotLoadSave();
			return;
		}
		if(loadMode && !playable && !SharedData.pbemSkipPlayerLocalCheck)
		{
			AlertManager.Instance.alertCannotLoadSaveDistantPlayer();
			return;
		}
		// The callback receives the displayed save name text.
		if (onClickCallback != null)
			onClickCallback(saveName.text);

		if (loadMode)
			load();
	}

	/// <summary>
	/// Mostra le opzioni di condivisione del salvataggio via email.
	/// </summary>
	public void emailSave()
	{
		GlobalManager.Instance.showSendSave(scenario, saveName.text);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (highlightImage != null)
		{
			// Both fades use the same 0.1 s time, so quick hover changes simply start a new fade
			// toward 1 or 0.
			highlightImage.DOFade(1f, highlightFadeTime);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (highlightImage != null)
		{
			highlightImage.DOFade(0f, highlightFadeTime);
		}
	}

	public void OnDestroy()
	{ 
	
	}
}
