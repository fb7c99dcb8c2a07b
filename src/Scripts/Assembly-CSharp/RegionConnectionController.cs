/*
 * Keeps the scenario's region connections in one array and finds them by index, id, region pair or
 * region, each through a linear scan. A null array means there are no connections. fromDictionary
 * updates entries whose id already exists and appends new ones. updateIdModels then binds each
 * connection to the scenario's Region objects and resolves its modifiers.
 */
using System;
using System.Collections.Generic;

public class RegionConnectionController : CoreController
{
    #region Properties
    protected RegionConnection[] connections { get; set; }
    #endregion

    #region Methods
    public RegionConnectionController ()
    {
        connections = null;
    }
    public RegionConnection[] toArray {
        get {
            if (connections == null)
                return null;
            // Cloning the array keeps callers from replacing its slots, though the elements are
            // the same objects.
            return (RegionConnection[])connections.Clone();
        }
    }
    public int count {
        get {
            if (connections != null) {
                return connections.Length;
            }
            return 0;
        }
    }
    public RegionConnection this[int index] {
        get {
            // An out-of-range index returns null instead of throwing, and the id and region
            // lookups rely on that.
            if (connections == null || index < 0 || index >= count)
                return null;
            return connections [index];
        }
    }
    public RegionConnection this[Guid id] {
        get {
            if (id == Guid.Empty || connections == null)
                return null;
            RegionConnection conn = null;
            for (int i = 0, l = count; i < l; i++) {
                conn = this [i];
                if (conn != null && conn.id == id)
                    return conn;
            }
            return null;
        }
    }
    public override void reset ()
    {
        connections = null;
    }
    /// <summary>
    /// The pair matches in either order and the first hit is returned. Both arguments and both ends
    /// of each stored connection are dereferenced, so none may be null.
    /// </summary>
    public RegionConnection this [Region regionA, Region regionB] {
        get {
            if (connections == null)
                return null;
            for (int i = 0, l = count; i < l; i++) {
                if (connections [i] == null)  continue;
                if (connections [i].regionA.id == regionA.id || connections [i].regionB.id == regionA.id) { // if regionA present
                    if (connections [i].regionA.id == regionB.id || connections [i].regionB.id == regionB.id) { // if regionB present
                        return connections [i]; // single connection
                    }
                }
            }
            return null;
        }
    }
    /// <summary>
    /// Returns null, not an empty list, when nothing matches, so callers must null-check the
    /// result.
    /// </summary>
    public List<RegionConnection> connectionsFor (Region region)
    {
        if (connections == null || region == null)
            return null;
        List<RegionConnection> result = null;
        for (int i = 0, l = count; i < l; i++) {
            if (connections [i] == null)
                continue;
            if (connections [i].regionA.id == region.id || connections [i].regionB.id == region.id) { // region is present
                if (result == null)
                    result = new List<RegionConnection> ();
                result.Add (connections [i]);
            }
        }
        return result;
    }
    public List<RegionConnection> this [Region region] { // from region find all connections to other regions
        get {
            return connectionsFor (region);
        }
    }
    public override Dictionary<String, object> toDictionary()
    {
        Dictionary<String, object> dict = new Dictionary<String, object>();
        List<Object> _connections = new List<Object>();
        // Each slot is dereferenced, so a null entry in the array would throw here.
        for (int i = 0, l = count; i < l; i++)
        {
            _connections.Add(connections[i].toDictionary());
        }
        dict["connections"] = _connections;
        _connections = null;
        return dict;
    }
    public override bool fromDictionary(Dictionary<String, object> parser, bool fromSave)
    {
        if (parser == null)
            return false;
        List<Object> list;
        if (parser.ContainsKey("connections"))
        {
            list = parser["connections"] as List<Object>;
        }
        else
        {
            return false;
        }
        RegionConnection c = null;
        List<RegionConnection> newConnections = new List<RegionConnection> ();
        // Entries without an id are skipped. The lookup covers only the existing array, not
        // connections created earlier in this loop.
        foreach(Dictionary<String, object> dict in list)
        {
            Guid id = CoreModel.idFromDictionary (dict);
            if (id == Guid.Empty)
                continue; // ignore if no id is specified
            c = this[id];
            bool create = c == null;
            if (c == null)
                c = new RegionConnection(id);
            c.fromDictionary(dict, fromSave);
            if (create)
                newConnections.Add (c);
        }
        // New connections are appended after the existing ones, which keeps the existing indexes
        // unchanged.
        if (newConnections.Count > 0) {
            if (!ListUtil.isNullOrEmpty (connections))
                connections = ListUtil.ConcatArrays (connections, newConnections.ToArray ());
            else
                connections = newConnections.ToArray ();
        }
        newConnections = null;
        list = null;
        c = null;
        return true;
    }
    public override void updateIdModels(ScenarioController sc, bool fromSave)
    {
        for (int i = 0; i < count; i++)
        {
            RegionConnection conn = this [i];
            // Needs every region already loaded into sc.Regions, because ends are looked up by the
            // ids parsed from the dictionary.
            conn.connect (sc.Regions [conn.regionA.id], sc.Regions [conn.regionB.id]);
            this [i].updateIdModels (sc); // Update modificator's ID-models
        }
    }
    #endregion
}
