using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CardTests : GameTest
{
	readonly ITestOutputHelper o;
	public CardTests(ITestOutputHelper o) { this.o = o; }

	static readonly Guid warChest = new Guid("00000000-0000-0000-000c-000000000001");

	/// <summary>A new game up to the human's cards drawn and collected (Return) in the first DrawCard phase.</summary>
	void startAndCollect()
	{
		Assert.True(startNewGame());
		EngineLoop.RunUntil(() => GM.sc.Phases.currentPhaseType == GamePhaseType.DrawCard && GM.sc.Players.current.cardsInHand.count == 2, 600);
		EngineLoop.RunFrames(30);
		act("key Return");
		Assert.Equal(GamePhaseType.DrawCard, GM.sc.Phases.currentPhaseType);
	}

	[Fact]
	public void J65_ACardPlayedFromTheHandAppliesItsEffectAndLeavesTheHand()
	{
		startAndCollect();
		Player blue = GM.sc.Players.current;
		Card card = GM.sc.Cards[warChest];
		Assert.True(card.IsPlayable, card.ReasonNotPlayable);
		int treasury = blue.treasury;
		act("GUICards.OnPlayerHandEvent PLAYED SK_Card_WarChest");
		EngineLoop.RunFrames(60);
		Assert.Equal(treasury + 3, blue.treasury);
		Assert.False(blue.cardsInHand.contains(card));
		Assert.False(blue.deck.contains(card));	// DiscOneShot: out of the game
	}
}
