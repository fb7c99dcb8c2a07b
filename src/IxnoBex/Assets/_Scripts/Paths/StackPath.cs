using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>Rappresenta il percorso di movimento di uno stack, dove ogni step è una regione</summary>
public class StackPath
{
	/// <summary>nome del profilo AI al momento dell'invio dell'ordine di movimento</summary>
	public string aiProfileName;

	#region properties

	/// <summary>Contains every step of the move from first to last region, plus the state of each region <para/>
	/// <b>IT IS AN INTERNAL PROPERTY: To access the collection of regions use the ToRegionList property</b></summary>
	protected PathStep[] pPath {	get; set; }

	/// <summary>Il movement cost per il percorso intero, (invalido se lo stack cambia)</summary>
	public double cost {	get;	protected set; }

	/// <summary>Returns the cost without the 'raw' modifiers applied</summary>
	public double rawCost {	get;	protected set; }

	/// <summary>l'obiettivo ricercato se i percorsi sono stati calcolati con goal-seek (null quado l'obiettivo è tutta la mappa)</summary>
	public Region objective {		get;		protected set; }

	/// <summary>Consente di entrare (se necessario) negli stati Pass</summary>
	public bool enterStructure {		get;	set; }

	/// <summary>Consente di entrare (se necessario) negli stati Embark (consente la costruzione di un transporto
	/// per raggiungere l'obiettivo ma fallisce se l'invasione finale non e' possibile)</summary>
	public bool enterTransport {		get;		set; }

	/// <summary>se false lo stack rimane visibile alla fine dello spostamento anche se non è più nel territorio del giocatore</summary>
	public bool hideStackOnMoveEnd {		get;		protected set; }

	/// <summary>lo stack al seguito su cui sarà calcolata la power ratio. Se ci sono più stack solo questo è considerato per le reazioni di attacco</summary>
	public UnitStack stack {		get;		protected set; }

	/// <summary>
	/// Filled lazily by setObjectiveValue. A missing domain reads as 0.
	/// </summary>
	protected Dictionary<DomainType, int> pObjectiveValue { get; set; }

	/// <summary>
	/// Null until a non-empty list is added. Duplicates may appear, which does not affect Contains.
	/// </summary>
	protected List<RegionState> pStatesToAvoid { get; set; }
	public List<RegionState> statesToAvoid { get { return pStatesToAvoid; } }

	/// <summary>True if this path is being used by AI for a bombing mission</summary>
	public bool bombing { get; private set; }
	#endregion
	#region Costruttori
	/// <summary>utilizzato dal reader</summary>
	protected StackPath()
	{
		enterStructure = false;
		hideStackOnMoveEnd = true;
	}

    /// <summary>Costruisce StackPath da start verso objective. Lo stack viene sempre duplicato. <para/>
	/// <b>NOTA:</b> viene memorizzato nel percorso il riferimento alle regioni da raggiungere non l'ordine del path</summary>
	/// <param name="start"></param>
	/// <param name="objective"></param>
    public StackPath(Region start, Region objective, UnitStack stackMoving)
	{
		set(new RegionList(new List<Region> { objective, start }));					// crea il path e setta lo stato di partenza e arrivo
		this.objective = objective;

		// A copy of the moving stack is kept, so later changes made through this path do not go to
		// the stack passed in.
		if (stackMoving != null) stack = new UnitStack(stackMoving);

        enterStructure = false;
        hideStackOnMoveEnd = true;
    }

	/// <param name="pathFound">il percorso da analizzare PARTE dall'OBIETTIVO</param>
	/// <param name="objective">l'obiettivo finale</param><param name="stackMoving"></param>
	public StackPath(RegionList pathFound, Region objective, UnitStack stackMoving)
	{
		set(pathFound);	// crea il path e setta lo stato di partenza e arrivo
		this.objective = objective;
		if (stackMoving != null) stack = new UnitStack(stackMoving);
		
		enterStructure = false;
		hideStackOnMoveEnd = true;
	}

