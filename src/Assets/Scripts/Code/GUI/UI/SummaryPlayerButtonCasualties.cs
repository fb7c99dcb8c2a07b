/*
 * Player button variant that shows death and damage counts as text. It also puts both counts into
 * its tooltip through the localized Summary_NumCasualties format.
 */
using UnityEngine.UI;

public class SummaryPlayerButtonCasualties : SummaryPlayerButton
{
    public Text deathText;
    public Text damageText;
    public TooltipComponent tt;

    public void setCasualties(int deaths, int damaged)
    {
        if (deathText != null)
        {
            deathText.text = deaths.ToString();
        }

        if (damageText != null)
        {
            damageText.text = damaged.ToString();
        }

        if(tt != null)
        {
            tt.SetText(string.Format(L.str("Summary_NumCasualties"), deaths, damaged));
        }
    }
}
