using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The Computer's own phases: reinforcements, replacements, card targets, breakthrough.</summary>
public class AIPhaseTests : GameTest
{
	static Unit unit(string name) => GM.units.First(u => u.name == "SK_Unit_" + name);
	static Region region(string name) => GM.regions.toArray.First(r => r.name == "SK_Region_" + name);

	/// <summary>A new game of the shipped scenario; the named side is played by the Computer, the other by a human.</summary>
	void start(string computer, Func<string> copy = null)
	{
		Assert.True(boot());
		Assert.True(act("MainMenu.onNewGame"));
		string dir = copy?.Invoke();
		ScenarioMainMenu menu = live<ScenarioMainMenu>();
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(dir ?? scenarioDir, PathGameData.ScenarioDataFileName), false, out ScenarioModel scenario));
		typeof(ScenarioMainMenu).GetMethod("onScenarioSelected", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(menu, new object[] { scenario });
		foreach (NationEntry side in menu.sides) if (side.player.name == "SK_Player_" + computer) side.aiSelected(true); else side.humanSelected(true);
		// Card drawing's animation waits for a person (as in AITests): switched off through the profile's phase switches.
		foreach (GamePhaseType t in new[] { GamePhaseType.DrawCard, GamePhaseType.PurchaseCards }) GM.userProfile.setEnabled(t, false);
		SharedData.debugRandomSeedString = "1805";
		Assert.True(act("ScenarioMainMenu.onStartGamePressed"));
		Assert.True(EngineLoop.RunUntil(() => live<GameSceneManager>() != null && GM.currentPhase != null, 600));
		Assert.True(GM.players.players.Single(p => p.name == "SK_Player_" + computer).isComputer);
		EngineLoop.RunFrames(10);
	}

	public override void Dispose()
	{
		EngineLoop.RunUntil(() => !GlobalManager.Instance.aiIsComputing, 3000); // the AI thread reads the game: let it end first
		SharedData.debugRandomSeedString = "";
		base.Dispose();
	}

	/// <summary>The human's answer (the Computer's turn runs by itself: only its screens are closed).</summary>
	protected override void answer()
	{
		HUD hud = live<HUD>();
		GUIBattle battle = live<GUIBattle>();
		if (battle != null && !(bool)typeof(GUIBattle).GetField("pOver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(battle)) { }	// the Computer fights
		else if (live<GUIMessageBox>() != null) act("GUIMessageBox.onOkButton");
		else if (screen != null) act(screen.GetType().Name + ".onNextPhase");
		else if (GM.currentPlayer.isComputer) { }
		else if (live<GUICards>().prePhaseCardPlay) act("GUICards.stopPrePhaseCardPlay");
		else if (hud.nextPhaseButton.gameObject.activeInHierarchy) hud.nextPhaseButton.OnPointerClick(null);
		else act("key Return");
		EngineLoop.RunFrames(10);
	}

	[Fact]
	public void J79_TheComputerChoosesWhereAReinforcementArrives()
	{
		// The shipped scenario with Red's reinforcement arriving in a region of Red's choice (Redfield or Ironhold).
		start("Red", () => scenarioCopy(("phases.json", "\"destinationType\": \"OnSpecifiedRegion\", \"destinationRegion\": \"00000000-0000-0000-0006-000000000005\"",
			"\"destinationType\": \"OnUserChoosenRegion\", \"regionChoiceType\": \"PlayerChoice\", \"destinationRegions\": [\"00000000-0000-0000-0006-000000000005\", \"00000000-0000-0000-0006-000000000004\"]")));
		Unit guard = unit("RedGuard");
		Assert.True(answerUntil(() => GM.currentPlayer.name == "SK_Player_Red" && GM.phases.currentIsAfter(GamePhaseType.Reinforcements), 200));
		Assert.Equal(UnitStatusType.On_Map, guard.PoolStatus);	// PhaseReinforcementAI chose its region: no click
		Assert.Contains(GSM.map.regionFor(guard).name, new[] { "SK_Region_Redfield", "SK_Region_Ironhold" });
	}

	[Fact]
	public void J79_TheComputerSpendsItsReplacementOnItsDepletedUnit()
	{
		start("Blue");
		Unit foot = unit("BlueFoot1");
		GM.units.HitUnit(foot, UnitDamageCause.DisbandPenalty, Guid.Empty, 1, false);
		Assert.Equal(1, foot.StepsCurrent);
		NationSide blue = GM.currentSide;
		// Its replacements (its own and those its purchase buys) are spent on the depleted foot in its replacement phase (executeAI).
		int replacements = -1;
		GM.sc.OnCurrentPhaseChangedEvent += () => { if (GM.phases.currentPhaseType == GamePhaseType.Replacement) replacements = blue.replacements; };
		Assert.True(answerUntil(() => GM.phases.currentIsAfter(GamePhaseType.Replacement), 1000));
		Console.WriteLine("test: replacements " + replacements + " -> " + blue.replacements);
		Assert.Equal(blue, GM.currentSide);
		Assert.Equal(2, foot.StepsCurrent);
		Assert.True(replacements > 0 && blue.replacements < replacements);
	}

	/// <summary>BattleTests' won battle in Ashmoor (hot seat), run to the battle screen's end.</summary>
	class WonBattle : BattleTests
	{
		public void fight()
		{
			battleInAshmoor(0, 0, 0, 5);
			act("BattleListEntry.launchBattle");
			for (int i = 0; i < 10 && battle.CurrentBattlePhase != BattlePhaseType.Retreat; i++) Assert.True(act("GUIBattle.onFightClicked"));
		}

		/// <summary>The battle launched with Red, the defender, played by the Computer: its one step of RedFoot1 against BlueFoot1, BlueFoot2 and Arden.</summary>
		public BattleController fightAComputer()
		{
			battleInAshmoor();
			GM.players.players.Single(p => p.name == "SK_Player_Red").playerType = PlayerType.Computer;
			GM.units.HitUnit(unit("RedFoot1"), UnitDamageCause.DisbandPenalty, Guid.Empty, 1, false);
			place(unit("BlueFoot2"), "Ashmoor");
			act("BattleListEntry.launchBattle");
			return battle;
		}
	}

	[Fact]
	public void J81_AfterAWonBattleTheComputerBreaksThroughIntoARegionItChooses()
	{
		using WonBattle b = new WonBattle();
		b.fight();
		// From here Blue is played by the Computer: the breakthrough is its choice (PhaseBreakthroughAI), not a click.
		GM.currentPlayer.playerType = PlayerType.Computer;
		// It never breaks through back along its own move (Westmark, the one region open): as if it had come by another way.
		unit("BlueFoot1").ResetLastMovementPath();
		AI_Mind mind = GM.currentPlayer.aiMind;	// its units' profiles, as its AI computation sets them (AI_Mind.update's first steps)
		mind.behaviour.updateAIProfilesFromDictionary();
		mind.operation.updateUnits();
		Assert.True(act("GUIBattle.onNextPhase"));
		EngineLoop.RunFrames(300);
		Assert.Null(live<GUIPhaseBreakthrough>());
		Assert.Equal(region("Westmark"), GSM.map.regionFor(unit("BlueFoot1")));
		Assert.Equal(GamePhaseType.BattleGroundDetails, GM.phases.currentPhaseType);
	}

	[Fact]
	public void J81_AComputerDefenderRetreatsFromAHumansBattleItCannotWin()
	{
		using WonBattle b = new WonBattle();
		BattleController bc = b.fightAComputer();
		Assert.True(PhaseBattleAI.decideRetreat(bc, bc.Defender));
		Assert.True(bc.VoluntaryRetreat);	// asked at the round's start (GUIBattle.showRound), no click
		Assert.Equal(BattleRole.Attacker, bc.Winner());
	}

	[Fact]
	public void J80_TheComputerChoosesACardEffectsTargetRegion()
	{
		start("Blue");
		// CardTests.json's T_Annex (Blue takes Ashmoor or Ironhold, Blue's choice) in Blue's Income: as the scenario's events file adds it.
		string json = File.ReadAllText(Path.Combine(Path.GetDirectoryName(scenarioDir), "..", "..", "tests", "Game.Tests", "CardTests.json"));
		json = System.Text.Json.JsonDocument.Parse(json.Replace("\"SIDE\"", "\"00000000-0000-0000-0001-000000000001\"").Replace("\"DrawCard\"", "\"Income\"")).RootElement.GetProperty("J66").GetRawText();
		string tmp = Path.Combine(userDir, "J80.json");
		File.WriteAllText(tmp, json);
		Assert.True(GM.events.fromDictionary(ParserUtil.Load(tmp), false));
		GM.events.updateIdModels(GM.sc, false);
		// No click: the phase's events ask the Computer (UserSelectionRequestManager.sendRequestToAI, CardsAI.selectRegions).
		Assert.True(answerUntil(() => GM.phases.currentIsAfter(GamePhaseType.Income), 100));
		Region ashmoor = GM.sc.Regions["SK_Region_Ashmoor"], ironhold = GM.sc.Regions["SK_Region_Ironhold"];
		Assert.Single(new[] { ashmoor, ironhold }, r => r.nationSide == GM.currentSide);
	}
}
