/*
 * Decides whether a listed set of nations or units counts as eliminated, optionally judged against
 * a map zone, and compares that count with an operator. fromDictionaryImpl reads only the settings
 * for the chosen elimination type. updateIdModelsImpl then replaces the parsed Unit and Nation
 * entries with the scenario's own objects, looked up by id, and drops entries that resolve to
 * null. It has to run before evaluateImpl. evaluateImpl counts the eliminated objects and applies
 * AllOptions, AnyOption, InRange or NoneOption to that count.
 */
using System;
using System.Collections.Generic;

public class EliminatedUnitsVictoryCondition : VictoryCondition
{
    /// <summary>
    /// Selects which branch is parsed and evaluated. With None, evaluateImpl always returns false.
    /// </summary>
    public VictoryConditionEliminationType eliminationType;

    public List<Nation> eliminatedNations;
    public ConditionOptionsOperator numEliminatedNations;
    /// <summary>
    /// The min and max bounds are read only when the operator is InRange. Otherwise they stay 0 and
    /// are ignored.
    /// </summary>
    public int minEliminatedNations;
    public int maxEliminatedNations;

    public List<Unit> eliminatedUnits;
    public ConditionOptionsOperator numEliminatedUnits;
    public int minEliminatedUnits;
    public int maxEliminatedUnits;

    public bool eliminatedFromZone;
    public MapZone eliminationZone;

    public EliminatedUnitsVictoryCondition()
    {
        this.eliminatedUnits = null;
        this.eliminatedNations = null;
        this.eliminationType = VictoryConditionEliminationType.None;
        this.maxEliminatedNations = 0;
        this.maxEliminatedUnits = 0;
        this.minEliminatedNations = 0;
        this.minEliminatedUnits = 0;
        this.numEliminatedNations = ConditionOptionsOperator.AllOptions;
        this.numEliminatedUnits = ConditionOptionsOperator.AllOptions;
        this.eliminatedFromZone = false;
        this.eliminationZone = null;
        this.type = VictoryConditionType.EliminatedUnits;
    }

    /// <summary>
    /// Runs the parameterless constructor for all defaults first, then assigns the id.
    /// </summary>
    public EliminatedUnitsVictoryCondition(System.Guid id) : this()
    {
        this.id = id;
    }

