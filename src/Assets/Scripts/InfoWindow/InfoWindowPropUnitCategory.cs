/*
 * Labels a unit's category. Combat units also show their role as the enum name, or empty text when
 * the role is Unknown. Leaders and support units hide the value text, and any other category hides
 * the whole row.
 */
using UnityEngine.UI;


public class InfoWindowPropUnitCategory : InfoWindowProp
{


    public Text value;


    public void set(Unit unit)
    {
        show(unit != null);
        // Reading activeSelf right after show makes a null unit return before it is dereferenced.
        if (!gameObject.activeSelf) { return; }

        if (unit.Category == UnitCategoryType.Combat)
        {
            if (propName != null) { propName.text = L.str("Unit_Prop_Combat"); }
            if (value != null)
            {
                value.gameObject.SetActive(true);
                if (unit.Role != UnitRoleType.Unknown)
                {
                    // The enum member's name is shown as is, without localization.
                    value.text = unit.Role.ToString();
                }
                else
                {
                    value.text = string.Empty;
                }
            }
        }
        else if (unit.Category == UnitCategoryType.Leader)
        {
            if (propName != null) { propName.text = L.str("Unit_Prop_Leader"); }
            if (value != null) { value.gameObject.SetActive(false); }
        }
        else if (unit.Category == UnitCategoryType.Support)
        {
            if (propName != null) { propName.text = L.str("Unit_Prop_Support"); }
            if (value != null) { value.gameObject.SetActive(false); }
        }
        else
        {
            show(false);
        }
    }
}
