using System;

/// <summary>
/// The computer player's aerial moves: planned when the aerial movement phase starts (after the naval moves and battles),
/// then handed to the phase for execution.
/// </summary>
public class PhaseAerialMovementAI : PhaseAI {
	protected PhaseAerialMovement pPhase {
		get;
		set;
	}

	public PhaseAerialMovementAI (PhaseAerialMovement phase) {
		pPhase = phase;
		GLV.log ("\n+++++++++++++++ PHASE AERIAL MOVEMENT AI +++++++++++++++\n");
	}

	/// <summary>
	/// Plans the aerial orders of the current computer player (AI_Mind.updateAerialPhase), then calls onOrdersReady.
	/// </summary>
	public void update (ScenarioController sController, Action onOrdersReady) {
		GamePhaseType phase = (pPhase != null) ? pPhase.type : GamePhaseType.AerialMovement;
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
		runComputation (player.aiMind.updateAerialPhase, onOrdersReady);
	}
}
