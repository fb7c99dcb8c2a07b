/*
 * Summarizes the current player's units hit by lack of supply in the supply phase, with one entry
 * per visible unsupplied region showing that region's unsupplied stack and supply hits. Start
 * marks this as a phase scene before the base start, caches the phase and builds the list. It then
 * plays a sound if the phase consumed a supply unit. With nothing to show, the window closes and
 * the HUD's next-phase button is shown instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIPhaseSupply : GUIRegionListScene {
	public Transform listRoot;
    public RawImage nationFlag;

    public AudioClip onSupplyUnitConsumedClip;

    protected PhaseSupply pPhase;

	protected void Start() {
        this.isPhaseScene = true;
        base.start();

        this.pPhase = ( PhaseSupply )GM.currentPhase;

        this.listResourceSummary();

        if( this.pPhase != null && this.pPhase.supplyUnitConsumed )
            SM.playFX( this.onSupplyUnitConsumedClip );
	}

    protected void listResourceSummary() {
        // Without a list root the summary cannot be shown, so the window is closed the same way as
        // when no region is unsupplied.
        if( this.listRoot == null ) {
            this.close();
            if( this.window != null )
                this.window.SetActive( false );
            if( this.darkFilter != null )
                this.darkFilter.SetActive( false );
            GM.gameScene.hud.showNextPhaseButton( true );
            return;
        }

        List< RegionView > regions = this.pPhase.unsuppliedRegions();
        // Regions under fog of war are dropped before the emptiness check, so a list holding only
        // fogged regions closes the window.
        regions.RemoveAll( rv => rv.isUnderFOW );

        if( ListUtil.isNullOrEmpty( regions ) ) {
            this.close();
            if( this.window != null )
                this.window.SetActive( false );
            if( this.darkFilter != null )
                this.darkFilter.SetActive( false );
            GM.gameScene.hud.showNextPhaseButton( true );
            return;
        }

        if( this.window != null )
            this.window.SetActive( true );
        if( this.darkFilter != null )
            this.darkFilter.SetActive( true );
        int regionCount = regions.Count;
        // The same negated dictionary is handed to every entry as its hit counts.
        CountDictionary< Unit > deathHits = -this.pPhase.hitsByLackOfSupply; // to change the positive values to negative

        for( int i = 0; i < regionCount; ++i )
            this.addEntry( this.pPhase.unsuppliedStack( regions[ i ] ), regions[ i ], deathHits );

        if( this.nationFlag != null && GM.currentPlayer.nationSide != null )
            this.nationFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture( GM.currentScenario.pathToScenarioGraphx( GM.currentPlayer.nationSide.flag ), false, true, false, true );

        if( this.nextPhaseButton != null )
            this.nextPhaseButton.glow( true );
    }

    protected void addEntry( UnitStack stack, RegionView region, CountDictionary< Unit > hits ) {
        if( this.listRoot == null )
            return;

        GameObject prefab = MonoSingleton< AssetManager >.Instance.loadPrefab( PathGameData.PrefabsSupplySummaryEntryPath );
        if( prefab == null ) return;

        SupplyStackEntry sse = prefab.GetComponent< SupplyStackEntry >();
        if( sse == null ) return;

        sse.set( region, stack, hits );
        sse.onClickRegion = onRegionViewEntryClicked;

        // Passing false to SetParent keeps the entry's local position, rotation and scale under
        // the list.
        prefab.transform.SetParent( this.listRoot, false );
    }
}
