using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// The overview windows with a main camera indicator to display the current map.
/// </summary>
public class HUDMiniMap : MonoBehaviour, IPointerClickHandler, IScrollHandler, IPointerEnterHandler, IPointerExitHandler {
    /// <summary>
    /// The rect of the minimap window.
    /// </summary>
    [SerializeField]
    protected RectTransform miniMapRect;

    /// <summary>
    /// The orthographicSize equals MAP_HEIGHT / 2.
    /// </summary>
    [SerializeField]
    protected Camera miniMapCamera;

    /// <summary>
    /// The minimap window for displaying the picture taken by the second camera.
    /// </summary>
    [SerializeField]
    protected RawImage miniMap;
    
    /// <summary>
    /// To represent the size of your screen in the ground.
    /// </summary>
    [SerializeField]
    protected RectTransform mainCamIndicator;

    /// <summary>
    /// The largest layout which host the mini map.
    /// </summary>
    [SerializeField]
    protected LayoutElement le;

    /// <summary>
    /// The images for mainCamIndicator.
    /// </summary>
    [SerializeField]
    protected Image mainCamIndicatorImage;

    /// <summary>
    /// The scale from world units to minimap units.
    /// </summary>
    public float mainToMiniScale{
        get;
        protected set;
    }

    private bool pInitialized = false;

    private float pMainCameraSize;
    private float indicMaxWidth;
    private float indicMaxHeight;

    protected RenderTexture renderTexture;

	private Vector3 baseSize;

    private Sequence tweener;

	/// <summary>
	/// Subscribes early, but both handlers ignore events until init has run.
	/// </summary>
	private void Awake(){
		MonoSingleton<CameraManager>.Instance.OnCameraMove += OnCameraMove;
		MonoSingleton<CameraManager>.Instance.OnCameraZoom += OnCameraZoom;
	}

