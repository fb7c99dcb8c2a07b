/*
 * Shows a siege icon on a region. setAnchor sizes and layers the view, but leaves both the anchor
 * and the GameObject switched off, so the icon appears only after something else enables the
 * anchor. UpdateView then loads the siege texture and scales it to zone.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionAnchorSiegeView : RegionAnchorView
{
    public RawImage siegeIcon;

    #region Methods
    public override void setAnchor(RegionAnchor anchor)
    {
		zone = new Vector2(
			SharedData.regionAnchorSiegeViewScaleFactor,
			SharedData.regionAnchorSiegeViewScaleFactor
		);
		// Keeps the anchor's x and y and writes only the siege depth into the model.
		anchor.regionPosition = new Vector3( anchor.regionPosition.x, anchor.regionPosition.y, SharedData.regionAnchorSiegeViewDepthLevel );

		base.setAnchor(anchor);

		// Disable the sprite from this class.  Should be controlled from ScenarioController's
        // getRegionIcons method
		this.pAnchor.enabled = false;
		// Both the anchor and the GameObject start off, so a later UpdateView alone keeps the view
		// hidden.
		this.gameObject.SetActive( false );
    }
    #endregion

    public override void UpdateView()
    {
		base.UpdateView();

		// A missing or disabled anchor hides the view.
		if( this.pAnchor == null || !this.pAnchor.enabled )
		{
			this.visible = false;
			return;
		}

        this.visible = true;

        // The texture is reloaded on each update. Unlike the sibling views, visibility here does
        // not depend on AssetManager's error flag.
        this.siegeIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconSiege));
        
		this.transform.localScale = new Vector3(this.zone.x, this.zone.y, this.transform.localScale.z);

    }
}
