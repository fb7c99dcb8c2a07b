/*
 * Records a transporter unit and the units loaded on it; fromDictionary stores id-only Unit
 * placeholders, and updateIdModels must run afterwards to replace them with the scenario's Unit
 * instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitTransporterLoaded : CoreModel
{
    public Unit transporter;
    public List<Unit> loaded;

    public UnitTransporterLoaded() : base()
    {
        transporter = null;
        loaded = new List<Unit>();
    }

    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (!base.fromDictionary(parser, fromSave))
            return false;
        Guid targetId = ParserUtil.GetGuid(parser, "transportId", Guid.Empty);
        // A missing transportId still produces a placeholder with Guid.Empty, so transporter is
        // non-null after parsing.
        transporter = new Unit(targetId);
        loaded = Util.createModelListFromDict<Unit>(parser, "loadedUnits", loaded);
        return true;
    }

    public void updateIdModels(ScenarioController sc)
    {
        if (transporter != null)
            transporter = sc.Units[transporter.id];
        if (ListUtil.isNotEmpty(loaded))
        {
            for (int i = 0; i < loaded.Count; i++)
                loaded[i] = sc.Units[loaded[i].id];
            // Loaded units whose id resolves to null are dropped.
            loaded.RemoveAll((u) => u == null);
        }
    }


}
