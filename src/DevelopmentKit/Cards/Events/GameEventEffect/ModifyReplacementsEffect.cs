using System.Collections.Generic;

/// <summary>
/// Game event effect that adds replacements to a nation side.
/// </summary>
public class ModifyReplacementsEffect : GameEventEffect
{
    /// <summary>
    /// Nation side affected.
    /// </summary>
    public NationSide targetSide { get; protected set; }
    /// <summary>
    /// Number of replacements.
    /// </summary>
    public int replacements { get; protected set; }

    /// <summary>
    /// Constructs a new instance of the class.
    /// </summary>
    public ModifyReplacementsEffect()
    {
        targetSide = null;
        replacements = 0;
        // The duration is preset to permanent here, and canBeAppliedImpl does not check it.
        duration = new GameEventEffectDuration(GameEventEffectDurationType.Permanent);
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
        // Only a target side is required. A zero replacement count still passes.
        return targetSide != null;
    }

    /// <summary>
    /// Adds the replacements to the target side.
    /// </summary>
    /// <param name="sc">The ScenarioController instance.</param>
    /// <param name="bc">The battle controller.</param>
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // A null controller yields null rather than an empty feedback list.
        if (sc == null) { return null; }

        // The count is passed as read, and zero or negative values are not filtered.
        targetSide?.addReplacements(replacements);
        return new List<GEEFeedback>();
    }

    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        // Cancel removes the modifiers on the replacement phase that originate from this effect,
        // and returns null instead of feedback.
        var regAch = sc.Phases.getPhase(GamePhaseType.Replacement) as PhaseReplacement;
        if (regAch != null)
        {
            regAch.RemoveModifiers(this, true);
        }

        return null;
    }

    /// <summary>
    /// Implementation for checking if effect stays active and needs to remain in current list.
    /// </summary>
    /// <param name="sc">ScenarioController instance.</param>
    /// <returns>True if effect stays active, false otherwise.</returns>
    protected override bool staysActiveImpl(ScenarioController sc)
    {
        if (sc == null) { return false; }
        var regAch = sc.Phases.getPhase(GamePhaseType.Replacement) as PhaseReplacement;
        // The effect stays active only while the replacement phase still holds at least one
        // modifier originating from it. Without that phase it is dropped.
        return regAch != null && regAch.GetModifiers().with(m => m.originObject == this).count > 0;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, System.Object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            // Save data restores nothing. Side and count come only from scenario data.
            return true;
        }
        targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "side"));
        replacements = ParserUtil.GetInt32(paramsDict, "replacements");
        return true;
    }

    /// <summary>
    /// Updates reference serializable models.
    /// </summary>
    /// <param name="sc">ScenarioController instance.</param>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSide != null)
        {
            // The placeholder side built from the id is replaced with the scenario's live side.
            targetSide = sc.NationSides[targetSide.id];
        }
    }
}
