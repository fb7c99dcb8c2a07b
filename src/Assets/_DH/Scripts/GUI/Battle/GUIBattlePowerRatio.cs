/*
 * Draws the attacker/defender power split as two gradient bars that share space by flexible width,
 * with percentage labels. init colours the bars so they meet at the midpoint colour of the two
 * sides; updatePowerRatio resizes them and writes the percentages.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattlePowerRatio : MonoBehaviour
{
    //Exposed elements.
    public MeshGradient atkPowerGradient;
    public MeshGradient defPowerGradient;
    public LayoutElement atkPowerGradientLE;
    public LayoutElement defPowerGradientLE;
    public Text atkPowerText;
    public Text defPowerText;

    //Initialize our power ratio gui.
    public void init(NationSide atkSide, NationSide defSide)
    {
        if (atkSide == null || defSide == null) return;

        // Lerp at 0.5 averages the two side colours, so the bars join without a colour jump.
        Color mixedColor = Color.Lerp(atkSide.sideColor, defSide.sideColor, 0.5f);
        atkPowerGradient.startColor = atkSide.sideColor;
        atkPowerGradient.endColor = mixedColor;
        defPowerGradient.startColor = mixedColor;
        defPowerGradient.endColor = defSide.sideColor;
    }

    //Update the power ratio gui.
    public void updatePowerRatio(float atkPower, float defPower)
    {
        // Flexible widths split space in proportion, e.g. 30 and 10 give the attack bar three
        // quarters.
        atkPowerGradientLE.flexibleWidth = atkPower;
        defPowerGradientLE.flexibleWidth = defPower;

        // The cast truncates and the defender takes the remainder, so the labels sum to 100: 2
        // against 1 gives 66% and 34%.
        int atkPowerPerc = (int)((atkPower / (atkPower + defPower)) * 100f);
        int defPowerPerc = 100 - atkPowerPerc;
        atkPowerText.text = string.Format("{0}%", atkPowerPerc);
        defPowerText.text = string.Format("{0}%", defPowerPerc);
    }
}
