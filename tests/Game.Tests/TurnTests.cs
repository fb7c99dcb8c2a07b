/*
 * Drives a hot-seat game of the shipped scenario through its turns and checks the phase order,
 * income and upkeep, repairs and replacements, the supply check, the turn summary and the victory
 * outcomes. Each test begins with startHotSeat, which makes both players human and logs every
 * phase change into seen; J37 reads that log afterwards. The tests then move on with answerUntil
 * until a condition holds. Before that they often seed state, such as the treasury, victory
 * points, a region's owner or extra conditions added through condition, so that the phases or the
 * end of turn act on it. endGameScreen must come before any check of the outcome, because it waits
 * for Red's end of turn and then opens the end-game screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The turn runs: the phase engine, the phases of a turn answered by typed clicks, end of turn and victory.</summary>
public class TurnTests : GameTest
{
	/// <summary>
	/// Holds one entry per phase change as (turn, player name, phase). xUnit makes a new class
	/// instance for each test, so the log starts empty every time.
	/// </summary>
	readonly List<(int turn, string player, GamePhaseType phase)> seen = new List<(int, string, GamePhaseType)>();

	/// <summary>A new game of the shipped scenario with both sides played by humans at this machine; every phase change is noted.</summary>
	void startHotSeat()
	{
		Assert.True(startNewGame());
		// With both sides human, Red's turn is also played through its screens at this machine,
		// which lets the tests step Red's phases and its end of turn.
		foreach (Player p in GM.players.players) p.playerType = PlayerType.Human;
		// The handler is added after startNewGame, so phases entered before it are not logged.
		// Each entry reads the turn, player and phase at the moment of the change.
		GM.sc.OnCurrentPhaseChangedEvent += () => seen.Add((GM.sc.CurrentTurn, GM.currentPlayer.name, GM.phases.currentPhaseType));
		EngineLoop.RunFrames(10);
	}

	/// <summary>
	/// For EndTurn, the current player must also not be the last, or the end-turn screen must
	/// already be up. Example: at(EndTurn, "SK_Player_Red") with Red last stays false until screen
	/// is GUIPhaseEndTurn, so waiting stops only once the outcome window can be shown.
	/// </summary>
	bool at(GamePhaseType phase, string player = null) =>
		GM.phases.currentPhaseType == phase && (player == null || GM.currentPlayer.name == player) && (phase != GamePhaseType.EndTurn || screen is GUIPhaseEndTurn || !GM.sc.currentPlayerIsLast());

	[Fact]
	public void J37_ThePhasesRunInTheScenariosOrderThenTheNextPlayerThenTheNextTurn()
	{
		startHotSeat();
		Assert.Equal(GamePhaseType.BeginTurn, GM.phases.currentPhaseType);
		Assert.IsType<GUIPhaseBeginTurn>(screen);
		// Stopping at turn 2 means both Blue's and Red's whole first turns were played and logged.
		Assert.True(answerUntil(() => GM.sc.CurrentTurn == 2));
		var blue = seen.Where(s => s.turn == 1 && s.player == "SK_Player_Blue").Select(s => s.phase).ToList();
		// Only these three phases are kept, which checks their order relative to each other
		// without pinning down the phases between them.
		Assert.Equal(new[] { GamePhaseType.DrawCard, GamePhaseType.Income, GamePhaseType.Maintenance },
			blue.Where(p => p == GamePhaseType.DrawCard || p == GamePhaseType.Income || p == GamePhaseType.Maintenance));
		// In the order of phases.json, each phase once; PurchaseCards begins at turn 2; the movement phases in between.
		Assert.Equal(blue.OrderBy(p => GM.phases.orderIndexOf(p)), blue);
		// No phase of Blue's turn was logged twice.
		Assert.Equal(blue.Count, blue.Distinct().Count());
		Assert.DoesNotContain(GamePhaseType.PurchaseCards, blue);
		Assert.Contains(GamePhaseType.LandMovement, blue);
		Assert.Equal(GamePhaseType.EndTurn, blue.Last());
		// Then Red's turn (its first phase with its summary of Blue's turn), then Blue's turn 2.
		var red = seen.Where(s => s.turn == 1 && s.player == "SK_Player_Red").Select(s => s.phase).ToList();
		// Red's first two logged phases are its BeginTurn and then the Summary.
		Assert.Equal(new[] { GamePhaseType.BeginTurn, GamePhaseType.Summary }, red.Take(2));
		Assert.Equal(GamePhaseType.EndTurn, red.Last());
		// answerUntil stopped at the change that made the turn 2, which is Blue's new BeginTurn.
		Assert.Equal((2, "SK_Player_Blue", GamePhaseType.BeginTurn), seen.Last());
	}

	[Fact]
	public void J43_J44_IncomeIsAddedToTheTreasuryAndShownThenUpkeepIsPaid()
	{
		startHotSeat();
		Player blue = GM.currentPlayer;
		int before = blue.treasury;
		Assert.True(answerUntil(() => screen is GUIPhaseIncome));
		// The details are read from the running phase while its screen is still shown.
		StatisticIncomeDetails details = ((PhaseIncome)GM.phases.current).incomeDetails;
		Assert.Equal(4, details.regionsIncome);	// Westmark 2, Greenvale 1, Highcrag 1
		// The treasury rises by the details' whole value(), which the test does not assume is only
		// the regions' income.
		Assert.Equal(before + details.value(), blue.treasury);
		Assert.Contains(details.regionsIncome.ToString(), live<GUIPhaseIncome>().regionIncome.text);

		// Maintenance: the upkeep of Blue's stacks is paid from the treasury.
		int collected = blue.treasury;
		Assert.True(answerUntil(() => screen is GUIPhaseMaintenance));
		PhaseMaintenance upkeep = (PhaseMaintenance)GM.phases.current;
		// The cost is summed over every domain. allPaid() then shows that the whole of it was
		// taken from the treasury.
		int cost = upkeep.stackMaintenanceCost(DomainType.All);
		Assert.True(cost > 0);
		Assert.True(upkeep.allPaid());
		Assert.Equal(collected - cost, blue.treasury);
	}

	[Fact]
	public void J44_UpkeepThatCannotBePaidLocksTheUnpaidFleetAndAircraft()
	{
		startHotSeat();
		Player blue = GM.currentPlayer;
		Assert.True(answerUntil(() => screen is GUIPhaseIncome));
		// The treasury is emptied after income was added, so Maintenance finds nothing to pay
		// with.
		blue.treasury = 0;
		Assert.True(answerUntil(() => screen is GUIPhaseMaintenance));
		PhaseMaintenance upkeep = (PhaseMaintenance)GM.phases.current;
		Assert.True(upkeep.needDisband());
		// Nothing to pay with: the unpaid fleet and fighters are disbanded to port, locked for their next moves.
		Assert.Equal(MaintenanceModeType.Summary, upkeep.currentMode);
		Assert.Equal(0, upkeep.totalPaid());
		Assert.Equal(0, blue.treasury);
		// Collects Blue's units that carry a move-lock modifier, which is how the disbanded units
		// are recognised.
		UnitStack locked = GM.units.WithSide(blue.nationSide).NewStackWith(u => u.ModificatorsWithEffect(ModificatorEffectType.LockMoveModifier).count > 0);
		Assert.Equal(new[] { "SK_Unit_BlueFighters", "SK_Unit_BlueFleet" }, locked.Select(u => u.name).OrderBy(n => n));
	}

	/// <summary>The outcome window of Red's end of turn (the last player's), then its button to the end-game screen.</summary>
	void endGameScreen()
	{
		Assert.True(answerUntil(() => at(GamePhaseType.EndTurn, "SK_Player_Red"), 120));
		Assert.True(live<GUIPhaseEndTurn>().window.activeSelf);
		// The call's result is not asserted. The check below that the end-game screen exists
		// stands in for it.
		act("GUIPhaseEndTurn.showEndGameScreen");
		Assert.NotNull(live<GUIEndGame>());
	}

	[Fact]
	public void J60_ReachingTheVPGoalEndsTheGameWithThatSideTheWinnerOnTheEndGameScreen()
	{
		startHotSeat();
		Player blue = GM.currentPlayer, red = GM.sc.nextPlayer(false);
		// Red is kept one point below at 11, so only Blue's goal can be met.
		blue.victoryPoints = 12;	// Blue's goal
		red.victoryPoints = 11;
		endGameScreen();
		Assert.Equal(GameOutcomeType.Won, GM.currentScenario.outcomeType);
		Assert.Equal(new[] { blue }, GM.players.winners);
		Assert.Equal("SK_VC_BlueGoal", Assert.Single(GM.currentScenario.winningConditions).name);
		Assert.Equal(L.str("EndGamePanel_Victory"), live<EndGameResultWindow>().GetComponentInChildren<UnityEngine.UI.Text>(true).text);
		Assert.Single(live<EndGameResultWindow>().GetComponentsInChildren<EndGameWinEntry>(true));
	}

	[Fact]
	public void J60_AtTheLastTurnTheHighestVPWinsAndEqualVPsAreADraw()
	{
		startHotSeat();
		Player blue = GM.currentPlayer, red = GM.sc.nextPlayer(false);
		while (GM.currentScenario.currentTurn < GM.currentScenario.lastTurn) GM.currentScenario.nextTurn();
		// Red's 5 beats Blue's 3, so the highest-VP condition should pick Red.
		red.victoryPoints = 5;
		blue.victoryPoints = 3;
		endGameScreen();
		Assert.Equal(GameOutcomeType.Won, GM.currentScenario.outcomeType);
		Assert.Equal(new[] { red }, GM.players.winners);
		Assert.Equal("SK_VC_RedHighest", Assert.Single(GM.currentScenario.winningConditions).name);
	}

	[Fact]
	public void J60_AtTheLastTurnEqualVPsAreADrawAndBeforeItNoOneWins()
	{
		startHotSeat();
		// A full first turn is played first to show that no outcome is set before the last turn.
		Assert.True(answerUntil(() => GM.sc.CurrentTurn == 2, 120));
		Assert.Equal(GameOutcomeType.None, GM.currentScenario.outcomeType);
		while (GM.currentScenario.currentTurn < GM.currentScenario.lastTurn) GM.currentScenario.nextTurn();
		endGameScreen();
		Assert.Equal(GameOutcomeType.Draw, GM.currentScenario.outcomeType);
		Assert.Equal(2, GM.players.winners.Length);
		Assert.Equal(L.str("EndGamePanel_Draw"), live<EndGameResultWindow>().GetComponentInChildren<UnityEngine.UI.Text>(true).text);
	}

	/// <summary>A hot-seat game where Blue's first foot lost a step before its turn.</summary>
	Unit startWithDepletedFoot()
	{
		startHotSeat();
		Unit foot = GM.units.WithSide(GM.currentSide).First(u => u.name == "SK_Unit_BlueFoot1");
		// One step is removed. The next assert shows the unit then has 1 step left.
		GM.units.HitUnit(foot, UnitDamageCause.DisbandPenalty, Guid.Empty, 1, false);
		Assert.Equal(1, foot.StepsCurrent);
		return foot;
	}

	[Fact]
	public void J45_J59_ARepairBoughtInPurchaseIsSpentInReplacementOnTheDepletedUnit()
	{
		// A second depleted foot makes the replacement click choose between two units. Only "2nd
		// Foot" gets the step back, and the first stays at 1.
		Unit first = startWithDepletedFoot(), foot = GM.units.WithSide(GM.currentSide).First(u => u.name == "SK_Unit_BlueFoot2");
		GM.units.HitUnit(foot, UnitDamageCause.DisbandPenalty, Guid.Empty, 1, false);
		Player blue = GM.currentPlayer;
		Assert.True(answerUntil(() => screen is GUIPhasePurchase));
		PhasePurchase purchase = (PhasePurchase)GM.phases.current;
		int treasury = blue.treasury, replacements = GM.currentSide.replacements;
		act("GUIPhasePurchase.onRepairClicked Left");
		// Buying a repair lowers only the projected treasury. The real treasury is charged when
		// the phase is answered.
		Assert.Equal(1, purchase.BoughtReplacements);
		Assert.Equal(treasury - purchase.RepairUnitCost, purchase.ProjectedTreasury());
		answer();
		Assert.Equal(treasury - purchase.RepairUnitCost, blue.treasury);
		// The repair bought is added to the side's replacements.
		Assert.Equal(replacements + 1, GM.currentSide.replacements);

		// Replacement: the depleted feet are on the screen; a click on the second gives it a replacement, restored when the phase ends.
		Assert.True(answerUntil(() => screen is GUIPhaseReplacement));
		act("GUIPhaseReplacement.onUnitLeftClicked \"2nd Foot\"");
		// The click spends the replacement at once, but the unit's step only returns at the end of
		// the phase.
		Assert.Equal(replacements, GM.currentSide.replacements);
		Assert.True(answerUntil(() => GM.phases.currentPhaseType == GamePhaseType.EndTurn));
		Assert.Equal(2, foot.StepsCurrent);
		Assert.Equal(1, first.StepsCurrent);
	}

	[Fact]
	public void J45_ARepairThatTheTreasuryCannotPayIsRefused()
	{
		startWithDepletedFoot();
		Assert.True(answerUntil(() => screen is GUIPhasePurchase));
		PhasePurchase purchase = (PhasePurchase)GM.phases.current;
		// The treasury is set one below the cost, so the repair must be refused. Example: with a
		// cost of 5, the treasury is 4.
		GM.currentPlayer.treasury = purchase.RepairUnitCost - 1;
		act("GUIPhasePurchase.onRepairClicked Left");
		Assert.Equal(0, purchase.BoughtReplacements);
		Assert.NotNull(live<GUIMessageBox>());	// not enough treasury
		act("GUIMessageBox.onOkButton");
		answer();
		// The refusal leaves the treasury as it was set.
		Assert.Equal(purchase.RepairUnitCost - 1, GM.currentPlayer.treasury);
	}

	[Fact]
	public void J38_J39_TheTurnBeginsWithItsScreenAndTheNextPlayerSeesTheSummaryOfTheLastTurn()
	{
		startHotSeat();
		Player blue = GM.currentPlayer, red = GM.sc.nextPlayer(false);
		// Blue's first turn begins: the statistics of the turn before the first are taken (regions held at the start).
		Assert.IsType<GUIPhaseBeginTurn>(screen);
		// The statistics at index 0 are the ones taken for the turn before the first. Their two
		// entries hold three regions each.
		Assert.Equal(new[] { 3, 3 }, StatisticManager.Instance.getRegionOwners(0, blue).Values.Select(r => r.Count));
		Assert.True(answerUntil(() => at(GamePhaseType.Summary, "SK_Player_Red")));
		Assert.IsType<GUISummaryWindow>(screen);
		PhaseSummary summary = (PhaseSummary)GM.phases.current;
		// Blue's gold change equals its current treasury minus 10. Example: a treasury of 14 gives
		// a delta of 4. Red has not played yet, so its delta is 0.
		Assert.Equal(blue.treasury - 10, summary.resourcesDelta[blue].gold);
		Assert.Equal(0, summary.resourcesDelta[red].gold);
		answer();
		Assert.Equal(GamePhaseType.DrawCard, GM.phases.currentPhaseType);
	}

	[Fact]
	public void J40_TheCardsOfTheTurnAreDrawnAndCollectedIntoTheHand()
	{
		startHotSeat();
		Player blue = GM.currentPlayer;
		Assert.True(answerUntil(() => GM.phases.currentPhaseType == GamePhaseType.DrawCard));
		int hand = blue.cardsInHand.count, deck = blue.deck.count;
		Assert.True(answerUntil(() => GM.phases.currentPhaseType != GamePhaseType.DrawCard));
		// The hand grows and the deck shrinks by exactly the scenario's draw per turn.
		Assert.Equal(hand + GM.currentScenario.normalCardDrawnPerTurn, blue.cardsInHand.count);
		Assert.Equal(deck - GM.currentScenario.normalCardDrawnPerTurn, blue.deck.count);
	}

	[Fact]
	public void J46_AStackCutOffFromSupplyIsShownAndTakesThePenalty()
	{
		startHotSeat();
		Player blue = GM.currentPlayer, red = GM.sc.nextPlayer(false);
		Region greenvale = GM.regions.toList.Single(r => r.name == "SK_Region_Greenvale");
		// The owner is changed before the Supply phase runs, so the supply check sees it.
		greenvale.setSide(red.nationSide);	// Highcrag's only way to Blue's capital
		Unit cutOff = GM.units.WithSide(blue.nationSide).First(u => u.name == "SK_Unit_BlueFoot2");
		Unit home = GM.units.WithSide(blue.nationSide).First(u => u.name == "SK_Unit_BlueFoot1");
		Assert.True(answerUntil(() => screen is GUIPhaseSupply));
		PhaseSupply supply = (PhaseSupply)GM.phases.current;
		// Exactly one region is reported without supply, and the list on the screen has exactly
		// one entry for it.
		Assert.Equal("SK_Region_Highcrag", Assert.Single(supply.unsuppliedRegions()).region.name);
		SupplyStackEntry entry = Assert.Single(((GUIPhaseSupply)screen).listRoot.GetComponentsInChildren<SupplyStackEntry>());
		Assert.Equal(L.str("SK_Region_Highcrag"), entry.regionButton.targetGraphic.GetComponent<UnityEngine.UI.Text>().text);
		Assert.False(cutOff.IsSupplied());
		Assert.True(cutOff.GetModifiers().hasEffect(ModificatorEffectType.SupplyAttackCFPenalty));
		Assert.True(home.IsSupplied());
		Assert.False(home.GetModifiers().hasEffect(ModificatorEffectType.SupplyAttackCFPenalty));
		answer();
		Assert.NotEqual(GamePhaseType.Supply, GM.phases.currentPhaseType);
	}

	/// <summary>Adds a condition to the running scenario as its scenario.json entry would declare it.</summary>
	static VictoryCondition condition(VictoryConditionType type, Player side, string outcome, string evaluation, params (string key, object value)[] more)
	{
		// A fresh id keeps each added condition distinct. The name joins the type and the side's
		// name, for example "ForcedDraw SK_Player_Blue".
		var d = new Dictionary<string, object> { ["id"] = Guid.NewGuid().ToString(), ["name"] = type + " " + side.name, ["type"] = type.ToString(),
			["enabled"] = true, ["sideId"] = side.nationSide.id.ToString(), ["outcome"] = outcome, ["evaluation"] = evaluation };
		// Extra keys are added, and one that repeats a base key replaces its value.
		foreach (var (key, value) in more) d[key] = value;
		// The concrete condition class is taken from the type's mapping, and the dictionary then
		// fills it.
		var vc = (VictoryCondition)Activator.CreateInstance(VictoryCondition.typeMapping[type]);
		Assert.True(vc.fromDictionary(d, false));
		vc.updateIdModels(GM.sc);
		GM.currentScenario.addVictoryCondition(vc);
		return vc;
	}

	[Fact]
	public void J60_AMetTensionOrZoneConditionOutranksAVPGoalAndIsOnlyEvaluatedInItsTurns()
	{
		startHotSeat();
		Player blue = GM.currentPlayer, red = GM.sc.nextPlayer(false);
		// Blue's condition is met at any end of turn once the tension index is at least 4.
		condition(VictoryConditionType.TensionIndex, blue, "Wins", "EndEachTurnVC", ("tiComparison", "GreaterThanOrEqual"), ("tiThreshold", 4));
		// Red's zone condition is evaluated only at the ends of turns 2 to 3.
		VictoryCondition zone = condition(VictoryConditionType.OccupiedZone, red, "Wins", "EndSpecifiedTurnsVC", ("evalFirstTurn", 2), ("evalLastTurn", 3),
			("occupyingSideId", red.nationSide.id.ToString()), ("occupiedLocationType", "Regions"), ("numberOccupiedPlaces", "AnyOption"),
			("occupiedZone", new Dictionary<string, object> { ["zoneType"] = "Regions", ["regions"] = new List<object> { "00000000-0000-0000-0006-000000000002" } }));
		GM.regions.toList.Single(r => r.name == "SK_Region_Greenvale").setSide(red.nationSide);
		Assert.True(answerUntil(() => GM.sc.CurrentTurn == 2, 120));	// turn 1: the tension is below, the zone not yet evaluated
		Assert.Equal(GameOutcomeType.None, GM.currentScenario.outcomeType);
		// A turnMet of -1 shows the condition has not been met, since turn 1 was outside its
		// turns.
		Assert.Equal(-1, zone.turnMet);
		Assert.True(GM.sc.Current.tensionIndex < 4);
		// Raising the tension to the threshold of 4 meets Blue's condition for this turn's end.
		GM.sc.Current.tensionIndex = 4;
		red.victoryPoints = 12;	// Red's VP goal too, but the tension and zone conditions come first
		endGameScreen();
		// Both sides meet their conditions, so the outcome is a draw with two winners, and no VP
		// goal appears among the winning conditions.
		Assert.Equal(GameOutcomeType.Draw, GM.currentScenario.outcomeType);
		// Ordering by the bool puts false before true, so Blue comes first and Red second whatever
		// order the winners are stored in.
		Assert.Equal(new[] { blue, red }, GM.players.winners.OrderBy(p => p.name == "SK_Player_Red"));
		Assert.DoesNotContain(GM.currentScenario.winningConditions, vc => vc.type == VictoryConditionType.GoalVP);
	}

	[Fact]
	public void J60_ASideThatMeetsItsLosingConditionLosesAndTheLastSurvivorWins()
	{
		startHotSeat();
		Player blue = GM.currentPlayer, red = GM.sc.nextPlayer(false);
		condition(VictoryConditionType.EliminatedUnits, red, "Loses", "EndEachTurnVC", ("eliminationType", "UnitsElimination"),
			("eliminatedUnits", new List<object> { "00000000-0000-0000-000a-000000000007" }), ("numEliminatedUnits", "AnyOption"));
		// Red's unit is killed before Red's end of turn, when the losing condition is evaluated.
		// The asserts below expect Red to have lost.
		GM.units.KillUnit(GM.units.WithSide(red.nationSide).First(u => u.name == "SK_Unit_Voss"), UnitDamageCause.DisbandPenalty);
		endGameScreen();
		// With Red out, Blue is the only side left, and the outcome is a last-survivor win.
		Assert.Equal(GameOutcomeType.WonLastSurvivor, GM.currentScenario.outcomeType);
		Assert.True(red.hasLost);
		Assert.Equal(new[] { blue }, GM.players.winners);
		// The window shows one win entry for Blue and one loss entry for Red.
		Assert.Single(live<EndGameResultWindow>().GetComponentsInChildren<EndGameWinEntry>(true));
		Assert.Single(live<EndGameResultWindow>().GetComponentsInChildren<EndGameLossEntry>(true));
	}

	[Fact]
	public void J60_AForcedDrawMakesEverySideWithItAWinner()
	{
		startHotSeat();
		Player blue = GM.currentPlayer, red = GM.sc.nextPlayer(false);
		condition(VictoryConditionType.ForcedDraw, blue, "Wins", "EndEachTurnVC");
		condition(VictoryConditionType.ForcedDraw, red, "Wins", "EndEachTurnVC");
		// Blue reaches its VP goal, yet the asserts expect a draw, and every winning condition is
		// a ForcedDraw condition.
		blue.victoryPoints = 12;
		endGameScreen();
		Assert.Equal(GameOutcomeType.Draw, GM.currentScenario.outcomeType);
		Assert.Equal(2, GM.players.winners.Length);
		Assert.All(GM.currentScenario.winningConditions, vc => Assert.Equal(VictoryConditionType.ForcedDraw, vc.type));
	}
}
