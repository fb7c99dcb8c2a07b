/*
 * Debug console commands for AI and path-finding inspection, each taking the split command line
 * with the command name at index 0 and returning a CommandResult whose isOk is true only for
 * LogType.Log. Several commands build a UnitStack from unit Guids given from index 2 on, and pass
 * it to PathFinding, together with the regions from GM.regions.withStack, or to the map view of
 * its first unit. Results are either printed text or effects on the scene, such as region view
 * colours or a pushed config scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class DebugCommandAI
{
    public static DebugCommandDefs.CommandResult objectiveGradeRegionValues(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        string displayUsages = DebugCommandDefs.helpMessage + parameters[0] + " <Air|Land|Water|Space>  (<regionName>)";
        if (parameters.Length < 2 || (parameters[1].Equals("?")))
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);

        // Check domain
        DomainType domain = EnumTypes.str2EnumType<DomainType>(parameters[1], DomainType.None);
        if (domain == DomainType.None)
            return new DebugCommandDefs.CommandResult("Domain is not valid", LogType.Error);

        // check parameters
        Region region = null;
        // A third entry selects one region looked up by name; without it region stays null and the
        // listing branch below runs.
        if(parameters.Length == 3)
        {
            region = GM.regions.regionWithName(parameters[2]);
            if (region == null)
                return new DebugCommandDefs.CommandResult("Region name is not valid", LogType.Error);
        }

        StringBuilder str = new StringBuilder();

        if (region == null)
        {
            int count = GM.regions.toList.Count;
   
            // display sorted value, from most valuable to least worth
            var sortedDict = from entry in new Dictionary<string, int>(count) orderby entry.Value descending select entry;
            foreach (var p in sortedDict)
                str.AppendFormat("\n{0} : {1}", p.Key, p.Value);
        }

        return new DebugCommandDefs.CommandResult("Objective Grade Values Ordered : ", LogType.Log, str.ToString());
    }

    public static DebugCommandDefs.CommandResult scenarioAILogs(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        string displayUsages = DebugCommandDefs.helpMessage + parameters[0];
        if (parameters.Length > 1 && (parameters[1].Equals("?")))
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);

        return new DebugCommandDefs.CommandResult("No command", LogType.Error);
    }

    public static DebugCommandDefs.CommandResult showPathFindingCost(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        string displayUsages = DebugCommandDefs.helpMessage + parameters[0] + "<0|1> <unitID1, unitID2, ...>";
        // Needs the 0|1 flag and at least one unit ID, so fewer than three entries, or "?" as
        // entry 1, returns the usage warning.
        if (parameters.Length < 3 || ((parameters.Length > 1) && parameters[1].Equals("?")))
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);

        bool flag = true;
        try
        {
            // Any non-zero integer counts as true; text that int.Parse rejects returns the usage
            // text as an error.
            flag = (int.Parse(parameters[1]) != 0) ? true : false;
        }
        catch
        {
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Error);
        }

        Guid unitID    = System.Guid.Empty;
        UnitStack stack = new UnitStack();
        Unit unit = null;
        
        for (int i = 2; i < parameters.Length; i++)
        {
            // An entry that is not a valid Guid is skipped silently, so a mistyped ID drops that
            // unit rather than failing the command.
            try { unitID = new Guid(parameters[i]); }
            catch { continue; }

            unit = GM.units[unitID];
            stack.addUnit(unit);
        }

        // Region costs are recomputed for the collected stack; the parsed flag is only reported in
        // the returned message.
        new PathFinding(GM.regions.withStack(stack), stack).UpdateRegionCosts(false);

        return new DebugCommandDefs.CommandResult("Show Path Finding Cost " + flag.ToString(), LogType.Log);
    }

    public static DebugCommandDefs.CommandResult showMoveArea(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        string displayUsages = DebugCommandDefs.helpMessage + parameters[0] + " <0|1> <unitID1, unitID2, ...>";
        if (parameters.Length < 3 || ((parameters.Length > 1) && parameters[1].Equals("?")))
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);

        bool flag = true;
        try
        {
            flag = (int.Parse(parameters[1]) != 0) ? true : false;
        }
        catch
        {
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Error);
        }

        if (parameters.Length < 2 || parameters[1].Equals("?"))
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);

        Guid unitID = System.Guid.Empty;
        UnitStack stack = new UnitStack();
        Unit unit = null;
        
        for (int i = 2; i < parameters.Length; i++)
        {
            try { unitID = new Guid(parameters[i]); }
            catch { continue; }

            unit = GM.units[unitID];
            stack.addUnit(unit);
        }

        PathFinding pf = new PathFinding(GM.regions.withStack(stack), stack);
        // Copies are taken so entries can be removed below without changing the collections
        // returned by ReachableRegions or regionViews.
        List<Region> regionWithPathCost = new List<Region>(pf.ReachableRegions());
        List<RegionView> regionsViews = new List<RegionView>(GSM.map.regionViews);

        int nb = regionsViews.Count;

        // Walks backwards so RemoveAt(i) does not shift views still to be visited. With flag 1 a
        // view whose region is reachable is dropped from both lists and keeps its colour, and
        // every other view turns gray; with flag 0 every view is reset to white.
        for (int i = (regionsViews.Count - 1); i >= 0; i--)
        {
            if (flag == true)
            {
                if (regionWithPathCost.Contains(regionsViews[i].region))
                {
                    // Removing the matched region shrinks the list that later Contains calls scan.
                    regionWithPathCost.Remove(regionsViews[i].region);
                    regionsViews.RemoveAt(i);
                }
                else
                {
                    regionsViews[i].setColor(Color.gray);
                }
            }
            else
            {
                regionsViews[i].setColor(Color.white);
            }
        }

        return new DebugCommandDefs.CommandResult("Show move area " + flag.ToString(), LogType.Log);
    }

    public static DebugCommandDefs.CommandResult showPathConfig(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        // Pushes the AI path config scene on the scene loader; the parameters are only checked for
        // null.
        GM.sceneLoader.pushScene(SharedData.sceneNameGUIAIConfigPath);

        return new DebugCommandDefs.CommandResult("Show AI path finding config window OK ", LogType.Log);
    }

    public static DebugCommandDefs.CommandResult listReachableStructure(string[] parameters)
    {
        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        string displayUsages = DebugCommandDefs.helpMessage + parameters[0] + " <A|E> <unitID1, unitID2, ...> - A/E : Allied/Enemy";
        if (parameters.Length < 3 || ((parameters.Length > 1) && parameters[1].Equals("?")))
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);

        if (parameters.Length < 2 || parameters[1].Equals("?"))
            return new DebugCommandDefs.CommandResult(displayUsages, LogType.Warning);

        Guid unitID = System.Guid.Empty;
        UnitStack stack = new UnitStack();
        Unit unit = null;
        for (int i = 2; i < parameters.Length; i++)
        {
            try { unitID = new Guid(parameters[i]); }
            catch { continue; }

            unit = GM.units[unitID];
            stack.addUnit(unit);
        }

        // If no Guid was collected the stack is empty and the command stops here, before stack[0]
        // is read.
        if (Util.isNullOrEmpty(stack))
            return new DebugCommandDefs.CommandResult("No unit selected", LogType.Error);

        // Reachable structure targets come from the map view of the first unit in the stack only.
        var dest = GSM.map.viewFor(stack[0]).ReachableTarget(RegionAnchorType.Structure);
        if(Util.isNullOrEmpty(dest))
            return new DebugCommandDefs.CommandResult("NO reachable structure", LogType.Log);

        StringBuilder str = new StringBuilder();

        // Targets are printed from the last index down to 0, one " - name, cost N" line each.
        for (int i = dest.count - 1; i >= 0; i--)
            str.AppendFormat(" - {0}, cost {1}\n", dest[i].objective.name, dest[i].cost);

        return new DebugCommandDefs.CommandResult("Reachable structure : ", LogType.Log, str.ToString());
    }
}
