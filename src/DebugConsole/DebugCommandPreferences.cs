/*
 * Debug-console handlers for configuration: listing game and scenario paths, reading or setting
 * the default AI level and the AI on/off flag, and showing build information with a HUD toggle for
 * it. Each returns a CommandResult. Unlike the player commands, the setters accept a bare command
 * and just report the current value. Only a single "?" argument returns the help text. Settings
 * are read from and written to SharedData.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// Commands related to configuration and prefereneces
/// </summary>
public static class DebugCommandPreferences
{
    /// <summary>
    /// Returns various game paths
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult paths(String[] parameters)
    {
        // The parameters are not read at all, so any arguments, or none, give the same report.
        StringBuilder lReturnString = new StringBuilder();
        var lScenario = GM.currentScenario;
        lReturnString.Append("\nGame Data ............... ");
        lReturnString.Append(PathGameData.PathToGameDataDir);
        lReturnString.Append("\nGame Default Config Dir . ");
        lReturnString.Append(PathGameData.PathToGameDefaultConfigDir);
        lReturnString.Append("\nGame Dir ................ ");
        lReturnString.Append(PathGameData.PathToGameDir);
        lReturnString.Append("\nGame Save Dir ........... ");
        lReturnString.Append(PathGameData.PathToSavesDir);
        lReturnString.Append("\nGame Sound Data ......... ");
        lReturnString.Append(PathGameData.PathToGameSoundDir);
        lReturnString.Append("\nGame User Dir ........... ");
        lReturnString.Append(PathGameData.PathToUserDir);
        lReturnString.Append("\nGame User Config Dir .... ");
        lReturnString.Append(PathGameData.PathToGameUserConfigDir);
        lReturnString.Append("\nGame User Sound Data .... ");
        lReturnString.Append(PathGameData.PathToGameUserSoundData);        
        
        // Scenario paths are added only while a scenario is loaded; the general game paths are
        // always listed.
        if (lScenario != null)
        {
            lReturnString.Append("\nScenario Cards Img ...... ");
            lReturnString.Append(lScenario.pathToCardsGraphx(string.Empty));
            lReturnString.Append("\nScenario Events Img ..... ");
            lReturnString.Append(lScenario.pathToEventsGraphx(string.Empty));
            lReturnString.Append("\nScenario Nations Img .... ");
            lReturnString.Append(lScenario.pathToNationsGraphx(string.Empty));
            lReturnString.Append("\nScenario Regions Img .... ");
            lReturnString.Append(lScenario.pathToRegionsGraphx(string.Empty));
            lReturnString.Append("\nScenario Img ............ ");
            lReturnString.Append(lScenario.pathToScenarioGraphx(string.Empty));
            lReturnString.Append("\nScenario Sounds ......... ");
            lReturnString.Append(PathGameData.PathToScenarioSounds(lScenario));
            lReturnString.Append("\nScenario Music ......... ");
            lReturnString.Append(PathGameData.PathToScenarioMusicPlaylist(lScenario));
        }
        return new DebugCommandDefs.CommandResult("Paths : ", LogType.Log, lReturnString.ToString());
    }

    /// <summary>
    /// AI defauly play level
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult gameAILevel(String[] parameters)
    {
        DebugCommandDefs.CommandResult lResult = new DebugCommandDefs.CommandResult();
        if (parameters == null)
        {
            return lResult;
        }
        string helpString = DebugCommandDefs.helpMessage + parameters[0] + " (<Easy|Medium>)";
        // A bare command is not treated as a help request; it falls through and reports the
        // current level.
        if (parameters.Length == 2 && parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpString, LogType.Warning);
        }    
        DifficultyLevelType lLevel = SharedData.defaultAILevel;
        if (parameters.Length > 1)
        {
            try
            {
                // Parsing uses the current default as its fallback; a throw yields the
                // wrong-format error and changes nothing.
                lLevel = EnumTypes.str2EnumType<DifficultyLevelType>(parameters[1], SharedData.defaultAILevel);
            }
            catch
            {
                return new DebugCommandDefs.CommandResult(DebugCommandDefs.wrongFormatError);
            }
            // The default level is stored only when an argument was given.
            SharedData.defaultAILevel = lLevel;
        }
        return new DebugCommandDefs.CommandResult("Game AI Level is " + lLevel.ToString(), LogType.Log);
    }

	/// <summary>
	/// AI mode setting
	/// </summary>
	/// <param name="parameters"></param>
	/// <returns></returns>
	public static DebugCommandDefs.CommandResult enableAI(String[] parameters)
    {
        DebugCommandDefs.CommandResult lResult = new DebugCommandDefs.CommandResult();
        if (parameters == null)
        {
            return lResult;
        }
        string helpString = DebugCommandDefs.helpMessage + parameters[0] + " (<0|1>) ";
        if (parameters.Length == 2 && parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpString, LogType.Warning);
        }
        // Seeding from the current flag lets a bare command report the setting unchanged.
        int lEnable = SharedData.enableAI ? 1 : 0;
        if (parameters.Length > 1)
        {
            try
            {
                // Any integer is accepted: above 0 enables, and 0 or a negative value disables,
                // e.g. "2" enables.
                lEnable = Int32.Parse(parameters[1]);
            }
            catch
            {
                return new DebugCommandDefs.CommandResult(DebugCommandDefs.wrongFormatError);
            }

        }
        // The flag is always written back, but with no argument it gets its own current value.
        SharedData.enableAI = lEnable > 0 ? true : false;
        return new DebugCommandDefs.CommandResult("AI is "+ ((lEnable > 0) ? "enabled" : "disabled"), LogType.Log);
    }

    /// <summary>
    /// Game version info
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult version(String[] parameters)
    {
        DebugCommandDefs.CommandResult lResult = new DebugCommandDefs.CommandResult();
        if (parameters == null)
        {
            return lResult;
        }
        string helpString = DebugCommandDefs.helpMessage + parameters[0] + " (<0|1>)";
        if (parameters.Length == 2 && parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(helpString, LogType.Warning);
        }
        // The text combines the build hash, the build date and the debug mode flag.
        var lBuildInfos = String.Format("Build {0}\nDate {1}\nDebug {2}", BuildInfo.hash, BuildInfo.date, SharedData.debugMode);
        // With one argument, exactly "1" shows the version panel and any other value hides it;
        // more arguments leave the panel unchanged.
        if (parameters.Length == 2)
        {
            GSM.hud.setShowVersionInfos(parameters[1] == "1");
        }
        return new DebugCommandDefs.CommandResult(lBuildInfos, LogType.Log);
    }
}
