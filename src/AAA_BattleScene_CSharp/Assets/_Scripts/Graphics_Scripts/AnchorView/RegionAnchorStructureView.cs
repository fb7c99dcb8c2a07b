using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Map view of a structure anchor: it loads the structure's icons, handles drops, hover and touch,
/// and holds at most one view "above" it (pAnchorAbove), which is where units shown out of the
/// structure are placed.
/// </summary>
public class RegionAnchorStructureView : RegionAnchorView, IDropHandler, ITooltipContentProvider
{
    public Text structureName;
    public Text fortifiedValue, income, counterUnitText;
    public GameObject fortifiedValueIcon;
    public Image nameBackground;
    public RawImage mainBackground;
    public MeshGradient mainBackgroundGradient;
    public RawImage mainBackgroundBorder;
    public RawImage portIcon;
    public RawImage airportIcon;
    public GameObject portObject;
    public GameObject airportObject;
    public RawImage siegeIcon;
    public RawImage blockadeIcon;
    public RawImage pvIcon;
    public RawImage counterUnitIcon;
    public RawImage tradingPostIcon;
    public RawImage structureIcon;
    public RawImage selection;
    public SpriteRenderer miniMapIndicator;
    public Transform miniMapIndicatorTransform;
    public Transform portPos, airportPos;
    public GameObject pvRoot;

    public float portZoneSize = 5.0f;

    private readonly Vector3 outOfStructureDelta = new Vector3(0.0f, 8.0f, 0.0f);

    private const float mainBackgroundMinAlpha = 0.0f;
    private const float mainBackgroundMaxAlpha = 0.8f;

    private const float miniMapIndicScaleFactor = 0.4f;

    /// <summary>
    /// Returns the view above only while it is not destroyed. The cast throws if that view is not a
    /// RegionAnchorUnitView.
    /// </summary>
    public RegionAnchorUnitView unitViewOutOfStructure()
    {
        if(pAnchorAbove != null
           && !pAnchorAbove.destroyed)
        {
            return (RegionAnchorUnitView)pAnchorAbove;
        }

        return null;
    }

    void Awake()
    {
        // This divides by the main-to-minimap scale and then multiplies by 0.4, so the indicator
        // keeps a steady size on the minimap. For example, scale 1 with mainToMiniScale 0.1 gives
        // 1 / 0.1 * 0.4 = 4. It multiplies the current scale, so running it a second time would
        // compound. It needs GSM.map to exist at Awake.
        miniMapIndicatorTransform.localScale =
            miniMapIndicatorTransform.localScale / GSM.map.miniMap.mainToMiniScale * miniMapIndicScaleFactor;
    }

    public override void setAnchor(RegionAnchor anchor)
    {
        // The two-argument Vector3 constructor leaves z at 0. The hit zone is 100 times the same
        // factor, so a factor of 0.5 gives a 50 x 50 zone.
        transform.localScale = new Vector3(SharedData.regionAnchorStructureViewScaleFactor,
                                           SharedData.regionAnchorStructureViewScaleFactor);
        zone = new Vector2(100.0f * SharedData.regionAnchorStructureViewScaleFactor,
                           100.0f * SharedData.regionAnchorStructureViewScaleFactor);
        // The depth is pinned before base.setAnchor so the view is placed at the structure layer
        // from the start.
        anchor.regionPosition = new Vector3(anchor.regionPosition.x,
                                            anchor.regionPosition.y,
                                            SharedData.regionAnchorStructureViewDepthLevel);
        base.setAnchor(anchor);
        UpdateView();
    }

    public override Vector3 regionPosition
    {
        get { return pAnchor.regionPosition; }
        set
        {
            // Any z assigned here is replaced by the structure depth. Vector3 is a struct, so Set
            // changes only the local value that is passed on to the base setter.
            if(value.z != SharedData.regionAnchorStructureViewDepthLevel)
            {
                value.Set(value.x, value.y, SharedData.regionAnchorStructureViewDepthLevel);
            }
            base.regionPosition = value;
        }
    }

    public override Vector3 mapPosition
    {
        get { return pAnchor.mapPosition; }
        set
        {
            // Same depth rule as regionPosition, applied to map coordinates.
            if(value.z != SharedData.regionAnchorStructureViewDepthLevel)
            {
                value.Set(value.x, value.y, SharedData.regionAnchorStructureViewDepthLevel);
            }
            base.mapPosition = value;
        }
    }

