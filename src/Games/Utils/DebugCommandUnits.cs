/*
 * Debug console commands that create, inspect, change, damage, kill and resupply units. Each takes
 * the raw token array, with the command name at index 0. Each returns the help text as a warning
 * when arguments are too few or the first one is "?". Unit IDs are parsed as GUIDs; unparseable
 * ones are skipped, some with a "Not Found" line, and parsed ones are looked up in GM.units.
 * Commands that can remove units call the map's removeDeadUnits once after the whole loop.
 */
using System;
using System.Text;
using UnityEngine;

public static class DebugCommandUnits
{
    /// <summary>
    /// Add units to the map:
    /// 0 : addUnit
    /// 1 : count
    /// 2 : Unit Category (UC|US|UL)
    /// 3 : Domain (A|L|S)
    /// 4 : Team (A|E)
    /// 5 : RegionName
    /// </summary>
    /// <param name="parameters">A list of arguments.</param>
    public static DebugCommandDefs.CommandResult addUnit(params string[] parameters)
    {
        // A null array returns a plain result before the help line, which reads parameters[0].
        if (parameters == null) return new DebugCommandDefs.CommandResult("No command");

        // The help text starts with the command name the user typed, so it echoes whatever alias
        // was used.
        var helpLine = DebugCommandDefs.helpMessage + parameters[0] + " <Count> <UC|US|UL> <A|L|S> <A|E> <RegionName> " +
                            "\n - UC/US/UL : Combat/Support/Leader Unit" +
                            "\n - A/L/S : Air/Land/Sea " +
                            "\n - A/E : Allied/Enemy";

        // Six tokens are needed: the name plus five arguments; "?" in the count slot asks for
        // help.
        if (parameters.Length < 6 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpLine, LogType.Warning);
        }

        // Unit category ?
        var category = UnitCategoryType.Combat;
        // Matching is exact and case sensitive; "UC" keeps the Combat default and any other value
        // is rejected.
        if (parameters[2] == "US") category = UnitCategoryType.Support;
        else if (parameters[2] == "UL") category = UnitCategoryType.Leader;
        else if (parameters[2] != "UC") return new DebugCommandDefs.CommandResult("Unit categorie type should be in <UC|US|UL>", LogType.Warning);

        // Unit domain ?
        var domain = DomainType.Land;
        // Same pattern: "L" keeps Land, and lowercase or other letters are rejected.
        if (parameters[3] == "A") domain = DomainType.Air;
        else if (parameters[3] == "S") domain = DomainType.Sea;
        else if (parameters[3] != "L") return new DebugCommandDefs.CommandResult("Unit domain should be in <A|L|S>", LogType.Warning);

        // Nation side ?
        NationSide nationSide = GM.currentPlayer.nationSide;
        // Sides are relative to the current player: "A" keeps that player's side and "E" takes its
        // enemy.
        if (parameters[4] == "E") nationSide = GM.nationSides.enemy(nationSide);
        else if (parameters[4] != "A") return new DebugCommandDefs.CommandResult("Unit should be Allied or Enemy <A|E>", LogType.Warning);

        // Region
        Region destination = GM.regions.regionWithName(parameters[5]);
        // The region is looked up by exact name; the region view is optional and may be null
        // below.
        if (destination == null) return new DebugCommandDefs.CommandResult("Region name is not valid", LogType.Warning);

        // Region View
        RegionView regionView = GM.regions.viewForRegion(destination);

        // Placement
        int count = 0;
        try
        {
            // Parse fails on non-numeric or overflowing text; a count of 0 or less passes and just
            // leaves the stack empty.
            count = Int32.Parse(parameters[1]);
        }
        catch
        {
            return new DebugCommandDefs.CommandResult("Count must be an integer", LogType.Warning);
        }
        var placement = new UnitStack();
        for (int i = 0; i < count; i++)
        {
            // Each unit is a random pick from the units matching the category, domain and side.
            var unitScriptable = GM.units.RandomUnit(category, domain, nationSide);
            placement.addUnit(unitScriptable);
        }

