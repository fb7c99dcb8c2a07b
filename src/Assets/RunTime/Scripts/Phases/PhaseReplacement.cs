using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;

public class PhaseReplacement : Phase
{
#region - properties -
	//Region -> replaceable units inside
	//computed during canExecute.
	protected Dictionary<Region, UnitStack> pReplaceablePerRegion;
#endregion
#region - public & override methods -
	public override bool canExecute(ScenarioController sController)
	{
		if (!base.canExecute(sController))
		{
			return false;
		}

		//using the replacements object allows to choose which replacement pool the phase should activate from.
		int replacements = sController.Players.current.nationSide.replacements;

		computeReplaceableUnits(sController);

		bool phaseActive = replacements > 0 && pReplaceablePerRegion.isNotEmpty();
		// When the phase will not run and the accumulate rule is off, unusable replacements are
		// discarded at once.
		if(!phaseActive && replacements > 0 && !sController.Current.sRule_accumulateReplacements)
		{
			sController.Players.current.nationSide.setReplacements(0);
		}

		return phaseActive;
	}

	//called in resetPhases()
	//It's called on (re)launch scenario.
	public override void resetImpl(bool loading = false)
	{
		initSceneName = SharedData.guiPhaseScenePrefix + this.GetType().ToString();
		showNextPhaseButton = false;
		type = GamePhaseType.Replacement;
		name = SharedData.phaseNames[type];
		isAIPlayable = false;
		//what should be displayed instead of remaining time
		cancelInitScene = false;
	}

	//Towards the AI controller, actions to call when the phase begins.
	public override bool execute(ScenarioController sController)
	{
		if (!base.execute(sController))
		{
			return false;
		}

		//always reattach supply centers before replacements
		//it is more flexible : can be called after each relevant phase in case units are destroyed
		PhaseSupply pSupply = sController.Phases.getPhase(GamePhaseType.Supply) as PhaseSupply;
		if (pSupply != null && pSupply.isActive(sController))
		{
			// Supply is refreshed first so the supply-dependent filter in computeReplaceableUnits
			// sees the current state.
			pSupply.updateSupplyState(sController, false, true);
		}

		computeReplaceableUnits(sController);

		return true;
	}

#region Robot Brain

	public override bool executeAI(ScenarioController sController, Map map)
	{
		if (!base.executeAI(sController, map))
		{
			return false;
		}

		NationSide currentSide = GM.currentSide;

		// The cast throws if the purchase phase is of another type; a missing phase makes this
		// return false.
		var phasePurchase =
			(PhasePurchase) sController.Phases.getPhase(GamePhaseType.Purchase);
		if (null == phasePurchase)
		{
			return false;
		}

		//Get units to replace by combining both sources:
		//- Purchase phase: manual units to reinforce
		//- This phase: units to replace
		//Merge these sources into a single UnitStack.
		UnitStack unitsToReplace = new UnitStack();
		if (phasePurchase.UnitsToReplace != null)
		{
			unitsToReplace.AddStack(phasePurchase.UnitsToReplace);
		}

		UnitStack replaceableUnits = new UnitStack();

		foreach (KeyValuePair<Region, UnitStack> pair in
				pReplaceablePerRegion)
		{
			replaceableUnits.AddStack(pair.Value);
		}

		StringBuilder sb = new StringBuilder();
		sb.AppendLine(string.Format("Available replacements: {0}", currentSide.replacements));
		
		//We do not want to fill this stack with other units now.
		unitsToReplace.removeAll(unit => !replaceableUnits.contains(unit));

		if (unitsToReplace.neededReplacements() < currentSide.replacements)
		{
			// E.g. 10 replacements with 6 needed by the kept units leaves 4 for the rest.
			int amout = currentSide.replacements - unitsToReplace.neededReplacements();

			//Stack to fill merged of both stacks.
			UnitStack subUnitsList = new UnitStack(replaceableUnits);

			//Remove units that are already in reinforcement.
			subUnitsList.removeAll(unit => unitsToReplace.contains(unit));
			if (subUnitsList.neededReplacements() <= amout)
			{
				unitsToReplace.AddStack(subUnitsList);
			}
			else
			{
				// When the remaining units need more than is left, they are ranked by power index
				// before firstUnits(amout) picks from the front.
				subUnitsList.sortByPowerIndex(DomainType.None, BattleRole.Attacker, false);
				unitsToReplace.AddStack(subUnitsList.firstUnits(amout));
			}
		}

		var totalCount = unitsToReplace.count;
		GLV.log("PHASE REPLACEMENT IA");
		for (int i = 0; i < totalCount; ++i)
		{
			if (currentSide.replacements <= 0)
			{
				break;
			}
			Unit unit = unitsToReplace[i];

			int amount = System.Math.Min(currentSide.replacements, unit.NeededReplacements());
			// A unit with StepValueForReplacements of -1 takes only its full need. If less is
			// left, it is skipped, and later units in the loop may still be served.
			if (amount < unit.NeededReplacements() && unit.StepValueForReplacements == -1)
			{
				Debug.Log("Skipping replacement for " + unit.name);
				continue;
			}
			unit.AddReplacements(amount);
			sb.AppendLine(string.Format("Unit {0} receives {1} replacements", L.str(unit.name), amount));
			currentSide.addReplacements(-amount);
		}

        return true;
	}

#endregion

