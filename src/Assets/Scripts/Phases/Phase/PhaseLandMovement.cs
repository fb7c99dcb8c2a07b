using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Phase pour les mouvements terrestres
/// </summary>
public class PhaseLandMovement : MovementPhase
{
	// ——— Variables ———————————————————————————————————
	// Protected

	protected List<StackPath> pAIOrders;
	protected StackPath lastOrder;

	/// <summary>
	/// La phase terrestre est la phase de mouvement par excellence
	/// </summary>
	public override DomainType ControllableMoveDomain { get { return DomainType.Land; } }


	// ——— Méthodes ————————————————————————————————————
	// Public

	public override void resetImpl(bool loading = false)
	{
		// The type is set before the base reset runs; AI.orders(type) and the phase checks below
		// read it.
		type = GamePhaseType.LandMovement;

		base.resetImpl(loading);
	}

	/// <summary>
	/// Test si la phase peut s'exécuter
	/// </summary>
	/// <param name="sController">Contrôleur de scénario</param>
	/// <returns>Vrai si la phase peut s'exécuter</returns>
	public override bool canExecute(ScenarioController sController)
	{
		//Pas de mouvement terrestre
		if(!base.canExecute(sController)) return false;

		// Cached here for applyMapModification and the end steps, which read it without fetching
		// it again; they expect canExecute to have run first.
		pCurrentPlayer = sController.Players.current;

		//Modificateur de blocage de mouvement au sol
		ModificatorList noMoveModifiers = pCurrentPlayer.nationSide.GetModifiers().withEffect(ModificatorEffectType.NoLandMove);
		// Any NoLandMove modifier on the side skips the whole phase. The cards behind those
		// modifiers are only flagged as recently active, and the phase stays blocked even when no
		// card is found.
		if(noMoveModifiers.count > 0)
		{
			for(int i = 0; i < noMoveModifiers.count; i++)
			{
				Card card = sController.Cards.cardWithEffect(noMoveModifiers[i].originObject as GameEventEffect);
				if(card != null)
				{
					sController.Cards.addToRecentlyActive(card);
				}
			}
			return false;
		}

		// The computer needs no movable-unit scan: it plays if it has queued orders, or sea units
		// still carrying units that applyMapModification can unload.
		if(pCurrentPlayer.isComputer)
		{
			List<StackPath> aiOrders = AI.orders(type);
			UnitStack aiMovableOnSea = sController.Regions.regionsStacksFor(pCurrentPlayer.nationSide, true).ToUnitStack().withMainMoveDomain(DomainType.Sea).withTransportedUnits();
			return !ListUtil.isNullOrEmpty(aiOrders) || !Util.isNullOrEmpty(aiMovableOnSea);
		}

		UnitStack stacksWithLandUnits = sController.Units.WithDomain(DomainType.Land);

		//Vérification des mouvements de la phase
		MovableUnits = ComputeMovableUnits(stacksWithLandUnits, sController);

		// A human player gets the phase if any land unit can move or a projectile can be launched.
		return Util.isNotEmpty(MovableUnits) || ProjectilesCanBeLaunched();
	}

