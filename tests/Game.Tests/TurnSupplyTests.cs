/*
 * Integration tests that start a hot-seat game, advance it phase by phase with answer and
 * answerUntil, and check what the turn's supply phases do to units. They cover a unit bought from
 * the treasury and placed at unit delivery, refused purchases, price sorting, a scheduled
 * reinforcement, and aircraft that fly out and return to base. Shared helpers find units and
 * region views by the name that follows the "SK_Unit_" or "SK_Region_" prefix. Input goes either
 * through typed act commands or straight through the map's MovementManager. Each test waits for a
 * given screen or phase type before it acts, so it depends on the phase order the scenario runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The turn's supply of units: aircraft back to base, reinforcements, a unit bought and delivered.</summary>
public class TurnSupplyTests : GameTest
{
	/// <summary>
	/// Every player is set to Human so that this test's inputs drive all sides. The ten frames let
	/// the engine settle before the first check.
	/// </summary>
	void startHotSeat(Func<string> copy = null)
	{
		Assert.True(startNewGame(copy));
		foreach (Player p in GM.players.players) p.playerType = PlayerType.Human;
		EngineLoop.RunFrames(10);
	}
	/// <summary>
	/// First throws when no unit has the name, so a misspelt name fails at the lookup rather than
	/// later.
	/// </summary>
	static Unit unit(string name) => GM.units.First(u => u.name == "SK_Unit_" + name);
	static RegionView view(string name) => GSM.map.regionViews.First(r => r.region.name == "SK_Region_" + name);

	/// <summary>A typed drag of the unit's counter (shown by its name) from the purchase toolbar onto the region. Returns the purchase phase.</summary>
	PhasePurchase drop(string shownName, string region)
	{
		// The cast assumes the drag leaves the purchase phase current; any other phase throws
		// InvalidCastException.
		act("drag GUIUnit#" + shownName + " " + region);
		return (PhasePurchase)GM.phases.current;
	}

	[Fact]
	public void J45_J58_AUnitBoughtOnAProductionRegionIsPaidForAndStandsThereAfterUnitDelivery()
	{
		startHotSeat();
		Unit reserve = unit("BlueReserve");
		Assert.True(answerUntil(() => screen is GUIPhasePurchase));
		// The treasury is read before the drop so that the price of 4 is checked as a difference.
		// For example, 10 gives a projection of 6, and the treasury is 6 once answer() ends the
		// phase.
		int treasury = GM.currentPlayer.treasury;
		PhasePurchase purchase = drop("Reserve", "Westmark");
		Assert.Equal(new[] { reserve }, purchase.BoughtUnitsList);
		Assert.Equal(treasury - 4, purchase.ProjectedTreasury());
		Assert.True(reserve.IsInProduction);
		answer();
		Assert.Equal(treasury - 4, GM.currentPlayer.treasury);
		Assert.True(answerUntil(() => screen is GUIPhaseUnitDelivery));
		Assert.Equal("SK_Region_Westmark", GSM.map.regionFor(reserve).name);
		Assert.Equal(UnitStatusType.On_Map, reserve.PoolStatus);
		Assert.Contains(reserve, Assert.Single(((PhaseUnitDelivery)GM.phases.current).deliveryResults).acceptedUnits);
	}

	[Fact]
	public void J45_AUnitIsRefusedOnARegionWithoutProductionAndWhenTheTreasuryCannotPay()
	{
		startHotSeat();
		Unit reserve = unit("BlueReserve");
		Assert.True(answerUntil(() => screen is GUIPhasePurchase));
		// The ?? lets Assert.Empty pass when the list is still null because nothing was bought.
		// The refusal raises a message box that must be closed before the next drag.
		Assert.Empty(drop("Reserve", "Greenvale").BoughtUnitsList ?? new UnitStack());
		act("GUIMessageBox.onOkButton");
		// 3 is one below the price of 4 paid in the first test, so the production region alone is
		// not enough.
		GM.currentPlayer.treasury = 3;
		Assert.Empty(drop("Reserve", "Westmark").BoughtUnitsList ?? new UnitStack());
		Assert.False(reserve.IsInProduction);
	}

	[Fact]
	public void J45_TheBuyableUnitsSortedByPriceEitherWayAreAllStillListed()
	{
		startHotSeat();
		Unit reserve = unit("BlueReserve");
		Assert.True(answerUntil(() => screen is GUIPhasePurchase));
		PhasePurchase purchase = (PhasePurchase)GM.phases.current;
		// With a single buyable unit, these checks prove the sorts keep the list intact, not that
		// they order it.
		Assert.Equal(new[] { reserve }, purchase.BuyableUnitsList);
		act("GUIPhasePurchase.onSortByPriceCheaperLast");
		Assert.Equal(new[] { reserve }, purchase.BuyableUnitsList);
		act("GUIPhasePurchase.onSortByPriceCheaperFirst");
		Assert.Equal(new[] { reserve }, purchase.BuyableUnitsList);
	}

	[Fact]
	public void J42_TheScheduledReinforcementArrivesInItsRegionAndIsListedOnTheScreen()
	{
		startHotSeat();
		Unit guard = unit("RedGuard");
		Assert.Equal(UnitStatusType.Not_Available, guard.PoolStatus);
		Assert.True(answerUntil(() => screen is GUIPhaseReinforcements, 120));
		// The reinforcement screen reached is Red's, so the wait passes through the phases that
		// come before it.
		Assert.Equal("SK_Player_Red", GM.currentPlayer.name);
		Assert.Equal(UnitStatusType.On_Map, guard.PoolStatus);
		Assert.Equal("SK_Region_Redfield", GSM.map.regionFor(guard).name);
		ReinforcementsSummaryStackEntry entry = Assert.Single(UnityEngine.Object.FindObjectsOfType<ReinforcementsSummaryStackEntry>());
		Assert.Equal(new[] { guard }, entry.units);
		// Opens the details of the summary entry at index 0. The following answer closes the
		// phase, and Income comes next.
		act("GUIPhaseReinforcements.showReinforcementsDetails 0");
		answer();
		Assert.Equal(GamePhaseType.Income, GM.phases.currentPhaseType);
	}

	[Fact]
	public void J42_AReinforcementScheduledToArriveReducedArrivesAltered()
	{
		// The shipped scenario with RedGuard a unit of 4 steps, its reinforcement arriving reduced ("initiallyReduced").
		startHotSeat(() => scenarioCopy(("units.json", "\"SK_Unit_RedGuard_Short\", \"nationId\": \"00000000-0000-0000-0002-000000000002\", \"stamp\": \"SK_Unit.png\", \"category\": \"Combat\", \"infantry\": true, \"steps\": 2, \"stepsCurrent\": 2",
				"\"SK_Unit_RedGuard_Short\", \"nationId\": \"00000000-0000-0000-0002-000000000002\", \"stamp\": \"SK_Unit.png\", \"category\": \"Combat\", \"infantry\": true, \"steps\": 4, \"stepsCurrent\": 4"),
			("phases.json", "\"units\": [\"00000000-0000-0000-000a-00000000000d\"]", "\"units\": [\"00000000-0000-0000-000a-00000000000d\"], \"initiallyReduced\": true")));
		Unit guard = unit("RedGuard");
		Assert.Equal(4, guard.StepsMax);
		Assert.True(answerUntil(() => screen is GUIPhaseReinforcements, 120));
		Assert.Equal(UnitStatusType.On_Map, guard.PoolStatus);
		Assert.True(guard.IsAltered);
	}

	[Fact]
	public void J42_AReinforcementArrivesOnlyInItsTurnAndForItsSide()
	{
		startHotSeat();
		var reinforced = new List<(int, string)>();
		// The handler records (turn, player) each time the phase becomes Reinforcements. Up to
		// turn 2's Income, the only expected record is turn 1 for Red.
		GM.sc.OnCurrentPhaseChangedEvent += () => { if (GM.phases.currentPhaseType == GamePhaseType.Reinforcements) reinforced.Add((GM.sc.CurrentTurn, GM.currentPlayer.name)); };
		Assert.True(answerUntil(() => GM.sc.CurrentTurn == 2 && GM.phases.currentPhaseType == GamePhaseType.Income, 120));
		Assert.Equal(new[] { (1, "SK_Player_Red") }, reinforced);
		// Single also fails if RedGuard were on the map twice.
		Assert.Single(GM.units.Where(u => u.name == "SK_Unit_RedGuard" && u.PoolStatus == UnitStatusType.On_Map));
	}

	[Fact]
	public void J41_AircraftThatFlewOutReturnToTheirBaseAfterTheMoves()
	{
		startHotSeat();
		Unit fighters = unit("BlueFighters");
		Assert.True(answerUntil(() => GM.phases.currentPhaseType == GamePhaseType.AerialMovement));
		// NoMoveError is the code drag returns for an accepted move.
		Assert.Equal(MovementManager.NoMoveError, drag(fighters, "Ashmoor"));
		Assert.Equal("SK_Region_Ashmoor", GSM.map.regionFor(fighters).name);
		Assert.True(fighters.MustReturnToBase);
		Assert.True(answerUntil(() => GM.phases.currentPhaseType == GamePhaseType.AerialBackMovement));
		var summary = ((PhaseAerialBackMovement)GM.phases.current).movementSummary;
		Assert.Contains(fighters, Assert.Single(summary).Value);
		Assert.True(answerUntil(() => GM.phases.currentPhaseType != GamePhaseType.AerialBackMovement));
		// LastHost is the structure the fighters return into, which places them back in the
		// Westmark region.
		Assert.Equal("SK_Structure_Westmark", fighters.LastHost?.name);
		Assert.True(fighters.InsideHost);
		Assert.Equal("SK_Region_Westmark", GSM.map.regionFor(fighters).name);
	}

	/// <summary>The map's drag of a stack along regions (MovementManager, as the map drives it); returns the move's code.</summary>
	protected string drag(Unit u, params string[] path)
	{
		Map map = GSM.map;
		RegionAnchorUnitView view = map.viewFor(u);
		MovementManager mm = map.moveManager;
		// UnitFocused must come before StartPlanningMove. It receives the allowed domain, whether
		// the current player owns the stack, and the phase type.
		mm.UnitFocused(view, map.allowedMovingDomain, GM.currentPlayer.owns(view.units), GM.phases.currentPhaseType);
		// A null return never equals NoMoveError, so a refused planning step fails the caller's
		// assertion.
		if (!mm.StartPlanningMove(true)) return null;
		// Regions are added in path order. The last one is also given to EndPlanningMove as the
		// destination, with SharedData.invalidVector3 as the point.
		foreach (string r in path) mm.Add(map.viewFor(GM.regions.toArray.First(x => x.name == "SK_Region_" + r)));
		string code = mm.EndPlanningMove(GM.regions.toArray.First(x => x.name == "SK_Region_" + path[path.Length - 1]), SharedData.invalidVector3);
		// While the stack is still moving, the map's onEndMovement method is bound by name, so
		// arrival is handled as when the map drives the move. CreateDelegate throws if no method
		// with that name and signature exists.
		if (!mm.stackAtRest) mm.onEndMovement = (CommonDelegates.UnitRegionViewBoolDelegate)Delegate.CreateDelegate(typeof(CommonDelegates.UnitRegionViewBoolDelegate), map, "onEndMovement");
		EngineLoop.RunUntil(() => mm.stackAtRest, 900);
		// The five extra frames let the updates that follow arrival run before the test checks the
		// result.
		EngineLoop.RunFrames(5);
		return code;
	}
}
