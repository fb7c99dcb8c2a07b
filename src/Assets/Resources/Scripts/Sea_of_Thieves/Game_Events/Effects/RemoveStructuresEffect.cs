using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports the targeted structures as removed after emptying them. Units go to the capital's
/// reinforcements, or are killed if the structure is under siege.
/// </summary>
public class RemoveStructuresEffect : GameEventEffect
{
	// Instance
	public RemoveStructuresEffect() : base()
	{
		this.possibleTargetTypes = new List<GameEventEffectTargetType>()
		{
			GameEventEffectTargetType.Structures
		};
	}		

	// Returns false if cannot currently be applied for game state reasons, although they may become applicable in the future
	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		// Reject if it has pending targeting requests
		if (this.structureSelection == null)
			return false;

		// Immediately select all seleciton targets and reject if there are none
		this.targets = this.structureSelection.structures().toList;

		// targets is set during the check and used unchanged by applyImpl.
		if (ListUtil.isNullOrEmpty(this.targets))
			return false;

		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		// Prepare for effects
		List<GEEFeedback> feedbacks = new List<GEEFeedback>();
		List<Reinforcement> teleports = new List<Reinforcement>();
		List<SideResourcesTension> resChanges = new List<SideResourcesTension>();
		// Reject if no scenario
		if (sc == null)
			return null;

		// Process each structure
		UnitStackList savedUnits;
		List<Structure> structs = this.targets as List<Structure>;
		Structure structure;

		// SIMPLE UNITS (TO BE REMOVED): Set every stack in simple structures as moving to reinforcements
		savedUnits = new UnitStackList();
		for (int i = 0; i < structs.Count; i++)
		{
			structure = structs[i] as Structure;
			if (structure != null && !Util.isNullOrEmpty(structure.ToStack))
			{
				// Keep units if already under siege because it will result in losses
				if (structure.HasSiege(true))
				{
					// A besieged stack goes straight to savedUnits, so it is killed below instead
					// of teleported.
					savedUnits.addStack(structure.ToStack);
				}
				// Move back to reinforcements if there is no siege
				else
				{
					// Units that cannot be teleported are also added to savedUnits through the ref
					// argument.
					List<Reinforcement> reinfs = Reinforcement.CreateTeleportationsToCapital(
					structure.ToStack,
					true, true,
					this.evt, sc, ref savedUnits);

					// Move back to reinforcements
					if (!ListUtil.isNullOrEmpty(reinfs))
						teleports.AddRange(reinfs);
				}
			}
		}

		// Remove unconvertable stack from game and add a feedback
		if (savedUnits.stackCount > 0)
		{
			for (int i = 0; i < savedUnits.stackCount; i++)
			{
				UnitStack stack = savedUnits[i];
				if (stack != null)
				{
					// Kill unit and add feedback
					List<GEEFeedback> killFeedbacks = this.killUnits(sc, stack);
					if (killFeedbacks != null)
						feedbacks.AddRange(killFeedbacks);
				}
			}
		}

		// Add teleportation feedback
		if (!ListUtil.isNullOrEmpty(teleports))
		{
			// One TeleportUnits feedback per reinforcement.
			for (int i = 0; i < teleports.Count; i++)
			feedbacks.Add(new GEEFeedback(GEEFeedbackType.TeleportUnits,
				new List<Reinforcement>() { teleports[i] }, this));
		}

		// Add feedabck of converting the structures
		feedbacks.Add(new GEEFeedback(GEEFeedbackType.RemoveStructures, structs, this));
		return feedbacks;
	}
}
