/*
 * Wins when a side holds a configured set of places, either the regions of a map zone or a list of
 * structures, optionally only where supplied and optionally with specified units present. The base
 * loader calls fromDictionaryImpl, which builds placeholder side, structure and unit models from
 * stored ids, and updateIdModelsImpl must then run to swap them for the scenario's instances.
 * evaluateImpl picks the counting routine by location type, and each routine applies the place
 * operator to its count, then the unit operator when specified units are required.
 */
using System;
using System.Collections.Generic;

public class OccupiedZoneVictoryCondition : VictoryCondition
{
    /// <summary>
    /// Side whose holdings are counted; after loading it is never null, since fromDictionaryImpl
    /// always builds one from the stored id.
    /// </summary>
    public NationSide occupyingSide { get; protected set; }
    public LocationType occupiedLocationType { get; protected set; }
    /// <summary>
    /// Operator applied to the number of held places; InRange uses minOccupiedPlaces and
    /// maxOccupiedPlaces as inclusive bounds.
    /// </summary>
    public ConditionOptionsOperator numOccupiedPlaces { get; protected set; }
    public int minOccupiedPlaces { get; protected set; }
    public int maxOccupiedPlaces { get; protected set; }
    public MapZone occupiedZone { get; protected set; }
    public List<Structure> occupiedStructures { get; protected set; }
    public bool ifUnitsSupplied { get; protected set; }
    public bool occupyWithSpecifiedUnits { get; protected set; }
    public List<Unit> occupyingUnits { get; protected set; }
    /// <summary>
    /// Same operators as numOccupiedPlaces, applied to how many of occupyingUnits are found, with
    /// minOccupyingUnits and maxOccupyingUnits as inclusive bounds.
    /// </summary>
    public ConditionOptionsOperator numberOccupyingUnits { get; protected set; }
    public int minOccupyingUnits { get; protected set; }
    public int maxOccupyingUnits { get; protected set; }
    /// <summary>
    /// Read from data only when the location type is Regions; a region then counts only if its
    /// structure, when it has one, belongs to a nation of the occupying side.
    /// </summary>
    public bool regionsStructuresMustBeOccupied { get; protected set; }

    public override PlayerOutcomeType outcomeType
    {
        get { return pOutcomeType; }
    }

    public OccupiedZoneVictoryCondition()
    {
        occupyingSide = null;
        occupiedLocationType = LocationType.None;
        minOccupiedPlaces = 0;
        maxOccupiedPlaces = 0;
        occupiedZone = null;
        occupiedStructures = null;
        ifUnitsSupplied = false;
        occupyWithSpecifiedUnits = false;
        occupyingUnits = null;
        numOccupiedPlaces = ConditionOptionsOperator.AllOptions;
        minOccupyingUnits = 0;
        maxOccupyingUnits = 0;
        regionsStructuresMustBeOccupied = false;
        type = VictoryConditionType.OccupiedZone;
    }

    public OccupiedZoneVictoryCondition(System.Guid id) : this()
    {
        this.id = id;
    }

