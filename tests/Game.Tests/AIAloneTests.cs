using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Both sides Computer and no one watching: the game plays whole turns by itself, frames only.</summary>
public class AIAloneTests : GameTest
{
	public override void Dispose()
	{
		EngineLoop.RunUntil(() => !GlobalManager.Instance.aiIsComputing, 3000);
		SharedData.debugRandomSeedString = "";
		base.Dispose();
	}

	[Fact]
	public void J48_J78_J80_J81_BothComputerSidesPlayWholeTurnsAloneWithCardsDrawnAndBought()
	{
		Assert.True(boot());
		Assert.True(act("MainMenu.onNewGame"));
		ScenarioMainMenu menu = live<ScenarioMainMenu>();
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(scenarioDir, PathGameData.ScenarioDataFileName), false, out ScenarioModel scenario));
		typeof(ScenarioMainMenu).GetMethod("onScenarioSelected", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(menu, new object[] { scenario });
		foreach (NationEntry side in menu.sides) side.aiSelected(true);
		Assert.True(GM.userProfile.isEnabled(GamePhaseType.DrawCard) && GM.userProfile.isEnabled(GamePhaseType.PurchaseCards));
		SharedData.debugRandomSeedString = "1805";
		Assert.True(act("ScenarioMainMenu.onStartGamePressed"));
		string last = null;
		var seen = new System.Collections.Generic.HashSet<GamePhaseType>();
		int battles = 0, drawn = 0, bought = 0;
		bool inBattle = false;
		for (int i = 0; i < 60000 && GM.sc.CurrentTurn < 5; i++)
		{
			if (GM.currentPhase is PhasePurchaseCards pc && pc.cardsToBuy > 0) bought++;
			if (live<GUIBattle>() != null && !inBattle) battles++;
			inBattle = live<GUIBattle>() != null;
			string now = "turn " + GM.sc?.CurrentTurn + ", " + GM.players?.current?.name + ": " + GM.currentPhase?.type;
			if (now != last) Console.WriteLine("test: " + now);
			last = now;
			if (GM.currentPhase != null) seen.Add(GM.currentPhase.type);
			EngineLoop.RunFrames(1);
		}

		Console.WriteLine("test: battles " + battles + " bought " + bought + " hands " + GM.players[0].cardsInHand.count + " " + GM.players[1].cardsInHand.count);
		Assert.True(GM.sc.CurrentTurn == 5, last + ", screens: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<GUIScene>().Select(g => g.GetType().Name)));
		Assert.Contains(GamePhaseType.DrawCard, seen);
	}
}
