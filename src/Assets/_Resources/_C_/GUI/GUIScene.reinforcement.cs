/*
 * ReinforcementStackViewer replaces the base Awake to bind its own click and drag handlers on the
 * selected-stack view and drag handlers on the loaded-units view. It then marks the loaded-units
 * GUI visible and refreshes it, so that part of the panel shows from the start.
 */
using UnityEngine;

public class ReinforcementStackViewer : UnitStackViewer
{
	protected override void Awake()
	{
		if (unitStackCtnrSelectedView != null)
		{
			unitStackCtnrSelectedView.onUnitClicked = onUnitClickedLocal;
			unitStackCtnrSelectedView.onUnitClickedAlt = onUnitClickedAltLocal;
			unitStackCtnrSelectedView.onUnitsBeginDrag = unitStackCtnrSelectedViewBeginDrag;
			unitStackCtnrSelectedView.onUnitsDrag = unitStackCtnrSelectedViewDrag;
			unitStackCtnrSelectedView.onUnitsEndDrag = unitStackCtnrSelectedViewEndDrag;
		}

		if (unitStackCtnrSelectedLoadedView != null)
		{
			unitStackCtnrSelectedLoadedView.onUnitsBeginDrag = unitStackCtnrSelectedLoadedViewBeginDrag;
			unitStackCtnrSelectedLoadedView.onUnitsDrag = unitStackCtnrSelectedLoadedViewDrag;
			unitStackCtnrSelectedLoadedView.onUnitsEndDrag = unitStackCtnrSelectedLoadedViewEndDrag;
		}
		
		loadedUnitsGUIVisible = true;
		updateLoadedGUI();
	}
}
