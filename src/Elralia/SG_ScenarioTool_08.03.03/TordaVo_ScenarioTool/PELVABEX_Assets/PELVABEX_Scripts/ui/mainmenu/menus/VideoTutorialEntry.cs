/*
 * A row in the tutorial video list: it shows a name and description, holds the video path and
 * passes clicks to the callback set by init. initNoContent turns it into a non-interactive message
 * row. path is null until init runs, so such a row reports no path.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoTutorialEntry : MonoBehaviour {
    public Text entryName;
    public Text entryDescription;
    public Toggle toggle;

    public string path {
        get;
        protected set;
    }

    void Awake() {
        path = null;
    }

    private VideoTutorialEntryCallback OnClickCallback;

    public void init(string path, string name, string desc, ToggleGroup toggleGroup, VideoTutorialEntryCallback onClickCallback) {
        this.path = path;
        OnClickCallback = onClickCallback;

		if (toggle != null) {
			toggle.interactable = true;
			toggle.group = toggleGroup;
		}

        updateTexts(name, desc);
    }
    public void updateTexts(string name, string desc) {
        if (entryName != null) entryName.text = name;

        if (entryDescription != null) entryDescription.text = desc;
    }
    public void initNoContent() {
        if (entryName != null) entryName.text = string.Empty;

        if (entryDescription != null) entryDescription.text = L.str("MainMenu_NoVideoTutorialAvailable");

        if (toggle != null) toggle.interactable = false;
    }
	public void onClick() {
        if (OnClickCallback != null) OnClickCallback(this);
    }
}
