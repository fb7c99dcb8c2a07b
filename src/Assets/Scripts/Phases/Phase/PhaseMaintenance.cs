using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Phase avec les payements pour les maintenances
/// </summary>
public class PhaseMaintenance : Phase
{
	// ——— Variables ———————————————————————————————————
	// Propriétés

	public int minCost { get; protected set; }

	public MaintenanceModeType currentMode { get; set; }

	public int projectedPlayerTreasury { get; set; }

	// Private

	private PhaseMaintenanceAI pPhaseAI { get; set; }

	// Protected

	protected Dictionary<DomainType, MaintenanceStackList> pStacks { get; set; }
	protected Player currentPlayer;


	// ——— Méthodes ————————————————————————————————————
	// Public

	public PhaseMaintenance()
	{ }

	public override void resetImpl(bool loading = false)
	{
		initSceneName = SharedData.guiPhaseScenePrefix + GetType();
		showNextPhaseButton = false;
		type = GamePhaseType.Maintenance;
		name = SharedData.phaseNames[type];
		currentMode = MaintenanceModeType.None;
		// int.MaxValue stands for nothing left to pay: canStillPay is then false unless the
		// treasury is int.MaxValue itself.
		minCost = int.MaxValue;
		currentPlayer = null;
		projectedPlayerTreasury = 0;
		isAIPlayable = false;
		pStacks = null;
	}

	/// <summary>
	/// Test si la phase peut s'exécuter
	/// </summary>
	/// <param name="sController">Contrôleur de scénario</param>
	/// <returns>Vrai si la phase peut s'exécuter</returns>
	public override bool canExecute(ScenarioController sController)
	{
		//Pas de maintenance
		if(!base.canExecute(sController))
			return false;

		currentPlayer = sController.Players.current;
		// The current player is cached for Init and the payment methods.
		UnitStackList allStacks = GM.regions.regionsStacksFor(currentPlayer.nationSide, true);

		//On reset
		pStacks = null;

		// Sea and air units are each pooled into one entry per domain, so they are paid or
		// disbanded as a block. Land is kept per stack.
		UnitStack allUnits = allStacks.ToUnitStack();
		add(allUnits.withMainMoveDomain(DomainType.Sea));
		add(allUnits.withMainMoveDomain(DomainType.Air));

		for(int i = 0, count = allStacks.stackCount; i < count; i++)
			add(allStacks[i].withMainMoveDomain(DomainType.Land));

		// With nothing to pay, meaning no combat unit with a non-zero cost, the phase is skipped
		// and pStacks stays null.
		if(stackMaintenanceCost(DomainType.All) == 0)
			return false;

		// Each domain gets its own penalty, which MaintenanceStackList.applyDisband applies to
		// units marked Disbanded.
		if(!DictionaryUtil.isNullOrEmpty(pStacks))
		{
			if(pStacks.ContainsKey(DomainType.Air))
				pStacks[DomainType.Air].disbandPenalty = disbandPenaltyAir;
			if(pStacks.ContainsKey(DomainType.Land))
				pStacks[DomainType.Land].disbandPenalty = disbandPenaltyLand;
			if(pStacks.ContainsKey(DomainType.Sea))
				pStacks[DomainType.Sea].disbandPenalty = disbandPenaltySea;
		}

		return true;
	}

	/// <summary>
	/// Initialisation de la phase avant exécution
	/// </summary>
	/// <param name="sController">Contrôleur de scénario</param>
	/// <returns></returns>
	public override bool Init(ScenarioController sController)
	{
		if(!base.Init(sController)) return false;

		// Lifts the move locks left by the previous maintenance before new payments are computed.
		removeDisbandPenalty(sController);

		// All payments work on this projected value; the real treasury changes only in
		// applyMaintenanceCost.
		projectedPlayerTreasury = currentPlayer.treasury;

		//Lancement du payement automatique de ce qui peut être payé
		if(currentPlayer.isHuman)
			payPossibleStacks();

		return true;
	}

