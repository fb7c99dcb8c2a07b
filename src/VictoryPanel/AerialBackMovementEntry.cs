/*
 * A row for choosing a region during an aerial step back. set stores the region, adds the unit
 * stack to the container and labels the button. A click passes the stored region to onClickRegion
 * and hides the tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Used by the PhaseRaidStepBackEntry in GameUI in coroutine PhaseRaidStepBack
/// </summary>
public class AerialBackMovementEntry : MonoBehaviour
{
    public UnitStackContainerView container;

    public Button regionButton;

    public CommonDelegates.RegionViewDelegate onClickRegion;

    [SerializeField] protected RegionView pRegion { get; set; }

    public void set(RegionView region, UnitStack stack)
    {
        // A null region or an empty stack leaves the row unfilled, so pRegion keeps its previous
        // value, which is null by default.
        if (region == null || Util.isNullOrEmpty(stack))
        {
            return;
        }

        pRegion = region;
        if (container != null)
        {
            container.AddStack(stack);
        }
        if (regionButton != null)
        {
            // The label is the Text on the button's target graphic.
            regionButton.targetGraphic.GetComponent<Text>().text = L.str(region.region.name);
        }
    }

    public void onRegionClicked()
    {
        if (onClickRegion != null)
        {
            onClickRegion(pRegion);
        }
        TooltipManager.Instance.hide();
    }
}
