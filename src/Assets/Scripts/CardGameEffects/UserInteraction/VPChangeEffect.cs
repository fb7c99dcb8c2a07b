/*
 * Sets a side's player's victory points, optionally only while chosen units sit in a location, or
 * scaled by the regions the side owns in a zone. canBeAppliedImpl checks the unit condition and
 * that owned regions exist, applyImpl writes the value from computeNewVPCount to the side's
 * player, and staysActiveImpl keeps the effect alive only while the unit condition holds.
 * fromDictionaryImpl fills id placeholders that updateIdModelsImpl must resolve before these
 * checks run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VPChangeEffect : GameEventEffect
{
    public NationSide targetSide { get; protected set; }

    public bool whileUnitsInZone { get; protected set; }
    public LocationSelection location { get; protected set; }
    public ConditionOptionsOperator unitsInZoneOperator { get; protected set; }
    public int minUnitsInZone { get; protected set; }
    public int maxUnitsInZone { get; protected set; }

    public bool forRegionsOwned { get; protected set; }
    public MapZone regionsToOwn { get; protected set; }
    public int everyNRegions { get; protected set; }

    public VPChangeEffect() : base()
    {
        targetSide = null;
        canBeAppliedInBattle = true;

        whileUnitsInZone = false;
        forRegionsOwned = false;
        everyNRegions = 0;
        location = null;
        regionsToOwn = null;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Units };
        instantaneous = true;
    }

    /// <summary>
    /// Without the region rule the result is valueChange applied to the side's current VP. With it,
    /// valueChange's modificator value for the current VP is added once per full group of
    /// everyNRegions owned regions: 7 owned regions with everyNRegions 3 adds it twice, while no
    /// owned region leaves VP unchanged.
    /// </summary>
    public int computeNewVPCount(RegionController rc)
    {
        if (rc == null)
            return 0;
        if (forRegionsOwned)
        {
            int count = 0;
            RegionList owned = regionsOwned(rc);
            if (Util.isNullOrEmpty(owned))
                return targetSide.victoryPoints;
            // Integer division needs everyNRegions of at least 1, which canBeAppliedImpl requires.
            var times = owned.Count / everyNRegions;
            for (int i = 0; i < times; i++)
                count += valueChange.getModificatorValue(targetSide.victoryPoints);
            return targetSide.victoryPoints + count;
        }
        return valueChange.getResultingValue(targetSide.victoryPoints);
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (targetSide == null || valueChange == null)
            return false;
        if (whileUnitsInZone && !checkUnitsInZone(sc.Regions))
            return false;
        // The region rule needs a positive group size and at least one owned region in the zone.
        if (forRegionsOwned)
        {
            if (everyNRegions < 1 || Util.isNullOrEmpty(regionsOwned(sc.Regions)))
                return false;
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        int newVPCount = computeNewVPCount(sc.Regions);
        Player p = sc.Players.with(targetSide);
        if (p == null)
            return null;
        p.victoryPoints = newVPCount;
        var feedback = new GEEFeedback(GEEFeedbackType.VPChange, this);
        return new List<GEEFeedback>() { feedback };
    }

    protected override bool staysActiveImpl(ScenarioController sc)
    {
        // Without the unit condition the effect always stays active.
        return !whileUnitsInZone || checkUnitsInZone(sc.Regions);
    }

    private bool checkUnitsInZone(RegionController rc)
    {
        if (location == null || unitSelection == null || rc == null)
            return false;
        var units = unitSelection.units();
        // nbFound is how many selected units the location contains for the event's side;
        // AllOptions needs every unit, AnyOption at least one, InRange a count within min and max
        // inclusive, NoneOption zero, and any other operator fails.
        var nbFound = location.numUnitsContained(units.ToList(), rc, evt.Side, true);
        switch (unitsInZoneOperator)
        {
            case ConditionOptionsOperator.AllOptions:
                return nbFound == units.count;
            case ConditionOptionsOperator.AnyOption:
                return nbFound > 0;
            case ConditionOptionsOperator.InRange:
                return nbFound >= minUnitsInZone && nbFound <= maxUnitsInZone;
            case ConditionOptionsOperator.NoneOption:
                return nbFound == 0;
            default:
                return false;
        }
    }

    private RegionList regionsOwned(RegionController rc)
    {
        // Owned means the zone's regions, across all domains, held by targetSide.
        if (regionsToOwn == null || rc == null)
            return null;
        return regionsToOwn.regions(DomainType.All).withNationSide(targetSide);
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave) return true;
        targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "targetSideId", Guid.Empty));

        whileUnitsInZone = ParserUtil.GetBoolean(paramsDict, "whileUnitsInZone", false);
        // Location and operator are read only when whileUnitsInZone is set and a locations entry
        // exists; an absent operator defaults to AllOptions.
        if (whileUnitsInZone && paramsDict.ContainsKey("locations"))
        {
            location = new LocationSelection();
            location.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "locations", null));
            unitsInZoneOperator = EnumTypes.str2EnumType<ConditionOptionsOperator>(ParserUtil.GetString(paramsDict, "unitsOperator", ""), ConditionOptionsOperator.AllOptions);
            if (unitsInZoneOperator == ConditionOptionsOperator.InRange)
            {
                minUnitsInZone = ParserUtil.GetInt32(paramsDict, "maxUnitsInZone", 0);
                maxUnitsInZone = ParserUtil.GetInt32(paramsDict, "minUnitsInZone", 0);
            }
        }
        forRegionsOwned = ParserUtil.GetBoolean(paramsDict, "forRegionsOwned", false);
        if (forRegionsOwned)
        {
            regionsToOwn = new MapZone();
            regionsToOwn.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "regionsToOwn", null));
            everyNRegions = ParserUtil.GetInt32(paramsDict, "everyNRegions", 0);
        }
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSide != null)
            targetSide = sc.NationSides[targetSide.id];
        if (location != null)
            location.updateIdModels(sc);
        if (regionsToOwn != null)
            regionsToOwn.updateIdModels(sc);
    }

}
