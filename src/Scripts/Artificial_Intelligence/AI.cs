/*
 * A static facade that forwards order queuing, clearing, listing and scheduled-stacking lookups to
 * the OrderAI singleton. It also reads AI settings for one game phase from the parsed AI profile
 * file.
 */
using System.Collections.Generic;

public static class AI
{
    public static Dictionary<string, object> getProperties(GamePhaseType phase, ScenarioController sController)
    {
        var fullPathToFile = SystemUtil.combinePath(PathGameData.PathToGameAIDir, string.Format("{0}{1}", "aiProfil", PathGameData.AIProfilFileExt), "", "");
        // The parsed file is indexed by the phase's enum name. The `as` cast yields null when that
        // entry is not a string-keyed dictionary.
        return ParserUtil.Load(fullPathToFile)[phase.ToString()] as Dictionary<string, object>;
    }

    public static void addOrder(StackPath order, GamePhaseType gamePhase, string aiProfileName)
    {
        // The profile name is stamped on the path before it is queued, so every queued order
        // carries the profile that produced it.
        order.aiProfileName = aiProfileName;
        OrderAI.Instance.addOrder(order, gamePhase);
    }

    /// <summary>
    /// Each domain maps to its movement phase (Land to LandMovement, Air to AerialMovement, Sea to
    /// NavalMovement). Any other domain reports no change, 0.
    /// </summary>
    public static int getScheduledStackingChange(DomainType domain, Region region)
    {
        switch (domain)
        {
            case DomainType.Land:
                return OrderAI.Instance.getScheduledStackingChange(GamePhaseType.LandMovement, region);
            case DomainType.Air:
                return OrderAI.Instance.getScheduledStackingChange(GamePhaseType.AerialMovement, region);
            case DomainType.Sea:
                return OrderAI.Instance.getScheduledStackingChange(GamePhaseType.NavalMovement, region);
            default:
                return 0;
        }
    }

    public static void clearOrders(GamePhaseType gamePhase)
    {
        OrderAI.Instance.clearOrders(gamePhase);
    }

    public static void clearOrders()
    {
        OrderAI.Instance.clearOrders();
    }

    public static List<StackPath> orders(GamePhaseType gamePhase)
    {
        return OrderAI.Instance.orders(gamePhase);
    }
}