	/// <summary>Clona il percorso e compila i parametri restanti</summary>
	/// <param name="stackPathFrom">percorso base di cui fare il clone</param>
	/// <param name="stackMoving">stack al seguito</param>
	public StackPath(StackPath stackPathFrom, UnitStack stackMoving)
	{
		// When stackPathFrom is null nothing is assigned: pPath and stack stay null and
		// hideStackOnMoveEnd stays false.
		if (stackPathFrom != null)
		{
			set(stackPathFrom.ToRegionList, false);					// crea il path e setta lo stato di partenza e arrivo
			objective = stackPathFrom.objective;
			if (stackMoving != null) stack = new UnitStack(stackMoving);

			enterStructure = stackPathFrom.enterStructure;
			hideStackOnMoveEnd = stackPathFrom.hideStackOnMoveEnd;
			addAvoidedState(stackPathFrom.statesToAvoid);
			// Recomputed only after stack and the avoided states are set, because both change the
			// states and the cost.
			updateStatesAndCost();
		}
	}
	#endregion
	
	#region metodi pubblici

	/// <summary>Restituisce l'ultima regione raggiungibile con lo stack attuale</summary>
	public Region furthestReachableRegion()
	{
		int count = Count;
		if (count <= 1)	return null;

		PathStep step;
		Region result = null;
		// Index 0 (the start) is never tested. The scan stops at the first avoided, failing or
		// forbidden step. For example, with states [start, Pass, Pass, Fail] it returns the region
		// at index 2. It returns null if the step right after the start is blocked.
		for (int i = 1; i < count; i++)
		{
			step = pPath[i];
			if (!hasStateToAvoid(step.state) && !MovementRules.MovementFails(step.state) && !MovementRules.MovementForbidden(step.state))
				result = step.region;
			else
				i = count;
		}
		return result;
	}

	/// <summary>Restituisce true se l'ultima regione raggiungibile con lo stack attuale è quella di partenza</summary>
	public bool reachableIsStart()		{ Region f = furthestReachableRegion(); return f == null || start == f; }

	/// <summary>True se il percorso è valido per essere utilizzato con lo stack attuale, 
	/// incluso il cambiamento di tutti gli stati in AttackMustPass e objective contenuto </summary>
	public bool valid() { RegionState state; return valid(out state); }

	/// <summary>True se il percorso è valido per essere utilizzato con lo stack attuale, 
	/// incluso il cambiamento di tutti gli stati in AttackMustPass e objective contenuto </summary>
	public bool valid(out RegionState state) 
	{
		state = RegionState.None;
		// A path whose objective is not among its regions is never valid. state reports the first
		// avoided state that blocks the path.
		if (pPath.isNullOrEmpty() || objective == null || !Contains(objective))
			return false;

		PathStep step = firstRegionWithStateToAvoid();			// restituisce la prima regione che impedisce quel percorso
		if (step.region != null) state = step.state;			// regione di blocco del path, passabile

		return step.region == null;								// restituisce un risultato
	}

	/// <summary>numero di regioni nel percorso compresa partenza e arrivo (== array.length)</summary>
	public int Count
	{
		// A path that was never set counts as 0 regions.
		get { return (pPath != null) ? pPath.Length : 0; }
	}

	/// <summary>Restituisce true se il percorso contiene la regione indicata</summary>
	public bool Contains(Region region)
	{
		if (region == null) return false;

		int count = Count;
		for (int i = 0; i < count; i++)
		{
			if (pPath[i].region == region)
				return true;
		}
		return false;
	}

	/// <summary>Restituisce la posizione della regione nel percorso, -1 se non presente</summary>
	public int IndexOf(Region region)
	{
		if (region == null) return -1;

		int count = Count;
		for (int i = 0; i < count; i++)
		{
			if (pPath[i].region == region)
				return i;
		}
		return -1;
	}

	/// <summary>Lo stato attuale della regione data, RegionState.None se la regione non appartiene al percorso</summary>
	public RegionState StateForRegion(Region region)
	{
		if (region == null) return RegionState.None;

		int count = Count;
		PathStep step;
		for (int i = 0; i < count; i++)
		{
			step = pPath[i];
			if (step.region == region)
				return step.state;
		}
		return RegionState.None;
	}

