/*
 * Holds the outcome of one siege. It records the region and structure, the attacking and defending
 * sides, casualties, victory points for winner and loser, and the dice result against the defense
 * value. It also keeps each side's resource and tension changes, each side's unit-elimination
 * gains, and the units engaged, captured and converted. Winner and loser are derived from
 * isSuccess, which is true when the attacker won. toDictionary stores references as ids,
 * fromDictionary rebuilds them as id-only objects, and updateIdModels then swaps those for the
 * scenario's own instances.
 */
using System.Collections.Generic;

public class StatisticSiege
{
    public Region region { get; set; }
    public Structure structure { get; set; }
    public int deathCountDefender { get; set; }
    public int deathCountAttacker { get; set; }
    public int victoryPointWinner { get; set; }
    public int victoryPointLoser { get; set; }
    public SideResourcesTension atkResourcesTensionChanges { get; set;} 
    public SideResourcesTension defResourcesTensionChanges { get; set; }
    public UnitEliminationGains atkKilledUnitsGains { get; set; }
    public UnitEliminationGains defKilledUnitsGains { get; set; }
    public int diceResult { get; set; }
    public int defenseValue { get; set; }
    public NationSide attacker { get; set; } //AttackingNation
    public NationSide defender { get; set; } //DefendingNation

    /// <summary>
    /// True when the attacker won; it is stored under the "attackerWon" key.
    /// </summary>
    public bool isSuccess { get; set; }
    /// <summary>
    /// Null until units are added or loaded; toDictionary skips null or empty stacks.
    /// </summary>
    public UnitStack engagedUnits;
    public UnitStack capturedUnits;
    public UnitStack convertedUnits;

    public StatisticSiege()
    {
        deathCountAttacker = 0;
        deathCountDefender = 0;
        victoryPointWinner = 0;
        victoryPointLoser = 0;
        defenseValue = 0 ;
        diceResult = 0;
        isSuccess = false;
        attacker = null;
        defender = null;
        structure = null;
        region = null;
        // Both change records start with the Structure type, so toDictionary writes them even when
        // they were never set, because it skips only type None.
        atkResourcesTensionChanges = new SideResourcesTension(SideResourcesTensionType.Structure);
        defResourcesTensionChanges = new SideResourcesTension(SideResourcesTensionType.Structure);
        atkKilledUnitsGains = new UnitEliminationGains();
        defKilledUnitsGains = new UnitEliminationGains();
        engagedUnits = null;
        capturedUnits = null;
        convertedUnits = null;
    }

    /// <summary>
    /// Value is null if >not< set
    /// </summary>
    public NationSide loserSide { get { if (isSuccess) return defender; return attacker; } }
    /// <summary>
    /// The attacker when isSuccess is true, otherwise the defender; null if that side was never
    /// set.
    /// </summary>
    public NationSide winnerSide { get { if (isSuccess) return attacker; return defender; } }

    /// <summary>
    /// Records a capture only when both units are given, adding the captured unit and its converted
    /// counterpart together so the two stacks grow in step.
    /// </summary>
    public void addCapture(Unit captured, Unit converted)
    {
        if (captured == null || converted == null)
            return;
        if (capturedUnits == null) capturedUnits = new UnitStack();
        capturedUnits.addUnit(captured);

        if (convertedUnits == null) convertedUnits = new UnitStack();
        convertedUnits.addUnit(converted);

    }

    /// <summary>
    /// Keeps the Structure-type entries that belong to this siege's attacker and defender, so
    /// attacker and defender must be set before the call or nothing matches. Entries with a null
    /// side are skipped, and a later matching entry overwrites an earlier one.
    /// </summary>
    public void setSRT(List<SideResourcesTension> list)
    {
        if (ListUtil.isNullOrEmpty(list))
            return;

        int loop = list.Count;
        for (int i =0; i < loop; i++)
        {
            var srt = list[i];
            if (srt.side == null)
                continue;
            if (srt.side == attacker && srt.type == SideResourcesTensionType.Structure)
                atkResourcesTensionChanges = srt;
            else if (srt.side == defender && srt.type == SideResourcesTensionType.Structure)
                defResourcesTensionChanges = srt;
        }

    }

    /// <summary>
    /// Adds the gains to the running total of the side they belong to; gains with no side, or for
    /// neither side, are ignored.
    /// </summary>
    public void setKilledUnitGains(UnitEliminationGains ueg)
    {
        if (ueg.side == null)
            return;
        if (ueg.side == attacker)
            atkKilledUnitsGains = atkKilledUnitsGains.Add(ueg);
        else if (ueg.side == defender)
            defKilledUnitsGains = defKilledUnitsGains.Add(ueg);
    }

    public string toString()
    {
        return string.Format("deathCountDefender {0} / deathCountAttacker {1} / victoryPointWinner {2} / victoryPointLoser {3} / winner {4} / attacker {5} / defender {6}",
        deathCountDefender, deathCountAttacker, victoryPointWinner, victoryPointLoser, winnerSide.DisplayName, attacker.DisplayName, defender.DisplayName);
    }

