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
		// Clears the seed the test set before the start press, so it does not carry into the next
		// test.
		EngineLoop.RunUntil(() => !GlobalManager.Instance.aiIsComputing, 3000);	// the AI thread reads the game: let it end first
		SharedData.debugRandomSeedString = "";
		base.Dispose();
	}

	/// <summary>
	/// Every side set to Computer in the side set-up, the card phases left on; no screen is clicked: the next-phase
	/// buttons pass by themselves for the Computer (the profile's AI auto pass), the drawn cards are collected by the AI.
	/// </summary>
	[Fact]
	public void J48_J77_J81_BothComputerSidesPlayFourTurnsAloneDrawingCardsAndFighting()
	{
		Assert.True(boot());
		Assert.True(act("MainMenu.onNewGame"));
		ScenarioMainMenu menu = live<ScenarioMainMenu>();
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(scenarioDir, PathGameData.ScenarioDataFileName), false, out ScenarioModel scenario));
		// Called by reflection, with public and non-public flags, because the selection handler
		// may be non-public; the menu's sides come from this scenario.
		typeof(ScenarioMainMenu).GetMethod("onScenarioSelected", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(menu, new object[] { scenario });
		foreach (NationEntry side in menu.sides) side.aiSelected(true);
		// The draws assertion at the end needs both card phases on; with either off it could never
		// hold.
		Assert.True(GM.userProfile.isEnabled(GamePhaseType.DrawCard) && GM.userProfile.isEnabled(GamePhaseType.PurchaseCards));
		SharedData.debugRandomSeedString = "1805";
		Assert.True(act("ScenarioMainMenu.onStartGamePressed"));
		string last = null;
		int battles = 0, draws = 0;
		// -1 marks a player not yet seen, so their first hand count is never taken for a draw.
		int[] hands = { -1, -1 };
		// Four whole turns end when turn 5 begins; 60000 frames is only a cap so a stuck game
		// fails instead of hanging.
		for (int i = 0; i < 60000 && GM.sc.CurrentTurn < 5; i++)
		{
			// Null-conditionals because phases and players can be null while the game loads; the
			// string changes only when the turn, player or phase does.
			string now = "turn " + GM.sc?.CurrentTurn + ", " + GM.players?.current?.name + ": " + GM.currentPhase?.type;
			if (now != last) Console.WriteLine("test: " + now);
			// Counted once per entry into a Battle phase, not once per frame spent in it.
			if (now != last && GM.currentPhase?.type == GamePhaseType.Battle) battles++;
			last = now;
			// Only the first two players are looked at, and only while a phase exists.
			for (int p = 0; GM.currentPhase != null && p < 2; p++)
			{
				int hand = GM.players[p].cardsInHand.count;
				// A hand that grows during a DrawCard phase counts as one draw, even if several
				// cards arrive in one frame.
				if (hands[p] >= 0 && hand > hands[p] && GM.currentPhase.type == GamePhaseType.DrawCard) draws++;
				hands[p] = hand;
			}
			EngineLoop.RunFrames(1);
		}
		// On failure the message gives the last turn, player and phase, and the screens still
		// open.
		Assert.True(GM.sc.CurrentTurn == 5, last + ", screens: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<GUIScene>().Select(g => g.GetType().Name)));
		Assert.True(GM.players.currentIsFirst());
		Assert.True(battles > 0);
		Assert.True(draws >= 2, "draws " + draws);	// each side drew its deck's card on turn 1
	}

	/// <summary>The auto pass is the Computer's only: a human's screen waits for their click, however long.</summary>
	[Fact]
	public void AHumansScreenDoesNotPassByItself()
	{
		Assert.True(startNewGame());
		Assert.True(GM.players.current.isHuman);
		Assert.True(EngineLoop.RunUntil(() => GM.phases.currentPhaseType == GamePhaseType.DrawCard, 300));	// its begin-turn screen passes by itself
		// At most ten rounds of 30 frames to get past the drawn card and any pre-phase card play;
		// if the button never shows, the assertion below fails.
		for (int i = 0; i < 10 && !live<HUD>().nextPhaseButton.gameObject.activeInHierarchy; i++)
		{
			EngineLoop.RunFrames(30);
			if (live<GUICards>().prePhaseCardPlay) act("GUICards.stopPrePhaseCardPlay");	// its card kept
			else act("key Return");	// the drawn card collected
		}
		EngineLoop.RunFrames(10);
		Assert.True(live<HUD>().nextPhaseButton.gameObject.activeInHierarchy);
		GamePhaseType phase = GM.phases.currentPhaseType;
		EngineLoop.RunFrames(600);	// twenty seconds, four times the auto pass delay
		// The phase must be unchanged and the button still shown after the wait.
		Assert.Equal(phase, GM.phases.currentPhaseType);
		Assert.True(live<HUD>().nextPhaseButton.gameObject.activeInHierarchy);
	}
}
