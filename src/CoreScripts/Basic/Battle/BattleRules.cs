/*
 * Static combat rules, covering which units can panic, be hit or count as on the battlefield; how
 * a die roll against a combat factor becomes a hit; how hits spread over targets as losses; how
 * panic tests are rolled; which connection attackers came through; and power totals for the UI.
 * Loss calculation records virtual hits on target units, and the public computeLosses resets them
 * on every target before returning the tally. The panic methods share a dictionary passed by ref,
 * so a unit already recorded there is not tested again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class BattleRules
{
	public const int massiveLossBattleMoralePenalty = -1;
	public const int voluntaryRetreatCFMalus = -1;
	public const int concentricAttackCFBonus = 1;
	public const int encirclementCFMalus = -1;

	#region Public properties and methods
	/// <summary>
	/// Guards, bunkers and non-combat units never panic.
	/// </summary>
	public static bool canPanic(Unit unit)
	{
		if (unit.IsGuard || unit.IsBunker || unit.Category != UnitCategoryType.Combat)
			return false;
		return true;
	}

	public static bool canBeHit(Unit unit)
	{
		return unit.Category == UnitCategoryType.Combat && !unit.GetModifiers().hasEffect(ModificatorEffectType.UnitNoHit);
	}

	public static UnitStack onBattleField(UnitStack stack, bool pursued)
	{
		if (stack == null)
			return null;

		UnitStack stackRes = new UnitStack();
		int count = stack.count;
		for (int i = 0; i < count; i++)
		{
			Unit unit = stack[i];
			// && binds tighter than ||, so a unit is kept if it is a living non-leader, non-decoy
			// unit not in panic, or, when pursued, if it is mobile and not ignored for battle,
			// even if it is dead or panicked.
			if (((!unit.IsLeader) && (!unit.IsDead) && (!unit.IsDecoy) && (!unit.IsInPanic)) ||
				pursued && (!unit.IsImmobile && !unit.GetModifiers().hasEffect(ModificatorEffectType.UnitIgnoredForBattle)))
				stackRes.addUnit(unit);
		}

		return stackRes;
	}

	public static AttackResultType attackResult(int diceValue, Unit unit, BattleRole unitRole, DomainType combatDomain, int extraModifier = 0)
	{
		if (unit == null || unitRole == BattleRole.None || unitRole == BattleRole.Both)
			return AttackResultType.None;

		// The factor is clamped to the range 0 to DiceMaxValue. Example: with cf 4, a roll of 5
		// fails, 3 hits and 0 is a critical hit; since cf is never below 0, a roll of 0 is always
		// critical.
		int cf = unit.CombatFactor(combatDomain, unitRole, true, 0) + extraModifier;

		if (cf < 0)
			cf = 0;
		else if (cf > GM.sc.DiceMaxValue)
			cf = GM.sc.DiceMaxValue;

		if (diceValue > cf)
			return AttackResultType.Fail;

		if (diceValue == 0)
			return AttackResultType.CriticalHit;

		return AttackResultType.Hit;
	}

	public static CountDictionary<Unit> computeLosses(UnitStack hits, UnitStack targets)
	{
		if (hits.isNullOrEmpty() || targets.isNullOrEmpty())
			return new CountDictionary<Unit>();

		// round 1
		UnitStack hitsCavUnits1 = new UnitStack(hits);
		// Hitters are split into four disjoint groups in order: air cavalry or anti-cavalry, other
		// air units, remaining cavalry or anti-cavalry, and everything else. Each removal keeps a
		// unit out of the later groups.
		UnitStack hitsAntiCav1 = hitsCavUnits1.NewStackWith(u => u.HasCombatDomain(DomainType.Air) &&
																(u.Role == UnitRoleType.Cavalry || u.IsAntiCavalry));
		hitsCavUnits1.remove(hitsAntiCav1);

		UnitStack hitsAir1 = hitsCavUnits1.withCombatDomain(DomainType.Air);
		hitsCavUnits1.remove(hitsAir1);

		UnitStack hitsAllCav1 = hitsCavUnits1.NewStackWith(u => u.Role == UnitRoleType.Cavalry || u.IsAntiCavalry);
		hitsCavUnits1.remove(hitsAllCav1);

		UnitStack hitsOtherUnits = new UnitStack(hitsCavUnits1);

		UnitStack targetsCavUnits2 = new UnitStack(targets);
		// Targets are split the same way: air-moving cavalry, then other air-moving units, then
		// cavalry, then the rest.
		UnitStack targetsAir2 = targetsCavUnits2.NewStackWith(u => u.HasMoveDomain(DomainType.Air) && u.Role == UnitRoleType.Cavalry);
		targetsCavUnits2.remove(targetsAir2);

		UnitStack targetsCavOnLand2 = targetsCavUnits2.withMoveDomain(DomainType.Air);
		targetsCavUnits2.remove(targetsCavOnLand2);

		UnitStack targetsAllCav2 = targetsCavUnits2.NewStackWith(u => u.Role == UnitRoleType.Cavalry);
		targetsCavUnits2.remove(targetsAllCav2);

		UnitStack targetsOtherUnits2 = new UnitStack(targetsCavUnits2);

		// round 1 calc
		CountDictionary<Unit> losses = computeLosses(hitsAntiCav1, hitsAir1, targetsAir2, targetsCavOnLand2) +
										computeLosses(hitsAllCav1, hitsOtherUnits, targetsAllCav2, targetsOtherUnits2);

		// Clears the virtual hits left by distributeHits so the next calculation starts from the
		// targets' actual steps.
		targets.execute(delegate (Unit u) {
			u.ResetVirtualHits();
		});

		return losses;
	}
	#endregion


	#region Private methods
	private static CountDictionary<Unit> computeLosses(UnitStack hitsCavUnits, UnitStack hitsOtherUnits, UnitStack targetsCavUnits, UnitStack targetsOtherUnits)
	{
		CountDictionary<Unit> losses = new CountDictionary<Unit>();

		if (hitsCavUnits == null || hitsOtherUnits == null || targetsCavUnits == null || targetsOtherUnits == null)
			return losses;

		int remainingExtraHits = 0;

		// Cavalry hits go to cavalry targets first. Any hits they could not place carry over to
		// the other targets together with the other hits.
		losses += distributeHits(targetsCavUnits, hitsCavUnits.count, HitDistributionStep.Start);
		remainingExtraHits = hitsCavUnits.count - losses.Sum;

		losses += distributeHits(targetsOtherUnits, hitsOtherUnits.count + remainingExtraHits, HitDistributionStep.Start);

		// Example: 5 cavalry and 4 other hits with 6 losses placed leave 3, and ceil(3 / 2) = 2
		// are sent back to the cavalry targets.
		remainingExtraHits = hitsCavUnits.count + hitsOtherUnits.count - losses.Sum;

		//some losses remained, they will be equally distributed among target cav units and the other hit units that can be hit by cavalry
		if (remainingExtraHits > 0)
		{
			//plus index losses all cav units lose the extra hit so we need to divide the hits two times
			remainingExtraHits = (int)Math.Ceiling(remainingExtraHits / 2f);
			losses += distributeHits(targetsCavUnits, remainingExtraHits, HitDistributionStep.Start);
		}

		return losses;
	}

	public static UnitStack criticalHitsAndPanicTests(UnitStack criticalShooters, UnitStack target, 
												ref Dictionary<Unit, int> panicTests)
	{
		// select units that can take panic (check: alive, not in panic and can panic)
		UnitStack panicableUnits = target.NewStackWith(unit => !unit.IsDead && !unit.IsInPanic && canPanic(unit));

		// assign criticals
		UnitStack criticalPanicUnits = new UnitStack();

		// Critical tests run first and record their panicked units in panicTests, so the hit-count
		// test below skips those units.
		criticalPanicUnits.AddStack(criticalHitsTest(criticalShooters, panicableUnits, ref panicTests));

		panicableUnits = panicableUnits.withoutPanicked();
		criticalPanicUnits.AddStack(panicTest(panicableUnits, ref panicTests));

		return criticalPanicUnits;
	}

	private static UnitStack criticalHitsTest(UnitStack toDistribute, UnitStack target, ref Dictionary<Unit, int> panicTests)
	{
		UnitStack panicUnits = new UnitStack();

		if (!toDistribute.isNullOrEmpty() && !target.isNullOrEmpty())
		{
			int toDistributeCount = toDistribute.count;
			// Only units on their last step with morale of at most 1 can be chosen by a critical
			// shooter.
			UnitStack targetUnits = target.NewStackWith(unit => !unit.IsDead && !unit.IsInPanic && canPanic(unit) &&
				unit.Morale(true) <= 1 && unit.StepsCurrent == 1);

			for (int i = 0; i < toDistributeCount && targetUnits.count > 0; i++)
			{
				Unit critShotUnit = toDistribute[i];
				// Each shooter picks one random eligible unit whose move domain matches its first
				// combat domain. A unit that panics is removed from the pool; one that passes is
				// not recorded and can be picked again.
				UnitStack stack = targetUnits.withMoveDomain(critShotUnit.CombatDomains()[0]);
				if (!stack.isNullOrEmpty())
				{
					Unit unitTested = stack.randomUnit();
					
					if (unitTested != null && !panicTests.ContainsKey(unitTested))
					{
						int resultTest;
						if (panicTest(unitTested, out resultTest))
						{
							panicUnits.addUnit(unitTested);
							targetUnits.remove(unitTested);

							panicTests.Add(unitTested, resultTest);
						}
					}
				}
			}
		}
		return panicUnits; // critical test don't have effects in steps loss
	}

	private static UnitStack panicTest(UnitStack target, ref Dictionary<Unit, int> tests)
	{
		// A unit is tested if it was hit this round at least as many times as its morale or its
		// current steps.
		UnitStack unitsHit = target.NewStackWith(unit => !unit.IsDead && !unit.IsInPanic && canPanic(unit) &&
				unit.RoundHitCounter > 0 && (unit.RoundHitCounter >= unit.Morale(true) || unit.RoundHitCounter >= unit.StepsCurrent));

		UnitStack panicUnits = new UnitStack();

		for (int i = 0; i < unitsHit.count; i++)
		{
			Unit unit = unitsHit[i];

			if (!tests.ContainsKey(unit))
			{
				int resultTest;
				if (panicTest(unit, out resultTest))
					panicUnits.addUnit(unit);
				// Unlike the critical pass, every result is recorded, whether the unit panicked or
				// not.
				tests.Add(unit, resultTest);
			}
		}

		return panicUnits;
	}

	private static bool panicTest(Unit unit, out int modifiedDice)
	{
		int die = SystemUtil.randomRange(0, GM.sc.DiceMaxValue); // 1 dice roll

		int diceIncrements = 0;

		if (unit.IsAltered)
			diceIncrements++;

		if (unit.RoundHitCounter >= unit.StepsCurrent)
			diceIncrements++;

		// Example: a roll of 3 for an altered unit hit down to its current steps gives 2
		// increments; with DiceScale 1 that makes 5, which panics at morale 2 (threshold 4) but
		// not at morale 3 (threshold 6).
		modifiedDice = (int)(die + diceIncrements * GM.sc.DiceScale);

		return modifiedDice >= 2 * unit.Morale(false) * GM.sc.DiceScale;
	}

	public static UnitStack assignPanics(UnitStack target, int num)
	{
		UnitStack panicUnits = new UnitStack();
		
		UnitStack targetStack = target.NewStackWith(u => !u.IsDead && !u.IsInPanic && canPanic(u));

		// If num covers every eligible unit, all of them panic. Otherwise the lowest-morale units
		// go first, with random picks among ties until num is used up.
		if (num >= targetStack.count)
		{
			panicUnits = new UnitStack(targetStack);
		}
		else
		{
			int numPanic = num;
			while (numPanic > 0 && targetStack.count > 0)
			{
				UnitStack withMinMorale = targetStack.withMorale(targetStack.moraleMin(true), true);

				UnitStack removed;

				if (numPanic >= withMinMorale.count)
					removed = withMinMorale;
				else
					removed = withMinMorale.removeRandom(numPanic);

				panicUnits.AddStack(removed);

				targetStack.remove(removed);

				numPanic -= removed.count;
			}
		}

		return panicUnits;
	}

	public static List<Region> ComputeAttackRegions(Region battleRegion, UnitStack attackerUnits, bool includeAirUnits)
	{
		List<Region> res = new List<Region>();

		if (battleRegion == null || attackerUnits.isNullOrEmpty())
			return res;

		int count = attackerUnits.count;
		for (int i=0; i< count; i++)
		{
			Unit unit = attackerUnits[i];

			if (!includeAirUnits && unit.MainMoveDomain == DomainType.Air)
				continue;

			RegionList path = unit.LastMovementPath;
			
			if (path == null || path.Count < 2)
				continue;

			// The second-to-last region of the movement path is the one the unit attacked from.
			// Units with shorter paths are skipped, and each source region is listed once.
			Region source = path[path.Count - 2];

			if (source != null && !res.Contains(source))
				res.Add(source);
		}

		return res;
	}

	public static Dictionary<RegionConnection, UnitStack> ComputeAttackerConnections(Region battleRegion, UnitStack attackerUnits, bool includeAirUnits)
	{
		if (battleRegion == null || attackerUnits.isNullOrEmpty())
			return null;

		Dictionary<RegionConnection, UnitStack> attackerConnections = new Dictionary<RegionConnection, UnitStack>();
		int count = attackerUnits.count;
		for (int i = 0; i < count; i++)
		{
			Unit unit = attackerUnits[i];

			if (!includeAirUnits && unit.MainMoveDomain == DomainType.Air)
				continue;

			RegionList path = unit.LastMovementPath;

			if (path == null || path.Count < 2)
				continue;

			// Units are grouped by the connection between the battle region and their source
			// region; units whose source has no connection are left out.
			RegionConnection connection = battleRegion.connectionWith(path[path.Count - 2]);

			if (connection != null)
			{
				if (attackerConnections.ContainsKey(connection))
					attackerConnections[connection].addUnit(attackerUnits[i]);
				else
					attackerConnections.Add(connection, new UnitStack(attackerUnits[i]));
			}
		}

		return attackerConnections;
	}

	public static RegionConnection computeDefenderModifier(Dictionary<RegionConnection, UnitStack> attackerConnections)
	{
		if (attackerConnections.isNullOrEmpty())
			return null;

		CountDictionary<RegionConnection> countDict = new CountDictionary<RegionConnection>();

		foreach (RegionConnection connection in attackerConnections.Keys)
		{
			// Each connection is weighted by the current steps of the attackers that used it.
			if (countDict.ContainsKey(connection))
				countDict[connection] += attackerConnections[connection].stepsCurrent;
			else
				countDict.Add(connection, attackerConnections[connection].stepsCurrent);
		}

		int total = countDict.Sum;

		Dictionary<RegionConnection, int> sortedDictionary = countDict.GetSortedDescendingValue();
		List<RegionConnection> keysOrdered = sortedDictionary.Keys.ToList();

		//only one connection used by attackers
		if (keysOrdered.Count == 1 || (float)sortedDictionary[keysOrdered[0]] / (float)total >= 0.5f)
			return keysOrdered[0];

		//attackers have used at least two connection and the top two have the same amount of attacking force
		if ((float)sortedDictionary[keysOrdered[0]] / (float)total >= 0.3f && (float)sortedDictionary[keysOrdered[1]] / (float)total >= 0.3f)
			return keysOrdered[0];
		
		return keysOrdered.Last();
	}

	private static CountDictionary<Unit> distributeHits(UnitStack stack, int hits, HitDistributionStep step)
	{
		CountDictionary<Unit> losses = new CountDictionary<Unit>();

		if (stack.isNullOrEmpty() || hits<1)
			return losses;

		UnitStack distributableStack = new UnitStack(stack);

		// Start runs three passes: units that take hits first, then units with neither flag, then
		// units that take hits last. Each pass only gets the hits the earlier passes could not
		// place.
		if (step == HitDistributionStep.Start)
		{
			CountDictionary<Unit> losses1 = distributeHits(stack, hits, HitDistributionStep.First);
			int remainingHits1 = losses1.Sum;
			//if the hits have been fulfilled return the result of this step
			if (remainingHits1 == hits)
				return losses1;

			CountDictionary<Unit> losses2 = distributeHits(stack, hits - remainingHits1, HitDistributionStep.Normal);
			int remainingHits2 = losses2.Sum;
			//if the hits have been fulfilled return the summatory of the losses of the two last steps
			if (remainingHits1 + remainingHits2 == hits)
				return losses1 + losses2;

			CountDictionary<Unit> losses3 = distributeHits(stack, hits - remainingHits1 - remainingHits2, HitDistributionStep.Last);

			//this way all the hits are fulfilled, so return the summatory lossesy of all the steps
			return losses1 + losses2 + losses3;
		}

		switch (step)
		{
			case HitDistributionStep.First:
				distributableStack = distributableStack.NewStackWith(uf => uf.TakesHitsFirst);
				break;
			case HitDistributionStep.Normal:
				distributableStack = distributableStack.NewStackWith(un => !un.TakesHitsFirst && !un.TakesHitsLast);
				break;
			case HitDistributionStep.Last:
				distributableStack = distributableStack.NewStackWith(ul => ul.TakesHitsLast);
				break;
		}

		// Each unit is listed once per virtual current step, plus one extra for a heavy unit that
		// has not avoided a step hit. Drawing and removing random entries means a unit never takes
		// more hits than its entries. Example: a heavy unit with 2 steps gets 3 entries.
		List<Unit> units = new List<Unit>();
		int distributableCount = distributableStack.count;
		for (int i=0; i< distributableCount; i++)
		{
			Unit unit = distributableStack[i];
			int unitSteps = unit.StepsCurrentVirtual;

			//Extra HIT DIE. Heavy Units require an Extra HIT Die whenever in Battle, Escape (Enter), Assault, Bombardment (attacking).
			if (unit.IsHeavy && !unit.HasAvoidedStepHit)
				unitSteps++;

			for (int j = 0; j < unitSteps; j++)
				units.Add(distributableStack[i]);
		}

		// The loop stops when hits run out or no entries remain, so losses.Sum can be lower than
		// the hits requested.
		for (; hits > 0 && units.Count > 0; hits--)
		{
			int random = SystemUtil.randomRange(0, units.Count - 1);
			Unit unit = units[random];

			unit.TakeVirtualHit(1);

			losses.Increment(unit, 1);

			units.RemoveAt(random);
		}

		return losses;
	}
	#endregion

	#region direct UI calc
	public static float rolePower(BattleController bc, BattleRole role)
	{
		if (bc == null)
			throw new ArgumentNullException();

		if (role == BattleRole.Both)
			return rolePower(bc, BattleRole.Attacker) + rolePower(bc, BattleRole.Defender);

		if (role == BattleRole.None)
			return 0;
		
		// Only units on the field, counted without pursuit, add their power index.
		UnitStack units = onBattleField(bc.CombatUnits(role), false);

		if (units.isNullOrEmpty())
			return 0;

		float power = 0;

		int count = units.count;
		for (int i = 0; i < count; i++)
		{
			Unit u = units[i];
			power += u.PowerIndex(bc.Domain, role);
		}

		return power;
	}
	#endregion
}
