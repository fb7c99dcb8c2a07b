/*
 * Condition that always evaluates true, covers every nation side in the current scenario, and
 * reports Wins as its outcome.
 */
using System.Collections.Generic;

public class ForcedDrawVictoryCondition : VictoryCondition
{
    public override PlayerOutcomeType outcomeType
    {
        get { return PlayerOutcomeType.Wins; }
    }

    public ForcedDrawVictoryCondition()
    {
        type = VictoryConditionType.ForcedDraw;
    }

    public override List<NationSide> sides
    {
        // Builds the side list from the global scenario controller on each read.
        get { return GM.sc.NationSides.toList; }
    }

    protected override bool evaluateImpl(ScenarioController sc)
    {
        return true;
    }
}
