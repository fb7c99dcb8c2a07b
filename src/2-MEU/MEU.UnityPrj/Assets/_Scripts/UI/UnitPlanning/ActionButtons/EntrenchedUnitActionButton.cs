/*
 * Lets a stack that has not moved entrench. update disables the button once the stack has moved or
 * is already entrenched.
 */
using UnityEngine;
using UnityEngine.UI;

public class EntrenchedUnitActionButton : UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);
        enable(!stack.hasMoved() && !stack.isEntrenched());
        update(PathGameData.ActionButtonImageEntrenched);
        updateTooltip("ActionButton_Tooltip_Entrench", "");
    }

    public override void execute()
    {
        base.execute();
        if (pStack != null)
        {
            // This flips the state; because update enables the button only for non-entrenched
            // stacks, a click normally entrenches and then disables the button.
            pStack.setEntrenched(!pStack.isEntrenched());

            if (pStack.isEntrenched())
            {
                enable(false);
            }
            else
            {
                update(PathGameData.ActionButtonImageEntrenched);
            }
        }
    }
}
