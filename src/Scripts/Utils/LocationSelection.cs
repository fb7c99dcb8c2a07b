/*
 * Picks a set of locations of one LocationType (the regions of a MapZone, the structures of a
 * StructureSelection or the stacks of a StackSelection) and answers whether given units or stacks
 * lie inside it for a NationSide. Regions and structures pass through optional supplied,
 * controlled and enemy-free filters; stack queries go to StackSelection without them. Each public
 * query dispatches on type, gets and filters the location set, then runs a private matcher, and
 * the "inside" variants are the set difference of the "outside" ones. fromDictionary and then
 * updateIdModels must run before queries so the models are resolved.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LocationSelection
{
	#region Attributes and Properties
	/// <summary>
	/// Decides which of zone, structureSelection or stackSelection is read; fromDictionary may fill
	/// more than one, but only the one matching type is used.
	/// </summary>
	public LocationType type
	{
		get;
		protected set;
	}
	protected MapZone zone
	{
		get;
		set;
	}
	protected StructureSelection structureSelection
	{
		get;
		set;
	}
	protected StackSelection stackSelection
	{
		get;
		set;
	}
	//FILTERS
	protected bool mustBeSupplied 
	{
		get;
		set;
	}
	/// <summary>
	/// These flags act only for Regions and Structures. While any of them is set, a null side makes
	/// the filters return null.
	/// </summary>
	protected bool mustBeControlled
	{
		get;
		set;
	}
	protected bool mustBeEnnemyFree
	{
		get;
		set;
	}
	#endregion
	#region Public Methods
	public LocationSelection():base()
	{
		type = LocationType.None;
		zone = null;
		structureSelection = null;
		stackSelection = null;
		mustBeControlled = false;
		mustBeSupplied = false;
		mustBeEnnemyFree = false;
	}
	/// <summary>
	/// Returns an empty list unless type is Regions, which needs zone to be set. The result can be
	/// null when a flag is set and side is null.
	/// </summary>
	public RegionList regions(NationSide side)
	{
		RegionList result = new RegionList();
		if (type == LocationType.Regions) {
			result = zone.regions(DomainType.All);
			if (result != null) 
				result = filterRegions(result, side);
		}
		return result;
	}

    /// <summary>
    /// Same pattern for structures; filterStructures also yields null when rc is needed but null.
    /// </summary>
    public StructureList structures(NationSide side, RegionController rc)
	{
		StructureList result = new StructureList();
		if (type == LocationType.Structures) {
			result = structureSelection.structures();
			if (result)
				result = filterStructures(result, side, rc);
		}
		return result;
	}

    /// <summary>
    /// Null or empty region and structure results count as 0; the stack count is delegated without
    /// the filter flags.
    /// </summary>
    public int count(RegionController rc, NationSide side)
	{
		switch (type) {
		case LocationType.None:
			return 0;
		case LocationType.Regions:
			RegionList regions = this.regions(side);
			if (!regions) 
				return 0;
			return (int)regions;
		case LocationType.Stacks:
			return stackSelection.count(rc, side);
		case LocationType.Structures:
			StructureList structures = this.structures(side, rc);
			if (!structures) 
				return 0;
			return (int)structures;
		default:
			return 0;
		}
	}
	public bool contains(Unit u, RegionController rc, NationSide side, bool inclStructure)
	{
		if (u == null)
			return false;
		return contains(new List<Unit> { u }, rc, side, inclStructure);
	}
	/// <summary>
	/// True only when all units are inside; a None type, null list or empty list gives false.
	/// </summary>
	public bool contains(List<Unit> units, RegionController rc, NationSide side, bool inclStructure)
	{
		if (units == null || units.Count == 0 || type == LocationType.None)
			return false;
		return numUnitsContained(units, rc, side, inclStructure) == units.Count;
	}
    /// <summary>
    /// Regions match a unit through Region.contains, structures through their Stacks; the Stacks
    /// branch ignores inclStructure and the filter flags.
    /// </summary>
    public int numUnitsContained(List<Unit> units, RegionController rc, NationSide side, bool inclStructure)
	{
		if (side == null || units == null || units.Count == 0 || type == LocationType.None) 
			return 0;
		
		switch (type)
		{
		case LocationType.Regions:
			if (zone == null)
				return 0;
			RegionList regions = zone.regions(DomainType.All);
			if (!regions)
				return 0;
			regions = filterRegions(regions, side);
			return countUnits(regions, units, inclStructure);
		case LocationType.Stacks:
			if (stackSelection == null)
				return 0;
			List<UnitStackList> stacks = stackSelection.stacks(rc, null, null);
			if (stacks == null)
				return 0;
			return countUnits(stacks, units);
		case LocationType.Structures:
			if (structureSelection == null)
				return 0;
			StructureList structures = structureSelection.structures();
			if (!structures)
				return 0;
			structures = filterStructures(structures, side, rc);
			return countUnits(structures, units);
		default:
			return 0;
		}
	}
	/// <summary>
	/// Wraps the list result in a new stack, or passes null through.
	/// </summary>
	public UnitStack removeUnitsOutside(UnitStack units, RegionController rc, NationSide side, bool inclStructure = false)
	{
		if (units == null)
			return null;
		List<Unit> outList = removeUnitsOutside(units.ToList(), rc, side, inclStructure);

		if (outList == null)
			return null;
		return new UnitStack(outList);
	}
	/// <summary>
	/// The result is the input units found inside the location, that is, the input with outside
	/// units taken out. Null marks a missing side, units or selection, not an empty match.
	/// </summary>
	public List<Unit> removeUnitsOutside(List<Unit> units, RegionController rc, NationSide side, bool inclStructure = false)
	{
		if (side == null || units == null)
			return null;
		switch (type)
		{
		case LocationType.Regions:
			if (zone == null)
				return null;
			RegionList regions = zone.regions(DomainType.All);
			if (regions == null)
				return null;
			regions = filterRegions(regions, side);
			return removeUnitsOutside(regions, units, inclStructure);
		case LocationType.Stacks:
			if (stackSelection == null)
				return null;
			return stackSelection.removeUnitsOutside(units, rc, side);
		case LocationType.Structures:
			if (structureSelection == null)
				return null;
			StructureList structures = structureSelection.structures();
			if (!structures)
				return null;
			structures = filterStructures(structures, side, rc);
			return StructureController.removeUnitsOutside(structures, units);
		default:
			return null;
		}
	}
	/// <summary>
	/// Returns the stacks inside the location, dispatched the same way as the unit overload.
	/// </summary>
	public List<UnitStackList> removeStacksOutside(List<UnitStackList> stacks, RegionController rc, NationSide side, bool inclStructure)
	{
		if (side == null || stacks == null)
			return null;
		switch (type)
		{
		case LocationType.Regions:
			if (zone == null)
				return null;
			RegionList regions = zone.regions(DomainType.All);
			if (regions == null)
				return null;
			regions = filterRegions(regions, side);
			return removeStacksOutside(regions, stacks, inclStructure);
		case LocationType.Stacks:
			if (stackSelection == null)
				return null;
			return stackSelection.removeStacksOutside(stacks, rc, side);
		case LocationType.Structures:
			if (structureSelection == null)
				return null;
			StructureList structures = structureSelection.structures();
			if (!structures)
				return null;
			structures = filterStructures(structures, side, rc);
			return StructureController.removeStacksOutside(structures, stacks);
		default:
			return null;
		}
	}

	public UnitStack removeUnitsInside(UnitStack units, RegionController rc, NationSide side, bool inclStructure)
	{
		if (units == null)
			return null;
		List<Unit> inList = removeUnitsInside(units.ToList(), rc, side, inclStructure);

		if (inList == null)
			return null;
		return new UnitStack(inList);
	}
	/// <summary>
	/// Keeps the non-null input units missing from the inside list, in input order. Example: [a, b,
	/// c] with only b inside gives [a, c]. A null from the outside call passes through.
	/// </summary>
	public List<Unit> removeUnitsInside(List<Unit> units, RegionController rc, NationSide side, bool inclStructure)
	{
		List<Unit> outList = removeUnitsOutside(units, rc, side, inclStructure);
		if (outList == null)
			return null;
		List<Unit> result = new List<Unit>();

		for (int i = 0; i < units.Count; i++)
		{
			Unit u = units[i];
			if (u == null)
				continue;
			if (!outList.Contains(u))
				result.Add(u);
		}

		return result;
	}
	/// <summary>
	/// Same complement for stacks, matched with List.Contains.
	/// </summary>
	public List<UnitStackList> removeStacksInside(List<UnitStackList> stacks, RegionController rc, NationSide side, bool inclStructure)
	{
		List<UnitStackList> outList = removeStacksOutside(stacks, rc, side, inclStructure);
		if (outList == null)
			return null;
		List<UnitStackList> result = new List<UnitStackList>();

		for (int i = 0; i < stacks.Count; i++)
		{
			UnitStackList s = stacks[i];
			if (s == null)
				continue;
			if (!outList.Contains(s))
				result.Add(s);
		}
		return result;
	}

	#endregion
	#region Private Methods
	/// <summary>
	/// With no flag set, returns a new list over all input regions. mustBeSupplied already requires
	/// the region to belong to side and be supplied by GM.regions, so it implies the control test.
	/// Null regions are skipped.
	/// </summary>
	private RegionList filterRegions(RegionList inList, NationSide side)
	{
		if (inList == null)
			return null;
		if (mustBeControlled || mustBeSupplied || mustBeEnnemyFree) {
			if (side == null)
				return null;
		}
		if (!mustBeSupplied && !mustBeControlled && !mustBeEnnemyFree)
			return new RegionList(inList);
		RegionList result = new RegionList();

		for (int i = 0; i < inList.Count; i++) {
			Region r = inList[i];
			if (r == null)
				continue;
			if (mustBeSupplied && (r.nationSide != side || !GM.regions.supplies(r, side)))
				continue;
			if (mustBeControlled && r.nationSide != side)
				continue;
			if (mustBeEnnemyFree && r.hasEnemyUnits(side))
				continue;
			result += r;
		}
		return result;
	}

    /// <summary>
    /// rc finds the region holding a structure, which the supply and enemy tests need.
    /// </summary>
    private StructureList filterStructures(StructureList inList, NationSide side, RegionController rc)
	{
		if (!inList)
			return null;
		if (mustBeSupplied || mustBeControlled || mustBeEnnemyFree) {
			if (side == null)
				return null;
		}
		if ((mustBeSupplied || mustBeEnnemyFree) && rc == null) 
			return null;
		if (!mustBeSupplied && !mustBeControlled && !mustBeEnnemyFree)
			return new StructureList(inList);
		StructureList result = new StructureList();

		for (int i = 0; i < inList.count; i++) {
			Structure s = inList[i];
			if (s == null)
				continue;
			if (mustBeSupplied) {
				Region pos = rc.withStructure(s);
				if (pos == null)
					continue;
				// A besieged structure counts as supplied only if it is a port without a blockade;
				// otherwise its region must be supplied for side. A structure not found in any
				// region is dropped before either test.
				if (s.HasSiege(false)) {
					if (!s.IsPort || s.HasBlockade)
						continue;
				}
				else if (!GM.regions.supplies(pos, side))
					continue;
			}
			// Control here means the structure's nation belongs to side, not that the region is
			// owned.
			if (mustBeControlled && !side.contains(s.Nation))
				continue;
			if (mustBeEnnemyFree) {
				Region pos = rc.withStructure(s);
				if (pos == null || pos.hasEnemyUnits(side))
					continue;
			}
			result += s;
		}
		return result;
	}
	/// <summary>
	/// Each unit counts once, matched against a snapshot so uList can shrink; null units are
	/// dropped from uList but stay in units.Count, so they count as contained.
	/// </summary>
	private int countUnits(RegionList regions, List<Unit> units, bool inclStructure)
    {
		if (regions == null || units == null || units.Count == 0 || (int)regions == 0)
			return 0;
		List<Unit> uList = new List<Unit>(units);
		uList.RemoveAll(u => u == null);
		Region r;
		for (int i = 0; i < (int)regions; i++) {
			r = regions [i];
			if (r == null)
				continue;
			List<Unit> uTemp = new List<Unit>(uList);
			for (int j = 0; j < uTemp.Count; j++) {
				Unit u = uTemp [j];
				if (r.contains (u, inclStructure)) {
					uList.Remove (u);
				}
			}
			if (uList.Count == 0)
				break;
		}
		return units.Count - uList.Count;
	}
	/// <summary>
	/// Collects each unit found in any region once, in region order; static because it reads no
	/// filter flags.
	/// </summary>
	private static List<Unit> removeUnitsOutside(RegionList regions, List<Unit> units, bool inclStructure)
	{
		if (regions == null || units == null)
			return null;
		List<Unit> outList = new List<Unit>();
		List<Unit> uList = new List<Unit>(units);
		uList.RemoveAll(u => u == null);
		Region r;
		for (int i = 0; i < (int)regions; i++) {
			r = regions [i];
			if (r == null)
				continue;
			List<Unit> uTemp = new List<Unit>(uList);
			for (int j = 0; j < uTemp.Count; j++) {
				Unit u = uTemp [j];
				if (r.contains (u, inclStructure)) {	
					uList.Remove (u);
					outList.Add (u);
				}
			}
			if (uList.Count == 0)
				break;
		}
		return outList;
	}
	/// <summary>
	/// A stack is inside when its first unit is in a region; the other units in it are not checked.
	/// </summary>
	private List<UnitStackList> removeStacksOutside(RegionList regions, List<UnitStackList> stacks, bool inclStructure)
	{
		if (regions == null || stacks == null)
			return null;
		List<UnitStackList> outList = new List<UnitStackList>();
		List<UnitStackList> sList = new List<UnitStackList>(stacks);
		sList.RemoveAll(s => s == null);
		Region r;
		for (int i = 0; i < (int)regions; i++) {
			r = regions [i];
			if (r == null)
				continue;
			List<UnitStackList> sTemp = new List<UnitStackList>(sList);
			for (int j = 0; j < sTemp.Count; j++) {
				UnitStackList s = sTemp [j];
				Unit u = s.firstUnit;
				if (r.contains (u, inclStructure)) {
					sList.Remove (s);
					outList.Add (s);
				}
			}
			if (sList.Count == 0)
				break;
		}
		return outList;
	}
    /// <summary>
    /// A unit matches when any structure's Stacks holds it; null units count as contained, as in
    /// the region version.
    /// </summary>
    private int countUnits(StructureList structures, List<Unit> units)
    {	
		if (!structures || units == null || units.Count == 0 || (int)structures == 0)
			return 0;
		List<Unit> lUnit = new List<Unit>(units);
		lUnit.RemoveAll((Unit u) => u == null);
		Structure structure;

		for (int i = 0; i < (int)structures; i++) 
		{
			structure = structures [i];
			if (structure == null)
				continue;
			List<Unit> lTemp = new List<Unit>(lUnit);
			for (int j = 0; j < lTemp.Count; j++)
			{
				Unit unit = lTemp[j];
				if (structure.Stacks.contains(unit)) 
				{
					lUnit.Remove(unit);
				}
			}
			if (lUnit.Count == 0)
				break;
		}

		return units.Count - lUnit.Count;
	}
    /// <summary>
    /// Has no null or empty checks of its own; numUnitsContained tests stacks for null before
    /// calling it.
    /// </summary>
    private int countUnits(List<UnitStackList> stacks, List<Unit> units)
    {
		List<Unit> lUnit = new List<Unit>(units);
		lUnit.RemoveAll((Unit u) => u == null);
		UnitStackList stack;
		for (int i = 0; i < stacks.Count; i++) 
		{
			stack = stacks [i];
			if (stack == null)
				continue;
			List<Unit> lTemp = new List<Unit>(lUnit);
			for (int j = 0; j < lTemp.Count; j++)
			{
				Unit unit = lTemp[j];
				if (stack.contains(unit)) 
				{
					lUnit.Remove(unit);
				}
			}
			if (lUnit.Count == 0)
				break;
		}

		return units.Count - lUnit.Count;
	}
    #endregion
    #region Serialization / Parsing
    /// <summary>
    /// The zone, stacks and structures keys are each parsed only if present, and a missing or
    /// unknown locationType gives None. Returns false only for a null parser.
    /// </summary>
    public bool fromDictionary(Dictionary<string, object> parser)
    {
		if (parser == null)
			return false;
        type = EnumTypes.str2EnumType<LocationType>(ParserUtil.GetString(parser, "locationType", ""), LocationType.None);
        if (parser.ContainsKey("zone"))
        {
            zone = new MapZone();
            zone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "zone", null));
        }

        if (parser.ContainsKey("stacks"))
        {
            stackSelection = new StackSelection();
            stackSelection.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "stacks", null));
        }

        if (parser.ContainsKey("structures"))
        {
            structureSelection = new StructureSelection();
            structureSelection.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "structures", null));
        }

        // Flags are read only for Regions and Structures; for other types they are left as they
        // were, false after construction.
        if (type != LocationType.Stacks && type != LocationType.None)
        {
            mustBeSupplied = ParserUtil.GetBoolean(parser, "mustBeSupplied", false);
            mustBeControlled = ParserUtil.GetBoolean(parser, "mustBeControlled", false);
            mustBeEnnemyFree = ParserUtil.GetBoolean(parser, "mustBeEnnemyFree", false);
        }

        return true;
    }
    /// <summary>
    /// Resolves ids in each sub-selection that is present; must follow fromDictionary.
    /// </summary>
    public void updateIdModels(ScenarioController sc)
    {
		if (sc == null)
			return;
        if (stackSelection != null)
            stackSelection.updateIdModels(sc);
        if (structureSelection != null)
            structureSelection.updateIdModels(sc);
        if (zone != null)
            zone.updateIdModels(sc);
    }
    #endregion
    #region ToString	
    /// <summary>
    /// Empty strings stand for sub-selections that are not set.
    /// </summary>
    public override string ToString ()
	{
		return string.Format ("[LocationSelection: type={0}, zone={1}, structures={2}, stacks={3}, mustBeSupplied={4}, mustBeControlled={5}, mustBeEnnemyFree={6}]", 
			type, (zone != null)?zone.ToString():"", (structureSelection != null)?structureSelection.ToString():"", 
			(stackSelection != null)?stackSelection.ToString():"", mustBeSupplied, mustBeControlled, mustBeEnnemyFree);
	}
	#endregion
}