	public override bool endExecute(ScenarioController sController)
	{
		if (!base.endExecute(sController))
		{
			return false;
		}

		if (pReplaceablePerRegion.isNotEmpty())
		{
			foreach (var pair in pReplaceablePerRegion)
			{
				foreach (Unit unit in pair.Value)
				{
					unit.ValidateReplacements();
				}
			}
			// Cleared so ReplaceableUnits recomputes on its next call.
			pReplaceablePerRegion = null;
		}

		// keeping the original German behaviour, there should
		// not be any repair between turn if the accumulate replacement
		// rule is not activated.
		if (!sController.Current.sRule_accumulateReplacements)
		{
			// Leftover replacements are lost between turns unless the accumulate rule is on.
			GM.currentSide.setReplacements(0);
		}

		return true;
	}

#endregion
#region - private & protected methods -

	private void computeReplaceableUnits(ScenarioController sController)
	{
		pReplaceablePerRegion = new Dictionary<Region, UnitStack>();

		List<Region> allRegions = sController.Regions.toList;
		int count = allRegions.Count;

		UnitStack temp = null;

		for (int i = 0; i < count; i++)
		{
			//We must take into account the region supply for pickable units.
			bool supplyAvailable = allRegions[i].suppliesCurrentSide();

			temp = replaceableUnits(
				allRegions[i].unitsAllied(sController.Players.current.nationSide, true),
				supplyAvailable);

			// Only regions with at least one replaceable unit get an entry, so an empty map means
			// nothing to replace.
			if (!Util.isNullOrEmpty(temp))
			{
				pReplaceablePerRegion[allRegions[i]] = new UnitStack(temp);
			}
		}
	}

	public Dictionary<Region, UnitStack> ReplaceableUnits(ScenarioController sController)
	{
		if (pReplaceablePerRegion == null)
		{
			computeReplaceableUnits(sController);
		}
		// This is a new dictionary, but its UnitStack values are the same objects as the cached
		// ones.
		return new Dictionary<Region, UnitStack>(pReplaceablePerRegion);
	}

	public static UnitStack replaceableUnits(UnitStack stack, bool supplyAvailable)
	{
		if (stack == null)
		{
			// Never returns null; a null stack gives an empty one.
			return new UnitStack();
		}

		UnitStack filteredStack = stack
			.unpacked()
			.weakened()
			.NewStackWith(u => !u.NoReplacements &&
							   !u.IsDead &&
							   u.PoolStatus == UnitStatusType.On_Map &&
							   (u.MainMoveDomain == DomainType.Land || u.InsideHost)).withCategory(UnitCategoryType.Combat);

		// Without supply, units that depend on supply cannot be replaced.
		if (!supplyAvailable)
		{	
			filteredStack = filteredStack.NewStackWith(u => !u.IsSupplyDependant);
		}

		return filteredStack;
	}
#endregion
}