    /******************/
    /* RegionAnchorView */
    public override void UpdateView()
    {
        // The base refresh runs first. Nothing below runs without an enabled anchor and a
        // structure.
        base.UpdateView();
        if(pAnchor == null || pAnchor.enabled == false) { return; }

        bool contentLoadedCorrectly = true;

        ScenarioModel scenario = GM.sc.Current;
        Structure structure = ((RegionAnchorStructure)pAnchor).structure;

        if(structure == null) { return; }

        // set structure icon
        if(structureIcon != null)
        {
            string iconName = scenario.pathToStructuresGraphx(structure.CityIcon);
            // hadError is read right after each loadTexture call, so it must describe that call.
            // Any other load placed in between would change what it reports.
            structureIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(iconName,
                                                                           false, true, false, true);
            structureIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }

        // Set structure's income (for fortress)
        if(income != null)
        {
            if(structure.ProductionIncome != 0)
            {
                income.text = structure.ProductionIncome.ToString();
            }

            // A zero income hides the label and leaves its old text in place.
            income.gameObject.SetActive(structure.ProductionIncome != 0);
        }

        // Structure background image
        if(mainBackground != null)
        {
            string textureName = scenario.pathToStructuresGraphx(structure.MainBackgroundImage);
            mainBackground.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName, false, true, false, true);
            // If the scenario image fails, the default background is loaded instead. The object is
            // only hidden when the default also fails.
            if(MonoSingleton<AssetManager>.Instance.hadError)
            {
                textureName = SystemUtil.combinePath(PathGameData.PathToDefaultStructureGraphics(),
                                                     SharedData.structureMainBackgroundDefault,
                                                     "", "");
                mainBackground.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName, false, true, false, true);
                mainBackground.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
        }

