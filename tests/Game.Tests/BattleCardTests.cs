using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

/// <summary>J65/J68 in battle: the human plays battle cards (BattleCardTests.json) from the hand at the battle's card phases —
/// before a round's first shots and before the pursuit — by typed clicks, and their effects change the battle in Ashmoor.</summary>
public class BattleCardTests
{
	/// <summary>
	/// CallerFilePath gives this source file's path at compile time, so the JSON is found next to
	/// it whatever the working folder.
	/// </summary>
	static string dataFile([CallerFilePath] string here = "") { return Path.Combine(Path.GetDirectoryName(here), "BattleCardTests.json"); }

	/// <summary>A battle of the battle tests with a card of the test file in Blue's hand.</summary>
	class Game : BattleTests
	{
		public Card card;
		public BattleController launch(string section, params int[] dice)
		{
			battleInAshmoor(dice);
			// The section is written to a file of its own in the user folder, because
			// ParserUtil.Load reads from a path.
			string tmp = Path.Combine(userDir, section + ".json");
			var root = System.Text.Json.JsonDocument.Parse(File.ReadAllText(dataFile())).RootElement;
			File.WriteAllText(tmp, root.GetProperty(section).GetRawText());
			Assert.True(GM.cards.fromDictionary(ParserUtil.Load(tmp), false));
			// The new cards are linked to the scenario's models before the card is looked up by
			// id.
			GM.cards.updateIdModels(GM.sc, false);
			// The card's id is taken from the first entry of the section's "cards" list.
			card = GM.sc.Cards[CoreModel.idFromDictionary((Dictionary<string, object>)((List<object>)ParserUtil.Load(tmp)["cards"])[0])];
			// The card goes into the hand before the battle is launched, so it is there at the
			// first card phase.
			GM.players.current.cardsInHand.addCard(card);
			Assert.True(act("BattleListEntry.launchBattle"));
			EngineLoop.RunFrames(60);
			return battle;
		}
		/// <summary>The card taken from the shown hand and dropped on the play zone.</summary>
		public void play()
		{
			Assert.True(card.IsPlayable, card.ReasonNotPlayable);
			act("CardView#" + card.name + ".OnPointerDown null");	// shows the hand
			act("CardView#" + card.name + ".OnPointerDown null");	// takes the card
			act("CardView#" + card.name + ".OnPointerUp null");	// drops it on the play zone
			EngineLoop.RunFrames(60);
			// A card that has been played is no longer in the hand.
			Assert.False(GM.players.current.cardsInHand.contains(card));
		}
		public void fight() { act("GUIBattle.onFightClicked"); }
		public void toTheEnd() { fightToTheEnd(); }
		public static Unit u(string name) { return unit(name); }
		/// <summary>
		/// new hides BattleTests' protected helpers with public ones that the outer test class can
		/// call.
		/// </summary>
		public static new Region region(string name) { return BattleTests.region(name); }
		public static new Region at(Unit x) { return BattleTests.at(x); }
	}

	[Fact]
	public void J65_ABattleCardPlayedBeforeTheFirstShotsMakesAMissAHit()
	{
		// Blue's 5 misses with combat factor 3 (BattleEffectTests); the card's +2 makes it a hit; Red's 5 misses
		using var g = new Game();
		BattleController bc = g.launch("attack", 5, 5);
		// Before the first shots the non-pursuit card phase is open.
		Assert.True(bc.CanPlayNonPursuitCards);
		Assert.Equal(3, Game.u("BlueFoot1").CombatFactor(DomainType.Land, BattleRole.Attacker));
		g.play();
		Assert.False(bc.CanPlayNonPursuitCards);	// the round's card phase is over: the fight button waits
		Assert.Equal(5, Game.u("BlueFoot1").CombatFactor(DomainType.Land, BattleRole.Attacker));
		SystemUtil.initRNG(3);
		g.fight();
		Assert.Equal(1, Game.u("RedFoot1").StepsCurrent);
		Assert.Equal(2, Game.u("BlueFoot1").StepsCurrent);
	}

	[Fact]
	public void J65_APursuitCardPlayedBeforeThePursuitMakesItsShotAHit()
	{
		// as BattleTests.ARoutedDefenderRetreatsToItsOwnRegion, Red is routed; the card lets BlueFoot1 pursue (it cannot
		// otherwise) and its +2 makes the pursuit 5 a hit: RedFoot1 loses its last step
		using var g = new Game();
		BattleController bc = g.launch("pursuit", 0, 0, 5, 5);
		SystemUtil.initRNG(5);
		// Before the round, a pursuit card cannot be played yet.
		Assert.False(g.card.IsPlayable);	// no pursuit card before the round
		g.fight();
		Assert.Equal(BattlePhaseType.Pursuit, bc.CurrentBattlePhase);
		Assert.True(bc.CanPlayPursuitCards);
		g.play();
		Assert.True(Game.u("RedFoot1").IsDead);
		g.toTheEnd();
		Assert.Equal(BattleRole.Attacker, bc.Winner());
	}

	[Fact]
	public void J65_ACancelPursuitCardOfTheRoutedSideSparesItThePursuit()
	{
		// as BattleTests.ASideWhoseUnitsAllPanicIsRoutedAndRetreatsWhereItCameFrom, Blue is routed; RedFoot1 may pursue (as with
		// a card of Red's) and its 0 would kill BlueFoot1's last step
		using var g = new Game();
		BattleController bc = g.launch("cancel", 5, 0, 0);
		SystemUtil.initRNG(1);
		g.fight();
		Assert.Equal(BattleRole.Attacker, bc.RoutedRole);
		// Gives the defender the right to pursue, as a card of Red's would, so that the cancel
		// card has a pursuit to cancel.
		bc.AddModifier(new Modificator(ModificatorEffectType.BattleAllCUCanPursue, ModificatorType.Bonus, ModificatorDurationType.NextPhase,
			"pursue", 0, GamePhaseType.Battle, null, false), BattleRole.Defender);
		g.play();
		Assert.Equal(1, Game.u("BlueFoot1").StepsCurrent);
		g.toTheEnd();
		Assert.Equal(BattleRole.Defender, bc.Winner());
		Assert.Equal(Game.region("Westmark"), Game.at(Game.u("BlueFoot1")));
	}
}
