/*
 * Toggles strategic bombing for the selected stack and keeps the region's battle state in step.
 * update reads isBombing and shows either the bombard icon or the cancel icon. execute flips the
 * flag, writes it to the stack, updates the battle state, and then calls update so the icon and
 * tooltip follow the new state.
 */
using UnityEngine;
using UnityEngine.UI;

public class StrategicBombingActionButton : UnitActionButton
{
    private bool pIsBombing;

    public override void update(UnitStack stack)
    {
        base.update(stack);

        pIsBombing     = stack.isBombing;
        // The button is always enabled, whatever base.update decided.
        pEnabled       = true;

        if (pIsBombing)
        {
            update(PathGameData.ActionButtonImageStrategicBombingCancel);
            updateTooltip(L.str("ActionButton_Tooltip_BombardCancel"), "");
            return;
        }

        update(PathGameData.ActionButtonImageStrategicBombing);
        updateTooltip(L.str("ActionButton_Tooltip_Bombard"), "");
    }

    public override void execute()
    {
        base.execute();

        pIsBombing = !pIsBombing;

        pStack.setBombing(pIsBombing);
        updateBattleState();
        update(pStack);
    }

    protected void updateBattleState()
    {
        if (Util.isNullOrEmpty(pStack))
        {
            return;
        }

        Region r = GM.regions.regionWith(pStack[0]);

        if (r == null)
        {
            return;
        }

        RegionView rv = GSM.map.viewFor(r);
        if (rv == null)
        {
            return;
        }

        RegionAnchorUnitView v = rv.unitViewFor(pStack[0]);

        if (v == null)
        {
            return;
        }

        // The whole contents of the view, all its stacks merged, is used as the battle stack.
        UnitStack stack = v.stacks.ToUnitStack();
        if(stack == null)
        {
            return;
        }

        if (pIsBombing)
        {
            // When bombing starts in a region in battle, the status is recomputed, and the battle
            // is cancelled if the region no longer counts as in battle.
            if (rv.isInBattle)
            {
                GM.sc.updateBattleStatus(r);

                if (!r.isInBattle)
                {
                    RegionController.cancelBattle(rv, stack);
                }
            }
        }
        else if(!pIsBombing)
        {
            // When bombing stops, the status is recomputed and a battle starts if the region now
            // counts as in battle.
            GM.sc.updateBattleStatus(r);

            if (r.isInBattle)
            {
                RegionController.startBattle(rv, stack, v);
            }
        }
    }
}
