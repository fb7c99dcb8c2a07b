using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Describe a unit's stack movement, including attack/conquer status.
/// </summary>
public class StackMovement {
    
    private List<Region>    	pMovement;			// the regions move sequence
    private double				pMoveCount;

    private double              maxMove { get; set; }
    public double               moveCount {
        get { return pMoveCount; }
        private set { pMoveCount = value < 0 ? 0 : value; }
    }
    
    private bool                pLastRegionPosValid;
    public bool                 NoMoveCost;
    public bool                 NoInterceptions;
    
    public Vector3              finalPosition { get; private set; }

    public UnitStack            Stack;        // for convenience
    private NationSide          side;
    public readonly DomainType  MoveDomain;
    
    private string              pLastError;
	public string               lastError { get { return pLastError; } }

    private string              lastDebugMoveCost;
    private string              lastMoveCostMsg;
    
    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="orig"></param>
    public StackMovement (StackMovement orig) {
        if (orig == null) {
            throw new ArgumentNullException ("orig");
        }
		// The list is copied so that edits to either movement do not change the other. The Region
		// objects and the Stack are shared.
		if (orig.pMovement != null) {
            pMovement           = new List<Region> (orig.pMovement);
		} else {
            pMovement			= null;
		}
        maxMove				= orig.maxMove;
        pMoveCount			= orig.pMoveCount;
		Stack				= orig.Stack;
		side                = orig.side;
        pLastRegionPosValid = orig.pLastRegionPosValid;
		MoveDomain			= orig.MoveDomain;
		pLastError			= orig.lastError;
        lastMoveCostMsg     = orig.lastMoveCostMsg;
        lastDebugMoveCost   = orig.lastDebugMoveCost;
        NoMoveCost          = orig.NoMoveCost;
        NoInterceptions     = orig.NoInterceptions;
        finalPosition       = orig.finalPosition;
    }
    
	/// <summary>
	/// Initializes a new instance of the <see cref="StackMovement"/> class.
	/// </summary>
	/// <param name="stack">Stack.</param>
	public StackMovement (UnitStack stack, NationSide side, DomainType moveDomain) {
        this.pMovement      = new List<Region> ();
        // A null stack gives a zero range.
        this.maxMove        = stack == null ? 0 : stack.moveRange ();
        this.moveCount      = 0;
        this.Stack          = stack;
        this.side           = side;
        this.pLastRegionPosValid = true;
		this.MoveDomain		= moveDomain;
		this.pLastError		= string.Empty;
	}

    /// <summary>
    /// A null stack is ignored and the previous stack is kept. moveCount is not recomputed for the
    /// new range.
    /// </summary>
    public void SetStack(UnitStack stack, NationSide side) {
        if (stack == null) {
            return;
        }
        this.Stack          = stack;
        this.side           = side;
        this.maxMove        = stack.moveRange ();
    }

    public void Reverse() {
        if (ListUtil.isNullOrEmpty(pMovement)) {
            return;
        }
        pMovement.Reverse();
    }
    
    public List<Vector3> ToPosList() {
        int c = count;
        // An empty move gives null, not an empty list.
        if (c == 0) {
            return null;
        }
        List<Vector3> list = new List<Vector3> (c);
        for (int i = 0; i < c; ++i) {
            RegionView r = GM.regions.viewForRegion (pMovement [i]);
            list.Add (new Vector3 (r.enterMovePos.x, r.enterMovePos.y, SharedData.defaultMoveZ));
        }
        return list;
    }
    
    /// <summary>
    /// The double value of the remaining move.
    /// </summary>
    /// <param name="negativeValueOk">if true, return the real move, including the negative value. Otherwise, make sure the result is positive.</param>
    /// <returns>The remaining move.</returns>
    public double RemainingMove(bool negativeValueOk = true) {
        if (!negativeValueOk) {
            // Negative only when moveCount exceeds maxMove. For example, with maxMove 3 and
            // moveCount 5 this returns -2, or 0 when negative values are not wanted.
            if (maxMove - moveCount < 0) {
                return 0;
            } else {
                return maxMove - moveCount;
            }
        }
        return maxMove - moveCount;
    }
    
    public bool EnoughMovePoints (Region region) {
        if (NoMoveCost) {
            return true;
        }
        double totalCost = ComputeMoveCost (region);
        // This compares the path's total cost, including the candidate region, against the full
        // range rather than the current count. With maxMove 4, a path cost of 3 and a region cost
        // of 2, the total of 5 gives false; a total of exactly 4 is allowed.
        return maxMove - totalCost >= 0;
    }
    
