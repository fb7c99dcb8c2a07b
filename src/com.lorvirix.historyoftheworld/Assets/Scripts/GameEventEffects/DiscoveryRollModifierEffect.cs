/*
 * Gives a nation side a permanent ReconModifier based on the effect's valueChange. The side is
 * read by guid from scenario data, and the list of modified sides is restored from save data.
 * updateIdModelsImpl resolves both against the scenario's sides by id. applyImpl adds a
 * non-removable modificator to the side and records that side in modifiedModels so a later save
 * can store it.
 */
using System.Collections.Generic;

public class DiscoveryRollModifierEffect : GameEventEffect
{
    public NationSide targetSide { get; protected set; }

    public DiscoveryRollModifierEffect()
    {
        targetSide = null;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (targetSide == null || valueChange == null)
        {
            return false;
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // The modificator value is whatever valueChange.getValue() returns at the moment of
        // application, so it is fixed from then on.
        Modificator mod = new Modificator(   ModificatorEffectType.ReconModifier,
                                            ModificatorType.Alteration,
                                            ModificatorDurationType.Permanent,
                                            "Discovery Roll Modifier for side",
                                            valueChange.getValue(),
                                            GamePhaseType.None,
                                            this);
        mod.removable = false;
        targetSide.AddModifier(mod);
        modifiedModels = new List<NationSide>() { targetSide };
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            if (paramsDict.ContainsKey("modifiedModels"))
            {
                modifiedModels = Util.createModelListFromDict<NationSide>(paramsDict, "modifiedModels");
            }
        }
        else
        {
            targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId"));
        }
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSide != null)
        {
            targetSide = sc.NationSides[targetSide.id];
        }
        if (modifiedModels != null)
        {
            // Sides no longer found by id are dropped, so the rebuilt list can be shorter than the
            // saved one.
            List<NationSide> newList = new List<NationSide>();
            foreach (NationSide nationSide in modifiedModels)
            {
                NationSide mod = sc.NationSides[nationSide.id];
                if (mod != null)
                {
                    newList.Add(mod);
                }
            }
            modifiedModels = newList;
        }
    }
}
