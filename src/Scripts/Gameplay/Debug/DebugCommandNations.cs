/*
 * Console commands over GM.nationSides: listing the sides, listing the nations of all sides,
 * reading or setting a side's gold, and commands that return a fixed message or empty text. Each
 * returns a CommandResult, mostly built from a StringBuilder, and the listings add nothing when
 * the controller is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class DebugCommandNations
{
    public static  DebugCommandDefs.CommandResult listNationSide(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        StringBuilder str = new StringBuilder();

        // get the nation sides from the controller
        if (GM.nationSides != null)
        {
            NationSide[] values = GM.nationSides.toArray;
            if (values == null)
                return new DebugCommandDefs.CommandResult("No NationSides available", LogType.Error);

            int size = values.Length;
            // Each side becomes one line with display name, id, description and its count value.
            for (int i = 0; i < size; i++)
                str.Append(string.Format("\n{0} - ID : {1} - Description : {2} - Nb Nations : {3}", values[i].DisplayName, values[i].id, values[i].description, values[i].count));
        }

        return new DebugCommandDefs.CommandResult("List NationSide : ", LogType.Log, str.ToString());
    }

    public static DebugCommandDefs.CommandResult listNations(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        StringBuilder str = new StringBuilder();

        // get the nations from the controller
        if (GM.nationSides != null)
        {
            List<Nation> values = new List<Nation>();
            int nbSides = GM.nationSides.count;

            // Nations are gathered side by side in controller order, so a nation held by two sides
            // would be listed twice.
            for (int i = 0; i < nbSides; i++)
                values.AddRange(GM.nationSides[i].toArray());

            // nbSides is reused here as the total number of nations collected.
            nbSides = values.Count;
            for (int i = 0; i < nbSides; i++)
                str.Append(string.Format("\n{0} - ID : {1}", values[i].nameM, values[i].id));
        }

        return new DebugCommandDefs.CommandResult("List nations : ", LogType.Log, str.ToString());
    }

    public static DebugCommandDefs.CommandResult listNationBonus(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        StringBuilder str = new StringBuilder();

        // Returns success with empty result text.
        return new DebugCommandDefs.CommandResult("List Nations bonus : ", LogType.Log, str.ToString());
    }

    public static DebugCommandDefs.CommandResult nationsRegionsCount(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        StringBuilder str = new StringBuilder();

        return new DebugCommandDefs.CommandResult("Regions count for nations : ", LogType.Log, str.ToString());
    }

    public static DebugCommandDefs.CommandResult treasury(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        string displayUsages = DebugCommandDefs.helpMessage + parameters[0] + " <nationSideName> (<treasuryAmount>)";
        // One entry or "?" gives usage; with a side given but no amount, the current gold is
        // reported without change.
        if (parameters.Length == 1 || (parameters.Length == 2  && parameters[1].Equals("?")))
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);

        // Check nation side
        NationSide ns = GM.nationSides.sideFor(parameters[1]);
        if (ns == null)
            return new DebugCommandDefs.CommandResult("Nation Side ID is not valid", LogType.Error);

        if (parameters.Length > 2)
        {
            // Check treasury amount
            int amount;
            try
            {
                // A non-integer amount returns the usage warning and leaves gold unchanged;
                // entries {cmd, side, "500"} set gold to 500, and negative values parse as well.
                amount = int.Parse(parameters[2]);
            }
            catch
            {
                return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);
            }

            ns.resources.gold = amount;
        }

        // The side object is concatenated directly, so the text shows whatever its ToString
        // returns.
        return new DebugCommandDefs.CommandResult("Treasury for Nation Side ID " + ns + " is " + ns.resources.gold.ToString(), LogType.Log);
    }

    public static DebugCommandDefs.CommandResult relation(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        string displayUsages = DebugCommandDefs.helpMessage + parameters[0] + " <nationID_A> <nationID_B> (<War|Peace>)";
        // After the usage check the command returns a fixed message with LogType.Log whatever IDs
        // are given.
        if (parameters.Length == 1 || (parameters.Length == 2 && parameters[1].Equals("?")))
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);

        return new DebugCommandDefs.CommandResult("NOT IMPLEMENTED YET", LogType.Log);
    }
} 
