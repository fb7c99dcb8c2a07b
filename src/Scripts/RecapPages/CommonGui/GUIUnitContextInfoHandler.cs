/*
 * Shows info for the GUIUnit on this object. A stack of more than one unit uses alternativePrefab
 * with the whole stack when it is set; otherwise prefab gets the front unit. With no GUIUnit or an
 * empty stack it returns null, and nothing is shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIUnitContextInfoHandler : ContextInfoWindowHandler
{
	protected override ContextInfoWindow InitContextWindow()
	{
		GUIUnit guiUnit = GetComponent<GUIUnit>();

		if (guiUnit == null || Util.isNullOrEmpty(guiUnit.stack))
		{
			return null;
		}

		ContextInfoWindow infoWindow;
		var unitStack = guiUnit.stack;

		if (unitStack.count > 1 && alternativePrefab != null)
		{
			infoWindow = Instantiate(alternativePrefab);
			infoWindow.Init(unitStack);
		}
		else
		{
			infoWindow = Instantiate(prefab);
			infoWindow.Init(unitStack.unitInFront);
		}

		return infoWindow;
	}
}
