/*
 * Loads a unit's role icon from the scenario's unit graphics and shows the window only when the
 * unit and icon field exist and the load reports no error.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowUnitRole : MonoBehaviour
{
    public RawImage icon;

    public void setUnit(Unit unit)
    {
        if (unit == null || icon == null)
        {
            show(false);
            return;
        }

        string path = GM.currentScenario.pathToUnitsGraphx(unit.UnitRoleIcon);
        icon.texture = AssetManager.Instance.loadTexture(path, false, true, false, true, false);
        
        if (AssetManager.Instance.hadError)
        {
            show(false);
            return;
        }

        show(true);
    }

    public void show(bool state) { gameObject.SetActive(state); }
}