    public bool fromDictionary(Dictionary<string, object> dict)
    {
        if (DictionaryUtil.isNullOrEmpty<string,object>(dict))
            return false;

        // Region, structure and sides are created holding only their ids; updateIdModels later
        // replaces them with the scenario's objects.
        region = new Region(ParserUtil.GetGuid(dict, "region"));
        structure = new Structure(ParserUtil.GetGuid(dict, "structure"));

        deathCountAttacker = ParserUtil.GetInt32(dict, "deathAtk", 0);
        deathCountDefender = ParserUtil.GetInt32(dict, "deathDef", 0);
        victoryPointLoser = ParserUtil.GetInt32(dict, "vpLoser", 0);
        victoryPointWinner = ParserUtil.GetInt32(dict, "vpWinner", 0);
        diceResult = ParserUtil.GetInt32(dict, "diceResult", 0);
        defenseValue = ParserUtil.GetInt32(dict, "defenseValue", 0);
        attacker = new NationSide(ParserUtil.GetGuid(dict, "attacker"));
        defender = new NationSide(ParserUtil.GetGuid(dict, "defender"));
        isSuccess = ParserUtil.GetBoolean(dict, "attackerWon", false);
        SideResourcesTension srt;
        if (dict.ContainsKey("atkSRT"))
        {
            srt = new SideResourcesTension();
            srt.fromDictionary(dict["atkSRT"] as Dictionary<string, object>);
            atkResourcesTensionChanges = srt;
        }
        if (dict.ContainsKey("defSRT"))
        {
            srt = new SideResourcesTension();
            srt.fromDictionary(dict["defSRT"] as Dictionary<string, object>);
            defResourcesTensionChanges = srt;

        }
        UnitEliminationGains ueg;
        if (dict.ContainsKey("atkUEG"))
        {
            ueg = new UnitEliminationGains();
            ueg.fromDictionary(dict["atkUEG"] as Dictionary<string, object>);
            atkKilledUnitsGains = ueg;
        }
        if (dict.ContainsKey("defUEG"))
        {
            ueg = new UnitEliminationGains();
            ueg.fromDictionary(dict["defUEG"] as Dictionary<string, object>);
            defKilledUnitsGains = ueg;
        }


        if (dict.ContainsKey("engaged"))
        {
            engagedUnits = new UnitStack();
            engagedUnits.fromList(dict["engaged"] as List<object>);
        }

        if (dict.ContainsKey("captured"))
        {
            capturedUnits = new UnitStack();
            capturedUnits.fromList(dict["captured"] as List<object>);
        }
        if (dict.ContainsKey("converted"))
        {
            convertedUnits = new UnitStack();
            convertedUnits.fromList(dict["converted"] as List<object>);
        }
        return true;
    }

    /// <summary>
    /// Looks each reference up by id in the scenario and replaces it. The gains and tension records
    /// are relinked on every call.
    /// </summary>
    public void updateIdModels(ScenarioController sc)
    {
        if (sc == null)
            return;
        if (region != null)
            region = sc.Regions[region.id];
        if (structure != null)
            structure = sc.Structures[structure.id];
        if (attacker != null)
            attacker = sc.NationSides[attacker.id];
        if (defender != null)
            defender = sc.NationSides[defender.id];

        if (engagedUnits != null)
            engagedUnits.updateIdModels(sc);

        if (capturedUnits != null)
            capturedUnits.updateIdModels(sc);

        if (convertedUnits != null)
            convertedUnits.updateIdModels(sc);

        atkKilledUnitsGains.updateIdModels(sc);
        atkResourcesTensionChanges.updateIdModels(sc);
        defKilledUnitsGains.updateIdModels(sc);
        defResourcesTensionChanges.updateIdModels(sc);
    }

    public Dictionary<string, object> toDictionary()
    {
        var dict =  new Dictionary<string, object>();
        if (region != null)
            dict.Add("region", region.id);
        if (structure != null)
            dict.Add("structure", structure.id);
        dict.Add("deathAtk", deathCountAttacker);
        dict.Add("deathDef", deathCountDefender);
        dict.Add("vpLoser", victoryPointLoser);
        dict.Add("vpWinner", victoryPointWinner);
        dict.Add("diceResult", diceResult);
        dict.Add("defenseValue", defenseValue);
        // Change records of type None and gains with no side are left out.
        if (atkResourcesTensionChanges.type != SideResourcesTensionType.None)
            dict.Add("atkSRT", atkResourcesTensionChanges.toDictionary());
        if (defResourcesTensionChanges.type != SideResourcesTensionType.None)
            dict.Add("defSRT", defResourcesTensionChanges.toDictionary());
        if (atkKilledUnitsGains.side != null)
            dict.Add("atkUEG", atkKilledUnitsGains.toDictionary());
        if (defKilledUnitsGains.side != null)
            dict.Add("defUEG", defKilledUnitsGains.toDictionary());

        if (attacker != null)
            dict.Add("attacker", attacker.id);
        if (defender != null)
            dict.Add("defender", defender.id);
        // Unit stacks are stored as lists of unit ids.
        if (!Util.isNullOrEmpty(engagedUnits))
            dict.Add("engaged", Util.coreModelsToGuidList<Unit>(engagedUnits.ToList()));
        if (!Util.isNullOrEmpty(capturedUnits))
            dict.Add("captured", Util.coreModelsToGuidList<Unit>(capturedUnits.ToList()));
        if (!Util.isNullOrEmpty(convertedUnits))
            dict.Add("converted", Util.coreModelsToGuidList<Unit>(convertedUnits.ToList()));
        dict.Add("attackerWon", isSuccess);
        return dict;
    }

}