	/// <summary>
	/// Finalisation de la phase
	/// </summary>
	/// <param name="map">Map de la partie</param>
	/// <returns></returns>
	public override bool endExecute(Map map)
	{
		if(!base.endExecute(map))
			return false;

		//Met à jour le HUD pour être sûr que le trésor soit visible
		GSM.hud.updateHUDInfos();

		// Clears pStacks and the projected treasury so the next canExecute starts fresh.
		reset(false);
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

		// The AI decides payments and disbands first, then the projected treasury is written back.
		pPhaseAI = new PhaseMaintenanceAI(this);
		pPhaseAI.computeMaintenanceAI();
		applyMaintenanceCost();
		currentMode = MaintenanceModeType.Summary;

		return true;
	}

	/// <summary>
	/// Calcule le montant qu'une stack doit payer pour la maintenance
	/// </summary>
	/// <param name="stack">Stack d'unités à calculer</param>
	/// <param name="hasLogistic">Bonus si la stack est dans la supply</param>
	/// <returns>Montant à payer</returns>
	public static int maintenanceCost(UnitStack stack, bool hasLogistic = false)
	{
		return SharedData.maintenanceCost(stack.mainMoveDomain, stack.count, hasLogistic);
	}

	/// <summary>
	/// Récupère le total des stacks disponibles pour le payement par joueur pour le domaine concerné
	/// </summary>
	/// <param name="domain">Domaine concerné</param>
	/// <returns>Nombre de stacks</returns>
	public int stackCount(DomainType domain)
	{
		if(DictionaryUtil.isNullOrEmpty(pStacks)) return 0;
		if(domain == DomainType.None) return 0;

		if(domain == DomainType.All)
		{
			int count = 0;
			List<DomainType> keys = new List<DomainType>(pStacks.Keys);
			for(int i = 0, ic = keys.Count; i < ic; i++) count += pStacks[keys[i]].stackCount;
			return count;
		}

		if(!pStacks.ContainsKey(domain)) return 0;

		return pStacks[domain].stackCount;
	}

	/// <summary>
	/// Calcule le total des maintenances par domaine
	/// </summary>
	/// <param name="domain">Domaine cherché pour le calcul</param>
	/// <returns>Montant total de la maintenance des domaines</returns>
	public int stackMaintenanceCost(DomainType domain)
	{
		int cost = 0;

		if(DictionaryUtil.isNullOrEmpty(pStacks)) return cost;

		if(domain == DomainType.All)
		{
			List<DomainType> keys = new List<DomainType>(pStacks.Keys);
			for(int i = 0, ic = keys.Count; i < ic; i++) cost += pStacks[keys[i]].totalCost();
			return cost;
		}

		if(!pStacks.ContainsKey(domain)) return 0;

		return pStacks[domain].totalCost();
	}

	/// <summary>
	/// Calcule le montant total d'une stack
	/// </summary>
	/// <param name="s"></param>
	/// <returns></returns>
	public int stackMaintenanceCost(UnitStack s)
	{
		if(DictionaryUtil.isNullOrEmpty(pStacks)) return 0;

		if(Util.isNullOrEmpty(s)) return 0;
		DomainType domain = s.mainMoveDomain;

		if(!pStacks.ContainsKey(domain)) return 0;

		MaintenanceStack ms = pStacks[domain].maintenanceStackFor(s);

		if(ms == null) return 0;

		return ms.cost;
	}

	/// <summary>
	/// Récupère les stacks d'un domaine
	/// </summary>
	/// <param name="domain">Domaine dont la liste est voulue</param>
	/// <returns>Les stacks sous forme de liste, liste vide si le domaine est inexistant</returns>
	public UnitStackList stackListForDomain(DomainType domain)
	{
		if(DictionaryUtil.isNullOrEmpty(pStacks) || (domain != DomainType.All && !pStacks.ContainsKey(domain))) return new UnitStackList();

		UnitStackList stackList = null;

		if(domain == DomainType.All)
		{
			List<DomainType> keys = new List<DomainType>(pStacks.Keys);
			for(int i = 0, ic = keys.Count; i < ic; i++)
				if(stackList == null) stackList = pStacks[keys[i]].toStackList();
				else stackList.addStack(pStacks[keys[i]].toStackList());
		}
		else
		{
			stackList = pStacks[domain].toStackList();
		}

		return stackList;
	}

