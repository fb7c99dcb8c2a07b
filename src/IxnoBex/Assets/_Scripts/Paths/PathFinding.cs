using System;
using System.Collections.Generic;

/// <summary>Ricerca dei percorsi (Dijkstra) sul grafo delle regioni per uno stack in movimento.<para/>
/// Il costo di un passo è quello del movimento (connessione + terreno, vedi StackMovement.RegionMoveCost) più i costi
/// aggiuntivi impostati con SetParameters; il percorso trovato viene poi valutato regione per regione (StackPath.updateStatesAndCost)
/// e, se attraversa uno stato da evitare, la regione colpevole viene ignorata e la ricerca ripetuta (TriesPerPath volte)</summary>
public class PathFinding
{
	#region properties

	protected Region pStart;
	protected UnitStack pStack;
	protected DomainType pDomain;
	protected NationSide pSide;

	/// <summary>costi calcolati dall'ultima UpdateRegionCosts (regioni esplorate)</summary>
	protected Dictionary<Region, double> pCosts;
	protected Dictionary<Region, Region> pPrevious;

	protected HashSet<Region> pIgnoredRegions = new HashSet<Region>();

	// parametri (SetParameters)
	protected bool pIgnoreUnexploredCost;
	protected bool pIgnoreExploredCost;
	protected bool pForceNationSide;
	protected List<RegionState> pStatesToAvoid = new List<RegionState>();
	protected List<DomainType> pDomainPriority;
	protected Func<Region, double> pEntryExtraCost;
	protected double pMaxMoveRange = double.MaxValue;

	/// <summary>la regione di partenza</summary>
	public Region Start { get { return pStart; } }

	/// <summary>lo stack che si muove</summary>
	public UnitStack MovingStack { get { return pStack; } }

	/// <summary>la regione da raggiungere con GetCheapestPath()</summary>
	public Region Objective { get; set; }

	/// <summary>numero di ricerche tentate per un percorso, ignorando ogni volta la regione che lo rende invalido</summary>
	public int TriesPerPath { get; set; }

	/// <summary>se true gli stati delle regioni della mappa sono ripristinati dopo la valutazione di un percorso</summary>
	public bool keepRegionStates { get; set; }

	/// <summary>True se nessuna regione confinante con la partenza è raggiungibile (tutte ignorate o non attraversabili)</summary>
	public bool CannotLeaveStartRegion
	{
		get
		{
			if (pStart == null) return true;
			RegionConnection[] connections = pStart.connections;
			int count = pStart.connectionsCount;
			for (int i = 0; i < count; i++)
			{
				RegionConnection conn = connections[i];
				if (conn != null && canEnter(pStart, conn.connectedRegion(pStart), conn, null)) return false;
			}
			return true;
		}
	}
	#endregion

	#region constructors
	public PathFinding(Region start, UnitStack stack) : this(start, stack, (stack != null) ? stack.mainMoveDomain : DomainType.None, (Region)null) {}

	public PathFinding(Region start, UnitStack stack, DomainType domain, Region objective = null)
	{
		pStart = start;
		pStack = stack ?? new UnitStack();
		pDomain = domain;
		pSide = (pStack.count > 0) ? GM.nationSides[pStack] : null;
		Objective = objective;
		TriesPerPath = 5;
		keepRegionStates = true;
	}

	/// <summary>Ricerca per la ritirata da una battaglia: movableUnitNation, se indicata, fissa il lato che si muove</summary>
	public PathFinding(Region battleRegion, UnitStack stack, DomainType domain, Nation movableUnitNation) : this(battleRegion, stack, domain, (Region)null)
	{
		if (movableUnitNation != null) pSide = GM.nationSides.sideFor(movableUnitNation);
		pFromBattle = true;
	}

	/// <summary>A retreat leaves the battle region: its enemies do not make the first step invalid</summary>
	private readonly bool pFromBattle;
	#endregion

