/*
 * Shows a nation flag on a region, together with markers for strategic value, stacking limit and
 * blocked supply. Awake loads the strategic and supply textures once. UpdateView hides the view
 * unless the anchor is an enabled RegionAnchorNationFlag with a flag path. It then loads the flag,
 * scales it and toggles the strategic and stacking-limit markers from the region. setUnsupplied
 * drives the supply marker separately, and UpdateView never touches it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionAnchorNationFlagView : RegionAnchorView
{
    /// <summary>
    /// Flag image, filled from the anchor's flag path on each UpdateView.
    /// </summary>
    public RawImage nationFlag;
	public RawImage strategicImage;
	public RawImage supplyImage;
	/// <summary>
	/// Optional objects: UpdateView skips either one when it is unassigned.
	/// </summary>
	public GameObject stackingLimitObject;
	public GameObject strategicObject;

	/// <summary>
	/// Runs when the view is instantiated, so GM.currentScenario must already exist. Scenario icon
	/// changes after that are not picked up.
	/// </summary>
	void Awake()
	{
		strategicImage.texture = AM.LoadTexture( GM.currentScenario.pathToScenarioGraphx( GM.currentScenario.iconVP ) );
		supplyImage.texture = AM.LoadTexture( GM.currentScenario.pathToScenarioGraphx( GM.currentScenario.iconSupplySourceBlocked ) );
	}

    #region Methods
    public override void setAnchor(RegionAnchor anchor)
    {
		zone = new Vector2(
			SharedData.regionAnchorNationFlagViewScaleFactor,
			SharedData.regionAnchorNationFlagViewScaleFactor
		);
		anchor.regionPosition = new Vector3( anchor.regionPosition.x, anchor.regionPosition.y, SharedData.regionAnchorNationFlagViewDepthLevel );

        base.setAnchor(anchor);
    }
    #endregion


    public override Vector3 regionPosition {
        get { return pAnchor.regionPosition + new Vector3( 0.0f, 0.0f, 0.0f ); }
		set {
			// Check if correct depth; update if necessary
			if( value.z != SharedData.regionAnchorNationFlagViewDepthLevel )
				value.Set( value.x, value.y, SharedData.regionAnchorNationFlagViewDepthLevel );

			base.regionPosition = value;
		}
    }

	public override Vector3 mapPosition {
		get { return pAnchor.mapPosition; }
		set {
			// Check if correct depth; update if necessary
			if( value.z != SharedData.regionAnchorNationFlagViewDepthLevel )
				value.Set( value.x, value.y, SharedData.regionAnchorNationFlagViewDepthLevel );

			base.mapPosition = value;
		}
	}
	
	public override void UpdateView()
    {
		base.UpdateView();

        // The type check also makes the as-cast below non-null.
        if( pAnchor == null || ! pAnchor.enabled ||
            !(pAnchor is RegionAnchorNationFlag) )
        {
			this.visible = false;
			return;
		}

        var anchor = pAnchor as RegionAnchorNationFlag;
		string path = anchor.flag;

        // An empty flag path hides the view and skips loading.
        this.visible = (!string.IsNullOrEmpty(path));
        if (!this.visible) return;

        // Flags resolve through pathToNationsGraphx, not pathToScenarioGraphx like the other
        // anchor icons.
        path = GM.currentScenario.pathToNationsGraphx(path);
        this.nationFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);

		if (MonoSingleton<AssetManager>.Instance.hadError)
			this.visible = false;

        // Sizes the image to the flag's pixel size; zone scaling is applied on top.
        if ( this.nationFlag.texture != null ) this.nationFlag.SetNativeSize();

		this.transform.localScale = new Vector3(this.zone.x, this.zone.y, this.transform.localScale.z);

		// Update flags
		if ( this.strategicObject != null ) this.strategicObject.SetActive( region.isStrategic );
		// The stacking-limit marker reflects the current side's limit in this region's own domain.
		// Both markers read the region property of RegionAnchorView.
		if ( this.stackingLimitObject != null ) this.stackingLimitObject.SetActive( this.region.stackingLimitReachedFor( GM.currentSide, this.region.domain ) );
    }

	/// <summary>
	/// Shows or hides the blocked-supply marker. UpdateView never resets it, so its state lasts
	/// until this is called again.
	/// </summary>
	public void setUnsupplied( bool state )
	{
		this.supplyImage.gameObject.SetActive(state);
	}
}
