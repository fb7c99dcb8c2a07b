using UnityEngine;
using TMPro;
using DG.Tweening;

public class GUIRegionListScene : GUIScene
{
	public float fadeAlphaDetails;
	public float fadeAlphaTimeDelay = 0.3f;
	public int mouseDeltaThreshold = 5;
	
	protected CanvasGroup 		pCg;
	protected VisualFXParams	pShowRegionFXParams;
	
	/// <summary>
	/// Pointer position captured at the moment a region view is chosen.
	/// </summary>
	protected Vector2			mousePosOnRegionClicked;
	
	public override void AwakeGui()
	{
        base.AwakeGui();

	}
	
	protected override void start() 
	{
		base.start();
		// The canvas group to fade in / out
		pCg = GetComponent<CanvasGroup>();

        // Set the params for the view of the selected region
        pShowRegionFXParams = new VisualFXParams(.75f);
		pShowRegionFXParams.loop 	= 6; // 3 blinks
		pShowRegionFXParams.color	= new Color(0,1,0, 0.1f);
	}
	
	protected void onRegionEntryClicked(Region region)
	{
		// A null region is ignored, so no map lookup or zoom happens.
		if (region == null)
			return;
		RegionView regionTarget = GSM.map.viewFor(region);
        
        onRegionViewEntryClicked(regionTarget);
    }

    /// <summary>
    /// Hides the window, blinks the region's view, records the pointer position and pans the map to
    /// the region; clicks are ignored until start() has fetched the canvas group.
    /// </summary>
    protected void onRegionViewEntryClicked(RegionView regionView)
    {
        if (pCg == null || regionView == null)
            return;

        // Hide def window
        hideWindow();

        // Cinematic zoom
        VisualEffectsManager.stopFX(VisualFXType.Blink_A);
        // Uses the translucent green parameters built in start().
        VisualEffectsManager.applyFX(regionView.gameObject, VisualFXType.Blink_A, pShowRegionFXParams);

        mousePosOnRegionClicked	= InputManager.mousePosition;

        // Centres the map on the region at the zoom level SharedData sets for examining regions.
        GSM.map.moveTo(regionView.region.position, SharedData.zoomMapExamineRegion, true);
    }
}
