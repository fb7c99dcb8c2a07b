/*
 * Holds the alternative paths computed for a single unit stack and answers queries over them. The
 * add overloads keep the list homogeneous: a path joins only if its stack matches the stack of the
 * first stored path. The bounds-checked indexer returns null for an out-of-range index, so
 * per-index accessors such as cost, objective and valid return 0, null or false instead of
 * throwing. The filters build new sublists and leave the source unchanged, while remove,
 * removeObjective and the minus operator change this list in place.
 */
using System.Collections.Generic;

using UnityEngine;

public class StackPathList {

	protected List<StackPath> pPaths { get; set; }

	/// <summary>
	/// Taken from the first path, because add keeps every stored path on that same stack; null when
	/// the list is empty.
	/// </summary>
	public UnitStack stack {
		get {
			if(!ListUtil.isNullOrEmpty(pPaths)) return this[0].stack;
			return null;
		}
	}

	public Region objectifOverriden { get; set; } = null;
	public AnchorInteractionType interactionAtObjective { get; set; }

	public CoreModel loadIn { get; set; } = null;


	public int count {
		get {
			if(!ListUtil.isNullOrEmpty(pPaths)) return pPaths.Count;
			return 0;
		}
	}
	public double cost(int pathIndex) {
		StackPath path = this[pathIndex];
		if(path != null) return path.cost;
		return 0;
	}
	public double rawCost(int pathIndex) {
		StackPath path = this[pathIndex];
		if(path != null) return path.rawCost;
		return 0;
	}
	public List<StackPath> list { get { return pPaths; } set { pPaths = value; } }

	public Region objective(int pathIndex) {
		StackPath path = this[pathIndex];
		if(path != null) return path.objective;
		return null;
	}
	public int objectiveValue(int pathIndex, DomainType domain) {
		StackPath path = this[pathIndex];
		if(path != null) return path.objectiveValue(domain);
		return 0;
	}
	/// <summary>
	/// Non-null only when every path begins in the same region, as checked by homogenousStart.
	/// </summary>
	public Region start { get {
		if(!homogenousStart) return null;
		return this[0].start;
	} }
	public bool valid(int pathIndex) {
		StackPath path = this[pathIndex];
		return path != null && path.valid();
	}
	/// <summary>
	/// Scans in insertion order, so the earliest valid path wins even when later valid paths exist.
	/// </summary>
	public StackPath firstValid() {
		int loopCount = count;
		for(int i = 0; i < loopCount; i++) {
			if(this[i].valid()) return this[i];
		}
		return null;
	}

	public Region lastRegionWithState(int pathIndex, params RegionState[] state) {
		StackPath path = this[pathIndex];
		if(path != null) return path.lastRegionWithState(state);
		return null;
	}

	/// <summary>
	/// Walks every path in the list and collects each distinct last region matching the states.
	/// Returns null rather than an empty list when no path has one.
	/// </summary>
	public List<Region> lastRegionsWithState(int pathIndex, params RegionState[] state) {
		Region lastRegion = null;
		int loopCount = count;
		List<Region> regions = null;
		for(int i = 0; i < loopCount; i ++) {
			lastRegion = lastRegionWithState(i, state);
			if(lastRegion == null) continue;
			if(null == regions) regions = new List<Region>();
			else if(regions.Contains(lastRegion)) continue;
			regions.Add(lastRegion);
		}
		return regions;
	}

	public bool useDomain(int pathIndex, DomainType domain) {
		StackPath path = this[pathIndex];
		return path != null && path.useDomain(domain);
	}
 

	public StackPathList(){}
	public StackPathList(StackPath path) {
		add(path);
	}

	/// <summary>
	/// Compares each path's start with the one checked just before it, from the last path down to
	/// the first. False for an empty list, true for a single path.
	/// </summary>
	public bool homogenousStart {
		get {
			if(count == 0) return false;
			Region tRegion = null;
			for(int i = count-1; i >= 0; i--) {
				if(tRegion != null && tRegion != this[i].start) return false;
				tRegion = this[i].start;
			}
			return true;
		}
	}