	/// <summary>Restituisce la prima regione con stato da evitare (seguendo l'ordine del percorso)</summary>
	/// <returns></returns>
	private PathStep firstRegionWithStateToAvoid()
	{
		PathStep step;
		int count = Count;
		// Unlike furthestReachableRegion, this scan includes the start at index 0. A null region
		// in the returned step means no avoided state was found.
		for (int i = 0; i < count; i++)
		{
			step = pPath[i];
			if (hasStateToAvoid(step.state))
				return step;
		}
		return new PathStep(null, RegionState.None);
	}

	/// <summary>Restituisce la regione successiva alla prima regione con stato da evitare</summary>
	public Region firstRegionToIgnore()
	{
		PathStep step = firstRegionWithStateToAvoid();
		if (step.region == null)	return null;

		RegionState rs = step.state;
		// For these two states the region before the blocking one is returned instead. This is
		// null when the blocking region is the start.
		if (rs == RegionState.MoveSelectedCrossedEnemy || rs == RegionState.MoveSelectedInvalidDisembark)
		{
			return previous(step.region);	// per i 2 precedenti l'AI potrebbe in basso trovare la pass per superarlo, rimanendo per una 
		}
		else return step.region;
	}

	/// <summary>ultima regione trovata nel path realtivo allo stato (null se state non e' nel path)</summary>
	public Region lastRegionWithState(RegionState state)
	{
		PathStep step;
		int count = Count;
		for (int i = count - 1; i >= 0; i--)
		{
			step = pPath[i];
			if (step.state == state) return step.region;
		}
		return null;
	}

	/// <summary>prima regione trovata nel path realtivo allo stato (null se state non e' nel path)</summary>
	public Region firstRegionWithState(RegionState state)
	{
		PathStep step;
		int count = Count;
		for (int i = 0; i < count; i++)
		{
			step = pPath[i];
			if (step.state == state) return step.region;
		}
		return null;
	}

	/// <summary>ultima regione trovata nel path realtivo agli stati indicati (null se state è null o nessuno stato e' nel path)</summary>
	public Region lastRegionWithState(params RegionState[] state)
	{
		if (state == null)
			return null;

		PathStep step;
		int count = Count;
		// The outer loop runs over path positions from the end, so the latest matching step wins
		// whatever the order of the states argument.
		for (int i = count - 1; i >= 0; i--) 
		{
			for (int j = state.Length - 1; j >= 0; j--)
			{
				step = pPath[i];
				if (step.state == state[j]) return step.region;
			}
		}
		return null;
	}

	/// <summary>restituisce il primo stato in RegionState.stateToAvoid, RegionState.None se non ce ne sono</summary>
	public RegionState firstAvoidedState()
	{
		PathStep step = firstRegionWithStateToAvoid();
		return							(step.region != null) ? step.state : RegionState.None;
	}

	/// <summary>Restituisce la prima regione del percorso</summary>
	public Region firstRegion
	{
		get	{ return (!pPath.isNullOrEmpty()) ? pPath[0].region : null; }
	}

	/// <summary>Restituisce la prima regione del percorso con il dominio indicato</summary>
	public Region firstRegionWithDomain(DomainType domain)
	{
		if (domain == DomainType.All) return firstRegion;

		int count = Count;
		for (int i = 0; i < count; i++)
		{
			if (this[i].region.domain == domain) return this[i].region;
		}
		return null;
	}

	/// <summary>Restituisce tutte le regioni del percorso aventi dominio domain</summary>
	public RegionList regionsWithDomain(DomainType domain)
	{
		if (domain == DomainType.All) return ToRegionList;

		int count = Count;
		// Stays null when no region has the domain, so callers must check for null as well as
		// empty.
		RegionList rListSDomain = null;
		for (int i = 0; i < count; i++)
		{
			if (this[i].region.domain == domain) rListSDomain += this[i].region;
		}

		return rListSDomain;
	}

	/// <summary>Restituisce l'ulitma regione del percorso (==objective)</summary>
	public Region lastRegion { get {	return objective;	}	}

