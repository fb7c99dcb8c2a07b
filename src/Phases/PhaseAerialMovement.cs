/*
 * Runs the main air movement phase for the current player. canExecute refuses the phase under a
 * NoAirMove modifier, marking the cards behind it as recently active, and otherwise needs movable
 * air units or launchable projectiles. applyMapModification subscribes to move-ended events and
 * opens air anchors from own-side structures and transports. It then either lets a human drag air
 * stacks or runs PhaseAerialMovementAI, whose callback loads the orders that executeNextAIOrder
 * replays one at a time without panicked units. A log of interception attempts is kept per
 * intercepted stack for interceptionTried to query. At the scenario-level end, recorded air
 * battles route the next phase to aerial battle details, and moves and panics are reset.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

// Phase where aerial units can be moved.
public class PhaseAerialMovement : MovementPhase {
	protected List<StackPath>		pAIOrders;
	/// <summary>
	/// Maps each intercepted stack to the interceptor stacks that already tried it; created by
	/// addInterception on first use and set to null on reset and at the scenario-level end.
	/// </summary>
	protected Dictionary<UnitStack, UnitStackList>  pInterceptionLog;
	protected PhaseAerialMovementAI pPhaseAI { get; set; }

	public override DomainType		ControllableMoveDomain				=> DomainType.Air;

	// -------------------------------------------------
	// Initialization
	// -------------------------------------------------
    public override void resetImpl(bool loading = false) {
		// Dropped on reset so interceptions from an earlier run are forgotten.
		pInterceptionLog = null;
		type = GamePhaseType.AerialMovement;
		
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

	public override bool applyMapModification(Map map) {
		if(!base.applyMapModification(map))
			return false;

		// Map adjustment
		map.onMoveEndedEvent += onManualMoveEnded;

		var regionViews = map.regionViews;
		int count = regionViews?.Count ?? 0;
		RegionView regionView = null;
		for(int i = 0; i < count; ++i) {
			regionView = regionViews[i];
			if(regionView == null || regionView.region == null) continue;

			// Land regions the player does not own are skipped, while sea regions and owned land
			// regions are processed.
			if(!pCurrentPlayer.owns(regionView.region) && regionView.domain == DomainType.Land) continue;
			
			var region = regionView.region;
			if(region.structure != null && pCurrentPlayer.nationSide.contains(region.structure.Nation)) {
				regionView.outOfStructure(DomainType.Air, true);
			}
			
			regionView.outOfTransport(DomainType.Air, true);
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
				pPhaseAI = new PhaseAerialMovementAI(this);
			pPhaseAI.update(GM.sc, executeAIOrders);
		}

		return true;
	}

	public override bool endExecute(Map map) {
		// Unsubscribe events
		map.onMoveEndedEvent -= onManualMoveEnded;
		if(!base.endExecute(map))
			return false;

		// Map adjustment
		map.clearAllowedMovingDomain(true);
		map.setDragDomainUnitStackViewer(default(DomainType));
		map.setShowActionButtonsDomain(default(DomainType));
		GSM.hud.nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonFullColor);
		GSM.hud.showWaitingGears(false);

		if(pCurrentPlayer == null)
			return false;

		var regionViews = map.regionViews;
		int count = regionViews?.Count ?? 0;
		RegionView regionView = null;
		for(int i = 0; i < count; ++i) {
			regionView = regionViews[i];
			if(regionView == null) continue;

			regionView.hideAnchorsOut(pCurrentPlayer.nationSide, null);
			regionView.mergeAnchorUnitStacks(pCurrentPlayer.nationSide, DomainType.Air);
			regionView.updateUnitAnchorsView(false);
			regionView.region.RemoveModifiers(ModificatorEffectType.ReconTestDone, false);
		}
		return true;
	}

	public override bool endExecute(ScenarioController sController)
	{
		if(!base.endExecute(sController))
			return false;

		// the aerial battles of the phase are shown, even when they cost the player all its aircraft
		if(!ListUtil.isNullOrEmpty(StatisticManager.Instance.statisticBattle(GM.sc.CurrentTurn, GM.currentPlayer, DomainType.Air))) {
			// Set before the air unit checks below, so the override stands even when they return
			// false.
			sController.Phases.overrideNextPhase = GamePhaseType.BattleAerialDetails;
		}

		UnitStack units;
		units = sController.Units.WithDomain(DomainType.Air);
		units = units.withStatus(UnitStatusType.On_Map);
		if(Util.isNullOrEmpty(units))
			return false;

		units = units.withSide(pCurrentPlayer.nationSide);
		if(Util.isNullOrEmpty(units))
			return false;
		
		units.resetMove();

		// Panics refresh and attribution
		sController.Units.ResetPanics();

		// Clearing the executed orders
		pInterceptionLog = null;
		return true;
	}

	// -------------------------------------------------
	// AI Support
	// -------------------------------------------------
	void executeAIOrders() {
		if(pCurrentPlayer.isComputer) {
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

		// Panicked units are taken out of the order before the move, and an order left with an
		// empty stack is skipped below.
		order.excludePanickedUnits();
		
		// Get region and move the air stack
		RegionAnchorUnitView unitView = pMap.viewFor(order.stack[0]);
		if(unitView == null || order.stack.count == 0) {
			executeNextAIOrder();
			return;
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

	// -------------------------------------------------
	// Callbacks
	// -------------------------------------------------
	public void onMoveAIEnded(RegionAnchorUnitView unitView, bool noMoveError) {
		executeNextAIOrder();
	}

	public override void onExecutionSuccess() {
		base.onExecutionSuccess();
		if(allOrdersExecuted)
			onAutoPass.Invoke();
	}
	
	// -------------------------------------------------
	// Methods
	// -------------------------------------------------
	
	public bool interceptionTried(UnitStack interceptor, UnitStack intercepted) {
		if(DictionaryUtil.isNullOrEmpty(pInterceptionLog) || Util.isNullOrEmpty(interceptor) || Util.isNullOrEmpty(intercepted)) return false;
		
		foreach(KeyValuePair<UnitStack, UnitStackList> kv in pInterceptionLog) {
			if(kv.Key.commonUnits(intercepted).count > 0) {
				int count = kv.Value.stackCount;
				for(int i = 0; i < count; i++) {
					if(kv.Value[i].commonUnits(interceptor).count > 0) return true;
				}
			}
		}
		return false;
	}
	
	public void addInterception(UnitStack interceptor, UnitStack intercepted) {
		// Empty or null stacks are ignored; otherwise the interceptor is added to the list kept
		// for intercepted, and the log and list are created on first use.
		if(Util.isNullOrEmpty(intercepted) || Util.isNullOrEmpty(interceptor)) return;
		
		pInterceptionLog ??= new Dictionary<UnitStack, UnitStackList>();

		if(!pInterceptionLog.ContainsKey(intercepted)) 
			pInterceptionLog[intercepted] = new UnitStackList();
		pInterceptionLog[intercepted].addStack(interceptor); 
	}
}