	#region parameters
	/// <summary>Imposta i parametri della ricerca</summary>
	/// <param name="ignoreOverstacking">gli stati di overstacking non rendono invalido un percorso</param>
	/// <param name="ignoreUnexploredCost">le regioni oltre i costi esplorati (UpdateRegionCosts) sono considerate irraggiungibili</param>
	/// <param name="invalidStatesForRetreat">stati delle regioni che rendono invalido un percorso</param>
	/// <param name="domainPriority">domini attraversabili oltre a quello dello stack, in ordine di preferenza (ogni cambio di dominio costa di più)</param>
	/// <param name="getEntryExtraCostFromRegion">costo supplementare per entrare in una regione</param>
	/// <param name="uFloatMaxValue">costo massimo di un percorso</param>
	/// <param name="forceNationSide">le regioni intermedie devono essere del lato che si muove (o di nessuno)</param>
	/// <param name="ignoreExploredCost">ogni percorso è ricercato di nuovo, senza usare i costi esplorati</param>
	public void SetParameters(bool ignoreOverstacking, bool ignoreUnexploredCost, List<RegionState> invalidStatesForRetreat,
		List<DomainType> domainPriority = null, Func<Region, double> getEntryExtraCostFromRegion = null, float uFloatMaxValue = float.MaxValue,
		bool forceNationSide = false, bool ignoreExploredCost = false)
	{
		pIgnoreUnexploredCost = ignoreUnexploredCost;
		pIgnoreExploredCost = ignoreExploredCost;
		pForceNationSide = forceNationSide;
		pDomainPriority = domainPriority;
		pEntryExtraCost = getEntryExtraCostFromRegion;
		pMaxMoveRange = (uFloatMaxValue >= float.MaxValue) ? double.MaxValue : uFloatMaxValue;

		pStatesToAvoid = new List<RegionState>();
		if (invalidStatesForRetreat != null)
		{
			for (int i = 0; i < invalidStatesForRetreat.Count; i++)
			{
				RegionState state = invalidStatesForRetreat[i];
				if (ignoreOverstacking && isOverstackingState(state)) continue;
				if (!pStatesToAvoid.Contains(state)) pStatesToAvoid.Add(state);
			}
		}
		pCosts = null;
		pPrevious = null;
	}

	/// <summary>Le regioni indicate non saranno attraversate né raggiunte</summary>
	public void AddIgnoredRegions(IEnumerable<Region> regions)
	{
		if (regions == null) return;
		foreach (Region r in regions)
		{
			if (r != null && r != pStart) pIgnoredRegions.Add(r);
		}
		pCosts = null;
		pPrevious = null;
	}

	private static bool isOverstackingState(RegionState state)
	{
		return state == RegionState.MoveSelectedOverstacking || state == RegionState.MoveSelectedBattleAndOverstacking
			|| state == RegionState.MoveSelectedInterceptAndOverstacking || state == RegionState.MoveSelectedAntiAircraftAndOverstacking;
	}
	#endregion

	#region costs
	/// <summary>Calcola il costo del percorso più economico dalla partenza verso ogni regione (fino a maxCost)</summary>
	/// <param name="useCrossBorderCost">entrare in una regione di un altro lato costa un punto in più</param>
	public void UpdateRegionCosts(bool useCrossBorderCost, double maxCost = double.MaxValue)
	{
		search(null, useCrossBorderCost, Math.Min(maxCost, pMaxMoveRange), null, out pCosts, out pPrevious);

		if (SharedData.debugMode && GM.regions != null)
		{
			foreach (KeyValuePair<Region, double> pair in pCosts)
			{
				RegionView view = GM.regions.viewForRegion(pair.Key);
				if (view != null) view.setDebugInfos(pair.Value.ToString("0.#"));
			}
		}
	}

	/// <summary>Costo calcolato per raggiungere la regione, +infinito se non esplorata o irraggiungibile</summary>
	public double PathFindingCost(Region region)
	{
		if (pCosts == null) UpdateRegionCosts(false);
		double cost;
		if (region != null && pCosts.TryGetValue(region, out cost)) return cost;
		return double.PositiveInfinity;
	}

