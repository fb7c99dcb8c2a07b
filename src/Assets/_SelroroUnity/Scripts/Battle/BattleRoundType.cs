/*
 * Defines a kind of battle round, read from parsed scenario data, and turns it into concrete
 * BattleRound instances for a given BattleController. fromDictionary fills the filters and unit
 * stacks from guids, building units, sides and terrains from an id alone. updateIdModels then
 * swaps the side and terrain entries for the scenario's models by id and drops entries that come
 * back null, so it belongs between parsing and use. getNextInstance counts executions against
 * maxConsecutiveExecutions and works out which roles shoot, which units fire and which can be hit,
 * flagging the round non-executable when the battle's domain or terrain is filtered out.
 * resetExecutions starts the count over.
 */
using System;
using System.Collections.Generic;
using Sirenix.Serialization;
using UnityEngine;

public class BattleRoundType : CoreModel
{
	public string description { get; protected set; }
	public string actionLabel { get; protected set; }
	public List<NationSide> shootingSidesFilter { get; protected set; }
	public BattleRole shootingRoles { get; protected set; }
	public List<Terrain> terrainsFilter { get; protected set; }
	/// <summary>
	/// When not null, any round built for a battle whose domain is not listed is returned with
	/// executable false.
	/// </summary>
	public List<DomainType> domainsFilter; // Conditions
	/// <summary>
	/// When non-empty, shooters keep only units with a combat domain in this list, and targets only
	/// units with a move domain in it.
	/// </summary>
	public List<DomainType> shootDomainsFilter; // Conditions
	/// <summary>
	/// Instances handed out since the last resetExecutions; getNextInstance stops at
	/// maxConsecutiveExecutions unless told to ignore it.
	/// </summary>
	protected int consecutiveExecutions;
	public int maxConsecutiveExecutions { get; protected set; }
	/// <summary>
	/// Null means every combat-category unit on the battlefield may shoot; otherwise the role's
	/// units are intersected with this stack.
	/// </summary>
	public UnitStack allowedShooters { get; protected set; }
	/// <summary>
	/// Null means every combat unit that can be hit is a target; otherwise the candidates are
	/// intersected with this stack.
	/// </summary>
	public UnitStack possibleTargets { get; protected set; }
	public BattleRole allowedRetreat { get; protected set; }
	public BattleRole allowedCardPlay { get; protected set; }

	//BattleSpecific
	public List<ModificatorEffectType> appliedModifiers { get; protected set; }//modifiers sur les unités
	public bool affectBattleMorale { get; protected set; }
	public bool cardsOnly { get; protected set; }

	public List<DomainType> mainRoundForDomains { get; protected set; }
	public int battleFatigueAttacker { get; protected set; }
	public int battleFatigueDefender { get; protected set; }
	public int battleFatigueShooter { get; protected set; }
	public int battleFatigueTarget { get; protected set; }
	public const string defautActionLabelLocaKey = "Battle_Fight_Button";



	/// <summary>
	/// With these defaults nothing is filtered, but maxConsecutiveExecutions of 0 makes
	/// getNextInstance return null unless ignoreExecutions is set or the data supplies
	/// "executions".
	/// </summary>
	public BattleRoundType(Guid id) : base(id)
	{
		affectBattleMorale = false;
		allowedCardPlay = BattleRole.None;
		allowedRetreat = BattleRole.None;
		allowedShooters = null;
		appliedModifiers = null;
		battleFatigueAttacker = 0;
		battleFatigueDefender = 0;
		battleFatigueShooter = 0;
		battleFatigueTarget = 0;
		cardsOnly = false;
		description = string.Empty;
		actionLabel = defautActionLabelLocaKey;
		domainsFilter = null;
		mainRoundForDomains = null;
		maxConsecutiveExecutions = 0;
		name = "BattleRoundType";
		possibleTargets = null;
		shootDomainsFilter = null;
		shootingRoles = BattleRole.None;
		shootingSidesFilter = null;
		terrainsFilter = null;
		consecutiveExecutions = 0;
	}
	public BattleRoundType() : this(Guid.NewGuid())
	{
	}