	/// <summary>
	/// Null paths and paths for a different stack are dropped silently, which keeps the stack
	/// property meaningful for the whole list.
	/// </summary>
	public void add(StackPath stackPath) {
		if(stackPath == null) return ;
		if(!ListUtil.isNullOrEmpty(pPaths) && this[0].stack != stackPath.stack) return;
		if(pPaths == null) pPaths = new List<StackPath>();
		pPaths.Add(stackPath);

	}
	public void add(List<StackPath> stackPath) {
		if(stackPath == null) return ;
		int loopCount = stackPath.Count;
		for(int i = 0; i < loopCount;i++) {
			add(stackPath[i]);
		}
	}
	public void remove(StackPath stackPath) {
		if(pPaths == null) return ;
		pPaths.Remove(stackPath);
	}

	/// <summary>
	/// Iterates backwards so that removing an entry does not shift paths that have not been visited
	/// yet.
	/// </summary>
	public void removeReachableObjective(Region objective) {
		for(int i = count-1; i >= 0; i--) {
			if(this[i].furthestReachableRegion() == objective) remove(this[i]);
		}
	}
	public void removeObjective(Region objective) {
		for(int i = count-1; i >= 0; i--) {
			if(this[i].objective == objective) remove(this[i]);
		}
	}

	/// <summary>
	/// Out-of-range indexes, including the -1 from indexForObjective, yield null instead of an
	/// exception.
	/// </summary>
	public StackPath this[int index] { get {
		if(index < 0 || index >= count) return null;
		return pPaths[index];
	} }

	/// <summary>
	/// Lets a list be tested directly in a condition: false for null or empty.
	/// </summary>
	public static implicit operator bool(StackPathList x) { return x != null && x.count != 0;}
	public static implicit operator int(StackPathList x) { if(x) return x.count; return 0; }

	/// <summary>
	/// May return a new instance when uA is null or empty, so callers must use the result. When
	/// both are non-empty, uB's paths are added only if both lists belong to the same stack;
	/// otherwise uA comes back unchanged.
	/// </summary>
	public static StackPathList operator +(StackPathList uA, StackPathList uB) {
		if(!Util.isNullOrEmpty(uB)) {
			if(Util.isNullOrEmpty(uA)) {
				uA = new StackPathList();
				uA.add(uB.list);
			} else if(uA.stack == uB.stack) uA.add(uB.list);
		}
		return uA;
	}
	/// <summary>
	/// The path still goes through add's stack check, so a path for another stack leaves uA without
	/// it.
	/// </summary>
	public static StackPathList operator +(StackPathList uA, StackPath uB) {
		if(uB != null) {
			if(Util.isNullOrEmpty(uA)) uA = new StackPathList();
			uA.add(uB);
		}
		return uA;
	}

	public static StackPathList operator +(StackPathList uA, List<StackPath> uB) {
		if(!ListUtil.isNullOrEmpty(uB)) {
			if(Util.isNullOrEmpty(uA)) uA = new StackPathList();
			uA.add(uB);
		}
		return uA;
	}

	/// <summary>
	/// Removes in place and returns the same instance.
	/// </summary>
	public static StackPathList operator -(StackPathList uA, StackPath uB) {
		if(uB != null) {
			if(!Util.isNullOrEmpty(uA)) {
				uA.remove(uB);
			}
		}
		return uA;
	}

	public StackPath stackForObjective(Region objective) {
		return this[indexForObjective(objective)];
	}

	/// <summary>
	/// Returns the first match, or -1 when no path targets the objective.
	/// </summary>
	public int indexForObjective(Region objective) {
		int loopCount = count;
		for(int i = 0; i < loopCount; i++) {
			if(this[i].objective == objective) return i;
		}
		return -1;
	}