	/// <summary>
	/// Récupère la liste des maintenances d'un domaine
	/// </summary>
	/// <param name="domain">Domaine dont la maintenance est voulue</param>
	/// <returns>Liste des maintenances</returns>
	public MaintenanceStackList maintenanceList(DomainType domain)
	{
		if(DictionaryUtil.isNullOrEmpty(pStacks)) return null;
		switch(domain)
		{
		case DomainType.All:
		case DomainType.None:
			return null;
		default:
			if(!pStacks.ContainsKey(domain)) return null;
			break;
		}

		return pStacks[domain];
	}

	/// <summary>
	/// Marque le montant d'une stack comme étant payé
	/// </summary>
	/// <param name="s">Stack dont le payment doit être marqué</param>
	/// <param name="apply">Vrai pour appliquer le payement sur le trésor, faux pour l'implémenter seulement</param>
	public void setPaid(UnitStack s, bool apply = true)
	{
		if(DictionaryUtil.isNullOrEmpty(pStacks)) return;

		if(Util.isNullOrEmpty(s)) return;
		DomainType domain = s.mainMoveDomain;

		if(!pStacks.ContainsKey(domain)) return;

		MaintenanceStack ms = pStacks[domain].maintenanceStackFor(s);

		if(ms == null)
			return;

		// Only an unpaid entry is charged, so a second call does not pay twice. With apply false
		// the entry is marked paid and the treasury is left alone.
		if(apply && !ms.paid) projectedPlayerTreasury -= ms.cost;

		ms.paid = true;

		// Paying can raise the cheapest remaining cost, which canStillPay relies on.
		updateMinCost();
	}

	/// <summary>
	/// Marque le montant d'un domaine comme étant payé
	/// </summary>
	/// <param name="domain">Domaine dont le payment doit être marqué</param>
	/// <param name="apply">Vrai pour appliquer le payement sur le trésor, faux pour l'implémenter seulement</param>
	public void setPaid(DomainType domain, bool apply = true)
	{
		if(DictionaryUtil.isNullOrEmpty(pStacks) || domain == DomainType.None) return;

		if(domain == DomainType.All)
		{
			List<DomainType> keys = new List<DomainType>(pStacks.Keys);
			for(int i = 0, ic = keys.Count; i < ic; i++)
			{
				// Unpaid totals are read before setPaid; in the other order they would be zero and
				// nothing would be deducted.
				if(apply) projectedPlayerTreasury -= pStacks[keys[i]].totalUnpaid();
				pStacks[keys[i]].setPaid();
			}
			updateMinCost();
			return;
		}

		if(pStacks.ContainsKey(domain))
		{
			if(apply) projectedPlayerTreasury -= pStacks[domain].totalUnpaid();
			pStacks[domain].setPaid();
			updateMinCost();
		}
	}

	/// <summary>
	/// Récupère l'état de payement d'une stack
	/// </summary>
	/// <param name="s">Stack voulue</param>
	/// <returns>Etat de payement de la stack</returns>
	public bool paid(UnitStack s)
	{
		// A missing entry counts as paid, so stacks with no maintenance cost never block.
		if(DictionaryUtil.isNullOrEmpty(pStacks)) return true;

		if(Util.isNullOrEmpty(s)) return true;
		DomainType domain = s.mainMoveDomain;

		if(!pStacks.ContainsKey(domain)) return true;

		MaintenanceStack ms = pStacks[domain].maintenanceStackFor(s);

		if(ms == null) return true;

		return ms.paid;
	}

	/// <summary>
	/// Récupère l'état de payement d'un domaine
	/// </summary>
	/// <param name="domain">Domaine voulu</param>
	/// <returns>Etat de payement du domaine</returns>
	public bool paid(DomainType domain)
	{
		if(domain == DomainType.None || DictionaryUtil.isNullOrEmpty(pStacks)) return true;

		if(domain == DomainType.All)
		{
			List<DomainType> keys = new List<DomainType>(pStacks.Keys);
			for(int i = 0, ic = (ListUtil.isNullOrEmpty(keys) ? 0 : keys.Count); i < ic; i++)
				if(pStacks[keys[i]].totalUnpaid() != 0) return false;
			return true;
		}

		return (!pStacks.ContainsKey(domain) || pStacks[domain].totalUnpaid() == 0);
	}