        if(mainBackgroundBorder != null)
        {
            string textureName = scenario.pathToStructuresGraphx(structure.MainBackgroundBorderImage);
            mainBackgroundBorder.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName, false, true, false, true);
            // The fallback border depends on whether the structure is a fortification.
            if(MonoSingleton<AssetManager>.Instance.hadError)
            {
                // apply default border image
                if(this.structure.IsFortification) {
                    textureName =
                        SystemUtil.combinePath(PathGameData.PathToDefaultStructureGraphics(),
                                               SharedData.structureMainBackgroundBorderFortifiedDefault,
                                               "", "");
                } else {
                    textureName =
                        SystemUtil.combinePath(PathGameData.PathToDefaultStructureGraphics(),
                                               SharedData.structureMainBackgroundBorderDefault,
                                               "", "");
                }

                mainBackgroundBorder.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName, false, true, false, true);
                mainBackgroundBorder.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
        }

        // Set blockade/siege icon
        if(blockadeIcon != null)
        {
            // The flag is reset before each icon so that a failed load for one icon does not hide
            // the next one.
            contentLoadedCorrectly = true;
            // if the structure has a blockade, show it
            if(structure.HasBlockade)
            {
                string textureName = scenario.pathToScenarioGraphx(scenario.iconStructureBlockade);
                blockadeIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName, false, true, false, true);
                contentLoadedCorrectly = !MonoSingleton<AssetManager>.Instance.hadError;
            }
            // Shown only when the structure has a blockade and its texture loaded.
            blockadeIcon.gameObject.SetActive(structure.HasBlockade && contentLoadedCorrectly);
        }
        if(siegeIcon != null)
        {
            contentLoadedCorrectly = true;
            // if the structure has a siege, show it
            if(structure.HasSiege())
            {
                string textureName = scenario.pathToScenarioGraphx(scenario.iconStructureSiege);
                siegeIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName, false, true, false, true);
                contentLoadedCorrectly = !MonoSingleton<AssetManager>.Instance.hadError;
            }
            siegeIcon.gameObject.SetActive(structure.HasSiege() && contentLoadedCorrectly);
        }

        // if this structure is a trading post, show trading post icon
        if(tradingPostIcon != null && structure.IsTradingPost)
        {
            string textureName = scenario.pathToStructuresGraphx(scenario.iconStructureTradingPost);
            tradingPostIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName, false, true, false, true);
            tradingPostIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }

        // if this structure is an airport or port, show its icon
        if(airportIcon != null)
        {
            contentLoadedCorrectly = true;
            if(structure.IsAirport)
            {
                string textureName = scenario.pathToScenarioGraphx(scenario.iconStructureAirport);
                airportIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName, false, true, false, true);
                contentLoadedCorrectly = !MonoSingleton<AssetManager>.Instance.hadError;
            }

            // This toggles the whole airport object, not just the icon.
            airportObject.gameObject.SetActive(structure.IsAirport && contentLoadedCorrectly);
        }

        if(portIcon != null)
        {
            contentLoadedCorrectly = true;
            if(structure.IsPort)
            {
                string textureName = scenario.pathToScenarioGraphx(scenario.iconStructurePort);
                portIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName, false, true, false, true);
                contentLoadedCorrectly = !MonoSingleton<AssetManager>.Instance.hadError;
            }

            // This toggles the whole port object, not just the icon.
            portObject.gameObject.SetActive(structure.IsPort && contentLoadedCorrectly);
        }

        // name and, if the fortress, its level
        if(structureName != null)
        {
            structureName.text = L.str(structure.ShortName);
        }

        if(fortifiedValueIcon != null)
        {
            fortifiedValueIcon.gameObject.SetActive(structure.IsFortification);
        }

        if(fortifiedValue != null)
        {
            fortifiedValue.gameObject.SetActive(structure.IsFortification);
            // The level text is written even while the label is hidden.
            fortifiedValue.text = GM.structures.fortificationLevel(structure).ToString();
        }

        // if the player owns this structure, show the player flag and the number of units stationed within
        bool playerOwns = structure.UnitCount != 0 && GM.currentPlayer.owns(structure);

        if(counterUnitIcon != null)
        {
            contentLoadedCorrectly = true;
            // The counter background texture is loaded only when the owner has a nation.
            if(playerOwns && structure.Nation != null)
            {
                string textureName = GM.currentScenario.pathToNationsGraphx(structure.Nation.stackQuantityBackground);
                counterUnitIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName, false, true, false, true);
                contentLoadedCorrectly = !MonoSingleton<AssetManager>.Instance.hadError;
            }

            counterUnitIcon.gameObject.SetActive(playerOwns && contentLoadedCorrectly);
        }

        if(counterUnitText != null)
        {
            counterUnitText.gameObject.SetActive(playerOwns);
            // The count text is written even while the label is hidden.
            counterUnitText.text = structure.UnitCount.ToString();
        }

        // Structure is strategic
        bool strategicIconShown = false;
        if(pvIcon != null)
        {
            contentLoadedCorrectly = true;
            if(structure.IsStrategic) {
                strategicIconShown = true;
                string textureName = scenario.pathToScenarioGraphx(scenario.iconVP);
                pvIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(textureName,
                                                                          false, true, false, true);
                contentLoadedCorrectly = !MonoSingleton<AssetManager>.Instance.hadError;
            }

            // This toggles the whole victory point root, not just the icon.
            pvRoot.gameObject.SetActive(strategicIconShown && contentLoadedCorrectly);
        }

        // set player color
        if(structure.Nation != null)
        {
            setColor(structure.Nation.nationColor);
            if(counterUnitIcon != null)
            {
                counterUnitIcon.color = structure.Nation.nationColor;
            }

            if (mainBackground != null) {
                // The gradient takes the nation color only while units are inside; otherwise it is
                // black. Alpha runs from 0 to 0.8. mainBackgroundGradient is expected to be set
                // whenever mainBackground is.
                Color gc = structure.UnitCount != 0 ? structure.Nation.nationColor : Color.black;
                mainBackgroundGradient.startColor = Colors.toAlphaColor(gc, mainBackgroundMinAlpha);
                mainBackgroundGradient.endColor = Colors.toAlphaColor(gc, mainBackgroundMaxAlpha);
            }

            if (nameBackground != null) {
                if (strategicIconShown) {
                    nameBackground.color = structure.Nation.nationColor;
                } else {
                    nameBackground.color = structure.Nation.nationColor;
                }
            }
        }

        if(miniMapIndicator != null) {
            // With no side the indicator is black. A fully transparent minimapColor (0,0,0,0)
            // means none is set, so the side color is used instead.
            NationSide side = GM.nationSides.sideFor(structure.Nation);
            if(side == null) {
                miniMapIndicator.color = Color.black;
            } else if(side.minimapColor == new Color(0, 0, 0, 0)) {
                miniMapIndicator.color = side.sideColor;
            } else {
                miniMapIndicator.color = side.minimapColor;
            }
        }

        // If the anchor above is a units out of structure thing, and
        // the units are not inside it anymore, let go of it
        if(pAnchorAbove != null &&
           pAnchorAbove.type == RegionAnchorType.UnitsStack &&
           !((RegionAnchorUnitView)pAnchorAbove).insideStructure) {
            pAnchorAbove = null;
        }
    }

    /* RegionAnchorView  END */
    /*************************/

    /*********************/
    /* Selection related */
    public override void setSelected(bool selected)
    {
        // Any flashing is stopped first, so the color set below stays put. A deselected structure
        // that is not selectable hides its selection.
        if(selection != null)
        {
            setFlashing(false);

            if(selected)
            {
                selection.color = pSelectedColor;
            }
            else
            {
                if(pIsSelectable)
                {
                    selection.color = pSelectableColor;
                }
                else
                {
                    selection.gameObject.SetActive(false);
                }
            }
        }
    }

    // Sets the anchor as selectable
    public override void setSelectable(bool selectable)
    {
        // Selecting false hides the selection. Selecting true shows it in the selectable color.
        base.setSelectable(selectable);
        if(selection != null)
        {
            setFlashing(false);

            if (selectable)
            {
                selection.color = pSelectableColor;
            } 

            selection.gameObject.SetActive(selectable);
        }
    }

    // Sets the selection color to whatever you want
    public void setSelectionColor(Color c)
    {
        // Shows the selection in the given color whatever the selectable state.
        if (selection != null) {
            setFlashing(false);
            selection.color = c;
            selection.gameObject.SetActive(true);
        }
    }

    public bool isHighlighted()
    {
        if(selection == null) { return false; }
        // "Highlighted" means the selection object is active, whatever its color.
        return selection.gameObject.activeSelf;
    }

    // Stops highlighting if the structure is not selectable
    public void stopHighlight()
    {
        if (!pIsSelectable) {
            setHighlighted(false);
        }
    }

    public void setHighlighted(bool selected) {
        setHighlighted(selected, Color.green);
    }

    public void setHighlighted(bool selected, Color c)
    {
        // The fade in starts only from a hidden selection: it goes from alpha 0 to c.a over 0.3 s.
        // An already visible selection keeps its color. Fading out deactivates the object once the
        // tween completes.
        if (selection != null && selected && !selection.gameObject.activeSelf) {
            selection.gameObject.SetActive(true);
            selection.color = new Color(c.r, c.g, c.b, 0f);
            selection.DOFade(c.a, 0.3f);
        } else if (selection != null && !selected) {
            selection.DOFade(0f, 0.3f).OnComplete(onEndSelected);
        }
    }

    protected void onEndSelected() {
        if (selection != null) {
            selection.gameObject.SetActive(false);
        }
    }

    public void setFlashing(bool flashing, int numLoops = -1, TweenCallback onEnd = null)
    {
        // This does nothing while the selection is hidden. DOKill(true) completes any running
        // tween first, so a fade or flash ends at its final value. A numLoops of -1 loops forever,
        // and DOTween never fires OnComplete for an infinite loop, so onEnd needs a finite count.
        if (selection != null && selection.gameObject.activeSelf) {
            selection.DOKill(true);

            if(flashing)
            {
                Color c = new Color(selection.color.r,
                                    selection.color.g,
                                    selection.color.b,
                                    0.2f);
                Tweener tweener = selection.DOColor(c, 0.5f).SetLoops(numLoops, LoopType.Yoyo);

                if(onEnd != null)
                {
                    tweener.OnComplete(onEnd);
                }
            }
        }
    }

    public void blink(Color c, int numLoops = 5) {
        // setSelectionColor makes the selection active first, because setFlashing ignores an
        // inactive selection.
        setSelectionColor(c);
        setFlashing(true, numLoops, stopBlink);
    }

    public void stopBlink() {
        // Ends with setSelected(false), which hides the selection unless the structure is
        // selectable.
        setFlashing(false);
        setSelected(false);
    }
    /* Selection related END */
    /*************************/

    /*********************/
    /* Unit stuff        */

    // the stack of units that are within this structure
    public UnitStack units
    {
        // Without an anchor this returns a new empty stack, so callers can iterate it without a
        // null check.
        get
        {
            if(pAnchor != null)
            {
                return ((RegionAnchorStructure)pAnchor).units;
            }

            return new UnitStack();
        }
    }

    // add a stack to this structure
    public void addStack(UnitController uc, UnitStack stack)
    {
        // Null stacks and structure-less anchors are ignored. The view refreshes after a stack is
        // added.
        if(stack == null) { return; }

        Structure structure = ((RegionAnchorStructure)pAnchor).structure;

        if(structure == null) { return; }

        structure.AddStack(uc, stack);
        UpdateView();
    }

    // returns the actual structure object tied to this anchor view
    public Structure structure
    {
        get
        {
            if(pAnchor != null)
            {
                return ((RegionAnchorStructure)pAnchor).structure;
            }
            
            return null;
        }
    }

    // Show a portion of the structure's units out of it and return the anchor view for that stack
    public RegionAnchorUnitView outOfStructure(DomainType domain, bool excludeImmobile = false)
    {
        // None gives no view. All takes every unit in the structure. Any other domain keeps only
        // the units that move in that domain.
        if(domain == DomainType.None) { return null; }

        UnitStack filteredStack = null;
        if(domain == DomainType.All) {
            // get a copy of the stack inside of the structure
            filteredStack = structure.ToStack;
        } else {
            // get just the units of that domain
            filteredStack = units.withMoveDomain(domain);
        }

        return outOfStructure(filteredStack, excludeImmobile);
    }

    public RegionAnchorUnitView outOfStructure(UnitStack stack, bool excludeImmobile) {
        // validate input
        if(Util.isNullOrEmpty(stack)) { return null; }

        // copy the stack I received and remove immobile units
        UnitStack filteredStack = new UnitStack(stack);
        if(excludeImmobile) {
            filteredStack = filteredStack.withoutImmobile();
        }

        // Filtering out immobile units can leave nothing to show.
        if(Util.isNullOrEmpty(filteredStack)) { return null; }

        RegionAnchorUnit anchor = null;
        RegionAnchorUnitView ruv = null;

        // get the region view this structure belongs to
        RegionView rv = regionView;
        Region r = rv.region;

        // if we don't have a valid structure or it holds no units, don't proceed
        if(structure == null || structure.UnitCount == 0) {
          return null;
        }

        // check whether the units I'm trying to show are actually present in the structure
        if(!units.contains(filteredStack, false)) {
            return null;
        }

        // create the units anchor and give it the parameters
        anchor = new RegionAnchorUnit(r, GM.units, filteredStack);

        // The new anchor starts at the structure's own position, with its final positions equal to
        // it. setAbove then moves it up.
        anchor.regionPosition = regionPosition;
        anchor.finalRegionPosition = regionPosition;
        anchor.mapPosition = mapPosition;
        anchor.finalMapPosition = mapPosition;

        // Create a visual FX for this
        // This actually creates the view in the correct position
        ruv = (RegionAnchorUnitView)rv.createNewAnchorView(anchor, true, VisualFXType.Creation_Scale_A, SharedData.visualFXCreateUnit);
        // The view is created with the creation scale effect at the anchor's position.
        ruv.UpdatePopUpIndicator(true);
        ruv.UpdateOpacity(false);

        // Show the outside unit stack
        setAbove(ruv);

        // Update this view
        UpdateView();

        return ruv;
    }

    public RegionAnchorUnitView outOfStructure(Unit unit, bool excludeImmobile) {
        if(unit == null) { return null; }
        // A single unit is wrapped in a one-unit stack.
        return outOfStructure(new UnitStack(unit), excludeImmobile);
    }

    // Hide a unit squad that's currently out of the structure, if there's one
    public void hideAnchorOutOfStructure()
    {
        // The unit view hides itself only if it is out of the structure. The reference is cleared
        // either way.
        if(pAnchorAbove != null &&
           pAnchorAbove is RegionAnchorUnitView) {
            ((RegionAnchorUnitView)pAnchorAbove).HideIfOutOfStructure();

            pAnchorAbove = null;
        }
    }

    public void setAbove(RegionAnchorView anchorAbove)
    {
        // A null view is ignored. An empty or destroyed slot takes the new view and moves it up by
        // outOfStructureDelta. For example, y 20 becomes 28, and z stays the same because the
        // delta's z is 0.
        if(anchorAbove == null) { return; }

        // If there's nothing above the structure, just set it above
        if(pAnchorAbove == null || pAnchorAbove.destroyed)
        {
            // store the above anchor
            pAnchorAbove = anchorAbove;

            // Move it up
            anchorAbove.regionPosition += outOfStructureDelta;
            // Both region and map positions are shifted so the two coordinate sets stay in step.
            anchorAbove.mapPosition += outOfStructureDelta;

            // If it's a units view, store it that way and refresh
            if(pAnchorAbove is RegionAnchorUnitView)
            {
                // This one is out of its structure
                ((RegionAnchorUnitView)pAnchorAbove).isAbove = true;

                pAnchorAbove.UpdateView();
            }
        }
        // if there's something already above, add stack to it
        else if(pAnchorAbove is RegionAnchorUnitView &&
                anchorAbove is RegionAnchorUnitView)
        {
            // Add the stack here
            ((RegionAnchorUnitView)pAnchorAbove).AddStack(GM.units, ((RegionAnchorUnitView)anchorAbove).units);

            // Destroy the old one
            anchorAbove.DestroyView(true);

            // This one is out of its structure
            ((RegionAnchorUnitView)pAnchorAbove).isAbove = true;

            // Refresh
            pAnchorAbove.UpdateView();
        }
    }
    /* Unit stuff  END   */
    /*********************/

    /*******************************/
    /* Drag and Drop functionality */
    // If something is dragged on this, occupy the region
    public void OnDrop(PointerEventData eventData)
    {
        // The drop reads the globally tracked dragged stack, not the event payload.
        GUIDraggedUnitStack dus = GSM.draggedStack;

        if(dus == null) { return; }

        dus.droppedOn(this, eventData);
    }

    // Whether this structure can accept a stack
    public bool acceptDrop(GUIDraggedUnitStack stack, bool showMessage = false)
    {
        // This needs the dragged stack to have a regionFrom.
        return acceptDrop(stack.stack, stack.regionFrom.region, showMessage);
    }

    // Do change to advanced tooltip when hovering over it
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if(GSM.map == null) { return; }

        // While a view sits above, hover goes to that view instead. The cast assumes it is a unit
        // view.
        if(pAnchorAbove != null)
        {
            ((RegionAnchorUnitView)pAnchorAbove).OnPointerEnter(eventData);
            return;
        }

        base.OnPointerEnter(eventData);

        if(!pInteractive)
        {
            return;
        }

        bool movementStatusUpd = false;

        // attempt to update the movement status if there's a dragged unit
        movementStatusUpd = updateDnDStatus();

        // otherwise update it for movement
        if(!movementStatusUpd) {
            movementStatusUpd = updateMovementStatus();
        }

        RegionState state;
        if(!movementStatusUpd &&
           GSM.map.canAutomoveTo(this.region, out state) &&
           acceptDrop(GSM.map.AutoMoveStackView.units,
                      GSM.map.AutoMoveStackView.region))
        {
            IM.setMouseCursor(CursorType.AutoMoveEnter);
            return;
        }
    }

    // Back to default tooltip
    public override void OnPointerExit(PointerEventData eventData)
    {
        if(pAnchorAbove != null)
        {
            ((RegionAnchorUnitView)pAnchorAbove).OnPointerExit(eventData);
            return;
        }

        base.OnPointerExit(eventData);

        if(!pInteractive)
        {
            return;
        }

        // Selectable structures keep their highlight and status on exit.
        if(!pIsSelectable)
        {
            resetStatus();
        }
    }


    protected void resetStatus() {
        if(GSM.map == null) { return; }

        // if we're moving a unit, don't change the current status
        if(region.state == RegionState.MoveSelectedPassToPort) {
            return;
        }

        // avoid to stay highlighted if it's not selected
        stopHighlight();

        RegionState state;
        // The cursor shows the automove state when automove is possible; otherwise it shows the
        // region's own state.
        if(GSM.map.canAutomoveTo(this.regionView.region, out state))
        {
            SharedData.updateCursor(state, true);
        }
        else
        {
            SharedData.updateCursor(regionView.region.state);
        }
    }

    // updates the status for dnd
    protected bool updateDnDStatus() {
        // get the actual gui stack currently being dragged (if any)
        GUIDraggedUnitStack dus = GSM.draggedStack;

        // Returning false with no drag lets the caller try the movement status instead.
        if(dus == null || dus.regionFrom == null) { return false; }

        // Update the dnd state for this structure region view
        // based on which stack is currently being dragged around
        if(regionView.region.state == RegionState.None) {
            regionView.setRegionState(simulateAdjacentMove(dus.regionFrom, dus.stack));
        }

        // if the state allows it to be moved, perform further checks
        if(MovementRules.MovementPossible(regionView.region.state)) {
            bool canMove = acceptDrop(dus.stack, dus.regionFrom.region, true);
            setHighlighted(canMove, canMove ? Color.green : Color.red);
            IM.setMouseCursor(CursorType.Enter);
        } else {
            // otherwise just don't show indication whatsoever
            resetStatus();
        }

        // This returns true even when movement is impossible, meaning the drag case was handled.
        return true;
    }

    // updates the status for movement outside DnD
    protected bool updateMovementStatus() {
        MovementManager mm = GSM.map?.moveManager;
        // This applies only while a stack is at rest and a move is being built.
        if(mm == null || !mm.stackAtRest || !mm.isBuildingMove) { return false; }

        // We need to save the fact that this structure was hovered, so add it to the moveManager
        if(!GSM.map.moveManager.Contains(regionView.region)) {
            GSM.map.moveManager.Add(regionView);
        }

        // make sure a structure matching the color of the moving stack is here
        if(structure.Nation == null || GM.nationSides[structure.Nation]?.owns(mm.movingStack) != true) { return false; }

        // if the state allows it to be moved, perform further checks
        if(MovementRules.MovementPossible(regionView.region.state)) {
            StructureEntrance entrance =
                structure.AcceptPhysical(mm.movingStack, mm.moveDomain);
            bool canMove = entrance == StructureEntrance.Ok;
            // The highlight is always shown, green or red. A red one also explains the refusal.
            setHighlighted(true, canMove ? Color.green : Color.red);
            if(canMove) {
                IM.setMouseCursor(CursorType.Enter);
            } else {
                IM.setMouseCursor(CursorType.Forbidden);
                MovementManager.DisplayEntranceErrorMessage(
                    structure, mm.movingStack,
                    mm.moveDomain, entrance, mapPosition);
            }
        } else {
            // otherwise just don't show indication whatsoever
            resetStatus();
        }

        return true;
    }

    // checks whether this stack can be moved here
    public bool acceptDrop(UnitStack stack, Region regionFrom, bool showMessage = false)
    {
        // The checks run in order: side, already inside, siege, physical entrance, access-closing
        // modifiers, region acceptance. The first failure decides the result.
        if(structure == null ||
           Util.isNullOrEmpty(stack)) { return false; }

        NationSide side = GM.nationSides[stack];

        // With no side for the stack, the side check is skipped.
        if(side != null && !side.contains(structure.Nation)) {
            return false;
        }

        // If the whole stack is here, we can't show another one,
        // so we can't accept it
        if(structure.ToStack.contains(stack)) {
            MonoSingleton<InGameMessageManager>.Instance.setColor(Color.red);
            MonoSingleton<InGameMessageManager>.Instance.
                showDynamic("Unit_Drop_Already_In_Structure",
                            mapPosition, true);
            return false;
        }

        // If there's a siege, we can't accept units from a different region
        if(structure.HasSiege(true) &&
           region != regionFrom) {
                return false;
        }

        if(structure.AcceptPhysical(stack, stack.mainMoveDomain) !=
           StructureEntrance.Ok) {
            return false;
        }

        // See whether the structure has any modificator to block entrance
        ModificatorList enteringBlocked =
            structure.GetModifiers().
                withEffect(ModificatorEffectType.StructureCloseAccess);

        if(!Util.isNullOrEmpty(enteringBlocked)) {
            NationSide movingSide = GM.nationSides.sideFor(stack);

            // It is! But let's check for exceptions
            for(int m = 0; m < enteringBlocked.count; m++) {
                Modificator mod = enteringBlocked[m];

                // Modifiers with no refIds never block entry.
                if(ListUtil.isNullOrEmpty(mod.refIds)) { continue; }

                // If this modificator applies to my side
                // and to entering units,
                // then I can't enter
                if(mod.refIds.Contains(movingSide.id)) {
                    MonoSingleton<InGameMessageManager>.Instance.setColor(Color.yellow);
                    MonoSingleton<InGameMessageManager>.Instance.
                        showDynamic(string.Format(L.str("Movement_Structure_Access_Closed")
                                                                , L.str(structure.ShortName)),
                            mapPosition, true);

                    // Let's check also if this was a "side down"
                    // effect from a "your cores are now enemy's" card
                    // so that we can highlight it
                    Card c = GM.cards.cardWithEffect(mod.originObject as GameEventEffect);

                    if(c != null) {
                        GM.cards.addToRecentlyActive(c);
                        GM.gameScene.guiCards.shakeRecentlyActiveCards();
                    }

                    return false;
                }
            }
        }

        // Check if you can occupy the region, that is if you can enter
        // Note that we only need to check whether it CAN be entered,
        // not that it is actually valid for movement. so we set simulate to true, applyEntranceMod to false
        return regionView == null
            || regionView.region.accept(stack, GM.nationSides.sideFor(stack), true, out _, false) == RegionState.MoveSelectedPass;
    }

    /* Drag and Drop functionality
             END */
    /*******************************/

    /* Touch related */
    public override RegionAnchorView touched(Vector3 worldCoord)
    {
        // A hit on the base zone returns this view at once.
        if(base.touched(worldCoord) != null) { return this; }

        // At this point we might be accessing an underlying port
        if(portPos != null)
        {
            // The hit box is a square of half-width portZoneSize, with exclusive edges. For
            // example, a port at (100,50) with size 5 catches x in (95,105) and y in (45,55).
            float portX_lowerb = portPos.position.x - portZoneSize;
            float portX_upperb = portPos.position.x + portZoneSize;
            float portY_lowerb = portPos.position.y - portZoneSize;
            float portY_upperb = portPos.position.y + portZoneSize;
            if (portX_lowerb < worldCoord.x && worldCoord.x < portX_upperb &&
                portY_lowerb < worldCoord.y && worldCoord.y < portY_upperb)
            {
                return this;
            }
        }

        // At this point we might be accessing an underlying airport
        if(airportPos != null)
        {
            // The airport uses the same portZoneSize. A hit on either box still returns the
            // structure view.
            float portX_lowerb = airportPos.position.x - portZoneSize;
            float portX_upperb = airportPos.position.x + portZoneSize;
            float portY_lowerb = airportPos.position.y - portZoneSize;
            float portY_upperb = airportPos.position.y + portZoneSize;
            if (portX_lowerb < worldCoord.x && worldCoord.x < portX_upperb &&
                portY_lowerb < worldCoord.y && worldCoord.y < portY_upperb)
            {
                return this;
            }
        }

        return null;
    }
    /* Touch related  END */
    /**********************/

    /********************************/
    /* Fake movement state simulation */
    protected RegionState simulateAdjacentMove(RegionView fromRegion, UnitStack movingStack) {

        // If I can't actually access this structure, don't simulate anything
        if(this.region != null) {
            // Any region state other than MoveSelectedPass is returned as is, with no movement
            // simulated.
            RegionState state =
                region.accept(movingStack, GM.nationSides.sideFor(movingStack), true, out _, false);
            if(state != RegionState.MoveSelectedPass) { return state; }
        }

        DomainType domain = movingStack.mainMoveDomain;
        // The movement uses the stack's side and its main move domain.
        StackMovement sm = new StackMovement(movingStack,
                                             GM.nationSides[movingStack],
                                             domain);

        // If both regions are not the same, add the "from region" to my stack movement,
        // so that the CalculateMoveState actually calculates
        // if it can move to the target region (if it wasn't in the StackMovement, it simply wouldn't)
        if(fromRegion != regionView) {
            sm.Add(fromRegion.region);
        }

        return MovementRules.CalculateMoveState(regionView.region, sm, movingStack, showState : false);
    }
    /* Fake movement state simulation END */
    /**************************************/

    /***********/
    /* Tooltip */

    public string GetTooltipText(GameObject o)
    {
       // With no current player the tooltip is empty.
       if (GM.currentPlayer == null) {
            return string.Empty;
        }

        // Owners get the owned line and the general line, separated by a newline.
        if(GM.currentPlayer.owns(structure.Nation)) {
            return $"{L.str("Tooltip_Map_Structure_Owned")}\n{L.str("Tooltip_Map_Structure")}";
        } else {
            return "Tooltip_Map_Structure";
        }
    }

    public string GetAdvancedTooltipText(GameObject o)
    {
        return null;
    }
    /* Tooltip  END */
    /****************/
}
