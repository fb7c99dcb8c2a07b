/*
 * Shows a hover info window for a unit stack on the map and places it next to the hovered anchor
 * on a screen-space overlay canvas. DisplayWindow asks InitContextWindow for a window. That call
 * returns null unless the stack belongs to the player currently watching the game or debug mode is
 * on. DisplayWindow then subscribes to the window's hover and click events and starts the
 * PlaceContextWindow coroutine. Update schedules HideWindow once neither the anchor nor the window
 * is hovered. Clicking the window opens the cached stack in the HUD unit stack viewer, and
 * OnDestroy unsubscribes from the window and destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapStackContextInfoHandler : ContextInfoWindowHandler
{
    [SerializeField] private GameObject debugMarker;

    protected Canvas overlayCanvas;
    private UnitStack stack;
    private RegionAnchorUnitView view;
 
    // States
    protected bool pointerHoversContextInfo;
    protected bool pointerHoversThis;
    protected bool hideInvoked;   
    
    
    // Monobehaviour Methods
    // ----------------------------------------------------------------------------------------------------------------
    private void Awake()
    {
        // DisplayWindow throws if this canvas is missing or is not in ScreenSpaceOverlay mode, so
        // Awake must find it on UIManager first.
        overlayCanvas = UIManager.Instance.contextInfoCanvas;
        thisRectTransform = GetComponent<RectTransform>();
        // Overwrites whatever was assigned in the inspector with the shared marker from UIManager.
        debugMarker = UIManager.Instance.positionDebugMarker;
    }
    
    
    private void Update()
    {
        // Hide the window if the pointer is neither hovering the window anymore nor the context info.
        if (contextWindow != null)
        {
            if (!pointerHoversThis && !pointerHoversContextInfo)
            {
                // The 0.1 s delay gives the pointer time to cross from the anchor onto the window.
                // If either hover flag is set again before the delay runs out, the next frame's
                // CancelInvoke drops the pending hide.
                Invoke("HideWindow", 0.1f);
                hideInvoked = true;
            }
            else if (hideInvoked)
            {
                CancelInvoke("HideWindow");
            }
        }
    }
    
    // Methods
    // ----------------------------------------------------------------------------------------------------------------
    protected override ContextInfoWindow InitContextWindow()
    {
        view = GetComponentInParent<RegionAnchorUnitView>();
        // Returns no window when there is no view or stack, or when the overlay canvas is
        // unusable, so DisplayWindow quietly shows nothing.
        if (view == null || Util.isNullOrEmpty(view.stacks) || overlayCanvas == null || overlayCanvas.renderMode != RenderMode.ScreenSpaceOverlay)
            return null;

        // Outside debug mode, only the owner of the stack sees the window, and only while that
        // owner is the current game watcher. A stack with no side skips the check entirely.
        NationSide side = GM.nationSides.sideFor(view.stacks.ToUnitStack());
        if (side != null && !SharedData.debugMode)
        {
            Player stackOwnerPlayer = GM.players.with(side);
            Player currentPlayer = GM.sc.currentGameWatcher(true);
            if (stackOwnerPlayer == null || stackOwnerPlayer != currentPlayer)
                return null;
        }

        ContextInfoWindow retVal = Instantiate(prefab);
        // Kept so OnContextInfoClicked can hand the same stack to the unit stack viewer.
        stack = view.stacks.ToUnitStack();
        retVal.Init(stack);
        
        return retVal;
    }
    
    public override void DisplayWindow()
    {
        if (overlayCanvas == null)
            throw new System.Exception("overlayCanvas cannot be null");

        if (overlayCanvas.renderMode != RenderMode.ScreenSpaceOverlay)
            throw new System.Exception("overlayCanvas's renderMode must be RenderMode.ScreenSpaceOverlay");
        
        if (disableDisplay)
            return;

        // A null result means the viewer may not see this stack or the anchor is incomplete, so no
        // events are wired.
        contextWindow = InitContextWindow();
        if (contextWindow == null)
            return;
        
        contextWindow.OnClickEvent += OnContextInfoClicked;
        contextWindow.SetTransparent();
        // Passing false keeps the window's local layout values instead of preserving its world
        // position under the new parent.
        contextWindow.transform.SetParent(overlayCanvas.transform, false);

        contextWindow.OnPointerEnterEvent += OnPointerEnterContextInfo;
        contextWindow.OnPointerExitEvent += OnPointerExitContextInfo;
        
        StartCoroutine(PlaceContextWindow());
        
        // Marks the anchor as hovered so Update does not schedule a hide in the frame the window
        // appears.
        pointerHoversThis = true;
    }


    /// <summary>
    /// Waits one frame so the new window has a laid-out size, then converts the anchor rect and the
    /// window size to screen pixels. It tries the preferred side and flips to the opposite side
    /// when the window would leave the screen. correctPosition then adjusts the result before it is
    /// written as a canvas-local position.
    /// </summary>
    protected override IEnumerator PlaceContextWindow()
    {
        if (overlayCanvas == null || overlayCanvas.renderMode != RenderMode.ScreenSpaceOverlay)
            yield break;
        
        RectTransform overlayCanvasRect = overlayCanvas.GetComponent<RectTransform>();
        RectTransform contextRectTransform = contextWindow.GetComponent<RectTransform>();
        if (contextRectTransform == null)
            yield break;
        
        // Wait for the DisplayWindow() method to instantiate the window Ui to get its size.
        yield return null;
        
        // Fade in the window.
        contextWindow.FadeIn();
        
        // Get position & size this anchor component in screen space.
        Vector2 anchorPosition = (Vector2) MonoSingleton<CameraManager>.Instance.localToScreenPoint(thisRectTransform.rect.min, thisRectTransform);
        Vector2 anchorMax = (Vector2) MonoSingleton<CameraManager>.Instance.localToScreenPoint(thisRectTransform.rect.max, thisRectTransform);
        Vector2 anchorCenter = (anchorPosition + anchorMax) / 2f;

        // Get window size in canvas space coordinates
        Vector2 windowMin = contextRectTransform.rect.min;
        Vector2 windowMax = contextRectTransform.rect.max;

        float windowSizeX = (windowMax.x - windowMin.x) * overlayCanvasRect.lossyScale.x;
        // The height is also scaled by the x component of the canvas scale, so the conversion
        // assumes the overlay canvas scales uniformly.
        float windowSizeY = (windowMax.y - windowMin.y) * overlayCanvasRect.lossyScale.x;

        
        // Resolve position based on position preferences.
        Vector2 maxScreenBounds = Vector2.zero;
        // Despite the names, maxScreenBounds holds the lower-left corner (0, 0) and
        // minScreenBounds holds the upper-right corner (Screen.width, Screen.height).
        Vector2 minScreenBounds = new Vector2(Screen.width, Screen.height);

        Vector2 pos = Vector2.zero;
        ContextInfoWindowPosition pref = position;
        int iterations = 0;
        
        bool resolved = false;
        // For a 1080 px high screen with anchorMax.y = 1000 and a 200 px high window, Top gives
        // pos.y = 1100, and its top edge at 1200 overflows, so pref becomes Bottom. If Bottom also
        // overflows, pref flips back to Top and the loop runs a third time.
        while (!resolved)
        {
           iterations++;
           
           // If failsafe is triggered, go back to the original preference to determine the position
           // of the window.
           if (iterations == 3)
           {
               // On the third pass the loop reverts to the original preference and forces
               // resolved, so the switch only computes pos for that side and the loop ends even
               // when both sides overflow.
               pref = position;
               if (!resolved)
                   resolved = true;
           }
            
            // Determines position from preferences, and check if it's outside of bounds
            switch (pref)
            {
                
                case ContextInfoWindowPosition.Top:
                    pos = new Vector2(anchorCenter.x, anchorMax.y + windowSizeY / 2f);
                    if (!resolved && pos.y + windowSizeY / 2f > minScreenBounds.y)
                        pref = ContextInfoWindowPosition.Bottom;
                    else
                        resolved = true;
                    break;

                case ContextInfoWindowPosition.Bottom:
                    pos = new Vector2(anchorCenter.x, anchorPosition.y - windowSizeY / 2f);
                    if (!resolved && pos.y - windowSizeY / 2f < maxScreenBounds.y)
                        pref = ContextInfoWindowPosition.Top;
                    else
                        resolved = true;
                    break;

                case ContextInfoWindowPosition.Right:
                    pos = new Vector2(anchorMax.x + windowSizeX / 2f, anchorCenter.y);
                    if (!resolved && pos.x + windowSizeX / 2f > minScreenBounds.x)
                        pref = ContextInfoWindowPosition.Left;
                    else
                        resolved = true;
                    break;

                case ContextInfoWindowPosition.Left:
                    pos = new Vector2(anchorPosition.x - windowSizeX / 2f, anchorCenter.y);
                    if (!resolved && pos.x - windowSizeX / 2f < maxScreenBounds.x)
                        pref = ContextInfoWindowPosition.Right;
                    else
                        resolved = true;
                    break;
            }         
        }
        
        // Correct positions
        pos = correctPosition(pos, windowSizeX, windowSizeY, maxScreenBounds, minScreenBounds);
        
        // Position the window to result and correct it to not render outside of screen space.
        contextRectTransform.localPosition = (pos - new Vector2(Screen.width, Screen.height) / 2f) / overlayCanvasRect.lossyScale.x;
        // Mirrors the window's position, which is found by subtracting the screen center and
        // dividing by the canvas scale. On a 1920x1080 screen with scale 2, pos (1160, 540) gives
        // (100, 0).
        if (debugMarker != null)
            debugMarker.transform.localPosition = (pos - new Vector2(Screen.width, Screen.height) / 2f) / overlayCanvasRect.lossyScale.x;
    }
    
    protected void OnPointerEnterContextInfo()
    {
        pointerHoversContextInfo = true;
    }

    protected void OnPointerExitContextInfo()
    {
        pointerHoversContextInfo = false;
    }
    
    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Sets the flag before calling the base handler, so the anchor already counts as hovered
        // if the base call displays the window.
        pointerHoversThis = true;
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        pointerHoversThis = false;

        // Before any window exists, leaving the anchor cancels a pending delayed DisplayWindow.
        // Once the window is shown, only the flag changes and Update handles hiding.
        if (contextWindow == null)
            CancelInvoke("DisplayWindow");
    }
    
    public override void OnContextInfoClicked()
    {
        // Uses the stack cached in InitContextWindow, so the viewer shows the stack as it was when
        // the window opened.
        GSM.hud.unitStackViewer.addUnits(stack, false, true);
        GSM.hud.unitStackViewer.show(true, true);
    }

    private void OnDestroy()
    {
        if (contextWindow != null)
        {
            // Unsubscribes before destroying so the destroyed handler's methods are no longer
            // referenced by the window's events.
            contextWindow.OnPointerEnterEvent -= OnPointerEnterContextInfo;
            contextWindow.OnPointerExitEvent -= OnPointerExitContextInfo;
            Destroy(contextWindow.gameObject);
        }
    }
}
