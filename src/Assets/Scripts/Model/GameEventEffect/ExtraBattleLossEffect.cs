/*
 * Adds extra step losses to one side of the current battle. applyImpl picks the rule-based-only
 * variant when onlyIfNormalLosses is set and adds a Malus modifier carrying numberSteps to either
 * the card owner's role or the opponent's role.
 */
using System.Collections.Generic;

using UnityEngine;

public class ExtraBattleLossEffect : GameEventEffect
{
	public bool onlyIfNormalLosses { get; protected set; }

	/// <summary>
	/// SideSelf targets the card owner; any other value targets the opponent.
	/// </summary>
	public CardPlaySide targetSide;
	public int numberSteps;

	public ExtraBattleLossEffect()
	{
		onlyIfNormalLosses = false;

		canBeAppliedInBattle = true;

		targetSide = CardPlaySide.SideOpponent;
		numberSteps = 0;
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		// Only a step count of zero is rejected here; negative values pass this check.
		if (sc == null ||
			bc == null ||
			numberSteps == 0 ||
			!bc.CanPlayNonPursuitCards)
		{
			return false;
		}

		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		if (sc == null || bc == null)
		{
			return null;
		}
		
		// Example: with ifNormalLosses true, BattleExtraStepLossesOnlyRuleBased is used; with it
		// false, BattleExtraStepLosses is used.
		ModificatorEffectType type = onlyIfNormalLosses ? ModificatorEffectType.BattleExtraStepLossesOnlyRuleBased :
														  ModificatorEffectType.BattleExtraStepLosses;
		Modificator mod = new Modificator(type, ModificatorType.Malus, ModificatorDurationType.NextPhase, 
										  getModificatorDesc("CardModificator_BattleExtraStepLosses"), numberSteps,
										  GamePhaseType.Battle, this, false);
		mod.removable = false;

		BattleRole role = targetSide == CardPlaySide.SideSelf ? getCardOwnerRole(sc, bc) : 
															  	getOpponentRole(sc, bc);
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

		onlyIfNormalLosses = ParserUtil.GetBoolean(paramsDict, "ifNormalLosses", false);
		targetSide = EnumTypes.str2EnumType<CardPlaySide>(ParserUtil.GetString(paramsDict, "targetSide", ""),
														  CardPlaySide.SideOpponent);
		numberSteps = ParserUtil.GetInt32(paramsDict, "numSteps", 0);
		
		return true;
	}
}
