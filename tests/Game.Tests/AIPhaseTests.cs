using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Computer's own phases: reinforcements, replacements, card targets, breakthrough.</summary>
public class AIPhaseTests : GameTest
{
	static GUIScene screen => UnityEngine.Object.FindObjectsOfType<GUIScene>().FirstOrDefault(g => g.isPhaseScene);
	static Unit unit(string name) => GM.units.First(u => u.name == "SK_Unit_" + name);
	static Region region(string name) => GM.regions.toArray.First(r => r.name == "SK_Region_" + name);

	/// <summary>A new game of the shipped scenario; the named side is played by the Computer, the other by a human.</summary>
	void start(string computer)
	{
		Assert.True(startNewGame());
		foreach (Player p in GM.players.players) p.playerType = PlayerType.Human;
		Player ai = GM.players.players.Single(p => p.name == "SK_Player_" + computer);
		ai.playerType = PlayerType.Computer;
		EngineLoop.RunFrames(10);
	}

	/// <summary>The human's answer (the Computer's turn runs by itself: only its screens are closed).</summary>
	void answer()
	{
		HUD hud = live<HUD>();
		if (live<GUIMessageBox>() != null) act("GUIMessageBox.onOkButton");
		else if (screen != null) act(screen.GetType().Name + ".onNextPhase");
		else if (live<GUICards>().prePhaseCardPlay) act("GUICards.stopPrePhaseCardPlay");
		else if (hud.nextPhaseButton.gameObject.activeInHierarchy) hud.nextPhaseButton.OnPointerClick(null);
		else act("key Return");
		EngineLoop.RunFrames(10);
	}
	bool answerUntil(Func<bool> cond, int max = 60)
	{
		for (int i = 0; i < max && !cond(); i++) answer();
		return cond();
	}

	[Fact]
	public void J79_TheComputersScheduledReinforcementArrivesInItsTurn()
	{
		start("Red");
		Unit guard = unit("RedGuard");
		Assert.Equal(UnitStatusType.Not_Available, guard.PoolStatus);
		Assert.True(answerUntil(() => GM.currentPlayer.name == "SK_Player_Red" && GM.phases.currentIsAfter(GamePhaseType.Reinforcements), 200));
		Assert.Equal(UnitStatusType.On_Map, guard.PoolStatus);
		Assert.Equal("SK_Region_Redfield", GSM.map.regionFor(guard).name);
	}

	[Fact]
	public void J79_TheComputerSpendsItsReplacementOnItsDepletedUnit()
	{
		start("Blue");
		Unit foot = unit("BlueFoot1");
		GM.units.HitUnit(foot, UnitDamageCause.DisbandPenalty, Guid.Empty, 1, false);
		Assert.Equal(1, foot.StepsCurrent);
		Assert.True(answerUntil(() => GM.phases.currentIsAfter(GamePhaseType.Replacement), 200));
		Assert.Equal(2, foot.StepsCurrent);
	}
}
