/*
 * Shows the flag of the nation whose capital is the given region. The label is localized at Start
 * and the row starts hidden. set scans each side's nations in order and uses the first match. The
 * row stays hidden for a null region, a region that is no nation's capital, or a missing icon.
 */
using UnityEngine.UI;


public class InfoWindowPropRegionCapital : InfoWindowProp
{


    public Image icon;


    void Start()
    {
        if (propName != null)
        {
            propName.text = L.str("Region_Prop_Capital");
        }
        show(false);
    }


    public void set(Region r)
    {
        if (r == null)
        {
            show(false);
            return;
        }

        if (icon != null)
        {
            int ncount = GM.nationSides.count;
            for (int n = 0; n < ncount; n++)
            {
                // Null sides and null nations are skipped so the scan continues.
                NationSide nc = GM.nationSides[n];
                if (nc == null) { continue; }
                
                int rcount = nc.nations.Count;
                for (int i = 0; i < rcount; i++)
                {
                    Nation nation = nc.nations[i];
                    if (nation != null && nation.capital == r)
                    {
                        string pName = GM.currentScenario.pathToNationsGraphx(nation.flagTexture);
                        UnityEngine.Sprite iSplite = AM.loadSprite(pName);
                        // On a failed sprite load, the old sprite remains while the row is still
                        // shown.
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
