using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Cards and scenario events on a new game of the shipped scenario; test events are read from CardTests.json.</summary>
public class CardTests : GameTest
{
	const string blueId = "00000000-0000-0000-0001-000000000001", redId = "00000000-0000-0000-0001-000000000002";
	static readonly Guid warChest = new Guid("00000000-0000-0000-000c-000000000001");
	static string dataFile([CallerFilePath] string here = "") { return Path.Combine(Path.GetDirectoryName(here), "CardTests.json"); }

	/// <summary>A new game up to the human's cards drawn and collected (Return) in the first DrawCard phase.</summary>
	void startAndCollect()
	{
		Assert.True(startNewGame());
		EngineLoop.RunUntil(() => GM.sc.Phases.currentPhaseType == GamePhaseType.DrawCard && GM.sc.Players.current.cardsInHand.count == 2, 600);
		EngineLoop.RunFrames(30);
		act("key Return");
		Assert.Equal(GamePhaseType.DrawCard, GM.sc.Phases.currentPhaseType);
	}

	/// <summary>The section of CardTests.json, read as the scenario's events or cards file.</summary>
	Dictionary<string, object> section(string name, string side)
	{
		string tmp = Path.Combine(userDir, name + ".json");
		var root = System.Text.Json.JsonDocument.Parse(File.ReadAllText(dataFile()).Replace("\"SIDE\"", "\"" + side + "\"")).RootElement;
		File.WriteAllText(tmp, root.GetProperty(name).GetRawText());
		return ParserUtil.Load(tmp);
	}

	/// <summary>Adds the events of a section to the live game as the scenario's events file would, then lets the event
	/// controller process the current phase as the phase controller does; returns those events by name.</summary>
	Dictionary<string, ScenarioEvent> fire(string name, string side = blueId, int frames = 60)
	{
		var d = section(name, side);
		var ids = new HashSet<Guid>(((List<object>)d["events"]).Select(e => CoreModel.idFromDictionary((Dictionary<string, object>)e)));
		Assert.True(GM.events.fromDictionary(d, false));
		GM.events.updateIdModels(GM.sc, false);
		bool done = false;
		GM.events.OnNewPhaseStarted(() => done = true);
		EngineLoop.RunUntil(() => done, frames);
		return GM.events.ToArray.Where(e => ids.Contains(e.id)).ToDictionary(e => e.name);
	}

	[Fact]
	public void J65_ACardPlayedFromTheHandAppliesItsEffectAndLeavesTheHand()
	{
		startAndCollect();
		Player blue = GM.sc.Players.current;
		Card card = GM.sc.Cards[warChest], envoys = GM.sc.Cards[new Guid("00000000-0000-0000-000c-000000000002")];
		Assert.True(card.IsPlayable, card.ReasonNotPlayable);
		Assert.False(envoys.IsPlayable);	// its play phase is Purchase
		int treasury = blue.treasury;
		act("CardView#SK_Card_WarChest.OnPointerDown null");	// shows the hand
		act("CardView#SK_Card_WarChest.OnPointerDown null");	// takes the card
		act("CardView#SK_Card_WarChest.OnPointerUp null");	// drops it on the play zone
		EngineLoop.RunFrames(60);
		Assert.Equal(treasury + 3, blue.treasury);
		Assert.False(blue.cardsInHand.contains(card));
		Assert.False(blue.deck.contains(card));	// DiscOneShot: out of the game
		Assert.True(blue.cardsInHand.contains(envoys));
	}

	[Fact]
	public void J65_ACardEffectForThePlayersTurnEndsWhenTheSideThatPlaysLastPlayedIt()
	{
		startAndCollect();
		Assert.True(answerUntil(() => GM.sc.Players.current.nationSide == side(redId) && GM.sc.Phases.currentPhaseType == GamePhaseType.DrawCard, 200));
		Assert.True(GM.cards.fromDictionary(section("J65turn", redId), false));
		GM.cards.updateIdModels(GM.sc, false);
		Card searchlights = GM.sc.Cards[new Guid("00000000-0000-0000-000c-00000000e651")];
		GM.sc.Players.current.cardsInHand.addCard(searchlights);
		live<GUICards>().addCardsToHand(live<GUICards>().playerHand, new CardDeck(new List<Card> { searchlights }), false);
		Assert.True(searchlights.UpdatePlayableState(GM.sc), searchlights.ReasonNotPlayable);
		act("GUICards.OnPlayerHandEvent PLAYED T_Searchlights");
		EngineLoop.RunFrames(60);
		Region highcrag = GM.sc.Regions.regionWith(unit("SK_Unit_BlueFoot2"));
		Assert.NotEmpty(highcrag.GetModifiers().withEffect(ModificatorEffectType.RegionForbidCamouflage).ToList());
		// Red plays last in the turn: its turn ends with the turn, and Blue's next turn is free of the effect.
		Assert.True(answerUntil(() => GM.sc.CurrentTurn == 2 && GM.sc.Phases.currentIsAfter(GamePhaseType.DrawCard), 200));
		Assert.Empty(highcrag.GetModifiers().withEffect(ModificatorEffectType.RegionForbidCamouflage).ToList());
		Assert.False(searchlights.IsActive);
	}

