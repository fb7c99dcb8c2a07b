/*
 * Builds the structure list, grouped by nation side, and when an entry is clicked it blinks that
 * structure on the map and moves the map to its region. UpdateScroller filters GM.structures,
 * sorts what is left, and puts a placeholder structure named sideFakeModelsName at the head of
 * each side's group. Structures without a nation go last, under their own placeholder. Awake
 * subscribes a handler so the list rebuilds whenever a structure changes nation.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

public class InfoWindowStructureList : InfoWindowList {
	// show structure behaviour
	protected VisualFXParams pShowRegionFXParams;
	
	void Awake() {
		GM.structures.OnStructureNationChangedEvent += this.OnStructureNationChanged;
	}
	private void OnDestroy() {
		// Skips unsubscribing when GlobalManager.Instance or GM.regions is null, as can happen
		// during teardown.
		if(GlobalManager.Instance != null && GM.regions != null) GM.structures.OnStructureNationChangedEvent -= this.OnStructureNationChanged;
	}
	protected void OnStructureNationChanged(Structure structure) {
		this.UpdateScroller();
	}

	//-------------------------------------------------------
	// FUNCTIONS
	//-------------------------------------------------------

	public override void OnEntryClicked(CoreModel structure) {
		if(structure == null || !(structure is Structure)) return;
		
		// Finds the region that holds the structure, then that region's view, then the structure's
		// anchor view. If any of these is missing, the click does nothing.
		Region region = GM.regions.withStructure(structure as Structure);
		RegionView rv = GSM.map.viewFor(region);
		if(rv == null) return;
		RegionAnchorStructureView raStructureView = rv.structureView();
		if(raStructureView == null) return;

		// Stops any running Blink_A effect first, so that only the clicked structure blinks.
		VisualEffectsManager.stopFX(VisualFXType.Blink_A);
		VisualEffectsManager.applyFX(raStructureView.gameObject, VisualFXType.Blink_A, this.pShowRegionFXParams, null);
		GSM.map.moveTo(rv.region.position, SharedData.zoomMapExamineRegion);
	}

	protected override void UpdateScroller() {
		List<Structure> SortedModels = GM.structures.toList;

		// Search filter
		if(!TextUtil.isNullOrEmpty(searchString)) { 
			// The name is lowered before the substring test, but searchString is not. For example,
			// "Paris" matches "par" but not "Par".
			SortedModels.RemoveAll(r => {
				return !L.str(r.name).ToLower().Contains(searchString);
			});
		}

		// keep only the structures that are on the map
		SortedModels.RemoveAll((s) => {
			// Drops structures that no region holds, so they never appear in the list.
			return GM.regions.withStructure(s) == null;
		});

		// Splits nationless structures off and sorts them by name, because the side lookup below
		// needs a nation.
		List<Structure> structuresWithoutNation = SortedModels.Where(t => t.Nation == null).ToList();
		structuresWithoutNation = structuresWithoutNation.OrderBy(s => L.str(s.name)).ToList();
		SortedModels.RemoveAll(s => s.Nation == null);

		SortedModels = SortedModels.OrderBy(
			s => L.str(GM.nationSides.sideFor(s.Nation).DisplayName)
		).ThenBy(
			s => L.str(s.Nation.name)
		).ThenBy(
			s => L.str(s.name)
		).ToList();

		// For each side in GM.nationSides order, adds a header placeholder carrying the side's
		// main nation (or else its first nation), then the sorted structures that side contains.
		// For example, sides A and B with a1, a2 and b1 give [A-header, a1, a2, B-header, b1].
		List<Structure> tempList = new List<Structure>();
		for(int i = 0; i < GM.nationSides.count; ++i) {
			Structure tempStructure = new Structure();
			tempStructure.name = sideFakeModelsName;
			NationSide side = GM.nationSides[i];
			tempStructure.Nation = side.mainNation;
			if(tempStructure.Nation == null) tempStructure.Nation = GM.nationSides[i].nations[0];
			tempList.Add(tempStructure);
			tempList.AddRange(SortedModels.Where((s) => { return side.contains(s.Nation); }));
		}
		// The trailing header has a null Nation, so its entry draws a black background.
		if(!ListUtil.isNullOrEmpty(structuresWithoutNation)) {
			Structure tempStructure = new Structure();
			tempStructure.name = sideFakeModelsName;
			tempStructure.Nation = null;
			tempList.Add(tempStructure);
			tempList.AddRange(structuresWithoutNation);
		}
		this.list = ListUtil.CastList<Structure, CoreModel>(tempList);
			
		this.pShowRegionFXParams = new VisualFXParams(0.25f);
		this.pShowRegionFXParams.loop = 4;
		this.pShowRegionFXParams.color = new Color(0,1,0,0.1f);

		this.scroller.ReloadData(0);
	}
}
