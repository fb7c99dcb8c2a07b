/*
 * Lists this phase's sieges as SiegeDetailsEntry rows under listRoot. A row's region click is
 * passed on as onRegionEntryClickedEvent, which the summary window subscribes to.
 */
using UnityEngine;

public class GUISummarySieges : GUISummaryComponent
{
    public RectTransform listRoot;

    public event CommonDelegates.RegionDelegate onRegionEntryClickedEvent;

    protected override void initImpl()
    {

        // A null or empty siege list leaves the tab with no rows.
        if (!ListUtil.isNullOrEmpty(pPhase.sieges))
        {
            int count = pPhase.sieges.Count;
            for (int i = 0; i < count; i++)
            {
                addEntry(pPhase.sieges[i]);
            }

        }
    }

    protected void addEntry(StatisticSiege sSiege)
    {
        if (listRoot == null || sSiege == null)
            return;

        // Each siege loads its own entry from the prefab path. A null siege, a missing root or an
        // entry without a SiegeDetailsEntry component adds nothing.
        GameObject go = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsSiegeDetailsEntryPath);
        if (go == null)
            return;

        SiegeDetailsEntry sde = go.GetComponent<SiegeDetailsEntry>();
        if (sde == null)
            return;

        sde.setStat(sSiege);
        // Routing through onRegionEntryClicked lets listeners attach once to this component
        // instead of to every row.
        sde.onRegionClicked = onRegionEntryClicked;
        go.transform.SetParent(listRoot, false);
    }

    protected void onRegionEntryClicked(Region region)
    {
        Debug.Log("onRegionEntryClicked");
        onRegionEntryClickedEvent?.Invoke(region);
    }
}
