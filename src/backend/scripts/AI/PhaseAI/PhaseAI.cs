using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Base of the computer player's logic for one phase: the phase's properties read from the AI profile file (aiProfil.json, one entry
/// per GamePhaseType) and the AI computations run outside the main thread
/// </summary>
public class PhaseAI {
	/// <summary>
	/// The phase whose properties are loaded.
	/// </summary>
	public GamePhaseType phaseType {
		get;
		protected set;
	}

	/// <summary>
	/// The properties of the phase in the AI profile (null if the profile has none).
	/// </summary>
	protected Dictionary<string, object> pProperties {
		get;
		set;
	}

	/// <summary>
	/// Loads the properties of the phase from the AI profile.
	/// </summary>
	/// <param name="phase">Phase.</param>
	/// <param name="sController">S controller.</param>
	public virtual void updateProperties (GamePhaseType phase, ScenarioController sController) {
		phaseType = phase;
		pProperties = null;
		try {
			pProperties = AI.getProperties (phase, sController);
		} catch (Exception e) {
			Debug.LogWarning ("[PhaseAI] no AI profile properties for " + phase.ToString () + ": " + e.Message);
		}

		if (pProperties != null) {
			fromDictionary (pProperties);
		}
	}

	/// <summary>
	/// Reads the phase properties; subclasses read their own keys.
	/// </summary>
	protected virtual bool fromDictionary (Dictionary<string, object> parser) {
		return parser != null;
	}

	/// <summary>
	/// The phase is over for the AI: the loaded properties are released.
	/// </summary>
	public virtual void endExecute () {
		pProperties = null;
		phaseType = GamePhaseType.None;
	}

	/// <summary>
	/// Runs an AI computation on its own thread, then calls onOver on the main thread (at once if no frame loop runs the wait).
	/// </summary>
	protected void runComputation (Action<Action<float, string>> computation, Action onOver) {
		if (computation == null) {
			onOver?.Invoke ();
			return;
		}

		bool over = false;
		AIComputationThread thread = new AIComputationThread (progress => {
			try {
				computation (progress);
			} catch (Exception e) {
				Debug.LogError ("[PhaseAI] " + phaseType.ToString () + " computation failed: " + e);
			}
		});
		thread.onOverEvent += () => over = true;

		OrderAI orderAI = OrderAI.Instance;
		if (orderAI == null) {
			computation (null);
			onOver?.Invoke ();
			return;
		}
		thread.Start ();
		orderAI.StartCoroutine (waitComputation (() => over, onOver));
	}

	private IEnumerator waitComputation (Func<bool> isOver, Action onOver) {
		while (!isOver ()) {
			yield return null;
		}
		onOver?.Invoke ();
	}
}
