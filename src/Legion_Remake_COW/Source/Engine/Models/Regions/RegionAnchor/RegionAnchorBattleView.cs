/*
 * Shows a battle marker on a region. setAnchor forces the anchor onto the battle-symbol depth,
 * picks a land or naval battle image and then runs the shared RegionAnchorView setup. Each
 * UpdateView matches the GameObject's active state to the anchor's enabled flag and replays a
 * DOTween pop-in, scaling from a large size down to the resting size.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RegionAnchorBattleView : RegionAnchorView
{
    public RawImage battleSymbol;

    /// <summary>
    /// Multiplier on zone for the starting scale of the pop-in: with a zone of 1, the symbol starts
    /// at 4 times its size.
    /// </summary>
    public float appearScaleFactor = 4.0f;
    /// <summary>
    /// Resting multiplier the tween settles on: with a zone of 1, the symbol ends at 1.3.
    /// </summary>
    public float finalScaleFactor = 1.3f;

    /// <summary>
    /// Duration in seconds of the DOScale tween. It is not a wait before the tween starts.
    /// </summary>
    public float appearTimeDelay  = 0.4f;

    #region Methods

    public override void setAnchor(RegionAnchor anchor)
    {
        // zone must be set before base.setAnchor, and every UpdateView reuses it as the base size
        // for scaling.
        zone = new Vector2(
			SharedData.regionAnchorBattleSymbolViewScaleFactor,
			SharedData.regionAnchorBattleSymbolViewScaleFactor
		);
        // Writes the depth into the anchor model itself and keeps x and y, so the symbol sorts on
        // the battle-symbol layer.
        anchor.regionPosition = new Vector3(anchor.regionPosition.x, anchor.regionPosition.y, SharedData.regionAnchorBattleSymbolViewDepthLevel);

        base.setAnchor(anchor);

        // Use the appropriate battle icon.
        if (anchor.region == null || anchor.region.domain != DomainType.Sea)
        {
            // Only regions whose domain is Sea get the naval image. A null region falls back to
            // the land battle image.
            updateIcon(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.imageBattle));
        }
        else
        {
            updateIcon(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.imageNavalBattle));
        }
    }
    #endregion

    public override Vector3 regionPosition {
        get { return pAnchor.regionPosition + new Vector3( 0.0f, 0.0f, 0.0f ); }
		set {
			// Check if correct depth; update if necessary
			if( value.z != SharedData.regionAnchorBattleSymbolViewDepthLevel )
				value.Set( value.x, value.y, SharedData.regionAnchorBattleSymbolViewDepthLevel );

			// value is a local copy of the struct, so the Set above changes what reaches the base
			// setter: any z is replaced with the battle-symbol depth.
			base.regionPosition = value;
		}
    }

	public override Vector3 mapPosition {
		get { return pAnchor.mapPosition; }
		set {
			// Check if correct depth; update if necessary
			if( value.z != SharedData.regionAnchorBattleSymbolViewDepthLevel )
				value.Set( value.x, value.y, SharedData.regionAnchorBattleSymbolViewDepthLevel );

			// Same depth correction as regionPosition, applied to the map position.
			base.mapPosition = value;
		}
	}
	
    public override void UpdateView()
    {
        base.UpdateView();

        // base.UpdateView runs first even without an anchor. Only the steps after it need pAnchor.
        if (pAnchor == null) return;

		// Update GameObject
		if ( pAnchor.enabled != this.gameObject.activeSelf )
			this.gameObject.SetActive( pAnchor.enabled );

        // Disabled anchors stop here, so a hidden symbol never starts a tween.
        if (!pAnchor.enabled) return;

		// Update the rest of the components
		updateAnchor( null, zone );
    }

	 /// <summary>
	 /// UpdateView passes a null path, so the texture chosen in setAnchor stays and only the scale
	 /// animates. Every call snaps to the appear size and tweens down, so repeated updates replay
	 /// the pop-in. For example, a zone of 1 goes from 4 to 1.3 over 0.4 s, and z keeps its current
	 /// value.
	 /// </summary>
	 protected override void updateAnchor( string texturePath, Vector2 size )
    {
        updateIcon(texturePath);

        this.transform.localScale = new Vector3(size[0] * appearScaleFactor, size[1] * appearScaleFactor, this.transform.localScale.z);
		this.transform.DOScale(new Vector3(size[0] * finalScaleFactor, size[1] * finalScaleFactor, this.transform.localScale.z), appearTimeDelay);
    }

    protected void updateIcon(string texturePath)
    {
		// A null path means keep whatever texture is already shown.
		if( texturePath == null ) return;

		Texture2D loadTexture = AM.LoadTexture( texturePath );

		// If the load returns null, the previous texture stays in place.
		if ( loadTexture != null )
		{
			this.battleSymbol.texture = loadTexture;
		}
    }
}
