/*
 * Shows an optional extra icon with a tooltip on a battle unit counter, driven by SetUnit. The
 * whole object is hidden when the unit has no icon name or its texture does not load. The tooltip
 * component is disabled when the tooltip text is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleUnitViewSpecialIcon : MonoBehaviour {
    [SerializeField] private TooltipComponent ttComponent;
    [SerializeField] private RawImage icon;

    //-------------------------------------------------------------------------
    public void SetUnit(Unit unit) {
        if (unit == null || TextUtil.isNullOrEmpty(unit.SpecialBattleIcon)) {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        // The icon name is resolved against the current scenario's unit graphics path.
        var texture = AM.LoadTexture(GM.currentScenario.pathToUnitsGraphx(unit.SpecialBattleIcon), false, true);
        if (texture == null) {
            gameObject.SetActive(false);
            return;
        }
        SetIcon(texture);
        SetTooltip(unit.SpecialBattleIconTooltip);
    }

    //-------------------------------------------------------------------------
    private void SetIcon(Texture texture) {
        icon.texture = texture;
    }

    //-------------------------------------------------------------------------
    private void SetTooltip(string text) {
        if (TextUtil.isNullOrEmpty(text)) {
            ttComponent.enabled = false;
            return;
        }

        ttComponent.enabled = true;
        ttComponent.SetText(text, null);
    }
}
