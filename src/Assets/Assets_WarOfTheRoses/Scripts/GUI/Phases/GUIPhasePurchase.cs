/*
 * Drives the purchase phase screen by binding the current purchase phase to a toolbar of buyable
 * units, card and replacement buttons, and a summary window, and keeping them in step with the
 * phase's totals. Clicks and drags on the toolbar change the phase or show where a unit may be
 * produced. Each change ends in update(), which refreshes the summary, the toolbar counters and
 * the unit list in that order. The phase calls back into this scene when expenses change or a
 * production is cancelled. Awake must find a PhasePurchase as the current phase; Start wires the
 * HUD stack viewer and the highlight event, which onNextPhase and OnDestroy unhook.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIPhasePurchase: GUIScene {

    public PurchaseUnitStackListView toolbar;
    public PurchaseWindowSummary windowSummary;
    public PurchasePriceSortActionButton sortByPriceButton;
    public PurchaseNationDomainSortActionButton sortByNationDomainButton;
    public GUITextArrowButton nextPhaseTAButton;
    public AudioClip onContainerOpenClip;
    public AudioClip onPurchaseCardClip;
    public AudioClip onPurchaseRepairClip;

    /// <summary>
    /// Set once in Awake from the game's current phase; it is null when another phase is active,
    /// and most handlers then return early.
    /// </summary>
    protected PhasePurchase phase;
    /// <summary>
    /// Blink settings used by handleHighlightRequest on a region view; built once in Awake.
    /// </summary>
    VisualFXParams blinkFx;

    public void Awake() {
        isPhaseScene = true;
        // If the current phase is not a purchase phase, the cast yields null and all the setup
        // below is skipped.
        phase = GM.currentPhase as PhasePurchase;
        if (phase == null) {
            return;
        }
        if (windowSummary != null) {
            windowSummary.setTitle(L.str(phase.name));
        }
        // From here the phase calls these handlers itself, so expense changes and cancelled
        // productions reach the toolbar without polling.
        phase.OnExpenseChange = onExpensesChanged;
        phase.OnProductionCancelled = onProductionCancelled;
        // Counters start at zero, and the maximums come from the phase. With 3 needed repairs and
        // 2 available cards, the buttons read "0 (3)" and "0/2" before anything is bought.
        toolbar.setRepairCount(0);
        toolbar.setNeededRepairs(phase.CurrentNeededRepairs);
        toolbar.setCardCount(0);
        toolbar.setMaxCards(phase.AvailableCards);
        if (sortByPriceButton != null) {
            sortByPriceButton.onClickFirstCheaper = onSortByPriceCheaperFirst;
            sortByPriceButton.onClickLastCheaper = onSortByPriceCheaperLast;
        }
        if (sortByNationDomainButton != null) {
            sortByNationDomainButton.onClickSortDomain = onSortByDomain;
            sortByNationDomainButton.onClickSortNation = onSortByNation;
        }
        if (nextPhaseTAButton != null) {
            nextPhaseTAButton.configure(L.str("Purchase_End_Purchases"), true, true, onNextPhase);
        }
        setOriginalWindowState(Vector3.zero, new Vector3(1f, 1f, 1f));
        // Green blink with loop set to 4, applied through VisualEffectsManager when a buyable unit
        // is highlighted.
        blinkFx = new VisualFXParams(0.5f);
        blinkFx.loop = 4;
        blinkFx.color = Color.green;
    }

    public void Start() {
        if (toolbar != null && !toolbar.isShown) {
            toolbar.show(true);
        }
        // Marks the summary window as hidden, so the first drag or click on a unit does not call
        // hideWindow.
        hidden = true;
        SM.playUI(onContainerOpenClip);
        initPurchaseToolbar();
        // The toolbar and the HUD stack viewer take turns on screen: opening the viewer hides the
        // toolbar and closing it shows it again. The viewer starts hidden with its close button
        // glowing.
        if (GSM.hud != null && GSM.hud.unitStackViewer != null) {
            GSM.hud.unitStackViewer.onViewerClosed += onHUDStackViewerClosed;
            GSM.hud.unitStackViewer.onViewerOpen += onHUDStackViewerOpen;
            GSM.hud.unitStackViewer.setCloseButtonGlowing(true);
            GSM.hud.unitStackViewer.show(false);
        }
        // Lets highlight requests make a buyable unit's region blink; the handler is removed again
        // in OnDestroy.
        GM.gameScene.highlightRequestEvent += handleHighlightRequest;
        GlobalManager.Instance.onGUISceneLoaded(GetType(), isPhaseScene);
    }

    public override void onNextPhase() {
        // Unhooks the HUD viewer handlers so they stop toggling this scene's toolbar, and gives
        // the map its user interactions back before the base class moves on.
        GSM.hud.unitStackViewer.onViewerClosed -= onHUDStackViewerClosed;
        GSM.hud.unitStackViewer.onViewerOpen -= onHUDStackViewerOpen;
        GSM.map.setUserInteractions(true, true);
        base.onNextPhase();
    }

    void OnDestroy() {
        GlobalManager.Instance?.onGUISceneClosed(GetType(), isPhaseScene);
        if (GM.gameScene != null) {
            GM.gameScene.highlightRequestEvent -= handleHighlightRequest;
        }
    }

    /// <summary>
    /// Expects args[0] to be the Unit and args[1] its Region. The blink runs only when the unit is
    /// still in the phase's buyable list and the region has a view on the map.
    /// </summary>
    void handleHighlightRequest(UIHighlightableElement type, object[] args) {
        if (type == UIHighlightableElement.PurchasableUnit && args.Length >= 2) {
            Unit highlightedUnit = args[0] as Unit;
            Region highlightedInRegion = args[1] as Region;
            RegionView highlightedToRegionView = GSM.map.viewFor(highlightedInRegion);
            if (highlightedUnit == null || !phase.BuyableUnitsList.contains(highlightedUnit) || highlightedToRegionView == null) {
                return;
            }
            VisualEffectsManager.applyFX(highlightedToRegionView.gameObject, VisualFXType.Blink_A, blinkFx);
        }
    }

    /// <summary>
    /// A left click buys one replacement if the projected treasury covers its cost; a projected 5
    /// against a cost of 6 shows the not-enough-treasury alert instead. A right click removes one
    /// only when at least one was bought. Both paths then refresh everything, including the repair
    /// counter.
    /// </summary>
    public void onRepairClicked( PointerEventData eventData) {
        // On mobile, map interactions are re-enabled on every click, before the phase check.
        if (SystemUtil.isOnMobileDevice) {
            GSM.map.setUserInteractions(true, true);
        }
        if (phase == null) {
            return;
        }
        if (eventData.button == PointerEventData.InputButton.Left) {
            if (phase.ProjectedTreasury() < phase.RepairUnitCost) {
                AlertManager.Instance.alertNotEnoughTreasury(onOkAlert);
                return;
            }
            if (onPurchaseRepairClip != null) {
                SoundManager.Instance.play(onPurchaseRepairClip, AudioType.SOUND_UI);
            }
            phase.AddRepair();
            UserActionsManager.Instance.onReplacementPurchased();
        } else if (eventData.button == PointerEventData.InputButton.Right) {
            if (phase.BoughtReplacements == 0) {
                return;
            }
            phase.RemoveRepair();
        }
        update();
        if (toolbar != null) {
            toolbar.setRepairCount(phase.BoughtReplacements);
        }
    }

    public void onBuyCardClicked( PointerEventData eventData ) {
        if (SystemUtil.isOnMobileDevice) {
            GSM.map.setUserInteractions(true, true);
        }
        if (phase == null) {
            return;
        }
        // Checks run in this order: the cap on available cards (silent return), then the treasury
        // (projected 4 minus cost 5 gives -1, so an alert), then the cards left to buy (another
        // alert).
        if (eventData.button == PointerEventData.InputButton.Left) {
            if (phase.BoughtCards == phase.AvailableCards) {
                return;
            }
            if (phase.ProjectedTreasury() - phase.CardCost < 0) {
                AlertManager.Instance.alertNotEnoughTreasury(onOkAlert);
                return;
            }
            if (phase.CardsLeftToBuy == 0) {
                AlertManager.Instance.alertNoMoreCardsToBuy(onOkAlert);
                return;
            }
            if (onPurchaseCardClip != null) {
                SoundManager.Instance.play(onPurchaseCardClip, AudioType.SOUND_UI);
            }
            phase.AddBoughtCard();
            UserActionsManager.Instance.onCardPurchased();
        } else if (eventData.button == PointerEventData.InputButton.Right) {
            if (phase.BoughtCards == 0) {
                return;
            }
            phase.RemoveBoughtCard();
        }
        // The counter is set before update() here, unlike the repair handler; updateToolbar inside
        // update() then sets the same value again.
        if (toolbar != null) {
            toolbar.setCardCount(phase.BoughtCards);
        }
        update();
    }

    public void onSortByPriceCheaperFirst() {
        phase.SortBuyableByPrice(true); // true to sort ascending, first cheaper entries
        updateUnitList();
    }

    public void onSortByPriceCheaperLast() {
        phase.SortBuyableByPrice(false); // false to sort descending, last cheaper entries
        updateUnitList();
    }

    public void onSortByNation() {
        phase.SortBuyableByNation();
        updateUnitList();
    }

    public void onSortByDomain() {
    }

    public void cancelOneCardBought() {
        if (phase == null) {
            return;
        }
        phase.RemoveBoughtCard();
        // update() also resets the toolbar's card counter and button states from the phase, so no
        // separate counter call is needed.
        update();
    }

    public void cancelOneRepair() {
        if (phase == null) {
            return;
        }
        phase.RemoveRepair();
        update();
    }

    /// <summary>
    /// Sends the phase total to the toolbar's expense display, which recomputes the shown treasury,
    /// and then re-evaluates which units are affordable.
    /// </summary>
    protected void updateResources() {
        if (toolbar != null) {
            toolbar.updateExpenses(phase.TotalCost());
            toolbar.updateTreasury();
            updateUnitList();
        }
    }

    /// <summary>
    /// Needs both phase and toolbar. It gives the card and replacement buttons their prices and
    /// click handlers, fills the list with the phase's buyable units, hooks clicks and drags, and
    /// then runs a first full update.
    /// </summary>
    protected void initPurchaseToolbar() {
        if (phase == null || toolbar == null) {
            return;
        }
        toolbar.initRepair(phase.RepairUnitCost, onRepairClicked);
        toolbar.initCard(phase.CardCost, onBuyCardClicked);
        toolbar.onUnitClicked = onClickedUnit;
        toolbar.addUnits(phase.BuyableUnitsList);
        toolbar.onUnitSelectedBeginDrag = onBeginDragUnit;
        toolbar.onUnitSelectedEndDrag = onEndDragUnit;
        update();
    }

    /// <summary>
    /// Called by the phase. Only the expense figure and the treasury derived from it change here,
    /// not the unit list.
    /// </summary>
    protected void onExpensesChanged() {
        if (toolbar != null) {
            toolbar.resourcesTotal.setExpenses(phase.TotalCost());
        }
    }

    /// <summary>
    /// Units from a cancelled production go back into the toolbar list, but only those the phase
    /// still counts as buyable. A null or empty stack changes nothing.
    /// </summary>
    protected void onProductionCancelled( UnitStack stack ) {
        if (Util.isNullOrEmpty(stack)) {
            return;
        }
        if (toolbar != null) {
            for (int i = 0, count = stack.count; i < count; i++) {
                var unit = stack[i];
                if (unit != null && phase.BuyableUnitsList.contains(unit)) {
                    toolbar.addUnit(unit);
                }
            }
            updateUnitList();
        }
        updateWindow();
    }

    /// <summary>
    /// A unit's view is enabled only when some region allows its production and its price fits the
    /// projected treasury. With a projected treasury of 10, a price of 8 enables it and a price of
    /// 12 disables it. With setPrice false, the price already stored on the view is compared.
    /// </summary>
    protected void updateUnitList( bool setPrice = true ) {
        if (toolbar == null) {
            return;
        }
        GUIUnitStack guiStack = null;
        Unit unit = null;
        int treasury = phase.ProjectedTreasury();
        int count = phase.BuyableUnitsList == null ? 0 : phase.BuyableUnitsList.count;
        for (var i = 0; i < count; i++) {
            unit = phase.BuyableUnitsList[i];
            guiStack = toolbar.getUnitView(unit);
            if (guiStack == null) {
                continue;
            }
            if (setPrice) {
                guiStack.setPrice(true, unit.ProductionCost.gold);
            }
            // A null result disables the view whatever its price, and the treasury comparison is
            // skipped.
            if (GM.regions.regionsAllowingProduction(unit) == null) {
                guiStack.setEnabled(false);
                continue;
            }
            guiStack.setEnabled(guiStack.price() <= treasury);
        }
    }

    /// <summary>
    /// Starting a drag hides the summary window if it is showing and lights up the regions for the
    /// stack's first unit.
    /// </summary>
    protected void onBeginDragUnit( GUIUnitStack stack, PointerEventData data ) {
        var unitStack = stack.stack;
        if (!hidden) {
            hideWindow();
        }
        updateAllowedRegionList(unitStack[0]);
    }

    /// <summary>
    /// A click does the same as a drag start and also frames the accepted regions on the map.
    /// </summary>
    protected void onClickedUnit( GUIUnitStack stack, PointerEventData data ) {
        if (!hidden) {
            hideWindow();
        }
        var regions = updateAllowedRegionList(stack.stack[0]);
        GM.gameScene.map.frameRegions(regions);
    }

    /// <summary>
    /// Clears the region states set when the drag began, then refreshes all displays from the
    /// phase.
    /// </summary>
    protected void onEndDragUnit( GUIUnitStack stack, PointerEventData data ) {
        GM.gameScene.map.clearRegionsState();
        update();
    }

    /// <summary>
    /// Only regions owned by the current player that can produce the unit are marked. Those whose
    /// nation side includes the unit's nation get ProductionAccepted and are returned; the rest get
    /// ProductionAcceptedButImpossible and are not returned.
    /// </summary>
    protected List<Region> updateAllowedRegionList( Unit unit ) {
        var regionsAllowed = new List<Region>();
        var map = GM.gameScene.map;
        // Clearing first stops states left by a previously chosen unit from lingering on regions
        // that no longer qualify.
        map.clearRegionsState();
        for (int i = 0, count = map.regionViews.Count; i < count; i++) {
            var region = map.regionViews[i].region;
            if (region == null || !GM.currentPlayer.owns(region) || !region.canProduce(unit)) {
                continue;
            }
            if (GM.nationSides.sideFor(region).contains(unit.Nation)) {
                map.regionViews[i].setRegionState(RegionState.ProductionAccepted);
                regionsAllowed.Add(region);
            } else {
                map.regionViews[i].setRegionState(RegionState.ProductionAcceptedButImpossible, true, false);
            }
        }
        return regionsAllowed;
    }

    protected void onOkAlert() {         
    }

    /// <summary>
    /// Counts and button states are read from the phase, so this can be called at any time to
    /// resync the toolbar.
    /// </summary>
    protected void updateToolbar() {
        if (toolbar == null) {
            return;
        }
        toolbar.resourcesTotal.updateTreasury();
        toolbar.setRepairCount(phase.BoughtReplacements);
        toolbar.setCardCount(phase.BoughtCards);
        toolbar.enableBuyCard(phase.CanBuyCard());
        toolbar.enableRepair(phase.CanBuyRepair());
    }

    /// <summary>
    /// Rebuilds the summary from the phase. When the phase has nothing left to buy, the summary
    /// opens and the info window closes, and in tutorial scenarios the toolbar hides as well.
    /// </summary>
    protected void updateWindow() {
        if (windowSummary == null) {
            return;
        }
        windowSummary.setCardCount(phase.BoughtCards);
        windowSummary.setRepairCount(phase.BoughtReplacements);
        windowSummary.setBoughtUnits(phase.BoughtUnitsList);
        windowSummary.setExpenses(phase.TotalCost());
        windowSummary.updateCancelButtons(phase);
        if (!phase.HasSomethingToBuy) {
            showWindow();
            GSM.hud.showInfoWindow(false);
            if (GM.currentScenario.tutorial) {
                toolbar?.show(false);
            }
        }
    }

    /// <summary>
    /// Runs in this order: summary, then toolbar, then resources, and the resources step also
    /// re-evaluates the unit list.
    /// </summary>
    protected void update() {
        updateWindow();
        updateToolbar();
        updateResources();
    }


    /// <summary>
    /// The toolbar returns with the container-open sound each time the HUD stack viewer closes.
    /// </summary>
    protected void onHUDStackViewerClosed() {
        if (toolbar != null) {
            toolbar.show(true);
        }
        SM.playUI(onContainerOpenClip);
    }

    protected void onHUDStackViewerOpen() {
        if (toolbar != null) {
            toolbar.show(false);
        }
    }

}
