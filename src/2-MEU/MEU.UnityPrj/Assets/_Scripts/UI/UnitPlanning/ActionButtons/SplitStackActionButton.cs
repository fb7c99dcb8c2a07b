/*
 * Splits the selected stack on the map into a new stack drawn at an offset. The icon depends on
 * the current phase: aerial or aerial-defense movement, naval movement or land movement, and there
 * is no image in any other phase.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplitStackActionButton : UnitActionButton
{
    /// <summary>
    /// Screen offset passed to RegionView.split: 7 in x and 7 in y.
    /// </summary>
    private readonly Vector3 positionDelta = new Vector3(7, 7, 0);

    protected static string imagePath
    {
        get
        {
            GamePhaseType p = GM.currentPhase.type; 
            if (p == GamePhaseType.AerialDefenseMovement || p == GamePhaseType.AerialMovement)
            {
                return PathGameData.ActionButtonStackSplitAir;
            }
            else if (p == GamePhaseType.NavalMovement)
            {
                return PathGameData.ActionButtonStackSplitSea; 
            }
            else if (p == GamePhaseType.LandMovement)
            {
                return PathGameData.ActionButtonStackSplitLand;
            }

            return string.Empty;
        }
    }

    public override void update(UnitStack stack)
    {
        base.update(stack);
        update(imagePath);
        updateTooltip("ActionButton_Tooltip_SplitStack", "");
        // pStack is set here from the given stack.
        pStack = stack;
    }

    public override void execute()
    {
        if (Util.isNullOrEmpty(pStack))
        {
            return;
        }

        Region r = GM.regions.regionWith(pStack[0], true, true);
        RegionView rv = GSM.map.viewFor(r);
        if(rv != null)
        {
            // The stack leaves the stack viewer only when split returns a result.
            if(rv.split(pStack, positionDelta) != null)
            {
                GM.gameScene.hud.removeFromStackViewer(pStack);
            }
        }
    }
}