	/// <summary>
	/// Initialisation de la phase avant exécution
	/// </summary>
	/// <param name="map">Map de la partie</param>
	/// <returns></returns>
	public override bool applyMapModification(Map map)
	{
		if(!base.applyMapModification(map)) return false;

		// Removed again at the start of endExecute; keep both sides paired so the handler is never
		// attached twice.
		map.onMoveEndedEvent += onManualMoveEnded;

		List<RegionView> regionViews = map.regionViews;
		int regionViewsCount = regionViews?.Count ?? 0;
		RegionView regionView = null;
		Region region = null;
		UnitStack landUnits = null;
		for(int i = 0; i < regionViewsCount; i++)
		{
			regionView = regionViews[i];
			if(regionView == null || regionView.region == null) continue;
			region = regionView.region;

			switch(region.domain)
			{
				case DomainType.Land:
					{
						//Gestion des unités qui sont arrivées en hélicoptère pour quelles soient dropées
						landUnits = region.unitsAllied(pCurrentPlayer.nationSide, false, false).withMoveDomain(DomainType.Air);
						// Helicopters carrying units drop them at once and are then taken out of
						// the set, so the unloading step below leaves the helicopters free to take
						// off.
						UnitStack heli = landUnits.helicopters().withTransportedUnits();
						if(!Util.isNullOrEmpty(heli))
						{
							List<RegionAnchorUnitView> viewUnits = regionView.unitViewsFor(heli);
							int viewUnitsCount = (viewUnits == null ? 0 : viewUnits.Count);
							for(int j = 0; j < viewUnitsCount; j++) viewUnits[j].OutOfTransport(DomainType.Land);

							landUnits -= heli;
						}

						//Faire sortir les unités de transport - Sauf héli (pour laisser la possibilité de décoller) et uniquement si elle ne peuvent pas être dropées maintenant
						if(!Util.isNullOrEmpty(landUnits))
						{
							// Only units that can be dropped now leave their transport; the others
							// stay loaded.
							landUnits = landUnits.withCanBeDropped();
							if(!Util.isNullOrEmpty(landUnits))
							{
								List<RegionAnchorUnitView> viewUnits = regionView.unitViewsFor(landUnits);
								int viewUnitsCount = (viewUnits == null ? 0 : viewUnits.Count);
								for(int j = 0; j < viewUnitsCount; j++) viewUnits[j].OutOfTransport(DomainType.Land);
							}
						}
						break;
					}
				case DomainType.Sea:
					{
						// Sea regions unload only next to a beach or a port open to this side.
						if(region.hasConnection(NaturalType.Beach) || region.hasConnection(LocomotionType.Port, pCurrentPlayer.nationSide))
						{
							//Faire sortir les unités de transport
							landUnits = region.unitsAllied(pCurrentPlayer.nationSide, false, false).withMoveDomain(DomainType.Sea).withTransportedUnits();
							if(!Util.isNullOrEmpty(landUnits))
							{
								List<RegionAnchorUnitView> viewUnits = regionView.unitViewsFor(landUnits);
								int viewUnitsCount = (viewUnits == null ? 0 : viewUnits.Count);
								for(int j = 0; j < viewUnitsCount; j++) viewUnits[j].OutOfTransport(DomainType.Land, true);
							}
						}
						break;
					}
				default:
					break;
			}

			// Units in a structure held by the player's side are brought out for the land phase.
			if(region.structure != null && pCurrentPlayer.nationSide.contains(region.structure.Nation))
			{
				regionView.outOfStructure(DomainType.Land, true);
			}
		}

		if(pCurrentPlayer.isHuman)
		{
			map.setExclusiveAllowedMovingDomain(DomainType.Land);
			map.setAllowedSelectionDomain(true, DomainType.Air);
			map.setAllowedSelectionDomain(true, DomainType.Land);
			map.setAllowedSelectionDomain(true, DomainType.Sea);
			map.setDragDomainUnitStackViewer(DomainType.Land);
			map.setShowActionButtonsDomain(DomainType.Land);
		}
		else
		{
			//Phase de mouvements IA
			map.clearAllowedMovingDomain(false);
			map.setDragDomainUnitStackViewer(DomainType.None);
			map.setShowActionButtonsDomain(DomainType.None);
		}

		if(pCurrentPlayer.isComputer)
		{
			// executeNextAIOrder consumes this list from the front until it is empty.
			pAIOrders = AI.orders(type);
			GSM.hud.showNextPhaseButton(false);
			GSM.hud.showWaitingGears(true);
			executeNextAIOrder();
		}
		else
		{
			GSM.hud.nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonPartialColor);
		}
		return true;
	}

	/// <summary>
	/// Exécute la phase en mode IA
	/// </summary>
	/// <param name="sController">Contrôleur de scénario</param>
	/// <param name="map">Map de la partie</param>
	/// <returns></returns>
	public override bool executeAI(ScenarioController sController, Map map)
	{
		if(!base.executeAI(sController, map))
			return false;

		return true;
	}

	/// <summary>
	/// Finalisation de la phase
	/// </summary>
	/// <param name="map">Map de la partie</param>
	/// <returns></returns>
	public override bool endExecute(Map map)
	{
		// Unsubscribed before the base call, so the handler is gone even when the base end fails.
		map.onMoveEndedEvent -= onManualMoveEnded;
		if(!base.endExecute(map))
			return false;

		map.clearAllowedMovingDomain();
		map.setDragDomainUnitStackViewer(DomainType.None);
		map.setShowActionButtonsDomain(DomainType.None);

		GSM.hud.nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonFullColor);
		GSM.hud.showWaitingGears(false);

		// Map controls are reset first; the per-region cleanup needs the current side and is
		// skipped without it.
		if(pCurrentPlayer == null) return false;

		List<RegionView> regionViews = map.regionViews;
		int regionViewsCount = regionViews?.Count ?? 0;
		RegionView regionView = null;
		for(int i = 0; i < regionViewsCount; i++)
		{
			regionView = regionViews[i];
			if(regionView == null) continue;
			//Cache les anchors de destination
			regionView.hideAnchorsOut(pCurrentPlayer.nationSide);
			//Fusionne les unités qui sont dans la même région pour regrouper les stacks
			regionView.mergeAnchorUnitStacks(pCurrentPlayer.nationSide, DomainType.Land);
			//Mets à jour les LFA
			regionView.updateUnitAnchorsView(false);
			//Supprime le marqueur de test mouvement fun
			regionView.region.RemoveModifiers(ModificatorEffectType.ReconTestDone);
		}

		return true;
	}

	/// <summary>
	/// Finalisation de la phase quand elle a été exécutée par l'IA
	/// </summary>
	/// <param name="sController">Contrôleur de scénario</param>
	/// <returns></returns>
	public override bool endExecute(ScenarioController sController)
	{
		if(!base.endExecute(sController))
			return false;

		//Sélection des unités terrestres en état de marche
		UnitStack s = sController.Units.WithDomain(DomainType.Land);
		s = s.withStatus(UnitStatusType.On_Map);

		if(Util.isNullOrEmpty(s))
			return false;

		s = s.withSide(pCurrentPlayer.nationSide);

		if(Util.isNullOrEmpty(s))
			return false;

		//Réinitialisation des compteurs de mouvement
		s.resetMove();

		return true;
	}

	/// <summary>
	/// Passe à l'ordre suivant dans la liste de l'IA
	/// </summary>
	public void executeNextAIOrder()
	{
		hideAIOrderArrow();
		// No orders left or no map ends the AI queue. Auto-pass fires here only if execution
		// already succeeded; otherwise onExecutionSuccess fires it once allOrdersExecuted is set.
		if(ListUtil.isNullOrEmpty(pAIOrders) || pMap == null)
		{
			AI.clearOrders(type);
			allOrdersExecuted = true;
			if(executionSuccess) onAutoPass.Invoke();
			return;
		}

		// States and cost are refreshed first, and the order is removed before it runs, so each
		// recursive call moves on to the next one.
		StackPath order = pAIOrders[0];
		order.updateStatesAndCost();
		pAIOrders.RemoveAt(0);

		// The same start and end region is only a turn, so there is no animation and it goes
		// straight to the next order. Each skipped order adds one level of recursion.
		if(order.firstRegion == order.lastRegion)
		{
			//Si c'est juste un retournement, alors on se déplace pas d'une région à l'autre, pas besoin d'anim
			executeNextAIOrder();
			return;
		}

		// The view is found from the first unit of the stack; without a view the order is dropped.
		RegionAnchorUnitView unitView = pMap.viewFor(order.stack[0]);
		if(unitView == null)
		{
			lastOrder = null;
			executeNextAIOrder();
			return;
		}

		// Set before Move because onMoveAIEnded reads it when the move completes.
		lastOrder = order;
		string code = unitView.Move(order, true, onMoveAIEnded);

		// Any code other than "0000" goes to the error handling, and no arrow is shown.
		if(code == "0000")
		{
			showAIOrderArrow(order);
			onMoveSucceeded();
		}
		else
		{
			onErrorCodeEncountered(code);
			if(GM.isDebugging) Debug.Log("Failed land move order " + code + " (" + failedOrdersCount + "): " + order);
		}
	}

	/// <summary>
	/// Finalisation de l'ordre de mouvement et passage à l'ordre suivant
	/// </summary>
	/// <param name="unitView">Vue de l'unité mouvante</param>
	/// <param name="noMoveError">Indique si aucune erreur de mouvement n'est survenue</param>
	public void onMoveAIEnded(RegionAnchorUnitView unitView, bool noMoveError)
	{
		if(lastOrder != null)
		{
			NationSide playerSide = GM.nationSides.sideFor(lastOrder.stack);
			RegionView regionView = GM.regions.viewForRegion(unitView.region);

			//Lancement bataille si il y a des unités lead ennemies dans la région & que la stack est pas en stealth
			if(!lastOrder.hideStackOnMoveEnd && lastOrder.stack.hasLeader() && unitView.region.hasEnemyUnits(playerSide))
			{
				regionView.setInBattle(true);
				regionView.updateAnchorsView(RegionAnchorType.BattleSymbol);
			}

			//On cache la stack si elle doit tjs être cachée
			lastOrder.stack.setHidden(!regionView.isInBattle && lastOrder.hideStackOnMoveEnd);
			lastOrder = null;
		}

		// Runs for every completed move, with or without a tracked order, and then chains the next
		// order.
		unitView.UpdateView();
		executeNextAIOrder();
	}

	public override void onExecutionSuccess()
	{
		base.onExecutionSuccess();

		if(allOrdersExecuted) onAutoPass.Invoke();
	}
}
