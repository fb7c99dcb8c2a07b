/*
 * An anchor fixed to the BattleSymbol type whose region and map positions are placed at the origin
 * at SharedData's battle-symbol depth, both when built for a region and when copied from another
 * anchor; its parser methods defer to the base class.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegionAnchorBattle : RegionAnchor
{
    public RegionAnchorBattle(Region r)
        : base(r, RegionAnchorType.BattleSymbol)
    {
        mapPosition = regionPosition = new Vector3(0, 0, SharedData.regionAnchorBattleSymbolViewDepthLevel);
    }
    public RegionAnchorBattle(RegionAnchor anchor)
        : base(anchor)
    {
        mapPosition = regionPosition = new Vector3(0, 0, SharedData.regionAnchorBattleSymbolViewDepthLevel);
    }
    #region I Parser

    public override Dictionary<string, object> toDictionary()
    {
        return base.toDictionary();
    }
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        base.fromDictionary(parser, fromSave);
        return true;

    }
    #endregion
}