	/// <summary>Le regioni raggiungibili (partenza compresa)</summary>
	public Region[] ReachableRegions()
	{
		if (pCosts == null) UpdateRegionCosts(false);
		return new List<Region>(pCosts.Keys).ToArray();
	}

	/// <summary>Le regioni raggiungibili con un costo non superiore a range, dalla più lontana alla più vicina</summary>
	public Region[] RegionsWithDecreasingCost(double range)
	{
		return GetSortedRegionsWith(r => PathFindingCost(r) <= range, true);
	}

	/// <summary>Le regioni esplorate che soddisfano la condizione, ordinate per costo (crescente o decrescente)</summary>
	public Region[] GetSortedRegionsWith(Func<Region, bool> condition, bool decreasingCost)
	{
		if (pCosts == null) UpdateRegionCosts(false);
		List<Region> regions = new List<Region>();
		foreach (Region r in pCosts.Keys)
		{
			if (condition == null || condition(r)) regions.Add(r);
		}
		regions.Sort((a, b) => decreasingCost ? pCosts[b].CompareTo(pCosts[a]) : pCosts[a].CompareTo(pCosts[b]));
		return regions.ToArray();
	}
	#endregion

	#region paths
	/// <summary>Percorso valido più economico verso objective, null se non esiste</summary>
	public StackPath GetCheapestPathTo(Region objective, bool useCrossBorderCost = false)
	{
		Objective = objective;
		return GetCheapestPath(useCrossBorderCost);
	}

	/// <summary>Percorso valido più economico dalla partenza verso Objective (con gli stati di ogni regione), null se non esiste</summary>
	/// <param name="useCrossBorderCost">entrare in una regione di un altro lato costa un punto in più</param>
	public StackPath GetCheapestPath(bool useCrossBorderCost = false)
	{
		Region objective = Objective;
		if (pStart == null || objective == null || pIgnoredRegions.Contains(objective))
			return null;

		HashSet<Region> tempIgnored = new HashSet<Region>();
		int tries = Math.Max(1, TriesPerPath);
		for (int t = 0; t < tries; t++)
		{
			RegionList regions = findRegions(objective, useCrossBorderCost, t == 0 ? null : tempIgnored);
			if (regions == null) return null;

			StackPath path = new StackPath(regions, objective, pStack);
			path.addAvoidedState(pStatesToAvoid);
			path.updateStatesAndCost(false, keepRegionStates, pFromBattle);
			if (path.valid()) return path;

			// la prossima ricerca ignora la regione che rende invalido il percorso
			Region toIgnore = path.firstRegionToIgnore();
			if (toIgnore == null || toIgnore == pStart || toIgnore == objective || tempIgnored.Contains(toIgnore))
				return null;
			tempIgnored.Add(toIgnore);
		}
		return null;
	}

	/// <summary>Percorso valido più economico tra due regioni per lo stack dato</summary>
	public static StackPath GetCheapestPath(Region from, Region to, UnitStack stack, DomainType domain, bool ignoreOverstacking = false, List<RegionState> avoidStates = null)
	{
		PathFinding pf = new PathFinding(from, stack, domain, to);
		pf.SetParameters(ignoreOverstacking, false, avoidStates ?? new List<RegionState>(MovementRules.MovementForbiddenStateArray));
		return pf.GetCheapestPath();
	}

