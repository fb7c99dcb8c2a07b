/*
 * Shows a unit's morale, hiding the row for null units and support units. The label is set at
 * Start.
 */
using UnityEngine.UI;


public class InfoWindowPropUnitMoral : InfoWindowProp
{


    public Image img;
    public Text value;


    protected void Start()
    {
        if (propName != null) { propName.text = L.str("Unit_Prop_Morale_Lvl"); }
    }

    public void set(Unit unit)
    {
        show(unit != null && !unit.IsCategory(UnitCategoryType.Support));
        // The activeSelf check makes a null unit return before Morale() is called.
        if (!gameObject.activeSelf) { return; }

        if (value != null)
        {
            value.text = unit.Morale().ToString();
        }
    }
}
