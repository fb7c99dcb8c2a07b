/*
 * Computes which regions a nation side can see under fog of war. getVisibleRegions walks every
 * region and keeps those in battle that hold the side's units, plus those isReferenceRegion
 * accepts. For each accepted region it also adds the neighbours that getNeighbourRegions reaches
 * within the side's fowViewRange. A side whose fowType is ShowDisplay sees the whole map. An
 * optional moving stack and its current region let visibility be computed for a pending move.
 */
using PELSARAEngine;
using System;
using System.Collections.Generic;

public static class FogOfWar
{
    /// <summary>
    /// Renvoie la liste des Regions sur lesquelles le NationSide viewingSide a des informations
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="viewingSide"></param>
    /// <param name="movingStack">Si fourni, contient la stack qui va bouger quelle que part.</param>
    /// <param name="curStackRegion">Si fourni ET movingStack, contient la région actuelle de la stack qui va bouger quelle que part.</param>
    /// <returns></returns>
    public static RegionList getVisibleRegions(RegionController rc, NationSide viewingSide, UnitStack movingStack = null, Region curStackRegion = null)
    {
        // Null input yields null rather than an empty list, so callers must check the result.
        if (rc == null || viewingSide == null)
            return null;

        // ShowDisplay short-circuits the scan: the full region list is returned without any
        // neighbour search.
        if (viewingSide.fowType == FOWType.ShowDisplay)
            return rc.toRegionList;

        RegionList res = new RegionList();
        for (int i = 0; i < rc.count; i++)
        {
            Region reg = rc[i];
            if (reg == null)
                continue;

            // Battle regions holding the side's units are visible even when isReferenceRegion
            // rejects them, for example a non-playable region.
            if (reg.isInBattle && reg.hasUnits(viewingSide))
            {
                if (!res.contains(reg))
                    res.add(reg);
            }

            if (isReferenceRegion(reg, viewingSide, movingStack, curStackRegion))
            {
                // The contains checks keep each region once, since a region can be in battle, be a
                // reference region and be a neighbour of several others.
                if (!res.contains(reg))
                    res.add(reg);

                //Calcul regions voisines
                Region[] connectedRegions = getNeighbourRegions(reg, viewingSide.fowViewRange);
                if (!ListUtil.isNullOrEmpty(connectedRegions))
                {
                    // Neighbours flagged infiniteFOWDistance are skipped, so they are seen only if
                    // they qualify on their own.
                    for (int j = 0; j < connectedRegions.Length; j++)
                    {
                        //On n'ajoute pas non plus les regions dont on ne peut mesurer la distance
                        if (!res.contains(connectedRegions[j]) && !connectedRegions[j].infiniteFOWDistance)
                            res.add(connectedRegions[j]);
                    }
                }
                connectedRegions = null;
            }
        }

        return res;
    }

    #region Private
    private static bool isReferenceRegion(Region region, NationSide viewingSide, UnitStack movingStack = null, Region curStackRegion = null)
    {
        bool res = false;
        // Non-playable regions never act as a viewpoint.
        if (region == null || viewingSide == null || region.playable == false)
            return false;

        // A moving stack and its current region must be given together. If only one is given,
        // every region is rejected.
        if ((movingStack != null && curStackRegion == null) || (curStackRegion != null && movingStack == null))
            return false;

        // The checks run in order and the first match decides: full display, then the side's own
        // non-sea region under StacksStructuresRegions, then a structure of a nation in the side,
        // then the moving-stack case, else any units of the side.
        if (viewingSide.fowType == FOWType.ShowDisplay)
        {
            res = true;
        }
        else if (viewingSide.fowType == FOWType.StacksStructuresRegions &&
            region.nationSide == viewingSide &&
            region.domain != DomainType.Sea)
        {
            res = true;
        }
        else if (region.structure != null &&
          viewingSide.contains(region.structure.Nation))
        {
            res = true;
        }
        else if (movingStack != null && viewingSide.owns(movingStack))
        {
            // With a move pending, the stack's current region stays visible. Elsewhere the moving
            // stack is taken out of the allied stacks, so only other allies keep the region in
            // view.
            if (region == curStackRegion)
                res = true;
            else
            {
                var tmpalliesStackInRegion = region.unitsAllied(viewingSide);
                tmpalliesStackInRegion.remove(movingStack);
                res = tmpalliesStackInRegion.count > 0;
            }
        }
        else
        {
            res = region.hasUnits(viewingSide);
        }

        return res;
    }

    public static Region[] getNeighbourRegions(Region region, int range)
    {
        if (region == null || range < 1)
            return null;

        // Maps each region found to the round in which it was last reached. The origin starts at
        // 0.
        Dictionary<Region, int> resDict = new Dictionary<Region, int>();
        resDict[region] = 0;

        int curFilledRange = 0;
        while (curFilledRange < range)
        {
            List<Region> foundRegions = new List<Region>();

            foreach (var k in resDict.Keys)
            {
                // Only regions stamped with the current round or later are expanded, so each round
                // grows the frontier by one connection. With range 2, round 0 expands the origin
                // and stamps its neighbours 1; round 1 expands those and stamps theirs 2.
                if (resDict[k] >= curFilledRange)
                {
                    Region[] connectedRegions = k.connectedRegions;
                    if (connectedRegions.Length == 0)
                        continue; //Pour la boucle sur les regions

                    for (int i = 0; i < connectedRegions.Length; i++)
                    {
                        RegionConnection conn = k.connectionWith(connectedRegions[i]);
                        // Connections whose fowLetViewPass is false stop the spread through them.
                        if (conn != null && conn.fowLetViewPass == true)
                        {
                            foundRegions.Add(connectedRegions[i]);
                        }
                    }
                }
            }

            //Update Dict
            curFilledRange++;

            // Stamps are written after the foreach because a Dictionary cannot be changed while
            // its keys are being enumerated.
            for (int i = 0; i < foundRegions.Count; i++)
            {
                resDict[foundRegions[i]] = curFilledRange;
            }
        }

        // The origin is removed so only neighbours are returned, and null replaces an empty array
        // when none were reached.
        resDict.Remove(region);

        if (resDict.Count == 0)
            return null;

        Region[] resArray = new Region[resDict.Count];
        resDict.Keys.CopyTo(resArray, 0);
        return resArray;
    }
    #endregion
}
