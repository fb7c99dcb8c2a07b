/*
 * Runs a list of selection requests one at a time, where each request asks for regions, stacks,
 * structures or units. init must come before start. start hooks the map and stack-container click
 * callbacks and calls initNextRequest. initNextRequest closes the previous request, moves to the
 * next index, skips requests it can fill by itself, and marks the views that can be picked. Clicks
 * toggle items in the current request, and the confirm button calls initNextRequest again. When
 * the selecting side is played by a CardsAI, the AI fills the request and a chain of Invoke steps
 * zooms to each choice and highlights it before advancing. After the last request, everything is
 * unhooked and the completion callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;

public class UserSelectionRequestManager : MonoBehaviour
{
	/// <summary>
	/// Highlight colour for stacks that are picked, whether by a click or by the AI chain.
	/// </summary>
	private Color selectedColor = SharedData.mapSelectedColor;

	/// <summary>
	/// Seconds waited between AI display steps; every Invoke in the AI chain uses it.
	/// </summary>
	private const float PRESELECTION_DELAY = 1.0f;

	private List<UserSelectionRequest> selectionRequests;
	private CommonDelegates.VoidDelegate completionCallback;

	private GUITextArrowButton confirmButton;
	private UnitStackContainerView stackContainer;

	/// <summary>
	/// Starts at -1, so the first initNextRequest increments it to index 0.
	/// </summary>
	private int requestIndex;
	private UserSelectionRequest curRequest;

	/// <summary>
	/// Each selected-view list is created when a request of its type begins and set back to null by
	/// resetUIState. The click handlers only run for the active type, which is when their list
	/// exists.
	/// </summary>
	private List<RegionAnchorUnitView> selectedStackViews;
	private List<RegionAnchorStructureView> selectedStructureViews;
	private List<RegionView> selectedRegionViews;

    // AI Preselected Views (to be Cleaned)
    private List<RegionAnchorUnitView> unitViewsToClean;
    /// <summary>
    /// Paired with unitViewsToClean: these are the temporary views made by outOfStructure and their
    /// region views. resetUIState destroys the views, then refreshes the anchors of the regions.
    /// </summary>
    private List<RegionView> regionViewsToClean;
    /// <summary>
    /// Every stack view marked selectable for the current Stacks request. It is reset in
    /// resetUIState and searched by the AI chain to find the view of a chosen stack.
    /// </summary>
    private List<RegionAnchorUnitView> selectableStackViews;
    private List<GUIUnitStack> selectedUnitViews;
    /// <summary>
    /// Selection of the last request that had enough items. The next request filters with it when
    /// filterWithPrevSelection is set; it is cleared when the sequence ends.
    /// </summary>
    private IList previousSelection;

    // Computer Selection Meta Data
    private Dictionary<NationSide, CardsAI> cardsAIs;

	// Unit View Selection
	private bool showUnitChoice = false;
	/// <summary>
	/// Set for each request. When true, updateButton shows only the title and leaves the button's
	/// interactable state alone.
	/// </summary>
	private bool isAI = false;

    // AI preselection
    private Queue<UnitStackList> stacksToZoomTo;
    /// <summary>
    /// Queues consumed by the AI display chain, one item per zoom step.
    /// </summary>
    private Queue<Structure> structuresToZoomTo;
    private Queue<Region> regionsToZoomTo;
    private RegionAnchorUnitView selectedStackView;
    private RegionAnchorStructureView selectedStructureView;

	/// <summary>
	/// Only stores the references; nothing is hooked until start. A null request list, callback or
	/// button makes start return without doing anything.
	/// </summary>
	public void init(List<UserSelectionRequest> requests, CommonDelegates.VoidDelegate callback, GUITextArrowButton button, UnitStackContainerView container)
	{
		selectionRequests = requests;
		completionCallback = callback;
		confirmButton = button;
		stackContainer = container;
	}

    public void setCardsAIs(Dictionary<NationSide, CardsAI> cardsAIs)
    {
        this.cardsAIs = cardsAIs;
    }

	/// <summary>
	/// Hooks the listeners and begins the sequence. Any earlier map click handlers are replaced,
	/// not added to.
	/// </summary>
	public void start()
	{
		Map m = GM.gameScene.map;

		if (selectionRequests == null || completionCallback == null || confirmButton == null)
		{
			return;
		}
		// Units and EngagedUnits requests need a stack container to show units in, so start gives
		// up if one is missing.
		if (stackContainer == null && selectionRequests.FindAll(r => (r.type == SelectionRequestType.EngagedUnits || r.type == SelectionRequestType.Units)).Count > 0)
		{
			// not enough parameter!
			return;
		}

		m.onRegionClicked = onRegionClicked;
		m.onStructureClicked = onStructureClicked;
		m.onUnitStackClicked = onStackClicked;

		if (stackContainer != null)
		{
			stackContainer.onUnitClicked = onUnitClicked;
			stackContainer.multiSelectionAllowed = true;
		}

		// Confirming simply advances to the next request. The AI path reaches the same method
		// through validateSelectionAI.
		confirmButton.removeAllListeners();
		confirmButton.addListener(initNextRequest);	// Just use the same callback... heh

		// With no current request, initNextRequest has nothing to close and moves straight to
		// index 0.
		requestIndex = -1;
		curRequest = null;

		initNextRequest();
	}

	/// <summary>
	/// Closes the current request, picks the next usable one, prepares the views for its type, and
	/// then either enables human input or hands the request to the AI.
	/// </summary>
	private void initNextRequest()
	{
        RegionController rML = GM.sc.Regions;
		Map m = GM.gameScene.map;
        var regCount = rML.count;

		// resetUIState runs before curRequest changes because it undoes view changes based on the
		// old request's type.
		showUnitChoice = false;

		// Reset old state
		resetUIState();

		bool forceFinish = false;

		if (curRequest != null)
		{
			// The request's callback and previousSelection are only updated when the request has
			// enough items; otherwise the older previousSelection stays.
			if (curRequest.hasEnoughItems)
			{
				if (curRequest.onSelectionOverCallback != null)
				{
					curRequest.onSelectionOverCallback();
				}

				previousSelection = curRequest.getSelection();
			}
			// The effect that created the request can stop the whole sequence after any request.
			if (curRequest.originEffect != null && !curRequest.originEffect.continueAfterSelection(curRequest))
			{
				forceFinish = true;
			}
		}

		requestIndex++;

		// The sequence also ends here whenever stackContainer is null, whatever the request types.
		if (forceFinish || selectionRequests == null || requestIndex == selectionRequests.Count || stackContainer == null)
		{
			// Request end
			if (stackContainer != null)
			{
				stackContainer.onUnitClicked = null;
			}
			previousSelection = null;
			confirmButton.removeAllListeners();
			confirmButton.show(false, true);
			resetMapListeners();

			// clear nulls confirmButton and stackContainer, so a new sequence needs init again
			// before start.
			clear();

			// The field is nulled before the call, so the callback fires once per sequence, and a
			// callback that calls init again keeps its new callback.
			CommonDelegates.VoidDelegate callback = completionCallback;
			completionCallback = null;

			if (callback != null)
			{
				callback();
			}
			return;
		}

		curRequest = selectionRequests[requestIndex];

		// A null entry is skipped by recursing to the next index.
		if (curRequest == null)
		{
			// Shouldn't happen but some index missmatch may occur
			initNextRequest();
			return;
		}

		if (curRequest.filterWithPrevSelection)
		{
			curRequest.filterSelectableUnits(previousSelection);
		}

		// Example: minSelectedItems 2 with numSelectable 2 selects both items and moves on at
		// once, without showing any UI. A request with nothing selectable and a minimum of 0 is
		// also skipped this way.
		if (curRequest.minSelectedItems >= curRequest.numSelectable)
		{
			// Not enough items to choose from, immediately validate
			curRequest.selectAllItems();
			initNextRequest();
			return;
		}

		// We normally set who is selecting the card in the request, otherwise we deduce from the current player
		NationSide playerNationSide = curRequest.selectingSide;
		if (playerNationSide == null) 
		{
			playerNationSide = GM.sc.Players.current.nationSide;
		}

		switch (curRequest.type)
		{
			// Region Request
			case SelectionRequestType.Regions:

				// A null list means every enabled region with a view is selectable; the rest are
				// marked NotSelectable.
				List<Region> selectableRegions = curRequest.getSelectableItems() as List<Region>;

                // Make sure all regions having at least a spot to choose from are in view
                GSM.map.frameRegions(selectableRegions);

                for (int i = 0; i < regCount; i++)
                {
					Region region = rML[i];

					if (region.enabled)
					{
						RegionView rv = m.viewFor(region);

						if (rv == null)
						{
							continue;
						}

						if (selectableRegions == null || selectableRegions.Contains(region))
						{
							rv.setRegionState(RegionState.Selectable, true, false);
						}
						else
						{
							rv.setRegionState(RegionState.NotSelectable, true, false);
						}
					}
				}

				selectedRegionViews = new List<RegionView>();
				break;

			// Stack Request
			case SelectionRequestType.Stacks:

                // Prepare cleaning list
                regionViewsToClean = new List<RegionView>();
                // A null selectable list means every stack counts as selectable.
                unitViewsToClean = new List<RegionAnchorUnitView>();
                selectableStackViews = new List<RegionAnchorUnitView>();

                List<UnitStackList> selectableStacks = curRequest.getSelectableItems() as List<UnitStackList>;
				bool isAllSelectable = selectableStacks == null;
				
				for (int i = 0; i < regCount; i++)
				{
					Region region = rML[i];

					if (region.enabled)
					{
						RegionView rv = m.viewFor(region);

						if (rv == null)
						{
							continue;
						}

						// Structures
						Structure structure = region.structure;

						if (structure != null)
						{
							// Stacks inside a structure are looked up separately from the region's
							// ordinary unit views.
							if (!Util.isNullOrEmpty(structure.Stacks))
							{
							    UnitStackList stack;

								if (isAllSelectable)
								{
									stack = structure.Stacks;
								}
								else
								{
									// A selectable stack belongs to this structure when the
									// structure's stacks contain its first unit.
									stack = selectableStacks.Find(s => structure.Stacks.contains(s.firstUnit));
								}

								if (!Util.isNullOrEmpty(stack))
								{
									RegionAnchorUnitView view = rv.unitViewFor(stack.ToUnitStack());

									// When there is no visible view, a temporary view is made and
									// recorded so resetUIState can destroy it and refresh the
									// region.
									if (view == null)
									{
										// Temporary view since the stack is fortified and not visible
										view = rv.outOfStructure(stack.ToUnitStack());

										if (view != null)
										{
											// Clean up after use
											unitViewsToClean.Add(view);
											regionViewsToClean.Add(rv);
										}
									}

									if (view != null)
									{
										view.setSelectable(true);

										selectableStackViews.Add(view);
									}
								}
							}
						}

						// Units
						List<RegionAnchorUnitView> views = rv.UnitViews();

						if (views != null)
						{
							for (int k = 0; k < views.Count; k++)
							{
								// Ordinary unit views are matched by their whole stack list.
								if(isAllSelectable || selectableStacks.Contains(views[k].stacks))
								{
									views[k].setSelectable(true);

									selectableStackViews.Add(views[k]);
								}
							}
						}
					}
				}

				selectedStackViews = new List<RegionAnchorUnitView>();
				break;

			// Structure Request
			case SelectionRequestType.Structures:

				// Structure views are made selectable but not shown as info; resetUIState turns
				// showInfosStructure back on.
				List<Structure> selectableStructures = curRequest.getSelectableItems() as List<Structure>;
				// Map only show "selectable" structure views, but we still want to show infos about buildings
				// for this reason, these are not selectable view, but the useful infos (Portal) are shown.
				m.showInfosStructure = false;

				for (int i = 0; i < selectableStructures.Count; i++)
				{
					Structure structure = selectableStructures[i];

					// No way to get a struct view by struct, hence this quite cumbersome stuffs
					Region region = rML.withStructure(structure);

					if (region == null)
					{
						continue;
					}

					RegionView rv = m.viewFor(region);

					if (rv == null)
					{
						continue;
					}

					// Structures are reached through their region's view, because the map is
					// looked up by region.
					RegionAnchorStructureView structureView = rv.structureView();

					if (structureView != null)
					{
						structureView.setSelectable(true);
					}
				}

				selectedStructureViews = new List<RegionAnchorStructureView>();
				break;

			// Unit request
			case SelectionRequestType.Units:

				// The selectable units are wrapped in a single UnitStack so the container can
				// display them as one stack.
				UnitStack selectableStack = new UnitStack(curRequest.getSelectableItems() as List<Unit>);
				showUnitChoice = true;

				// Quick fix to force player to select an AI unit if there's some in stack
				if (cardsAIs != null && cardsAIs.ContainsKey(playerNationSide))
				{
					// When the side has a CardsAI and none of these units count as not-AI for the
					// human players, the container and the confirm button are not shown for this
					// request.
					if (selectableStack.getNotAIUnits(GM.players.humanPlayerList).count == 0)
					{
						// It's all AI units... let him pick
						showUnitChoice = false;
					}
				}

				if (showUnitChoice)
				{
					// Add Stack to container
					stackContainer.AddStack(selectableStack, false);
					stackContainer.show(true);

					selectedUnitViews = new List<GUIUnitStack>();
				}
				break;
		}

		// If we need to show some unit in picture in picture along the request unit selection
		if (Util.isNotEmpty(curRequest.unitsToShow) && curRequest.type != SelectionRequestType.Units)
		{
			stackContainer.AddStack(curRequest.unitsToShow);
			stackContainer.show(true);
		}
			

		// A Units request with no visible choice gets no confirm button.
		if (curRequest.type != SelectionRequestType.Units || showUnitChoice)
		{
			// Prepare UI
			confirmButton.gameObject.SetActive(true);
			// The button starts disabled; updateButton enables it once the request has enough
			// items.
			confirmButton.setInteractable(false,false);
			confirmButton.setSide(playerNationSide);
			confirmButton.showSideFlag(true);

			updateButton();
		}
			

        Player targetPlayer = GM.players.with(playerNationSide);

        // If AI FIGHT!
        if (cardsAIs != null && cardsAIs.ContainsKey(playerNationSide) && targetPlayer != null && (targetPlayer.isComputer || GM.sc.isEmailHuman(targetPlayer)) )
		{
			sendRequestToAI(playerNationSide);

			isAI = true;

			// Stops the human from picking units while the AI's choice is displayed.
			stackContainer.selectionAllowed = false;
		}
		else
		{
			isAI = false;

			if (curRequest.type == SelectionRequestType.Units)
			{
				stackContainer.selectionAllowed = true;
			}
			else if (curRequest.type == SelectionRequestType.Regions || curRequest.type == SelectionRequestType.Stacks || curRequest.type == SelectionRequestType.Structures)
			{
				// Map clicks are enabled only for human map-based requests; resetUIState turns
				// them off again.
				m.setRegionInteractions(true, true);
			}
		}
	}

	/// <summary>
	/// Example: min 1 and max 3 give "1-3", while min and max both 2 give "2". The title must hold
	/// a {0} placeholder for this text. For humans, the current count appears on a second line.
	/// </summary>
	private void updateButton()
	{
		if (curRequest == null)
		{
			return;
		}

		string minMaxNum = ((curRequest.minSelectedItems == curRequest.maxSelectedItems) ? 
			curRequest.minSelectedItems.ToString() : string.Format("{0}-{1}", curRequest.minSelectedItems, curRequest.maxSelectedItems));

		if (!isAI)
		{
			confirmButton.setText(string.Format(curRequest.title, minMaxNum) + "\n" + string.Format("({0})", curRequest.numSelected));

			if (curRequest.hasEnoughItems)
			{
				confirmButton.setInteractable(true, false);
			}
			else
			{
				confirmButton.setInteractable(false, false);
			}
		}
		else
		{
			confirmButton.setText(string.Format(curRequest.title, minMaxNum));
		}
	}

	/// <summary>
	/// Abandons the current request without running the completion callback. Map listeners are
	/// removed, but the stored requests and the button listener stay.
	/// </summary>
	public void cancel()
	{
		requestIndex = -1;

		resetUIState();

		curRequest = null;

		resetMapListeners();
	}

	/// <summary>
	/// Always turns off region interactions. The per-type undo, the temporary-view cleanup and
	/// hiding the button only happen when a request is current.
	/// </summary>
	private void resetUIState()
	{
		RegionController rML = GM.sc.Regions;
		Map m = GM.gameScene.map;
		m.setRegionInteractions(false, true);

		if (curRequest == null)
		{
			return;
		}

		switch (curRequest.type)
		{
		case SelectionRequestType.Regions:

			int count = rML.count;

			for (int i = 0; i < count; i++)
			{
				Region region = rML[i];

				if (region.enabled)
				{
					RegionView rv = m.viewFor(region);

					if (rv == null)
					{
						continue;
					}

					rv.setRegionState(RegionState.None, true, false);

				}
			}

			selectedRegionViews = null;
			break;

		case SelectionRequestType.Stacks:
                // Both the selected and the selectable stack views are reset, because the selected
                // ones are also in the selectable list or are temporary views.
                if (selectedStackViews != null)
                {
                    for (int i = 0; i < selectedStackViews.Count; i++)
                    {
                        if (selectedStackViews[i] != null) selectedStackViews[i].setSelectable(false);
                    }
                }
                if (selectableStackViews != null)
                {
                    for (int i = 0; i < selectableStackViews.Count; i++)
                    {
                        if (selectableStackViews[i] != null) selectableStackViews[i].setSelectable(false);
                    }
                }

                selectedStackView = null;
				selectedStackViews = null;
				selectableStackViews = null;
				break;

			case SelectionRequestType.Structures:

				List<Structure> selectableStructures = curRequest.getSelectableItems() as List<Structure>;

				for (int i = 0; i < selectableStructures.Count; i++)
				{
					Structure structure = selectableStructures[i];
					Region region = rML.withStructure(structure);

					if (region == null)
					{
						continue;
					}

					RegionView rv = m.viewFor(region);

					if (rv == null)
					{
						continue;
					}

					RegionAnchorStructureView structureView = rv.structureView();

					if (structureView != null)
					{
						structureView.setSelectable(false);
						// No need to unselect them, they will disappear anyway
					}
				}

				m.showInfosStructure = true;

				selectedStructureViews = null;
				break;

			case SelectionRequestType.Units:
				stackContainer.clear();
				selectedUnitViews = null;
				break;
		}

        // Clean temp stack views
        if (!ListUtil.isNullOrEmpty(unitViewsToClean))
        {
            // Temporary views from outOfStructure are destroyed immediately, not at the end of the
            // frame.
            for (int i = 0; i < unitViewsToClean.Count; i++)
            {
                unitViewsToClean[i].DestroyViewImmediate(true);
            }
            unitViewsToClean = null;
        }

        // Update stack view in case temporary views did not fit th stack
        if (!ListUtil.isNullOrEmpty(regionViewsToClean))
        {
            // The affected regions re-lay out their unit anchors now that the temporary views are
            // gone.
            for (int i = 0; i < regionViewsToClean.Count; i++)
            {
                regionViewsToClean[i].updateUnitAnchorsView(false);
            }
            regionViewsToClean = null;
        }

        // Null-conditional calls let this run after clear has nulled confirmButton, for example
        // through cancel.
        confirmButton?.gameObject.SetActive(false);
		confirmButton?.setInteractable(false, false);
		confirmButton?.showSideFlag(false);
	}


	/// <summary>
	/// Toggles a region in the current request. Example with max 1: A is selected and B is clicked,
	/// so A goes back to Selectable, is unselected, and B becomes Selected.
	/// </summary>
	private void onRegionClicked(RegionView rv, PointerEventData data)
	{
		if (rv == null || curRequest == null || curRequest.type != SelectionRequestType.Regions)
		{
			return;
		}

		if (selectedRegionViews.Contains(rv))
		{
			rv.setRegionState(RegionState.Selectable, true, false);
			curRequest.unselectItem(rv.region);

			selectedRegionViews.Remove(rv);
		}
		else
		{
			// Replacement only applies to single-choice requests that are full; for larger
			// maximums the click is simply refused once the request is full.
			if (curRequest.isFull && curRequest.maxSelectedItems == 1 && selectedRegionViews.Count == 1)
			{
				RegionView oldRv = selectedRegionViews[0];
				oldRv.setRegionState(RegionState.Selectable, true, false);
				curRequest.unselectItem(oldRv.region);

				selectedRegionViews.Clear();
			}

			// If the request rejects the item, the view is left as it was.
			if (curRequest.selectItem(rv.region))
			{
				selectedRegionViews.Add(rv);
				rv.setRegionState(RegionState.Selected, true, false);
			}
		}

		updateButton();
	}
	
	private void onStructureClicked(RegionAnchorStructureView structureView)
	{
		if (structureView == null || curRequest == null || curRequest.type != SelectionRequestType.Structures)
		{
			return;
		}

        Structure structure = structureView.structure;
		if (selectedStructureViews.Contains(structureView))
		{
			structureView.setSelected(false);
			curRequest.unselectItem(structure);

			selectedStructureViews.Remove(structureView);
		}
		else
		{
			if (curRequest.isFull && curRequest.maxSelectedItems == 1 && selectedStructureViews.Count == 1)
			{
				RegionAnchorStructureView oldRv = selectedStructureViews[0];
				oldRv.setSelectable(true);
				curRequest.unselectItem(oldRv.structure);

				selectedStructureViews.Clear();
			}

			// Add for check up
			if (curRequest.selectItem(structureView.structure))
			{
				selectedStructureViews.Add(structureView);
				structureView.setSelected(true);
			}

		}

		updateButton();
	}

	private void onStackClicked(RegionAnchorUnitView stackView)
	{
		if (stackView == null || curRequest == null || curRequest.type != SelectionRequestType.Stacks)
		{
			return;
		}

		UnitStackList stack = stackView.stacks;

		if (selectedStackViews.Contains(stackView))
		{
			stackView.setSelectable(true);
			curRequest.unselectItem(stack);

			selectedStackViews.Remove(stackView);
		}
		else
		{
			if (curRequest.isFull && curRequest.maxSelectedItems == 1 && selectedStackViews.Count == 1)
			{
				RegionAnchorUnitView oldSv = selectedStackViews[0];
				oldSv.setSelectable(true);
				curRequest.unselectItem(oldSv.stacks);

				selectedStackViews.Clear();
			}

			if (curRequest.selectItem(stackView.stacks))
			{
				selectedStackViews.Add(stackView);
				// A picked stack is shown with selectedColor and flashing, the same as in the AI
				// display.
				stackView.SetHighlighted(true, selectedColor);
                stackView.SetFlashing(true);
			}
		}

		updateButton();
	}

    private void onUnitClicked(GUIUnitStack unitView, PointerEventData data)
    {
        Unit unit;
        // Only the first unit of the clicked stack is used; views with an empty stack are ignored.
        if (unitView == null || curRequest == null || curRequest.type != SelectionRequestType.Units || unitView.stack.count < 1)
        {
            return;
        }
        unit = unitView.stack[0];

		if (selectedUnitViews.Contains(unitView))
		{
			curRequest.unselectItem(unit);
			selectedUnitViews.Remove(unitView);
		}
		else
		{
			if (curRequest.isFull && curRequest.maxSelectedItems == 1 && selectedUnitViews.Count == 1)
			{
				GUIUnitStack oldholder = selectedUnitViews[0];
				// In single-choice mode, the earlier unit's highlight is cleared before it is
				// replaced.
				oldholder.highlighted = false;

				curRequest.unselectItem(oldholder.stack[0]);
				selectedUnitViews.Clear();
			}

			// When the request refuses the unit, its highlight is cleared.
			if (curRequest.selectItem(unit))
			{
				selectedUnitViews.Add(unitView);
			}
			else
			{
				// sanity check
				unitView.highlighted = false;
			}
		}

		updateButton();
	}

    /// <summary>
    /// Resets the listeners on the map to not receive any event to avoid listener leaks
    /// </summary>
    private void resetMapListeners()
    {
        Map m = GM.gameScene.map;
        m.onRegionClicked = null;
        m.onStructureClicked = null;
        m.onUnitStackClicked = null;
    }

    /// <summary>
    /// Launch the AI question processing according to its Nation Side
    /// </summary>
    /// <param name="side"></param>
    private void sendRequestToAI(NationSide side)
    {
        // Has the side's CardsAI fill the request, then starts the delayed display chain for that
        // type. EngagedUnits and Cards requests get no AI handling here.
        if (side == null || curRequest == null || cardsAIs.ContainsKey(side) == false) return;

        CardsAI cardsAI = cardsAIs[side];
        if (cardsAI == null) return;
        switch (curRequest.type)
        {
            case SelectionRequestType.Regions:
				cardsAI.selectRegions(curRequest as RegionSelectionRequest);
				// Normal mode to AI choices
				selectRegionsAIPre();
				break;
            case SelectionRequestType.Stacks:
				cardsAI.selectStacks(curRequest as StackSelectionRequest);
				// Normal mode to AI choices
				selectStacksAIPre();
				break;
            case SelectionRequestType.Structures:
				cardsAI.selectStructures(curRequest as StructureSelectionRequest);
				// Normal mode to AI choices
				selectStructuresAIPre();
				break;
            case SelectionRequestType.Units:
				
				cardsAI.selectUnits(curRequest as UnitSelectionRequest);

				// Let the user select manually the unit if multiple choices
				if (showUnitChoice)
				{
					selectUnitsAIPre();
				}
				else
				{
					// Fast mode if no choice
					selectUnitsAI();
				}
					
                
                break;
            case SelectionRequestType.EngagedUnits:
            case SelectionRequestType.Cards:
                break;
            default:
                break;
        }
    }

	#region AI-specific handling
	// AI Select regions, first zoom on all possible regions, hihliths selected regions and finish
	void selectRegionsAIPre()
	{
        // Invoke finds methods by their string name, so renaming any method in this chain breaks
        // it without a compile error.
        Invoke("selectRegionsAI", PRESELECTION_DELAY);
	}
	void selectRegionsAI()
	{
		if (curRequest != null && curRequest.type == SelectionRequestType.Regions)
		{
			// The AI's chosen regions, shown one by one.
			regionsToZoomTo = new Queue<Region>(curRequest.getSelection() as List<Region>);
			selectRegionsAIRecPre();
		}
		else
		{
			Invoke("validateSelectionAI", PRESELECTION_DELAY);
		}
	}
	/// <summary>
	/// Peeks instead of dequeuing; selectRegionsAIRecPost dequeues the same region after the camera
	/// arrives. Regions without a view are dropped right away.
	/// </summary>
	void selectRegionsAIRecPre()
	{
		if (regionsToZoomTo == null || regionsToZoomTo.Count == 0)
		{
			// Nothing to do
            Invoke("validateSelectionAI", PRESELECTION_DELAY);
			return;
		}
		Region currentRegion = regionsToZoomTo.Peek();
		RegionView currentView = GSM.map.viewFor(currentRegion);
		if (currentView == null)
		{
			// No view for this region, skip it
			regionsToZoomTo.Dequeue();
			selectRegionsAIRecPre();
			return;
		}

		// The camera move calls selectRegionsAIRecPost when it finishes.
		GSM.map.moveTo(currentView.transform.position, SharedData.zoomMapExamineRegion, true, selectRegionsAIRecPost);
	}
	void selectRegionsAIRecPost()
	{
		Region nextRegion = ((regionsToZoomTo.Count == 0) ? null : regionsToZoomTo.Dequeue());
		RegionView currentView = GSM.map.viewFor(nextRegion);

		// Same situation as above (weird)
		if (currentView == null)
		{
			selectRegionsAIRecPre();
			return;
		}

		currentView.setRegionState(RegionState.Selected, true, false);

        // Loops back through the delay. An empty queue makes the Pre step schedule
        // validateSelectionAI, which advances the sequence.
        Invoke("selectRegionsAIRecPre", PRESELECTION_DELAY);
	}

	// AI Preselect stacks
	void selectStacksAIPre()
	{
        Invoke("selectStacksAI", PRESELECTION_DELAY);
	}
	void selectStacksAI()
	{
		if (curRequest != null && curRequest.type == SelectionRequestType.Stacks)
		{
			stacksToZoomTo = new Queue<UnitStackList>(curRequest.getSelection() as List<UnitStackList>);
            selectStacksAIRecPre();
		}
		else
		{
			Invoke("validateSelectionAI", PRESELECTION_DELAY);
		}
	}
	void selectStacksAIRecPre()
	{
        // The chain also ends when the request has no selectable stack views.
        if (stacksToZoomTo == null || stacksToZoomTo.Count == 0 || ListUtil.isNullOrEmpty(selectableStackViews))
        {
            Invoke("validateSelectionAI", PRESELECTION_DELAY);
            return;
        }

        // Find next stack to inspect : can be a stack gone unsteady for example
        UnitStackList stackToZoomTo = stacksToZoomTo.Dequeue();

        selectedStackView = null;
        for (int i = 0; i < selectableStackViews.Count; i++)
        {
            // The view is matched by first unit, as in the structure lookup during setup.
            if (selectableStackViews[i].stacks.firstUnit == stackToZoomTo.firstUnit)
            {
                selectedStackView = selectableStackViews[i];
                break;
            }
        }
        // If no view matches, the chain validates at once and the remaining queued stacks are not
        // shown.
        if (selectedStackView == null)
        {
            Invoke("validateSelectionAI", PRESELECTION_DELAY);
            return;
        }

		GSM.map.moveTo(selectedStackView.transform.position, SharedData.zoomMapExamineStack, true, selectStacksAIRecPost);
	}
	void selectStacksAIRecPost()
	{
		if (selectedStackView != null)
		{
			selectedStackView.SetHighlighted(true, selectedColor);
			selectedStackView.SetFlashing(true);
		}

        Invoke("selectStacksAIRecPre", PRESELECTION_DELAY);
	}

	// AI Structures
	void selectStructuresAIPre()
	{
        Invoke("selectStructuresAI", PRESELECTION_DELAY);
	}

	void selectStructuresAI()
	{
		if (curRequest != null && curRequest.type == SelectionRequestType.Structures)
		{
			structuresToZoomTo = new Queue<Structure>(curRequest.getSelection() as List<Structure>);
            selectStructuresAIRecPre();
		}
		else
		{
			Invoke("validateSelectionAI", PRESELECTION_DELAY);
		}
	}
	void selectStructuresAIRecPre()
	{
		// Cleared first so selectStructuresAIRecPost never highlights a stale view.
		selectedStructureView = null;

        if (structuresToZoomTo == null || structuresToZoomTo.Count == 0)
        {
            Invoke("validateSelectionAI", PRESELECTION_DELAY);
            return;
        }

        Structure structureToZoomTo = structuresToZoomTo.Dequeue();

        Region region = GM.sc.Regions.withStructure(structureToZoomTo);
        if (region != null)
        {
            RegionView regionView = GSM.map.viewFor(region);
            if (regionView != null)
            {
                selectedStructureView = regionView.structureView();
            }
        }
        // A structure with no region or view ends the chain, skipping any that remain in the
        // queue.
        if (selectedStructureView == null)
        {
            Invoke("validateSelectionAI", PRESELECTION_DELAY);
            return;
        }

		GSM.map.moveTo(selectedStructureView.transform.position, SharedData.zoomMapExamineStructure, true, selectStructuresAIRecPost);
	}
	void selectStructuresAIRecPost()
	{
		if (selectedStructureView != null)
		{
			selectedStructureView.setSelected(true);
			selectedStructureView.setFlashing(true);
		}

        Invoke("selectStructuresAIRecPre", PRESELECTION_DELAY);
	}

	// AI Preselect unit choice
	void selectUnitsAIPre()
	{
        Invoke("selectUnitsAI", PRESELECTION_DELAY);
    }
	/// <summary>
	/// Turns the AI's units into positions in the container. Example: selectable [u1,u2,u3] with
	/// selected [u3] gives [2]. A selected unit missing from the selectable list gives -1. The
	/// container calls validateSelectionAI when its scroll ends.
	/// </summary>
	void selectUnitsAI()
	{
		if (curRequest != null && curRequest.type == SelectionRequestType.Units && stackContainer != null && showUnitChoice)
		{
			List<Unit> selectableUnits = curRequest.getSelectableItems() as List<Unit>;
			List<Unit> selectedUnits = curRequest.getSelection() as List<Unit>;

			List<int> indexesToShow = new List<int>();

			for (int i = 0; i < selectedUnits.Count; i++)
			{
				indexesToShow.Add(selectableUnits.IndexOf(selectedUnits[i]));
			}

			stackContainer.scrollAndHighlight(indexesToShow, true, true, validateSelectionAI);
		}
		else
		{
            Invoke("validateSelectionAI", PRESELECTION_DELAY);
        }
	}

	/// <summary>
	/// Advances exactly as the confirm button does.
	/// </summary>
	void validateSelectionAI()
	{
		initNextRequest();
	}
	#endregion

	/// <summary>
	/// Drops every view and request reference, hides the container, and cancels pending AI steps.
	/// cardsAIs is kept; completionCallback is only cleared by its callers.
	/// </summary>
	private void clear()
	{
		confirmButton = null;

		stackContainer?.show(false);
		stackContainer = null;

		selectedStackView = null;
		selectedStackViews = null;
		selectedUnitViews = null;
		selectedRegionViews = null;
		selectedStructureView = null;
		selectedStructureViews = null;
		selectableStackViews = null;

		selectionRequests = null;
        // And kill any async process
        CancelInvoke();
    }

	/// <summary>
	/// Like clear, but also forgets the CardsAI map.
	/// </summary>
	public void reset()
	{
		clear();
		cardsAIs = null;
	}

	private void OnDestroy()
	{
		completionCallback = null;
	}
}
