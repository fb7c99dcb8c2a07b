/*
 * Instantly sets the scenario's tension index to the result of valueChange applied to the current
 * value, and reports the actual change. It can be applied during a battle too, but only when the
 * scenario uses a tension index.
 */
using System.Collections.Generic;

/// <summary>
/// Game event effect that changes the tension index of the scenario.
/// </summary>
public class TensionIndexChangeEffect : GameEventEffect
{
    public TensionIndexChangeEffect()
    {
        canBeAppliedInBattle = true;
        instantaneous = true;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.None };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        return valueChange != null && sc.Current != null && sc.Current.usesTensionIndex;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        int before = sc.Current.tensionIndex;
        sc.Current.tensionIndex = valueChange.getResultingValue(before);
        // An unchanged index gives null feedback. Otherwise the feedback carries the difference,
        // so going from 3 to 5 reports 2.
        if (sc.Current.tensionIndex == before)
            return null;
        return new List<GEEFeedback>() { new GEEFeedback(GEEFeedbackType.TensionIndexChange, sc.Current.tensionIndex - before, this) };
    }
}
