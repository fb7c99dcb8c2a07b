/*
 * Holds the settings for one file-browser session and opens the browser through GlobalManager.
 * showBrowser records every option in properties that only this class or a subclass can set, then
 * requests display. choosePBEMSavesPath picks a start folder that exists and opens a
 * folder-selection browser with localized header and button labels.
 */
using UnityEngine;
using System;
using System.IO;
using PELSARAEngine;

public class FileBrowserManager
{
    public string startPath { get; protected set; }
    public FileBrowserAction action { get; protected set; }
    public string header { get; protected set; }
    public string validateLabel { get; protected set; }
    public CommonDelegates.StringDelegate callback { get; protected set; }
    public string extension { get; protected set; }
    public bool allowBack { get; protected set; }
    public bool allowCancel { get; protected set; }
    public string basePath { get; protected set; }
    public string forcedName { get; protected set; }

    /// <summary>
    /// All ten options are overwritten on each call, so nothing carries over from an earlier
    /// session. By default there is no extension filter, back and cancel are allowed, and the base
    /// path and forced name are empty.
    /// </summary>
    public void showBrowser(string startPath, FileBrowserAction action, string header, string validateLabel, CommonDelegates.StringDelegate callback = null, string extension = "", bool allowBack = true, bool allowCancel = true, string basePath = "", string forcedName = "")
    {
        this.startPath = startPath;
        this.action = action;
        this.header = header;
        this.validateLabel = validateLabel;
        this.callback = callback;
        this.extension = extension;
        this.allowBack = allowBack;
        this.allowCancel = allowCancel;
        this.basePath = basePath;
        this.forcedName = forcedName;

        // Display is requested only after the properties are set, so anything reading them while
        // the browser opens sees this call's values.
        GlobalManager.Instance.showFileBrowser();
    }

    public void choosePBEMSavesPath(string startPath, CommonDelegates.StringDelegate callback)
    {
        string tmpStartPath;
        // The start folder falls back in order: the given folder if it exists, else the desktop,
        // else the personal folder, else Application.persistentDataPath. For example, a deleted
        // saves folder opens on the desktop.
        if (Directory.Exists(startPath))
            tmpStartPath = startPath;
        else
        {
            tmpStartPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (!Directory.Exists(tmpStartPath))
                tmpStartPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (!Directory.Exists(tmpStartPath))
                tmpStartPath = Application.persistentDataPath;
        }

        showBrowser(tmpStartPath, FileBrowserAction.SelectFolder, L.str("FileBrowser_SelectPBEMSavesDir"), L.str("OptionsMenu_Ok"), callback);
    }
}
