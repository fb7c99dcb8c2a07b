/*
 * Runs a whole air battle between two unit stacks in one call, on top of the shared state of
 * BattleController. TryCreateQuickBattleController checks the inputs and builds the controller.
 * quickBattle logs both sides, then runs either one joint fire round or two rounds led by the side
 * that alone holds air supremacy, and hands off to quickBattleSwitchPhase. Each fire round ends by
 * applying losses and then panics to attacker and defender in turn. The phase handlers advance the
 * phase and call the dispatcher again, so elimination, rout and pursuit chain recursively until an
 * unhandled phase or leader loss ends the chain.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuickBattleController : BattleController
{
	/// <summary>
	/// Role named as interceptor at construction. None selects the AA interception battle type, and
	/// dogfightBattleModifier gives +1 to this role when it is Attacker or Defender.
	/// </summary>
	private readonly BattleRole interceptorRole;
	/// <summary>
	/// Side that fires alone in the opening round. It is assigned only when air supremacy is
	/// checked and exactly one side holds it; otherwise it keeps the enum's default value.
	/// </summary>
	private BattleRole firstShooter;

	/// <summary>
	/// This is the only way to get an instance, since the constructor is private. It returns false
	/// with outBc null when any argument is null, the domain is All or None, the role is Both, or
	/// the built controller lacks an attacker, a defender or attacker units.
	/// </summary>
	public static bool TryCreateQuickBattleController(UnitStack attackers, UnitStack defenders, Region inRegion,
		DomainType inDomain, BattleRole role, bool checkAirSupremacy, out QuickBattleController outBc)
	{
		outBc = null;
		if (attackers == null
		    || defenders == null
		    || inRegion == null
		    || inDomain == DomainType.All
		    || inDomain == DomainType.None
		    || role == BattleRole.Both)
		{
			return false;
		}

		var tmpController = new QuickBattleController(attackers, defenders, inRegion, inDomain, role,
			checkAirSupremacy);
		if (tmpController.Attacker == null ||
		    tmpController.Defender == null ||
		    Util.isNullOrEmpty(tmpController.AttackerUnits))
		{
			return false;
		}

		outBc = tmpController;
		return true;
	}

	private QuickBattleController(UnitStack attackers, UnitStack defenders, Region region, DomainType domain,
		BattleRole interceptor, bool checkAirSupremacy)
		: base(attackers, defenders, region, domain)
	{
		interceptorRole = interceptor;
		// A None interceptor role means an AA interception; any other role gives a plain aerial
		// interception.
		CurrentBattleType = interceptor == BattleRole.None ? BattleType.AerialAAInterception : BattleType.AerialInterception;
		// An empty stack on either side skips the supremacy check and leaves firstShooter unset.
		if (attackers.count == 0 || defenders.count == 0)
		{
			//do nothing no battle possilbe
		}
		else if (checkAirSupremacy)
		{
			// Supremacy counts only when one side has it. If both or neither have it, firstShooter
			// stays unset and quickBattle fires both sides together. For example, attacker true
			// and defender false makes the attacker fire first.
			if (Attacker.nationSide.airSupremacy && !Defender.nationSide.airSupremacy)
			{
				firstShooter = BattleRole.Attacker;
			}
			else if (Defender.nationSide.airSupremacy && !Attacker.nationSide.airSupremacy)
			{
				firstShooter = BattleRole.Defender;
			}
		}
	}

	private void quickBattleSwitchPhase()
	{
		// Phases not listed here, such as Losses or Panics, do nothing, and that is what ends the
		// recursive chain of phase handlers.
		switch (CurrentBattlePhase)
		{
			case BattlePhaseType.Elimination:
				quickBattleElimination();
				break;
			case BattlePhaseType.LeaderLoss:
				quickBattleLeaderLoss();
				break;
			case BattlePhaseType.Rout:
				quickBattleRout();
				break;
			case BattlePhaseType.Pursuit:
				quickBattlePursuit();
				break;
		}
	}

	public StatisticBattle quickBattle()
	{
		int count;


		// In debug mode the log goes to a new file. The loop appends a counter after the .txt name
		// until it finds an unused one, so a repeated battle between the same sides logs to "...
		// .txt (1)", then "... .txt (2)".
		if (SharedData.debugMode)
		{
			var fileName = string.Format("Quick Battle {0} - {1} - {2} VS {3} ({4}).txt", L.str(Region.name),
				Domain.ToString(),
				L.str(NationSide(BattleRole.Attacker).DisplayName), L.str(NationSide(BattleRole.Defender).DisplayName),
				CurrentBattleType);

			var name = fileName;
			var index = 0;
			while (SystemUtil.fileExists(SystemUtil.combinePath(
				       PathGameData.PathToLogDir, name, "", "")))
			{
				index += 1;
				name = string.Format("{0} ({1})", fileName, index);
			}

			Logger = new FileLogger(PathGameData.PathToLogDir, name);
		}

		Log(string.Format("\n *** BATTLE IN REGION {0} / DOMAIN {1} *** \n", L.str(Region.name), Domain.ToString()));
		Log(string.Format("\n *** NATION {0} ({1}) *** \n", L.str(NationSide(BattleRole.Attacker).DisplayName),
			BattleRole.Attacker.ToString()));
		Log("\n --- BONUS --- \n");
		// BonusList may return null, in which case no bonuses are logged.
		count = BonusList(BattleRole.Attacker) == null ? 0 : BonusList(BattleRole.Attacker).count;
		for (var i = 0; i < count; i++)
		{
			Log(string.Format(" - {0} {1}\n", BonusList(BattleRole.Attacker)[i].description,
				BonusList(BattleRole.Attacker)[i].valueAsInt()));
		}

		Log("\n --- LEADER --- \n");
		var leader = CombatLeader(BattleRole.Attacker, false, true);
		if (leader != null)
		{
			Log(string.Format(
				"\t - Unit {0, -15} - FC {1, 2} ({2, 2}) - Moral {3, 2} ({4, 2}) - Can fight {5, -5} - Role {6, -15} - Category {7, -7} - Fighter {8, -5} - AA {9}",
				L.str(leader.name), leader.CombatFactor(DomainType.Air, BattleRole.Attacker),
				leader.CombatFactor(DomainType.Air, BattleRole.Attacker, false),
				leader.Morale(true),
				leader.Morale(false), leader.IsLeaderInDomain(Domain), leader.Role.ToString(),
				leader.Category.ToString(), leader.IsAirInterceptor, leader.IsAntiAircraft));
		}

		Log("\n --- UNITS --- \n");
		var units = CombatUnits(BattleRole.Attacker, true, true);
		count = units.count;
		for (var i = 0; i < count; i++)
		{
			Log(string.Format(
				"\t {12, 2}.- Unit {0, -15} - Steps {10}/{11} - FC {1, 2} ({2, 2}) - Moral {3, 2} ({4, 2}) - Can fight {5, -5} - Role {6, -15} - Category {7, -7} - Fighter {8, -5} - AA {9}",
				L.str(units[i].name), units[i].CombatFactor(DomainType.Air, BattleRole.Attacker),
				units[i].CombatFactor(DomainType.Air, BattleRole.Attacker, false),
				units[i].Morale(true),
				units[i].Morale(false), units[i].CanFightInDomain(Domain), units[i].Role.ToString(),
				units[i].Category.ToString(), units[i].IsAirInterceptor, units[i].IsAntiAircraft,
				units[i].StepsCurrent, units[i].StepsMax, i));
		}


		Log("\n\n *** NATION " + L.str(NationSide(BattleRole.Defender).DisplayName) + " (" + BattleRole.Defender.ToString() +
		    ") *** \n");
		Log("\n --- BONUS --- \n");
		count = BonusList(BattleRole.Defender) == null ? 0 : BonusList(BattleRole.Defender).count;
		for (var i = 0; i < count; i++)
		{
			Log(string.Format(" - {0} {1}\n", BonusList(BattleRole.Defender)[i].description,
				BonusList(BattleRole.Defender)[i].valueAsInt()));
		}

		Log("\n --- LEADER --- \n");
		leader = CombatLeader(BattleRole.Defender, false, true);
		if (leader != null)
		{
			Log(string.Format(
				"\t - Unit {0, -15} - FC {1, 2} ({2, 2}) - Moral {3, 2} ({4, 2}) - Can fight {5, -5} - Role {6, -15} - Category {7, -7} - Fighter {8, -5} - AA {9}",
				L.str(leader.name), leader.CombatFactor(DomainType.Air, BattleRole.Defender),
				leader.CombatFactor(DomainType.Air, BattleRole.Defender, false),
				leader.Morale(true),
				leader.Morale(false), leader.IsLeaderInDomain(Domain), leader.Role.ToString(),
				leader.Category.ToString(), leader.IsAirInterceptor, leader.IsAntiAircraft));
		}

		Log("\n --- UNITS --- \n");
		units = CombatUnits(BattleRole.Defender, true, true);
		count = units.count;
		for (var i = 0; i < count; i++)
		{
			Log(string.Format(
				"\t {12, 2}.- Unit {0, -15} - Steps {10}/{11} - FC {1, 2} ({2, 2}) - Moral {3, 2} ({4, 2}) - Can fight {5, -5} - Role {6, -15} - Category {7, -7} - Fighter {8, -5} - AA {9}",
				L.str(units[i].name), units[i].CombatFactor(DomainType.Air, BattleRole.Defender),
				units[i].CombatFactor(DomainType.Air, BattleRole.Defender, false),
				units[i].Morale(true),
				units[i].Morale(false), units[i].CanFightInDomain(Domain), units[i].Role.ToString(),
				units[i].Category.ToString(), units[i].IsAirInterceptor, units[i].IsAntiAircraft,
				units[i].StepsCurrent, units[i].StepsMax, i));
		}

		//FIRST ROUND
		Log("\n *** PHASE ROUND BATTLE *** \n");
		// With no sole first shooter, all shooting units of both sides fire in one round.
		if (firstShooter == BattleRole.Both || firstShooter == BattleRole.None)
		{
			quickBattleExecuteRound();
		}
		else
		{
			// Otherwise each side fires in its own round, so the first side's hits become losses
			// and panics before the other side shoots back.
			UnitStack shooters;
			UnitStack targeters;
			if (firstShooter == BattleRole.Attacker)
			{
				shooters = PShootingUnits.withSide(Attacker.nationSide);
				targeters = PShootingUnits.withSide(Defender.nationSide);
			}
			else
			{
				shooters = PShootingUnits.withSide(Defender.nationSide);
				targeters = PShootingUnits.withSide(Attacker.nationSide);
			}

			if (Util.isNotEmpty(shooters))
			{
				SetShootingUnits(shooters);
				quickBattleExecuteRound();
			}

			// Units killed or panicked by the opening round are dropped so they cannot return
			// fire.
			targeters = targeters.withoutDead().withoutPanicked();
			if (Util.isNotEmpty(targeters))
			{
				SetShootingUnits(targeters);
				quickBattleExecuteRound();
			}
		}

		// Moves past the fire rounds and starts the post-round phase chain.
		UpdateBattlePhase(false);
		quickBattleSwitchPhase();

		// Strips modifiers tied to GamePhaseType.Battle from both stacks after every phase has
		// run; the modifier methods below tag their modifiers with that phase.
		AttackerUnits.removeModificators(GamePhaseType.Battle, true);
		DefenderUnits.removeModificators(GamePhaseType.Battle, true);

		Log("\n *** PHASE END BATTLE *** \n");

		// Statistics are gathered before the log file is closed, then returned.
		var sr = StatisticBattle.getBattleStatistics(this);
		CloseLogFile();
		return sr;
	}

	/// <summary>
	/// Keeps taking the current shooter until NoMoreShootingUnit is set or no shooter is returned.
	/// Each die roll is stored in the shared DiceResult and judged by AttackResultForCurrentUnit,
	/// and only Hit or CriticalHit results are recorded as hits.
	/// </summary>
	private void quickBattleExecuteRound()
	{
		while (!NoMoreShootingUnit)
		{
			var shooter = CurrentShootingUnit();
			if (shooter == null)
			{
				break;
			}

			DiceResult = SystemUtil.randomRange(0, GM.sc.DiceMaxValue);
			var result = AttackResultForCurrentUnit(DiceResult);
			if (result == AttackResultType.Hit || result == AttackResultType.CriticalHit)
			{
				AddCurrentShotAsHit(result);
			}

			Log(string.Format(
				"\t {7, 2}.- Attacking Unit {0, -15} - Side {8, -8} - FC {1} ({2}) - Moral {3} ({4}) - Dice {5} - Result {6}",
				L.str(shooter.name),
				shooter.CombatFactor(DomainType.Air, ShootingUnitRole()),
				shooter.CombatFactor(DomainType.Air, ShootingUnitRole(), false),
				shooter.Morale(true),
				shooter.Morale(false), DiceResult, result.ToString(), ShootingUnitIndex, ShootingUnitRole().ToString()));
			// OnUnitFired is called for misses as well as hits.
			OnUnitFired(shooter, result);
		}

		// Losses for both sides are applied before any panic test, with the attacker first each
		// time.
		CurrentBattlePhase = BattlePhaseType.Losses;
		ComputeLosses();
		quickBattleApplyDeath(BattleRole.Attacker);
		quickBattleApplyDeath(BattleRole.Defender);
		CurrentBattlePhase = BattlePhaseType.Panics;
		ComputePanics();
		quickBattleApplyPanic(BattleRole.Attacker);
		quickBattleApplyPanic(BattleRole.Defender);
	}

	/// <summary>
	/// Runs panic tests against the role's pool of critical hits to distribute. CancelPanics may
	/// drop some of the resulting units, and the rest are set on panic. Only Attacker and Defender
	/// select a critical-hit pool.
	/// </summary>
	protected void quickBattleApplyPanic(BattleRole battleRole)
	{
		Log(string.Format("\n *** PHASE PANIC {0} *** \n", battleRole.ToString()));
		var panickedList = CombatUnits(battleRole, false, false);
		var count = panickedList.count;
		var effectiveUnitsPerPhaseDictionary = new Dictionary<Unit, int>();
		if (battleRole == BattleRole.Attacker)
		{
			panickedList = BattleRules.criticalHitsAndPanicTests(PAttackerCriticalHitsToDistribute,
				CombatUnits(battleRole, false, false),
				ref effectiveUnitsPerPhaseDictionary);
		}
		else if (battleRole == BattleRole.Defender)
		{
			panickedList = BattleRules.criticalHitsAndPanicTests(PDefenderCriticalHitsToDistribute,
				CombatUnits(battleRole, false, false),
				ref effectiveUnitsPerPhaseDictionary);
		}

		panickedList = CancelPanics(battleRole, panickedList);
		count = panickedList.count;
		for (var i = 0; i < count; i++)
		{
			Log(string.Format(
				"\t {5, 2}.- Unit {0, -15} - FC {1} ({2}) - Moral {3} ({4}) Panic",
				L.str(panickedList[i].name),
				panickedList[i].CombatFactor(DomainType.Air, battleRole),
				panickedList[i].CombatFactor(DomainType.Air, battleRole, false),
				panickedList[i].Morale(true),
				panickedList[i].Morale(false), i));
			panickedList[i].setOnPanic(true);
		}
	}

	/// <summary>
	/// Applies the step losses that StepLossDistribution assigned to each unit of the role, then
	/// reports each unit as killed or wounded. When there is nothing to distribute it returns
	/// without clearing.
	/// </summary>
	protected void quickBattleApplyDeath(BattleRole battleRole)
	{
		var dmgDic = StepLossDistribution(battleRole);
		if (DictionaryUtil.isNullOrEmpty(dmgDic))
		{
			return;
		}

		// With no current round, losses count toward morale; HitUnit receives the inverse of this
		// flag.
		bool countsForMorale = CurrentRound?.type.affectBattleMorale ?? true;
		foreach (var unit in dmgDic.Keys)
		{
			GM.units.HitUnit(unit, UnitDamageCause.Combat, Region.id, dmgDic[unit], !countsForMorale);
			if (unit.IsDead)
			{
				OnUnitKilled(unit);
			}
			else
			{
				OnUnitWounded(unit);
			}
		}

		// Clearing the role's pending hits keeps the next round from applying them again.
		ClearHitsToDistribute(battleRole);
	}

	/// <summary>
	/// Has no effect of its own beyond advancing the phase and dispatching the next handler.
	/// </summary>
	protected void quickBattleElimination()
	{
		UpdateBattlePhase(false);
		quickBattleSwitchPhase();
	}

	protected void quickBattleLeaderLoss()
	{
		Log("\n *** PHASE LEADER LOSS *** \n");
		// This die is only logged, and the same value is logged for both sides. The outcome comes
		// from LeaderLossDraw and LeaderLoss2NdDraw.
		var d = SystemUtil.randomRange(0, GM.sc.DiceMaxValue);
		var leader = CombatLeader(BattleRole.Attacker, false, true);
		if (leader != null)
		{
			// A passing first draw means the leader is struck; the second draw then decides death,
			// and otherwise the leader loses one step.
			if (LeaderLossDraw(BattleRole.Attacker))
			{
				if (LeaderLoss2NdDraw(BattleRole.Attacker))
				{
					GM.units.KillUnit(leader, UnitDamageCause.Combat, Region.id, false);
					Log(string.Format("\tLeader Loss Attacker {0, -15} - Dice {1} - Result DEAD\n", L.str(leader.name), d));
				}
				else
				{
					Log(string.Format("\tLeader Loss Attacker {0, -15} - Dice {1} - Result WOUNDED\n", L.str(leader.name), d));
					GM.units.HitUnit(leader, UnitDamageCause.Combat, Region.id, 1, false);
					// A leader that survives the step loss gets a permanent, non-removable
					// JustWounded malus of value 0.
					if (!leader.IsDead)
					{
						var tMod = new Modificator(ModificatorEffectType.JustWounded, ModificatorType.Malus,
							ModificatorDurationType.Permanent, L.str("Modificator_JustWounded"), 0);
						tMod.removable = false;
						leader.AddModifier(tMod);
					}
				}
			}
			else
			{
				Log(string.Format("\tLeader Loss Attacker {0, -15} - Dice {1} - Result SAFE\n", L.str(leader.name), d));
			}
		}

		leader = CombatLeader(BattleRole.Defender, false, true);
		if (leader != null)
		{
			if (LeaderLossDraw(BattleRole.Defender))
			{
				if (LeaderLoss2NdDraw(BattleRole.Defender))
				{
					GM.units.KillUnit(leader, UnitDamageCause.Combat, Region.id, false);
					Log(string.Format("\tLeader Loss Defender {0, -15} - Dice {1} - Result DEAD\n", L.str(leader.name), d));
				}
				else
				{
					Log(string.Format("\tLeader Loss Defender {0, -15} - Dice {1} - Result WOUNDED\n", L.str(leader.name),
						d));
					GM.units.HitUnit(leader, UnitDamageCause.Combat, Region.id, 1, false);
					if (!leader.IsDead)
					{
						var tMod = new Modificator(ModificatorEffectType.JustWounded, ModificatorType.Malus,
							ModificatorDurationType.Permanent, L.str("Modificator_JustWounded"), 0);
						tMod.removable = false;
						leader.AddModifier(tMod);
					}
				}
			}
			else
			{
				Log(string.Format("\tLeader Loss Defender {0, -15} - Dice {1} - Result SAFE\n", L.str(leader.name), d));
			}
		}

		// The phase is advanced but not dispatched, so the handler chain stops after leader loss.
		UpdateBattlePhase(false);
	}

	protected void quickBattleRout()
	{
		Log("\n *** PHASE ROUT *** \n");
		var onlyPanicked = false;
		// RoleDemoralizedOrInRout sets DemoralizedRole and RoutedRole. A demoralized side that is
		// not yet routed takes a rout test, and failing it routs that side.
		RoleDemoralizedOrInRout();
		if (DemoralizedRole != BattleRole.None && RoutedRole == BattleRole.None)
		{
			onlyPanicked = HasOnlyPanickedUnits(DemoralizedRole);
			var d = SystemUtil.randomRange(0, GM.sc.DiceMaxValue);
			if (RoutTest(d))
			{
				RoutedRole = DemoralizedRole;
			}
		}

		if (RoutedRole != BattleRole.None)
		{
			Log(string.Format("\t{0}",
				onlyPanicked ? "\tAll units in panic" : string.Format("\tRout test succeed : {0}", DiceResult)));

			// Only Support units of the routed stack are killed.
			var routers = StackInRout().withCategory(UnitCategoryType.Support);

			// (routers.count + 1) / 2 is integer division done before CeilToInt, so it rounds
			// down: 5 supports give 3 kills, 4 give 2, and 0 give 0.
			var numUnits = Mathf.CeilToInt((routers.count + 1) / 2);
			for (var i = 0; i < numUnits; i++)
			{
				GM.units.KillUnit(routers[i], UnitDamageCause.Combat, Region.id, false);
			}
		}
		else
		{
			Log("\tRout test failed");
		}

		UpdateBattlePhase(false);
		quickBattleSwitchPhase();
	}

	protected void quickBattlePursuit()
	{
		Log("\n *** PHASE PURSUIT *** \n");
		var lostRole = RoutedRole;
		var pursuers = GetPursuingUnits();
		// With no pursuers the phase is forced to Losses and advanced, skipping the fire loop.
		if (Util.isNullOrEmpty(pursuers))
		{
			CurrentBattlePhase = BattlePhaseType.Losses;
			UpdateBattlePhase(false);
			quickBattleSwitchPhase();
			return;
		}

		pursuers.resetShoots();
		// The pursuit modifier goes to the side that did not rout; any routed role other than
		// Attacker, None included, gives it to the Attacker.
		AddPursuitModifier(lostRole == BattleRole.Attacker ? BattleRole.Defender : BattleRole.Attacker, pursuers);
		SetShootingUnits(pursuers);

		// Pursuit draws use a local die and leave DiceResult unchanged.
		var dice = 0;
		var result = AttackResultType.None;
		while (!NoMoreShootingUnit)
		{
			dice = SystemUtil.randomRange(0, GM.sc.DiceMaxValue);
			var shooter = CurrentShootingUnit();
			if (shooter == null)
			{
				break;
			}

			result = AttackResultForCurrentUnit(dice);
			var targeter = CurrentTargetedRole;
			if (result == AttackResultType.Hit || result == AttackResultType.CriticalHit)
			{
				AddCurrentShotAsHit(result);
			}

			Log(string.Format(
				"\t - Attacking Unit {0, -15} - FC {1} ({2}) - Moral {3} ({4})- Dice {5} - Result {6}",
				L.str(shooter.name),
				shooter.CombatFactor(DomainType.Air, ShootingUnitRole()),
				shooter.CombatFactor(DomainType.Air, ShootingUnitRole(), false),
				shooter.Morale(true),
				shooter.Morale(false), dice, result.ToString()));
			OnUnitFired(shooter, result);
		}

		// Uses the same loss-then-panic resolution as a fire round, then moves to the next phase.
		CurrentBattlePhase = BattlePhaseType.Losses;
		ComputeLosses();
		quickBattleApplyDeath(BattleRole.Attacker);
		quickBattleApplyDeath(BattleRole.Defender);
		CurrentBattlePhase = BattlePhaseType.Panics;
		ComputePanics();
		quickBattleApplyPanic(BattleRole.Attacker);
		quickBattleApplyPanic(BattleRole.Defender);
		UpdateBattlePhase(false);
		quickBattleSwitchPhase();
	}

	/// <summary>
	/// Radar on the attacker gives its AA combat factor +1, and stealth defenders give it -3. Both
	/// can apply, for a net -2.
	/// </summary>
	public void antiAircraftBattleModifier()
	{
		if (AttackerActualUnits?.hasRadar ?? false)
		{
			AddModifier(new Modificator(ModificatorEffectType.AACFModifier, ModificatorType.Bonus,
					ModificatorDurationType.NextPhase, L.str("Battle_Modificator_Has_Radar"), 1,
					GamePhaseType.Battle),
				BattleRole.Attacker);
		}

		if (CombatUnits(BattleRole.Defender, true, true).isStealth())
		{
			AddModifier(new Modificator(ModificatorEffectType.AACFModifier, ModificatorType.Malus,
					ModificatorDurationType.NextPhase, L.str("Battle_Modificator_Is_Stealth"), -3,
					GamePhaseType.Battle),
				BattleRole.Attacker);
		}
	}

	/// <summary>
	/// Adds next-phase dogfight combat factor modifiers: +1 to the interceptor role, +1 to the only
	/// side with radar, -3 to each side facing stealth units, and -3 to a side lacking electronic
	/// warfare when only the other side has it.
	/// </summary>
	public void dogfightBattleModifier()
	{
		var attackerHasRadar = (AttackerActualUnits?.hasRadar ?? false);
		var defenderHasRadar = (DefenderActualUnits?.hasRadar ?? false);

		if (interceptorRole == BattleRole.Attacker || interceptorRole == BattleRole.Defender)
		{
			AddModifier(new Modificator(ModificatorEffectType.DogfightCFModifier, ModificatorType.Bonus,
					ModificatorDurationType.NextPhase, L.str("Battle_Modificator_Interceptor"), 1,
					GamePhaseType.Battle),
				interceptorRole);
		}

		// Radar counts only when exactly one side has it. For example, an attacker with radar and
		// electronic warfare against stealth defenders gets +1 and -3, while those defenders get
		// -3.
		if (attackerHasRadar && !defenderHasRadar)
		{
			AddModifier(new Modificator(ModificatorEffectType.DogfightCFModifier, ModificatorType.Bonus,
					ModificatorDurationType.NextPhase, L.str("Battle_Modificator_Has_Radar"), 1,
					GamePhaseType.Battle),
				BattleRole.Attacker);
		}
		else if (!attackerHasRadar && defenderHasRadar)
		{
			AddModifier(new Modificator(ModificatorEffectType.DogfightCFModifier, ModificatorType.Bonus,
					ModificatorDurationType.NextPhase, L.str("Battle_Modificator_Has_Radar"), 1,
					GamePhaseType.Battle),
				BattleRole.Defender);
		}

		//stealth (per side)
		if (CombatUnits(BattleRole.Defender, true, true).isStealth())
		{
			AddModifier(new Modificator(ModificatorEffectType.DogfightCFModifier, ModificatorType.Malus,
					ModificatorDurationType.NextPhase, L.str("Battle_Modificator_Is_Stealth"), -3,
					GamePhaseType.Battle),
				BattleRole.Attacker);
		}

		if (CombatUnits(BattleRole.Attacker, true, true).isStealth())
		{
			AddModifier(new Modificator(ModificatorEffectType.DogfightCFModifier, ModificatorType.Malus,
					ModificatorDurationType.NextPhase, L.str("Battle_Modificator_Is_Stealth"), -3,
					GamePhaseType.Battle),
				BattleRole.Defender);
		}

		//electronic warfare
		if (Util.isNotEmpty(CombatUnits(BattleRole.Attacker, true, true).withElectronicWarfare()) &&
		    Util.isNullOrEmpty(CombatUnits(BattleRole.Defender, true, true).withElectronicWarfare()))
		{
			AddModifier(new Modificator(ModificatorEffectType.DogfightCFModifier, ModificatorType.Malus,
					ModificatorDurationType.NextPhase, L.str("Battle_Modificator_Electronic_Warfare"), -3,
					GamePhaseType.Battle),
				BattleRole.Defender);
		}
		else if (Util.isNotEmpty(CombatUnits(BattleRole.Defender, true, true).withElectronicWarfare()) &&
		         Util.isNullOrEmpty(CombatUnits(BattleRole.Attacker, true, true).withElectronicWarfare()))
		{
			AddModifier(new Modificator(ModificatorEffectType.DogfightCFModifier, ModificatorType.Malus,
					ModificatorDurationType.NextPhase, L.str("Battle_Modificator_Electronic_Warfare"), -3,
					GamePhaseType.Battle),
				BattleRole.Attacker);
		}
	}
}
