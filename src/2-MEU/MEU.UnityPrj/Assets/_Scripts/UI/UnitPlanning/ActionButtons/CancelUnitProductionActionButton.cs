/*
 * Cancels production of the selected stack's units once the player confirms an alert. onOk acts
 * only during the purchase phase. For each unit that has a production region, it removes the unit
 * from that region's production and turns off the region's production anchor once the region
 * produces nothing else. It then removes the cancelled units from the stack viewer and passes them
 * to the purchase phase.
 */
using UnityEngine;

public class CancelUnitProductionActionButton : UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);
        update(PathGameData.ActionButtonImageCancelProduction);
        updateTooltip("ActionButton_Tooltip_CancelProduction", "");
    }

    public override void execute()
    {
        base.execute();
        MonoSingleton<AlertManager>.Instance.alertCancelUnitProduction(new SimpleMsBoxEvent(onOk), new SimpleMsBoxEvent(onCancel));
    }

    /// <summary>
    /// Declining the alert leaves production unchanged.
    /// </summary>
    protected void onCancel()
    {
    }

    protected void onOk()
    {
        RegionController regionController = GM.regions;

        PhasePurchase phasePurchase = GM.currentPhase as PhasePurchase;
        if (phasePurchase == null)
        {
            return;
        }

        Unit   u;
        Region r;
        UnitStack cancelledStack = new UnitStack();
        // The in-production flag is cleared for the whole stack, including units that have no
        // production region.
        pStack.setInProduction(false);
        for (int i = 0; i < pStack.count; i++)
        {
            u = pStack[i];
            r = regionController.getProductionRegion(u);
            if (r == null)
            {
                continue;
            }
            
            r.removeProduction(u);
            cancelledStack.addUnit(u);

            // The anchor is hidden only after the region's last production has been removed.
            if (!r.producesUnits())
            {
                r.enableProductionAnchor(false);
                RegionView rv = GSM.map.viewFor(r);
                if (rv != null)
                {
                    rv.updateAnchorsView(RegionAnchorType.Production, false);
                }
            }
        }

        GSM.hud.removeFromStackViewer(cancelledStack);
        // Only units actually removed from a region are passed on, not the whole stack.
        phasePurchase.CancelProduction(cancelledStack);
    }
}