	/// <summary>Restituisce true se il percorso utilizza il dominio indicato</summary>
	public bool useDomain(DomainType domain)
	{
		// None is never a used domain. Air counts as used for any path, including an empty one.
		if (domain == DomainType.None && Count > 0)	return false;

		if (domain == DomainType.Air) return true;			// Air è locata sopra ogni regione

		int count = Count;
		// All is true only when every domain value except None and All appears in at least one
		// region.
		if (domain == DomainType.All)
		{
			List<DomainType> domainActive = new List<DomainType>(EnumTypes.enum2ValuesArray<DomainType>());
			domainActive.Remove(DomainType.None);	domainActive.Remove(DomainType.All);
			for (int i = 0; i < count; i++)
			{
				if (domainActive.Contains(this[i].region.domain))
				{
					domainActive.Remove(this[i].region.domain);
					if (domainActive.isNullOrEmpty()) return true;
				}
			}
			return false;
		}
		else
		{
			for (int i = 0; i < count; i++)
			{
				if (this[i].region.domain == domain)  return true;
			}
		}
		return false;
	}

	/// <summary>Restituisce la regione di partenza del path</summary>
	public Region start {		get	{ return (Count > 0) ? this[0].region : null; } }

	/// <summary>Restituisce l'elemento PathStep alla posizione indicata <para/>
	/// [<i>int</i>]</summary>
	/// <param name="index">indice >= 0 && &lt;count</param>
	/// <returns>restituisce una copia di PathStep, altrimenti null</returns>
	public PathStep this[int index]		
	{
		get		
		{
			// An out-of-range index gives default(PathStep) instead of throwing.
			if (index >= 0 && index < Count)
				return pPath[index];
			else return default(PathStep);
		}
	}
	#endregion

	#region metodi per gestire l'array pPath

	/// <summary>Imposta un nuovo percorso</summary>
	/// <param name="regions">percorso con o senza la regione di partenza, anche null</param>
	/// <param name="reversePath">se true inverte il percorso</param>
	protected void set(RegionList regions, bool reversePath = true)				// set utilizzato al posto del ctor
	{
		// A null list leaves any existing pPath untouched.
		if (regions == null) return;

		RegionList reversed;
		if (reversePath)		reversed = regions.reversed();
		else					reversed = new RegionList(regions);

		int count = reversed.Count;
		pPath = new PathStep[count];
		for (int i = 0; i < count; i++)
		{
			pPath[i] = new PathStep(reversed[i]);
		}
	}

	
	/// <summary>True if bombing</summary>
	public void setBombing(bool bomb)
	{
		bombing = bomb;
	}

	/// <summary>Cambia l'objective del path impostando una nuova destinazione. <para/>
	/// L'<b>objective</b> deve essere contenuto nel path attuale e deve stare sempre dopo l'origine</summary>
	/// <param name="newObjective"></param>
	/// <returns></returns>
	public bool setObjective(Region newObjective)
	{
		// Equal objectives return true with no work, even when both are null.
		if (newObjective == objective) return true;				// non viene effettuato nessun lavoro
		if (newObjective == null) return false;
		if (!Contains(newObjective)) return false;

		// Rimuove le regioni indesiderate
		RegionList regions = ToRegionList;
		for (int i = regions.Count - 1; i >= 0; i--)
		{
			if (regions[i] != newObjective) regions.removeAt(i);
			else break;
		}
		// memorizza il nuovo objective
		set(regions, false);
		objective = newObjective;
		updateStatesAndCost();
		return true;
	}

	/// <summary>cerca indietro l'ultima regione con stato non overstack e la restituisce (null se non ce n'è)</summary>
	public Region previousNotOverstackingRegion(int index)
	{
		for (int i = index - 1; i >= 0; i--)
		{
			if (this[i].state != RegionState.MoveSelectedOverstacking) return this[i].region;
		}
		return null;
	}

	/// <summary>if to show the stack of the AI after the movement ended</summary>
	public void setHideOnMoveEnd(bool hide)		{ hideStackOnMoveEnd = hide; }

	/// <summary>Stato finale del path</summary>
	public RegionState resultState
	{
		get
		{
			if (pPath.isNullOrEmpty()) return RegionState.MoveSelectedFail;
			// When the objective is not in the path, the state of the last step is used instead.
			if (Contains(objective))   return StateForRegion(objective);
			else return pPath[Count - 1].state;
		}
	}