	public string toString(int pathIndex, bool withColor = true) {
		StackPath path = this[pathIndex];
		if(path != null) return path.ToDetailedString(withColor);
		return string.Empty;
	}
	public float powerRatio(int pathIndex, BattleRole battleRole, bool inBattle,UnitStack auxStack = null) {
		StackPath path = this[pathIndex];
		if(path != null) return path.powerRatio(battleRole, inBattle, auxStack);
		return 0f;
	}
	/// <summary>
	/// Uses the first path whose objective matches, and returns 0 when none does.
	/// </summary>
	public float powerRatio(Region objective, BattleRole battleRole, bool inBattle,UnitStack auxStack = null) {
		StackPath path = stackForObjective(objective);
		if(path != null) return path.powerRatio(battleRole, inBattle, auxStack);
		return 0f;
	}
	public double rangeRatio(int pathIndex) {
		StackPath path = this[pathIndex];
		if(path != null) return path.rangeRatio;
		return 0;
	}
	/// <summary>
	/// The comparison is strict and starts from 0, so paths with a ratio of 0 or less are never
	/// picked, and ties keep the earlier path. For example, ratios 0.5, 0.8, 0.8 return the second
	/// path.
	/// </summary>
	public StackPath withHighestRangeRatio() {
		double maxRange = 0;
		StackPath maxPath = null;
		int loopCount = count;
		double rangeRatio = 0;
		for(int i = 0; i < loopCount; i++) {
			rangeRatio = this[i].rangeRatio;
			if(maxRange < rangeRatio) {
				maxRange = rangeRatio;
				maxPath = this[i];
			}
		}
		return maxPath;
	}

	/// <summary>
	/// Always returns a list, empty when no path contains the region.
	/// </summary>
	public StackPathList withRegion(Region region) {
		StackPathList subList = new StackPathList();
		int loopCount = count;
		for(int i = 0; i < loopCount; i++) {
			if(this[i].Contains(region)) {
				if(subList == null) subList = new StackPathList();
				subList.add(this[i]);
			}
		}
		return subList;
	}

    /// <summary>
    /// Keeps paths whose objective has a structure for which AcceptPhysical returns 0. With
    /// reachedOnly set, invalid paths are skipped first.
    /// </summary>
    public StackPathList withStructureOnObjective(UnitStack toAccept, DomainType moveDomain, bool reachedOnly = false) {
		StackPathList subList = new StackPathList();
		int loopCount = count;
		Region objective = null;
		for(int i = 0; i < loopCount; i++) {
			objective = this[i].objective;
			if(reachedOnly && !this[i].valid()) continue;
			if(objective.hasStructure && objective.structure.AcceptPhysical(toAccept, moveDomain) == 0) {
				subList.add(this[i]);
			}
		}
		return subList;
	}

	/// <summary>
	/// Returns null when unit or side is missing. Otherwise it keeps paths whose objective holds
	/// allied units that report 0 from canTransport for the unit.
	/// </summary>
	public StackPathList withTransportOnObjective(Unit unit, NationSide unitSide, bool reachedOnly = false) {
		if(unit == null || unitSide == null) return null;
		StackPathList subList = new StackPathList();
		UnitStack tStack = null;
		int loopCount = count;
		Region objective = null;
		for(int i = 0; i < loopCount; i++) {
			objective = this[i].objective;
			if(objective == null) continue;
			if(reachedOnly && !this[i].valid()) continue;
			tStack = objective.unitsAllied(unitSide);
			if(!Util.isNullOrEmpty(tStack) && tStack.canTransport(unit) == 0) {
				subList.add(this[i]);
			}
		}
		return subList;
	}