    public void init()
    {
        //The aspect of it equals the width-to-height ratio of our map.
        float aspect = GM.currentScenario.mapWidth / (float)GM.currentScenario.mapHeight;

        if (aspect > 1)
        {
            le.preferredWidth = le.preferredHeight * aspect;
        }
        else if (aspect < 1)
        {
            le.preferredHeight = le.preferredWidth / aspect;
        }
        //Create a texture according to our layout's width and height.
        renderTexture = new RenderTexture((int)le.preferredWidth, (int)le.preferredHeight, 0);
        miniMapCamera.targetTexture = renderTexture;
        miniMapCamera.aspect = aspect;
        // Orthographic size is half the vertical extent, so the whole map height fits.
        miniMapCamera.orthographicSize = GM.currentScenario.mapHeight / 2f;

        //Use the rendertexture as the mini map surface.
        miniMap.texture = renderTexture;

		// Stored so that show can tween back to full size after collapsing to zero.
		baseSize = new Vector2(le.preferredWidth, le.preferredHeight);
        //Calculate the relative size for mainCamIndicator.
        Vector3 mainCameraViewSize = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // With a layout width of 200 and a map width of 400, the scale is 0.5 minimap units per
        // world unit.
        mainToMiniScale = le.preferredWidth / GM.currentScenario.mapWidth;
        // A half-width view of 50 world units, a layout of 200 and a map of 400 give an indicator
        // 50 wide.
        indicMaxWidth = 2 * mainCameraViewSize.x * le.preferredWidth / GM.currentScenario.mapWidth;
        indicMaxHeight = 2 * mainCameraViewSize.y * le.preferredHeight / GM.currentScenario.mapHeight;
        mainCamIndicator.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, indicMaxWidth);
        mainCamIndicator.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, indicMaxHeight);
        pInitialized = true;
    }

	public void show(bool shown, TweenCallback callback) {
		// Kills any running tween, so show and hide never animate against each other.
		UnityUtil.SecureKill (tweener, false);
		tweener = DOTween.Sequence ();
		if (shown) {
			tweener.Append ( DOTween.To (() => le.preferredWidth, x => le.preferredWidth = x, baseSize.x, 0.3f) );
			tweener.Join (   DOTween.To (() => le.preferredHeight, y => le.preferredHeight = y, baseSize.y, 0.3f) );
			tweener.Play ().OnComplete (callback);
		}
		else {
			tweener.Append ( DOTween.To (() => le.preferredWidth, x => le.preferredWidth = x, 0, 0.3f) );
			tweener.Join (   DOTween.To (() => le.preferredHeight, y => le.preferredHeight = y, 0, 0.3f) );
			tweener.Play ().OnComplete (callback);
		}
    }

    private void OnCameraZoom() {
        //Wait for initialized.
        if (!pInitialized)
        {
            return;
        }

        float mainCameraSize = MonoSingleton<CameraManager>.Instance.orthographicSize;
        // pMainCameraSize starts at 0, so the first zoom after init always resizes the indicator.
        if (mainCameraSize != pMainCameraSize) {
            pMainCameraSize = mainCameraSize;
            // The ratio is 1 when orthographicSize equals SharedData.zoomMapMin, giving the size
            // set in init. Zooming out enlarges the indicator.
            float indicDeltaRation = pMainCameraSize / SharedData.zoomMapMin;
            mainCamIndicator.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, indicMaxWidth * indicDeltaRation);
            mainCamIndicator.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, indicMaxHeight * indicDeltaRation);
        }
    }

    private void OnCameraMove()
    {
        //Wait for initialized.
        if (!pInitialized)
        {
            return;
        }

        //Update and scale the indicator.
        mainCamIndicator.transform.localPosition = MonoSingleton<CameraManager>.Instance.localPosition * mainToMiniScale;
    }

    public void OnPointerClick(PointerEventData data)
    {
        Vector2 minimapLocalPoint;
        //Make sure the point we clicked is inside the map to avoid the camera outside the map extremely.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(miniMapRect, data.position, null, out minimapLocalPoint);

        Vector2 worldPoint = Vector2.zero;
        // With a layout width of 200, a local x of -150 and a scale of 0.5, x is (200 - 150) / 0.5
        // = 100 map units.
        worldPoint.x = (le.preferredWidth + minimapLocalPoint.x) / mainToMiniScale;
        worldPoint.y = (minimapLocalPoint.y) / mainToMiniScale;

        //Make up a point in our real world then move our camera to the point.
        Vector3 realWorldPoint = Vector3.zero;
        // Subtracts half the map so the map center becomes the world origin. With a 400 wide map,
        // 100 becomes -100.
        realWorldPoint.x = worldPoint.x - GM.currentScenario.mapWidth / 2f;
        realWorldPoint.y = worldPoint.y - GM.currentScenario.mapHeight / 2f;
        // Keeps the camera's current depth.
        realWorldPoint.z = MonoSingleton<CameraManager>.Instance.localPosition.z;
        realWorldPoint = GSM.map.correctCameraPosition(realWorldPoint);
        MonoSingleton<CameraManager>.Instance.moveTo(realWorldPoint, true, null);
    }

    public void OnPointerEnter(PointerEventData data)
    {
        // Border panning is off while the pointer is over the minimap and back on when it leaves.
        GSM.map.enableBorderPan(false);
    }


    public void OnPointerExit(PointerEventData data)
    {
        GSM.map.enableBorderPan(true);
    }

    public void OnScroll(PointerEventData data)
    {
        // Forwarded so that scrolling over the minimap still zooms the map.
        GSM.map.OnScroll(data);
    }

    void OnDestroy() {
        // CameraManager may already be destroyed at teardown, so unsubscribe only if it exists.
        if (MonoSingleton<CameraManager>.Instance != null) {
            MonoSingleton<CameraManager>.Instance.OnCameraMove -= OnCameraMove;
            MonoSingleton<CameraManager>.Instance.OnCameraZoom -= OnCameraZoom;
        }
    }
}
