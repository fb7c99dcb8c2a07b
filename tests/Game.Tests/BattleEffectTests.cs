using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

/// <summary>J68: battle modifier effects of scenario events (BattleEffectTests.json) that fire when a battle of the shipped
/// scenario starts (Blue's BlueFoot1 and Arden attack Red's RedFoot1 in Ashmoor), and change that battle as they say.</summary>
public class BattleEffectTests
{
	/// <summary>
	/// CallerFilePath finds the JSON next to this source file whatever the working folder.
	/// </summary>
	static string dataFile([CallerFilePath] string here = "") { return Path.Combine(Path.GetDirectoryName(here), "BattleEffectTests.json"); }

	/// <summary>A battle of the battle tests, in its own user folder (not a test class of its own).</summary>
	class Game : BattleTests
	{
		/// <summary>The battle in Ashmoor with these shots, the events of a section of the test file added as the scenario's
		/// events file would add them; the battle is launched from the battle list and its events fire.</summary>
		public BattleController launch(string section, params int[] dice)
		{
			battleInAshmoor(dice);
			events(section);
			Assert.True(act("BattleListEntry.launchBattle"));
			EngineLoop.RunFrames(60);
			Assert.Equal(region("Ashmoor"), battle.Region);
			return battle;
		}
		/// <summary>The same for Blue's BlueFoot2 assaulting Red's RedFoot2 in the Ironhold fortress (hills).</summary>
		public BattleController assault(string section, params int[] dice)
		{
			fortressBesieged();
			forceShots(dice);
			// The events are loaded after the siege and the forced shots are set up but before the
			// launch, because they fire when the battle starts.
			events(section);
			Assert.True(act("FortressAssaultListEntry.LaunchBattleConfirmed"));
			EngineLoop.RunFrames(60);
			Assert.True(battle.IsFortressAssault);
			return battle;
		}
		void events(string section)
		{
			string tmp = Path.Combine(userDir, section + ".json");
			var root = System.Text.Json.JsonDocument.Parse(File.ReadAllText(dataFile())).RootElement;
			File.WriteAllText(tmp, root.GetProperty(section).GetRawText());
			Assert.True(GM.events.fromDictionary(ParserUtil.Load(tmp), false));
			// The events are linked to the scenario's models before the battle can fire them.
			GM.events.updateIdModels(GM.sc, false);
		}
		public void fight() { act("GUIBattle.onFightClicked"); }
		public void toTheEnd() { fightToTheEnd(); }
		public static Unit u(string name) { return unit(name); }
		public static new Region region(string name) { return BattleTests.region(name); }
		public static Region where(Unit x) { return at(x); }
	}

	static Unit u(string name) { return Game.u(name); }

	[Fact]
	public void J68_AttackChangesOfAUnitAndOfASideChangeTheHitsOfTheSameDice()
	{
		// without the cards Blue's 5 misses (combat factor 3), Red's 3 hits (4 behind the river); Blue's unit +2 makes the 5 a
		// hit, Red's side -2 on land makes the 3 a miss
		using var g = new Game();
		BattleController bc = g.launch("attack", 5, 3);
		// The unit's +2 on top of combat factor 3 gives 5, enough for Blue's 5 to hit.
		Assert.Equal(5, u("BlueFoot1").CombatFactor(DomainType.Land, BattleRole.Attacker));
		g.fight();
		Assert.Equal(1, u("RedFoot1").StepsCurrent);
		Assert.Equal(2, u("BlueFoot1").StepsCurrent);
	}

	[Fact]
	public void J68_ARetreatEffectMakesItsSideLeaveTheBattleBeforeAShot()
	{
		using var g = new Game();
		BattleController bc = g.launch("retreat", 0, 0);
		Assert.True(bc.VoluntaryRetreat);
		g.toTheEnd();
		Assert.Equal(BattleRole.Defender, bc.Winner());
		Assert.Empty(bc.Dices);
		Assert.Equal(Game.region("Westmark"), Game.where(u("BlueFoot1")));
		Assert.Equal(2, u("BlueFoot1").StepsCurrent);
	}

