/*
 * A generic label-and-value row. set localizes both strings and shows the row only when neither is
 * empty. The write-only centered property toggles the optional centerObj.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


public class InfoWindowPropSimple : InfoWindowProp
{


    public Text value;
    public GameObject centerObj;


    public void set(string name, object value)
    {
        // Null name or null value throws rather than hiding the row.
        if (value == null || name == null) { throw new ArgumentNullException(); }

        if (propName != null) { propName.text = L.str(name); }
        if (this.value != null) { this.value.text = L.str(value.ToString()); }
        // Visibility is judged on the raw inputs, not the localized text; a value of 0 gives "0"
        // and so stays visible.
        gameObject.SetActive(!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value.ToString()));
    }

    public bool centered
    {
        set
        {
            if (centerObj != null)
            {
                centerObj.SetActive(value);
            }
        }
    }
}
