using System.Collections.Generic;

/// <summary>
/// The movement orders planned by the computer players (AI_Tactic/AI_Operation), kept per movement phase until the phase executes them,
/// and the stacking changes they schedule in each region while the orders are planned
/// </summary>
public class OrderAI : MonoSingleton<OrderAI>
{
    private readonly object pLock = new object();
    private Dictionary<GamePhaseType, List<StackPath>> pOrders;
    /// phase / region / stacking value arriving (+) or leaving (-) with the planned orders
    private Dictionary<GamePhaseType, Dictionary<Region, int>> pScheduledStacking;

    public bool initialized { get; private set; }

    #region init
    public void init()
    {
        lock (pLock)
        {
            pOrders = new Dictionary<GamePhaseType, List<StackPath>>();
            pScheduledStacking = new Dictionary<GamePhaseType, Dictionary<Region, int>>();
            initialized = true;
        }
    }
    #endregion

    #region orders
    /// <summary>Adds a planned move for the phase and schedules the stacking change it brings to its start and objective</summary>
    public void addOrder(StackPath order, GamePhaseType gamePhase)
    {
        if (order == null || order.Count < 2)
            return;
        if (!initialized)
            init();

        lock (pLock)
        {
            if (!pOrders.TryGetValue(gamePhase, out List<StackPath> list))
                pOrders[gamePhase] = list = new List<StackPath>();
            list.Add(order);

            int stacking = Util.isNullOrEmpty(order.stack) ? 0 : order.stack.stackingValue;
            if (stacking != 0)
            {
                if (!pScheduledStacking.TryGetValue(gamePhase, out Dictionary<Region, int> regions))
                    pScheduledStacking[gamePhase] = regions = new Dictionary<Region, int>();
                addStacking(regions, order.start, -stacking);
                addStacking(regions, order.objective, stacking);
            }
        }
    }

    private static void addStacking(Dictionary<Region, int> regions, Region region, int value)
    {
        if (region == null)
            return;
        regions.TryGetValue(region, out int current);
        regions[region] = current + value;
    }

    /// <summary>A copy of the orders planned for the phase, in execution order</summary>
    public List<StackPath> orders(GamePhaseType gamePhase)
    {
        lock (pLock)
        {
            if (pOrders == null || !pOrders.TryGetValue(gamePhase, out List<StackPath> list))
                return new List<StackPath>();
            return new List<StackPath>(list);
        }
    }

    public void clearOrders(GamePhaseType gamePhase)
    {
        lock (pLock)
        {
            pOrders?.Remove(gamePhase);
            pScheduledStacking?.Remove(gamePhase);
        }
    }

    public void clearOrders()
    {
        lock (pLock)
        {
            pOrders?.Clear();
            pScheduledStacking?.Clear();
        }
    }

    /// <summary>
    /// Orders the moves of the phase for execution: moves that leave a region go before the moves that enter it,
    /// plain moves before attacks, shorter moves first
    /// </summary>
    public void sortOrders(GamePhaseType gamePhase)
    {
        lock (pLock)
        {
            if (pOrders == null || !pOrders.TryGetValue(gamePhase, out List<StackPath> list) || list.Count < 2)
                return;

            HashSet<Region> starts = new HashSet<Region>();
            foreach (StackPath order in list)
                if (order.start != null) starts.Add(order.start);

            List<StackPath> sorted = new List<StackPath>(list);
            sorted.Sort((a, b) =>
            {
                int c = isAttack(a).CompareTo(isAttack(b));
                if (c == 0) c = starts.Contains(a.objective).CompareTo(starts.Contains(b.objective));
                if (c == 0) c = a.Count.CompareTo(b.Count);
                if (c == 0) c = list.IndexOf(a).CompareTo(list.IndexOf(b));
                return c;
            });
            pOrders[gamePhase] = sorted;
        }
    }

    private static bool isAttack(StackPath order)
    {
        if (order.objective == null || Util.isNullOrEmpty(order.stack))
            return false;
        NationSide side = GM.nationSides[order.stack];
        return side != null && order.objective.hasEnemyUnits(side);
    }
    #endregion

    #region scheduled stacking
    /// <summary>Stacking value the planned orders of the phase bring to (positive) or take from (negative) the region</summary>
    public int getScheduledStackingChange(GamePhaseType gamePhase, Region region)
    {
        lock (pLock)
        {
            if (region == null || pScheduledStacking == null || !pScheduledStacking.TryGetValue(gamePhase, out Dictionary<Region, int> regions))
                return 0;
            return regions.TryGetValue(region, out int value) ? value : 0;
        }
    }

    /// <summary>Forgets the stacking scheduled while planning (the orders themselves are kept)</summary>
    public void clearScheduledUnits()
    {
        lock (pLock)
        {
            pScheduledStacking?.Clear();
        }
    }
    #endregion
}
