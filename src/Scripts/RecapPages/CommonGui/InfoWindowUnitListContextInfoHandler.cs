/*
 * Passes the unit of the InfoWindowUnitListEntry on this object to the window. It returns null,
 * showing nothing, only when that entry component is missing.
 */
using UnityEngine;

public class InfoWindowUnitListContextInfoHandler : ContextInfoWindowHandler
{
	protected override ContextInfoWindow InitContextWindow()
	{
		InfoWindowUnitListEntry entryGUI = GetComponent<InfoWindowUnitListEntry>();

		if (entryGUI == null)
		{
			return null;
		}

		ContextInfoWindow infoWindow = Instantiate(prefab);
		infoWindow.Init(entryGUI.unit);

		return infoWindow;
	}
}
