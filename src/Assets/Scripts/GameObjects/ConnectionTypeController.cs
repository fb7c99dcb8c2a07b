using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores connection types, which are looked up by id with a linear scan.
/// </summary>
public class ConnectionTypeController : CoreController
{
    /// <summary>
    /// Stores each connection type.
    /// </summary>
    private readonly List<ConnectionType> pConnections;

    /// <summary>
    /// Gets the number of connection types.
    /// </summary>
    public int count
    {
        get { return pConnections?.Count ?? 0; }
    }

    /// <summary>
    /// Constructs an instance of ConnectionTypeController.
    /// </summary>
    public ConnectionTypeController()
        : base()
    {
        pConnections = new List<ConnectionType>();
    }

    /// <summary>
    /// Gets the connection with the specified id.
    /// </summary>
    /// <param name="id">Id of the connection.</param>
    public ConnectionType this[System.Guid id]
    {
        get
        {
            // Guid.Empty never matches a connection.
            if (id == System.Guid.Empty || pConnections == null)
                return null;
            ConnectionType connection = null;
            int lcv, limit = count;
            for (lcv = 0; lcv < limit; lcv++)
            {
                connection = pConnections[lcv];
                if (connection != null && connection.id == id)
                    return connection;
            }
            return null;
        }
    }

    /// <summary>
    /// Deletes all loaded connection types.
    /// </summary>
    public override void reset()
    {
        pConnections?.Clear();
    }

    /// <summary>
    /// Parses the given dictionary for values to load.
    /// </summary>
    /// <param name="parser">Dictionary to parse for values to
    /// load.</param>
    /// <param name="fromSave">Whether load from save</param>
    /// <returns>True if any values are loaded, false otherwise.</returns>
    public override bool fromDictionary(
        Dictionary<string, object> parser,
        bool fromSave)
    {
        if (parser == null)
            return false;

        List<object> connectionTypes;

        // A missing "connectiontypes" key returns false and leaves the loaded types unchanged.
        if (parser.ContainsKey("connectiontypes"))
            connectionTypes = parser["connectiontypes"]
                                    as List<object>;
        else return false;

        Dictionary<string, object> dict;
        System.Guid id;
        ConnectionType connection;
        // Attempt to load each connection
        foreach (object connectionType in connectionTypes)
        {
            // Entries that are not dictionaries, or that have no id, are skipped.
            dict = connectionType as Dictionary<string, object>;
            if (dict != null)
            {
                id = idFromDictionary(dict);
                if (id == System.Guid.Empty)
                    continue;
                connection = this[id];
                // An existing connection is updated in place. A new one is added to the list
                // before its values are parsed.
                if (connection == null)
                {
                    connection = new ConnectionType(id);
                    pConnections.Add(connection);
                }
                connection.fromDictionary(dict, fromSave);
            }
        }
        return true;
    }
}