	/// <summary>
	/// Récupère l'état si la stack peut être payé
	/// </summary>
	/// <param name="s">Stack à tester</param>
	/// <returns>Etat de payement de la stack</returns>
	public bool canPay(UnitStack s)
	{
		// A stack with no entry costs 0 and can always be paid.
		return (projectedPlayerTreasury >= stackMaintenanceCost(s));
	}

	/// <summary>
	/// Récupère le montant total payé
	/// </summary>
	/// <returns>Montant total payé</returns>
	public int totalPaid()
	{
		if(DictionaryUtil.isNullOrEmpty(pStacks)) return 0;

		int total = 0;
		List<DomainType> keys = new List<DomainType>(pStacks.Keys);
		for(int i = 0, ic = (ListUtil.isNullOrEmpty(keys) ? 0 : keys.Count); i < ic; i++)
			total += pStacks[keys[i]].totalPaid();
		return total;
	}

	/// <summary>
	/// Récupère le montant total impayé
	/// </summary>
	/// <returns>Montant total impayé</returns>
	public int totalUnpaid()
	{
		if(DictionaryUtil.isNullOrEmpty(pStacks)) return 0;

		int total = 0;
		List<DomainType> keys = new List<DomainType>(pStacks.Keys);
		for(int i = 0, ic = (ListUtil.isNullOrEmpty(keys) ? 0 : keys.Count); i < ic; i++)
			total += pStacks[keys[i]].totalUnpaid();
		return total;
	}

	/// <summary>
	/// Raccourci pour payer tout le monde
	/// </summary>
	public void payEverything()
	{
		setPaid(DomainType.All);
		currentMode = MaintenanceModeType.Summary;
	}

	/// <summary>
	/// Raccourci pour payer ce qui peut l'être en fonction du montant actuel
	/// </summary>
	public void payPossibleStacks()
	{
		// If not even the cheapest remaining entry is affordable, the mode switches to disband and
		// the projected treasury drops to 0.
		if(!canStillPay())
		{
			currentMode = MaintenanceModeType.Disband;
			projectedPlayerTreasury = 0;
			return;
		}

		// When everything is affordable it is paid in one go; otherwise the player picks in
		// Maintenance mode.
		if(totalUnpaid() <= projectedPlayerTreasury)
		{
			payEverything();
			return;
		}

		currentMode = MaintenanceModeType.Maintenance;
	}

	/// <summary>
	/// Le joueur a t'il au moins de quoi payer la moins chère des maintenance restante
	/// </summary>
	/// <returns>Le joueur peut continuer à payer</returns>
	public bool canStillPay()
	{
		return (minCost <= projectedPlayerTreasury);
	}

	/// <summary>
	/// Le joueur a t'il payé toutes les stacks
	/// </summary>
	/// <returns>Vrai si tout a été payé</returns>
	public bool allPaid()
	{
		return (totalUnpaid() == 0);
	}

	/// <summary>
	/// Le joueur doit-il disband des unités
	/// </summary>
	/// <returns>Vrai si il y a moins d'argent que le montant minimal</returns>
	public bool needDisband()
	{
		// Compares with the full cost of all entries, paid ones included.
		return (projectedPlayerTreasury < stackMaintenanceCost(DomainType.All));
	}

	/// <summary>
	/// Calcule le total des pas à disband pour une stack
	/// </summary>
	/// <param name="stack">Stack dont le total de pas est voulu</param>
	/// <returns>Nombre de pas à disband</returns>
	public static int disbandCount(UnitStack stack)
	{
		if(stack == null) return 0;
		// Example with 7 current steps and a rate of 0.5: floor(3.5) = 3, minus 1 Disbanded
		// modifier already on the stack, gives 2. There is no lower bound, so the result can go
		// below zero.
		return Mathf.FloorToInt(((float)stack.stepsCurrent) * SharedData.disbandLandPercentMalus) - stack.modificatorList().withEffect(ModificatorEffectType.Disbanded).count;
	}

