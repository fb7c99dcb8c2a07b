/*
 * Drives the computer player's purchase phase in three spends: replaceUnits repairs wounded units,
 * buyUnit orders new units into producing regions, and buyCards may buy a card. Each spend takes
 * its configured share of the current treasury plus pPreviousBudgetRest, the unspent budget an
 * earlier call recorded, and subtracts what it actually spends from the treasury. The shares,
 * per-domain unit split, card chances and unit-count tables start from constructor defaults and
 * are overwritten by fromDictionary. Logging goes to a file only in debug mode; updateProperties
 * opens it and endExecute closes it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class PhasePurchaseAI : PhaseAI {
	/// <summary>
	/// Gets the number of units to replace. (units wounded to repair)
	/// </summary>
	/// <value>The number of units to replace.</value>
	public UnitStack unitsToReplace {
		// Refilled by replaceUnits on each call with the units whose replacement roll succeeded,
		// without the number of steps paid for each.
		get;
		protected set;
	}
	
	/// <summary>
	/// Gets or sets the p file log.
	/// </summary>
	/// <value>The p file log.</value>
	protected FileLogger pFileLog {
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the p budget domain.
	/// </summary>
	/// <value>The p budget domain.</value>
	protected Dictionary<DomainType, float> pPurchaseBudgetDomain {
		// Maps each domain to its fraction of the unit purchase budget, filled from
		// purchaseUnitDomainRepartition; buyUnit normalizes it in place before use.
		get;
		set;
	}
	
	/// <summary>
	/// Gets the budget replacement.
	/// </summary>
	/// <value>The budget replacement.</value>
	public float budgetReplacement {
		get;
		protected set;
	}
	
	/// <summary>
	/// Gets the budget purchase unit.
	/// </summary>
	/// <value>The budget purchase unit.</value>
	public float budgetPurchaseUnit {
		get;
		protected set;
	}
	
	/// <summary>
	/// Gets the budget purchase card.
	/// </summary>
	/// <value>The budget purchase card.</value>
	public float budgetPurchaseCard {
		get;
		protected set;
	}
	
	/// <summary>
	/// Gets the replace chance per unit.
	/// </summary>
	/// <value>The replace chance per unit.</value>
	public float replaceChancePerUnit {
		get;
		protected set;
	}
	
	/// <summary>
	/// Gets or sets the purchase card cases.
	/// </summary>
	/// <value>The purchase card cases.</value>
	public Dictionary<int, float> purchaseCard {
		// Key is the number of cards in hand; value is the 0 to 1 chance that buyCards buys one
		// card.
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the purchase count for pool budget.
	/// </summary>
	/// <value>The purchase count for pool budget.</value>
	public Dictionary<int, Dictionary<int, int>> purchaseCountForPoolBudget {
		// Outer key is a force-pool size threshold, inner key a budget threshold, inner value the
		// unit count unitCountToBuy returns.
		get;
		set;
	}

	/// <summary>
	/// Gets or sets the p rest of previous purchase budget.
	/// </summary>
	/// <value>The p previous budget rest.</value>
	protected int pPreviousBudgetRest {
		// Written by replaceUnits and, for domains that buy nothing, by unitsToBuyForDomain; the
		// next budget computation adds it on top of the treasury share.
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the p phase.
	/// </summary>
	/// <value>The p phase.</value>
	protected PhasePurchase pPhase {
		get;
		set;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PhasePurchaseAI"/> class.
	/// </summary>
	/// <param name="phasePurchase">Phase purchase.</param>
	public PhasePurchaseAI (PhasePurchase phasePurchase) {
		pPhase = phasePurchase;
		
		// Defaults, each a fraction of the treasury or a 0 to 1 chance; fromDictionary may replace
		// them.
		budgetReplacement = 0.5f;
		budgetPurchaseUnit = 0.2f;
		budgetPurchaseCard = 0.2f;
		replaceChancePerUnit = 0.8f;
	}
	
	/// <summary>
	/// Updates the properties.
	/// </summary>
	/// <param name="phase">Phase.</param>
	/// <param name="sController">S controller.</param>
	public override void updateProperties (GamePhaseType phase, ScenarioController sController) {
		base.updateProperties (phase, sController);
		
		// The logger exists only in debug mode, so log calls made earlier or outside debug mode
		// write nothing.
		if (SharedData.debugMode) {
			pFileLog = new FileLogger (PathGameData.PathToLogDir
									   , string.Format ("AI Purchase {0} Turn {1} {2}.txt", GM.sc.Current.name, GM.sc.Current.currentTurn, GM.currentPlayer.nationSide.DisplayName)
			                           ); 
		}

		log ("\n+++++++++++++++ PHASE PURCHASE AI +++++++++++++++\n");
	}
	
	/// <summary>
	/// Replaces the units. Return car the count of units to heal
	/// </summary>
	/// <returns>The actual units was wounded.</returns> 
	/// <param name="sController">S controller.</param>
	public int replaceUnits (ScenarioController sController) {
		Player pCurrent = sController.Players.current;

		log ("\n***************  Replace Unit for " + (pCurrent == null ? "NONE" : pCurrent.nationSide.DisplayName));
		// Human players get no automatic replacements.
		if (pCurrent == null || !pCurrent.isComputer) {
			return 0;
		}

		NationSide pCurrentSide = pCurrent.nationSide;
		if (pCurrentSide == null) {
			return 0;
		}

		// E.g. a carried rest of 20 and a treasury of 300 at share 0.5 give 20 + 150 = 170; the
		// cast drops any fraction.
		int currentBudget = pPreviousBudgetRest + (int)(pCurrent.treasury * budgetReplacement);
		log ("\tReplacement Budget = " + pPreviousBudgetRest.ToString() + " + " + pCurrent.treasury.ToString() + " * " + budgetReplacement.ToString () + " = " + currentBudget.ToString () + " $");
		if (currentBudget == 0) {
			return 0;
		}

		UnitStack currentNationUnits = sController.Units.WithSide (pCurrentSide);
		UnitStack unitsWounded = PhaseReplacement.replaceableUnits(currentNationUnits, true);

		log ("\tCount unit wounded " + unitsWounded.count.ToString ());
		if (Util.isNullOrEmpty (unitsWounded)) {
			// With nothing to repair, the whole budget is carried over and the treasury is not
			// charged.
			pPreviousBudgetRest = currentBudget;
			return 0;
		}
		
		// Domains are visited starting with the nation's preferred one, then in the order the
		// remaining values stay in domainList.
		DomainType currentDomain = sController.Players.current.nationSide.mainNation.preferedDomain;
		List<DomainType> domainList = new List<DomainType> (EnumTypes.enum2ValuesArray<DomainType> ());
		domainList.Remove (DomainType.All);	// All takes every unit: the other domains already cover them
		
		UnitStack replaceableUnits = null;
		if (unitsToReplace == null) {
			unitsToReplace = new UnitStack ();
		} else {
			unitsToReplace.clear();
		}
		
		int cost = 0;
		int domainCount = domainList.Count;
		// Each pass handles currentDomain, removes it from domainList and moves on to the first
		// domain still listed.
		for (int i = 0 ; i < domainCount ; i ++) {
			replaceableUnits = unitsWounded.withMainMoveDomain (currentDomain).sortByPowerIndex (DomainType.None, BattleRole.Attacker, false);
			if (Util.isNullOrEmpty (replaceableUnits)) {
				domainList.Remove (currentDomain);
				if (domainList.Count > 0) {
					currentDomain = domainList [0];
				}
				continue;
			}
			
			domainList.Remove (currentDomain);
			
			int count = replaceableUnits.count;
			for (int j = 0 ; j < count ; j ++) {
				// Stops in this domain once the budget is used exactly; a smaller leftover is
				// still tried unit by unit.
				if ((currentBudget - cost) == 0) {
					break;
				}
				
				Unit tempUnit = replaceableUnits [j];
				int mN = tempUnit.NeededReplacements ();
				int k = 0;
				
				// Check the possible heal factor See if enough gold
				for (; k < mN ; k ++) {
					if (currentBudget - cost - (k + 1) * pPhase.RepairUnitCost < 0) {
						break;
					} 
				}
				
				// We can heal.. Check if unit will pass test
				if (k != 0) { 
					if (replaceUnit (tempUnit)) {
						log ("\tReplace Unit " + tempUnit.name);
						cost += k * pPhase.RepairUnitCost;
					} else {
						log ("\tNot Replaced Unit " + tempUnit.name);
					}
				}
			}
			
			if (domainList.Count > 0) {
				currentDomain = domainList [0];
			}
		}

		log ("\tFinal Replacement Budget " + (currentBudget - cost).ToString ());
		// The leftover, e.g. 170 − 120 = 50, becomes the carry-over; only the amount spent leaves
		// the treasury.
		pPreviousBudgetRest = currentBudget - cost;
		pCurrent.treasury -= cost;
		log ("\tTreasury " + sController.Players.current.treasury.ToString () + " $ ");

		return this.unitsToReplace.count;
	}

	/// <summary>
	/// Buys the unit. return true if a Unit was bought
	/// </summary>
	/// <returns><c>true</c>, if unit was bought, <c>false</c> otherwise.</returns>
	/// <param name="sController">S controller.</param>
	public bool buyUnit (ScenarioController sController) {
 		log ("\n***************  Buy Unit for " + (sController.Players.current == null ? "NONE" : sController.Players.current.nationSide.DisplayName) + " ***************");
 		int budget = pPreviousBudgetRest + (int)(sController.Players.current.treasury * budgetPurchaseUnit);
 		log ("\tPurchase Budget : " + sController.Players.current.treasury.ToString () + " * " + budgetPurchaseUnit.ToString () + " = " + budget.ToString () + " $ ");
		if (budget == 0) {
 			return false;
		}

		// Without a domain split from fromDictionary, nothing is bought.
		if (DictionaryUtil.isNullOrEmpty (pPurchaseBudgetDomain)) {
			return false;
		}
		// Normalizes the split in place before any share is read; once the shares sum to 1, a
		// further call adds 0 to each.
		validateBuyDomainRepartition ();

		List<DomainType> domainList = new List<DomainType> (pPurchaseBudgetDomain.Keys);
		UnitStack purchasableUnits = pPhase.BuyableUnits (sController.Units, sController.Regions, sController.Players.current); 
		
		UnitStack purchasingUnits = null;
		
		int domainCount = domainList.Count;
		int unitPurchaseBudget = 0;
		int unitToProduceCount = 0;
		
		for (int i = 0 ; i < domainCount ; i ++) {
			// Domain share times total budget, truncated: 0.6 × 170 gives 102.
			unitPurchaseBudget = (int)(pPurchaseBudgetDomain [domainList [i]] * budget);
			purchasingUnits = unitsToBuyForDomain (domainList [i], unitPurchaseBudget, purchasableUnits);
			unitToProduceCount = purchasingUnits.count;
						
			for (int j = 0 ; j < unitToProduceCount ; j ++) {
				// Only units actually placed in a region's production are charged.
				if (produceUnit (purchasingUnits [j], sController)) {
					log ("\n\tBuy Unit : " + purchasingUnits [j].name + " / Cost : " + purchasingUnits [j].ProductionCost.gold);
					sController.Players.current.treasury -= purchasingUnits [j].ProductionCost.gold;
				}
			}
			purchasableUnits -= purchasingUnits;
			log ("\tTreasury " + sController.Players.current.treasury.ToString ());
		}

		// True once the budget and split checks pass, even if no unit was produced.
		return true;
	}
	
	/// <summary>
	/// Buys the card. Return the number of bought cards
	/// </summary>
	/// <returns>The number of bought cards.</returns>
	/// <param name="sController">S controller.</param>
	public int buyCards (ScenarioController sController) {
		log ("*************** BUY CARDS ***************");
		int cardCount = sController.Players.current.cardsInHandCount;
		log ("\tCards In Hand " + cardCount.ToString ());
		int currentBudget = (int)(budgetPurchaseCard * sController.Players.current.treasury) + this.pPreviousBudgetRest;
		log ("\tBuy Cards Budget = " + pPreviousBudgetRest.ToString() + " + " + sController.Players.current.treasury.ToString () + " * " + budgetPurchaseCard.ToString () + " = " + currentBudget.ToString());
		if (currentBudget < pPhase.CardCost) {
			return 0;
		}

		// If the max hand is reach 
		if (cardCount == sController.Players.current.cardsInHandMaxCount 
		    && !sController.Current.allowExtraCardsAfterPurchase        
		    && CardsAI.containsMaxDiscardPriority(sController.Players.current.cardsInHand, sController.CurrentTurn)) {
			// Reached only with a full hand, no extra cards allowed after purchase and cards at
			// maximum discard priority held. It returns as many cards as are both discardable and
			// affordable, e.g. 2 such cards, a budget of 250 and a card cost of 100 give min(2, 2)
			// = 2. The treasury is not charged in this branch.
			int map = CardsAI.numMaxDiscardPriority(sController.Players.current.cardsInHand,sController.CurrentTurn);
			int b = currentBudget / pPhase.CardCost;
			return Math.Min(map, b);
		}
		
		int ret = 0;
		float buyCardPercent = 0f;
		// The chance stays 0 unless 0 < cardCount < purchaseCard.Count, so an empty hand never
		// triggers a random purchase.
		if (purchaseCard != null) {
			if (cardCount < purchaseCard.Count) {
				if (cardCount > 0) {
					buyCardPercent = purchaseCard [cardCount];
				}
			}
		}
		
		// The 0 to 1 chance becomes a whole percentage for shouldBeDone, e.g. 0.35 becomes 35.
		int randomValue =(int)(buyCardPercent * 100);
		log ("\tChance To Buy Card " + randomValue.ToString ());
		bool bBuy = SystemUtil.shouldBeDone (randomValue);
		log ("\tCard bought ? " + bBuy.ToString ());
		// At most one card is bought here, and only a bought card is charged.
		ret = bBuy ? 1 : 0;
		sController.Players.current.treasury -= ret * pPhase.CardCost;
		log ("\tTreasury " + sController.Players.current.treasury.ToString ());

		return ret;
	}
	
	/// <summary>
	/// Determines whether this instance is unit to replace.
	/// </summary>
	/// <returns><c>true</c> if this instance is unit to replace; otherwise, <c>false</c>.</returns>
	/// <param name="u">Unit.</param>
	protected bool replaceUnit (Unit u) {
		// Returns false without rolling if replaceUnits has not yet created the list.
		if (unitsToReplace == null) {
			return false;
		}
		
		// A replaceChancePerUnit of 0.8 gives a roll value of 80.
		if (SystemUtil.shouldBeDone ((int)(replaceChancePerUnit * 100.0f))) {
			unitsToReplace.addUnit (u);
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Ends the execute.
	/// </summary>
	public override void endExecute () {
		base.endExecute ();
		
		closeLog ();
	}

	/// <summary>
	/// Clears the units to replace.
	/// </summary>
	public void clearUnitsToReplace () {
		if (unitsToReplace == null) {
			return;
		}
		unitsToReplace.clear ();
	}

	/// <summary>
	/// Compute the array of unit to buy with the rest of the budget
	/// </summary>
	/// <returns>The units to buy.</returns>
	/// <param name="budget">Budget.</param>
	/// <param name="stack">Stack.</param>
	protected UnitStack bestBIVUnitAffordable (int budget, UnitStack stack) {
		if (Util.isNullOrEmpty (stack)) {
			return null;
		}
		
		// Picks are removed from st, not from the stack argument.
		UnitStack st = new UnitStack (stack);
		UnitStack buyableStack = new UnitStack ();
		Unit candidate = null;
		// Greedy: repeatedly takes the highest-BIV remaining unit and adds it only if its gold
		// cost fits the remaining budget; each unit is considered once because it leaves st either
		// way.
		while (budget != 0 && !Util.isNullOrEmpty (st) && canBuyOneUnit (budget, st)) {
			candidate = bestBIVUnit (st);
			// bestBIVUnit returns null when no unit scores above 0, which ends the loop.
			if (candidate == null) {
				break;
			}
			st.remove (candidate);
			if (candidate.ProductionCost.gold > budget) {
				continue;
			}
			buyableStack.addUnit (candidate);
			budget -= candidate.ProductionCost.gold;
		}
		
		return buyableStack;
	}
	 
	protected Unit bestBIVUnit (UnitStack stack) {
		if (Util.isNullOrEmpty (stack)) {
			return null;
		}

		Unit best = null;
		// Starts at 0 with a strict comparison, so only a positive BIV can win, and the first unit
		// with the top score wins ties.
		int bestBIV = 0;
		int currentBIV = 0;
		
		int uCount = stack.count;
		for (int i = 0 ; i < uCount ; i ++) {
			currentBIV = computeBIV (stack [i]);
			if (currentBIV > bestBIV) {
				bestBIV = currentBIV;
				best = stack [i];
			}
		}
		
		return best;
	}
	
	protected UnitStack mostExpensiveAffordable (int budget, UnitStack stack) {
		log ("\n\t--- MOST EXPENSIVE AFFORDABLE ---");
		if (Util.isNullOrEmpty (stack)) {
			return null;
		}
		
		UnitStack us = new UnitStack ();
		// Walks from the last index to the first, the reverse of lessExpensiveAffordable. A unit
		// is added when its gold cost keeps the stack's incomeProductionCost within budget; a unit
		// that does not fit is skipped and later ones are still tried.
		for (int i = stack.count - 1; i >= 0; i--) {
			if (us.incomeProductionCost () + stack [i].ProductionCost.gold <= budget) {
				us.addUnit (stack [i]);
				log ("\tMost expensive affordable " + i.ToString () + " : " + stack [i].name + " / " + stack [i].ProductionCost.ToString ());
			}
		}
		
		return us;
	}
	
	protected UnitStack lessExpensiveAffordable (int budget, UnitStack stack) {
		log ("\n\t--- LESS EXPENSIVE AFFORDABLE ---");
		if (Util.isNullOrEmpty (stack)) {
			return null;
		}
		
		UnitStack us = new UnitStack ();
		int uCount = stack.count;
		// Same test as mostExpensiveAffordable but from the first index upward, so the sort from
		// unitsToBuyForDomain decides which end is favoured.
		for (int i = 0; i < stack.count; i++) {
			if (us.incomeProductionCost () + stack [i].ProductionCost.gold <= budget) {
				us.addUnit (stack [i]);
				log ("\tLess expensive affordable " + i.ToString () + " : " + stack [i].name + " / " + stack [i].ProductionCost.ToString ());
			}
		}
		
		return us;
	}
	
	protected void validateBuyDomainRepartition () {
		if (DictionaryUtil.isNullOrEmpty (pPurchaseBudgetDomain)) {
			return;
		}
		
		// Keys are copied to a list first because entries are removed from the dictionary during
		// the loop.
		List<DomainType> domains = new List<DomainType> (pPurchaseBudgetDomain.Keys);
		int domCount = domains.Count;
		float percent = 0;
		
		for (int i = 0 ; i < domCount ; i ++) {
			if (pPurchaseBudgetDomain [domains [i]] == 0) {
				pPurchaseBudgetDomain.Remove (domains [i]);
			} else {
				percent += pPurchaseBudgetDomain [domains [i]];
			}
		}
		
		domains = new List<DomainType> (pPurchaseBudgetDomain.Keys);
		domCount = domains.Count;
		
		// The missing or surplus share is spread evenly so the remaining domains sum to 1. Land
		// 0.5, Sea 0.3 and Air 0 drop Air, sum to 0.8 and become Land 0.6 and Sea 0.4; a sum of
		// 1.2 over two domains takes 0.1 from each.
		float partPercent = (1.0f - percent) / domCount;
		
		for (int i = 0 ; i < domCount ; i ++) {
			pPurchaseBudgetDomain [domains [i]] += partPercent;
		}
	}
	
	protected UnitStack unitsToBuyForDomain (DomainType domain, int unitPurchaseBudget, UnitStack allPurchasableUnits) {
		UnitStack unitToBuy = new UnitStack ();
		
		// Restricts the pool to units whose main move domain is this one.
		UnitStack purchasableUnits = new UnitStack (allPurchasableUnits).withMainMoveDomain (domain);
		log ("\n\tPurchasable Units for Domain " + domain.ToString () + " with budget of " + unitPurchaseBudget.ToString () + " $ : " + purchasableUnits.count.ToString ());
		
		// When nothing here is affordable, the domain's whole budget becomes the carry-over and an
		// empty stack is returned.
		if (Util.isNullOrEmpty (purchasableUnits) || !canBuyOneUnit (unitPurchaseBudget, purchasableUnits)) {
			pPreviousBudgetRest = unitPurchaseBudget;
			return unitToBuy;
		}
		
		if (purchasableUnits.count > 1) {
			purchasableUnits = purchasableUnits.sortByIncomeProductionCost (true);
		}
		
		// A configured count of 0 for this budget and pool size means nothing is bought in this
		// domain.
		int unitToBuyCount = unitCountToBuy (unitPurchaseBudget, purchasableUnits.count);
		log ("\tUnit Count To Buy : " + unitToBuyCount.ToString ());
		
		if (unitToBuyCount == 0) {
			pPreviousBudgetRest = unitPurchaseBudget;
			return unitToBuy;
		}
		
		// Small pools (at most the most-expensive threshold) buy from the last index, large pools
		// (at least the less-expensive threshold) buy from the first index, and pools in between
		// buy by BIV. If both thresholds match, most-expensive wins because it is tested first.
		bool mostExpensive = purchasableUnits.count <= SharedData.aiPurchasePhaseThresholdMostExpensive;
		bool lessExpensive = purchasableUnits.count >= SharedData.aiPurchasePhaseThresholdLessExpensive;
		
		if (mostExpensive) {
			log ("\tBuy Most Expensive");
			unitToBuy = mostExpensiveAffordable (unitPurchaseBudget, purchasableUnits);
		} else if (lessExpensive) {
			log ("\tBuy Less Expensive");
			unitToBuy = lessExpensiveAffordable (unitPurchaseBudget, purchasableUnits);
		} else {
			log ("\tBuy By Buy Interest Value");
			unitToBuy = bestBIVUnitAffordable (unitPurchaseBudget, purchasableUnits);
		}
		
		return unitToBuy;
	}
	
	protected bool canBuyOneUnit (int budget, UnitStack stack) {
		if (Util.isNullOrEmpty (stack)) {
			return false;
		}
		
		// Affordable if the budget covers the gold cost of the unit minIncomeProductionCost
		// returns.
		Unit u = stack.minIncomeProductionCost ();
		return budget >= u.ProductionCost.gold;
	}
	
	protected Unit mostExpensiveUnit (UnitStack purchasableUnits, int unitPurchaseBudget) {
		Unit mostExpensive = null;
		// Returns the unit with the highest gold cost within budget, the first one on ties, or
		// null when none costs more than 0 and at most the budget.
		int expensivePrice = 0;
		
		int uCount = purchasableUnits.count;
		for (int i = 0 ; i < uCount ; i ++) {
			if (purchasableUnits [i].ProductionCost.gold > expensivePrice
			    && purchasableUnits [i].ProductionCost.gold <= unitPurchaseBudget) {
				expensivePrice = purchasableUnits [i].ProductionCost.gold;
				mostExpensive = purchasableUnits [i];
			}
		}
		
		return mostExpensive;
	}
	
	protected bool produceUnit (Unit u, ScenarioController sController) {
		List<Region> selectedRegions = null;
		log ("\n\t--- PRODUCE UNIT ---");
		// Gathers every region whose canProduce accepts the unit, then picks one through
		// SystemUtil.randomRange.
		for (int i = 0, regionCount = sController.Regions.count; i < regionCount; i++) {
			if (sController.Regions[i].canProduce(u)) {
				if (selectedRegions == null) { 
					selectedRegions = new List<Region>();
				}
				selectedRegions.Add (sController.Regions[i]);
				log ("\t\tRegion " + sController.Regions [i].name + " can produce unit " + u.name);
			}
		}

		// No producing region means false, and buyUnit then does not charge for the unit.
		if (ListUtil.isNullOrEmpty(selectedRegions)) {
			return false;
		}
		
		Region r = selectedRegions[SystemUtil.randomRange(0, selectedRegions.Count - 1)];
		r.addProduction (u);
		r.enableProductionAnchor(true);

		log ("\t\tUnit " + u.name + " in production @ region " + r.name);
		return true;
	}
	
	public int unitCountToBuy (int budget, int forcePoolCount) {
		if (budget <= 0 || forcePoolCount <= 0) {
			return 0;
		}
		
		// Two-step lookup: take the first pool key, in key enumeration order, above
		// forcePoolCount, then the first budget key in its table above budget. With pools {5:
		// {100: 1, 300: 2}}, a pool of 3 and a budget of 150 select pool 5 and budget key 300,
		// returning 2.
		List<int> fp = new List<int>(purchaseCountForPoolBudget.Keys);
		int tmpInt = -1;
		int count = fp.Count;
		for (int i = 0 ; i < count ; i ++) { 
			if (fp[i] > forcePoolCount) {
				tmpInt = i;
				// Setting i to count ends the loop at the first match.
				i = count;
			}
		}
		
		// No threshold above the pool size, or later above the budget, yields 0.
		if (tmpInt == -1) {
			return 0;
		}
		
		Dictionary<int, int> pbci = purchaseCountForPoolBudget [fp [tmpInt]];
		if (pbci == null) {
			return 0;
		}
		
		fp = new List<int>(pbci.Keys);
		tmpInt = -1;
		count = fp.Count;
		for (int i = 0; i < count ; i ++) {
			if (fp[i] > budget) {
				tmpInt = i;
				i = count;
			}
		}
		
		if (tmpInt == -1) {
			return 0;
		}
		
		return pbci [fp [tmpInt]];			
	}
	
	protected int computeBIV (Unit unit) {
		// Buy interest value: the attack combat factor, counted twice for elite units, plus
		// morale, role and heavy bonuses and a move range bonus. E.g. a non-heavy elite land
		// cavalry unit with combat factor 3, morale 2, a cavalry bonus of 1, a range factor of 0.5
		// and base range 3 scores 3 + 3 + 2 + 1 + floor(1.5) = 10.
		int ret = unit.CombatFactor (unit.MainMoveDomain, BattleRole.Attacker, true);
		if (unit.IsElite) {
			ret += unit.CombatFactor (unit.MainMoveDomain, BattleRole.Attacker, true);
		}
		ret += unit.Morale (true);
		
		if (unit.MainMoveDomain == DomainType.Land
		    && unit.Role == UnitRoleType.Cavalry) {
			ret += SharedData.aiPurchasePhaseBIVRoleCBonus;
		}
		if (unit.IsHeavy) { ret += SharedData.aiPurchasePhaseBIVHeavyBonus; }
		
		if (unit.MainMoveDomain == DomainType.Air
		    && unit.Role == UnitRoleType.Fighter) {
			ret += SharedData.aiPurchasePhaseBIVRoleFBonus;
		}
		
		ret += (int)Mathf.Floor ((float)(SharedData.aiPurchasePhaseBIVMoveRangeBonus (unit.MainMoveDomain) * unit.BaseMoveRange));
		
		log ("BIV Unit " + unit.name + " " + ret.ToString ());
		
		return ret;
	}
	
	public List<int> purchaseCardCases () {
		// These key accessors return null rather than an empty list when the table is missing or
		// empty.
		if (DictionaryUtil.isNullOrEmpty (purchaseCard)) {
			return null;
		}
		
		return new List<int> (purchaseCard.Keys);
	}
	
	public List<int> purchaseUnitPoolCases () {
		if (DictionaryUtil.isNullOrEmpty (purchaseCountForPoolBudget)) {
			return null;
		}
		
		return new List<int> (purchaseCountForPoolBudget.Keys);
	}
	
	public List<int> purchaseUnitBudget (int unitPool) {
		if (DictionaryUtil.isNullOrEmpty (purchaseCountForPoolBudget)) {
			return null;
		}
		
		if (!purchaseCountForPoolBudget.ContainsKey (unitPool)) {
			return null;
		}
		
		return new List<int> (purchaseCountForPoolBudget [unitPool].Keys);
	}
	
	public float percentPurchaseUnitBudget (DomainType domain) {
		// A domain without a share, or one dropped as zero by validateBuyDomainRepartition, reads
		// as 0.
		if (pPurchaseBudgetDomain == null || !pPurchaseBudgetDomain.ContainsKey (domain)) {
			return 0.0f;
		}

		return pPurchaseBudgetDomain [domain];
	}
	
	/// <summary>
	/// Initialize
	/// </summary>
	/// <param name="parser"></param>
	/// <returns></returns>
	protected override bool fromDictionary(Dictionary<string, object> parser) {
		if (parser == null) {
			return false;
		}
		
		Dictionary<string, object> tmpBudgetElementDict = null;

		// Each ratio falls back to its current value when its key is absent.
		if (parser.ContainsKey("budgetRepartition")) {
			tmpBudgetElementDict = parser["budgetRepartition"] as Dictionary<string, object>;
			budgetReplacement = ParserUtil.GetFloat(tmpBudgetElementDict, "replacement", budgetReplacement);
			budgetPurchaseUnit = ParserUtil.GetFloat(tmpBudgetElementDict, "purchaseUnit", budgetPurchaseUnit);
			budgetPurchaseCard = ParserUtil.GetFloat(tmpBudgetElementDict, "purchaseCard", budgetPurchaseCard);
		}
		replaceChancePerUnit = ParserUtil.GetFloat(parser, "replaceChancePerUnit", replaceChancePerUnit);
		
		// Replaces the whole split; keys are domain names, and names that map to DomainType.None
		// are ignored.
		if (parser.ContainsKey ("purchaseUnitDomainRepartition")) {
			if (pPurchaseBudgetDomain == null) {
				pPurchaseBudgetDomain = new Dictionary<DomainType, float>();
			} else {
				pPurchaseBudgetDomain.Clear ();
			}
			tmpBudgetElementDict = parser["purchaseUnitDomainRepartition"] as Dictionary<string, object>;

			int pdCount = tmpBudgetElementDict.Count;
			List<string> pds = new List<string> (tmpBudgetElementDict.Keys);
			for (int i = 0 ; i < pdCount ; i ++) {
				DomainType dom = EnumTypes.str2EnumType <DomainType> (pds[i], DomainType.None);
				if (dom != DomainType.None) {
					pPurchaseBudgetDomain[dom] = ParserUtil.GetFloat(tmpBudgetElementDict, pds[i], 0.0f);
				}
			}
		}
		
		if (parser.ContainsKey ("purchaseCardsForOwned")) {
			if (purchaseCard == null) {
				purchaseCard = new Dictionary<int, float>();
			} else {
				purchaseCard.Clear();
			}
		
			tmpBudgetElementDict = parser["purchaseCardsForOwned"] as Dictionary<string, object>;
			int cardCount = tmpBudgetElementDict.Count;
			List<string> cccs = new List<string> (tmpBudgetElementDict.Keys);

			int key;
			for (int i = 0 ; i < cardCount; i ++) {
				// Keys are card counts as text; a key that is not an integer is skipped.
				try {
					key = int.Parse(cccs[i]);
				} catch {
					continue;
				}
				purchaseCard [key] = ParserUtil.GetFloat (tmpBudgetElementDict, cccs[i], 0.0f);
			}
		}
		
		if (parser.ContainsKey ("purchaseCountForPoolBudget")) {
			if (purchaseCountForPoolBudget == null) {
				purchaseCountForPoolBudget = new Dictionary<int, Dictionary<int, int>> ();
			} else {
				// Inner tables are cleared as well as the outer one.
				List<int> ks = new List<int> (purchaseCountForPoolBudget.Keys);
				int c = ks.Count;
				for (int i = 0 ; i < c ; i ++) {
					purchaseCountForPoolBudget[ks[i]].Clear ();
				}
				purchaseCountForPoolBudget.Clear ();
			}
			
			// Expected shape is pool size to a table of budget to unit count, all keys as integer
			// text, e.g. {"5": {"100": 1, "300": 2}}.
			tmpBudgetElementDict = parser["purchaseCountForPoolBudget"] as Dictionary<string, object>;
			int poolCount = tmpBudgetElementDict.Count;

			List<string> pp = new List<string> (tmpBudgetElementDict.Keys);

			int keyInt;
			Dictionary<string, object> tmpDict = null;
			int eltCount = 0;
			List<string> ks0 = null;
			Dictionary<int, int> budgetCount = null;
			int tmpBudgetCount = 0;
			for (int i = 0 ; i < poolCount ; i ++) {
				try {
					keyInt = int.Parse (pp[i]);
				} catch {
					continue;
				}
				
				// tmpBudgetElementDict[pp[i]] should be a Dictionary<string, object>
				tmpDict = tmpBudgetElementDict[pp[i]] as Dictionary<string, object>;
				if (tmpDict != null) {
					ks0 = new List<string>(tmpDict.Keys);
					eltCount = ks0.Count;
					
					for (int j = 0 ; j < eltCount ; j ++) {
						try {
							tmpBudgetCount = int.Parse(ks0[j]);
						} catch {
							continue;
						}
						int c = ParserUtil.GetInt32 (tmpDict, ks0[j], 0);
						if (budgetCount == null) {
							budgetCount = new Dictionary<int, int> ();
						}
						budgetCount [tmpBudgetCount] = c;
					}
					
					// A pool gets an inner table only if at least one inner key parsed;
					// budgetCount is reset so the next pool starts its own.
					if (budgetCount != null) {
						purchaseCountForPoolBudget[keyInt] = budgetCount;
						budgetCount = null;
					}
				}
			}
		}
		
		// Returns true for any non-null parser, whichever keys were present.
		return true;
	}
	
	protected void closeLog () {
		if (SharedData.debugMode && pFileLog != null) {
			pFileLog.closeLogFile ();
			// Nulling the logger makes later log and closeLog calls do nothing until
			// updateProperties opens a new one.
			pFileLog = null;
		}
	}
	
	protected void log (string msg) {
		if (SharedData.debugMode && pFileLog != null) {
			pFileLog.write (msg, true);
		}
	}	
}
