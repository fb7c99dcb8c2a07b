/*
 * Counts how many map locations are held by a side, or by a single nation when one is given, and
 * tests that count with an all, any, range or none operator. locType selects the locations: either
 * the regions of a zone or a list of structures. Any other location type makes evaluate return
 * false. fromDictionary builds the side, nation and structures from ids alone, and updateIdModels
 * swaps them for the scenario's objects, so it must run before evaluate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class MapControlCond : GameEventCondition
{
	/// <summary>
	/// Lower bound for InRange. Like maxToControl, it is read only when the operator is InRange.
	/// </summary>
	public int minToControl;

	public NationSide nationSide { get; protected set; }

	public Nation nation { get; protected set; }

	public LocationType locationType { get; protected set; } = LocationType.None;

	public MapZone zoneToControl { get; protected set; }

	public List<Structure> structuresToControl { get; protected set; }

	public ConditionOptionsOperator op { get; protected set; } = ConditionOptionsOperator.AllOptions;

	public int maxToControl { get; protected set; } = 0;

	/// <summary>
	/// Starts every member at null, None, AllOptions or 0 before fromDictionary fills it.
	/// </summary>
	public MapControlCond()
	{
		this.structuresToControl = null;
		this.zoneToControl = null;
		this.locationType = LocationType.None;
		this.maxToControl = 0;
		this.minToControl = 0;
		this.nation = null;
		this.nationSide = null;
		this.op = ConditionOptionsOperator.AllOptions;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if (parser == null)
		{
			return false;
		}
		base.fromDictionary(parser);
		// The side is always built, from an empty Guid when sideId is missing. updateIdModels
		// later replaces it with whatever the scenario lookup returns, and evaluate returns false
		// if that is null.
		this.nationSide = new NationSide(ParserUtil.GetGuid(parser, "sideId", default(Guid)));
		// A nation is built only for a non-empty nationId. Without one, control is judged for the
		// whole side.
		Guid guid = ParserUtil.GetGuid(parser, "nationId", Guid.Empty);
		if (guid != Guid.Empty)
		{
			this.nation = new Nation(guid);
		}
		this.locationType = EnumTypes.str2EnumType<LocationType>(ParserUtil.GetString(parser, "locType", ""), LocationType.None);
		// Only the settings for the chosen location type are read. The other one stays null.
		if (this.locationType == LocationType.Regions)
		{
			this.zoneToControl = new MapZone();
			this.zoneToControl.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "zone", null));
		}
		else if (this.locationType == LocationType.Structures)
		{
			this.structuresToControl = new List<Structure>();
			List<Guid> guidList = ParserUtil.GetGuidList(parser, "structures", new List<Guid>());
			if (guidList != null)
			{
				for (int i = 0; i < guidList.Count; i++)
				{
					this.structuresToControl.Add(new Structure(guidList[i]));
				}
			}
		}
		this.op = EnumTypes.str2EnumType<ConditionOptionsOperator>(ParserUtil.GetString(parser, "operator", ""), ConditionOptionsOperator.AllOptions);
		if (this.op == ConditionOptionsOperator.InRange)
		{
			this.minToControl = ParserUtil.GetInt32(parser, "minControlled", 0);
			this.maxToControl = ParserUtil.GetInt32(parser, "maxControlled", 0);
		}
		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
		if (this.zoneToControl != null)
		{
			this.zoneToControl.updateIdModels(sc);
		}
		if (this.nationSide != null)
		{
			this.nationSide = sc.NationSides[this.nationSide.id];
		}
		if (this.nation != null)
		{
			this.nation = sc.NationSides.nationFor(this.nation.id);
		}
		if (this.locationType == LocationType.Structures && this.structuresToControl != null)
		{
			for (int i = 0; i < this.structuresToControl.Count; i++)
			{
				this.structuresToControl[i] = sc.Structures[this.structuresToControl[i].id];
			}
			this.structuresToControl.RemoveAll((Structure e) => e == null);
		}
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		int controlledCount = 0;
		if (this.nationSide == null)
		{
			return false;
		}
		if (this.locationType == LocationType.Regions)
		{
			if (this.zoneToControl == null)
			{
				return false;
			}
			// The zone's regions of every domain type form the total, and controlledCount is how
			// many of them appear among the held regions.
			RegionList zoneRegions = this.zoneToControl.regions(DomainType.All);
			RegionList controlledRegions;
			if (this.nation != null)
			{
				controlledRegions = sc.Regions.regionsFor(this.nation);
			}
			else
			{
				controlledRegions = sc.Regions.regionsFor(this.nationSide);
			}
			if (controlledRegions != null)
			{
				controlledCount = zoneRegions.toList.Count((Region r) => controlledRegions.contains(r));
			}
			switch (this.op)
			{
			case ConditionOptionsOperator.AllOptions:
				// AllOptions compares against zoneRegions converted to int. With a 5-region zone
				// and 3 held, AllOptions gives false, AnyOption true, InRange 2..4 true and
				// NoneOption false.
				return controlledCount == (int)zoneRegions;
			case ConditionOptionsOperator.AnyOption:
				return controlledCount > 0;
			case ConditionOptionsOperator.InRange:
				return controlledCount >= this.minToControl && controlledCount <= this.maxToControl;
			case ConditionOptionsOperator.NoneOption:
				return controlledCount == 0;
			default:
				return false;
			}
		}
		else
		{
			if (this.locationType != LocationType.Structures)
			{
				return false;
			}
			if (this.structuresToControl == null)
			{
				return false;
			}
			StructureList controlledStructures;
			if (this.nation != null)
			{
				controlledStructures = sc.Structures.withNation(this.nation);
			}
			else
			{
				controlledStructures = sc.Structures.withNationSide(this.nationSide);
			}
			// The StructureList's bool conversion decides whether anything is held. False gives a
			// count of 0.
			if (!(bool)controlledStructures)
			{
				controlledCount = 0;
			}
			else
			{
				// A listed structure counts only if it is held and lies in some region. With 4
				// listed, 3 held and one of those in no region, the count is 2, which fails
				// AllOptions and passes InRange 2..3.
				controlledCount = this.structuresToControl.Count((Structure s) => controlledStructures.contains(s) && sc.Regions.withStructure(s) != null);
			}
			switch (this.op)
			{
			case ConditionOptionsOperator.AllOptions:
				// An empty structure list passes AllOptions because 0 equals 0.
				return controlledCount == this.structuresToControl.Count;
			case ConditionOptionsOperator.AnyOption:
				return controlledCount > 0;
			case ConditionOptionsOperator.InRange:
				return controlledCount >= this.minToControl && controlledCount <= this.maxToControl;
			case ConditionOptionsOperator.NoneOption:
				return controlledCount == 0;
			default:
				return false;
			}
		}
	}
}