	/// <summary>Le regioni del percorso dall'objective alla partenza (come le vuole StackPath), null se irraggiungibile</summary>
	private RegionList findRegions(Region objective, bool useCrossBorderCost, HashSet<Region> extraIgnored)
	{
		Dictionary<Region, Region> previous;
		if (objective == pStart)
			return new RegionList(new List<Region> { pStart });

		bool useExplored = !pIgnoreExploredCost && extraIgnored == null && !useCrossBorderCost && pCosts != null;
		if (useExplored && pPrevious.ContainsKey(objective))
		{
			previous = pPrevious;
		}
		else
		{
			if (useExplored && pIgnoreUnexploredCost) return null;		// oltre i costi esplorati

			Dictionary<Region, double> costs;
			search(objective, useCrossBorderCost, pMaxMoveRange, extraIgnored, out costs, out previous);
			if (!costs.ContainsKey(objective)) return null;
		}

		List<Region> list = new List<Region>();
		for (Region r = objective; r != null; r = previous.TryGetValue(r, out Region p) ? p : null)
			list.Add(r);
		return new RegionList(list);
	}

	/// <summary>Dijkstra dalla partenza; si ferma quando objective (se non null) è raggiunta</summary>
	private void search(Region objective, bool useCrossBorderCost, double maxCost, HashSet<Region> extraIgnored,
		out Dictionary<Region, double> costs, out Dictionary<Region, Region> previous)
	{
		costs = new Dictionary<Region, double>();
		previous = new Dictionary<Region, Region>();
		if (pStart == null) return;

		HashSet<Region> done = new HashSet<Region>();
		PriorityQueue<Region, double> queue = new PriorityQueue<Region, double>();
		costs[pStart] = 0.0;
		queue.Enqueue(pStart, 0.0);

		while (queue.TryDequeue(out Region region, out double cost))
		{
			if (!done.Add(region)) continue;
			if (region == objective) break;

			RegionConnection[] connections = region.connections;
			int count = region.connectionsCount;
			for (int i = 0; i < count; i++)
			{
				RegionConnection conn = connections[i];
				if (conn == null) continue;
				Region next = conn.connectedRegion(region);
				if (next == null || done.Contains(next) || !canEnter(region, next, conn, extraIgnored)) continue;
				if (pForceNationSide && next != objective && next.nationSide != null && !next.isAllied(pSide)) continue;

				double nextCost = cost + stepCost(region, next, useCrossBorderCost);
				if (nextCost > maxCost) continue;
				if (!costs.TryGetValue(next, out double known) || nextCost < known)
				{
					costs[next] = nextCost;
					previous[next] = region;
					queue.Enqueue(next, nextCost);
				}
			}
		}
	}

	/// <summary>True se lo stack può passare da una regione all'altra attraverso la connessione</summary>
	private bool canEnter(Region from, Region to, RegionConnection conn, HashSet<Region> extraIgnored)
	{
		if (to == null || !to.playable || pIgnoredRegions.Contains(to) || (extraIgnored != null && extraIgnored.Contains(to)))
			return false;
		if (pStack.count > 0 && !MovementRules.CanPassThrough(pStack, conn, pDomain, from, out string error))
			return false;
		if (pDomain == DomainType.Air || to.domain == pDomain || pDomain == DomainType.All) return true;
		// cambio di dominio: solo verso i domini ammessi (mare per lo sbarco/imbarco o porto)
		if (pDomainPriority != null) return pDomainPriority.Contains(to.domain);
		return true;
	}

	/// <summary>Costo per entrare in to da from</summary>
	private double stepCost(Region from, Region to, bool useCrossBorderCost)
	{
		double cost;
		if (pStack.count > 0 && pSide != null)
			cost = StackMovement.RegionMoveCost(from, to, pStack, pSide, true, true);
		else
			cost = (pDomain == DomainType.Air) ? (from.connectionWith(to)?.airCrossCost ?? 1) : (to.currentTerrain?.moveCost ?? 1);

		if (pEntryExtraCost != null) cost += pEntryExtraCost(to);
		if (useCrossBorderCost && to.nationSide != null && to.nationSide != pSide) cost += 1.0;
		if (pDomainPriority != null && pDomain != DomainType.Air && to.domain != pDomain)
			cost += pDomainPriority.IndexOf(to.domain) + 1;		// preferisce non cambiare dominio
		return cost;
	}
	#endregion
}
