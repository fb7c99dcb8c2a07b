using System;
using System.Collections.Generic;

/// <summary>
/// Game event effect that forbids a side from attacking another side.
/// </summary>
public class ForbidMovesDiplomacy : GameEventEffect
{
    /// <summary>
    /// Side that receives the restriction.
    /// </summary>
    public NationSide affectedSide;
    /// <summary>
    /// The side named by id in the modifier's id list.
    /// </summary>
    public NationSide forbiddenSide;
    public ForbiddenMovesDiplomacy forbidType;

    /// <summary>
    /// Constructs a new instance of the class.
    /// </summary>
    public ForbidMovesDiplomacy()
    {
        affectedSide = null;
        forbiddenSide = null;
        forbidType = ForbiddenMovesDiplomacy.None;
    }

    /// <summary>
    /// Gets whether the effect can be applied in the given controller.
    /// </summary>
    /// <param name="sc">The scenario controller.</param>
    /// <param name="bc">The battle controller.</param>
    /// <param name="prevTargetType">The target type for the previous effect in a card.</param>
    /// <returns>True if the effect can be applied, false otherwise.</returns>
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc,
        GameEventEffectTargetType prevTargetType)
    {
        // forbidType is not checked, so None still passes.
        return affectedSide != null && forbiddenSide != null &&
                duration != null && duration.isValid;
    }

    /// <summary>
    /// Adds the restriction modifier to the affected side.
    /// </summary>
    /// <param name="sc">The ScenarioController instance.</param>
    /// <param name="bc">The battle controller.</param>
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // The modifier carries the forbidden side's id and the forbid type's name. Its description
        // is built directly from display names rather than through getModificatorDesc.
        var mod = new Modificator(
            ModificatorEffectType.FordbidMovesDiplomacy,
            ModificatorType.Alteration,
            ModificatorDurationType.Permanent,
            $"{affectedSide.DisplayName} cannot attack {forbiddenSide.DisplayName}",
            0,
            new List<Guid>() { forbiddenSide.id },
            new List<string>() { forbidType.ToString() },
            GamePhaseType.None,
            this);
        mod.removable = false;
        affectedSide.AddModifier(mod);
        // Only the affected side is recorded as modified.
        modifiedModels = new List<NationSide>() { affectedSide };

        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, System.Object> paramsDict, bool fromSave)
    {
        // Save data restores nothing. Sides and type come only from scenario data.
        if (fromSave) { return true; }

        affectedSide = new NationSide(ParserUtil.GetGuid(paramsDict, "side"));
        forbiddenSide = new NationSide(ParserUtil.GetGuid(paramsDict, "target"));
        // A missing or unknown type keeps the current value, which is None from the constructor.
        forbidType = EnumTypes.str2EnumType(ParserUtil.GetString(paramsDict, "type", ""), forbidType);

        return true;
    }

    /// <summary>
    /// Updates serializable models with dependencies that could not be resolved during serialization.
    /// </summary>
    /// <param name="sc">ScenarioController instance.</param>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (affectedSide != null)
        {
            // Placeholder sides built from ids are replaced with the scenario's live sides.
            affectedSide = sc.NationSides[affectedSide.id];
        }
        if (forbiddenSide != null)
        {
            forbiddenSide = sc.NationSides[forbiddenSide.id];
        }
    }
}
