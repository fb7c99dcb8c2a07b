using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Effect on structures that have a ConvertInto. Where the replacement loses airport or port
/// status, the air or sea units there go to the capital's reinforcements. The affected regions are
/// reported in the feedback.
/// </summary>
public class ConvertStructuresEffect : GameEventEffect
{
	public ConvertStructuresEffect()
	{
		possibleTargetTypes = new List<GameEventEffectTargetType>()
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
		List<Structure> candidates = this.structureSelection.structures().toList;

		// Remove those that cannot be converted
		candidates.RemoveAll((Structure s) => s.ConvertInto == null);
		// targets is set during the check, so applyImpl works on the filtered list from the last
		// canBeApplied call.
		this.targets = candidates;

		if (ListUtil.isNullOrEmpty(this.targets))
			return false;

		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		// Prepare for effects
		List<GEEFeedback> feedbacks = new List<GEEFeedback>();
		List<Reinforcement> teleports = new List<Reinforcement>();

		// Container to store converted units
		UnitStackList savedUnits = new UnitStackList();

		// Set every stack in non-convertible structures as moving to reinforcements
		// All valid structure set to converted as well

		Region region, region2;
		Structure strct, strct2;

		// Holds only regions whose structure passed both checks below; this list is the
		// ConvertedStructures payload.
		List<Region> convRegions = new List<Region>();
		for (int i = 0; i < this.targets.Count; i++)
		{
			strct = this.targets[i] as Structure;
			if (strct != null && strct.ConvertInto != null)
			{
				strct2 = strct.ConvertInto;
				region = sc.Regions.withStructure(strct);
				region2 = sc.Regions.withStructure(strct2);

				// Only handle structures on a valid region whose converted structure is not placed yet
				if (region == null || region2 != null)
					continue;

				// Move air units back to reinforcements
				if (strct.IsAirport && !strct2.IsAirport)
				{
					// Only stacks whose main move domain is Air leave; the other units stay.
					var stack = strct.ToStack.withMainMoveDomain(DomainType.Air);
					if (Util.isNotEmpty(stack))
					{
						// Units that cannot be teleported are added to savedUnits through the ref
						// argument, and are killed after the loop.
						List<Reinforcement> reinfs = Reinforcement.CreateTeleportationsToCapital(stack,
							true, true,
							this.evt, sc, ref savedUnits);
						if (!ListUtil.isNullOrEmpty(reinfs))
							teleports.AddRange(reinfs);
					}
				}

				// Move naval units back to reinforcements
				if (strct.IsPort && !strct2.IsPort)
				{
					var stack = strct.ToStack.withMainMoveDomain(DomainType.Sea);
					if (Util.isNotEmpty(stack))
					{
						List<Reinforcement> reinfs = Reinforcement.CreateTeleportationsToCapital(stack,
							true, true,
							this.evt, sc, ref savedUnits);
						if (!ListUtil.isNullOrEmpty(reinfs))
							teleports.AddRange(reinfs);
					}
				}

				// Add region to feedback list
				convRegions.Add(region);
			}
		}

		// Remove unconvertable stack from game and add a feedback
		if (savedUnits.stackCount > 0)
		{
			// Kills run after all teleportations are built, so savedUnits holds leftovers from
			// every structure.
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
			foreach (Reinforcement r in teleports)
			{
				// One TeleportUnits feedback per reinforcement, each wrapped in its own list.
				List<Reinforcement> wrapper = new List<Reinforcement>() { r };
				feedbacks.Add(new GEEFeedback(GEEFeedbackType.TeleportUnits, wrapper, this));
			}
		}

		// Add feedabck of converting the structures
		feedbacks.Add(new GEEFeedback(GEEFeedbackType.ConvertedStructures, convRegions, this));
		return feedbacks;
	}
}
