/*
 * Casualties panel for one player: a caption text and a unit container view, shown or hidden by
 * switching its GameObject on or off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SummaryPlayerCasualties : MonoBehaviour
{
    public UnitStackContainerView container;
    public Text text;

    public void setText(string text)
    {
        // A null string leaves the caption unchanged.
        if (text == null || this.text == null)
            return;

        this.text.text = text;
    }

    public void setUnits(Dictionary<Unit, string> units)
    {
        // A null dictionary or a missing container adds no units.
        if (units == null || container == null)
            return;

        container.addUnits(units, false, true);
    }

    public void show()
    {
        gameObject.SetActive(true);
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }
}
