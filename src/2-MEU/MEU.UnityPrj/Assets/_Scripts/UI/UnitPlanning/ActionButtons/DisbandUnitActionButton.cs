/*
 * Asks for confirmation, then kills the selected stack as a voluntary disband, clears it from the
 * selected view and the stack viewer, and refreshes the structure anchor of the region it was
 * inside.
 */
using UnityEngine.UI;

public class DisbandUnitActionButton : UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);
        update(PathGameData.ActionButtonImageDisband);
        updateTooltip("ActionButton_Tooltip_Disband", "");
    }

    public override void execute()
    {
        base.execute();
        MonoSingleton<AlertManager>.Instance.alertDisbandUnit(new SimpleMsBoxEvent(onOk), new SimpleMsBoxEvent(onCancel));
    }

    protected void onOk()
    {
        Structure s = null;
        // The structure is recorded before the kill so that its region's structure anchor can be
        // refreshed afterwards.
        if (pStack.insideStructure)
        {
            s = pStack.structureStackIsIn;
        }

        GM.units.KillStack(pStack, UnitDamageCause.VoluntaryDisband);
        if (GSM.map.selectedStackView != null)
        {
            // The selected stack view drops the units that were just killed.
            GSM.map.selectedStackView.RemoveDeadUnits(true);
        }

        GM.gameScene.hud.removeFromStackViewer(pStack);

        if (s != null)
        {
            Region r = GM.regions.withStructure(s);
            if (r != null)
            {
                RegionView rv = GSM.map.viewFor(r);
                if (rv != null)
                {
                    rv.updateAnchorsView(RegionAnchorType.Structure, false);
                }
            }
        }
    }

    protected void onCancel()
    {
    }
}
