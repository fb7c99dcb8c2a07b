using UnityEngine;
using System.Collections.Generic;

public class DatabaseManager
{
    public PlayerController players { get; protected set; }
    public RegionController regions { get; protected set; }
    public StructureController structures { get; protected set; }
    public TheaterController theaters { get; protected set; }
    public RegionConnectionController regionsConnections { get; protected set; }
    public TerrainController terrains { get; protected set; }
    public UnitController units { get; protected set; }
    public CardController cards { get; protected set; }
    public PhaseController phases { get; protected set; }

    public ScenarioModel current { get; set; }
    public NationSideController nationSides { get; protected set; }

    /// <summary>Reads the controller saved in the JSON file at path into a new T; false if the file cannot be read.</summary>
    public static bool load<T>(string path, out T controller, bool fromSave) where T : CoreController, new()
    {
        // The out value is always a new T, even when the file cannot be read, so callers never
        // receive null.
        controller = new T();
        Dictionary<string, object> dict = ParserUtil.Load(path);
        // A file that cannot be parsed returns false without calling fromDictionary.
        return dict != null && controller.fromDictionary(dict, fromSave);
    }

    /// <summary>Reads the controller saved in the JSON file at path into controller (a new T if null).</summary>
    public static bool load<T>(string path, ref T controller) where T : CoreController, new()
    {
        // An existing controller is filled in place, and the data is always read as coming from a
        // save.
        if (controller == null)
        {
            controller = new T();
        }
        Dictionary<string, object> dict = ParserUtil.Load(path);
        return dict != null && controller.fromDictionary(dict, true);
    }

    /// <summary>
    /// Only FileExistsException becomes false; any other exception from ParserUtil.Save reaches the
    /// caller.
    /// </summary>
    public static bool save(Dictionary<string, object> dict, string file, bool force)
    {
        try
        {
            ParserUtil.Save(dict, file, force);
        }
        catch (FileExistsException)
        {
			PELSARAEngine.Debugger.LogWarning("Error while saving " + file);
            return false;
        }

        return true;
    }
}