	/// <summary>
	/// Applique les payements des stacks sur le trésor
	/// </summary>
	public void applyMaintenanceCost()
	{
		// Overwrites the treasury with the projected amount; nothing else is deducted here.
		currentPlayer.treasury = projectedPlayerTreasury;
	}

	/// <summary>
	/// Applique les marque pour l'application du disband sur un domaine précis
	/// </summary>
	/// <param name="domain">Domaine à appliquer</param>
	public void applyDisband(DomainType domain)
	{
		if(domain == DomainType.None || DictionaryUtil.isNullOrEmpty(pStacks)) return;

		if(DomainType.All == domain)
		{
			List<DomainType> keys = new List<DomainType>(pStacks.Keys);
			for(int i = 0, ic = (ListUtil.isNullOrEmpty(keys) ? 0 : keys.Count); i < ic; i++)
				pStacks[keys[i]].applyDisband();
			return;
		}

		if(pStacks.ContainsKey(domain))
			pStacks[domain].applyDisband();
	}

	/// <summary>
	/// Pénalité pour les unités navales qui sont détruites pour maintenance
	/// </summary>
	/// <param name="u">Unité qui disband</param>
	public void disbandPenaltySea(Unit u)
	{
		// A permanent lock tagged with the Maintenance phase; removeDisbandPenalty lifts it when
		// the next maintenance starts.
		Modificator stop = new Modificator(ModificatorEffectType.LockMoveModifier, ModificatorType.Malus, ModificatorDurationType.Permanent, "Disband Penalty", true, GamePhaseType.Maintenance, true);
		u.AddModifier(stop);
	}
	/// <summary>
	/// Pénalité pour les unités terrestres qui sont détruites pour maintenance
	/// </summary>
	/// <param name="u">Unité qui disband</param>
	public void disbandPenaltyLand(Unit u)
	{
		// Land units take one hit instead of a move lock.
		GM.units.HitUnit(u, UnitDamageCause.DisbandPenalty, System.Guid.Empty, 1, false);
	}
	/// <summary>
	/// Pénalité pour les unités aériennes qui sont détruites pour maintenance
	/// </summary>
	/// <param name="u">Unité qui disband</param>
	public void disbandPenaltyAir(Unit u)
	{
		// Same lock as for naval units.
		Modificator stop = new Modificator(ModificatorEffectType.LockMoveModifier, ModificatorType.Malus, ModificatorDurationType.Permanent, "Disband Penalty", true, GamePhaseType.Maintenance, true);
		u.AddModifier(stop);
	}

	/// <summary>
	/// Supprime les pénalités d'effet d'unités arrivées suite à un disband
	/// </summary>
	/// <param name="sController">Contrôleur de scénario</param>
	protected void removeDisbandPenalty(ScenarioController sController)
	{
		int count = sController.Units.Count;
		NationSide nationSide = sController.Players.current.nationSide;
		ModificatorList list = null;
		for(int i = 0; i < count; i++)
		{
			// Only units of the current player's side are unlocked, and only from locks tagged
			// with the Maintenance phase.
			if(nationSide.contains(sController.Units[i].Nation))
			{
				list = sController.Units[i].ModificatorsWithEffect(ModificatorEffectType.LockMoveModifier).withGamePhase(GamePhaseType.Maintenance);
				sController.Units[i].RemoveModifiers(list);
			}
		}
	}

	/// <summary>
	/// Récupère l'information si le joueur doit disband des unités ou non
	/// </summary>
	/// <param name="domain">Domaine à vérifier</param>
	/// <returns>Vrai si des unités ont disband</returns>
	public bool hadDisband(DomainType domain)
	{
		if(domain == DomainType.None || DictionaryUtil.isNullOrEmpty(pStacks)) return false;

		if(domain == DomainType.All)
		{
			List<DomainType> keys = new List<DomainType>(pStacks.Keys);
			for(int i = 0, ic = (ListUtil.isNullOrEmpty(keys) ? 0 : keys.Count); i < ic; i++)
				if(pStacks[keys[i]].hadDisband()) return true;
			return false;
		}

		return (pStacks.ContainsKey(domain) && pStacks[domain].hadDisband());
	}

