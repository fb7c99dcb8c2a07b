/*
 * Victory condition of type None whose outcome is the stored base value; it adds no evaluation
 * logic of its own.
 */
using System;

public class DefaultVictoryCondition : VictoryCondition
{
    public DefaultVictoryCondition()
    {
        type = VictoryConditionType.None;
    }

    public DefaultVictoryCondition(System.Guid id) : base(id)
    {
        type = VictoryConditionType.None;
    }

    public override PlayerOutcomeType outcomeType
    {
        get { return pOutcomeType; }
    }
}
