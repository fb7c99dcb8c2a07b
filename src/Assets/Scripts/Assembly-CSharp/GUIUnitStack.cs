/*
 * Drives one on-screen unit stack, a front GUIUnit plus optional smaller views of the units it
 * transports, and relays their input to outside listeners. Most state calls forward to frontUnit
 * and quietly do nothing, or return false, null or zero, when it is missing. Click and drag events
 * from the front unit and from each transported view are routed through this component's handlers.
 * Each handler records the source GUIUnit in selectedUnit and then invokes the matching callback
 * with this stack. update() and remove() keep the views in line with the model and destroy the
 * whole stack once its front unit is empty.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Awake gets the tooltip with GetComponent, and this attribute ensures that component is present
/// on the same GameObject.
/// </summary>
[RequireComponent(typeof(TooltipComponent))]
public class GUIUnitStack : MonoBehaviour, IDropHandler
{
    public Transform originalParent
    {
        get;
        protected set;
    }

    /// <summary>
    /// The callback properties below all take this stack and the pointer event; every handler
    /// checks its callback for null before invoking it.
    /// </summary>
    public CommonDelegates.UnitGUIStackEventDelegate onClickStackCallback
    {
        get;
        set;
    }

    public CommonDelegates.UnitGUIStackEventDelegate onClickStackAltCallback
    {
        get;
        set;
    }

    public CommonDelegates.UnitGUIStackEventDelegate onClickUnitCallback
    {
        get;
        set;
    }

    public CommonDelegates.UnitGUIStackEventDelegate onClickUnitAltCallback
    {
        get;
        set;
    }

    public CommonDelegates.UnitGUIStackEventDelegate onPointerEnterCallback
    {
        get;
        set;
    }

    public CommonDelegates.UnitGUIStackEventDelegate onPointerExitCallback
    {
        get;
        set;
    }

    public CommonDelegates.UnitGUIStackEventDelegate onDraggedCallback
    {
        get;
        set;
    }

    public CommonDelegates.UnitGUIStackEventDelegate onDroppedCallback
    {
        get;
        set;
    }

    public CommonDelegates.UnitGUIStackEventDelegate onEndDraggedCallback
    {
        get;
        set;
    }

    public CommonDelegates.UnitGUIStackEventDelegate onBeginDraggedCallback
    {
        get;
        set;
    }

    /// <summary>
    /// Raised by update() only when the front unit turns out to be empty, just before the stack
    /// destroys itself; subscribers are cleared afterwards so it fires at most once.
    /// </summary>
    public event CommonDelegates.UnitGUIStackDelegate onSelfDestroy;

    /// <summary>
    /// Set by every pointer and drag handler before its callback runs, so a listener can tell
    /// whether the front unit or one of the transported views was touched.
    /// </summary>
    public GUIUnit selectedUnit
    {
        get;
        protected set;
    }

    /// <summary>
    /// When false, updateTransportedUnits returns at once and no transported views are built.
    /// </summary>
    public bool showLoadedUnits
    {
        get;
        set;
    }

    public bool selectable
    {
        get;
        set;
    }

    /// <summary>
    /// Parent transform under which each transported unit view is created.
    /// </summary>
    public RectTransform loadedUnitRoot;

    public ContextInfoWindowHandler contextInfoWindow;

    public GUIUnit frontUnit;

    /// <summary>
    /// Set from outside; the next left click is consumed only to reset it, so no toggle or click
    /// callback runs for that click.
    /// </summary>
    public bool usedToScroll;

    protected TooltipComponent pTooltip;

    /// <summary>
    /// Write-only and forwarded to the front unit; with no front unit the value is dropped.
    /// </summary>
    public bool showsOutOfMapAsDead
    {
        set
        {
            if (this.frontUnit != null)
            {
                this.frontUnit.showOutOfMapAsDead(value);
            }
        }
    }

    public bool showCounter
    {
        get
        {
            return !(this.frontUnit == null) && this.frontUnit.showCounter;
        }
        set
        {
            if (this.frontUnit != null)
            {
                this.frontUnit.showCounter = value;
            }
        }
    }

    /// <summary>
    /// Created lazily by addTransportedUnitView; guiLoadedCount treats null as zero, so loops over
    /// it need no null check.
    /// </summary>
    protected List<GUIUnit> pGuiUnitLoaded
    {
        get;
        set;
    }

    protected bool pHighlightable
    {
        get;
        set;
    }

    /// <summary>
    /// Routes the front unit's drag and click events to this stack's handlers, so listeners always
    /// receive the stack rather than the bare unit. The front unit's own GUIUnitContextInfoHandler
    /// is switched off here.
    /// </summary>
    private void Awake()
    {
        this.pHighlightable = false;
        this.pTooltip = base.GetComponent<TooltipComponent>();
        if (this.frontUnit != null)
        {
            this.frontUnit.onDragUnit = new CommonDelegates.UnitGUIUnitEventDelegate(this.onDrag);
            this.frontUnit.onEndDragUnit = new CommonDelegates.UnitGUIUnitEventDelegate(this.onEndDrag);
            this.frontUnit.onBeginDragUnit = new CommonDelegates.UnitGUIUnitEventDelegate(this.onBeginDrag);
            this.frontUnit.onClickUnit = new CommonDelegates.UnitGUIUnitEventDelegate(this.onPointerClick);
            GUIUnitContextInfoHandler component = this.frontUnit.GetComponent<GUIUnitContextInfoHandler>();
            if (component != null)
            {
                component.enabled = false;
            }
        }
    }

    /// <summary>
    /// Instantiates the stack prefab through AssetManager. Returns null if the prefab fails to
    /// load, and also if it lacks this component, in which case the loaded object is destroyed
    /// first. When a parent is given, the stack is attached without keeping its world position and
    /// sized to the parent rect, which setSize trims to a square.
    /// </summary>
    public static GUIUnitStack create(UnitStack stack = null, RectTransform parent = null)
    {
        GameObject gameObject = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsGUIUnitStackPath, false);
        if (gameObject == null)
        {
            return null;
        }
        GUIUnitStack component = gameObject.GetComponent<GUIUnitStack>();
        if (component == null)
        {
            UnityEngine.Object.Destroy(gameObject);
            return null;
        }
        if (stack != null)
        {
            component.setStack(stack);
        }
        if (parent != null)
        {
            component.setParent(parent.transform, false);
            component.setSize(parent.rect.size);
        }
        return component;
    }

    public bool selected
    {
        get
        {
            return !(this.frontUnit == null) && this.frontUnit.selected;
        }
        set
        {
            if (this.frontUnit != null)
            {
                this.frontUnit.setSelected(value);
            }
        }
    }

    public UnitStack stack
    {
        get
        {
            return (!(this.frontUnit == null)) ? this.frontUnit.stack : null;
        }
        set
        {
            if (this.frontUnit != null)
            {
                this.frontUnit.setStack(value);
            }
        }
    }

    public void setStack(UnitStack stack)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.setStack(stack);
        }
    }

    public void setCFDomain(DomainType domain)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.setCFDomain(domain);
        }
    }

    public void setCFBattleRole(BattleRole battleRole)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.setCFBattleRole(battleRole);
        }
    }

    public void setLosses(int losses)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.setLosses(losses);
        }
    }

    /// <summary>
    /// Rebuilds the transported views from the model. It returns early when loaded units are
    /// hidden, when there is no stack, or when nothing is transported, and in that case any
    /// existing views stay as they are. Otherwise it destroys all current views, clears the list
    /// and adds one view per transported unit.
    /// </summary>
    public void updateTransportedUnits()
    {
        if (!this.showLoadedUnits || this.stack == null || this.stack.transportedUnitsCount == 0)
        {
            return;
        }
        UnitStack unitStack = this.stack.transportedUnits();
        if (this.pGuiUnitLoaded != null)
        {
            // Views are destroyed from the end of the list, and the list is cleared once
            // afterwards.
            for (int j = this.pGuiUnitLoaded.Count - 1; j >= 0; j--)
            {
                this.pGuiUnitLoaded[j].destroy();
            }
            this.pGuiUnitLoaded.Clear();
        }
        int count = unitStack.count;
        for (int i = 0; i < count; i++)
        {
            this.addTransportedUnitView(unitStack[i]);
        }
    }

    /// <summary>
    /// Wraps the unit in its own single-unit UnitStack and creates a GUIUnit for it under
    /// loadedUnitRoot. It gets the same drag and click handlers as the front unit, so its events
    /// also arrive as events of this stack. If creation fails the unit gets no view and nothing
    /// else changes.
    /// </summary>
    protected void addTransportedUnitView(Unit unit)
    {
        GUIUnit guiunit = GUIUnit.create(new UnitStack(unit), this.loadedUnitRoot);
        if (guiunit == null)
        {
            return;
        }
        guiunit.onDragUnit = new CommonDelegates.UnitGUIUnitEventDelegate(this.onDrag);
        guiunit.onEndDragUnit = new CommonDelegates.UnitGUIUnitEventDelegate(this.onEndDrag);
        guiunit.onClickUnit = new CommonDelegates.UnitGUIUnitEventDelegate(this.onPointerClick);
        guiunit.onBeginDragUnit = new CommonDelegates.UnitGUIUnitEventDelegate(this.onBeginDrag);
        // Transported views are drawn at 60% of normal size in x and y.
        guiunit.setScale(new Vector3(0.6f, 0.6f, 1f));
        if (this.pGuiUnitLoaded == null)
        {
            this.pGuiUnitLoaded = new List<GUIUnit>();
        }
        this.pGuiUnitLoaded.Add(guiunit);
    }

    /// <summary>
    /// Adds each unit of the stack one by one through the Unit overload; a null or empty stack is
    /// ignored.
    /// </summary>
    protected void addTransportedUnit(UnitStack stack)
    {
        if (Util.isNullOrEmpty(stack))
        {
            return;
        }
        int count = stack.count;
        for (int i = 0; i < count; i++)
        {
            this.addTransportedUnit(stack[i]);
        }
    }

    /// <summary>
    /// Updates both the model (the front unit's transport list) and the display (a new small view);
    /// nothing happens without a front unit or with a null unit.
    /// </summary>
    protected void addTransportedUnit(Unit unit)
    {
        if (this.frontUnit == null || unit == null)
        {
            return;
        }
        this.frontUnit.addTransportedUnit(unit);
        this.addTransportedUnitView(unit);
    }

    /// <summary>
    /// Accepts only a view holding exactly one unit and transports that unit; views with zero or
    /// several units are ignored.
    /// </summary>
    protected void addTransportedUnit(GUIUnit unit)
    {
        if (unit == null || unit.count != 1)
        {
            return;
        }
        this.addTransportedUnit(unit.stack[0]);
    }

    /// <summary>
    /// Unlike setStack(UnitStack), this overload also rebuilds the transported views afterwards.
    /// </summary>
    public void setStack(Unit unit)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.setStack(unit);
        }
        this.updateTransportedUnits();
    }

    /// <summary>
    /// A null text is ignored and the previous tooltip stays.
    /// </summary>
    public void setTooltip(string tt)
    {
        if (tt == null)
        {
            return;
        }
        this.pTooltip.SetText(tt, null);
    }

    /// <summary>
    /// Sets the front unit's visibility flag and the GameObject's active state together, so
    /// visible() follows show().
    /// </summary>
    public void show(bool state)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.visible = state;
        }
        base.gameObject.SetActive(state);
    }

    public bool visible()
    {
        return !(this.frontUnit == null) && this.frontUnit.visible;
    }

    public int guiLoadedCount
    {
        get
        {
            return (this.pGuiUnitLoaded == null) ? 0 : this.pGuiUnitLoaded.Count;
        }
    }

    /// <summary>
    /// Applies the same interactable state to the front unit and to every transported view.
    /// </summary>
    public void setInteractable(bool state)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.interactable = state;
        }
        int guiLoadedCount = this.guiLoadedCount;
        for (int i = 0; i < guiLoadedCount; i++)
        {
            this.pGuiUnitLoaded[i].interactable = state;
        }
    }

    public bool highlightable
    {
        get
        {
            return this.pHighlightable;
        }
        set
        {
            this.pHighlightable = value;
        }
    }

    /// <summary>
    /// Forces a square by shrinking the longer side to the shorter one. Example: (120, 80) gives x
    /// = 80, then the second test (80 &gt; 80) fails, so the size becomes (80, 80). Without a
    /// RectTransform nothing changes.
    /// </summary>
    public void setSize(Vector2 size)
    {
        RectTransform component = base.GetComponent<RectTransform>();
        if (component == null)
        {
            return;
        }
        if (size.x != size.y)
        {
            if (size.x > size.y)
            {
                size.x = size.y;
            }
            if (size.y > size.x)
            {
                size.y = size.x;
            }
        }
        component.sizeDelta = size;
    }

    public Vector2 size()
    {
        RectTransform component = base.GetComponent<RectTransform>();
        if (component == null)
        {
            return Vector2.zero;
        }
        return component.sizeDelta;
    }

    public bool highlighted
    {
        get
        {
            return !(this.frontUnit == null) && this.frontUnit.highlighted;
        }
        set
        {
            if (this.frontUnit != null)
            {
                this.frontUnit.highlighted = value;
            }
        }
    }

    public void setScale(Vector3 scale)
    {
        base.transform.localScale = scale;
    }

    public void setPosition(Vector3 pos)
    {
        base.transform.localPosition = pos;
    }

    public void setParent(Transform parent, bool worldPositionStay = false)
    {
        base.transform.SetParent(parent, worldPositionStay);
    }

    /// <summary>
    /// The front unit receives the new state; with loadedToo, each transported view only has
    /// update() called.
    /// </summary>
    public void setEnabled(bool state, bool loadedToo = false)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.setEnabled(state);
        }
        if (loadedToo)
        {
            int guiLoadedCount = this.guiLoadedCount;
            for (int i = 0; i < guiLoadedCount; i++)
            {
                this.pGuiUnitLoaded[i].update();
            }
        }
    }

    /// <summary>
    /// Unlike the other forwarders, this reads frontUnit directly, so a front unit must be
    /// assigned.
    /// </summary>
    public int count
    {
        get
        {
            return this.frontUnit.count;
        }
    }

    /// <summary>
    /// If the front unit is null or empty (per Util.isNullOrEmpty), the stack notifies
    /// onSelfDestroy and destroys itself; otherwise it refreshes the front unit and every
    /// transported view.
    /// </summary>
    public void update()
    {
        if (Util.isNullOrEmpty(this.frontUnit))
        {
            if (this.onSelfDestroy != null)
            {
                this.onSelfDestroy(this);
            }
            // Clearing the event before destroy() stops any later call from notifying the same
            // subscribers a second time.
            this.onSelfDestroy = null;
            this.destroy();
            return;
        }
        if (this.frontUnit != null)
        {
            this.frontUnit.update();
        }
        int guiLoadedCount = this.guiLoadedCount;
        for (int i = 0; i < guiLoadedCount; i++)
        {
            this.pGuiUnitLoaded[i].update();
        }
    }

    public void updateCombatFactor()
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.updateCombatFactor();
        }
    }

    public void addUnit(Unit unit)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.addUnit(unit);
        }
    }

    public void addUnit(UnitStack stack)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.addUnit(stack);
        }
    }

    /// <summary>
    /// Removes the given units from the front stack and, when it still transports units, from its
    /// transported units too, dropping every view whose stack is contained in the removed set.
    /// Nothing happens if the front unit is missing or either stack is null or empty.
    /// </summary>
    public void remove(UnitStack units)
    {
        if (this.frontUnit == null || Util.isNullOrEmpty(this.frontUnit.stack) || Util.isNullOrEmpty(units))
        {
            return;
        }
        this.frontUnit.stack.remove(units);
        if (this.frontUnit.stack.transportedUnitsCount != 0)
        {
            this.frontUnit.stack.removeTransportedUnit(units);
            // The loop runs backwards so that RemoveAt does not shift entries that are still to be
            // visited; a null list gives a start index of -1, which skips the loop.
            for (int i = (this.pGuiUnitLoaded != null) ? (this.pGuiUnitLoaded.Count - 1) : -1; i >= 0; i--)
            {
                if (units.contains(this.pGuiUnitLoaded[i].stack, false))
                {
                    this.pGuiUnitLoaded[i].destroy();
                    this.pGuiUnitLoaded.RemoveAt(i);
                }
            }
        }
        // update() may destroy this whole stack if the removal left the front unit empty, so
        // callers should not use it afterwards without checking.
        this.update();
    }

    public bool paid
    {
        get
        {
            return !(this.frontUnit == null) && this.frontUnit.paid;
        }
        set
        {
            if (this.frontUnit != null)
            {
                this.frontUnit.setPaid(value);
            }
        }
    }

    public void setPrice(bool visible, int price)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.setPrice(visible, price);
        }
    }

    public void setPrice(bool visible, string price)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.setPrice(visible, price);
        }
    }

    public void setPriceTooltip(string tt)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.setPriceTooltip(tt);
        }
    }

    public int price()
    {
        return (!(this.frontUnit == null)) ? this.frontUnit.price() : 0;
    }

    public void setDisbandCount(bool visible, int disbandCount)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.setDisbandCount(visible, disbandCount);
        }
    }

    public void showDomain(DomainType domain)
    {
        if (this.frontUnit != null)
        {
            this.frontUnit.showDomain(domain);
        }
    }

    /// <summary>
    /// If a GUIDraggedUnitStack is currently selected, it is told whether its units could be
    /// dropped here, which lets the dragged item show that result while hovering.
    /// </summary>
    public void onPointerEnter(GUIUnit unit, PointerEventData eventData)
    {
        GUIDraggedUnitStack component = (!(eventData.selectedObject == null)) ? eventData.selectedObject.GetComponent<GUIDraggedUnitStack>() : null;
        // Marks the event as used before any callback runs.
        eventData.Use();
        if (component != null)
        {
            component.setAllowed(this.canBeDropped(component.stack));
        }
        this.selectedUnit = unit;
        if (this.onPointerEnterCallback != null)
        {
            this.onPointerEnterCallback(this, eventData);
        }
    }

    public void onPointerExit(GUIUnit unit, PointerEventData eventData)
    {
        this.selectedUnit = unit;
        if (this.onPointerExitCallback != null)
        {
            this.onPointerExitCallback(this, eventData);
        }
    }

    /// <summary>
    /// A right click fires only the alternate stack callback. A left click first toggles highlight
    /// if the stack is highlightable, otherwise toggles selection if it is selectable, and then
    /// fires the stack click callback. Other buttons only update selectedUnit.
    /// </summary>
    public void onPointerClick(GUIUnit unit, PointerEventData eventData)
    {
        this.selectedUnit = unit;
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            if (this.onClickStackAltCallback != null)
            {
                this.onClickStackAltCallback(this, eventData);
            }
        }
        else if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (this.usedToScroll)
            {
                this.usedToScroll = false;
                return;
            }
            if (this.pHighlightable)
            {
                this.highlighted = !this.highlighted;
            }
            else if (this.selectable)
            {
                this.selected = !this.selected;
            }
            if (this.onClickStackCallback != null)
            {
                this.onClickStackCallback(this, eventData);
            }
        }
    }

    /// <summary>
    /// The context info window is hidden and disabled while a drag is in progress; onEndDrag
    /// re-enables it.
    /// </summary>
    public void onBeginDrag(GUIUnit unit, PointerEventData eventData)
    {
        this.selectedUnit = unit;
        if (this.onBeginDraggedCallback != null)
        {
            this.onBeginDraggedCallback(this, eventData);
        }
        if (this.contextInfoWindow != null)
        {
            this.contextInfoWindow.HideAndDisable();
        }
    }

    public void onEndDrag(GUIUnit unit, PointerEventData eventData)
    {
        this.selectedUnit = unit;
        if (this.onEndDraggedCallback != null)
        {
            this.onEndDraggedCallback(this, eventData);
        }
        if (this.contextInfoWindow != null)
        {
            this.contextInfoWindow.Enable();
        }
    }

    public void onDrag(GUIUnit unit, PointerEventData eventData)
    {
        this.selectedUnit = unit;
        if (this.onDraggedCallback != null)
        {
            this.onDraggedCallback(this, eventData);
        }
    }

    /// <summary>
    /// Handles a drop onto this stack. A dragged stack that canBeDropped accepts is copied into a
    /// new UnitStack, removed from its source container, added as transported units, and followed
    /// by a refresh. The dropped callback runs whether or not the stack was accepted, but not when
    /// no dragged stack is found.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        GUIDraggedUnitStack component = (!(eventData.selectedObject == null)) ? eventData.selectedObject.GetComponent<GUIDraggedUnitStack>() : null;
        if (component == null || Util.isNullOrEmpty(component))
        {
            return;
        }
        if (this.canBeDropped(component.stack))
        {
            UnitStack stack = new UnitStack(component.stack);
            if (component.sourceContainer != null)
            {
                component.sourceContainer.removeDraggedStack();
            }
            this.addTransportedUnit(stack);
            this.update();
        }
        if (this.onDroppedCallback != null)
        {
            this.onDroppedCallback(this, eventData);
        }
    }

    /// <summary>
    /// Detaches from the parent and hides before destroying the front unit and this GameObject;
    /// Unity performs the object destruction at the end of the frame.
    /// </summary>
    public void destroy()
    {
        this.setParent(null, false);
        this.show(false);
        if (this.frontUnit != null)
        {
            this.frontUnit.destroy();
        }
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// Returns false without a front unit; otherwise the front unit decides.
    /// </summary>
    public bool canBeDropped(UnitStack stack)
    {
        return !(this.frontUnit == null) && this.frontUnit.canBeDropped(stack);
    }

    /// <summary>
    /// Builds lines from the first unit only, for example "Moves : 2 (4)" for 2 move points left
    /// out of a base range of 4. The modificator line is skipped when that list is null.
    /// </summary>
    protected string tooltipText()
    {
        Unit unit = this.stack[0];
        if (unit == null)
        {
            return string.Empty;
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.AppendFormat("Pool Status : {0}\n", unit.PoolStatus.ToString());
        if (unit.ModificatorList != null)
        {
            stringBuilder.AppendFormat("Modificator : {0}\n{1}\n", unit.ModificatorList.count, unit.ModificatorList.toString());
        }
        stringBuilder.AppendFormat("Moves : {0} ({1})\n", unit.MovePointsLeft, unit.BaseMoveRange);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Has no effect unless the stack is highlightable or force is true; with force it highlights
    /// even a non-highlightable stack.
    /// </summary>
    public void hightlight(bool state, bool force = false)
    {
        if (!this.pHighlightable && !force)
        {
            return;
        }
        this.highlighted = state;
        this.frontUnit.highlighted = state;
    }
}