    public override PlayerOutcomeType outcomeType
    {
        get { return pOutcomeType; }
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> parser)
    {
        // The current value is passed as the fallback, so a missing or empty key leaves the type
        // at None.
        this.eliminationType = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "eliminationType", string.Empty), this.eliminationType);

        if (this.eliminationType == VictoryConditionEliminationType.NationsElimination)
        {
            this.eliminatedNations = Util.createModelListFromDict<Nation>(parser, "eliminatedNations", this.eliminatedNations);
            this.numEliminatedNations = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "numEliminatedNations", string.Empty), this.numEliminatedNations);

            // The bounds are inclusive. For example, min 1 and max 2 accept 1 or 2 eliminated
            // nations.
            if (this.numEliminatedNations == ConditionOptionsOperator.InRange)
            {
                this.minEliminatedNations = ParserUtil.GetInt32(parser, "minEliminatedNations", this.minEliminatedNations);
                this.maxEliminatedNations = ParserUtil.GetInt32(parser, "maxEliminatedNations", this.maxEliminatedNations);
            }
        }
        else if (this.eliminationType == VictoryConditionEliminationType.UnitsElimination)
        {
            this.eliminatedUnits = Util.createModelListFromDict<Unit>(parser, "eliminatedUnits", this.eliminatedUnits);
            this.numEliminatedUnits = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "numEliminatedUnits", string.Empty), this.numEliminatedUnits);

            if (this.numEliminatedUnits == ConditionOptionsOperator.InRange)
            {
                this.minEliminatedUnits = ParserUtil.GetInt32(parser, "minEliminatedUnits", this.minEliminatedUnits);
                this.maxEliminatedUnits = ParserUtil.GetInt32(parser, "maxEliminatedUnits", this.maxEliminatedUnits);
            }
        }

        // The flag is read from the key "inSpecifiedZone", not from the field's name.
        this.eliminatedFromZone = ParserUtil.GetBoolean(parser, "inSpecifiedZone", this.eliminatedFromZone);

        // A new zone is built only when the flag is set and the key exists. Otherwise
        // eliminationZone keeps its earlier value, null by default.
        if (this.eliminatedFromZone && parser.ContainsKey("eliminationZone"))
        {
            this.eliminationZone = new MapZone();
            this.eliminationZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "eliminationZone"));
        }

        return true;
    }

    /// <summary>
    /// Actualiza los objetos Unit, Nation, Region, MapZone con sus parientes en el escenario. 
    /// </summary>
    /// <param name="sc"></param>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (this.eliminatedUnits != null)
        {
            for (int i = 0; i < this.eliminatedUnits.Count; ++i)
            {
                // Replaces each parsed entry with the scenario's unit that has the same id.
                this.eliminatedUnits[i] = sc.Units[this.eliminatedUnits[i].id];
            }

            // Entries that resolved to null are removed, so evaluateImpl never dereferences a null
            // unit.
            this.eliminatedUnits.RemoveAll(e => e == null);
        }

        if (this.eliminatedNations != null)
        {
            for (int i = 0; i < this.eliminatedNations.Count; ++i)
            {
                this.eliminatedNations[i] = sc.NationSides.nationFor(this.eliminatedNations[i].id);
            }

            this.eliminatedNations.RemoveAll(e => e == null);
        }

        // The zone is resolved only when evaluateImpl would use it.
        if (this.eliminatedFromZone && this.eliminationZone != null)
        {
            this.eliminationZone.updateIdModels(sc);
        }
    }

    /// <summary>
    /// Evalua si la condición se cumple en una perspectiva concreta. 
    /// </summary>
    /// <returns></returns>
    protected override bool evaluateImpl(ScenarioController sc)
    {
        ConditionOptionsOperator numElimComparer;
        // Counts the listed objects that meet the elimination rule for the chosen type.
        int eliminatedObjects = 0;

        int minEliminations;
        int maxEliminations;
        int victoryCondObjCount;

        if (this.eliminationType == VictoryConditionEliminationType.NationsElimination)
        {
            numElimComparer = this.numEliminatedNations;
            minEliminations = this.minEliminatedNations;
            maxEliminations = this.maxEliminatedNations;
            // This is the total that AllOptions compares against, taken after null entries were
            // removed during id resolution.
            victoryCondObjCount = this.eliminatedNations == null ? 0 : this.eliminatedNations.Count;

            // An empty or null list yields false under every operator, including NoneOption.
            if (this.eliminatedNations.isNullOrEmpty())
            {
                return false;
            }

            for (int i = 0; i < this.eliminatedNations.Count; ++i)
            {
                // Collects this nation's units that are currently on the map.
                UnitStack nations = new UnitStack(sc.Units.Units)
                    .withNation(this.eliminatedNations[i]).withStatus(UnitStatusType.On_Map);

                // No hay unidades en el mapa 
                if (nations.count == 0)
                {
                    ++eliminatedObjects;
                    continue;
                }
                else if (this.eliminatedFromZone && this.eliminationZone != null)
                {
                    // With a zone set, a nation that still has units on the map counts as
                    // eliminated only if none of them stands in a region inside the zone. Without
                    // a zone, such a nation never counts.
                    bool foundNationUnitInZone = false;

                    for (int j = 0; j < nations.count; ++j)
                    {
                        Unit nationUnit = nations[j];

                        Region region = sc.Regions.regionWith(nationUnit);

                        if (region != null && this.eliminationZone.contains(region))
                        {
                            foundNationUnitInZone = true;
                            break;
                        }
                    }

                    if (!foundNationUnitInZone)
                    {
                        ++eliminatedObjects;
                    }
                }
            }
        }
        else if (this.eliminationType == VictoryConditionEliminationType.UnitsElimination)
        {
            numElimComparer = this.numEliminatedUnits;
            minEliminations = this.minEliminatedUnits;
            maxEliminations = this.maxEliminatedUnits;
            victoryCondObjCount = this.eliminatedUnits == null ? 0 : this.eliminatedUnits.Count;

            if (this.eliminatedUnits.isNullOrEmpty())
            {
                return false;
            }

            for (int i = 0; i < this.eliminatedUnits.Count; ++i)
            {
                Unit unit = this.eliminatedUnits[i];

                // A listed unit counts as eliminated as soon as its pool status is anything other
                // than On_Map.
                if (unit.PoolStatus != UnitStatusType.On_Map)
                {
                    ++eliminatedObjects;
                    continue;
                }
                else if (this.eliminatedFromZone && this.eliminationZone != null)
                {
                    Region region = sc.Regions.regionWith(unit);

                    // A unit on the map but in no region, or in a region outside the zone, also
                    // counts as eliminated.
                    if (region == null || !this.eliminationZone.contains(region))
                    {
                        ++eliminatedObjects;
                    }
                }
            }
        }
        else
        {
            // Any other elimination type, including None, never satisfies the condition.
            return false;
        }

        switch (numElimComparer)
        {
            case ConditionOptionsOperator.AllOptions:
            {
                // For example, 3 listed nations with 2 eliminated gives 2 != 3, so the result is
                // false.
                if (victoryCondObjCount == eliminatedObjects)
                    return true;
                break;
            }
            case ConditionOptionsOperator.AnyOption:
            {
                if (eliminatedObjects > 0)
                    return true;
                break;
            }
            case ConditionOptionsOperator.InRange:
            {
                if (eliminatedObjects >= minEliminations && eliminatedObjects <= maxEliminations)
                    return true;
                break;
            }
            case ConditionOptionsOperator.NoneOption:
            {
                if (eliminatedObjects == 0)
                    return true;
                break;
            }
        }

        // Reached when the chosen operator's test fails, or for an operator value not handled
        // above.
        return false;
    }
}
