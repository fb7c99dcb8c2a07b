/*
 * Decides whether a fortified region counts as besieged and whether port-connected sea regions
 * form a blockade. The three siege checks follow the same path: they reject null input, disabled
 * sieges or a running battle, then find the structure owner's side. They then total the current
 * steps of the opposing non-hidden land combat units and compare that total with
 * MinStepsToBesiege. When the blockade rule is on, a port also needs a blockade. simulateBlockade
 * adds a moving stack to its destination, compares each connected region's blockade state before
 * and after, and then removes the stack again.
 */
using System.Collections.Generic;

public static class SiegeRules
{
    public static bool IsInSiege(Region region, ScenarioController sController)
    {
        if (region == null) return false;
        if (sController == null || !sController.Phases.siegesEnabled) return false;
        if (region.isInBattle) return false;

        var structure = region.structure;
        if (structure == null) return false;

        // The defending side comes from the structure's nation, not from the units present, so any
        // unit hostile to that side counts as a besieger.
        var structureSide = sController.NationSides[region.structure.Nation];
        var enemyStack = region.unitsEnemy(structureSide);
        if (Util.isNullOrEmpty(enemyStack)) return false;

        var enemyLandCombat = enemyStack.withoutHidden().withMainMoveDomain(DomainType.Land).withCategory(UnitCategoryType.Combat);
        // Hidden, non-land and non-combat units add nothing here. For example, with
        // MinStepsToBesiege 4 and visible enemy land combat units holding 3 current steps in
        // total, the result is false.
        if (enemyLandCombat.stepsCurrent < structure.MinStepsToBesiege) return false;
        if (!structure.IsFortification) return false;

        // Only ports are held to the blockade rule; a fortification that is not a port passes here
        // either way.
        if (sController.Current.sRule_siegeNeedsBlockade && structure.IsPort && !VerifyBlockade(region)) return false;

        return true;
    }

    /// <summary>
    /// Judges a siege that would exist once movingBesiegerStack is counted. Its steps are pooled
    /// with units already in the region that are allied to its side.
    /// </summary>
    public static bool isInSiege(Region region, UnitStack movingBesiegerStack, ScenarioController sController)
    {
        if (region == null || sController == null || !sController.Phases.siegesEnabled ||
            Util.isNullOrEmpty(movingBesiegerStack) || region.isInBattle) return false;

        var structure = region.structure;
        if (structure == null) return false;
        if (!structure.IsFortification) return false;

        var structureSide = sController.NationSides[region.structure.Nation];
        var besiegerSide = sController.NationSides[movingBesiegerStack];
        // A stack on the defenders' own side cannot besiege them.
        if (besiegerSide == structureSide) return false;

        // The region's allied units are added to a new stack, so the steps of the arriving and
        // waiting besiegers are summed together.
        var besiegerLand = new UnitStack(movingBesiegerStack);
        besiegerLand.AddStack(region.unitsAllied(besiegerSide));
        var besiegerLandCombat = besiegerLand.withoutHidden().withMainMoveDomain(DomainType.Land).withCategory(UnitCategoryType.Combat);
        if (besiegerLandCombat.stepsCurrent < structure.MinStepsToBesiege) return false;

        if (sController.Current.sRule_siegeNeedsBlockade && structure.IsPort && !VerifyBlockade(region)) return false;

        return true;
    }

    /// <summary>
    /// True only when every siege condition holds except the blockade. The blockade rule must be
    /// on, the fortification must be a port, and enemy strength must be enough, yet no blockade
    /// exists.
    /// </summary>
    public static bool isInSiegeIfBlockade(Region region, ScenarioController sController)
    {
        if (region == null) return false;
        if (sController == null || !sController.Phases.siegesEnabled) return false;
        if (region.isInBattle) return false;
        if (!sController.Current.sRule_siegeNeedsBlockade) return false;

        var structure = region.structure;
        if (structure == null) return false;

        var structureSide = sController.NationSides[region.structure.Nation];
        var enemyStack = region.unitsEnemy(structureSide);
        if (Util.isNullOrEmpty(enemyStack)) return false;

        var enemyLandCombat = enemyStack.withoutHidden().withMainMoveDomain(DomainType.Land).withCategory(UnitCategoryType.Combat);
        if (enemyLandCombat.stepsCurrent < structure.MinStepsToBesiege) return false;

        if (!structure.IsFortification || !structure.IsPort) return false;
        // This test is inverted: an existing blockade means the case is already covered by
        // IsInSiege.
        if (VerifyBlockade(region)) return false;

        return true;
    }