	[Fact]
	public void J66_TheHumanChoosesAnEffectsTargetByClicks()
	{
		startAndCollect();
		Assert.True(fire("J66", blueId, 30)["T_Annex"].IsActive);
		Region ashmoor = GM.sc.Regions["SK_Region_Ashmoor"], ironhold = GM.sc.Regions["SK_Region_Ironhold"];
		act("UserSelectionRequestManager.onRegionClicked SK_Region_Ashmoor_View null");
		act("UserSelectionRequestManager.initNextRequest");	// the confirm button
		EngineLoop.RunFrames(30);
		Assert.Equal(blueId, ashmoor.nationSide.id.ToString());
		Assert.Equal(redId, ironhold.nationSide.id.ToString());
	}

	/// <summary>The section's card, put in the hand of the human (Blue) and played from it: returns it once the dice window is up.</summary>
	Card playToTheDiceWindow(string sectionName, string cardId, string cardName)
	{
		Assert.True(GM.cards.fromDictionary(section(sectionName, blueId), false));
		GM.cards.updateIdModels(GM.sc, false);
		Card card = GM.sc.Cards[new Guid(cardId)];
		GM.sc.Players.current.cardsInHand.addCard(card);
		live<GUICards>().addCardsToHand(live<GUICards>().playerHand, new CardDeck(new List<Card> { card }), false);
		Assert.True(card.UpdatePlayableState(GM.sc), card.ReasonNotPlayable);
		act("GUICards.OnPlayerHandEvent PLAYED " + cardName);
		Assert.True(EngineLoop.RunUntil(() => live<GUIDiceWindow>() != null, 60));
		return card;
	}

	/// <summary>Rolls the dice window's dice, then closes it with its done button.</summary>
	void rollAndClose()
	{
		act("GUIDiceWindow.launchDice");
		EngineLoop.RunFrames(60);
		act("GUIDiceWindow.onClose");
		EngineLoop.RunFrames(60);
	}

	[Fact]
	public void J66_TheHumanRollsTheDiceOfARandomIncomeCard()
	{
		startAndCollect();
		Player blue = GM.sc.Players.current;
		int treasury = blue.treasury;
		Card fortune = playToTheDiceWindow("J66dice", "00000000-0000-0000-000c-00000000e601", "T_Fortune");
		rollAndClose();
		Assert.InRange(blue.treasury - treasury, 1, 6);
		Assert.Null(live<GUIDiceWindow>());
		Assert.False(blue.cardsInHand.contains(fortune));
	}

	[Fact]
	public void J66_AHumansCardWithADiceTestShowsTheDiceWindowBeforeItsEffect()
	{
		startAndCollect();
		Player blue = GM.sc.Players.current;
		int treasury = blue.treasury;
		playToTheDiceWindow("J66roll", "00000000-0000-0000-000c-00000000e602", "T_Omen");
		Assert.Equal(treasury, blue.treasury);	// the effect waits for the test
		rollAndClose();
		Assert.Null(live<GUIDiceWindow>());
		Assert.Equal(treasury + 2, blue.treasury);	// passed (any roll from 0 to 99)
	}

	[Fact]
	public void J66_WhenTheComputerChoosesItsCardsAIAnswers()
	{
		startAndCollect();
		var annex = fire("J66", redId, 200)["T_Annex"].MainEffects[0];
		Assert.True(annex.applied);
		Assert.Single(annex.targets);	// one of the two regions, picked by Red's cards AI
	}

	[Fact]
	public void J67_TheShippedEventFiresWhenItsConditionHolds()
	{
		startAndCollect();
		ScenarioEvent dispatch = GM.sc.Events[new Guid("00000000-0000-0000-000d-000000000001")];
		Assert.True(dispatch.IsActive);
		Assert.Equal(1, dispatch.LastPlayTurn);
		Assert.Equal(3, GM.sc.Current.tensionIndex);	// 2 + its CE_TensionIndexChange
		Assert.False(dispatch.UpdatePlayableState(GM.sc, null, GamePhaseType.DrawCard, true));	// fired once: not again
	}

