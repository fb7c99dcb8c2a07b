/*
 * Shows a horizontal, scrollable row of unit-stack views, keeps summary widgets up to date (unit
 * count, stacking, transport, steps, combat-factor domain) and handles dragging stacks between
 * containers. Views are created from a prefab by addUnit or addStack and stored in pGUIUnitStacks,
 * and each view gets this container's handlers as its callbacks. Calls that change the row set
 * isDirty, so LateUpdate runs updateFrame once per frame. A drag becomes a GUIDraggedUnitStack
 * only when its domain is in the drag list and the gesture is mostly vertical; otherwise the
 * gesture goes to the ScrollRect. On a drop, the receiving container clones the stack, asks the
 * source container to remove its copy, and appends the clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

/// <summary>
/// Drag, drop and pointer interfaces let the container itself react when a dragged stack moves over
/// it or is released on it, not only its unit views.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UnitStackContainerView : MonoBehaviour, IDropHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Together with multiSelectionAllowed, decides whether new views are interactable. It only
	/// affects views created after it is set.
	/// </summary>
	public bool selectionAllowed = true;
	/// <summary>
	/// Copied onto each view when the view is created, so changing it later does not update
	/// existing views.
	/// </summary>
	public bool showLoadedUnits = true;
	public bool showStackDetails = true;
	/// <summary>
	/// When false, updateFrame leaves the interactable state of the next/previous buttons alone.
	/// </summary>
	public bool updateArrows = true;

	/// <summary>
	/// Maximum angle in degrees between the drag vector and straight up or straight down for a drag
	/// to pick up units. A drag of (20, 3) is about 81° from up and 99° from down, so it scrolls
	/// instead.
	/// </summary>
	protected float draggableAngle = 45;

	/// <summary>
	/// Parent of the unit views. Its own parent's width sets how many items fit, and its local
	/// position is what the scroll methods tween.
	/// </summary>
	public RectTransform unitListRoot;
	/// <summary>
	/// Parent given to GUIDraggedUnitStack.create for the object that follows the pointer.
	/// </summary>
	public RectTransform dragRoot;
	[FormerlySerializedAs("signalMaskImage")]
	public GameObject noUnitMask = null;
    public ScrollRect scrollRect;
    public Image dropAcceptedImage;
    public Button unitStackListNext;
    public Button unitStackListPrevious;

	public GameObject stackingGO = null;
	public GameObject transportGO = null;
	public Text numberUnits = null;
	public Text stackingValue = null;
	public Text transportValue = null;
	public Text stepsValue = null;
	public Button cfDomainSwitch;
	public Image cfDomainSwitchImg;
	public RawImage unitSilouhette;
	public Image stepsIcon;
	public Image stackingValueIcon;
	public Image transportCapacityIcon;

	/// <summary>
	/// Feeds each view's highlightable flag. Highlighted views are what onBeginDragUnits collects
	/// for a multi-unit drag.
	/// </summary>
	public bool multiSelectionAllowed = false;
	/// <summary>
	/// Applied only by addUnit; views made by addStack do not receive it.
	/// </summary>
	public bool showOutOfMapAsDead = false;
	/// <summary>
	/// Switches the summary: stacking is hidden and transport load versus host capacity is shown
	/// instead.
	/// </summary>
	public bool isLoadedUnitsContainer = false;
	/// <summary>
	/// Chooses the small or the normal unit-stack prefab in addUnit and addStack.
	/// </summary>
	public bool smallUnits = false;
	public bool fixedNumVisibleUnits;

	/// <summary>
	/// External listeners, called after the container has done its own handling. A null delegate
	/// means nobody is notified.
	/// </summary>
	public CommonDelegates.UnitGUIStackEventDelegate onUnitClicked;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitClickedAlt;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitsBeginDrag;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitsDrag;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitsEndDrag;
	public CommonDelegates.UnitStackEventDelegate onUnitsDraggedDropped;
	public CommonDelegates.UnitStackEventDelegate onUnitsDraggedEnter;
	public CommonDelegates.UnitStackEventDelegate onUnitsDraggedExit;
	public CommonDelegates.UnitStackDelegate onRemoveDraggedStack;
	public CommonDelegates.UnitStackDelegate onAddDraggedStack;
	public CommonDelegates.PointerEventDelegate onPointerExitCallback;

	/// <summary>
	/// Null until setDropDomain first runs. Null and empty both mean drops are refused.
	/// </summary>
	public List<DomainType> dropDomainAllowed { get; protected set; }
	public List<DomainType> dragDomainAllowed { get; protected set; }
	/// <summary>
	/// Number of item slots across the list parent. For example, a width of 520 with padding 20 and
	/// spacing 0 gives (520-20)/100 = 5. The result is 0 before Start has found the parent.
	/// </summary>
	public int numVisibleUnits {
		get {
			if (listParentRectTransform == null || guiUnitPrefabSize == 0)
				return 0;
			return Mathf.RoundToInt( (listParentRectTransform.rect.width - totalSidePadding) / (guiUnitPrefabSize + itemSpacing) );
		}
	}

	/// <summary>
	/// Non-null from the start of a unit drag until it is removed or its return tween completes.
	/// </summary>
	public GUIDraggedUnitStack draggedStack { get; protected set; }
	/// <summary>
	/// Views in the order they were added. Garrison views are moved first in the hierarchy, but
	/// their place in this list does not change. Views that fire onSelfDestroy remove themselves
	/// from the list.
	/// </summary>
	protected List<GUIUnitStack> pGUIUnitStacks;

	/// <summary>
	/// When set, the count, stacking and steps texts show "?" at the next refresh. Transport text
	/// is not affected.
	/// </summary>
	private bool hideUnitDetails;
	/// <summary>
	/// Explicit structure set by SetStructure. It takes priority over the structure derived from
	/// the units, and reset clears it.
	/// </summary>
	private Structure structure = null;
	protected List<DomainType> pAcceptedDropDomains;
	/// <summary>
	/// Domain whose combat factors the views display. None makes updateFrame pick one.
	/// </summary>
	protected DomainType pCFDomain;
	/// <summary>
	/// When not None, overrides the move domain derived from the views.
	/// </summary>
	protected DomainType pFixedMoveDomain;
	protected GUIUnitStack pLastSelected;
	/// <summary>
	/// Tween that carries a rejected dragged stack back to its view. It is killed when the
	/// container is hidden or a new drag starts.
	/// </summary>
	protected Tweener draggedStackReturnTween;
    /*********** batch un highlight highlight only the units in the queue *************/
    private Queue<int> scrollAndHighlightQueue;
    private bool scrollAndHighlightState;
    private bool scrollAndHighlightForce;
    private TweenCallback scrollAndHighlightCallback;
    /**********************************************************************************/
    bool isDirty;

	/// <summary>
	/// Purchase highlight arrow created by designateUnit. Only the latest one is referenced.
	/// </summary>
	PurchaseUIHighlightView unitPurchaseArrow;

	// Ui compute for scrol
	protected float itemSpacing = 0f; // spacing between the items
	protected float totalSidePadding = 0f; // total horizontal margin (left + right)
	protected RectTransform listParentRectTransform = null; //transform of the parent (which defines how many items are visible)
	/// <summary>
	/// Must match the item width in the prefab. numVisibleUnits and preferredSize are computed from
	/// it.
	/// </summary>
	readonly float guiUnitPrefabSize = 100; // GUIUnitStack size (must correspond to the size in the corresponding prefab)

	protected TooltipComponent pCFDomainBttnTT;

	/// <summary>
	/// Gets the stack view at the given index.
	/// </summary>
	protected GUIUnitStack this[int i]
	{
		// Returns null instead of throwing when the list is missing or the index is outside
		// 0..Count-1.
		get
		{
			if (!ListUtil.isNullOrEmpty(pGUIUnitStacks) && i >= 0 && i < pGUIUnitStacks.Count)
				return pGUIUnitStacks[i];
			return null;
		}
	}

	/// <summary>
	/// Number of stack views.
	/// </summary>
	public int count
	{
		get
		{
			if (!ListUtil.isNullOrEmpty(pGUIUnitStacks))
				return pGUIUnitStacks.Count;
			return 0;
		}
	}

	/// <summary>
	/// Subscribes to unit hit and kill events so affected views refresh; OnDestroy removes the
	/// subscriptions. When showStackDetails is false, the summary widgets are hidden here once and
	/// nothing in this class turns them back on.
	/// </summary>
	void Awake()
	{
		// Subscribe to event for configuring single units
		if (GM.units != null)
		{
			GM.units.OnUnitHitEvent += onUnitHitHandler;
			GM.units.OnUnitKilledEvent += onUnitKilledHandler;
		}

		// Disable unit summary info if ncessary
		if (showStackDetails)
		{
			// Icons
			if (numberUnits != null)
				numberUnits.text = "0";

            if(stackingValueIcon != null)
                stackingValueIcon.sprite = UIM.theme.stackingValueIcon;

            if(transportCapacityIcon != null)
                transportCapacityIcon.sprite = UIM.theme.transportCapacityIcon;

            if(stepsIcon != null)
                stepsIcon.sprite = UIM.theme.unitStepsIcon;
        }
		else
		{
			numberUnits?.gameObject.SetActive(false);
			unitSilouhette?.gameObject.SetActive(false);
			stackingValue?.gameObject.SetActive(false);
			stackingValueIcon?.gameObject.SetActive(false);
			stepsIcon?.gameObject.SetActive(false);
			stepsValue?.gameObject.SetActive(false);
			transportValue?.gameObject.SetActive(false);
			transportCapacityIcon?.gameObject.SetActive(false);
		}
	}

	// Use this for initialization
	protected void Start()
	{
		if (dropAcceptedImage != null)
			dropAcceptedImage.gameObject.SetActive(false);

		if (unitStackListNext != null)
		{
			// Clears runtime listeners first so each click scrolls only once.
			unitStackListNext.onClick.RemoveAllListeners();
			unitStackListNext.onClick.AddListener(scrollNext);
		}

		if (unitStackListPrevious != null)
		{
			unitStackListPrevious.onClick.RemoveAllListeners();
			unitStackListPrevious.onClick.AddListener(scrollPrevious);
		}

		if(cfDomainSwitch != null)
		{
			// The tooltip component is added at runtime. Before this point, updateCFButtons skips
			// setting tooltip text through its null-conditional call.
			cfDomainSwitch.onClick.AddListener(switchCFDomain);
			pCFDomainBttnTT = cfDomainSwitch.gameObject.AddComponent<TooltipComponent>();
		}

		if (unitListRoot != null)
		{
			// The visible width comes from the parent of unitListRoot. Padding and spacing stay 0
			// when there is no HorizontalLayoutGroup.
			listParentRectTransform = unitListRoot.transform.parent.GetComponent<RectTransform>();
			if (listParentRectTransform != null)
			{
				HorizontalLayoutGroup h = unitListRoot.GetComponent<HorizontalLayoutGroup>();
				if (h != null)
				{
					totalSidePadding = h.padding.right + h.padding.left;
					itemSpacing = h.spacing;
				}
			}
		}

		if (noUnitMask != null)
		{
			var noUnitMaskText = noUnitMask.GetComponentInChildren<Text>();
			if(noUnitMaskText != null)
				noUnitMaskText.text = L.str("General_NoUnitWarning");
		}

		// Run immediately so the mask, counts and buttons match the initial contents before the
		// first LateUpdate.
		updateFrame();

		if (scrollRect != null )
		{
			// Multiplies the sensitivity set on the ScrollRect by 20.
			scrollRect.scrollSensitivity *= 20;
		}
	}

	protected void LateUpdate()
	{
		// Runs after every Update, so all views added or removed this frame are counted together.
		if (isDirty)
		{
			updateFrame();
			isDirty = false;
		}
	}


	/*************************************************** PUBLIC ***************************************************/

	/// <summary>
	/// Resets this instance.
	/// </summary>
	public void reset()
	{
		// With no list yet there is nothing to destroy, and the list position is left as it is.
		if (pGUIUnitStacks == null)
			return;

		// DestroyImmediate removes the views at once, so views added right after a reset are not
		// mixed with old ones still pending destruction. Going in reverse keeps earlier indexes
		// valid.
		for(int i = count-1; i >= 0; --i)
			GameObject.DestroyImmediate(this[i].gameObject);

		pGUIUnitStacks.Clear();
		structure = null;

        // Puts the content back at x = 0, the start of the row. Drag and drop domains, pCFDomain
        // and isDirty are left untouched.
        Vector3 originalPos = unitListRoot.anchoredPosition;
        unitListRoot.anchoredPosition = new Vector3(0, originalPos.y, originalPos.z);
	}

	public void clear()
	{
		// Hiding through show(false) also discards any dragged stack still in flight.
		this.reset();
		this.show(false);
	}

	/// <summary>
	/// Whether the drag is enabld or not.
	/// </summary>
	/// <returns><c>true</c>, if enabled was draged, <c>false</c> otherwise.</returns>
	public bool dragAllowed { get { return !ListUtil.isNullOrEmpty(dragDomainAllowed); } }

	public bool dragEnabled(DomainType domain)
	{
		// Null or empty lists refuse every domain.
		if (ListUtil.isNullOrEmpty(dragDomainAllowed))
			return false;

		return dragDomainAllowed.Contains(domain);
	}

	/// <summary>
	/// Sets the movement domain.
	/// </summary>
	/// <param name="domainType">Domain type.</param>
	public void setMoveDomain(DomainType domainType)
	{
		pFixedMoveDomain = domainType;
		updateFrame();
	}

	/// <summary>
	/// Sets the Combat factor domain.
	/// </summary>
	/// <param name="domainType">Domain type.</param>
	public void setCFDomain(DomainType domainType)
	{
		pCFDomain = domainType;
	}

	/// <summary>
	/// Sets the drag domain.
	/// </summary>
	/// <param name="domain">Domain.</param>
	public void setDragDomain(params DomainType[] domain)
	{
		// Clears the previous list. Any All entry expands to the four concrete domains and ignores
		// the other entries. Otherwise any None entry leaves the list empty, which disables
		// dragging; for example, (Land, None) gives no domains. Duplicates are added once, and an
		// empty argument list also ends empty.
		clearDragDomain();

		if (dragDomainAllowed == null)
			dragDomainAllowed = new List<DomainType>();

        // All
        if ( Array.Find(domain, d => d == DomainType.All) == DomainType.All )
        {
			dragDomainAllowed.Add(DomainType.Air);
			dragDomainAllowed.Add(DomainType.Land);
			dragDomainAllowed.Add(DomainType.Sea);
			dragDomainAllowed.Add(DomainType.Space);
			return;
        }
        else // Invalid
        {
            if (Array.FindIndex(domain, d => d == DomainType.None) != -1)
                return;
        }

		int max = domain.Length;
		for(int i=0; i<max; ++i)
		{
			if (!dragDomainAllowed.Contains(domain[i]))
				dragDomainAllowed.Add(domain[i]);
		}
	}

	/// <summary>
	/// Clears the drag domain.
	/// </summary>
	public void clearDragDomain()
	{
		if (dragDomainAllowed != null)
			dragDomainAllowed.Clear();
	}

	/// <summary>
	/// Whether the drop is allowed or not.
	/// </summary>
	/// <returns><c>true</c>, if enabled was droped, <c>false</c> otherwise.</returns>
	public bool dropAllowed { get { return !ListUtil.isNullOrEmpty(dropDomainAllowed); } }

	/// <summary>
	/// Whether the drop is enabled or not.
	/// </summary>
	/// <returns><c>true</c>, if enabled was droped, <c>false</c> otherwise.</returns>
	/// <param name="domain">Domain.</param>
	public bool dropEnabled(DomainType domain)
	{
		if (ListUtil.isNullOrEmpty(dropDomainAllowed))
			return false;

		return dropDomainAllowed.Contains(domain);
	}

	/// <summary>
	/// Sets the drop domain.
	/// </summary>
	/// <param name="domain">Domain.</param>
	public void setDropDomain(params DomainType[] domain)
	{
		// Same rules as setDragDomain, applied to dropDomainAllowed. For example,
		// setDropDomain(All) yields Air, Land, Sea and Space.
		clearDropDomain();
		if (dropDomainAllowed == null)
			dropDomainAllowed = new List<DomainType>();

        if ( Array.Find(domain, d => d == DomainType.All) == DomainType.All )
        {
			dropDomainAllowed.Add(DomainType.Air);
			dropDomainAllowed.Add(DomainType.Land);
			dropDomainAllowed.Add(DomainType.Sea);
			dropDomainAllowed.Add(DomainType.Space);
			return;
        }
        else // Invalid
        {
            if (Array.FindIndex(domain, d => d == DomainType.None) != -1)
                return;
        }

		int max = domain.Length;
		for(int i=0; i<max; ++i)
		{
			if (!dropDomainAllowed.Contains(domain[i]))
				dropDomainAllowed.Add(domain[i]);
		}
	}

	/// <summary>
	/// Clears the drop domain.
	/// </summary>
	public void clearDropDomain()
	{
		if (dropDomainAllowed != null)
			dropDomainAllowed.Clear();
	}

	/// <summary>
	/// Gets the unit view.
	/// </summary>
	/// <returns>The unit view.</returns>
	/// <param name="unit">Unit.</param>
	public GUIUnitStack getUnitView(Unit unit)
	{
		// Returns the first view, in list order, whose stack or whose stack's transported units
		// gives an entry for unit.id.
		if (unit == null)
			return null;

        GUIUnitStack stackView = null;
		for(int i = 0, max = count; i<max; ++i)
		{
			stackView = this[i];
			if (!Util.isNullOrEmpty(stackView.stack))
			{
				// Normal unit
				if (stackView.stack[unit.id] != null)
				{
					return stackView;
				}
				// Loaded unit
				if (stackView.stack.transportedUnits()[unit.id] != null)
				{
					return stackView;
				}
			}
		}
		return null;
	}

	public bool contains(Unit unit, bool searchInLoaded = true)
	{
		if (unit == null)
			return false;

		// Normal unit
		var uv = getUnitView(unit);
		// The first test succeeds only when the unit is the first unit of the view found for it.
		var u = (uv == null || uv.count == 0) ? null : uv.stack[0];
		if (u != null && u == unit)
		{
			return true;
		}

		if (!searchInLoaded)
			return false;

		// Loaded unit
		var us = this.stack();
		if (Util.isNullOrEmpty(us)) return false;
		var max = us.count;
		for (var i = 0; i < max; i++)
		{
			if (us[i].TransportedCount == 0) continue;
			if (us[i].TransportedUnits.contains(unit, false))
			{
				return true;
			}
		}
		return false;
	}

	public bool contains(UnitStack stack)
	{
		// True only if every unit of the stack is found by contains(Unit), loaded units included.
		// For example, 2 of 3 units found gives false. A null or empty stack gives false.
		if(Util.isNullOrEmpty(stack))
			return false;

		var count = stack.count;
		var containedCount = 0;
		for (var i = 0; i < count; i++)
		{
			if (contains(stack[i]))
			{
				containedCount++;
			}
		}
		return (containedCount == count); 
	}

	/// <summary>
	/// Gets the units views.
	/// </summary>
	/// <returns>The units view.</returns>
	public List<GUIUnitStack> getUnitsView()
	{
        // Returns a new list each call and skips views whose stack is null or empty.
        GUIUnitStack stackView = null;
        List<GUIUnitStack> stackViews = new List<GUIUnitStack>();
		for(int i = 0, max = count; i<max; ++i)
		{
			stackView = this[i];
			if (!Util.isNullOrEmpty(stackView.stack))
			{
				stackViews.Add(stackView);
			}
		}

		return stackViews;
	}

	/// <summary>
	/// Hides the details.
	/// </summary>
	/// <param name="hide">>.</param>
	public void hideDetails(bool hide)
	{
		hideUnitDetails = hide;
	}

	/// <summary>
	/// Shows the container.
	/// </summary>
	/// <param name="state">State.</param>
	public void show(bool state)
	{
		// Hiding in the middle of a drag kills the return tween and destroys the dragged object so
		// it does not outlive the hidden container.
		if(!state && draggedStack != null)
		{
			if(draggedStackReturnTween.IsActiveAndPlaying())
				draggedStackReturnTween.Kill();
			destroyDraggedStack();
		}
		gameObject.SetActive(state);
	}

	/// <summary>
	/// Stack this instance.
	/// </summary>
	/// <returns>The stack.</returns>
	public UnitStack stack()
	{
        GUIUnitStack stackView = null;
		// Builds a fresh merged stack from every view on each call. updateFrame and the summary
		// methods each call it again.
		UnitStack newStack = new UnitStack();
		for(int i = 0, max = count; i < max; ++i)
		{
			stackView = this[i];
			if(stackView == null || stackView.stack == null) continue;
			newStack.AddStack(stackView.stack);
		}
		return newStack;
	}

	public UnitStack stackSelected
	{
		get
		{
			// Null once the last clicked view has been deselected, even though pLastSelected still
			// points at it.
			if (pLastSelected != null && pLastSelected.selected)
			{
				return pLastSelected.stack;
			}
			return null;
		}
	}

	/// <summary>
	/// Stacks the highlighted.
	/// </summary>
	/// <returns>The highlighted.</returns>
	public UnitStack stackHighlighted()
	{
        GUIUnitStack stackView = null;
		UnitStack newStack = new UnitStack();
		// Merges only highlighted views, in list order. The result is empty when multi-selection
		// is off and nothing is highlighted.
		for(int i = 0, max = count; i < max; ++i)
		{
			stackView = this[i];
			if(stackView == null || Util.isNullOrEmpty(stackView.stack)) continue;
			if (stackView.highlighted)
			{
				newStack.AddStack(stackView.stack);
			}
		}
		return newStack;
	}

	/// <summary>
	/// Stack the views highlighted.
	/// </summary>
	/// <returns>The view highlighted.</returns>
	public List<GUIUnitStack> stackViewHighlighted()
	{
        GUIUnitStack stackView = null;
        List<GUIUnitStack> newStackViews = new List<GUIUnitStack>();
		for(int i = 0, max = count; i < max; ++i)
		{
			stackView = this[i];
			if(stackView == null || Util.isNullOrEmpty(stackView.stack)) continue;
			if(stackView.highlighted)
			{
				newStackViews.Add(stackView);
			}
		}
		return newStackViews;
	}

	/*************************************************** PROTECTED ***************************************************/

	/// <summary>
	/// Adds the GUIU nit stack.
	/// </summary>
	/// <param name="stack">Stack.</param>
	protected void addGUIUnitStack(GUIUnitStack stack)
	{
		if (stack == null)
			return;

		if (pGUIUnitStacks == null)
			pGUIUnitStacks = new List<GUIUnitStack>();

		// Lets a view that destroys itself drop out of pGUIUnitStacks without a full reset.
		stack.onSelfDestroy += removeGUIUnitStack;
		pGUIUnitStacks.Add(stack);
	}

	/// <summary>
	/// Removes the GUIU nit stack.
	/// </summary>
	/// <param name="stack">Stack.</param>
	protected void removeGUIUnitStack(GUIUnitStack stack)
	{
		if (stack != null)
		{
			if (pGUIUnitStacks != null)
				pGUIUnitStacks.Remove(stack);
		}
	}

	/// <summary>
	/// Updates the unit frame.
	/// </summary>
	/// <returns>The unit frame.</returns>
	/// <param name="unit">Unit.</param>
	public GUIUnitStack addUnit(Unit unit, string tooltip = null, int losses = 0)
	{
		// Returns null without creating anything when the unit or unitListRoot is missing or the
		// prefab fails to load.
		if (unit == null)
			return null;

		// check if we have a valid frame
		if(unitListRoot == null)
			return null;

		// Instantiate
		var unitStackPrefab = smallUnits ? MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsGUIUnitStackSmallPath) : MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsGUIUnitStackPath);
		if (unitStackPrefab == null)
			return null;

		// Callbacks are wired before setStack so the view is fully set up when it receives its
		// unit. An object without GUIUnitStack is still parented below, but it is not tracked and
		// null is returned.
		GUIUnitStack gui = unitStackPrefab.GetComponent<GUIUnitStack>();
		if (gui != null)
		{
			gui.showLoadedUnits = this.showLoadedUnits;
			gui.showsOutOfMapAsDead = this.showOutOfMapAsDead;
			gui.onClickStackCallback = onUnitClickedLocal;
			gui.onClickStackAltCallback = onUnitClickedAltLocal;
			gui.onBeginDraggedCallback = onBeginDragUnits;
			gui.onDraggedCallback = onDragUnits;
			gui.onDroppedCallback = onDropUnits;
			gui.onEndDraggedCallback = onEndDragUnits;
			gui.onPointerEnterCallback = onPointerEnterUnit;
			gui.onPointerExitCallback = onPointerExitUnit;
			gui.setInteractable(multiSelectionAllowed || selectionAllowed);
			gui.highlightable = multiSelectionAllowed;
			gui.selectable     = selectionAllowed;
			gui.setStack(unit); // code assumes single unit is filled this way

			// TOOLTIP
			if(tooltip != null)
			{
				gui.setTooltip(tooltip);
			}

			// LOSSES
			if (losses != 0)
			{
				gui.setLosses(losses);
			}

			// Add to list
			addGUIUnitStack(gui);
		}
		// worldPositionStays is false, so the item takes the layout's local placement rather than
		// keeping its world position.
		unitStackPrefab.transform.SetParent(unitListRoot, false);

		// Garrison units are shown leftmost in the layout. Their place in pGUIUnitStacks is
		// unchanged, so index-based calls follow list order, not screen order.
		if (unit.IsGarrison)
		{
			unitStackPrefab.transform.SetAsFirstSibling();
		}

		isDirty = true;

		return gui;
	}

	/// <summary>
	/// Makes one view for the whole stack. Unlike addUnit, it sets no tooltip, losses or out-of-map
	/// flag and does not move garrisons first.
	/// </summary>
	public GUIUnitStack addStack(UnitStack unitstack, bool showCounter = true)
	{
		// check if we have a valid frame
		if(unitListRoot == null)
			return null;

		// Instantiate
		var unitStackPrefab = smallUnits ? MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsGUIUnitStackSmallPath) : MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsGUIUnitStackPath);
		if (unitStackPrefab == null)
			return null;

		GUIUnitStack gui = unitStackPrefab.GetComponent<GUIUnitStack>();
		if (gui != null)
		{
			gui.showLoadedUnits = this.showLoadedUnits;
			gui.onClickStackCallback = onUnitClickedLocal;
			gui.onClickStackAltCallback = onUnitClickedAltLocal;
			gui.onBeginDraggedCallback = onBeginDragUnits;
			gui.onDraggedCallback = onDragUnits;
			gui.onDroppedCallback = onDropUnits;
			gui.onEndDraggedCallback = onEndDragUnits;
			gui.onPointerEnterCallback = onPointerEnterUnit;
			gui.onPointerExitCallback = onPointerExitUnit;
			gui.setInteractable(multiSelectionAllowed || selectionAllowed);
			gui.highlightable = multiSelectionAllowed;
			gui.selectable = selectionAllowed;
			gui.showCounter = showCounter;
			gui.setStack(unitstack);

			// Add to list
			addGUIUnitStack(gui);
		}
		unitStackPrefab.transform.SetParent(unitListRoot, false);

		isDirty = true;
		return gui;
	}

	/// <summary>
	/// Adds the stack.
	/// </summary>
	/// <returns>The stack.</returns>
	/// <param name="unitStack">Unit stack.</param>
	/// <param name="appendUnits">Whether to keep existing units or not</param>
	public List<GUIUnitStack> AddStack(UnitStack unitStack, bool appendUnits = false, List<string> tooltips = null, CountDictionary<Unit> lossesDict = null)
	{
        List<GUIUnitStack> guiUnitStackList = new List<GUIUnitStack>();

		// Tooltips are used only when there is exactly one per unit; any other count drops all of
		// them.
		bool hasTooltip 	= !ListUtil.isNullOrEmpty(tooltips) && tooltips.Count == unitStack.count;

		if(unitStack == null)
			return guiUnitStackList;

		// appendUnits false replaces the whole row through reset.
		if (!appendUnits)
			reset();

		int max = unitStack.count;

		string tooltip = null;

		bool hasLosses = DictionaryUtil.isNotEmpty(lossesDict);
		int  losses;
		Unit u;

		// One view per unit through addUnit. The returned list keeps a slot for each unit, holding
		// null where addUnit failed.
		for(int i=0; i<max; ++i)
		{
			u = unitStack[i];

			if (hasTooltip)
			{
				tooltip = tooltips[i];
			}

			// Losses
			if (hasLosses && lossesDict.ContainsKey(u))
			{
				losses = lossesDict[u];
			}
			else
			{
				losses = 0;
			}
            
            guiUnitStackList.Add(addUnit(u, tooltip, losses));
		}

        return guiUnitStackList;
	}

	/// <summary>
	/// Adds the units.
	/// </summary>
	/// <param name="units">Units.</param>
	/// <param name="appendUnits">Whether to keep existing units or not</param>
	/// <param name="sortByNation">Whether to sort this stack by nation or not</param>
	public void addUnits(Dictionary<Unit, string> units, bool appendUnits = false, bool sortByNation = false, CountDictionary<Unit> lossesDict = null)
	{
		// Order of units is fixed by the UnitStack, optionally sorted by nation. Tooltips are then
		// read back in that final order so each stays with its unit. For example, {A:"a", B:"b"}
		// sorted to B, A gives tooltips ["b", "a"].
		if (DictionaryUtil.isNullOrEmpty(units))
			return;

		// first add units into a stack so it keeps valid order
		UnitStack unitStack = new UnitStack();
		foreach (Unit u in units.Keys)
		{
			unitStack.addUnit(u);
		}

        // sortbyNation if necessary
        if (sortByNation)
        {
            unitStack = unitStack.sortByNation();
        }

		// Then iterate in order to make order valid
		List<string> tooltips = new List<string>();
		int max = unitStack.count;
		for(int i = 0; i < max; ++i)
		{
			tooltips.Add(units[unitStack[i]]);
		}

		AddStack(unitStack, appendUnits, tooltips, lossesDict);
	}

	/// <summary>
	/// Sets the category enabled.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	/// <param name="category">Category.</param>
	public void setCategoryEnabled(bool state, UnitCategoryType category)
	{
		GUIUnitStack stackView = null;
		for(int i = 0, max = count; i<max; ++i)
		{
			stackView = this[i];
			// Only views whose stack matches the category change; the others keep their enabled
			// state.
			if (stackView != null && stackView.stack != null && stackView.stack.isCategory(category) )
			{
				stackView.setEnabled(state);
			}
		}
	}

	/// <summary>
	/// Sorts by price.
	/// </summary>
	/// <param name="cheaperFirst">If set to <c>true</c> cheaper first.</param>
	public void sortByPrice(bool cheaperFirst = true)
	{
		// Views with empty stacks are left out of the sort.
		var guiUnitStacks = getUnitsView();

		if (guiUnitStacks == null) {
			return;
		}

		var ts = guiUnitStacks.ToArray();

		System.Array.Sort (ts, delegate(GUIUnitStack x, GUIUnitStack y) {
			if(cheaperFirst)
			{
				return x.price().CompareTo(y.price());
			}
			else
			{
				return y.price().CompareTo(x.price());
			}
        });

        // updateStack rebuilds the row from the sorted stacks. A view holding several units
        // therefore comes back as one view per unit.
        updateStack(ts);
    }

	/// <summary>
	/// Sets the state of a UnitStack.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	/// <param name="stack">Stack.</param>
	public void show(UnitStack stack, bool state)
	{
		// Views are hidden, not removed, so they still count towards count and the summaries.
		GUIUnitStack troopView = null;
		for(int i = count - 1; i >= 0; i--)
		{
			troopView = this[i];
			if (!Util.isNullOrEmpty(troopView) && troopView.stack.containsAtLeastOne(stack, true))
				troopView.show(state);
		}
		isDirty = true;
	}

	public void removeStack(UnitStack stack)
	{
		GUIUnitStack troopView = null;
		// Iterates from the end so that a view leaving pGUIUnitStacks during the loop does not
		// shift the views still to be visited.
		for (int i = count - 1; i >= 0; i--)
		{
			troopView = this[i];
			if (!Util.isNullOrEmpty(troopView) && troopView.stack.containsAtLeastOne(stack, true))
			{
				// Each view that shares a unit with the stack drops those units and re-enables its
				// context info window.
				troopView.remove(stack);
				troopView.contextInfoWindow.Enable();
			}
		}
		isDirty = true;
	}

	public void removeDraggedStack()
	{
		if(draggedStack == null) return;
		// Listeners get the dragged stack before its units leave the views and before the dragged
		// object is destroyed.
		if(onRemoveDraggedStack != null)
			onRemoveDraggedStack(draggedStack.stack);
		removeStack(draggedStack.stack);
		destroyDraggedStack();
		isDirty = true;
	}

	public void destroyDraggedStack()
	{
		if (draggedStack != null)
			draggedStack.destroy();
		draggedStack = null;
	}

    public void updateStack(GUIUnitStack[] stacks)
    {
        if (stacks == null)
            return;

        // Stacks are merged before reset, because reset destroys the views they are read from.
        UnitStack mainStack = new UnitStack();
        for (int i = 0, max = stacks.Length; i < max; ++i)
        {
            mainStack.AddStack(stacks[i].stack);
        }

        reset();
        AddStack(mainStack, false);
    }

    /// <summary>
    /// Updates the stack that are already instantiated optimized version
    /// </summary>
    public void updateStackViews()
	{
		GUIUnitStack stackView = null;
		for(int i = count-1; i >= 0; --i)
		{
			stackView = this[i];
			if (stackView == null)
				continue;
			stackView.update();
		}
	}

    public void updateUnitViewsCF()
    {
        GUIUnitStack stackView = null;
        for(int i = count-1; i >= 0; --i)
        {
            stackView = this[i];
            if (stackView == null)
                continue;
            // Each view first receives the shared domain and then recomputes its combat factor for
            // it.
            stackView.setCFDomain(pCFDomain);
            stackView.updateCombatFactor();
        }
    }

	public void updateFrame()
	{
		if (noUnitMask != null)
		{
			noUnitMask.SetActive(count == 0);
		}

		// Silhouette domain is the forced or shared move domain, or else the main move domain of
		// the merged stack.
		DomainType domain = pMoveDomain;

		// Only with single domain allowed
		UnitStack aStack = stack();
		if(domain == DomainType.None && Util.isNotEmpty(aStack))
		{
			domain = aStack.mainMoveDomain;
		}

		if (numberUnits != null)
		{
			numberUnits.text = hideUnitDetails ? "?" : count.ToString();
		}

		ScenarioModel scenario = GM.currentScenario;
		string pathSilouhette = String.Empty;
		// Space, None and any other value fall back to the land combat icon.
		switch(domain)
		{
			case DomainType.Air:
				pathSilouhette = scenario.pathToScenarioGraphx(scenario.iconAirCombatUnit);
				break;

			case DomainType.Land:
				pathSilouhette = scenario.pathToScenarioGraphx(scenario.iconLandCombatUnit);
				break;

			case DomainType.Sea:
				pathSilouhette = scenario.pathToScenarioGraphx(scenario.iconNavalCombatUnit);
				break;

			default:
				pathSilouhette = scenario.pathToScenarioGraphx(scenario.iconLandCombatUnit);
				break;
		}


		if (pathSilouhette.isNotEmpty() && unitSilouhette != null)
		{
			unitSilouhette.texture = AM.LoadTexture(pathSilouhette);
			// A failed load hides the silhouette, and nothing in this method shows it again.
			if (unitSilouhette.texture == null)
				unitSilouhette.gameObject.SetActive(false);
		}

		if (!Util.isNullOrEmpty(aStack))
		{
			var mainDomain = aStack.mainMoveDomain;
			var currentPhaseDomain = GM.phases.currentMoveDomain;
			// The first time we need to set the CF domain to be correct
			if(pCFDomain == DomainType.None || !aStack.oneUnitCanFightInDomain(pCFDomain))
			{
				var commonCOmbatDomains = aStack.commonCombatDomains();
				if(commonCOmbatDomains.Count > 0)
				{
					if (currentPhaseDomain != DomainType.None && commonCOmbatDomains.Contains(currentPhaseDomain))
					{
						// This is done to show in AA phase, whereas in combat units must show land CF 
						pCFDomain = GM.phases.currentMoveDomain;
					}
					else if(commonCOmbatDomains.Contains(mainDomain))
						pCFDomain = mainDomain;
					else 
						pCFDomain = commonCOmbatDomains[0];
				}
				else
				{
					// With no common combat domain, the main move domain is used. If that is None,
					// the fallbacks are Land during breakthrough, then the phase's move domain,
					// then the first main move domain.
					pCFDomain = mainDomain;
					if(pCFDomain == DomainType.None)
					{
						if (GM.phases.currentPhaseType == GamePhaseType.Breakthrough && aStack.oneUnitCanFightInDomain(DomainType.Land))
						{
							// While we are in breakthrough we prefer showing land CF for nice looking UI
							pCFDomain = DomainType.Land;
						}
						else if (currentPhaseDomain != DomainType.None && aStack.oneUnitCanFightInDomain(currentPhaseDomain))
						{
							// This is done to show in AA phase, whereas in combat units must show land CF 
							pCFDomain = GM.phases.currentMoveDomain;
						}
						else
						{
							var moveDomains = aStack.mainMoveDomains;
							if(moveDomains.Count > 0)
								pCFDomain = moveDomains[0];
						}
					}
				}
			}
		}

		// Runs after pCFDomain is settled so the button icon and the views show the same domain.
		updateCFButtons();
		updateUnitViewsCF();
		updateStackingValue();
		updateTransportValue();
		updateSteps();

		// NEXT PREVIOUS
		if(updateArrows)
		{
			// Arrows are usable only off mobile and when units overflow the visible slots. For
			// example, 7 units with 5 visible enables them.
			var nextPreviousEnabled = !Application.isMobilePlatform && count > 0 && count > numVisibleUnits;
			if(unitStackListNext != null)
				unitStackListNext.interactable     = nextPreviousEnabled;
			
			if(unitStackListPrevious != null)
				unitStackListPrevious.interactable = nextPreviousEnabled;
		}

	}

    public void updateCFButtons()
    {
		// An empty container disables the switch and hides its image. A non-empty one enables it.
		UnitStack aStack = stack();
		if (Util.isNotEmpty(aStack))
        {
			if (cfDomainSwitch != null)
            {
				cfDomainSwitch.interactable = true;
				cfDomainSwitchImg.enabled = true;
            }

			// The tooltip text depends on whether pCFDomain is the stack's only combat domain. The
			// domain name is localized through the key "Domain_" plus the enum name.
			if(aStack.hasSingleCombatDomain(pCFDomain))
			{
				pCFDomainBttnTT?.SetText(string.Format(L.str("Tooltip_Stack_NoOtherDomainCF"),
											L.str("Domain_" + pCFDomain)), null);
			}
			else
			{
				pCFDomainBttnTT?.SetText(string.Format(L.str("Tooltip_Stack_SwitchNextDomainCF"),
											L.str("Domain_" + pCFDomain)), null);
			}

			if (cfDomainSwitchImg != null)
            {
				cfDomainSwitch.gameObject.SetActive(true);
				cfDomainSwitchImg.sprite = UIManager.Instance.getDomainIcon(pCFDomain);
            }
		}
		else
        {
			if (cfDomainSwitch != null)
            {
				cfDomainSwitch.interactable = false;
				cfDomainSwitchImg.enabled = false;
            }
        }
    }

	private void updateStackingValue()
	{
		if (stackingGO == null)
			return;

		// A loaded-units container shows transport instead of stacking.
		if (isLoadedUnitsContainer)
		{
			stackingGO.gameObject.SetActive(false);
			return;
		}

		if (stackingValue == null)
			return;

		if (hideUnitDetails)
		{
			stackingValue.text = "?";
			return;
		}

		// The limit comes from the explicit or derived structure first, otherwise from the region.
		// The row's move domain picks which structure limit applies.
		Structure structure = Structure;
		Region r = region;
		// Hidden when neither a shared structure nor a shared region is found, but the text below
		// is still written.
		stackingGO.SetActive(structure != null || r != null);
		int maxStacking = -1;
		if (structure != null)
		{
			switch (pMoveDomain)
			{
				case DomainType.Air:
					maxStacking = structure.MaxStackingAir;
					break;

				case DomainType.Land:
					maxStacking = structure.MaxStackingLand;
					break;

				case DomainType.Sea:
					maxStacking = structure.MaxStackingSea;
					break;
				case DomainType.None:
					break;
			}
		}
		else if (r != null)
		{
		    if (pMoveDomain == DomainType.Air)
		    {
		        maxStacking = GM.currentScenario.RegionAirStackingLimit(r);
		    }
		    else
		    {
		        maxStacking = r.GetStackingLimit;
		    }
		}

		// -1 (no domain or Space under a structure) and int.MaxValue both show the infinity
		// symbol. For example, a total of 7 with MaxStackingLand 10 shows "7/10".
		if (maxStacking >= 0 && maxStacking < int.MaxValue)
			stackingValue.text = String.Format("{0}/{1}", totalStackingValue, maxStacking);
		else
			stackingValue.text = String.Format("{0}/{1}", totalStackingValue, SharedData.InfiniteSymbol);

	}

	private void updateTransportValue()
	{
		if (transportGO == null)
			return;

		if (!isLoadedUnitsContainer)
		{
			transportGO.gameObject.SetActive(false);
			return;
		}

		if (stack().isNotEmpty())
		{
			// Capacity comes from the first unit's last host. If that host is not a Unit, the text
			// keeps its previous value.
			var host = stack()[0].LastHost as Unit;
			if (host == null)
				return;
			
			// For example, loaded units costing 3 in a host with capacity 4 show "3/4".
			transportValue.text = String.Format("{0}/{1}", totalTransportCost, host.TransportCapacity);
		}
		else
		{
			transportValue.text = "0/0";
		}
	}

	private void updateSteps()
	{
		if (stepsValue == null)
			return;

		if (hideUnitDetails)
		{
			stepsValue.text = "?";
			return;
		}

		UnitStack aStack = stack();
		if(Util.isNotEmpty(aStack))
		{
			// Current over maximum steps of the merged stack; empty shows "0/0".
			stepsValue.text = String.Format("{0}/{1}", aStack.stepsCurrent, aStack.stepsMax);
		}
		else
		{
			stepsValue.text = "0/0";
		}
	}

	public int totalStackingValue
	{
		get
		{
			// Sums each view's stacking value; an empty container gives 0.
			int t = 0;
			if(count > 0)
			{
				foreach(var u in pGUIUnitStacks)
				{
						t += u.stack.stackingValue;
				}
			}
			return t;
		}
	}

	public int totalTransportCost
	{
		get
		{
			int t = 0;
			if(count > 0)
			{
				foreach(var u in pGUIUnitStacks)
				{
						t += u.stack.transportCost;
				}
			}
			return t;
		}
	}

	Region region
	{
		get {
			// Region shared by every non-garrison front unit. Any unit without a region, or two
			// different regions, gives null. A row of only garrisons also gives null.
			Region r = null;
			if(count > 0)
			{
				foreach(var unitView in pGUIUnitStacks)
				{
					var unit = unitView.frontUnit;
					if (unit == null || Util.isNullOrEmpty(unit.stack)) continue;

					var unitToCheck = unitView.frontUnit?.stack[0];
					if (unitToCheck.IsGarrison)
						continue; // Ok
					
					var rr = GM.regions.regionWith(unitToCheck);
					if (rr == null)
						return null; // Error

					if (r == null)
					{
						r = rr;
					}
						
					else
					{
						if (rr != r)
							return null; // Error - because this means stacks are in different structures
					}
				}
			}
			return r;
		}
	}

	public void SetStructure(Structure structure)
	{
		// Overrides the structure derived from the units until the next reset.
		this.structure = structure;
	}

	Structure Structure
	{
		get
		{
			// The explicit structure wins. Otherwise every non-garrison front unit must resolve to
			// the same structure, and any missing or mismatched structure gives null.
			Structure structure = this.structure;
			if(structure == null && count > 0)
			{
				foreach(var unitStackView in pGUIUnitStacks)
				{
					var unit = unitStackView.frontUnit;
					if (unit == null || Util.isNullOrEmpty(unit.stack)) continue;

					var unitToCheck = unitStackView.frontUnit?.stack[0];
					if(unitToCheck.IsGarrison)
						continue; // Ok

					var s = GM.structures.withUnit(unitToCheck);
					if(s == null)
						return null; // Error

					if (structure == null)
					{
						structure = s;
					}
					else
					{
						if(s != structure)
							return null; // Error
					}
				}

			}
			return structure;
		}
	}

	/// <summary>
	/// Gets the move domain.
	/// </summary>
	/// <value>The move domain.</value>
	protected DomainType pMoveDomain
	{
		// A forced domain wins. Otherwise every view must share one main move domain: Land and
		// Land gives Land, while Land and Sea, or any None, gives None.
		get
		{
			// Forced
			if (pFixedMoveDomain != DomainType.None)
				return pFixedMoveDomain;

			// Unit
			if(ListUtil.isNullOrEmpty(pGUIUnitStacks))
				return DomainType.None;

			DomainType domain = DomainType.None;
	
			foreach(var view in pGUIUnitStacks)
			{
				DomainType viewDomain = view.stack.mainMoveDomain;

				if (viewDomain == DomainType.None)
				{
					return DomainType.None;
				}
				else if (domain == DomainType.None)
				{
					domain = viewDomain;
				}
				else if (domain != viewDomain)
				{
					return DomainType.None;
				}
			}

			return domain;

		}
	}

	/// <summary>
	/// Cleared whenever a drag leaves, ends over, or drops on the container.
	/// </summary>
	protected bool pDropValid { get; set; }

	/*************************************************** HANDLERS *************************************************/

	/// <summary>
	/// Unit clicked.
	/// </summary>
	/// <param name="unit">Unit.</param>
	/// <param name="eventData">Event data.</param>
	protected void onUnitClickedLocal(GUIUnitStack unit, PointerEventData eventData)
	{
		// Keeps single selection: the previously clicked view is deselected before the new one is
		// recorded.
		if(pLastSelected != null && pLastSelected != unit)
			pLastSelected.selected = false;
		pLastSelected = unit;
		if (onUnitClicked != null)
			onUnitClicked(unit, eventData);
	}

	protected void onUnitClickedAltLocal(GUIUnitStack unit, PointerEventData eventData)
	{
		if (onUnitClickedAlt != null)
			onUnitClickedAlt(unit, eventData);
	}

	/// <summary>
	/// Begins dragging units.
	/// </summary>
	/// <param name="unit">Unit.</param>
	/// <param name="data">Event data.</param>
	protected void onBeginDragUnits(GUIUnitStack unit, PointerEventData data)
	{
		// Highlighted views form the dragged stack. When nothing is highlighted, the selected
		// unit's stack of the view under the pointer is used.
		var selectedStacks = stackViewHighlighted();
		int stackViewsSelectedCount = (selectedStacks == null ) ? 0 : selectedStacks.Count;
		UnitStack s = null;
		if (stackViewsSelectedCount != 0)
		{
			s = new UnitStack();
			for (int i = 0; i < stackViewsSelectedCount; ++i)
			{
				s.AddStack(selectedStacks[i].stack);
			}
		}
		else
		{
			s = unit.selectedUnit.stack; // Unit is guaranteed to exist at this point, because stack would otherwise not be valid to start draggin
		}
		
		// Dragging spefied domain?
		if (!dragEnabled(s.mainMoveDomain))
		{
			// Scroll
			unit.usedToScroll = true;
			if (scrollRect)
			{
				scrollRect.OnBeginDrag(data);
			}
			return;
		}

		// Check ok angle unitdrag vs scroll
		Vector3 difference = data.position - data.pressPosition;

		float angleUP = Vector3.Angle(difference, Vector3.up);
		float angleDown = Vector3.Angle(difference, Vector3.down);
		if(angleUP > draggableAngle && angleDown > draggableAngle)
		{
			// Scroll
			unit.usedToScroll = true;
			if (scrollRect)
			{
				scrollRect.OnBeginDrag(data);
			}
			return;
		}

		// Ends any return tween still running from an earlier drag before draggedStack is
		// replaced.
		draggedStackReturnTween.SecureKill(true);
		draggedStack = GUIDraggedUnitStack.create(s , this, dragRoot);

		// We have to send the event to the GUIDraggedUnitStack too!
		draggedStack.onBeginDrag(data);

		// Update hud, to reflect new dragged units
		GM.gameScene.hud.draggedStack = draggedStack;

		// Event exterior
		if (onUnitsBeginDrag != null)
			onUnitsBeginDrag(unit, data);

	}

	/// <summary>
	/// Items the is dragged.
	/// </summary>
	/// <param name="unit">Unit.</param>
	/// <param name="data">Data.</param>
	protected void onDragUnits(GUIUnitStack unit, PointerEventData data)
	{
		// A null draggedStack means this gesture was turned into a scroll, so the drag is passed
		// on to the ScrollRect.
		if (draggedStack == null)
		{
			// Scroll
			if (scrollRect)
			{
				scrollRect.OnDrag(data);
			}
			return;
		}

		draggedStack.onDrag(data);

		// Event exterior
		if (onUnitsDrag != null)
			onUnitsDrag(unit, data);
	}

	public float preferredSize(int minUnits, int maxUnits)
	{
		// Clamps the unit count to maxUnits and then to minUnits, so minUnits wins if the two
		// conflict. For example, 7 units with min 1 and max 5 and padding 20 gives 4*0 + 5*100 +
		// 20 = 520.
		int count = Math.Min(maxUnits, this.stack().count);
		count = Math.Max(minUnits, count);

		return (count - 1) * itemSpacing + count * guiUnitPrefabSize + totalSidePadding;
	}

	public void scrollTo(int index, TweenCallback callback = null)
	{
		if (unitListRoot == null)
			return;

		// Uses hierarchy children rather than pGUIUnitStacks, so the index follows screen order.
		int frontierCount = unitListRoot.childCount;
		if (frontierCount == 0)
			return;
		
		Vector3 op = unitListRoot.localPosition;

		Transform t = unitListRoot.GetChild(0);
		
		// Item width comes from the first child, or 90 if it has no RectTransform, plus spacing.
		float width = 90f;
		var rt = t.GetComponent<RectTransform>();
		if (rt != null)
		{
			width = rt.rect.width;
		}

		width += itemSpacing;
		
		int index2 = Math.Max(0, index);
		index2 = Math.Min(index2, frontierCount - 1);
		
		// Places item index2 in the middle slot. For example, with 5 visible slots, index 4 and
		// width 100, the offset is 2 - 4 = -2, so x = -200.
		var nextOffset = (numVisibleUnits - 1) / 2f - index2;
				
		// Calculate position	
		Vector3 p = new Vector3(nextOffset * width, op.y, op.z); 

		Sequence seq = DOTween.Sequence();
		seq.Append(DOTween.To(()=> unitListRoot.transform.localPosition, x=> unitListRoot.transform.localPosition = x,p,0.2f)); // Tween it

		// The callback runs when the 0.2 s tween finishes. scrollAndHighlight chains through it.
		if (callback != null)
			seq.OnComplete(callback);

	}

	/// <summary>
	/// Scrolls to next units.
	/// </summary>
	public void scrollNext()
	{
		// Shifts the content by two item widths along positive x with no clamping. For example,
		// width 100 plus spacing 10 moves x from -220 to 0.
		scrollRelative(2);
	}

	/// <summary>
	/// Scrolls to previous units.
	/// </summary>
	public void scrollPrevious()
	{
		scrollRelative(-2);
	}

	/// <summary>
	/// Switchs to the next CF domain.
	/// </summary>
	public void switchCFDomain()
	{
		Debug.Log("switchCFDomain");
		UnitStack aStack = stack();
		if (Util.isNullOrEmpty(aStack))
		{
			return;
		}

		// Each time we click on the button we show next cf domain
		DomainType nextDomain = LocalTypes.nextDomainType(pCFDomain);
		while (nextDomain != pCFDomain)
		{
			if (aStack.oneUnitCanFightInDomain(nextDomain))
			{
				pCFDomain = nextDomain;
				break;
			}

			nextDomain = LocalTypes.nextDomainType(nextDomain);
		}

		// Only the button and the views are refreshed; the summary texts do not depend on the CF
		// domain.
		updateCFButtons();
		updateUnitViewsCF();
	}

	/// <summary>
	/// Scrolls the relative.
	/// </summary>
	/// <param name="i">The index.</param>
	public void scrollRelative(int i)
	{
		if (unitListRoot == null)
			return;

		if (unitListRoot.childCount == 0)
			return;

		Vector3 op = unitListRoot.localPosition;
		
		Transform t = unitListRoot.GetChild(0);
		
		float width = 90f;
		var rt = t.GetComponent<RectTransform>();
		if (rt != null)
		{
			width = rt.rect.width;
		}

		width += itemSpacing;
		
		// Calculate position	
		float newX = op.x + i * width;
		Vector3 p = new Vector3(newX, op.y, op.z);

		DG.Tweening.Sequence seq = DOTween.Sequence();
		seq.Append(DOTween.To(()=> unitListRoot.transform.localPosition, x=> unitListRoot.transform.localPosition = x, p,0.2f)); // Tween it
	}

	public void highlightItem(int index, bool state, bool force = false)
	{
		int frontierCount = count;
		if (frontierCount == 0)
			return;

		// Indexes outside the list are ignored rather than raising an error.
		if (index < 0 || index >= frontierCount)
			return;

		GUIUnitStack stackView = this[index];
		if (stackView != null)
		{
			stackView.hightlight(state, force);
		}
	}

	public void designateUnit(Unit unit, bool state)
	{
		// A null unit with state false clears the arrow. A null unit with state true does nothing.
		if (unit == null)
		{
			if (state == false)
			{
				if (unitPurchaseArrow != null)
				{
					GameObject.Destroy(unitPurchaseArrow.gameObject);
					unitPurchaseArrow = null;
				}
			}

			return;
		}

		int frontierCount = count;

		GUIUnitStack stackView;
		for (int i = 0; i < frontierCount; ++i)
		{
			stackView = this[i];
			if (stackView == null) continue;

			// Only top-level units are matched; loaded units are skipped. The search stops at the
			// first view found.
			if (stackView.stack.contains(unit, false))
			{
				if (state == true)
				{
					unitPurchaseArrow = AM.loadPrefab<PurchaseUIHighlightView>(PathGameData.PrefabsPurchaseHighlight);
					if (unitPurchaseArrow != null)
					{
						unitPurchaseArrow.followObject = true;
						unitPurchaseArrow.objectToFollow = stackView.gameObject;
						// Parented to the view's canvas rather than the scrolled list, and set to
						// follow the view's object.
						unitPurchaseArrow.transform.SetParent(stackView.GetComponentInParent<Canvas>().transform, false);
					}
				}
				else
				{
					if (unitPurchaseArrow != null)
					{
						GameObject.Destroy(unitPurchaseArrow.gameObject);
						unitPurchaseArrow = null;
					}
				}

				break;
			}
		}
	}

	public void scrollAndHighlight(List<int> indexes, bool state, bool force = false, TweenCallback callback = null)
	{
		if (ListUtil.isNullOrEmpty(indexes))
			return;

		// Replaces any queue in progress. The chain is: Pre peeks an index and scrolls, Post
		// dequeues and highlights when the tween finishes, then Pre runs again 0.5 s later. For
		// example, [3, 7] scrolls and highlights 3, waits, does 7, waits, then calls the callback.
		scrollAndHighlightQueue		= new Queue<int>(indexes);
		scrollAndHighlightState		= state;
		scrollAndHighlightForce		= force;
		scrollAndHighlightCallback	= callback;
		scrollAndHighlightRecPre();
	}

	public void scrollAndHighlightRecPre()
	{
		// Also the exit of the chain: the callback runs once the queue is empty.
		if (scrollAndHighlightQueue == null || scrollAndHighlightQueue.Count == 0)
		{
			if(scrollAndHighlightCallback != null)
			{
				scrollAndHighlightCallback();
			}
			return;
		}
		
		int val = scrollAndHighlightQueue.Peek();
		scrollTo(val, scrollAndHighlightRecPost);
	}

	public void scrollAndHighlightRecPost()
	{
		int val = scrollAndHighlightQueue.Dequeue();
		highlightItem(val, scrollAndHighlightState, scrollAndHighlightForce);
		// Invoke finds the method by its name, so renaming scrollAndHighlightRecPre silently
		// breaks the chain.
		Invoke("scrollAndHighlightRecPre", 0.5f); // delay of 0.5s added to highlight
	}

	/// <summary>
	/// Ons the end drag.
	/// </summary>
	/// <param name="unit">Unit.</param>
	/// <param name="data">Data.</param>
	protected void onEndDragUnits(GUIUnitStack unit, PointerEventData data)
	{
		if (draggedStack == null)
			return;

		// Map.cs will set the state of draggedStack 
		GM.gameScene.map.dropDraggedStack(data);

		if (dropAcceptedImage != null && data.dragging)
		{
			dropAcceptedImage.gameObject.SetActive(false);
			pDropValid = false;
		}

		if(draggedStack.shouldBeRemoved)
		{
			removeDraggedStack();
		}
		else
		{// Return to original position with tween
                // A rejected stack flies back over 0.5 s to the dragged view's position and is
                // destroyed when the tween completes. draggedStack stays set until then.
                GUIUnit gui = (data.pointerDrag == null) ? null : data.pointerDrag.GetComponent<GUIUnit>();
                draggedStackReturnTween = draggedStack.transform.DOMove(gui.transform.position, 0.5f).SetEase(Ease.OutQuint).OnComplete(destroyDraggedStack);
           
		}

		isDirty = true;

		// Event exterior
		if (onUnitsEndDrag != null)
			onUnitsEndDrag(unit, data);

	}

	/// <summary>
	/// Ons the drop.
	/// </summary>
	/// <param name="unit">Unit.</param>
	/// <param name="data">Data.</param>
	protected void onDropUnits(GUIUnitStack unit, PointerEventData data)
	{
		// Get draggable
		GUIDraggedUnitStack released = data.selectedObject == null ? null : data.selectedObject.GetComponent<GUIDraggedUnitStack>();
		if(released != null)
		{
			if (!Util.isNullOrEmpty(released.stack))
			{
				// Ignored when the released units are already here or fail canBeDropped.
				if (!stack().contains(released.stack, false))
				{
					if (canBeDropped(released.stack))
					{
						// Clone the stack before destroying original
						UnitStack addStack = new UnitStack(released.stack);
						released.sourceContainer.removeDraggedStack(); // removes and destroys draggedStack
						// Add
						AddStack(addStack, true); // We call here AddStack NOT addStack because we don't want animations for this!

						// Event exterior
						if (onAddDraggedStack != null)
							onAddDraggedStack(addStack);
					}
				}
			}
		}


		if (dropAcceptedImage != null && data.dragging)
		{
			dropAcceptedImage.gameObject.SetActive(false);
			pDropValid = false;
		}
		
	}
	
	public void OnDrop(PointerEventData eventData)
	{
		GUIDraggedUnitStack released = eventData.selectedObject == null ? null : eventData.selectedObject.GetComponent<GUIDraggedUnitStack>();

		// Passes a null unit because the drop landed on the container rather than on a view.
		// Listeners are told even when the drop is refused.
		this.onDropUnits(null, eventData);

		// Event exterior
		if (onUnitsDraggedDropped != null)
			onUnitsDraggedDropped(released == null ? null : released.stack, eventData);

		// Set invalid again
		pDropValid = false;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		GUIUnit gui = (eventData.pointerDrag == null) ? null : eventData.pointerDrag.GetComponent<GUIUnit>();

		// Dragging check to show mask
		if (eventData.dragging)
		{
			// While dragging, shows the drop mask and marks the dragged stack as allowed or
			// refused for this container. Events already used by another handler skip the marking.
			enableDropMask (true);

			GUIDraggedUnitStack released = eventData.selectedObject == null ? null : eventData.selectedObject.GetComponent<GUIDraggedUnitStack>();
			if(released != null && !eventData.used)
			{
				released.setAllowed(canBeDropped(released.stack));
			}
		}

		// Event exterior

		if (onUnitsDraggedEnter != null)
			onUnitsDraggedEnter(gui == null ? null : gui.stack, eventData);

	}

	public void onPointerEnterUnit(GUIUnitStack unit, PointerEventData eventData)
	{
		// Fades the mask out while the pointer is over a unit view.
		enableDropMask (false);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Dragging check to show mask
		if(dropAcceptedImage != null && eventData.dragging)
		{
			dropAcceptedImage.gameObject.SetActive(false);
			pDropValid = false;
		}

		GUIUnit gui = (eventData.pointerDrag == null) ? null : eventData.pointerDrag.GetComponent<GUIUnit>();

		// Event exterior
		if (onUnitsDraggedExit != null)
			onUnitsDraggedExit(gui == null ? null : gui.stack, eventData);

		if(onPointerExitCallback != null)
			onPointerExitCallback(eventData);
	}

	public void onPointerExitUnit(GUIUnitStack unit, PointerEventData eventData)
	{
		// On mobile, leaving a view without dragging counts as leaving the container for the
		// external callback.
		if(SystemUtil.isOnMobileDevice && !eventData.dragging) // Is it not being dragged?
		{
			if (onPointerExitCallback != null)
				onPointerExitCallback(eventData);
			return;
		}
		// duplicate code here to fix bugs on android and windows.
		if (eventData.dragging)
		{
			// While dragging, leaving a unit view re-runs the container enter logic so the mask
			// and the allowed flag are shown again.
			OnPointerEnter(eventData);
		}
	}

	/*************************************************** PRIVATE ***************************************************/

	protected void enableDropMask(bool state)
	{
		if(dropAcceptedImage == null)
			return;

		// Fading out leaves the image active at alpha 0. The short 0.4 s fade keeps quick enter
		// and leave sequences in step.
		if(state && !dropAcceptedImage.gameObject.activeSelf)
			dropAcceptedImage.gameObject.SetActive(true);
		dropAcceptedImage.DOFade(state ? 0.25f : 0f, 0.4f); // Must be fast because reacts to dragEnter both on enemies or neutral territories, and must be fast to correctly reset those transitions
	}

    private bool canBeDropped(UnitStack stack)
    {
		// Refused when every unit is already here or when the stack's main move domain is not in
		// the drop list.
		if(contains(stack))
			return false;

		if (!dropEnabled(stack.mainMoveDomain))
			return false;

		return true;
	}

	private void onUnitHitHandler(Unit unit)
	{
		// Views are refreshed only when the unit is shown here, directly or as loaded.
		if (contains(unit, true)) 
		{
			updateStackViews ();
		}
	}

	private void onUnitKilledHandler(Unit unit)
	{
		if (contains(unit, true)) 
		{
			updateStackViews ();
		}
	}

	private void OnDestroy()
	{
		// Skipped when the GlobalManager instance no longer exists.
		if(MonoSingleton<GlobalManager>.Instance != null)
		{
		  // Safe
		  GM.units.OnUnitHitEvent -= onUnitHitHandler;
		  GM.units.OnUnitKilledEvent -= onUnitKilledHandler;
		}
	}

}
