using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartupErrorsTests : GameTest
{
	[Fact]
	public void J46_TheSupplyScreenListsTheCutOffStackUnderItsRegionsName()
	{
		Assert.True(startNewGame());
		foreach (Player p in GM.players.players) p.playerType = PlayerType.Human;
		GM.regions.toList.Single(r => r.name == "SK_Region_Greenvale").setSide(GM.sc.nextPlayer(false).nationSide);
		EngineLoop.RunFrames(10);
		GUIScene screen() => Object.FindObjectsOfType<GUIScene>().FirstOrDefault(g => g.isPhaseScene);
		for (int i = 0; i < 60 && !(screen() is GUIPhaseSupply); i++)
		{
			if (live<GUIMessageBox>() != null) act("GUIMessageBox.onOkButton");
			else if (screen() != null) act(screen().GetType().Name + ".onNextPhase");
			else if (live<GUICards>().prePhaseCardPlay) act("GUICards.stopPrePhaseCardPlay");
			else if (live<HUD>().nextPhaseButton.gameObject.activeInHierarchy) live<HUD>().nextPhaseButton.OnPointerClick(null);
			else act("key Return");
			EngineLoop.RunFrames(10);
		}
		GUIPhaseSupply supply = Assert.IsType<GUIPhaseSupply>(screen());
		SupplyStackEntry entry = Assert.Single(supply.listRoot.GetComponentsInChildren<SupplyStackEntry>());
		Assert.Equal(L.str("SK_Region_Highcrag"), entry.regionButton.targetGraphic.GetComponent<Text>().text);
	}
}
