/*
 * A scrolling list of regions grouped by nation side. UpdateScroller filters out disabled regions
 * and regions that do not match the search. It then emits, for each side in GM.nationSides order,
 * a header entry followed by that side's regions sorted by localized name. Independent regions
 * come last under their own header. The list rebuilds whenever a region changes side. Clicking an
 * entry blinks that region's view and moves the map to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class InfoWindowRegionList: InfoWindowList
{


    protected VisualFXParams pShowRegionFXParams;


    private void Awake()
    {
        // The subscription made here is removed in OnDestroy.
        GM.regions.OnRegionSideChangedEvent += OnRegionSideChanged;
    }

    private void OnDestroy()
    {
        // The unsubscribe is skipped when the global manager or its regions are already gone.
        if (MonoSingleton<GlobalManager>.Instance != null && GM.regions != null)
        {
            GM.regions.OnRegionSideChangedEvent -= OnRegionSideChanged;
        }
    }

    protected void OnRegionSideChanged(Region region)
    {
        UpdateScroller();
    }

    public override void OnEntryClicked(CoreModel region)
    {
        // Entries that are not Region instances are ignored.
        if (region == null || !(region is Region))
        {
            return;
        }
        RegionView view = GSM.map.viewFor(region as Region);
        if (view == null)
        {
            return;
        }
        // Any running Blink_A effect is stopped first so only the clicked region blinks.
        VisualEffectsManager.stopFX(VisualFXType.Blink_A);
        VisualEffectsManager.applyFX(view.gameObject, VisualFXType.Blink_A, pShowRegionFXParams);
        GSM.map.moveTo(view.region.position, SharedData.zoomMapExamineRegion);
    }

    protected override void UpdateScroller()
    {
        List<Region> allRegions = GM.regions.toList;
        allRegions.RemoveAll((Region r) => !r.enabled);
        if (!TextUtil.isNullOrEmpty(searchString))
        {
            // Only the localized name is lowercased; searchString is compared as stored.
            allRegions.RemoveAll((Region r) => !L.str(r.name).ToLower().Contains(searchString));
        }
        
        List<Region> regionsIndependent = allRegions.Where((Region r) => r.nationSide == null).ToList();
        regionsIndependent = regionsIndependent.OrderBy((Region r) => L.str(r.name)).ToList();

        allRegions.RemoveAll((Region r) => r.nationSide == null);
        //Make sure all regions of the same side are together. I.E. group them by NationSide
        allRegions = allRegions.OrderBy((Region r) => L.str(r.nationSide.DisplayName)).ThenBy((Region r) => L.str(r.name)).ToList();

        List<Region> listAll = new List<Region>();
        Region fakeRegion;
        for (int i = 0; i < GM.nationSides.count; i++)
        {
            // Each header is a new Region named sideFakeModelsName carrying its side. A side with
            // no listed regions still gets a header.
            fakeRegion = new Region();
            fakeRegion.name = sideFakeModelsName;
            NationSide ns = GM.nationSides[i];
            fakeRegion.setSide(ns);

            listAll.Add(fakeRegion);
            listAll.AddRange(allRegions.Where((Region r) => r.nationSide == ns));
        }

        // The independent header is added only when independent regions exist.
        if (!ListUtil.isNullOrEmpty(regionsIndependent))
        {
            fakeRegion = new Region();
            fakeRegion.name = sideFakeModelsName;
            fakeRegion.setSide(null);
            listAll.Add(fakeRegion);
            listAll.AddRange(regionsIndependent);
        }

        list = listAll.CastList<Region, CoreModel>();

        // The blink parameters are rebuilt on every update: 0.25f into the constructor, 4 loops,
        // and green at 0.1 alpha.
        pShowRegionFXParams = new VisualFXParams(0.25f);
        pShowRegionFXParams.loop = 4;
        pShowRegionFXParams.color = new Color(0f, 1f, 0f, 0.1f);

        // Reloads the scroller from index 0.
        scroller.ReloadData(0);
    }
}
