/*
 * Shows the outcome of this phase's unit deliveries, listing delivered and rejected stacks as
 * entries alongside the side's flag. AwakeGui caches the phase and prepares the flag, filter and
 * next button only when the current phase is a PhaseUnitDelivery. start then builds the summary
 * and shows the window. Clicking a delivered entry passes its index back to showDeliveryDetails,
 * which focuses the region recorded for that delivery.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUIPhaseUnitDelivery : GUIRegionListScene {
	public GameObject summaryListRoot;
    public RawImage sideFlag;
	
	PhaseUnitDelivery phase;

    public override void AwakeGui() {
        this.isPhaseScene = true;

        base.AwakeGui();

        this.phase = GM.currentPhase as PhaseUnitDelivery;
        // Any other phase leaves phase null, which also makes buildSummary do nothing.
        if( this.phase == null ) return;

		NationSide side = GM.currentPlayer.nationSide;

		if( this.sideFlag != null ) {
			this.sideFlag.texture = MonoSingleton< AssetManager >.Instance.loadTexture( GM.currentScenario.pathToScenarioGraphx( side.flag ), false, true, false, true );
		}

        if( this.darkFilter != null )
            this.darkFilter.SetActive( false );

        if (this.nextPhaseButton != null) {
            this.nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonFullColor, null);
            this.nextPhaseButton.glow( true );
        }
    }

    protected override void start() {
        base.start();

        buildSummary();
        showWindow();
    }

    public override void showWindow() {
        HUD hud = GM.gameScene.hud;
        if( hud != null ) {
            hud.updateStackViewer();
        }

        this.window.SetActive( true );
        
        base.showWindow();

        GM.gameScene.map.setUserInteractions( false, true );

        // The coroutine waits one frame, after the entries added in buildSummary exist, then
        // resets the list's anchored position to zero.
        StartCoroutine( resetScrollPosition() );
    }

    System.Collections.IEnumerator resetScrollPosition() {
        yield return 0;
        if( this.summaryListRoot != null ) {
            RectTransform rt = this.summaryListRoot.GetComponent< RectTransform >();
            if( rt != null )
                rt.anchoredPosition = new Vector3( 0, 0, 0 );
        }
    }

    public override void hideWindow() {
        base.hideWindow();
        GM.gameScene.map.setUserInteractions( true, true );
    }

    void buildSummary() {
        if( this.summaryListRoot == null || this.phase == null || this.phase.deliveryResults == null ) return;

        // Entries show unit details only when the current player is computer-controlled.
        bool showUnitInfo = GM.currentPlayer.isComputer;

        for( int index = 0; index < this.phase.deliveryResults.Count; ++index ) {
            ReinforcementResult result = this.phase.deliveryResults[ index ];

            if( result.isSuccess || !Util.isNullOrEmpty( result.rejectedUnits ) ) {
                if( result.isSuccess ) {
                    GameObject prefab = MonoSingleton< AssetManager >.Instance.loadPrefab( PathGameData.PrefabsReinforcementsSummaryStackEntry );
                    if( prefab == null ) continue;

                    ReinforcementsSummaryStackEntry entry = prefab.GetComponent< ReinforcementsSummaryStackEntry >();
                    if( entry == null ) continue;

                    if( !Util.isNullOrEmpty( result.acceptedUnits ) ) {
                        // This stores the region now holding the first accepted unit, which
                        // showDeliveryDetails later focuses.
                        result.destinationRegion = GM.sc.Regions.regionWith( result.acceptedUnits[ 0 ] );
                    }

                    // The entry's index is the result's position in deliveryResults, which is what
                    // showDeliveryDetails checks and looks up.
                    entry.init( index, result.acceptedUnits, result.destinationName, null, showUnitInfo, showDeliveryDetails );
                    prefab.transform.SetParent( this.summaryListRoot.transform, false );
                }
            }

            // A result with rejected units gets this extra entry whether or not it succeeded.
            if( !Util.isNullOrEmpty( result.rejectedUnits ) ) {
                GameObject prefab = MonoSingleton< AssetManager >.Instance.loadPrefab( PathGameData.PrefabsReinforcementsSummaryRejectedStackEntry );
                if( prefab == null ) continue;

                ReinforcementsSummaryRejectedStackEntry entry = prefab.GetComponent< ReinforcementsSummaryRejectedStackEntry >();
                if( entry == null ) continue;

                // Rejected entries take index -1 and no detail callback, and their label is the
                // rejection message followed by the destination in parentheses.
                entry.init( -1, result.rejectedUnits, string.Format( "{0} ({1})", result.rejectionMessage, result.destinationName ), null, showUnitInfo, null );
                prefab.transform.SetParent( this.summaryListRoot.transform, false );
            }
        }
    }

    public void showDeliveryDetails( int index )
    {
		// Out-of-range indices are ignored.
		if( index < 0 || index >= phase.deliveryResults.Count )
			return;

		ReinforcementResult result = phase.deliveryResults[ index ];

		onRegionEntryClicked( result.destinationRegion );
	}
}
