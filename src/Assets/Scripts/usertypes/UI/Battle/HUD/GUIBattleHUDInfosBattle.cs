/*
 * Fills the top battle info panel. It sets the phase title, writes both side names localized and
 * tinted in each side's colour, and passes the status title and description on to the phase status
 * widget.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleHUDInfosBattle : MonoBehaviour
{
    public Text titleBattlePhase = null;
    public Text sideAtkName = null;
    public Text sideDefName = null;

    public GUIBattlePhaseStatus status = null;

    public void setTitle(string title)
    {
        if (titleBattlePhase != null)
        {
            titleBattlePhase.text = title;
        }
    }
    public void setSides(NationSide sideAtk, NationSide sideDef)
    {
        if (sideAtk != null && sideAtkName != null)
        {
            sideAtkName.text = string.Format("{0}", L.str(sideAtk.DisplayName).toColor(sideAtk.sideColor));
        }
        if (sideDef != null && sideDefName != null)
        {
            // The defender name gets a VS prefix so the two names read as attacker versus
            // defender.
            sideDefName.text = string.Format("VS {0}", L.str(sideDef.DisplayName).toColor(sideDef.sideColor));
        }
    }
    public void setStatusTitle(string title)
    {
        if (status != null)
        {
            status.setPhaseTitle(title);
        }
    }
    public void setStatusDesc(string desc)
    {
        if (status != null)
        {
            status.setPhaseDesc(desc);
        }
    }
}
