/*
 * Drives the maintenance phase screen for the current player. It builds stack views from the
 * PhaseMaintenance object for air, sea and land units, then switches among three modes
 * (Maintenance, Disband, Summary) through activateMode. start reads pPhase from GM.currentPhase
 * and has to run before any click handler, since every handler reads it. Clicking a stack selects
 * it into pLastSelected and opens stackViewer. payButtonAction pays that stack and may move to
 * Disband or Summary, and in Disband mode unit clicks toggle a Disbanded modifier. onNextPhase
 * leaves the phase only from Summary; from any other mode it switches to Summary first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class GUIPhaseMaintenance : GUIScene {
    public Text title;
    public Text total;
    public Text maintenance;
    public Text treasury;
    public Text helpMessageText;
    public Text maintenanceCostValue;
    public Text treasuryValue;
    public RawImage landUnitsIcon;
    public RawImage aerialUnitsIcon;
    public RawImage navalUnitsIcon;
    public RawImage moneyCostIcon;
    public RawImage moneyTreasuryIcon;
    public UnitStackContainerView landStackViewer;
    public UnitStackViewer stackViewer;
    public GameObject navalStackRoot;
    public GameObject aerialStackRoot;
    public GameObject payControl;
    public GameObject helpMessage;
    public GameObject maintenanceNaval;
    public GameObject maintenanceAerial;
    public Button payButton;
    public GUIDebugView debugView;

    /// <summary>
    /// Stack last clicked in landStackViewer; payButtonAction pays it and disbandUnit reads its
    /// disband count. It stays null until the first click, so payButtonAction returns early before
    /// then.
    /// </summary>
    protected GUIUnitStack                  pLastSelected;
    /// <summary>
    /// One view per land maintenance stack, in the order of the phase's land list. The list is
    /// created on first use in start, so it is null when there is no land list or the list has no
    /// stacks.
    /// </summary>
    protected List<GUIUnitStack>            pGuiLandUnitStacks;
    /// <summary>
    /// Single view built from all naval maintenance stacks merged into one UnitStack; null when the
    /// phase gives no sea list or the merged stack is empty.
    /// </summary>
    protected GUIUnitStack                  pGuiNavalUnitStacks;
    /// <summary>
    /// Single view built from all aerial maintenance stacks merged into one UnitStack; null when
    /// the phase gives no air list or the merged stack is empty.
    /// </summary>
    protected GUIUnitStack                  pGuiAerialUnitStacks;
    protected PhaseMaintenance              pPhase;

    protected UnitStack disbandedUnits;

    /// <summary>
    /// isPhaseScene is set before base.AwakeGui, so it is already true while the base method runs.
    /// </summary>
    public override void AwakeGui() {
        isPhaseScene = true;
        base.AwakeGui();

        if (total != null)
            total.text = L.str ("General_Total_Cap");

        if (maintenance != null)
            maintenance.text = L.str ("General_Cost_Cap");

        if (treasury != null)
            treasury.text = L.str ("General_Treasury_Cap");

        // GET TREASURY ICON
        Texture2D treasuryTexture = null;
        // Both money icons share the main nation's treasury texture. If the player has no nation
        // side or the load returns null, the icons keep whatever texture they already had.
        NationSide side = GM.currentPlayer.nationSide;
        if (side != null) {
            string filename = GM.currentScenario.pathToNationsGraphx ( side.mainNation.treasuryIcon );
            treasuryTexture = MonoSingleton<AssetManager>.Instance.loadTexture ( filename, false );
        }

        if (treasuryTexture != null) {
            if (moneyCostIcon != null)
                moneyCostIcon.texture = treasuryTexture;

            if (moneyTreasuryIcon != null)
                moneyTreasuryIcon.texture = treasuryTexture;
        }
    }

    protected override void start() {
        base.start ();

        string absolutepath = null;

        // Each domain icon is hidden when AM.hadError is set right after its own load.
        if (landUnitsIcon != null) {
            absolutepath        = GM.currentScenario.pathToScenarioGraphx ( GM.currentScenario.iconLandCombatUnit );
            landUnitsIcon.texture = AM.LoadTexture ( absolutepath);
            landUnitsIcon.gameObject.SetActive ( ! AM.hadError );
        }

        if (aerialUnitsIcon != null) {
            absolutepath        = GM.currentScenario.pathToScenarioGraphx ( GM.currentScenario.iconAirCombatUnit );
            aerialUnitsIcon.texture = AM.LoadTexture ( absolutepath);
            aerialUnitsIcon.gameObject.SetActive ( ! AM.hadError );
        }

        if (navalUnitsIcon != null) {
            absolutepath        = GM.currentScenario.pathToScenarioGraphx ( GM.currentScenario.iconNavalCombatUnit );
            navalUnitsIcon.texture = AM.LoadTexture ( absolutepath);
            navalUnitsIcon.gameObject.SetActive ( ! AM.hadError );
        }

        // The explicit cast requires the current phase to be a PhaseMaintenance; any other phase
        // type throws InvalidCastException here.
        pPhase = (PhaseMaintenance)GM.currentPhase;
        // ----------------------------------------------
        // AIR UNITS
        GUIUnitStack stackView = null;
        // Air stacks are merged into one view, priced at the list's total cost and moved under
        // aerialStackRoot. reparent does nothing when given a null view.
        MaintenanceStackList maintenanceStackList = pPhase.maintenanceList ( DomainType.Air );
        if ( maintenanceStackList != null ) {
            stackView = pGuiAerialUnitStacks = this.stackToView ( maintenanceStackList.toStackList ().ToUnitStack ());
            stackView.setInteractable ( true );
            stackView.setPrice( true , maintenanceStackList.totalCost() );
            reparent( pGuiAerialUnitStacks , aerialStackRoot );
        }

        // ----------------------------------------------
        // NAVAL UNITS
        maintenanceStackList = pPhase.maintenanceList ( DomainType.Sea );
        if ( maintenanceStackList != null) {
            stackView = pGuiNavalUnitStacks = this.stackToView ( maintenanceStackList.toStackList ().ToUnitStack ());
            stackView.setInteractable ( true );
            stackView.setPrice( true , maintenanceStackList.totalCost() );
            reparent ( pGuiNavalUnitStacks , navalStackRoot );
        }

        // ----------------------------------------------
        // LAND UNITS
        maintenanceStackList = pPhase.maintenanceList ( DomainType.Land );
        if ( maintenanceStackList != null ) {
            MaintenanceStack stack = null;

            // Each land stack gets its own view in landStackViewer with its own cost, while air
            // and sea are each merged into a single view.
            for ( int i = 0 ; i < maintenanceStackList.stackCount ; i++ ) {
                stack       = maintenanceStackList[i];
                stackView   = landStackViewer.addStack ( stack.stack , true );

                if ( pGuiLandUnitStacks == null ) pGuiLandUnitStacks = new List<GUIUnitStack>();
                pGuiLandUnitStacks.Add ( stackView );
                stackView.setInteractable ( true );
                stackView.setPrice( true , stack.cost );
            }
        }

        // Clicks on any view in landStackViewer go to onClickStack, which selects the stack and
        // opens stackViewer with its units.
        landStackViewer.onUnitClicked = this.onClickStack;

        log ("Minimum Cost : " + pPhase.minCost.ToString ()
             + " Stack Land : " + pPhase.stackCount ( DomainType.Land ).ToString()
             + " Stack Air : " + pPhase.stackCount ( DomainType.Air ).ToString()
             + " Stack Sea : " + pPhase.stackCount ( DomainType.Sea ).ToString () );

        // Starts in whatever mode the phase currently holds. Map interaction is set to (false,
        // true) while this screen is up, and onNextPhase sets it back to (true, true).
        activateMode ( pPhase.currentMode );
        GM.gameScene.map.setUserInteractions (false , true);
    }

    // WindowView interface

    public override void showWindow () {
        base.showWindow ();
    }

    public override void hideWindow () {
        base.hideWindow ();

        // Closes the open unit list so it does not stay on screen once the window is hidden.
        if ( this.stackViewer != null ) {
            this.stackViewer.onClickCloseStackList ();
        }
    }

    // GUIWindow interface

    public override void onNextPhase () {

        // Exit takes two steps. A press in Maintenance or Disband only switches to Summary, where
        // showPaidStackSummary calls applyMaintenanceCost. A press in Summary applies pending
        // disbands for all domains, calls removeDeadUnits on the map if any land unit was
        // disbanded, re-enables map interaction and advances the phase.
        if ( pPhase.currentMode == MaintenanceModeType.Summary ) {

            // check for disbanded not paid units
            pPhase.applyDisband( DomainType.All  );

            if ( pPhase.hadDisband(DomainType.Land) ) {
                GSM.map.removeDeadUnits(true);
            }

            GSM.map.setUserInteractions ( true , true );
            base.onNextPhase ();
        }
        else {
            activateMode ( MaintenanceModeType.Summary );
        }
    }

    /// <summary>
    /// Pays the selected stack only if its cost is no more than the current treasury; for example,
    /// a cost of 30 against a treasury of 25 does nothing. On success the stack's view is hidden,
    /// the button is disabled until a later click enables it again, the totals are refreshed and
    /// the unit list is closed.
    /// </summary>
    public void payButtonAction() {
        if ( pLastSelected == null ) return;

        if ( pPhase.stackMaintenanceCost(pLastSelected.stack) <= GM.currentPlayer.treasury ) {
            this.pPhase.setPaid ( pLastSelected.stack , true );
            this.pLastSelected.gameObject.SetActive(false);
            this.payButton.enabled = false;

            this.updateCostTreasury();

            if (this.stackViewer != null)
                this.stackViewer.onClickCloseStackList();

            // When nothing else can be paid: if land is still unpaid, the player has to choose
            // disbands by hand; otherwise the phase auto-disbands across all domains and the
            // summary is shown.
            if ( ! pPhase.canStillPay() ) {
                if ( ! pPhase.paid ( DomainType.Land ) ) activateMode ( MaintenanceModeType.Disband );
                else {
                    this.pPhase.autoDisband ( DomainType.All  );
                    activateMode ( MaintenanceModeType.Summary );
                }
            }

            // Once every stack is paid, the summary is shown.
            if ( pPhase.allPaid() ) activateMode ( MaintenanceModeType.Summary );
        }
    }

    // PROTECTED ===================================================================
    protected void reparent ( GUIUnitStack stackView , GameObject root ) {
        if ( stackView == null || root == null ) return;

        stackView.show ( false );
        stackView.gameObject.transform.SetParent ( root.transform , false );
        stackView.show ( true );
    }

    /// <summary>
    /// Loads the unit stack prefab through AssetManager and binds it to stack. Returns null for a
    /// null or empty stack, for a failed prefab load, or for a prefab without GUIUnitStack; in that
    /// last case the loaded object is destroyed.
    /// </summary>
    protected GUIUnitStack stackToView ( UnitStack stack ) {
        if ( Util.isNullOrEmpty(stack) ) return null;

        GameObject gui_stack_go = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsGUIUnitStackPath);
        if ( gui_stack_go == null ) return null;

        GUIUnitStack       gui_stack = gui_stack_go.GetComponent<GUIUnitStack>();
        if ( gui_stack == null ) {
            GameObject.Destroy(gui_stack_go);
            return null;
        }
        gui_stack.setStack ( stack );
        return gui_stack;
    }

    /// <summary>
    /// Ignored when no stackViewer is assigned. The previous selection is cleared only if it is a
    /// different view, so clicking the same stack twice keeps it selected. The stack's units are
    /// then listed in stackViewer, with onClickedUnit as the per-unit handler.
    /// </summary>
    protected void onClickStack ( GUIUnitStack guiStack , PointerEventData data) {

        if ( this.stackViewer == null )
            return;

        if ( pLastSelected != null && ! pLastSelected.Equals(guiStack) ) {
            this.pLastSelected.selected = false;
        }

        guiStack.selected  = true;
        pLastSelected          = guiStack;

        this.stackViewer.onUnitClicked  = this.onClickedUnit;
        this.stackViewer.addUnits ( guiStack.stack );
        this.stackViewer.show ( true, true );

        this.log ( "Current Mode = " + pPhase.currentMode.ToString() + " Can still pay ? " + pPhase.canStillPay().ToString());

        // In Disband mode with nothing left that can be paid, the Support and Leader categories
        // are disabled in the unit viewer.
        if ( pPhase.currentMode  == MaintenanceModeType.Disband && ! pPhase.canStillPay() ) {
            this.log ( "Disabling Support / Leader" );
            this.stackViewer.setCategoryEnabled ( false , UnitCategoryType.Support );
            this.stackViewer.setCategoryEnabled ( false , UnitCategoryType.Leader );
        }

        // Acts only while the button's own object is active. The button becomes clickable only
        // when the phase reports that this stack can be paid.
        if ( payButton != null && payButton.gameObject.activeSelf ) {
            payButton.enabled = this.pPhase.canPay ( guiStack.stack );
        }
    }

    /// <summary>
    /// Outside forced disbanding (Disband mode with no payable stack), a unit click centres the map
    /// on the stack's first unit at the examine zoom. During forced disbanding the click toggles
    /// disband on that unit instead.
    /// </summary>
    protected void onClickedUnit ( GUIUnitStack stack , PointerEventData data ) {

        this.log ( "this.pPhase.canStillPay() " + pPhase.canStillPay().ToString() + " this.pPhase.currentMode " + pPhase.currentMode.ToString());

        if ( pPhase.canStillPay() || ( pPhase.currentMode != MaintenanceModeType.Disband ) ) {
            Vector3 position = GM.gameScene.map.getUnitMapPosition ( stack.stack[0] );
            GSM.map.moveTo ( position , SharedData.zoomMapExamineStack );
        }
        else {
            this.disbandUnit ( stack );
        }
    }

    /// <summary>
    /// Toggles the Disbanded modifier on the first unit of the clicked view. Adding a mark is
    /// refused when disbandCount for the selected stack is 0, while removing an existing mark is
    /// always allowed.
    /// </summary>
    protected void disbandUnit ( GUIUnitStack stack ) {

        if ( Util.isNullOrEmpty(stack) ) return;

        Unit		unit		= stack.stack[0];

        if ( PhaseMaintenance.disbandCount ( pLastSelected.stack ) == 0 && ! disbanded ( unit ) ) return;

        if ( disbanded ( unit ) ) {
            unit.RemoveModifiers ( ModificatorEffectType.Disbanded , false );
        }
        else {
            // The modifier lasts until the next phase. disbanded() detects marked units by this
            // effect type.
            unit.AddModifier ( new Modificator ( ModificatorEffectType.Disbanded , ModificatorType.Malus , ModificatorDurationType.NextPhase , "Disband" , 0 , GamePhaseType.Maintenance , false) );
        }

        // Refreshes the clicked view, then recomputes the per-stack disband counts and the
        // next-phase button.
        stack.update ();
        updateDisbandValues ();
    }

    /// <summary>
    /// A unit counts as disbanded while it carries any modifier with the Disbanded effect.
    /// </summary>
    protected bool disbanded ( Unit unit ) {
        return ( ! Util.isNullOrEmpty ( unit.ModificatorsWithEffect( ModificatorEffectType.Disbanded ) ) );
    }

    /// <summary>
    /// Acts only during forced disbanding. It sums the remaining disband counts of the unpaid land
    /// views, and the next-phase button shows and glows only when that sum is 0. For example,
    /// counts of 1 and 0 give 1, so the button stays hidden.
    /// </summary>
    protected void updateDisbandValues () {
        if ( pPhase.currentMode != MaintenanceModeType.Disband || pPhase.canStillPay () ) return;

        GUIUnitStack				unitStack			= null;
        int							disbandTotcount		= 0;
        int							listCount 	            	= (pGuiLandUnitStacks == null) ? 0 : pGuiLandUnitStacks.Count;
        int							count		            = 0;

        for ( int i = 0 ; i < listCount ; i++ ) {
            unitStack		        = pGuiLandUnitStacks[i];
            if ( unitStack  == null || unitStack.paid ) continue;

            count 		            = PhaseMaintenance.disbandCount ( unitStack.stack );
            unitStack.setDisbandCount ( true , count );
            disbandTotcount        += count;
        }

        if ( nextPhaseButton != null ) {
            nextPhaseButton.show ( disbandTotcount == 0 );
            nextPhaseButton.glow ( disbandTotcount == 0 );
        }
    }

    /// <summary>
    /// Central mode switch. It sets button, panel, icon and title visibility for the mode, closes
    /// the unit list, clears the selection, stores the mode in the phase and then hands off to that
    /// mode's show method. Those show methods may call activateMode again: Maintenance with nothing
    /// payable goes to Disband or Summary, and Disband with everything paid or no land views goes
    /// to Summary.
    /// </summary>
    protected void activateMode ( MaintenanceModeType mode ) {

        this.log ( "Activate Mode " + mode.ToString() , Color.cyan );

        if ( nextPhaseButton != null ) {
            nextPhaseButton.show ( mode == MaintenanceModeType.Summary );
            nextPhaseButton.glow ( mode == MaintenanceModeType.Summary );
        }

        if ( this.stackViewer != null ) {
            this.stackViewer.onClickCloseStackList();
        }

        if ( pLastSelected != null )
            pLastSelected.selected = false;

        if ( payControl != null ) payControl.SetActive ( mode == MaintenanceModeType.Maintenance );
        // The pay button always starts disabled; onClickStack enables it for a payable stack.
        if ( payButton != null ) payButton.enabled = false;
        if ( helpMessage != null ) helpMessage.SetActive ( mode != MaintenanceModeType.Summary );
        if ( maintenanceNaval != null ) maintenanceNaval.SetActive ( mode == MaintenanceModeType.Summary );
        if ( maintenanceAerial != null ) maintenanceAerial.SetActive ( mode == MaintenanceModeType.Summary );
        if ( landUnitsIcon != null ) landUnitsIcon.gameObject.SetActive( (mode == MaintenanceModeType.Summary) );

        if ( title != null ) {
            title.text = L.str (mode == MaintenanceModeType.Summary ? "Maintenance_Summary_Title" :
                mode == MaintenanceModeType.Disband   ? "Disbanding_Title" :
                "Maintenance_Title");
        }

        if ( helpMessageText != null ) {
            helpMessageText.text   = L.str (mode == MaintenanceModeType.Disband ?  "Disbanding_Help_Message" : "Maintenance_Help_Message");
        }

        // The mode is stored before dispatch, so a nested activateMode call from a show method
        // leaves its later mode in place.
        this.pPhase.currentMode    = mode;

        if ( mode == MaintenanceModeType.Maintenance ) {
            this.showMaintenableStacks();
        }
        else if ( mode == MaintenanceModeType.Disband ) {
            this.showUnpaidStacks();
        }
        else {
            this.showPaidStackSummary();
        }

    }

    /// <summary>
    /// Show stacks needing disbanding and disable paid one
    /// </summary>

    protected void showUnpaidStacks () {
        // Falls straight through to Summary if everything is paid or there are no land views, so
        // Disband mode only ever lists land stacks. Paid views are hidden, and each visible view
        // shows its disband count.
        int     max         = (pGuiLandUnitStacks == null) ? 0 : pGuiLandUnitStacks.Count;

        if ( this.pPhase.allPaid() || max == 0 ) {
            activateMode ( MaintenanceModeType.Summary );
            return;
        }

        for ( int i = 0 ; i < max ; i++ ) {
            pGuiLandUnitStacks[i].show (!pGuiLandUnitStacks[i].paid );
            if ( pGuiLandUnitStacks[i].visible() ) {
                pGuiLandUnitStacks[i].setDisbandCount ( true , PhaseMaintenance.disbandCount ( pGuiLandUnitStacks[i].stack ) );
            }
        }

        this.updateCostTreasury();
    }

    /// <summary>
    /// Show all maintenable stack.
    /// </summary>

    protected void showMaintenableStacks () {

        // Shows land stacks that are payable and unpaid, and adds the merged air and sea stacks to
        // landStackViewer under the same test, removing them when the test fails. If nothing is
        // shown, it moves to Summary when everything is paid and to Disband otherwise.
        int         max             = (pGuiLandUnitStacks == null) ? 0 : pGuiLandUnitStacks.Count;
        int			showCount 		= 0;

        for ( int i = 0 ; i < max ; i++ ) {
            if ( pPhase.canPay ( pGuiLandUnitStacks[i].stack ) && ! pPhase.paid(pGuiLandUnitStacks[i].stack) ) {
                pGuiLandUnitStacks[i].show(true);
                showCount++;
            }
            else {
                pGuiLandUnitStacks[i].show(false);
            }
        }

        // We don't use the standard pattern to display air / sea unit since we only display endsStack in maintenance mode
        if ( pGuiAerialUnitStacks != null && pPhase.canPay ( pGuiAerialUnitStacks.stack ) && ! pPhase.paid ( pGuiAerialUnitStacks.stack ) ) {
            // The merged air stack is shown inside landStackViewer through the view returned by
            // addStack, priced at the air domain total, not through its own view under
            // aerialStackRoot.
            landStackViewer
                .addStack ( pGuiAerialUnitStacks.stack, true)
                .setPrice( true , this.pPhase.stackMaintenanceCost( DomainType.Air ));
            showCount++;
        }
        else if ( pGuiAerialUnitStacks != null ) { landStackViewer.removeStack ( pGuiAerialUnitStacks.stack ); }

        // Naval stack

        if ( pGuiNavalUnitStacks != null && pPhase.canPay ( pGuiNavalUnitStacks.stack ) && ! pPhase.paid ( pGuiNavalUnitStacks.stack ) ) {
            landStackViewer
                .addStack ( pGuiNavalUnitStacks.stack , true )
                .setPrice( true ,  this.pPhase.stackMaintenanceCost( DomainType.Sea ) );
            showCount++;
        }
        else if ( pGuiNavalUnitStacks != null ) { landStackViewer.removeStack ( pGuiNavalUnitStacks.stack ); }

        this.updateCostTreasury();
        if ( showCount == 0 ) {
            if ( this.pPhase.allPaid() ) {
                activateMode ( MaintenanceModeType.Summary );
            }
            else {
                activateMode ( MaintenanceModeType.Disband );
            }
        }
    }

    protected void showPaidStackSummary () {

        // Unpaid air and sea stacks are auto-disbanded on entering the summary, but only for human
        // players.
        if ( GM.currentPlayer.isHuman ) {
            pPhase.autoDisband( DomainType.Air );
            pPhase.autoDisband( DomainType.Sea );
        }

        int	 		max 			= this.pGuiLandUnitStacks == null ? 0 : this.pGuiLandUnitStacks.Count;
        UnitStack stack			    = null;

        for ( int i = 0 ; i < max ; i++ ) {

            stack 					= pGuiLandUnitStacks[i].stack;

            // Empty land stacks are hidden. Every other land view is shown with its cost, and
            // unpaid ones also get setDisbandCount with that cost value.
            if ( Util.isNullOrEmpty( stack ) ) {
                pGuiLandUnitStacks[i].show(false);
                continue;
            }

            pGuiLandUnitStacks[i].show(true);
            pGuiLandUnitStacks[i].setPrice ( true , pPhase.stackMaintenanceCost ( stack ) );

            if ( pPhase.paid ( stack ) ) {
                pGuiLandUnitStacks[i].setPrice( true , this.pPhase.stackMaintenanceCost( stack ) );
            }
            else {
                pGuiLandUnitStacks[i].setDisbandCount ( true , this.pPhase.stackMaintenanceCost ( stack ) );
            }
        }

        if ( this.pGuiAerialUnitStacks != null ) {
            // The merged air view is hidden inside landStackViewer, and its own view gets
            // onClickStack as its click handler if it had none.
            landStackViewer.show ( this.pGuiAerialUnitStacks.stack , false );

            if ( this.pGuiAerialUnitStacks.onClickStackCallback == null )
                this.pGuiAerialUnitStacks.onClickStackCallback = this.onClickStack;

            if ( pPhase.paid ( DomainType.Air ) ) {
                this.pGuiAerialUnitStacks.setPrice ( true , this.pPhase.stackMaintenanceCost ( DomainType.Air ) );
            }
            else {
                this.pGuiAerialUnitStacks.setDisbandCount ( true , this.pPhase.stackMaintenanceCost ( DomainType.Air ) );
            }
        }

        if ( this.pGuiNavalUnitStacks != null ) {
            // The merged sea view gets the same treatment as air: it is hidden in landStackViewer
            // and given onClickStack if it had no handler.
            landStackViewer.show ( this.pGuiNavalUnitStacks.stack , false );

            if ( this.pGuiNavalUnitStacks.onClickStackCallback == null )
                this.pGuiNavalUnitStacks.onClickStackCallback = this.onClickStack;

            if ( pPhase.paid ( DomainType.Sea ) ) {
                this.pGuiNavalUnitStacks.setPrice( true , this.pPhase.stackMaintenanceCost ( DomainType.Sea ) );
            }
            else {
                this.pGuiNavalUnitStacks.setDisbandCount( true , this.pPhase.stackMaintenanceCost ( DomainType.Sea ) );
            }
        }

        // applyMaintenanceCost is called every time Summary is entered, after the totals are
        // refreshed, and the HUD player info is then updated.
        this.updateCostTreasury();
        pPhase.applyMaintenanceCost();
        GSM.hud.updateHUDPlayerInfos ();
    }

    /// <summary>
    /// Shows the phase's total cost across all domains and its projected treasury, and resets the
    /// treasury text to the standard price colour.
    /// </summary>
    protected void updateCostTreasury () {
        if ( maintenanceCostValue != null ) {
            maintenanceCostValue.text = pPhase.stackMaintenanceCost( DomainType.All ).ToString ();
        }

        if ( treasuryValue != null ) {
            treasuryValue.text = pPhase.projectedPlayerTreasury.ToString();
            treasuryValue.color = SharedData.guiPriceColorStandard;
        }
    }

    /// <summary>
    /// Debug output goes only to debugView; without one, nothing is logged.
    /// </summary>
    protected void log ( string str , Color color ) {
        if ( debugView != null )
            debugView.addLog ( str, color);
    }

    protected void log ( string str ) {
        if ( debugView != null )
            debugView.addLog ( str );
    }

}
