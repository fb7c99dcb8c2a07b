/*
 * Adds a one-off amount to a nation side's treasury when the effect does not span several turns.
 * With spansSeveralTurns set, applyImpl does nothing and returns null. canBeAppliedImpl needs a
 * resolved side, a valid duration and a valueChange.
 */
using System.Collections.Generic;

public class SideIncomeChangeEffect : GameEventEffect
{
    public NationSide targetSide { get; protected set; }
    public bool applyToTreasury { get; protected set; }

    /// <summary>
    /// Mirrors spansSeveralTurns.
    /// </summary>
    public bool isRegularIncome
    {
        get
        {
            return spansSeveralTurns;
        }
    }

    public SideIncomeChangeEffect()
    {
        canBeAppliedInBattle = true;
        targetSide = null;
        applyToTreasury = false;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Side };
        instantaneous = true;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (targetSide == null || duration == null || !duration.isValid || valueChange == null)
        {
            return false;
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (!spansSeveralTurns)
        {
            int change = 0;
            // Flat value types use the plain modificator value. Percentage types are computed from
            // the side's treasury, but only when applyToTreasury is set. Otherwise the change
            // stays 0 and nothing is applied.
            if (valueChange.type != GameEventEffectValueChangeType.AddPercentage && valueChange.type != GameEventEffectValueChangeType.RandomAddPercentage)
            {
                change = valueChange.getModificatorValue();
            }
            else if (applyToTreasury)
            {
                change = valueChange.getModificatorValue(targetSide.treasury);
            }
            if (change != 0)
            {
                PhaseIncome ph = sc.Phases.getPhase(GamePhaseType.Income) as PhaseIncome;
                // During the income phase, a change to the current player's own side is also
                // recorded in that phase's pre-phase details.
                if (sc.Phases.current.type == GamePhaseType.Income && targetSide == sc.Players.current.nationSide)
                {
                    ph.AddPrePhaseEventIncomeDetails(evt, change);
                }
                targetSide.treasury += change;
                // The extra argument is 1 only for RandomAdd values and 0 for every other type.
                GEEFeedback fb = new GEEFeedback(GEEFeedbackType.TreasuryChange, new List<NationSide>() { targetSide }, change, valueChange.type == GameEventEffectValueChangeType.RandomAdd ? 1 : 0, this);
                return new List<GEEFeedback>() { fb };
            }
        }
        return null;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            return true;
        }
        targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId"));
        applyToTreasury = ParserUtil.GetBoolean(paramsDict, "applyToTreasury", false);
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
