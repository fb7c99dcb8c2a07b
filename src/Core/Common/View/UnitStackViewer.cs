/*
 * Drives a UI panel that lists the units of a stack. It has an optional second container for the
 * units carried by a single highlighted transport, and a row of context action buttons. Callers
 * feed stacks in through addUnits, addUnit, removeStack and updateStack. Container events come
 * back through handlers wired in Awake, which refresh the action buttons, the loaded-units
 * container and the panel size. show tweens scale and alpha with DOTween and raises the open and
 * closed events. Action buttons are a pool of placeholder children made in Start, and their
 * components are swapped in place rather than new objects being created for each refresh.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UnitStackViewer: MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public UnityEngine.UI.Button unitStackListButton;
	public StackCycleButton browseRegionButton;
	public UnitStackContainerView unitStackCtnrSelectedView;
	public UnitStackContainerView unitStackCtnrSelectedLoadedView;
	public GameObject unitStackListView;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitClicked;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitClickedAlt;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitSelectedBeginDrag;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitSelectedDrag;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitSelectedEndDrag;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitLoadedBeginDrag;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitLoadedDrag;
	public CommonDelegates.UnitGUIStackEventDelegate onUnitLoadedEndDrag;
	public RectTransform buttonRoot;
	public AudioClip onShowClip;
	public AudioClip onHideClip;
	public GlowButton closeButton;
	public GlowButton browseRegionStacksButton;

	public bool autoResize;

	public float tweenDurationUnusedButton = 0.3f;
	public float buttonPosXHide = 60f;
	public float buttonPosXShow = -10f;
	public int maxCustomButton = 4;
	public float tweenDurationShowlist = 0.2f;
	/// <summary>
	/// When true, an end-drag that empties the selected container also hides the whole viewer.
	/// </summary>
	public bool hideIfEmptyAfterDrag = true;

	// AutoResize: vars that controls how the UnitStackViewer box resizes according to number of displayed units in container ViewUnits
	public int minDisplayedUnits = 1;
	/// <summary>
	/// minDisplayedUnits and maxDisplayedUnits are passed to each container's preferredSize, which
	/// bounds the width that container asks for.
	/// </summary>
	public int maxDisplayedUnits = 10;
	/// <summary>
	/// Added only to the selected container's width in updateSize, not to the loaded container's
	/// width.
	/// </summary>
	public int controlsWidth = 100;
	public int containerWidthPadding = 6;
	/// <summary>
	/// Under autoResize only the y of these two vectors is used and the width is computed. Without
	/// autoResize the whole vector is tweened to.
	/// </summary>
	public Vector2 sizeWithLoaded = new Vector2(700, 200);    // this is the min size w\ loaded units visible
	public Vector2 sizeWithoutLoaded = new Vector2(700, 100); // this is the min size w\ loaded units hidden

	/// <summary>
	/// Taken from unitStackListView in Start. While it is null, updateSize starts no size tween.
	/// </summary>
	protected RectTransform rectTransform;
	/// <summary>
	/// Kept so that a new show or hide can kill a running one before starting its own.
	/// </summary>
	protected Sequence showSequence;
	/// <summary>
	/// Kept so that isResizing can report it and updateSize can kill it before starting the next
	/// one.
	/// </summary>
	protected Tweener sizeTweener;

	/// <summary>
	/// Move domains for which action buttons may appear. updateButtons shows none unless the
	/// stack's common move domains share at least one entry with this list.
	/// </summary>
	protected List<DomainType> showActionButtonDomain { get;set; }
	public bool loadedUnitsGUIVisible
	{ 
		get;
		protected set;
	}
	protected bool pEnableActionButton
	{
		get;
		set;
	}
	/// <summary>
	/// Tracks the last requested state so that the show and hide sounds play only when the state
	/// actually changes.
	/// </summary>
	protected bool isOpen;

	public event CommonDelegates.VoidDelegate onViewerClosed;
	public event CommonDelegates.VoidDelegate onViewerOpen;

	/// <summary>
	/// True while the size tween is running. showLoadedGUI uses it to refuse to reveal the loaded
	/// container in the middle of a resize.
	/// </summary>
	public bool isResizing
	{
		get 
		{
			return UnityUtil.IsActiveAndPlaying(sizeTweener);
		}
	}

	public bool enableActionButton
	{
		set
		{
			if (pEnableActionButton && !value) 
			{
				resetButtons ();    // this must be done before we allow the creation of dummy button scriptss
			}
			pEnableActionButton = value;
		}
		get
		{
			return pEnableActionButton;
		}
	}

	/// <summary>
	/// Forwards to the selected container; reads false when there is none.
	/// </summary>
	public bool selectionAllowed
	{
		set
		{
			if (unitStackCtnrSelectedView != null)
			{
				unitStackCtnrSelectedView.selectionAllowed = value;
			}
		}
		get
		{
			return (unitStackCtnrSelectedView == null ? false : unitStackCtnrSelectedView.selectionAllowed);
		}
	}

	public bool multiSelectionAllowed
	{
		set
		{
			if (unitStackCtnrSelectedView != null)
			{
				unitStackCtnrSelectedView.multiSelectionAllowed = value;
			}
		}
		get
		{
			return (unitStackCtnrSelectedView == null ? false : unitStackCtnrSelectedView.multiSelectionAllowed);
		}
	}

	/// <summary>
	/// Rebuilds the domain list from scratch. A match for All expands to Air, Land, Sea and Space.
	/// Otherwise any None leaves the list empty, so no buttons appear. Otherwise each distinct
	/// value is added once. For example, (Land, Land, Sea) gives [Land, Sea], and (Land, None)
	/// gives [].
	/// </summary>
	public void setShowActionButtonsDomain(params DomainType[] domain)
	{
		clearActionButtonDomain();

		if (showActionButtonDomain == null)
		{
			showActionButtonDomain = new List<DomainType> ();
		}

		// The All check comes before the None check, so (All, None) still yields all four domains.
		if (Array.Find(domain, delegate(DomainType d)
			{
				return d == DomainType.All;
			}) == DomainType.All)
		{
			showActionButtonDomain.Add (DomainType.Air);
			showActionButtonDomain.Add (DomainType.Land);
			showActionButtonDomain.Add (DomainType.Sea);
			showActionButtonDomain.Add (DomainType.Space);
		}
		else if (Array.FindIndex(domain, delegate(DomainType d)
				{
					return d == DomainType.None;
				}) != -1)
		{
			return;
		}
		else
		{
			for (int i = 0, iMax = domain.Length; i < iMax; ++i) 
			{
				if (!showActionButtonDomain.Contains (domain [i])) 
				{
					showActionButtonDomain.Add (domain [i]);
				}
			}
		}
	}

	public void setCloseButtonGlowing(bool glowing)
	{
		if (closeButton != null)
		{
			closeButton.glow (glowing, 0.7f);
		}
	}

	public void clearActionButtonDomain()
	{
		if (showActionButtonDomain != null)
		{
			showActionButtonDomain.Clear ();
		}
	}

	/// <summary>
	/// The drag-domain helpers below forward to a container and do nothing, or return false, when
	/// that container is not assigned.
	/// </summary>
	public bool dragEnabledSelectedStackViewer(DomainType domain)
	{
		if (unitStackCtnrSelectedView == null) 
		{
			return false;
		}
		else
		{
			return unitStackCtnrSelectedView.dragEnabled (domain);
		}
	}

	public void setDragDomainSelectedStackViewer(params DomainType[] domain)
	{
		if (unitStackCtnrSelectedView != null) 
		{
			unitStackCtnrSelectedView.setDragDomain (domain);
		}
	}

	public void clearDragDomainSelectedStackViewer()
	{
		if (unitStackCtnrSelectedView != null) 
		{
			unitStackCtnrSelectedView.clearDragDomain ();
		}
	}

	public bool dragEnabledLoadedStackViewer(DomainType domain)
	{
		if (unitStackCtnrSelectedLoadedView == null) 
		{
			return false;
		}
		else
		{
			return unitStackCtnrSelectedLoadedView.dragEnabled (domain);
		}
	}

	public void setDragDomainLoadedStackViewer(DomainType domain)
	{
		if (unitStackCtnrSelectedLoadedView != null) 
		{
			unitStackCtnrSelectedLoadedView.setDragDomain (domain);
		}
	}

	public void clearDragDomainLoadedStackViewer()
	{
		if (unitStackCtnrSelectedLoadedView != null) 
		{
			unitStackCtnrSelectedLoadedView.clearDragDomain ();
		}
	}

	/// <summary>
	/// Routes the containers' click and drag events to the local handlers, which update this viewer
	/// and then forward to the public delegates.
	/// </summary>
	protected virtual void Awake()
	{
		// we're on the selected view
		if (unitStackCtnrSelectedView != null)
		{
			unitStackCtnrSelectedView.onUnitClicked = onUnitClickedLocal;
			unitStackCtnrSelectedView.onUnitClickedAlt = onUnitClickedAltLocal;
			unitStackCtnrSelectedView.onUnitsBeginDrag = unitStackCtnrSelectedViewBeginDrag;
			unitStackCtnrSelectedView.onUnitsDrag = unitStackCtnrSelectedViewDrag;
			unitStackCtnrSelectedView.onUnitsEndDrag = unitStackCtnrSelectedViewEndDrag;

			// On mobile a pointer exit from the inner container is forwarded as well, so that map
			// interactions turned off in OnPointerEnter are turned back on.
			if (SystemUtil.isOnMobileDevice) 
			{
				unitStackCtnrSelectedView.onPointerExitCallback = OnPointerExit;
			}
		}
		// we're on the drag Loaded view
		if (unitStackCtnrSelectedLoadedView != null)
		{
			unitStackCtnrSelectedLoadedView.onUnitsBeginDrag = unitStackCtnrSelectedLoadedViewBeginDrag;
			unitStackCtnrSelectedLoadedView.onUnitsDrag = unitStackCtnrSelectedLoadedViewDrag;
			unitStackCtnrSelectedLoadedView.onUnitsEndDrag = unitStackCtnrSelectedLoadedViewEndDrag;

			if (SystemUtil.isOnMobileDevice) 
			{
				unitStackCtnrSelectedLoadedView.onPointerExitCallback = OnPointerExit;
			}
		}

		// showLoadedGUI returns early when the flag already equals the requested state. Forcing
		// true here makes the following hide actually scale the loaded container to zero.
		loadedUnitsGUIVisible = true; // force true
		updateLoadedGUI ();    // update visibility
		// Starts hidden with no tween. isOpen is still false, so no hide sound plays.
		show (false, false);
	}

	protected virtual void Start()
	{
		if (pEnableActionButton)
		{
			// Makes maxCustomButton placeholders (4 by default). addButton can fill only these
			// slots, so their number caps how many action buttons can show at once.
			for (int i = 0; i < maxCustomButton; ++i) 
			{
				createEmptyButton ();
			}
		}

		// Fetched here rather than in Awake, so the updateSize calls made during Awake skip the
		// size tween.
		rectTransform = unitStackListView == null ? null : unitStackListView.GetComponent<RectTransform> ();
		if (unitStackListButton != null)
		{
			unitStackListButton.GetComponent<Image> ().DOFade (0.75f, 0.2f);
		}
		if (browseRegionButton != null) 
		{
			browseRegionButton.hide ();
		}

		// Re-enables normal hiding of the loaded container. The panel then sizes to
		// sizeWithoutLoaded.
		loadedUnitsGUIVisible = false; // now allow to hide
		updateSize();
	}

	/// <summary>
	/// While the pointer is over the viewer, map input is turned off so that clicks and drags do
	/// not reach the map. The list button fades up from 0.75 to full alpha.
	/// </summary>
	public void OnPointerEnter(PointerEventData data) 
	{
		if (GM.gameScene.map != null) 
		{
			GM.gameScene.map.setUserInteractions (false);
		}

		if (unitStackListButton == null) 
		{
			return;
		}

		unitStackListButton.GetComponent<Image> ().DOFade (1f, 0.2f);
	}

	public void OnPointerExit(PointerEventData data) 
	{
		if (GM.gameScene != null && GM.gameScene.map != null) 
		{
			GM.gameScene.map.setUserInteractions (true);
		}

		if (unitStackListButton == null) 
		{
			return;
		}

		unitStackListButton.GetComponent<Image> ().DOFade (0.75f, 0.2f);
	}


	/// <summary>
	/// The click handlers below animate the panel. clear also empties both containers right away,
	/// without waiting for the hide tween.
	/// </summary>
	public void onClickOpenStackList()
	{
		show (true, true);
	}

	public void clear()
	{
		show (false, true);
		resetList ();
	}

	public void onClickCloseStackList()
	{
		show (false, true);

		if (onViewerClosed != null)
		{
			onViewerClosed ();
		}

		// Restores map input on mobile, as OnPointerExit does.
		if (SystemUtil.isOnMobileDevice)
		{
			GM.gameScene.map.setUserInteractions (true);
		}
	}

	public void onClickBrowseStacks()
	{
		if (browseRegionButton != null)
		{
			browseRegionButton.onClick ();
		}
	}

	public void resetList()
	{
		if (unitStackCtnrSelectedView != null)
		{
			unitStackCtnrSelectedView.reset ();
		}
		if (unitStackCtnrSelectedLoadedView != null)
		{
			unitStackCtnrSelectedLoadedView.reset ();
		}
	}

	/// <summary>
	/// These two accessors read the selected container without a null check.
	/// </summary>
	public GUIUnitStack getUnitView(Unit unit)
	{
		return unitStackCtnrSelectedView.getUnitView(unit);
	}

	public List<GUIUnitStack> getUnitsView()
	{
		return unitStackCtnrSelectedView.getUnitsView ();
	}

	public void scrollTo(int index)
	{
		if (unitStackCtnrSelectedView != null) 
		{
			unitStackCtnrSelectedView.scrollTo (index);
		}
	}

	public void highlightItem(int index, bool state, bool force = false)
	{
		if (unitStackCtnrSelectedView != null) 
		{
			unitStackCtnrSelectedView.highlightItem (index, state, force);
		}
	}

	public void scrollAndHighlight(List<int> indexes, bool state, bool force = false, TweenCallback callback = null)
	{
		if (unitStackCtnrSelectedView != null) 
		{
			unitStackCtnrSelectedView.scrollAndHighlight (indexes, state, force, callback);
		}
	}

	/// <summary>
	/// Counts the views in the selected container. It gives 0 when the container returns no list.
	/// </summary>
	public int count
	{
		get
		{
			List<GUIUnitStack> views = getUnitsView ();
			return ((views == null) ? 0 : views.Count);
		}
	}
		
	/// <summary>
	/// Refreshes both containers' stack views and frames, then the safe-area layout if this object
	/// has one. show calls it when the open tween completes.
	/// </summary>
	public void update()
	{
		if (unitStackCtnrSelectedView != null) 
		{
			unitStackCtnrSelectedView.updateStackViews ();
			unitStackCtnrSelectedView.updateFrame();
		}

		if (unitStackCtnrSelectedLoadedView != null) 
		{
			unitStackCtnrSelectedLoadedView.updateStackViews ();
			unitStackCtnrSelectedLoadedView.updateFrame();
		}

		var safeArea = this.GetComponent<SafeAreaWindow>();
		if(safeArea != null )
			safeArea.UpdateSafeArea();
	}

	/// <summary>
	/// Refreshes the views without redrawing the frames, and hides the viewer once no views remain.
	/// </summary>
	public void updateUnitViews()
	{
		if (unitStackCtnrSelectedView != null) 
		{
			unitStackCtnrSelectedView.updateStackViews ();
		}

		if (unitStackCtnrSelectedLoadedView != null) 
		{
			unitStackCtnrSelectedLoadedView.updateStackViews ();
		}

		if (count == 0) {
			show (false, true);
		}
	}

	/// <summary>
	/// Hides the loaded container first, because the stack being shown may no longer hold the
	/// transport whose cargo was displayed.
	/// </summary>
	public void addUnits(UnitStack stack, bool appendUnits = false, bool initBrowseRegionsButton = true)
	{
		if (unitStackCtnrSelectedView == null) 
		{
			return;
		}

		showLoadedGUI(false);
		// When replacing rather than appending, the container's domain is set to the phase's
		// current move domain, None included.
		if (!appendUnits) 
		{
			if (GM.phases.currentMoveDomain != DomainType.None) 
			{
				unitStackCtnrSelectedView.setCFDomain (GM.phases.currentMoveDomain);
			} 
			else 
			{
				unitStackCtnrSelectedView.setCFDomain (DomainType.None);
			}
		}

		unitStackCtnrSelectedView.AddStack (stack, appendUnits);

		// The browse button is set up from the region of the stack's first unit and the side that
		// owns the stack. This is skipped for empty stacks.
		if (browseRegionButton != null && Util.isNotEmpty (stack) && initBrowseRegionsButton) 
		{
			Region r = GM.regions.regionWith (stack [0]);
			NationSide side = GM.nationSides.sideFor (stack);

			browseRegionButton.init (side, r, stack.mainMoveDomain);
		}

		updateSize ();
	}

	public void addUnit(Unit unit)
	{
		if (unitStackCtnrSelectedView == null) 
		{
			return;
		}

		showLoadedGUI(false);
		unitStackCtnrSelectedView.addUnit (unit);

		updateSize ();
	}

	/// <summary>
	/// Toggles the panel, with a tween or instantly. The open or closed event is raised on every
	/// call, even when the state does not change.
	/// </summary>
	public virtual void show(bool state, bool withAnimation = true)
	{
		if (state && !isOpen && onShowClip != null)
		{
			MonoSingleton<SoundManager>.Instance.play (onShowClip, AudioType.SOUND_UI);
		}
		else if (!state && isOpen && onHideClip != null)
		{
			MonoSingleton<SoundManager>.Instance.play (onHideClip, AudioType.SOUND_UI);
		}
		isOpen = state;

		// Killing the previous sequence stops an unfinished show from fighting a new hide over
		// scale and alpha.
		if (showSequence != null)
		{
			showSequence.Kill ();
		}

		Image unitStackImage = (unitStackListButton == null ? null : unitStackListButton.GetComponent<Image> ());

		if (unitStackListView != null)
		{
			var group = unitStackListView.GetComponent<CanvasGroup> ();

			if (withAnimation)
			{
				showSequence = DOTween.Sequence();
				if (state)
				{
					if (enableActionButton)
					{
						// Called with a null stack, so updateButtons treats nothing as selected
						// and offers whole-stack actions.
						updateButtons ((UnitStack)null);
					}

					showSequence.Append(unitStackListView.transform.DOScale (Vector3.one, tweenDurationShowlist));
					// Inserting at time 0 runs the fade in parallel with the scale rather than
					// after it.
					showSequence.Insert (0, group.DOFade (1, tweenDurationShowlist));

					// The list is activated at the start of the show tween. On hide it is
					// deactivated only when the tween completes, so it stays visible while it
					// shrinks.
					setListActive ();
					showSequence.Play().OnComplete(update);
				}
				else
				{
					if (enableActionButton) 
					{
						resetButtons ();
					}

					showSequence.Append(unitStackListView.transform.DOScale (Vector3.zero, tweenDurationShowlist));
					showSequence.Insert (0, group.DOFade (0, tweenDurationShowlist));
					showSequence.Play ().OnComplete (setListInactive);

					showLoadedGUI (false);
				}
			}
			else
			{
				if (state)
				{
					unitStackListView.transform.localScale = Vector3.one;
					group.alpha = 1;
					// With no animation the list button's image is made transparent while the list
					// is open and opaque while it is closed.
					if (unitStackImage != null) 
					{
						unitStackImage.canvasRenderer.SetAlpha (0);
					}
				}
				else
				{
					unitStackListView.transform.localScale = Vector3.zero;
					group.alpha = 0;
					if (unitStackImage != null) 
					{
						unitStackImage.canvasRenderer.SetAlpha (1);
					}
				}
			}
		}
		else
		{
			// Without a list view the whole object is toggled, and the containers are emptied
			// before it is hidden.
			if (!state)
			{
				resetList ();
			}
			gameObject.SetActive (state);
		}

		if (state)
		{
			if (onViewerOpen != null)
			{
				onViewerOpen ();
			}
		}
		else
		{
			if (onViewerClosed != null)
			{
				onViewerClosed ();
			}
		}
	}

	public void designateUnit(Unit unit, bool state = false)
	{
		if (unitStackCtnrSelectedView != null)
		{
			unitStackCtnrSelectedView.designateUnit (unit, state);
		}
	}

	public void onNextButton()
	{
		if (unitStackCtnrSelectedView != null && unitStackCtnrSelectedView.scrollRect != null)
		{
			unitStackCtnrSelectedView.scrollRect.horizontalNormalizedPosition += 1.05f;    // also compensates for the padding-right
		}
	}

	public void onPreviousButtons()
	{
		if (unitStackCtnrSelectedView != null && unitStackCtnrSelectedView.scrollRect != null)
		{
			unitStackCtnrSelectedView.scrollRect.horizontalNormalizedPosition -= 1.05f;    // also compensates for the padding-right
		}
	}

	/// <summary>
	/// isShown reads the selected container's active state, which these two methods set. The list
	/// button is shown only while the list is closed.
	/// </summary>
	protected void setListActive()
	{
		if (unitStackCtnrSelectedView != null)
		{
			unitStackCtnrSelectedView.show (true);
		}

		if (unitStackListButton != null) 
		{
			unitStackListButton.gameObject.SetActive (false);
		}
	}

	protected void setListInactive()
	{
		if (unitStackCtnrSelectedView != null)
		{
			unitStackCtnrSelectedView.show (false);
		}

		if (unitStackListButton != null) 
		{
			unitStackListButton.gameObject.SetActive (true);
		}
	}

	public bool isShown
	{ 
		get
		{
			return unitStackCtnrSelectedView != null && unitStackCtnrSelectedView.gameObject.activeSelf;
		}
	}

	public void enable(bool state = true)
	{
		gameObject.SetActive (state);
	}

	public void setCategoryEnabled(bool state, UnitCategoryType category)
	{
		if (unitStackCtnrSelectedView != null)
		{
			unitStackCtnrSelectedView.setCategoryEnabled (state, category);
		}
	}

	/// <summary>
	/// Removes every highlighted stack from the selected container. It then rebuilds the buttons
	/// for what is left and resizes. Unlike removeStack, it does not hide the viewer when nothing
	/// is left.
	/// </summary>
	public void removeDraggedStack()
	{
		if (unitStackCtnrSelectedView == null) 
		{
			return;
		}

		List<GUIUnitStack> stackView = unitStackCtnrSelectedView.stackViewHighlighted ();
		int count = (stackView == null ? 0 : stackView.Count);
		for (int i = 0; i < count; ++i) 
		{
			unitStackCtnrSelectedView.removeStack (stackView[i].stack);
		}
		updateButtons (unitStackCtnrSelectedView.stack ());

		updateSize ();
	}

	/// <summary>
	/// Hides the viewer with animation once the last stack is removed, then resizes.
	/// </summary>
	public void removeStack(UnitStack stack)
	{
		if (unitStackCtnrSelectedView == null) 
		{
			return;
		}

		unitStackCtnrSelectedView.removeStack (stack);
		if (unitStackCtnrSelectedView.count == 0) 
		{
			show (false, true);
		}

		updateSize ();
	}

	public void removeStack(GUIUnitStack stack)
	{
		if (unitStackCtnrSelectedView == null || stack == null) 
		{
			return;
		}

		unitStackCtnrSelectedView.removeStack (stack.stack);
		if (unitStackCtnrSelectedView.count == 0) 
		{
			show (false, true);
		}

		updateSize ();
	}

	public void updateStack(GUIUnitStack[] stacks)
	{
		showLoadedGUI(false);
		unitStackCtnrSelectedView.updateStack (stacks);
		updateSize ();
	}

	/// <summary>
	/// With multi-selection the buttons follow the highlighted stacks; otherwise they follow the
	/// single selected stack.
	/// </summary>
	public void updateButtons()
	{
		if (multiSelectionAllowed) 
		{
			updateButtons (unitStackCtnrSelectedView.stackHighlighted ());
		} 
		else 
		{
			updateButtons (unitStackCtnrSelectedView.stackSelected);
		}
	}

	/// <summary>
	/// Turns every action slot back into a placeholder, then fills slots with the actions that fit
	/// the current phase, region and selection. Slots fill in order, and actions beyond the free
	/// slots are dropped.
	/// </summary>
	public void updateButtons(UnitStack selectedStack)
	{
		Phase currentPhase = GM.currentPhase;
		if (!pEnableActionButton) 
		{
			return;
		}
			
		resetButtons ();

		UnitStack stack = unitStackCtnrSelectedView.stack ();
		// The full container stack decides whether buttons appear at all. It must be non-empty,
		// share a move domain with showActionButtonDomain and be owned by the current player.
		if (Util.isNullOrEmpty (stack) || showActionButtonDomain == null || !ListUtil.haveCommonElements(showActionButtonDomain, stack.commonMoveDomains())) 
		{   // the unit container is not shown, or the unit does not have the right domain to display buttons
			return;    
		}

		NationSide ownerSide = GM.currentPlayer.nationSide;
		if (!ownerSide.owns(stack)) 
		{	// only people who own the unit can do things with it, duh
			return;
		}

		bool nullSelectedStack = Util.isNullOrEmpty (selectedStack);
		// sameStack compares counts only. Selecting all 3 units of a 3-unit stack counts as the
		// same stack, so split is not offered.
		bool sameStack = !Util.isNullOrEmpty (stack) && !Util.isNullOrEmpty (selectedStack) && selectedStack.count == stack.count;
		bool hasImmobile = ( !nullSelectedStack && selectedStack.hasImmobile() );


		// In the purchase phase the only action is cancelling production, for a selection whose
		// isInProduction is False or Maybe.
		if (currentPhase.type == GamePhaseType.Purchase) 
		{
			if (!Util.isNullOrEmpty (selectedStack)) 
			{
				if (selectedStack.isInProduction () == TriStateBool.False || selectedStack.isInProduction () == TriStateBool.Maybe) 
				{
					addButton (typeof(CancelUnitProductionActionButton), selectedStack);
				}
			}
			return;
		}

		// Land is tested before Sea, so a stack with both move domains gets only the land actions.
		// The air branch is reached only when the region is null or neither domain applies.
		Region r = GM.regions.regionWith (stack [0], false, false);
		if (r != null && stack.hasMoveDomain (DomainType.Land)) 
		{
			// Splitting needs a selection that is a proper subset of the stack, no immobile units,
			// a region of matching domain, the matching movement phase, and no battle in that
			// region.
			if (GM.phases.currentPhaseType == GamePhaseType.LandMovement && r.domain == DomainType.Land && !r.isInBattle && !(sameStack || nullSelectedStack) && !hasImmobile) 
			{
				addButton (typeof(SplitStackActionButton), selectedStack);
			}
			if (GM.currentPlayer.nationSide.canEntrench && !stack.hasMoved() && !stack.insideHost && r.domain == DomainType.Land) 
			{
				addButton (typeof(EntrenchedUnitActionButton), stack);
			}
			if (stack.hasCamouflage() && r.allowsStackToHide(stack) && (nullSelectedStack || sameStack))
			{
				addButton (typeof(CamouflageActionButton), stack);
			}
			if (stack.isHidden() && stack.canAttackHidden() && stackHasAttackableEnemy(stack, ownerSide, r)) 
			{
				addButton (typeof(HiddenAttackActionButton), stack);
			}
		} 
		else if (r != null && stack.hasMoveDomain (DomainType.Sea)) 
		{
			if (GM.phases.currentPhaseType == GamePhaseType.NavalMovement && r.domain == DomainType.Sea && !r.isInBattle && !(sameStack || nullSelectedStack) && !hasImmobile) 
			{
				addButton (typeof(SplitStackActionButton), selectedStack);
			} 
			if (stack.hasCamouflage() && r.allowsStackToHide(stack) && (nullSelectedStack || sameStack))
			{
				addButton (typeof(CamouflageActionButton), stack);
			}
			if (stack.isHidden() && stack.canAttackHidden() && stackHasAttackableEnemy(stack, ownerSide, r)) 
			{
				addButton (typeof(HiddenAttackActionButton), stack);
			}
		}
		else if (stack.hasMoveDomain (DomainType.Air)) 
		{
			if (GM.phases.currentPhaseType == GamePhaseType.AerialMovement || GM.phases.currentPhaseType == GamePhaseType.AerialDefenseMovement) 
			{
				if (!(sameStack || nullSelectedStack) && !hasImmobile && r != null && !r.isInBattle) 
				{
					addButton (typeof(SplitStackActionButton), selectedStack);
				}
			}
			if ( GM.currentPhase.type == GamePhaseType.AerialMovement && !GM.currentScenario.sRule_disableStrategicBombing )
			{
				// Bombing applies to the whole stack when nothing is selected, and otherwise to
				// the selection. updateUnitViews refreshes the panel after the button is used.
				if (nullSelectedStack && stack.canGoBombing())
				{
					addButton (typeof(StrategicBombingActionButton), stack, updateUnitViews);
				}
				else if (!Util.isNullOrEmpty (selectedStack) && selectedStack.canGoBombing()) 
				{
					addButton (typeof(StrategicBombingActionButton), selectedStack, updateUnitViews);
				}
			}

			if (GM.phases.currentPhaseType == GamePhaseType.AerialMovement || GM.phases.currentPhaseType == GamePhaseType.AerialDefenseMovement)
			{
				if (r != null && r.domain == DomainType.Land)
				{
					if (nullSelectedStack && stack.isHelicopterStack()) 
					{
						addButton (typeof(HelicopterReturnActionButton), stack);
					}
					else if (!Util.isNullOrEmpty(selectedStack) && selectedStack.isHelicopterStack())
					{
						addButton (typeof(HelicopterReturnActionButton), selectedStack);
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Matches the UnitStackDelegate shape used as a button callback; it ignores the stack and
	/// refreshes everything.
	/// </summary>
	public void updateUnitViews(UnitStack stack)
	{
		update();
	}

	/// <summary>
	/// Returns true at the first stack in the region that is not owned by the attacker's side, is
	/// not hidden, and passes GM.units.CanAttack for the two main move domains. Null arguments or
	/// no stack lists give false.
	/// </summary>
	public bool stackHasAttackableEnemy(UnitStack attackers, NationSide attackerSide, Region region)
	{
		if(attackers == null || attackerSide == null || region == null)
		{
			return false;
		}

		List<UnitStackList> stackLists = region.stacks(false);
		if(stackLists == null)
		{
			return false;
		}
			
		UnitStackList stackList;
		UnitStack stack;

		int count = stackLists.Count;
		for(int i = 0; i < count; ++i)
		{
			stackList = stackLists[i];
			if (stackList != null) 
			{
				stack = stackList.ToUnitStack ();
				if (!attackerSide.owns (stack) && !stack.isHidden() && GM.units.CanAttack (attackers, stack.mainMoveDomain, attackers.mainMoveDomain))
				{
					return true;
				}
			}
		}

		return false;
	}

	public void sortByPrice(bool cheaperFirst = true)
	{
		if (unitStackCtnrSelectedView == null) 
		{
			return;
		}
		unitStackCtnrSelectedView.sortByPrice (cheaperFirst);
	}

	public void sortByDomain()
	{
	}

	public void sortByNation()
	{
	}

	/// <summary>
	/// Loads the action-button prefab under buttonRoot as a placeholder slot. It returns null when
	/// there is no root or the prefab fails to load.
	/// </summary>
	protected UnitActionButton createEmptyButton()
	{
		if (buttonRoot == null) 
		{
			return null;
		}

		GameObject scriptObject = MonoSingleton<AssetManager>.Instance.loadPrefab (PathGameData.PrefabsUnitActionButtonPath, false);
		if (scriptObject == null) 
		{
			return null;
		}

		// Prefers an existing DummyActionButton. A prefab that carries another UnitActionButton
		// has it queued for destruction, and one that carries none gets a dummy added.
		UnitActionButton actionButton = scriptObject.GetComponent<DummyActionButton> ();
		if (actionButton == null) 
		{
			actionButton = scriptObject.GetComponent<UnitActionButton> ();
			if (actionButton != null) 
			{
				GameObject.Destroy (actionButton);
			} 
			else 
			{
				actionButton = scriptObject.AddComponent (typeof(DummyActionButton)) as DummyActionButton;
			}
		}

		if (actionButton == null) 
		{
			return null;
		}
		actionButton.update (null);
		actionButton.show (true);
		// Passing false keeps the prefab's local layout values instead of preserving its world
		// position under the new parent.
		scriptObject.transform.SetParent (buttonRoot, false);


		return actionButton;
	}

	/// <summary>
	/// Turns the first placeholder child into a button of the given type, bound to the stack and
	/// the optional click callback. When no placeholder is left, nothing is added.
	/// </summary>
	protected void addButton(System.Type actionButton, UnitStack stack, CommonDelegates.UnitStackDelegate onClick = null)
	{
		Transform buttonRootTransform = buttonRoot;
		int count = buttonRootTransform.childCount;
		UnitActionButton dummy = null;

		for (int i = 0; i < count; ++i) 
		{
			dummy = buttonRootTransform.GetChild (i).GetComponent<DummyActionButton> ();
			if (dummy == null) 
			{
				continue;
			}

			// DestroyImmediate removes the dummy at once, so later GetComponent calls in the same
			// frame see only the new button.
			GameObject.DestroyImmediate (dummy);
			UnitActionButton actButton = buttonRootTransform.GetChild (i).gameObject.AddComponent (actionButton) as UnitActionButton;
			actButton.update (stack);
			actButton.onClickCallback = onClick;
			return;
		}
	}

	/// <summary>
	/// Walks the children backwards and replaces each real action button with a fresh placeholder
	/// showing no stack. Children that are already placeholders are kept.
	/// </summary>
	protected void resetButtons()
	{
		Transform buttonRootTransform = buttonRoot;
		UnitActionButton button = null;

		for (int i = (buttonRoot == null ? 0 : buttonRootTransform.childCount) - 1; i >= 0; --i) 
		{
			button = buttonRootTransform.GetChild (i).GetComponent<UnitActionButton> ();
			if (button is DummyActionButton) 
			{
				continue;
			}

			GameObject.DestroyImmediate (button);
			buttonRootTransform.GetChild (i).gameObject.AddComponent<DummyActionButton> ().update (null);
		}
	}

	protected int buttonCount
	{
		get
		{
			if (buttonRoot == null) 
			{
				return 0;
			}

			return buttonRoot.childCount;
		}
	}

	/// <summary>
	/// The external handler runs first. The buttons and the loaded-units container are then rebuilt
	/// from the new selection.
	/// </summary>
	protected void onUnitClickedLocal(GUIUnitStack unit, PointerEventData data)
	{
		if (onUnitClicked != null)
		{
			onUnitClicked (unit, data);
		}

		if (unitStackCtnrSelectedView == null) 
		{
			return;
		}

		if (multiSelectionAllowed) 
		{
			updateButtons (unitStackCtnrSelectedView.stackHighlighted ());
		} 
		else 
		{
			updateButtons (unitStackCtnrSelectedView.stackSelected);
		}

		updateLoadedGUI ();
	}

	protected void onUnitClickedAltLocal(GUIUnitStack unit, PointerEventData data)
	{
		if (onUnitClickedAlt != null)
		{
			onUnitClickedAlt (unit, data);
		}
	}
		

	protected void unitStackCtnrSelectedViewBeginDrag(GUIUnitStack stack, PointerEventData data)
	{
		if (onUnitSelectedBeginDrag != null) 
		{
			onUnitSelectedBeginDrag (stack, data);
		}
	}

	protected void unitStackCtnrSelectedViewDrag(GUIUnitStack stack, PointerEventData data)
	{
		if (onUnitSelectedDrag != null) 
		{
			onUnitSelectedDrag (stack, data);
		}
	}

	/// <summary>
	/// Buttons and size are refreshed before the external end-drag handler runs, so that handler
	/// sees the container after the drop.
	/// </summary>
	protected void unitStackCtnrSelectedViewEndDrag(GUIUnitStack stack, PointerEventData data)
	{
		if (unitStackCtnrSelectedView != null) 
		{
			updateButtons (unitStackCtnrSelectedView.stackSelected);
			updateSize ();
			if(unitStackCtnrSelectedView.count == 0 && hideIfEmptyAfterDrag)
			{
				show (false, true);
			}
		}

		if (onUnitSelectedEndDrag != null) 
		{
			onUnitSelectedEndDrag (stack, data);
		}
	}

	protected void unitStackCtnrSelectedLoadedViewBeginDrag(GUIUnitStack stack, PointerEventData data)
	{
		if (onUnitLoadedBeginDrag != null) 
		{
			onUnitLoadedBeginDrag (stack, data);
		}
	}

	protected void unitStackCtnrSelectedLoadedViewDrag(GUIUnitStack stack, PointerEventData data)
	{
		if (onUnitLoadedDrag != null) 
		{
			onUnitLoadedDrag (stack, data);
		}
	}

	protected void unitStackCtnrSelectedLoadedViewEndDrag(GUIUnitStack stack, PointerEventData data)
	{
		updateSize ();
		if (onUnitLoadedEndDrag != null) 
		{
			onUnitLoadedEndDrag (stack, data);
		}
	}

	/// <summary>
	/// Does nothing when the state is unchanged. A reveal requested during a resize is dropped and
	/// the flag stays false, so a later updateLoadedGUI can try again.
	/// </summary>
	protected void showLoadedGUI(bool state)
	{
		if (unitStackCtnrSelectedLoadedView == null || loadedUnitsGUIVisible == state) 
		{
			return;
		}

		if (state && isResizing) 
		{
			return;
		}

		loadedUnitsGUIVisible = state;

		Vector3 scale = state ? Vector3.one : Vector3.zero;
		unitStackCtnrSelectedLoadedView.transform.DOScale (scale, 0.2f);
		updateSize ();
	}

	/// <summary>
	/// Shows the loaded container only when exactly one stack is highlighted and its first unit is
	/// a transport. The container is filled with that transport's cargo, or emptied when it carries
	/// none. Highlighting two stacks, for example, hides it.
	/// </summary>
	public void updateLoadedGUI()
	{
		if (unitStackCtnrSelectedView == null || unitStackCtnrSelectedLoadedView == null) 
		{
			showLoadedGUI(false);
			return;
		}

		List<GUIUnitStack> stackViews = unitStackCtnrSelectedView.stackViewHighlighted();
		if (stackViews.Count != 1 || Util.isNullOrEmpty(stackViews[0].stack) || !stackViews[0].stack[0].IsTransport) 
		{
			showLoadedGUI(false);
			return;
		}

		Unit transport = stackViews [0].stack [0];
		if (Util.isNullOrEmpty (transport.TransportedUnits)) 
		{
			unitStackCtnrSelectedLoadedView.reset ();
		} 
		else 
		{
			unitStackCtnrSelectedLoadedView.AddStack (transport.TransportedUnits);
		}

		showLoadedGUI (true);
	}

	/// <summary>
	/// With autoResize, width is the larger of the selected width plus controls and padding and the
	/// loaded width plus padding. With preferred sizes of 400 and 520 that is max(400+100+6, 520+6)
	/// = 526. Height is 200 with the loaded container visible, otherwise 100.
	/// </summary>
	public void updateSize()
	{
		if (autoResize) 
		{
			float size = unitStackCtnrSelectedView.preferredSize (minDisplayedUnits, maxDisplayedUnits) + (controlsWidth + containerWidthPadding);
			float loadedSize = 0;
			if (loadedUnitsGUIVisible && unitStackCtnrSelectedLoadedView != null) 
			{
				loadedSize = unitStackCtnrSelectedLoadedView.preferredSize (minDisplayedUnits, maxDisplayedUnits);
				loadedSize += containerWidthPadding;
			}

			float maxSize = Math.Max(size, loadedSize);
			if (rectTransform != null) 
			{
				Vector2 newPos = new Vector2(maxSize, loadedUnitsGUIVisible ? sizeWithLoaded.y : sizeWithoutLoaded.y);

				if (UnityUtil.IsActiveAndPlaying(sizeTweener))
				{
					sizeTweener.Kill ();
					sizeTweener = null;
				}

				// these will be restored when the sizeTweener OnComplete is called
				unitStackCtnrSelectedView.updateArrows = false;
				if (unitStackCtnrSelectedLoadedView != null)
				{
					unitStackCtnrSelectedLoadedView.updateArrows = false;
				}
					
				// Arrow updates stay off for the whole tween, and onSizeDoneUpdating turns them
				// back on at the final size.
				sizeTweener = rectTransform.DOSizeDelta (newPos, tweenDurationShowlist).OnComplete (onSizeDoneUpdating);
			}
		}
		else
		{
			// for non auto resizing viewers, update size but no need for safety time flags to be reset
			if (rectTransform != null)
			{
				rectTransform.DOSizeDelta (loadedUnitsGUIVisible ? sizeWithLoaded : sizeWithoutLoaded, 0.2f);
			}
		}
	}

	/// <summary>
	/// Runs when the auto-resize tween completes. It re-enables arrows on both containers and
	/// redraws their frames at the new size.
	/// </summary>
	protected void onSizeDoneUpdating()
	{
		// restores flags
		unitStackCtnrSelectedView.updateArrows = true;
		unitStackCtnrSelectedView.updateFrame();
		if (unitStackCtnrSelectedLoadedView) 
		{
			unitStackCtnrSelectedLoadedView.updateArrows = true;
			unitStackCtnrSelectedLoadedView.updateFrame();
		}
	}


}