	static Unit unit(string name) { return GM.sc.Units.ToList().First(u => u.name == name); }
	static NationSide side(string id) { return GM.sc.NationSides[new Guid(id)]; }

	[Fact]
	public void J70_EconomyVictoryPointsTensionProductionAndSupplyEffects()
	{
		startAndCollect();
		int vp = side(blueId).victoryPoints;
		Assert.True(fire("J70")["T_Economy"].MainEffects.All(e => e.applied));
		Region redfield = GM.sc.Regions["SK_Region_Redfield"];
		Assert.Equal(vp + 2, side(blueId).victoryPoints);
		Assert.Equal(7, GM.sc.Current.tensionIndex);
		Assert.True(((RegionAnchorProduction)redfield.anchors.firstAnchorType(RegionAnchorType.Production)).canProduce(unit("SK_Unit_BlueReserve")));
		Assert.NotEmpty(side(redId).GetModifiers().withEffect(ModificatorEffectType.SideBlockPortSupply).ToList());
		Assert.True(redfield.supplySource.isAllowed(side(blueId)));
		Assert.NotEmpty(unit("SK_Unit_BlueFoot1").GetModifiers().withEffect(ModificatorEffectType.SuppliedByCard).ToList());
	}

	[Fact]
	public void J70_ASuppliedSidesEffectEndingAfterALoadRemovesOnlyTheSideItAdded()
	{
		startAndCollect();
		Assert.True(fire("J70load")["T_Supply"].IsActive);	// Blue added at Red's Redfield source, for this game turn
		act("HUD.onOptionButton");
		act("InGameMenu.onSaveGameMenu");
		live<MenuSaveLoadGame>().inputField.text = "Supply";
		Assert.True(act("MenuSaveLoadGame.onSave"));
		// Loaded with the scenario as the event's file adds it (the save holds the event's state, the scenario its definition).
		string supply = JsonNode.Parse(File.ReadAllText(dataFile()))["J70load"]["events"][0].ToJsonString();
		string dir = scenarioCopy((PathGameData.EventsDataFileName, "\"events\": [", "\"events\": [" + supply + ","));
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(PathGameData.PathToSaveDir("Supply", GM.currentScenario.match), PathGameData.ScenarioDataFileName), true, out ScenarioModel save));
		save.baseDirPath = dir;
		GlobalManager.Instance.launchSavedGame(save);
		Assert.True(EngineLoop.RunUntil(() => live<GameSceneManager>() != null && GM.currentPhase != null, 600));
		EngineLoop.RunFrames(10);
		RegionAnchorSupply source = GM.sc.Regions["SK_Region_Redfield"].supplySource;
		Assert.True(source.isAllowed(side(blueId)) && source.isAllowed(side(redId)));
		// the game turn played on to its end: the effect ends, Red keeps its own source
		Assert.True(answerUntil(() => GM.sc.CurrentTurn == 2 && GM.sc.Phases.currentIsAfter(GamePhaseType.DrawCard), 200));
		Assert.False(GM.sc.Events[new Guid("00000000-0000-0000-00e0-000000007002")].IsActive);
		Assert.False(source.isAllowed(side(blueId)));
		Assert.True(source.isAllowed(side(redId)));
	}

	[Fact]
	public void J74_SkipPhaseVictoryConditionAndDurationEffects()
	{
		startAndCollect();
		Assert.True(fire("J74")["T_Rules"].MainEffects.All(e => e.applied));
		Assert.NotEmpty(GM.sc.Phases.getPhase(GamePhaseType.Purchase).GetModifiers().withEffect(ModificatorEffectType.SkipPhase).ToList());
		Assert.False(GM.sc.Current.victoryCondition(new Guid("00000000-0000-0000-000e-000000000002")).enabled);
		Assert.True(GM.sc.Current.victoryCondition(new Guid("00000000-0000-0000-000e-000000000001")).enabled);
		Assert.Equal(9, GM.sc.Current.lastTurn);
	}

	static Structure structure(string name) { return GM.sc.Structures[name]; }

	[Fact]
	public void J68_SideAttackAndSiegeModifiers()
	{
		startAndCollect();
		var effects = fire("J68")["T_Siege"].MainEffects;
		var mods = structure("SK_Structure_Ironhold").GetModifiers().withEffect(ModificatorEffectType.StructureSiegeModifier).ToList();
		Assert.Equal(2, mods.Single().value);
		Assert.Contains(new Guid(blueId), mods.Single().refIds);	// counts for the sieges the event's side leads
		Assert.False(effects[1].applied);	// a siege roll modifier waits for a siege
		Assert.Equal(1, side(blueId).GetModifiers().withEffect(ModificatorEffectType.SideLandAttackChange).ToList().Single().value);
	}

	[Fact]
	public void J69_MovementPointsAndLockEffects()
	{
		startAndCollect();
		Assert.True(fire("J69")["T_Moves"].MainEffects.All(e => e.applied));
		Assert.NotEmpty(unit("SK_Unit_BlueFoot1").GetModifiers().withEffect(ModificatorEffectType.GenericMoveModifier).ToList());
		Assert.NotEmpty(unit("SK_Unit_RedFoot1").GetModifiers().withEffect(ModificatorEffectType.LockMoveModifier).ToList());
		// units listed with a domain or a role: only those of that domain or role are locked
		Assert.NotEmpty(unit("SK_Unit_RedBombers").GetModifiers().withEffect(ModificatorEffectType.LockMoveModifier).ToList());
		Assert.Empty(unit("SK_Unit_RedFoot2").GetModifiers().withEffect(ModificatorEffectType.LockMoveModifier).ToList());
		Assert.NotEmpty(unit("SK_Unit_BlueFleet").GetModifiers().withEffect(ModificatorEffectType.LockMoveModifier).ToList());
		Assert.Empty(unit("SK_Unit_BlueFighters").GetModifiers().withEffect(ModificatorEffectType.LockMoveModifier).ToList());
	}

	[Fact]
	public void J71_CardsRemovedAndCardPlayForbidden()
	{
		startAndCollect();
		Card incident = GM.sc.Cards[new Guid("00000000-0000-0000-000c-000000000004")];
		Assert.True(fire("J71")["T_Cards"].MainEffects.All(e => e.applied));
		Assert.True(incident.isRemovedFromGame);
		Assert.False(GM.sc.Players.with(side(redId)).deck.contains(incident));
		Assert.NotEmpty(side(redId).GetModifiers().withEffect(ModificatorEffectType.ForbidCardPlay).ToList());
	}

	[Fact]
	public void J72_UnitsRemovedWithTheirValueAndLossesOutsideBattle()
	{
		startAndCollect();
		int vp = side(blueId).victoryPoints, steps = unit("SK_Unit_BlueFoot2").StepsCurrent;
		Assert.True(fire("J72")["T_Units"].MainEffects.All(e => e.applied));
		Assert.NotEqual(UnitStatusType.On_Map, unit("SK_Unit_RedFoot1").PoolStatus);
		Assert.Null(GM.sc.Regions.regionWith(unit("SK_Unit_RedFoot1")));
		Assert.Equal(vp + 1, side(blueId).victoryPoints);
		Assert.Equal(steps - 1, unit("SK_Unit_BlueFoot2").StepsCurrent);
	}

	[Fact]
	public void J73_StructureControlAndRemovedStructures()
	{
		startAndCollect();
		Assert.True(fire("J73")["T_Map"].MainEffects.All(e => e.applied));
		Assert.True(side(blueId).contains(structure("SK_Structure_Redfield").Nation));
		Assert.Null(GM.sc.Regions["SK_Region_Ironhold"].structure);
	}

	/// <summary>Events named Y_… fire (their conditions hold on the game state), N_… stay unfired.</summary>
	static void assertFiredAsNamed(Dictionary<string, ScenarioEvent> events)
	{
		Assert.Contains(events.Values, e => e.name.StartsWith("N_"));
		Assert.All(events.Values, e => Assert.True(e.IsActive == e.name.StartsWith("Y_"), e.name + ": " + e.ReasonNotPlayable));
	}

	[Fact]
	public void J75_MapUnitAndBattleConditions()
	{
		startAndCollect();
		assertFiredAsNamed(fire("J75"));
	}

	[Fact]
	public void J76_TurnRandomResourceTensionScoreAndHistoryConditions()
	{
		startAndCollect();
		foreach (string m in new[] { "OnPointerDown", "OnPointerDown", "OnPointerUp" }) act("CardView#SK_Card_WarChest." + m + " null");
		EngineLoop.RunFrames(60);
		assertFiredAsNamed(fire("J76"));
	}

	[Fact]
	public void J68_J74_EveryEffectTypeMapsToAnEffectClass()
	{
		foreach (GameEventEffectType t in Enum.GetValues<GameEventEffectType>().Where(t => t != GameEventEffectType.CE_None))
			Assert.True(typeof(GameEventEffect).IsAssignableFrom(GameEventEffect.effectTypesClassMapping[t]), t.ToString());
	}
}
