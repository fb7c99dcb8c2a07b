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
