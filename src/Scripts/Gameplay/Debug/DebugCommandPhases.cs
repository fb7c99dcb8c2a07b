/*
 * Two console listings of the phases held by GM.phases: a detailed dump of each phase's settings
 * from its phases list, and a compact order listing through the controller's count and indexer.
 * Both return empty text when the controller is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using UnityEngine;

public static class DebugCommandPhases
{
    public static  DebugCommandDefs.CommandResult listPhases(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        StringBuilder str = new StringBuilder();

        // get the phases from the controller
        if (GM.phases != null)
        {
            List<Phase> phases = GM.phases.phases;
            if(phases == null)
                return new DebugCommandDefs.CommandResult("No Phases available", LogType.Error);

            int size = phases.Count;
            // Each phase is written as its name, then tab-indented lines for type, begin turn,
            // enabled, HUD hiding, init scene and next-phase button.
            for (int i = 0; i < size; i++)
                str.Append(string.Format("\n{0}\n\t - Type : {1}\n\t - Begin Turn {2}\n\t - Enabled {3}\n\t - Hide HUD {4}\n\t - Scene {5}\n\t - Show Next Btn {6}",
                                         phases[i].name, phases[i].type, phases[i].beginTurn, phases[i].enabled, phases[i].hideHUD, phases[i].initSceneName, phases[i].showNextPhaseButton));
        }

        return new DebugCommandDefs.CommandResult("List Phases : ", LogType.Log, str.ToString());
    }

    public static DebugCommandDefs.CommandResult listOrder(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        StringBuilder str = new StringBuilder();

        // get the phases from the controller
        if (GM.phases != null)
        {
            Phase phase = null;
            // The count is read once into cc; each line is "index - name (type)", with the index
            // giving the phase's position in the controller.
            for (int i = 0, cc = GM.phases.count; i < cc; i++)
            {
                phase = GM.phases[i];
                str.Append(string.Format("\n{0} - {1} ({2})", i, phase.name, phase.type));
            }
        }

        return new DebugCommandDefs.CommandResult("List Phases Order : ", LogType.Log, str.ToString());
    }
} 
