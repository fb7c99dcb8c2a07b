/*
 * Treats a map zone as one of three region sources, chosen by zoneType: named areas resolved to
 * regions, an explicit region list, or theatres whose regions are merged. Only the collection
 * matching zoneType is read. regions() turns that collection into one RegionList, optionally
 * narrowed by domain, and every containment, counting and unit query is built on that list.
 * fromDictionary loads only ids or area names, so updateIdModels must run next to swap the
 * placeholder Region and Theater objects for scenario models and to fill areaRegions. Until then
 * an Areas zone holds no regions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class MapZone {
	#region Attributes and Properties
	/// <summary>
	/// Selects which of areas/areaRegions, pRegions or theatres the queries read; the other
	/// collections are normally left null.
	/// </summary>
	public MapZoneType zoneType
	{
		get;
		protected set;
	}

    protected RegionList pRegions
    {
        get;
        set;
    }

    public List<string> areas
    {
        get;
        protected set;
    }

    /// <summary>
    /// Regions found for the names in areas; empty until updateIdModels looks them up.
    /// </summary>
    public RegionList areaRegions
    {
        get;
        protected set;
    }

    public List<Theater> theatres
    {
        get;
        protected set;
    }
	#endregion
	#region Constructors
	/// <summary>
	/// An Empty zone has no collections: regions() returns an empty list and every contains
	/// overload returns false.
	/// </summary>
	public MapZone ()
	{
        zoneType = MapZoneType.Empty;
	}
	/// <summary>
	/// Allocates only the collection the given type reads; Empty or any other value leaves all of
	/// them null.
	/// </summary>
	public MapZone(MapZoneType type)
	{
		zoneType = type;
		switch (type)
        {
            case MapZoneType.Areas:
                areas = new List<string>();
                areaRegions = new RegionList();
                break;
            case MapZoneType.Theatres:
                theatres = new List<Theater>();
                break;
            case MapZoneType.Regions:
                pRegions = new RegionList();
                break;
        }
	}

	/// <summary>
	/// Chaining to this() makes a null source yield an Empty zone. Each non-null collection is
	/// rebuilt as a new list, so adding to or removing from the copy's lists leaves the source's
	/// lists alone.
	/// </summary>
	public MapZone(MapZone zone) : this()
	{
		if (zone == null)
			return;
		this.areaRegions = (zone.areaRegions == null)?null:new RegionList(zone.areaRegions);
		this.areas = (zone.areas == null)?null:new List<string>(zone.areas);
		this.pRegions = (zone.pRegions == null)?null:new RegionList(zone.pRegions);
		this.theatres = (zone.theatres == null)?null:new List<Theater>(zone.theatres);
		this.zoneType = zone.zoneType;
	}
	#endregion
	#region Behaviour Methods
	/// <summary>
	/// Number of merged regions, read through the RegionList int conversion; for Theatres a region
	/// shared by two theatres counts once.
	/// </summary>
	public int count
    {
        get
        {
            return (int)regions();
        }
    }
	/// <summary>
	/// Builds a new RegionList on each call, so the domain filter below narrows that list rather
	/// than a stored field. Example: theatre A with {r1, r2} and theatre B with {r2, r3} give r1,
	/// r2, r3, because the contains check adds r2 only once.
	/// </summary>
	public RegionList regions(DomainType domain = DomainType.All)
    {
        RegionList result;
        switch (zoneType) {
        case MapZoneType.Areas:
            result = new RegionList(areaRegions);
            break;
        case MapZoneType.Regions:
            result = new RegionList(pRegions);
            break;
        case MapZoneType.Theatres:
            result = new RegionList();
            for (int i = 0; i < theatres.Count; i++) 
            {
                RegionList l = theatres[i].regions;
                if (l == null)
                    continue;
                for (int j = 0; j < (int)l; j++)
                {
                    Region r = l[j];
                    if (r == null)
                        continue;
                    if (result.contains(r))
                        continue;
                     result += l[j];
                }
            }
            break;
        default:
            result = new RegionList();
            break;
        }

		// DomainType.All skips filtering; any other value keeps only regions whose domain equals
		// it.
		if (domain != DomainType.All) 
		{
			result.RemoveAll(r => r.domain != domain);
		}

		return result;
    }

    /// <summary>
    /// Only a Regions zone accepts additions; nulls and regions already present are skipped, so
    /// repeated calls add no duplicates.
    /// </summary>
    public void addRegions(RegionList list)
    {
        if (list == null || zoneType != MapZoneType.Regions)
            return;
        for (int i = 0; i < list.Count; i++)
        {
            Region r = list[i];
            if (r == null)
                continue;
            if (pRegions.contains(r))
                continue;
            pRegions += r;
        }
    }

    public bool contains(Region r)
    {
        if (r == null)
            return false;
        switch (zoneType) {
        case MapZoneType.Areas:
            return areaRegions.contains(r);
        case MapZoneType.Regions:
            return pRegions.contains(r);
        case MapZoneType.Theatres:
            for (int i = 0; i < theatres.Count; i++) 
            {
                if (theatres[i].regions.contains(r))
                    return true;
            }
            return false;
        default:
            return false;
        }
    }

	/// <summary>
	/// Uses the merged list for all domains and stops at the first region that holds the structure.
	/// </summary>
	public bool contains(Structure s)
    {
		if (s == null)
			return false;
		RegionList regions = this.regions();
		if (regions == null || (int)regions == 0)
			return false;
			
		for (int i = 0; i < (int)regions; i++)
        {
            if (regions[i].contains(s))
                return true;
        }
        return false;
    }
    public bool contains(Unit u, bool inclStructure)
    {
        if (u == null)
            return false;
        RegionList regions = this.regions();
        if (regions == null || (int)regions == 0)
            return false;
            
        for (int i = 0; i < (int)regions; i++)
        {
            if (regions[i].contains(u, inclStructure))
                return true;
        }
        return false;
    }
    /// <summary>
    /// True only when every unit is inside. A null or empty list gives false. Null entries count as
    /// inside because numUnitsContained drops them before it counts.
    /// </summary>
    public bool contains(List<Unit> units, bool inclStructure)
    {
        if (units == null || units.Count == 0)
            return false;
        return numUnitsContained(units, inclStructure) == units.Count;
    }
    /// <summary>
    /// Each region is tested against the units still unmatched, iterating a snapshot so uList can
    /// shrink inside the loop; a unit in several regions counts once. Example: [a, null, b] with
    /// only a inside starts uList as [a, b] and removes a, so 3 - 1 = 2 is returned.
    /// </summary>
    public int numUnitsContained(List<Unit> units, bool inclStructure)
    {
        if (units == null || units.Count == 0)
            return 0;
        RegionList regions = this.regions();
        if (!regions)
            return 0;
        List<Unit> uList = new List<Unit>(units);
        uList.RemoveAll(u => u == null);
        for (int i = 0; i < (int)regions; i++)
        {
            List<Unit> uTemp = new List<Unit>(uList);
            for (int j = 0; j < uTemp.Count; j++)
            {
                Unit u = uTemp[j];
                if (regions[i].contains(u, inclStructure))
                {
                    uList.Remove(u);
                }
            }
            if (uList.Count == 0)
                break;
        }
        return units.Count - uList.Count;
    }

    public List<Unit> filterUnits(UnitStack units, bool inclStructure = true)
    {
        if (units == null)
            return null;
        return filterUnits(units.ToList(), inclStructure);
    }
    /// <summary>
    /// Each unit appears at most once, ordered by region and then by input position within a
    /// region; nulls are dropped.
    /// </summary>
    public List<Unit> filterUnits(List<Unit> units, bool inclStructure)
    {
        if (units == null)
            return null;
        List<Unit> result = new List<Unit>();
        RegionList regions = this.regions();
        if (regions == null)
            return result;
        List<Unit> uList = new List<Unit>(units);
        uList.RemoveAll(u => u == null);
        for (int i = 0; i < (int)regions; i++)
        {
            List<Unit> uTemp = new List<Unit>(uList);
            for (int j = 0; j < uTemp.Count; j++)
            {
                Unit u = uTemp[j];
                if (regions[i].contains(u, inclStructure))
                {
                    uList.Remove(u);
                    result.Add(u);
                }
            }
            if (uList.Count == 0)
                break;
        }
        return result;
    }

    public UnitStack units(bool inclStructure)
    {
        RegionList regions = this.regions();
        UnitStack result = new UnitStack();
        for (int i = 0; i < (int)regions; i++)
        {
            Region r = regions[i];
            result.AddStack(r.units(inclStructure));
        }
        return result;
    }
	#endregion
	#region Serialization/Parsing
    /// <summary>
    /// Writes only the collection matching zoneType; areaRegions is left out because updateIdModels
    /// rebuilds it from areas.
    /// </summary>
    public Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> map = new Dictionary<string, object>();
        map.Add("zoneType", zoneType);
        switch (zoneType) {
        case MapZoneType.Areas:
            map.Add("areas", areas);
            break;
        case MapZoneType.Regions:
            map.Add("regions", pRegions);
            break;
        case MapZoneType.Theatres:
            map.Add("theatres", theatres);
            break;
        }

        return map;
    }
    /// <summary>
    /// A missing or unknown zoneType parses as Empty and assigns no collection. Returns false only
    /// for a null parser. Regions and theatres come back as placeholder objects built from ids
    /// alone.
    /// </summary>
    public bool fromDictionary(Dictionary<string, object> parser)
    {
		if (parser == null)
			return false;
        zoneType = EnumTypes.str2EnumType<MapZoneType>(ParserUtil.GetString(parser, "zoneType", ""), MapZoneType.Empty);

		List<Guid> idList;
		switch (zoneType) {
            case MapZoneType.Areas:
                this.areas = ParserUtil.GetStringList(parser, "areas", new List<string>());
                this.areaRegions = new RegionList();
                break;
            case MapZoneType.Regions:
                this.pRegions = new RegionList();
                idList = ParserUtil.GetGuidList(parser, "regions", new List<Guid>());
                for (int i = 0; i < idList.Count; i++)
                {
                    this.pRegions += new Region(idList[i]);
                }
                break;
            case MapZoneType.Theatres:
                this.theatres = new List<Theater>();
                idList = ParserUtil.GetGuidList(parser, "theatres", new List<Guid>());
                for (int i = 0; i < idList.Count; i++)
                {
                    this.theatres.Add(new Theater(idList[i]));
                }
                break;
        }
        return true;
    }
    /// <summary>
    /// Each placeholder is replaced by the scenario model with the same id, and entries that come
    /// back null are removed. Regions for each area name are appended to areaRegions only if not
    /// already present, so a second call adds nothing new.
    /// </summary>
    public void updateIdModels(ScenarioController sc)
    {

        if (pRegions != null)
        {
            for (int i = 0; i < pRegions.Count; i++)
            {
                pRegions[i] = sc.Regions[pRegions[i].id];
            }
            pRegions.RemoveAll(e => e == null);
        }
        if (theatres != null)
        {
            for (int i = 0; i < theatres.Count; i++)
            {
                theatres[i] = sc.Theaters[theatres[i].id];
            }
            theatres.RemoveAll(e => e == null);
        }
        if (areas != null)
        {
            for (int i = 0; i < areas.Count; i++)
            {
                RegionList regs = sc.Regions.regionsForArea(areas[i]);
                if (regs)
                {
                    for (int j = 0; j < (int)regs; j++)
                    {
                        if (areaRegions.contains(regs[j]))
                            continue;
                        areaRegions += regs[j];
                    }
                }
            }
        }
    }
	#endregion
	#region ToString
	/// <summary>
	/// A count is blank when its collection is null.
	/// </summary>
	public override string ToString ()
	{
		return string.Format ("[MapZone: zoneType={0}, regions={1}, areas={2}, areaRegions={3}, theatres={4}]", 
			zoneType, (pRegions != null)?pRegions.Count.ToString():"", (areas != null)?areas.Count.ToString():"", 
			(areaRegions != null)?areaRegions.Count.ToString():"", (theatres != null)?theatres.Count.ToString():"");
	}
	#endregion
}
