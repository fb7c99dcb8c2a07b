/*
 * Console command handlers for achievements and stats. Each takes the split command words, with
 * the command name in parameters[0], and returns an error result when the array is null. Otherwise
 * each calls the scene loader or AchievementManager and returns a CommandResult with a message and
 * log level. The listing commands also return their text as a third argument.
 */
using System;
using System.Text;
using UnityEngine;

public static class DebugCommandAchievements
{
    /// <summary>
    /// Any words after the command name are ignored; it only pushes the achievements scene.
    /// </summary>
    public static DebugCommandDefs.CommandResult showAchievements( string[] parameters )
    {
        if ( parameters == null )
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);
        }
        GM.sceneLoader.pushScene( SharedData.sceneNameGUIAchievements, true, false );
        return new DebugCommandDefs.CommandResult( "Show Achievements window OK ", LogType.Log );
    }
    public static DebugCommandDefs.CommandResult listAchievementType(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);
        }
        // Writes each AchievementType name on its own tab-indented line; a null list gives empty
        // text.
        var types = EnumTypes.toString<AchievementType>(true);
        int cnt = (types == null ? 0 : types.Count);
        var builder = new StringBuilder();
        for (int ii = 0; ii < cnt; ii++)
        {
            builder.AppendFormat("\t{0}\n", types[ii]);
        }
        return new DebugCommandDefs.CommandResult("Achievement Types ", LogType.Log, builder.ToString());
    }
    public static DebugCommandDefs.CommandResult listStatType(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);
        }
        // Same layout as listAchievementType, for AchievementStatType names.
        var types = EnumTypes.toString<AchievementStatType>(true);
        int cnt = (types == null ? 0 : types.Count);
        var builder = new StringBuilder();
        for (int ii = 0; ii < cnt; ii++)
        {
            builder.AppendFormat("\t{0}\n", types[ii]);
        }
        return new DebugCommandDefs.CommandResult("Achievement Stat Types ", LogType.Log, builder.ToString());
    }
    public static DebugCommandDefs.CommandResult addAchievedStat(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);
        }
        // The usage text is built before any checks, so every failure below returns it.
        string helpMsg = DebugCommandDefs.helpMessage + parameters[0] + " <AchStatTypeName> <Value>";
        // Fewer than three words, or "?" as the first argument, returns usage as a warning. Any
        // "?" call with fewer than three words is already caught by the length test.
        if (parameters.Length < 3 || (parameters.Length > 1 && parameters[1].Equals("?")))
        {
            return new DebugCommandDefs.CommandResult(helpMsg, LogType.Warning );
        }
        int value = 0;
        try
        {
            // A value that is not an integer returns usage as an error.
            value = int.Parse( parameters[2] );
        }
        catch ( Exception )
        {
            return new DebugCommandDefs.CommandResult(helpMsg, LogType.Error);
        }
        AchievementStatType type = EnumTypes.str2EnumType<AchievementStatType>(parameters[1], AchievementStatType.None);
        // A type name that str2EnumType maps to None is rejected as an error.
        if (type == AchievementStatType.None)
        {
            return new DebugCommandDefs.CommandResult(helpMsg, LogType.Error);
        }
        ACHM.add( type, value );
        // The reported total is read back from AchievementManager after the add.
        AchievementStat stat = MonoSingleton<AchievementManager>.Instance[ type ];
        return new DebugCommandDefs.CommandResult( "Added " + value + " to " + stat.name + " (" + stat.value + ")", LogType.Log );
    }
    public static DebugCommandDefs.CommandResult push(string[] parameters)
    {
        if ( parameters == null )
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);
        }
        // Arguments after the command name are ignored here and in the clear commands below.
        MonoSingleton<AchievementManager>.Instance.push();
        return new DebugCommandDefs.CommandResult("All achievements infos pushed ", LogType.Log);
    }
    public static DebugCommandDefs.CommandResult clearAchievement(string[] parameters)
    {
        if ( parameters == null )
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);
        }
        MonoSingleton<AchievementManager>.Instance.clearAllAchievement();
        return new DebugCommandDefs.CommandResult("All achievements cleared OK ", LogType.Log);
    }
    public static DebugCommandDefs.CommandResult clearStat(string[] parameters)
    {
        if ( parameters == null )
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);
        }
        MonoSingleton<AchievementManager>.Instance.clearAllStat();
        return new DebugCommandDefs.CommandResult("All stats cleared OK ", LogType.Log);
    }
    public static DebugCommandDefs.CommandResult clearAll(string[] parameters)
    {
        if ( parameters == null )
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);
        }
        MonoSingleton<AchievementManager>.Instance.clearAll();
        return new DebugCommandDefs.CommandResult("All achievements / stats cleared OK ", LogType.Log);
    }
}