    public StackPathList withAirportOnObjective(UnitStack toAccept, DomainType moveDomain, bool reachedOnly = false) {
		StackPathList subList = new StackPathList();
		int loopCount = count;
		Region objective = null;
		for(int i = 0; i < loopCount; i++) {
			objective = this[i].objective;
			if(reachedOnly && !this[i].valid()) continue;
			if(objective.hasAirport && objective.structure.AcceptPhysical(toAccept, moveDomain) == 0) {
				subList.add(this[i]);
			}
		}
		return subList;
	}

    public StackPathList withPortOnObjective(UnitStack toAccept, DomainType moveDomain, bool reachedOnly = false) {
		StackPathList subList = new StackPathList();
		int loopCount = count;
		Region objective = null;
		for(int i = 0; i < loopCount; i++) {
			objective = this[i].objective;
			if(reachedOnly && !this[i].valid()) continue;
			if(objective.hasPort && objective.structure.AcceptPhysical(toAccept, moveDomain) == 0) {
				subList.add(this[i]);
			}
		}
		return subList;
	}

	/// <summary>
	/// Returns null for an empty list. Otherwise it builds the distinct objectives in path order,
	/// with the result reassigned from the RegionList plus operator.
	/// </summary>
	public RegionList objectiveList(bool reachedOnly = false) {
		int loopCount = count;
		if(loopCount == 0) return null;
		Region objective = null;
		RegionList regions = new RegionList();
		for(int i = 0; i < loopCount; i++) {
			objective = this[i].objective;
			if(reachedOnly && !this[i].valid()) continue;
			if(!regions.contains(objective)) {
				regions = regions + objective;
			}
		}
		return regions;
	}

	public bool stackHasLeader { get { return stack.hasLeader(); } }

	/// <summary>
	/// Unlike objectiveList, always returns a list, holding the distinct furthest reachable
	/// regions; paths that reach nothing are skipped.
	/// </summary>
	public RegionList objectiveReachables() {
		int loopCount = count;
		RegionList regions = new RegionList();
		Region reachable = null;
		for(int i = 0; i < loopCount; i++) {
			reachable = this[i].furthestReachableRegion();
			if(reachable != null && !regions.contains(reachable)) {
				regions = regions + reachable;
			}
		}
		return regions;
	}

	/// <summary>
	/// Uses the same strict-above-0 rule as withHighestRangeRatio, limited to paths whose furthest
	/// reachable region is the given one.
	/// </summary>
	public StackPath highestRangeRatioForObjectiveReachable(Region region) {
		StackPath result = null;
		double highestRR = 0;
		for(int i = 0, loopCount = count; i < loopCount; ++i) {
			if(this[i].rangeRatio > highestRR && this[i].furthestReachableRegion() == region) {
				highestRR = this[i].rangeRatio;
				result = this[i];
			}
		}
		return result;
	}

	public bool contains(UnitStack stack) {
		if(stack == null) return false;
		if(this.stack == null) return false;
		return this.stack.contains(stack, false);
	}

	/// <summary>
	/// The first pass finds the minimum cost and the second collects every path with exactly that
	/// cost. For example, costs 3, 2, 2 yield both cost-2 paths. Returns null for an empty list.
	/// </summary>
	public StackPathList withLowestMoveCost() {
		int loopCount = count;
		StackPathList retList = null;
		double lowestCost = double.MaxValue;
		for(int i = 0; i < loopCount; i++) {
			if(this[i].cost < lowestCost) lowestCost = this[i].cost;
		}

		for(int i = 0; i < loopCount; i++) {
			if(this[i].cost == lowestCost) {
				if(retList == null) retList = new StackPathList();
				retList.add(this[i]);
			}
		}
		return retList;
	}

	/// <summary>
	/// True only if every path needs embarking, and also true for an empty list.
	/// </summary>
	public bool needEmbark() {
		for(int i =0, loopCount = count; i < loopCount; ++i) if(!this[i].needEmbark()) return false;
		return true;
	}
	public bool needDisembark() {
		for(int i =0, loopCount = count; i < loopCount; ++i) if(!this[i].needDisembark()) return false;
		return true;
	}
}
