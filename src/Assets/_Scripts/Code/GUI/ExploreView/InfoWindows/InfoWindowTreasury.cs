/*
 * Shows an income figure next to the treasury icon of a side's main nation, for either a region's
 * income or a structure's production income. Each set overload hides the window when given null
 * input, a missing text field or zero income. Otherwise it writes the number and loads the icon
 * through setSide.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowTreasury : MonoBehaviour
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

        // The icon comes from the side's main nation, so every nation on a side shows that same
        // treasury icon.
        string path = GM.currentScenario.pathToNationsGraphx(side.mainNation.treasuryIcon);
        icon.texture = AssetManager.Instance.loadTexture(path, false, true, false, true, false);
        show(!AssetManager.Instance.hadError);
    }

    public void set(Region region, NationSide side)
    {
        if (region == null || side          == null ||
            region.income == 0 || value == null)
        {
            show(false);
            return;
        }

        value.text = region.income.ToString();
        setSide(side);
        show(true);
    }

    public void set(Structure structure, NationSide side)
    {
        if (structure == null || side                      == null ||
            structure.ProductionIncome == 0 || value == null)
        {
            show(false);
            return;
        }

        value.text = structure.ProductionIncome.ToString();
        setSide(side);
        show(true);
    }

    public void show(bool state) { gameObject.SetActive(state); }
}
