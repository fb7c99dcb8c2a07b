/*
 * Battle view of a support unit: setBonus writes a signed bonus text, and setColor tints the
 * counter background through counterView.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>Displays support unit informations.</summary>
public class VirtualSupportUnitView : BattleUnitView
{
    public Text bonusText;

    public void setBonus(int bonus)
    {
        if (bonusText != null)
        {
            bonusText.text = TextUtil.intToDeltaString(bonus, false);
        }
    }

    public void setColor(Color c)
    {
        if (counterView != null) counterView.setBackgroundColor(c);
    }
}