	/// <summary>
	/// Air round: one execution, executable only in Air battles; shooters come from the
	/// controller's stack with an Air combat domain, targets from units with an Air move domain.
	/// </summary>
	public static BattleRoundType NewAirBattleRoundType(UnitController uc)
	{
		return
			new BattleRoundType
			{
				allowedShooters = uc.ToStack.withCombatDomain(DomainType.Air, true),
				domainsFilter = new List<DomainType> { DomainType.Air },
				mainRoundForDomains = new List<DomainType> { DomainType.Air },
				maxConsecutiveExecutions = 1,
				name = "AirBattleRoundType",
				possibleTargets = uc.ToStack.withMoveDomain(DomainType.Air),
				shootDomainsFilter = new List<DomainType> { DomainType.Air },
				shootingRoles = BattleRole.Both
			};
	}

	public void resetExecutions()
	{
		consecutiveExecutions = 0;
	}

	/// <summary>
	/// Can go negative when ignoreExecutions pushed the count past the maximum: max 1 and two
	/// forced calls gives -1, which is why maxExecutionsReached tests for &lt;= 0.
	/// </summary>
	public int remainingExecutions => maxConsecutiveExecutions - consecutiveExecutions;
	public bool maxExecutionsReached => remainingExecutions <= 0;

	public BattleRound getNextInstance(BattleController bc, bool ignoreExecutions = false)
	{
		if (bc == null) return null;

		// With a maximum of 2, the first call gives number 1, the second number 2, and the third
		// returns null until resetExecutions. The count rises even when the returned round ends up
		// non-executable.
		if (!ignoreExecutions && (consecutiveExecutions >= maxConsecutiveExecutions)) return null;

		consecutiveExecutions += 1;

		var result = new BattleRound();
		result.type = this;
		result.number = consecutiveExecutions;
		result.executable = true;

		// A cards-only round skips shooter and target resolution, so its four stacks stay as the
		// empty ones from the BattleRound constructor.
		if (!cardsOnly)
		{
			// Must come first -> might remove shooting ability if no shooter is present for each role
			if (shootingSidesFilter != null)
			{
				// With a sides filter, a role shoots only if this type enables it and that side's
				// nationSide is in the list.
				if (((shootingRoles & BattleRole.Attacker) != 0) && shootingSidesFilter.Contains(bc.Attacker.nationSide))
					result.shootingRoles |= BattleRole.Attacker;

				if ((shootingRoles & BattleRole.Defender) != 0 && (shootingSidesFilter.Contains(bc.Defender.nationSide)))
					result.shootingRoles |= BattleRole.Defender;
			}
			else
				result.shootingRoles = shootingRoles;


			// A role that does not shoot keeps its empty stack, so the count checks below clear
			// its bit anyway.
			if (allowedShooters != null)
			{
				if ((result.shootingRoles & BattleRole.Attacker) != 0)
					result.attackerShooters = allowedShooters.commonUnits(bc.AttackerUnitsOnBattlefield);

				if ((result.shootingRoles & BattleRole.Defender) != 0)
					result.defenderShooters = allowedShooters.commonUnits(bc.DefenderUnitsOnBattlefield);
			}
			else
			{
				if ((result.shootingRoles & BattleRole.Attacker) != 0)
					result.attackerShooters = bc.AttackerUnitsOnBattlefield.withCategory(UnitCategoryType.Combat);

				if ((result.shootingRoles & BattleRole.Defender) != 0)
					result.defenderShooters = bc.DefenderUnitsOnBattlefield.withCategory(UnitCategoryType.Combat);
			}

			if (ListUtil.isNotEmpty(shootDomainsFilter))
			{
				// Runs on both stacks whatever the roles; a stack of a non-shooting role is empty,
				// so this changes nothing for it.
				result.attackerShooters.removeAll(u => !ListUtil.haveCommonElements(u.CombatDomains(), shootDomainsFilter));
				result.defenderShooters.removeAll(u => !ListUtil.haveCommonElements(u.CombatDomains(), shootDomainsFilter));
			}

			// Shooter pruning comes before target building: a role dropped here does not get
			// targets built for the other side.
			if (result.attackerShooters.count == 0) result.shootingRoles &= ~BattleRole.Attacker; // Remove attacker shooting if no shooter present
			if (result.defenderShooters.count == 0) result.shootingRoles &= ~BattleRole.Defender; // Remove defender shooting if no shooter present

			// Must come first -> might remove shooting ability if no target is present for each role
			if (possibleTargets != null)
			{
				// attackerTargets is built from the attacker's own units and only when the
				// defender shoots: it is the set the defender fires at, and defenderTargets the
				// reverse.
				if ((result.shootingRoles & BattleRole.Defender) != 0) // Inversed compared to shooters : tardges for attacker are defenders
					result.attackerTargets = possibleTargets.commonUnits(bc.AttackerUnitsOnBattlefield.withCategory(UnitCategoryType.Combat).canBeHitUnits());

				if ((result.shootingRoles & BattleRole.Attacker) != 0) // Inversed compared to shooters : tardges for defender are attackers
					result.defenderTargets = possibleTargets.commonUnits(bc.DefenderUnitsOnBattlefield.withCategory(UnitCategoryType.Combat).canBeHitUnits());
			}
			else
			{
				if ((result.shootingRoles & BattleRole.Defender) != 0) // Inversed compared to shooters : tardges for attacker are defenders
					result.attackerTargets = bc.AttackerUnitsOnBattlefield.withCategory(UnitCategoryType.Combat).canBeHitUnits();

				if ((result.shootingRoles & BattleRole.Attacker) != 0) // Inversed compared to shooters : tardges for defender are attackers
					result.defenderTargets = bc.DefenderUnitsOnBattlefield.withCategory(UnitCategoryType.Combat).canBeHitUnits();
			}

			// Targets are matched on move domains, unlike shooters, which are matched on combat
			// domains.
			if (ListUtil.isNotEmpty(shootDomainsFilter))
			{
				result.attackerTargets.removeAll(u => !ListUtil.haveCommonElements(u.MoveDomains(), shootDomainsFilter));
				result.defenderTargets.removeAll(u => !ListUtil.haveCommonElements(u.MoveDomains(), shootDomainsFilter));
			}

			// Example: the attacker still shoots but no defender unit can be hit, so
			// defenderTargets is empty and the Attacker bit is cleared here.
			if (result.attackerTargets.count == 0) result.shootingRoles &= ~BattleRole.Defender; // Remove defender shooting if no target present
			if (result.defenderTargets.count == 0) result.shootingRoles &= ~BattleRole.Attacker; // Remove attacker shooting if no target present
		}
		else if (allowedCardPlay == BattleRole.None) result.executable = false; // Cards only round with no allowed card play = loops forever

		// These checks apply to cards-only rounds too; a filtered round is still returned and
		// still counted as an execution.
		if (domainsFilter != null && !domainsFilter.Contains(bc.Domain)) result.executable = false;

		if (terrainsFilter != null && !terrainsFilter.Contains(bc.Terrain)) result.executable = false;

		return result;
	}

