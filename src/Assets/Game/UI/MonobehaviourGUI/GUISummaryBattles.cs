/*
 * Lists the phase summary's battle statistics as BattleDetailsEntry prefabs under listRoot:
 * victories first, then defeats, each as enabled by showVictories and showDefeats. Clicks on an
 * entry are raised again as this component's own events.
 */
using UnityEngine;

public class GUISummaryBattles : GUISummaryComponent
{
    public bool showVictories;
    public bool showDefeats;
    public RectTransform listRoot;

    public event CommonDelegates.RegionDelegate onRegionEntryClickedEvent;
    public event CommonDelegates.BattleStatsDelegate onBattleDetailsClickedEvent;

    /// <summary>
    /// Null or empty lists add nothing; each element goes through addEntry, which also skips nulls.
    /// </summary>
    protected override void initImpl()
    {
        int i, count;

        if (showVictories)
        {
            if (!ListUtil.isNullOrEmpty(pPhase.victories))
            {
                count = pPhase.victories.Count;
                for (i = 0; i < count; i++)
                {
                    addEntry(pPhase.victories[i]);
                }
            }
        }

        if (showDefeats)
        {
            if (!ListUtil.isNullOrEmpty(pPhase.defeats))
            {
                count = pPhase.defeats.Count;
                for (i = 0; i < count; i++)
                {
                    addEntry(pPhase.defeats[i]);
                }
            }
        }
    }

    protected void addEntry(StatisticBattle sBattle)
    {
        if (listRoot == null || sBattle == null)
            return;

        // A missing listRoot or a failed prefab load drops that entry silently.
        BattleDetailsEntry instance = MonoSingleton<AssetManager>.Instance.loadPrefab<BattleDetailsEntry>(PathGameData.PrefabsBattleDetailsEntryPath);
        if (instance == null)
            return;

        instance.setStat(sBattle, true);
        instance.onRegionClicked = onRegionEntryClicked;
        instance.onDetailsClicked = onBattleDetailsClicked;
        // Passing false to SetParent keeps the prefab's local layout instead of its world
        // position.
        instance.transform.SetParent(listRoot, false);
    }

    protected void onRegionEntryClicked(Region region)
    {
        if (onRegionEntryClickedEvent != null)
            onRegionEntryClickedEvent(region);
    }

    protected void onBattleDetailsClicked(StatisticBattle battle)
    {
        if (onBattleDetailsClickedEvent != null)
            onBattleDetailsClickedEvent(battle);
    }

    /// <summary>
    /// Clears subscribers so listeners are not held once this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        onRegionEntryClickedEvent = null;
        onBattleDetailsClickedEvent = null;
    }
}
