/*
 * Cancels pursuit while the battle still accepts pursuit cards, optionally at a cost in step
 * losses. applyImpl adds a BattleCancelPursuit modifier to the battle and returns feedback that
 * stops further battle card play.
 */
using System.Collections.Generic;

using UnityEngine;

public class CancelPursuitEffect : GameEventEffect
{
	public bool inExchangeOfStepLosses { get; protected set; }
	public int stepLossesCost { get; protected set; }

	public CancelPursuitEffect() 
	{
		inExchangeOfStepLosses = false;

		canBeAppliedInBattle = true;
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		// A negative step-loss cost rejects the effect; a cost of 0 is allowed.
		if (bc == null ||
			!bc.CanPlayPursuitCards ||
			stepLossesCost < 0)
		{
			return false;
		}

		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		if (bc == null)
		{
			return null;
		}

		// Example: with the exchange flag set and a cost of 2, the modifier value is 2; without
		// the flag, the value is 0 whatever the cost.
		int chargeValue = inExchangeOfStepLosses ? stepLossesCost : 0;
		Modificator mod = new Modificator(ModificatorEffectType.BattleCancelPursuit, ModificatorType.Alteration, ModificatorDurationType.NextPhase,
										  getModificatorDesc("CardModificator_CancelPursuit"), chargeValue, GamePhaseType.Battle, this, false);
		bc.AddModifier(mod);

		// StopBattleCardPlay feedback tells the caller to end card play for this battle.
		return new List<GEEFeedback>() { new GEEFeedback(GEEFeedbackType.StopBattleCardPlay, this) };
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
	{
		if (fromSave)
		{
			return true;
		}

		if (paramsDict == null)
		{
			return false;
		}

		// Reads the configuration keys "exchangeLife" and "stepCost".
		inExchangeOfStepLosses = ParserUtil.GetBoolean(paramsDict, "exchangeLife", false);
		stepLossesCost = ParserUtil.GetInt32(paramsDict, "stepCost", 0);

		return true;
	}
}
