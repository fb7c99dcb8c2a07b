using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Control if the selected stack can or cannot perform an air recon 
/// </summary>
public class AirReconActionButton : UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);
        // Sets only the image and tooltip; no execute behaviour is added.
        update(PathGameData.ActionButtonImageAirRecon);
        updateTooltip("Air Recon", "");
    }
}
