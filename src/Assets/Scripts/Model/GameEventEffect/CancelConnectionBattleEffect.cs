/*
 * Cancels the effect of the attacker's region connections whose natural type is listed in
 * connectionTypes. canBeAppliedImpl requires a battle that still accepts non-pursuit cards and at
 * least one matching attacker connection. applyImpl collects every matching connection and hands
 * the list to the battle controller.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CancelConnectionBattleEffect : GameEventEffect
{
	public List<NaturalType> connectionTypes { get; protected set; }

	public CancelConnectionBattleEffect()
	{
		connectionTypes = null;

		canBeAppliedInBattle = true;
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		if (bc == null || !bc.CanPlayNonPursuitCards)
		{
			return false;
		}
		
		List<RegionConnection> conns = bc.GetAttackerConnections();

		if (connectionTypes == null || ListUtil.isNullOrEmpty(conns))
		{
			return false;
		}

		return ListUtil.Contains<RegionConnection>(conns, c => connectionTypes.Contains(c.naturalType));
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		// applyImpl depends on canBeAppliedImpl having confirmed that bc, connectionTypes and the
		// connection list are non-null.
		List<RegionConnection> conns = bc.GetAttackerConnections().FindAll(c => connectionTypes.Contains(c.naturalType));
		bc.CancelConnectionsEffect(conns);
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

		// Values that do not parse fall back to None.
		connectionTypes = ParserUtil.CreateEnumList<NaturalType>(paramsDict, "connectionTypes", NaturalType.None);
		
		return true;
	}
}
