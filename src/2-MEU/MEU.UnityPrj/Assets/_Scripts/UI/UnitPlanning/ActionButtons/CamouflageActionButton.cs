/*
 * Toggles whether the selected stack is hidden. update picks the icon from the hidden state and
 * the main move domain, and disables the button for a visible stack in a region marked
 * JustConquered. execute hides a visible stack at once. Revealing a hidden stack first settles its
 * region: with no visible enemies the region passes to the stack's side and is marked
 * JustConquered for the turn; otherwise a battle starts, provided the leader and combat checks
 * pass. Only then is the stack made visible and the fog of war updated; a failed check returns
 * with the stack still hidden.
 */
using UnityEngine.UI;
using UnityEngine;
 
public class CamouflageActionButton : UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);
        updateImage();
        updateTooltip(L.str("ActionButton_Tooltip_Camouflage"), "");

        Region r = GM.regions.regionWith(pStack[0]);
        // JustConquered blocks a visible stack from hiding in that region, while a hidden stack
        // can still reveal itself there.
        if (stack == null || 
           (r.hasModificator(ModificatorEffectType.JustConquered) && !stack.isHidden()))
        {
            enable(false);
        }
    }

    public override void execute()
    {
        base.execute();
        if (pStack == null)
        {
            return;
        }

        if (pStack.isHidden())
        {
            // getting revealed, inform others before hand
            Region r = GM.regions.regionWith(pStack[0]);
            NationSide side = GM.nationSides.sideFor(pStack);

            // The enemy query gets stickToStructure set when the region has a structure that is
            // not a fortification; allEnemies is taken without that flag.
            bool stickToStructure = r.structure != null && !r.structure.IsFortification;
            UnitStack enemies = r.unitsEnemy(side, stickToStructure);
            UnitStack allEnemies = r.unitsEnemy(side);

            RegionView rv = GM.regions.viewForRegion(r);
            // When no enemy in that query is visible, there is no fight, and the region changes
            // side if it is not already held by the stack's side.
            if (Util.isNullOrEmpty(enemies) || enemies.isHidden())
            {
                if (r.nationSide != side)
                {
                    if (GM.sc.changeNationality(r, side))
                    {
                        GSM.hud.updateHUDInfos();
                    }

                    Modificator m = new Modificator(ModificatorEffectType.JustConquered,  ModificatorType.Alteration, ModificatorDurationType.EndOfTurn,
                                                    "Region conquered by revealing a hidden unit, impossible to hide there during this turn");

                    // The modifier lasts until the end of the turn, which is what update checks to
                    // keep the stack from hiding again in this region.
                    r.AddModifier(m);

                    rv?.updateAnchorsView(RegionAnchorType.NationFlag);
                    rv?.updateColor();
                    rv?.updateAnchorsView(RegionAnchorType.Structure);
                    enable(false);
                }
            }
            // we enter in combat
            else
            {
                if(r.domain == DomainType.Land)
                {
                    // In land regions a stack without a leader may attack only if
                    // CanAttackWithoutLeader allows it; otherwise a red message appears at the
                    // stack's map position.
                    if(!pStack.hasLeader() && !GM.units.CanAttackWithoutLeader(pStack))
                    {
                        Vector3 p = GM.gameScene.map.getUnitMapPosition(pStack[0]);
                        MonoSingleton<InGameMessageManager>.Instance.setColor(Color.red);
                        MonoSingleton<InGameMessageManager>.Instance.showDynamic("Movement_Stack_Leader_Needed", p, true);
                        return;
                    }
                }

                // At least one Combat unit is required, and CanAttack must accept the enemies'
                // move domains against the stack's main domain.
                if(pStack.withCategory(UnitCategoryType.Combat).count == 0 || !GM.units.CanAttack(pStack, enemies.mainMoveDomains, pStack.mainMoveDomain))
                {
                    Vector3 p = GM.gameScene.map.getUnitMapPosition(pStack[0]);
                    MonoSingleton<InGameMessageManager>.Instance.setColor(Color.red);
                    MonoSingleton<InGameMessageManager>.Instance.showDynamic("Movement_No_Unit_Can_Fight", p, true);                    
                    return;
                }

                rv.setInBattle(true);
                if(Util.isNullOrEmpty(allEnemies))
                {
                    rv.outOfStructure(enemies, true);
                }
                rv.updateAnchorsView(RegionAnchorType.BattleSymbol);      
            }
            
            // This is reached only when no check above returned, so the stack is revealed only
            // after the conquest or battle state is set.
            pStack.setHidden(false);
            GSM.map.updateFOW();
        }
        else
        {
            pStack.setHidden(true);
        }

        updateImage();
    }

    /// <summary>
    /// A hidden stack gets the "show" icon and a visible one gets the "hide" icon; stacks whose
    /// main domain is neither Land nor Sea keep their previous image.
    /// </summary>
    protected void updateImage()
    {
        if (pStack.isHidden())
        {
            if (pStack.mainMoveDomain == DomainType.Land)
            {
                update(PathGameData.ActionButtonImageLandShow);
                return;
            }
            else if (pStack.mainMoveDomain == DomainType.Sea)
            {
                update(PathGameData.ActionButtonImageSeaShow);
                return;
            }
        }
        else
        {
            if (pStack.mainMoveDomain == DomainType.Land)
            {
                update(PathGameData.ActionButtonImageLandHide);
                return;
            }
            else if (pStack.mainMoveDomain == DomainType.Sea)
            {
                update(PathGameData.ActionButtonImageSeaHide);
                return;
            }
        }
    }
}
