/*
 * Writes text lines to a single file per instance. Writing only happens in debug mode on desktop
 * devices, and in every other case all calls quietly do nothing. The constructor creates or
 * overwrites the file with auto-flush on, write appends text, closeLogFile releases the stream,
 * and openFile asks the OS to show the file.
 */
using UnityEngine;
using System.IO;

//http://forum.unity3d.com/threads/file-based-unity-log.43715/
public class FileLogger {
    protected string pPathFilename { get; set; }
    protected StreamWriter file;

    /// <summary>
    /// Leaves both the path and the stream unset, so a subclass made this way writes nothing until
    /// it opens its own file.
    /// </summary>
    protected FileLogger() {}

    public FileLogger(string path, string filename) {
        // Outside debug mode or off desktop, file stays null, which turns write, closeLogFile and
        // openFile into no-ops.
        if (!SharedData.debugMode) {
            return;
        }
        if (!SystemUtil.isOnDesktopDevice) {
            return;
        }
        if (!SystemUtil.dirExists(path)) {
            SystemUtil.createDir(path);
        }
        this.pPathFilename = SystemUtil.combinePath(path, filename, "", "");
        try {
            // CreateText replaces any existing file at this path. If the file can't be created,
            // the failure is swallowed and file stays null, so logging is silently disabled.
            file = File.CreateText(this.pPathFilename);
            // Auto-Flush - makes writing twice as slow, but ensures the log gets saved if the app terminates abruptly.
            //Careful with this!
            file.AutoFlush = true;
        } catch {
            file = null;
        }
    }

    public void write(string info, bool cr = true) {
        // Debug mode is checked again on each call, so switching it off stops writes even while
        // the file is open.
        if (!SharedData.debugMode) {
            return;
        }
        if (file != null) {
            if (cr) {
                file.WriteLine(info);
            } else {
                file.Write(info);
            }
        }
    }

    public void closeLogFile() {
        if (!SharedData.debugMode) {
            return;
        }
        if (file != null) {
            file.Close();
            file = null;
        }
    }

    public void openFile() {
        // A null file means nothing was opened, or it has already been closed, so there is nothing
        // to show.
        if (file == null) {
            return;
        }
        Application.OpenURL("file:\\" + pPathFilename);
    }
}//class
