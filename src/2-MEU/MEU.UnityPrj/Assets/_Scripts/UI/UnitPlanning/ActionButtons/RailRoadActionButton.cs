using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Control if the selected stack can or cannot perform a rail road 
/// </summary>
public class RailRoadActionButton : UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);
        // Sets only the image and tooltip; no execute behaviour is added.
        update(PathGameData.ActionButtonImageRailRoad);
        updateTooltip("Rail Road", "");    
    }
}
