/*
 * Lets the current player move air units to defend regions on their own side, or neutral ones,
 * that hold no visible enemy units. canExecute refuses the phase under a NoAirMove modifier,
 * marking the cards behind it as recently active; otherwise it needs movable air units or
 * launchable projectiles. applyMapModification subscribes to move-ended events and installs
 * stateCalculatorAirDefense as the move manager's air override. It then strips defendable regions
 * and either lets a human drag air stacks or runs PhaseAerialDefenseMovementAI. That AI's callback
 * loads the phase's orders, and executeNextAIOrder replays them one at a time, each move's end
 * starting the next. endExecute undoes these map changes and resets the side's air moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhaseAerialDefenseMovement : MovementPhase
{
	// -------------------------------------------------
	// Properties
	// -------------------------------------------------
	protected List<StackPath> pAIOrders;
	/// <summary>
	/// Created on the first computer turn and reused on later ones.
	/// </summary>
	protected PhaseAerialDefenseMovementAI pPhaseAI { get; set; }

	public override DomainType ControllableMoveDomain => DomainType.Air;

	// -------------------------------------------------
	// Initialization
	// -------------------------------------------------
	public override void resetImpl(bool loading = false) {
		type = GamePhaseType.AerialDefenseMovement;
		base.resetImpl(loading);
	}

	// -------------------------------------------------
	// Phase
	// -------------------------------------------------
	public override bool canExecute(ScenarioController sController) {
		// Base conditions
		if(!base.canExecute(sController)) {
			return false;
		}

		// Check new state
		pCurrentPlayer = sController.Players.current;

		var modificators = pCurrentPlayer.nationSide.GetModifiers().withEffect(ModificatorEffectType.NoAirMove);
		if(modificators.count > 0)
		{
			for(int i = 0; i < modificators.count; ++i)
			{
				// Each modifier's origin is looked up as a card effect, and every card found is
				// flagged recently active before the phase is refused.
				Card modificatorCard = sController.Cards.cardWithEffect(modificators[i].originObject as GameEventEffect);
				if(modificatorCard != null)
				{
					sController.Cards.addToRecentlyActive(modificatorCard);
				}
			}
			return false;
		}

		UnitStack units = sController.Units.WithDomain(DomainType.Air);
		MovableUnits = ComputeMovableUnits(units, sController);
		return Util.isNotEmpty(MovableUnits) || ProjectilesCanBeLaunched();
	}

	public override bool Init(ScenarioController sController) {
		if(!base.Init(sController))
			return false;

		sController.Units.ResetBombing();

		return true;
	}

	public override bool applyMapModification(Map map) {
		if(!base.applyMapModification(map))
			return false;
			
		// Map adjustment
		map.onMoveEndedEvent += onManualMoveEnded;
		// Every air move check in this phase goes through stateCalculatorAirDefense until
		// endExecute sets the override back to null.
		map.moveManager.StateCalculatorAirOverride = stateCalculatorAirDefense;

		var regionViews = map.regionViews;
		int count = regionViews?.Count ?? 0;
		for(int i = 0, count2 = count; i < count2; ++i)
		{
			var regionView = regionViews[i];
			if(regionView == null || regionView.region == null) continue;

			// Land regions the player does not own are skipped, while sea regions and owned land
			// regions are processed.
			if(!pCurrentPlayer.owns(regionView.region) && regionView.domain == DomainType.Land) continue;
			
			var region = regionView.region;
			// Only structures whose nation belongs to the player's side are opened for air units.
			if(region.structure != null && pCurrentPlayer.nationSide.contains(region.structure.Nation)) {
				regionView.outOfStructure(DomainType.Air, true);
			}
			
			regionView.outOfTransport(DomainType.Air, true);
			
			// Defendable regions get a blue strip at angle 0, which endExecute turns off.
			if(regionCanBeDefended(regionView.region, pCurrentPlayer.nationSide)) {
				regionView.stripAngle(0);
				regionView.stripColor(SharedData.movementBlueColor);
				regionView.stripActive(true);
			}
		}

		if(pCurrentPlayer.isHuman) {
			map.setExclusiveAllowedMovingDomain(DomainType.Air, true);
			map.setAllowedSelectionDomain(true, DomainType.Air);
			map.setAllowedSelectionDomain(true, DomainType.Land);
			map.setAllowedSelectionDomain(true, DomainType.Sea);
			map.setDragDomainUnitStackViewer(DomainType.Air);
			map.setShowActionButtonsDomain(DomainType.Air);
		}
		else {
			map.clearAllowedMovingDomain();
			map.setDragDomainUnitStackViewer(default(DomainType));
			map.setShowActionButtonsDomain(default(DomainType));
		}

		// The AI computes its orders and then calls executeAIOrders; the waiting gears stay on
		// until endExecute hides them.
		if(pCurrentPlayer.isComputer) {
			GM.gameScene.showNextPhaseButton(false);
			GSM.hud.showWaitingGears(true);
			if(pPhaseAI == null)
				pPhaseAI = new PhaseAerialDefenseMovementAI(this);
			pPhaseAI.update(GM.sc, executeAIOrders);
			return true;
		}
		else {
			// The partial glow stays until endExecute restores the full color.
			GSM.hud.nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonPartialColor);
		}

		return true;
	}

	public override bool endExecute(Map map) {
		// Unsubscribe events
		map.onMoveEndedEvent -= onManualMoveEnded;
		if(!base.endExecute(map))
			return false;
			
		// Remove Event
		map.moveManager.StateCalculatorAirOverride = null;
		
		// Map adjustment
		map.clearAllowedMovingDomain(true);
		map.setDragDomainUnitStackViewer(default(DomainType));
		GSM.hud.nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonFullColor);
		GSM.hud.showWaitingGears(false);
		map.setShowActionButtonsDomain(default(DomainType));

		if(pCurrentPlayer == null)
			return false;

		var regionViews = map.regionViews;
		int count = regionViews?.Count ?? 0;
		RegionView regionView = null;
		for(int i = 0; i < count; ++i) {
			regionView = regionViews[i];
			if(regionView == null) continue;

			regionView.clearState();
			regionView.hideAnchorsOut(pCurrentPlayer.nationSide, null);
			regionView.mergeAnchorUnitStacks(pCurrentPlayer.nationSide, DomainType.Air);
			regionView.updateUnitAnchorsView(false);
			// Recon test markers are dropped from every region when the phase ends.
			regionView.region.RemoveModifiers(ModificatorEffectType.ReconTestDone, false);
			
			regionView.stripActive(false);
		}
		return true;
	}

	public override bool endExecute(ScenarioController sController)
	{
		if(!base.endExecute(sController))
			return false;

		UnitStack units;
		units = sController.Units.WithDomain(DomainType.Air);
		units = units.withStatus(UnitStatusType.On_Map);
		// false is returned when no on-map air unit exists at all, or none on the player's side;
		// moves are reset only otherwise.
		if(Util.isNullOrEmpty(units))
			return false;

		units = units.withSide(pCurrentPlayer.nationSide);
		if(Util.isNullOrEmpty(units))
			return false;

		units.resetMove();

		// Clearing the executed orders
		pAIOrders?.Clear();

		return true;
	}

	protected RegionState stateCalculatorAirDefense(Region destRegion, StackMovement stackMovement) {
		return stateCalculatorAirDefense(destRegion, stackMovement, pCurrentPlayer);
	}

	/// <summary>
	/// True for a region that is neutral or on the given side, has no visible enemy units, and
	/// holds a visible allied unit or a structure of that side. Example: a neutral region with one
	/// visible allied fighter qualifies, and still does if the only enemy there is hidden, since
	/// hidden units are filtered out.
	/// </summary>
	public static bool regionCanBeDefended(Region region, NationSide nationSide) {
		if(region == null || nationSide == null)
			return false;

		if(region.nationSide == null || region.nationSide == nationSide) {
			if(region.unitsEnemy(nationSide).withoutHidden().count == 0) {
				if(region.unitsAllied(nationSide).withoutHidden().count > 0)
					return true;
				else if(region.structure != null && nationSide.contains(region.structure.Nation))
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Checks an air defense move. A target failing regionCanBeDefended fails at once, and
	/// interceptions are switched off on the movement. The standard move state is then adjusted: an
	/// invalid-connection result becomes a pass when the region accepts the stack, air stacking
	/// stays within the scenario limit, and the cheapest air path fits the move range. Battle,
	/// intercept and anti-aircraft results become a failure.
	/// </summary>
	public static RegionState stateCalculatorAirDefense(Region destRegion, StackMovement stackMovement, Player player) {
		UnitStack stack = stackMovement?.Stack;
		if(destRegion == null || stackMovement == null || stack == null || player == null) return RegionState.None;

		if(!regionCanBeDefended(destRegion, player.nationSide)) return RegionState.MoveSelectedFail;

		// Set on the movement before the standard move state is computed.
		stackMovement.NoInterceptions = true;

		RegionState destRegionState = MovementRules.CalculateMoveState(destRegion, stackMovement, stack, 0, true);
		if(destRegionState == RegionState.MoveSelectedInvalidConnection) {
			if(stackMovement.count > 0
			&& destRegion.accept(stack, player.nationSide, true, out var acceptModificator) == RegionState.MoveSelectedPass) {
				// Check if the stack can stay in the destination region
				UnitStack stackInRegion = destRegion.unitsAllied(player.nationSide);
				stackInRegion = stackInRegion.withMainMoveDomain(DomainType.Air);
				// The moving stack is removed first so it is not counted twice; e.g. a stack worth
				// 3 entering a region with other allied air worth 2 gives 5, overstacking only if
				// the limit is below 5.
				stackInRegion.remove(stack);
				int stackingNewStackInRegion = stack.stackingValue + stackInRegion.stackingValue;
				if(stackingNewStackInRegion > GM.currentScenario.RegionAirStackingLimit(destRegion)) {
					destRegionState = RegionState.MoveSelectedOverstacking;
				}
				// Check if the cheapest path for the stack to get to the destination has enough move point for the move. 
				else {
					var path = PathFinding.GetCheapestPath(stackMovement.firstRegion, destRegion, stack, DomainType.Air);
					// With no path, or a path costing more than the move range, the
					// invalid-connection state is kept.
					if(path != null && path.cost <= stack.moveRange()) destRegionState = RegionState.MoveSelectedPass;
				}
			}
		}
		else if(destRegionState == RegionState.MoveSelectedBattle
			|| destRegionState == RegionState.MoveSelectedRegionInBattle
			|| destRegionState == RegionState.MoveSelectedInterceptAndOverstacking
			|| destRegionState == RegionState.MoveSelectedIntercept
			|| destRegionState == RegionState.MoveSelectedAntiAircraftAndOverstacking
			|| destRegionState == RegionState.MoveSelectedAntiAircraft) {
			destRegionState = RegionState.MoveSelectedFail;
		}

		return destRegionState;
	}

	// -------------------------------------------------
	// AI Support
	// -------------------------------------------------
	void executeAIOrders() {
		// A missing player is treated as not a computer, so no orders run.
		if(pCurrentPlayer?.isComputer ?? false) {
			// Fetch the computed AI orders for the type of phase
			pAIOrders = AI.orders(type);
			executeNextAIOrder();
		}
	}

	public void executeNextAIOrder() {
		hideAIOrderArrow();
		// If there are no orders remaining or there is no Map being drawn -> output
		if(ListUtil.isNullOrEmpty(pAIOrders) || pMap == null) {
			AI.clearOrders(type);
			allOrdersExecuted = true;
			if(executionSuccess) onAutoPass.Invoke();
			return;
		}

		// Take first AI order and remove it from the list
		StackPath order = pAIOrders[0];
		pAIOrders.RemoveAt(0);

		// Skip if the AI order is not going anywhere
		if(order.firstRegion == order.lastRegion) {
			executeNextAIOrder();
			return;
		}

		// Get region and move the air stack
		RegionAnchorUnitView unitView = pMap.viewFor(order.stack[0]);
		if(unitView == null) {
			executeNextAIOrder();
			return;
		}

		if(order.lastRegion.nationSide != null && order.lastRegion.nationSide != pCurrentPlayer.nationSide) {
			// Only logged; the move is still attempted.
			Debug.LogError("Moving air units to enemy region during defense phase");
		}

		string mError = unitView.Move(order, true, onMoveAIEnded);
		// On the "0000" result the next order starts from onMoveAIEnded when the move finishes; on
		// any other result no next order is started here.
		if(mError == "0000") {
			showAIOrderArrow(order);
			onMoveSucceeded();
		}
		else {
			onErrorCodeEncountered(mError);
			Debug.Log("Failed land move order " + mError + " (" + failedOrdersCount + "): " + order?.ToString());
		}
	}

	public void onMoveAIEnded(RegionAnchorUnitView unitView, bool noMoveError) {
		executeNextAIOrder();
	}

	// -------------------------------------------------
	// Callbacks
	// -------------------------------------------------
	public override void onExecutionSuccess() {
		base.onExecutionSuccess();
		// Whichever comes last, the end of the order list or execution success, triggers the
		// auto-pass.
		if(allOrdersExecuted)
			onAutoPass.Invoke();
	}
}
