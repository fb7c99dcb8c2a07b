/*
 * Shows a leader unit's hierarchy value as text and hides the window for units that are not
 * leaders.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowUnitLdrHierarchy : MonoBehaviour
{
    public Text text;

    public void setUnit(Unit unit)
    {
        // A null unit returns here and leaves the window's visibility as it was.
        if (unit == null) { return; }

        if (!unit.IsLeader)
        {
            show(false);
            return;
        }

        if (text != null)
        {
            text.text = unit.LeaderHierarchy.ToString();
            show(true);
        }
    }

    public void show(bool state) { gameObject.SetActive(state); }
}