	// Protected

	/// <summary>
	/// Ajoute une stack à payer dans le total
	/// </summary>
	/// <param name="stack">Stack à payer</param>
	protected void add(UnitStack stack)
	{
		if(Util.isNullOrEmpty(stack))
			return;

		// Only combat units cost maintenance, so non-combat units are left out of both cost and
		// disband.
		UnitStack combatStack = stack.withCategory(UnitCategoryType.Combat);
		if(Util.isNullOrEmpty(combatStack))
			return;

		DomainType domain = combatStack.mainMoveDomain;

		// Any supply found in the full stack gives the logistic bonus.
		MaintenanceStack ms = new MaintenanceStack(combatStack, !Util.isNullOrEmpty(stack.supply()));

		// Zero-cost stacks are dropped, so every stored entry has a non-zero cost and minCost
		// never takes 0.
		if(ms.cost != 0) minCost = Mathf.Min(minCost, ms.cost);
		else
		{
			ms = null;
			return;
		}

		// The dictionary and the per-domain lists are created on first use, so pStacks is null
		// while nothing costs anything.
		if(pStacks == null)
			pStacks = new Dictionary<DomainType, MaintenanceStackList>();
		if(!pStacks.ContainsKey(domain))
			pStacks[domain] = new MaintenanceStackList();

		pStacks[domain].add(ms);
	}

	/// <summary>
	/// Met à jour les informations sur le coût minimum pour autoser un nouveau payement
	/// </summary>
	private void updateMinCost()
	{
		// Air and sea are paid as whole lists, so their full total counts; land counts per unpaid
		// stack. Example: unpaid air totalling 6, plus land stacks of 4 (unpaid) and 2 (paid),
		// gives minCost 4. The result is int.MaxValue when everything is paid.
		int cost = int.MaxValue;
		MaintenanceStackList stacks = maintenanceList(DomainType.Air);
		if(stacks != null && !stacks.paid()) cost = Mathf.Min(stacks.totalCost(), cost);
		stacks = maintenanceList(DomainType.Sea);
		if(stacks != null && !stacks.paid()) cost = Mathf.Min(stacks.totalCost(), cost);
		stacks = maintenanceList(DomainType.Land);
		if(stacks != null && !stacks.paid()) for(int i = 0, ic = stacks.stackCount; i < ic; i++)
			if(!stacks[i].paid) cost = Mathf.Min(stacks[i].cost, cost);
		minCost = cost;
	}

	/// <summary>
	/// Lancecement automatique du disband pour un domaine
	/// </summary>
	/// <param name="domain">Domaine pour lequel appliquer le disband</param>
	public void autoDisband(DomainType domain)
	{
		// Air and sea lose their whole unpaid list, land only the units PhaseMaintenanceAI picks
		// from each unpaid stack. Units are marked before applyDisband because it acts only on the
		// Disbanded marker.
		if(domain == DomainType.Air || domain == DomainType.All)
		{
			if(pStacks.ContainsKey(DomainType.Air) && !paid(DomainType.Air))
			{
				pStacks[DomainType.Air].markAsDisband();
				applyDisband(DomainType.Air);
			}
		}
		if(domain == DomainType.Sea || domain == DomainType.All)
		{
			if(pStacks.ContainsKey(DomainType.Sea) && !paid(DomainType.Sea))
			{
				pStacks[DomainType.Sea].markAsDisband();
				applyDisband(DomainType.Sea);
			}
		}
		if(domain == DomainType.Land || domain == DomainType.All)
		{
			if(pStacks.ContainsKey(DomainType.Land) && !paid(DomainType.Land))
			{
				MaintenanceStackList ms = maintenanceList(DomainType.Land);
				if(ms != null)
				{
					UnitStack us = new UnitStack();
					for(int i = 0, ic = ms.stackCount; i < ic; i++)
					{
						if(!ms[i].paid) us.AddStack(PhaseMaintenanceAI.unitsToDisband(ms[i]));
					}
					ms.markAsDisband(us);
					applyDisband(DomainType.Land);
					us = null;
				}
			}
		}
	}
}
