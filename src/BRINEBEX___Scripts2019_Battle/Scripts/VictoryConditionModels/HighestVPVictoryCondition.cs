/*
 * Wins for its side at the end of the game when its player is still in play and no other player
 * still in play has more victory points. Ties satisfy it, so with 12 and 12 points both players
 * meet their own condition.
 */
using System;

public class HighestVPVictoryCondition : VictoryCondition
{
    public override PlayerOutcomeType outcomeType
    {
        get { return pOutcomeType; }
    }

    public HighestVPVictoryCondition()
    {
        pOutcomeType = PlayerOutcomeType.Wins;
        evaluationTime = VictoryConditionEvaluationTime.EndGameVC;
        description = "VictoryCondition_HighestVPs";
        type = VictoryConditionType.HighestVP;
    }

    public HighestVPVictoryCondition(System.Guid id) : this()
    {
        this.id = id;
    }

    protected override bool evaluateImpl(ScenarioController sc)
    {
        int playerCount = sc.Players.count;
        Player player = sc.Players.with(side);
        // A missing or defeated player for this side can never hold the lead.
        if (player == null || player.hasLost)
            return false;

        for (int i = 0; i < playerCount; i++)
        {
            Player p = sc.Players[i];
            if (p != player)
            {
                switch (p.hasLost)
                {
                    case true:
                        continue;
                    default:
                        if (p.victoryPoints > player.victoryPoints)
                            return false;
                        continue;
                }
            }
        }

        return true;
    }
}