    /// <summary>
    /// Does the state of region constitute a blockade?
    /// </summary>
    public static bool VerifyBlockade(Region region)
    {
        if (region == null) return false;

        var structure = region.structure;
        if (structure == null || !structure.IsPort) return false;

        // The blockade is judged against the port owner's side, taken from GM.nationSides rather
        // than from a scenario controller.
        var side = GM.nationSides[structure.Nation];
        return verifyBlockade(region, side);
    }

    /// <summary>
    /// Does the state of region constitute a blockade for the given nationSide?
    /// </summary>
    public static bool verifyBlockade(Region region, NationSide side)
    {
        if (side == null) return false;

        // Connections are taken by port locomotion for this side; neighbours that are not sea
        // regions are skipped below.
        var seaConns = region.connectionsWith(LocomotionType.Port, side);
        if (ListUtil.isNullOrEmpty(seaConns)) return false;

        // Check each sea neighbor
        for (var i = 0; i < seaConns.Count; i++)
        {
            var conn = seaConns[i];
            if (conn == null) continue;

            var seaRegion = conn.connectedRegion(region);
            if (seaRegion == null || seaRegion.domain != DomainType.Sea) continue;

            // Blockade exists if this sea region has enemy combat units but no visible allied units.
            var enemyCombat = seaRegion.unitsEnemy(side).withCategory(UnitCategoryType.Combat);
            if (enemyCombat.count == 0) continue;

            var allyVisible = seaRegion.unitsAllied(side).withoutHidden();
            if (allyVisible.count > 0) continue;

            // A single qualifying sea neighbour is enough, so the search stops at the first one.
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns null on invalid input, an unknown side, no real movement or a failed add. Otherwise
    /// it returns regions that would newly be blockaded, and brokenBlockades holds regions whose
    /// blockade would end.
    /// </summary>
    public static List<Region> simulateBlockade(Region destRegion, UnitStack movingStack, ScenarioController sc, out List<Region> brokenBlockades)
    {
        brokenBlockades = null;
        if (destRegion == null || Util.isNullOrEmpty(movingStack) || sc == null) return null;
        var movingSide = sc.NationSides[movingStack];
        if (movingSide == null) return null;

        // Compute the "effective" moving stack: units already in destRegion don't need to pay to enter.
        var movingStackNew = movingStack;
        var unitsPassengerDest = destRegion.getContainedUnits(movingStack);
        // When every unit is already contained in the destination, nothing enters and
        // brokenBlockades stays null.
        if (unitsPassengerDest.count == movingStack.count) return null;
        if (unitsPassengerDest.count > 0) movingStackNew = movingStack.without(unitsPassengerDest);

        if (destRegion.addStack(sc.Units, movingStackNew, movingSide) == null) return null;

        var seaConns = destRegion.connectionsWith(LocomotionType.Port, null);
        var newBlockades = new List<Region>();
        brokenBlockades = new List<Region>();
        if (!ListUtil.isNullOrEmpty(seaConns))
        {
            for (var i = 0; i < seaConns.Count; i++)
            {
                var conn = seaConns[i];
                if (conn == null) continue;
                var seaRegion = conn.connectedRegion(destRegion);
                if (seaRegion == null) continue;

                // The recorded flag is compared with a fresh evaluation made while the moving
                // units are present, so only changes in state are collected.
                var flagAlreadyHasBlockade = PhaseSiege.hasBlockade(seaRegion);
                var newFlagBlockade = VerifyBlockade(seaRegion);
                if (!flagAlreadyHasBlockade && newFlagBlockade)
                {
                    newBlockades.Add(seaRegion);
                }
                else if (flagAlreadyHasBlockade && !newFlagBlockade)
                {
                    brokenBlockades.Add(seaRegion);
                }
            }
        }

        // The temporary add is undone before returning, so the destination's units match their
        // state before the call.
        destRegion.removeStack(movingStackNew);

        return newBlockades;
    }
}
