/*
 * Shows the flag of the nation whose main port is the given structure. The label is localized at
 * Start and the row starts hidden. set scans nations side by side and takes the first one whose
 * mainPort is this structure. The row stays hidden for non-ports, for unclaimed ports, or when no
 * icon is assigned.
 */
using UnityEngine.UI;


public class InfoWindowPropMainPort : InfoWindowProp
{


    public Image icon;


    void Start()
    {
        if (propName != null)
        {
            propName.text = L.str("Structure_Prop_Main_Port");
        }
        show(false);
    }


    public void set(Structure s)
    {
        if (s == null || !s.IsPort)
        {
            show(false);
            return;
        }

        if (icon != null)
        {
            // Null sides and null nations are skipped, so the scan goes on past gaps in either
            // list.
            int ncount = GM.nationSides.count;
            for (int n = 0; n < ncount; n++)
            {
                NationSide nc = GM.nationSides[n];
                if (nc == null) { continue; }

                int nrcount = nc.nations.Count;
                for (int i = 0; i < nrcount; i++)
                {
                    Nation nation = nc.nations[i];
                    if (nation != null && nation.mainPort == s)
                    {
                        string pName = GM.currentScenario.pathToNationsGraphx(nation.flagTexture);
                        UnityEngine.Sprite iSplite = AM.loadSprite(pName);
                        // A failed sprite load leaves the previous sprite in place while the row
                        // is still shown.
                        if (iSplite != null)
                        {
                            icon.sprite = iSplite;
                        }
                        show(true);
                        return;
                    }
                }
            }
        }
        show(false);
    }
}