	[Fact]
	public void J68_TheOpponentShootsFirstAndTheBattleHasTheRoundsTheEffectSets()
	{
		// Red fires first: the 0 is Red's hit, the 6 Blue's miss; one round, where the battle would have a second (BattleTests)
		using var g = new Game();
		BattleController bc = g.launch("rounds", 0, 6);
		SystemUtil.initRNG(3);		// no panic (BattleTests)
		g.fight();
		Assert.Equal(1, u("BlueFoot1").StepsCurrent);
		Assert.Equal(2, u("RedFoot1").StepsCurrent);
		// The battle ends after round 1, with the retreat phase reached.
		Assert.Equal(1, bc.CurrentRound.number);
		Assert.Equal(BattlePhaseType.Retreat, bc.CurrentBattlePhase);
	}

	[Fact]
	public void J68_ExtraLossesOnTheOpponentAndCancelledLossesOfTheOwnSide()
	{
		// both hit: Red loses its step and one more (eliminated), Blue's loss is cancelled
		using var g = new Game();
		BattleController bc = g.launch("losses", 0, 0);
		g.fight();
		// Red's unit is either dead or gone from the map.
		Assert.True(u("RedFoot1").IsDead || u("RedFoot1").PoolStatus != UnitStatusType.On_Map);
		Assert.Equal(2, u("BlueFoot1").StepsCurrent);
	}

	[Fact]
	public void J68_MoraleChangesOfASideAndOfAUnit()
	{
		// both miss: only the side's -20 battle morale demoralizes Blue; RedFoot1's morale is 2 higher
		using var g = new Game();
		BattleController bc = g.launch("morale", 5, 5);
		// The unit's +2 shows as the gap between Morale(true) and Morale(false).
		Assert.Equal(u("RedFoot1").Morale(false) + 2, u("RedFoot1").Morale(true));
		SystemUtil.initRNG(3);
		g.fight();
		Assert.Equal(2, u("BlueFoot1").StepsCurrent);
		Assert.Equal(BattleRole.Attacker, bc.DemoralizedRole);
	}

	[Fact]
	public void J68_LossesInflictedBeforeTheBattleFallOnTheOpponentWithTheFirstShots()
	{
		using var g = new Game();
		BattleController bc = g.launch("inflict", 5, 5);
		SystemUtil.initRNG(3);
		g.fight();
		Assert.Equal(1, u("RedFoot1").StepsCurrent);
		Assert.Equal(2, u("BlueFoot1").StepsCurrent);
	}

	[Fact]
	public void J68_AnExtraBattleRollGivesAMissedShotASecondTry()
	{
		// Blue's 5 misses, its second try (0) hits, Red's 5 misses; without it the 0 would be Red's hit
		using var g = new Game();
		g.launch("rolls", 5, 0, 5);
		SystemUtil.initRNG(3);
		g.fight();
		Assert.Equal(1, u("RedFoot1").StepsCurrent);
		Assert.Equal(2, u("BlueFoot1").StepsCurrent);
	}

	[Fact]
	public void J68_TheBattleVictoryPointsGetTheAddedValueThenTheMultiplier()
	{
		// Blue wins as in BattleTests.J51: Red lost one step more and was eliminated (2 VP), (2 + 1) x 2
		using var g = new Game();
		BattleController bc = g.launch("vp", 0, 0, 0, 6);
		g.toTheEnd();
		Assert.Equal(BattleRole.Attacker, bc.Winner());
		Assert.Equal(6, bc.VictoryPoints(BattleRole.Attacker));
		Assert.Equal(6, StatisticManager.Instance.statisticBattle(GM.sc.CurrentTurn, GM.currentPlayer, DomainType.Land).Single().battleVP);
	}

	[Fact]
	public void J68_TheOpponentsZeroesHitItsOwnUnits()
	{
		// Blue's 5 misses, Red's 0 hits its own unit
		using var g = new Game();
		g.launch("friendly", 5, 0);
		SystemUtil.initRNG(3);
		g.fight();
		Assert.Equal(1, u("RedFoot1").StepsCurrent);
		Assert.Equal(2, u("BlueFoot1").StepsCurrent);
	}

