/*
 * Makes the same choice between alternativePrefab for the whole stack and prefab for the front
 * unit, but reads the stack through the front unit of the GUIUnitStack on this object. With no
 * front unit or an empty stack it returns null, so DisplayWindow stops; unlike the battle
 * handlers, it leaves the component enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIUnitStackContextInfoHandler : ContextInfoWindowHandler
{
	protected override ContextInfoWindow InitContextWindow()
	{
		GUIUnitStack guiUnitStack = GetComponent<GUIUnitStack>();

		if (guiUnitStack == null || guiUnitStack.frontUnit == null ||
			Util.isNullOrEmpty(guiUnitStack.frontUnit.stack))
		{
			return null;
		}

		ContextInfoWindow infoWindow;
		var unitStack = guiUnitStack.frontUnit.stack;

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
