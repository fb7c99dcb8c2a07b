/*
 * Fills the window with the unit of the BattleUnitView on this object. With no view or no unit, it
 * disables this component and returns null, so DisplayWindow shows nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BattleUnitStackContextInfoHandler : ContextInfoWindowHandler
{
	protected override ContextInfoWindow InitContextWindow()
	{
		BattleUnitView battleUnitGui = GetComponent<BattleUnitView>();

		if (battleUnitGui == null || battleUnitGui.unit == null)
		{
			enabled = false;
			return null;
		}

		ContextInfoWindow infoWindow = Instantiate(prefab);
		var unit = battleUnitGui.unit;

		infoWindow.Init(unit);

		return infoWindow;
	}
}