    /// <summary>
    /// Each reader receives the field's current value as its default, so constructor values remain
    /// when a key is absent; the zone and the unit list are replaced only when their keys exist.
    /// </summary>
    protected override bool fromDictionaryImpl(Dictionary<string, object> parser)
    {
        occupyingSide = new NationSide(ParserUtil.GetGuid(parser, "occupyingSideId", Guid.Empty));
        occupiedLocationType = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "occupiedLocationType"), occupiedLocationType);
        numOccupiedPlaces = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "numberOccupiedPlaces"), numOccupiedPlaces);
        minOccupiedPlaces = ParserUtil.GetInt32(parser, "minOccupiedPlaces", minOccupiedPlaces);
        maxOccupiedPlaces = ParserUtil.GetInt32(parser, "maxOccupiedPlaces", maxOccupiedPlaces);
        if (parser.ContainsKey("occupiedZone"))
        {
            occupiedZone = new MapZone();
            occupiedZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "occupiedZone", null));
        }
        occupiedStructures = Util.createModelListFromDict<Structure>(parser, "occupiedStructures", occupiedStructures);
        ifUnitsSupplied = ParserUtil.GetBoolean(parser, "ifUnitsSupplied", ifUnitsSupplied);
        occupyWithSpecifiedUnits = ParserUtil.GetBoolean(parser, "occupyWithSpecifiedUnits", occupyWithSpecifiedUnits);

        List<Guid> unitListGuid = ParserUtil.GetGuidList(parser, "occupyingUnits");
        if (unitListGuid != null)
        {
            occupyingUnits = Util.createModelListFromGuids<Unit>(unitListGuid, occupyingUnits);
        }
        // When no unit operator is stored, this falls back to the place operator read just above.
        numberOccupyingUnits = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "numberOccupyingUnits"), numOccupiedPlaces);
        minOccupyingUnits = ParserUtil.GetInt32(parser, "minOccupyingUnits", minOccupyingUnits);
        maxOccupyingUnits = ParserUtil.GetInt32(parser, "maxOccupyingUnits", maxOccupyingUnits);
        if (occupiedLocationType == LocationType.Regions)
        {
            regionsStructuresMustBeOccupied = ParserUtil.GetBoolean(parser, "regionsStructuresMustBeOccupied", regionsStructuresMustBeOccupied);
        }
        return true;
    }

    /// <summary>
    /// Replaces the id-only models built while loading with the scenario's own instances, which the
    /// region and structure checks then compare against.
    /// </summary>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (occupyingSide != null)
            occupyingSide = sc.NationSides[occupyingSide.id];
        if (occupiedZone != null)
        {
            occupiedZone.updateIdModels(sc);
        }

        if (occupiedStructures != null)
        {
            for (int i = 0; i < occupiedStructures.Count; i++)
            {
                // Entries the scenario lookup returns as null are dropped after the loop rather
                // than inside it, so indices stay valid while replacing; the list can shrink,
                // which lowers the count that AllOptions is compared with.
                occupiedStructures[i] = sc.Structures[occupiedStructures[i].id];
            }
            occupiedStructures.RemoveAll(e => e == null);
        }

        if (occupyingUnits != null)
        {
            for (int i = 0; i < occupyingUnits.Count; i++)
            {
                occupyingUnits[i] = sc.Units[occupyingUnits[i].id];
            }
            occupyingUnits.RemoveAll(e => e == null);
        }
    }

    /// <summary>
    /// With occupyWithSpecifiedUnits set and no units listed the condition can never be met, and
    /// this early return also gives evaluateForStructures a non-empty unit list to copy.
    /// </summary>
    protected override bool evaluateImpl(ScenarioController sc)
    {
        if (sc == null)
            return false;
        if (occupyWithSpecifiedUnits)
        {
            if (occupyingUnits == null || occupyingUnits.Count == 0)
                return false;
        }

        // Only Regions and Structures are evaluated; None and Stacks always report not met.
        switch (occupiedLocationType)
        {
            case LocationType.None:
                return false;
            case LocationType.Regions:
                if (evaluateForRegions())
                    return true;
                break;
            case LocationType.Structures:
                if (evaluateForStructures(sc.Regions))
                    return true;
                break;
            case LocationType.Stacks:
                return false;
        }
        return false;
    }

    #region evaluate functions
    /// <summary>
    /// Counts regions of the zone, across all domains, that belong to the occupying side, skipping
    /// unsupplied regions when supply is required and, if requested, regions whose structure
    /// belongs to another nation.
    /// </summary>
    private bool evaluateForRegions()
    {
        if (occupyingSide == null || occupiedZone == null)
            return false;

        RegionList regionsOfZone = occupiedZone.regions(DomainType.All);
        if (!regionsOfZone)
            return false;

        int numOccupied = 0;
        for (int i = 0; i < regionsOfZone; i++)
        {
            Region r = regionsOfZone[i];

            if (r.nationSide != occupyingSide)
                continue;
            if (ifUnitsSupplied)
            {
                if (!GM.regions.supplies(r, occupyingSide))
                    continue;
            }
            // A region without a structure still counts under this rule.
            if (regionsStructuresMustBeOccupied && r.structure != null && !occupyingSide.contains(r.structure.Nation))
                continue;

            numOccupied++;
        }
        // Example with 5 zone regions and 3 held: AllOptions fails, AnyOption passes, InRange 2 to
        // 4 passes, NoneOption fails. An operator value not listed leaves the check passing.
        switch (numOccupiedPlaces)
        {
            case ConditionOptionsOperator.AllOptions:
                if (numOccupied != regionsOfZone)
                    return false;
                break;
            case ConditionOptionsOperator.AnyOption:
                if (numOccupied < 1)
                    return false;
                break;
            case ConditionOptionsOperator.InRange:
                if (numOccupied < minOccupiedPlaces || numOccupied > maxOccupiedPlaces)
                    return false;
                break;
            case ConditionOptionsOperator.NoneOption:
                if (numOccupied != 0)
                    return false;
                break;
        }
        // Units are counted by whether the zone contains them, regardless of which regions counted
        // as held; with 4 listed units and 3 inside, AllOptions fails and InRange 1 to 3 passes.
        if (occupyWithSpecifiedUnits && occupyingUnits != null)
        {
            int numOccupyingUnitsInZone = 0;
            for (int i = 0; i < occupyingUnits.Count; i++)
            {
                if (occupiedZone.contains(occupyingUnits[i], true))
                    numOccupyingUnitsInZone++;
            }

            switch (numberOccupyingUnits)
            {
                case ConditionOptionsOperator.AllOptions:
                    if (numOccupyingUnitsInZone != occupyingUnits.Count)
                        return false;
                    break;
                case ConditionOptionsOperator.AnyOption:
                    if (numOccupyingUnitsInZone < 1)
                        return false;
                    break;
                case ConditionOptionsOperator.InRange:
                    if (numOccupyingUnitsInZone < minOccupyingUnits || numOccupyingUnitsInZone > maxOccupyingUnits)
                        return false;
                    break;
                case ConditionOptionsOperator.NoneOption:
                    if (numOccupyingUnitsInZone != 0)
                        return false;
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Counts listed structures whose nation belongs to the occupying side and that sit in a
    /// region, applying supply rules when required, and tallies specified units found in those
    /// structures' stacks.
    /// </summary>
    private bool evaluateForStructures(RegionController rc)
    {
        if (rc == null || occupyingSide == null || occupiedStructures == null || occupiedStructures.Count == 0)
            return false;
        int numOccupied = 0;
        int foundOccupyingUnits = 0;
        // tempList holds units not yet found; removing each found unit makes it count at most once
        // across all structures.
        List<Unit> tempList = null;
        if (occupyWithSpecifiedUnits)
            tempList = new List<Unit>(occupyingUnits);
        for (int i = 0; i < occupiedStructures.Count; i++)
        {
            List<Unit> remainingUnits = null;
            // A per-structure snapshot is iterated so that removing from tempList does not shift
            // the loop's indices.
            if (tempList != null)
                remainingUnits = new List<Unit>(tempList);
            Structure s = occupiedStructures[i];
            if (occupyingSide.contains(s.Nation))
            {
                Region regionOfStructure = rc.withStructure(s);
                if (regionOfStructure != null)
                {
                    // A besieged structure counts only if it is a port without a blockade;
                    // otherwise its region must be supplied for the side and the region's side
                    // must contain the structure's nation.
                    if (ifUnitsSupplied)
                    {
                        if (s.HasSiege(false))
                        {
                            if (!s.IsPort)
                            {
                                continue;
                            }
                            if (s.HasBlockade)
                            {
                                continue;
                            }
                        }
                        else if (!GM.regions.supplies(regionOfStructure, occupyingSide) || !regionOfStructure.nationSide.contains(s.Nation))
                        {
                            continue;
                        }
                    }

                    if (occupyWithSpecifiedUnits)
                    {
                        for (int k = 0; k < remainingUnits.Count; k++)
                        {
                            Unit u = remainingUnits[k];
                            if (s.Stacks != null)
                            {
                                if (s.Stacks.contains(u))
                                {
                                    tempList.Remove(u);
                                    foundOccupyingUnits++;
                                }
                            }
                        }
                    }
                    // A structure counts as held even when none of the specified units are in it;
                    // unit requirements are judged separately below.
                    numOccupied++;
                }
            }
        }
        // Compared against all listed structures, not just those that passed, so with 4 listed and
        // 3 held AllOptions fails.
        switch (numOccupiedPlaces)
        {
            case ConditionOptionsOperator.AllOptions:
                if (numOccupied != occupiedStructures.Count)
                    return false;
                break;
            case ConditionOptionsOperator.AnyOption:
                if (numOccupied < 1)
                    return false;
                break;
            case ConditionOptionsOperator.InRange:
                if (numOccupied < minOccupiedPlaces || numOccupied > maxOccupiedPlaces)
                    return false;
                break;
            case ConditionOptionsOperator.NoneOption:
                if (numOccupied != 0)
                    return false;
                break;
        }
        // AllOptions here means every listed unit was found in the stacks of some held structure.
        if (occupyWithSpecifiedUnits)
        {
            switch (numberOccupyingUnits)
            {
                case ConditionOptionsOperator.AllOptions:
                    if (foundOccupyingUnits != occupyingUnits.Count)
                        return false;
                    break;
                case ConditionOptionsOperator.AnyOption:
                    if (foundOccupyingUnits < 1)
                        return false;
                    break;
                case ConditionOptionsOperator.InRange:
                    if (foundOccupyingUnits < minOccupyingUnits || foundOccupyingUnits > maxOccupyingUnits)
                        return false;
                    break;
                case ConditionOptionsOperator.NoneOption:
                    if (foundOccupyingUnits != 0)
                        return false;
                    break;
            }
        }
        return true;
    }


    #endregion
}
