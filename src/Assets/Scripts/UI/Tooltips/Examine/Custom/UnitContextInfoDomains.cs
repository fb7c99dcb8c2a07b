/*
 * Splits a unit's domains across three domain rows. The first row shows the main move domain with
 * movement, combat and transport. The second and third rows show up to two further combat or
 * leading domains, with combat values only.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitContextInfoDomains : MonoBehaviour
{
	[SerializeField] protected UnitContextInfoDomain domain1;
	[SerializeField] protected UnitContextInfoDomain domain2;
	[SerializeField] protected UnitContextInfoDomain domain3;

	public void Init(Unit unit)
	{
		// First domain
		DomainType type = unit.MainMoveDomain;

		domain1.setDomain(type);

		if (unit.IsImmobile)
		{
			domain1.setImmobile();
		}
		else if (unit.InfiniteMovement || unit.MovePointsLeft > SharedData.unitInfiniteMovementValue)
		{
			domain1.setInfiniteMove();
		}
		else
		{
			domain1.setMoveValue(
				unit.MovePointsLeft, unit.MoveRange, unit.BaseMoveRange
			);
		}

		if (unit.CanFightInDomain(type) || unit.IsLeaderInDomain(type))
		{
			// Each side passes the CombatFactor result with the extra true argument first, then
			// the result without it, as the current and base values.
			domain1.setCombatValues(
				unit.CombatFactor(type, BattleRole.Attacker, true),
				unit.CombatFactor(type, BattleRole.Attacker),
				unit.CombatFactor(type, BattleRole.Defender, true),
				unit.CombatFactor(type, BattleRole.Defender)
			);
		}

		if (ListUtil.isNotEmpty(unit.TransportableDomains))
		{
			domain1.setTransportCapacity(
				unit.TransportCapacity,
				unit.ActualTransportedCost
			);
		}
		
		// Other domains
		List<DomainType> combats;
		if (unit.IsLeader)
		{
			combats = unit.LeadingDomains();
		}
		else
		{
			combats = unit.CombatDomains(true);
		}

		// The main domain is removed so that it is not repeated in the second or third row. Any
		// domains past the third are not shown.
		combats.Remove(type);

		DomainType theDomain;
		if (combats.Count > 0)
		{
			theDomain = combats[0];
			combats.Remove(theDomain);

			domain2.setDomain(theDomain);
			domain2.setCombatValues(
				unit.CombatFactor(theDomain, BattleRole.Attacker, true),
				unit.CombatFactor(theDomain, BattleRole.Attacker),
				unit.CombatFactor(theDomain, BattleRole.Defender, true),
				unit.CombatFactor(theDomain, BattleRole.Defender)
			);
		}

		if (combats.Count > 0)
		{
			theDomain = combats[0];
			combats.Remove(theDomain);

			domain3.setDomain(theDomain);
			domain3.setCombatValues(
				unit.CombatFactor(theDomain, BattleRole.Attacker, true),
				unit.CombatFactor(theDomain, BattleRole.Attacker),
				unit.CombatFactor(theDomain, BattleRole.Defender, true),
				unit.CombatFactor(theDomain, BattleRole.Defender)
			);
		}
	}
}
