/*
 * Plans AI movement orders: for each AI profile it ranks candidate regions, runs cached
 * pathfinding from each stack toward them, and queues the chosen paths through AI.addOrder. update
 * first scans the hand for movement-point cards and then assigns land and sea destinations, since
 * the card fields change move ranges and may be played during assignment. Aerial and
 * aerial-defense assignment are separate entry points. State shared across methods: regionsIgnored
 * collects objectives that proved unreachable within a pass, the flee fields drive one recursive
 * search, and pathFindings is cleared at the start and end of each assignment method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The tactic is the part of an AI_Mind system that does the "virtual moves" to plan a real move, aka the real action
/// </summary>
public class AI_Tactic
{
    protected AI_Mind mind;
    /// <summary>
    /// Regions recorded as invalid by getBestStackPath when no stack could reach an objective;
    /// later objectives in the same pass that appear here are skipped.
    /// </summary>
    protected List<Region> regionsIgnored;
    /// <summary>
    /// Visited set and best remaining depth for getClosestSuppliedRegion; both are reset before
    /// each stack's flee search.
    /// </summary>
    protected List<Region> regionsFleeParsed;
    protected int fleeParsedDepth;
    /// <summary>
    /// Cards found by updateCards; each is cleared once requested to be played, so it is used at
    /// most once per update.
    /// </summary>
    protected Card cardAllyBonusMP;
    protected float cardAllyBonusMPValue;
    protected Card cardEnemyMalusMP;
    /// stack to string / pathfinding
    private readonly Dictionary<string, PathFinding> pathFindings = new Dictionary<string, PathFinding>();

    public AI_Tactic(AI_Mind mind)
    {
        this.mind = mind;
        regionsIgnored = new List<Region>();
        regionsFleeParsed = new List<Region>();
    }

    /// <summary>
    /// Update the tactic, need to be done each time behaviors are updated
    /// </summary>
    public void update(AIProgressMonitor progressMonitor)
    {
        updateCards();
        updateDestinations(progressMonitor);
    }

    protected void updateCards()
    {
        cardAllyBonusMP = null;
        cardEnemyMalusMP = null;
        foreach (Card card in mind.cardsAI.getCardsInHand())
        {
            if (card.MainEffects != null)
            {
                foreach (GameEventEffect gee in card.MainEffects)
                {
                    if (gee.type == GameEventEffectType.CE_MPChange)
                    {
                        if (gee.stackSelection != null && gee.valueChange != null)
                        {
                            // The effect is evaluated on a base of 0, so its sign separates a
                            // bonus (positive) from a malus. When several cards qualify, the last
                            // one scanned wins.
                            float value = gee.valueChange.getResultingValue(0);
                            if (value > 0)
                            {
                                // A bonus counts only if its selection covers some of our own
                                // stacks; a malus counts only if its selection covers none of
                                // them.
                                if (!ListUtil.isNullOrEmpty(gee.stackSelection.stacks(GM.regions, mind.nationSide)))
                                {
                                    cardAllyBonusMP = card;
                                    cardAllyBonusMPValue = value;
                                }
                            }
                            else if (ListUtil.isNullOrEmpty(gee.stackSelection.stacks(GM.regions, mind.nationSide)))
                                cardEnemyMalusMP = card;
                        }
                    }
                }
            }
        }
    }

    protected void updateDestinations(AIProgressMonitor progressMonitor)
    {
        regionsIgnored.Clear();

        List<AI_Profile> landProfiles = mind.operation.getAIProfilesInUse(DomainType.Land);
        List<AI_Profile> seaProfiles = mind.operation.getAIProfilesInUse(DomainType.Sea);

        // The counter runs across both the land and sea loops, so each profile gets an equal slice
        // of the caller's progress range. With 2 land and 2 sea profiles, the second land profile
        // reports between GetGlobalProgress(0.25) and GetGlobalProgress(0.5).
        var i = 0;
        var totalCount = landProfiles.Count + seaProfiles.Count;
        foreach (var profile in landProfiles)
        {
            var minProgress = progressMonitor.GetGlobalProgress(i / (float) totalCount);
            var maxProgress = progressMonitor.GetGlobalProgress((i + 1) / (float) totalCount);
            var subProgressMonitor = new AIProgressMonitor
            {
                Callback = progressMonitor.Callback,
                MinProgress = minProgress,
                MaxProgress = maxProgress
            };
            assignDestinationsInDomain(profile, DomainType.Land, GamePhaseType.LandMovement, subProgressMonitor);
            i++;
        }
        // Land orders are sorted and scheduled units cleared before the sea pass. regionsIgnored
        // is also reset, so land failures do not exclude sea objectives.
        MonoSingleton<OrderAI>.Instance.sortOrders(GamePhaseType.LandMovement);
        MonoSingleton<OrderAI>.Instance.clearScheduledUnits();

        regionsIgnored.Clear();
        foreach (var profile in mind.operation.getAIProfilesInUse(DomainType.Sea))
        {
            var minProgress = progressMonitor.GetGlobalProgress(i / (float) totalCount);
            var maxProgress = progressMonitor.GetGlobalProgress((i + 1) / (float) totalCount);
            var subProgressMonitor = new AIProgressMonitor
            {
                Callback = progressMonitor.Callback,
                MinProgress = minProgress,
                MaxProgress = maxProgress
            };
            assignDestinationsInDomain(profile, DomainType.Sea, GamePhaseType.NavalMovement, subProgressMonitor);
            i++;    
        }
        MonoSingleton<OrderAI>.Instance.sortOrders(GamePhaseType.NavalMovement);
        MonoSingleton<OrderAI>.Instance.clearScheduledUnits();
    }

    public void updateAerialDestinations(AIProgressMonitor progressMonitor)
    {
        regionsIgnored.Clear();
        foreach (var profile in mind.operation.getAIProfilesInUse(DomainType.Air)) {
            UnitStackList projectileStacks = new UnitStackList(mind.operation.getOperationStackList(profile, DomainType.Air));
            // Extra logging of the profile and its stacks happens only when a random log is
            // active.
            if (SharedData.randomLog != null)
            {
                SharedData.randomLog.write("Tactic::updateDestinations for profile" + profile.aiRole.name + "\n" + SystemUtil.stackTrace(10));
                for (int i = 0; i < projectileStacks.stackCount; i++)
                    SharedData.randomLog.write(projectileStacks[i].toString(", "));
            }

            // The attack pass avoids only forbidden states.
            List<RegionState> avoidStates = new List<RegionState>(MovementRules.MovementForbiddenStateArray);
            assignAerialDestinations(profile, projectileStacks, GamePhaseType.AerialMovement, avoidStates);
        }
    }


    public void updateAerialDefenseDestinations(AIProgressMonitor progressMonitor)
    {
        // The defense pass avoids a wider set: forbidden, failing and event-dependent move states,
        // plus conquest moves. This keeps defenders off risky routes.
        List<RegionState> avoidStates = new List<RegionState>(MovementRules.MovementForbiddenStateArray);
        avoidStates.AddRange(new List<RegionState>(MovementRules.MovementFailsStateArray));
        avoidStates.AddRange(new List<RegionState>(MovementRules.MovementPossibleWithEventStateArray));
        avoidStates.Add(RegionState.MoveSelectedConquer);
        foreach (var profile in mind.operation.getAIProfilesInUse(DomainType.Air, true))
        {
            UnitStackList projectileStacks = new UnitStackList(mind.operation.getOperationStackList(profile, DomainType.Air));
            assignAerialDestinations(profile, projectileStacks, GamePhaseType.AerialDefenseMovement, avoidStates);
        }
    }

    protected void assignDestinationsInDomain(AI_Profile aiProfile, DomainType domainType, GamePhaseType gamePhaseType, AIProgressMonitor progressMonitor)
    {
        pathFindings.Clear();
        // A role with zero weightLikeMoving produces no orders for this profile.
        if (aiProfile.aiRole.weightLikeMoving == 0)
            return;


        UnitStackList stacks = new UnitStackList(mind.operation.getOperationStackList(aiProfile, domainType));
        if (SharedData.randomLog != null)
        {
            SharedData.randomLog.write("assignDestinationsInDomain");
            for (int i = 0; i < stacks.stackCount; i++)
                SharedData.randomLog.write(stacks[i].toString(", "));
        }

        // Stacks of the not-supplied profile are first sent fleeing; those that got an order are
        // removed from stacks before the objectives are handled.
        if (aiProfile == mind.behaviour.notSuppliedAIProfile)
            assignFleeDestinations(stacks, gamePhaseType, aiProfile.name);

        Dictionary<Region, AI_Strategy.AI_Region> orderedRegions = mind.strategy.getOrderedRegionsForProfile(aiProfile);

        int totalTasks = orderedRegions.Count;
        int originalStackCount = stacks.unitCount;
        for (int i = 0; i < totalTasks; i++)
        {
            if (Util.isNullOrEmpty(stacks))
                break;

            Region priorityRegion = orderedRegions.OrderByDescending(kvp => kvp.Value.scoreGlobal).FirstOrDefault().Key;
            if (priorityRegion == null)
                break;

            // Progress is i times the number of units already assigned, divided by totalTasks
            // times the starting unit count. With 10 tasks, 20 units, i = 2 and 5 units placed,
            // that is 2*5/200 = 0.05. The earlier empty check keeps originalStackCount above zero
            // here.
            progressMonitor.SetGlobalProgress(i * (originalStackCount - stacks.unitCount) / (float) (totalTasks * originalStackCount), $"assignDestinationInDomain {domainType} {priorityRegion.name} {orderedRegions[priorityRegion].scoreGlobal}");

            orderedRegions.Remove(priorityRegion);
            if (regionsIgnored.Contains(priorityRegion))
                continue;
            // A region from another domain is skipped unless this is the sea pass and the region
            // is either a non-enemy port or one that SiegeRules reports as in siege if blockaded.
            if (priorityRegion.domain != domainType && (domainType != DomainType.Sea || !(priorityRegion.hasPort && !priorityRegion.isEnemy(mind.nationSide)) && !SiegeRules.isInSiegeIfBlockade(priorityRegion, GM.sc)))
                continue;

            StackPath path = getBestStackPath(aiProfile, stacks, priorityRegion);
            bool priorityGoesByLand = false;
            if (path == null)
            {
                // When no stack can reach the objective, the held malus card, if any, is requested
                // against the first enemy stack there.
                if (cardEnemyMalusMP != null)
                {
                    var enemyUnits = priorityRegion.unitsEnemyStackList(mind.nationSide);
                    if (!Util.isNullOrEmpty(enemyUnits))
                    {
                        mind.cardsAI.mindRequestCardToPlay(cardEnemyMalusMP, enemyUnits[0]);
                        cardEnemyMalusMP = null;
                    }
                }
            }
            else
            {
                // The bonus card is spent only when the path is longer than the stack's own move
                // range. The flag tells processStackPath that the extra points were granted.
                if (cardAllyBonusMP != null && path.Count > path.stack.moveRange())
                {
                    mind.cardsAI.mindRequestCardToPlay(cardAllyBonusMP, path.stack);
                    cardAllyBonusMP = null;
                    cardAllyBonusMPValue = 0;
                    priorityGoesByLand = true;
                }
                StackPath cleanPath = mind.operation.processStackPath(path, gamePhaseType, priorityGoesByLand, aiProfile.name);
                // A processed path longer than one region means the stack actually moves. The
                // processed objective may differ from priorityRegion, so that region is also
                // dropped from the ranking to stop a second stack targeting it.
                if (cleanPath.Count > 1)
                {
                    stacks.removeStack(cleanPath.stack);
                    mind.strategy.addAttractorForUnitedFront(aiProfile, cleanPath.objective);
                    if (orderedRegions.ContainsKey(cleanPath.objective))
                        orderedRegions.Remove(cleanPath.objective);
                }
            }
        }

        if (Util.isNotEmpty(stacks))
        {
            Debug.Log("Could not find destination for stacks: " + ListUtil.ToStringForEach(stacks.ToList(), ", "));
        }

        pathFindings.Clear();
    }

    /// <param name="avoidStates">StackPaths that go through a region set as avoid will not be valid</param>
    private void assignAerialDestinations(AI_Profile aiProfile, UnitStackList stacks, GamePhaseType gamePhaseType, List<RegionState> avoidStates)
    {
        pathFindings.Clear();
        if (aiProfile.aiRole.weightLikeMoving == 0)
            return;

        // Only the subset returned by GetStrongestUnits with 0.3 takes part in aerial assignment.
        var priorityStacks = UnitStackList.GetStrongestUnits(stacks, 0.3f);
        var regionsOrdered = mind.strategy.getOrderedRegionsForProfile(aiProfile);

        int attackCount;
        if (gamePhaseType == GamePhaseType.AerialDefenseMovement)
        {
            // Defense keeps only defendable regions and reorders them by score plus a quarter of
            // our stacking there; for example score 10 and stacking 8 give 12. Every remaining
            // region may receive orders.
            DictionaryUtil.RemoveAllOnKeys(regionsOrdered, r => !PhaseAerialDefenseMovement.regionCanBeDefended(r, mind.nationSide));
            regionsOrdered = regionsOrdered.OrderByDescending(e => e.Value.scoreGlobal + 0.25f * e.Key.stackingValueFor(mind.nationSide, e.Key.domain))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            attackCount = regionsOrdered.Count;
        }
        else
        {
            // Attack keeps enemy regions with enemy units, drops regions whose enemy units are all
            // projectiles, and limits strategic bombers to regions with positive income.
            DictionaryUtil.RemoveAllOnKeys(regionsOrdered, r => !(r.isEnemy(mind.nationSide) && r.hasEnemyUnits(mind.nationSide, true, false))
            || r.unitsEnemy(mind.nationSide).All(u => u.IsProjectile)
            || (aiProfile.aiRole.name == "_TypeStrategicBomber" && !(r.income > 0)));

            // The number of target regions is the region count scaled by aerialFocus and rounded
            // up; 7 regions at focus 0.4 give ceil(2.8) = 3.
            attackCount = (int)Mathf.Ceil(regionsOrdered.Count * aiProfile.aerialFocus);
        }
        int regionCount = regionsOrdered.Count;

        Dictionary<Region, List<StackPath>> mappedOrdersToSend = new Dictionary<Region, List<StackPath>>();
        var collection = regionsOrdered.Keys.ToArray();
        for (var index = 0; index < regionCount; index++)
        {
            // The scan stops once attackCount regions have at least one candidate path.
            if (mappedOrdersToSend.Count >= attackCount)
                break;

            var region = collection[index];
            if (regionsIgnored.Contains(region))
                continue;

            // Every priority stack is tried against every region, so one stack can be a candidate
            // in several regions. The usedStack set later keeps it to a single order.
            for (int i = 0; i < priorityStacks.stackCount; i++)
            {
                UnitStack stack = priorityStacks[i];
                if (stack == null)
                    break;

                // A stack qualifies if it can attack the region's domain from the air, or if it
                // fights in the air and the phase is defense or the region holds enemy units that
                // move by air.
                if (!(GM.units.CanAttack(stack, region.domain, DomainType.Air) || stack.combatDomains().Contains(DomainType.Air)
                    && (gamePhaseType == GamePhaseType.AerialDefenseMovement || !Util.isNullOrEmpty(region.unitsEnemyForMoveDomain(mind.nationSide, DomainType.Air)))))
                    continue;

                StackPath path = computePath(stack, region, avoidStates);
                // The path must be valid and must reach the target within this move, not merely
                // head toward it.
                if (path == null || !path.valid() || path.furthestReachableRegion() != region)
                    continue;

                if (GM.currentScenario.sRule_disableStrategicBombing || !stack.canGoBombing() || region.income <= 0)
                {
                    path.setBombing(false);
                }
                else
                {
                    path.setBombing(true);
                }

                if (!mappedOrdersToSend.ContainsKey(region))
                    mappedOrdersToSend[region] = new List<StackPath>();

                mappedOrdersToSend[region].Add(path);
            }
        }

        if (mappedOrdersToSend.Count == 0)
            return;

        var dictRegionUnitCount = new Dictionary<Region, int>();
        float scoreTotal = 0;
        var regions = mappedOrdersToSend.Keys.ToArray();
        foreach (Region region in regions)
        {
            // Candidates are sorted strongest attacker first and, on equal power, cheapest path
            // first.
            mappedOrdersToSend[region] = mappedOrdersToSend[region].OrderByDescending(p => p.stack.powerIndex(BattleRole.Attacker, false, region.domain)).ThenBy(p => p.cost).ToList();
            scoreTotal += regionsOrdered[region].scoreGlobal;
        }
        foreach (KeyValuePair<Region, List<StackPath>> kvp in mappedOrdersToSend)
        {
            // Each region's unit quota is its share of the total score times the priority unit
            // count, rounded up. Scores 6 and 2 with 10 units give ceil(7.5) = 8 and ceil(2.5) =
            // 3, so the quotas can add up to more than the units available.
            float scoreProportion = regionsOrdered[kvp.Key].scoreGlobal / scoreTotal;
            dictRegionUnitCount[kvp.Key] = (int)Mathf.Ceil(scoreProportion * priorityStacks.unitCount);
        }

        HashSet<Unit> usedStack = new HashSet<Unit>();
        foreach (var region in mappedOrdersToSend.Keys.ToArray())
        {
            int stacking = region.stackingValueFor(mind.nationSide, DomainType.Air);
            int maxStacking = GM.currentScenario.RegionAirStackingLimit(region);
            var orders = mappedOrdersToSend[region];
            // Stacks are identified by their first unit; candidates whose stack already received
            // an order in an earlier region are dropped.
            orders.RemoveAll(item => usedStack.Contains(item.stack[0]));
	        // i counts accepted orders against the quota, while j walks the candidates. A
	        // candidate is accepted only if it keeps the region within the scenario's air stacking
	        // limit.
	        for (int i = 0, j = 0; i < dictRegionUnitCount[region] && j < orders.Count; j++)
	        {
		        StackPath path = orders[j];
		        if (stacking + path.stack.stackingValue <= maxStacking)
		        {
                    stacking += path.stack.stackingValue;
                    usedStack.Add(path.stack[0]);
                    path.stack.setBombing(path.bombing);
                    AI.addOrder(path, gamePhaseType, aiProfile.name);
		            i++;
		        }
	        }
        }

        pathFindings.Clear();
    }

    protected void assignFleeDestinations(UnitStackList stacks, GamePhaseType gamePhaseType, string aiProfileName)
    {
        pathFindings.Clear();
        UnitStackList movingStacks = new UnitStackList();
        foreach (UnitStack stack in stacks)
        {
            Unit front = stack.unitInFront;
            Region currentRegion = GM.regions.withStack(new UnitStack(front));
            // The search depth is one more than the stack's move range, and the flee state is
            // reset so each stack searches independently.
            int depth = (int)stack.moveRange() + 1;
            regionsFleeParsed.Clear();
            fleeParsedDepth = -1;
            Region regionObjective = getClosestSuppliedRegion(currentRegion, depth);
            if (regionObjective == null)
                continue;

            // A null avoid list means computePath avoids only the forbidden states.
            StackPath path = computePath(stack, regionObjective, null);
            if (path == null)
                continue;

            StackPath cleanPath = path.pathToReachableObjective();
            // The path is truncated to what is reachable; a stack is skipped if that leaves
            // nothing or leaves it where it stands.
            if (Util.isNullOrEmpty(cleanPath) || cleanPath.objective == currentRegion)
                continue;

            AI.addOrder(cleanPath, gamePhaseType, aiProfileName);
            movingStacks.addStack(stack);
        }

        // Stacks that got orders are collected first and removed after the loop, so stacks is not
        // changed while it is being enumerated.
        foreach (UnitStack movingStack in movingStacks)
        {
            if (stacks.contains(movingStack))
                stacks.removeStack(movingStack);
        }

        pathFindings.Clear();
    }

    /// <summary>
    /// Depth-first search where parsingDepth counts down from the start. A neighbor that is allied
    /// and supplied, or is a supply source, is returned when its remaining depth beats the best hit
    /// so far, which favors regions nearer the start. Regions with enemy units are never entered,
    /// and the visited list is shared across all branches.
    /// </summary>
    protected Region getClosestSuppliedRegion(Region region, int parsingDepth)
    {
        if (parsingDepth <= 0)
            return null;

        Region fleeDest = null;
        regionsFleeParsed.Add(region);

        foreach (Region adjacentRegion in region.connectedRegions)
        {
            if (regionsFleeParsed.Contains(adjacentRegion) || adjacentRegion.hasEnemyUnits(mind.nationSide, false, false))
                continue;

            if ((adjacentRegion.isAllied(mind.nationSide) && GM.regions.supplies(adjacentRegion, mind.nationSide)) || adjacentRegion.isSupplySourceFor(mind.nationSide))
            {
                if (parsingDepth > fleeParsedDepth)
                {
                    fleeParsedDepth = parsingDepth;
                    return adjacentRegion;
                }
            }

            Region visitedRegion = getClosestSuppliedRegion(adjacentRegion, parsingDepth - 1);
            if (visitedRegion != null)
                fleeDest = visitedRegion;
        }

        return fleeDest;
    }

    protected StackPath getBestStackPath(AI_Profile aiProfile, UnitStackList stacks, Region regionObjective)
    {
        //select the unit that will go to the given objective
        int off = 0;
        float bestCost = float.PositiveInfinity;
        StackPath path = null;

        List<RegionState> avoidStates = new List<RegionState>(MovementRules.MovementFailsStateArray);
        List<Region> regionsInvalid = new List<Region>();
        foreach (UnitStack stack in stacks)
        {
            // off grows for every stack enumerated, including skipped ones, and is added to the
            // cost as a penalty on later stacks.
            off++;
            if (stack.count == 0 || !isRegionValidForStack(aiProfile, stack, regionObjective, true))
                continue;

            var states = new List<RegionState>{RegionState.MoveSelectedBattleAndOverstacking};
            // These states are passed as states to avoid. Anti-aircraft regions are avoided 90% of
            // the time, so about one search in ten may route through them.
            if (SystemUtil.randomRange(0f, 1f) < 0.9f)
            {
                states.Add(RegionState.MoveSelectedAntiAircraft);
                states.Add(RegionState.MoveSelectedAntiAircraftAndOverstacking);
            }

            float maxMoveRange = (float)stack.moveRange();
            // The allowed range is the stack's own range, plus the role's extra allowance, plus
            // the held bonus card's value.
            maxMoveRange += aiProfile.aiRole.getMaxMoveRangeAllowed(maxMoveRange);

            maxMoveRange += cardAllyBonusMP != null ? cardAllyBonusMPValue : 0;

            StackPath newPath = computePath(stack, regionObjective, states, maxMoveRange);
            if (newPath == null)
                continue;


            bool valid = true;
            int countNotAcceptableAttStateForRiverCrossing = 0;
            foreach (Region region in newPath.ToRegionList)
            {
                // Regions in a failing move state within the stack's main domain are counted; once
                // that count reaches the allowed range, the path is rejected.
                if(avoidStates.Contains(newPath.StateForRegion(region)) && region.domain == stack.mainMoveDomain)
                {
                    countNotAcceptableAttStateForRiverCrossing++;
                    if (countNotAcceptableAttStateForRiverCrossing >= maxMoveRange)
                    {
                        valid = false;
                        if (!regionsInvalid.Contains(region))
                            regionsInvalid.Add(region);
                    }
                }
                if (!isRegionValidForStack(aiProfile, stack, region, region == regionObjective))
                {
                    valid = false;
                    if (!regionsInvalid.Contains(region))
                        regionsInvalid.Add(region);
                }
            }
            if (!valid)
                continue;

            // The lowest cost wins. A tie replaces the earlier choice, since only a strictly
            // greater cost is skipped.
            float cost = (float)(newPath.rawCost + off + countNotAcceptableAttStateForRiverCrossing);
            if (cost > bestCost)
                continue;

            bestCost = cost;
            path = newPath;
        }

        // If no stack found a usable path, every region that blocked one is added to
        // regionsIgnored.
        if (path == null)
            regionsInvalid.Where(r => !regionsIgnored.Contains(r)).ToList().ForEach(delegate(Region item) { regionsIgnored.Add(item); });

        return path;
    }

    protected bool isRegionValidForStack(AI_Profile aiProfile, UnitStack stack, Region region, bool isObjective)
    {
        UnitStack forbiddenUnits = region.forbiddenUnits(stack);
        if (!Util.isNullOrEmpty(forbiddenUnits))
        {
            // If more than half of the stack is forbidden there, the region is invalid; 3
            // forbidden units out of 5 exceeds 2.5. Otherwise only the allowed units are judged.
            if (forbiddenUnits.count > stack.count * 0.5f)
                return false;
            else
                stack = stack - forbiddenUnits;
        }

        // The balance of power is checked at the objective, and at every region when the stack
        // lacks camouflage.
        if (isObjective || !stack.hasCamouflage())
        {
            if (!isBattleBalanceOfPowerValid(aiProfile, stack, region))
                return false;
        }

        return true;
    }

    /// <param name="aiProfile">pass to to save computing</param>
    public bool isBattleBalanceOfPowerValid(AI_Profile aiProfile, UnitStack stack, Region region)
    {
        // Without a profile, one is taken from the stack's leader or, failing that, its front
        // unit.
        if (aiProfile == null)
        {
            Unit leader = stack.leader();
            if (leader == null)
                leader = stack.unitInFront;
            aiProfile = mind.behaviour.getAIProfileForUnit(leader);
        }

        float s1 = stack.powerIndex(BattleRole.Attacker, GM.currentPhase.type == GamePhaseType.Battle, DomainType.None);
        float s2 = mind.strategy.getRegionBalanceOfPower(region);
        if (s2 == 0)
            return true; //region is suiside
        // The attacker-to-region power ratio must be strictly above the role's minimum; 12 against
        // 8 gives 1.5, which passes a minimum of 1.2.
        return s1 / s2 > aiProfile.aiRole.engageBattleMinPowerRatio;
    }

    /// Calculate the path for stack from its front unit's region to regionObjective, null if no path or unit not found
    protected StackPath computePath(UnitStack stack, Region regionObjective, List<RegionState> avoidStates, float maxMoveRange = float.MaxValue)
    {
        // Cached searches whose moving stack has become empty are dropped first.
        DictionaryUtil.RemoveAllOnValues(pathFindings, v => v.MovingStack.count == 0);
        Region origin = GM.regions.withStack(new UnitStack(stack.unitInFront));
        if (origin == null || regionObjective == null || stack.count == 0)
            return null;

        // When the stack is already at the objective, a single-region path is returned without
        // searching.
        if (regionObjective == origin)
            return new StackPath(origin, regionObjective, stack);

        // A caller's list is extended in place with the forbidden states, and sea stacks also
        // avoid invalid domains.
        if (avoidStates == null)
            avoidStates = new List<RegionState>(MovementRules.MovementForbiddenStateArray);
        else
            avoidStates.AddRange(new List<RegionState>(MovementRules.MovementForbiddenStateArray));

        if (stack.mainMoveDomain == DomainType.Sea)
        {
            avoidStates.Add(RegionState.MoveSelectedInvalidDomain);
        }

        PathFinding pathFinding;
        var key = StackToString(stack);
        // Avoid states and move range are applied only when a search is created. A cached search
        // keeps them when it is reused for a new objective.
        if (pathFindings.ContainsKey(key))
            pathFinding = pathFindings[key];
        else
        {
            pathFinding = new PathFinding(origin, stack, stack.mainMoveDomain)
            {
                keepRegionStates = false
            };
            pathFinding.SetParameters(true, false, avoidStates, null, null, maxMoveRange, true);
            pathFindings[key] = pathFinding;
        }

        pathFinding.Objective = regionObjective;
        return pathFinding.GetCheapestPath();
    }

    private string StackToString(UnitStack stack)
    {
        if (Util.isNullOrEmpty(stack))
            return string.Empty;

        var sb = new StringBuilder();
        // Unit ids are sorted, so the same units in any order produce the same key; the joined ids
        // are then hashed.
        List<Unit> units = stack.ToList().OrderBy(u => u.id).ToList();
        for (var i = 0; i < units.Count; ++i)
            sb.Append(units[i].id);

        return SystemUtil.hash(sb.ToString());
    }
}