	/// <summary>Restituisce la prima regione con un porto senza assedio o con una spiaggia, altrimenti null</summary>
	public Region embarkFriendlyRegion()
	{
		int count = Count;
		RegionList rList = ToRegionList;
		Structure structure = null;
		{
			for (int i = 0; i < count; i++)
			{
				structure = rList[i].structure;
				// A region with a structure qualifies only through an unsieged port. A beach
				// counts only where there is no structure.
				if (structure != null && !structure.HasSiege() && structure.IsPort)
				{
					return rList[i];
				}
				else if (structure == null && rList[i].hasConnection(NaturalType.Beach))
				{
					return rList[i];
				}
			}
		}
		return null;
	}

	public bool needEmbark()
	{
		// Embarking means some sea region directly follows a land region. needDisembark checks for
		// a land region directly after a sea region.
		RegionList rList = regionsWithDomain(DomainType.Sea);
		int sea = rList.isNullOrEmpty() ? 0 : rList.Count;
		if (sea == 0) return false;							// no embark
		Region rPrev = null;

		for (int i = 0; i < sea; i++)
		{
			rPrev = previous(rList[i]);
			if (rPrev != null && rPrev.domain == DomainType.Land) return true;
		}
		return false;
	}

	/// <summary>True se il percorso prevede uno sbarco in terra</summary>
	public bool needDisembark()
	{
		RegionList rList = regionsWithDomain(DomainType.Sea);
		int sea = rList.isNullOrEmpty() ? 0 : rList.Count;
		if (sea == 0) return false;							// no embark
		Region rNext = null;

		for (int i = 0; i < sea; i++)
		{
			rNext = next(rList[i]);
			if (rNext != null && rNext.domain == DomainType.Land) return true;
		}
		return false;
	}

	/// <summary>Ritorna true se il percorso il prima o poi incontrera' unità nemiche sul cammino</summary>
	public bool crossEnemies()			{	return firstRegionWithState(RegionState.MoveSelectedCrossedEnemy) != null;		}

	/// <summary>Restituisce true se la pass map é stata usata per andare dal porto amico alla prima regione del mare</summary>
	public bool fromPort { get { return firstRegionWithState(RegionState.MoveSelectedPassFromPort) != null; } }

	/// <summary>Restituisce TRUE se la pass map e' stata usata per andare dall'ultima regione del mare alla terra</summary>
	public bool toPort	{ get { return lastRegionWithState(RegionState.MoveSelectedPassToPort) != null; } }

	/// <summary>Ritorna true se il percorso contiene almeno una regione appartenente al dominio indicato</summary>
	public bool hasDomain(DomainType domain)
	{
		int count = Count;
		for (int i = 0; i < count; i++)
		{
			if (this[i].region.domain == domain) return true;
		}
		return false;
	}

	/// <summary>Restituisce le regioni del percorso in ordine, null se il percorso è vuoto</summary>
	public RegionList ToRegionList
	{
		get
		{
			RegionList rList = null;
			if (pPath.isNotEmpty())
			{
				rList = new RegionList();
				int count = Count;
				for (int i = 0; i < count; i++) 	rList.add(pPath[i].region);
			}
			return rList;
		}
	}

	/// <summary>Restituisce la RegionList dalla partenza fino alla regione indicata compresa, null se la regione non è nel percorso</summary>
	public RegionList pathTo(Region region)
	{
		if (pPath.isNullOrEmpty()) return null;
		if (!Contains(region)) return null;

		RegionList rList = new RegionList();
		int count = Count;
		PathStep step;
		for (int i = 0; i < count; i++)
		{
			step = pPath[i];
			if (step.region == region) break;
			// Regions up to and including the target are collected. Only its first occurrence ends
			// the list.
			rList += step.region;
		}
		rList += region;		// regione finale
		return rList;
	}

	/// <summary>Restituisce la regione successiva alla regione indicata nel percorso attuale <para/>
	/// passare per la regione sulla prima riga per attraversare in modo corretto il path, 
	/// altrimenti il risultato è una regione precedente a quella indicata</summary>
	public Region next(Region region)
	{
		if (pPath.isNullOrEmpty()) return null;

		// IndexOf finds the first occurrence, so a region that appears twice resolves to its
		// earlier position.
		int index = IndexOf(region);
		if (index == Count - 1 || index == -1) return null;

		return pPath[index + 1].region;
	}

