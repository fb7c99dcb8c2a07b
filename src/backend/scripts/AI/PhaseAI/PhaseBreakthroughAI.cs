/*
 * Chooses where a stack goes on a breakthrough. It keeps the neighbours of regionFrom that the
 * phase lists as valid and that no unit in the stack has on its last movement path. It then
 * returns the first of the current player's AI highest-scored regions among them. Null or empty
 * input, or no qualifying neighbour, returns regionFrom itself.
 */
using System.Linq;
using System.Collections.Generic;

public class PhaseBreakthroughAI : PhaseAI {
	protected PhaseBreakthrough pPhase {
		get;
		set;
	}

	public PhaseBreakthroughAI (PhaseBreakthrough phaseBreakthrough) {
        pPhase = phaseBreakthrough;
		GLV.log ("\n+++++++++++++++ PHASE BREAKTHROUGH AI +++++++++++++++\n");
	}

	public Region breakthrough (ScenarioController sController, Region regionFrom, UnitStack stack) {
		if (null == regionFrom || Util.isNullOrEmpty (stack)) {
			return regionFrom;
		}
		
		// This runs before the neighbour checks, so the stack's move is reset even when the method
		// then returns regionFrom.
		stack.resetMove ();
		
		List<Region> connectedRegions = regionFrom.connectedRegions.ToList ();
		if (ListUtil.isNullOrEmpty (connectedRegions)) {
			return regionFrom;
		}
		
		connectedRegions = connectedRegions.Where (region => pPhase.validRegions.Contains (region)).ToList ();
		List<Unit> units = stack.ToList ();
		// A region is dropped if even one unit's last movement path contains it.
		connectedRegions = connectedRegions.Where (region => !units.Any (unit => unit.LastMovementPath.contains (region))).ToList ();
		List<Region> choices = sController.Players.current.aiMind.getHighestScoredRegion (stack, connectedRegions);
		if (ListUtil.isNullOrEmpty (choices)) {
			return regionFrom;
		}
		
		return choices [0];
	}
}
