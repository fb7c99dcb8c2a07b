using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
public class TurnScratch : GameTest
{
	static void w(string s) { File.AppendAllText("/tmp/i6-explore.txt", s + "\n"); }
	[Fact]
	public void Explore()
	{
		File.Delete("/tmp/i6-explore.txt");
		Assert.True(startNewGame());
		var sc = GM.sc; var blue = GM.currentPlayer;
		var supply = (PhaseSupply)GM.phases.getPhase(GamePhaseType.Supply);
		supply.updateSupplyState(sc, true, false);
		w("unsupplied regions " + (supply.unsuppliedRegions()?.Count ?? -1) + " active " + supply.isActive(sc));
		foreach (var r in sc.Regions.toList) w($"{r.name} owned {blue.owns(r)} supplied {r.suppliesCurrentSide()} source {r.isSupplySourceFor(blue.nationSide)} units {string.Join("+", r.unitsAllied(blue.nationSide, true).Select(u => u.name + ":" + u.IsSupplyDependant + ":" + u.IsSupplied))} stacks {new UnitStackList(r.getAlliedUnitAnchors(blue)).stackCount}");
	}
}
