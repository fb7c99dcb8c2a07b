/*
 * Puts the region of the first unit of the selected stack into battle state and then disables the
 * button, so the attack is triggered once.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiddenAttackActionButton : UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);
        update(PathGameData.ActionButtonImageHiddenAttack);
        updateTooltip(L.str("ActionButton_Tooltip_HiddenAttack"), "");
    }

    public override void execute()
    {
        base.execute();
        if(pStack == null)
        {
            return;
        }

        Region r = GM.regions.regionWith(pStack[0]);
        RegionView rv = GM.regions.viewForRegion(r);

        if(rv != null)
        {
            rv.setInBattle(true);
        }
        
        enable(false);
    }
}
