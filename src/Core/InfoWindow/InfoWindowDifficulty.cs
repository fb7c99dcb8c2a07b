using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Not used in the current game version.
/// Describe Combat strategy bonus(CSB) - The attack/defense multiplier of the terrain and Stacking Limit(SL) - the units allowed to be stacked in a hex.
/// </summary>
public class InfoWindowDifficulty : MonoBehaviour {
    public Image stackingValueIcon;
    public Text value;

    /// <summary>
    /// stackingValueIcon must be assigned before Awake runs.
    /// </summary>
    protected void Awake() {
        stackingValueIcon.sprite = UIM.theme.stackingValueIcon;
    }

    /// <summary>
    /// Always hides the widget, whatever region is passed, including null.
    /// </summary>
    public void set(Region region) {
        show(false);
    }

    public void show(bool state){
        gameObject.SetActive(state);
    }
}
