/*
 * Shows a bombed marker, with an optional count, on a region. setAnchor sets the view's size and
 * depth and turns the count on. UpdateView calls DestroyView once the anchor is missing, disabled,
 * of another type or has a zero bombed count. Otherwise it refreshes the count label, loads the
 * bombed icon with a fallback and scales the transform to zone.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionAnchorBombedView : RegionAnchorView
{
    /// <summary>
    /// Whether the count label is shown. setAnchor turns it on for each new anchor, and UpdateView
    /// applies it to the label's GameObject.
    /// </summary>
    public bool enableBombCount{
        get;
        set;
    }

	public RawImage bombedIcon;
    public Text bombedCountText;

    #region Methods
    public override void setAnchor(RegionAnchor anchor)
    {
        zone = new Vector2( SharedData.regionAnchorBombedViewScaleFactor, SharedData.regionAnchorBombedViewScaleFactor );
        // Unlike the sibling views, this sets x and y to zero as well as setting the bombed-view
        // depth.
        anchor.regionPosition = new Vector3( 0, 0, SharedData.regionAnchorBombedViewDepthLevel );

        base.setAnchor(anchor);

        this.enableBombCount = true;
    }
    #endregion


    public override Vector3 regionPosition {
        get { return pAnchor.regionPosition; }
		set {
			// Check if correct depth; update if necessary
			if( value.z != SharedData.regionAnchorBombedViewDepthLevel )
				value.Set( value.x, value.y, SharedData.regionAnchorBombedViewDepthLevel );

			base.regionPosition = value;
		}
    }

	public override Vector3 mapPosition {
		get { return pAnchor.mapPosition; }
		set {
			// Check if correct depth; update if necessary
			if( value.z != SharedData.regionAnchorBombedViewDepthLevel )
				value.Set( value.x, value.y, SharedData.regionAnchorBombedViewDepthLevel );

			base.mapPosition = value;
		}
	}
	
	public override void UpdateView()
    {
		base.UpdateView();

        // This check also guards the RegionAnchorBombed casts below. A zero count removes the view
        // through DestroyView rather than just hiding it.
        if( pAnchor == null || !pAnchor.enabled ||
            !(pAnchor is RegionAnchorBombed) ||
            ((RegionAnchorBombed)pAnchor).bombedCount == 0 )
        {
			this.DestroyView();
			return;
		}

        if (bombedCountText != null)
        {
            // The label text is refreshed even when enableBombCount hides it. For example, a count
            // of 3 becomes "3".
            this.bombedCountText.text = ((RegionAnchorBombed)pAnchor).bombedCount.ToString();
            this.bombedCountText.gameObject.SetActive(this.enableBombCount);
        }

        if (this.bombedIcon != null)
        {
            var path =
                GM.currentScenario.pathToScenarioGraphx( GM.currentScenario.iconBombed);
            this.bombedIcon.texture = AM.LoadTexture(path);

            // If the scenario's bombed icon does not load, the built-in default icon is used
            // instead.
            if( this.bombedIcon.texture == null )
                this.bombedIcon.texture = AM.LoadTexture(PathGameData.IconRegionAnchorBombedDefault);
            
            // Visibility follows AssetManager's error flag after the icon loads.
            this.visible = !MonoSingleton<AssetManager>.Instance.hadError;
        }

		// Scales to zone and keeps the current z.
		this.transform.localScale = new Vector3(this.zone.x, this.zone.y, this.transform.localScale.z);
    }
}
