/*
 * Shows a supply-source marker on the map. setAnchor pins the anchor to a fixed depth before
 * passing it to the base class, and the position setters keep that depth on every later move.
 * UpdateView loads the scenario's supply icon and sizes the object to the zone.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionAnchorSupplySourceView : RegionAnchorView
{
    public RawImage supplyImage;

    public override void setAnchor(RegionAnchor anchor)
    {
        // Both axes take the scale factor directly, and UpdateView copies this zone into
        // localScale, so this value sets the marker's on-screen size.
        zone = new Vector2(SharedData.regionAnchorSupplySourceViewScaleFactor,
                            SharedData.regionAnchorSupplySourceViewScaleFactor);
        anchor.regionPosition = new Vector3(anchor.regionPosition.x,
                                            anchor.regionPosition.y,
                                            SharedData.regionAnchorSupplySourceViewDepthLevel);
        base.setAnchor(anchor);
    }

    public override Vector3 regionPosition
    {
        get { return pAnchor.regionPosition; }
        set
        {
            // Any incoming z is replaced, e.g. (3, 4, 0) becomes (3, 4, depth level), so moves
            // cannot take the marker off its layer.
            if(value.z != SharedData.regionAnchorSupplySourceViewDepthLevel)
            {
                value.Set(value.x, value.y, SharedData.regionAnchorSupplySourceViewDepthLevel);
            }
            base.regionPosition = value;
        }
    }

    public override Vector3 mapPosition
    {
        get { return pAnchor.mapPosition; }
        set
        {
            if(value.z != SharedData.regionAnchorSupplySourceViewDepthLevel)
            {
                value.Set(value.x, value.y, SharedData.regionAnchorSupplySourceViewDepthLevel);
            }
            base.mapPosition = value;
        }
    }

    /******************/
    /* RegionAnchorView */
    public override void UpdateView()
    {
        base.UpdateView();
        if(pAnchor == null || pAnchor.enabled == false) { return; }

        if(supplyImage == null) { return; }

        supplyImage.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconSupplySource),
                                                                      false, true, false, true);
        // A failed load deactivates the whole marker rather than leaving it without an icon.
        base.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);

        // Scale this object to the zone size
        transform.localScale = new Vector3(zone.x, zone.y, transform.localScale.z);
    }

    /* RegionAnchorView  END */
    /*************************/
}
