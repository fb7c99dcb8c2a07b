using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named group of areas and regions. Loading gives only region ids; updateIdModels replaces them
/// with the scenario's regions and adds the regions of each area.
/// </summary>
public class Theater : CoreModel
{
    #region Properties

    /// <summary>
    /// Gets the List of areas in this Theater.
    /// </summary>
    /// <remarks>An empty list indicates that all area(s)
    /// are in this Theater.</remarks>
    public List<string> areas { get; protected set; }

    /// <summary>
    /// Gets the regions in this Theater.
    /// </summary>
    public RegionList regions { get; protected set; }

    /// <summary>
    /// Gets whether or not this Theater should not 
    /// be saved into save file.
    /// </summary>
    public bool custom { get; protected set; }

    /// <summary>
    /// Gets the number of area(s) in List areas
    /// </summary>
    public int areaCount
    {
        get
        {
            if (areas != null)
                return areas.Count;
            return 0;
        }
    }

    /// <summary>
    /// Gets the number of region(s) in this Theater.
    /// </summary>
    public int regionCount
    {
        get { return (int)regions; }
    }

    /// <summary>
    /// Gets the Region at the specifed index in this Theater.
    /// </summary>
    public Region this[int i]
    {
        get
        {
            // The index is passed to the region list without a range check.
            if (regions != null)
                return regions[i];
            return null;
        }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Constructs an instance of a Theater.
    /// </summary>
    public Theater()
        : this(Guid.NewGuid())
    { }

    /// <summary>
    /// Constructs an instance of a Theater.
    /// </summary>
    public Theater(System.Guid id)
        : base(id)
    {
        // Both stay null until fromDictionary finds the matching keys.
        areas = null;
        regions = null;
        custom = false;
    }
    #endregion

    #region Management Functions

    /// <summary>
    /// Returns whether or not this Theater contains the given Region.
    /// </summary>
    /// <param name="region">Region to check for inclusion.</param>
    /// <returns>True if the given Region is included in this Theater,
    /// false otherwise.</returns>
    public bool contains(Region region)
    {
        if (region == null || regions == null)
            return false;
        return regions.contains(region);
    }

    /// <summary>
    /// Returns whether or not this Theater contains the given area.
    /// </summary>
    /// <param name="area">area to check for inclusion.</param>
    /// <returns>True if the given area is included in this Theater,
    /// false otherwise or if there are no areas defined.</returns>
    public bool contains(string area)
    {
        // Null areas give false, and an empty list also gives false here.
        if (areas == null)
            return false;

        return areas.Contains(area);
    }

    /// <summary>
    /// Adds an area to this Theater.
    /// </summary>
    /// <param name="area">Area to add.</param>
    /// <remarks>Unlike regions, areas could be added 
    /// directly because it wouldn't be a copy.</remarks>
    public void addArea(string area)
    {
        // Areas cannot be added when none were loaded. Duplicates are not checked.
        if (areas == null || string.IsNullOrEmpty(area))
            return;

        areas.Add(area);
    }
    
    /// <summary>
    /// Gets the list of area names with a specified region.
    /// </summary>
    /// <param name="region">Region to filter for.</param>
    /// <returns>The list of area names.</returns>
    public List<string> areasWith(Region region)
    {
        List<string> list = new List<string>();
        // The result holds only areas listed both in the region and in this theater, and the
        // region must already belong to the theater.
        if (region == null || region.areas == null || !contains(region)
            || areas == null)
            return list;

        for (int i = 0; i < region.areas.Count; i++)
            if (areas.Contains(region.areas[i]))
                list.Add(region.areas[i]);
        return list;
    }
        
    /// <summary>
    /// Returns null for an empty area name; otherwise a list that may be empty.
    /// </summary>
    public List<Region> regionsForArea(string area)
    {
        if (string.IsNullOrEmpty(area))
            return null;

        List<Region> list = new List<Region>();

        for (int i = 0; i < regionCount; i++)
        {
            Region region = regions[i];

            if (region != null && region.areas != null && region.areas.Contains(area))
                list.Add(regions[i]);
        }

        return list;
    }
    #endregion

    #region Serialization Functions

    /// <summary>
    /// Parses the given dictionary for values to load.
    /// </summary>
    /// <param name="parser">Dictionary to parse for values to
    /// load.</param>
    /// <returns>True if any values are loaded, false otherwise.</returns>
    public override bool fromDictionary(
        Dictionary<string, object> parser,
        bool fromSave)
    {
        if (parser == null)
            return false;

        // A missing "areas" or "additionalRegions" key sets that field to null and drops any
        // earlier value.
        base.fromDictionary(parser, fromSave);

        //areas
        areas = ParserUtil.GetStringList(parser, "areas", null);

        //custom
        custom = ParserUtil.GetBoolean(parser, "custom", false);

        //regions
        List<Guid> regionsID = ParserUtil.GetGuidList(parser, "additionalRegions", null);

        //creates regions for theater
        if (regionsID != null)
        {
            // These regions carry only ids until updateIdModels resolves them.
            regions = new RegionList();

            for (int i = 0; i < regionsID.Count; i++)
                regions += new Region(regionsID[i]);
        }


        return true;
    }
    #endregion

    #region CallBack Functions

    /// <summary>
    /// Updates references from ids on load.
    /// </summary>
    /// <param name="sc">ScenarioController for looking up references.</param>
    public void updateIdModels(ScenarioController sc)
    {
        //loaded id
        if (regions != null)
        {
            // Placeholder regions are replaced by the scenario's instances, and ids the scenario
            // does not know are dropped.
            RegionList newRegions = new RegionList();
            for (int i = 0; i < (int)regions; i++)
            {
                Region region = sc.Regions[regions[i].id];
                if (region != null)
                    newRegions += region;
            }

            regions = newRegions;
        }
        //base areas not use yet id
        else if (areas != null)
        {
            // With areas but no region ids, an empty list is made so that the area regions can be
            // added below.
            regions = new RegionList();
        }

        //add regions from areas
        if (areas != null)
        {
            RegionList rList = null;
            Region region = null;
            int i = 0, j = 0;


            for (i = 0; i < areas.Count; i++)
            {
                rList = sc.Regions.regionsForArea(areas[i]);

                for (j = 0; j < (int)rList; j++)
                {
                    region = rList[j];
                    // A region shared by several areas is added only once.
                    if (!regions.contains(region))
                        regions += region;
                }
            }
        }

        //remove null
        if (regions != null)
            regions.RemoveAll((Region e) => { return e == null; });
    }
    #endregion
}
