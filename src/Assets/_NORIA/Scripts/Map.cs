/*
 * Turns pointer, touch, key and scroll input on the game board into camera moves and game actions.
 * Start sizes the board's collider and the camera from the scenario's map size, then a time-sliced
 * coroutine builds one RegionView per on-board region into pRegionViews; methods that loop over
 * region views find nothing until that coroutine finishes. Each frame, Update pans the camera and
 * tracks which region and structure lie under the pointer. The pointer-down and pointer-up
 * handlers then use those results to pick a unit stack, structure, production anchor or region and
 * route the click to the MovementManager, to auto-move mode or to the HUD. Every camera move ends
 * in a clamp against pMapSize, a rectangle centred on the origin, so the view stays inside the
 * board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The collider is what receives pointer events for the whole board. Start resizes it to the scroll
/// area, and setUserInteractions switches it on and off to start or stop pointer input.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class Map : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IScrollHandler, IDragHandler
{
    /// <summary>
    /// Signature used by the four onSelect fields below, which take a position.
    /// </summary>
    public delegate void clickDelegate(Vector3 pos);

    /// <summary>
    /// main mouse interactions with map
    /// </summary>
    public CommonDelegates.UnitStackEventDelegate onUnitStackSelected;
    /// <summary>
    /// Raised by unSelectStack, with the moving view's units when the MovementManager had a
    /// selection to reset, or else with the units of the last chosen production anchor.
    /// </summary>
    public CommonDelegates.UnitStackEventDelegate onUnitStackDeselected;
    /// <summary>
    /// Raised on main pointer down over a unit stack view, before the stack is selected on release.
    /// </summary>
    public CommonDelegates.UnitRegionViewDelegate onUnitStackClicked;
    public CommonDelegates.StructureDelegate onStructureSelected;
    /// <summary>
    /// Raised on main pointer up only when the same structure view was also under the pointer when
    /// it was pressed.
    /// </summary>
    public CommonDelegates.StructureViewDelegate onStructureClicked;
    /// <summary>
    /// Raised together with onRegionClicked when the main pointer goes down on the board away from
    /// any stack, structure or production anchor, and a region is hovered.
    /// </summary>
    public CommonDelegates.RegionEventDelegate onRegionSelected;
    public CommonDelegates.RegionEventDelegate onRegionDeselected;
    public CommonDelegates.RegionViewEventDelegate onRegionClicked;
    /// <summary>
    /// Invoked once createRegionsCoroutine has filled pRegionViews, so listeners can safely query
    /// region views.
    /// </summary>
    public CommonDelegates.VoidDelegate onMapLoaded;

    /// <summary>
    /// Raised when a stack actually starts moving: after a successful auto-move, or after a pointer
    /// release that took the MovementManager out of its at-rest state.
    /// </summary>
    public event CommonDelegates.RegionAnchorViewDelegate onMoveStartedEvent;
    /// <summary>
    /// Raised from onEndMovement with null pointer data, once a move has finished.
    /// </summary>
    public event CommonDelegates.RegionAnchorViewDelegate onMoveEndedEvent;

    /// <summary>
    /// Initialised in Start before the region views are built.
    /// </summary>
    public HUDMiniMap miniMap;
    public clickDelegate onSelectDownMain;
    public clickDelegate onSelectUpMain;
    public clickDelegate onSelectDownAlternative;
    public clickDelegate onSelectUpAlternative;
    /// lock loop panning
    public bool loop = false;
    public bool enable3DEffect = false;
    /// <summary>
    /// Scaled to the map and shown by setWaterPlane only when a sea region uses the water shader.
    /// </summary>
    public Transform waterPlane;
    public Transform background;
    /// <summary>
    /// Controls only panning when the mouse sits at the screen edge; keyboard panning in Update
    /// ignores it.
    /// </summary>
    bool allowBorderPan = true;

    /// <summary>
    /// display infos about structure when structureView clicked
    /// </summary>
    public bool showInfosStructure { get; set; }

    /// <summary>
    /// interactions
    /// </summary>
    bool mapInteraction { get; set; }
    /// <summary>
    /// mapInteraction gates camera panning, pinching and main clicks; regionInteraction gates the
    /// per-frame hover tracking. Both start false and are switched on through setUserInteractions,
    /// for example from onPhaseChanged.
    /// </summary>
    bool regionInteraction { get; set; }

    /// <summary>
    /// FOW
    /// </summary>
    public bool hasFOW { get; protected set; }

    /// <summary>
    /// define allowed or not domains selection
    /// </summary>
    protected bool userProfileFOWEnabled = false;
    /// <summary>
    /// Created on first use by setAllowedSelectionDomain and kept free of duplicates. Start allows
    /// Land, Air and Sea.
    /// </summary>
    protected List<DomainType> allowedSelectionDomains;

    /// <summary>
    /// Allied stack views the pointer crosses while a move is being planned. While this list is not
    /// empty, OnDrag does not add the hovered region to the move path.
    /// </summary>
    private List<RegionAnchorUnitView> hoveredAlliedViewsDuringMove = null;
    /// <summary>
    /// None means no domain may be moved. setAllowedMovingDomain refuses All, so only a single
    /// domain or None is ever stored here.
    /// </summary>
    public DomainType allowedMovingDomain { get; protected set; }

    /// Regions
    /// <summary>
    /// mouse pointed region
    /// </summary>
    public RegionView regionUnderMousePrevious { get; protected set; }
    /// <summary>
    /// Found again every frame by Update. The previous value is kept in regionUnderMousePrevious
    /// when the hovered region changes.
    /// </summary>
    public RegionView regionUnderMouse { get; protected set; }
    /// <summary>
    /// Tracked only while a move is being built, so that structure views get enter and exit events
    /// while a stack is dragged over them.
    /// </summary>
    public RegionAnchorStructureView structureUnderMousePrevious { get; protected set; }
    public RegionAnchorStructureView structureUnderMouse { get; protected set; }

    /// <summary>
    /// unit views movement's management
    /// </summary>
    public MovementManager moveManager { get; protected set; }
    /// <summary>
    /// Set by OnGameSceneClosing; once true, Update does nothing.
    /// </summary>
    private bool closing = false;

    // Main pointer dragging state
    bool isDraggingScreen = false;
    /// <summary>
    /// isPinchingScreen becomes true on the first frame with two touches and fixes the pinch start
    /// values. While it is set, OnDrag does not pan. hasDraggedOrPinched is set by any drag, scroll
    /// or pinch and cleared on pointer down and up.
    /// </summary>
    bool isPinchingScreen = false;
    bool hasDraggedOrPinched = false;

    // Level Of Detail
    float pMapLOD = 0f;
    /// <summary>
    /// pMapLOD is computed by onZoom as 1 at the closest zoom (zoomMapMax) and 0 at the widest
    /// (zoomMapMin). For example, with widest 100, closest 20 and current size 60: 1 -
    /// (60-20)/(100-20) = 0.5.
    /// </summary>
    bool pAnchorsViewHidden = false;

    // map bounds
    Rect pMapSize;

    // Border pan
    float pPanZoneTop;
    float pPanZoneLeft;
    float pPanZoneRight;
    float pPanZoneBottom;

    // Main pointer pinching state
    UnityEngine.Vector3 pStartPinchCenter;
    /// <summary>
    /// Captured once at the start of a pinch. Later frames scale the zoom by distance /
    /// pStartPinchDistance and keep this world point under the midpoint of the two fingers.
    /// </summary>
    UnityEngine.Vector3 pStratPinchWorldCenter;
    float pStartPinchDistance;
    float pStartPinchZoom;

    /// <summary>
    /// Null until createRegionsCoroutine finishes. It holds views only for regions that are not
    /// off-board and whose prefab loaded, so its indexes do not match region indexes.
    /// </summary>
    protected RegionView[] pRegionViews { get; set; }
    /// <summary>
    /// The one stack view drawn as selected. selectStack and unSelectStack keep exactly one view
    /// flagged, or none.
    /// </summary>
    public RegionAnchorUnitView selectedStackView { get; protected set; }

    /// highlight regions
    protected Arrow highlightArrow;
    /// <summary>
    /// Arrow shown by showAIArrow; a new call replaces it, and hideAIArrow removes it.
    /// </summary>
    protected Arrow aiArrow;
    /// <summary>
    /// Set by a highlight request. While it is set, a main click on any other stack falls through
    /// to the structure, production and region checks.
    /// </summary>
    protected RegionAnchorUnitView highlightedUnitView;

    /// <summary>
    /// Read once by onPhaseChanged, which clears it and moves the camera to that region's view.
    /// </summary>
    public Region nextPhaseFocusRegion { get; set; }

    /// <summary>
    /// Automove
    /// </summary>
    RegionStatePair[] autoMoveStates;
    /// <summary>
    /// Lookup built from autoMoveStates by enterAutoMoveMode, so canAutomoveTo can find a region's
    /// state without scanning the array.
    /// </summary>
    Dictionary<Region, RegionState> autoMoveStatesDict;
    PathFinding autoMovePF;
    RegionAnchorUnitView autoMoveStackView;

    public RegionAnchorUnitView AutoMoveStackView
    {
        get { return autoMoveStackView; }
    }

    /// <summary>
    /// True only when the state array is not empty and both the path finding and the stack view are
    /// set; exitAutoMoveMode clears all three together.
    /// </summary>
    public bool autoMoveMode
    {
        get
        {
            return ListUtil.isNotEmpty(autoMoveStates) && autoMoveStackView != null && autoMovePF != null;
        }
    }

    /// <summary>
    /// Structure view found under the pointer on press. The release handlers act on a structure
    /// only when the release hits the same view, so a press on one structure and a release on
    /// another does nothing.
    /// </summary>
    protected RegionAnchorStructureView onClickedDownStructureView;
    /// <summary>
    /// Production anchor pressed on main pointer down. On release, its units are shown only if the
    /// same production anchor is hit.
    /// </summary>
    private RegionAnchorProduction pLastSelectedProduction { get; set; }

    #region col
    /// <summary>
    /// Blink effect, set to half a second and four loops in Awake, applied to the focus region in
    /// onPhaseChanged.
    /// </summary>
    protected VisualFXParams btlBlinkFX;
    /// <summary>
    /// Which stacking overlay updateStackingInfo passes to every region view; set by
    /// displayStackingInfo.
    /// </summary>
    RegionView.ShownStackingInfo stackingDisplayed;
    #endregion

    #region Internal const
    /// <summary>
    /// camSizeWithMargin frames the whole map with 15% spare room at start.
    /// cameraScrollSizeWithMargin sizes the collider and pMapSize, which clamp panning, to 1.75
    /// times the map's fitted side. waterPlaneSize divides the map size to give the water plane's
    /// scale.
    /// </summary>
    const float camSizeWithMargin = 1.15f;
    const float cameraScrollSizeWithMargin = 1.75f;
    const float waterPlaneSize = 10f;
    #endregion

    /// <summary>
    /// Runs before Start and before any pointer handler, so moveManager and the pan zones exist by
    /// the time input arrives.
    /// </summary>
    protected void Awake()
    {
        closing = false;

        moveManager = new MovementManager();
        moveManager.showPath = true;
        moveManager.showMessage = true;

        showInfosStructure = true;

        // Pan zones are strips at the screen edges, in pixels. For example, on a 1920-wide screen
        // with scrollPanZonePercentH at 2, the left zone ends at 38.4 and the right one starts at
        // 1881.6.
        pPanZoneLeft = Screen.width * SharedData.scrollPanZonePercentH * 0.01f;
        pPanZoneRight = Screen.width - pPanZoneLeft;
        pPanZoneBottom = Screen.height * SharedData.scrollPanZonePercentV * 0.01f;
        pPanZoneTop = Screen.height - pPanZoneBottom;
        btlBlinkFX = new VisualFXParams(0.5f);
        btlBlinkFX.loop = 4;
        btlBlinkFX.color = SharedData.movementOrangeColor;
        selectedStackView = null;
    }

    protected void Start()
    {
        regionUnderMouse = null;
        regionUnderMousePrevious = null;

        // Snapshot of the fog-of-war setting. onGameResumed compares it with the profile to detect
        // a change made while paused.
        userProfileFOWEnabled = GM.userProfile.enableFogOfWar;

        // Subscriptions are removed again in OnGameSceneClosing.
        GM.gameScene.highlightRequestEvent += handleHighlightRequest;
        GM.gameScene.cancelHighlightEvent += handleCancelHighlight;

        BoxCollider boxCollider = GetComponent<BoxCollider>();
        Vector3 bounds = boxCollider.size;
        // Without a current scenario, the collider keeps its size and no region views are built,
        // so pRegionViews stays null.
        if (GM.sc == null || GM.sc.Current == null)
        {
            return;
        }

        float mapHeight = GM.sc.Current.mapHeight;
        float mapWidth = GM.sc.Current.mapWidth;

        // A board area limits the board to the regions tagged with it. Those regions are shifted
        // so their bounding box is centred on the origin, which the origin-centred clamps in
        // onDragMap and correctCameraPosition rely on, and the scenario map size is reset to that
        // box.
        if (TextUtil.isNotEmpty(GM.currentScenario.boardArea))
        {
            var data = ComputeBoardAreaData(GM.currentScenario.boardArea);
            mapWidth = data.Item1;
            mapHeight = data.Item2;
            Vector2 center = data.Item3;

            GM.regions.TranslateRegions(-center);
            GM.currentScenario.SetMapSize(mapWidth, mapHeight);
        }

        // The map's shorter fitted side decides the start zoom. For example, a 200x100 map on a
        // 16:9 screen (ratio 2 ≥ 1.78) takes the width branch: camSize = 1.15*200/1.78/2 ≈ 64.7,
        // collider 350 wide by about 196.9 high. A 100x100 map (ratio 1) takes the height branch:
        // camSize 57.5, collider 175 high by about 311.1 wide.
        float mapRatio = mapWidth / mapHeight;
        float camSize;
        float aspect = MonoSingleton<CameraManager>.Instance.aspect;
        if (mapRatio < aspect)
        {
            camSize = camSizeWithMargin * mapHeight / 2;
            bounds.y = cameraScrollSizeWithMargin * mapHeight;
            bounds.x = MonoSingleton<CameraManager>.Instance.aspect * bounds.y;
        }
        else
        {
            camSize = camSizeWithMargin * mapWidth / MonoSingleton<CameraManager>.Instance.aspect / 2;
            bounds.x = cameraScrollSizeWithMargin * mapWidth;
            bounds.y = bounds.x / MonoSingleton<CameraManager>.Instance.aspect;
        }
        // pMapSize keeps position (0,0), so every clamp treats it as a width by height rectangle
        // centred on the origin.
        boxCollider.size = bounds;
        pMapSize.size = new Vector2(bounds.x, bounds.y);
        MonoSingleton<CameraManager>.Instance.zoomTo(camSize, false);

        // The start zoom becomes the widest allowed orthographic size, which onZoom and
        // resetCamera use as their outer limit.
        SharedData.zoomMapMin = MonoSingleton<CameraManager>.Instance.orthographicSize;

        miniMap.init();
        // Region views are built over several frames from here on. setBackground and setWaterPlane
        // below use only scenario and region data, not the views.
        construct(GM.gameScene.updateLoadProgres);

        setBackground();
        setWaterPlane();

        setAllowedSelectionDomain(true, DomainType.Land);
        setAllowedSelectionDomain(true, DomainType.Air);
        setAllowedSelectionDomain(true, DomainType.Sea);
    }

    /// <summary>
    /// Computes the bounding box of all regions whose areas list contains the given area, and
    /// returns its width, height and centre. For example, regions spanning x -50..150 and y 0..80
    /// give (200, 80, (50, 40)). If no region matches, the extremes stay infinite, giving
    /// negative-infinity sizes and a NaN centre.
    /// </summary>
    private (float, float, Vector2) ComputeBoardAreaData(string area)
    {
        int count = GM.regions.count;

        float minX = float.PositiveInfinity;
        float minY = float.PositiveInfinity;
        float maxX = float.NegativeInfinity;
        float maxY = float.NegativeInfinity;

        for (int i = 0; i < count; i++)
        {
            Region region = MonoSingleton<GlobalManager>.Instance.scenarioCtrl.Regions[i];
            if (region != null && ListUtil.isNotEmpty(region.areas) && region.areas.Contains(area))
            {
                if (region.MinPoint.x < minX)
                {
                    minX = region.MinPoint.x;
                }
                if (region.MinPoint.y < minY)
                {
                    minY = region.MinPoint.y;
                }
                if (region.MaxPoint.x > maxX)
                {
                    maxX = region.MaxPoint.x;
                }
                if (region.MaxPoint.y > maxY)
                {
                    maxY = region.MaxPoint.y;
                }
            }
        }

        float mapWidth = maxX - minX;
        float mapHeight = maxY - minY;
        Vector2 center = new Vector2(
            (minX + maxX) / 2.0f,
            (minY + maxY) / 2.0f);

        return (mapWidth, mapHeight, center);
    }

    protected void Update()
    {
        // After OnGameSceneClosing, no input is processed.
        if (closing)
        {
            return;
        }
        /// Scroll map
        /// 
        if (SystemUtil.isOnDesktopDevice && mapInteraction)
        {
            // if a mouse button is pressed
            bool isDragging = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);

            float x = Input.mousePosition.x, y = Input.mousePosition.y;
            // A pointer outside the game view is treated as the screen centre, which lies in no
            // pan zone.
            if (!MonoSingleton<CameraManager>.Instance.isInScreen(Input.mousePosition))
            {
                x = Screen.width >> 1;
                y = Screen.height >> 1;
            }

            var keyDir = Direction.Undefined;
            var keyHDir = Direction.Undefined;
            // Keys are ignored while the debug console is visible. Horizontal and vertical keys
            // are read separately, so two keys pan diagonally.
            if (Input.anyKey && !GSM.hud.debugConsole.isVisible)
            {
                if (Input.GetKey(InputManager.keyShortcutMoveMapRight) || Input.GetKey(InputManager.keyShortcutMoveMapRightAlt))
                {
                    keyHDir = Direction.Right;
                } else if (Input.GetKey(InputManager.keyShortcutMoveMapLeft) || Input.GetKey(InputManager.keyShortcutMoveMapLeftAlt))
                {
                    keyHDir = Direction.Left;
                }
                if (Input.GetKey(InputManager.keyShortcutMoveMapUp) || Input.GetKey(InputManager.keyShortcutMoveMapUpAlt))
                {
                    keyDir = Direction.Up;
                } else if (Input.GetKey(InputManager.keyShortcutMoveMapDown) || Input.GetKey(InputManager.keyShortcutMoveMapDownAlt))
                {
                    keyDir = Direction.Down;
                }
            }

            // Right
            if (keyHDir == Direction.Right || (x > pPanZoneRight && !isDragging && allowBorderPan))
            {
                onDragMap(-Vector2.right * SharedData.scrollSpeedH * Time.deltaTime, Input.mousePosition, pMapSize);
            }
            // Left
            else if (keyHDir == Direction.Left || (x < pPanZoneLeft && !isDragging && allowBorderPan))
            {
                onDragMap(Vector2.right * SharedData.scrollSpeedH * Time.deltaTime, Input.mousePosition, pMapSize);
            }
            // Top
            if (keyDir == Direction.Up || ((y > pPanZoneTop) && !isDragging && allowBorderPan))
            {
                onDragMap(-Vector2.up * SharedData.scrollSpeedV * Time.deltaTime, Input.mousePosition, pMapSize);
            }
            // Bottom
            else if (keyDir == Direction.Down || ((y < pPanZoneBottom) && !isDragging && allowBorderPan))
            {
                onDragMap(Vector2.up * SharedData.scrollSpeedV * Time.deltaTime, Input.mousePosition, pMapSize);
            }
        }
        else if (SystemUtil.isOnMobileDevice && mapInteraction)
        {
            // Any touch count other than two ends the pinch, so the next two-finger gesture
            // captures fresh start values.
            if (Input.touchCount == 2)
            {
                onPinchMap();
            }
            else
            {
                isPinchingScreen = false;
            }
        }

        if (regionInteraction)
        {
            RegionView regionTouched = null;

            Vector3 regionTouchedScreenPosition;

            // On mobile, hover is tracked only with a single touch; any other touch count ends
            // this frame's work here.
            if (SystemUtil.isOnDesktopDevice)
            {
                regionTouchedScreenPosition = Input.mousePosition;
            }
            else if (SystemUtil.isOnMobileDevice && Input.touchCount == 1)
            {
                regionTouchedScreenPosition = Input.touches[0].position;
            }
            else
            {
                return;
            }
            // Passing the current hovered region lets the search test that region first, which
            // usually hits when the pointer has not left it.
            regionTouched = getRegionViewTouched(regionTouchedScreenPosition, regionUnderMouse);

            // In auto-move mode the cursor is updated only when the hovered region changes. It
            // shows the auto-move cursor only if the region can be reached and would not be
            // over-stacked.
            if (autoMoveMode && regionTouched != null && regionTouched != regionUnderMouse)
            {
                RegionState state;

                if (canAutomoveTo(regionTouched.region, out state) && state != RegionState.MoveSelectedOverstacking)
                {
                    IM.setMouseCursor(CursorType.AutoMove);
                }
                else
                {
                    IM.setMouseCursor(CursorType.Standard);
                }
            }

            // Outside move planning, only the hover highlight changes, and only playable regions
            // get highlighted.
            if (moveManager == null || !moveManager.isBuildingMove)
            {
                if (regionUnderMouse != regionTouched)
                {
                    if (regionUnderMouse != null)
                    {
                        regionUnderMouse.setHovered(false);
                    }
                    if (regionTouched != null && regionTouched.region.playable)
                    {
                        regionTouched.setHovered(true);
                    }
                }
            }
            else if (regionUnderMouse != null)
            {
                Vector3 worldHoveredPos = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(regionTouchedScreenPosition);
                moveManager.UpdateArrow(worldHoveredPos);

                // Hide Infos Bubblon (current movingView is being dragged)
                moveManager.movingView.HideContextInfo();

                List<RegionAnchorStructureView> structureViews = regionUnderMouse.view<RegionAnchorStructureView>();
                int structureCount = ListUtil.isNullOrEmpty(structureViews) ? 0 : structureViews.Count;
                RegionAnchorStructureView structureFound = null;
                // The first structure view whose shape contains the pointer wins.
                for (int i = 0; i < structureCount && structureFound == null; i++)
                {
                    if ((bool)structureViews[i].touched(MonoSingleton<CameraManager>.Instance.screenToWorldPoint(regionTouchedScreenPosition)))
                    {
                        structureFound = structureViews[i];
                    }
                }

                if (structureFound != structureUnderMouse)
                {
                    // Contextual information on structure views
                    if (structureUnderMouse != null)
                    {
                        structureUnderMouse.onPointerExit(structureUnderMouse, new PointerEventData(EventSystem.current));
                    }

                    structureUnderMouse = structureFound;

                    if (structureUnderMouse != null)
                    {
                        structureUnderMouse.onPointerEnter(structureUnderMouse, new PointerEventData(EventSystem.current));
                    }
                }
            }

            // Main pointer entering
            if (regionUnderMouse != regionTouched)
            {
                if (regionUnderMouse != null)
                {
                    regionUnderMouse.onPointerExit(draggedStack, new PointerEventData(EventSystem.current));
                }
                if (regionTouched != null)
                {
                    regionTouched.onPointerEnter(draggedStack, new PointerEventData(EventSystem.current));
                }

                regionUnderMousePrevious = regionUnderMouse;
                regionUnderMouse = regionTouched;

                // Check if enter position is valid
                if (moveManager != null && moveManager.isBuildingMove)
                {
                    if (regionUnderMouse != null)
                    {
                        Vector3 worldHoveredPos = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(regionTouchedScreenPosition);
                        regionUnderMouse.enterMovePos = worldHoveredPos;
                    }
                }
            }
        }
        else
        {
            // With region interaction off, the hover highlight is cleared on every frame.
            if (regionUnderMouse != null)
            {
                regionUnderMouse.setHovered(false);
            }
        }
    }

    /// <summary>
    /// Fog is refreshed with a fade but not forced, so it is skipped when the profile has fog of
    /// war disabled. Auto-move mode is left and all interaction is re-enabled for the new phase.
    /// </summary>
    public void onPhaseChanged()
    {
        _updateFOW(true, false);

        exitAutoMoveMode();
        setUserInteractions(true);

        // Summary and BeginTurn phases also hide the stacking value and put stack depths back to
        // their defaults.
        if (GM.currentPhase.type == GamePhaseType.Summary || GM.currentPhase.type == GamePhaseType.BeginTurn)
        {
            GSM.hud.OnStackingValueHidden();
            resetStacksZ();
        }

        if (nextPhaseFocusRegion != null)
        {
            RegionView regionView = viewFor(nextPhaseFocusRegion);
            nextPhaseFocusRegion = null;
            if (regionView != null)
            {
                // The camera pans and zooms to the closest zoom level, and the region blinks using
                // the parameters set in Awake.
                MonoSingleton<CameraManager>.Instance.moveTo(regionView.transform.position, true, null);
                MonoSingleton<CameraManager>.Instance.zoomTo(SharedData.zoomMapMax, true);
                VisualEffectsManager.applyFX(regionView.gameObject, VisualFXType.Blink_A, btlBlinkFX);
            }
        }
    }

    #region Accessor
    /// <summary>
    /// Width and height are the scroll area from Start; the position is zero.
    /// </summary>
    public Rect mapSize { get { return pMapSize; } }
    /// <summary>
    /// returns a new list on each call, do not invoke in loops
    /// </summary>
    public List<RegionView> regionViews
    {
        get
        {
            // Copies the array into a new list. pRegionViews must already be built, because
            // building a list from a null array throws.
            return new List<RegionView>(pRegionViews);
        }
    }

    public void setShowActionButtonsDomain(params DomainType[] domain)
    {
        if (GSM.hud != null)
        {
            GSM.hud.setShowActionButtonsDomain(domain);
        }
    }

    /// <summary>
    /// Without a HUD, dragging from the stack viewer is reported as not allowed.
    /// </summary>
    public bool dragEnabledUnitStackViewer(DomainType domain)
    {
        if (GSM.hud == null)
        {
            return false;
        }

        return GSM.hud.dragEnabledUnitStackViewer(domain);
    }

    public void setDragDomainUnitStackViewer(params DomainType[] domain)
    {
        if (GSM.hud != null)
        {
            GSM.hud.setDragDomainUnitStackViewer(domain);
        }
    }

    public void clearDragDomainUnitStackViewer()
    {
        if (GSM.hud != null)
        {
            GSM.hud.clearDragDomainUnitStackViewer();
        }
    }

    /// <summary>
    /// Clears the hover highlight as well as both references, so the next Update sees a region
    /// change and sends a fresh enter event.
    /// </summary>
    public void resetRegionUnderMouse()
    {
        if (regionUnderMouse != null)
        {
            regionUnderMouse.setHovered(false);
        }
        regionUnderMouse = null;
        regionUnderMousePrevious = null;
    }

    /// <summary>
    /// Needs the region views to be built, because it goes through regionViews.
    /// </summary>
    public void resetStacksZ()
    {
        var regions = regionViews;
        for (int i = 0, count = regions.Count; i < count; i++)
        {
            regions[i]?.resetStacksZ();
        }
    }

    public GUIDraggedUnitStack draggedStack
    {
        // Null when there is no HUD or when nothing is being dragged from it.
        get { return GSM.hud != null ? GSM.hud.draggedStack : null; }
    }

    public void dropDraggedStack(PointerEventData eventData)
    {
        if (draggedStack == null)
        {
            return;
        }
        // The drop target is whatever region the last Update found, which may be null.
        draggedStack.droppedOn(this.regionUnderMouse, eventData);
    }


    /// <summary>
    /// For MobileUnit requests, args[0] is the Unit, args[1] an optional RegionList path, args[2]
    /// an optional endpoint type and args[3] an optional target Unit. A path of two or more regions
    /// draws a green arrow and animates the unit; otherwise the unit's stack is selected and opened
    /// in the stack viewer.
    /// </summary>
    void handleHighlightRequest(UIHighlightableElement type, params object[] args)
    {
        if (type == UIHighlightableElement.MobileUnit)
        {
            if (args.Length < 1)
                return;

            var unitHighlighted = args[0] as Unit;
            if (unitHighlighted == null)
                return;

            RegionList movePath = null;
            if (args.Length > 1)
                movePath = args[1] as RegionList;

            var highlighted = viewFor(unitHighlighted);
            if (highlighted != null)
            {
                highlightedUnitView = highlighted;
                highlighted.setSelected(true);
            }

            // Endpoint type defaults to FreeStackAnchor. SpecifiedUnit falls back to it when the
            // target unit is missing or is not in the path's last region.
            if (movePath != null && movePath.Count > 1)
            {
                List<Vector3> path = new List<Vector3>();
                RegionView rv;
                UIHighlightPathEndpoint endPointType = UIHighlightPathEndpoint.FreeStackAnchor;
                Unit endPointUnit = null;

                if (args.Length > 1)
                {
                    if (args.Length > 2)
                        endPointType = (UIHighlightPathEndpoint)args[2];
                    if (endPointType == UIHighlightPathEndpoint.SpecifiedUnit && args.Length > 3)
                    {
                        endPointUnit = args[3] as Unit;
                        if (endPointUnit == null || !movePath.last.contains(endPointUnit, false, false))
                            endPointType = UIHighlightPathEndpoint.FreeStackAnchor;
                    }
                }

                // Start path from the unit position, project the Z
                int index = 0;
                // When the unit already stands in the path's first region, the arrow starts at its
                // stack position rather than at the region view's position, and the loop skips
                // that region.
                if (highlighted != null && highlighted.region == movePath[0])
                {
                    path.Add(highlighted.transform.position.toDefaultMoveZ());
                    index = 1;
                }

                // Regions without a view are left out of the arrow. The last point is replaced
                // only if the last region has a view.
                for (int i = index; i < movePath.Count; i++)
                {
                    rv = viewFor(movePath[i]);
                    if (rv != null)
                        path.Add(rv.transform.position.toDefaultMoveZ());
                    if (rv != null && i == movePath.Count - 1 && endPointType != UIHighlightPathEndpoint.NoAnchor)
                    {
                        if (endPointType == UIHighlightPathEndpoint.FreeStackAnchor || endPointUnit == null)
                        {
                            // Compute an open anchor
                            var freeAnchorUnit = rv.region.firstFreeAnchorUnit();
                            if (freeAnchorUnit != null)
                                path[path.Count - 1] = freeAnchorUnit.mapPosition.toDefaultMoveZ();
                        }
                        else
                        {
                            var endPointView = viewFor(endPointUnit);
                            // The endpoint is moved 7 units toward the previous point on each
                            // axis. For example, a unit at (100,50) with the previous point at
                            // (80,60) ends at (93,57).
                            var offset = 7f;
                            if (endPointView != null && path.Count > 1)
                            {
                                var currUnitPos = endPointView.transform.position;
                                var prevRegionPos = path[path.Count - 2];

                                // Push the unit out of its Stack, to not hide the Movepath arrow tip
                                if (currUnitPos.x > prevRegionPos.x)
                                    currUnitPos += new Vector3(-offset, 0.0f, 0.0f);
                                else
                                    currUnitPos += new Vector3(offset, 0.0f, 0.0f);
                                if (currUnitPos.y > prevRegionPos.y)
                                    currUnitPos += new Vector3(0.0f, -offset, 0.0f);
                                else
                                    currUnitPos += new Vector3(0.0f, offset, 0.0f);

                                path[path.Count - 1] = currUnitPos.toDefaultMoveZ();
                            }
                        }
                    }
                }

                if (path.Count > 0)
                {
                    ArrowModelSO theme = UIM.theme.arrowModel;
                    // The arrow is parented to the map, and handleCancelHighlight destroys it.
                    highlightArrow = ArrowBuilder.create("Move Highlight Arrow", path, theme.model, transform);
                    highlightArrow.color = Color.green;
                }

                // Stop all units animated View
                var regions = regionViews;
                for (int i = 0, count = regions.Count; i < count; i++)
                {
                    regions[i]?.stopUnitPunchAnimations();
                }
                if (highlighted != null)
                    highlighted.animate(true);
            }
            else if (GSM.hud != null && highlighted != null)
            {
                selectStack(highlighted);
                GSM.hud.activateUnitStackViewer(true, highlighted.stacks.ToUnitStack(), true);
            }
        }
    }

    void handleCancelHighlight(UIHighlightableElement type, params object[] args)
    {
        // Both region and unit cancels remove the arrow. Clearing highlightedUnitView lets main
        // clicks reach every stack again.
        if (type == UIHighlightableElement.Region || type == UIHighlightableElement.MobileUnit)
        {
            if (highlightArrow != null)
            {
                highlightArrow.destroy();
                highlightArrow = null;
            }

            highlightedUnitView = null;
        }
    }

    /// <summary>
    /// Builds the arrow from each step's region view position, skipping regions with no view. An
    /// empty result leaves any earlier AI arrow in place; otherwise the earlier arrow is destroyed
    /// first.
    /// </summary>
    public void showAIArrow(StackPath stackPath)
    {
        if (stackPath == null)
            return;

        List<Vector3> path = new List<Vector3>();
        RegionView rv;
        for (int i = 0; i < stackPath.Count; i++)
        {
            rv = viewFor(stackPath[i].region);
            if (rv != null)
                path.Add(rv.transform.position.toDefaultMoveZ());
        }

        if (path.Count > 0)
        {
            ArrowModelSO theme = UIM.theme.arrowModel;
            if (aiArrow != null)
                hideAIArrow();

            aiArrow = ArrowBuilder.create("Move Highlight Arrow", path, theme.model, transform);
            aiArrow.color = Color.green;
        }
    }

    public void hideAIArrow()
    {
        aiArrow?.destroy();
        aiArrow = null;
    }

    /// <summary>
    /// All is refused and leaves the current value unchanged. With updateRegionViews, each view is
    /// told the new domain together with the current side.
    /// </summary>
    public void setAllowedMovingDomain(DomainType domain, bool updateRegionViews)
    {
        if (domain == DomainType.All)
        {
            return;
        }

        allowedMovingDomain = domain;
        if (updateRegionViews)
        {
            var regions = regionViews;
            for (int i = 0, count = regions.Count; i < count; i++)
            {
                regions[i]?.setAllowedMovingDomain(allowedMovingDomain, GM.currentSide);
            }
        }
    }

    /// <summary>
    /// The views are not updated on the clear, so they are refreshed only once, by the set. When
    /// the domain is All, the set is refused, so the value becomes None while the views keep their
    /// old state.
    /// </summary>
    public void setExclusiveAllowedMovingDomain(DomainType domain, bool updateRegionViews = true)
    {
        clearAllowedMovingDomain(false);
        setAllowedMovingDomain(domain, updateRegionViews);
    }

    public void clearAllowedMovingDomain(bool updateRegionViews = true)
    {
        allowedMovingDomain = DomainType.None;
        if (updateRegionViews)
        {
            var regions = regionViews;
            for (int i = 0, count = regions.Count; i < count; i++)
            {
                regions[i]?.setAllowedMovingDomain(allowedMovingDomain, GM.currentSide);
            }
        }
    }

    /// <summary>
    /// An exact match; None matches only None.
    /// </summary>
    public bool isAllowedMovingDomain(DomainType domain)
    {
        return domain == allowedMovingDomain;
    }

    public bool isBuildingMove
    {
        get
        {
            // The move counts as being built only while the stack is also at rest, so an animating
            // stack reads as not building.
            return moveManager != null && moveManager.stackAtRest && moveManager.isBuildingMove;
        }
    }

    // Local player can select units
    public void setAllowedSelectionDomain(bool state, DomainType domain)
    {
        if (allowedSelectionDomains == null)
        {
            allowedSelectionDomains = new List<DomainType>();
        }

        if (state && !allowedSelectionDomains.Contains(domain))
        {
            allowedSelectionDomains.Add(domain);
        }

        if (!state)
        {
            allowedSelectionDomains.Remove(domain);
        }
    }

    /// <summary>
    /// Leaves exactly one allowed domain.
    /// </summary>
    public void setExclusiveAllowedSelectionDomain(DomainType domain)
    {
        clearAllowedSelectionDomain();
        setAllowedSelectionDomain(true, domain);
    }

    public void clearAllowedSelectionDomain()
    {
        allowedSelectionDomains?.Clear();
    }

    /// <summary>
    /// Before any call to setAllowedSelectionDomain the list is null, and every domain is refused.
    /// </summary>
    public bool allowedSelectionDomain(DomainType domain)
    {
        if (allowedSelectionDomains == null || !allowedSelectionDomains.Contains(domain))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Index into the current AI profiles used by showDebugRegionGrade; -1 means no profile grade
    /// is shown.
    /// </summary>
    private int debugAIProfilesIndex = -1;

    /// <summary>
    /// Disabling cancels pending tooltip invokes, turns off the collider so the map stops receiving
    /// pointer events, stops both panning and hover, and clears the hover. Region move colours are
    /// cleared too unless clearRegionState is false.
    /// </summary>
    public void setUserInteractions(bool allowed = true, bool clearRegionState = true)
    {
        if (!allowed)
        {
            cancelTooltipTriggerTimer();
        }

        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            boxCollider.enabled = allowed;
        }
        mapInteraction = allowed;

        regionInteraction = allowed;
        if (!allowed)
        {
            resetRegionUnderMouse();
            if (clearRegionState)
            {
                clearRegionsMoveState();
            }
        }
    }

    /// <summary>
    /// Unlike setUserInteractions, this leaves the collider and camera panning as they are and
    /// switches only hover tracking.
    /// </summary>
    public void setRegionInteractions(bool allowed, bool clearRegionState = true)
    {
        regionInteraction = allowed;
        if (!allowed)
        {
            resetRegionUnderMouse();
            if (clearRegionState)
            {
                clearRegionsMoveState();
            }
        }
    }

    public bool userInteractions
    {
        get
        {
            // Read from the collider, so it follows setUserInteractions but not
            // setRegionInteractions.
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            return boxCollider != null && boxCollider.enabled;
        }
    }

    /// <summary>
    /// Regions without a view are skipped.
    /// </summary>
    public void displaySideColors(bool display)
    {
        RegionController controller = GM.regions;
        if (controller == null)
        {
            return;
        }

        for (int i = 0, count = controller.count; i < count; i++)
        {
            viewFor(controller[i])?.showSideColor(display);
        }
    }

    public void updateStackingInfo()
    {
        // The game watcher takes priority over the current player when the stacking overlay is
        // shown.
        Player player = GM.sc.currentGameWatcher(true) ?? GM.currentPlayer;
        RegionController controller = GM.regions;
        if (controller == null)
        {
            return;
        }

        for (int i = 0, count = controller.count; i < count; i++)
        {
            viewFor(controller[i])?.showStackingInfo(player.nationSide, stackingDisplayed);
        }
    }

    /// <summary>
    /// For example, display true with aerial false gives StackingGround; display false gives None
    /// whatever aerial is.
    /// </summary>
    public void displayStackingInfo(bool display, bool aerial = false)
    {
        stackingDisplayed = display 
            ? (aerial
                ? RegionView.ShownStackingInfo.StackingAerial
                : RegionView.ShownStackingInfo.StackingGround)
            : RegionView.ShownStackingInfo.None;

        updateStackingInfo();
    }

    #region movement
    /// <summary>
    /// Refuses an empty state list, a missing path finder or view, and a stack whose units are all
    /// fixed. Reachable regions get their state colour with saturation lowered by 0.4, and every
    /// other region view gets the MoveNotPlayable colour. pRegionViews must already be built.
    /// </summary>
    public void enterAutoMoveMode(RegionStatePair[] states, PathFinding pf, RegionAnchorUnitView view)
    {
        if (ListUtil.isNullOrEmpty(states) || pf == null || view == null || view.units.allFixed())
        {
            return;
        }

        autoMoveStates = states;
        autoMovePF = pf;
        autoMoveStackView = view;
        autoMoveStackView.OnEnterAutomove();

        autoMoveStatesDict = new Dictionary<Region, RegionState>();
        int count = states.Length;
        var visitedRegions = new HashSet<RegionView>();
        for (int i = 0; i < count; i++)
        {
            var pair = states[i];
            // If a region appears twice in the state array, the later state wins in the lookup.
            autoMoveStatesDict[pair.region] = pair.state;
            RegionView visitedRegionView = GM.regions.viewForRegion(pair.region);
            if (visitedRegionView != null)
            {
                visitedRegions.Add(visitedRegionView);
                Color color = pair.state.colorForState(false);
                visitedRegionView.setBaseColor(color.changeHSVSaturation(-0.4f));
                visitedRegionView.resetColor();

                // In debug mode each listed region shows its path-finding cost as text;
                // hideDebugInfos clears it.
                if (SharedData.debugMode && pf != null)
                {
                    visitedRegionView.setDebugInfos(pf.PathFindingCost(pair.region).ToString());
                    visitedRegionView.showDebugInfos(true);
                }
            }
        }

        count = pRegionViews.Length;
        for (int i = 0; i < count; i++)
        {
            RegionView view2 = pRegionViews[i];
            if (!visitedRegions.Contains(view2))
            {
                var defaultColor = RegionState.MoveNotPlayable.colorForState(false);
                view2.setBaseColor(defaultColor);
                view2.resetColor();
            }
        }

        IM.setMouseCursor(CursorType.AutoMove);
    }

    public void tryAutoMove(Region destRegion, PointerEventData data, RegionAnchorStructureView structureView = null, RegionAnchorUnitView stackView = null)
    {
        // Called outside a complete auto-move setup, it only makes sure the mode is cleared.
        if (!autoMoveMode)
        {
            exitAutoMoveMode();
            return;
        }

        int count = autoMoveStates.Length;

        bool moveOk = false;
        // The first state entry for the destination decides. A state that allows neither a plain
        // move nor a move with an event leaves moveOk false, and the mode stays active.
        for (int i = 0; i < count; i++)
        {
            var pair = autoMoveStates[i];
            if (pair.region == destRegion)
            {
                if (!MovementRules.MovementPossible(pair.state) && !MovementRules.MovementPossibleWithEvent(pair.state))
                {
                    break;
                }

                moveOk = true;
                break;
            }
        }

        if (moveOk)
        {
            StackPath path = autoMovePF.GetCheapestPathTo(destRegion);
            if (path != null)
            {
                string moveResult;

                // The target decides the Move overload: a structure view, another stack view to
                // join, or a free point at the pointer's world position.
                if (structureView != null)
                {
                    moveResult = autoMoveStackView.Move(path.ToRegionList, structureView, onEndMovement);
                }
                else if (stackView != null)
                {
                    moveResult = autoMoveStackView.Move(path.ToRegionList, stackView, onEndMovement);
                }
                else
                {
                    Vector3 worldTouchedPosition = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(new Vector3(data.position.x, data.position.y, 0f));
                    moveResult = autoMoveStackView.Move(path.ToRegionList, false, worldTouchedPosition, onEndMovement);
                }

                // Only a "0000" result counts as a started move. Then the next-phase button is
                // hidden, the start event is raised and the mode ends; any other result keeps
                // auto-move mode active.
                if (moveResult == "0000")
                {
                    GSM.hud.showNextPhaseButton(false);
                    onMoveStartedEvent?.Invoke(autoMoveStackView, data);
                    exitAutoMoveMode();
                }
            }
        }
    }

    public void exitAutoMoveMode()
    {
        if (!autoMoveMode)
        {
            return;
        }

        // The stack view is told to leave auto-move before its reference is cleared. Region
        // colours go back to their base colours afterwards.
        autoMovePF = null;
        autoMoveStates = null;
        autoMoveStackView.OnExitAutomove();
        autoMoveStackView = null;
        autoMoveStatesDict = null;

        int count = (pRegionViews == null ? 0 : pRegionViews.Length);
        for (int i = 0; i < count; i++)
        {
            pRegionViews[i]?.resetBaseColor();
            pRegionViews[i]?.resetColor();
        }

        IM.setMouseCursor(CursorType.Standard);
    }

    /// <summary>
    /// Returns true, with the state, only for a listed region whose state allows a move, with or
    /// without an event. Unknown regions, blocked states and inactive mode all give None.
    /// </summary>
    public bool canAutomoveTo(Region region, out RegionState destState)
    {
        if (region == null || !autoMoveMode)
        {
            destState = RegionState.None;
            return false;
        }

        if (autoMoveStatesDict.ContainsKey(region))
        {
            var state = autoMoveStatesDict[region];
            if (MovementRules.MovementPossible(state) || MovementRules.MovementPossibleWithEvent(state))
            {
                destState = state;
                return true;
            }
            destState = RegionState.None;
            return false;
        }

        destState = RegionState.None;
        return false;
    }
    #endregion

    /// <summary>
    /// Clears both the text and the visibility on every built region view.
    /// </summary>
    public void hideDebugInfos()
    {
        int count = (pRegionViews == null ? 0 : pRegionViews.Length);
        for (int i = 0; i < count; i++)
        {
            pRegionViews[i]?.setDebugInfos(string.Empty);
            pRegionViews[i]?.showDebugInfos(false);
        }
    }

    public void showHUDDebugConsole(bool state = true)
    {
        if (GSM.hud != null)
        {
            GSM.hud.showDebugConsole(state);
        }
    }

    public bool debugConsoleVisible()
    {
        return GSM.hud != null && GSM.hud.debugConsoleVisible();
    }

    protected void cancelTooltipTriggerTimer()
    {
        // CancelInvoke matches by method name, so these strings must stay equal to the tooltip
        // method names.
        CancelInvoke("showToolTip");
        CancelInvoke("showAdvancedToolTip");
    }

    /// <summary>
    /// Schedules the advanced tooltip after the configured delay, but only while a region is
    /// hovered.
    /// </summary>
    protected void showToolTip()
    {
        if (regionUnderMouse == null)
        {
            return;
        }
        Invoke("showAdvancedToolTip", SharedData.tooltipAdvancedDisplayDelay);
    }

    protected void showAdvancedToolTip()
    {
        if (regionUnderMouse == null)
        {
            return;
        }
    }

    public void construct(CommonDelegates.FloatDelegate progressCallback)
    {
        // Starts region view creation as a coroutine, so the views become available over later
        // frames.
        StartCoroutine(createRegionsCoroutine(progressCallback));
    }

    public void setBackground()
    {
        // Uses the scenario's map size, which Start may have reduced to a board area.
        float mapWidth = GM.sc.Current.mapWidth;
        float mapHeight = GM.sc.Current.mapHeight;
        background.localScale = new Vector3(mapWidth, mapHeight, 1f);
    }

    /// <summary>
    /// The water plane is enabled if at least one sea region uses the water shader. It is scaled on
    /// x and z, so a 200x100 map gives a scale of (20, 1, 10).
    /// </summary>
    public void setWaterPlane()
    {
        int count = GM.regions.count;
        bool createWaterPlane = false;

        for (int i = 0; i < count; i++)
        {
            Region region = GM.regions[i];
            if (region.domain == DomainType.Sea && region.currentTerrain.useWaterShader)
            {
                createWaterPlane = true;
                break;
            }
        }

        if (createWaterPlane)
        {
            float mapWidth = GM.sc.Current.mapWidth;
            float mapHeight = GM.sc.Current.mapHeight;
            waterPlane.localScale = new Vector3(mapWidth / waterPlaneSize, 1f, mapHeight / waterPlaneSize);
            waterPlane.gameObject.SetActive(true);
        }
        else
        {
            waterPlane.gameObject.SetActive(false);
        }
    }

    protected IEnumerator createRegionsCoroutine(CommonDelegates.FloatDelegate progressCallback)
    {
        // About 333 ms of work per slice. The check runs before each region, so a single slow
        // region can make a slice run longer.
        const long frameDurationMilliseconds = 1000L / 3; // 3 fps

        var stopWatch = new Stopwatch();
        stopWatch.Start();
        progressCallback?.Invoke(0.1f);

        int count = GM.regions.count;
        RegionController regions = GM.regions;
        if (regions == null)
        {
            yield break;
        }

        List<RegionView> tmpRegionViews = new List<RegionView>();
        for (int i = 0; i < count; i++)
        {
            if (stopWatch.ElapsedMilliseconds > frameDurationMilliseconds)
            {
                // Yields one frame, then reports progress of at least 0.1. For example, region 150
                // of 600 reports 0.25, while region 30 of 600 reports 0.1 instead of 0.05.
                yield return null;
                if (progressCallback != null)
                {
                    float progres = Mathf.Max(0.1f, (((float)i) / ((float)count)));
                    progressCallback(progres);
                }
                stopWatch.Reset();
                stopWatch.Start();
            }

            Region region = regions[i];
            // Off-board regions and failed prefab loads get no view and are left out of
            // pRegionViews.
            if (region == null || region.offBoard)
            {
                continue;
            }

            RegionView view = constructRegionView(region.currentTerrain);
            if (view == null)
            {
                continue;
            }
            // The view gets its region first. Blockade, siege and battle status are then
            // recomputed from the rules and the view is registered before its mesh, anchors and
            // colour are built.
            view.setRegion(region);

            PhaseSiege.SetBlockade(region, SiegeRules.VerifyBlockade(region));
            PhaseSiege.SetSiege(region, SiegeRules.IsInSiege(region, GM.sc));

            GM.sc.updateBattleStatus(region, true);

            regions.registerView(view, region);

            view.updateTexture();
            view.createMesh();
            view.createExistingAnchorsView();
            view.updateAnchorsView(false);
            tmpRegionViews.Add(view);
            view.updateColor();

            // Regions already in battle get their stacks taken out of structures for the battle.
            if (region.isInBattle)
            {
                RegionController.OutOfStructureForBattle(view);
            }
        }
        // Assigned only after every region is done. Until then, the null checks elsewhere treat
        // the map as having no views.
        pRegionViews = tmpRegionViews.ToArray();
        onMapLoaded?.Invoke();
        MonoSingleton<GlobalManager>.Instance.CheckGameState(false);
        progressCallback?.Invoke(1f);
        stopWatch.Stop();
    }

    public void onGamePaused()
    {
        // Snapshot compared on resume to detect a fog setting changed in the pause menu.
        userProfileFOWEnabled = GM.userProfile.enableFogOfWar;
    }

    public void onGameResumed()
    {
        /// update fog of war if needed
        if (userProfileFOWEnabled != GM.userProfile.enableFogOfWar)
        {
            // Forced, so the update also runs when fog was just turned off. That takes the no-fog
            // branch and removes fog from every region, without a fade.
            _updateFOW(false, true);
            userProfileFOWEnabled = GM.userProfile.enableFogOfWar;
        }
    }

    // Events Handlers;
    /// Left Button
    public void onClickDownMain(PointerEventData data)
    {
        // Checks the press point in priority order: unit stack, structure, production anchor, then
        // empty board. The "world" position is still in screen pixels; getRegionAnchorViewTouched
        // converts it. For a computer player, the stack is reported but not focused for movement.
        bool isPC = GM.currentPlayer.isComputer;

        // Cleared first, so a release cannot match a structure pressed on an earlier click.
        onClickedDownStructureView = null;

        // Nothing is done while a stack is animating or map interaction is off.
        if (!moveManager.stackAtRest || !mapInteraction)
        {
            return;
        }

        Vector3 worldClickedPos = new Vector3(data.pressPosition.x, data.pressPosition.y, 0f);
        RegionAnchorView viewTouched;

        // Check unitsStacks under worldClickedPos
        viewTouched = getRegionAnchorViewTouched(worldClickedPos, RegionAnchorType.UnitsStack);
        if (viewTouched is RegionAnchorUnitView unitView)
        {
            // While a highlight request is active, only the highlighted stack can be focused here.
            if (highlightedUnitView == null || unitView == highlightedUnitView)
            {
                if (regionUnderMouse != null)
                {
                    regionUnderMouse.setHovered(false);
                }

                if (!isPC)
                {
                    // Note: Drag&Drop End with UI elements 
                    moveManager.UnitFocused(unitView, allowedMovingDomain, GM.currentPlayer.owns(unitView.units), GM.phases.currentPhaseType);
                }

                onUnitStackClicked?.Invoke(unitView);

                // Selection of a unitView to the debugConsole
                if (GSM.hud != null && GSM.hud.debugConsoleVisible())
                {
                    GSM.hud.debugConsole.addStack(unitView.units);
                }

                return;
            }
        }

        // Check structures under worldClikedPos
        viewTouched = getRegionAnchorViewTouched(worldClickedPos, RegionAnchorType.Structure);
        // A structure press only records the view for the release handler and, when the debug
        // console is open, adds the structure to it.
        if (viewTouched != null)
        {
            // Store structure
            onClickedDownStructureView = (RegionAnchorStructureView)viewTouched;
            Structure structure = ((RegionAnchorStructure)viewTouched.getAnchor())?.structure;
            if (structure == null)
            {
                return;
            }

            // Selection of a structure to the debugConsole
            if (GSM.hud != null && GSM.hud.debugConsoleVisible())
            {
                GSM.hud.debugConsole.addModel(structure);
            }
        }
        else
        {
            // Check production view
            viewTouched = getRegionAnchorViewTouched(worldClickedPos, RegionAnchorType.Production);
            // A production press drops any stack selection and remembers the production anchor for
            // the release.
            if (viewTouched != null)
            {
                unSelectStack();

                pLastSelectedProduction = (RegionAnchorProduction)(((RegionAnchorProductionView)viewTouched).getAnchor());
            }
            else
            {
                // Drag&Drop on the screen
                RegionView regionView = null;
                // A press on empty board raises the region events for the hovered region and
                // starts a camera drag, which OnDrag then pans.
                regionView = regionUnderMouse;

                // Main pointer selection
                if (regionView != null)
                {
                    onRegionClicked?.Invoke(regionView, data);
                    onRegionSelected?.Invoke(regionView.region, data);
                }

                // Hide selected stack
                unSelectStack();

                // Update main pointer dragging state
                isDraggingScreen = true;
                hasDraggedOrPinched = false;

                // Selection of a regionView to the debugConsole
                if (regionUnderMouse != null && GSM.hud != null && GSM.hud.debugConsoleVisible())
                {
                    GSM.hud.debugConsole.addModel(regionUnderMouse.region);
                }
            }
        }
    }

    public void onClickUpMain(PointerEventData data)
    {
        bool isPC = GM.currentPlayer.isComputer;
        // Releases are ignored while a stack is animating.
        if (!moveManager.stackAtRest)
        {
            return;
        }

        Vector3 worldClickedPos = new Vector3(data.position.x, data.position.y, 0f);
        // One test covers all three anchor types, and the frontmost hit decides which branch runs.
        RegionAnchorView viewTouched = getRegionAnchorViewTouched(worldClickedPos, RegionAnchorType.UnitsStack, RegionAnchorType.Structure, RegionAnchorType.Production);

        if (viewTouched != null && viewTouched.getAnchor().type == RegionAnchorType.UnitsStack)
        {
            RegionAnchorUnitView rauv = ((RegionAnchorUnitView)viewTouched);
            // Unit Stack clicked active on automove response
            if (autoMoveMode && rauv != autoMoveStackView)
            {
                tryAutoMove(rauv.region, data, null, rauv);
                return;
            }

            // Read before EndPlanningMove, which ends any move planning, so the check below can
            // tell a plain click from the end of a drag.
            bool wasBuildingMove = moveManager.isBuildingMove;

            moveManager.EndPlanningMove(rauv);

            // Unit stack clicked, display units at this region
            if ((!wasBuildingMove && moveManager.lastSelectedUnitSelected && moveManager.movingView == viewTouched) || rauv.units.Any(u => u.ModificatorList.hasEffect(ModificatorEffectType.ExaminableByEnemy)))
            {
                selectStack(rauv);

                if (GSM.hud != null)
                {
                    GSM.hud.activateUnitStackViewer(true, moveManager.unit, true);
                }

                onUnitStackSelected?.Invoke(rauv.units, data);
            }
        }
        // structure clicked, display structure infos
        else if (viewTouched != null && viewTouched.getAnchor().type == RegionAnchorType.Structure)
        {
            // In auto-move mode, a structure click tries to move into that structure. Otherwise
            // the info panel opens only when the same structure was pressed, the current player is
            // human and owns the structure's nation, and showInfosStructure is set.
            RegionAnchorStructureView rav = viewTouched as RegionAnchorStructureView;
            if (autoMoveMode)
            {
                tryAutoMove(rav.region, data, rav);
                return;
            }
            else
            {
                Structure structure = ((RegionAnchorStructure)viewTouched.getAnchor())?.structure;
                if (structure == null)
                {
                    return;
                }

                unSelectStack();

                // Display structure's infos
                if ((RegionAnchorStructureView)viewTouched == onClickedDownStructureView)
                {
                    onStructureClicked?.Invoke((RegionAnchorStructureView)viewTouched);

                    if (!isPC && GM.currentPlayer.owns(structure.Nation))
                    {
                        GM.structures.currentSelected = structure;
                        if (showInfosStructure)
                        {
                            MonoSingleton<GlobalManager>.Instance.showStructureInfos();
                        }
                    }
                }
            }
            // End Drag on structure
            moveManager.EndPlanningMove((RegionAnchorStructureView)viewTouched);
        }
        else if (viewTouched != null && viewTouched.getAnchor().type == RegionAnchorType.Production
            && pLastSelectedProduction == (RegionAnchorProduction)((RegionAnchorProductionView)viewTouched).getAnchor())
        {
            // Releasing on the same production anchor that was pressed shows its units in
            // production, when there are any.
            UnitStack stack = pLastSelectedProduction.unitsInProduction;
            if (!Util.isNullOrEmpty(stack))
            {
                GSM.hud.activateUnitStackViewer(true, stack, true);
            }
            onUnitStackSelected?.Invoke(stack, data);
            unSelectStack();
        }
        else
        {
            // A release on empty board ends move planning at the region under the pointer, which
            // may be null, and at the matching world point.
            RegionView touched = getRegionViewTouched(worldClickedPos, regionUnderMouse);
            if (touched != null && autoMoveMode)
            {
                tryAutoMove(touched.region, data);
                return;
            }

            moveManager.EndPlanningMove(touched?.region, MonoSingleton<CameraManager>.Instance.screenToWorldPoint(worldClickedPos));
        }

        // A stack no longer at rest means this release started a move, so the end callback is set
        // before the start event is raised.
        if (!moveManager.stackAtRest)
        {
            GSM.hud.showNextPhaseButton(false);
            moveManager.onEndMovement = onEndMovement;
            onMoveStartedEvent?.Invoke(moveManager.movingView, data);
        }

        // Region move colours are cleared whenever a moving domain is set, whether or not a move
        // started.
        if (allowedMovingDomain != DomainType.None)
        {
            clearRegionsMoveState();
        }

        moveManager.UnitFocusedCancel();

        // Zoom to location
        if (isDraggingScreen && data.clickCount == 2)
        {
            moveTo(MonoSingleton<CameraManager>.Instance.screenToWorldPoint(data.position), MonoSingleton<CameraManager>.Instance.orthographicSize * SharedData.mapDoubleClickZoomDelta, true);
        }

        // Drag state and cursor are reset on every release that was not handled by an auto-move.
        isDraggingScreen = false;
        hasDraggedOrPinched = false;
        IM.setMouseCursor(CursorType.Standard);
    }

    /// <summary>
    /// Records the structure view under the press, if any, so the alternative release can insist on
    /// the same structure.
    /// </summary>
    public void onClickDownAlternative(PointerEventData data)
    {
        onClickedDownStructureView = null;

        Vector3 worldClickedPos = new Vector3(data.pressPosition.x, data.pressPosition.y, 0f);

        RegionAnchorView viewTouched = getRegionAnchorViewTouched(worldClickedPos, RegionAnchorType.Structure);
        if (viewTouched != null)
        {
            onClickedDownStructureView = (RegionAnchorStructureView)viewTouched;
        }
    }

    void onClickUpAlternative(PointerEventData data)
    {
        // Handles the alternative button on release: on the current human player's own stack it
        // toggles auto-move and selects the stack, on a structure it shows structure info, and on
        // empty board it shows region info.
        Vector3 worldClickedPos = new Vector3(data.position.x, data.position.y, 0f);
        RegionAnchorView viewTouched = getRegionAnchorViewTouched(worldClickedPos, RegionAnchorType.Structure, RegionAnchorType.UnitsStack);
        if (viewTouched != null)
        {
            // get view type
            var anchor = viewTouched.getAnchor();
            if (anchor == null)
            {
                return;
            }
            switch (anchor.type)
            {
                case RegionAnchorType.UnitsStack:
                    RegionAnchorUnitView unitView = viewTouched as RegionAnchorUnitView;
                    if ((GM.currentSide.owns(unitView.units) && GM.currentPlayer.isHuman))
                    {
                        // Auto-move can start only in a controllable movement phase with a moving
                        // domain set.
                        if (GM.currentPhase.isControllableMovementPhase && allowedMovingDomain != DomainType.None)
                        {
                            hideDebugInfos();

                            if (!moveManager.stackAtRest)
                            {
                                return;
                            }

                            // stop auto move mode if current unit stack view clicked
                            if (autoMoveMode && unitView == autoMoveStackView)
                            {
                                exitAutoMoveMode();
                                return;
                            }

                            // The stack must be able to move in the phase's move domain.
                            // MovementMode states are computed for it, and the mode starts only if
                            // at least one state comes back.
                            if (unitView.units.hasMoveDomain(GM.phases.currentMoveDomain))
                            {
                                if (!autoMoveMode || unitView != autoMoveStackView)
                                {
                                    if (autoMoveMode)
                                    {
                                        exitAutoMoveMode();
                                    }
                                    RegionStatePair[] states = MovementRules.GetStatesForStackMovement(unitView, (MovementPhase)GM.currentPhase, out PathFinding pf);
                                    if (ListUtil.isNotEmpty(states))
                                    {
                                        enterAutoMoveMode(states, pf, unitView);
                                    }
                                }
                            }
                        }

                        // Selection also happens outside movement phases, but only for stacks the
                        // current side owns.
                        if (unitView != selectedStackView)
                        {
                            selectStack(unitView);

                            if (GSM.hud != null)
                            {
                                GSM.hud.activateUnitStackViewer(true, unitView.units, true);
                            }

                            onUnitStackSelected?.Invoke(unitView.units, data);
                        }
                    }
                    break;

                case RegionAnchorType.Structure:
                    exitAutoMoveMode();

                    // Check if the structure stack has been clicked before
                    if ((RegionAnchorStructureView)viewTouched != onClickedDownStructureView)
                    {
                        return;
                    }

                    Structure structure = ((RegionAnchorStructure)anchor)?.structure;
                    if (structure == null)
                    {
                        return;
                    }

                    if (GSM.hud != null)
                    {
                        GSM.hud.showInfoStructure(structure, true);
                    }
                    break;
            }
        }
        else
        {
            // A click on empty board always leaves auto-move, and shows info only for a playable
            // region.
            exitAutoMoveMode();
            RegionView rv = getRegionViewTouched(worldClickedPos, null);
            if (rv != null && rv.playable && GSM.hud != null)
            {
                GSM.hud.showInfoRegion(rv.region, true);
            }
        }
    }

    void onEndMovement(RegionAnchorUnitView anchor, bool noMoveError)
    {
        // In tutorials, the next-phase button stays hidden after a move.
        if (!GM.currentScenario.tutorial)
        {
            GSM.hud.showNextPhaseButton(true);
        }

        // Collects the stacks the moved view now holds, once the movement has ended.
        UnitStack unitStack = anchor.stacks.ToUnitStack();

        // Trigger events
        onMoveEndedEvent?.Invoke(anchor, null);

        MonoSingleton<UserActionsManager>.Instance.onStackMoved(unitStack, anchor.region);
    }

    public void selectStack(RegionAnchorUnitView view)
    {
        // Null is ignored, so the current selection stays. Otherwise the old view is deselected
        // first, which keeps a single selection.
        if (view == null)
        {
            return;
        }
        if (selectedStackView != null)
        {
            selectedStackView.setSelected(false);
        }
        selectedStackView = view;
        selectedStackView.setSelected(true);
    }

    public void unSelectStack()
    {
        // The visual selection is always dropped. The rest depends on whether the MovementManager
        // had a selection to reset; if it did not, the last production anchor's units are reported
        // as deselected.
        selectedStackView?.setSelected(false);
        selectedStackView = null;

        if (moveManager.ResetSelection())
        {
            if (GSM.hud != null)
            {
                GSM.hud.activateUnitStackViewer(false, null, true);
            }

            exitAutoMoveMode();
            hideDebugInfos();

            onUnitStackDeselected?.Invoke(moveManager.movingView.units, null);
        }
        else if (pLastSelectedProduction != null)
        {
            onUnitStackDeselected?.Invoke(pLastSelectedProduction.unitsInProduction, null);
        }
    }

    public void addHoveredAlliedViewDuringMove(RegionAnchorUnitView view)
    {
        // Only recorded while a move is being built, and the moving view itself is ignored.
        if ((view == null) || !isBuildingMove || (moveManager.movingView == view))
            return;

        if (hoveredAlliedViewsDuringMove == null)
            hoveredAlliedViewsDuringMove = new List<RegionAnchorUnitView>();

        if (!hoveredAlliedViewsDuringMove.Contains(view))
            hoveredAlliedViewsDuringMove.Add(view);
    }

    public void removeHoveredAlliedViewDuringMove(RegionAnchorUnitView view)
    {
        // Removing a view that was never added changes nothing.
        if (view == null || ListUtil.isNullOrEmpty(hoveredAlliedViewsDuringMove))
            return;

        hoveredAlliedViewsDuringMove.Remove(view);
    }

    #region IPointerUpHandler implementation
    public void OnPointerDown(PointerEventData data)
    {
        // Buttons that map to neither main nor alternative selection are ignored.
        if (InputManager.selectionMode(data.button) == SelectionModeType.Main)
        {
            onClickDownMain(data);
        }
        else if (InputManager.selectionMode(data.button) == SelectionModeType.Alternative)
        {
            onClickDownAlternative(data);
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        if (InputManager.selectionMode(data.button) == SelectionModeType.Main)
        {
            onClickUpMain(data);
        }
        else if (InputManager.selectionMode(data.button) == SelectionModeType.Alternative)
        {
            onClickUpAlternative(data);
        }
    }

    #endregion

    // Events
    public void onUnitStackDestroyed(RegionAnchorUnitView view)
    {
        // The field is cleared first, so unSelectStack does not call setSelected on the destroyed
        // view.
        if (selectedStackView == view)
        {
            selectedStackView = null;
            unSelectStack();
        }
    }

    public void enableBorderPan(bool enable)
    {
        // Edge panning only; keyboard panning is not affected.
        allowBorderPan = enable;
    }

    #region Drag and Drop
    public void OnDrag(PointerEventData data)
    {
        // Starts move planning, extends the planned path, or pans the camera, depending on the
        // state below.
        hasDraggedOrPinched = true;

        // Planning starts once the focused stack is at rest, the pointer has moved at least
        // defaultDraggingDistance screen pixels from the press, and the current player owns a
        // stack that can move in the allowed domain.
        if (moveManager.stackAtRest && !moveManager.isBuildingMove 
        && moveManager.isFocusingUnit
        && (Vector3.Distance(data.pressPosition, data.position) >= SharedData.defaultDraggingDistance)
        && (moveManager.movingView != null) 
        && GM.currentPlayer.owns(moveManager.movingView.units) && moveManager.movingView.units.hasMoveDomain(allowedMovingDomain))
        {
            // Starting a plan leaves auto-move, removes the highlight arrow, resets the allied
            // hover list, clears the hover highlight, colours regions by whether they accept the
            // stack, and drops the visual selection.
            exitAutoMoveMode();
            moveManager.showPath = true;
            moveManager.showMessage = true;
            moveManager.StartPlanningMove(true);
            if (highlightArrow != null)
            {
                highlightArrow.destroy();
                highlightArrow = null;
            }
            if (hoveredAlliedViewsDuringMove != null)
            {
                hoveredAlliedViewsDuringMove.Clear();
            }
            else
            {
                hoveredAlliedViewsDuringMove = new List<RegionAnchorUnitView>();
            }


            if (regionUnderMouse != null)
            {
                regionUnderMouse.setHovered(false);
            }

            updateAuthorizedMoveState(moveManager.movingStack);
            unSelectStack();
        }
        else if (moveManager.stackAtRest && moveManager.isBuildingMove 
            && regionUnderMouse != null && regionUnderMouse != moveManager.lastAddCandidate)
        {
            if (ListUtil.isNullOrEmpty(hoveredAlliedViewsDuringMove))
            {
                moveManager.Add(regionUnderMouse);
            }

            updateAuthorizedMoveState(moveManager.movingStack);
            SharedData.updateCursor(regionUnderMouse.region.state, autoMoveMode);
        }

        // Only a drag that began on empty board pans, and never during a pinch.
        if (isDraggingScreen && !isPinchingScreen)
        {
            // Note: Pan camera (main pointer)
            Rect bounds = pMapSize;
            onDragMap(data.delta, new Vector3(data.position.x, data.position.y), bounds, loop);
        }
    }
    #endregion

    #region map Movement
    #region OnScroll
    public void OnScroll(PointerEventData data)
    {
        // Scrolling outside the game view is ignored.
        if (!MonoSingleton<CameraManager>.Instance.isInScreen(data.position))
        {
            return;
        }

        hasDraggedOrPinched = true;

        Rect bounds = pMapSize;

        Vector3 mousePosition = data.position;
        Vector3 oldWorldPosition = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(mousePosition);

        float oldOrthographicSize = MonoSingleton<CameraManager>.Instance.current.orthographicSize;
        // One scroll step shrinks the size by the sensitivity. For example, size 60, delta 1 and
        // sensitivity 5 give 55.
        float newOrthographicSize = oldOrthographicSize - data.scrollDelta.y * SharedData.zoomMouseSensibility;

        MonoSingleton<CameraManager>.Instance.zoomTo(newOrthographicSize, false);

        // After zooming, the world point that was under the cursor has moved on screen. Panning by
        // the difference puts it back under the cursor, so the zoom is centred on the cursor.
        Vector3 newScreenPosition = MonoSingleton<CameraManager>.Instance.worldToScreenPoint(oldWorldPosition);

        onDragMap(mousePosition - newScreenPosition, mousePosition, bounds);
    }
    #endregion

    #region Drag and Pinch
    /// <summary>
    /// deltaScreenPoint is how far the content should move, in pixels. It is turned into a world
    /// delta from two screen points, and the camera moves the opposite way. Each axis is clamped so
    /// the view edges stay inside bounds centred on the origin: side 3 is the bottom, 1 the top, 0
    /// the left and 2 the right.
    /// </summary>
    public void onDragMap(Vector2 deltaScreenPoint, Vector3 mousePosition, Rect bounds, bool horizontalLoop = false)
    {
        var worldCenter = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(mousePosition);
        var worldEndDragPoint = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(new Vector3(
            mousePosition.x - deltaScreenPoint.x,
            mousePosition.y - deltaScreenPoint.y,
            mousePosition.z));

        // In loop mode the region views are moved sideways instead of the camera, each by the
        // screen delta converted at its own position, and views that leave the bounds are wrapped.
        if (pRegionViews != null && horizontalLoop)
        {
            for (int i = 0, count = pRegionViews.Length; i < count; i++)
            {
                RegionView regionView = pRegionViews[i];
                if (regionView == null)
                {
                    continue;
                }
                Vector3 regionPos = regionView.position;
                Vector3 ptCentre = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(MonoSingleton<CameraManager>.Instance.worldToScreenPoint(regionPos) + new Vector3(deltaScreenPoint.x, deltaScreenPoint.y));
                ptCentre.y = regionPos.y;
                regionView.setRegionPosition(ptCentre);
                checkRegionViewOutOfMapBounds(regionView, bounds);
            }
        }

        float deltaY = worldCenter.y - worldEndDragPoint.y;

        // avoid vertical out of bounds
        if (deltaY > 0)
        {
            // bottom
            if (MonoSingleton<CameraManager>.Instance.getSides()[3].y - deltaY < (bounds.y - bounds.height) / 2)
            {
                deltaY = -((bounds.y - bounds.height) / 2 - MonoSingleton<CameraManager>.Instance.getSides()[3].y);
            }
            MonoSingleton<CameraManager>.Instance.moveTo(new Vector3(MonoSingleton<CameraManager>.Instance.localPosition.x, MonoSingleton<CameraManager>.Instance.localPosition.y - deltaY, MonoSingleton<CameraManager>.Instance.localPosition.z), false, null);
        }
        // top
        else if (deltaY < 0)
        {
            if ((MonoSingleton<CameraManager>.Instance.getSides()[1].y - deltaY) > (bounds.height / 2))
            {
                deltaY = -(bounds.height / 2 - MonoSingleton<CameraManager>.Instance.getSides()[1].y);
            }
            MonoSingleton<CameraManager>.Instance.moveTo(new Vector3(MonoSingleton<CameraManager>.Instance.localPosition.x, MonoSingleton<CameraManager>.Instance.localPosition.y - deltaY, MonoSingleton<CameraManager>.Instance.localPosition.z), false, null);
        }

        // In loop mode the horizontal scroll has already happened through the region views, so the
        // camera's x is left alone.
        if (horizontalLoop)
        {
            return;
        }

        // avoid horizontal out of bounds
        float deltaX = worldCenter.x - worldEndDragPoint.x;
        if (deltaX > 0)
        {
            if (MonoSingleton<CameraManager>.Instance.getSides()[0].x - deltaX < (bounds.x - bounds.width) / 2)
            {
                deltaX = -((bounds.x - bounds.width) / 2 - MonoSingleton<CameraManager>.Instance.getSides()[0].x);
            }
            MonoSingleton<CameraManager>.Instance.moveTo(new Vector3(MonoSingleton<CameraManager>.Instance.localPosition.x - deltaX, MonoSingleton<CameraManager>.Instance.localPosition.y, MonoSingleton<CameraManager>.Instance.localPosition.z), false, null);
        }
        else if (deltaX < 0)
        {
            if ((MonoSingleton<CameraManager>.Instance.getSides()[2].x - deltaX) > (bounds.width / 2))
            {
                deltaX = -(bounds.width / 2 - MonoSingleton<CameraManager>.Instance.getSides()[2].x);
            }
            MonoSingleton<CameraManager>.Instance.moveTo(new Vector3(MonoSingleton<CameraManager>.Instance.localPosition.x - deltaX, MonoSingleton<CameraManager>.Instance.localPosition.y, MonoSingleton<CameraManager>.Instance.localPosition.z), false, null);
        }

    }

    public void onPinchMap()
    {
        // Also called from Update only with two touches; this check guards other callers.
        if (Input.touchCount != 2)
            return;

        hasDraggedOrPinched = true;

        Vector2 touchZero = Input.touches[0].position;
        Vector2 touchOne = Input.touches[1].position;
        Vector3 midPoint = new Vector3((touchZero.x + touchOne.x) / 2, (touchZero.y + touchOne.y) / 2, 0f);
        float distTouch = Mathf.Sqrt(Mathf.Pow(touchZero.x - touchOne.x, 2) + Mathf.Pow(touchZero.y - touchOne.y, 2));

        if (!isPinchingScreen)
        {
            pStartPinchCenter = midPoint;
            pStartPinchDistance = distTouch;
            pStartPinchZoom = MonoSingleton<CameraManager>.Instance.orthographicSize;
            pStratPinchWorldCenter = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(pStartPinchCenter);
            isPinchingScreen = true;
        }

        // Zoom scales with the change in finger distance. For example, start distance 200, current
        // 300 and start size 60 give factor 1.5 and size 40.
        float pinchFactor = distTouch / pStartPinchDistance;
        float newSize = pStartPinchZoom / pinchFactor;
        MonoSingleton<CameraManager>.Instance.zoomTo(newSize, false);

        Vector3 newScreenPosition = MonoSingleton<CameraManager>.Instance.worldToScreenPoint(pStratPinchWorldCenter);
        // Keeping the start world centre under the current midpoint makes moving the two fingers
        // together pan the map.
        onDragMap(midPoint - newScreenPosition, midPoint, pMapSize);
    }
    #endregion

    public void onZoom(float delta, Rect bounds = default, bool horizontalLoop = false)
    {
        // An unset Rect equals default, so callers get the board's scroll area.
        if (bounds == default)
        {
            bounds = pMapSize;
        }

        // inverseMapZoom flips the direction of delta. zoomMin is the larger orthographic size
        // (widest view) and zoomMax the smaller, so the size is clamped to the range between them.
        // For example, size 50, delta 2 and param -5 give 40, raised to 45 if zoomMax is 45.
        float param = (SharedData.inverseMapZoom) ? SharedData.zoomMouseSensibility : -SharedData.zoomMouseSensibility;
        float zoomMax = SharedData.zoomMapMax;
        float zoomMin = SharedData.zoomMapMin;

        if (MonoSingleton<CameraManager>.Instance.orthographicSize + delta * param > zoomMin)
        {
            MonoSingleton<CameraManager>.Instance.zoomTo(zoomMin, false);
        }
        else if (MonoSingleton<CameraManager>.Instance.orthographicSize + delta * param < zoomMax)
        {
            MonoSingleton<CameraManager>.Instance.zoomTo(zoomMax, false);
        }
        else
        {
            MonoSingleton<CameraManager>.Instance.zoomTo(MonoSingleton<CameraManager>.Instance.orthographicSize + delta * param, false);
        }

        // Update LOD
        pMapLOD = 1f - ((MonoSingleton<CameraManager>.Instance.orthographicSize - zoomMax) / (zoomMin - zoomMax));

        // After the zoom, at most one side per axis is pushed back inside the bounds, top before
        // bottom and left before right.
        if (MonoSingleton<CameraManager>.Instance.getSides()[1].y > (bounds.height / 2))
        {
            float offset = MonoSingleton<CameraManager>.Instance.getSides()[1].y - (bounds.height / 2);
            Vector3 pos = new Vector3(MonoSingleton<CameraManager>.Instance.localPosition.x, MonoSingleton<CameraManager>.Instance.localPosition.y - offset, MonoSingleton<CameraManager>.Instance.localPosition.z);
            MonoSingleton<CameraManager>.Instance.moveTo(pos, false, null);
        }
        else if (MonoSingleton<CameraManager>.Instance.getSides()[3].y < (bounds.y - bounds.height) / 2) 
        {
            float offset = MonoSingleton<CameraManager>.Instance.getSides()[3].y - ((bounds.y - bounds.height) / 2);
            Vector3 pos = new Vector3(MonoSingleton<CameraManager>.Instance.localPosition.x, MonoSingleton<CameraManager>.Instance.localPosition.y - offset, MonoSingleton<CameraManager>.Instance.localPosition.z);
            MonoSingleton<CameraManager>.Instance.moveTo(pos, false, null);
        }

        if (horizontalLoop)
        {
            return;
        }

        if (MonoSingleton<CameraManager>.Instance.getSides()[0].x < (bounds.x - bounds.width) / 2) 
        {
            float offset = MonoSingleton<CameraManager>.Instance.getSides()[0].x - ((bounds.x - bounds.width) / 2);
            Vector3 pos = new Vector3(MonoSingleton<CameraManager>.Instance.localPosition.x - offset, MonoSingleton<CameraManager>.Instance.localPosition.y, MonoSingleton<CameraManager>.Instance.localPosition.z);
            MonoSingleton<CameraManager>.Instance.moveTo(pos, false, null);
        }
        else if (MonoSingleton<CameraManager>.Instance.getSides()[2].x > bounds.width / 2)
        {
            float offset = MonoSingleton<CameraManager>.Instance.getSides()[2].x - (bounds.width / 2);
            Vector3 pos = new Vector3(MonoSingleton<CameraManager>.Instance.localPosition.x - offset, MonoSingleton<CameraManager>.Instance.localPosition.y, MonoSingleton<CameraManager>.Instance.localPosition.z);
            MonoSingleton<CameraManager>.Instance.moveTo(pos, false, null);
        }
    }

    public void moveTo(Vector3 destination, bool withAnim = true, DG.Tweening.TweenCallback callback = null)
    {
        // Clamped at the current zoom, so the view edges stay inside the board after the move.
        Vector3 correctedCenter = correctCameraPosition(destination);
        MonoSingleton<CameraManager>.Instance.moveTo(correctedCenter, withAnim, callback);
    }

    /// <summary>
    /// frames the specified regions
    /// </summary>
    /// <param name="regions"></param>
    public void frameRegions(List<Region> regions)
    {
        // Frames the bounding box of the given regions and zooms to fit it with a 20% margin. The
        // NaN and infinity guards send the centre to 0 when the regions give no finite box.
        if (ListUtil.isNullOrEmpty(regions))
        {
            return;
        }

        int count = regions.Count;
        float minX = float.PositiveInfinity;
        float minY = float.PositiveInfinity;
        float maxX = float.NegativeInfinity;
        float maxY = float.NegativeInfinity;
        for (int i = 0; i < count; i++)
        {
            Region region = regions[i];
            Vector2 maxPoint = region.MaxPoint;
            if (maxPoint.x > maxX)
            {
                maxX = maxPoint.x;
            }
            if (maxPoint.y > maxY)
            {
                maxY = maxPoint.y;
            }
            Vector2 minPoint = region.MinPoint;
            if (minPoint.x < minX)
            {
                minX = minPoint.x;
            }
            if (minPoint.y < minY)
            {
                minY = minPoint.y;
            }
        }

        Vector2 camCentre = new Vector2((minX + maxX) / 2f, (minY + maxY) / 2f);
        if (float.IsInfinity(camCentre.x) || float.IsNaN(camCentre.x))
        {
            camCentre.x = 0f;
        }
        if (float.IsInfinity(camCentre.y) || float.IsNaN(camCentre.y))
        {
            camCentre.y = 0f;
        }
        moveTo(camCentre);

        float aspectRatio = (float)Screen.width / (float)Screen.height;
        float sizeY = maxY - camCentre.y;
        float sizeX = maxX - camCentre.x;

        float camSize;
        // If the box's half height, widened to screen aspect, reaches past maxX, height decides
        // the zoom; otherwise width does. For example, a box with x 0..100 and y 0..40 at aspect
        // 1.78: 50 + 20*1.78 = 85.6 stays inside 100, so size = 50*1.2/1.78 ≈ 33.7.
        if (camCentre.x + (sizeY * aspectRatio) > maxX)
        {
            camSize = sizeY * 1.2f;
        }
        else
        {
            camSize = (sizeX * 1.2f) / aspectRatio;
        }

        // Check out of map
        Vector3 destination = correctCameraPosition(camCentre, camSize);
        MonoSingleton<CameraManager>.Instance.moveTo(destination, true, null);
        MonoSingleton<CameraManager>.Instance.zoomTo(camSize, true);
    }

    public Vector3 moveTo(Vector3 destination, float zoomFactor, bool withAnim = true, DG.Tweening.TweenCallback callback = null)
    {
        // Clamps for the target orthographic size, then moves and zooms, both animated or both
        // not. Returns the clamped position.
        Vector3 pos = correctCameraPosition(destination, zoomFactor);

        MonoSingleton<CameraManager>.Instance.moveTo(pos, withAnim, callback);
        MonoSingleton<CameraManager>.Instance.zoomTo(zoomFactor, withAnim);
        return pos;
    }

    public void resetCamera()
    {
        // Centres on the origin at the widest allowed zoom.
        moveTo(Vector3.zero, SharedData.zoomMapMin);
    }

    public Vector3 correctCameraPosition(Vector3 candidatePos, float zoomFactor)
    {
        // Apply Zoom to know mapSizeBounds
        float oldSize = MonoSingleton<CameraManager>.Instance.orthographicSize;
        MonoSingleton<CameraManager>.Instance.zoomTo(zoomFactor, false);

        Vector3 pos = correctCameraPosition(candidatePos);

        // Back to old zoom
        MonoSingleton<CameraManager>.Instance.zoomTo(oldSize, false);
        return pos;
    }

    public Vector3 correctCameraPosition(Vector3 candidatePos)
    {
        // Avoid out of bounds
        Vector3 camCentre = MonoSingleton<CameraManager>.Instance.localPosition;

        // Vertical
        Vector3[] viewSides = MonoSingleton<CameraManager>.Instance.getSides();
        float deltaY = candidatePos.y - camCentre.y;

        // Top or Bottom out of bounds
        if (viewSides[1].y + deltaY > (pMapSize.height / 2) && viewSides[3].y + deltaY < -(pMapSize.height / 2))
        {
            // No movement for Y axis
            deltaY = -camCentre.y;
        }
        //  Up
        else if ((viewSides[1].y + deltaY) > (pMapSize.height / 2))
        {
            // For example, with half height 98.4, top edge 80, centre 50 and candidate y 80, the
            // shift of 30 would put the top at 110, so it drops to 18.4 and the result is y 68.4.
            deltaY = pMapSize.height / 2f - viewSides[1].y;
        }
        // Bottom
        else if ((viewSides[3].y + deltaY) < -(pMapSize.height / 2))
        {
            deltaY = -(pMapSize.height / 2f) - viewSides[3].y;
        }

        // Horizontal
        float deltaX = candidatePos.x - camCentre.x;

        // Right or Left out of bounds
        if (viewSides[2].x + deltaX > (pMapSize.width / 2) && viewSides[0].x + deltaX < -(pMapSize.width / 2))
        {
            // No movement for X axis
            deltaX = -camCentre.x;
        }
        // Right
        else if ((viewSides[2].x + deltaX) > (pMapSize.width / 2))
        {
            deltaX = pMapSize.width / 2f - viewSides[2].x;
        }
        // Left;
        else if ((viewSides[0].x + deltaX) < -(pMapSize.width / 2))
        {
            deltaX = -(pMapSize.width / 2f) - viewSides[0].x;
        }
        return new Vector3(camCentre.x + deltaX, camCentre.y + deltaY, camCentre.z);
    }

    /// <summary>
    /// Centres on the box and picks an orthographic size that fits its longer side relative to the
    /// screen, plus margin. For example, x 0..100 and y 0..20 on 16:9 (ratio 5 &gt; 1.78) gives
    /// (100 + 5 - 50) / 1.78 ≈ 30.9. The result goes through the clamping moveTo.
    /// </summary>
    public void fitCamera(float xMin, float xMax, float yMin, float yMax, float margin = 0.1f)
    {
        Vector3 targetCenter = new Vector3(
            (xMin + xMax) / 2,
            (yMin + yMax) / 2,
            MonoSingleton<CameraManager>.Instance.localPosition.z);

        // Deduce which axe is longer, depending on which one we compute the camera orthographic size
        float nodesNetworkRatio = (xMax - xMin) / (yMax - yMin);
        float screenRatio = CameraManager.screenSize.x / CameraManager.screenSize.y;

        float cameraOrthographicSize = MonoSingleton<CameraManager>.Instance.orthographicSize;

        if (nodesNetworkRatio > screenRatio)
        {
            // If the network is wider than the screen, fit its width
            float networkMarginX = Mathf.Abs(xMax - targetCenter.x) * margin;
            cameraOrthographicSize = (xMax + networkMarginX - targetCenter.x) / (screenRatio);
        }
        else
        {
            // If the network is higher than the screen, fit its height
            float networkMarginY = Mathf.Abs(yMax - targetCenter.y) * margin;
            cameraOrthographicSize = (yMax + networkMarginY - targetCenter.y);
        }
        moveTo(targetCenter, cameraOrthographicSize);
    }
    #endregion

    public void updateConnectionViews(Nation nation, RegionConnectionType connectionType, bool show)
    {
        if (GM.regions == null)
        {
            return;
        }
        RegionList regions = GM.regions.regionsFor(nation);
        int count = (int)regions;
        for (int i = 0; i < count; i++)
        {
            RegionView view = GM.regions.viewForRegion(regions[i]);
        }
    }

    // Update whole map
    public void updateRegionsView()
    {
        // Does nothing before the map has been built.
        if (pRegionViews == null)
        {
            return;
        }
        int count = pRegionViews.Length;
        for (int i = 0; i < count; i++)
        {
            pRegionViews[i].update();
        }
    }

    /// <summary>
    /// updates the Fog of war view during movement
    /// </summary>
    /// <param name="movingStack"></param>
    /// <param name="movingView"></param>
    /// <param name="curStackRegion"></param>
    public void updateFOWDuringMovement(UnitStack movingStack, RegionAnchorUnitView movingView, Region curStackRegion, Region nextStackRegion)
    {
        // Skipped when no local player uses fog, or when the stack, its view or its current region
        // is missing.
        if (GM.players.noLocalFOWPlayer)
            return;

        if (movingStack == null || movingView == null || curStackRegion == null)
            return;

        _updateFOW(true, false, movingStack, movingView, curStackRegion, nextStackRegion);
    }

    public void updateFOW(bool withFade = true)
    {
        // Passes no moving stack and no force, so the profile's fog setting still applies.
        if (GM.players.noLocalFOWPlayer)
            return;
        _updateFOW(withFade, false);
    }

    /// <summary>
    /// Recomputes which regions the watcher sees, fogs or unfogs every region view, then decides
    /// whether a moving stack's view is shown. force skips the early return, so a disabled profile
    /// setting clears all fog instead of leaving it. pRegionViews must already be built.
    /// </summary>
    protected void _updateFOW(bool withFade, bool force, UnitStack movingStack = null, RegionAnchorUnitView movingView = null, Region curStackRegion = null, Region nextStackRegion = null)
    {
        if(!force) {
            if (GM.players.noLocalFOWPlayer || !GM.userProfile.enableFogOfWar)
                return;
        }
        int count = pRegionViews.Length;
        bool hasMoving = (movingStack != null && movingView != null && curStackRegion != null);

        // get visible regions according to fog of war (using unit view transparency)
        RegionList visibleRegions;
        Player fowPlayer = GM.sc.currentGameWatcher(true);

        // force unit views according to FOW rules when moving away and back to seen structures
        if (hasMoving)
        {
            // Forced visibility flags are reset on every call and set again below only for the
            // cases that need them.
            movingView.forceFOWHide = false;
            movingView.forceFOWShow = false;
        }

        // Fog applies only when a watcher exists, that watcher has fog, and the profile enables
        // it. Otherwise hasFOW is false and every region counts as visible.
        if (fowPlayer != null && fowPlayer.hasFOW && GM.userProfile.enableFogOfWar)
        {
            hasFOW = true;
            visibleRegions = FogOfWar.getVisibleRegions(GM.regions, fowPlayer.nationSide, movingStack, curStackRegion);

            // force unit view visible if player owns moving stack and FOW is on
            if (hasMoving && fowPlayer.nationSide.owns(movingStack))
            {
                movingView.forceFOWShow = true;
            }
        }
        else
        {
            hasFOW = false;
            visibleRegions = GM.regions.toRegionList;
        }

        for (int i = 0; i < count; i++)
        {
            if (hasFOW && !visibleRegions.contains(pRegionViews[i].region))
            {
                pRegionViews[i].applyFOW(fowPlayer?.nationSide, withFade);
            }
            else
            {
                pRegionViews[i].removeFOW(withFade);
            }
        }

        /// update movingView after & according to others
        if (hasFOW && hasMoving && fowPlayer != null)
        {
            bool shown = visibleRegions.contains(curStackRegion);
            if (fowPlayer.nationSide.owns(movingStack))
            {
                movingView.show(true, withFade);
            }
            else
            {
                if (nextStackRegion == null)
                {
                    movingView.show(shown, withFade);
                }
                else
                {
                    if (!visibleRegions.contains(nextStackRegion))
                    {
                        movingView.forceFOWHide = true;
                        movingView.show(false, withFade);
                    }
                    else
                    {
                        movingView.forceFOWShow = true;
                        movingView.show(true, withFade);
                    }
                }
            }
        }
    }

    // Update whole map
    public void updateRegionsAnchors()
    {
        // Does nothing before the map has been built.
        if (pRegionViews == null)
        {
            return;
        }
        int count = pRegionViews.Length;
        for (int i = 0; i < count; i++)
        {
            pRegionViews[i].updateAnchorsView(false);
        }
    }

    public void updateRegionsAnchors(RegionAnchorType anchorType)
    {
        // Same as the overload above, but only anchors of the given type are refreshed.
        if (pRegionViews == null)
        {
            return;
        }
        int count = pRegionViews.Length;
        for (int i = 0; i < count; i++)
        {

            pRegionViews[i].updateAnchorsView(anchorType, false);
        }
    }

    /// <summary>
    /// update regionView level of details anchors
    /// </summary>
    /// <param name="hidden"></param>
    public void updateRegionViewLOD(bool hidden = true)
    {
        // Applies the same hidden state to every built region view, without animation.
        if (pRegionViews == null)
        {
            return;
        }
        int count = pRegionViews.Length;
        for (int i = 0; i < count; i++)
        {
            pRegionViews[i].setLODHidden(hidden, false);
        }
    }

    public RegionView viewFor(Region region)
    {
        // Looks the view up through the region controller's registry, which createRegionsCoroutine
        // fills.
        return GM.regions.viewForRegion(region);
    }

    public Region regionFor(Unit unit)
    {
        // Linear search over all regions; returns the first whose stackFor finds the unit, or
        // null.
        foreach (Region region in GM.regions.toArray)
        {
            if (region.stackFor(unit) != null)
            {
                return region;
            }
        }
        return null;
    }

    /// <summary>
    /// Works on a copy of the stack and removes every unit already found, so each unit is matched
    /// once and the search stops when none remain. For example, 5 units with 3 in region A leave 2
    /// to find in later regions.
    /// </summary>
    public List<RegionAnchorUnitView> viewsFor(UnitStack stack)
    {
        List<RegionAnchorUnitView> views = new List<RegionAnchorUnitView>();
        if (Util.isNotEmpty(stack))
        {
            int count = (pRegionViews == null ? 0 : pRegionViews.Length);
            UnitStack tmpStack = new UnitStack(stack);

            for (int i = 0; i < count; i++)
            {
                List<RegionAnchorUnitView> found = pRegionViews[i].unitViewsFor(tmpStack);
                if (ListUtil.isNotEmpty(found))
                {
                    UnitStack foundStack = RegionAnchorUnitView.ToStack(found);
                    if (Util.isNotEmpty(foundStack))
                    {
                        views.AddRange(found);
                        tmpStack.remove(foundStack);
                    }
                }

                if (tmpStack.count == 0)
                {
                    break;
                }
            }
        }
        return views;
    }

    public RegionAnchorUnitView viewFor(Unit unit)
    {
        // Returns the first region view holding the unit, or null, including before the map is
        // built.
        int count = (pRegionViews == null ? 0 : pRegionViews.Length);

        RegionAnchorUnitView view = null;
        for (int i = 0; i < count && view == null; i++)
        {
            view = pRegionViews[i].unitViewFor(unit);
        }
        return view;
    }

    public List<RegionAnchorUnitView> outOfStructure(UnitStack stack, bool excludeImmobile)
    {
        List<RegionAnchorUnitView> anchorsOut = new List<RegionAnchorUnitView>();
        // Handles each region that holds part of the stack, with at most one stack view per
        // region.
        Dictionary<Region, UnitStack> regionStacks =
            GM.regions.regionsWith(stack);
        if (DictionaryUtil.isNotEmpty(regionStacks))
        {
            foreach (KeyValuePair<Region, UnitStack> pair in regionStacks)
            {
                RegionView view = viewFor(pair.Key);
                if (view != null)
                {
                    RegionAnchorUnitView found = view.outOfStructure(pair.Value, excludeImmobile);
                    if (found != null)
                    {
                        anchorsOut.Add(found);
                    }
                }
            }
        }
        return anchorsOut;
    }

    public List<RegionAnchorUnitView> outOfTransport(UnitStack stack, bool excludeImmobile)
    {
        List<RegionAnchorUnitView> anchorsOut = new List<RegionAnchorUnitView>();
        // Like outOfStructure, but a region can give several views.
        Dictionary<Region, UnitStack> regionStacks =
            GM.regions.regionsWith(stack);
        if (DictionaryUtil.isNotEmpty(regionStacks))
        {
            foreach (KeyValuePair<Region, UnitStack> pair in regionStacks)
            {
                RegionView view = viewFor(pair.Key);
                if (view != null)
                {
                    List<RegionAnchorUnitView> found = view.outOfTransport(pair.Value, excludeImmobile);
                    if (ListUtil.isNotEmpty(found))
                    {
                        anchorsOut.AddRange(found);
                    }
                }
            }
        }
        return anchorsOut;
    }

    /// <summary>
    /// The hint region is tested first, with a strict box test and then its exact shape. It is
    /// returned without checking its domain; other views must match the domain and contain the
    /// point, and the first one in array order wins.
    /// </summary>
    public RegionView getRegionViewTouched(Vector3 touchScreenPos, DomainType type, RegionView lastTouched = null)
    {
        if (pRegionViews == null)
        {
            return null;
        }

        Vector3 worldPos = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(touchScreenPos);

        // test if mouse is in last touched regionView 
        if (lastTouched != null
            && lastTouched.bounds.min.x < worldPos.x && worldPos.x < lastTouched.bounds.max.x
            && lastTouched.bounds.min.y < worldPos.y && worldPos.y < lastTouched.bounds.max.y
            && lastTouched.containsPoint(worldPos))
        {
            return lastTouched;
        }

        // else browe all regionsViews and test type and bounds first
        foreach (RegionView rv in pRegionViews)
        {
            if (lastTouched == rv)
            {
                continue;
            }

            if (rv.region.domain != type)
            {
                continue;
            }

            if (rv.bounds.Contains(worldPos) && rv.containsPoint(worldPos))
            {
                return rv;
            }
        }
        return null;
    }


    /// <summary>
    /// Same search without the domain filter. The cheap bounding-box test runs before
    /// containsPoint.
    /// </summary>
    public RegionView getRegionViewTouched(Vector3 touchScreenPos, RegionView lastTouched = null)
    {
        if (pRegionViews == null)
        {
            return null;
        }

        Vector3 worldPos = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(touchScreenPos);

        // test if mouse is in last touched regionView 
        if (lastTouched != null
            && lastTouched.bounds.min.x < worldPos.x && worldPos.x < lastTouched.bounds.max.x
            && lastTouched.bounds.min.y < worldPos.y && worldPos.y < lastTouched.bounds.max.y
            && lastTouched.containsPoint(worldPos))
        {
            return lastTouched;
        }

        // else browe all regionsViews
        foreach (RegionView rv in pRegionViews)
        {
            if (lastTouched == rv)
            {
                continue;
            }
            if (rv.bounds.min.x < worldPos.x && worldPos.x < rv.bounds.max.x
             && rv.bounds.min.y < worldPos.y && worldPos.y < rv.bounds.max.y
             && rv.containsPoint(worldPos))
            {
                return rv;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects the touched anchors of the given types from every region and keeps the visible one
    /// with the smallest z, treated as frontmost. On equal z the first one found stays.
    /// </summary>
    public RegionAnchorView getRegionAnchorViewTouched(Vector3 touchScreenPos, params RegionAnchorType[] types)
    {
        if (pRegionViews == null)
        {
            return null;
        }

        Vector3 worldPos = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(touchScreenPos);
        RegionAnchorView anchorView = null;
        List<RegionAnchorView> foundViews = null;

        // for each regionView
        foreach (RegionView rv in pRegionViews)
        {
            // get all views of types in this region
            foundViews = rv.anchorsTouched(worldPos, types);
            if (ListUtil.isNullOrEmpty(foundViews))
            {
                continue;
            }
            for (int i = 0; i < foundViews.Count; i++)
            {
                RegionAnchorView tmpView = foundViews[i];
                if (tmpView == null)
                {
                    continue;
                }

                if (!tmpView.visible)
                {
                    continue;
                }

                // check if found one is closest and return the closest
                if (anchorView == null || tmpView.transform.position.z < anchorView.transform.position.z)
                {
                    anchorView = tmpView;
                }
            }
        }
        return anchorView;
    }

    // Gestion de la carte
    protected RegionView constructRegionView(Terrain terrain)
    {
        RegionView regionView;

        // Sea terrain with the water shader uses the sea prefab; everything else, including null
        // terrain, uses the default prefab.
        if (terrain != null && terrain.domain == DomainType.Sea && terrain.useWaterShader)
        {
            regionView = MonoSingleton<AssetManager>.Instance.loadPrefab<RegionView>(PathGameData.PrefabsRegionViewSeaPath, false);
        }
        else
        {
            regionView = MonoSingleton<AssetManager>.Instance.loadPrefab<RegionView>(PathGameData.PrefabsRegionViewPath, false);
        }

        if (regionView == null)
        {
            return null;
        }
        // Parented to the map, so the views share the map's transform.
        regionView.transform.SetParent(transform);
        return regionView;
    }

    protected void checkRegionViewOutOfMapBounds(RegionView regionView, Rect mapBounds)
    {
        if (regionView == null)
        {
            return;
        }

        // In loop mode, a view lying wholly beyond the bounds on x is moved by the mirror formula,
        // which simplifies to x - 2*xv. For example, with xv 350, a view at x 400 moves to -300.
        if (regionView.bounds.min.x > mapBounds.width || mapBounds.x > regionView.bounds.max.x)
        {
            Vector3 regionPos = regionView.position;
            float xv = 0f;

            if (regionView.bounds.min.x > mapBounds.x + mapBounds.width)
            {
                xv = mapBounds.x + mapBounds.width;
            }
            else
            {
                xv = mapBounds.x;
            }

            regionPos.x = -1f * (regionPos.x + 2f * (xv - regionPos.x));
            regionView.setRegionPosition(regionPos);
        }
    }

    /// <summary>
    /// called when critical Level Of Detail has changed 
    /// </summary>
    protected void levelOfDetailChanged()
    {
        // hides all region's anchors if map zoom is low
        if (pMapLOD < SharedData.levelLOD_2 && pAnchorsViewHidden)
        {
            // The flag makes each branch run once per threshold crossing; a pMapLOD exactly equal
            // to levelLOD_2 changes nothing.
            updateRegionViewLOD(true);
            pAnchorsViewHidden = false;
        }
        // shows all region's anchors if map zoom is high
        else if (pMapLOD > SharedData.levelLOD_2 && !pAnchorsViewHidden)
        {
            updateRegionViewLOD(false);
            pAnchorsViewHidden = true;
        }
    }

    public Vector3 getUnitMapPosition(Unit unit)
    {
        // Vector3.zero marks both bad input and a unit not found, so it cannot be told apart from
        // a unit at the origin.
        if (unit == null || unit.PoolStatus != UnitStatusType.On_Map)
            return Vector3.zero;

        ScenarioController scCtrl = GM.sc;

        // If the unit is on a structure, it will not be in the regions.
        Region region = scCtrl.Regions.regionWith(unit);
        if (region == null)
        {
            Structure str = scCtrl.Structures.withUnit(unit);
            if (str != null)
            {
                Region regStr = scCtrl.Regions.withStructure(str);
                if (regStr != null)
                {
                    RegionAnchorStructure anchor = regStr.structuresAnchor;
                    if (anchor != null && anchor.structure == str)
                        return anchor.mapPosition;
                }
            }
        }
        else
        {
            var anchors = region.unitsAnchors();
            if (anchors != null)
                for (var i = 0; i < anchors.Count; i++)
                {
                    var anchorUnit = anchors[i];
                    if (anchorUnit.contains(unit, false))
                        return anchorUnit.mapPosition;
                }
        }

        return Vector3.zero;
    }

    // Compute a mean position weighted by the strengths of each stack
    public Vector3 averageUnitPosition(UnitStackList stacks, DomainType moveDomain)
    {
        // Each stack is weighted by its number of units with the move domain and placed at the
        // position of its first such unit. For example, 3 units at (10,0,0) and 1 at (50,0,0) give
        // (20,0,0).
        if (stacks == null || stacks.unitCount == 0 || moveDomain == DomainType.None)
            return Vector3.zero;

        var totalStrength = 0;
        var sp = Vector3.zero;
        for (var j = 0; j < stacks.stackCount; j++)
        {
            if (Util.isNullOrEmpty(stacks[j]))
                continue;

            UnitStack movingStack = stacks[j].withMoveDomain(moveDomain);
            var stackStrength = movingStack.count;
            if (stackStrength == 0)
                continue;

            sp += getUnitMapPosition(movingStack[0]) * stackStrength;
            totalStrength += stackStrength;
        }

        if (totalStrength == 0)
            return Vector3.zero;

        return sp / totalStrength;
    }

    public RegionAnchorUnitView anchorUnitViewAboveStructure(RegionAnchorStructureView structureView)
    {
        // Returns the view of the first unit anchor stored inside the given structure; setting j
        // to i ends the loop after the first match.
        List<RegionAnchorUnit> units = structureView.region.anchors.anchorUnits();
        RegionAnchorUnit unitFound = null;
        for (int i = units == null ? 0 : units.Count, j = 0; (j < i); j++)
        {
            if (units[j].insideStructure && units[j].structureStackIsIn == structureView.structure)
            {
                unitFound = units[j];
                j = i;
            }
        }

        // get view
        if (unitFound != null)
        {
            return structureView.regionView.unitViewFor(unitFound);
        }
        return null;
    }

    protected void updateAuthorizedMoveState(UnitStack stack)
    {
        // Every region view recomputes whether it accepts the stack, for the side that owns it.
        // pRegionViews must already be built.
        int count = pRegionViews.Length;
        for (int i = 0; i < count; i++)
        {
            pRegionViews[i].updateAcceptMoveState(stack, GM.nationSides.sideFor(stack));
        }
    }

    public void clearRegionsState()
    {
        // Does nothing before the map has been built.
        int count = (pRegionViews == null ? 0 : pRegionViews.Length);
        for (int i = 0; i < count; i++)
        {
            pRegionViews[i].clearState();
        }
    }

    public void clearRegionsMoveState()
    {
        // Clears only the move colouring set by updateAuthorizedMoveState and auto-move, on every
        // built view.
        int count = (pRegionViews == null ? 0 : pRegionViews.Length);
        for (int i = 0; i < count; i++)
        {
            pRegionViews[i].clearRegionsMoveState();
        }
    }

    public void removeDeadUnits(bool destroyAnchorsIfNeeded = true)
    {
        // Removes dead units from the stacks and structures of every region. Regions whose
        // structure is under siege get their siege status recomputed and the structure anchor
        // redrawn, since a dead unit can end a siege.
        int count = pRegionViews.Length;
        for (int i = 0; i < count; i++)
        {
            RegionView view = pRegionViews[i];
            view.removeDeadAnchorUnitsView(destroyAnchorsIfNeeded);
            view.removeDeadUnitsInStructure();

            // refresh blocked statuses that are disabled if unit is dead
            if (view.region.structure?.HasSiege(true) ?? false)
            {
                view.region.structure.SetSiege(SiegeRules.IsInSiege(view.region, GM.sc));
                view.updateAnchorsView(RegionAnchorType.Structure, false);
            }
        }
    }

    public void destroyUnitView(RegionAnchorUnitView view)
    {
        if (view == null)
            return;

        // Moved under the map and last in sibling order before it fades, so it no longer belongs
        // to a region view while the dust effect plays. view.Destroy runs when the effect ends.
        view.transform.SetParent(this.gameObject.transform, true);
        view.transform.SetAsLastSibling();
        view.show(false, true);

        // Destroy GameObject managed by RegionAnchorUnitView at the end
        VisualEffectsManager.applyFX(view.gameObject, VisualFXType.Dust_A, SharedData.visualFXDestroyStack, view.Destroy);
    }

    public void fusionAnchorUnitViews(RegionView regionView, DomainType domain)
    {
        // Every stack view after the first is merged into the first one in the region.
        List<RegionAnchorView> views = regionView.viewsForType(RegionAnchorType.UnitsStack);
        int viewsCount = (views == null ? 0 : views.Count);
        if (viewsCount == 0)
        {
            return;
        }

        RegionAnchorUnitView viewToKeep = null;
        viewToKeep = (RegionAnchorUnitView)views[0];
        for (int i = 1; i < viewsCount; i++)
        {
            ((RegionAnchorUnitView)views[i]).MoveGameObject(viewToKeep, true);
        }
    }

    public bool hideAnchorUnitViewsInStructure(RegionView regionView, DomainType domain)
    {
        // Returns true when the region has no stack views, and false when it has stacks but no
        // structure. Otherwise, from the second stack view on, each one that can move on the
        // domain is sent into the region's first structure.
        List<RegionAnchorView> views = regionView.viewsForType(RegionAnchorType.UnitsStack);
        int viewsCount = (views == null ? 0 : views.Count);
        if (viewsCount == 0)
        {
            return true;
        }

        List<RegionAnchorView> structures = regionView.viewsForType(RegionAnchorType.Structure);
        if (ListUtil.isNullOrEmpty(structures))
        {
            return false;
        }
        for (int i = 1; i < viewsCount; i++)
        {
            if (((RegionAnchorUnitView)views[i]).canMoveOn(domain))
            {
                ((RegionAnchorUnitView)views[i]).Move(
                    (RegionAnchorStructureView)structures[0],
                    (CommonDelegates.UnitRegionViewBoolDelegate)null);
            }
        }
        return true;
    }

    public void showAnchors(bool show)
    {
        // Toggles the whole anchor camera layer rather than the individual views.
        MonoSingleton<CameraManager>.Instance.showLayer(CameraLayer.RegionAnchors, show);
    }

    public List<RegionAnchorUnitView> anchorsUnitViewWithMainMoveDomain(DomainType domain)
    {
        // Returns null rather than an empty list when no view matches.
        List<RegionAnchorUnitView> found = null;
        List<RegionAnchorUnitView> tmpFound = null;
        for (int i = pRegionViews.Length, j = 0; (j < i); j++)
        {
            tmpFound = pRegionViews[j].unitViewWithMainMoveDomain(domain);
            if (tmpFound != null)
            {
                if (found == null)
                {
                    found = new List<RegionAnchorUnitView>();
                }
                found.AddRange(tmpFound);
            }
        }
        tmpFound = null;
        return found;
    }
    #endregion
    // debug state
    public Dictionary<Region, StripParameters> getStripParameters(bool onlyActive)
    {
        // Maps each region to its strip parameters; with onlyActive, inactive entries are left
        // out.
        Dictionary<Region, StripParameters> stripParameterss = new Dictionary<Region, StripParameters>();
        int count = pRegionViews.Length;
        for (int i = 0; i < count; i++)
        {
            RegionView r = pRegionViews[i];
            StripParameters s = r.getStripParameters();
            if (onlyActive && !s.active)
            {
                continue;
            }
            stripParameterss[r.region] = s;
        }
        return stripParameterss;
    }

    public void updateDebugRegionGrade()
    {
        // Shows the current profile again without moving to the next one.
        showDebugRegionGrade(false);
    }

    public void showDebugRegionGrade(bool next = true)
    {
        if (pRegionViews == null)
        {
            return;
        }

        int count = pRegionViews.Length;

        // Cycles through the current side's AI profiles. For example, with 3 profiles the index
        // goes -1 → 0 → 1 → 2, then 3 resets it to -1 and hides the grades. Called without next
        // while at -1, it clamps to 0 and shows the first profile.
        AI_Mind mind = GM.players.with(GM.currentSide).aiMind;
        List<AI_Profile> profiles = mind.behaviour.getCurrentProfiles();
        if (ListUtil.isNullOrEmpty(profiles))
        {
            return;
        }

        if (next)
        {
            debugAIProfilesIndex++;
        }

        if (debugAIProfilesIndex < 0)
        {
            debugAIProfilesIndex = 0;
        }
        if (debugAIProfilesIndex >= profiles.Count)
        {
            debugAIProfilesIndex = -1;
            hideDebugRegionGrade();
            return;
        }

        AI_Profile profile = profiles[debugAIProfilesIndex];
        // Scores are computed for the chosen profile before the views read them.
        mind.strategy.computeGlobalScore(profile);

        for (int i = 0; i < count; i++)
        {
            pRegionViews[i].showAIGradeRegionDebugInfos();
        }
        GSM.hud.phaseLabel.debugUpdate(TextUtil.toColor(profile.name, TextUtil.TextColorType.magenta));
    }

    public void hideDebugRegionGrade()
    {
        if (pRegionViews == null)
        {
            return;
        }
        // Hides the grades on every built view and restores the normal phase label.
        int count = pRegionViews.Length;
        for (int i = 0; i < count; i++)
        {
            pRegionViews[i].hideAIGradeRegionDebugInfos();
        }
        GSM.hud.phaseLabel.update();
    }

    public void showDebugUnitGrade()
    {
        // Walks the views from last to first; with no views the count is -1 and the loop does not
        // run.
        int count = (pRegionViews == null ? 0 : pRegionViews.Length) - 1;
        for (int i = count; i >= 0; i--)
        {
            pRegionViews[i].showAIGradeUnitDebugInfos();
        }
    }

    public void showDebugRegionState()
    {
        int count = (pRegionViews == null ? 0 : pRegionViews.Length) - 1;
        for (int i = count; i >= 0; i--)
        {
            pRegionViews[i].showAIStateRegionDebugInfos();
        }
    }

    public void OnGameSceneClosing()
    {
        // Stops Update at once. The event handlers are removed only while the game scene still
        // exists.
        closing = true;

        if (GM.gameScene != null)
        {
            GM.gameScene.highlightRequestEvent -= handleHighlightRequest;
            GM.gameScene.cancelHighlightEvent -= handleCancelHighlight;
        }
    }

    void OnDestroy()
    {
        // Also runs when the object is destroyed; a second removal of handlers already removed
        // changes nothing.
        OnGameSceneClosing();
    }
}