	/// <summary>Restituisce la regione precedente alla regione indicata </summary>
	/// <param name="region"></param>
	public Region previous(Region region)
	{
		if (pPath.isNullOrEmpty()) return null;

		int index = IndexOf(region);
		if (index == 0 || index == -1) return null;

		return pPath[index - 1].region;
	}

	/// <summary>Ricalcola cost e unifica gli stati delle regioni sequenziali, usare se lo stack cambia</summary>
	/// <param name="firstRegionIsPass">se true considera la prima regione di Move_selected_pass
	/// (usato nel caso si voglia verificare se un path di approcio alla regione funzioni)</param>
	public void updateStatesAndCost(bool showStates = false, bool keepRegionStates = false, bool firstRegionIsPass = false)
	{
		if (pPath.isNullOrEmpty()) return;

		int count = Count;
		PathStep step;
		PathStep[] backup = null;

		// creazione di un backup (1/2)
		if (keepRegionStates)
		{
			backup = new PathStep[count];
			for (int i = 0; i < count; i++)
			{
				// The backup stores the live region.state, not the path step state, so the restore
				// below gives back what the map showed before the call.
				backup[i] = new PathStep(pPath[i].region, pPath[i].region.state);
			}
		}

		// senza stack tutte le regioni sono considerate pass
		if (stack.isNullOrEmpty())
		{
			StackMovement stm = new StackMovement(null, null, DomainType.None);

			for (int i = 0; i < count; i++)
			{
				step = pPath[i];
				pPath[i].state = RegionState.MoveSelectedPass;
				step.region.state = RegionState.MoveSelectedPass;
				stm.Add(step.region);
			}
			// calcolo dei costi
			cost = rawCost = stm.ComputeMoveCost(false);
		}
		// sia cost che rawCost devono essere quello del path
		else 
		{
			StackMovement stm = new StackMovement(stack, GM.nationSides[stack], stack.mainMoveDomain);
			int start = 0;
			// simula che la prima regione sia correttamente gestita con asset "pass"
			if (firstRegionIsPass)
			{
				start = 1;
				step = pPath[0];
				pPath[0].state = RegionState.MoveSelectedPass;
				step.region.state = RegionState.MoveSelectedPass;
				stm.Add(step.region);
			}


			// States are computed in path order because CalculateMoveState reads stm, which holds
			// only the regions added so far. Each region's state must be written and the region
			// added to stm before the next iteration.
			for (int i = start; i < count; i++)
			{
				step = pPath[i];
				int stackingChange = AI.getScheduledStackingChange(stack.mainMoveDomain, step.region);
				pPath[i].state = MovementRules.CalculateMoveState(step.region, stm, stack, stackingChange, showStates);

				// A pass-from-port state found after the first step turns the first region of stm
				// back into a plain pass, both on the region and in pPath.
				if (pPath[i].state == RegionState.MoveSelectedPassFromPort && i != 0)
				{
					stm.firstRegion.state = RegionState.MoveSelectedPass;
					pPath[IndexOf(stm.firstRegion)].state = RegionState.MoveSelectedPass;
				}

				step.region.state = pPath[i].state;
				stm.Add(step.region);
			}
			// calcolo dei costi
			cost = stm.ComputeMoveCost(false);

			// il rawCost viene calcolato con tutte le regioni in stato pass
			RegionController regions = GM.regions;
			for (int i = 0; i < count; i++)
			{
				regions.setRegionState(stm[i], RegionState.MoveSelectedPass, showStates, false);
			}
			rawCost = stm.ComputeMoveCost(false);

			// ripristino dello stato originale
			for (int i = 0; i < count; i++)		// ripristina lo stato originale
			{
				if (keepRegionStates)			regions.setRegionState(stm[i], backup[i].state, showStates, false);
				else							regions.setRegionState(stm[i], RegionState.None, showStates, false);
			}
			stm = null;
		}
	}

