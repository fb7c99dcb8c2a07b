/*
 * Tracks how much of a region's income is bombed, split between the region's structure production
 * and the region itself. set and add let the structure absorb the count first, up to its
 * ProductionIncome, and put the rest against the region's income, capped at that income. Counts
 * are saved only when non-zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegionAnchorBombed:RegionAnchor
{
    public int bombedCount { get { return bombedCountRegion + bombedCountStructure; } }
    public int bombedCountStructure { get; protected set; }
    public int bombedCountRegion { get; protected set; }
    protected Region regionBombed { get; set; }

    public RegionAnchorBombed(Region r):base(r, RegionAnchorType.Bombed)
    {
    }
    /// <summary>
    /// Counts are copied only when the source is itself a bombed anchor; otherwise both start at
    /// zero.
    /// </summary>
    public RegionAnchorBombed(RegionAnchor anchor) : base(anchor)
    {
        if (anchor is RegionAnchorBombed)
        {
            this.bombedCountRegion = ((RegionAnchorBombed)anchor).bombedCountRegion;
            this.bombedCountStructure = ((RegionAnchorBombed)anchor).bombedCountStructure;
        }
    }

    /// <summary>
    /// Example: structure ProductionIncome 2, region income 3, count 6: the structure takes 2, 4
    /// remain, the region takes min(3, 4) = 3, so bombedCount is 5 and the remaining 1 is dropped.
    /// </summary>
    public void set(Region region, int count)
    {
        if (region.structure != null && region.structure.ProductionIncome != 0)
        {
            this.bombedCountStructure = Mathf.Min(region.structure.ProductionIncome, count);
            count -= this.bombedCountStructure;
        }
        else
            this.bombedCountStructure = 0;
        this.bombedCountRegion = Mathf.Min(region.income, count);
    }
    /// <summary>
    /// Adds the new count to the current total, then splits the whole amount again the same way set
    /// does, so both parts are recomputed against the region's present incomes.
    /// </summary>
    public void add(Region region, int count)
    {
        count += this.bombedCount;
        if (region.structure != null && region.structure.ProductionIncome != 0)
        {
            this.bombedCountStructure = Mathf.Min(region.structure.ProductionIncome, count);
            count -= this.bombedCountStructure;
        }
        else
            this.bombedCountStructure = 0;
        this.bombedCountRegion = Mathf.Min(region.income, count);

    }
    #region I Parser

    public override Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> output = base.toDictionary();
        if (bombedCountRegion != 0)
            output["bombedCountRegion"] = bombedCountRegion;
        if (bombedCountStructure != 0)
            output["bombedCountStructure"] = bombedCountStructure;
        return output;
    }
    /// <summary>
    /// Missing keys read as zero, matching toDictionary, which omits zero counts.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        base.fromDictionary(parser, fromSave);
        bombedCountStructure = parser.GetInt32("bombedCountStructure", 0);
        bombedCountRegion = parser.GetInt32("bombedCountRegion", 0);
        return true;

    }
    #endregion
}