	[Fact]
	public void J68_TheDefendersTerrainBonusIsIgnored()
	{
		// the garrison's 5 hits with the fortress and the hills (BattleTests), misses without the hills
		using var g = new Game();
		g.assault("terrain", 5, 5);
		// The garrison's factor of 4 no longer counts the hills, so its 5 misses.
		Assert.Equal(4, u("RedFoot2").CombatFactor(DomainType.Land, BattleRole.Defender));
		g.fight();
		Assert.Equal(2, u("BlueFoot2").StepsCurrent);
	}

	[Fact]
	public void J68_TheRiverCrossedByTheAttackGivesTheDefenderNoBonus()
	{
		// Red's 4 hits with the river's +1 (first test), misses without it
		using var g = new Game();
		g.launch("river", 5, 4);
		// Without the river's +1 Red's factor is 3, so its 4 misses; in the first test it was 4.
		Assert.Equal(3, u("RedFoot1").CombatFactor(DomainType.Land, BattleRole.Defender));
		SystemUtil.initRNG(3);
		g.fight();
		Assert.Equal(2, u("BlueFoot1").StepsCurrent);
	}

	[Fact]
	public void J68_ForcedDiceAreTheShotsRolls()
	{
		using var g = new Game();
		// No dice are passed in, so the shots roll the dice the section's events force: 0, then
		// the scenario's highest value.
		BattleController bc = g.launch("dice");
		SystemUtil.initRNG(3);
		g.fight();
		Assert.Equal(new[] { 0, GM.sc.DiceMaxValue }, bc.Dices.Take(2));
		Assert.Equal(1, u("RedFoot1").StepsCurrent);
		Assert.Equal(2, u("BlueFoot1").StepsCurrent);
	}

	[Fact]
	public void J68_ALeaderSurvivalRollModifierDecidesTheLeadersFate()
	{
		// Blue wins with a step lost (BattleTests.J51): its leader's survival rolls, 20 worse, fail both
		using var g = new Game();
		g.launch("leader", 0, 0, 0, 6);
		g.toTheEnd();
		Assert.NotEqual(UnitStatusType.On_Map, u("Arden").PoolStatus);
	}

	[Fact]
	public void J68_ALeaderWithoutSurvivalRollStaysWhateverTheModifier()
	{
		using var g = new Game();
		g.launch("noroll", 0, 0, 0, 6);
		g.toTheEnd();
		Assert.Equal(UnitStatusType.On_Map, u("Arden").PoolStatus);
		Assert.Equal(2, u("Arden").StepsCurrent);
	}

	[Fact]
	public void J68_AZeroRolledByAFightingUnitIsACriticalHitWhosePanicTestCanBreakAOneStepUnitOfLowMorale()
	{
		// BlueFoot1, down to one step, has morale 1 in this battle; round 1: both miss and it holds; round 2: Red's 0 is a
		// critical hit, its loss cancelled, and BlueFoot1 fails the critical hit's panic test (seeded roll)
		using var g = new Game();
		BattleController bc = g.launch("critical", 5, 5, 5, 0);
		Unit foot = u("BlueFoot1");
		// Takes a step off BlueFoot1 before the fight, making it a one-step unit.
		GM.units.HitUnit(foot, UnitDamageCause.DisbandPenalty, Guid.Empty, 1, false);
		Assert.Equal(1, foot.Morale(true));
		Assert.Equal(4, u("RedFoot1").CombatFactor(DomainType.Land, BattleRole.Defender));
		// Seed 7 fixes the outcome of the panic tests in both rounds.
		SystemUtil.initRNG(7);
		g.fight();
		Assert.False(foot.IsInPanic);
		g.fight();
		// The four forced dice are rolled in order: 5 and 5 in round 1, then 5 and 0.
		Assert.Equal(new[] { 5, 5, 5, 0 }, bc.Dices.Take(4));
		Assert.Equal(1, foot.StepsCurrent);
		Assert.True(foot.IsInPanic);
	}
}
