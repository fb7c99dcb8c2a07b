using System;
using System.Collections.Generic;

/// <summary>
/// Class that represents the Air Supremacy effect.
/// </summary>
public class AirSupremacyEffect : GameEventEffect
{
    /// <summary>
    /// Gets the target player.
    /// </summary>
    public NationSide targetSide { get; protected set; }

    /// <summary>
    /// Gets the enable or disable action.
    /// </summary>
    public EnableAction action { get; protected set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AirSupremacyEffect"/> class.
    /// </summary>
    public AirSupremacyEffect()
    {
        // Left unset until the definition is parsed; canBeAppliedImpl rejects the effect while it
        // is null.
        targetSide = null;
        action = EnableAction.None;
    }

    /// <summary>
    /// Test if can be applied implementation.
    /// </summary>
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc,
        GameEventEffectTargetType prevTargetType)
    {
        // Both a target side and a real Enable/Disable action must come from the definition, so a
        // default-constructed instance is never applicable.
        return targetSide != null && action != EnableAction.None;
    }

    /// <summary>
    /// Apply the effect implementation.
    /// </summary>
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // Disable is expressed as a false value on a new modifier. The modifier is marked
        // non-removable.
        var mod = new Modificator(ModificatorEffectType.AirSupremacy, ModificatorType.Alteration,
            ModificatorDurationType.Permanent, "Air Supremacy", action == EnableAction.Enable, GamePhaseType.None,
            this, false)
        {
            removable = false
        };

        modifiedModels = new List<NationSide>() { targetSide };

        targetSide.AddModifier(mod);

        return new List<GEEFeedback>();
    }

    /// <summary>
    /// Fill the effect from a Dictionary implementation.
    /// </summary>
    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        // A save restores only the list of applied models. targetSide and action are read only in
        // the definition pass.
        if (fromSave)
        {
            if (paramsDict.ContainsKey("modifiedModels"))
            {
                modifiedModels = Util.createModelListFromDict<NationSide>(paramsDict, "modifiedModels", null);
            }
        }
        else
        {
            // This side holds only the id; updateIdModelsImpl swaps it for the scenario's own
            // instance.
            targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId", default(Guid)));
            action = ParserUtil.GetEnum<EnableAction>(paramsDict, "action", action);
        }

        return true;
    }

    /// <summary>
    /// Updates the id models implementation.
    /// </summary>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSide != null)
            targetSide = sc.NationSides[targetSide.id];
    }
}
