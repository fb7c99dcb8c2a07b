/*
 * Fills a UI list with one entry per achievement from AchievementManager when the scene starts.
 * For each achievement, a list-entry prefab is loaded, filled through its AchievementListEntry and
 * parented under listRoot. Any missing piece skips that achievement without an error.
 */
using UnityEngine;

using System.Collections.Generic;

public class GUIAchievements : GUIScene
{
    public RectTransform listRoot;

    public override void AwakeGui()
    {
        isPhaseScene = false;

        base.AwakeGui();
    }

    void Start()
    {
        updateAchievements();
    }

    /// <summary>
    /// Nothing is removed from listRoot first, so each call appends a full set of entries.
    /// </summary>
    public void updateAchievements()
    {
        List<Achievement> lAchievements = MonoSingleton<AchievementManager>.Instance.achievements;
        int lCount = lAchievements == null ? 0 : lAchievements.Count;
        for(int i=0;i<lCount;++i)
        {
            addAchievement(lAchievements[i]);
        }
    }

    protected void addAchievement(Achievement a)
    {
        if(listRoot == null)
        {
            return;
        }

        GameObject lEntry = MonoSingleton<AssetManager>.Instance.loadPrefab( 
            PathGameData.PrefabsAchievementEntryPath,false
            );

        if(lEntry == null)
        {
            return;
        }

        AchievementListEntry lAchEntry = lEntry.GetComponent<AchievementListEntry>();

        if(lAchEntry == null)
        {
            return;
        }

        lAchEntry.set(a);

        // Passing false keeps the entry's local position, rotation and scale under the new parent
        // rather than its world placement.
        lEntry.transform.SetParent(listRoot,false);
    }
}
