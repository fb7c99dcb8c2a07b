/*
 * Runs one side's player panel. It forwards panic and death counts, and their highlights, to its
 * panic and death widgets. It also shows the morale number and a flag loaded from the scenario
 * graphics, and exposes the battle role set in the inspector as read-only.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleHUDPlayer : MonoBehaviour
{
    [SerializeField]
    GUIBattleHUDPanic panic = null;
    [SerializeField]
    GUIBattleHUDDeath death = null;
    [SerializeField]
    Text moraleLevel = null;
    [SerializeField]
    RawImage flag = null;
    [SerializeField]
    RawImage moraleIcon = null;

    [SerializeField]
    BattleRole role;

    private void Awake()
    {
        // The morale icon takes the shared morale colour once, when the object wakes.
        moraleIcon.color = SharedData.moraleColor;
    }

    public void setFlag(string path)
    {
        if (flag != null)
        {
            flag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(path), false, true, false, true, true);
            // The flag image is disabled when the load failed, so the slot stays empty instead of
            // showing a missing texture.
            flag.enabled = !MonoSingleton<AssetManager>.Instance.hadError;
        }
    }
    public void setPanic(int count, bool withAnim = true, bool onlyIfChanged = false)
    {
        if (panic != null)
        {
            panic.set(count, withAnim);
        }
    }
    public void setDeath(int count, bool withAnim = true, bool onlyIfChanged = false)
    {
        if (death != null)
        {
            death.set(count, withAnim);
        }
    }

    public void highlightPanic(bool panic)
    {
        if (this.panic != null)
        {
            this.panic.higlight(panic);
        }
    }
    public void highlightDeath(bool death)
    {
        if (this.death != null)
        {
            this.death.higlight(death);
        }
    }

    /// <summary>
    /// Writes the number as it is, with no colour change for negative values.
    /// </summary>
    public void setMorale(int moral)
    {
        if (moraleLevel != null)
        {
            moraleLevel.text = moral.ToString();
        }
    }

    public BattleRole Role
    {
        get { return role; }
    }
}
