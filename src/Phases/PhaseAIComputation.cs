/*
 * Runs the computer player's AI on a background thread and shows a HUD progress panel while it
 * works. canExecute admits the phase only for a computer player outside a tutorial. execute raises
 * the global computing flag, opens the HUD, initializes OrderAI on first use and starts the thread
 * on the player's aiMind.update. Progress events feed the HUD bar and completion clears the flag,
 * but only the HUD closing fires onAutoPass. executeAI calls aiMind.update directly with null
 * instead.
 */
using UnityEngine;

public class PhaseAIComputation : Phase {
	
	public override void resetImpl(bool loading = false) {
		type = GamePhaseType.AIComputation;
		name = SharedData.phaseNames[type];

		showTitle = false;
		isAIPlayable = true;
		showNextPhaseButton = false;
	}
	
	public override bool canExecute(ScenarioController sController) {
		if(!base.canExecute(sController)) {return false;}

		return (sController.Players.current.isComputer && !sController.Current.tutorial);
	}
	
	public override bool Init(ScenarioController sController) {
		if(!base.Init(sController))
		{return false;}

		return true;
	}
	
	public override bool execute(ScenarioController sController) {
		if(!base.execute(sController))
		{return false;}

		GlobalManager.Instance.aiIsComputing = true;
		// The phase advances from this HUD closing callback, not from the thread's completion
		// event.
		GSM.hud.showAIComputation(true, onAIComputationHUDClosing);

		if(!OrderAI.Instance.initialized)
		{
			OrderAI.Instance.init();
		}

		AIComputationThread toRun = new AIComputationThread(sController.Players.current.aiMind.update);
		toRun.onOverEvent += onComputationOver;
		toRun.onProgressEvent += onComputationProgress;
		// Zeroed before the thread starts and again when the HUD closes.
		StatisticManager.pathFindingTimer = 0;
		toRun.Start();
		
		return true;
	}

	private void onComputationOver()
	{
		GlobalManager.Instance.aiIsComputing = false;
	}

	private void onComputationProgress(float progress, string msg)
	{
		GSM.hud.setAIComputationProgress(progress);
	}

	private void onAIComputationHUDClosing() {
		onAutoPass?.Invoke();
		StatisticManager.pathFindingTimer = 0;
	}

	public override bool executeAI(ScenarioController sController, Map map) {
		if(!base.executeAI(sController, map))
		{return false;}
		
		sController.Players.current.aiMind.update(null);
		
		return true;
	}

	public override bool applyMapModification(Map map) {
		if(!base.applyMapModification(map))
		{return false;}
		
		// Player input stays off for the whole computation; endExecute turns it back on.
		map.setUserInteractions(false);

		return true;
	}
	
	public override bool endExecute(Map map) {
		if(!base.endExecute(map))
		{return false;}
		
		map.setUserInteractions();

		return true;
	}
	
	public override bool endExecute(ScenarioController sController) {
		if(!base.endExecute(sController))
		{return false;}
		
		return true;
	}
}
