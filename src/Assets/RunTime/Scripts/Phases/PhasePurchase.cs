using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class PhasePurchase : Phase
{
#region - delegates-

	public CommonDelegates.VoidDelegate OnExpenseChange;
	public CommonDelegates.UnitStackDelegate OnProductionCancelled;

#endregion

#region - properties -

	private Player currentPlayer;

	public int RepairUnitCost
	{
		get;
		private set;
	}

	public int CardCost
	{
		get;
		private set;
	}

	public UnitStack BuyableUnitsList
	{
		get;
		private set;
	}

	public UnitStack BoughtUnitsList
	{
		get;
		private set;
	}

	public int BoughtCards
	{
		get;
		private set;
	}

	public int BoughtReplacements
	{
		get;
		private set;
	}

	//contains the number of cards the player can actually buy.
	//It's computed in canExecute(...)
	public int AvailableCards
	{
		get;
		private set;
	}

	public PhasePurchaseAI PPhaseAI
	{
		get;
		private set;
	}

	public UnitStack UnitsToReplace
	{
		// Null until executeAI has created PPhaseAI.
		get { return PPhaseAI?.unitsToReplace; }
	}

	public int CurrentNeededRepairs
	{
		get;
		private set;
	}

#endregion

#region - public & override methods -

	public override bool canExecute(ScenarioController sController)
	{
		if (!base.canExecute(sController))
		{
			return false;
		}

		//Get the units that can be replaced
		UnitStack replaceable = sController.Units.WithSide(
			sController.Players.current.nationSide);
		// Supply is passed as available, so the repair need counted here ignores region supply,
		// unlike the per-region check in the replacement phase.
		replaceable = PhaseReplacement.replaceableUnits(replaceable, true);
		CurrentNeededRepairs = replaceable == null ? 0 : (replaceable.neededReplacements());

		AvailableCards =
			sController.Players.current.deck.buyableCount;

		BuyableUnitsList = BuyableUnits(
			sController.Units,
			sController.Regions,
			sController.Players.current);

		// The phase runs if anything at all can be bought: repair points, a unit or cards. Any
		// non-zero card count, even a negative one, keeps it active.
		return CurrentNeededRepairs > 0 ||
				!Util.isNullOrEmpty(BuyableUnitsList) ||
				AvailableCards != 0;
	}

	public override bool Init(ScenarioController sController)
	{
		if (!base.Init(sController))
		{
			return false;
		}

		currentPlayer = sController.Players.current;

		return true;
	}

	//called in resetPhases()
	//It's called on (re)launch scenario.
	public override void resetImpl(bool loading = false)
	{
		initSceneName = SharedData.guiPhaseScenePrefix + this.GetType();
		showNextPhaseButton = false;
		type = GamePhaseType.Purchase;
		name = SharedData.phaseNames[type];
		isAIPlayable = false;
		//what should be displayed instead of remaining time
		cancelInitScene = false;

		RepairUnitCost = SharedData.purchasePhaseRepairCost;
		CardCost = SharedData.purchasePhaseCardCost;

		BoughtCards = 0;
		BoughtReplacements = 0;

		if (BoughtUnitsList != null)
		{
			BoughtUnitsList.clear();
		}

		if (BuyableUnitsList != null)
		{
			BuyableUnitsList.clear();
		}

		// Handlers are dropped on every reset, so listeners must subscribe again after each
		// scenario launch.
		OnExpenseChange = null;

		OnProductionCancelled = null;

		// Stays null until Init; until then ProjectedTreasury returns 0.
		currentPlayer = null;

		AvailableCards = 0;
		debugPausePhase = true;
	}

	public override bool executeAI(ScenarioController sController, Map map)
	{
		if (!base.executeAI(sController, map))
		{
			return false;
		}

		if (PPhaseAI == null)
		{
			PPhaseAI = new PhasePurchaseAI(this);
		}

		PPhaseAI.updateProperties(type, sController);

		BoughtReplacements = PPhaseAI.replaceUnits(sController);

		PPhaseAI.buyUnit(sController);
		// AI card purchases are capped at AvailableCards, e.g. 5 requested with 3 available gives
		// 3.
		BoughtCards = Mathf.Min(
			AvailableCards,
			PPhaseAI.buyCards(sController));

		cancelInitScene = true;

		map.updateRegionsAnchors();
		PPhaseAI.endExecute();
		return true;
	}

	public override bool applyMapModification(Map map)
	{
		if (!base.applyMapModification(map))
		{
			return false;
		}
		map.setShowActionButtonsDomain(new[] { DomainType.All });
		return true;
	}

	public override bool endExecute(Map map)
	{
		if (!base.endExecute(map))
		{
			return false;
		}

		int regionCount = map.regionViews.Count;

		for (int i = 0; i < regionCount; ++i)
		{
			map.regionViews[i].canBeDroppedOverride = null;
			// Only bombed regions with zero income have their bombed state reset here.
			if ((map.regionViews[i].region != null) &&
				(map.regionViews[i].region.income == 0) &&
				(map.regionViews[i].region.isBombed))
			{
				map.regionViews[i].setBombed(0);
			}
		}

		map.onUnitStackSelected = null;
		map.onUnitStackDeselected = null;
		GSM.hud.updateHUDInfos();

		if (GSM.hud.unitStackViewer != null)
		{
			GSM.hud.unitStackViewer.setCloseButtonGlowing(false);
		}

		map.clearRegionsState();
		// A one-element array holding the default DomainType value replaces the All domain set in
		// applyMapModification.
		map.setShowActionButtonsDomain(new DomainType[1]);

		return true;
	}

	public override bool endExecute(ScenarioController sController)
	{
		if (!base.endExecute(sController))
		{
			return false;
		}

		//Apply the purchases to the scenario.
		// => decrement the player's gold.
		sController.Players.current.treasury -= TotalCost();

		// => add or suppress strength points/recupe points to the units for ALL the BATTLE CORPS.
		GM.currentSide.addReplacements(BoughtReplacements);

		// => Get the AvcPurchaseCards and set the cards that will be given to the player (DO NOT GIVE THEM RIGHT NOW).
		PhasePurchaseCards pPurchaseCards = sController.Phases.getPhase(
			GamePhaseType.PurchaseCards) as PhasePurchaseCards;

		// cardsToBuy is handed to PhasePurchaseCards, which draws the cards and only runs when
		// this is at least 1.
		if (pPurchaseCards != null)
		{
			pPurchaseCards.cardsToBuy = BoughtCards;
		}

		return true;
	}

#endregion

#region - private & protected methods -

	public UnitStack BuyableUnits(
		UnitController uc,
		RegionController rc,
		Player player)
	{
		if (uc == null || player == null || rc == null)
		{
			return null;
		}

		int unitCount = uc.Count;
		List<Unit> lBuyableUnits = new List<Unit>();
		UnitStack toReturn;

		for (int i = 0; i < unitCount; ++i)
		{
			Unit unit = uc[i];

			if (!player.owns(unit))
			{
				continue;
			}

			//In production, just update the quantities of unit yet in production.
			//otherwise, list the active units owned by player.
			if (rc.getProductionRegion(unit) == null)
			{
				// only consider the unit as buyable if it CAN be bought
				if (unit.CanBeBought &&
				    (unit.PoolStatus == UnitStatusType.In_Force_Pool) &&
				    rc.unitHasProductionPlaces(unit) &&
				    !unit.IsLeader)
				{
					lBuyableUnits.Add(unit);
				}
			}
			else
			{
				// A unit already in a production region counts as bought, so its gold stays in
				// TotalCost and ProjectedTreasury, and it is kept out of the buyable list.
				AddBoughtUnits(new UnitStack(unit));
			}
		}

		toReturn = null;

		if (lBuyableUnits.isNotEmpty())
		{
			// Order is move domain by its enum name, then localized nation name, then gold cost,
			// then short name. Domains therefore follow alphabetical order, not enum order.
			toReturn = new UnitStack(
				lBuyableUnits.OrderBy(u => u.MainMoveDomain.ToString())
							 .ThenBy(u => L.str(u.Nation.name))
							 .ThenBy(u => u.ProductionCost.gold)
							 .ThenBy(u => u.ShortName)
							 .ToList());
		}
		else
		{
			// Null is returned only for null inputs; with no buyable units this still gives an
			// empty stack.
			toReturn = new UnitStack(lBuyableUnits);
		}

		return toReturn;
	}

	public void SortBuyableByPrice(
		bool cheaperFirst)
	{
		if (Util.isNullOrEmpty(BuyableUnitsList))
		{
			return;
		}
		var orderedList = cheaperFirst
			? BuyableUnitsList.OrderBy(u => u.ProductionCost.gold)
			: BuyableUnitsList.OrderByDescending(u => u.ProductionCost.gold);

		var sortedUnits = orderedList.ToList();
		BuyableUnitsList.clear();
		BuyableUnitsList.AddUnits(sortedUnits);
	}

	public void SortBuyableByNation()
	{
		if (BuyableUnitsList != null)
		{
			BuyableUnitsList.sortByNation();
		}
	}

	public void AddBoughtUnits(
		UnitStack stack)
	{
		if (BoughtUnitsList == null)
		{
			BoughtUnitsList = new UnitStack();
		}
		BoughtUnitsList.AddStack(stack);
	}

	public bool RemoveBoughtUnit(
		Unit unit)
	{
		if (BoughtUnitsList == null)
		{
			return false;
		}
		return BoughtUnitsList.remove(unit);
	}

	public void AddBoughtCard(
		int count = 1)
	{
		// This only clamps at zero. Nothing caps BoughtCards at AvailableCards, so CardsLeftToBuy
		// can go negative.
		BoughtCards += count;
		if (BoughtCards < 0)
		{
			BoughtCards = 0;
		}
	}

	public void RemoveBoughtCard(
		int count = 1)
	{
		BoughtCards -= count;
		if (BoughtCards < 0)
		{
			BoughtCards = 0;
		}
	}

	public int CardsLeftToBuy
	{
		get
		{
			// E.g. 3 available and 1 bought leaves 2.
			return AvailableCards - BoughtCards;
		}
	}

	public void AddRepair(
		int count = 1)
	{
		BoughtReplacements += count;
		if (BoughtReplacements < 0)
		{
			BoughtReplacements = 0;
		}
	}

	public void RemoveRepair(
		int count = 1)
	{
		BoughtReplacements -= count;
		if (BoughtReplacements < 0)
		{
			BoughtReplacements = 0;
		}
	}

	public int TotalRepairCost()
	{
		return BoughtReplacements * RepairUnitCost;
	}

	public int TotalBoughtCardCost()
	{
		return BoughtCards * CardCost;
	}

	public int TotalUnitCost()
	{
		var unitCount = BoughtUnitsList == null ? 0 : BoughtUnitsList.count;
		var sum = 0;
		for (int i = 0; i < unitCount; ++i)
		{
			sum += BoughtUnitsList[i].ProductionCost.gold;
		}
		return sum;
	}

	public int TotalCost()
	{
		// E.g. units at 5 and 8 gold, one card at cost 4 and two repairs at cost 3 give 13 + 4 + 6
		// = 23.
		return TotalUnitCost() + TotalBoughtCardCost() + TotalRepairCost();
	}

	public int ProjectedTreasury()
	{
		// Without a player the projection is 0, so every positive cost fails the CanBuy and drop
		// checks.
		if (currentPlayer != null)
		{
			return currentPlayer.treasury - TotalCost();
		}
		return 0;
	}

	private void ExpenseChanged()
	{
		if (OnExpenseChange != null)
		{
			OnExpenseChange();
		}
	}

	public bool CanBeDropped(
		RegionView regionView,
		GUIDraggedUnitStack stack,
		bool showMessage = false)
	{
		if ((regionView == null) ||
		    (stack == null) ||
		    (stack.stack == null) ||
		    (currentPlayer == null))
		{
			return false;
		}

		// Only the first unit of the dragged stack is checked, including its cost against the
		// treasury.
		Unit unit = stack.stack[0];
		if (unit == null)
		{
			return false;
		}

		//The player must own the region.
		if (!currentPlayer.owns(regionView.region))
		{
			if (showMessage)
			{
				// this message is meant for a player and not an AI
				MonoSingleton<InGameMessageManager>.Instance.setColor(Color.red);
				MonoSingleton<InGameMessageManager>.Instance.showDynamic("Purchase_Drop_On_Enemy_Region",
					regionView.regionPosition, true);
			}
			// The verdict is also written to the dragged stack view, on every rejection path as
			// well as on success.
			stack.setAllowed(false);
			return false;
		}

		//The region cannot be bombed.
		if (regionView.region.isBombed)
		{
			if (showMessage)
			{
				// this message is meant for a player and not an AI
				MonoSingleton<InGameMessageManager>.Instance.setColor(Color.red);
				MonoSingleton<InGameMessageManager>.Instance.showDynamic("Purchase_Drop_On_Bombed_Region",
					regionView.regionPosition, true);
			}
			stack.setAllowed(false);
			return false;
		}

		//The region must have production facility matching the unit domain.
		if (!regionView.region.canProduce(unit))
		{
			if (showMessage)
			{
				// this message is meant for a player and not an AI
				MonoSingleton<InGameMessageManager>.Instance.setColor(Color.red);
				MonoSingleton<InGameMessageManager>.Instance.showDynamic("Purchase_Drop_Unit_Cannot_Be_Produced",
					regionView.regionPosition, true);
			}
			stack.setAllowed(false);
			return false;
		}

		//The player must have enough treasury.
		if (unit.ProductionCost.gold > ProjectedTreasury())
		{
			if (showMessage)
			{
				// this message is meant for a player and not an AI
				MonoSingleton<InGameMessageManager>.Instance.setColor(Color.red);
				MonoSingleton<InGameMessageManager>.Instance.showDynamic("Purchase_Drop_Not_Enough_Treasury",
					regionView.regionPosition, true);
			}
			stack.setAllowed(false);
			return false;
		}

		stack.setAllowed(true);
		return true;
	}

	//bool return => used to know whether or not the function worked!
	//=> If not worked, then the drag'n drop animation must be cancelled.
	public bool DropBoughtUnit(RegionView regionView, GUIDraggedUnitStack stackView)
	{
		//Test the drop before
		if (!CanBeDropped(regionView, stackView, true))
		{
			return false;
		}

		regionView.region.enableProductionAnchor(true);
		var pAnchorproduction = regionView.region.anchorTypeFirstOccurence(
			RegionAnchorType.Production) as RegionAnchorProduction;
		if (pAnchorproduction != null)
		{
			pAnchorproduction.addProduction(stackView.stack);
		}
		stackView.stack.setInProduction(true);
		stackView.setEnabled(false);

		// Added before ExpenseChanged so listeners see the new total.
		AddBoughtUnits(stackView.stack);

		ExpenseChanged();

		//Hide and disable the units.
		regionView.updateAnchorsView(RegionAnchorType.Production, true);

		//Mark that a unit has been purchased, this will be used to
		//vibrate the Treasury value in the LostTrust component.
		MonoSingleton<UserActionsManager>.Instance.onUnitPurchased(stackView.stack.unitInFront);
		return true;
	}

	public void CancelProduction(UnitStack stack)
	{
		if (Util.isNullOrEmpty(stack))
		{
			return;
		}
		for (int i = 0; i < stack.count; i++)
		{
			RemoveBoughtUnit(stack[i]);
		}
		// The expense event fires before OnProductionCancelled, so its handlers already see the
		// reduced totals.
		ExpenseChanged();

		if (OnProductionCancelled != null)
		{
			OnProductionCancelled(stack);
		}
	}

	public void ClearAIUnitsToReplace()
	{
		if (PPhaseAI == null)
		{
			return;
		}
		PPhaseAI.clearUnitsToReplace();
	}

	public bool CanBuyCard()
	{
		return CardCost <= ProjectedTreasury();
	}

	public bool CanBuyRepair()
	{
		return RepairUnitCost <= ProjectedTreasury();
	}

	//metadata: used to know whether or not
	//the player can actually buyb something.
	//When false, the "Finish Buying" button must be highlited, signifying that
	//there are not more units to purchase.
	public bool HasSomethingToBuy
	{
		get
		{
			//Space saving, we just need to know if the player
			//can buy one single thing.
			var oneBuyable = BoughtUnitsList == null
				? BuyableUnitsList.ToList().FirstOrDefault(
					u => u.ProductionCost.gold <= ProjectedTreasury())
				: BuyableUnitsList.ToList().FirstOrDefault(
					u => !BoughtUnitsList.contains(u) &&
					     u.ProductionCost.gold <= ProjectedTreasury());
			return !(oneBuyable == null &&
			         (!CanBuyCard() || CardsLeftToBuy <= 0) &&
			         !CanBuyRepair());
		}
	}

#endregion

#region -Serialization-

	public override System.Collections.Generic.Dictionary<string, object> toDictionary()
	{
		return base.toDictionary();
	}

	public override bool fromDictionary(System.Collections.Generic.Dictionary<string, object> parser, bool fromSave)
	{
		base.fromDictionary(parser, fromSave);
		// Missing keys keep the current values, which resetImpl sets from SharedData.
		RepairUnitCost = ParserUtil.GetInt32(parser, "repairCost", RepairUnitCost);
		CardCost = ParserUtil.GetInt32(parser, "cardCost", CardCost);
		return true;
	}

#endregion
}
