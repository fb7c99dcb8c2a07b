/*
 * Two console commands that print engine state: the current scenario's log, and a summary of each
 * GM controller with its loaded count and selected or current items. Each controller section is
 * added only when that controller is non-null, so missing ones are simply absent from the output.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class DebugCommandControllers
{
    public static DebugCommandDefs.CommandResult infosScenario(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        // With no current scenario the result text is empty but the command still reports success.
        var ret = (GM.currentScenario == null ? string.Empty : GM.currentScenario.log());

        return new DebugCommandDefs.CommandResult("Infos Scenario : ", LogType.Log, ret);
    }

    public static DebugCommandDefs.CommandResult listController(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        StringBuilder res = new StringBuilder();

        // Every section after the unit line starts with a newline, so sections are separated by a
        // blank line.
        if (GM.units != null)
            res.AppendFormat(" - Unit Controller / Loaded {0} / On Map {1} / In Force Pool {2}\n", GM.units.Count, GM.units.WithStatus(UnitStatusType.On_Map).count, GM.units.WithStatus(UnitStatusType.In_Force_Pool).count); 

        if (GM.regions != null)
            res.AppendFormat("\n - Region Controller / Loaded {0} / Current Selected {1} / Last Battle {2} / Last Siege {3}\n",
                GM.regions.count, (GM.regions.currentSelected == null ? "None" : GM.regions.currentSelected.name),
                (GM.regions.lastBattleRegion == null ? "None" : GM.regions.lastBattleRegion.name),
                (GM.regions.lastSiegeRegion == null ? "None:" : GM.regions.lastSiegeRegion.name)); 

        if (GM.connections != null)
            res.AppendFormat("\n - Connections Controller / Loaded {0}\n", GM.connections.count);
        
        if (GM.structures != null)
            res.AppendFormat("\n - Structures Controller / Loaded {0} / Current Selected {1}\n", GM.structures.count, (GM.structures.currentSelected == null ? "None" : GM.structures.currentSelected.name));

        if (GM.cards != null)
            res.AppendFormat("\n - Cards Controller / Loaded {0}\n", GM.cards.count);

        if (GM.terrains != null)
            res.AppendFormat("\n - Terrains Controller / Loaded {0}\n", GM.terrains.count);

        if (GM.players != null)
            res.AppendFormat("\n - Players Controller / Loaded {0} / Current {1}\n", GM.players.count,
                (GM.players.current == null ? "None" :
                 (GM.players.current.nationSide == null ? "No Nation" : GM.players.current.nationSide.mainNation.name)));

        if (GM.nationSides != null)
            res.AppendFormat("\n - NationSide Controller / Loaded {0}\n", GM.nationSides.count);

        if (GM.phases != null)
            res.AppendFormat("\n - Phases Controller / Loaded {0} / Current {1} / Override {2}\n", GM.phases.count, (GM.phases.current == null ? "None" : GM.phases.current.type.ToString()), GM.phases.overrideNextPhase.ToString());

        return new DebugCommandDefs.CommandResult("Controller : ", LogType.Log, res.ToString());
    }
} 
