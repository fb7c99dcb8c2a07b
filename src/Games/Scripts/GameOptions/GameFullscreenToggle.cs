using UnityEngine;
using UnityEngine.UI;

public class FullscreenToggle : Toggle
{
    public bool initialValue;

    protected override void Awake()
    {
        base.Awake();

        // Captured so OnCancel can put back the mode in effect before any toggling.
        initialValue = Screen.fullScreen;

        onValueChanged.AddListener(OnValueChanged);
    }

    public void OnShow()
    {
        // A fresh snapshot each time the panel opens, so cancel reverts only this visit's changes.
        initialValue = Screen.fullScreen;
    }

    void OnValueChanged(bool val)
    {
        SetFullscreen(val);
    }

    void SetFullscreen(bool state)
    {
        // Makes no SetResolution call when the mode already matches.
        if (state == Screen.fullScreen) return;

        //Shouldn't need to check resolution, but OSX doesn't provide resolutions. Trying to do so makes it crash.
        Screen.SetResolution(Screen.width, Screen.height, state);
    }

    public void OnCancel()
    {
        SetFullscreen(initialValue);
    }
}
