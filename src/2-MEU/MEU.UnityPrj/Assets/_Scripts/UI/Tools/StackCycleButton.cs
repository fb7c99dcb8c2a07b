/*
 * Cycles the map camera through allied stacks that can still move, one stack per click or per
 * release of Space. init builds an ordered unit list for one side and move domain: by theater
 * name, then area label, then any remaining region, or only the units of a single region. onClick
 * advances a circular index and calls highlight, which centers the camera, blinks the stack view
 * and records it as shown. Units in held stacks and units in stacks already shown in the current
 * pass are skipped, and the shown list resets whenever the index wraps to 0. hide drops the lists
 * and dims the button until init runs again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StackCycleButton : GlowButton
{
    [SerializeField]
    private Image icon;
    /// <summary>
    /// Icon tint: full white while browsing, half-transparent white after hide.
    /// </summary>
    private readonly Color iconActiveColor   = Color.white;
    private readonly Color iconInactiveColor = Colors.toAlphaColor(Colors.White, 0.5f);

    [SerializeField]
    private bool browseWithSpace = true;
    [SerializeField]
    private bool ignoreMoved;
    [SerializeField]
    private bool noHold;
    [SerializeField]
    private bool selectBrowsed;

    /// <summary>
    /// Ordered candidate units, units held out of the cycle, and views highlighted since the index
    /// last wrapped to 0.
    /// </summary>
    private UnitStack              pAllUnits;
    private UnitStack              pHoldUnits;
    private List<RegionAnchorUnitView> pAlreadyShown;

    /// <summary>
    /// Position in pAllUnits of the last unit examined; -1 means browsing has not started yet.
    /// </summary>
    private int        index;
    /// <summary>
    /// Map position of the last highlighted unit and the camera position returned by moveTo. A unit
    /// is skipped only when its position equals the first and the camera still sits at the second.
    /// </summary>
    private Vector3    currentPosition;
    private Vector3    currentCameraPosition;
    private RegionAnchorUnitView currentView;

    private NationSide browsedSide;
    private Region     browsedRegion;
    private DomainType browsedDomain;

    private void Update()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        // GetKeyUp fires once per press, so one press advances exactly one step.
        if (Input.GetKeyUp(KeyCode.Space) && browseWithSpace)
        {
            if (!noHold)
            {
                // The hold happens before onClick, so the stack being left is already excluded
                // when the next one is searched.
                holdCurrentStack();
            }

            onClick();
        }
    }

    public void init(NationSide side, Region regionToBrowse, DomainType domain)
    {
        // A null side or a None domain returns before any state is reset, so the previous browsing
        // state stays in place.
        if (side == null || domain == DomainType.None)
        {
            return;
        }

        browsedSide   = side;
        browsedDomain = domain;
        browsedRegion = regionToBrowse;

        index           = -1;
        // A MinValue sentinel that no real unit position equals, so the first candidate always
        // passes the position test.
        currentPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        GamePhaseType phase = GM.currentPhase.type;

        pAllUnits   = getSortedUnits();   
        pHoldUnits  = new UnitStack();
        pAlreadyShown = new List<RegionAnchorUnitView>();

        button.interactable = true;
        icon.color      = iconActiveColor;

        glow(true, 0.7f);
    }

    /// <summary>
    /// Adds units to the candidate list next to unitFrom, as UnitStack.InsertUnit places them, and
    /// creates the list if init has not run.
    /// </summary>
    public void insert(Unit unitFrom, Unit unitToInsert)
    {
        if (pAllUnits == null)
        {
            pAllUnits = new UnitStack();
        }
        pAllUnits.InsertUnit(unitFrom, unitToInsert);
    }

    public void insert(Unit unitFrom, List<Unit> unitsToInsert)
    {
        if (pAllUnits == null)
        {
            pAllUnits = new UnitStack();
        }
        pAllUnits.InsertUnits(unitFrom, unitsToInsert);
    }

    public void onClick()
    {
        if (browsedRegion != null && pAllUnits != null)
        {
            // When browsing a single region, units that are no longer in it are dropped before the
            // search.
            pAllUnits.removeAll(item => { return !browsedRegion.contains(item, false, false); });
        }

        // With nothing left to browse, nothing is highlighted and index keeps its value.
        if (Util.isNullOrEmpty(pAllUnits))
        {
            return;
        }

        Vector3 currentCamPosition = MonoSingleton<CameraManager>.Instance.localPosition; 

        // On the first click, index 0 is tried directly because the loop below starts at index + 1
        // and would reach 0 only last. If unit 0 is not eligible, the code falls through with
        // index 0, so the search starts at 1.
        if (index == -1)
        {
            index = 0;
            Unit u = pAllUnits[index];

            if (u != null)
            {
                if (GSM.map.getUnitMapPosition(u) != currentPosition || currentCamPosition != currentCameraPosition)
                {
                    if (!pHoldUnits.contains(u))
                    {
                        if( ignoreMoved || (!u.HasMoved && u.MovePointsLeft > 0))
                        {
                            highlight(u);
                            return;
                        }
                    }
                }
            }
        }

        // Circular search: lastIndex marks the start, and the loop ends after it has examined
        // lastIndex itself. Example: with count 3 and index 1, it checks 2, then 0, then 1. With
        // count 1 it checks 0 once and stops.
        int lastIndex = index;

        index = (index + 1) % pAllUnits.count;

        bool isLoopComplete = false;

        while (!isLoopComplete)
        {
            isLoopComplete = lastIndex == index;

            // Wrapping to 0 starts a new pass, so stacks highlighted in the previous pass become
            // eligible again.
            if (index == 0)
            {
                pAlreadyShown.Clear();
            }

            Unit u = pAllUnits[index];

            if (u != null)
            {
                if (GSM.map.getUnitMapPosition(u) != currentPosition || currentCamPosition != currentCameraPosition)
                {
                    // A unit is skipped when it is held, when it belongs to a stack view already
                    // shown in this pass (one step per stack, not per unit), or when it cannot
                    // move and ignoreMoved is false.
                    if( !pHoldUnits.contains(u) && 
                        pAlreadyShown.All(item => { return !item.stacks.ToUnitStack().contains(u); }) &&
                        (ignoreMoved || (!u.HasMoved && u.MovePointsLeft > 0)))
                    {
                        highlight(u);
                        return;
                    }
                }
            }

            index = (index + 1) % pAllUnits.count;
        }
    }

    protected void highlight(Unit u)
    {
        if (u == null)
        {
            return;
        }

        // The previous view's highlight is stopped before a new one starts, so at most one stack
        // is highlighted at a time.
        if (currentView != null)
        {
            currentView.StopHighlight();
            currentView = null;
        }

        currentPosition       = GSM.map.getUnitMapPosition(u);
        // Browsing the whole map uses the examine-region zoom; browsing a single region zooms in
        // to the maximum.
        if (browsedRegion == null)
        {
            currentCameraPosition = GSM.map.moveTo(currentPosition, SharedData.zoomMapExamineRegion, true);
        }
        else
        {
            currentCameraPosition = GSM.map.moveTo(currentPosition, SharedData.zoomMapMax, true);
        }

        Region    r = GM.regions.regionWith(u, true, false);
        RegionView rv = GSM.map.viewFor(r); 
        // With no view for the region, currentView has already been cleared and nothing is added
        // to pAlreadyShown.
        if (rv == null)
        {
            return;
        }
        RegionAnchorUnitView v = rv.unitViewFor(u);

        if (v != null)
        {
            v.Blink(Color.green, 6);
            // Recording the view lets onClick skip the stack's other units until the next wrap to
            // 0.
            pAlreadyShown.Add(v);

            if (selectBrowsed)
            {
                GSM.map.selectStack(v);
                GSM.hud.activateUnitStackViewer(true, v.units, true, false);
            }
        }

        // currentView may be null here when the region view has no anchor for the unit.
        currentView = v;
    }

    protected void holdCurrentStack()
    {
        if (currentView != null)
        {
            // Every unit in all stacks of the highlighted view is held, not just the unit that led
            // to it.
            pHoldUnits.AddStack(currentView.stacks.ToUnitStack());
        }
    }

    public void hide()
    {
        if (currentView != null)
        {
            currentView.SetHighlighted(false);
        }

        button.interactable = false;
        icon.color      = iconInactiveColor;
        currentView     = null;
        // With the lists null, onClick returns early until init rebuilds them.
        pAllUnits       = null;
        pHoldUnits      = null;
        currentPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        glow(false, 0.7f);
    }

    /// <summary>
    /// Builds the candidate order and returns null when init has not supplied a side and a domain.
    /// </summary>
    protected UnitStack getSortedUnits()
    {
        if (browsedSide == null || browsedDomain == DomainType.None)
        {
            return null;
        }

        List<Theater> unSortedTheaters = GM.sc.Theaters.toList;
        unSortedTheaters.RemoveAll(t => { return t == null; });    
        // Theaters are ordered by their localized names, so the browsing order follows the current
        // language.
        unSortedTheaters.Sort((t1, t2) => L.str(t1.name).CompareTo(L.str(t2.name)));

        UnitStack sortedUnits = new UnitStack();

        // The last pass below covers only browsedRegion, or every scenario region when no region
        // is set.
        List<Region> regionsToBrowse = browsedRegion != null ? new List<Region>() { browsedRegion } : GM.sc.Regions.toList;

        // first add region with sorted theater and sorted areas 
        List<Region> totalSortedRegions = new List<Region>();

        // The theater and area ordering applies only when browsing the whole map.
        if (browsedRegion == null)
        {
            for (int i = 0; i < unSortedTheaters.Count; i++)
            {
                Theater t = unSortedTheaters[i];

                // Custom theaters and theaters without regions are skipped here; their regions are
                // picked up in the last pass.
                if (t.custom || t.regionCount == 0)
                {
                    continue;
                }

                List<string> sortedAreas     = t.areas;
                List<Region> totalSortedArea = new List<Region>();

                if (!ListUtil.isNullOrEmpty(sortedAreas))
                {
                    sortedAreas.Sort((x, y) => x.CompareTo(y));

                    for (int a = 0; a < sortedAreas.Count; a++)
                    {
                        string areaLabel = sortedAreas[a];

                        if (TextUtil.isNullOrEmpty(areaLabel))
                        {
                            continue;
                        }

                        List<Region> rAr = t.regionsForArea(areaLabel);
                        for (int r = 0; r < rAr.Count; r++)
                        {
                            Region rr = rAr[r];
                            if (rr == null)
                            {
                                continue;
                            }

                            totalSortedArea.Add(rr);
                            // Each region adds its units allied to browsedSide that use the
                            // browsed move domain.
                            sortedUnits.AddStack(rr.unitsAllied(browsedSide).withMoveDomain(browsedDomain));
                        }
                    }
                }

                // Regions not reached through any area label are added afterwards in the theater's
                // own order; the Contains check keeps each region from being added twice.
                if(t.regionCount > totalSortedArea.Count)
                {
                    RegionList rl = t.regions;
                    for (int r = 0; r < rl; r++)
                    {
                        Region rr = rl[r];
                        if (rr == null || totalSortedArea.Contains(rr))
                        {
                            continue;
                        }

                        totalSortedArea.Add(rr);
                        sortedUnits.AddStack(rr.unitsAllied(browsedSide).withMoveDomain(browsedDomain));
                    }
                }

                totalSortedRegions.AddRange(totalSortedArea);
            }
        }

        // add last remaining regions
        for(int r = 0; r < regionsToBrowse.Count; r++)
        {
            // Last pass: every region not yet listed, in scenario order. When a single region is
            // browsed, this is the only pass.
            Region rr = regionsToBrowse[r];
            if(rr == null || totalSortedRegions.Contains(rr))
            {
                continue;
            }

            totalSortedRegions.Add(rr);
            sortedUnits.AddStack(rr.unitsAllied(browsedSide).withMoveDomain(browsedDomain));
        }     

        return sortedUnits;
    }
}
