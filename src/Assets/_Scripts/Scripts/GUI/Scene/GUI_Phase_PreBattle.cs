/*
 * Shows the pre-battle list for the current player. start stores the current phase, fills
 * battleListRoot with one entry per region returned by battleList for the phase's domain, forces
 * the next phase to Battle and loads the nation flag. Choosing any entry calls onNextPhase.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUIPhasePreAerialBattle : GUIScene {
    public Transform battleListRoot;
    public RawImage nationFlag;
    protected Phase pCurrentPhase;

    // Methods ==============================================================

    public override void AwakeGui() {
        isPhaseScene = true;
        base.AwakeGui ();
    }

    protected override void start() {
        base.start();
        pCurrentPhase = GM.currentPhase;
        update();
        GM.phases.overrideNextPhase = GamePhaseType.Battle;

        if ( nationFlag != null && GM.currentPlayer.nationSide != null ) {
            nationFlag.texture  = MonoSingleton<AssetManager>.Instance.loadTexture ( GM.currentScenario.pathToScenarioGraphx ( GM.currentPlayer.nationSide.flag ) , false );
        }
    }

    protected void update() {
        if ( GM.regions == null || battleListRoot == null ) return;

        // PreGroundBattle maps to Land, PreNavalBattle maps to Sea, and every other phase type
        // maps to Air.
        List<Region> list = GM.regions.battleList ( pCurrentPhase.type == GamePhaseType.PreGroundBattle ? DomainType.Land :
            pCurrentPhase.type == GamePhaseType.PreNavalBattle ? DomainType.Sea : DomainType.Air , GM.currentPlayer );
        int count		                    = (list == null) ? 0 : list.Count;
        Region	 				region		= null;
        BattleListEntry			entry		= null;
        GameObject				entry_go    = null;

        for ( int i  = 0 ; i < count ; i++ ) {
            region							= list[i];
            // An entry is skipped when its prefab fails to load or has no BattleListEntry
            // component.
            entry_go	                    = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsBattleListEntryPath);
            if ( entry_go == null ) continue;

            entry 							= entry_go.GetComponent<BattleListEntry>();
            if ( entry == null ) continue;

            entry.setRegionInBattle ( region );
            // SetParent keeps the world position by default, so localScale is reset to one after
            // parenting.
            entry.transform.SetParent ( this.battleListRoot.transform );
            entry.transform.localScale		= Vector3.one;
            entry.onChooseBattle  		= this.onNextPhase;
        }
    }

}
