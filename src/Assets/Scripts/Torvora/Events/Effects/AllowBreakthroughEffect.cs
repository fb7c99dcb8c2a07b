using System.Collections.Generic;

/// <summary>
/// Class that represents the Allow Pursuit via Breakthrough effect.
/// </summary>
public class AllowBreakthroughEffect : GameEventEffect
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AllowBreakthroughEffect"/> class.
    /// </summary>
    public AllowBreakthroughEffect()
    {
        canBeAppliedInBattle = true;
    }

    /// <summary>
    /// Test if can be applied implementation.
    /// </summary>
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc,
        GameEventEffectTargetType prevTargetType)
    {
        // An invalid duration, such as a turn count below 1, blocks the effect.
        if (duration == null || !duration.isValid)
            return false;

        // Only ThisBattle durations need an active battle that still accepts non-pursuit cards;
        // other durations may be played outside battle.
        if (duration.type == GameEventEffectDurationType.ThisBattle)
            if (bc == null || !bc.CanPlayNonPursuitCards)
                return false;

        return true;
    }

    /// <summary>
    /// Apply the effect implementation.
    /// </summary>
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        modifiedModels = new List<NationSide>() { evt.Side };

        var mod = new Modificator(ModificatorEffectType.AllowBreakthrough, ModificatorType.Bonus,
            ModificatorDurationType.Permanent, getModificatorDesc("CardModificator_AllowBreakthrough"), 0,
            GamePhaseType.None, this, false);

        evt.Side.AddModifier(mod);

        return new List<GEEFeedback>();
    }

    /// <summary>
    /// Fill the effect from a Dictionary implementation.
    /// </summary>
    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        // Only saved state is read here; the effect has no definition parameters of its own.
        if (fromSave && paramsDict.ContainsKey("modifiedModels"))
        {
            modifiedModels = Util.createModelListFromDict<NationSide>(paramsDict, "modifiedModels", null);
        }

        return true;
    }

    /// <summary>
    /// Updates the id models implementation.
    /// </summary>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (modifiedModels != null)
        {
            var mds = new List<NationSide>();

            for (int i = 0; i < modifiedModels.Count; i++)
            {
                // Sides restored from a save hold only ids and are replaced by scenario instances.
                // Lookups that yield null are dropped from the list.
                var c = sc.NationSides[(modifiedModels[i] as NationSide).id];

                if (c != null)
                    mds.Add(c);
            }

            modifiedModels = mds;
        }
    }
}
