/*
 * Drives the end-of-phase summary screen: an overview panel plus five tabs (victories, defeats,
 * sieges, cards, casualties) fed from the current PhaseSummary. AwakeGui captures the phase. start
 * opens the victories tab, initializes the overview, subscribes to the tabs' click events and
 * writes each tab button's count suffix. activateTab swaps the visible tab and disables the open
 * tab's button; pCurrentTab is the shared state that getTabComponent and getTabButton read.
 * Opening battle details hands control to a separate battle summary and fades this window out, and
 * onNextPhase stores the always-display choice for local matches.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GUISummaryWindow : GUIRegionListScene
{
    /// <summary>
    /// Values 1 to 5 identify tabs; None is the state before any tab has been opened.
    /// </summary>
    public enum SummaryTab
    {
        None = 0,
        Victories = 1,
        Defeats = 2,
        Sieges = 3,
        Cards = 4,
        Casualties = 5
    }

    public GUISummaryOverview overview;
    public GUISummaryBattles victoriesTab;
    public GUISummaryBattles defeatsTab;
    public GUISummarySieges siegesTab;
    public GUISummaryCards cardTab;
    public GUISummaryCasualties casualtiesTab;

    public GUITabButton victoriesTabBttn;
    public GUITabButton defeatsTabBttn;
    public GUITabButton siegesTabBttn;
    public GUITabButton cardTabBttn;
    public GUITabButton casualtiesTabBttn;

    public Toggle displayOption;

    protected PhaseSummary pPhase;         // Phase containing necessary information 
    protected SummaryTab pCurrentTab;     // Current opened tab


    public override void AwakeGui()
    {
        // Set before base.AwakeGui so that the base setup sees this window as a phase scene.
        isPhaseScene = true;
        base.AwakeGui();
        // This is null when the current phase is not a PhaseSummary; start then skips the event
        // wiring and the counts.
        pPhase = GM.currentPhase as PhaseSummary;
        pCurrentTab = SummaryTab.None;
        if(nextPhaseButton != null)
        {
            nextPhaseButton.glow(true);
        }
    }

    protected override void start()
    {
        base.start();
        // Starting from None, activateTab has nothing to hide and opens Victories, initializing it
        // with pPhase.
        activateTab(SummaryTab.Victories);

        // The overview receives pPhase even when it is null; GUISummaryOverview.initImpl returns
        // early in that case.
        overview.init(pPhase);
        if (pPhase != null)
        {
            if (victoriesTab != null)
            {
                victoriesTab.onRegionEntryClickedEvent += onRegionEntryClicked;
                victoriesTab.onBattleDetailsClickedEvent += onBattleDetailsClicked;
            }

            if (defeatsTab != null)
            {
                defeatsTab.onRegionEntryClickedEvent += onRegionEntryClicked;
                defeatsTab.onBattleDetailsClickedEvent += onBattleDetailsClicked;
            }

            if (siegesTab != null)
            {
                siegesTab.onRegionEntryClickedEvent += onRegionEntryClicked;
            }

            if (victoriesTabBttn != null)
            {
                // Each suffix appends the count in brackets to the button label; for example, 3
                // victories gives " (3)".
                victoriesTabBttn.setSuffix(string.Format(" ({0})", pPhase.numVictories));
            }

            if (defeatsTabBttn != null)
            {
                defeatsTabBttn.setSuffix(string.Format(" ({0})", pPhase.numDefeats));
            }

            if (siegesTabBttn != null)
            {
                siegesTabBttn.setSuffix(string.Format(" ({0})", pPhase.numSieges));
            }

            if (casualtiesTabBttn != null)
            {
                casualtiesTabBttn.setSuffix(string.Format(" ({0})", pPhase.numCasualties()));
            }

            if (cardTabBttn != null)
            {
                cardTabBttn.setSuffix(string.Format(" ({0})", pPhase.numPlayedCards()));
            }
        }

        if (displayOption != null)
        {
            // The always-display toggle is offered only in local matches and starts from the saved
            // profile value.
            if(GM.currentScenario.match.type == MatchType.Local)
            {
                displayOption.isOn = GM.userProfile.alwaysDisplaySummary;
                displayOption.gameObject.SetActive(true);
            }
            else
            {
                displayOption.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Integer entry point for tab selection. Values 1 to 3 match the enum, but 4 opens Casualties
    /// and 5 opens Cards. Any other number does nothing.
    /// </summary>
    public void activateTab(int tabNumber)
    {
        switch(tabNumber)
        {
            case 1:
                activateTab(SummaryTab.Victories);
                break;

            case 2:
                activateTab(SummaryTab.Defeats);
                break;

            case 3:
                activateTab(SummaryTab.Sieges);
                break;

            case 4:
                activateTab(SummaryTab.Casualties);
                break;

            case 5:
                activateTab(SummaryTab.Cards);
                break;
        }
    }

    protected void activateTab(SummaryTab tab)
    {
        // Selecting the tab that is already open does nothing, so that tab is not initialized
        // again.
        if (tab == pCurrentTab)
            return;

        // Deactivate current tab
        GUISummaryComponent summaryTab = getTabComponent(pCurrentTab);
        if (summaryTab != null)
         summaryTab.hide();

        GUITabButton bttn = getTabButton(pCurrentTab);
        // The old tab's button becomes clickable again. The new tab's button is disabled below so
        // it cannot be clicked while its tab is shown.
        if (bttn != null)
            bttn.button.interactable = true;

        // Activate new tab
        pCurrentTab = tab;
        summaryTab = getTabComponent(pCurrentTab);
        if (summaryTab != null)
        {
            summaryTab.show();
            // init runs on every activation, after show.
            summaryTab.init(pPhase);
        }
            
        bttn = getTabButton(pCurrentTab);
        if (bttn != null)
            bttn.button.interactable = false;
    }

    /// <summary>
    /// Both lookups map pCurrentTab to its field, so activateTab sets pCurrentTab before looking up
    /// the new tab. None or an unassigned field gives null.
    /// </summary>
    protected GUISummaryComponent getTabComponent(SummaryTab tab)
    {
        GUISummaryComponent summaryTab = null;

        switch (pCurrentTab)
        {
            case SummaryTab.Victories:
                {
                    summaryTab = victoriesTab;
                }
                break;

            case SummaryTab.Defeats:
                {
                    summaryTab = defeatsTab;
                }
               break;

            case SummaryTab.Sieges:
                summaryTab = siegesTab;
                break;

            case SummaryTab.Casualties:
                summaryTab = casualtiesTab;
                break;

            case SummaryTab.Cards:
                summaryTab = cardTab;
                break;
        }

        return summaryTab;
    }

    /// <summary>
    /// Uses the same mapping as getTabComponent but returns the tab's button.
    /// </summary>
    protected GUITabButton getTabButton(SummaryTab tab)
    {
        GUITabButton bttn = null;

        switch (pCurrentTab)
        {
            case SummaryTab.Victories:
                {
                    bttn = victoriesTabBttn;
                }
                break;

            case SummaryTab.Defeats:
                {
                    bttn = defeatsTabBttn;
                }
               break;

            case SummaryTab.Sieges:
                bttn = siegesTabBttn;
                break;

            case SummaryTab.Casualties:
                bttn = casualtiesTabBttn;
                break;

            case SummaryTab.Cards:
                bttn = cardTabBttn;
                break;
        }

        return bttn;
    }

    /// <summary>
    /// The chosen battle is stored on the game scene. fadeIn is handed to showBattleSummary as a
    /// callback, and this window fades out.
    /// </summary>
    private void onBattleDetailsClicked(StatisticBattle battle)
    {   
        GM.gameScene.summaryBattle = battle;
        MonoSingleton<GlobalManager>.Instance.showBattleSummary(fadeIn);
        fadeOut();
    }

    /// <summary>
    /// The next-phase button is enabled on fade-in and disabled on fade-out, so it cannot be used
    /// while this window is faded out.
    /// </summary>
    public override void fadeIn()
    {
        if (nextPhaseButton != null)
            nextPhaseButton.enable();

        base.fadeIn();
    }

    public override void fadeOut()
    {
        if (nextPhaseButton != null)
            nextPhaseButton.enable(false);

        base.fadeOut();
    }

    /// <summary>
    /// Removes exactly the handlers added in start. Removing a handler that was never added has no
    /// effect in C#, so this also runs correctly when pPhase was null.
    /// </summary>
    private void OnDestroy()
    {
        if (victoriesTab != null)
        {
            victoriesTab.onRegionEntryClickedEvent -= onRegionEntryClicked;
            victoriesTab.onBattleDetailsClickedEvent -= onBattleDetailsClicked;
        }

        if (defeatsTab != null)
        {
            defeatsTab.onRegionEntryClickedEvent -= onRegionEntryClicked;
            defeatsTab.onBattleDetailsClickedEvent -= onBattleDetailsClicked;
        }

        if (siegesTab != null)
        {
            siegesTab.onRegionEntryClickedEvent -= onRegionEntryClicked;
        }
    }

    public override void onNextPhase()
    {
        // The choice is saved only for local matches, which is the only case where the toggle is
        // shown, and it is saved before base.onNextPhase runs.
        if (displayOption != null && GM.currentScenario.match.type == MatchType.Local)
            GM.userProfile.alwaysDisplaySummary = displayOption.isOn;
            
        base.onNextPhase();
    }
}
