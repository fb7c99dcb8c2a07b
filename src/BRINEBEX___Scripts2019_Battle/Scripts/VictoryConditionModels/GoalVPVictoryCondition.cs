/// <summary>
/// Wins for its side once the player holding that side reaches the side's winning score, checked at
/// the end of each turn. For example, a winning score of 20 is met at 20 or more victory points,
/// and a side with no player never meets it.
/// </summary>
public class GoalVPVictoryCondition : VictoryCondition
{
    public override PlayerOutcomeType outcomeType
    {
        get { return pOutcomeType; }
    }

    public GoalVPVictoryCondition()
    {
        pOutcomeType = PlayerOutcomeType.Wins;
        evaluationTime = VictoryConditionEvaluationTime.EndEachTurnVC;
        description = "VictoryCondition_GoalVPs";
        type = VictoryConditionType.GoalVP;
    }

    public GoalVPVictoryCondition(System.Guid id) : this()
    {
        this.id = id;
    }

    protected override bool evaluateImpl(ScenarioController sc)
    {
        Player player = sc.Players.with(side);
        if (player == null)
            return false;
        if (player.victoryPoints >= side.winningScore)
        {
            return true;
        }

        return false;
    }
}
