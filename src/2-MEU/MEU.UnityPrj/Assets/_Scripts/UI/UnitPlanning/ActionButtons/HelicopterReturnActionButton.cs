/*
 * Toggles a permanent ForceReturnToBase modifier on the units of a helicopter stack in the air.
 * update disables the button for any other stack, and for mixed stacks in which only some units
 * carry the modifier. Otherwise the icon and tooltip show the order the next click gives: "stay"
 * when all units return to base, "return" when none do. allReturnToBase and noReturnToBase both
 * ignore null units.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelicopterReturnActionButton : UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);
        update(PathGameData.ActionButtonImageHelicoReturnBase);

        if (!stack.isHelicopterStack() || stack.mainMoveDomain != DomainType.Air)
        {
            enable(false);
            updateTooltip("", "");
            return;
        }

        if (allReturnToBase())
        {
            update(PathGameData.ActionButtonImageHelicoStayRegion);
            updateTooltip("ActionButton_Tooltip_HelicoStayOrder", "");
        }
        else if (noReturnToBase())
        {
            update(PathGameData.ActionButtonImageHelicoReturnBase);
            updateTooltip("ActionButton_Tooltip_HelicoReturnOrder", "");
        }
        else
        {
            // Mixed stack: some units return to base and some do not, so neither order applies.
            enable(false);
        }
    }

    public override void execute()
    {
        base.execute();
        if (!Util.isNullOrEmpty(pStack))
        {
            if (allReturnToBase())
            {
                pStack.RemoveModifiers(ModificatorEffectType.ForceReturnToBase, true);

                update(PathGameData.ActionButtonImageHelicoReturnBase);
                updateTooltip("ActionButton_Tooltip_HelicoReturnOrder", "");
            }
            else if (noReturnToBase())
            {
                Modificator m = new Modificator(ModificatorEffectType.ForceReturnToBase, ModificatorType.Alteration, ModificatorDurationType.Permanent, "Force Helicopter to return to base");
                // Marked non-removable, so it stays until this button clears it again.
                m.removable = false;
                pStack.AddModifier(m);

                update(PathGameData.ActionButtonImageHelicoStayRegion);
                updateTooltip("ActionButton_Tooltip_HelicoStayOrder", "");
            }
        }
    }

    /// <summary>
    /// A stack holding only null units gives true here and also in noReturnToBase; because this
    /// check runs first, such a stack shows the "stay" order.
    /// </summary>
    protected bool allReturnToBase()
    {
        if (Util.isNullOrEmpty(pStack))
        {
            return false;
        }

        Unit u;
        for(int us = 0, s = pStack.count; us < s; us++)
        {
            u = pStack[us];
            if(u == null)
            {
                continue;
            }

            if(!u.GetModifiers().hasEffect(ModificatorEffectType.ForceReturnToBase))
            {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Returns false on the first unit that carries the modifier.
    /// </summary>
    protected bool noReturnToBase()
    {
        if (Util.isNullOrEmpty(pStack))
        {
            return false;
        }

        Unit u;
        for (int us = 0, s = pStack.count; us < s; us++)
        {
            u = pStack[us];
            if (u == null)
            {
                continue;
            }

            if (u.GetModifiers().hasEffect(ModificatorEffectType.ForceReturnToBase))
            {
                return false;
            }
        }

        return true;
    }
}
