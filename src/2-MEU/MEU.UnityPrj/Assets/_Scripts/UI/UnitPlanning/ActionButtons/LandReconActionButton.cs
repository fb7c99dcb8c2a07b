using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Control if the selected stack can or cannot perform a land recon 
/// </summary>
public class LandReconActionButton: UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);
        // Sets only the image and tooltip; no execute behaviour is added.
        update(PathGameData.ActionButtonImageLandRecon);
        updateTooltip("Land Recon", "");    
    }
}
