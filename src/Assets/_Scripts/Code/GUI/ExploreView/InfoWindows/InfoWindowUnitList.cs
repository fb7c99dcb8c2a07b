/*
 * Builds a scrollable list of on-map units, grouped under one header entry per side. Clicking a
 * unit's entry makes its region blink and moves the map to it. UpdateScroller rebuilds the whole
 * list each time a unit's status or side changes or the current player changes. It is driven by
 * events hooked in Awake and released in OnDestroy. Only sides played by a local human get
 * entries, and with a watcher only the watcher's side.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class InfoWindowUnitList : InfoWindowList
{
    /// <summary>
    /// Blink settings for the clicked region; rebuilt on every UpdateScroller call and read by
    /// OnEntryClicked.
    /// </summary>
    protected VisualFXParams    pShowRegionFXParams;

    private void Awake()
    {
        GM.units.OnUnitsSideChangedEvent  += OnUnitsSideChanged;
        GM.sc   .OnPlayerChangedEvent     += OnCurrentPlayerChanged; // watcher
        GM.units.OnUnitStatusChangedEvent += OnUnitStatusChanged;
    }

    private void OnDestroy()
    {
        // check if we are destroyed during the application shutdown process
        if (GM.regions != null)
        {
            GM.units.OnUnitStatusChangedEvent -= OnUnitStatusChanged;
            GM.units.OnUnitsSideChangedEvent  -= OnUnitsSideChanged;
            GM.sc   .OnPlayerChangedEvent     -= OnCurrentPlayerChanged; // watcher
        }
    }

    protected void OnUnitStatusChanged(Unit unit)       { UpdateScroller(); }
    protected void OnUnitsSideChanged (UnitStack stack) { UpdateScroller(); }
    protected void OnCurrentPlayerChanged()             { UpdateScroller(); }

    public override void OnEntryClicked(CoreModel unitModel)
    {
        if (unitModel == null || !(unitModel is Unit)) { return; }

        Unit       unit       = unitModel as Unit;
        Region     region     = GM.regions.regionWith(unit, true, true);
        RegionView regionView = GSM.map.viewFor(region);
        if (regionView == null) { return; }

        // Stopping every running Blink_A effect first leaves only the newly clicked region
        // blinking.
        VisualEffectsManager.stopFX(VisualFXType.Blink_A);
        VisualEffectsManager.applyFX(regionView.gameObject, VisualFXType.Blink_A, pShowRegionFXParams, null);

        GSM.map.moveTo(regionView.region.position, SharedData.zoomMapExamineRegion, true, null);
    }

    protected override void UpdateScroller()
    {
        // list of units to display
        List<Unit> units = GM.units.ToList;

        // keep units of current watcher
        Player watcher = GM.sc.currentGameWatcher(true);
        if (watcher != null && watcher.nationSide != null)
        {
            NationSide watcherSide = watcher.nationSide;
            // With a watcher, units whose nation is not on the watcher's side are dropped before
            // the other filters.
            units.RemoveAll(u => !watcherSide.contains(u.Nation));
        }

        // apply search filter
        if (!TextUtil.isNullOrEmpty(searchString))
        {
            // Only the unit name is lowered; searchString is compared as it stands.
            units.RemoveAll(u => !L.str(u.name).ToLower().Contains(searchString));
        }

        units.RemoveAll(u => !(u.PoolStatus == UnitStatusType.On_Map));

        // sort
        units = units.OrderBy(u => L.str(GM.nationSides.sideFor(u.Nation).DisplayName))
                     .ThenBy (s => L.str(s.Nation.name))
                     .ThenBy (s => L.str(s.name)).ToList();

        // inject side entries
        List<Unit>     sortedUnits = new List<Unit>();
        Unit     sideHeadModel;
        NationSide  side;
        Player     player;
        // Sides are walked in GM.nationSides order, each adding a header and then its units, which
        // keep the nation-then-name order from the sort. With sides A and B both local human and
        // no watcher, the list reads A header, A units, B header, B units. Units of a side that
        // fails the check are left out.
        for (int i = 0; i < GM.nationSides.count; i++)
        {
            side   = GM.nationSides[i];
            player = GM.players.with(side);

            if ((watcher == null || player == watcher) &&
                 GM.sc.isLocalHuman(player))
            {
                // The header is a bare Unit with only a name and nation, so the base list and
                // entry code handle it like any other unit.
                sideHeadModel      = new Unit();
                sideHeadModel.name = sideFakeModelsName;

                sideHeadModel.SetNation(side.mainNation);
                if (sideHeadModel.Nation == null) { sideHeadModel.SetNation(GM.nationSides[i].nations[0]); } // just an (unexpected) issue workaround

                sortedUnits.Add(sideHeadModel);
                sortedUnits.AddRange(units.Where(u => side.contains(u.Nation)));
            }
        }

        list = ListUtil.CastList<Unit, CoreModel>(sortedUnits);

        pShowRegionFXParams = new VisualFXParams(0.25f);
        pShowRegionFXParams.loop  = 4;
        pShowRegionFXParams.color = new Color(0.0f, 1.0f, 0.0f, 0.1f);

        scroller.ReloadData();
    }
}
