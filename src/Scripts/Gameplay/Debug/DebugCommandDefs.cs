using System.Text;				// for StringBuilder
using UnityEngine;              // for LogType
using DG.Tweening;

/// <summary>
/// Shared settings for the debug console: rich-text color tags, alias prefix, log and history file
/// names, and history size.
/// </summary>
public static class DebugCommandDefs 
{	
    // string used to active coloring for FALS console panel
	public static string commandOkColor = "<color=green>";
    public static string commandOutputColor = "<color=white>";
    public static string commandErrorColor = "<color=red>";
    public static string commandWarningColor = "<color=yellow>";
    public static string commandHelpColor = "<color=teal>";
    
    public static string commandEndColor = "</color>";

	public static string pAliasKey = "!";
	public static string pSaveLogFileName = "DebugCmdLogSaved.txt";
	public static string pHistoryFileName = "DebugCmdHistory.txt";

	public static string wrongFormatError = "Wrong format";
	public static string helpMessage = "Usage : ";

    public static int pHistoryStack = 20;
    public static string pHistoryJSONKey = "history";

    // Because of an exception problem when sending delegate in the debug command controller, 
    // the result of the command is now a struct and not a delegate
    public struct CommandResult
    {
        /// <summary>
        /// isOk is true only for LogType.Log. Warning and Error results, including usage messages,
        /// count as not OK.
        /// </summary>
        public CommandResult(string message, LogType logType = LogType.Error, string result = "")
        {
            this.message = message;
            this.logType = logType;
            this.result = result;
            this.isOk = (logType == LogType.Log);
        }

        public readonly string message;
        public readonly string result;
        public readonly LogType logType;
        public readonly bool isOk;
    }
}
