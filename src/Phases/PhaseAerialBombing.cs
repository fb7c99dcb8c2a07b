/*
 * Plays out air bombing by the current player's stacks, one bomber at a time. canExecute scans
 * playable regions and keeps bombing stacks that sit over another side's region with income or a
 * producing structure; bombing stacks anywhere else have their flag cleared. applyMapModification
 * stores the map and starts the chain: nextBombedRegion resolves the bombing against a placeholder
 * land defender and moves the camera to the bomber, bombRegion plays the fire animation, and
 * onFireTerminated marks the region and moves to the next bomber. After the last one, a computer
 * player auto-passes and a human gets the next-phase button. endExecute clears the flags, merges
 * air stacks and restores the camera saved in Init.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PhaseAerialBombing : Phase {

	protected Player				pCurrentPlayer;
	protected Map					pMap;

	/// <summary>
	/// Filled by canExecute in region order and walked through by pIndexCurrentBomber; the list is
	/// created only when the first bomber is found.
	/// </summary>
	protected List<RegionAnchorUnitView> pAerialBombers;
	protected int					pIndexCurrentBomber;
	/// <summary>
	/// Camera zoom and position captured in Init and restored in endExecute.
	/// </summary>
	protected float					pOldZoom;
	protected Vector3				pOldPos;

	/// <summary>
	/// Result of the bombing last resolved by nextBombedRegion, read later by onFireTerminated; it
	/// is set to null when the target has neither income nor a structure.
	/// </summary>
	protected StatisticBattle pLastBattleStats { get; set; }
	
	// -------------------------------------------------
	// Start / Update
	// -------------------------------------------------
    public override void resetImpl(bool loading = false) {
		type = GamePhaseType.AerialBombing;
		name = SharedData.phaseNames[type];

		showNextPhaseButton = false;
		
		pCurrentPlayer = null;
	}
	
	// -------------------------------------------------
	// GameManager inherited
	// -------------------------------------------------
	public override bool canExecute(ScenarioController sController) {
		if(!base.canExecute(sController)) return false;
		Region region = null;
		pCurrentPlayer = sController.Players.current;
		// Cleared so that each check rebuilds the bomber list from scratch.
		pAerialBombers?.Clear();
		
		var regions = sController.Regions.toRegionList;
		int regionsCount = regions == null ? 0 : regions.Count;
		int stacksCount = 0;
		RegionView regionView = null;
		List<RegionAnchorUnitView> stacks = null;
		UnitStack stack = null;

		for(int i = 0; i < regionsCount; i++) {
			region = regions[i];
			if(!region.playable) continue;
			
			regionView = sController.Regions.viewForRegion(region);
			if(regionView == null) continue;
			
			stacks = regionView.unitViewsForSide(pCurrentPlayer.nationSide);
			if(stacks == null) continue;
			
			stacksCount = stacks.Count;

			// && binds tighter than ||, so stacks stop bombing in their own side's regions, or
			// where income is 0 and there is no structure or its ProductionIncome is 0; e.g. an
			// enemy region with income 0 and a structure producing 2 still keeps its bombers.
			if(pCurrentPlayer.nationSide == region.nationSide ||
				region.income == 0 && 
				(region.structure == null || region.structure.ProductionIncome == 0)) {
				
				for(int j = 0; j < stacksCount; j++) {
					stack = stacks[j].units;
					if(!Util.isNullOrEmpty(stack) && stack.isBombing) stack.setBombing(false);
				}
			} else {
				for(int j = 0; j < stacksCount; j++) {
					stack = stacks[j].units;
					if(!Util.isNullOrEmpty(stack) && stack.isBombing) {
						pAerialBombers ??= new List<RegionAnchorUnitView>();
						pAerialBombers.Add(stacks[j]);
					}
				}
			}
		}

		// The phase runs only when at least one bombing stack is over a target worth bombing.
		return !ListUtil.isNullOrEmpty(pAerialBombers);
	}

	// -------------------------------------------------
	// Phases
	// -------------------------------------------------
	public override bool Init(ScenarioController sController) {
		pOldZoom = CameraManager.Instance.orthographicSize;
		pOldPos = CameraManager.Instance.localPosition;
		return base.Init(sController);
	}
	
	// -------------------------------------------------
	// Map Modifications
	// -------------------------------------------------
	public override bool applyMapModification(Map map) {
		if(!base.applyMapModification(map)) return false;
		map.setAllowedSelectionDomain(true, DomainType.Air);
		map.setAllowedSelectionDomain(true, DomainType.Land);
		map.setAllowedSelectionDomain(true, DomainType.Sea);
		map.setDragDomainUnitStackViewer(DomainType.Air);
		map.setShowActionButtonsDomain(DomainType.Air);
		
		pMap = map;

		// Only the first bomber is started here; each later one is started from onFireTerminated.
		nextBombedRegion();
		
		return true;
	}
		
	public override bool endExecute(Map map) {
		if(!base.endExecute(map)) return false;
		
		map.clearAllowedMovingDomain();
		map.setDragDomainUnitStackViewer(default(DomainType));
		map.setShowActionButtonsDomain(default(DomainType));

		if(pCurrentPlayer == null) return false;

		var regionViews = map.regionViews;
		int count = regionViews?.Count ?? 0;
		RegionView regionView = null;
		int count2 = 0;
		for(int i = 0; i < count; i++) {
			regionView = regionViews[i];
			if(regionView == null || regionView.region == null) continue;

			if(regionView.region.hasStructure) regionView.hideAnchorOutOfStructure();
			regionView.mergeAnchorUnitStacks(pCurrentPlayer.nationSide, DomainType.Air);
		}

		count2 = pAerialBombers?.Count ?? 0;
		for(int i = 0; i < count2; i++) pAerialBombers[i].units.setBombing(false);

		pAerialBombers?.Clear();

		// Reset so the next run of the phase starts again with the first bomber.
		pIndexCurrentBomber = 0;
		
		CameraManager.Instance.zoomTo(pOldZoom, true);
		CameraManager.Instance.moveTo(pOldPos, true);
		
		return true;
	}
	
	public void nextBombedRegion() {
		if(ListUtil.isNullOrEmpty(pAerialBombers)) return;
		
		var pAerialBomber = pAerialBombers[pIndexCurrentBomber];
		var regionView = pAerialBomber.regionView;
		var units = pAerialBomber.units;
		
		// The battle is resolved before the camera move and the fire animation, so the result is
		// ready when onFireTerminated applies it.
		if(regionView.region != null &&
		   (regionView.region.income != 0 || regionView.region.structure != null)) {
			UnitStack defenderStack = dummyStack(regionView.region.nation, DomainType.Land);
			if(BombingController.TryCreateBombingController(units, defenderStack, regionView.region, DomainType.Land, out var bombing)) {
				// Only the bomber units that have a Land combat domain shoot.
				bombing.SetShootingUnits(units.withCombatDomain(DomainType.Land));
				pLastBattleStats = bombing.bombing();
			}
		}
		else {
			pLastBattleStats = null;
		}
		
		// bombRegion is passed as the callback of the camera move, so the fire animation follows
		// it.
		GSM.map.moveTo(pAerialBomber.mapPosition, SharedData.zoomMapExamineStack, true, bombRegion);
	}

	protected void bombRegion() {
        pAerialBombers[pIndexCurrentBomber].Fire(onFireTerminated);
	}
	
	/// <summary>
	/// Builds a placeholder defender of count units of the given nation, each with the given domain
	/// for combat and movement, max steps set to 99 and filled, so the bombing controller has a
	/// stack to fire at.
	/// </summary>
	public static UnitStack dummyStack(Nation nation, DomainType moveAtkDomain, int count = 1) {
        UnitStack stack = new UnitStack();
		for(int i = 0; i < count; ++i) {
			Unit unit = new Unit();
			unit.AddCombatDomain(moveAtkDomain, 0, 0, 1, 1, true, true);
			unit.SetNation(nation);
			unit.SetMaxSteps(99);
			unit.FillMaxSteps();
			unit.SetCategory(UnitCategoryType.Combat);
			unit.AddMoveDomain(moveAtkDomain);
			stack.addUnit(unit);
		}
		return stack;
	}
	
	// -------------------------------------------------
	// Callbacks
	// -------------------------------------------------
	protected void onFireTerminated(RegionAnchorUnitView unitView) {
		if(unitView.regionView != null && pLastBattleStats != null) {
			unitView.regionView.setBombed(pLastBattleStats.stepsLostCountDefender);
		}
		
		pIndexCurrentBomber++;
		// The index rises by one per fired bomber, so equality with the list count marks the last
		// one; e.g. with 3 bombers the third call makes it 3 and ends the chain.
		if(pIndexCurrentBomber == pAerialBombers.Count) {
			if(pCurrentPlayer.isComputer) onAutoPass.Invoke();
			else GSM.hud.showNextPhaseButton(true);
		}
		else nextBombedRegion();
	}
}
