/// <summary>
/// Runs a strategic bombing in which an attacker stack fires on a defender stack in one region and
/// domain, using BattleController's shooting-turn machinery. Because the constructor is private,
/// instances come from TryCreateBombingController. bombing() gives strategic bombers a temporary
/// combat-factor bonus tied to GamePhaseType.AerialBombing and logs both forces. It then loops shot
/// by shot until no shooting unit remains and removes the bonus by that phase before returning a
/// StatisticBattle built from the controller.
/// </summary>
public class BombingController : BattleController
{
	public static bool TryCreateBombingController(UnitStack attackers, UnitStack defenders, Region inRegion, DomainType inDomain, out BombingController outBc)
	{
		outBc = null;

		// A bombing needs one concrete domain, so All and None are refused along with null inputs.
		if (attackers == null || defenders == null || inRegion == null || inDomain == DomainType.All || inDomain == DomainType.None)
			return false;

		var bc = new BombingController(attackers, defenders, inRegion, inDomain);

		// The defender stack may be empty, but an attacker with no units yields no controller.
		if (bc.Attacker == null || bc.Defender == null || Util.isNullOrEmpty(bc.AttackerUnits))
			return false;

		outBc = bc;

		return true;
	}

	private BombingController(UnitStack attackers, UnitStack defenders, Region region, DomainType domain) : base(attackers, defenders, region, domain, true)
	{
	}

	//Battle Phases

