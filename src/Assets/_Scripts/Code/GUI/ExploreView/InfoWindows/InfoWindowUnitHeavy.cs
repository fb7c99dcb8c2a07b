/*
 * Marks heavy units with their movement-type icon, tinted in the shared heavy colour; the tint is
 * set once in Awake and the sprite on each setUnit.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowUnitHeavy : MonoBehaviour
{
    public Image icon;

    private void Awake()
    {
        icon.color = SharedData.unitHeavyColor;
    }

    public void setUnit(Unit unit)
    {
        if (unit == null || !unit.IsHeavy)
        {
            show(false);
            return;
        }

        icon.sprite = MonoSingleton<UIManager>.Instance.getMovementTypeIconForUnit(unit);
        show(true);
    }

    public void show(bool state) { gameObject.SetActive(state); }
}
