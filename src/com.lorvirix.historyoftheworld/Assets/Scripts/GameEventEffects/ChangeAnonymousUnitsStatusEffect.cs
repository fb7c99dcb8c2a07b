/*
 * Switches whether a nation side's units are shown anonymously, using an EnableAction read from
 * scenario data. updateIdModelsImpl looks the side up in the scenario by id. applyImpl then sets
 * the flag and asks for the region stacks to be redrawn.
 */
using System.Collections.Generic;

public class ChangeAnonymousUnitsStatusEffect : GameEventEffect
{
    public NationSide targetSide { get; protected set; }
    public EnableAction status { get; protected set; }

    public ChangeAnonymousUnitsStatusEffect()
    {
        targetSide = null;
        status = EnableAction.None;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Applicable only when the action would change something: Disable while the side is
        // anonymous, or Enable while it is not. A status of None, or one that fails to parse,
        // blocks the effect.
        return targetSide != null && status != EnableAction.None && ((targetSide.anonymousUnits && status == EnableAction.Disable || (!targetSide.anonymousUnits && status == EnableAction.Enable)));
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (status == EnableAction.Disable)
        {
            targetSide.anonymousUnits = false;
        }
        else
        {
            targetSide.anonymousUnits = true;
        }
        GEEFeedback fb = new GEEFeedback(GEEFeedbackType.UpdateRegionStacks, this);
        return new List<GEEFeedback>() { fb };
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        // Loading from save data returns false, so the side and status come only from scenario
        // data.
        if (fromSave)
        {
            return false;
        }
        targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId"));
        status = EnumTypes.str2EnumType<EnableAction>(ParserUtil.GetString(paramsDict, "anonymousStatus", ""), EnableAction.None);
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSide != null)
        {
            targetSide = sc.NationSides[targetSide.id];
        }
    }
}
