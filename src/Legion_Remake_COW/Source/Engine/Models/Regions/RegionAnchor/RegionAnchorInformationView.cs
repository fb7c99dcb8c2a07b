/*
 * Shows an information icon with a tooltip on a region. setAnchor sets the view's size and moves
 * the anchor to the information depth. UpdateView hides the view unless the anchor is an enabled
 * RegionAnchorInformation with an icon path. It then loads that icon, sizes it to the texture,
 * scales it by zone and sets the tooltip from the anchor's alias.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionAnchorInformationView : RegionAnchorView
{
	/// <summary>
	/// Both references are serialized private fields, so they must be assigned on the prefab.
	/// </summary>
	[ SerializeField ] private RawImage icon;
	[ SerializeField ] private TooltipComponent tooltip;

    #region Methods
    public override void setAnchor(RegionAnchor anchor)
    {
		zone = new Vector2(
			SharedData.regionAnchorInformationViewScaleFactor,
			SharedData.regionAnchorInformationViewScaleFactor
		);
		// Keeps the anchor's x and y and writes only the information-view depth into the model.
		anchor.regionPosition = new Vector3( anchor.regionPosition.x, anchor.regionPosition.y, SharedData.regionAnchorInformationViewDepthLevel );

        base.setAnchor(anchor);

    }
    #endregion


    public override Vector3 regionPosition {
        get { return pAnchor.regionPosition + new Vector3( 0.0f, 0.0f, 0.0f ); }
		set {
			// Check if correct depth; update if necessary
			if( value.z != SharedData.regionAnchorInformationViewDepthLevel )
				value.Set( value.x, value.y, SharedData.regionAnchorInformationViewDepthLevel );

			// value is a copy, so Set rewrites the z that reaches the base setter.
			base.regionPosition = value;
		}
    }

	public override Vector3 mapPosition {
		get { return pAnchor.mapPosition; }
		set {
			// Check if correct depth; update if necessary
			if( value.z != SharedData.regionAnchorInformationViewDepthLevel )
				value.Set( value.x, value.y, SharedData.regionAnchorInformationViewDepthLevel );

			base.mapPosition = value;
		}
	}
	
    public override void UpdateView()
    {
        base.UpdateView();

        // The type check also makes the as-cast below non-null.
        if (pAnchor == null ||
            !pAnchor.enabled ||
            !(pAnchor is RegionAnchorInformation))
        {
            this.visible = false;
            return;
        }

        var anchor = pAnchor as RegionAnchorInformation;

        // An empty iconPath hides the view and skips loading.
        this.visible = !string.IsNullOrEmpty(anchor.iconPath);
        if (!this.visible) return;

        var path = GM.currentScenario.pathToScenarioGraphx(anchor.iconPath);
        this.icon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
        
        // A load error hides the view, but the texture, scale and tooltip below are still applied.
        if (MonoSingleton<AssetManager>.Instance.hadError)
            this.visible = false;
        
        // SetNativeSize sizes the RawImage to the texture's pixel size before zone scaling, so
        // differently sized icons keep their own proportions.
        if( this.icon.texture != null ) this.icon.SetNativeSize();

		this.transform.localScale = new Vector3(this.zone.x, this.zone.y, this.transform.localScale.z);

        // The tooltip gets the anchor's tooltipAlias as it stands.
        this.tooltip.SetText(anchor.tooltipAlias);
    }
}
