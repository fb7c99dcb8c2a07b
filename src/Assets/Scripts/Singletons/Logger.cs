/*
 * A single logging component, FLog, writes tagged lines to a text file in the game's log
 * directory, and the static LOG class forwards calls to its instance. createLogFile opens the
 * file, creating it the first time and appending on later calls, and the log methods prefix each
 * message with a fixed-width tag and flush at once. Write failures are swallowed, and the file is
 * closed when the component is destroyed or when close is called.
 */
using UnityEngine;
using System.IO;

public class FLog : MonoSingleton<FLog> {
    //Log File
    public StreamWriter logFile { get; set; }
    /// <summary>
    /// Once set by the first createLogFile call, the name is reused, so reopening after
    /// closeLogFile appends to the same file.
    /// </summary>
    public string lastFilename = string.Empty;

    /// <summary>
    /// The tags are padded to one width so messages line up in the file.
    /// </summary>
    private string logMsg       = "[    LOG    ]";
    private string errorMsg     = "[   ERROR   ]";
    private string warningMsg   = "[  WARNING  ]";
    private string exceptiongMsg= "[ EXCEPTION ]";

    // Log Directory for the save data
    public string logDir {
        get {
            return PathGameData.PathToLogDir;
        }
    }

    protected void write(string message, bool cr = true) {
        if (logFile != null) {
            string logMessage = message;
            // Write errors are swallowed, so a failed write loses that message without stopping
            // the caller.
            try {
                if (cr) {
                    logFile.WriteLine(logMessage);
                } else {
                    logFile.Write(logMessage);
                }
            } catch {

            }
        }
    }
        
    //write to a log file
    public void log(string info, bool cr = true) {
        string message = string.Format("{0} : {1}", logMsg, info);
        write(message, cr);
        // Flushing after every message writes it to disk right away, at the cost of one flush per
        // call.
        flush();
    }

    public void logErr(string info, bool cr = true) {
        string message = string.Format("{0} : {1}", errorMsg, info);
        write(message, cr);
        flush();
    }

    public void logWarn(string info, bool cr = true) {
        string message = string.Format("{0} : {1}", warningMsg, info);
        write(message, cr);
        flush();
    }

    public void logEx(string info, bool cr = true) {
        string message = string.Format("{0} : {1}", exceptiongMsg, info);
        write(message, cr);
        flush();
    }

    //MUST be called first
    public bool createLogFile(string title) {
        if (!SystemUtil.dirExists(logDir)) {
            SystemUtil.createDir(logDir);
        }
        bool nouveau = false;
        if (string.IsNullOrEmpty(lastFilename)) {
            // The name has the form title_(day_month_year.hour_minute).txt with unpadded numbers,
            // so two sessions with the same title started in the same minute share one name.
            lastFilename = string.Format("{5}_({0}_{1}_{2}.{3}_{4}).txt", System.DateTime.Now.Day, System.DateTime.Now.Month, System.DateTime.Now.Year, System.DateTime.Now.Hour, System.DateTime.Now.Minute, title);
            nouveau = true;
        }
        string pathFilename = SystemUtil.combinePath(logDir, lastFilename, "", "");
        try {
            // A new name creates or overwrites the file, while a reused name appends to it. If the
            // file can't be opened, logFile is null and the method returns false.
            logFile = nouveau ? File.CreateText(pathFilename) : File.AppendText(pathFilename);
        } catch {
            logFile = null;
        }
        return (logFile != null);
    }

    public void closeLogFile() {
        if (logFile != null) {
            logFile.Close();
            logFile = null;
        }
    }

    public void flush() {
        if (logFile != null) {
            logFile.Flush();
        }
    }

    /*********************************************
    * MonoSingleton implementation 
    **********************************************/
    public override void OnDestroy() {
        base.OnDestroy();        
        // Closing on destroy releases the file handle when the singleton goes away.
        closeLogFile();
    }
}//class

//LOG wrapper class to do the call to instance
public static class LOG {
    public static bool create(string title) {
        return FLog.Instance.createLogFile(title);
    }
    public static void close() {
        FLog.Instance.closeLogFile();
    }
    public static void log(string msg, LogType l) {
        // Each Unity LogType is routed to the matching tagged method; Assert and any other value
        // are logged as plain messages.
        switch(l) {
            case LogType.Log:       FLog.Instance.log(msg);   break;
            case LogType.Exception: FLog.Instance.logEx(msg); break;
            case LogType.Warning:   FLog.Instance.logWarn(msg); break;
            case LogType.Error:     FLog.Instance.logErr(msg); break;
            default: FLog.Instance.log(msg);                break;
        }
    }
}//class
