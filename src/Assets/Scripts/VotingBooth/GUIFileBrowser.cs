/*
 * A modal picker for choosing or saving a file or folder, set up in Start from the
 * FileBrowserManager's settings. GetPathContent rebuilds the rows (FileSelector objects) for
 * currentPath. Clicks on rows come back through onItemClicked, which fills the name input or
 * selects and opens rows through trySelectItem and onDoubleClick. The name in m_filename, together
 * with currentPath, decides the validate button state through itemNameFitsAction.
 * TryExecuteCallback checks the chosen path against the action, may ask before overwriting, then
 * runs the callback one frame later and pops the scene. m_selectedItem is shared state:
 * GetPathContent descends into the selected folder and then clears the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class GUIFileBrowser : MonoBehaviour
{
    #region Member variables

    /// <summary>
    /// Extension used by SaveFile. An empty string accepts any name; otherwise TryExecuteCallback
    /// appends it to a name that lacks it.
    /// </summary>
    private string m_fileExtension;
    /// <summary>
    /// Mirrors the name input field, or holds the forced name. TryExecuteCallback and
    /// itemNameFitsAction build the target path from it.
    /// </summary>
    private string m_filename = "";

    public GameObject FileItem;
    public GameObject FolderItem;

    public GameObject m_browserWindow;
    public Button m_backButton;
    public Text windowTitle;

    public Text m_pathText;

    public CanvasGroup m_canvasGroup;

    public Button cancelButton;
    public Button validateButton;

    public GameObject dirSwitchLine;

    public GameObject m_contentGO;

    public InputField m_itemNameInput;
    /// <summary>
    /// Rows created for the current listing; ClearFiles destroys them before each new listing.
    /// </summary>
    private List<GameObject> m_fileGameObjects = new List<GameObject>();

    public FileBrowserManager browserManager;

    /// <summary>
    /// Picks the rules used by trySelectItem, itemNameFitsAction, onDoubleClick and
    /// TryExecuteCallback.
    /// </summary>
    private FileBrowserAction m_action;

    /// <summary>
    /// Set on a row's own Image when it is deselected; SELECTED_COLOR below is set when it is
    /// selected.
    /// </summary>
    protected readonly Color NOT_SELECTED_COLOR = new Color(0.31f, 0.31f, 0.31f);
    protected readonly Color SELECTED_COLOR = new Color(0.5f, 0.6f, 1);
    /// <summary>
    /// The highlighted row. A later GetPathContent joins its itemName onto currentPath, so opening
    /// a folder means selecting it and then calling GetPathContent.
    /// </summary>
    private FileSelector m_selectedItem = null;

    private CommonDelegates.StringDelegate onValidateCallback;
    /// <summary>
    /// Longest side, in pixels, that a thumbnail is scaled to.
    /// </summary>
    public const int THUMBNAIL_MAX_DIM = 150;
    /// <summary>
    /// Image files larger than this many bytes (1,000,000) get no thumbnail.
    /// </summary>
    public const int MAX_FILESIZE_FOR_THUMBNAIL = 1000000;

    private string _currentPath;
    /// <summary>
    /// The setter turns backslashes into the platform separator and collapses doubled slashes. A
    /// loop is needed because one Replace on "///" still leaves "//". Example with '/' as the
    /// separator: "/Users//me\docs" becomes "/Users//me/docs", then "/Users/me/docs".
    /// </summary>
    private string currentPath
    {
        get
        {
            return _currentPath;
        }
        set
        {
            _currentPath = value;
            _currentPath = _currentPath.Replace('\\', Path.DirectorySeparatorChar);
            while (_currentPath.Contains(@"//"))
            {
                _currentPath = _currentPath.Replace(@"//",  Path.DirectorySeparatorChar.ToString());
            }
        }
    }
    /// <summary>
    /// When false, the back button is disabled once currentPath equals m_currentTopPath.
    /// </summary>
    private bool m_allowBack = true;
    private bool m_allowCancel = true;
    private string m_currentTopPath = "";
    /// <summary>
    /// Set once validation goes ahead, so Update ignores Enter and Escape while the callback or an
    /// overwrite prompt is pending.
    /// </summary>
    private bool m_willClose = false;
    /// <summary>
    /// Path kept while the overwrite confirmation is open; continueOverwrite reads it.
    /// </summary>
    private string m_itemToOverwrite;
    /// <summary>
    /// True when the manager supplies a fixed name; the input is then locked and every listing
    /// tries to select that name.
    /// </summary>
    private bool m_forceName = false;
    #endregion

    public bool isOpen
    {
        get { return gameObject.activeSelf; }
    }

    #region Monobehaviour Functions

    /// <summary>
    /// Takes the manager in Awake so that Start can read its settings.
    /// </summary>
    void Awake()
    {
        browserManager = GlobalManager.Instance.fileBrowserManager;
    }

    void Start()
    {
        cancelButton.interactable = browserManager.allowCancel;
        m_allowCancel = browserManager.allowCancel;
        m_action = browserManager.action;
        onValidateCallback = browserManager.callback;
        m_fileExtension = browserManager.extension;

        gameObject.SetActive(true);

        if (windowTitle != null)
        {
            windowTitle.text = browserManager.header;
        }

        setButtonLabel(cancelButton, L.str("OptionsMenu_Cancel"));
        setButtonLabel(validateButton, browserManager.validateLabel);

        // Stays disabled until GetPathContent recomputes it for the starting folder.
        validateButton.interactable = false;

        m_allowBack = browserManager.allowBack;
        // Without back navigation, a top path is required to know where the back button stops.
        if (!m_allowBack)
        {
            if (string.IsNullOrEmpty(browserManager.basePath))
            {
                throw new ArgumentException("basePath must not be null or empty when allowBack = false");
            }
            m_currentTopPath = browserManager.basePath;            
        }
        else
        {
            m_currentTopPath = "";
        }

        // currentPath and the forced name must be set before GetPathContent, which lists the
        // folder and then selects the forced name in it.
        currentPath = browserManager.startPath;
        if (!string.IsNullOrEmpty(browserManager.forcedName))
        {
            m_forceName = true;
            m_filename = browserManager.forcedName;
            m_itemNameInput.text = browserManager.forcedName;
            m_itemNameInput.interactable = false;
        }
        else
        {
            m_forceName = false;
            m_filename = "";
            m_itemNameInput.text = "";
            m_itemNameInput.interactable = true;
        }

        GetPathContent();

        m_canvasGroup.blocksRaycasts = true;
        m_canvasGroup.alpha = 1f;
    }

    void Update()
    {
        if (m_willClose)
        {
            return;
        }

        // Enter counts only when the validate button is enabled, so it follows the same rules as
        // clicking the button.
        if ((Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)))
        {
            if (validateButton.interactable)
            {
                TryExecuteCallback();
            }
        }
        // Escape closes the browser only when the manager allows cancelling.
        if (Input.GetKeyUp(KeyCode.Escape) && m_allowCancel)
        {
            CloseBrowser();
        }
    }
    #endregion
    /// <summary>
    /// Validates m_filename in currentPath for the current action; a name that fails a check
    /// returns without closing.
    /// </summary>
    public void TryExecuteCallback()
    {
        string fullPath;
        bool shouldWait = false;

        if(string.IsNullOrEmpty(m_filename))
        {
            return;
        }

        fullPath = Path.Combine(currentPath, m_filename);


        // For file actions, a name that is a directory opens that folder (through the selection
        // GetPathContent consumes) instead of validating.
        if (m_action == FileBrowserAction.SaveFile || m_action == FileBrowserAction.SelectFile)
        {
            if (Directory.Exists(fullPath))
            {
                GetPathContent();
                m_selectedItem = null;
                return;
            }
        }
        if (m_action == FileBrowserAction.SelectFolder)
        {
            if (!Directory.Exists(fullPath))
            {
                return;
            }
        }

        if (m_action == FileBrowserAction.SelectFile)
        {
            if (!File.Exists(fullPath))
            {
                return;
            }
        }

        // SaveFolder onto an existing directory shows a yes/no alert. Yes runs continueOverwrite;
        // no runs cancelOverwrite, which closes the whole browser.
        if (m_action == FileBrowserAction.SaveFolder)
        {
            if (Directory.Exists(fullPath))
            {
                MonoSingleton<AlertManager>.Instance.showAlert(L.str("Msg_ConfirmOverwriteDir"), string.Format(L.str("Msg_CurDirContentWillBeLost"), fullPath), MsBoxType.QUESTION,
                    new SimpleMsBoxEvent(continueOverwrite), new SimpleMsBoxEvent(cancelOverwrite));

                shouldWait = true;
                m_itemToOverwrite = fullPath;
            }
        }

        if (m_action == FileBrowserAction.SaveFile)
        {
            // Example: the name "report" with extension ".xml" becomes "report.xml" before the
            // existence check, so an existing "report.xml" triggers the prompt.
            if(!fullPath.EndsWith(m_fileExtension))
            {
                fullPath += m_fileExtension;
            }

            if (File.Exists(fullPath))
            {
                MonoSingleton<AlertManager>.Instance.showAlert(L.str("Msg_ConfirmOverwriteFile"), string.Format(L.str("Msg_CurFileContentWillBeLost"), fullPath), MsBoxType.QUESTION,
                      new SimpleMsBoxEvent(continueOverwrite), new SimpleMsBoxEvent(cancelOverwrite));

                shouldWait = true;
                m_itemToOverwrite = fullPath;
            }
        }

        // While an overwrite prompt is pending, the callback waits for continueOverwrite instead
        // of starting here.
        if (onValidateCallback != null && !shouldWait)
        {
            StartCoroutine(executeCallback(fullPath));
        }

        // The window is hidden in every case that reaches this line, including while the alert is
        // shown.
        m_canvasGroup.alpha = 0;
        m_willClose = true;
    }

    /// <summary>
    /// Runs the callback with the path stored when the alert opened, then clears it.
    /// </summary>
    public void continueOverwrite()
    {
        StartCoroutine(executeCallback(m_itemToOverwrite));
        m_itemToOverwrite = "";
    }

    public void cancelOverwrite()
    {
        CloseBrowser();
    }

    /// <summary>
    /// Waits one frame, then hands the final path to the callback, closes the browser and clears
    /// m_willClose.
    /// </summary>
    IEnumerator executeCallback(string path)
    {
        yield return 0;

        onValidateCallback(path);
        CloseBrowser();
        m_willClose = false;
    }

    /// <summary>
    /// Closes the browser.
    /// </summary>
    public void CloseBrowser()
    {
        // Besides destroying the rows, this resets back navigation and the top path, stops the
        // window catching clicks and pops the scene.
        ClearFiles();
        m_allowBack = true;
        m_currentTopPath = "";
        m_canvasGroup.blocksRaycasts = false;
        m_canvasGroup.alpha = 0;
        GlobalManager.Instance.sceneLoader.popScene();
    }

    /// <summary>
    /// Clears the file and drive listing.
    /// </summary>
    public void ClearFiles()
    {
        foreach (GameObject go in m_fileGameObjects)
            Destroy(go);

        m_fileGameObjects.Clear();
    }

    /// <summary>
    /// Drops leading path segments, prefixing "... ", until the text's preferred width fits the
    /// label. Example with '/': "/home/user/data" first becomes "... home/user/data", then "...
    /// user/data". It stops when no separator is left. A width of 0 (layout not built yet) falls
    /// back to 400. It also writes the label as a side effect.
    /// </summary>
    public string cutStringStart(string str)
    {
        m_pathText.text = str;
        float panelWidth = m_pathText.rectTransform.rect.width;
        if(panelWidth == 0)
        {
            panelWidth = 400;
        }

        float stringSize = LayoutUtility.GetPreferredWidth(m_pathText.rectTransform);
        while (stringSize > panelWidth)
        {
            int separatorIndex = str.IndexOf(Path.DirectorySeparatorChar);
            if (separatorIndex < 0)
            {
                break;
            }
            str = "... " + str.Substring(separatorIndex + 1);
            m_pathText.text = str;
            stringSize = LayoutUtility.GetPreferredWidth(m_pathText.rectTransform);
        }
        return str;
    }

    /// <summary>
    /// Gets a list of the files and directories in the current path,
    /// displays them with appropriate components
    /// Call this function whenever moving up or down the file tree.
    /// </summary>
    public void GetPathContent()
    {
        // Resets the scroll position and unloads unused assets, so the previous listing's
        // thumbnails can be freed before rows are rebuilt.
        m_contentGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        Resources.UnloadUnusedAssets();
        ClearFiles();

        //DISPLAYING DRIVES
        if (currentPath == "_DisplayDrives_")
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // On Windows, a selected drive becomes the path. For example, "C:\" combined with
                // "C:\" at the next step stays "C:\" because the second part is rooted. Without a
                // selection, the drive list is shown instead.
                validateButton.interactable = false;
                if (m_selectedItem != null)
                {
                    currentPath = m_selectedItem.itemName;
                }
                else
                {
                    m_backButton.interactable = false;
                    DisplayDrives(m_contentGO);
                    return;
                }
            }
            else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                // macOS shows /Volumes in place of a drive list; other platforms return and leave
                // the list empty.
                currentPath = "/Volumes";
            }
            else
                return;
        }
        else
        {
            validateButton.interactable = true;
        }

        try
        {
            // Descends into the selected row by appending its itemName.
            currentPath = m_selectedItem != null ? Path.Combine(currentPath, m_selectedItem.itemName) : currentPath;
        }
        catch (Exception)
        {
            currentPath = null;
        }

        // A missing or unreadable path falls back to the default browser folder.
        if (currentPath == null || !SystemUtil.dirExists(currentPath))
        {
            currentPath = PathGameData.PathToDefaultFileBrowserDir;
        }
        if (currentPath == m_currentTopPath && !m_allowBack)
        {
            m_backButton.interactable = false;
        }
        else
        {
            m_backButton.interactable = true;
        }

        m_pathText.text = cutStringStart(currentPath);
        m_selectedItem = null;

        // Recomputes the validate button from the current name, replacing the value set above.
        setValidateButtonState();

        // GET THE FILES IN THE CURRENT PATH
        string[] files;
        try
        {
            files = Directory.GetFiles(currentPath);
        }
        //If the directory is not accessible, go back to parent
        catch (UnauthorizedAccessException)
        {
            // An unreadable folder moves to its parent, which lists again through GoParentFolder.
            GoParentFolder();
            return;
        }
        catch (IOException)
        {
            GoParentFolder();
            return;
        }

        // Folders are added before files, so they come first in the list.
        DisplayDirectories(Directory.GetDirectories(currentPath), m_contentGO);
        DisplayFiles(files, m_contentGO);

        if (!m_forceName)
        {
            m_itemNameInput.text = "";
        }
        else
        {
            // With a forced name, the row with that name in the new folder is selected if it
            // exists.
            string fullPath = Path.Combine(currentPath, m_filename);

            selectFromPath(fullPath);
        }
    }

    /// <summary>
    /// Shows the drives of the computer.
    /// </summary>
    /// <param name="panel">Panel.</param>
    void DisplayDrives(GameObject panel)
    {
        // Windows only. Each logical drive becomes a folder row whose itemName is the drive root,
        // so selecting it and listing again enters that drive.
        if (Application.platform != RuntimePlatform.WindowsEditor
            && Application.platform != RuntimePlatform.WindowsPlayer)
        {
            return;
        }
        m_pathText.text = "";

        //Get the drives of the computer, using I/O namespace
        string[] drives = Directory.GetLogicalDrives();

        foreach (string drive in drives)
        {
            GameObject item = GameObject.Instantiate(FolderItem);
            FileSelector itemFs = item.GetComponent<FileSelector>();
            m_fileGameObjects.Add(item);

            //Attach properties to item
            itemFs.itemName = drive;
            itemFs.Browser = this;
            itemFs.itemPath = drive;
            item.transform.Find("Name").GetComponent<Text>().text = drive;
            item.transform.SetParent(panel.transform, false);
        }
    }

    void DisplayDirectories(string[] dirs, GameObject panel)
    {
        foreach (string dir in dirs)
        {
            // Entries whose last path segment starts with '.' are hidden.
            if(dir.Split(Path.DirectorySeparatorChar).LastOrDefault()[0] == '.')
            {
                continue;
            }
            GameObject item = GameObject.Instantiate(FolderItem);
            FileSelector itemFs = item.GetComponent<FileSelector>();
            m_fileGameObjects.Add(item);

            //Attach properties to item
            itemFs.itemName = Path.GetFileName(dir);
            itemFs.Browser = this;
            itemFs.itemPath = dir;
            item.transform.Find("Name").GetComponent<Text>().text = Path.GetFileName(dir);
            item.transform.SetParent(panel.transform, false);
        }
    }

    void DisplayFiles(string[] files, GameObject panel)
    {
        foreach (string file in files)
        {
            FileInfo fi = new FileInfo(file);

            // Unity .meta files and dot-prefixed names are not listed.
            if (fi.Extension == ".meta")
                continue;

            if (file.Split(Path.DirectorySeparatorChar).LastOrDefault()[0] == '.')
            {
                continue;
            }

            GameObject item = GameObject.Instantiate(FileItem);
            FileSelector itemFs = item.GetComponent<FileSelector>();
            m_fileGameObjects.Add(item);
            //Attach properties to item
            itemFs.itemName = Path.GetFileName(file);
            itemFs.Browser = this;
            itemFs.itemPath = file;
            item.transform.Find("Name").GetComponent<Text>().text = Path.GetFileName(file);
            item.transform.SetParent(panel.transform, false);

            string format = fi.Extension;
            // Only these case spellings get thumbnails; a name such as ".Png" does not.
            if (format == ".jpg" || format == ".jpeg" || format == ".JPG" || format == ".JPEG" || format == ".png" || format == ".PNG")
            {
                //display a thumbnail
                if (fi.Length <= MAX_FILESIZE_FOR_THUMBNAIL)
                {
                    Texture2D t = LoadThumbnailFromFile(file, THUMBNAIL_MAX_DIM);

                    if (t != null)
                    {
                        // Example: a 150x100 thumbnail gives maxDim 150, so the row is 160 high,
                        // the image is 150x150, and the name's right edge moves in by 180.
                        int width = Math.Min(THUMBNAIL_MAX_DIM, t.width);
                        int height = Math.Min(THUMBNAIL_MAX_DIM, t.height);

                        int maxDim = Math.Max(width, height);

                        LayoutElement le = item.GetComponent<LayoutElement>();
                        if (le != null)
                        {
                            le.preferredHeight = maxDim + 10;
                        }

                        //Resize image size
                        GameObject imageGO = item.transform.Find("Image").gameObject;
                        if (imageGO != null)
                        {
                            imageGO.GetComponent<RectTransform>().sizeDelta = new Vector2(maxDim, maxDim);
                        }

                        //Resize FileName Text
                        GameObject textGO = item.transform.Find("Name").gameObject;
                        if (textGO != null)
                        {
                            RectTransform rt = textGO.GetComponent<RectTransform>();
                            rt.offsetMax = new Vector2(-30 - maxDim, rt.offsetMax.y);
                        }

                        Sprite newSprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0, 0), 100);
                        // GetComponentsInChildren returns the row's own Image first, so index 1 is
                        // the first child Image.
                        item.GetComponentsInChildren<Image>()[1].sprite = newSprite;
                        t = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps m_filename in step with the input. A selected row that no longer matches the text is
    /// deselected, and a matching row is then looked up. If the selected row already matches, it
    /// returns without updating the validate button.
    /// </summary>
    public void onInputFieldChanged(InputField input)
    {
        m_filename = input.text;

        //update selected file if it exists
        if (m_selectedItem != null)
        {
            if (m_selectedItem.itemName != m_filename)
            {
                m_selectedItem.GetComponent<Image>().color = NOT_SELECTED_COLOR;
                m_selectedItem = null;
            }
            else
            {
                //selected file was same, nothing to change
                return;
            }
        }

        string fullPath = Path.Combine(currentPath, m_filename);

        selectFromPath(fullPath);
        setValidateButtonState();
    }

    /// <summary>
    /// Works only when the path exists on disk. The row is matched by m_filename rather than by the
    /// path, so callers build the path from m_filename.
    /// </summary>
    void selectFromPath(string path)
    {
        //if the input's text fits an existing file, find and select it
        if (File.Exists(path) || Directory.Exists(path))
        {
            for (int i = 0; i < m_contentGO.transform.childCount; i++)
            {
                FileSelector fs = m_contentGO.transform.GetChild(i).GetComponent<FileSelector>();
                if (fs != null && fs.itemName == m_filename)
                {
                    trySelectItem(fs);
                    return;
                }
            }
        }
    }


    /// <summary>
    /// click a file or folder.
    /// Depending on the case, this can lead to selecting the file/folder or opening the folder.
    /// </summary>
	public void onItemClicked(FileSelector fs)
    {
        if (fs == null)
        {
            throw new ArgumentNullException();
        }
        
        if (fs == m_selectedItem)
        {
            onDoubleClick();
            return;
        }

        if (!m_forceName)
        { 
            if (itemNameFitsAction(fs.itemName))
            {
                m_itemNameInput.text = fs.itemName;
            }
            else
            {
                trySelectItem(fs);
            }
        }
        else
        {
            trySelectItem(fs);
            setValidateButtonState();
        }
    }

    /// <summary>
    /// For files, equivalent to executing the callback with the file path
    /// For folders, equivalent to opening the folder
    /// </summary>
    void onDoubleClick()
    {
        switch (m_action)
        {
            case FileBrowserAction.SelectFile:
                if (m_selectedItem.isFolder)
                {
                    GetPathContent();
                }
                else
                {
                    TryExecuteCallback();
                }
                break;
            case FileBrowserAction.SaveFile:
            case FileBrowserAction.SelectFolder:
            case FileBrowserAction.SaveFolder:
                if (m_selectedItem.isFolder)
                {
                    GetPathContent();
                }
                break;                
        }
    }


    /// <summary>
    /// Reselecting the current row opens it. Folders can be selected in every action. In SaveFile,
    /// a file is selectable only if it matches the forced name or the extension. In SelectFile, it
    /// must match the extension; an empty extension accepts any file. Folder actions accept folders
    /// only.
    /// </summary>
    void trySelectItem(FileSelector fs)
    {
        if (fs == null)
        {
            throw new ArgumentNullException();
        }
        //cascade selecting item and its selected state
        if (fs == m_selectedItem)
            onDoubleClick();
        else
        {
            bool canSelect = false;

            //check if item would fit action
            switch (m_action)
            {
                case FileBrowserAction.SaveFile:
                    if (fs.isFolder)
                    {
                        canSelect = true;
                    }
                    else
                    {
                        if (m_forceName)
                        {
                            canSelect = (fs.itemName == m_filename);
                        }
                        else
                        {
                            canSelect = (m_fileExtension == "" || fs.itemName.EndsWith(m_fileExtension));
                        }
                    }
                    break;
                case FileBrowserAction.SelectFile:
                    if (fs.isFolder)
                    {
                        canSelect = true;
                    }
                    else
                    {
                        canSelect = (m_fileExtension == "" || fs.itemName.EndsWith(m_fileExtension));
                    }
                    break;
                case FileBrowserAction.SelectFolder:
                case FileBrowserAction.SaveFolder:
                    if (fs.isFolder)
                    {
                        canSelect = true;
                    }
                    break;
            }

            if (canSelect)
            {
                // Recolours the old row and then the new one, so only one row is highlighted at a
                // time.
                if (m_selectedItem != null)
                    m_selectedItem.GetComponent<Image>().color = NOT_SELECTED_COLOR;
                m_selectedItem = fs;
                m_selectedItem.GetComponent<Image>().color = SELECTED_COLOR;
            }
        }
    }

    #region Directories Navigation

    /// <summary>
    /// Moves to the parent folder.
    /// </summary>
    public void GoParentFolder()
    {
        DirectoryInfo dirInfo = Directory.GetParent(currentPath);
        // Clears the selection so that GetPathContent does not descend back into a child.
        m_selectedItem = null;
        if (dirInfo != null)
        {
            currentPath = dirInfo.FullName;
            GetPathContent();
        }
        else
        {
            //Displaying logical drives
            //only available on Windows
            currentPath = "_DisplayDrives_";
            GetPathContent();
        }
    }

    #endregion

    #region TEXTURES

    /// <summary>
    /// Loads a Texture2D from disk and resizes it (keeping its ratio)
    /// </summary>
    Texture2D LoadThumbnailFromFile(string path, int maxDim)
    {
        bool widthIsGreaterThanHeight = false;
        bool imageExceedsMaxDimension = false;

        int width;
        int height;

        Texture2D t = new Texture2D(2, 2);
        if (!LoadTexture(t, path))
        {
            return null;
        }
        if (t == null)
        {
            return null;
        }

        if (t.width > t.height)
        {
            widthIsGreaterThanHeight = true;
        }
        if (widthIsGreaterThanHeight)
        {
            if (t.width > maxDim)
            {
                imageExceedsMaxDimension = true;
            }
        }
        else
        {
            if (t.height > maxDim)
            {
                imageExceedsMaxDimension = true;
            }
        }
        if (imageExceedsMaxDimension)
        {
            float ratio = t.width / (float)t.height;
            if (widthIsGreaterThanHeight)
            {
                width = maxDim;
                height = (int)(maxDim / ratio);
            }
            else
            {
                width = (int)(maxDim * ratio);
                height = maxDim;
            }
            t.Scale(width, height);
        }

        return t;
    }

    /// <summary>
    /// Returns false when the file is missing or LoadImage cannot decode its bytes.
    /// </summary>
    public bool LoadTexture(Texture2D text, string filePath)
    {
        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            return text.LoadImage(fileData);
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Throws on a null button or label. A button without a "Text" child with a Text component is
    /// left unchanged.
    /// </summary>
    private void setButtonLabel(Button button, string label)
    {
        if (button == null || label == null)
        {
            throw new System.ArgumentNullException();
        }

        Transform t = button.transform.Find("Text");
        if (t != null)
        {
            Text T = t.GetComponent<Text>();
            if (T != null)
            {
                T.text = label;
            }
        }
    }

    /// <summary>
    /// Updates validate button state depending on this.m_itemNameInput field's current content
    /// </summary>
    private void setValidateButtonState()
    {
        validateButton.interactable = itemNameFitsAction(m_filename);
    }

    /// <summary>
    /// Check if the action requires a file with name "filename"
    /// </summary>
    private bool itemNameFitsAction(string filename)
    {
        if (string.IsNullOrEmpty(filename))
        {
            return false;
        }

        string fullPath = Path.Combine(currentPath, filename);

        switch (m_action)
        {
            case FileBrowserAction.SaveFolder:
                return (!File.Exists(fullPath));

            case FileBrowserAction.SelectFolder:
                return Directory.Exists(fullPath);

            case FileBrowserAction.SelectFile:
                return File.Exists(fullPath);

            case FileBrowserAction.SaveFile:
                if (Directory.Exists(fullPath))
                {
                    return false;
                }

                if(m_fileExtension == "")
                {
                    return true;
                }

                if(File.Exists(fullPath) && !fullPath.EndsWith(m_fileExtension))
                {
                    return false;
                }

                return true;
        }

        return false;
    }
}
