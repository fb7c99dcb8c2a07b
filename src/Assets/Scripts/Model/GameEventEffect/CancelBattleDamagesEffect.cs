/*
 * Cancels a number of battle damages of one kind for the side that owns the card. canBeAppliedImpl
 * requires a positive count, a damage type other than None, and a battle that still accepts
 * non-pursuit cards. applyImpl maps the damage type to a modifier effect and description, then
 * adds a NextPhase modifier to the owner's battle role. Saves carry no state for this effect.
 */
using System.Collections.Generic;

using UnityEngine;

public class CancelBattleDamagesEffect : GameEventEffect
{
	public BattleDamageType damageType { get; protected set; }
	public int numberCancelled { get; protected set; }

	public CancelBattleDamagesEffect() 
	{
		damageType = BattleDamageType.None;
		numberCancelled = 0;

		canBeAppliedInBattle = true;

		possibleTargetTypes = new List<GameEventEffectTargetType>()
		{
			GameEventEffectTargetType.Side
		};
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		if (numberCancelled < 1 ||
			damageType == BattleDamageType.None ||
			bc == null ||
			!bc.CanPlayNonPursuitCards)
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

		// A None role means the card owner takes no part in this battle, so nothing is added.
		BattleRole role = getCardOwnerRole(sc, bc);
		if (role == BattleRole.None)
		{
			return null;
		}
		
		ModificatorEffectType effectType;
		string desc;
		// Each damage kind maps to its own cancel effect; PanicOrStepLoss uses the combined
		// effect. The default branch covers None, which canBeAppliedImpl already rejects.
		switch (damageType)
		{
			case BattleDamageType.Panic:
				effectType = ModificatorEffectType.BattleCancelPanic;
				desc = "CardModificator_CancelPanics";
				break;
			case BattleDamageType.PanicOrStepLoss:
				effectType = ModificatorEffectType.BattleCancelPanicAndLoss;
				desc = "CardModificator_CancelPanicsAndStepLosses";
				break;
			case BattleDamageType.StepLoss:
				effectType = ModificatorEffectType.BattleCancelStepLoss;
				desc = "CardModificator_CancelStepLosses";
				break;
			default:
				effectType = ModificatorEffectType.None;
				desc = "";
				break;
		}

		// The modifier carries numberCancelled as its value; for example, a configured 2 is passed
		// on as 2.
		Modificator mod = new Modificator(effectType, ModificatorType.Alteration, ModificatorDurationType.NextPhase, 
										  getModificatorDesc(desc), numberCancelled, GamePhaseType.Battle, this, true);
		mod.removable = false;

		bc.AddModifier(mod, role);

		return new List<GEEFeedback>();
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
		
		damageType = EnumTypes.str2EnumType<BattleDamageType>(ParserUtil.GetString(paramsDict, "damageType", ""), BattleDamageType.None);
		// The configuration key is spelled "numberCanceled"; a missing key gives 0, which
		// canBeAppliedImpl rejects.
		numberCancelled = ParserUtil.GetInt32(paramsDict, "numberCanceled", 0);
		
		return true;
	}
}