	/// <summary>Restituisce una descrizione dettagliata del percorso</summary>
	public string ToDetailedString(bool withColor = true)
	{
		int count = Count;
		if (count == 0) return string.Empty;

		StringBuilder res = new StringBuilder();
		Region region;		RegionState state = RegionState.None;
		PathStep step;		string regionName = string.Empty;
		if (stack != null) res.AppendFormat("Stack=({0}) ", stack.toString(", "));
        Region reachableRegion = furthestReachableRegion();
        for (int i = 0; i < count; i++)
		{
			step = pPath[i];	region = step.region;		regionName = region.name;	state = step.state;
			if (withColor)
			{
				if (i != count - 1) res.AppendFormat(" {0} ({1}) -> ", TextUtil.toColor(regionName, SharedData.colorForState(state)), readableState(state));
				else				res.AppendFormat(" {0} ({1}) ", TextUtil.toColor(regionName, SharedData.colorForState(state)), readableState(state));
			}
			else
			{
				// Without colour, the furthest reachable region is marked with ** on both sides.
				if (i != count - 1) res.AppendFormat("{0}{1} ({2}){3} -> ", (region == reachableRegion) ? " ** " : string.Empty, regionName, readableState(state), (region == reachableRegion) ? " ** " : string.Empty);
				else				res.AppendFormat("{0}{1} ({2}){3}   ", (region == reachableRegion) ? " ** " : string.Empty, regionName, readableState(state), (region == reachableRegion) ? " ** " : string.Empty);
			}
		}
		return res.ToString();
	}

	/// <summary>Aggiunge la lista di RenionState da considerare non attraversabili</summary>
	public void addAvoidedState(List<RegionState> states)
	{
		if (states.isNullOrEmpty())
			return;

		if (pStatesToAvoid == null)
			pStatesToAvoid = new List<RegionState>();

		// States are appended without removing duplicates.
		pStatesToAvoid.AddRange(states);
	}

	/// <summary>True if the state should be avoided</summary>
	public bool hasStateToAvoid(RegionState state)
	{
		return pStatesToAvoid != null && pStatesToAvoid.Contains(state);
	}

	/// <summary>Versione semplificata del RegionState corrente</summary>
	public string readableState(RegionState state)
	{
		string str = state.ToString();
		// The longer prefix is tested first because "MoveSelected" also contains "Move". For
		// example, MoveSelectedPass gives "Pass".
		if (str.Contains("MoveSelected")) str = str.Remove(0, "MoveSelected".Length);
		else if (str.Contains("Move")) str = str.Remove(0, "Move".Length);
		return str;
	}

	/// <summary>Calcola la powerRatio del percorso</summary>
	/// <param name="battleRole">modalita da utilizzare per il calcolo del damageGap</param>
	/// <param name="inBattle">setCurrStat dello stack in base ai siege e reinforcement</param>
	/// <param name="auxStack">stack da considerare in supporto a quello principale</param>
	public float powerRatio(BattleRole battleRole, bool inBattle, UnitStack auxStack = null)
	{
		if (stack.isNullOrEmpty() || objective == null)
			return 0f;

		// The fight is assumed at the first battle region on the path, otherwise at the objective.
		Region battlefield = objective;
		Region firstBattle = firstRegionWithState(RegionState.MoveSelectedBattle);
		if (firstBattle != null) battlefield = firstBattle;

		// Nation che guarda
		NationSide side = GM.nationSides[stack];

		// unità nemiche nella regione folta
		UnitStack enemy = battlefield.unitsEnemy(side, false);
		// if no enemy, return 0
		if (enemy.isNullOrEmpty())
			return 0f;

		// unità alleate nella regione friendly
		UnitStack friendly = battlefield.unitsAllied(side, false, false);
		if (!auxStack.isNullOrEmpty())
			friendly.AddStack(auxStack);

		// Lo stack con eventuali alleati
		UnitStack stackOwn = (!friendly.isNullOrEmpty()) ? new UnitStack(stack).AddStack(friendly) : stack;
		return stackOwn.powerRatio(enemy, battleRole, inBattle);
	}

	/// <summary>Permette di memorizzare il valore della regione di destinazione del percorso (es isFood nel caso di food rush)</summary>
	public void setObjectiveValue(DomainType domain, int value)
	{
		if (domain == DomainType.None) return;

		if (pObjectiveValue == null)		pObjectiveValue = new Dictionary<DomainType, int>();
		// se ALL, lo attribuisce a tutti i domini attivi
		if (domain == DomainType.All)
		{
			pObjectiveValue[DomainType.Air] = value;		pObjectiveValue[DomainType.Land] = value;
			pObjectiveValue[DomainType.Sea] = value;		pObjectiveValue[DomainType.Space] = value;
		}
		else
		{
			pObjectiveValue[domain] = value;
		}
	}

