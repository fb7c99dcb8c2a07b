/*
 * Shows a victory-point count next to the scenario's victory-point icon, for either a region or a
 * structure's production. Each set overload hides the window when given null input, a missing text
 * field or a zero count. Otherwise it writes the number and loads the icon through setSide.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowVictoryPoint : MonoBehaviour
{
    public RawImage icon;
    public Text     value;

    protected void setSide(NationSide side)
    {
        if (side == null || icon == null)
        {
            show(false);
            return;
        }

        // The icon comes from the scenario, not from the side, so here side only decides whether
        // the window is hidden.
        string path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconVP);
        icon.texture = AssetManager.Instance.loadTexture(path, false, true, false, true, false);
        show(!AssetManager.Instance.hadError);
    }

    public void set(Region region, NationSide side)
    {
        if (region == null || side          == null ||
            region.victoryPoints == 0 || value == null)
        {
            show(false);
            return;
        }

        value.text = region.victoryPoints.ToString();
        setSide(side);
        show(true);
    }

    public void set(Structure structure, NationSide side)
    {
        if (structure == null || side == null || structure.ProductionVictoryPoints == 0 ||
            value     == null)
        {
            show(false);
            return;
        }

        value.text = structure.ProductionVictoryPoints.ToString();
        setSide(side);
        show(true);
    }

    public void show(bool state) { gameObject.SetActive(state); }
}
