/*
 * Meets its side's condition when the scenario's current tension index compares against a fixed
 * threshold as configured, with both operator and threshold read from data in fromDictionaryImpl.
 * Since the base evaluate records the turn it was first met, the condition stays met even if the
 * index later moves back.
 */
using System.Collections.Generic;

public class TensionIndexVictoryCondition : VictoryCondition
{
    public ValueComparison tiComparison { get; protected set; }
    public int tiThreshold { get; protected set; }

    public override PlayerOutcomeType outcomeType
    {
        get { return pOutcomeType; }
    }

    public TensionIndexVictoryCondition()
    {
        tiComparison = ValueComparison.None;
        tiThreshold = 0;
        type = VictoryConditionType.TensionIndex;
    }

    public TensionIndexVictoryCondition(System.Guid id) : this()
    {
        this.id = id;
    }
    protected override bool fromDictionaryImpl(Dictionary<string, object> parser)
    {
        tiComparison = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "tiComparison", ""), tiComparison);
        tiThreshold = ParserUtil.GetInt32(parser, "tiThreshold", tiThreshold);
        return true;
    }

    protected override bool evaluateImpl(ScenarioController sc)
    {
        if (sc == null)
            return false;

        int currentTensionIndex = sc.Current.tensionIndex;
        // With a threshold of 5 and an index of 5, Equal, GreaterThanOrEqual and LessThanOrEqual
        // are met while GreaterThan and LessThan are not; None or any unlisted operator never is.
        switch (tiComparison)
        {
            case ValueComparison.None:
                return false;
            case ValueComparison.Equal:
                if (currentTensionIndex == tiThreshold)
                    return true;
                break;
            case ValueComparison.GreaterThan:
                if (currentTensionIndex > tiThreshold)
                    return true;
                break;
            case ValueComparison.GreaterThanOrEqual:
                if (currentTensionIndex >= tiThreshold)
                    return true;
                break;
            case ValueComparison.LessThan:
                if (currentTensionIndex < tiThreshold)
                    return true;
                break;
            case ValueComparison.LessThanOrEqual:
                if (currentTensionIndex <= tiThreshold)
                    return true;
                break;
        }
        return false;
    }
}