	/// <summary>Restituisce il valore memorizzato nell'outObjective per il path</summary>
	public int objectiveValue(DomainType domain)
	{
		if (domain == DomainType.None) return 0;
		
		if (pObjectiveValue == null) pObjectiveValue = new Dictionary<DomainType, int>();

		// se ALL, bisogna guardare il valore in uno dei domini attivi (che e' uguale in tutti i domini attivi)
		if (domain == DomainType.All)
		{
			// For All, the first stored value is returned. It matches the other domains only when
			// the values were last written through All.
			if (pObjectiveValue.Count > 0)	return new List<int>(pObjectiveValue.Values)[0];
			else							return 0;
		}
		else
		{
			if (pObjectiveValue.ContainsKey(domain))	return pObjectiveValue[domain];
			else										return 0;
		}
	}

	/// <summary>Restituisce il path phisically reachable ma potrebbe avere statesToAvoid. Restituisce una copia</summary>
	public StackPath pathToReachableObjective()
	{
		Region f = furthestReachableRegion();
		// With no reachable step, the result is a path holding only the start, but only when
		// entering a structure is allowed.
		if (f == null && !enterStructure)	return null;														// non ci puo' arrivare fisicamente
        if (f == null)                      f = start;                                                          // unable to move but can pass inside

		RegionList rList = pathTo(f);																			// la serie di regioni finora percorse
		if (rList == null)					return null;

		// pathTo returns a start-first list. It is reversed because the constructor reverses it
		// again, which gives start-first.
		rList.reverse();																						// rimette in ordine reversed: dalla meta' all'inizio
		return new StackPath(rList, f, stack);																	// costruisce l'insieme final path
	}

	/// <summary>Cosa rappresenta la somma delle range delle sue regioni. <para/>
	/// <i>Le distanze limitate sono sempre le piu interessanti e remunerative</i></summary>
	public double rangeRatio
	{
		get
		{
			if (!stack.isNullOrEmpty())
			{
				// A rawCost below 1 gives 0 rather than dividing by a tiny cost. For example, a
				// value of 10 over a rawCost of 4 gives 2.5.
				if (rawCost < 1f) return 0.0;
				return objectiveValue(stack.mainMoveDomain) / rawCost;
			}
			return 0.0;
		}
	}

	/// <summary>Restituisce la prima regione cross, null se non ne esistono</summary>
	public Region cross(StackPath stackPath)
	{
		if (pPath == null || stackPath == null)		
			return null;

		int count = Count;
		// The first shared region is found in this path's order, not in stackPath's order.
		for (int i = 0; i < count; i++)
		{
			if (stackPath.Contains(pPath[i].region)) return pPath[i].region;
		}
		return null;
	}

	/// <summary>True se i 2 path coincidono, false se nessuno dei 2 path e' nullo eil path che contiene anche start deve coincidere</summary>
	public bool hasSamePath(StackPath stackPath)
	{
		// Empty paths never match, and the regions must be equal position by position, the start
		// included.
		if (stackPath == null ||  stackPath.Count == 0 || Count == 0 || stackPath.Count != Count)
			return false;

		int count = Count;
		for (int i = 0; i < count; i++)
		{
			if (this[i].region != stackPath[i].region)		// il primo deve sempre uguagliare perch
				return false;
		}
		return true;
	}
	#endregion

	/// <summary>Rimuove le unità panicked dallo stack di movimento</summary>
	public void excludePanickedUnits()
	{
		// Only the stack changes here. cost and rawCost still reflect the previous stack until
		// updateStatesAndCost runs.
		if (!stack.isNullOrEmpty())
			stack = stack.withoutPanicked();
	}

	public override string ToString()
	{
		return string.Format("[{1} -> {2}] ({3} regions - {4}): {0}", 
			(stack != null) ? stack.ToString() : "empty", this.firstRegion.name, this.lastRegion.name, this.Count, this.aiProfileName);
	}

}
