/*
 * Static shortcuts into GM.gameScene. The map, HUD, card GUI and dragged-stack getters each return
 * null when no game scene is set. The two phase calls forward straight to the scene, so a scene
 * must exist before they are called.
 */
using UnityEngine;

public static class GSM 
{
	public static Map map 
	{
		get {
			if (GM.gameScene == null)
				return null;
			return GM.gameScene.map; 
		}
	}

	public static HUD hud 
	{
		get {
			if (GM.gameScene == null)
				return null;
			return GM.gameScene.hud; 
		}
	}

	public static GUICards guiCards
	{
		get {
			if (GM.gameScene == null)
				return null;
			return GM.gameScene.guiCards;
		}
	}

	public static GUIDraggedUnitStack draggedStack {
		get {
			if (GM.gameScene == null)
				return null;
			return GM.gameScene.draggedStack;
		}
	}
	
	public static void OnPhaseChanged()
	{
		GM.gameScene.OnPhaseChanged ();
	}

	public static void OnPhaseExecuted()
	{
		GM.gameScene.OnPhaseExecuted ();
	}
}
