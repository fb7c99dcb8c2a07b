using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TurnSupplyTests : GameTest
{
	readonly ITestOutputHelper o;
	public TurnSupplyTests(ITestOutputHelper o) { this.o = o; }
	static GUIScene screen => UnityEngine.Object.FindObjectsOfType<GUIScene>().FirstOrDefault(g => g.isPhaseScene);
	void startHotSeat()
	{
		Assert.True(startNewGame());
		foreach (Player p in GM.players.players) p.playerType = PlayerType.Human;
		EngineLoop.RunFrames(10);
	}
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
	static Unit unit(string name) => GM.units.First(u => u.name == "SK_Unit_" + name);
	static RegionView view(string name) => GSM.map.regionViews.First(r => r.region.name == "SK_Region_" + name);

	/// <summary>Drags the unit from the purchase toolbar onto the region: the list's drag of its counter, the map's
	/// pointer entering the region and its drop there, the drag's end. Returns the purchase phase.</summary>
	PhasePurchase drop(Unit u, string region)
	{
		GUIUnitStack counter = live<GUIPhasePurchase>().toolbar.getUnitView(u);
		RegionView target = view(region);
		var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerDrag = counter.frontUnit.gameObject, dragging = true };
		counter.frontUnit.OnBeginDrag(data);
		target.onPointerEnter(GSM.hud.draggedStack, data);
		counter.frontUnit.OnDrag(data);
		GSM.hud.draggedStack.droppedOn(target, data);
		counter.frontUnit.OnEndDrag(data);
		EngineLoop.RunFrames(5);
		return (PhasePurchase)GM.phases.current;
	}

	[Fact]
	public void J45_J58_AUnitBoughtOnAProductionRegionIsPaidForAndStandsThereAfterUnitDelivery()
	{
		startHotSeat();
		Unit reserve = unit("BlueReserve");
		Assert.True(answerUntil(() => screen is GUIPhasePurchase));
		int treasury = GM.currentPlayer.treasury;
		PhasePurchase purchase = drop(reserve, "Westmark");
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
		Assert.Empty(drop(reserve, "Greenvale").BoughtUnitsList ?? new UnitStack());
		act("GUIMessageBox.onOkButton");
		GM.currentPlayer.treasury = 3;
		Assert.Empty(drop(reserve, "Westmark").BoughtUnitsList ?? new UnitStack());
		Assert.False(reserve.IsInProduction);
	}
}
