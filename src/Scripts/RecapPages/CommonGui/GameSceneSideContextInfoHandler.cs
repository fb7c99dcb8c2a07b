/*
 * Creates the window from prefab and initialises it with the current side; it never returns null
 * itself.
 */
using UnityEngine;

public class GameSceneSideContextInfoHandler : ContextInfoWindowHandler
{
	protected override ContextInfoWindow InitContextWindow()
	{
		ContextInfoWindow infoWindow = Instantiate(prefab);

		infoWindow.Init(GM.currentSide);

		return infoWindow;
	}
}
