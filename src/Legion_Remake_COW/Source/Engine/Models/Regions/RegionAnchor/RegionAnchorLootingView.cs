/// <summary>
/// Shows a looting marker on a region. setAnchor fixes the view's size factor and moves the anchor
/// to the looting depth. Each UpdateView of an enabled anchor passes the scenario's looting icon
/// path and that size to the updateAnchor inherited from RegionAnchorView.
/// </summary>
public class RegionAnchorLootingView : RegionAnchorView
{
    #region Methods

    public override void setAnchor(RegionAnchor anchor)
    {
		// zone must be set before base.setAnchor, and UpdateView reuses it as the size argument.
		zone = new UnityEngine.Vector2(
			SharedData.regionAnchorLootingViewScaleFactor,
			SharedData.regionAnchorLootingViewScaleFactor
		);
		anchor.regionPosition = new UnityEngine.Vector3( anchor.regionPosition.x, anchor.regionPosition.y, SharedData.regionAnchorLootingViewDepthLevel );

        base.setAnchor(anchor);
    }
    #endregion


    public override UnityEngine.Vector3 regionPosition {
        get { return pAnchor.regionPosition + new UnityEngine.Vector3( 0.0f, 0.0f, 0.0f ); }
		set {
			// Check if correct depth; update if necessary
			if( value.z != SharedData.regionAnchorLootingViewDepthLevel )
				value.Set( value.x, value.y, SharedData.regionAnchorLootingViewDepthLevel );

			// value is a copy, so Set rewrites the z that reaches the base setter.
			base.regionPosition = value;
		}
    }

	public override UnityEngine.Vector3 mapPosition {
		get { return pAnchor.mapPosition; }
		set {
			// Check if correct depth; update if necessary
			if( value.z != SharedData.regionAnchorLootingViewDepthLevel )
				value.Set( value.x, value.y, SharedData.regionAnchorLootingViewDepthLevel );

			// Same depth correction as regionPosition.
			base.mapPosition = value;
		}
	}
	
    public override void UpdateView()
    {
		base.UpdateView();

		// A missing or disabled anchor leaves the view exactly as it was; nothing is hidden here.
		if( pAnchor == null || ! pAnchor.enabled ) return;

		// Update the components
		updateAnchor( GM.currentScenario.pathToScenarioGraphx( GM.currentScenario.iconLooting ), zone );
    }
}