        // Adding stack
        RegionAnchorUnit anchorUnit = null;
        // addStack returns the anchor that holds the new stack; null is reported as a failure, and
        // the view step is skipped.
        if ((anchorUnit = (destination.addStack(GM.units, placement, nationSide))) == null)
        {
            return new DebugCommandDefs.CommandResult("Error when adding units");
        }
        // Enabling anchor Unit if not done yet
        anchorUnit.enabled = true;
        // Finding corresponding anchor unitView
        RegionAnchorUnitView anchorUnitView = regionView?.unitViewFor(anchorUnit);
        // if not found, adding new anchor unit View
        if (anchorUnitView == null)
        {
            // The null-conditional call does nothing when the region has no view, so the units
            // exist in the model but no view is added.
            regionView?.addAnchorView(anchorUnit, true);
        }
        else
        {
            // if found, update view
            anchorUnitView.UpdateView();
        }

        // placement.count is what was actually added to the stack, e.g. "Added 3 unit(s), domain
        // Land, category Combat, side …".
        return new DebugCommandDefs.CommandResult("Added "+placement.count+ " unit(s), domain "+domain.ToString()+", category "+category.ToString()+", side "+nationSide.DisplayName, LogType.Log);
    }

    public static DebugCommandDefs.CommandResult showModificatorList(params string[] parameters)
    {

        if (parameters == null) return new DebugCommandDefs.CommandResult("No command");

        var helpLine = DebugCommandDefs.helpMessage+parameters[0] 
            +" <unitID1, unitID2, ...>";

        // Needs at least one unit ID after the name.
        if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpLine, LogType.Warning);
        }

        var sb = new StringBuilder();

        var unitID = Guid.Empty;
        Unit unitTmp = null;
        ModificatorList modListTmp = null;
        int listCount = 0;
        for (int i = 1, length = parameters.Length; i < length; i++)
        {
            try
            {
                // The Guid constructor throws on malformed text; that ID gets a "Not Found" line
                // and the loop moves on.
                unitID = new Guid(parameters[i]);
            }
            catch
            {
                sb.AppendFormat("ID {0} - Not Found...\n", parameters[i]);
                continue;
            }

            unitTmp = GM.units[unitID];

            // Each unit gets a header line, then one line per modificator.
            sb.AppendFormat("ID {0} - Name {1}\n",parameters[i], unitTmp.name);

            modListTmp = unitTmp.ModificatorList;
            listCount = unitTmp.ModificatorCount;

            // Iterates by ModificatorCount and indexes the list, rather than enumerating it.
            for (int j = 0; j < listCount; j++)
            {
                sb.AppendLine(modListTmp[j].toString());
            }
        }

        // The short message goes to the console line and the built text is passed as the detail
        // argument.
        return new DebugCommandDefs.CommandResult("Modificator List : ", LogType.Log, sb.ToString());
    }

    /// <summary>
    /// 0 : addMoveRange
    /// 1 : moveCount
    /// 2+ : UUID
    /// </summary>
    /// <param name="parameters"></param>
    public static DebugCommandDefs.CommandResult addMoveRange(params string[] parameters)
    {
        if (parameters == null) return new DebugCommandDefs.CommandResult("No command");

        var helpLine = DebugCommandDefs.helpMessage+parameters[0] 
        +" <moveCount> <unitID1, unitID2, ...>";

        // At least three tokens: the name, the move count and one or more IDs.
        if (parameters.Length < 3 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpLine,LogType.Warning);
        }

        var unitID = Guid.Empty;
        int move;
        try
        {
            // Convert.ToInt32 throws on text that isn't an integer; the result may be negative or
            // zero.
            move = System.Convert.ToInt32(parameters[1]);
        }
        catch
        {
            return new DebugCommandDefs.CommandResult("<moveCount> must be an number (not "+parameters[1]+")",LogType.Warning);
        }

        var length = parameters.Length;
        // One permanent bonus instance is built and the same object is given to every listed unit.
        var mod = new Modificator(ModificatorEffectType.GenericMoveModifier, ModificatorType.Bonus, 
                ModificatorDurationType.Permanent, "Move Bonus", move, true);
        for (int i = 1; i < length; i++)
        {
            try
            {
                unitID = new Guid(parameters[i]);
            }
            catch
            {
                continue;
            }

            // A parsed ID is used directly as an index into GM.units.
            GM.units[unitID].AddModifier(mod);
        }

        return new DebugCommandDefs.CommandResult("Move range modified : +"+move, LogType.Log);
    }

    public static DebugCommandDefs.CommandResult categories(params string[] parameters)
    {
        if (parameters == null) return new DebugCommandDefs.CommandResult("No command");

        var helpLine = DebugCommandDefs.helpMessage+parameters[0] 
            +"<unitID1, unitID2, ...>";

        // At least one ID is required; IDs that fail to parse are skipped here with no message.
        if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpLine, LogType.Warning);
        }

        var unitID = Guid.Empty;
        Unit unitTmp = null;
        var units = new UnitStack();
        for (int i = 1, length = parameters.Length; i < length; i++)
        {
            try
            {
                unitID = new Guid(parameters[i]);
            }
            catch
            {
                continue;
            }

            unitTmp = GM.units[unitID];
            units.addUnit(unitTmp);
        }

        // Reports three counts from the collected stack, e.g. "… Combat : 2/ Support : 1/ Leader :
        // 0".
        return new DebugCommandDefs.CommandResult("Unit with category "+UnitCategoryType.Combat.ToString()
        +" : "+units.withCategory(UnitCategoryType.Combat).count+ 
        "/ "+UnitCategoryType.Support.ToString()+" : "+units.withCategory(UnitCategoryType.Support).count+
        "/ "+UnitCategoryType.Leader.ToString()+" : "+units.withCategory(UnitCategoryType.Leader).count
        , LogType.Log);

    }

    public static DebugCommandDefs.CommandResult infosUnit(params string[] parameters)
    {
        if (parameters == null) return new DebugCommandDefs.CommandResult("No command");

        var helpLine = DebugCommandDefs.helpMessage+parameters[0] 
            +" <unitID1, unitID2, ...>";

        if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpLine, LogType.Warning);
        }

        var sb = new StringBuilder();
        var unitID = Guid.Empty;
        Unit unitTmp = null;

        for (int i = 1, length = parameters.Length; i < length; i++)
        {
            try
            {
                unitID = new Guid(parameters[i]);
            }
            catch
            {
                sb.AppendFormat("ID {0} - Not Found...\n", parameters[i]);
                continue;
            }

            unitTmp = GM.units[unitID];
            // Each unit's LOG() dump follows a line of asterisks, so entries stay apart in the
            // detail text.
            sb.AppendFormat("\n***********************************************\n{0}",unitTmp.LOG());
        }

        return new DebugCommandDefs.CommandResult("Infos Unit : ", LogType.Log, sb.ToString());
    }

    public static DebugCommandDefs.CommandResult killUnits(params string[] parameters)
    {
        if (parameters == null) return new DebugCommandDefs.CommandResult("No command");

        var helpLine = DebugCommandDefs.helpMessage+ parameters[0] + " <unitID1, unitID2, ...>";

        // At least one ID after the name.
        if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpLine, LogType.Warning);
        }

        var sb = new StringBuilder();
        var unitID = Guid.Empty;
        Unit unitTmp = null;
        var length = parameters.Length;

        for (int i = 1; i < length; i++)
        {
            try
            {
                unitID = new Guid(parameters[i]);
            }
            catch
            {
                sb.AppendFormat("ID {0} - Not Found...\n", parameters[i]);
                continue;
            }

            unitTmp = GM.units[unitID];
            // The kill is tagged with the Debug cause.
            GM.units.KillUnit(unitTmp, UnitDamageCause.Debug);
        }
        // Dead units are cleared from the map once, after every kill, instead of once per unit.
        GM.gameScene.map.removeDeadUnits();
        // The count is the number of ID tokens given, length - 1.
        return new DebugCommandDefs.CommandResult((length - 1) + " unit(s) killed", LogType.Log);
    }

    public static DebugCommandDefs.CommandResult shotUnits(params string[] parameters)
    {
        if (parameters == null) return new DebugCommandDefs.CommandResult("No command");

        var helpLine = DebugCommandDefs.helpMessage + parameters[0] +
                       " <NbHits> <unitID1, unitID2, ...>";

        // With exactly two tokens the hit count parses but the ID loop doesn't run.
        if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpLine, LogType.Warning);
        }

        var sb = new StringBuilder();
        var unitID = Guid.Empty;
        Unit unitTmp = null;
        var length = parameters.Length;
        var damage = 1;
        try
        {
            // The hit count comes from index 1, so unit IDs start at index 2.
            damage = int.Parse(parameters[1]);
        }
        catch
        {
            return new DebugCommandDefs.CommandResult($"{parameters[1]} is not an integer.", LogType.Warning);
        }

        for (int i = 2; i < length; i++)
        {
            try
            {
                unitID = new Guid(parameters[i]);
            }
            catch
            {
                sb.AppendFormat("ID {0} - Not Found...\n", parameters[i]);
                continue;
            }

            unitTmp = GM.units[unitID];
            // Every unit takes the same number of hits with Debug as the cause and an empty GUID
            // as the source.
            GM.units.HitUnit(unitTmp, UnitDamageCause.Debug, Guid.Empty, damage, false);
        }

        // Units the hits destroyed are removed from the map in one pass.
        GM.gameScene.map.removeDeadUnits();
        // The count is the ID token total, length - 2; for "shot 2 a b c" that gives "3 unit(s)
        // shot".
        return new DebugCommandDefs.CommandResult((length - 2) + " unit(s) shot", LogType.Log);
    }

    public static DebugCommandDefs.CommandResult supplyUnits(params string[] parameters)
    {
        if (parameters == null) return new DebugCommandDefs.CommandResult("No command");

        var helpLine = DebugCommandDefs.helpMessage + parameters[0] +
                       " <0/1> <unitID1, unitID2, ...>";

        if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpLine, LogType.Warning);
        }

        var sb = new StringBuilder();
        var unitID = Guid.Empty;
        Unit unitTmp = null;
        var length = parameters.Length;
        
        var supplied = 1;
        try
        {
            supplied = int.Parse(parameters[1]);
        }
        catch
        {
            return new DebugCommandDefs.CommandResult($"{parameters[1]} is not an integer.", LogType.Warning);
        }

        // Any integer other than 0 or 1 is rejected, so "2" or "-1" gets a warning.
        if (supplied != 1 && supplied != 0)
        {
            return new DebugCommandDefs.CommandResult($"{parameters[1]} must be 0 or 1.", LogType.Warning);
        }

        var supplyPhase = GM.sc.Phases.getPhase(GamePhaseType.Supply);

        for (int i = 2; i < length; i++)
        {
            try
            {
                unitID = new Guid(parameters[i]);
            }
            catch
            {
                sb.AppendFormat("ID {0} - Not Found...\n", parameters[i]);
                continue;
            }

            unitTmp = GM.units[unitID];
            // 1 marks units supplied; 0 marks them unsupplied.
            if (supplied == 1)
            {
                GM.units.SetSupplied(unitTmp);
            }
            else
            {
                // Unsupplying needs the current GM.sc and the region that holds the unit, found
                // through GM.regions.
                GM.units.SetUnsupplied(GM.sc, unitTmp, GM.regions.regionWith(unitTmp));
            }
        }
        // Dead units are removed from the map after the loop, as in the kill and shot commands.
        GM.gameScene.map.removeDeadUnits();
        // The reported count is the ID token total, length - 2, and the wording follows the 0/1
        // flag.
        return new DebugCommandDefs.CommandResult((length - 2) + " unit(s) "+ (supplied == 1? "supplied" : "unsupplied"),
            LogType.Log);
    }
}
