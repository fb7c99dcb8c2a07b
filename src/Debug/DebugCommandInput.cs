/*
 * Switches which selection mode the main mouse button uses, from console parameters where entry 0
 * is the command name and entry 1 the mode; it writes the static InputManager.leftButton and
 * reports the new value.
 */
using UnityEngine;
using System;

public static class DebugCommandInput
{
    public static DebugCommandDefs.CommandResult switchMouseInput(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        string displayUsages = DebugCommandDefs.helpMessage + parameters[0] + " <Main|Alternative|Alternative2>";
        // One entry, a lone "?" or exactly three entries give the usage warning; the mode name
        // below must match case-sensitively.
        if (parameters.Length == 1 || ((parameters.Length == 2) && parameters[1].Equals("?")) || parameters.Length == 3)
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);

        // Check selection mode
        if (parameters[1].Equals("Main"))
        {
            InputManager.leftButton = SelectionModeType.Main;
        }
        else if (parameters[1].Equals("Alternative"))
        {
            InputManager.leftButton = SelectionModeType.Alternative;
        }
        else if (parameters[1].Equals("Alternative2"))
        {
            InputManager.leftButton = SelectionModeType.SecondAlternative;
        }
        else
        {
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);
        }

        return new DebugCommandDefs.CommandResult("Main mouse button set to :" + InputManager.leftButton.ToString(), LogType.Log);
    }
} 
