/*
 * Changes the attack combat factor of units, per combat domain, when a card effect is played.
 * canBeAppliedImpl checks the configuration and battle timing, then calls getTargets to fill
 * possibleTargets with units or stacks that keep at least one non-Support unit after filtering by
 * combatDomains. initImpl turns those candidates, or an earlier effect's targets, into targets:
 * directly, at random, or through a user selection request that onSelectionsCompleteImpl later
 * reads back. applyImpl either adds per-domain modifiers to each target unit, or, for
 * ThisTurn1stRounds, one first-round modifier on the battle controller and the battle phase.
 * cancelImpl removes this effect's modifiers from the battle phase.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class AttackChangeEffect : GameEventEffect
{
	/// <summary>
	/// Selection requests created by initImpl and read by onSelectionsCompleteImpl; all three are
	/// reset to null at the start of each initImpl, so only the one matching targetType can be set.
	/// </summary>
	private UnitSelectionRequest unitRequest;
	private StackSelectionRequest stackRequest;
	private EngagedUnitSelectionRequest engagedUnitRequest;

	/// <summary>
	/// Battle domain that the current battle must have for UnitsEngagedInBattle targets; All and
	/// None both mean any domain.
	/// </summary>
	public DomainType battleDomain { get; protected set; }
	
	/// <summary>
	/// When set, candidates must lie in restrictionZone; a set flag with a null zone makes
	/// canBeAppliedImpl fail for every target type except PreviousTarget.
	/// </summary>
	public bool restrictedToZone { get; protected set; }
	public MapZone restrictionZone { get; protected set; }

	/// <summary>
	/// Domains whose combat factor is changed; it must hold at least one entry, and None entries
	/// are stripped when parsed.
	/// </summary>
	public List<DomainType> combatDomains { get; protected set; }

	public AttackChangeEffect()
	{
		battleDomain = DomainType.All;

		restrictedToZone = false;
		restrictionZone = null;
		combatDomains = null;

		canBeAppliedInBattle = true;

		possibleTargetTypes = new List<GameEventEffectTargetType>()
		{
			GameEventEffectTargetType.Units,
			GameEventEffectTargetType.Stacks,
			GameEventEffectTargetType.UnitsEngagedInBattle,
			GameEventEffectTargetType.PreviousTarget
		};
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		// Every required setting must be present; a missing duration, value change or target
		// choice, or an empty combatDomains, rejects the effect outright.
		if (duration == null || 
			!duration.isValid || 
			valueChange == null || 
			targetChoice == null ||
			!targetChoice.isValid ||
			combatDomains == null ||
			combatDomains.Count == 0)
		{
			return false;
		}

		// Effects lasting for this battle or its first round need a running battle that still
		// accepts non-pursuit cards.
		if (duration.type == GameEventEffectDurationType.ThisBattle ||
			duration.type == GameEventEffectDurationType.ThisBattle1stRound)
		{
			if (bc == null || !bc.CanPlayNonPursuitCards)
			{
				return false;
			}
		}

		// Previous targets are resolved in initImpl from the earlier effect's list, so no
		// candidate lookup happens here.
		if (targetType == GameEventEffectTargetType.PreviousTarget)
		{
			return true;
		}
		else
		{
			if (restrictedToZone && restrictionZone == null)
			{
				return false;
			}

			// getTargets writes possibleTargets as a side effect; this method only reports whether
			// any candidate is left.
			getTargets(sc, bc);

			return !ListUtil.isNullOrEmpty(possibleTargets);
		}	
	}

	/// <summary>
	/// Rebuilds possibleTargets from scratch for the current targetType. The early returns leave it
	/// null, which means no candidates: no scenario, no battle for engaged units, a battle domain
	/// mismatch, or a battle region outside the zone.
	/// </summary>
	public void getTargets(ScenarioController sc, BattleController bc)
	{
		IList targetList = null;
		possibleTargets = null;

		if (sc == null)
		{
			return;
		}

		switch (targetType)
		{
			case GameEventEffectTargetType.Units:
				if (unitSelection != null)
				{
					// With a zone, candidates come from the zone filter; without one, from the
					// selected units that are on the map.
					if (restrictedToZone && restrictionZone != null)
					{
						targetList = restrictionZone.filterUnits(unitSelection.units(), true);
					}
					else
					{
						targetList = unitSelection.units().withStatus(UnitStatusType.On_Map).ToList();
					}

					if (targetList != null && bc != null)
					{
						// For battle-bound durations, candidates are narrowed to units in the
						// attacker or defender stack. Example: 5 selected units of which 2 are in
						// the battle leave 2 candidates.
						if (duration.type == GameEventEffectDurationType.ThisBattle ||
							duration.type == GameEventEffectDurationType.ThisBattle1stRound)
						{
							UnitStack battleUnits = new UnitStack();
							battleUnits.AddStack(bc.AttackerUnits);
							battleUnits.AddStack(bc.DefenderUnits);

							List<Unit> targets = targetList as List<Unit>;
							targets.RemoveAll(u => !battleUnits.contains(u, false));
							targetList = targets;
						}
					}
				}
				break;
			case GameEventEffectTargetType.UnitsEngagedInBattle:
				if (bc == null)
				{
					return;
				}

				// Example: battleDomain Sea during a Land battle returns here with possibleTargets
				// still null.
				if (battleDomain != DomainType.All && battleDomain != DomainType.None &&
					bc.Domain != battleDomain)
				{
					return;
				}

				if (engagedUnitsSelection != null)
				{
					// For engaged units the zone test applies to the battle's region, not to each
					// unit.
					if (restrictedToZone && restrictionZone != null && !restrictionZone.contains(bc.Region))
					{
						return;
					}

					UnitStack battleUnits = getBattleStack(engagedUnitsSelection.targetStack, sc, bc);
					if (battleUnits != null)
					{
						targetList = engagedUnitsSelection.filterUnits(battleUnits.ToList());
					}
				}
				break;
			case GameEventEffectTargetType.Stacks:
				if (stackSelection != null)
				{
					List<UnitStackList> allStacks = stackSelection.stacks(sc.Regions, null, null);

					if (restrictedToZone && restrictionZone != null)
					{
						targetList = new List<UnitStackList>();
						
						for (int i = 0; i < allStacks.Count; i++)
						{
							// A stack counts as inside the zone when the region holding its first
							// unit is in the zone.
							Region r = sc.Regions.regionWith(allStacks[i].ToUnitStack()[0], true, false);

							if (r != null && restrictionZone.contains(r))
							{
								targetList.Add(allStacks[i]);
							}
						}
					}
					else
					{
						targetList = allStacks;
					}
				}
				break;
			default:
				targetList = null;
				break;
		}

		if (targetList != null)
		{
			// Final filter shared by both branches: Support units are dropped and units are
			// filtered by combatDomains. A stack list is kept whole if at least one of its units
			// survives that filter.
			if (targetType == GameEventEffectTargetType.Units ||
				targetType == GameEventEffectTargetType.UnitsEngagedInBattle)
			{
				UnitStack stack = new UnitStack(targetList as List<Unit>);
				possibleTargets = stack.withoutCategory(UnitCategoryType.Support).withCombatDomain(combatDomains).ToList();
			}
			else
			{
				possibleTargets = new List<UnitStackList>();

				for (int i = 0; i < targetList.Count; i++)
				{
					UnitStackList stackList = targetList[i] as UnitStackList;
					if (stackList != null && stackList.ToUnitStack().withoutCategory(UnitCategoryType.Support).withCombatDomain(combatDomains).count > 0)
					{
						possibleTargets.Add(stackList);
					}
				}
			}
		}
		else
		{
			possibleTargets = null;
		} 
	}

	/// <summary>
	/// Resets the previous requests and then fills targets or selectionRequests. Previous targets
	/// are re-filtered by the item type of the list; an item type that cannot be determined, or an
	/// empty result, returns null.
	/// </summary>
	protected override List<UserSelectionRequest> initImpl(IList previousTargets)
	{
		unitRequest = null;
		stackRequest = null; 
		engagedUnitRequest = null;

		if (targetType == GameEventEffectTargetType.PreviousTarget)
		{
			Type itemType = ListUtil.itemType(previousTargets);
			if (itemType == null)
			{
				return null;
			}
			else if (itemType == typeof(Unit))
			{
				UnitStack stack = new UnitStack(previousTargets as List<Unit>);
				targets = stack.withoutCategory(UnitCategoryType.Support).withCombatDomain(combatDomains).ToList();
			}
			else if (itemType == typeof(UnitStackList))
			{
				List<UnitStackList> stackLists = previousTargets as List<UnitStackList>;
				targets = new List<UnitStackList>();
				for (int i = 0; i < stackLists.Count; i++)
				{
					UnitStackList stackList = stackLists[i];
					if (stackList != null && stackList.ToUnitStack().withoutCategory(UnitCategoryType.Support).withCombatDomain(combatDomains).count > 0)
					{
						targets.Add(stackList);
					}
				}
			}

			if (targets.Count == 0)
			{
				return null;
			}
		}
		else if (targetChoice != null && targetChoice.isValid)
		{
			// When needsChoice says no choice is required for this candidate count, every
			// candidate becomes a target.
			if (targetChoice.needsChoice(possibleTargets.Count))
			{
				// A user choice adds a request for the player to answer; any other choice type
				// picks at random within the choice's limits immediately.
				if (targetChoiceType == ChoiceType.UserChoice)
				{
					switch (targetType)
					{
						case GameEventEffectTargetType.Units:
							unitRequest = new UnitSelectionRequest(this, possibleTargets as List<Unit>, targetChoice.choosingSide, targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetUnits", "CardsGUI_CF"), false);
							selectionRequests.Add(unitRequest);
							break;
						case GameEventEffectTargetType.UnitsEngagedInBattle:
							engagedUnitRequest = new EngagedUnitSelectionRequest(this, possibleTargets as List<Unit>, targetChoice.choosingSide, targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetUnits", "CardsGUI_CF"));
							selectionRequests.Add(engagedUnitRequest);
							break;
						case GameEventEffectTargetType.Stacks:
							stackRequest = new StackSelectionRequest(this, possibleTargets as List<UnitStackList>, targetChoice.choosingSide, targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetStacks", "CardsGUI_CF"), false);
							selectionRequests.Add(stackRequest);
							break;
						default:
							break;
					}
				}
				else
				{
					if (targetType == GameEventEffectTargetType.Units || 
						targetType == GameEventEffectTargetType.UnitsEngagedInBattle)
					{
						targets = targetChoice.selectRandomItems(possibleTargets as List<Unit>);
					}
					else if (targetType == GameEventEffectTargetType.Stacks)
					{
						targets = targetChoice.selectRandomItems(possibleTargets as List<UnitStackList>);
					}
				}
			}
			else
			{
				targets = possibleTargets;
			}
		}

		return selectionRequests;
	}

	/// <summary>
	/// Copies the player's answer into targets. It fails when the request for the current
	/// targetType was never created or holds too few items; PreviousTarget falls through and keeps
	/// the targets set by initImpl.
	/// </summary>
	protected override bool onSelectionsCompleteImpl()
	{
		switch (targetType)
		{
			case GameEventEffectTargetType.Units:
				if (unitRequest == null || !unitRequest.hasEnoughItems)
				{
					return false;
				}

				targets = unitRequest.getSelection();
				break;
			case GameEventEffectTargetType.UnitsEngagedInBattle:
				if (engagedUnitRequest == null || !engagedUnitRequest.hasEnoughItems)
				{
					return false;
				}

				targets = engagedUnitRequest.getSelection();
				break;
			case GameEventEffectTargetType.Stacks:
				if (stackRequest == null || !stackRequest.hasEnoughItems)
				{
					return false;
				}

				targets = stackRequest.getSelection();
				break;
			default:
				break;
		}

		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		if (targets == null ||
			targets.Count == 0)
		{
			return null;
		}

		List<GEEFeedback> feedbacks = new List<GEEFeedback>();
		// For every duration except ThisTurn1stRounds, modifiers are attached to the units
		// themselves.
		if (duration.type != GameEventEffectDurationType.ThisTurn1stRounds)
		{
			// Stored in modifiedModels so the affected units can be written to saves and rebound
			// by updateIdModelsImpl.
			modifiedModels = getModelsToModify();
			if (modifiedModels == null)
			{
				return null;
			}

			// Chosen stacks are expanded to their units and filtered again, so Support units and
			// units outside combatDomains inside a chosen stack are not changed.
			if (targetType == GameEventEffectTargetType.Stacks)
			{
				UnitStack stack = new UnitStack(modifiedModels as List<Unit>);
				modifiedModels = stack.withoutCategory(UnitCategoryType.Support).withCombatDomain(combatDomains).ToList();
			}

			for (int i = 0; i < modifiedModels.Count; i++)
			{
				Unit u = modifiedModels[i] as Unit;
				if (u != null)
				{
					applyToUnit(u, false);
				}
			}
		}
		else
		{
			// The sign of the raw change picks the modifier kind. Example: -2 gives Malus, 3 gives
			// Bonus, and 0 gives Alteration.
			ModificatorType modType;
			if (valueChange.getValue() > 0)
			{
				modType = ModificatorType.Bonus;
			}
			else if (valueChange.getValue() < 0)
			{
				modType = ModificatorType.Malus;
			}
			else
			{
				modType = ModificatorType.Alteration;
			}
			
			// Unit targets are used directly; stack targets are expanded through getModelsToModify
			// and filtered the same way.
			List<Unit> targetUnits = targets as List<Unit>;
			if (targetUnits == null)
			{
				IList models = getModelsToModify();
				if (models == null)
				{
					return null;
				}
				targetUnits = new UnitStack(models as List<Unit>).withoutCategory(UnitCategoryType.Support).withCombatDomain(combatDomains).ToList();
			}

			// One modifier covers all target units, which it identifies by their GUID list. It is
			// registered on the battle controller when a battle is running, and on the battle
			// phase if one exists.
			Modificator firstRoundMod = new Modificator(ModificatorEffectType.BattleMainRoundAttackChange, 
														modType,
														ModificatorDurationType.Permanent,
														getModificatorDesc("CardModificator_BattleFirstRoundAttackChange"), Util.coreModelsToGuidList<Unit>(targetUnits), GamePhaseType.None, this, false);

			firstRoundMod.removable = false;
			
			if (bc != null)
			{
				bc.AddModifier(firstRoundMod);
			}

			PhaseBattle phase = sc.Phases.getPhase(GamePhaseType.Battle) as PhaseBattle;
			if (phase != null)
			{
				phase.AddModifier(firstRoundMod);
			}
		}

		return feedbacks;
	}

	/// <summary>
	/// For each configured domain the unit actually has, it derives a change from the unit's
	/// attacker combat factor and adds a permanent Battle-phase modifier. The firstRound flag
	/// chooses between the first-round and the regular effect types.
	/// </summary>
	public void applyToUnit(Unit u, bool firstRound)
	{
		if (u == null)
		{
			return;
		}

		for (int i = 0; i < combatDomains.Count; i++)
		{
			DomainType domain = combatDomains[i];
			if (u.HasCombatDomain(domain))
			{
				ModificatorEffectType effectType = ModificatorEffectType.None;
				ModificatorType modType;
				string desc = "";
				// All and None are not real domains, so they add no modifier.
				if (domain != DomainType.None && domain != DomainType.All)
				{
					int originalAttackValue = u.CombatFactor(domain, BattleRole.Attacker);
					// Example: with an original factor of 4 and a value change that yields -1, a
					// Malus of -1 is added; a result of 0 skips this domain.
					int attackValue = valueChange.getModificatorValue(originalAttackValue);

					if (attackValue > 0)
					{
						modType = ModificatorType.Bonus;
					}
					else if (attackValue < 0)
					{
						modType = ModificatorType.Malus;
					}
					else
					{
						continue;
					}
					
					switch (domain)
					{
						case DomainType.Air:
							desc = "CardModificator_AirCF";
							effectType = firstRound ? ModificatorEffectType.BattleFirstRoundAttackChangeAir : ModificatorEffectType.BattleAttackChangeAir; 
							break;
						case DomainType.Land:
							desc = "CardModificator_LandCF";
							effectType = firstRound ? ModificatorEffectType.BattleFirstRoundAttackChangeLand : ModificatorEffectType.BattleAttackChangeLand;
							break;
						case DomainType.Sea:
							desc = "CardModificator_SeaCF";
							effectType = firstRound ? ModificatorEffectType.BattleFirstRoundAttackChangeSea : ModificatorEffectType.BattleAttackChangeSea;
							break;
						case DomainType.Space:
							desc = "CardModificator_SpaceCF";
							effectType = firstRound ? ModificatorEffectType.BattleFirstRoundAttackChangeSpace : ModificatorEffectType.BattleAttackChangeSpace;
							break;
					}

					// Domains other than Air, Land, Sea and Space leave effectType at None, so no
					// modifier is created for them.
					if (effectType != ModificatorEffectType.None)
					{
						Modificator battleMod = new Modificator(effectType,
																modType,
																ModificatorDurationType.Permanent,
																getModificatorDesc(desc), attackValue, GamePhaseType.Battle, this, false);
						battleMod.removable = false;
						u.AddModifier(battleMod);
					}
				}
			}
		}
	}

	/// <summary>
	/// Card configuration is parsed only when not loading a save. A save restores only
	/// modifiedModels, which updateIdModelsImpl then rebinds to live units.
	/// </summary>
	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
	{
		if (!fromSave)
		{
			restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restrZone", false);
			// The zone is built only when the flag is set and a "zone" entry exists; otherwise
			// restrictionZone stays null.
			if (restrictedToZone && paramsDict.ContainsKey("zone"))
			{
				restrictionZone = new MapZone();
				restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "zone", null));
			}

			if (targetType == GameEventEffectTargetType.UnitsEngagedInBattle)
			{
				battleDomain = EnumTypes.str2EnumType<DomainType>(ParserUtil.GetString(paramsDict, "battleDomain", ""), DomainType.All);
				// None is normalised to All so that both mean any battle domain.
				if (battleDomain == DomainType.None)
				{
					battleDomain = DomainType.All;
				}
			}

			combatDomains = ParserUtil.CreateEnumList<DomainType>(paramsDict, "attackDomains", DomainType.None);
			if (combatDomains != null)
			{
				// A list holding only None ends up empty, which makes canBeAppliedImpl fail.
				combatDomains.RemoveAll(e => e == DomainType.None);
			}
		}
		else
		{
			if (paramsDict.ContainsKey("modifiedModels"))
			{
				modifiedModels = Util.createModelListFromDict<Unit>(paramsDict, "modifiedModels", null);
			}
		}

		return true;
	}

	/// <summary>
	/// Replaces each unit in modifiedModels with the scenario unit that has the same id, dropping
	/// ids the scenario no longer knows.
	/// </summary>
	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		if (restrictionZone != null)
		{
			restrictionZone.updateIdModels(sc);
		}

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

	/// <summary>
	/// Only the battle phase's modifiers from this effect are removed here; unit modifiers added by
	/// applyToUnit are not touched by this method.
	/// </summary>
	protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
	{
		if (sc == null)
		{
			return null;
		}

		PhaseBattle phaseBat = sc.Phases.getPhase(GamePhaseType.Battle) as PhaseBattle;
		if (phaseBat != null)
		{
			phaseBat.RemoveModifiers(this, true);
		}

		return new List<GEEFeedback>();
	}
}
