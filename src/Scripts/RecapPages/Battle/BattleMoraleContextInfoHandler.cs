/*
 * Builds the morale window from the active battle phase's morale details for the role of the
 * enclosing player HUD bar. Outside a battle, or without the bar or controller, it disables this
 * component and returns null, so nothing is shown.
 */
using UnityEngine;

public class BattleMoraleContextInfoHandler : ContextInfoWindowHandler
{
	protected override ContextInfoWindow InitContextWindow()
	{
		var playerBarGui = GetComponentInParent<GUIBattleHUDPlayer>();
		PhaseBattle phaseBattle = GM.currentPhase as PhaseBattle;

		if (playerBarGui == null || phaseBattle == null || phaseBattle.battleCtlr == null)
		{
			enabled = false;
			return null;
		}

		var infoWindow = Instantiate(prefab);
		infoWindow.Init(phaseBattle.battleCtlr.BattleMoraleDetails(playerBarGui.Role));
		return infoWindow;
	}
}
