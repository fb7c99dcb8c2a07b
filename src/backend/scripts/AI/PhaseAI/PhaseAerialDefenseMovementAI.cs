using System;

/// <summary>
/// The computer player's aircraft moves back to defend regions: planned when the aerial defense movement phase starts (after the ground battles),
/// then handed to the phase for execution.
/// </summary>
public class PhaseAerialDefenseMovementAI : PhaseAI {
	protected PhaseAerialDefenseMovement pPhase {
		get;
		set;
	}

	public PhaseAerialDefenseMovementAI (PhaseAerialDefenseMovement phase) {
		pPhase = phase;
		GLV.log ("\n+++++++++++++++ PHASE AERIAL DEFENSE MOVEMENT AI +++++++++++++++\n");
	}

	/// <summary>
	/// Plans the aerial defense orders of the current computer player (AI_Mind.updateAerialDefensePhase), then calls onOrdersReady.
	/// </summary>
	public void update (ScenarioController sController, Action onOrdersReady) {
		GamePhaseType phase = (pPhase != null) ? pPhase.type : GamePhaseType.AerialDefenseMovement;
		updateProperties (phase, sController);

		Player player = (sController != null) ? sController.Players.current : null;
		if (player == null || !player.isComputer || player.aiMind == null) {
			onOrdersReady?.Invoke ();
			return;
		}

		if (!OrderAI.Instance.initialized) {
			OrderAI.Instance.init ();
		}
		AI.clearOrders (phase);
		runComputation (player.aiMind.updateAerialDefensePhase, onOrdersReady);
	}
}
