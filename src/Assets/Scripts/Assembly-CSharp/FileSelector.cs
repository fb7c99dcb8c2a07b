/*
 * A file or folder row in the browser list; Select passes this row to its browser's onItemClicked.
 */
using UnityEngine;

public class FileSelector : MonoBehaviour
{
    public bool isFolder;

    public string itemName;

    public string itemPath;
    
    public GUIFileBrowser Browser;

    public void Select()
    {
        Browser.onItemClicked(this);
    }
}
