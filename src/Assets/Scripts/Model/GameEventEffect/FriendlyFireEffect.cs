/*
 * Applies a friendly-fire malus to one side of the current battle. applyImpl adds a NextPhase
 * modifier to the owner's or opponent's role and returns FriendlyFire feedback naming that role.
 */
using System.Collections.Generic;

using UnityEngine;

public class FriendlyFireEffect : GameEventEffect
{
	/// <summary>
	/// Defaults to the card owner's own side.
	/// </summary>
	public CardPlaySide targetSide { get; protected set; }

	public FriendlyFireEffect()
	{
		targetSide = CardPlaySide.SideSelf;

		canBeAppliedInBattle = true;
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		if (sc == null || 
			bc == null ||
			!bc.CanPlayNonPursuitCards)
		{
			return false;
		}

		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		if (bc == null || sc == null)
		{
			return null;
		}

		Modificator mod = new Modificator(ModificatorEffectType.BattleFriendlyFire, ModificatorType.Malus, ModificatorDurationType.NextPhase,
										  getModificatorDesc("CardModificator_FriendlyFire"), 0, GamePhaseType.Battle, this, false);
		mod.removable = false;

		BattleRole role;
		
		if (targetSide == CardPlaySide.SideSelf)
		{
			role = getCardOwnerRole(sc, bc);
		}
		else
		{
			role = getOpponentRole(sc, bc);
		}
		
		bc.AddModifier(mod, role);

		// The feedback names the affected role so the caller can tell which side suffers friendly
		// fire.
		GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.FriendlyFire, new List<BattleRole>() {role}, this);

		return new List<GEEFeedback>() { feedback };
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
	{
		if (fromSave)
		{
			return true;
		}
		
		// Reads the key "targeSide" as spelled; a missing or unparsed value falls back to
		// SideSelf.
		targetSide = EnumTypes.str2EnumType<CardPlaySide>(ParserUtil.GetString(paramsDict, "targeSide", ""), CardPlaySide.SideSelf); 
		
		return true;
	}
}
