/*
 * One row in the saved-match list. update() fills in the match name, scenario, turn and phase,
 * current side's flag, and opponents, then checks the original scenario to decide whether the
 * match can be loaded and what warning to show. A click loads the match through GlobalManager
 * after the loadability and local-player checks. The saves sub-list toggles open and closed, and
 * deletion asks for confirmation before removing save folders. Hovering fades a highlight image in
 * and out.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MatchListEntry : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
    public Text matchName;

    public Text scenarioName;

    public Text scenarioPhaseTurn;

    public Text opponents;

    public Image highlightImage;

    public Button deleteButton;

    public RawImage flag;

    public RawImage warningIcon;

    /// <summary>
    /// Tracks whether the saves sub-list is unfolded; update() resets it to false.
    /// </summary>
    protected bool savesDisplayed;

    public Transform savesRoot;

    public Transform unfoldSavesButton;

    public Button loadButton;

    public AudioClip onLoadAudioClip;

    public GameObject newNotification;

    public bool currentPlayerIsLocal;

    public TooltipComponent tooltip;

    public bool loadable = true;

    protected ScenarioModel scenario;

    protected GameMatch match;

    protected readonly float highlightFadeTime = 0.1f;

    public CommonDelegates.StringDelegate onClickCallback;

    public CommonDelegates.MatchTransformDelegate onSaveListClickedCallback;

    private void Awake()
    {
    }

    /// <summary>
    /// Does nothing unless the scenario, the match and a non-empty player list are all given; each
    /// UI element is filled only if it is assigned.
    /// </summary>
    public void update(GameMatch match, ScenarioModel s, ScenarioModel original, List<Player> players, NationSide currentSide, GamePhaseType ph, bool curPlayerIsLocal, bool isNew)
    {
        if (s == null || ListUtil.isNullOrEmpty(players) || match == null)
        {
            return;
        }
        this.scenario = s;
        this.match = match;
        this.savesDisplayed = false;
        this.currentPlayerIsLocal = curPlayerIsLocal;
        if (this.matchName != null)
        {
            this.matchName.text = L.str(match.name);
        }
        if (this.scenarioName != null)
        {
            this.scenarioName.text = GM.sc.getLocalizedScenarioName(original);
        }
        if (this.scenarioPhaseTurn != null)
        {
            int num = s.currentTurn;
            bool flag = false;
            if (original != null)
            {
                // The displayed turn is capped at the original's last turn, and a later turn
                // switches the phase to the end-game label. Example: lastTurn 10 and currentTurn
                // 12 show turn 10 and the end-game phase.
                num = Math.Min(original.lastTurn, s.currentTurn);
                if (s.currentTurn > original.lastTurn)
                {
                    flag = true;
                }
            }
            string arg = string.Format(L.str("General_TurnNumber"), num);
            string arg2 = (!flag) ? L.str(SharedData.phaseNames[ph]) : L.str("Phase_EndGame");
            this.scenarioPhaseTurn.text = string.Format("{0} - {1}", arg, arg2);
        }
        if (this.flag != null)
        {
            // With no current side, the flag is made transparent instead of hidden; if loading the
            // flag texture reports an error, the flag object is deactivated.
            if (currentSide == null)
            {
                this.flag.color = Colors.toTransparentColor(this.flag.color);
            }
            else
            {
                this.flag.color = Colors.toOpaqueColor(this.flag.color);
                this.flag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(this.scenario.pathToScenarioGraphx(currentSide.flag), true, true, false, true, false);
                if (MonoSingleton<AssetManager>.Instance.hadError)
                {
                    this.flag.gameObject.SetActive(false);
                }
            }
        }
        if (this.opponents != null)
        {
            int count = players.Count;
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                Player player = players[i];
                // Players without a match identifier are skipped, as is the one whose identifier
                // equals the profile's userEmail. The others are shown by their stored PBEM
                // opponent name when one exists, and by the raw identifier otherwise, each after
                // the "General_VS" string.
                if (player != null && !TextUtil.isNullOrEmpty(player.matchIdentifier) && !(player.matchIdentifier == GM.userProfile.userEmail))
                {
                    string value = string.Empty;
                    if (GM.userProfile.hasPBEMOpponentWithEmail(player.matchIdentifier))
                    {
                        value = GM.userProfile.pbemOpponents[player.matchIdentifier];
                    }
                    if (TextUtil.isNullOrEmpty(value))
                    {
                        value = player.matchIdentifier;
                    }
                    stringBuilder.AppendFormat(" {0} {1}", L.str("General_VS"), value);
                }
            }
            this.opponents.text = stringBuilder.ToString();
        }
        if (this.newNotification != null)
        {
            this.newNotification.SetActive(isNew);
        }
        this.updateOriginalScenario(original);
    }

    /// <summary>
    /// Checks run in order and stop at the first match. A missing original or a store stub makes
    /// the entry unloadable and shows a red icon. A different scenario version or a different
    /// save-system version shows a yellow icon but leaves the entry loadable. If all checks pass,
    /// the icon is hidden and the tooltip is disabled.
    /// </summary>
    protected void updateOriginalScenario(ScenarioModel original)
    {
        this.loadable = true;
        if (original == null || original.isStoreStub)
        {
            this.loadable = false;
            if (this.warningIcon != null)
            {
                this.warningIcon.gameObject.SetActive(true);
                this.warningIcon.color = Color.red;
            }
            if (this.tooltip != null)
            {
                this.tooltip.SetText(L.str("Tooltip_Menu_ScenarioLoad_OriginalNotFound"), null);
            }
            return;
        }
        if (original.versionNumber != this.scenario.versionNumber)
        {
            if (this.warningIcon != null)
            {
                this.warningIcon.gameObject.SetActive(true);
                this.warningIcon.color = Color.yellow;
            }
            if (this.tooltip != null)
            {
                this.tooltip.SetText(L.str("Tooltip_Menu_ScenarioLoad_DifferentVersions"), null);
            }
            return;
        }
        if (this.scenario.saveSystemVersion != SharedData.saveSystemVersion)
        {
            if (this.warningIcon != null)
            {
                this.warningIcon.gameObject.SetActive(true);
                this.warningIcon.color = Color.yellow;
            }
            if (this.tooltip != null)
            {
                this.tooltip.SetText(L.str("Tooltip_Menu_ScenarioLoad_DifferentSaveVersions"), null);
            }
            return;
        }
        if (this.warningIcon != null)
        {
            this.warningIcon.gameObject.SetActive(false);
        }
        if (this.tooltip != null)
        {
            this.tooltip.enabled = false;
        }
    }

    public void enableDelete(bool state)
    {
        if (this.deleteButton != null)
        {
            this.deleteButton.gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// Without force, this only raises a confirmation alert, whose OK path calls delete(true). With
    /// force, each save directory of the match is deleted, the match is removed through
    /// GM.sc.removeMatch, and this row is destroyed.
    /// </summary>
    public void delete(bool force = false)
    {
        if (force)
        {
            int count = this.match.savesPath.Count;
            for (int i = 0; i < count; i++)
            {
                SystemUtil.deleteDir(this.match.savesPath[i], true);
            }
            GM.sc.removeMatch(this.match);
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            MonoSingleton<AlertManager>.Instance.alertDeleteSavedMatch(new SimpleMsBoxEvent(this.onOkDelete), new SimpleMsBoxEvent(this.onCancelDelete));
        }
    }

    protected void load()
    {
        SM.playUI(this.onLoadAudioClip);
        MonoSingleton<GlobalManager>.Instance.launchSavedGame(this.scenario, true);
    }

    protected void onOkDelete()
    {
        this.delete(true);
    }

    protected void onCancelDelete()
    {
    }

    /// <summary>
    /// Unloadable entries and matches whose current player is not local get an alert instead,
    /// unless pbemSkipPlayerLocalCheck is set. The click callback receives the displayed match name
    /// before loading starts.
    /// </summary>
    public void onClick()
    {
        if (!this.loadable)
        {
            MonoSingleton<AlertManager>.Instance.alertCannotLoadSave();
            return;
        }
        if (!this.currentPlayerIsLocal && !SharedData.pbemSkipPlayerLocalCheck)
        {
            MonoSingleton<AlertManager>.Instance.alertCannotLoadMatchDistantPlayer();
            return;
        }
        if (this.onClickCallback != null)
        {
            this.onClickCallback(this.matchName.text);
        }
        this.load();
    }

    /// <summary>
    /// Toggles the saves sub-list. The callback runs on every unfold with the match and savesRoot
    /// so the list can be filled, and the unfold arrow turns to 0° when open and 180° when closed
    /// over 0.2 seconds.
    /// </summary>
    public void onSaveListClicked()
    {
        if (this.savesDisplayed)
        {
            this.savesDisplayed = false;
            if (this.savesRoot != null)
            {
                this.savesRoot.gameObject.SetActive(false);
            }
            if (this.unfoldSavesButton != null)
            {
                this.unfoldSavesButton.DORotate(new Vector3(0f, 0f, 180f), 0.2f, RotateMode.Fast);
            }
        }
        else
        {
            this.savesDisplayed = true;
            if (this.onSaveListClickedCallback != null)
            {
                this.onSaveListClickedCallback(this.match, this.savesRoot);
            }
            if (this.savesRoot != null)
            {
                this.savesRoot.gameObject.SetActive(true);
            }
            if (this.unfoldSavesButton != null)
            {
                this.unfoldSavesButton.DORotate(new Vector3(0f, 0f, 0f), 0.2f, RotateMode.Fast);
            }
        }
    }

    public void emailSave()
    {
        MonoSingleton<GlobalManager>.Instance.showSendSave(this.scenario, this.matchName.text);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (this.highlightImage != null)
        {
            this.highlightImage.DOFade(1f, this.highlightFadeTime);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (this.highlightImage != null)
        {
            this.highlightImage.DOFade(0f, this.highlightFadeTime);
        }
    }

    public void OnDestroy()
    {
    }
}
