/*
 * Lets the player step through the display's supported resolutions, preview one, apply it, and
 * then confirm or revert it through a dialog. reset snapshots the current screen size and
 * Screen.resolutions and finds that size in the snapshot. The next and previous handlers move a
 * candidate index with wraparound, and applyChange switches the screen at once before asking for
 * confirmation. resolutionIndex is the candidate, and currentResolutionIndex is the last confirmed
 * entry, or -1 when the starting size isn't in the list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameResolution : MonoBehaviour
{
    [SerializeField] Text resolutionText;
    [SerializeField] GameObject applyButton;

    /// <summary>
    /// Built from the screen size only, so its refresh rate is left at the default.
    /// </summary>
    Resolution initialResolution;
    Resolution[] supportedResolutions;

    int resolutionIndex;
    int currentResolutionIndex;

    // Use this for initialization
    void Awake()
    {
        
    }

    void OnEnable()
    {
        reset();
    }

    public void OnShow()
    {
        reset();
    }

    void reset()
    {
        initialResolution = new Resolution() { width = Screen.width, height = Screen.height};
        displayResolution(initialResolution);
        supportedResolutions = Screen.resolutions;
        // FindIndex matches on width and height and returns the first hit, so when one size is
        // listed at several refresh rates the earliest entry is taken; it returns -1 when none
        // match.
        currentResolutionIndex = Array.FindIndex(supportedResolutions, r => r.width == initialResolution.width && r.height == initialResolution.height);
        resolutionIndex = currentResolutionIndex;
    }

    public void onNextResolution()
    {
        resolutionIndex += 1;

        // This wraps around, so with 5 entries, index 4 moves to 0.
        if(resolutionIndex >= supportedResolutions.Length)
        {
            resolutionIndex = 0;
        }

        onResolutionSettingChanged();
    }

    public void onPreviousResolution()
    {
        resolutionIndex -= 1;

        // Starting from -1 (size not found), -2 wraps to Length - 1, the last entry.
        if(resolutionIndex < 0)
        {
            resolutionIndex = supportedResolutions.Length - 1;
        }

        onResolutionSettingChanged();
    }

    void onResolutionSettingChanged()
    {
        // If the platform's list differs from the snapshot, the index could point to a different
        // mode, so the step is dropped and the state is rebuilt.
        if (screenResolutionsChanged())
        {
            reset();
            return;
        }

        var test = getResolution(resolutionIndex);
        displayResolution(test);
        // The apply button shows only while the candidate differs from the confirmed entry.
        applyButton.SetActive(!(resolutionIndex == currentResolutionIndex));
    }

    public void displayResolution(Resolution res)
    {
        if (resolutionText != null)
        {
            // Produces text such as "1920x1080 (60 Hz)".
            resolutionText.text = $"{res.width}x{res.height} ({res.refreshRateRatio.value} Hz)";
        }
    }

    public void applyChange()
    {
        // The mode is switched before the dialog opens, so the player sees it while choosing to
        // keep or revert it.
        setResolution(getResolution(resolutionIndex));
        MonoSingleton<AlertManager>.Instance.showAlert(L.str("OptionsMenu_KeepResolutionDialog"), string.Empty, MsBoxType.QUESTION,
            new SimpleMsBoxEvent(onNewResolutionConfirmed),
            new SimpleMsBoxEvent(onNewResolutionCancelled),
            null);
    }

    void setResolution(Resolution resolution)
    {
        // Keeps the current fullscreen mode and passes the entry's refresh rate along with its
        // size.
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode, resolution.refreshRateRatio);
    }

    Resolution getResolution(int index)
    {
        if (ListUtil.isNotEmpty(supportedResolutions) == false)
        {
            return default(Resolution);
        }
        // An out-of-range index, such as -1 for an unknown size, falls back to the last entry.
        if(index < 0 || index >= supportedResolutions.Length)
        {
            return supportedResolutions[supportedResolutions.Length - 1];
        }

        return supportedResolutions[index];
        
    }

    bool isSupported(Resolution res)
    {
        // This refreshes the snapshot as a side effect and compares only width and height.
        supportedResolutions = Screen.resolutions;
        return Array.Exists(supportedResolutions, r => r.width == res.width && r.height == res.height);
    }

    void onNewResolutionConfirmed()
    {
        currentResolutionIndex = resolutionIndex;
        applyButton.SetActive(false);
    }

    void onNewResolutionCancelled()
    {
        // When the starting size was never in the list, the screen reverts to the captured width
        // and height instead of a list entry.
        var res = currentResolutionIndex < 0 ? initialResolution : getResolution(currentResolutionIndex);
        displayResolution(res);
        setResolution(res);
        resolutionIndex = currentResolutionIndex;
    }

    public void OnCancel()
    {
        // The initial size is restored only if the platform still lists it.
        if (isSupported(initialResolution))
        {
            setResolution(initialResolution);
        }
    }

    bool screenResolutionsChanged()
    {
        var screenResoulutions = Screen.resolutions;
        if (screenResoulutions.Length != supportedResolutions.Length)
        {
            return true;
        }

        for (int i = 0; i < supportedResolutions.Length; i++)
        {
            if (!equalResolutions(screenResoulutions[i], supportedResolutions[i]))
            {
                return true;
            }

        }

        return false;
    }

    bool equalResolutions(Resolution r1, Resolution r2)
    {
        return (r1.height == r2.height &&
                r1.width == r2.width &&
                Math.Abs(r1.refreshRateRatio.value - r2.refreshRateRatio.value) < 1);
    }
}
