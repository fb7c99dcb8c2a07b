/*
 * Builds the side info window for the player shown by the parent HUDSide, passing that player's
 * nation side to Init. When there is no HUDSide or no player, it disables itself and returns no
 * window.
 */
using UnityEngine;

public class SideContextInfoHandler : ContextInfoWindowHandler
{
    protected override ContextInfoWindow InitContextWindow()
    {
        HUDSide side = GetComponentInParent<HUDSide>();
        if (side == null || side.player == null)
        {
            enabled = false;
            return null;
        }

        ContextInfoWindow retVal = Instantiate(prefab);
        retVal.Init(side.player.nationSide);
        
        return retVal;
    }
}
