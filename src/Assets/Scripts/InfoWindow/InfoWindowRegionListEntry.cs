/*
 * Tints a region entry's background with its side's color at 0.25 alpha, or black for regions with
 * no side. It shows vpIcon only for strategic regions.
 */
using UnityEngine;
using UnityEngine.UI;


public class InfoWindowRegionListEntry : InfoWindowListEntry
{
    public override void Init(CoreModel m, InfoWindowList list)
    {
        // The base Init runs first, before the entry's own styling.
        base.Init(m, list);
        
        Region region = m as Region;
        if (region != null)
        {
            if (region.nationSide == null)
            {
                background.color = Colors.toAlphaColor(Color.black, 0.25f);
            }
            else
            {
                background.color = Colors.toAlphaColor(region.nationSide.sideColor, 0.25f);
            }
            vpIcon.gameObject.SetActive(region.isStrategic);
        }
    }
}
