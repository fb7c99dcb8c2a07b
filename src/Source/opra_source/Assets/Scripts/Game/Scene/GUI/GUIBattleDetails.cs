/*
 * Base panel for the battle-details phase: on start it lists each battle the current player fought
 * this turn in the subclass's domain, one prefab entry per statistic. If the last battle captured
 * units, the capture window is shown first and this panel is hidden until that window's dismiss
 * callback brings it back. Showing the panel blocks map interaction and hiding it restores it.
 * Clicking an entry's details stores that battle as the game scene's summary battle, opens the
 * summary and fades this panel out, passing fadeIn as the callback so the panel can return.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class GUIBattleDetails : GUIRegionListScene
{
    public RawImage nationFlag;
    public RectTransform listRoot;
    public GUIUnitCaptureWindow captureWindow;
    /// <summary>
    /// Domain used to filter battle statistics in start; the subclasses set it after the base
    /// AwakeGui.
    /// </summary>
    protected DomainType pDomain;


    public override void AwakeGui()
    {
        // Set before calling the base so the base setup already runs with this marked as a phase
        // scene.
        isPhaseScene = true;
        base.AwakeGui();

        NationSide playerSide = GM.currentPlayer.nationSide;
        if (nationFlag != null && playerSide != null)
        {
            nationFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(playerSide.flag));
        }

        if (nextPhaseButton != null)
        {
            nextPhaseButton.enable(true);
            nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonFullColor);
            nextPhaseButton.glow(true);
        }
    }

    protected override void start()
    {
        base.start();

        List<StatisticBattle> stats = MonoSingleton<StatisticManager>.Instance.statisticBattle(GM.sc.CurrentTurn, GM.currentPlayer, pDomain);
        // A null statistic list counts as no battles.
        int count = stats == null ? 0 : stats.Count;

        for (int i = 0; i < count; i++)
        {
            addEntry(stats[i]);
        }

        if (count > 0)
        {
            // Only the most recent battle is checked for captured units.
            StatisticBattle sBattle = stats.Last();
            if (!Util.isNullOrEmpty(sBattle.capturedUnits))
            {
                captureWindow.Init(sBattle.capturedUnits, sBattle.convertedUnits, onCaptureWindowDismissed);
                captureWindow.gameObject.SetActive(true);
                hideWindow();
            }
        }
    }

    protected void onCaptureWindowDismissed()
    {
        captureWindow.gameObject.SetActive(false);
        showWindow();
    }

    public override void showWindow()
    {
        base.showWindow();
        GM.gameScene.map.setUserInteractions(false);
    }

    public override void hideWindow()
    {
        base.hideWindow();
        GM.gameScene.map.setUserInteractions(true);
    }

    protected void addEntry(StatisticBattle sBattle)
    {
        if (listRoot == null)
        {
            return;
        }

        // Each failed step (no list root, no prefab or no entry component) returns silently, so
        // that battle just gets no row.
        GameObject prefabEntry = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsBattleDetailsEntryPath);
        if (prefabEntry == null)
        {
            return;
        }

        BattleDetailsEntry entryUI = prefabEntry.GetComponent<BattleDetailsEntry>();
        if (entryUI == null)
        {
            return;
        }

        entryUI.setStat(sBattle);
        entryUI.onRegionClicked = onRegionEntryClicked;
        entryUI.onDetailsClicked = onDetailsClicked;

        prefabEntry.transform.SetParent(listRoot, false);
    }

    protected void onDetailsClicked(StatisticBattle battle)
    {
        GM.gameScene.summaryBattle = battle;
        MonoSingleton<GlobalManager>.Instance.showBattleSummary(fadeIn); //summary is shown in GameScene
        fadeOut(); // fade out battle info instead replace by battle summary
    }

    public override void fadeIn()
    {
        if (nextPhaseButton != null)
        {
            nextPhaseButton.enable(true);
            nextPhaseButton.glow(true);
        }

        base.fadeIn();
    }

    public override void fadeOut()
    {
        if (nextPhaseButton != null)
        {
            nextPhaseButton.enable(false);
        }

        base.fadeOut();
    }
}
