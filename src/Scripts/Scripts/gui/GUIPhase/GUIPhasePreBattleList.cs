/*
 * Lists the current player's pending battles for one domain, and fortress assaults in the ground
 * phase, and wires each entry's choose and click callbacks to the phase advance and to region
 * focus. start caches the phase and builds the list through update, which also fixes the domain.
 * If the last battle this turn captured units, start then shows a capture window over the list.
 * Discarded assaults are counted down in OnAssaultDiscarded, and once no battles or assaults
 * remain the next phase is redirected away from Battle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUIPhasePreBattleList : GUIRegionListScene {
    public Transform battleListRoot;
    public GUIUnitCaptureWindow captureWindow;
    public FortressAssaultListEntry fortressAssaultEntryPrefab;

    Phase pCurrentPhase;

    /// <summary>
    /// Both counts are set in update, but only the assault count is ever decremented; together they
    /// decide in OnAssaultDiscarded when nothing is left to fight.
    /// </summary>
    int possibleBattleCount = 0;
    int possibleAssaultCount = 0;

    DomainType battleDomain;

    public override void AwakeGui() {
        this.isPhaseScene = true;

        base.AwakeGui();
    }

    protected override void start() {
        base.start();

        this.pCurrentPhase = GM.currentPhase;
        this.update();

        // This call must come after update, which sets battleDomain; if update returned early, the
        // field keeps its default value.
        List<StatisticBattle> battleStats = MonoSingleton<StatisticManager>.Instance.statisticBattle( GM.sc.CurrentTurn, GM.currentPlayer, this.battleDomain );
        if( !ListUtil.isNullOrEmpty( battleStats ) ) {
            StatisticBattle lastBattleStat = battleStats.Last();
            if( !Util.isNullOrEmpty( lastBattleStat.capturedUnits ) ) {
                this.captureWindow.Init( lastBattleStat.capturedUnits, lastBattleStat.convertedUnits, this.OnCaptureWindowDismissed );
                this.captureWindow.gameObject.SetActive( true );

                // The list window stays hidden until OnCaptureWindowDismissed shows it again.
                hideWindow();
            }
        }

        // This is the default next phase; OnAssaultDiscarded may replace it with
        // BattleGroundDetails.
        GM.phases.overrideNextPhase = GamePhaseType.Battle;
    }

    void OnCaptureWindowDismissed() {
        this.captureWindow.gameObject.SetActive( false );

        showWindow();
    }

    void update() {
        if( GM.regions == null ) return;
        if( this.battleListRoot == null ) return;

        // update battle list
        DomainType battleDomain = pCurrentPhase.type switch {
            GamePhaseType.PreGroundBattle => DomainType.Land,
            GamePhaseType.PreNavalBattle => DomainType.Sea,
            _ => DomainType.Air,
        };
        // The domain is stored for start, which filters this turn's battle statistics by it; for
        // example, a PreNavalBattle phase gives Sea and any unlisted phase type gives Air.
        this.battleDomain = battleDomain;

        List<Region> regionList = GM.regions.battleList( battleDomain, GM.currentPlayer );

        // allow to continue even when there are no battles
        possibleBattleCount = regionList?.Count ?? 0;

        for( int i = 0; i < possibleBattleCount; ++i ) {
            Region r = regionList[ i ];

            GameObject prefab = MonoSingleton<AssetManager>.Instance.loadPrefab( PathGameData.PrefabsBattleListEntryPath );
            if( prefab != null ) {
                BattleListEntry ble = prefab.GetComponent<BattleListEntry>();
                if( ble != null ) {
                    ble.setRegionInBattle( r );
                    ble.transform.SetParent( this.battleListRoot.transform );
                    ble.transform.localScale = Vector3.one;
                    ble.onChooseBattle = onNextPhase;
                    ble.onClickOnBattle = onRegionEntryClicked;
                }
            }
        }

        // update fortress assault list
        if( pCurrentPhase is PhasePreGroundBattle ) {
            List<Region> assaultRegionList = GM.regions.possibleFortressAssaults( GM.sc );

            possibleAssaultCount = assaultRegionList?.Count ?? 0;

            for( int i = 0; i < possibleAssaultCount; ++i ) {
                FortressAssaultListEntry fale = Instantiate( this.fortressAssaultEntryPrefab, battleListRoot.transform, true );
                fale.Init( assaultRegionList[ i ] );
                fale.transform.localScale = Vector3.one;
                fale.onSelectAssault = onNextPhase;
                fale.onDiscardAssault = OnAssaultDiscarded;
                fale.onClickOnEntry = onRegionEntryClicked;
            }
        }
    }

    void OnAssaultDiscarded( Region region ) {
        if( region == null ) return;

        // When the add is refused, the count is not decremented.
        if( !PhasePreGroundBattle.addDiscardedAssault( region ) ) return;

        --this.possibleAssaultCount;

        // Example: with no battles and two assaults, the first discard leaves one and returns, and
        // the second reaches zero and falls through.
        if( this.possibleBattleCount != 0 || this.possibleAssaultCount != 0 ) return;

        PhasePreGroundBattle.clearDiscardedAssaults();
        // This replaces the Battle override set in start, then advances at once without the player
        // pressing next.
        GM.phases.overrideNextPhase = GamePhaseType.BattleGroundDetails;
        this.onNextPhase();
    }
}
