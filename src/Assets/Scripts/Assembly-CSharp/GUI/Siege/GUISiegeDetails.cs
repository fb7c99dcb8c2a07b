/*
 * Siege summary scene for the current player. At awake it glows the next-phase button, and at
 * start it shows the player's flag and adds one entry per siege statistic of the current turn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUISiegeDetails : GUIRegionListScene {

  public RawImage nationFlag;

  public RectTransform listRoot;

  protected PhaseSiegeDetails pPhase;

  public override void AwakeGui() {
    // isPhaseScene is set before the base call so it is already in place while the base setup
    // runs.
    isPhaseScene = true;
    base.AwakeGui();
    if (nextPhaseButton != null) {
      nextPhaseButton.enable(true);
      nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonFullColor);
      nextPhaseButton.glow(true);
    }
  }

  public void Start() {
    base.start();

    // The cast throws if the current phase is not a PhaseSiegeDetails.
    pPhase = (PhaseSiegeDetails)GM.currentPhase;

    NationSide side = GM.currentPlayer.nationSide;

    if (nationFlag != null && side != null) {
      nationFlag.texture = AssetManager.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(side.flag));
    }

    List<StatisticSiege> siegeDetails = MonoSingleton<StatisticManager>.Instance.statisticSiege(GM.sc.CurrentTurn, GM.currentPlayer);
    if (siegeDetails != null) {
      for (int i = 0, count = siegeDetails.Count; i < count; i++) {
        addEntry(siegeDetails[i]);
      }
    }
  }

  /// <summary>
  /// Each entry is a prefab instance under listRoot. Region clicks on it go to the inherited
  /// onRegionEntryClicked.
  /// </summary>
  protected void addEntry(StatisticSiege sSiege) {
    if (listRoot == null) {
      return;
    }
    GameObject prefab = AssetManager.Instance.loadPrefab(PathGameData.PrefabsSiegeDetailsEntryPath, false);
    if (prefab == null) {
      return;
    }

    SiegeDetailsEntry entry = prefab.GetComponent<SiegeDetailsEntry>();
    if (entry == null) {
      return;
    }

    entry.setStat(sSiege);
    entry.onRegionClicked = onRegionEntryClicked;
    prefab.transform.SetParent(listRoot, false);
  }

}
