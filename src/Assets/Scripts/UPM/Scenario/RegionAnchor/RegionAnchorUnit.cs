/*
 * Holds unit stacks for a region anchor in a UnitStackList and derives combined answers from the
 * stack returned by stacks.ToUnitStack(), which toStack fetches on every access. Position setters
 * clamp z to SharedData.regionAnchorUnitViewDepthLevel so units are drawn in front. Most add, set
 * and remove methods finish by calling updateModificator, which reapplies grade penalties for
 * GM.currentScenario. State is saved as a string list under "units", and updateIdModels rebuilds
 * the stacks through the scenario's unit controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RegionAnchorUnit : RegionAnchor
{

	#region PROPERTIES
	public UnitStackList stacks { get; protected set; }	// reminder: a unit could be inside multiple 'structures', if it's a command unit ;)

	#region REGION / MAP POSITION OVERRIDES
	// Unlike static structures, units are drawn in front of everything else...

	protected Vector3 pFinalRegionPosition;
	/// <summary>
	/// A z at or above the unit depth level is replaced by that level while x and y are kept, and a
	/// lower z is stored as given, so z can never exceed the level through this setter.
	/// </summary>
	public override Vector3 regionPosition
	{
		get { return base.pRegionPosition; }
		set
		{
			if (value.z >= SharedData.regionAnchorUnitViewDepthLevel)
				base.pRegionPosition = new Vector3(value.x, value.y, SharedData.regionAnchorUnitViewDepthLevel);
			else
				base.pRegionPosition = value;
		}
	}

	/// <summary>
	/// Follows the same z clamp, but every constructor writes SharedData.invalidVector3 straight
	/// into the field, so the starting value bypasses the clamp until the first assignment.
	/// </summary>
	public Vector3 finalRegionPosition
	{
		get { return pFinalRegionPosition; }
		set
		{
			if (value.z >= SharedData.regionAnchorUnitViewDepthLevel)
				pFinalRegionPosition = new Vector3(value.x, value.y, SharedData.regionAnchorUnitViewDepthLevel);
			else
				pFinalRegionPosition = value;
		}
	}

	protected Vector3 pFinalMapPosition;
	public override Vector3 mapPosition
	{
		get { return pMapPosition; }
		set
		{
			if (value.z >= SharedData.regionAnchorUnitViewDepthLevel )
				pMapPosition = new Vector3(value.x, value.y, SharedData.regionAnchorUnitViewDepthLevel);
			else
				pMapPosition = value;
		}
	}
	public Vector3 finalMapPosition
	{
		get { return pFinalMapPosition; }
		set
		{
			if (value.z >= SharedData.regionAnchorUnitViewDepthLevel)
				pFinalMapPosition = new Vector3(value.x, value.y, SharedData.regionAnchorUnitViewDepthLevel);
			else
				pFinalMapPosition = value;
		}
	}
	#endregion
	#endregion

	#region INIT
	/// <summary>
	/// Starts with an empty list and both positions at the origin on the unit depth level.
	/// </summary>
	public RegionAnchorUnit(Region r) : base(r)
	{
		stacks = new UnitStackList();
		type = RegionAnchorType.UnitsStack;
		pRegionPosition = new Vector3(0, 0, SharedData.regionAnchorUnitViewDepthLevel);
		pMapPosition = new Vector3(0, 0, SharedData.regionAnchorUnitViewDepthLevel);
		pFinalRegionPosition = SharedData.invalidVector3;
		pFinalMapPosition = SharedData.invalidVector3;
	}

	public RegionAnchorUnit(Region r, UnitController uc, UnitStack stack) : base(r)
	{
		// stacks is still null here, so setStack creates the list, marks the stack On_Map and
		// updates penalties before type and positions are assigned.
		setStack(uc, stack);
		type = RegionAnchorType.UnitsStack;
		pRegionPosition = new Vector3(0, 0, SharedData.regionAnchorUnitViewDepthLevel);
		pMapPosition = new Vector3(0, 0, SharedData.regionAnchorUnitViewDepthLevel);
		pFinalRegionPosition = SharedData.invalidVector3;
		pFinalMapPosition = SharedData.invalidVector3;
	}

	/// <summary>
	/// Copies the source's stacks only when it is a unit anchor; other anchor types give an empty
	/// list. Type and positions are not assigned in this constructor.
	/// </summary>
	public RegionAnchorUnit(RegionAnchor anchor) : base(anchor)
	{
		if (anchor.type == RegionAnchorType.UnitsStack)
		{
			RegionAnchorUnit ra = (RegionAnchorUnit)anchor;
			stacks = new UnitStackList(ra.stacks);
		}
		else
		{
			stacks = new UnitStackList();
		}
		pFinalRegionPosition = SharedData.invalidVector3;
		pFinalMapPosition = SharedData.invalidVector3;
	}
	#endregion

	#region STACK PROPERTIES
	public Structure structureStackIsIn
	{
		get
		{
			UnitStack stack = stacks.ToUnitStack();
			if (!stack.insideStructure)
				return null;

			// Index 0 of lastStructures is taken as the structure the stack is in; null is
			// returned whenever insideStructure is false.
			return stack.lastStructures[0];
		}
	}

	public List<Structure> lastStructures
	{
		get { return stacks.ToUnitStack().lastStructures; }
	}

	public UnitStack lastTransporters
	{
		get { return stacks.ToUnitStack().lastTransporters; }
	}

	public bool insideStructure
	{
		get { return toStack.insideStructure; }
		set { toStack.insideStructure = value; }
	}


	public bool insideTransport
	{
		get { return toStack.insideTransport; }
	}

	public int stackCount
	{
		get { return (stacks.stackCount); }
	}

	public int unitCount
	{
		get { return (stacks.unitCount); }
	}

	public UnitStack stackAtIndex(int index)
	{
		return stacks[index];
	}


	#region Hosted stack
	/// <summary>
	/// Is that stack hosted by some other units
	/// </summary>
	public bool IsHosted { get { return toStack.insideHost; } }


	/// <summary>
	/// Is that stack a projectile firing from another unit
	/// A projectile is always launch alone with thought by another stack
	/// </summary>
	public bool IsProjectileLaunch { get; private set; }

	/// <summary>
	/// Type of host
	/// </summary>
	public RegionAnchorType HostType { get { return toStack.lastHostType; } }

	/// <summary>
	/// Last host units if hosted by some other units
	/// </summary>
	public UnitStack hostAsStack { get { return toStack.transporters(); } }

	/// <summary>
	/// Last host structure if host as some other structure
	/// </summary>
	public Structure hostAsStructure { get { return toStack.structureStackIsIn; } }

	#endregion
	#endregion

	public bool hasDead()
	{
		return stacks.hasDead();
	}

	/// <summary>
	/// A null or empty list yields DomainType.None rather than asking the list.
	/// </summary>
	public DomainType mainMoveDomain
	{
		get
		{
			if (!Util.isNullOrEmpty(stacks))
			{
				return stacks.mainMoveDomain;
			}
			return DomainType.None;
		}
	}

	public bool hasMoveDomain(DomainType domain)
	{
		if (Util.isNullOrEmpty(stacks))
			return false;

		return stacks.ToUnitStack().hasMoveDomain(domain);
	}

	public bool hasOneMoveDomain(List<DomainType> domains)
	{
		if (Util.isNullOrEmpty(stacks))
			return false;

		return stacks.ToUnitStack().hasOneMoveDomain(domains);
	}

	public UnitStack unitsWithCombatDomain(DomainType domain)
	{
		return stacks.withCombatDomain(domain);
	}

	public UnitStack unitsWithCombatDomain(DomainType domain, bool canFight)
	{
		return stacks.withCombatDomain(domain);
	}

	public UnitStack leaderInCombatDomain(DomainType domain)
	{
		return stacks.leadersInCombatDomain(domain);
	}

	public Nation nation
	{
		get { return stacks.getOneNation(); }
	}

	public UnitStack toStack{
		get
		{ 
			return stacks.ToUnitStack();
		}
	}

	public void SetLastMovementPath(RegionList regions)
	{
		if (stacks == null)
			return;
		stacks.setLastMovementPath(regions);
	}

	public void SetProjectileLaunch()
	{
		IsProjectileLaunch = true;
	}

	public RegionList LastMovementPath(int stackIndex)
	{
		if (stacks == null)
			return null;
		return stacks.lastMovementPath(stackIndex);
	}

	public bool contains(UnitStack stack, bool includeTransported = false)
	{
		if (stacks == null)
			return false;
		return stacks.contains(stack, includeTransported);
	}

	public bool contains(Unit unit, bool includeTransported = false)
	{
		if (stacks == null)
			return false;
		return stacks.contains(unit, includeTransported);
	}

	/// <summary>
	/// Returns a fresh empty stack instead of null when there is no list, so callers can use the
	/// result directly.
	/// </summary>
	public UnitStack getContainedUnits(UnitStack stack, bool includeTransported = false)
	{
		if (stacks == null)
			return new UnitStack();

		return stacks.ToUnitStack().commonUnits(stack, includeTransported);
	}

	public void resetUnits()
	{
		if (stacks == null)
			return;
		stacks.Clear();
		// Penalties are recomputed after clearing so they no longer reflect the removed units.
		updateModificator();
	}

	public void fusion(RegionAnchorUnit anchor)
	{
		if (anchor == null || stacks == null)
			return;
		// Appends the other anchor's stacks to this list without recomputing penalties; a null
		// anchor is ignored.
		stacks.addStack(anchor.stacks);
	}

	public void fusion(List<RegionAnchorUnit> anchors)
	{
		// The count is read once, and a null list gives a bound of 0, so the loop does nothing.
		for (int i = anchors == null ? 0 : anchors.Count, j = 0; j < i; ++j)
			fusion(anchors[j]);
	}

	public void fusionUnitStacks()
	{
		stacks.fusion();
	}

	public void updateModificator()
	{
		UnitStack u = toStack;

		// Skips the penalty update when no combined stack can be produced.
		if (u == null)
			return;

		u.updateGradePenalty(GM.currentScenario);
	}

	public void addStack(UnitController uc, UnitStack stack)
	{
		if (stacks == null)
			stacks = new UnitStackList();
		stacks.addStack(stack);

		// Marking the stack On_Map through the controller keeps the pool status in line with the
		// stack now sitting on this anchor.
		stack.setPoolStatus(uc, UnitStatusType.On_Map);

		updateModificator();
	}

	public void addUnit(UnitController uc, Unit unit)
	{
		if (stacks == null)
			stacks = new UnitStackList();

		// addUnit returns the stack that received the unit, and that stack is the one marked
		// On_Map.
		stacks.addUnit(unit).setPoolStatus(uc, UnitStatusType.On_Map);
		updateModificator();
	}

	public void setStack(UnitController uc, UnitStack stack)
	{
		if (stacks == null)
			stacks = new UnitStackList();

		stacks.setStack(stack);
		stack.setPoolStatus(uc, UnitStatusType.On_Map);

		updateModificator();
	}

	public UnitStack addTransportedUnit(UnitController uc, UnitStack stack)
	{
		if (stacks == null)
			stacks = new UnitStackList();
		// The units are transported by the combined stack from ToUnitStack, and the stack it
		// returns is passed back to the caller.
		UnitStack transported = stacks.ToUnitStack().transportUnits(uc, stack);

		updateModificator();
		return transported;

	}

	public bool removeUnit(Unit unit)
	{
		if (stacks == null)
			return false;
		bool b = stacks.removeUnit(unit);
		// Penalties are recomputed only when a unit was actually removed.
		if (b)
			updateModificator();

		return b;
	}

	public void removeStack(UnitStack stack)
	{
		if (stacks == null)
			return;

		stacks.removeStack(stack);
		updateModificator();
	}

	public void removeDeadUnits(UnitController uc)
	{
		if (stacks == null)
			return;
		stacks.removeDeadUnits(uc);
		updateModificator();
	}

	public void resetPanics()
	{
		if (stacks == null)
			return;
		stacks.resetPanics();
	}

	#region DOMAIN METHODS
	/// <summary>
	/// A stack whose main move domain is Air can move over Land or Sea regardless of its other
	/// domains, so asking it about Air itself returns false; any other stack needs the domain among
	/// its own move domains.
	/// </summary>
	public bool canMoveOn(DomainType domain)
	{
		if (stacks == null)
			return false;
		UnitStack u = toStack;
		if (u.mainMoveDomain == DomainType.Air)
		{
			return (domain == DomainType.Land || domain == DomainType.Sea);
		}
		return u.hasMoveDomain(domain);
	}

	public UnitStack withMainMoveDomain(DomainType domain)
	{
		if (stacks == null)
			return null;

		// An empty array is passed as the second domain argument.
		return toStack.withMainMoveDomain(domain, new DomainType[] { });
	}

	public List<DomainType> commonMoveDomains()
	{
		// A missing list yields a one-item list holding None, not an empty list.
		if (stacks == null)
			return new List<DomainType> { DomainType.None };

		return toStack.commonMoveDomains();
	}
	#endregion

	#region STRING METHODS
	/// <summary>
	/// The structure name is read only when insideStructure is true, and a null list prints "None"
	/// for the units.
	/// </summary>
	public override string toString()
	{
		return string.Format("{0}, Unit count {1}, Stack Count {2}, Structure Stack Is In {3}, Main Domain {4} Units {5}",
			base.toString(),
			unitCount,
			stackCount,
			insideStructure ? structureStackIsIn.name : "NONE",
			mainMoveDomain.ToString(),
			stacks == null ? "None" : stacks.ToUnitStack().toString(", "));
	}

	public override string ToString()
	{
		return toString();
	}
	#endregion

	#region SAVABLE METHODS
	public override Dictionary<string, object> toDictionary()
	{
		Dictionary<string, object> parser = base.toDictionary();

		// The "units" key is written only when there is at least one stack, so an empty anchor
		// saves only the base fields.
		if (!Util.isNullOrEmpty(stacks))
			parser["units"] = stacks.toStringList();

		return parser;
	}

	public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
	{
		// A base failure aborts loading, while a missing "units" key counts as success and leaves
		// the current stacks unchanged.
		if (!base.fromDictionary(parser, fromSave))
			return false;

		if (!parser.ContainsKey("units"))
			return true;

		List<object> strList = parser["units"] as List<object>;
		if (stacks == null)
			stacks = new UnitStackList();

		stacks.fromStringList(strList);

		return true;
	}
	#endregion

	#region IDMODELS METHODS
	/// <summary>
	/// Each non-null stack is rebuilt from its unit list by sc.Units.NewStack, and every non-null
	/// result is merged into one new stack. For example, three stacks with one null entry give two
	/// NewStack calls. setStack runs only if at least one unit came through, so an anchor whose
	/// rebuild yields nothing keeps its old stacks.
	/// </summary>
	public override void updateIdModels(ScenarioController sc)
	{
		int c = stackCount;
		UnitStack stack = new UnitStack();


		for (int i = 0; i < c; ++i)
		{
			if (stackAtIndex(i) != null)
			{
				UnitStack div = sc.Units.NewStack(stackAtIndex(i).ToList());
				if (div != null)
					stack.AddStack(div);
			}
		}

		if (stack.count != 0)
			setStack(sc.Units, stack);
	}
	#endregion
}