	public StatisticBattle bombing()
	{
		// Added before the shooting loop and removed after it, so the bonus lasts only for this
		// bombing.
		updateBombingBonus();

		//Prepare logging... specific to bombings
		if (SharedData.debugMode)
			Logger = new FileLogger(PathGameData.PathToLogDir, $"Bombing {L.str(Region.name)} - {Domain.ToString()} - {L.str(NationSide(BattleRole.Attacker).DisplayName)} VS {L.str(Region.nationSide == null ? (Region.nation == null ? "No Nation" : Region.nation.name) : Region.nationSide.DisplayName)}.txt");

		Log($"\n *** BATTLE IN REGION {L.str(Region.name)} / DOMAIN {Domain.ToString()} *** \n");

		Log($"\n *** NATION {L.str(NationSide(BattleRole.Attacker).DisplayName)} ({BattleRole.Attacker.ToString()}) *** \n");

		//Logging of gaming bonus
		Log($"\n --- BONUS --- \n");

		var count = BonusList(BattleRole.Attacker) == null ? 0 : BonusList(BattleRole.Attacker).count;
		for (var i = 0; i < count; i++)
			Log($" - {BonusList(BattleRole.Attacker)[i].description} {BonusList(BattleRole.Attacker)[i].valueAsInt()}\n");

		//Logging the possible leader of attacking forces
		Log($"\n --- LEADER --- \n");

		var leader = CombatLeader(BattleRole.Attacker);
		if (leader != null)
			Log($"\t - Unit {L.str(leader.name),-15} - FC {leader.CombatFactor(DomainType.Air, BattleRole.Attacker, true),2} ({leader.CombatFactor(DomainType.Air, BattleRole.Attacker, false),2}) - Moral {leader.Morale(true),2} ({leader.Morale(false),2}) - Can fight {leader.IsLeaderInDomain(Domain),-5} - Role {leader.Role.ToString(),-15} - Category {leader.Category.ToString(),-7} - Fighter {leader.IsAirInterceptor,-5} - AA {leader.IsAntiAircraft}");

		//Logging of ally unit participating to the fightings
		Log($"\n --- UNITS --- \n");

		UnitStack fightingUnits = CombatUnits(BattleRole.Attacker, true);

		count = fightingUnits.count;
		for (var f = 0; f < count; f++)
		{
			Log($"\t {f,2}.- Unit {L.str(fightingUnits[f].name),-15} - Steps {fightingUnits[f].StepsCurrent}/{fightingUnits[f].StepsMax} - FC {fightingUnits[f].CombatFactor(DomainType.Air, BattleRole.Attacker, true),2} ({fightingUnits[f].CombatFactor(DomainType.Air, BattleRole.Attacker, false),2}) - Moral {fightingUnits[f].Morale(true),2} ({fightingUnits[f].Morale(false),2}) - Can fight {fightingUnits[f].CanFightInDomain(Domain),-5} - Role {fightingUnits[f].Role.ToString(),-15} - Category {fightingUnits[f].Category.ToString(),-7} - Fighter {fightingUnits[f].IsAirInterceptor,-5} - AA {fightingUnits[f].IsAntiAircraft}");
			var modificators = fightingUnits[f].ModificatorsWithEffect(ModificatorEffectType.BombingCFModifier);

			var modifCount = modificators.count;
			for (var m = 0; m < modifCount; m++)
				Log($"\t\t + Bonus {modificators[m].toString()}");
		}

		//Fights Phases

		Log($"\n *** PHASE ROUND BATTLE *** \n");

		//round of shooting
		var diceValue = 0;
		var result = AttackResultType.None;
		// The same defender combat stack is the target of every hit in the loop.
		var targetsUnitCount = CombatUnits(BattleRole.Defender, true); //Attention target is a subset of defender force

		while (!NoMoreShootingUnit)
		{
			var shooterUnit = CurrentShootingUnit();

			// Each shot rolls between 0 and GM.sc.DiceMaxValue, and AttackResultForCurrentUnit
			// turns the roll into a result.
			diceValue = SystemUtil.randomRange(0, GM.sc.DiceMaxValue);
			result = AttackResultForCurrentUnit(diceValue);

			var targeted = CurrentTargetedRole;

			// Hit and CriticalHit both lead to one HitStack call here, so a critical hit does no
			// more damage than a normal hit; other results do no damage.
			if (result == AttackResultType.Hit || result == AttackResultType.CriticalHit)
				GM.units.HitStack(targetsUnitCount, UnitDamageCause.Combat, Region.id);
			// ATTENTION HITSTRACK prend en compte la canBeHit des unités, donc unité qui ne peut pas être hit est ignorée...

			Log($"\t {ShootingUnitIndex,2}.- Attacking Unit {L.str(CurrentShootingUnit().name),-15} - Side {ShootingUnitRole().ToString(),-8} - FC {shooterUnit.CombatFactor(DomainType.Land, ShootingUnitRole(), true)} ({shooterUnit.CombatFactor(DomainType.Land, ShootingUnitRole(), false)}) - Moral {shooterUnit.Morale(true)} ({shooterUnit.Morale(false)}) - Dice {diceValue} - Result {result.ToString()}");
			// Called after every shot, hit or not; the loop ends only when NoMoreShootingUnit
			// becomes true.
			OnUnitFired(shooterUnit, result);
		}

		Log($"\n *** PHASE END BATTLE *** \n");

		//Removal of end battle bonus / modifiers
		removeBombingBonus();

		//Create battle report
		StatisticBattle stats = StatisticBattle.getBattleStatistics(this);

		//End log files
		CloseLogFile();

		//Return report
		return stats;
	}

	public void updateBombingBonus()
	{
		UnitStack fightingUnits = CombatUnits(BattleRole.Attacker, true);
		var count = (Util.isNullOrEmpty(fightingUnits)) ? 0 : fightingUnits.count;

		for (var u = 0; u < count; u++)
		{
			// Only strategic bombers get the bonus; other attacking combat units shoot unmodified.
			if (fightingUnits[u].Role == UnitRoleType.StrategicBomber)
			{
				// The bonus equals the unit's CombatFactor(Land, Attacker, false) plus one, so a
				// factor of 3 gives a bonus of 4.
				var mod = new Modificator(
					ModificatorEffectType.BombingCFModifier,
					ModificatorType.Bonus,
					ModificatorDurationType.NextPhase,
					L.str("Unit_Bombing_Bonus_Title"),
					fightingUnits[u].CombatFactor(DomainType.Land, BattleRole.Attacker, false) + 1,
					GamePhaseType.AerialBombing,
					false);

				fightingUnits[u].AddModifier(mod);
			}
		}
	}

	public void removeBombingBonus()
	{
		var LandUnits = CombatUnits(BattleRole.Attacker, true);

		// Strips the AerialBombing-phase modifiers from every attacking combat unit, not only
		// bombers.
		LandUnits.removeModificators(GamePhaseType.AerialBombing, false);
	}

}
