/*
 * Base for phase summary panels: init stores the PhaseSummary and runs the subclass's initImpl
 * once, show and hide toggle the panel, and valueVariationString formats a value with a coloured
 * change.
 */
using UnityEngine;

public abstract class GUISummaryComponent : MonoBehaviour
{
    public readonly Color increaseColor = Color.green;
    public readonly Color decreaseColor = Color.red;

    protected PhaseSummary pPhase;
    protected bool pInitialized;

    protected abstract void initImpl();

    public void init(PhaseSummary phase)
    {
        if (pInitialized)
            return;

        pPhase = phase;
        initImpl();
        // Set after initImpl, so any later init call, even with another phase, is ignored.
        pInitialized = true;
    }

    public void show()
    {
        this.gameObject.SetActive(true);
    }

    public void hide()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Examples with value 10: variation 3 gives "10 (+3)" in green, -2 gives "10 (-2)" in red, 0
    /// gives "10 (=)", and int.MinValue or int.MaxValue give "10 " with no bracket.
    /// </summary>
    protected string valueVariationString(int value, int variation)
    {
        string variationOutput;
        if (variation == 0)
        {
            variationOutput = string.Format("(=)");
        }
        else if (variation == int.MinValue || variation == int.MaxValue)
        {
            variationOutput = string.Empty;
        }
        else if (variation > 0)
        {
            variationOutput = TextUtil.toColor(string.Format("(+{0})", variation), increaseColor);
        }
        else
        {
            variationOutput = TextUtil.toColor(string.Format("({0})", variation), decreaseColor);
        }

        return string.Format("{0} {1}", value, variationOutput);
    }
}
