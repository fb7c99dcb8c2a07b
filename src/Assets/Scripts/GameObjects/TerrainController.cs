using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to control stored terrains.
/// </summary>
public class TerrainController : CoreController
{
    #region Variables

    /// <summary>
    /// Stores each Terrain.  This variable should never be set to
    /// null.  References should not be saved, because this list
    /// may be resized at any time.  That means that reference you save
    /// may not link to the same object later.
    /// </summary>
    protected List<Terrain> pTerrains;
    #endregion

    #region Constructors

    /// <summary>
    /// Constructs an instance of TerrainController.
    /// </summary>
    public TerrainController()
    {
        // The list is created once; reset() clears it and never sets it to null.
        pTerrains = new List<Terrain>();
        terrainWithHigherStacking = null;
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the terrain with higher stacking limit.  Eg. Airbase
    /// </summary>
    public Terrain terrainWithHigherStacking { get; protected set; }

    /// <summary>
    /// Gets the list of loaded terrain types.
    /// </summary>
    public List<Terrain> list
    {
        get { return pTerrains; }
    }

    /// <summary>
    /// Gets the list of terrain names.
    /// </summary>
    public List<string> listNames()
    {
        // Terrains with a null or empty name are left out, so a position in this list may differ
        // from the terrain's index.
        List<string> names = new List<string>(count);
        int lcv, limit = count;
        for (lcv = 0; lcv < limit; lcv++)
            if (!String.IsNullOrEmpty(this[lcv].name))
                names.Add(this[lcv].name);
        return names;
    }

    /// <summary>
    /// Gets the number of loaded terrain types.
    /// </summary>
    public int count
    {
        get { return pTerrains.Count; }
    }

    /// <summary>
    /// Returns whether or not there exists a terrain type with the same
    /// id as the given terrain.
    /// </summary>
    /// <param name="terrain">The terrain type to search for.</param>
    /// <returns>True if the specified terrain type exists, false
    /// otherwise.</returns>
    public bool contains(Terrain terrain)
    {
        // Terrains are matched by id, not by reference.
        int lcv, limit = count;
        for (lcv = 0; lcv < limit; lcv++)
            if (this[lcv].id == terrain.id)
                return true;
        return false;
    }

    /// <summary>
    /// Gets the Terrain at the given index.
    /// </summary>
    /// <param name="index">Index to get the Terrain.</param>
    public Terrain this[int index]
    {
        get
        {
            // An out-of-range index gives null instead of throwing.
            if (index < 0 || index >= count)
                return null;
            return pTerrains[index];
        }
    }

    /// <summary>
    /// Get a terrain identified with <paramref name="id"/>
    /// </summary>
    public Terrain this[System.Guid id]
    {
        get
        {
            // Guid.Empty never matches a terrain.
            if (id == System.Guid.Empty || pTerrains == null)
                return null;
            Terrain terrain = null;
            int lcv, limit = count;
            for (lcv = 0; lcv < limit; lcv++)
            {
                terrain = this[lcv];
                if (terrain != null && terrain.id == id)
                    return terrain;
            }
            return null;
        }
    }

    /// <summary>
    /// Information about a terrain type.
    /// </summary>
    /// <param name="id">Id of the terrain type to get.</param>
    /// <returns>Information from that terrain link.</returns>
    public Terrain terrainFor(System.Guid id)
    {
        // This is a linear search by id with no special case for Guid.Empty.
        int lcv, limit = count;
        Terrain info = null;

        for (lcv = 0; lcv < limit; lcv++)
        {
            info = pTerrains[lcv];
            if (info.id == id)
                return info;
        }
        return null;
    }
    #endregion

    #region Management Functions

    /// <summary>
    /// Add the terrain to the list of terrains
    /// </summary>
    /// <param name="terrain">The terrain to add</param>
    public void addTerrain(Terrain terrain)
    {
        // Null is ignored. Duplicate ids are not checked, so adding directly can give two terrains
        // with the same id.
        if (terrain == null)
        {
            return;
        }

        pTerrains.Add(terrain);
    }

    /// <summary>
    /// Removes the given loaded terrain.
    /// </summary>
    /// <param name="terrain">The terrain type to remove.</param>
    public void removeTerrain(Terrain terrain)
    {
        // Removes the first matching entry; nothing happens if it is absent.
        pTerrains.Remove(terrain);
    }

    /// <summary>
    /// Deletes all loaded terrains.
    /// </summary>
    public override void reset()
    {
        pTerrains.Clear();
    }
    #endregion

    #region Serialization Functions

    /// <summary>
    /// The dictionary representation of this object.
    /// </summary>
    public override Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        List<object> temp = new List<object>();
        int lcv, limit = count;

        // List order is kept, and the result is written under the same "terraintypes" key that
        // fromDictionary reads.
        for (lcv = 0; lcv < limit; lcv++)
            temp.Add((object)pTerrains[lcv].toDictionary());
        dict["terraintypes"] = (object)temp;
        temp = null;

        return dict;
    }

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

        List<object> terrainTypes;

        // A missing key returns false and leaves the terrains unchanged.
        if (parser.ContainsKey("terraintypes"))
            terrainTypes = parser["terraintypes"] as List<object>;
        else
            return false;

        Terrain terrain = null;
        //Usual loading work
        foreach (Dictionary<string, object> dict in terrainTypes)
        {
            // Entries without an id are skipped.
            System.Guid id = idFromDictionary(dict);
            if (id == System.Guid.Empty)
                continue;
            // An existing terrain is updated in place. A new one is added only after it has been
            // parsed.
            terrain = this[id];
            bool newTerrain = (this[id] == null);
            if (terrain == null)
            {
                terrain = new Terrain(id);
            }
            terrain.fromDictionary(dict, fromSave);
            if (newTerrain)
                addTerrain(terrain);
        }

        terrainTypes = null;
        terrain = null;
        return true;
    }
    #endregion

    #region CallBack Functions

    /// <summary>
    /// Determines the terrain with the highest stacking limit.
    /// </summary>
    public override void finalizeLoading(ScenarioController sc)
    {
        // The value is not cleared first, so a result from an earlier call stays as the starting
        // candidate. An empty list leaves it unchanged.
        int lcv, limit = count;
        Terrain temp;

        for (lcv = 0; lcv < limit; lcv++)
        {
            temp = this[lcv];

            if (terrainWithHigherStacking == null)
                terrainWithHigherStacking = temp;

            // The strict comparison keeps the earliest terrain on a tie. With limits 3, 6, 6 the
            // second terrain wins.
            if (temp.stackingLimit > terrainWithHigherStacking.stackingLimit)
                terrainWithHigherStacking = temp;
        }
    }
    #endregion
}
