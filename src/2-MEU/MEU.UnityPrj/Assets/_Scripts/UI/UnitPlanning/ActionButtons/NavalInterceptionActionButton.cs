using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Control if the selected stack can or cannot perform a naval interception
/// </summary>
public class NavalInterceptionActionButton : UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);
        // Sets only the image and tooltip; no execute behaviour is added.
        update(PathGameData.ActionButtonImageNavalInterception);
        updateTooltip("Naval Interception", "");    
    }
}
