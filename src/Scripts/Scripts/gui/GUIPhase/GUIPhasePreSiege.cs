/*
 * Shows the current player's siege choices in the pre-siege phase, with the side's flag, and sets
 * Siege as the next phase. start must fill pPhase before update runs, because update returns
 * without it. Each entry forwards its choose click to the phase advance and its region click to
 * region focus.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUIPhasePreSiege : GUIRegionListScene {
    public Transform siegeListRoot;
    public RawImage nationFlag;

    protected PhasePreSiege pPhase;

    public override void AwakeGui() {
        this.isPhaseScene = true;

        base.AwakeGui();
    }

    protected override void start()
    {
		base.start();

        // This is a direct cast, so any other phase type throws here.
        this.pPhase = ( PhasePreSiege ) GM.currentPhase;
		GM.phases.overrideNextPhase = GamePhaseType.Siege;

		if( nationFlag != null )
		{
			if( GM.currentPlayer.nationSide != null )
			{
				nationFlag.texture = MonoSingleton< AssetManager >.Instance.loadTexture( GM.currentScenario.pathToScenarioGraphx( GM.currentPlayer.nationSide.flag ), false, true, false, true );
				// The flag is visible only when the texture load reported no error.
				nationFlag.gameObject.SetActive( !MonoSingleton< AssetManager >.Instance.hadError );
			}
			else
			{
				nationFlag.gameObject.SetActive( false );
			}
		}

        this.update();
    }

    protected void update() {
        if( this.pPhase == null ) return;
        if( this.siegeListRoot == null ) return;

        // update siege list
        Region r = null;
        SiegeListEntry sle = null;
        GameObject prefab = null;

        // The list comes from the static PhasePreSiege.siegeList for the current game state, not
        // from pPhase.
        List<Region> siegeRegionList = PhasePreSiege.siegeList( GM.sc );
        int count = siegeRegionList?.Count ?? 0;

        for( int i = 0; i < count; ++i ) {
            r = siegeRegionList[ i ];

            prefab = MonoSingleton< AssetManager >.Instance.loadPrefab( PathGameData.PrefabsSiegeListEntryPath );
            if( prefab == null ) continue;

            sle = prefab.GetComponent< SiegeListEntry >();
            if( sle == null ) continue;

            sle.setRegionInSiege( r );
            sle.transform.SetParent( this.siegeListRoot.transform );
            sle.transform.localScale = Vector3.one;
            sle.onChooseSiege = onNextPhase;
            sle.onClickOnSiege = onRegionEntryClicked;
        }
    }
}
