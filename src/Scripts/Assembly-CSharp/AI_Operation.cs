/*
 * Groups a side's mobile units into operational leaders with followers, then turns planned stack
 * paths into movement orders. updateOperationalLeaders rebuilds the leader list on each call by
 * walking every region's allied units and splitting them recursively in parseStack. Per-unit state
 * lives in the units dictionary and is reached through getAIUnit. processStackPath walks a path
 * step by step and stops at the first region whose state ends the move, splitting the stack for
 * transport or stacking limits where needed. It then hands the final path to AI.addOrder and drops
 * the leader from the list. updateMergeRequests, run after tactics, folds leaders into other
 * groups and removes the merged leaders.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class AI_Operation
{
  protected AI_Mind mind;
  /// <summary>
  /// Per-unit AI state, created on first lookup by getAIUnit and emptied only by reset, so it
  /// survives across rebuilds of the leader list.
  /// </summary>
  protected Dictionary<Unit, AI_Unit> units;
  /// <summary>
  /// Leaders of groups that can still act; rebuilt by updateOperationalLeaders and shrunk by
  /// removeOperationalLeader as orders are issued, transports are claimed or stacks merge.
  /// </summary>
  protected UnitStack operationalLeaders;

  public AI_Operation(AI_Mind mind)
  {
    this.mind = mind;
    this.units = new Dictionary<Unit, AI_Unit>();
    this.operationalLeaders = new UnitStack();
  }

  /// <summary>
  /// After this, getAIUnit recreates entries with default values on next use, so stored profiles,
  /// followers and merge targets are lost.
  /// </summary>
  public void reset()
  {
    this.units.Clear();
    this.operationalLeaders.clear();
  }

  /// <summary>
  /// With getDefenseProfile set, a leader without a defense profile falls back to its main profile.
  /// Each profile appears once, and the behaviour's notSuppliedAIProfile is placed at the front of
  /// the list.
  /// </summary>
  public List<AI_Profile> getAIProfilesInUse(DomainType domainType, bool getDefenseProfile = false)
  {
    List<AI_Profile> list = new List<AI_Profile>();
    foreach (Unit operationalLeader in this.operationalLeaders)
    {
      AI_Unit aiUnit = this.getAIUnit(operationalLeader);
      AI_Profile profile = !getDefenseProfile ? aiUnit.aiProfile : aiUnit.aiDefenseProfile ?? aiUnit.aiProfile;
      if (profile != null && !list.Contains(profile) && operationalLeader.MainMoveDomain == domainType)
      {
        if (profile == this.mind.behaviour.notSuppliedAIProfile)
          list.Insert(0, profile);
        else
          list.Add(profile);
      }
    }
    return list;
  }

  /// <summary>
  /// A null profile matches every leader; otherwise a match on either the main or the defense
  /// profile is enough. Each result stack is one leader plus its followers.
  /// </summary>
  public UnitStackList getOperationStackList(AI_Profile aiProfile, DomainType domainType)
  {
    UnitStackList unitStackList = new UnitStackList();
    foreach (Unit operationalLeader in this.operationalLeaders)
    {
      AI_Unit aiUnit = this.getAIUnit(operationalLeader);
      if (aiProfile == null || aiUnit.aiProfile == aiProfile || aiUnit.aiDefenseProfile == aiProfile)
      {
        if (operationalLeader.MainMoveDomain == domainType)
          unitStackList.addStack(new UnitStack(operationalLeader) + aiUnit.followers);
      }
    }
    return unitStackList;
  }

  /// <summary>
  /// Works on a copy of the path. regionObj holds where the stack should end and previousRegion the
  /// last region passed. When a split recurses, the returned path is the one built for the
  /// split-off group.
  /// </summary>
  public StackPath processStackPath(
    StackPath sp,
    GamePhaseType gamePhaseType,
    bool ignoreNoMoveLeft,
    string aiProfileName)
  {
    StackPath stackPath = new StackPath(sp, sp.stack);
    Region regionObj = stackPath.objective;
    bool stopMoving = false;
    bool issueOrder = true;
    Unit stackLeader = this.getStackLeader(stackPath.stack);
    AI_Unit aiUnit = this.getAIUnit(stackLeader);
    Region previousRegion = stackPath.firstRegion;
    // The role caps how many path steps may be taken, derived from the stack's own move range.
    float allowedMoveRange = aiUnit.aiProfile.aiRole.getMaxMoveRangeAllowed((float) stackPath.stack.moveRange());
    UnitStack remainingForwardStack;
    // Units marked to stay as a defense group are left out, and the path continues with only the
    // forward units.
    if (this.leaveBehindDefenseStack(stackPath.stack, out remainingForwardStack))
      stackPath = new StackPath(stackPath, remainingForwardStack);
    // Visibility is reset here and set again by the battle case below.
    stackPath.stack.setHidden(false);
    for (int index = 0; index < stackPath.Count; ++index)
    {
      PathStep pathStep = stackPath[index];
      Region region = pathStep.region;
      if (Util.isNullOrEmpty(stackPath.stack))
      {
        issueOrder = false;
        break;
      }
      // index counts steps from the path start, so with a cap of 3.0, step 4 ends the move at step
      // 3's region, unless the step's state below sets another objective.
      if (index > allowedMoveRange)
      {
        regionObj = previousRegion;
        stopMoving = true;
      }
      switch (pathStep.state)
      {
        // A camouflaged stack moves hidden through battle regions that are not its objective.
        // Otherwise the stack stops in the battle region if the balance-of-power check passes, or
        // one step before it if not, and asks strategy for combat support wherever it stops.
        case RegionState.MoveSelectedBattle:
          if (stackPath.stack.hasCamouflage() && region != stackPath.objective)
          {
            stackPath.stack.setHidden(true);
            break;
          }
          if (this.mind.tactic.isBattleBalanceOfPowerValid(null, stackPath.stack, region))
          {
            stackPath.stack.setHidden(stackPath.stack.hasCamouflage());
            this.mind.strategy.addAttractorForCombatSupport(region);
            regionObj = region;
            stopMoving = true;
            break;
          }
          stackPath.stack.setHidden(stackPath.stack.hasCamouflage());
          this.mind.strategy.addAttractorForCombatSupport(previousRegion);
          regionObj = previousRegion;
          stopMoving = true;
          break;
        // Siege and blockade end the move inside that region.
        case RegionState.MoveSelectedSiege:
        case RegionState.MoveSelectedBlockade:
          regionObj = region;
          stopMoving = true;
          break;
        case RegionState.MoveSelectedNoMoveLeft:
          // With ignoreNoMoveLeft the step is treated as passable and the walk goes on.
          if (ignoreNoMoveLeft)
            break;
          regionObj = previousRegion;
          stopMoving = true;
          break;
        // Each of these states forbids entering the region, so the stack stops one step short.
        case RegionState.MoveNotPlayable:
        case RegionState.MoveSelectedFail:
        case RegionState.MoveSelectedCrossedEnemy:
        case RegionState.MoveSelectedNoLeader:
        case RegionState.MoveSelectedNoCombatUnit:
        case RegionState.MoveSelectedRegionInBattle:
        case RegionState.MoveSelectedIsolatedSeaLeaders:
        case RegionState.MoveSelectedInvalidDisembark:
        case RegionState.MoveSelectedInvalidConnection:
          regionObj = previousRegion;
          stopMoving = true;
          break;
        // Within each of the region's stack lists, the first stack with transport capacity is
        // used. If the moving stack costs more than its free space, for example 6 against 4, a
        // group costing at most 4 is split off and processed recursively, and this call issues no
        // order of its own. Transports found are dropped from the leader list so they are not sent
        // elsewhere. If there are none, strategy is asked to attract a transport here.
        case RegionState.MoveSelectedInvalidEmbarkNoTransportCapacity:
        case RegionState.MoveSelectedPassEmbark:
          bool transportFound = false;
          foreach (UnitStackList unitStackList in region.stacks(true))
          {
            foreach (UnitStack unitStack in unitStackList)
            {
              UnitStack transportStack = unitStack.withTransportCapacity();
              if (!Util.isNullOrEmpty(transportStack))
              {
                int freeCapacity = transportStack.freeTransportCapacity(null);
                if (stackPath.stack.transportCost > freeCapacity)
                {
                  UnitStack selectedStack;
                  UnitStack remainingStack;
                  this.splitStackOnTransportCost(stackPath.stack, stackLeader, freeCapacity, out selectedStack, out remainingStack);
                  stackPath = this.processStackPath(new StackPath(stackPath, selectedStack), gamePhaseType, ignoreNoMoveLeft, aiProfileName);
                  issueOrder = false;
                }
                foreach (Unit transport in transportStack)
                  this.removeOperationalLeader(transport);
                transportFound = true;
                break;
              }
            }
          }
          if (!transportFound)
            this.mind.strategy.addAttractorForTransport(region);
          regionObj = region;
          stopMoving = true;
          break;
        // Only the last path step is checked. Scheduled change is what the region already holds
        // for this side plus what queued orders will add. If the stack would overflow the limit,
        // the room left becomes the size of a leading group. For example, limit 10 and scheduled 7
        // leave 3. No split happens when the room is below the stack's minimum stacking value. The
        // group is sent on recursively only if some units were left out. In every branch this call
        // gives no order for the whole stack.
        case RegionState.MoveSelectedBattleAndOverstacking:
        case RegionState.MoveSelectedOverstacking:
          UnitStack movingStack = stackPath.stack;
          float stackingValue = movingStack.stackingValue;
          float scheduledStackingChange = region.stackingValueFor(this.mind.nationSide, movingStack.mainMoveDomain) + MonoSingleton<OrderAI>.Instance.getScheduledStackingChange(gamePhaseType, region);
          if (!(stackingValue + scheduledStackingChange > region.GetStackingLimit) || index != stackPath.Count - 1)
            break;
          float expectedLeadingStackStackingValue = region.GetStackingLimit - scheduledStackingChange;
          if (expectedLeadingStackStackingValue >= movingStack.minimumStackingValue)
          {
            UnitStack selectedStack;
            UnitStack remainingStack;
            this.splitStackOnStackingValue(movingStack, stackLeader, expectedLeadingStackStackingValue, out selectedStack, out remainingStack);
            if (remainingStack.count < movingStack.count)
              stackPath = this.processStackPath(new StackPath(stackPath, selectedStack), gamePhaseType, ignoreNoMoveLeft, aiProfileName);
          }
          issueOrder = false;
          stopMoving = true;
          break;
        // If the leader is carried, processTransportUnit issues separate orders for the carrier
        // and the carried units, and the carrier leaves the leader list. Otherwise the move ends
        // at this region and a transport is requested for it.
        case RegionState.MoveSelectedInvalidDomain:
          if (aiUnit.transportUnit != null)
          {
            regionObj = this.processTransportUnit(aiUnit, stackPath, aiProfileName);
            this.removeOperationalLeader(aiUnit.transportUnit);
            issueOrder = false;
            stopMoving = true;
            break;
          }
          this.mind.strategy.addAttractorForTransport(region);
          regionObj = region;
          stopMoving = true;
          break;
        // These states let the stack keep going.
        case RegionState.None:
        case RegionState.MoveSelectedPass:
        case RegionState.MoveSelectedBreaksBlockade:
        case RegionState.MoveSelectedConquer:
        case RegionState.MoveSelectedCrush:
        case RegionState.MoveSelectedCrushNoCombatUnit:
        case RegionState.MoveSelectedPassFromPort:
        case RegionState.MoveSelectedPassToPort:
          break;
        default:
          Debug.LogWarning("[AI Ope] '" + region.name + "' with state '" + pathStep.state.ToString() + "' not handled");
          break;
      }
      if (stopMoving)
        break;
      previousRegion = region;
    }
    if (issueOrder)
    {
      // An objective that lands on an overstacking step is pulled back to an earlier region that
      // is not overstacking. A null objective falls back to the path start.
      int index = stackPath.IndexOf(regionObj);
      if (index >= 0 && stackPath[index].state == RegionState.MoveSelectedOverstacking)
        regionObj = stackPath.previousNotOverstackingRegion(index);
      if (regionObj == null)
        stackPath.setObjective(stackPath.start);
      else if (regionObj != stackPath.objective)
        stackPath.setObjective(regionObj);
      // A camouflaged stack that cannot attack hidden units does not hide when it ends its move in
      // a region holding enemy units.
      if (regionObj != null && stackPath.stack.hasCamouflage() && !stackPath.stack.canAttackHidden() && regionObj.hasEnemyUnits(this.mind.nationSide, false, false))
        stackPath.setHideOnMoveEnd(false);
      // A path of one region is only the start, so no order is given, but the leader is still
      // removed.
      if (stackPath.Count > 1)
        AI.addOrder(stackPath, gamePhaseType, aiProfileName);
      this.removeOperationalLeader(stackLeader);
    }
    return stackPath;
  }

  /// <summary>
  /// Keeps the strategy's per-profile region order, filtered to the given regions. Returns null
  /// when the stack leader has no profile.
  /// </summary>
  public List<Region> getHighestScoredRegions(UnitStack stack, List<Region> regions)
  {
    Unit stackLeader = this.getStackLeader(stack);
    AI_Profile aiProfile = this.getAIUnit(stackLeader).aiProfile;
    if (aiProfile == null)
      return null;
    this.mind.strategy.updateRegionsScores();
    return this.mind.strategy.getOrderedRegionsForProfile(aiProfile).Where<KeyValuePair<Region, AI_Strategy.AI_Region>>(kvp => regions.Contains(kvp.Key)).Select<KeyValuePair<Region, AI_Strategy.AI_Region>, Region>(kvp => kvp.Key).ToList<Region>();
  }

  /// <summary>
  /// The profile name is ignored; only the leader list is rebuilt.
  /// </summary>
  public void updateUnits(string aiProfileName = null) => this.updateOperationalLeaders();

  public void updatePostTactic(string aiProfileName) => this.updateMergeRequests(aiProfileName);

  /// <summary>
  /// Units carried in transports are parsed as groups of their own, with the carrier recorded,
  /// before the region's stack itself is parsed. The list is shuffled and then sorted by morale and
  /// land attack power index.
  /// </summary>
  public void updateOperationalLeaders()
  {
    this.operationalLeaders.clear();
    foreach (Region region in GM.sc.Regions.toRegionList.toList)
    {
      UnitStack stack = region.unitsAllied(this.mind.nationSide, true).withoutImmobile();
      if (!Util.isNullOrEmpty(stack))
      {
        if (stack.transportedUnitsCount > 0)
        {
          foreach (Unit unit in stack)
            this.parseStack(unit.TransportedUnits, region, unit);
        }
        this.parseStack(stack, region);
      }
    }
    this.operationalLeaders.shuffle();
    this.operationalLeaders = this.operationalLeaders.sortByMoralAndPowerIndex(DomainType.Land, BattleRole.Attacker);
  }

  /// <summary>
  /// Writes nothing unless the random log exists; otherwise logs a stack trace, then each leader's
  /// name and id.
  /// </summary>
  protected void printOperationalLeaders(string msg)
  {
    if (SharedData.randomLog == null)
      return;
    SharedData.randomLog.write(string.Format("operationalLeaders({0})\n{1}", msg, SystemUtil.stackTrace()), true);
    for (int index = 0; index < this.operationalLeaders.count; ++index)
      SharedData.randomLog.write(string.Format("{0}({1})", this.operationalLeaders[index].name, this.operationalLeaders[index].id), true);
  }

  /// <summary>
  /// Each eligible leader first tries its stored merge target. Failing that, it tries candidates
  /// with chance 1 minus weightLikeSpread, lowered by 0.05 for each such merge already done in this
  /// call. For example, a spread of 0.3 after two merges gives 0.6.
  /// </summary>
  protected void updateMergeRequests(string aiProfileName)
  {
    List<Unit> leadersToRemove = new List<Unit>();
    float mergeChancePenalty = 0.0f;
    // Iterates a snapshot; merged leaders are removed only after the loop, then the list is
    // shuffled and sorted again.
    foreach (Unit operationalLeader in this.operationalLeaders.ToList())
    {
      // Transports and units inside transports or structures never start a merge here.
      if (!operationalLeader.IsTransport && !operationalLeader.InsideTransport && !operationalLeader.InsideStructure)
      {
        AI_Unit aiUnit = this.getAIUnit(operationalLeader);
        float mergeChance = Mathf.Clamp01(1f - aiUnit.aiProfile.aiRole.weightLikeSpread - mergeChancePenalty);
        UnitStack joiningStack;
        if (aiUnit.leaderTargetForMerging != null && !aiUnit.leaderTargetForMerging.IsDead && this.mergeStack(aiUnit.leaderTargetForMerging, operationalLeader, out joiningStack, aiProfileName))
        {
          leadersToRemove.Add(operationalLeader);
        }
        else
        {
          UnitStack mergedStack;
          if (SystemUtil.randomRange(0.0f, 1f) < mergeChance && this.requestMergeToClosestStackLeading(operationalLeader, out mergedStack, aiProfileName))
          {
            leadersToRemove.Add(operationalLeader);
            mergeChancePenalty += 0.05f;
          }
        }
      }
    }
    leadersToRemove.ForEach(leader => this.removeOperationalLeader(leader));
    this.operationalLeaders.shuffle();
    this.operationalLeaders = this.operationalLeaders.sortByMoralAndPowerIndex(DomainType.Land, BattleRole.Attacker);
  }

  /// <summary>
  /// Splits a region's stack into leader groups recursively. Units flagged to stay behind are set
  /// aside first. A leader without move points is dropped. Otherwise the leader takes its
  /// qualifying followers, and the rest is parsed again as a new stack.
  /// </summary>
  protected void parseStack(UnitStack inStack, Region region, Unit transportUnit = null)
  {
    if (Util.isNullOrEmpty(inStack))
      return;
    UnitStack stack = new UnitStack(inStack);
    Unit unit = this.getStackLeader(stack);
    // Stay-behind flags are cleared when the leader is unsupplied, or when the region has no
    // strategic importance and no structure, so those units join groups again.
    if (!unit.IsSupplied() || region.strategicImportance <= 0 && !region.hasStructure)
    {
      foreach (Unit stackUnit in stack)
        this.getAIUnit(stackUnit).isLeftBehindDefenseStack = false;
    }
    UnitStack leftBehindStack = stack.NewStackWith(u => this.getAIUnit(u).isLeftBehindDefenseStack);
    if (Util.isNotEmpty(leftBehindStack))
      this.parseStack(stack - leftBehindStack, region, transportUnit);
    else if (!unit.HasMovePointsLeft)
    {
      this.parseStack(stack - unit, region, transportUnit);
    }
    else
    {
      AI_Unit aiUnit = this.getAIUnit(unit);
      // The followers list persists between rebuilds; dead units are pruned before new followers
      // are added.
      aiUnit.followers.removeDeadUnits(GM.units);
      aiUnit.aiProfile = this.mind.behaviour.getAIProfileForUnit(unit);
      aiUnit.aiDefenseProfile = this.mind.behaviour.getAIProfileForUnitInDefense(unit);
      this.operationalLeaders.addUnit(unit);
      foreach (Unit follower in stack)
      {
        AI_Unit followerAIUnit = this.getAIUnit(follower);
        followerAIUnit.aiProfile = this.mind.behaviour.getAIProfileForUnit(follower, aiUnit.aiProfile);
        followerAIUnit.aiDefenseProfile = this.mind.behaviour.getAIProfileForUnitInDefense(follower, aiUnit.aiDefenseProfile);
        followerAIUnit.transportUnit = transportUnit;
        followerAIUnit.region = region;
        followerAIUnit.isLeftBehindDefenseStack = false;
        // A follower needs move points and the leader's profile and move domain, and must not be
        // air. Air units and others become later groups.
        if (follower.HasMovePointsLeft && follower != unit && followerAIUnit.aiProfile == aiUnit.aiProfile && follower.MainMoveDomain == unit.MainMoveDomain && follower.MainMoveDomain != DomainType.Air)
        {
          aiUnit.followers.addUnit(follower);
          followerAIUnit.leaderTargetForMerging = null;
        }
      }
      // Units that did not qualify as followers form the next group.
      UnitStack remainingStack = stack - (new UnitStack(unit) + aiUnit.followers);
      if (Util.isNullOrEmpty(remainingStack))
        return;
      this.parseStack(remainingStack, region, transportUnit);
    }
  }

  /// <summary>
  /// Holds units back only in regions with strategic importance or a structure, and only when the
  /// stack reaches max(2, (1 - weightLikeSpread) times the leader's max combat count). Returns true
  /// whenever that threshold is reached, even if no unit qualified.
  /// </summary>
  protected bool leaveBehindDefenseStack(UnitStack stack, out UnitStack remainingForwardStack)
  {
    remainingForwardStack = new UnitStack(stack);
    foreach (Unit unit in stack)
      this.getAIUnit(unit).isLeftBehindDefenseStack = false;
    Unit stackLeader = this.getStackLeader(stack);
    AI_Unit aiUnit = this.getAIUnit(stackLeader);
    AI_Profile aiProfile = aiUnit.aiProfile;
    Region region = aiUnit.region;
    if (region.strategicImportance <= 0 && !region.hasStructure)
      return false;
    float desiredCount = (1f - aiProfile.aiRole.weightLikeSpread) * SharedData.unitCombatMaxCountForLeaderAI(stackLeader);
    float stackThreshold = Mathf.Max(2f, desiredCount);
    if (stack.count < stackThreshold)
      return false;
    UnitStack leaders = remainingForwardStack.withCategory(UnitCategoryType.Leader);
    UnitStack otherLeaders = leaders - stackLeader;
    // One other leader, picked at random, stays behind.
    if (Util.isNotEmpty(otherLeaders))
    {
      Unit unit = otherLeaders.randomUnit();
      this.getAIUnit(unit).isLeftBehindDefenseStack = true;
      remainingForwardStack -= unit;
    }
    // The weakest non-elite, non-cavalry combat units stay one by one, and the threshold doubles
    // each time. For example, 6 units against a threshold of 4 leave one unit behind; the
    // threshold then becomes 8 and the 5 remaining units end the loop.
    for (int index = 0; index < stack.count - stackThreshold; ++index)
    {
      Unit unit = remainingForwardStack.Where<Unit>(u => u.Category == UnitCategoryType.Combat && !u.IsElite && u.Role != UnitRoleType.Cavalry).OrderBy<Unit, int>(u => u.PowerIndex(u.MainMoveDomain, BattleRole.Attacker, 0, 0)).FirstOrDefault<Unit>();
      if (unit == null)
        break;
      this.getAIUnit(unit).isLeftBehindDefenseStack = true;
      remainingForwardStack -= unit;
      stackThreshold *= 2f;
      if (remainingForwardStack.count < stackThreshold)
        break;
    }
    return true;
  }

  /// <summary>
  /// A greedy split in stack order. The leader always leads, and each further unit joins while it
  /// fits the budget. With a budget of 5 and a leading value of 4, a unit of 2 is left out but a
  /// later unit of 1 still joins. Left-out units get this leader as merge target unless they
  /// already have one.
  /// </summary>
  protected void splitStackOnStackingValue(
    UnitStack stack,
    Unit leader,
    float expectedLeadingStackStackingValue,
    out UnitStack leadingStack,
    out UnitStack remainingStack)
  {
    leadingStack = new UnitStack(leader);
    remainingStack = new UnitStack();
    stack.remove(leader);
    foreach (Unit unit in stack)
    {
      if (leadingStack.stackingValue < expectedLeadingStackStackingValue && leadingStack.stackingValue + unit.StackingValue <= expectedLeadingStackStackingValue)
      {
        leadingStack.addUnit(unit);
      }
      else
      {
        remainingStack.addUnit(unit);
        AI_Unit aiUnit = this.getAIUnit(unit);
        if (aiUnit.leaderTargetForMerging == null)
          aiUnit.leaderTargetForMerging = leader;
      }
    }
  }

  /// <summary>
  /// The same greedy split as splitStackOnStackingValue, measured by transport cost against the
  /// free capacity.
  /// </summary>
  protected void splitStackOnTransportCost(
    UnitStack stack,
    Unit leader,
    int expectedLeadingStackTranspCost,
    out UnitStack leadingStack,
    out UnitStack remainingStack)
  {
    leadingStack = new UnitStack(leader);
    remainingStack = new UnitStack();
    stack.remove(leader);
    foreach (Unit unit in stack)
    {
      if (leadingStack.transportCost < expectedLeadingStackTranspCost && leadingStack.transportCost + unit.TransportCost <= expectedLeadingStackTranspCost)
      {
        leadingStack.addUnit(unit);
      }
      else
      {
        remainingStack.addUnit(unit);
        AI_Unit aiUnit = this.getAIUnit(unit);
        if (aiUnit.leaderTargetForMerging == null)
          aiUnit.leaderTargetForMerging = leader;
      }
    }
  }

  /// <summary>
  /// Adds the joining leader and its followers to the target's followers and empties the joining
  /// follower list. Across regions, it needs a cheapest path that avoids forbidden, failing and
  /// event states and actually reaches the target's region. That move is ordered in the movement
  /// phase of the target's domain. Otherwise it returns false and leaves both follower lists
  /// unchanged.
  /// </summary>
  protected bool mergeStack(
    Unit leaderTarget,
    Unit leaderJoining,
    out UnitStack joiningStack,
    string aiProfileName)
  {
    AI_Unit targetAIUnit = this.getAIUnit(leaderTarget);
    AI_Unit joiningAIUnit = this.getAIUnit(leaderJoining);
    joiningStack = new UnitStack(leaderJoining);
    if (!Util.isNullOrEmpty(joiningAIUnit.followers))
      joiningStack += joiningAIUnit.followers;
    if (joiningAIUnit.region != targetAIUnit.region)
    {
      List<RegionState> excludedStates = new List<RegionState>();
      excludedStates.AddRange(new List<RegionState>(MovementRules.MovementForbiddenStateArray));
      excludedStates.AddRange(new List<RegionState>(MovementRules.MovementFailsStateArray));
      excludedStates.AddRange(new List<RegionState>(MovementRules.MovementPossibleWithEventStateArray));
      StackPath cheapestPath = PathFinding.GetCheapestPath(joiningAIUnit.region, targetAIUnit.region, joiningStack, joiningStack.mainMoveDomain, false, excludedStates);
      if (cheapestPath == null || cheapestPath.furthestReachableRegion() != targetAIUnit.region)
        return false;
      GamePhaseType gamePhaseType;
      switch (leaderTarget.MainMoveDomain)
      {
        case DomainType.Land:
          gamePhaseType = GamePhaseType.LandMovement;
          break;
        case DomainType.Sea:
          gamePhaseType = GamePhaseType.NavalMovement;
          break;
        case DomainType.Air:
          gamePhaseType = GamePhaseType.AerialMovement;
          break;
        default:
          gamePhaseType = GamePhaseType.LandMovement;
          break;
      }
      AI.addOrder(cheapestPath, gamePhaseType, aiProfileName);
    }
    targetAIUnit.followers.AddStack(joiningStack);
    joiningAIUnit.followers.clear();
    return true;
  }

  /// <summary>
  /// The current stack's leader is the target. Allowed candidates are inserted at random positions
  /// and tried in that order, and the first successful merge ends the search.
  /// </summary>
  protected bool requestMergeWithClosestStackJoining(
    StackPath stackPath,
    out UnitStack joiningStack,
    string aiProfileName)
  {
    Unit stackLeader = this.getStackLeader(stackPath.stack);
    List<Unit> list = new List<Unit>();
    joiningStack = null;
    foreach (Unit operationalLeader in this.operationalLeaders)
    {
      if (this.isBasicMergeAllowed(stackLeader, operationalLeader))
        list.Insert(SystemUtil.randomRange(0, list.Count - 1), operationalLeader);
    }
    foreach (Unit candidate in list)
    {
      if (this.mergeStack(stackLeader, candidate, out joiningStack, aiProfileName))
        return true;
    }
    return false;
  }

  /// <summary>
  /// Same as above, with the given leader joining each candidate leader in turn.
  /// </summary>
  protected bool requestMergeToClosestStackLeading(
    Unit leaderJoining,
    out UnitStack mergedStack,
    string aiProfileName)
  {
    List<Unit> list = new List<Unit>();
    mergedStack = null;
    foreach (Unit operationalLeader in this.operationalLeaders)
    {
      if (this.isBasicMergeAllowed(operationalLeader, leaderJoining))
        list.Insert(SystemUtil.randomRange(0, list.Count - 1), operationalLeader);
    }
    foreach (Unit candidate in list)
    {
      if (this.mergeStack(candidate, leaderJoining, out mergedStack, aiProfileName))
        return true;
    }
    return false;
  }

  /// <summary>
  /// The target must be another unit in the same domain, supplied, not a transport, and not inside
  /// a transport or structure. On land the target must be a leader. The joiner must rank lower
  /// unless the target has no rank. Profiles must then match. A land group must stay within the
  /// leader's max combat count: 3 followers on each side count as 8. Air units merge only within
  /// one region.
  /// </summary>
  protected bool isBasicMergeAllowed(Unit leaderTarget, Unit leaderJoining)
  {
    if (leaderJoining == leaderTarget || leaderJoining.MainMoveDomain != leaderTarget.MainMoveDomain || (leaderTarget.IsTransport || leaderTarget.InsideTransport || (leaderTarget.InsideStructure || !leaderTarget.IsSupplied())) || leaderJoining.LeaderRank >= leaderTarget.LeaderRank && leaderTarget.LeaderRank != LeaderRankType.None || !leaderTarget.IsLeader && leaderTarget.MainMoveDomain == DomainType.Land)
      return false;
    AI_Unit targetAIUnit = this.getAIUnit(leaderTarget);
    AI_Unit joiningAIUnit = this.getAIUnit(leaderJoining);
    return joiningAIUnit.aiProfile == targetAIUnit.aiProfile && (leaderTarget.MainMoveDomain != DomainType.Land || targetAIUnit.followers.count + 1 + joiningAIUnit.followers.count + 1 <= SharedData.unitCombatMaxCountForLeaderAI(leaderTarget)) && (leaderTarget.MainMoveDomain != DomainType.Air || joiningAIUnit.region == targetAIUnit.region);
  }

  /// <summary>
  /// Regions in the transport's domain form the transport leg, and the first region outside it is
  /// where the units disembark. Disembarking is ordered as a land move from the last transport
  /// region. The transport leg is ordered, in the naval or aerial phase, only if it spans more than
  /// one region.
  /// </summary>
  protected Region processTransportUnit(
    AI_Unit leaderAIUnit,
    StackPath stackPath,
    string aiProfileName)
  {
    DomainType mainMoveDomain = leaderAIUnit.transportUnit.MainMoveDomain;
    RegionList regionList = new RegionList(stackPath.firstRegion);
    Region lastTransportRegion = stackPath.firstRegion;
    Region disembarkRegion = null;
    for (int index = 1; index < stackPath.Count; ++index)
    {
      Region region = stackPath[index].region;
      if (region.domain == mainMoveDomain)
      {
        regionList.add(region);
      }
      else
      {
        disembarkRegion = region;
        break;
      }
      lastTransportRegion = region;
    }
    if (disembarkRegion != null)
      AI.addOrder(new StackPath(lastTransportRegion, disembarkRegion, stackPath.stack), GamePhaseType.LandMovement, aiProfileName);
    if (regionList.Count > 1)
    {
      regionList.reverse();
      AI.addOrder(new StackPath(regionList, lastTransportRegion, new UnitStack(leaderAIUnit.transportUnit)), mainMoveDomain == DomainType.Sea ? GamePhaseType.NavalMovement : GamePhaseType.AerialMovement, aiProfileName);
    }
    return disembarkRegion ?? lastTransportRegion ?? stackPath.firstRegion;
  }

  /// <summary>
  /// Never returns null: the first request for a unit creates and stores default state.
  /// </summary>
  public AI_Unit getAIUnit(Unit unit)
  {
    AI_Unit aiUnit;
    if (!this.units.TryGetValue(unit, out aiUnit))
    {
      aiUnit = new AI_Unit();
      this.units.Add(unit, aiUnit);
    }
    return aiUnit;
  }

  /// <summary>
  /// Falls back to the front unit when the stack has no leader.
  /// </summary>
  protected Unit getStackLeader(UnitStack stack) => stack.leader(false, true) ?? stack.unitInFront;

  protected void removeOperationalLeader(Unit leader)
  {
    if (!this.operationalLeaders.contains(leader, false))
      return;
    this.operationalLeaders.remove(leader);
  }

  public class AI_Unit
  {
    public AI_Profile aiProfile;
    public AI_Profile aiDefenseProfile;
    /// <summary>
    /// Units grouped under this unit while it leads; filled in parseStack and mergeStack.
    /// </summary>
    public UnitStack followers = new UnitStack();
    /// <summary>
    /// The carrier when the unit was parsed from transported units, otherwise null.
    /// </summary>
    public Unit transportUnit;
    public Region region;
    /// <summary>
    /// The leader this unit was split from. updateMergeRequests tries it first, and it is cleared
    /// when the unit becomes a follower.
    /// </summary>
    public Unit leaderTargetForMerging;
    /// <summary>
    /// Set by leaveBehindDefenseStack; parseStack keeps flagged units out of groups.
    /// </summary>
    public bool isLeftBehindDefenseStack;

    public AI_Unit()
    {
    }
  }
}