	/// <summary>
	/// Booleans, ints and strings fall back to their current values when a key is missing. The two
	/// role enums and shootingRoles fall back to None. A list or stack is replaced only when the
	/// data yields a non-empty list, and enum names that fail to parse are skipped.
	/// </summary>
	public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
	{
		if (!base.fromDictionary(parser, fromSave)) return false;

		affectBattleMorale = ParserUtil.GetBoolean(parser, "affectBattleMorale", affectBattleMorale);
		allowedCardPlay = EnumTypes.str2EnumType<BattleRole>(ParserUtil.GetString(parser, "allowedCardPlay"), BattleRole.None);
		allowedRetreat = EnumTypes.str2EnumType<BattleRole>(ParserUtil.GetString(parser, "allowedRetreat"), BattleRole.None);
		cardsOnly = ParserUtil.GetBoolean(parser, "cardsOnly", cardsOnly);

		var tempUid = ParserUtil.GetGuidList(parser, "allowedShooters");
		// The unit guids go through GM.sc.UnitSets.expand before any Unit is built.
		tempUid = GM.sc.UnitSets.expand(tempUid);

		if (!ListUtil.isNullOrEmpty(tempUid))
		{
			// Each Unit is built from its id alone; updateIdModels is called on the stack later.
			allowedShooters = new UnitStack();
			var count = tempUid.Count;
			for (var i = 0; i < count; i++)
				allowedShooters.addUnit(new Unit(tempUid[i]));
		}

		var tempStrList = ParserUtil.GetStringList(parser, "modifiers");

		if (!ListUtil.isNullOrEmpty(tempStrList))
		{
			var count = tempStrList.Count;
			appliedModifiers = new List<ModificatorEffectType>();

			for (var i = 0; i < count; i++)
			{
				if (Enum.TryParse(tempStrList[i], out ModificatorEffectType mod))
					appliedModifiers.Add(mod);
			}
		}

		description = ParserUtil.GetString(parser, "desc", description);
		actionLabel = ParserUtil.GetString(parser, "action", actionLabel);

		battleFatigueAttacker = ParserUtil.GetInt32(parser, "atkFatigue", battleFatigueAttacker);
		battleFatigueDefender = ParserUtil.GetInt32(parser, "defFatigue", battleFatigueDefender);
		battleFatigueShooter = ParserUtil.GetInt32(parser, "shooterFatigue", battleFatigueShooter);
		battleFatigueTarget = ParserUtil.GetInt32(parser, "targetFatigue", battleFatigueTarget);
		// Leaving "executions" out keeps the default of 0, so getNextInstance produces nothing
		// unless ignoreExecutions is set.
		maxConsecutiveExecutions = ParserUtil.GetInt32(parser, "executions", maxConsecutiveExecutions);

		tempStrList = ParserUtil.GetStringList(parser, "domains");
		if (!ListUtil.isNullOrEmpty(tempStrList))
		{
			var count = tempStrList.Count;
			domainsFilter = new List<DomainType>();

			for (var i = 0; i < count; i++)
			{
				if (Enum.TryParse(tempStrList[i], out DomainType domain))
					domainsFilter.Add(domain);
			}
		}

		tempStrList = ParserUtil.GetStringList(parser, "shootDomains");
		if (!ListUtil.isNullOrEmpty(tempStrList))
		{
			var count = tempStrList.Count;
			shootDomainsFilter = new List<DomainType>();

			for (var i = 0; i < count; i++)
			{
				if (Enum.TryParse(tempStrList[i], out DomainType domain))
					shootDomainsFilter.Add(domain);
			}
		}

		tempStrList = ParserUtil.GetStringList(parser, "mainRoundForDomains");
		if (!ListUtil.isNullOrEmpty(tempStrList))
		{
			var count = tempStrList.Count;
			mainRoundForDomains = new List<DomainType>();

			for (var i = 0; i < count; i++)
			{
				if (Enum.TryParse(tempStrList[i], out DomainType domain))
					mainRoundForDomains.Add(domain);
			}
		}

		tempUid = ParserUtil.GetGuidList(parser, "possibleTargets");

		tempUid = GM.sc.UnitSets.expand(tempUid);

		if (!ListUtil.isNullOrEmpty(tempUid))
		{
			possibleTargets = new UnitStack();
			var count = tempUid.Count;
			for (var i = 0; i < count; i++)
				possibleTargets.addUnit(new Unit(tempUid[i]));
		}

		shootingRoles = EnumTypes.str2EnumType<BattleRole>(ParserUtil.GetString(parser, "shootingRoles"), BattleRole.None);

		// Sides are read as guids and wrapped in NationSide objects built from the id only.
		tempUid = ParserUtil.GetGuidList(parser, "shootingSides");

		if (!ListUtil.isNullOrEmpty(tempUid))
		{
			shootingSidesFilter = new List<NationSide>();
			var count = tempUid.Count;
			for (var i = 0; i < count; i++)
				shootingSidesFilter.Add(new NationSide(tempUid[i]));
		}

		tempUid = ParserUtil.GetGuidList(parser, "terrains");

		if (!ListUtil.isNullOrEmpty(tempUid))
		{
			terrainsFilter = new List<Terrain>();
			var count = tempUid.Count;
			for (var i = 0; i < count; i++)
				terrainsFilter.Add(new Terrain(tempUid[i]));
		}

		return true;
	}



	/// <summary>
	/// Entries are replaced in place by index and the nulls removed afterwards, so the loop does
	/// not skip items while the list shrinks.
	/// </summary>
	public void updateIdModels(ScenarioController sc)
	{
		if (shootingSidesFilter != null)
		{
			for (var i = 0; i < shootingSidesFilter.Count; i++)
				shootingSidesFilter[i] = sc.NationSides[shootingSidesFilter[i].id];

			shootingSidesFilter.RemoveAll(e => e == null);
		}

		if (!Util.isNullOrEmpty(allowedShooters))
			allowedShooters.updateIdModels(sc);

		if (!Util.isNullOrEmpty(possibleTargets))
			possibleTargets.updateIdModels(sc);

		if (terrainsFilter != null)
		{
			for (var i = 0; i < terrainsFilter.Count; i++)
				terrainsFilter[i] = sc.Terrains[terrainsFilter[i].id];

			terrainsFilter.RemoveAll(e => e == null);
		}

	}
}
