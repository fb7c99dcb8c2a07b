/*
 * Draws and drives one stack of units anchored in a map region. It builds the counter's face,
 * background, shadows, status icons and move points, handles hover, drag, drop and click input,
 * and runs animated moves, fusions, fire effects and sounds. Almost every property casts pAnchor
 * to RegionAnchorUnit and reads its stack, and UpdateView rebuilds every widget from that stack,
 * destroying the view once no units remain. Each move overload builds a MovementManager from the
 * view's force and stacking flags, then calls UnitFocused, StartPlanningMove, Add for each region
 * and EndPlanningMove, in that order; any early failure goes through OnMoveCannotStart. Split and
 * Spawn carve a subset of units into a new anchor and view, and the move-to-origin routines use
 * them to send groups back to earlier hosts or regions, killing groups that cannot go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Core;
using Com.LuisPedroFonseca.ProCamera2D;
using PELSARAEngine;
using PELSARA;

/// <summary>
/// Awake reads this component with GetComponent, and the attribute makes Unity add one to the
/// object, so the cached tooltip is present whenever the component exists.
/// </summary>
[RequireComponent(typeof(TooltipComponent))]
public class RegionAnchorUnitView : RegionAnchorView, IBeginDragHandler, IEventSystemHandler, IEndDragHandler, IDropHandler
{
    /// <summary>
    /// Scaled to currentScale (0.1, or 0.05 when minimized) and tweened on hover, fire and
    /// minimize; UpdateView keeps its current z scale, while the hover tweens set z to 1.
    /// </summary>
    public RectTransform mainCanvasRect;
    /// <summary>
    /// Every shadow receives the same background texture as unitBack, and VisibleShadows decides
    /// how many of them are active, starting from index 0.
    /// </summary>
    public RawImage[] shadows;
    public RawImage unitBack;
    public RawImage unitFace;
    public RawImage supplied;
    public RawImage panic;
    /// <summary>
    /// The three trench layers share one texture and stack up: Low shows for any level, Medium for
    /// Medium or High, and High only for High.
    /// </summary>
    public RawImage entrenchedLow;
    public RawImage entrenchedMedium;
    public RawImage entrenchedHigh;
    public RawImage moveStatus;
    public RawImage hidden;
    public RawImage vpIcon;
    public RawImage overlay;
    public GameObject vpIconObject;
    public StackLifeBarView lifeBar;
    public GameObject cartouche;
    public RawImage treasuryIcon;
    public RawImage unitSilouhette;

    /// <summary>
    /// Its colour comes from the stack's side in SetMinimapIndicator, and its alpha follows the
    /// canvas group in show, fadeIn and fadeOut.
    /// </summary>
    public SpriteRenderer miniMapIndicator;
    public Transform miniMapIndicatorTransform;
    /// <summary>
    /// Awake divides the indicator's local scale by the minimap's mainToMiniScale and then
    /// multiplies it by this factor; for example, with mainToMiniScale 2 the default factor 4
    /// leaves the indicator at twice its prefab scale.
    /// </summary>
    public float miniMapIndicScaleFactor = 4f;

    public Image popUpIndicatorIcon;
    public Image stackingValueIcon;
    public Image forageValueIcon;
    public Text counterText;
    public Text stackingValue;
    public Text forageValue;
    public Text priceValue;
    public Text movePointsText;
    public Text debugInfos;
    public Image priceImage;

    /// <summary>
    /// Set by Fire only when Fire receives a non-null callback, so an earlier callback stays in
    /// place and fires again on a later Fire(null); TerminateFire invokes it at the end of the
    /// tween chain.
    /// </summary>
    public CommonDelegates.UnitRegionViewDelegate OnFireTerminated;

    /// <summary>
    /// The three force flags are raised by SetForceMove, SetForceImmobileMove and
    /// SetIgnoreStacking, copied into every MovementManager built by the Move overloads, and reset
    /// together in OnLastRegionReached.
    /// </summary>
    private bool forceMove;
    private bool forceImmobileMove;
    private bool ignoreStacking;
    private Transform anchorTransform;
    /// <summary>
    /// InitOpacity sets these two flags. UpdateOpacity hides the view whenever forceFOWHide is
    /// true, and forceFOWShow lets the view stay visible inside a fogged region;
    /// OnLastRegionReached clears both.
    /// </summary>
    public bool forceFOWShow;
    public bool forceFOWHide;
    /// <summary>
    /// FowAlpha is the alpha used while hidden. currentNormalAlpha picks HiddenAlpha for hidden
    /// stacks, and because both it and the normal value are 1, a hidden stack is drawn fully
    /// opaque.
    /// </summary>
    private const float FowAlpha = 0;
    private const float HiddenAlpha = 1;

    /// <summary>
    /// Parent for the selection and highlight prefabs; they are inserted as first sibling, so Unity
    /// UI draws them before, and therefore behind, the counter's other children.
    /// </summary>
    public Canvas rootGUIElement;
    /// <summary>
    /// Set to true on views popped out of a transport by OutOfTransport; it drives whether
    /// popUpIndicatorIcon is shown.
    /// </summary>
    public bool isAbove;
    /// <summary>
    /// When set, this unit's nation background and main picture replace the stack-derived icons in
    /// UpdateView and UpdateStackFace.
    /// </summary>
    private Unit pOnTopUnit;

    private TooltipComponent tooltip;
    /// <summary>
    /// Views popped out of a transport are placed 8 units above their carrier on y, on top of a 0.1
    /// shift in z.
    /// </summary>
    private readonly Vector3 outOfTransportDelta = new Vector3(0, 8, 0);
    private readonly Color autoMoveColor = Color.yellow;

    /// <summary>
    /// Hovering multiplies the scale by the matching delta: 0.1 × 1.2 = 0.12 and 0.05 × 2.4 = 0.12,
    /// so a hovered stack reaches the same size whether or not it is minimized.
    /// </summary>
    private const float DefaultScale = 0.1f;
    private const float MinimizedScale = 0.05f;
    private const float DefaultHoveredScaleDelta = 1.2f;
    private const float MinimizedHoveredScaleDelta = 2.4f;
    /// <summary>
    /// Duration of each step in the fire animation: scale up, delay, punch, then scale back.
    /// </summary>
    private const float AttackMoveDuration = 0.2f;

    /// <summary>
    /// Toggled only through Minimize and Maximize; UpdateView also uses it to hide the move status
    /// and the move points while minimized.
    /// </summary>
    private bool minimized;

    /// <summary>
    /// Remembers the file chosen by PlaySound so OnLastRegionReached can stop that same sound when
    /// the move ends.
    /// </summary>
    private string lastPlayedSound;

    /// <summary>
    /// Created on demand by SetHighlighted and destroyed when highlighting is turned off;
    /// IsHighlighted simply tests it for null.
    /// </summary>
    private HighlightedUnit highlight;

    /// <summary>
    /// Invoked by OnMovementEnd after a tween finishes, and cleared in OnLastRegionReached, so it
    /// does not carry over into the next move.
    /// </summary>
    public CommonDelegates.VoidDelegate onEndMove { get; set; }
    public CommonDelegates.UnitRegionViewDelegate onBeginDrag { get; set; }
    public CommonDelegates.UnitRegionViewDelegate onEndDrag { get; set; }
    public CommonDelegates.UnitRegionViewDelegate onDrop { get; set; }
    public CommonDelegates.UnitRegionViewDelegate onClickedDown { get; set; }
    public CommonDelegates.UnitRegionViewDelegate onClickedUp { get; set; }
    public bool enable3DEffect { get; set; }
    /// <summary>
    /// When set, both OnMovementEnd and OnLastRegionReached remove the anchor from its region and
    /// destroy the view.
    /// </summary>
    public bool destroyOnEndMove { get; set; }
    public bool showPathOnMove { get; set; }
    public bool showMessageOnMove { get; set; }

    /// <summary>
    /// A missing stack counts as not hidden, so it yields the normal alpha of 1.
    /// </summary>
    private float currentNormalAlpha => units?.isHidden() ?? false ? HiddenAlpha : 1f;
    private float currentScale => minimized ? MinimizedScale : DefaultScale;
    private float scaleDelta => minimized ? MinimizedHoveredScaleDelta : DefaultHoveredScaleDelta;
    /// <summary>
    /// Looked up from the current units; callers such as UpdateView and SetMinimapIndicator check
    /// it for null before using it.
    /// </summary>
    private NationSide side => GM.nationSides[units];

    /// <summary>
    /// True only when every check passes: the side has a player, the front unit has a region, the
    /// side hides its units, a game watcher exists, and the watcher is not the stack's own local
    /// human player on their turn. On top of that, the watcher must have no units in the region and
    /// must not own the region's structure.
    /// </summary>
    private bool IsAnonymous()
    {
        var unitPlayer = GM.players.with(side);
        if (unitPlayer == null) return false;
        var region = GM.regions.regionWith(units.unitInFront);
        if (region == null) return false;
        if (!side.anonymousUnits) return false;
        var watcher = GM.sc.currentGameWatcher();
        if (watcher == null || GM.currentPlayer == unitPlayer && GM.sc.isLocalHuman(unitPlayer)) return false;
        // For example, an enemy stack in a region where the watcher has no units and whose
        // structure belongs to another nation shows the anonymous icon, while a single watcher
        // unit in the region reveals its real face.
        return !region.hasUnits(watcher.nationSide) && (region.structure == null || !watcher.nationSide.contains(region.structure.Nation));
    }

    /// <summary>
    /// Subscribes to the option change, hides the price, caches the tooltip and transform, and
    /// rescales the minimap indicator once. This relies on GSM.map and its minimap already existing
    /// when Awake runs.
    /// </summary>
    private void Awake()
    {
        GlobalManager.Instance.UserProfileManager.OnNatoOptionChanged += OnNatoOptionChanged;
        SetPrice(false);
        tooltip = GetComponent<TooltipComponent>();
        anchorTransform = GetComponent<Transform>();
        ShowDebugInfos(SharedData.debugMode);
        miniMapIndicatorTransform.localScale = miniMapIndicatorTransform.localScale / GSM.map.miniMap.mainToMiniScale * miniMapIndicScaleFactor;
    }

    /// <summary>
    /// The null checks let the view be destroyed during teardown, when the singletons may already
    /// be gone; the map is told so it can drop this view from its lists.
    /// </summary>
    private void OnDestroy()
    {
        if (GlobalManager.Instance != null)
            GlobalManager.Instance.UserProfileManager.OnNatoOptionChanged -= OnNatoOptionChanged;
        if (GSM.map != null)
            GSM.map.onUnitStackDestroyed(this);
    }

    /// <summary>
    /// Redraws only the face texture and scale, leaving every other widget as it was.
    /// </summary>
    private void OnNatoOptionChanged()
    {
        //metodo che chiamerò per aggiornare la view al cambiamento
        UpdateStackFace();
    }

    /// <summary>
    /// The flag stays raised until OnLastRegionReached, so every Move call made before then plans
    /// with it.
    /// </summary>
    public void SetForceMove()
    {
        forceMove = true;
    }

    public void SetForceImmobileMove()
    {
        forceImmobileMove = true;
    }

    public void SetIgnoreStacking()
    {
        ignoreStacking = true;
    }

    /// <summary>
    /// Examinable-by-enemy takes priority over move-locked; the locked icon appears only when the
    /// current player is human and on this stack's side. A texture that fails to load also ends
    /// with the overlay hidden.
    /// </summary>
    private void UpdateOverlay()
    {
        Texture2D t;
        if (units is null) t = null;
        else
        {
            if (units.Any(u => u.GetModifiers().hasEffect(ModificatorEffectType.ExaminableByEnemy)))
            {
                t = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconExaminableStack));
            }
            else if (units.Any(u => u.IsMoveLocked) && GM.currentPlayer.isHuman && GM.currentPlayer.nationSide == side)
            {
                t = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconLockedStack));
            }
            else
            {
                t = null;
            }
        }

        if (t == null)
        {
            ShowOverlay(false);
            return;
        }
        SetOverlay(t);
        ShowOverlay(true);
    }

    private void SetOverlay(Texture texture)
    {
        if (overlay == null) return;
        overlay.texture = texture;
    }

    private void ShowOverlay(bool show)
    {
        if (overlay == null) return;
        overlay.gameObject.SetActive(show);
    }
    /// <summary>
    /// Builds one new stack by adding each view's units in list order; a null list throws at once
    /// instead of returning an empty stack.
    /// </summary>
    public static UnitStack ToStack(List<RegionAnchorUnitView> list)
    {
        if (list == null) throw new ArgumentNullException(nameof(list));
        var novo = new UnitStack();
        for (var i = 0; i < list.Count; i++)
        {
            novo.AddStack(list[i]?.units);
        }
        return novo;
    }
    public Unit onTopUnit { get => pOnTopUnit; set => pOnTopUnit = value; }

    /// <summary>
    /// Any view popped out above this one is tested first, so it wins hit tests over the transport
    /// stack beneath it.
    /// </summary>
    public override RegionAnchorView touched(Vector3 worldCoord)
    {
        if (pAnchorAbove != null)
        {
            var t = pAnchorAbove.touched(worldCoord);
            if (t != null) return t;
        }
        return base.touched(worldCoord);
    }

    /// <summary>
    /// Does nothing when already minimized, so repeated calls start no extra tweens; Maximize
    /// mirrors this.
    /// </summary>
    public void Minimize()
    {
        if (minimized) return;
        minimized = true;
        UpdateScale();
    }

    public void Maximize()
    {
        if (!minimized) return;
        minimized = false;
        UpdateScale();
    }

    /// <summary>
    /// Tweens all three axes, including z, to the current scale over 0.25 seconds.
    /// </summary>
    private void UpdateScale()
    {
        mainCanvasRect.DOScale(new Vector3(currentScale, currentScale, currentScale), 0.25f);
    }

    /// <summary>
    /// Sets the 15×15 touch zone and the starting canvas scale before base.setAnchor runs, then
    /// colours the minimap indicator and redraws, so callers need no separate UpdateView after
    /// attaching.
    /// </summary>
    public override void setAnchor(RegionAnchor anchor)
    {
        zone = new Vector2(15f, 15f);
        mainCanvasRect.localScale = new Vector3(currentScale, currentScale, 1);
        anchor.regionPosition.Set(anchor.regionPosition.x, anchor.regionPosition.y, SharedData.regionAnchorUnitViewDepthLevel);
        base.setAnchor(anchor);
        SetMinimapIndicator();
        UpdateView();
    }

    public RegionAnchorUnit GetAnchorUnit()
    {
        // A hard cast: it returns null when no anchor is attached and throws if the anchor is of
        // another type, so the members that call it without a null check need an attached unit
        // anchor.
        return (RegionAnchorUnit)pAnchor;
    }

    /// <summary>
    /// wasMoving and UpdateAfterRemovingUnits read these targets to tell whether a move was cut
    /// short before its end.
    /// </summary>
    public void SetFinalPosition(Vector3 mapPos, Vector3 regionPos)
    {
        GetAnchorUnit().finalMapPosition = mapPos;
        GetAnchorUnit().finalRegionPosition = regionPos;
    }

    public override string ToString()
    {
        return units?.unitsNames() ?? "Empty RegionAnchorUnitView";
    }

    /// <summary>
    /// These members forward to the unit anchor; those written with ?. fall back to null, 0, false,
    /// None or Undefined when no anchor is attached.
    /// </summary>
    public UnitStack units => ((RegionAnchorUnit)pAnchor)?.toStack;
    public NationSide nationSide => (pAnchor == null) ? null : GM.nationSides[((RegionAnchorUnit)pAnchor).nation];
    public UnitStackList stacks => ((RegionAnchorUnit)pAnchor)?.stacks;
    public int unitCount => ((RegionAnchorUnit)pAnchor)?.unitCount ?? 0;
    public int stackCount => ((RegionAnchorUnit)pAnchor)?.stackCount ?? 0;
    public DomainType mainMoveDomain => ((RegionAnchorUnit)pAnchor)?.mainMoveDomain ?? DomainType.None;
    public bool HasMoveDomain(DomainType domain) => ((RegionAnchorUnit)pAnchor)?.hasMoveDomain(domain) ?? false;
    public bool hasOneMoveDomain(List<DomainType> domains) => ((RegionAnchorUnit)pAnchor)?.hasOneMoveDomain(domains) ?? false;

    /// <summary>
    /// True when a real final position has been recorded (it differs from
    /// SharedData.invalidVector3) and the anchor has not reached it yet, which means a movement is
    /// still under way.
    /// </summary>
    private bool wasMoving
    {
        get
        {
            if (pAnchor == null) return false;
            var final = GetAnchorUnit().finalMapPosition;
            return final != SharedData.invalidVector3 && final != pAnchor.mapPosition;
        }
    }

    public bool insideStructure => pAnchor != null && GetAnchorUnit().insideStructure;
    public bool insideTransport => ((RegionAnchorUnit)pAnchor)?.insideTransport??false;
    public bool isHosted => ((RegionAnchorUnit)pAnchor)?.IsHosted?? false;
    public RegionAnchorType hostType => ((RegionAnchorUnit)pAnchor)?.HostType ?? RegionAnchorType.Undefined;
    public UnitStack hostAsStack => ((RegionAnchorUnit)pAnchor)?.hostAsStack;
    public Structure hostAsStructure => ((RegionAnchorUnit)pAnchor)?.hostAsStructure;
    /// <summary>
    /// These three call GetAnchorUnit directly, so they need an attached anchor.
    /// </summary>
    public Structure structureStackIsIn => GetAnchorUnit().structureStackIsIn;
    public List<Structure> lastStructures => GetAnchorUnit().lastStructures;
    public UnitStack lastTransporters => GetAnchorUnit().lastTransporters;

    public bool canMoveOn(DomainType domain)
    {
        return pAnchor != null && GetAnchorUnit().canMoveOn(domain);
    }

    public UnitStack StackAtIndex(int index) => GetAnchorUnit().stackAtIndex(index);
    /// <summary>
    /// Returns the part of the stack that was really placed. With no anchor, no units or no host it
    /// is a plain copy of the stack. A structure host returns the structure's AddStack result. A
    /// transport host returns the stack minus what transportUnits reported: for example, {A,B,C}
    /// with transportUnits returning {C} yields {A,B}.
    /// </summary>
    public UnitStack AddToHost(UnitController uc, UnitStack stack)
    {
        if (stack == null) return null;
        if (pAnchor == null || unitCount == 0 || !isHosted) return new UnitStack(stack);
        // The region view may be missing, in which case the model is still changed but no view is
        // refreshed.
        var reg = GM.regions.viewForRegion(region);
        if (hostType == RegionAnchorType.Structure && lastStructures.Count > 0)
        {
            // The first structure of lastStructures is taken as the home that receives the stack.
            var homeStructure = lastStructures[0];
            var addedStack = homeStructure.AddStack(uc, stack);
            if (reg != null)
            {
                var structView = reg.structureView();
                if (structView != null) structView.UpdateView();
            }
            return addedStack;
        }
        if (hostType == RegionAnchorType.UnitsStack)
        {
            var addedStack = new UnitStack(stack);
            // A null home stack leaves movingStack empty, so the whole copy is returned.
            var homeUnitStack = region.unitAnchor(hostAsStack)?.stacks.ToUnitStack();
            var movingStack = homeUnitStack == null ? new UnitStack() : homeUnitStack.transportUnits(uc, stack);
            if (reg != null)
            {
                var homeView = reg.unitViewFor(homeUnitStack);
                if (homeView != null) homeView.UpdateView();
            }
            return addedStack - movingStack;
        }
        return new UnitStack(stack);
    }

    /// <summary>
    /// Adds to the anchor model first, then redraws so the counter, icons and shadows reflect the
    /// new units.
    /// </summary>
    public void AddStack(UnitController uc, UnitStack stack)
    {
        if (pAnchor == null) return;
        GetAnchorUnit().addStack(uc, stack);
        UpdateView();
    }

    public bool selected => pAnchor?.selected ?? false;

    public void SetLastMovementPath(RegionList regions) => GetAnchorUnit().SetLastMovementPath(regions);
    public RegionList LastMovementPath(int stackIndex) => GetAnchorUnit().LastMovementPath(stackIndex);

    /// <summary>
    /// Highlighting follows selectability, using the base class colour for selectable stacks.
    /// </summary>
    public override void setSelectable(bool selectable)
    {
        base.setSelectable(selectable);
        SetHighlighted(selectable, pSelectableColor);
    }

    /// <summary>
    /// Leaves early for a destroyed view or an unchanged state, so calling it twice with true does
    /// not spawn a second marker. Selection lifts the view to the selected depth level, and the
    /// marker is coloured by the side of the stack's nation, falling back to white.
    /// </summary>
    public override void setSelected(bool selected)
    {
        if (transform == null || gameObject == null || destroyed) return;
        if (pAnchor == null || pAnchor.selected == selected) return;
        pAnchor.selected = selected;
        mapPosition = new Vector3(mapPosition.x, mapPosition.y, selected ? SharedData.regionAnchorUnitViewSelectedDepthLevel : SharedData.regionAnchorUnitViewDepthLevel);
        if (selected)
        {
            var sel = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsSelectedUnitPath);
            if (sel == null) return;
            var selUnit = sel.GetComponent<SelectedUnit>();
            if (selUnit != null)
            {
                selUnit.setColor(GM.nationSides[stacks?.ToUnitStack().getOneNation()]?.sideColor ?? Color.white);
            }
            sel.transform.SetParent(rootGUIElement.transform, false);
            sel.transform.SetAsFirstSibling();
        }
        else
        {
            // Destroys the first SelectedUnit found under the root, including inactive ones.
            rootGUIElement.GetComponentInChildren<SelectedUnit>(true)?.Destroy();
        }
    }

    public void SetParent(RegionView region)
    {
        anchorTransform.SetParent(region.transform);
    }

    /// <summary>
    /// Does nothing unless a highlight exists, which is why Blink creates the highlight before
    /// flashing.
    /// </summary>
    public void SetFlashing(bool flashing, int numLoops = -1, TweenCallback onEnd = null)
    {
        if (highlight != null)
        {
            highlight.setFlashing(flashing, numLoops, onEnd);
        }
    }

    /// <summary>
    /// Highlights in the given colour, flashes numLoops times, then calls StopHighlight. That call
    /// only clears the highlight when the stack is not selectable, so a selectable stack keeps its
    /// green after blinking.
    /// </summary>
    public void Blink(Color c, int numLoops = 5)
    {
        SetHighlighted(true, c);
        SetFlashing(true, numLoops, StopHighlight);
    }

    public bool IsHighlighted()
    {
        return highlight != null;
    }

    public void StopHighlight()
    {
        if (!pIsSelectable)
            SetHighlighted(false);
    }

    public void SetHighlighted(bool highlight)
    {
        SetHighlighted(highlight, Color.green);
    }

    /// <summary>
    /// Turning the highlight on reuses an existing highlight and only recolours it; turning it off
    /// destroys the object and clears the field, so IsHighlighted reports false afterwards.
    /// </summary>
    public void SetHighlighted(bool highlight, Color c)
    {
        if (pAnchor == null) return;
        var pos = mapPosition;
        pos.Set(mapPosition.x, mapPosition.y, highlight ? SharedData.regionAnchorUnitViewSelectedDepthLevel : SharedData.regionAnchorUnitViewDepthLevel);
        if (highlight)
        {
            if (this.highlight == null)
            {
                // A failed prefab load returns without highlighting, and later calls try the load
                // again.
                var sel = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsHighlightedUnitPath);
                if (sel == null) return;
                sel.transform.SetParent(rootGUIElement.transform, false);
                sel.transform.SetAsFirstSibling();
                this.highlight = sel.GetComponent<HighlightedUnit>();
            }
            this.highlight.setColor(c);
        }
        else
        {
            if (this.highlight == null) return;
            Destroy(this.highlight.gameObject);
            this.highlight = null;
        }
    }

    /// <summary>
    /// Order matters here. The base update runs first, an empty stack destroys the view and stops,
    /// and the method stops before touching widgets when side, nation or player is missing. Only
    /// then are the face, counters, icons, move status, overlay and life bar rebuilt from the
    /// current units.
    /// </summary>
    public override void UpdateView()
    {
        base.UpdateView();
        if (unitCount == 0)
        {
            DestroyView();
            return;
        }

        if (side == null || units.getOneNation() == null) return;
        var unitPlayer = GM.players.with(side);
        if (unitPlayer == null) return;

        UpdateStackFace();

        // A stack with units is always made visible again, even if it had been hidden earlier.
        if (!visible && unitCount > 0)
        {
            visible = true;
        }

        if (counterText != null)
        {
            counterText.text = unitCount.ToString();
        }       

        if (cartouche != null)
        {
            // The cartouche is shown only to the human current player on the stack's side.
            cartouche.gameObject.SetActive(GM.currentPlayer.nationSide == side && GM.currentPlayer.isHuman);
        }

        // The background comes from the top unit's nation when one is set, otherwise from the
        // stack's icon for the current move domain; the same path feeds the shadows below.
        var path =
            GM.currentScenario.pathToNationsGraphx(onTopUnit == null ? units.iconBackground(GM.phases.currentMoveDomain) : onTopUnit.Nation.unitBackground);
        if (unitBack != null)
        {
            unitBack.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
        }
        if (shadows != null && shadows.Length > 0)
        {
            // Hidden stacks show no shadows whatever their size, so their unit count is not
            // revealed by depth.
            var shadowCount = units.isHidden() ? 0 : VisibleShadows();
            for (int i = 0, count = shadows.Length; i < count; i++)
            {
                shadows[i].texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                shadows[i].gameObject.SetActive(i < shadowCount);
            }
        }

        if (stackingValueIcon != null)
        {
            stackingValueIcon.sprite = UIM.theme.stackingValueIcon;
        }

        if (forageValueIcon != null)
        {
            forageValueIcon.sprite = UIM.theme.forageIcon;
        }

        if (stackingValue != null)
        {
            stackingValue.text = units.stackingValue.ToString();
        }

        if (forageValue != null)
        {
            forageValue.text = units.forageConsumption.ToString();
        }

        if (unitSilouhette != null)
        {
            unitSilouhette.gameObject.SetActive(true);
            var scenario = GM.currentScenario;
            path = string.Empty;
            // The silhouette is chosen by the main move domain; any other domain hides it and
            // leaves the path empty, so nothing is loaded.
            switch (mainMoveDomain)
            {
                case DomainType.Air:
                    path = scenario.pathToScenarioGraphx(scenario.iconAirCombatUnit);
                    break;
                case DomainType.Land:
                    path = scenario.pathToScenarioGraphx(scenario.iconLandCombatUnit);
                    break;
                case DomainType.Sea:
                    path = scenario.pathToScenarioGraphx(scenario.iconNavalCombatUnit);
                    break;
                default:
                    unitSilouhette.gameObject.SetActive(false);
                    break;
            }
            if (TextUtil.isNotEmpty(path))
            {
                unitSilouhette.texture = AM.LoadTexture(path);
                // A failed texture load leaves the silhouette hidden instead of showing an empty
                // image.
                if (unitSilouhette.texture == null) unitSilouhette.gameObject.SetActive(false);
            }
        }

        // The supply icon appears only for unsupplied stacks, and only if the texture load just
        // before it reported no error.
        if (supplied != null)
        {
            if (!units.isSupplied())
            {
                path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconUnsuppliedUnit);
                supplied.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                supplied.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
                
            }
            else
            {
                supplied.gameObject.SetActive(false);
            }
        }

        // Re-applies fog opacity with a fade on every redraw, so a stack entering or leaving fog
        // adjusts smoothly.
        UpdateOpacity(true);
        var anonymous = IsAnonymous();
        if (hidden != null)
        {
            // Anonymous stacks skip the hidden overlay, because UpdateStackFace already draws the
            // anonymous icon for them.
            if (units.isHidden() && !anonymous)
            {
                path = GM.currentScenario.pathToNationsGraphx(units.getOneNation().hiddenUnitsTexture);
                hidden.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                hidden.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
                
            }
            else
            {
                hidden.gameObject.SetActive(false);
            }
        }

        // The trench texture is loaded once and shared by all three layers; ok records whether
        // that single load failed.
        path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconTrench);
        var t = MonoSingleton<AssetManager>.Instance.loadTexture(path);
        var ok = !MonoSingleton<AssetManager>.Instance.hadError;

        // For example, a Medium trench activates the low and medium layers and leaves the high
        // layer off, while High activates all three.
        var trenchLevel = units.entrenchedLevel();
        if (entrenchedLow != null)
        {
            if (trenchLevel != TrenchLevelType.None && ok) entrenchedLow.texture = t;
            entrenchedLow.gameObject.SetActive(trenchLevel != TrenchLevelType.None && ok);
        }
        if (entrenchedMedium != null)
        {
            if ((trenchLevel == TrenchLevelType.Medium || trenchLevel == TrenchLevelType.High && ok) && ok) entrenchedMedium.texture = t;
            entrenchedMedium.gameObject.SetActive((trenchLevel == TrenchLevelType.Medium || trenchLevel == TrenchLevelType.High && ok) && ok);
        }
        if (entrenchedHigh != null)
        {
            if (trenchLevel == TrenchLevelType.High && ok) entrenchedHigh.texture = t;
            entrenchedHigh.gameObject.SetActive(trenchLevel == TrenchLevelType.High && ok);
        }

        if (vpIcon != null)
        {
            // The VP icon shows when the stack carries VP value and either the stacks are not
            // hidden or the viewer is the human current player on this side; the treasury icon
            // below follows the same rule.
            if (stacks.ToUnitStack().hasVPValue && (!stacks.isHidden() || (GM.currentPlayer.nationSide == side && GM.currentPlayer.isHuman)))
            {
                path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconVP);
                vpIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                vpIconObject.SetActive(true);
            }
            else
            {
                vpIconObject.SetActive(false);
            }
        }

        if (treasuryIcon != null)
        {
            if (stacks.ToUnitStack().hasTreasuryValue && (!stacks.isHidden() || (GM.currentPlayer.nationSide == side && GM.currentPlayer.isHuman)))
            {
                path = GM.currentScenario.pathToNationsGraphx(units.getOneNation().treasuryIcon);
                treasuryIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                treasuryIcon.gameObject.SetActive(true);
            }
            else
            {
                treasuryIcon.gameObject.SetActive(false);
            }
        }

        // Move status is shown only when not all units are immobile, the stack belongs to the
        // human current player, the view is not minimized, a move phase is running, and the stack
        // can move in that phase's domain.
        var showMoveStatus = !units.allImmobile() && GM.currentPlayer.nationSide == side && !minimized && unitPlayer.isHuman
                             && GM.sc.Phases.currentIsMovePhase && units.hasMoveDomain(GM.sc.Phases.currentMoveDomain);
        // The range is 0 when every unit is immobile, otherwise it is computed without fixed
        // units. Infinite holds only when the status is shown and every unit is immobile or has
        // infinite movement.
        var moveRange = units.allImmobile() ? 0d : units.withoutFixed().moveRange();
        var infinite = showMoveStatus && units.All(u => u.IsImmobile || u.InfiniteMovement);

        if (moveStatus != null)
        {
            moveStatus.gameObject.SetActive(showMoveStatus);
            if (showMoveStatus)
            {
                var hasMoved = units.hasMoved();
                // For example, range 3 with no move yet gives the not-moved colour, range 3 after
                // moving gives can-still-move, and range 0 without infinite movement gives
                // cannot-move.
                if ((moveRange > 0 || infinite) && !hasMoved)
                {
                    moveStatus.color = SharedData.unitMoveStatusColorNotMoved;
                }
                else if ((moveRange > 0 || infinite) && hasMoved)
                {
                    moveStatus.color = SharedData.unitMoveStatusColorCanStillMove;
                }
                else if (moveRange == 0)
                {
                    moveStatus.color = SharedData.unitMoveStatusColorCannotMove;
                }
            }
        }
        if (movePointsText != null)
        {
            movePointsText.gameObject.SetActive(showMoveStatus);
            if (showMoveStatus)
            {
                // The range is cast to int, so 2.7 points display as "2".
                movePointsText.text = infinite ? SharedData.InfiniteSymbol : ((int)moveRange).ToString();
            }
        }

        if (panic != null)
        {
            panic.gameObject.SetActive(units.isInPanic());
        }

        // Keeps the current z scale, so hover and fire tweens that set z are not undone here.
        mainCanvasRect.localScale = new Vector3(currentScale, currentScale, mainCanvasRect.localScale.z);

        UpdatePopUpIndicator();
        UpdateOverlay();

        if (lifeBar != null)
        {
            lifeBar.update(units, side);
        }

        // The link to a popped-out stack is dropped once that stack is no longer inside a
        // transport, so touches and hovers stop being forwarded to it.
        if (pAnchorAbove != null && pAnchorAbove.type == RegionAnchorType.UnitsStack && !((RegionAnchorUnitView)pAnchorAbove).insideTransport)
        {
            pAnchorAbove = null;
        }

        if (SharedData.debugMode)
        {
            UpdateDebugInfos();
        }
    }

    /// <summary>
    /// Anonymous stacks show the side's anonymous icon; otherwise the top unit's or the stack's
    /// main picture is used. Textures narrower than unitPicturePixelSize are scaled down in
    /// proportion, so a face half the reference width is drawn at 0.5, while wider or equal faces
    /// stay at 1. A load error hides the face.
    /// </summary>
    private void UpdateStackFace()
    {
        string path;
        if (IsAnonymous())
        {
            path = GM.currentScenario.pathToScenarioGraphx(side.iconAnonymousUnits);
        }
        else
        {
            path = GM.currentScenario.pathToUnitsGraphx(onTopUnit == null ? units.iconMain(GM.phases.currentMoveDomain) : onTopUnit.MainPicture);
        }
        if (unitFace != null)
        {
            unitFace.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
            if (unitFace.texture != null && unitFace.texture.width < SharedData.unitPicturePixelSize)
            {
                unitFace.transform.localScale = Vector3.one*(unitFace.texture.width/(float)SharedData.unitPicturePixelSize);
            }
            else
            {
                unitFace.transform.localScale = Vector3.one;
            }
            unitFace.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            
        }
    }

    /// <summary>
    /// Logs a warning and returns when there are no units or no side. A fully transparent black
    /// minimapColor counts as unset, so the side colour is used in its place.
    /// </summary>
    protected void SetMinimapIndicator()
    {
        if (Util.isNullOrEmpty(units))
        {
            Debug.LogWarning("Stack with no units", this);
            return;
        }
        if (side == null)
        {
            Debug.LogWarning($"No side found for units {units}");
            return;
        }
        if (miniMapIndicator != null)
        {
            if (side.minimapColor == new Color(0f, 0f, 0f, 0f))
            {
                miniMapIndicator.color = side.sideColor;
                return;
            }
            miniMapIndicator.color = side.minimapColor;
        }
    }

    /// <summary>
    /// Decides the fog flags before a move from the origin region to the next one, and does nothing
    /// without an origin or when no local player uses fog. The watcher's own stacks, and every
    /// stack when there is no watcher, are forced visible at once.
    /// </summary>
    public void InitOpacity(RegionView regionView, RegionView nextRegionView)
    {
        if (regionView == null || GM.players.noLocalFOWPlayer) return;
        forceFOWHide = false;
        forceFOWShow = false;
        NationSide watcherSide = GM.sc.currentGameWatcher()?.nationSide;
        if (nationSide == watcherSide || watcherSide == null)
        {
            forceFOWShow = true;
            show(true, false);
            return;
        }
        var fromIsUnderFOW = regionView.isUnderFOW;
        // With no next region, the destination is treated as being under the same fog as the
        // origin.
        var toIsUnderFOW = nextRegionView == null ? fromIsUnderFOW : nextRegionView.isUnderFOW;
        // Four cases follow: fog to fog hides the stack instantly; fog to clear zeroes alpha, then
        // fades in; clear to fog fades out; clear to clear shows it instantly.
        if (fromIsUnderFOW)
        {
            //no movement show == hide (forced true if a movement happens)
            if (toIsUnderFOW)
            {
                forceFOWHide = true;
                UpdateOpacity(false);
                return;
            }

            forceFOWShow = true;
            // Alpha is zeroed first so the fade-in starts from invisible instead of from wherever
            // it last was.
            if (rootCanvasGroup != null) rootCanvasGroup.alpha = FowAlpha;
            UpdateOpacity(true);
            return;
        }

        //clear fog
        if (toIsUnderFOW)
        {
            forceFOWHide = true;
            UpdateOpacity(true);
        }
        else
        {
            forceFOWShow = true;
            UpdateOpacity(false);
        }
    }

    /// <summary>
    /// Hides the view when it is fading for destruction, when a hide is forced, or when its region
    /// is fogged with no forced show and the watcher is not on the stack's side; in every other
    /// case it shows the view.
    /// </summary>
    public void UpdateOpacity(bool withFade)
    {
        if (rootCanvasGroup == null) return;
        var pWatcherSide = GM.sc.currentGameWatcher()?.nationSide;
        if (pFadedForDestroy || forceFOWHide || (regionView != null && regionView.isUnderFOW && !forceFOWShow && pWatcherSide != nationSide))
        {
            show(false, withFade);
            return;
        }
        show(true, withFade);
    }

    public void UpdatePopUpIndicator(bool isAbove)
    {
        this.isAbove = isAbove;
        UpdatePopUpIndicator();
    }

    /// <summary>
    /// The icon is tinted with the side colour only while the stack is popped above a transport.
    /// </summary>
    protected void UpdatePopUpIndicator()
    {
        if (popUpIndicatorIcon == null) return;
        popUpIndicatorIcon.gameObject.SetActive(isAbove);
        if (!isAbove || side == null) return;
        popUpIndicatorIcon.color = side.sideColor;
    }

    /// <summary>
    /// Gives 0 shadows for 0–1 units, 1 for 2–4, 2 for 5–9 and 3 for 10 or more; for example, 7
    /// units show 2 shadows.
    /// </summary>
    protected int VisibleShadows()
    {
        if (units == null) return 0;
        if (units.count < 2) return 0;
        if (units.count < 5) return 1;
        if (units.count < 10) return 2;
        return 3;
    }
    /// <summary>
    /// Needs both widgets, otherwise it does nothing. The text is written even when hidden, and
    /// Awake calls it with false, so prices start hidden.
    /// </summary>
    public void SetPrice(bool visible, int price = -1)
    {
        if (priceImage == null || priceValue == null) return;
        priceImage.gameObject.SetActive(visible);
        priceValue.gameObject.SetActive(visible);
        priceValue.text = price.ToString();
    }

    /// <summary>
    /// Removes the units and then updates without the map's destroy effect; if the stack ends up
    /// empty, UpdateView destroys the view.
    /// </summary>
    public void Remove(UnitStack stack)
    {
        if (!(pAnchor is RegionAnchorUnit anchor)) return;
        anchor.removeStack(stack);
        UpdateAfterRemovingUnits();
    }

    /// <summary>
    /// Skips views that are already destroyed or empty, and asks for the destroy effect, so a stack
    /// wiped out entirely goes through the map's destroyUnitView.
    /// </summary>
    public void RemoveDeadUnits(bool destroyIfNeeded = true)
    {
        if (destroyed || unitCount == 0) return;
        if (!(pAnchor is RegionAnchorUnit anchor)) return;
        anchor.removeDeadUnits(GM.units);
        UpdateAfterRemovingUnits(destroyIfNeeded, true);
    }

    /// <summary>
    /// When the anchor is empty or entirely dead, a default anchor cut off mid-move snaps to its
    /// recorded final position, and a non-default anchor is removed from its region. Then the map
    /// destroys the view with its effect when both flags allow it; otherwise UpdateView runs, and
    /// it destroys the view itself when no units remain.
    /// </summary>
    public void UpdateAfterRemovingUnits(bool destroyIfNeeded = true, bool destroyWithEffect = false)
    {
        if (!(pAnchor is RegionAnchorUnit anchor)) return;
        if (anchor.unitCount == 0 || anchor.toStack.isDead())
        {
            if (pAnchor.isDefaultAnchor && wasMoving)
            {
                Debugger.Log($"Resetting position for anchor interrupted during movement current={mapPosition} final={GetAnchorUnit().finalMapPosition}");
                anchor.regionPosition = anchor.finalRegionPosition;
                anchor.mapPosition = anchor.finalMapPosition;
            }
            else if (!pAnchor.isDefaultAnchor)
            {
                region.removeAnchor(pAnchor);
            }

            if (destroyIfNeeded && destroyWithEffect)
            {
                GSM.map.destroyUnitView(this);
                return;
            }
        }
        UpdateView();
    }

    /// <summary>
    /// Ignored while the current player is the computer. The tooltip is refreshed on every enter,
    /// and a popped-out view above receives the event instead. For an interactive stack owned by
    /// the current player, the view registers as hovered, grows to hover size and moves to hover
    /// depth, then checks drag-and-drop, move building and automove feedback in that order.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (GlobalManager.Instance == null || GM.currentPlayer == null || GM.currentPlayer.isComputer) return;
        if (tooltip != null)
            tooltip.SetText(TooltipText(), TooltipAdvancedText());
        if (pAnchorAbove != null)
        {
            ((RegionAnchorUnitView)pAnchorAbove).OnPointerEnter(eventData);
            return;
        }
        base.OnPointerEnter(eventData);
        if (!pInteractive) return;
        if (!(units != null && GM.currentPlayer.owns(units))) return;
        GSM.map.addHoveredAlliedViewDuringMove(this);
        // DefaultScale doubles here as the tween duration, so the hover grow takes 0.1 seconds.
        mainCanvasRect.DOScale(new Vector3(currentScale * scaleDelta, currentScale * scaleDelta, 1f), DefaultScale);
        transform.localPosition = SharedData.toHoveredStackZ(transform.localPosition);
        var updated = false;
        // UpdateDnDStatus returns true whenever a drag is active outside the purchase phase, so
        // the move-building check is skipped during drags.
        updated = UpdateDnDStatus();
        if (!updated) updated = UpdateMovementStatus();
        // Automove feedback is shown only when neither drag nor move building handled the hover.
        if (!updated && GSM.map.canAutomoveTo(regionView.region, out var autoMoveState))
        {
            var type = MovementManager.AllowedInteraction(GSM.map.AutoMoveStackView, this, autoMoveState, true);
            if (type == AnchorInteractionType.Fusion)
            {
                IM.setMouseCursor(CursorType.AutoMoveFusion);
                return;
            }

            if (type == AnchorInteractionType.Load)
            {
                IM.setMouseCursor(CursorType.AutoMoveEnter);
            }
        }
    }

    /// <summary>
    /// Mirrors the enter handler. The status is reset only for non-selectable stacks, so a
    /// selectable stack keeps its highlight after the pointer leaves.
    /// </summary>
    public override void OnPointerExit(PointerEventData eventData)
    {
        if (GlobalManager.Instance == null || GM.currentPlayer.isComputer) return;
        if (pAnchorAbove != null)
        {
            ((RegionAnchorUnitView)pAnchorAbove).OnPointerExit(eventData);
            return;
        }
        base.OnPointerExit(eventData);
        if (!pInteractive) return;
        if (!(units != null && GM.currentPlayer.owns(units))) return;
        GSM.map.removeHoveredAlliedViewDuringMove(this);
        mainCanvasRect.DOScale(new Vector3(currentScale, currentScale, 1f), DefaultScale);
        transform.localPosition = SharedData.toDefaultStackZ(transform.localPosition);
        if (!pIsSelectable) ResetStatus();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (onBeginDrag != null) onBeginDrag(this);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (onEndDrag != null) onEndDrag(this);
    }

    /// <summary>
    /// Tints face and background yellow while this stack is the automove candidate; OnExitAutomove
    /// restores white.
    /// </summary>
    public void OnEnterAutomove()
    {
        unitFace.color = autoMoveColor;
        unitBack.color = autoMoveColor;
    }
    public void OnExitAutomove()
    {
        unitFace.color = Color.white;
        unitBack.color = Color.white;
    }

    /// <summary>
    /// Dropping a stack onto one that already contains it shows a red message and allows nothing.
    /// From another region, a one-region movement from the origin is checked against this region's
    /// rules; within the same region, or with no origin, the move counts as a plain pass. The
    /// interaction type is computed only when that move state allows movement.
    /// </summary>
    public AnchorInteractionType DropStatus(GUIDraggedUnitStack stack, bool showMessage = false)
    {
        var stackFrom = stack.regionFrom;
        var stackTo = regionView;
        var uStack = stack.stack;
        var moveDomain = uStack.mainMoveDomain;
        if (units.contains(uStack))
        {
            MonoSingleton<InGameMessageManager>.Instance.setColor(Color.red);
            MonoSingleton<InGameMessageManager>.Instance.showDynamic("Unit_Drop_Already_Exists", mapPosition, true);
            return AnchorInteractionType.None;
        }
        var state = RegionState.None;
        if (stackFrom != null && stackFrom.region != stackTo.region)
        {
            var movement = new StackMovement(uStack, nationSide, moveDomain);
            movement.Add(stackFrom.region);
            state = MovementRules.CalculateMoveState(stackTo.region, movement, uStack, 0, true);
        }
        else
        {
            state = RegionState.MoveSelectedPass;
        }
        return MovementRules.MovementPossible(state)
            ? MovementManager.AllowedInteraction(uStack, stackFrom == null ? stackTo.region : stackFrom.region, this, state, showMessage)
            : AnchorInteractionType.None;
    }

    /// <summary>
    /// The dragged stack decides what the drop means; nothing happens when no drag is active.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        var stack = GSM.draggedStack;
        if (stack != null)
        {
            stack.droppedOn(this, eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        onClickedDown?.Invoke(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        onClickedUp?.Invoke(this);
    }

    /// <summary>
    /// Leaves embark and to-port states untouched so their cursor stays. Otherwise it clears a
    /// non-selectable highlight and sets the cursor from the automove state of the region under the
    /// mouse, or failing that from this region's state.
    /// </summary>
    protected void ResetStatus()
    {
        var st = regionView.region.state;
        if (st == RegionState.MoveSelectedPassEmbark || st == RegionState.MoveSelectedPassToPort) return;
        StopHighlight();
        if (GSM.map.canAutomoveTo(GSM.map.regionUnderMouse?.region, out var rs))
        {
            SharedData.updateCursor(rs, true, false);
            return;
        }
        SharedData.updateCursor(st, false, false);
    }

    /// <summary>
    /// Fusion highlights green. Load highlights green only when this stack can carry the dragged
    /// one, and red otherwise. Anything else resets the status.
    /// </summary>
    protected bool UpdateDnDStatus()
    {
        if (GSM.draggedStack == null || GM.currentPhase.type == GamePhaseType.Purchase) return false;
        var st = DropStatus(GSM.draggedStack, true);
        if (st == AnchorInteractionType.Fusion)
        {
            SetHighlighted(true, Color.green);
            IM.setMouseCursor(CursorType.Fusion);
        }
        else if (st == AnchorInteractionType.Load)
        {
            var valid = units.canTransport(GSM.draggedStack.stack) == TransportCasesType.Ok;
            SetHighlighted(valid, valid ? Color.green : Color.red);
            IM.setMouseCursor(CursorType.Enter);
        }
        else
        {
            ResetStatus();
        }
        return true;
    }

    /// <summary>
    /// Works only while the map is building a move and this is not the moving view. Hovering the
    /// stack that already contains the moving units changes nothing but still reports the hover as
    /// handled.
    /// </summary>
    protected bool UpdateMovementStatus()
    {
        var mvmgr = GSM.map.moveManager;
        if (!GSM.map.isBuildingMove || mvmgr.movingView == this) return false;
        var stack = units;
        if (stack.contains(mvmgr.movingStack)) return true;
        // Adds this region to the planned path only when it is not the last one added, so hovering
        // repeatedly does not append it again.
        if (GSM.map.moveManager.lastAddedRegion != regionView.region)
            GSM.map.moveManager.Add(regionView);
        var st = regionView.region.state;
        // Moves allowed directly or through an event both get fusion or load feedback, with the
        // same colour rules as during a drag.
        if (MovementRules.MovementPossible(st) || MovementRules.MovementPossibleWithEvent(st))
        {
            var status = mvmgr.AllowedInteraction(this, st);
            if (status == AnchorInteractionType.Fusion)
            {
                SetHighlighted(true, Color.green);
                IM.setMouseCursor(CursorType.Fusion);
            }
            else if (status == AnchorInteractionType.Load)
            {
                var valid = stack.canTransport(mvmgr.movingStack) == TransportCasesType.Ok;
                SetHighlighted(valid, valid ? Color.green : Color.red);
                IM.setMouseCursor(CursorType.Enter);
            }
            else
            {
                ResetStatus();
            }
        }
        return true;
    }

    public void OnMoveStarted(string overrideSoundPath = null)
    { 
        PlaySound(UnitSoundType.Move, overrideSoundPath);
    }

    /// <summary>
    /// Stops the move sound and resets the one-shot flags and the callback, so the next move starts
    /// clean; it also destroys the view when flagged and clears both fog flags.
    /// </summary>
    public void OnLastRegionReached()
    {
        MonoSingleton<SoundManager>.Instance.stop(AudioType.SOUND_FX, false, true, lastPlayedSound);
        forceMove = false;
        forceImmobileMove = false;
        ignoreStacking = false;
        onEndMove = null;
        if (destroyOnEndMove)
        {
            region.removeAnchor(getAnchor());
            DestroyView(false);
        }
        forceFOWHide = false;
        forceFOWShow = false;
    }

    public void MoveGameObject(Vector3[] path)
    {
        if (this == null || destroyed || anchorTransform == null) return;
        // Follows the whole path in one second, then records the end position through
        // OnMovementEnd.
        anchorTransform.DOPath(path, 1f).OnComplete(OnMovementEnd);
    }

    /// <summary>
    /// If the view is already gone, OnMovementEnd runs at once so the caller's completion still
    /// happens.
    /// </summary>
    public void MoveGameObject(Vector3 pos, MovementType movementType = MovementType.SingleMove)
    {
        if (this == null || destroyed || anchorTransform == null)
        {
            OnMovementEnd();
            return;
        }
        var ease = GetEaseForMovementType(movementType);
        // Speed is 120 units per second: a 240-unit move takes 2 seconds, and a fog move divides
        // that by 100, to 0.02 seconds, so it is almost instant.
        var dur = Vector3.Distance(pos, anchorTransform.position)/120f;
        if (movementType == MovementType.FOWMove) dur /= 100f;
        anchorTransform.DOMove(pos, dur).SetEase(ease).OnComplete(OnMovementEnd);
    }

    /// <summary>
    /// Slides onto the target view in 0.5 seconds, then either merges into it or just ends the
    /// move.
    /// </summary>
    public void MoveGameObject(RegionAnchorUnitView anchor, bool fusion = true)
    {
        if(fusion)
            anchorTransform.DOMove(anchor.mapPosition, 0.5f).OnComplete(() => OnFusion(anchor));
        else
            anchorTransform.DOMove(anchor.mapPosition, 0.5f).OnComplete(OnMovementEnd);
    }

    /// <summary>
    /// The first leg accelerates, the last decelerates, a single move does both, and middle and fog
    /// legs run at constant speed; unknown types use DOTween's default ease.
    /// </summary>
    protected Ease GetEaseForMovementType(MovementType movementType)
    {
        switch (movementType)
        {
            case MovementType.FirstMove:
                return Ease.InSine;
            case MovementType.LastMove:
                return Ease.OutSine;
            case MovementType.SingleMove:
                return Ease.InOutSine;
            case MovementType.NormalMove:
            case MovementType.FOWMove:
                return Ease.Linear;
            default:
                return DOTween.defaultEaseType;
        }
    }

    public string Move(RegionList regionPath, RegionAnchorUnitView destinationStack, CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        return Move(GM.regions.viewsForRegions(regionPath), destinationStack, onEndMove);
    }

    /// <summary>
    /// An empty path fails before any manager exists. Null regions in the path are skipped, and the
    /// result is whatever EndPlanningMove returns for the destination stack.
    /// </summary>
    public string Move(List<RegionView> regionPath, RegionAnchorUnitView destinationStack, CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        if (ListUtil.isNullOrEmpty(regionPath))
        {
            return OnMoveCannotStart(onEndMove, "A001");
        }
        
        var mgr = new MovementManager()
        {
            showPath = showPathOnMove,
            ForceMove = forceMove,
            ForceImmobileMove = forceImmobileMove,
            IgnoreStacking = ignoreStacking,
            onEndMovement = onEndMove,
            showMessage = showMessageOnMove
        };
        mgr.UnitFocused(this, mainMoveDomain);
        if (!mgr.StartPlanningMove())
        {
            return OnMoveCannotStart(onEndMove, "A002");
        }
        for (int i = 0, count = regionPath.Count; i < count; i++){
            var stru = regionPath[i];
            if (stru == null) continue;
            mgr.Add(stru);
        }
        var result = mgr.EndPlanningMove(destinationStack);
        mgr = null;
        return result;
    }

    public string Move(RegionList regionPath, RegionAnchorStructureView destinationStructure, CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        return Move(GM.regions.viewsForRegions(regionPath), destinationStructure, onEndMove);
    }

    /// <summary>
    /// When the structure has a unit view outside it, the move ends by joining that stack instead
    /// of entering the structure.
    /// </summary>
    public string Move(List<RegionView> regionPath, RegionAnchorStructureView destinationStructure, CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        if (ListUtil.isNullOrEmpty(regionPath))
        {
            return OnMoveCannotStart(onEndMove, "E001");
        }
        var anchor = destinationStructure.unitViewOutOfStructure();
        var mgr = new MovementManager()
        {
            showPath = showPathOnMove,
            onEndMovement = onEndMove,
            showMessage = showMessageOnMove,
            ForceMove = forceMove,
            ForceImmobileMove = forceImmobileMove,
            IgnoreStacking = ignoreStacking
        };
        mgr.UnitFocused(this, mainMoveDomain);
        if (!mgr.StartPlanningMove())
        {
            return OnMoveCannotStart(onEndMove, "E002");
        }
        for (int i = 0, count = regionPath.Count; i < count; i++)
        {
            var stru = regionPath[i];
            if (stru == null) continue;
            mgr.Add(stru);
        }
        var result = anchor != null ? mgr.EndPlanningMove(anchor) : mgr.EndPlanningMove(destinationStructure);
        mgr = null;
        return result;
    }

    /// <summary>
    /// Accepts only structure or unit views. The target's region is added only when it differs from
    /// this view's region, so a same-region move is planned with no extra step.
    /// </summary>
    public string Move(RegionAnchorView viewTo, CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        if (viewTo == null || !(viewTo is RegionAnchorStructureView) && !(viewTo is RegionAnchorUnitView))
        {
            return OnMoveCannotStart(onEndMove, "F001");
        }
        var mgr = new MovementManager()
        {
            showPath = showPathOnMove,              
            ForceMove = forceMove, 
            ForceImmobileMove = forceImmobileMove,
            IgnoreStacking = ignoreStacking,
            onEndMovement = onEndMove, 
            showMessage = showMessageOnMove
        };
        mgr.UnitFocused(this, mainMoveDomain);
        if (!mgr.StartPlanningMove())
        {
            return OnMoveCannotStart(onEndMove, "F002");
        }
        if (!regionView.contains(viewTo)) mgr.Add(viewTo.regionView);
        var result = "F003";
        if (viewTo is RegionAnchorStructureView) result = mgr.EndPlanningMove((RegionAnchorStructureView)viewTo);
        else if (viewTo is RegionAnchorUnitView) result = mgr.EndPlanningMove((RegionAnchorUnitView)viewTo);
        mgr = null;
        return result;
    }

    /// <summary>
    /// The target decides the route. An adjacent region is reached through a one-step region move,
    /// and a non-adjacent other region fails. A structure or unit elsewhere is looked for in
    /// connected regions and reached in one step. A target in this same region ends planning
    /// without any path.
    /// </summary>
    public string Move(CoreModel to, bool tryFusion, Vector3 finalPos = default(Vector3), CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        if (to == null || !(to is Structure) && !(to is Region) && !(to is Unit))
        {
            return OnMoveCannotStart(onEndMove, "G001");
        }
        if (to is Region && to.id != region.id && region.connectionWith((Region)to) != null)
        {
            RegionList reg = new RegionList();
            reg += (Region)to;
            return Move(reg, tryFusion, finalPos, onEndMove);
        }
        if (to is Region && to.id != region.id)
        {
            return OnMoveCannotStart(onEndMove, "G002");
        }
        if (to is Structure && (region.structure == null || to.id != region.structure.id))
        {
            var connected = region.connectedRegions;
            if (ListUtil.isNullOrEmpty(connected))
            {
                return OnMoveCannotStart(onEndMove, "G003");
            }
            // Connected regions are scanned from last to first and the first match returns, so
            // when several match, the one later in the array wins.
            for (var i = connected.Length - 1; i >= 0; i--)
            {
                if (connected[i].structure == null || connected[i].structure.id != to.id) continue;
                var v = GM.regions.viewForRegion(connected[i]);
                if (v == null)
                {
                    return OnMoveCannotStart(onEndMove, "G004");
                }
                return Move(new List<RegionView> { v }, v.structureView(), onEndMove);
            }
            return OnMoveCannotStart(onEndMove, "G005");
        }
        if (to is Structure && region.structure == null)
        {
            return OnMoveCannotStart(onEndMove, "G006");
        }
        if (to is Unit && !region.contains((Unit)to))
        {
            var connected = region.connectedRegions;
            if (ListUtil.isNullOrEmpty(connected))
            {
                return OnMoveCannotStart(onEndMove, "G007");
            }
            for (var i = connected.Length - 1; i >= 0; i--)
            {
                if (!connected[i].contains((Unit)to)) continue;
                var v = GM.regions.viewForRegion(connected[i]);
                if (v == null)
                {
                    return OnMoveCannotStart(onEndMove, "G008");
                }
                var vv = v.unitViewFor((Unit)to);
                if (vv == null)
                {
                    return OnMoveCannotStart(onEndMove, "G009");
                }
                return Move(new List<RegionView> { v }, vv, onEndMove);
            }
            return OnMoveCannotStart(onEndMove, "G010");
        }
        var mgr = new MovementManager()
        {
            showPath = showPathOnMove, 
            ForceMove = forceMove, 
            ForceImmobileMove = forceImmobileMove,
            IgnoreStacking = ignoreStacking,
            onEndMovement = onEndMove, 
            showMessage = showMessageOnMove
        };
        mgr.UnitFocused(this, mainMoveDomain);
        if (!mgr.StartPlanningMove())
        {
            return OnMoveCannotStart(onEndMove, "G011");
        }
        var result = "G0012";
        // For a region target in place, the stack ends at finalPos inside its own region.
        if (to is Region) result = mgr.EndPlanningMove(regionView.region, finalPos);
        else if (to is Structure) result = mgr.EndPlanningMove(regionView.structureView());
        else if (to is Unit) result =  mgr.EndPlanningMove(regionView.unitViewFor((Unit)to));
        mgr = null;
        return result;
    }

    public string Move(RegionList regionPath, bool tryFusion, Vector3 finalPos = default(Vector3), CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        return Move(GM.regions.viewsForRegions(regionPath), tryFusion, finalPos, onEndMove);
    }

    /// <summary>
    /// Groups units by their last host and handles the groups from last to first. A group its host
    /// still accepts is booked into that host; otherwise each unit looks for a new host, and units
    /// left without one are killed. Each host's share is split off, forced to move from this region
    /// to the host's region, and recorded by destination view; anything that cannot go is killed.
    /// </summary>
    public Dictionary<RegionView, UnitStack> MoveToOrigin(bool autoResetVirtualLoads = false, CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        var result = new Dictionary<RegionView, UnitStack>();
        if (destroyed || unitCount == 0)
            return result;
        var hostGroups = units.groupByLastHost();
        Region hostRegion = null;
        var aux = new List<RegionView>();
        for (int i = hostGroups.stackCount - 1; i >= 0; i--)
        {
            Dictionary<CoreModel, UnitStack> hosts = null;
            var hostGroup = hostGroups[i];
            var unitStatus = "H001";
            if (hostGroup == null) continue;
            UnitStack notHosted = null;
            // The acceptance check always uses the air domain, whatever the group's own domain is.
            if (!HostAcceptsStack(hostGroup, DomainType.Air, out var error))
            {
                Debug.Log($"LAST HOST {hostGroup[0].LastHost?.name} DOES NOT ACCEPT STACK {hostGroup} : {error}".toColor(TextUtil.TextColorType.orange));
                hosts = FindNewHosts(hostGroup, nationSide, out notHosted);
                if (GM.isDebugging) { if (hosts != null) Debug.Log(("FOUND NEW HOST " + hosts.ToStringForEach()).toColor()); else Debug.Log("COULD NOT FIND NEW HOST".toColor(TextUtil.TextColorType.red)); }                
            }
            else
            {
                var lastHost = hostGroup.lastHost;
                if (GM.isDebugging) Debug.Log($"LAST HOST {lastHost} ({((Core.Units.IUnitContainer)lastHost).CountAllUnits(DomainType.Air)}) accepts stack {hostGroup}".toColor());
                hosts = new Dictionary<CoreModel, UnitStack>()
                {
                    [lastHost] = hostGroup
                };
                if (lastHost is Unit)
                {
                    ((Unit)lastHost).AddScheduledLoad(hostGroup);
                }
                else if (lastHost is Structure)
                {
                    ((Structure)lastHost).AddScheduledStack(hostGroup);
                }
            }
            // When set, every scheduled load and virtual stacking value is cleared right after
            // this group's bookings, so the next group is checked without them.
            if (autoResetVirtualLoads){
                GM.units.ClearScheduledLoads();
                GM.structures.resetVirtualStackingValue();
            }
            // FindNewHosts returns null for an empty stack or a missing side and an empty map when
            // nothing fits; both cases kill the whole group.
            if (hosts.isNullOrEmpty())
            {
                GM.units.KillStack(hostGroup, UnitDamageCause.CannotMoveToOrigin, this.region.id);
                continue;
            }
            if (Util.isNotEmpty(notHosted))
            {
                GM.units.KillStack(notHosted, UnitDamageCause.CannotMoveToOrigin, this.region.id);
            }
            foreach (var host in hosts.Keys)
            {
                UnitStack hostedStack = hosts[host];
                if (hostedStack == null) continue;
                if (host is Structure)
                {
                    hostRegion = GM.regions.withStructure((Structure)host);
                }
                else if (host is Unit)
                {
                    hostRegion = GM.regions.regionWith((Unit)host);
                }
                if (hostRegion == null)
                {
                    GM.units.KillStack(hosts[host], UnitDamageCause.CannotMoveToOrigin, this.region.id);
                    continue;
                }
                var rw = GM.regions.viewForRegion(hostRegion);
                var targW = this.regionView;
                // When the hosted units are every unit in this view, Split returns this view
                // itself instead of a new one.
                var movingStack = Split(hostedStack, false);
                aux = new List<RegionView>();
                aux.Add(targW);
                aux.Add(rw);
                if (GM.isDebugging) Debug.Log($"HOST IS {host} ({rw})".toColor());
                if (host is Unit)
                {
                    var unit = rw.unitViewFor((Unit)host);
                    if (unit != null)
                    {
                        movingStack.forceMove = true;
                        unitStatus = movingStack.Move(aux, unit, onEndMove);
                    }
                    else GM.units.KillStack(hostedStack, UnitDamageCause.CannotMoveToOrigin, this.region.id);
                }
                else if (host is Structure)
                {
                    movingStack.forceMove = true;
                    unitStatus = movingStack.Move(aux, rw.structureView(), onEndMove);
                }
                // Only the status "0000" counts as a completed move here; every other code kills
                // that host's units.
                if (unitStatus == "0000")
                {
                    if (result.ContainsKey(rw)) result[rw].AddStack(hostedStack);
                    else result[rw] = new UnitStack(hostedStack);
                }
                else
                {
                    GM.units.KillStack(hosts[host], UnitDamageCause.CannotMoveToOrigin, this.region.id);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Non-helicopter stacks fall back to MoveToOrigin. Helicopters are grouped by previous region
    /// and split off. When the previous region refuses them, or it holds the group's last host,
    /// they go through MoveToOrigin and the results are merged; otherwise, if the previous region
    /// differs from this one, they are forced there in two steps with fusion.
    /// </summary>
    public Dictionary<RegionView, UnitStack> MoveToOriginHelicopter(CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        if (!GetAnchorUnit().toStack.isHelicopterStack()) return MoveToOrigin(false, onEndMove);
        var result = new Dictionary<RegionView, UnitStack>();
        var split = units.groupByPreviousRegion();
        for (var i = split.stackCount - 1; i >= 0; i--)
        {
            var stack = split[i];
            if (Util.isNullOrEmpty(stack)) continue;
            var previousRegion = stack.previousRegion;
            var movingView = Split(stack);
            if (!RegionAcceptsHelicopterStack(previousRegion, stack) || previousRegion.containsHost(stack.lastHost))
            {
                var helicopterToOriginResult = movingView.MoveToOrigin(false, onEndMove);
                if (helicopterToOriginResult.isNullOrEmpty()) continue;
                foreach (var region in helicopterToOriginResult.Keys)
                {
                    if (region == null) continue;
                    if (result.ContainsKey(region))
                        result[region].AddStack(helicopterToOriginResult[region]);
                    else
                        result[region] = new UnitStack(helicopterToOriginResult[region]);
                }
            }
            else if(region != previousRegion)
            {
                var reach = new RegionList();
                reach.add(region);
                reach.add(previousRegion);                
                movingView.forceMove = true;
                var status = movingView.Move(reach, true, onEndMove: onEndMove);
                if (status == "0000")
                {
                    var rv = GM.regions.viewForRegion(previousRegion);
                    if (result.ContainsKey(rv))
                        result[rv].AddStack(stack);
                    else
                        result[rv] = new UnitStack(stack);
                }
                else
                {
                    GM.units.KillStack(stack, UnitDamageCause.CannotMoveToOrigin, this.region.id);
                }
            }
        }
        return result;
    }
    /// <summary>
    /// The region must be playable land, give a plain pass for the stack, and not be in battle.
    /// Hidden stacks stop there. Others also need the region's nation, when set, on their side, and
    /// no enemy units in the region.
    /// </summary>
    public static bool RegionAcceptsHelicopterStack(Region region, UnitStack stack)
    {
        if (region == null || Util.isNullOrEmpty(stack)) return false;
        if (!region.playable || region.domain != DomainType.Land ||
            region.accept(stack, GM.nationSides.sideFor(stack), false, out var _) != RegionState.MoveSelectedPass
            || region.isInBattle) return false;
        if (stack.isHidden()) return true;
        var nationSide = GM.sc.NationSides.sideFor(stack);
        if (region.nation != null && !nationSide.contains(region.nation)) return false;
        if (region.hasEnemyUnits(nationSide)) return false;
        return true;
    }
    /// <summary>
    /// Every unit must share one last host. A structure host must return Ok from Accepts, and the
    /// message is filled from that result. A transport host must be alive, on the map, not hosted
    /// itself, allied, and able to carry the stack. Other host types fail, and transport failures
    /// leave the message empty.
    /// </summary>
    public bool HostAcceptsStack(UnitStack stack, DomainType moveDomain, out string errorString)
    {
        errorString = string.Empty;
        if (stack == null || !stack.hasHomogeneousLastHost())
        {
            errorString = "non-homogeneous last host";
            return false;
        }

        if (stack.lastHostType == RegionAnchorType.Structure)
        {
            var str = stack.lastStructures[0];
            if (str == null)
            {
                errorString = "last structure is null";
                return false;
            }
            var rs = str.Accepts(stack, nationSide, moveDomain);
            errorString = LocalTypes.structureEntranceErrorMsg(str, rs, moveDomain);
            return rs == StructureEntrance.Ok;
        }
        if (stack.lastHostType == RegionAnchorType.UnitsStack)
        {
            var unit = stack.lastTransporters[0];
            return unit != null && !unit.IsDead && unit.PoolStatus == UnitStatusType.On_Map 
                   && !unit.InsideHost && nationSide.contains(unit.Nation) && unit.CanTransport(stack);
        }
        return false;
    }

    /// <summary>
    /// Checks each last-host group in turn and stops at the first refusal, logging it.
    /// </summary>
    public bool HostAcceptsStack(DomainType moveDomain)
    {
        var hl = units.groupByLastHost();
        for (var i = 0; i < hl.stackCount; i++)
        {            
            if (!HostAcceptsStack(hl[i], moveDomain, out var error))
            {
                Debug.Log($"LAST HOST {hl[i].lastHost?.name} DOES NOT ACCEPT STACK {hl[i]} : {error}".toColor(TextUtil.TextColorType.orange));
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Handles one unit at a time. Air units last carried by a transport keep it if it is still
    /// usable, or else look for another carrier; then a structure is tried; air units whose last
    /// host was not a transport try a carrier last. Each placement is booked on the host at once,
    /// before the next unit is searched.
    /// </summary>
    public Dictionary<CoreModel, UnitStack> FindNewHosts(UnitStack stack, NationSide side, out UnitStack notHosted)
    {
        notHosted = new UnitStack();
        if (Util.isNullOrEmpty(stack) || side == null) return null;
        var c = stack.count;
        var hosts = new Dictionary<CoreModel, UnitStack>();
        for (var i = 0; i < c; i++)
        {
            var unit = stack[i];
            CoreModel host = null;
            if (unit == null) continue;
            if (unit.MainMoveDomain == DomainType.Air && unit.LastHostType == RegionAnchorType.UnitsStack)
            {
                var transport = unit.LastTransporter;
                if (transport != null && !transport.IsDead && !transport.InsideHost &&
                    transport.PoolStatus == UnitStatusType.On_Map && transport.CanTransport(unit))
                {
                    host = transport;
                }
                else
                {
                    host = FindNewUnitHost(unit, side);
                }
            }
            if (host == null)
            {
                host = FindNewStructureHost(unit);
            }
            if (host == null && unit.MainMoveDomain == DomainType.Air && unit.LastHostType != RegionAnchorType.UnitsStack)
            {
                host = FindNewUnitHost(unit, side);
            }
            if (host != null)
            {
                if (hosts.ContainsKey(host)) hosts[host].addUnit(unit);
                else hosts[host] = new UnitStack(unit);
                var u = new UnitStack(unit);
                if (host is Unit)
                {
                    ((Unit)host).AddScheduledLoad(u);
                }
                else
                {
                    ((Structure)host).AddScheduledStack(u);
                }
            }
            else
            {
                notHosted.addUnit(unit);
            }
        }
        return hosts;
    }

    /// <summary>
    /// Looks among reachable allied-stack regions that hold a transport for this unit, keeps the
    /// cheapest paths, and returns the transporter from one chosen at random.
    /// </summary>
    public Unit FindNewUnitHost(Unit unit, NationSide side)
    {
        if (unit == null) return null;
        var movingStack = new UnitStack(unit);
        var reachableTargets = ReachableTarget(movingStack, RegionAnchorType.UnitsStack).withTransportOnObjective(unit, side)
            .withLowestMoveCost();
        if (Util.isNullOrEmpty(reachableTargets)) return null;
        return reachableTargets[SystemUtil.randomRange(0, reachableTargets.count - 1)].objective.unitsAllied(side).getTransporter(unit);
    }

    /// <summary>
    /// The kind of structure depends on the domain: airports for air units, ports for sea units,
    /// and any allied structure for land units. One of the cheapest reachable ones is chosen at
    /// random.
    /// </summary>
    public Structure FindNewStructureHost(Unit unit)
    {
        if (unit == null) return null;
        var movingStack = new UnitStack(unit);
        StackPathList reachableTargets = null;
        if (movingStack.mainMoveDomain == DomainType.Air)
        {
            reachableTargets = ReachableTarget(movingStack, RegionAnchorType.Structure).withAirportOnObjective(movingStack, DomainType.Air).withLowestMoveCost();
        }
        else if (unit.MainMoveDomain == DomainType.Sea)
        {
            reachableTargets = ReachableTarget(movingStack, RegionAnchorType.Structure).withPortOnObjective(movingStack, DomainType.Sea).withLowestMoveCost();
        }
        else
        {
            reachableTargets = ReachableTarget(movingStack, RegionAnchorType.Structure).withStructureOnObjective(movingStack, DomainType.Land).withLowestMoveCost();
        }
        if (!Util.isNullOrEmpty(reachableTargets)) return reachableTargets[SystemUtil.randomRange(0, reachableTargets.count - 1)].objective.structure;
        return null;
    }

    /// <summary>
    /// With tryFusion and no final position, the stack merges into the first allied view in the
    /// last region that has the same main domain, is not hosted and is not this view. Otherwise the
    /// whole path is planned, nulls included, and ends in the last region.
    /// </summary>
    public string Move(List<RegionView> regionPath, bool tryFusion, Vector3 finalPos = default(Vector3), CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        if (ListUtil.isNullOrEmpty(regionPath))
        {
            return OnMoveCannotStart(onEndMove, "I001");
        }
        var last = regionPath[regionPath.Count - 1];
        if (last == null)
        {
            return OnMoveCannotStart(onEndMove, "I002");
        }
        // A zero finalPos means no final position was given, so the exact world origin cannot be
        // requested as a target.
        if (finalPos == default(Vector3) && tryFusion)
        {
            var stacks = last.unitViewsForSide(nationSide);
            for (int i = 0, count = stacks?.Count ?? 0; i < count; i++)
            {
                if (stacks[i].mainMoveDomain != mainMoveDomain) continue;
                if (stacks[i].isHosted) continue;
                if (stacks[i] == this) continue;
                return Move(regionPath, stacks[i], onEndMove);
            }
        }
        var movementManager = new MovementManager()
        {
            showPath = showPathOnMove, 
            onEndMovement = onEndMove, 
            showMessage = showMessageOnMove, 
            ForceMove = forceMove, 
            ForceImmobileMove = forceImmobileMove,
            IgnoreStacking = ignoreStacking
        };
        movementManager.UnitFocused(this, mainMoveDomain);
        if (!movementManager.StartPlanningMove())
        {
            return OnMoveCannotStart(onEndMove, "I003");
        }
        for (int i = 0, count = regionPath.Count; i < count; i++)
        {
            movementManager.Add(regionPath[i]);
        }
        string result;
        // Without a final position, the invalidVector3 sentinel is passed on in its place.
        if (finalPos == default(Vector3)) result = movementManager.EndPlanningMove(last.region, SharedData.invalidVector3);
        else result = movementManager.EndPlanningMove(last.region, finalPos);
        movementManager = null;
        return result;
    }

    /// <summary>
    /// Uses only the reachable part of the path, which must start in this region; the J004 code
    /// also tells whether the stack is supplied. The destination is a structure view or a
    /// transporting allied stack in the last region, or plain fusion. When only some units move,
    /// they are split off first and the new view moves.
    /// </summary>
    public string Move(StackPath stackPath, bool tryFusion, CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        if (stackPath == null)
        {
            return OnMoveCannotStart(onEndMove, "J001");
        }
        var allowedPath = stackPath.pathToReachableObjective();
        if (allowedPath == null && !stackPath.enterStructure && !stackPath.enterTransport)
        {
            return OnMoveCannotStart(onEndMove, "J002");
        }
        var regionList = allowedPath?.ToRegionList;
        if (regionList == null)
        {
            return OnMoveCannotStart(onEndMove, "J003");
        }
        if (regionList[0] != region)
        {
            if (stackPath.stack.isSupplied())
            {
                return OnMoveCannotStart(onEndMove, "J004 (supplied)");
            }
            return OnMoveCannotStart(onEndMove, "J004 (unsupplied)");
        }

        var movingUnits = units.commonUnits(stackPath.stack);
        RegionAnchorStructureView structureView = null;
        RegionAnchorUnitView unitView = null;
        if (stackPath.enterStructure)
        {
            if (regionList[regionList.Count - 1].structure != null)
            {
                var v = GM.regions.viewForRegion(regionList[regionList.Count - 1]);
                if (v != null)
                {
                    structureView = v.structureView();
                }
            }
        }
        else if (stackPath.enterTransport)
        {
            var ls = regionList.last.getAlliedUnitAnchors(GM.nationSides.sideFor(movingUnits));
            // Every allied anchor able to carry the units overwrites unitView, so the last such
            // anchor becomes the target.
            for (var i = 0; i < ls.Count; i++)
            {
                if (ls[i].toStack.canTransport(movingUnits) != TransportCasesType.Ok) continue;
                unitView = GM.regions.viewForRegion(regionList.last)?.unitViewFor(ls[i]);
            }
        }
        if (movingUnits.count == units.count)
        {
            if (structureView != null) return Move(regionList, structureView, onEndMove);
            if (unitView != null) return Move(regionList, unitView, onEndMove);
            return Move(regionList, tryFusion, onEndMove: onEndMove);
        }       
        var movingView = Split(movingUnits, false);
        // This view's animation is turned off once its moving units have been split away.
        animate(false);
        if (structureView != null) return movingView.Move(regionList, structureView, onEndMove);
        if (unitView != null) return movingView.Move(regionList, unitView, onEndMove);
        return movingView.Move(regionList, tryFusion, onEndMove: onEndMove);
    }

    /// <summary>
    /// Picks one of the region's disembark regions for this side at random and moves there, merging
    /// with a friendly stack if possible.
    /// </summary>
    public string Disembark(CommonDelegates.UnitRegionViewBoolDelegate onEndMove = null)
    {
        var rv = regionView;
        if (rv == null)
        {
            return OnMoveCannotStart(onEndMove, "K001");
        }
        var disembarkRegions = rv.region.disembarkRegions(nationSide);
        if (Util.isNullOrEmpty(disembarkRegions))
        {
            return OnMoveCannotStart(onEndMove, "K002");
        }
        var idx = SystemUtil.randomRange(0, disembarkRegions.Count - 1);
        var disembarkRegion = disembarkRegions[idx];
        return Move(disembarkRegion, true, onEndMove : onEndMove);
    }

    /// <summary>
    /// Reports failure to the callback with false and returns the code unchanged, so callers can
    /// return its result directly.
    /// </summary>
    public string OnMoveCannotStart( CommonDelegates.UnitRegionViewBoolDelegate callback, string errorCode)
    {
        callback?.Invoke(this, false);
        return errorCode;
    }

    public StackPathList ReachableTarget(RegionAnchorType anchorType)
    {
        return ReachableTarget(units, anchorType);
    }

    /// <summary>
    /// Returns an empty list for a null stack or for anchor types other than unit stacks and
    /// structures. Otherwise it walks every region with that anchor type, skipping foreign land for
    /// non-flyers, foreign structures and regions with no allied units, and keeps each valid
    /// cheapest path. Forbidden and failing move states are passed to the pathfinder.
    /// </summary>
    private StackPathList ReachableTarget(UnitStack movingStack, RegionAnchorType anchorType)
    {
        var result = new StackPathList();
        if (movingStack == null)
        {
            return result;
        }
        var canFly = movingStack.mainMoveDomain == DomainType.Air;
        if (anchorType != RegionAnchorType.UnitsStack && anchorType != RegionAnchorType.Structure)
        {
            return result;
        }
        var regions = GM.regions.toList;
        var pf = new PathFinding(region, movingStack, movingStack.mainMoveDomain);
        StackPath item = null;
        var side = GM.nationSides[movingStack];
        var list = new List<RegionState>(MovementRules.MovementForbiddenStateArray);
        list.AddRange(new List<RegionState>(MovementRules.MovementFailsStateArray));
        pf.SetParameters(true, false, list);
        for (var i = regions.Count - 1; i >= 0; i--)
        {
            var reg = regions[i];
            if (reg == null) continue;
            if (!canFly && reg.domain == DomainType.Land && !side.contains(reg.nation))
            {
                continue;
            }
            if (!reg.hasAnchorType(anchorType))
            {
                continue;
            }
            if (anchorType == RegionAnchorType.Structure && !side.contains(reg.structure.Nation))
            {
                continue;
            }
            if (anchorType == RegionAnchorType.UnitsStack && reg.unitsAllied(side).count == 0)
            {
                continue;
            }
            GLV.log($"Reachable Allied Anchor {anchorType.ToString()} Region {regions[i].name}");
            item = pf.GetCheapestPathTo(regions[i]);
            if (item != null && item.valid())
            {
                result.add(item);
            }
        }
        return result;
    }

    /// <summary>
    /// Yields one view per previous region. A stack whose units all share one region gets this view
    /// back from Split, and an empty stack also returns this view.
    /// </summary>
    public List<RegionAnchorUnitView> SplitByPreviousRegion(bool withFx = true)
    {
        var result = new List<RegionAnchorUnitView>();
        var movingStack = GetAnchorUnit()?.toStack;
        if (Util.isNotEmpty(movingStack))
        {
            var split = movingStack.splitByPreviousRegion();
            foreach (var region in split.Keys)
            {
                var view = Split(split[region], withFx);
                if (view != null) result.Add(view);
            }
        }
        else
        {
            result.Add(this);
        }
        return result;
    }

    /// <summary>
    /// Creates a new anchor in this region, offset by positionDelta, and a view for it. A non-zero
    /// offset also shifts both positions 0.1 in z. Opacity is applied at once, and the dust effect
    /// plays on this view's object, not on the new one.
    /// </summary>
    public RegionAnchorUnitView Spawn(UnitStack newStack, bool withFx, Vector3 positionDelta)
    {
        var anchorUnit = new RegionAnchorUnit(region, GM.units, newStack)
        {
            regionPosition = regionPosition + positionDelta,
            mapPosition = mapPosition + positionDelta
        };
        var newView = (RegionAnchorUnitView)regionView.createNewAnchorView(anchorUnit);
        if (positionDelta != Vector3.zero)
        {
            newView.regionPosition = new Vector3(anchorUnit.regionPosition.x, anchorUnit.regionPosition.y, anchorUnit.regionPosition.z - DefaultScale);
            newView.mapPosition = new Vector3(anchorUnit.mapPosition.x, anchorUnit.mapPosition.y, anchorUnit.mapPosition.z - DefaultScale);
        }
        newView.UpdateOpacity(false);
        if (withFx)
        {
            VisualEffectsManager.applyFX(gameObject, VisualFXType.Dust_A, SharedData.visualFXDropUnit);
        }
        return newView;
    }

    public RegionAnchorUnitView Split(UnitStack toSplit, bool withFx = true)
    {
        return Split(toSplit, withFx, Vector3.zero);
    }

    /// <summary>
    /// Splitting every unit returns this view unchanged. Otherwise, views in the structure or
    /// transport are refreshed, the new view is spawned and only then are the units removed; since
    /// fewer than all units leave, Remove never empties this view.
    /// </summary>
    public RegionAnchorUnitView Split(UnitStack toSplit, bool withFx, Vector3 positionDelta)
    {
        var commonUnits = units.commonUnits(toSplit);
        if (commonUnits.count == units.count)
        {
            return this;
        }
        if (insideStructure)
        {
            regionView.updateAnchorsView(RegionAnchorType.Structure, false);
        }
        else if (insideTransport)
        {
            regionView.updateAnchorsView(RegionAnchorType.UnitsStack, false);
        }
        var newView = Spawn(commonUnits, withFx, positionDelta);
        Remove(commonUnits);

        return newView;
    }

    /// <summary>
    /// Copies the tween's end transform back into the anchor so the model matches the screen, runs
    /// the callback, and restacks the region's unit views; the view is destroyed at the end when
    /// flagged.
    /// </summary>
    protected void OnMovementEnd()
    {
        pAnchor.regionPosition = anchorTransform.localPosition;
        pAnchor.mapPosition = anchorTransform.position;
        onEndMove?.Invoke();
        if (regionView != null)
        {
            regionView.updateAnchorsView(RegionAnchorType.UnitsStack, false);
        }
        if (destroyOnEndMove)
        {
            region.removeAnchor(getAnchor());
            DestroyView(false);
        }
    }

    /// <summary>
    /// Merges this anchor's units into the target anchor, redraws the target, and ends the move
    /// once the fusion effect finishes.
    /// </summary>
    protected void OnFusion(RegionAnchorUnitView anchor)
    {
        anchor.GetAnchorUnit().fusion(GetAnchorUnit());
        anchor.UpdateView();
        VisualEffectsManager.applyFX(gameObject, VisualFXType.Fusion_A, SharedData.visualFXFusionUnit, OnEndFusion);
    }

    protected void OnEndFusion()
    {
        OnMovementEnd();
    }

    /// <summary>
    /// The side's name is shown only when that side's player is not the watcher; debug mode also
    /// appends the power index breakdown.
    /// </summary>
    protected string TooltipText()
    {
        var builder = new System.Text.StringBuilder();
        var side = GM.nationSides.sideFor(units);
        if (side != null)
        {
            var p = GM.players.with(side);
            var watcher = GM.sc.currentGameWatcher();
            //mostro il nome del giocatore solo se non è il proprietario
            if (p == null || p != watcher)
                builder.Append(L.str(side.DisplayName));
        }
        if (SharedData.debugMode)
        {
            string info = null;
            GetPowerIndex(ref info);
            builder.Append("\nPower Index Computation:\n" + info);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Filled only for the watcher's own stacks: the main leader, then other leaders, combat units
    /// and support units, separated by rules, then the movement points. Values at or above
    /// unitInfiniteMovementValue show the infinity symbol.
    /// </summary>
    protected string TooltipAdvancedText()
    {
        var builder = new System.Text.StringBuilder();
        var side = GM.nationSides.sideFor(units);
        if (side != null)
        {
            var p = GM.players.with(side);
            var watcher = GM.sc.currentGameWatcher();
            //il tooltip avanzato lo mostr solo se è di un mio stack
            if (p != null && p == watcher)
            {
                var leader = units.leader();
                if (leader != null)
                {
                    builder.AppendFormat("<i>- {0}</i> {1}", L.str(leader.ShortName), LocalTypes.leaderRankToString(leader.LeaderRank));
                    var leaders = units.withCategory(UnitCategoryType.Leader);
                    for (var i = 0; i < leaders.count; i++)
                    {
                        if (leaders[i] == leader) continue;
                        builder.AppendFormat("\n- <i>{0}</i> {1}", L.str(leaders[i].ShortName), LocalTypes.leaderRankToString(leaders[i].LeaderRank));
                    }
                }
                UnitStack combatUnits = units.withCategory(UnitCategoryType.Combat);
                if (!Util.isNullOrEmpty(combatUnits))
                {
                    if (leader != null) builder.Append("\n_____\n");

                    builder.AppendFormat("- {0}", L.str(combatUnits[0].ShortName));
                    for (var i = 1; i < combatUnits.count; i++)
                    {
                        builder.AppendFormat("\n- {0}", L.str(combatUnits[i].ShortName));
                    }
                }
                var supportUnits = units.withCategory(UnitCategoryType.Support);
                if (!Util.isNullOrEmpty(supportUnits))
                {
                    if (combatUnits.count > 0) builder.Append("\n_____\n");
                    builder.AppendFormat("- {0}", L.str(supportUnits[0].ShortName));
                    for (var i = 1; i < supportUnits.count; i++)
                    {
                        builder.AppendFormat("\n- {0}", L.str(supportUnits[i].ShortName));
                    }
                }
                var moveRange = units.moveRange();
                builder.AppendFormat("\n\n{0}: {1}", L.str("RegionAnchorUnitView_MovementPoints"),
                    moveRange < SharedData.unitInfiniteMovementValue ? units.moveRange().ToString() : SharedData.InfiniteSymbol);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Counts combat units plus decoys; for example, 3 combat units and 2 decoys give 5.
    /// </summary>
    protected int VisibleUnitQuantity()
    {
        var decoyQty = units.decoyUnits().count;
        return units.withCategory(UnitCategoryType.Combat).count + decoyQty;
    }

    public void OnHit()
    {
    }

    /// <summary>
    /// Starts a chain of tweens: grow for 0.2 seconds, then sound, a 0.2-second delay and a
    /// 0.2-second punch, then shrink back for 0.2 seconds; about 0.8 seconds in all before the
    /// callback runs.
    /// </summary>
    public void Fire(CommonDelegates.UnitRegionViewDelegate onFireTerminated = null)
    {
        if (onFireTerminated != null)
            OnFireTerminated = onFireTerminated;
        OnBeginFire();
    }

    protected void OnBeginFire()
    {
        var newScale = currentScale*DefaultHoveredScaleDelta;
        mainCanvasRect.DOScale(new Vector3(newScale, newScale, 1f), AttackMoveDuration).OnComplete(OnFire);
    }

    protected void OnFire()
    {
        PlaySound(UnitSoundType.Fire);
        // Shakes 6 units to the left, with 20 vibrations and 0.8 elasticity.
        mainCanvasRect.DOPunchPosition(new Vector3(-6f, 0f, 0f), AttackMoveDuration, 20, 0.8f).SetDelay(AttackMoveDuration)
            .OnComplete(OnEndFire);
    }

    protected void OnEndFire()
    {
        mainCanvasRect.DOScale(currentScale, AttackMoveDuration).OnComplete(TerminateFire);
    }

    protected void TerminateFire()
    {
        if (OnFireTerminated != null) OnFireTerminated(this);
    }

    /// <summary>
    /// Collects every available projectile from all units, resets their movement and puts them on
    /// the map. It then spawns them as a new view offset by (10,10,0), marks it as a projectile
    /// launch, and inserts them into the camera cycle after the first unit. A null result means
    /// nothing was launched.
    /// </summary>
    public UnitStack LaunchProjectiles(DomainType domain)
    {
        if (Util.isNullOrEmpty(units)) return null;
        var proj = new List<Unit>();
        foreach (var unit in units.ToList())
        {
            var availProj = unit.GetAvailableProjectiles(domain);
            if (ListUtil.isNotEmpty(availProj))
                proj.AddRange(availProj);
        }
        if (proj.Count == 0) return null;
        foreach (var p in proj)
        {
            p.ResetMove(true);
            GM.units.SetUnitStatus(p, UnitStatusType.On_Map);
        }
        var view = Spawn(new UnitStack(proj), true, new Vector3(10, 10, 0));
        if (view == null) return null;
        view.GetAnchorUnit().SetProjectileLaunch();
        GM.gameScene.hud.cameraControls.StackCycleInsert(units[0], proj);
        return new UnitStack(proj);
    }

    /// <summary>
    /// Applies only to projectile-launch views: every unit goes back to the force pool and is
    /// removed, which empties the view so UpdateView destroys it.
    /// </summary>
    public void RemoveUnusedProjectiles()
    {
        if (!GetAnchorUnit().IsProjectileLaunch) return;
        foreach (var unit in units)
        {
            GM.units.SetUnitStatus(unit, UnitStatusType.In_Force_Pool);
        }
        Remove(new UnitStack(units));
    }

    /// <summary>
    /// Air takes units carried by aircraft carriers, and other domains take every transported unit.
    /// After filtering by domain, and optionally dropping immobile units, a new view is created
    /// with a creation effect, marked as above, and set 8 units higher and 0.1 lower in z. It is
    /// linked as pAnchorAbove so touches and hovers reach it first.
    /// </summary>
    public RegionAnchorUnitView OutOfTransport(DomainType domain, bool excludeImmobile = false)
    {
        UnitStack out0;
        if (domain == DomainType.Air)
            out0 = units.aircraftCarrierUnits().transportedUnits();
        else
            out0 = units.transportedUnits();
        if (Util.isNullOrEmpty(out0)) return null;
        out0 = out0.withMainMoveDomain(domain);
        if (excludeImmobile)
            out0 = out0.withoutImmobile();
        if (Util.isNullOrEmpty(out0)) return null;
        var view = (RegionAnchorUnitView)regionView.createNewAnchorView(
            new RegionAnchorUnit(region, GM.units, out0),
            false,
            VisualFXType.Creation_Scale_A, SharedData.visualFXCreateUnit);

        view.isAbove = true;
        view.UpdatePopUpIndicator();
        view.UpdateOpacity(false);
        view.regionPosition = new Vector3(regionPosition.x, regionPosition.y, regionPosition.z - DefaultScale) + outOfTransportDelta;
        view.mapPosition = new Vector3(mapPosition.x, mapPosition.y, mapPosition.z - DefaultScale) + outOfTransportDelta;
        pAnchorAbove = view;
        return view;
    }

    /// <summary>
    /// Like the domain version, but pops out only the requested units that are actually transported
    /// here.
    /// </summary>
    public RegionAnchorUnitView OutOfTransport(UnitStack stack, bool excludeImmobile)
    {
        if (Util.isNullOrEmpty(stack) || pAnchor == null) return null;
        var transported = units.transportedUnits();
        if (Util.isNullOrEmpty(transported)) return null;
        var out0 = transported.commonUnits(stack);
        if (excludeImmobile)
            out0 = out0.withoutImmobile();
        if (out0.count == 0) return null;
        
        var view = (RegionAnchorUnitView)regionView.createNewAnchorView(
                new RegionAnchorUnit(region, GM.units, out0),
                false,
                VisualFXType.Creation_Scale_A, SharedData.visualFXCreateUnit);

        view.isAbove = true;
        view.UpdatePopUpIndicator();
        view.UpdateOpacity(false);
        view.regionPosition = new Vector3(regionPosition.x, regionPosition.y, regionPosition.z - DefaultScale) + outOfTransportDelta;
        view.mapPosition = new Vector3(mapPosition.x, mapPosition.y, mapPosition.z - DefaultScale) + outOfTransportDelta;
        pAnchorAbove = view;
        return view;
    }

    /// <summary>
    /// Destroys this view when its units sit inside a transport; HideIfOutOfStructure does the same
    /// for a structure.
    /// </summary>
    public void HideIfOutOfTransport()
    {
        if (insideTransport)
            DestroyView();
    }

    public void HideIfOutOfStructure()
    {
        if (insideStructure)
            DestroyView();
    }
    public void HideContextInfo()
    {
        var contextInfo = GetComponentInChildren<MapStackContextInfoHandler>();
        if (contextInfo != null) contextInfo.HideWindow();
    }

    /// <summary>
    /// With a fade it only starts fadeIn or fadeOut. Without one, it kills any running fade and
    /// resets both fading flags, so later fades are not blocked, then sets the canvas and minimap
    /// alpha directly.
    /// </summary>
    public override void show(bool state, bool withFade)
    {
        if (withFade)
        {
            if (state)
            {
                fadeIn();
            }
            else
            {
                fadeOut();
            }
            return;
        }
        if (UnityUtil.IsActiveAndPlaying(pFadeSequence))
        {
            pFadeSequence.Kill();
            pFadeSequence = null;
            pFadingIn = false;
            pFadingOut = false;
        }
        if (state)
        {
            rootCanvasGroup.alpha = currentNormalAlpha;
            if (miniMapIndicator != null) miniMapIndicator.color = miniMapIndicator.color.toAlphaColor(currentNormalAlpha);
        }
        else
        {
            rootCanvasGroup.alpha = FowAlpha;
            if (miniMapIndicator != null) miniMapIndicator.color = miniMapIndicator.color.toAlphaColor(0);
        }
    }

    /// <summary>
    /// Skipped while fading for destruction or already fading in; any running fade is killed,
    /// nothing starts if alpha is already at its target, and the minimap fades in parallel.
    /// </summary>
    protected override void fadeIn()
    {
        if (pFadedForDestroy || pFadingIn || rootCanvasGroup == null) return;
        pFadingOut = false;
        if (UnityUtil.IsActiveAndPlaying(pFadeSequence))
        {
            pFadeSequence.Kill();
            pFadeSequence = null;
        }
        if (rootCanvasGroup.alpha == currentNormalAlpha)
        {
            pFadingIn = false;
            return;
        }
        pFadingIn = true;
        pFadeSequence = DOTween.Sequence();
        pFadeSequence.Append(rootCanvasGroup.DOFade(currentNormalAlpha, SharedData.guiCommonFadeTime).OnComplete(onFadeOver));
        if (miniMapIndicator != null)
            pFadeSequence.Join(miniMapIndicator.DOFade(currentNormalAlpha, SharedData.guiCommonFadeTime));
    }

    /// <summary>
    /// The mirror of fadeIn, with FowAlpha as its target.
    /// </summary>
    protected override void fadeOut()
    {
        if (pFadedForDestroy || pFadingOut || rootCanvasGroup == null) return;
        pFadingIn = false;
        if (UnityUtil.IsActiveAndPlaying(pFadeSequence))
        {
            pFadeSequence.Kill();
            pFadeSequence = null;
        }
        if (rootCanvasGroup.alpha == FowAlpha)
        {
            pFadingOut = false;
            return;
        }
        pFadingOut = true;
        pFadeSequence = DOTween.Sequence();
        pFadeSequence.Append(rootCanvasGroup.DOFade(FowAlpha, SharedData.guiCommonFadeTime).OnComplete(onFadeOver));
        if (miniMapIndicator != null)
            pFadeSequence.Join(miniMapIndicator.DOFade(FowAlpha, SharedData.guiCommonFadeTime));
    }

    /// <summary>
    /// An override path wins. Otherwise every unit's files for the requested type are gathered, and
    /// one is played at random and remembered so it can be stopped later; empty stacks and
    /// UnitSoundType.None play nothing.
    /// </summary>
    public void PlaySound(UnitSoundType type, string overrideSoundPath = null)
    {
        if (unitCount == 0 || type == UnitSoundType.None) return;

        var sounds = new List<string>();
        if (!TextUtil.isNullOrEmpty(overrideSoundPath))
        {
            sounds.Add(overrideSoundPath);
        }
        else
        {
            for (var i = 0; i < unitCount; i++)
            {
                var u = units[i];
                if (u == null) continue;
                switch (type)
                {
                    case UnitSoundType.Death:
                        if (ListUtil.isNullOrEmpty(u.DeathSounds)) continue;
                        sounds.AddRange(PathGameData.LocateAudioFiles(GM.currentScenario, u.DeathSounds));
                        break;
                    case UnitSoundType.Fire:
                        if (ListUtil.isNullOrEmpty(u.FightSounds)) continue;
                        sounds.AddRange(PathGameData.LocateAudioFiles(GM.currentScenario, u.FightSounds));
                        break;
                    case UnitSoundType.Move:
                        if (ListUtil.isNullOrEmpty(u.MoveSounds)) continue;
                        sounds.AddRange(PathGameData.LocateAudioFiles(GM.currentScenario, u.MoveSounds));
                        break;
                    case UnitSoundType.Panic:
                        if (ListUtil.isNullOrEmpty(u.PanicSounds)) continue;
                        sounds.AddRange(PathGameData.LocateAudioFiles(GM.currentScenario, u.PanicSounds));
                        break;
                }
            }
        }

        if (sounds.Count > 0)
        {
            var i = SystemUtil.randomRange(0, sounds.Count - 1);
            lastPlayedSound = sounds[i];
            MonoSingleton<SoundManager>.Instance.playRandomFX(new List<string>() { sounds[i] });
        }
    }

    /// <summary>
    /// Has effect only in debug mode and with the debug text present.
    /// </summary>
    public void ShowDebugInfos(bool state)
    {
        if (debugInfos == null || !SharedData.debugMode) return;
        debugInfos.gameObject.SetActive(state);
        if (state) UpdateDebugInfos();
    }

    protected void UpdateDebugInfos()
    {
        if (debugInfos == null || !SharedData.debugMode) return;
        if (debugInfos.gameObject.activeSelf)
        {
            string details = null;
            debugInfos.text = GetPowerIndex(ref details).ToString();
        }
    }

    /// <summary>
    /// Uses the attacker role when the current side contains the stack's nation, and the defender
    /// role otherwise; the battle flag comes from the current phase type. Returns 0 when there are
    /// no units or no current side.
    /// </summary>
    protected int GetPowerIndex(ref string details)
    {
        if (units == null || GM.currentSide == null) return 0;
        var br = BattleRole.Defender;
        if (GM.currentSide != null && GM.currentSide.contains(units.getOneNation()))
        {
            br = BattleRole.Attacker;
        }
        return units.powerIndex(br, GM.currentPhase.type == GamePhaseType.Battle, ref details);
    }

    public bool debugInfosVisible => debugInfos != null && debugInfos.gameObject.activeSelf;
}
