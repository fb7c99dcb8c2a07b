/*
 * Gives the SetEliteUnit modifier to up to numberExtraRolls non-elite engaged units on one side of
 * a battle. canBeAppliedImpl computes targets from that side's combat units through
 * engagedUnitsSelection. applyImpl then sorts those targets by combat factor and marks the first
 * ones. It records the marked units in modifiedModels so saves can restore them and
 * updateIdModelsImpl can rebind them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ExtraBattleRollsEffect : GameEventEffect
{
	/// <summary>
	/// Restricts the effect to battles of this domain; both All and a parsed None mean any domain.
	/// </summary>
	public DomainType battleDomain { get; protected set; }

	public int numberExtraRolls { get; protected set; }

	public ExtraBattleRollsEffect()
	{
		battleDomain = DomainType.All;

		canBeAppliedInBattle = true;
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		if (bc == null || !bc.CanPlayNonPursuitCards ||
			(battleDomain != DomainType.All && battleDomain != bc.Domain) ||
			numberExtraRolls < 1)
		{
			return false;
		}

		// Without an engaged-unit selection there is no way to pick units, so the effect cannot
		// apply.
		if (engagedUnitsSelection != null)
		{
			BattleRole role; 
			if (engagedUnitsSelection.targetStack == CardPlaySide.SideSelf)
			{
				role = getCardOwnerRole(sc, bc);
			}
			else
			{
				role = getOpponentRole(sc, bc);
			}

			UnitStack stack = bc.CombatUnits(role, true);
			if (stack == null)
			{
				return false;
			}

			// Elite units are excluded before the selection filter. Targets are filled here, so
			// applyImpl must run after this check.
			targets = engagedUnitsSelection.filterUnits(stack.withoutElite().ToList());

			if (ListUtil.isNullOrEmpty(targets))
			{
				return false;
			}
		}
		else
		{
			return false;
		}

		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		if (ListUtil.isNullOrEmpty(targets) || bc == null)
		{
			return null;
		}

		BattleRole role; 
		if (engagedUnitsSelection.targetStack == CardPlaySide.SideSelf)
		{
			role = getCardOwnerRole(sc, bc);
		}
		else
		{
			role = getOpponentRole(sc, bc);
		}

		// A single modifier instance is shared by every unit chosen below.
		Modificator eliteMod = new Modificator(ModificatorEffectType.SetEliteUnit, ModificatorType.Bonus, ModificatorDurationType.NextPhase, 
											   getModificatorDesc("CardModificator_SetEliteUnit"), 0, GamePhaseType.Battle, this, false);
		eliteMod.removable = false;

		modifiedModels = new List<Unit>();
		// Example: 5 candidates with numberExtraRolls set to 2 mark the first 2 units in sortByCF
		// order; 1 candidate with 3 rolls marks only that unit.
		UnitStack selection = new UnitStack(targets as List<Unit>).sortByCF(bc.Domain, role);
		int maxNumber = Math.Min(targets.Count, numberExtraRolls);
		for (int i = 0; i < maxNumber; i++)
		{
			Unit u = selection[i];
			if (u != null)
			{
				u.AddModifier(eliteMod);
				modifiedModels.Add(u);
			}
		}
		
		return new List<GEEFeedback>();
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
	{
		if (fromSave)
		{
			if (paramsDict.ContainsKey("modifiedModels"))
			{
				modifiedModels = Util.createModelListFromDict<Unit>(paramsDict, "modifiedModels");
			}
		}
		else
		{
			numberExtraRolls = ParserUtil.GetInt32(paramsDict, "numExtraRolls",0);
			battleDomain = EnumTypes.str2EnumType<DomainType>(ParserUtil.GetString(paramsDict, "battleDomain", ""), DomainType.All);
			if (battleDomain == DomainType.None)
			{
				battleDomain = DomainType.All;
			}
		}

		return true;
	}

	/// <summary>
	/// Rebinds saved units to the scenario's live units by id and drops ids the scenario no longer
	/// knows.
	/// </summary>
	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		if (modifiedModels != null)
		{
			List<Unit> unitList = new List<Unit>();
			for (int i = 0; i < modifiedModels.Count; i++)
			{
				Unit u = sc.Units[(modifiedModels[i] as Unit).id];
				if (u != null)
				{
					unitList.Add(u);
				}
			}
			modifiedModels = unitList;
		}
	}
}