    /// <summary>
    /// Return true if the move sequence contains only one region.
    /// </summary>
    public bool moveInsideCurrentRegion {
        get { return count == 1; }
    }

    /// <summary>
    /// Return true if the move sequence contains more than one region.
    /// </summary>
    public bool moveOutsideCurrentRegion {
        get { return count > 1; }
    }
    
    /// <summary>
    /// Use currently a railroad?
    /// </summary>
    public bool usesRailroad {
        get {
            // At least two regions are needed to form one connection. Only land moves can use
            // rails.
            if (count < 2 || MoveDomain != DomainType.Land) {
                return false;
            }
            int c = count;
            for (int i = 0, j = c - 1; i < j; ++i) {
                if (pMovement [i] == null || pMovement [i + 1] == null) {
                    continue;
                }
                Region from = pMovement [i];
                Region to = pMovement [i + 1];
                if (from == null) {
                    continue;
                }
                var conn = from.connectionWith (to);
                if (conn != null) {
                    if (conn.LocoType (side) == LocomotionType.RailRoad 
                        || conn.LocoType (side) == LocomotionType.RailRoadBridge) {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// True if the stack is disembarking.
    /// </summary>
    public bool disembark {
        get { 
            if (count == 0) {
                return false;
            }
            // Disembarking is read from the first region, while embarking, crushing and reaching a
            // port are read from the last one.
            return firstRegion.state == RegionState.MoveSelectedPassDisembark; 
        }
    }
    
    /// <summary>
    /// True if the stack is embarking.
    /// </summary>
    public bool embark {
        get {
            if (count == 0) {
                return false;
            }
            return lastRegion.state == RegionState.MoveSelectedPassEmbark;
        }
    }

    /// <summary>
    /// Stack movement causes a crush.
    /// </summary>
    public bool crush {
        get { 
            if (count == 0) {
                return false;
            }
            return lastRegion.state == RegionState.MoveSelectedCrush || lastRegion.state == RegionState.MoveSelectedCrushNoCombatUnit; 
        }
    }
    
    /// <summary>
    /// True if the stack is moving to a port.
    /// </summary>
    public bool toPort {
        get {
            if (count == 0) {
                return false;
            }
            return lastRegion.state == RegionState.MoveSelectedPassToPort;
        }
    }
    
    /// <summary>
    /// The index of a given region (-1 means it's not found).
    /// </summary>
    /// <returns>The index.</returns>
    /// <param name="region">Region.</param>
    public int IndexOf (Region region) {
        if (region == null || pMovement == null) {
            return -1;
        }
        int c = count;
        // This returns the first occurrence only.
        for (int i = 0; i < c; ++i) {
            if (region == pMovement [i]) {
                return i;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// The index of a given region (-1 means it's not found).
    /// </summary>
    /// <returns>The index.</returns>
    /// <param name="regionView">Region view.</param>
    public int IndexOf (RegionView regionView) {
        if (regionView == null) {
            return -1;
        }
        return IndexOf (regionView.region);
    }
    
    /// <summary>
    /// The next region after an index
    /// </summary>
    /// <returns>The next region (null if not found, or nothing after)</returns>
    /// <param name="index">Index.</param>
    public Region Next (int index) {
        if (index < 0 || count == 0) {
            return null;
        }
        if (index + 1 >= count) {
            return null;
        }
        return pMovement [index + 1];
    }

    public Region Previous (int index) {
        if (index < 0 || count == 0) {
            return null;
        }
        if (index - 1 < 0) {
            return null;
        }
        return pMovement [index - 1];
    }
    
    /// <summary>
    /// The first valid region before index.
    /// F.ex, if StackMovement structure contains ["A", "B", "C", "D"] with A, B and D selected (C is a river with crossing == 0),
    /// PreviousValid ("D") will return Region "B".
    /// </summary>
    /// <returns>The valid.</returns>
    /// <param name="index">Index.</param>
    public Region PreviousValid (int index, bool noMoveLeftIsValid) {
        // Index 0 is the start and has no predecessor, so the walk ends there with null. The
        // method recurses once per invalid region passed over.
        if (count < 1 || index < 1) {
            return null;
        }
        if (!IsValid (pMovement[index - 1], noMoveLeftIsValid)) {
            return PreviousValid (index - 1, noMoveLeftIsValid);
        } 
        return pMovement[index - 1];
    }
    
    /// <summary>
    /// The next region after region, if it is part of the move.
    /// </summary>
    /// <returns>The region after this one, or null if its not part of the move, or there's no regions after it.</returns>
    /// <param name="region">Region.</param>
    public Region Next (Region region) {
        int index = IndexOf (region);
        if (index == -1) {
            return null;
        }
        return Next (index);
    }
    
    /// <summary>
    /// The first valid region before this one, if it is part of the move.
    /// </summary>
    /// <returns>The valid.</returns>
    /// <param name="region">Region.</param>
    public Region Previous (Region region) {
        int index = IndexOf (region);
        if (index == -1) {
            return null;
        }
        return Previous (index);
    }

    public Region PreviousValid (Region region, bool noMoveLeftIsValid) {
        int index = IndexOf (region);
        if (index == -1) {
            return null;
        }
        return PreviousValid (index, noMoveLeftIsValid);
    }

    /// <summary>
    /// Returns the position of the nth element of the movement list to be displayed; 
    /// unlike the origin StackMovement.pMovement list, the positions of the first and last elements 
    /// are respectively the first and last positions of the anchor unit and the moved unit last view's positions.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <returns></returns>
    public Vector3 PositionAt (int index, RegionAnchorUnit anchorUnit) {
        List<Region> movement = this.pMovement;
        if (movement == null || index < 0 || index >= movement.Count) {
            return new Vector3 (0, 0, SharedData.regionAnchorUnitViewMovingDepthLevel);
        }

        Region r = null;
        // The start and the end use live positions instead of region positions: the anchor unit's
        // map position and finalPosition. In a single-region move index 0 wins. Out-of-range
        // indexes and null regions give the origin at the moving depth.
        if (index == 0) {
            return anchorUnit == null
                ? new Vector3 (0, 0, SharedData.regionAnchorUnitViewMovingDepthLevel)
                : anchorUnit.mapPosition;
        } else if (index == movement.Count - 1) {
            return new Vector3 (finalPosition.x, finalPosition.y, 
                SharedData.regionAnchorUnitViewMovingDepthLevel);
        } else {
            r = movement [index];
        }

        if (r == null) {
            return new Vector3 (0, 0, SharedData.regionAnchorUnitViewMovingDepthLevel);
        }
        RegionView rv = GM.regions.viewForRegion (r);
        return new Vector3 (rv.enterMovePos.x, rv.enterMovePos.y, SharedData.regionAnchorUnitViewMovingDepthLevel);
    }
    
    /// <summary>
    /// Sets the final movement position (used for calculations after GoBehavior movement
    /// animation is finished to get positions).
    /// </summary>
    /// <param name="position">Position.</param>
    public void SetFinalPosition (Vector3 position) {
        finalPosition = new Vector3 (position.x, position.y, SharedData.regionAnchorUnitViewMovingDepthLevel);
    }
    
    /// <summary>
    /// True if the stack movement contains at least a region with a given RegionState.
    /// </summary>
    /// <returns><c>true</c>, if contains was found, <c>false</c> otherwise.</returns>
    /// <param name="state">State.</param>
    public bool Contains (RegionState state) {
        if (count == 0) {
            return false;
        }

        int c = count;
        for (int i = 0; i < c; ++i) {
            if (this [i].state == state) {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// True if the stack movement contains a given region.
    /// </summary>
    /// <returns><c>true</c> if the region is found, <c>false</c> otherwise.</returns>
    /// <param name="region">Region.</param>
    public bool Contains (Region region) {
        if (count == 0) {
            return false;
        }
        return pMovement.Contains (region);
    }

    public void RebuildPath (Region region, bool removeRegion, bool resetRegionStates) {
        // With removeRegion the start index drops by one, so the region itself is removed too. If
        // the region is absent, the index is -1 or -2 and the whole path is removed.
        int indexOf = pMovement.IndexOf (region);
        if (removeRegion) {
            indexOf--;
        }
        RegionView r;
        // The loop walks backwards so removing at i does not shift the regions still to be
        // visited.
        for (int i = count - 1; i > indexOf && i >= 0; i--) {
            if (resetRegionStates) {
                r = GM.regions.viewForRegion (this.pMovement [i]);
                if (r == null) { continue; }
                r.clearRegionsMoveState ();
                r.resetEnterMovePos ();
            }
            pMovement.RemoveAt (i);
        }
        // The cost is recomputed from scratch, since the remaining regions' predecessors may have
        // changed.
        UpdateMoveCost ();
    }

    /// <summary>
    /// Updates the move cost of the stack.
    /// </summary>
    /// <returns>The ditance assign to the stack movement.</returns>
    public double UpdateMoveCost () {
        // A stack that has not moved yet and has a positive range may always take one step, even
        // when that step costs more than its range. In that case the full range is charged, so
        // RemainingMove becomes 0. Otherwise the whole path is re-summed, because each region's
        // cost depends on its predecessor.
        if (!IsMinimumStackMovement()) {
            moveCount = ComputeMoveCost (false);
        } else {
            moveCount = maxMove;
        }
        return moveCount;
    }
    
    /// <summary>
    /// Appends the region to the move; no check is being made, the caller MUST make sure it makes sense
    /// in the context of the overall movement.
    /// </summary>
    /// <param name="region">Region.</param>
    public void Add (Region region) {
        if (region == null) {
            return;
        }
        // The whole cost is recomputed after each append because a region's cost depends on its
        // predecessor.
        pMovement.Add (region);
        UpdateMoveCost ();
    }

    /// <summary>
    /// Computes the move cost.
    /// </summary>
    /// <returns>The move cost.</returns>
    public double ComputeMoveCost (bool countNoMoveLeftRegions = false) {
        // Index 0 is the starting region and costs nothing. For [A, B, C] the total is cost(B) +
        // cost(C), each measured from its previous valid region.
        int c = count;
        double d = 0;
        for (int i = 1; i < c; ++i) {
            d += RegionMoveCost (pMovement [i], countNoMoveLeftRegions);
        }
        return d;
    }

	/// <summary>
	/// Computes the move cost if some latest region had to be added.
	/// </summary>
	/// <returns>The total move cost.</returns>
	/// <param name="withRegion">The region that will be added to the path.</param>
    public double ComputeMoveCost (Region withRegion) {
        int c = count;
        double d = 0;
        for (int i = 1; i < c; ++i) {
            d += RegionMoveCost (pMovement [i], false);
        }
        d += RegionMoveCost (withRegion, false);
        return d;
    }
    
    /// <summary>
    /// Returns the move cost to a region.
    /// Computes the cost of the to-region/selected state, the eventual recon cost, the NCM cost, and the terrain cost. Each of the last
    /// three costs can be zeroed out based of the to-region's selection state (attack, conquer, move ok).
    /// </summary>
    /// <returns>The move count used.</returns>
    /// <param name="toRegion">The target region.</param>
    public double RegionMoveCost (Region toRegion, bool countNoMoveLeftRegions) {
        StringBuilder db = new StringBuilder ();
        StringBuilder dl = new StringBuilder ();

        // When no earlier valid region exists, including when toRegion is not in the move (as in
        // ComputeMoveCost(withRegion) or after Remove), the cost is measured from the last valid
        // region of the path.
        Region fromRegion = PreviousValid (toRegion, countNoMoveLeftRegions);
        if (fromRegion == null) {
            fromRegion = lastValidRegion;
        }
        var conn = fromRegion?.connectionWith (toRegion);

        // Air moves return here, before the null check on toRegion. The cost is the connection's
        // air cost, or 1 when the regions share no connection. Terrain, crush and failure states
        // do not apply.
        if (MoveDomain == DomainType.Air) {
            int aircost = conn == null ? 1 : conn.airCrossCost;
            db.Append(string.Format("Air +{0}", aircost));
            dl.AppendFormat(string.Format("{0} +{1}", L.str("MoveMsg_AerialMove"), aircost));
            lastDebugMoveCost = db.ToString();
            return aircost;
        }
        
        if (toRegion == null) {
            db.Append("Region Null +1");
            lastDebugMoveCost = db.ToString();
            return 1;
        }

        float cost = 0;
        bool ignoreTerrainCost = false;
        if (count > 0) {
            RegionState st = toRegion.state;
            // Entering or leaving through a port, or a sea move over a connection with a port,
            // costs no terrain. Any crush cost is still added.
            if (st == RegionState.MoveSelectedPassToPort || st == RegionState.MoveSelectedPassFromPort) {
                ignoreTerrainCost = true;
            } else if (MoveDomain == DomainType.Sea && conn != null && conn.hasPort(side)) {
                ignoreTerrainCost = true;
            } else {
                // This return skips the terrain cost entirely, so a region with no valid
                // predecessor costs 0.
                if (fromRegion == null) {
                    return 0;
                }
                if (conn != null && !Util.isNullOrEmpty (Stack)) {
                    cost = conn.crossCost (
                        this.Stack, 
                        side == null ? false : side.canTakeRailroad,
                        GM.sc.isLocalHuman(GM.currentPlayer),
                        this.side,
                        MoveDomain
                    );
                    if (!TextUtil.isNullOrEmpty (conn.lastCostStr)) {
                        dl.AppendFormat ("{0} +{1} ", conn.lastCostStr, cost);    
                    }
                    db.AppendFormat ("{0} {1}{2} ", conn.lastDebugCostStr, cost > 0 ? "+" : string.Empty, cost);
                    // The connection may cancel the terrain cost, for example depending on
                    // railroad use. In that case only the cross cost and any crush cost are
                    // charged.
                    ignoreTerrainCost = conn.cancelTerrainCost (
                        this.Stack,
                        side == null ? false : side.canTakeRailroad,
            			this.side
		            );
                }
            }
        }
        
        // For failing or forbidden destinations only the connection cost gathered so far is
        // charged, with no crush or terrain cost. A NoMoveLeft region is the exception and is
        // charged in full when countNoMoveLeftRegions is set.
        if (MovementRules.MovementFails (toRegion.state) || 
            MovementRules.MovementForbidden (toRegion.state)) {
            
            if (toRegion.state != RegionState.MoveSelectedNoMoveLeft || !countNoMoveLeftRegions) {
                return cost;
            }
        }   
        
        // Crush cost.
        if (MoveDomain == DomainType.Land && toRegion.state == RegionState.MoveSelectedCrush) {
            db.Append("Crush +1 ");
            dl.AppendFormat("{0} +1", L.str("MoveMsg_Crush"));
			cost += SharedData.unitBreakthroughMoveCost;
        }
        
        Terrain terrain = toRegion.currentTerrain;     
        int moveCost = 0;
        if (terrain == null) {
            db.Append ("Terrain Null");
            lastDebugMoveCost = db.ToString();
            moveCost = 1;
        } else {
            moveCost = terrain.moveCost;
        }
        
        db.AppendFormat ("Terrain +{0} {1}", moveCost, ignoreTerrainCost ? "(Ignored)" : string.Empty);   
        lastDebugMoveCost = db.ToString();
        lastMoveCostMsg = dl.ToString();

        // For example, a cross cost of 1 plus terrain cost 2 gives 3, or 1 when the terrain cost
        // is ignored.
        return ignoreTerrainCost ? cost + 0 : cost + moveCost;
    }
    
    /// <summary>
    /// Static version of distance.
    /// </summary>
    /// <returns>The cost.</returns>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    /// <param name="movingStack">Stack.</param>
    public static double RegionMoveCost (Region from, Region to, UnitStack movingStack, NationSide movingSide, bool noStringUpdate, bool allowRr) {
        // A missing endpoint counts as a single point. With a null or empty stack no connection
        // cost applies, and only the terrain cost (or 1) is returned.
        if (from == null || to == null) {
            return 1;
        }
        
        float cost = 0;
        bool ignoreTerrainCost = false;
        if (!Util.isNullOrEmpty (movingStack)) {
            var conn = from.connectionWith (to);
            if (movingStack.mainMoveDomain == DomainType.Air) {
                return conn?.airCrossCost ?? 1;
            }
            if (conn != null) {
                var allowRailroad = allowRr && movingSide.canTakeRailroad;
                // When noStringUpdate is set, crossCost is always called with false, whatever the
                // local-player check would give.
                var func = !noStringUpdate && GM.sc.isLocalHuman(GM.currentPlayer);
                cost = conn.crossCost (movingStack, allowRailroad, func, movingSide, movingStack.mainMoveDomain);
                ignoreTerrainCost = conn.cancelTerrainCost (movingStack, allowRailroad, movingSide);
            }
            
            // Here a crush is detected from the enemy units actually present rather than from the
            // region's selection state.
            if (movingStack.mainMoveDomain == DomainType.Land) {
                UnitStack toEnemies = to.unitsEnemy (movingSide, false);
                if (MovementRules.SuperiorityCrush (movingStack, toEnemies)) {
                    cost += SharedData.unitBreakthroughMoveCost;
                }
            }
        }
        int moveCost = to.currentTerrain?.moveCost ?? 1;
        return ignoreTerrainCost ? cost : cost + moveCost;
    }
    
    /// <summary>
    /// Removes a region from the movement sequence, correcting the move counter accordingly.
    /// </summary>
    /// <param name="index">Index.</param>
    public void Remove (int index, bool updateStrings) {
        // The region is removed before its cost is computed, so RegionMoveCost no longer finds it
        // in the move. Its predecessor is then the last valid region of the shortened path. An
        // index out of range throws from the list.
        Region r = pMovement [index];
        pMovement.RemoveAt (index);
        if (!IsMinimumStackMovement()) {
            moveCount -= RegionMoveCost (r, false);
        } else {
            moveCount = maxMove;
        }
	    // The region's map state and enter position are reset even when the minimum-movement
	    // branch was taken.
	    GM.regions.setRegionState (r, RegionState.None, true, false);
        GM.regions.viewForRegion (r)?.resetEnterMovePos ();
    }
    
    /// <summary>
    /// Removes the region view passed as an argument, plus all the following in the move.
    /// </summary>
    /// <param name="region">Region view.</param>
    public void RemoveFrom (RegionView region) {
        if (region == null) {
            return;
        }
        int indexOf = IndexOf (region);
        // The loop runs from the end so that each RemoveAt leaves lower indexes intact. The region
        // passed in is kept, and only the ones after it are removed. When it is not in the move,
        // IndexOf gives -1 and every region is removed.
        for (int i = count - 1; i > indexOf; --i) {
            Remove (i, true);
        }
    }
    
    /// <summary>
    /// True if the stack can only move one region thanks to the only 
    /// movement point the stack had.
    /// </summary>
    /// <value>The move points minimum.</value>
    public bool IsMinimumStackMovement () {
        if (Util.isNullOrEmpty (Stack)) {
            return false;
        }
        // Two regions means the start plus a single destination. For example, with moveRange 2 and
        // a step costing 3, the result is true.
        return count == 2
                && !this.Stack.hasMoved()
                && this.Stack.moveRange() > 0
                && this.Stack.moveRange() - ComputeMoveCost() < 0;
    }
    
    /// <summary>
    /// Trims the stack movement, removing all regions that are invalid (FailAttack, FailConquer, MoveNotOk & None).
    /// </summary>
    /// <returns><c>true</c>, if the last region in the movement has a valid destination, <c>false</c> otherwise.</returns>
    public bool Trim () {
        int lastIndex = count - 1;
        RegionController regions = GM.regions;
        // The loop walks backwards so removals do not shift unvisited indexes.
        for (int i = lastIndex; i >= 0; --i) {
            if (!IsValid (i)) {
                // On sea, an invalid first region with a port is kept as a pass region instead of
                // being removed, because the path must keep its starting point.
                if (i == 0 && MoveDomain == DomainType.Sea && count > 1 && this.pMovement [0].hasPort) {
                    regions.setRegionState (this.pMovement [0], RegionState.MoveSelectedPass, true, false);
                } else {
                    regions.viewForRegion (this.pMovement[i])?.resetEnterMovePos ();
                    this.pMovement.RemoveAt (i);
                }
            }
        }
        // This returns true only when no region was removed, since any removal lowers count. The
        // same value is stored as the last-position flag.
        return (pLastRegionPosValid = lastIndex == count - 1);
    }
    
    /// <summary>
    /// Whether a region in the move is valid or not; an index< 0 or >= count is tested against
    /// count, and the region has to be a valid move region as well for true to be returned.
    /// </summary>
    /// <returns><c>true</c>, if valid was ised, <c>false</c> otherwise.</returns>
    /// <param name="index">Index of the region inside the movement.</param>
    public bool IsValid (int index) {
        if (index < 0 || index >= count) {
            return false;
        }
        return IsValid (pMovement [index]);
    }

	/// <summary>
	/// Is the given region a valid movement region?
	/// </summary>
	/// <returns><c>true</c>, if the region is valid, <c>false</c> otherwise.</returns>
	/// <param name="region">Region.</param>
    public static bool IsValid (Region region, bool noMoveLeftIsValid = false) {
        if (region == null) {
            return false;
        }
        
        if (noMoveLeftIsValid && region.state == RegionState.MoveSelectedNoMoveLeft) {
            return true;
        }
        
        return MovementRules.MovementPossibleWithEvent (region.state) || MovementRules.MovementPossible (region.state);
    }
    
    /// <summary>
    /// Returns true if a region in the movement is in battle.
    /// </summary>
    /// <returns><c>true</c>, if a region is in battle, <c>false</c> otherwise.</returns>
    public bool ContainsBattle () {
        int c = count;
        for (int i = 0; i < c; ++i) {
            if (this.pMovement [i] == null) {
                continue;
            }
            if (this.pMovement [i].isInBattle) {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Whether the region can be a destination, starting from the move sequence.
    /// Goes backwards.
    /// </summary>
    /// <returns><c>true</c>, if valid connections was had, <c>false</c> otherwise.</returns>
    /// <param name="region">Region.</param>
    public bool HasValidConnections (Region region) {
        if (region == null || region.connectionsCount == 0) {
            return false;
        }
        
        Region from = null;
        // The scan walks back until the last region whose state allows movement is found. Only
        // that region's connection is tested, and pLastError is set by the check.
        for (int i = count - 1; i >= 0 && from == null; --i) {
            Region curr = this[i];
            if (MovementRules.MovementPossible (curr.state) || MovementRules.MovementPossibleWithEvent (curr.state)) {
                from = curr;
            }
        }
        if (from == null) {
            return false;
        }
        
        RegionConnection conn = from.connectionWith (region);
        return conn != null && MovementRules.CanPassThrough (Stack, conn, MoveDomain, from, out pLastError);
    }
    
    /// <summary>
    /// Finds the first valid with connection with the largest index contained in the move sequence.
    /// </summary>
    /// <returns>The valid with connection.</returns>
    /// <param name="region">Region.</param>
    public Region FirstValidWithConnection (Region region) {
        if (region == null || region.connectionsCount == 0) {
            return null;
        }
        int c = count;
        // The scan starts at the beginning, so the earliest qualifying region is returned.
        // pLastError keeps the message from the last connection tested.
        for (int i = 0; i < c; ++i) {
            Region curr = this [i];
			if (MovementRules.MovementPossible (curr.state) || MovementRules.MovementPossibleWithEvent (curr.state)) {
                RegionConnection conn = curr.connectionWith (region);
                if (conn != null && MovementRules.CanPassThrough (Stack, conn, MoveDomain, curr, out pLastError)) {
                    return curr;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true if a stack can enter a connection with a specified origin.
    /// </summary>
    /// <returns><c>true</c>, if the stack passes through, <c>false</c> otherwise.</returns>
    /// <param name="connection">Connection.</param>
    /// <param name="domain">Domain.</param>    
    /// <param name="origin">Origin.</param>
    public bool CanPassThrough (
        RegionConnection connection, 
        DomainType domain, 
        Region origin) {
        return MovementRules.CanPassThrough (Stack, connection, domain, origin, out pLastError);
    }

    /// <summary>
    /// Clear the movement and reset the move counter.
    /// </summary>
    public void Reset (int maxMove = 0) {
        RegionController regions = GM.regions;
        int c = count;
        for (int i = 0; i < c; ++i) {
            // View states and enter positions are cleared before the list is emptied, while the
            // regions can still be reached.
            RegionView v = regions.viewForRegion (pMovement[i]);
		    v?.resetEnterMovePos ();
            if (v == null) { continue; }
            v.clearRegionsMoveState ();
        }
        // With no argument the range becomes 0, so RemainingMove is at most 0 until SetStack or a
        // new Reset sets it again.
        this.maxMove    = maxMove;
        moveCount       = 0;
        pMovement.Clear();
    }
    
    /// <summary>
    /// Resets the region states.
    /// </summary>
    /// <param name="showSelectionStates">Show selection states if true, none otherwise.</param>
    public void ResetStates (bool showSelectionStates = true) {
        RegionController regions = GM.regions;
        int c = count - 1;
        // Only the map states are reset, and the path itself stays as it is.
        for (int i = c; i >= 0; --i) {
            regions.setRegionState (pMovement [i], RegionState.None, showSelectionStates, false);
        }
    }
    
    /// <summary>
    /// Number of regions in the move.
    /// </summary>
    /// <value>The count.</value>
    public int count {
        get { return pMovement.Count; }
    }
    
    /// <summary>
    /// The last region in the move.
    /// </summary>
    /// <value>The last region.</value>
    public Region lastRegion {
        get { return count == 0 ? null : pMovement [count - 1]; }
    }

    /// <summary>
    /// The last valid region in the move.
    /// </summary>
    /// <value>The last valid region.</value>
    public Region lastValidRegion {
        get { 
            // When the last region is invalid, the walk goes back to the nearest valid one.
            // NoMoveLeft regions are not counted as valid here.
            if (IsValid (lastRegion)) {
                return lastRegion;
            }
            return PreviousValid (lastRegion, false);
        }
    }
    
    /// <summary>
    /// The previous region to the last.
    /// </summary>
    /// <value>The next to last region.</value>
    public Region nextToLastRegion {
        get { return count < 2 ? null : pMovement [count - 2]; }
    }
    
    /// <summary>
    /// Whether a region equals the last region in the move.
    /// </summary>
    /// <returns><c>true</c>, if equal the last, <c>false</c> otherwise.</returns>
    /// <param name="region">Region.</param>
    public bool IsLastRegion (Region region) {
        return lastRegion == region;
    }
    
    /// <summary>
    /// The first region in the move.
    /// </summary>
    /// <value>The first region.</value>
    public Region firstRegion {
        get { return count == 0 ? null : pMovement [0]; }
    }
    
    /// <summary>
    /// The region at a given index.
    /// </summary>
    /// <param name="index">Index.</param>
    public Region this [int index] {
        get {
            if (count == 0) {
                return null;
            }
            if (index < 0 || index >= count) {
                return null;
            }
            return pMovement[index];
        }
    }

    public bool LastRegionIsValid() {
        // For an empty move, IsValid(-1) returns false.
        return pMovement != null && IsValid (count - 1);
    }

    /// <summary>
    /// Retrieves the regions as a RegionList.
    /// </summary>
    /// <returns>The regions.</returns>
    public RegionList Regions () {
        RegionList list = new RegionList ();
        for (int i = 0; i < count; ++i) {
            list += this [i];
        }
        return list;
    }
    
    /// <summary>
    /// True if a move has enough regions validated to be "activable", requires at least two regions validated.
    /// </summary>
    /// <value><c>true</c> if this instance can activate; otherwise, <c>false</c>.</value>
    public bool ValidForMove () {
        // At least two entries in the built RegionList are required.
        RegionList list = Regions ();
        int count = list == null ? 0 : list.Count;
        list = null;
        return count > 1;
    }
    
    /// <summary>
    /// Converts the movement path to a simple string.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="sep">Separator.</param>
    public string PathToString (string sep = " -> ", bool withConnection = false, bool withStates = false, bool allCostMessages = false, bool countNoMoveLeftRegions = false) {
        List<Region> list = pMovement;
        if (list == null) {
            return string.Empty;
        }
        
        StringBuilder sb = new StringBuilder();
        Region r = null;

        List<RegionState> states = allCostMessages ? new List<RegionState>() : SharedData.regionStateNoCostMessage();
        int c = list.Count;
        for (int i = 0; i < c; ++i) {
            r = list[i];

            // Unplayable and null regions are left out of the text.
            if (r == null || r.state == RegionState.MoveNotPlayable) {
                continue;
            }
            
            if (!allCostMessages && states.Contains (r.state)) {
                string dt = LocalTypes.locaStringForRegionState (r, MoveDomain);
                string descType = TextUtil.isNullOrEmpty (dt) ? "" : L.str (dt);
				sb.AppendFormat ("{0} ({1}{2}) ", L.str(r.name), 
                    descType, 
                    r.isUnderFOW ? "FOW" : string.Empty);
            } else if (withConnection && i > 0) {
                // The cost must be computed before formatting, because RegionMoveCost refreshes
                // lastMoveCostMsg, which is read in the same call.
                double cost = RegionMoveCost (list [i], countNoMoveLeftRegions);
                sb.AppendFormat ("{0} +{1} {2} ", 
                    L.str(r.name),
                    cost, 
                    !TextUtil.isNullOrEmpty (lastMoveCostMsg) ? string.Format ("({0})", lastMoveCostMsg) : string.Empty);
            } else {
                sb.Append (L.str(r.name));
            }
            if (withStates) {
                sb.AppendFormat (" (state={0}) ", list [i].state);
            }
            if (i != c - 1) {
                sb.Append (sep);
            }
        }
        return sb.ToString();
    }
    
    public override string ToString () {
        return string.Format ("StackMovement {0} maxMove={1} currentCost={2} stack={3}", 
			PathToString(" -> ", false, true, true), 
			maxMove, 
			moveCount, 
			Stack
		);
    }
}
