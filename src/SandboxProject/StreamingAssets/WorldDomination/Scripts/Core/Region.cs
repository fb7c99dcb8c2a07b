/*
 * Models one map region: its terrain and terrain variants, its owning side and nation, income and
 * victory points, its links to neighbouring regions, and the anchors that hold unit stacks, a
 * structure, production, supply, bomb and battle markers. Most unit queries walk the anchor
 * controller, optionally add the units held in the region's structure, then filter by side, domain
 * or nation. Variants, income changes, unit bans, camouflage bans and multi-stack attacks are all
 * driven by Modificator entries kept in one list. fromDictionary fills id-only placeholder
 * objects; updateIdModels must run afterwards to swap them for scenario instances, and
 * setConnectedRegions must run after the connections are set so the neighbour array lines up with
 * them. Ownership changes go through setSide, which also returns the resource tensions that the
 * conquest or loss triggers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Guid = System.Guid;

/// <summary>
/// A game's region, operated by a player.
/// </summary>
public class Region : CoreModel, IModifiable
{
	/// <summary>
	/// Area names read from the "areas" key; in this class they are only listed in the log output.
	/// </summary>
	public List<string> areas;
	/// <summary>
	/// The terrain used at the moment
	/// </summary>
	public Terrain currentTerrain;
	/// <summary>
	/// The base terrain for this region (usually the defined terrainId in the scenario file)
	/// </summary>
	public Terrain baseTerrain;
	/// <summary>
	/// The different variants for this region (can be multiple or 1st being the original one)
	/// </summary>
	public List<RegionVariant> variants;
	/// <summary>
	/// Read from the "strategicImportance" key, 0 when absent.
	/// </summary>
	public int strategicImportance;
	/// <summary>
	/// Nations barred from this region; stays null until setAuthorized first denies a nation, so
	/// every reader checks for null.
	/// </summary>
	private List<Nation> pUnauthorizedNations;
	/// <summary>
	/// Selection state, parsed from the "selection" key as a RegionState name and kept unchanged
	/// when the name does not parse.
	/// </summary>
	public RegionState state;
	/// <summary>
	/// Used by AI to determine if the region is acceptable
	/// </summary>
	public Modificator? acceptModificator;
	public bool isTrench;
	public bool dangerous;
	public bool infiniteFOWDistance;
	/// <summary>
	/// If the region is not enable, it act as if it's not on map
	/// </summary>
	public bool enabled = false;
	/// <summary>
	/// This is an offboard territory
	/// </summary>
	public bool offBoard = false;
	/// <summary>
	/// If the region is enabled and notGreyedOut is true, the region will not be greyed out
	/// </summary>
	public bool notGreyedOut = false;

	/// <summary>
	/// Set to the year passed to the full setSide overload on each change of side, and written to
	/// the dictionary only when it is not 0.
	/// </summary>
	public int yearConquest;
	/// <summary>
	/// Nations read from "defaultOwnerIds"; when the side changes, setSide picks the first of these
	/// that belongs to the new side before falling back to originNation.
	/// </summary>
	private List<Nation> defaultOwners;
	/// <summary>
	/// Single list of every modifier on the region; variant choice, income changes, unit
	/// permissions, camouflage bans and multi-stack attack counters are all read from it by effect
	/// type.
	/// </summary>
	private ModificatorList modificators;
	/// <summary>
	/// Nation set explicitly; when null, the nation getter falls back to the main nation of
	/// nationSide.
	/// </summary>
	private Nation pNation = null;

	/// <summary>
	/// Bounding box corners in map space, filled by ComputeRegionBox; they start at positive and
	/// negative infinity.
	/// </summary>
	private Vector2 minPoint = Vector2.positiveInfinity;
	private Vector2 maxPoint = Vector2.negativeInfinity;

	/// <summary>
	/// Free text from the "description" key, shown in the log output.
	/// </summary>
	private string description = string.Empty;

	/// <summary>
	/// Guards the lazy box computation in MinPoint and MaxPoint, which call ComputeRegionBox
	/// whenever this flag is false.
	/// </summary>
	private bool RegionBoxComputed = false;

	/// <summary>
	/// Resource tensions per side: conquest entries apply to the side that takes the region, loss
	/// entries to the side that loses it, and end-game entries are read through endGameResources.
	/// </summary>
	public List<SideResourcesTension> conquestResourcesTension;
	public List<SideResourcesTension> lossResourcesTension;
	public List<SideResourcesTension> endGameResourcesTension;

	public bool visited;

	/// <summary>
	/// Neighbour regions indexed in step with connections, so pConnectedRegions[i] is the far end
	/// of connections[i]; rebuilt only by setConnectedRegions.
	/// </summary>
	private Region[] pConnectedRegions = new Region[0];

	/// <summary>
	/// Tells what the current variant number is (0 = none selected or unavailable)
	/// </summary>
	public int CurrentVariantNumber
    {
		// The last RegionVariant modifier wins: with modifiers of value 2 and then 3 the result is
		// 3, and a later one of value 0 (from setVariantNumber(0)) brings it back to 0.
		get
        {
			if (Util.isNullOrEmpty(modificators))
            {
				return 0;
            }

			ModificatorList variantMods = modificators.with(m => m.effect == ModificatorEffectType.RegionVariant);

			if (Util.isNullOrEmpty(variantMods))
            {
				return 0;
            }
			else
            {
				return variantMods.last().valueAsInt();
            }
        }
    }
	
	/// <summary>
	/// Get the current variant with it's number. If no active one, return default
	/// </summary>
	public RegionVariant CurrentVariant
    {
		get
        {
			// Starts from a new default RegionVariant, so callers get a non-null value even when
			// no variant is active or the number matches no entry in variants.
			RegionVariant curVariant = new RegionVariant();
			int varNum = CurrentVariantNumber;

			if (varNum != 0 && ListUtil.isNotEmpty(variants))
            {
				RegionVariant targetVariant = variants.FirstOrDefault(v => v.variantNumber == varNum);
				if (targetVariant != null)
                {
					curVariant = targetVariant;
                }
			}

			return curVariant;
        }
    }

	public bool allowSupply
	{
		get
		{
			// With no terrain assigned, supply is allowed by default.
			if (currentTerrain == null) { return true; }

			return currentTerrain.allowSupply;
		}
	}

	public NationSide nationSide { get; private set; }

	public Nation originNation { get; private set; }

	public Nation nation
	{
		get
		{
			// Explicit nation first, otherwise the side's main nation; with neither set the result
			// is null.
			return pNation ?? nationSide?.mainNation;
		}
		set 
		{
			pNation = value;
		}
	}

	public bool playable
	{
		get
		{
			// A region counts as on the map only when it is enabled and has at least one
			// connection.
			return connectionsCount > 0 && enabled;
		}
	}
	
	public Vector2 position { get; set; }
	
	public Vector2[] points { get; private set; }

	public Vector2 MinPoint
	{
		get
		{
			// Both corners come from one ComputeRegionBox call, so MinPoint and MaxPoint reflect
			// the points and position as they are at that moment.
			if (!RegionBoxComputed)
			{
				ComputeRegionBox();
			}
			return minPoint;
		}
	}
	public Vector2 MaxPoint
	{
		get
		{
			if (!RegionBoxComputed)
			{
				ComputeRegionBox();
			}
			return maxPoint;
		}
	}


	/// <summary>
	/// Supply flag for the current side; the constructor sets it to true and only setSupplied
	/// changes it.
	/// </summary>
	protected bool pSupplied { get; set; }

	/// <summary>
	/// Units barred from entering, loaded from "forbiddenUnits"; checked last in
	/// CheckMoveAuthorisation, after the modifier and indigenous checks.
	/// </summary>
	protected UnitStack pForbiddenUnits { get; set; }

	/// <summary>
	/// Units native to this region, loaded from "indigenousUnits" and tested by IsIndigenous.
	/// </summary>
	protected UnitStack pIndigenousUnits { get; set; }

	protected BasicResources resources { get; set; }

	public RegionConnection[] connections { get; protected set; }

	public RegionAnchorController anchors { get; protected set; }

	public DomainType domain
	{
		get 
		{
            // With no terrain, the domain is None, which accept(DomainType) never matches because
            // it rejects a null terrain first.
            return currentTerrain != null ? currentTerrain.domain : DomainType.None;
		}
	}

    /// <summary>
    /// Number 0 means "no variant" and is accepted without any lookup; a positive number must match
    /// a variantNumber in variants, and negative numbers are rejected. Returns false without adding
    /// a modifier in any rejected case.
    /// </summary>
    public bool setVariantNumber(int number, CoreModel origin)
    {
        if (number < 0)
        {
            return false;
        }

        if (number > 0)
        {
            // Variant number is supposed to be taken from 'variants' list in which every variant has a 'variantNumber'
            if (ListUtil.isNullOrEmpty(variants))
            {
                return false;
            }

            RegionVariant variant = variants.FirstOrDefault(v => v.variantNumber == number);

            if (variant == null)
            {
                return false;
            }
        }

        // The modifier is permanent and marked non-removable so ordinary removal calls keep it;
        // CurrentVariantNumber reads the newest one, so each call overrides the previous choice.
        Modificator mod = new Modificator(ModificatorEffectType.RegionVariant, ModificatorType.Alteration, ModificatorDurationType.Permanent, string.Empty, number, GamePhaseType.None, origin);
        mod.removable = false;
        AddModifier(mod);
        // Must follow the modifier so currentTerrain switches at once; without it the terrain
        // would stay on the old variant until the next updateVariant.
        updateVariant();

        return true;
    }


    public void updateVariant()
    {
        if (CurrentVariantNumber == 0)
        {
            currentTerrain = baseTerrain;
            return;
        }

        // A variant whose terrainId is not found in the scenario terrains leaves the region on its
        // base terrain.
        currentTerrain = GM.sc.Terrains.terrainFor(CurrentVariant.terrainId) ?? baseTerrain;
    }


	public float moveCost
	{
		get 
		{
			// With no terrain the move cost is 0.
			return currentTerrain == null ? 0 : currentTerrain.moveCost;
		}
	}

	public int baseIncome
	{
		get
		{
			// Gold from the stored resources, 0 before setResources or fromDictionary has created
			// them.
			return resources != null ? resources.gold : 0 ;
		}
	}
	
	public int income
	{
		get 
		{
			// Base gold plus every RegionIncomeChange modifier value: base 5 with modifiers +2 and
			// -1 gives 6.
			int tRes = baseIncome;
			ModificatorList mList = GetModifiers().withEffect(ModificatorEffectType.RegionIncomeChange);
			if(!Util.isNullOrEmpty(mList))
			{
				for(int i = 0 ; i < mList.count ; i++)
				{
					tRes += mList[i].valueAsInt();
				}
			}
			return tRes;
		}
	}

	public int bombedIncome
	{
		get
		{
			// Income minus the bomb count held against the region itself: income 6 with
			// bombedCountRegion 2 gives 4; it can go below zero.
			return income - bombedCountRegion;
		}
	}

	public int victoryPoints
	{
		get 
		{
			return resources?.victoryPoints ?? 0;
		}
	}

	/// <summary>
	/// Both limits fall back to SharedData.TerrainDefaultStackingLimit when no terrain is set.
	/// </summary>
	private int stackingLimit { get { return currentTerrain?.stackingLimit ?? SharedData.TerrainDefaultStackingLimit; } }
	private int airStackingLimit { get { return currentTerrain?.airStackingLimit ?? SharedData.TerrainDefaultStackingLimit; } }
	
	public int GetStackingLimit
	{
		get
        {
			int tStackingLimit = stackingLimit;
			// A negative limit means unlimited: -1 becomes int.MaxValue, so
			// stackingLimitReachedFor can never be true for that terrain.
			return (tStackingLimit < 0) ? int.MaxValue : tStackingLimit ;
		}
	}

	public int GetAirStackingLimit
	{
		// Returns the raw terrain value; unlike GetStackingLimit, a negative value is passed
		// through unchanged.
		get { return airStackingLimit; }
	}

	/// <summary>
	/// Tells if this region is hidden due to FOW
	/// </summary>
	public bool isUnderFOW {get;protected set;} = false;

	public int attractionPoint { get; set; }

    /// <summary>
    /// A new region gets a fresh random id.
    /// </summary>
    public Region() : this(System.Guid.NewGuid()) {}

	/// <summary>
	/// Sets every field to its neutral value and creates the anchor controller; terrain, resources
	/// and connections stay null until fromDictionary and updateIdModels fill them.
	/// </summary>
	public Region(System.Guid id) : base(id)
	{
		state = RegionState.None;
		position = Vector3.zero;
		anchors = new RegionAnchorController(this);
		points = null;
		connections = null;
		modificators = new ModificatorList();
		yearConquest = 0;
		name = "Region";
		defaultOwners = null;
		offBoard = false;
		enabled = false;
		notGreyedOut = false;
		isTrench = false;
		dangerous = false;
		strategicImportance = 0;
		pSupplied = true;
		infiniteFOWDistance = false;
		isUnderFOW = false;
	}
	
	#region Fog Of War
	
	public void setFOW(bool state)
	{
		// Only records the flag; hiding or showing the region is left to whoever reads isUnderFOW.
		isUnderFOW = state;
	}
	
	#endregion
	#region State Stacks

	/// <summary>
	/// Flattens every non-empty stack list returned by stacks into one UnitStack, optionally
	/// including the structure's stacks; the result is empty, never null.
	/// </summary>
	public UnitStack units(bool inStructure = false)
	{
		UnitStack tRes = new UnitStack();
		List<UnitStackList> tSLList = stacks(inStructure);
		if(tSLList != null)
		{
			for(int i = 0 ; i < tSLList.Count ; i++)
			{
				tRes.AddStack(tSLList[i].ToUnitStack());
			}
		}
		return tRes;
	}

	/// <summary>
	/// Gets the units allied stack list.
	/// </summary>
	/// <returns>The units allied stack list, never null.</returns>
	/// <param name="nationSide">Side.</param>
	/// <param name="inStructureUnits">If set to <c>true</c> in structure units.</param>
	public UnitStackList unitsAlliedStackList(NationSide nationSide, bool inStructureUnits = false)
	{
		// Collects the stack lists of the anchors allied to the side, skipping empty anchors and
		// anchors whose stack is already in the result so no stack is added twice.
		UnitStackList tRes = new UnitStackList();
		List<RegionAnchorUnit> tAARUList = anchors.anchorUnitsAllied(nationSide);
		
		if (tAARUList != null && tAARUList.Count > 0)
		{
			int tCount = tAARUList.Count;

			for (int i = 0; i < tCount; i++)
			{
				if (tAARUList[i].unitCount != 0 && !tRes.contains(tAARUList[i].toStack))
				{
					tRes.addStack(tAARUList[i].stacks);
				}
			}
		}

		if (inStructureUnits)
		{
			// Structure units of the side are split by main move domain, and each domain group is
			// added as its own stack; for example land and air units in one structure become two
			// stacks.
			UnitStack tStructStack = structure?.Stacks?.withSide(nationSide);
			if (Util.isNotEmpty(tStructStack))
			{
				Dictionary<DomainType, UnitStack> tDomUSMap = tStructStack.groupByMainMoveDomain();
				List<DomainType> tDomKeys = new List<DomainType>(tDomUSMap.Keys);
				for (int i = 0; i < tDomKeys.Count; i++)
				{
					tRes.addStack(tDomUSMap[tDomKeys[i]]);
				}
			}
		}

		return tRes;
	}

	/// <summary>
	/// Gets the units enemy stack list.
	/// </summary>
	/// <returns>The units enemy stack list, never null.</returns>
	/// <param name="nationSide">Side.</param>
	/// <param name="inStructureUnits">If set to <c>true</c> in structure units.</param>
	public UnitStackList unitsEnemyStackList(NationSide nationSide, bool inStructureUnits = false)
	{
		// Same collection as unitsAlliedStackList but over the anchors the controller treats as
		// enemy to the side.
		UnitStackList tRes = new UnitStackList();
		List<RegionAnchorUnit> tAARUList = anchors.anchorUnitsEnemy(nationSide);
		
		if (tAARUList != null && tAARUList.Count > 0)
		{
			int tCount = tAARUList.Count;
			for (int i = 0; i < tCount; i++)
			{
				if (tAARUList[i].unitCount != 0 && !tRes.contains(tAARUList[i].toStack))
				{
					tRes.addStack(tAARUList[i].stacks);
				}
			}
		}

		if (inStructureUnits)
		{
			// Here the structure's stacks are filtered to units not on the side, whatever nation
			// owns the structure; unitsEnemy instead takes the whole structure only when its
			// nation is off the side.
			Structure tStruct = structure;
			UnitStack tStructStack = null;
			if (tStruct != null)
			{
				//This function does NOT assume that the NationSide is the attacker side
				tStructStack = tStruct.Stacks.withoutSide(nationSide);
			}

			if (!Util.isNullOrEmpty(tStructStack))
			{
				Dictionary<DomainType, UnitStack> tDomUSMap = tStructStack.groupByMainMoveDomain();
				List<DomainType> tDomKeys = new List<DomainType>(tDomUSMap.Keys);
				int tKeyCount = ListUtil.isNullOrEmpty(tDomKeys) ? 0 : tDomKeys.Count;
				for (int i = 0; i < tKeyCount; i++)
				{
					tRes.addStack(tDomUSMap[tDomKeys[i]]);
				}
			}
		}

		return tRes;
	}

	public int stackingValueFor(NationSide side, DomainType domain)
    {
		// A null side counts as 0; DomainType.All keeps every allied unit, any other domain keeps
		// only units whose main move domain matches.
		if (side == null) { return 0; }

		UnitStack tUS = unitsAllied(side);

		if (domain != DomainType.All)
        {
			tUS = tUS.withMainMoveDomain(domain);
        }

		return tUS.stackingValue;
    }

	/// <summary>
	/// True once the allied stacking value meets the limit: value 4 with limit 4 is reached, while
	/// a negative terrain limit never is.
	/// </summary>
	public bool stackingLimitReachedFor(NationSide side, DomainType domain)
    {
		return stackingValueFor(side, domain) >= GetStackingLimit;
    }

	/// <summary>
	/// Returns true if there are some enemy unhidden units in this region, from the see of your side
	/// It uses unitsEnemyStackList to do this.
	/// </summary>
	/// <param name="nationSide"></param>
	/// <returns></returns>
	public bool hasUnhiddenEnemyUnits(NationSide nationSide)
    {
		// Only anchor stacks are checked, since inStructureUnits is left false; one visible stack
		// is enough to return true.
		UnitStackList unitStacks = unitsEnemyStackList(nationSide);
		for (int i = 0, len = unitStacks.stackCount; i < len; ++i)
        {
			if (!unitStacks[i].isHidden()) { return true; }
        }
		return false;
    }
	
	/// <summary>
	/// Get allied units into a stack list
	/// </summary>
	public UnitStack unitsAllied(NationSide nationSide, bool inStructureUnits = false, bool inTransportUnits = false)
	{
		// Stacks whose first unit is inside a host are skipped, so units carried inside another
		// unit are only added through transportedUnits when inTransportUnits is set.
		UnitStack tRes = new UnitStack();
		List<RegionAnchorUnit> tAARUList = anchors.anchorUnitsAllied(nationSide);
		
		if(!ListUtil.isNullOrEmpty(tAARUList))
		{
			int tCount = tAARUList.Count;
			
			for (int i = 0; i < tCount; i++)
			{
				RegionAnchorUnit aau = tAARUList[i];
				if (aau != null)
				{ 
					UnitStack aauToUnitStack = aau.toStack;
					
					if (aauToUnitStack.count != 0 && !aauToUnitStack[0].InsideHost)
					{
						tRes.AddStack(aauToUnitStack);

						if (inTransportUnits)
						{
							tRes.AddStack(aauToUnitStack.transportedUnits());
						}
					}
				}
			}
		}
		
		if(inStructureUnits)
		{
			Structure tStruct = structure;
			UnitStack tStructStack = null;
			if(tStruct != null)
			{
				tStructStack = tStruct.Stacks.withSide(nationSide);
			}

			if(!Util.isNullOrEmpty(tStructStack))
			{
				tRes.AddStack(tStructStack);
			}
		}
		return tRes;
	}
	
	/// <summary>
	/// Get allied units of a precise Nation into a stack list
	/// </summary>
	public UnitStack unitsFromNation(Nation nation, NationSide nationSide, bool inStructure = false)
	{
		UnitStack tRes = new UnitStack();
		// Returns an empty stack when the nation is null, the side is null or the nation does not
		// belong to the side.
		if(nation == null || nationSide == null ||  !nationSide.contains(nation)) { return tRes; }
		
		List<RegionAnchorUnit> tAARUList = anchors.anchorUnitsAllied(nationSide);
		
		if(!ListUtil.isNullOrEmpty(tAARUList))
		{
			int tCount = tAARUList.Count;
			for (int i = 0; i < tCount; i++)
			{
				if (tAARUList[i].unitCount != 0)
				{
					tRes.AddStack(tAARUList[i].toStack.withNation(nation));
				}
			}
		}
		
		if(inStructure)
		{
			Structure tStruct = structure;
			UnitStack tStructStack = null;
			if(tStruct != null)
			{
				// The structure's units are filtered by nation only, not by side, since the nation
				// was already checked against the side.
				tStructStack = tStruct.ToStack.withNation(nation);
			}

			if(!Util.isNullOrEmpty(tStructStack))
			{
				tRes.AddStack(tStructStack);
			}
		}
		return tRes;
	}

	/// <summary>
	/// Get enemy units into a stack list
	/// </summary>
	public UnitStack unitsEnemy(NationSide nationSide, bool inStructureUnits = false)
	{
		// Sums the stacks of every non-empty enemy anchor, then optionally the whole structure
		// when its nation is off the side; the result is never null.
		UnitStack tRes = new UnitStack();
		List<RegionAnchorUnit> tAARUList = anchors.anchorUnitsEnemy(nationSide);
		
		if(!ListUtil.isNullOrEmpty(tAARUList))
		{
			int tCount = tAARUList.Count;
			for (int i = 0; i < tCount; i++)
			{
				if (tAARUList[i].unitCount != 0)
				{
					tRes.AddStack(tAARUList[i].toStack);
				}
			}
		}
		
		if(inStructureUnits)
		{
			Structure tStruct = structure;
			UnitStack tStructStack = null;
			if(tStruct != null && 
				!nationSide.contains(tStruct.Nation)) //This check is important, 'unitsEnemy' does not assume that the nationSide is the attacker side
			{
				tStructStack = tStruct.ToStack;
			}

			if(!Util.isNullOrEmpty(tStructStack))
			{
				tRes.AddStack(tStructStack);
			}
		}
		
		return tRes;
	}

	public UnitStackList stackFor(Unit unit, bool inStructure = false)
	{
		// Returns the first anchor stack list or structure stack list holding the unit, as the
		// stored list itself; null when the unit is not found.
		int aCount = anchorCount();
		
		for(int i = 0 ; i < aCount ; i++)
		{
			if(anchors[i] is RegionAnchorUnit && ((RegionAnchorUnit)anchors[i]).contains(unit))
			{
				return ((RegionAnchorUnit)anchors[i]).stacks; // No need to copy here as all calls will copy the ref.
			}
			else if(inStructure && anchors[i] is RegionAnchorStructure && ((RegionAnchorStructure)anchors[i]).structure != null)
			{
				UnitStackList tStr = ((RegionAnchorStructure)anchors[i]).structure.Stacks;
				if(tStr != null && tStr.contains(unit))
				{
					return tStr;
				}
			}
		}
		return null;
	}

	public List<UnitStackList> stacks(bool inStructure = false)
	{
		// Returns the live stack lists of the region, skipping empty ones, in anchor order;
		// callers that change them change the region.
		List<UnitStackList> tRes = new List<UnitStackList>();
		int aCount = anchorCount();
		
		for(int i = 0 ; i < aCount ; i++)
		{
			if(anchors[i] is RegionAnchorUnit)
			{
				RegionAnchorUnit aau = (RegionAnchorUnit)anchors[i];
				if (aau.stacks != null && aau.stacks.unitCount > 0)
				{
					tRes.Add(aau.stacks); // No need to copy here as all calls will copy the refs.
				}
			}
			else if(inStructure && anchors[i] is RegionAnchorStructure
				&& ((RegionAnchorStructure)anchors[i]).structure != null)
			{
				UnitStackList tUS = ((RegionAnchorStructure)anchors[i]).structure.Stacks;
				if(tUS != null && tUS.unitCount > 0)
				{
					tRes.Add(tUS); // No need to copy here as all calls will copy the refs.
				}
			}
		}
		return tRes;
	}
	
	/// <summary>
	/// These overloads only narrow unitsAllied or unitsEnemy by combat domain, move domain or
	/// leadership; the canFight overloads also pass that flag to the filter.
	/// </summary>
	public UnitStack unitsAlliedForCombatDomain(NationSide side, DomainType combatDomain, bool inStructure = false)
	{
		return unitsAllied(side, inStructure).withCombatDomain(combatDomain);
	}
	
	public UnitStack unitsAlliedForCombatDomain(NationSide side, DomainType combatDomain, bool canFight, bool inStructure = false)
	{
		return unitsAllied(side, inStructure).withCombatDomain(combatDomain, canFight);
	}

	/// <summary>
	/// Gets the units allied units with leadership in combat domain.
	/// </summary>
	/// <returns>The allied leaders in combat domain.</returns>
	/// <param name="side">Side.</param>
	/// <param name="combatDomain">Combat domain.</param>
	/// <param name="inStructure">If set to <c>true</c> in structure.</param>
	public UnitStack alliedLeadersInCombatDomain(NationSide side, DomainType combatDomain, bool inStructure = false)
	{
		return unitsAllied(side, inStructure).leadersInCombatDomain(combatDomain);
	}

	public UnitStack unitsEnemyForCombatDomain(NationSide side, DomainType combatDomain, bool inStructure = false)
	{
		return unitsEnemy(side, inStructure).withCombatDomain(combatDomain);
	}
	
	public UnitStack unitsEnemyForCombatDomain(NationSide side, DomainType combatDomain, bool canFight, bool inStructure = false)
	{
		return unitsEnemy(side, inStructure).withCombatDomain(combatDomain, canFight);
	}
	
	public UnitStack unitsEnemyForMoveDomain(NationSide side, DomainType moveDomain, bool inStructure = false)
	{
		return unitsEnemy(side, inStructure).withMoveDomain(moveDomain);
	}

	public UnitStack enemyLeadersInCombatDomain(NationSide side, DomainType combatDomain, bool inStructure = false)
	{
		return unitsEnemy(side, inStructure).leadersInCombatDomain(combatDomain);
	}
	
	/// <summary>
	/// These helpers forward to the anchor controller, which decides which anchor counts as
	/// occupied, free, allied or enemy.
	/// </summary>
	public RegionAnchorUnit firstOccupiedAnchorUnit(NationSide side)
	{
		return anchors.firstOccupied(side);
	}

	public RegionAnchorUnit firstFreeAnchorUnit()
	{
		return anchors.firstFree();
	}

	public RegionAnchorUnit firstAlliedAnchorUnit(NationSide side, DomainType domain = DomainType.All)
	{
		return anchors.firstAllied(side, domain);
	}
	public RegionAnchorUnit firstAlliedAnchorUnit(NationSide side, DomainType mainDomain, List<DomainType> altDomains)
    {
		return anchors.firstAllied(side, mainDomain, altDomains);
    }

	/// <summary>
	/// Gets the firstEnemyAnchor
	/// </summary>
	/// <returns>The enemy anchor unit.</returns>
	/// <param name="side">Side.</param>
	public RegionAnchorUnit firstEnemyAnchorUnit(NationSide side)
	{
		return anchors.firstEnemy(side);
	}

	public List<RegionAnchorUnit> getAlliedUnitAnchors(NationSide side)
    {
		return anchors.anchorUnitsAllied(side);
	}

	public List<RegionAnchorUnit> getAlliedUnitAnchors(Player player)
    {
		// A null player gives null rather than an empty list, unlike the NationSide overload which
		// passes straight through.
		if (player == null) { return null; }

		return anchors.anchorUnitsAllied(player.nationSide);
    }

	public List<RegionAnchorUnit> anchorUnitsEnemy(Player player)
	{
		if (player == null) { return null; }

		return anchors.anchorUnitsEnemy(player.nationSide);
	}

	public List<RegionAnchorUnit> anchorUnitsEnemy(NationSide side)
	{
		return anchors.anchorUnitsEnemy(side);
	}

	public void removeStack(UnitStack stack)
	{
		// Walks the occupied anchors from the end so removal that empties an anchor does not
		// disturb the remaining indices, then removes the same units from the structure.
		List<RegionAnchorUnit> gAAUOList = anchors.anchorUnitsOccupied();
		if (gAAUOList != null)
		{
			for (int i = gAAUOList.Count - 1; i >= 0; i--)
			{
				gAAUOList[i].removeStack(stack);
			}
		}
		RegionAnchorStructure aASS = anchors.anchorStructure();
		aASS?.removeUnits(stack);
	}

	public void removeDeadUnits(UnitController uc)
	{
		List<RegionAnchorUnit> gAAUOList = anchors.anchorUnitsOccupied();
		// With no occupied anchors, only the structure is purged; otherwise each occupied anchor
		// is purged and then the structure.
		if(gAAUOList.Count == 0) { structure?.RemoveDeadUnits(uc); return; }
		
		int tCount = gAAUOList.Count;
		for (int i = 0; i < tCount; i++)
		{
			gAAUOList[i].removeDeadUnits(uc);
		}
		structure?.RemoveDeadUnits(uc);
	}

	public void clearUnits(RegionAnchorType unitType)
	{
		// Any type other than UnitsStack is ignored; only unit anchors of that type are reset.
		if (unitType != RegionAnchorType.UnitsStack) {return;}
		
		List<RegionAnchorUnit> tAUS = anchors.anchorUnits();
		int tCount = tAUS == null ? 0 : tAUS.Count;
		for (int i = 0; i < tCount; i++)
		{
			if (tAUS[i].type == unitType)
			{
				tAUS[i].resetUnits();
			}
		}
	}


	/// <summary>
	/// Add stack to the first allied anchor, or to the first free anchor if there is no allied one.
	/// </summary>
	public RegionAnchorUnit addStack(UnitController uc, UnitStack stack, NationSide side)
	{
		// Prefers the first allied anchor so a side's units stay together; returns null, adding
		// nothing, when there is neither an allied nor a free anchor.
		List<RegionAnchorUnit> tAAUList = anchors.anchorUnitsAllied(side);
		RegionAnchorUnit tAAU = null;
		
		if (tAAUList.Count == 0)
			tAAU = anchors.firstFree();
		else
			tAAU = tAAUList[0];
		
		if (tAAU != null)
			tAAU.addStack(uc, stack);
		else
			return null;
		
		return tAAU;
	}

	#endregion
	
	#region Test Stacks
	
	public bool hasEnemyUnits(NationSide side, bool inStructure = false, bool ignoreHidden = false)
	{
		// With ignoreHidden set, hidden enemy units are dropped before the emptiness test, so a
		// region holding only hidden enemies reports false.
		UnitStack tUS = unitsEnemy(side, inStructure);
		if (ignoreHidden)
        {
			tUS = tUS?.withoutHidden();
        }
		return (Util.isNotEmpty(tUS));
	}
	
	public bool hasUnits(NationSide side, bool inStructure = false, bool withTransportCapacity = false)
	{
		// With withTransportCapacity set, only allied units able to carry others count.
		UnitStack tUS = unitsAllied(side, inStructure);
		if (withTransportCapacity)
		{
			tUS = tUS.withTransportCapacity();
		}
		return !Util.isNullOrEmpty(tUS);
	}

	#endregion
	#region Connections
	public string getConnectedRegionsString()
	{
		// Builds a text such as "[A, B, ]" from the neighbour array, indexed by the connection
		// count, so it relies on both arrays having the same length.
		string tRes = "[";
		for (int i = 0; i < connections.Length; i++)
		{
			tRes += pConnectedRegions[i]?.ToString() + ", ";
		}
		tRes += "]";
		return tRes;
	}
	#endregion
	
	#region Anchors
	
	public void enableProductionAnchor(bool state)
	{
		// Enabling with no production anchor creates one; otherwise every existing production
		// anchor is switched to the given state.
		List<RegionAnchor> l = anchorType(RegionAnchorType.Production);

		if (ListUtil.isNullOrEmpty(l) && state)
		{
			addAnchor(RegionAnchorType.Production).enabled = state;
		}
		else
		{		
			for (int i = 0; i < l.Count; i++)
			{
				l[i].enabled = state;
			}
		}
	}

	/// <summary>
	/// Cached supply anchor, filled on the first supplySource read.
	/// </summary>
	protected RegionAnchorSupply pSupplySource;
	protected bool pSupplySourceSearched = false;

	/// <summary>
	/// Gets the supply source of this Region
	/// </summary>
	/// <value>The supply point.</value>
	public RegionAnchorSupply supplySource
	{
		get 
		{
			// The search runs once; the flag is set even when nothing is found, so a supply anchor
			// added afterwards is not picked up by this cache.
			if (!pSupplySourceSearched)
			{
				List<RegionAnchor> tSp = anchorType(RegionAnchorType.SupplySource);
				pSupplySourceSearched = true;
				if (!ListUtil.isNullOrEmpty(tSp))
				{
					pSupplySource = (RegionAnchorSupply)tSp[0];
				}
			}
			
			return pSupplySource;
		}
	}

	public bool isSupplySourceFor(NationSide side = null)
	{
		// A null side only asks whether a supply anchor exists; a given side must also be allowed
		// by that anchor.
		RegionAnchorSupply tAS = supplySource;
		return tAS != null && (side == null || tAS.isAllowed(side));
	}

	/// <summary>
	/// Indicates if this region has an Airport
	/// </summary>
	/// <value>true if has airport</value>
	public bool hasAirport
	{
		get 
		{
			// True only when the structure anchor is enabled and holds a structure flagged as an
			// airport.
			return airport != null;
		}
	}

	/// <summary>
	/// Indicates if this region has a Port 
	/// </summary>
	/// <value>true if has port</value>
	public bool hasPort
	{
		get 
		{
			return port != null;
		}
	}

	/// <summary>
	/// Indicates if this region is strategic
	/// </summary>
	/// <returns><c>true</c> if this region is strategic; otherwise, <c>false</c>.</returns>
	public bool isStrategic
	{
		get
		{
			// A region is strategic while any conquest, loss or end-game tension can still be
			// applied.
			return hasConquestResources(true) || hasLossResources(true) || hasEndGameResources(true);
		}
	}

	/// <summary>
	/// Indicate if this region is bombed
	/// </summary>
	/// <value>true if is bombed</value>
	public bool isBombed
	{
		get 
		{
			return bombed != null;
		}
	}

    public RegionAnchorBombed bombed
    {
        get
        {
			// Returns the first enabled Bombed anchor, so a disabled one is treated as not bombed.
			List<RegionAnchor> bAnchors = anchorType(RegionAnchorType.Bombed);
			int count = bAnchors == null ? 0 : bAnchors.Count;
			for (int i = 0; i < count; ++i)
            {
				if (bAnchors[i].enabled)
                {
					return (RegionAnchorBombed)bAnchors[i];
                }
            }
			return null;
        }
    }

	public int bombedCount
	{
		set
		{
			// A non-zero value creates and sets a new Bombed anchor or adds to the existing one,
			// so the setter accumulates: writing 2 then 3 leaves an anchor counting 5; writing 0
			// removes the anchor.
			RegionAnchor bAnchor = anchorTypeFirstOccurence(RegionAnchorType.Bombed);
			if (bAnchor == null && value != 0)
            {
				bAnchor = addAnchor(RegionAnchorType.Bombed);
				bAnchor.enabled = true;
				((RegionAnchorBombed)bAnchor).set(this, value);
            }
			else if (bAnchor != null && value != 0)
            {
				((RegionAnchorBombed)bAnchor).add(this, value);
			}

			if (value == 0)
			{
				removeAnchor(bAnchor);
			}
			else
            {
				bAnchor.enabled = true;
			}
		}
		get
		{
			// Reads only the first Bombed anchor and reports 0 when it is missing or disabled.
			RegionAnchor bAnchor = anchorTypeFirstOccurence(RegionAnchorType.Bombed);
			if (bAnchor == null)
            {
				return 0;
            }

			if (bAnchor.enabled)
            {
				return ((RegionAnchorBombed)bAnchor).bombedCount;
            }
			else
            {
				return 0;
            }
		}
	}

	public int bombedCountRegion
    {
		get
        {
			// Same lookup as bombedCount but returns the share of bombing held against the region,
			// which bombedIncome subtracts.
			RegionAnchor bAnchor = anchorTypeFirstOccurence(RegionAnchorType.Bombed);
			if (bAnchor == null)
			{
				return 0;
			}

			if (bAnchor.enabled)
			{
				return ((RegionAnchorBombed)bAnchor).bombedCountRegion;
			}
			else
			{
				return 0;
			}
		}
	}

	public int bombedCountStructure
	{
		get
		{
			// Same lookup, returning the share of bombing held against the structure.
			RegionAnchor bAnchor = anchorTypeFirstOccurence(RegionAnchorType.Bombed);
			if (bAnchor == null)
			{
				return 0;
			}

			if (bAnchor.enabled)
			{
				return ((RegionAnchorBombed)bAnchor).bombedCountStructure;
			}
			else
			{
				return 0;
			}
		}
	}

	/// <summary>
	/// Retrieve a port if one exist
	/// </summary>
	/// <value>The port.</value>
	public RegionAnchorStructure port
	{
		get 
		{
			// Same tests as airport but for a structure flagged as a port.
			RegionAnchorStructure tPortS = structuresAnchor;
			if (tPortS != null && tPortS.enabled && tPortS.structure != null && tPortS.structure.IsPort)
			{
				return tPortS;
			}
			else
				return null;
		}
	}
	
	public RegionList portConnectedRegions(NationSide movingSide)
	{
		// Keeps neighbours reached through a Port link for the moving side whose domain is Sea;
		// stays null when none match.
		RegionList rl = null;
		Region r = null;
		int c = connectionsCount;
		
		for (int i = 0; i < c; i++)
		{
			if (connections[i].LocoType(movingSide) == LocomotionType.Port)
			{
				r = connections[i].connectedRegion(this);
				if (r.domain == DomainType.Sea)
				{
					rl += r;
				}
			}
		}
		return rl;
	}
	
	public RegionList structureConnectedRegions()
	{
		// Keeps every neighbour holding a structure; stays null when none do.
		RegionList rl = null;
		Region r = null;
		int c = connectionsCount;
		
		for (int i = 0; i < c; i++)
		{
			r = connections[i].connectedRegion(this);
			if (r.hasStructure)
			{
				rl += r;
			}
		}
		return rl;
	}
	
	/// <summary>
	/// Retrieve an airport if one exist
	/// </summary>
	/// <value>The airport.</value>
	public RegionAnchorStructure airport
	{
		get 
		{
			RegionAnchorStructure tAirportS = structuresAnchor;
			if (tAirportS != null && tAirportS.enabled 
				&& tAirportS.structure != null && tAirportS.structure.IsAirport)
			{
				return tAirportS;
			}
			else
				return null;
		}
	}

	/// <summary>
	/// Is this Region under conflict => have symbol conflict
	/// </summary>
	/// <value>states if under conflict</value>
	public bool battleSymbol
	{ 
		get {
			// True only when a BattleSymbol anchor exists and is enabled.
			RegionAnchorBattle tAB = (RegionAnchorBattle)anchorTypeFirstOccurence(RegionAnchorType.BattleSymbol);
			return (tAB != null && tAB.enabled);
		}
		set {
			// The anchor is created only when turning the symbol on; turning it off just disables
			// an existing one.
			RegionAnchorBattle tAB = (RegionAnchorBattle)anchorTypeFirstOccurence(RegionAnchorType.BattleSymbol);
			if (value)
			{
				if (tAB == null)
				{
					tAB = (RegionAnchorBattle)addAnchor(RegionAnchorType.BattleSymbol);
				}
				tAB.enabled = value;
			}
			else if (tAB != null)
			{
				tAB.enabled = value;
			}
		}
	}

	/// <summary>
	/// Retrieve the Information symbol anchor if one exist
	/// </summary>
	/// <value>The information anchor.</value>
	public RegionAnchor informationAnchor
	{
		get 
		{
			return anchorTypeFirstOccurence(RegionAnchorType.Information);
		}
	}
	
	/// <summary>
	/// Retrieve the Nation Flag anchor if one exist
	/// </summary>
	/// <value>The nation flag anchor.</value>
	public RegionAnchorNationFlag nationFlag
	{
		get 
		{
			return (RegionAnchorNationFlag)anchorTypeFirstOccurence(RegionAnchorType.NationFlag);
		}
	}
	
	public void updateNationFlag()
	{	
		// Each flag anchor shows the nation's map flag, else the side's map flag when the nation
		// has no valid id, else an empty flag.
		List<RegionAnchor> l = anchorType(RegionAnchorType.NationFlag);
		
		int c = l == null ? 0 : l.Count;
		RegionAnchorNationFlag af = null;
		
		for (int i = 0; i < c; i++)
		{
			af = (RegionAnchorNationFlag)l[i];
			if (af != null)
			{
				if (nation != null && nation.hasValidID())
				{
					af.flag = nation.mapFlagTexture;
				}
				else if (nationSide != null && nationSide.hasValidID())
				{
					af.flag = nationSide.mapFlag;
				}
				else
				{
					af.flag = string.Empty;
				}
			}
		}
	}	

	#endregion
	
	#region Methods

	public static bool operator == (Region rA, Region rB)
	{
		// Regions compare by id: two distinct objects with the same id are equal, two nulls are
		// equal, and null never equals a region.
		if (object.ReferenceEquals(rA, rB)) { return true; }
		if (rA is null || rB is null) { return false; }
		return rA.id == rB.id; 
	}

	public static bool operator != (Region rA, Region rB)
	{
		return !(rA == rB); 
	}

	public override bool Equals(object r)
	{
		// Casts the argument, so a non-null object that is not a Region throws instead of
		// returning false.
		if (r == null) { return false; }

		return this == (Region)(r);
	}

	public bool isAllied(NationSide withSide)
	{
		// Side membership is decided by NationSide.contains; a null side is never allied and
		// always enemy.
		return withSide != null && withSide.contains(this);
	}
	
	public bool isEnemy(NationSide withSide)
	{
		return withSide == null || !withSide.contains(this);
	}

	public void setInBattle (bool battleState)
	{
		// Called again while already in battle and staying in battle, it uses up one step of the
		// multi-stack attack modifiers before the symbol is refreshed.
		if (isInBattle && battleState) // is in battle and previous state was also in battle, battle state is goin to be updated
        {
			if (GetModifiers().hasEffect(ModificatorEffectType.RegionMultiStackAttack) || GetModifiers().hasEffect(ModificatorEffectType.RegionMultiStackAttackLateSkip))
            {
				decreaseMultiStackAttack();
            }
        }
		battleSymbol = battleState;
	}
	
	public bool isInBattle
	{
		get
		{
			return battleSymbol;
		}
	}
	
	public bool accept (DomainType domain, bool isMoving = true)
	{
		// Air units may enter any playable region with terrain, and terrain of domain All accepts
		// every domain; otherwise domains must match.
		if (!playable || currentTerrain == null) { return false; }
		
		if (domain == DomainType.Air || currentTerrain.domain == DomainType.All) { return true; }
		
		return currentTerrain.domain == domain;
	}
	
	public bool accept (List<DomainType> domains)
	{
		// True as soon as any listed domain is accepted; a null or empty list gives false.
		for(int i = (domains == null ? 0 : domains.Count) - 1; i >= 0 ; --i)
		{
			if (accept (domains[i])) { return true; }
		}
		return false;
	}
	
	public RegionState accept (UnitStack stack, NationSide movingSide, bool testDomain, out Modificator? fMod, bool ignoreForbidden = false)
	{
		// Checks run in order: playable, inputs present, non-empty stack, domain, enemy port,
		// per-unit bans and then diplomacy; the first failure decides the returned state.
		fMod = null;
		
		if (!playable) { return RegionState.MoveNotPlayable; }

		if (stack == null || movingSide == null) { return RegionState.MoveNotAuthorized; }
		
		int c = stack.count;
		if(c==0) { return RegionState.MoveUnitNotAccepted; }
		
		// The domain test can be skipped by passing testDomain false, which still lets the port
		// test below run.
		if (!accept (stack.mainMoveDomain) && testDomain) { return RegionState.MoveUnitNotAccepted; }
		// Sea movers may not enter a region whose port is owned by a nation outside the moving
		// side.
		if(hasPort && stack.mainMoveDomain == DomainType.Sea && !movingSide.contains(structure.Nation))
		{
			return RegionState.MoveUnitNotAccepted; 
		}
		
		if (!ignoreForbidden)
		{
			// Each unit goes through CheckMoveAuthorisation; the first unit refused returns that
			// state and the modifier that caused it in fMod.
			for(int i = 0 ; i < c ; i++)
			{
				Unit tU = stack[i];
				if(tU != null)
				{
					RegionState tRes = CheckMoveAuthorisation(tU, out fMod);
					if(tRes != RegionState.MoveSelectedPass)
					{
						return tRes; 
					}
				}
			}		
		}

		// Cleared so a modifier left from the unit checks is not reported when the diplomacy test
		// decides.
		fMod = null;
		
		//Test diplomacy
		if (nationSide == null)
			return RegionState.MoveSelectedPass;
		
		else
		{
			// Uses the moving side's FordbidMovesDiplomacy modifiers that list this region's side
			// id; the first string of such a modifier names the ForbiddenMovesDiplomacy rule.
			ModificatorList mList = movingSide.GetModifiers().withEffect(ModificatorEffectType.FordbidMovesDiplomacy);
			if (mList == null) { return RegionState.MoveSelectedPass; }
			
			for (int i = 0 ; i < mList.count ; ++i)
			{
				if (mList[i].refIds != null && mList[i].refIds.Contains(nationSide.id) &&
					!ListUtil.isNullOrEmpty(mList[i].strings))
				{
					ForbiddenMovesDiplomacy fbmd = EnumTypes.str2EnumType<ForbiddenMovesDiplomacy>(mList[i].strings[0], ForbiddenMovesDiplomacy.None);
					bool forbidden = false;
					// ForeignRegions always forbids; ForeignRegionsWithUnits forbids when the
					// owner has units here; NotEmptyForeignRegions also forbids when the owner
					// side holds the structure. Unknown names parse to None and forbid nothing.
					switch(fbmd)
					{
					case ForbiddenMovesDiplomacy.ForeignRegions:
						forbidden = true; break;
						
					case ForbiddenMovesDiplomacy.ForeignRegionsWithUnits:
						forbidden = hasUnits(nationSide); break;
						
					case ForbiddenMovesDiplomacy.NotEmptyForeignRegions:
						forbidden = hasUnits(nationSide) || (structure != null && nationSide.contains(structure.Nation)); break;
					}
					
					if (forbidden)
					{
						fMod = mList[i];
						return RegionState.MoveUnitNotAcceptedDiplomacy;
					}
				}
			}
			return RegionState.MoveSelectedPass;
		}
	}

	public EmbarkCasesType canEmbark(Region fromRegion, UnitStack units, NationSide forSide)
	{
		// Called on the region holding the transports; fromRegion is where the units wait and must
		// be land, otherwise the answer is NotAuthorized.
		if (fromRegion == null || forSide == null || Util.isNullOrEmpty(units)) { return EmbarkCasesType.NotAuthorized; }

		if(fromRegion.domain == DomainType.Land)
		{
			UnitStack sideTransportStack = unitsAllied(forSide);
			if (Util.isNullOrEmpty(sideTransportStack)) { return EmbarkCasesType.NoTransport; }

			RegionConnection connect = connectionWith(fromRegion);
			// The link between the two regions needs a port usable by the side or a beach.
			if(connect == null || (!connect.hasPort(forSide) && connect.naturalType != NaturalType.Beach))
			{
				return EmbarkCasesType.NoValidConnection;
			}

			// Maps the transport stack's verdict; any case other than the three failures counts as
			// Ok.
			switch(sideTransportStack.canTransport(units))
			{
				case TransportCasesType.NotAuthorized:
					return EmbarkCasesType.NotAuthorized;
				case TransportCasesType.NoTransport:
					return EmbarkCasesType.NoTransport;
				case TransportCasesType.NoTransportCapacity:
					return EmbarkCasesType.NoTransportCapacity;
				default:
					return EmbarkCasesType.Ok;
			}
		}
		return EmbarkCasesType.NotAuthorized;
	}
	
	public RegionList adjacentEmbarkRegion(UnitStack units, NationSide forSide)
	{
		RegionList tRL = null;
		// Asks each neighbour whether this region's units could embark onto its transports,
		// keeping only Ok answers; stays null when none qualify.
		int c = ListUtil.isNullOrEmpty(pConnectedRegions) ? 0 : pConnectedRegions.Length;
		for (int i = 0; i < c; i++)
		{
			if (pConnectedRegions[i].canEmbark(this, units, forSide) == EmbarkCasesType.Ok)
			{
				tRL += pConnectedRegions[i];
			}
		}
		return tRL;
	}

	public RegionState CheckMoveAuthorisation(Unit unit, out Modificator? fMod)
	{
		fMod = null;
		if(unit == null) { return RegionState.MoveSelectedPass; }
		
		if (modificators != null)
		{
			Guid uId = unit.id; 
			// Scans modifiers from newest to oldest, so the latest AllowUnits or ForbidUnits
			// naming the unit decides; an allow stops the check before the indigenous and
			// forbidden-list tests.
			for (int i = modificators.count - 1; i >= 0; i--)
			{
				Modificator tMod = modificators[i];
				if(tMod.effect == ModificatorEffectType.AllowUnits && 
					tMod.refIds != null &&
					tMod.refIds.Contains(uId))
				{
					return RegionState.MoveSelectedPass;
				}
				else if (tMod.effect == ModificatorEffectType.ForbidUnits && 
					tMod.refIds != null &&
					tMod.refIds.Contains(uId))
				{
					fMod = tMod;
					return RegionState.MoveUnitNotAccepted;
				}
			}
		}

		// Indigenous units may only be in regions they are native to.
		if(unit.Indigenous && !unit.NativeFrom(this)) { return RegionState.MoveUnitIndigenousCannotLeave; }
		
		if(Util.isNotEmpty(pForbiddenUnits) && pForbiddenUnits.contains(unit))
		{
			return RegionState.MoveUnitNotAccepted;
		}
		return RegionState.MoveSelectedPass;
	}
	
	/// <summary>
	/// Checks the move authorisation.
	/// </summary>
	/// <returns><c>true</c>, if at least one unit is not authorized, <c>false</c> otherwise.</returns>
	/// <param name="units">Units to check.</param>
	public bool CheckMoveAuthorisation(UnitStack units, out Modificator? fMod)
	{
		// Returns true as soon as one unit is refused; fMod then holds that unit's modifier, or
		// null if the refusal came from the indigenous or forbidden-list test.
		fMod = null;
		if (Util.isNullOrEmpty(units)) { return false; }
		
		for(int i = 0 ; i < units.count ; i++)
		{
			if(CheckMoveAuthorisation(units[i], out fMod) != RegionState.MoveSelectedPass)
			{
				return true;
			}
		}
		
		return false;
	}

	public bool IsIndigenous(Unit unit)
	{
		// False whenever no indigenous units were loaded.
		return Util.isNotEmpty(pIndigenousUnits) && pIndigenousUnits.contains(unit);
	}
	
	public UnitStack forbiddenUnits(UnitStack units)
	{
		// Collects every unit that CheckMoveAuthorisation refuses; the result is empty, never
		// null.
		UnitStack tUnits = new UnitStack();
		if (units != null)
		{
			for (int i=0; i <= units.count - 1; i++)
			{
				Unit u = units[i];
				Modificator? tFMod;
				if(u != null && CheckMoveAuthorisation(u, out tFMod) != RegionState.MoveSelectedPass)
				{
					tUnits.addUnit(u);
				}
			}
		}
		return tUnits;
	}
	
	///<summary>Checks if stack is allowed to be stealthy</summary>
	///<returns><c>true</c> returns true if  if stack is allowed to be stealthy, <c>false</c> otherwise.</returns>
	public bool allowsStackToHide(UnitStack stack)
	{
		if(stack == null) { return false; }
		
		// Gathers the unit ids named by all RegionForbidCamouflage modifiers; if any unit of the
		// stack is among them the whole stack may not hide.
		List<Guid> refIds = new List<Guid>();
		ModificatorList modList = GetModifiers().withEffect(ModificatorEffectType.RegionForbidCamouflage);
		if (!Util.isNullOrEmpty(modList))
		{
			for (int j = 0; j < modList.count; j++)
			{
				Modificator mod = modList[j];
				if (!ListUtil.isNullOrEmpty(mod.refIds))
				{
					refIds.AddRange(mod.refIds);
				}
			}
			
			for (int j=0; j < stack.count; j++)
			{
				if(refIds.Contains(stack[j].id))
				{
					return false;
				}
			}
		}
		return true;
	}
	
	public bool canProduce(Unit unit)
	{
		// Needs a production anchor that can build the unit, a unit allowed to move here, and an
		// owning side that contains the unit's nation.
		RegionAnchorProduction anchorProduction = (RegionAnchorProduction)anchors.firstAnchorType(RegionAnchorType.Production);
		Modificator? tfMod;
		if(unit == null || 
			anchorProduction == null || 
			!anchorProduction.canProduce(unit) ||
			CheckMoveAuthorisation(unit, out tfMod) != RegionState.MoveSelectedPass||
			nationSide == null || !nationSide.contains(unit.Nation))
        {
			return false;
        }

		// A structure owned outside the region's side blocks all production; pure air units then
		// need an allied airport and pure sea units an allied port.
		if (structure != null && !nationSide.contains(structure.Nation))
		{
			return false;
		}

		else if (unit.HasSingleMoveDomain(DomainType.Air))
        {
			Structure aS = structure;
			return aS != null && aS.IsAirport && nationSide.contains(aS.Nation);
		}
		else if (unit.HasSingleMoveDomain(DomainType.Sea))
		{
			Structure pS = structure;
			return pS != null && pS.IsPort && nationSide.contains(pS.Nation);
		}
		return true;
	}
	
	public bool produces(Unit unit)
	{
		if(unit == null) { return false; }
		// True only when the first production anchor lists the unit as in production.
		RegionAnchorProduction anchorProduction = (RegionAnchorProduction)anchors.firstAnchorType(RegionAnchorType.Production);
		if(anchorProduction != null && 
			anchorProduction.unitsInProduction != null && 
			anchorProduction.unitsInProduction.contains(unit))
		{
			return true;
		}
		return false;
	}
	
	public bool producesUnits()
	{
		RegionAnchorProduction anchorProduction = (RegionAnchorProduction)anchors.firstAnchorType(RegionAnchorType.Production);
		if(anchorProduction != null && !Util.isNullOrEmpty(anchorProduction.unitsInProduction))
		{
			return true;
		}
		return false;
	}
	
	public UnitStack unitsInProduction()
	{
		RegionAnchorProduction anchorProduction = (RegionAnchorProduction)anchors.firstAnchorType(RegionAnchorType.Production);
		if(anchorProduction != null && !Util.isNullOrEmpty(anchorProduction.unitsInProduction))
		{
			return anchorProduction.unitsInProduction;
		}
		// Returns null, not an empty stack, when nothing is in production.
		return null;
	}
	
	public void addProduction(Unit unit)
	{
		// Production changes go to the first production anchor and are dropped silently when the
		// region has none.
		RegionAnchorProduction anchorProduction = (RegionAnchorProduction)anchors.firstAnchorType(RegionAnchorType.Production);
		if(anchorProduction != null)
		{
			anchorProduction.addProduction(unit);
		}
	}
	public bool removeProduction(Unit unit)
	{
		RegionAnchorProduction anchorProduction = (RegionAnchorProduction)anchors.firstAnchorType(RegionAnchorType.Production);
		return anchorProduction != null && anchorProduction.removeProduction(unit);
	}

	public void addProductibleUnits(UnitStack units)
	{
		RegionAnchorProduction anchorProduction = (RegionAnchorProduction)anchors.firstAnchorType(RegionAnchorType.Production);
		if(anchorProduction != null)
		{
			anchorProduction.addProductible(units);
		}
	}
	public void removeProductibleUnits(UnitStack units)
	{
		RegionAnchorProduction anchorProduction = (RegionAnchorProduction)anchors.firstAnchorType(RegionAnchorType.Production);
		if(anchorProduction != null)
		{
			anchorProduction.removeProductible(units);
		}
	}
	
	public bool suppliesCurrentSide()
	{
		// Reports the last value given to setSupplied, true by default.
		return pSupplied;
	}
	
	public void setSupplied (bool state)
	{
		pSupplied = state;
	}
	
	public List<RegionAnchorUnit> unitsAnchors()
	{
		return anchors.anchorUnits();
	}

	/// <summary>
	/// Returns the Anchor that hold the provided stack.
	/// </summary>
	public RegionAnchorUnit unitAnchor(UnitStack stack)
	{
		// Returns the first unit anchor holding the stack, or null.
		List<RegionAnchorUnit> unitAnchors = unitsAnchors();
		if (ListUtil.isNullOrEmpty(unitAnchors)) { return null; }

		for (int i = 0, len = unitAnchors.Count; i < len; ++i)
		{
			if (unitAnchors[i].contains(stack)) { return unitAnchors[i]; }
		}

		return null;
	}
	
	public RegionAnchorStructure structuresAnchor
	{
		get
		{
			 // The controller's structure anchor; structure, hasStructure, port and airport all go
			 // through it.
			 return anchors.anchorStructure();
		}
	}

	public Structure structure
	{
		get 
		{
			RegionAnchorStructure r = structuresAnchor;
			if(r != null)
			{
				return r.structure;
			}
			return null;
		}
	}
	
	public bool hasStructure
	{
		get 
		{
			return structure != null;
		}
	}
	
	public UnitStack aircraftCarrier(NationSide side)
	{
		// Collects aircraft carrier units from every allied anchor; expects a non-null anchor list
		// from the controller.
		UnitStack tUnits = new UnitStack();
		List<RegionAnchorUnit> allianceAnchors = getAlliedUnitAnchors(side);
		for (int i = allianceAnchors.Count - 1; i >= 0; i--)
		{
			tUnits.AddStack(allianceAnchors[i].toStack.aircraftCarrierUnits());
		}
		return tUnits;
	}

	public bool hasHiddenEnemyUnit(NationSide side)
	{
		UnitStack tEnemyUnits = unitsEnemy(side);
		if(Util.isNullOrEmpty(tEnemyUnits)){ return false; }
		
		return tEnemyUnits.hasHiddenUnit();
	}
	
	public void setAuthorized(Nation nation, bool authorize)
	{
		// The list is created only when a nation is first denied; authorising a nation already
		// allowed changes nothing, and denying one twice keeps a single entry.
		if(pUnauthorizedNations == null && !authorize)
		{
			pUnauthorizedNations = new List<Nation>();
		}
		
		if (authorize && pUnauthorizedNations != null && pUnauthorizedNations.Contains(nation))
		{
			pUnauthorizedNations.Remove(nation);
		}
		else if (!authorize && !pUnauthorizedNations.Contains(nation))
		{
			pUnauthorizedNations.Add(nation);
		}
	}

	public bool authorized(Nation nation)
	{
		// Any nation not in the barred list, including every nation while the list is null, is
		// authorised.
		if(pUnauthorizedNations != null && pUnauthorizedNations.Contains(nation))
		{
			return false;
		}
		
		return true;
	}
	
	public int unauthorizedCount
	{
		get 
		{
			if(pUnauthorizedNations != null)
			{
				return pUnauthorizedNations.Count;
			}
			return 0;
		}
	}

	#endregion
	
	#region Units & Structures
	
	/// <summary>
	/// Does this region contains the specified unit
	/// </summary>
	public bool contains(Unit unit, bool inStructure = false, bool includeTransported = false)
	{
		// Returns true on the first anchor holding the unit; structure stacks are searched only
		// when inStructure is set.
		int aCount = anchorCount();
		
		for(int i = 0 ; i < aCount ; i++)
		{
			if(anchors[i] is RegionAnchorUnit && ((RegionAnchorUnit)anchors[i]).contains(unit, includeTransported))
			{
				return true;
			}
			else if(inStructure && anchors[i] is RegionAnchorStructure && ((RegionAnchorStructure)anchors[i]).structure != null)
			{
				UnitStackList uSL = ((RegionAnchorStructure)anchors[i]).structure.Stacks;
				if(uSL != null && uSL.contains(unit, includeTransported))
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool containsHost(CoreModel host, bool inStructure = false, bool includeTransported = false)
	{
		if(host == null) { return false; }
		
		// Dispatches on the host type; hosts that are neither a Unit nor a Structure are never
		// contained.
		if (host is Unit) { return contains(host as Unit, inStructure, includeTransported); }
		
		else if (host is Structure) { return contains(host as Structure); }

		return false;
	}
	
	/// <summary>
	/// Same search as the Unit overload but for a whole stack; includeTransported is passed through
	/// to the anchors and the structure's stacks.
	/// </summary>
	public bool contains(UnitStack unitStack, bool inStructure = false, bool includeTransported = false)
	{
		int aCount = anchorCount();
		
		for(int i = 0 ; i < aCount ; i++)
		{
			if(anchors[i] is RegionAnchorUnit && ((RegionAnchorUnit)anchors[i]).contains(unitStack, includeTransported))
			{
				return true;
			}
			if(inStructure && anchors[i] is RegionAnchorStructure && ((RegionAnchorStructure)anchors[i]).structure != null)
			{
				UnitStackList uSL = ((RegionAnchorStructure)anchors[i]).structure.Stacks;
				if(uSL != null && uSL.contains(unitStack, includeTransported))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public UnitStack getContainedUnits(UnitStack unitStack, bool inStructure = false, bool includeTransported = false)
	{
		// Gathers from every anchor and the structure the units that are also in unitStack; the
		// result is empty when none match.
		UnitStack retVal = new UnitStack();
		int aCount = anchorCount();
		for (int i = 0 ; i < aCount ; i++)
		{
			if (anchors[i] is RegionAnchorUnit)
			{
				RegionAnchorUnit tAAU = (RegionAnchorUnit)anchors[i];
				retVal.AddStack(tAAU.getContainedUnits(unitStack, includeTransported));
			}
			if (inStructure && anchors[i] is RegionAnchorStructure && ((RegionAnchorStructure)anchors[i]).structure != null)
			{
				UnitStackList uSL = ((RegionAnchorStructure)anchors[i]).structure.Stacks;
				if (uSL != null)
				{
					retVal.AddStack(uSL.ToUnitStack().commonUnits(unitStack, includeTransported));
				}
			}
		}
		return retVal;
	}
	
	public void setResources(int income, int victoryPoints)
	{
		// Creates the resources on first use, otherwise overwrites gold and victory points in
		// place.
		if(resources == null)
		{
			resources = new BasicResources(income, victoryPoints);
			return;
		}
		resources.gold = income;
		resources.victoryPoints = victoryPoints;
	}
	
	/// <summary>
	/// Does this region contains the specified structure
	/// </summary>
	public bool contains(Structure structure)
	{
		// Structures are matched by id across every structure anchor.
		if (structure == null) { return false; }
		
		int aCount2 = anchorCount();
		Structure anchorStructure = null;
		for(int i = 0 ; i < aCount2 ; i++)
		{
			anchorStructure = anchors[i] is RegionAnchorStructure ? ((RegionAnchorStructure)anchors[i]).structure : null;
			if(anchorStructure != null && anchorStructure.id == structure.id)
			{
				return true;
			}
		}
		return false;
	}
	
	#endregion
	#region modifiers

	public void AddModifier (Modificator modificator)
	{
		// The list is recreated if it was cleared to null, so adding never fails on a missing
		// list.
		if (modificators == null)
		{
			modificators = new ModificatorList();
		}
		modificators.Add(modificator);
	}
	
	public void AddModifiers (ModificatorList modList)
	{
		// A null list is ignored.
		if (modList == null) { return; }
		if (modificators == null)
		{
			modificators = new ModificatorList();
		}
		modificators.add(modList);
	}

	public void RemoveModifier (Modificator modificator, bool force = false)
	{
		if (modificators != null)
		{
			modificators.remove(modificator, force);
		}
	}
	
	public void RemoveModifiers (CoreModel origin, bool force = false)
	{
		if (modificators != null && origin != null)
		{
			modificators.remove(origin, force);
		}
	}

	/// <summary>
	/// Removes the modifiers of idiven effect type
	/// </summary>
	/// <param name="modType">Modifier effect type.</param>
	public void RemoveModifiers (ModificatorEffectType modType, bool force = false)
	{
		if (modificators != null)
		{
			modificators.remove(modType, force);
		}
	}

	public void removeModificators (ModificatorList modList, bool force = false)
	{
		// Unlike the other removal helpers this one does not check modificators for null.
		modificators.remove(modList, force);
	}

	public void clearModificators ()
	{
		if (modificators != null)
		{
			modificators.clear();
		}
	}

	public bool hasModificator (ModificatorEffectType type)
	{
		// True when at least one modifier has the effect.
		if (modificators == null) { return false; }

		return !Util.isNullOrEmpty(modificators.withEffect(type));
	}

	public ModificatorList modificatorWith (ModificatorEffectType type)
	{
		if (modificators == null) { return new ModificatorList(); }
		return modificators.withEffect(type);
	}

	
	public ModificatorList GetModifiers()
	{
		// Returns an empty list when nothing is stored; callers filter the returned list with
		// withEffect.
		if(modificators == null)
		{
			return new ModificatorList();
		}
		return new ModificatorList(modificators);
	}

	protected void decreaseMultiStackAttack()
    {
		// Merges both multi-stack attack effects and walks them from the newest; only the first
		// entry with a value is consumed, while entries already at 0 found on the way are removed.
		ModificatorList mList = new ModificatorList();
		mList.add(GetModifiers().withEffect(ModificatorEffectType.RegionMultiStackAttack));
		mList.add(GetModifiers().withEffect(ModificatorEffectType.RegionMultiStackAttackLateSkip));

		if (Util.isNullOrEmpty(mList)) { return; }
		
		ModificatorList listToRemove = new ModificatorList();
		for (int i = mList.count - 1; i >= 0; --i)
        {
			Modificator mod = mList[i];
			listToRemove.Add(mod);

			int modVal = mod.valueAsInt();

			// Value 0: drop and look at the next entry. Value 1: drop and stop. Value 3: drop, add
			// a copy with value 2, and stop.
			switch (modVal)
            {
				case 0: { continue; }
				case 1: { break; }
				default:
                {
					Modificator _mod = new Modificator(mod, modVal - 1);
					AddModifier(_mod);
					break;
				}
            }
			break;
        }

		// Removal is forced so these entries go even if they are marked non-removable; the
		// replacement copies were already added.
		removeModificators(listToRemove, true);		
    }

	#endregion
	
	#region Connections
	
	public int connectionsCount
	{
		get 
		{
			// 0 when connections are null, which also makes the region unplayable.
			if(connections != null)
			{
				return connections.Length;
			}
			return 0;
		}
	}
	
	public Region[] connectedRegions
	{
		get 
		{
			// Returns a copy of the neighbour array so callers cannot reorder or overwrite it.
			return (Region[])pConnectedRegions.Clone();
		}
	}
	
	public void setConnectedRegions()
	{
		int c = connectionsCount;
		// Must run after connections are set; a null connection leaves a null neighbour at that
		// index.
		pConnectedRegions = new Region[c];

		for(int i = 0 ; i < c ; i++)
		{
			RegionConnection rC = connections[i];
			if (rC != null)
			{
				pConnectedRegions[i] = rC.connectedRegion(this);
			}
		}
	}
	
	public void setConnections(List<RegionConnection> cList)
	{
		if (cList == null) { return; }
		// A null list leaves the current connections untouched; use clearConnections to drop them.
		connections = cList.ToArray();
	}
	
	public List<RegionConnection> connectionsWith(LocomotionType type, NationSide movingSide = null)
	{
		// Locomotion is evaluated for the moving side, so the same link can give different types
		// for different sides; null links are skipped.
		List<RegionConnection> retVal = new List<RegionConnection>();
		int cCount = connectionsCount;
		for(int i = 0 ; i < cCount ; i++)
		{
			RegionConnection rC = connections[i];
			if (rC != null && rC.LocoType(movingSide) == type)
			{
				retVal.Add(rC);
			}
		}
		return retVal;
	}
	
	public List<RegionConnection> connectionsWith(NaturalType type)
	{
		List<RegionConnection> retVal = new List<RegionConnection>();
		int cCount = connectionsCount;
		for(int i = 0 ; i < cCount ; i++)
		{
			RegionConnection rC = connections[i];
			if (rC != null && rC.naturalType == type)
			{
				retVal.Add(rC);
			}
		}
		return retVal;
	}
	
	public RegionList disembarkRegions(NationSide movingSide)
	{
		// A neighbour is a landing target when the link is a beach or has a port usable by the
		// moving side; the result is never null.
		RegionList retVal = new RegionList();
		int cCount = connectionsCount;
		for(int i = 0 ; i < cCount ; ++i)
		{
			RegionConnection rC = connections[i];
			if (rC == null) { continue; }
			if(rC.naturalType == NaturalType.Beach || rC.hasPort(movingSide))
			{
				retVal += rC.connectedRegion(this);
			}
		}
		return retVal;
	}
	
	public RegionList connectedCommonRegions(Region region)
	{
		// Regions adjacent to both this region and the other; null when nothing is shared.
		Region[] regionConnections = region.connectedRegions;
		RegionList retVal = null;
		
		if(pConnectedRegions == null || regionConnections == null)
		{ return null; }
		
		int cCount = pConnectedRegions.Length;
		for(int i = 0; i < cCount; ++i)
		{
			if(regionConnections.Contains<Region>(pConnectedRegions[i]))
			{
				if(retVal == null) { retVal = new RegionList(); }
				retVal += pConnectedRegions[i];
			}
		}
		
		return retVal;
	}
	
	public RegionList connectedNotCommonRegions(Region region)
	{
		Region[] regionConnections = region.connectedRegions;
		RegionList retVal = null;
		
		if(pConnectedRegions == null || regionConnections == null)
		{ return null; }
		
		int cCount = pConnectedRegions.Length;
		for(int i = 0; i < cCount; ++i)
		{
			// Neighbours of this region that are not neighbours of the other, leaving out the
			// other region itself.
			if(!regionConnections.Contains<Region>(pConnectedRegions[i]) && pConnectedRegions[i] != region)
			{
				retVal += pConnectedRegions[i];
			}
		}
		return retVal;
	}
	
	public RegionConnection connectionWith(Region region)
	{
		// Returns the first connection touching the given region; asking for this region itself
		// gives null.
		if(connections == null || region == this) { return null; }
		
		int cCount = connectionsCount;
		RegionConnection rC = null;
		for(int i = 0 ; i < cCount ; i++)
		{
			rC = connections[i];
			
			if (rC != null && rC.contains(region))
			{
				return rC;
			}
		}
		return null;
	}

	public bool hasConnection (LocomotionType cType, NationSide movingSide)
	{
		// True as soon as one connection has the locomotion type for the moving side.
		if(connections == null) { return false; }
		
		int cCount = connectionsCount;
		RegionConnection rC = null;
		for(int i = 0 ; i < cCount ; i++)
		{
			rC = connections[i];
			if (rC != null && rC.LocoType(movingSide) == cType)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool hasConnection(NaturalType cType)
	{
		if(connections == null) { return false; }
		
		int cCount = connectionsCount;
		RegionConnection rC = null;
		for(int i = 0 ; i < cCount ; i++)
		{
			rC = connections[i];
			if (rC != null && rC.naturalType == cType)
			{
				return true;
			}
		}
		return false;
	}

	public bool containsConnection(Guid id)
	{
		// The empty Guid never counts as a connection id.
		if (id == Guid.Empty) { return false; }

		for (int i = 0, len = connectionsCount; i < len; ++i)
        {
			if (connections[i].id == id) { return true; }
        }

		return false;
	}
	
	public void clearConnections()
	{
		connections = null;
	}
	
	public bool isAdjacent(Region toRegion)
	{
		// Uses the neighbour array, so it only answers after setConnectedRegions has run.
		if(toRegion == null || pConnectedRegions == null) { return false; }		
		
		return pConnectedRegions.Contains<Region>(toRegion);
	}

	public bool isAdjacent(Nation nation)
	{
		if(connections == null) { return false; }
		
		int cCount = connectionsCount;
		Region r = null;
		RegionConnection rC = null;
		for(int i = 0 ; i < cCount ; i++)
		{
			rC = connections[i];
			if (rC != null)
			{
				r = rC.connectedRegion(this);
				// True when any neighbour's effective nation, explicit or side main nation, has
				// the nation's id.
				if (r != null && !(r == null) && r.nation != null && r.nation.id == nation.id)
				{
					return true;
				}
			}
		}
        return false;
	}

	public bool isAdjacentToEnemy()
	{
		// With no owner side every region counts as next to an enemy; otherwise any neighbour
		// outside the side is enough.
		if(nationSide == null) { return true; }

		int count = connectionsCount;
		for(int i = 0 ; i < count ; ++i)
		{
			if (!nationSide.contains(connections[i].connectedRegion(this))) { return true;}
		}
		return false;
	}
	
	public bool isAdjacentToAllied()
	{
		// With no owner side this also returns true.
		if (nationSide == null) { return true; }
		
		int count = connectionsCount;
		for(int i = 0 ; i < count ; ++i)
		{
			if (nationSide.contains(connections[i].connectedRegion(this))) { return true;}
		}
		
		return false;
	}

	public bool hasVisibleInsideUnits()
	{
		// True when any unit anchor's stack is inside a transport or a structure.
		int aCount = anchorCount();
		UnitStack uS = null;
		for(int i = 0 ; i < aCount; i++)
		{
			if(anchors[i] is RegionAnchorUnit)
			{
				uS = ((RegionAnchorUnit)anchors[i]).toStack;
				if(uS.insideTransport || uS.insideStructure)
				{
					return true;
				}
			}
		}
		return false;
	}
	#endregion
	
	#region Anchors
	
	public RegionAnchor addAnchor(RegionAnchorType type)
	{
		// The controller is recreated if missing before adding.
		if (anchors == null)
		{
			anchors = new RegionAnchorController(this);				
		}
		return anchors.addAnchor(type);
	}
	
	public bool removeAnchor(RegionAnchorType type)
	{
		return anchors != null && anchors.removeAnchor(type);
	}

	public bool removeAnchor(RegionAnchor anchor)
	{
		return anchors != null && anchors.removeAnchor(anchor);
	}
	
	public void clearAnchors()
	{
		anchors.reset();
	}
	
	public RegionAnchor addAnchor(RegionAnchor anchor)
	{
		if (anchor == null) { return null; }
		if (anchors == null)
		{
			anchors = new RegionAnchorController(this);
		}
		return anchors.addAnchor(anchor);
	}
	
	public List<RegionAnchor> anchorType (RegionAnchorType type)
	{
		if (anchors == null) { return null; }
		return anchors[type];
	}
	
	public bool hasAnchorType (RegionAnchorType type)
	{
		// Only enabled anchors of the type count.
		if (anchors == null) { return false; }
		List<RegionAnchor> tRAList = anchorType(type);
		if (ListUtil.isNullOrEmpty(tRAList))
		{
			return false;
		}
		for (int i = tRAList.Count - 1; i >= 0; i--)
		{
			if (tRAList[i].enabled)
			{
				return true;
			}
		}
		return false;
	}
	
	public RegionAnchor anchorTypeFirstOccurence (RegionAnchorType type)
	{
		// Returns the first anchor of the type whether or not it is enabled; callers such as
		// bombedCount check enabled themselves.
		List<RegionAnchor> tA = anchors[type];
		if (ListUtil.isNullOrEmpty(tA))
		{
			return null;
		}

		return tA[0];
	}
	
	public int anchorCount ()
	{
		// 0 when the controller is missing, which makes every anchor loop skip.
		if (anchors == null) { return 0; }
		return anchors.count;
	}
	
	#endregion
	#region Side related

	public bool hasSameSide (Nation nation)
	{
		// With an owner side, membership decides; without one, the region's nation must equal the
		// given nation.
		return nationSide != null ? nationSide.contains(nation) : this.nation != null && this.nation == nation;
	}	
	
	public bool hasSameSide(NationSide side)
	{
		if(side == null) { return false; }
		// With an owner side the sides must be equal; otherwise the side must contain the region's
		// nation.
		return nationSide != null ? nationSide == side :
			nation != null && side.contains(nation);
	}
	
	public bool hasSameSide(Region region)
	{
		if(region == null) { return false; }
		// Compares by the other region's nation, or by its side when it has no nation.
		if(region.nation == null) { return hasSameSide(region.nationSide); }
		return hasSameSide(region.nation);
	}
	
	public bool hasSameSide(UnitStack stack)
	{
		if(stack == null) { return false; }
		// Uses one nation taken from the stack.
		return hasSameSide(stack.getOneNation());
	}
	
	public List<SideResourcesTension> simulateChangeNationality(NationSideController sideController, NationSide newSide, bool includeStructure)
	{
		// Lists the tensions a change to newSide would trigger without changing anything or
		// marking entries applied; every matching entry is listed, while setSide takes only the
		// first per list.
		NationSide rSide = nationSide;
		List<SideResourcesTension> tRes = new List<SideResourcesTension>();
		
		if(includeStructure)
		{
			Structure s = structure;
			// Fortifications keep their owner and produce no structure tensions here.
			if(s != null && !s.IsFortification)
			{
				NationSide sN = sideController.sideFor(s.Nation);
				if(sN != newSide)
				{
					tRes.AddRange(StructureController.simulateChangeNationality(s, sN, newSide));
				}
			}
		}
		// Nothing is listed when the region has no side yet or the new side is the current one.
		if (rSide != null && newSide != rSide)
        {
			if (!ListUtil.isNullOrEmpty(lossResourcesTension))
			{
				foreach (SideResourcesTension item in lossResourcesTension)
				{
					if (item.side == rSide)
					{
						if (!item.applyOnce || !item.applied) { tRes.Add(item); }
					}
				}
			}

			if (!ListUtil.isNullOrEmpty(conquestResourcesTension))
			{
				foreach (SideResourcesTension item in conquestResourcesTension)
				{
					if (item.side == newSide)
					{
						if (!item.applyOnce || !item.applied) { tRes.Add(item); }
					}
				}
			}
		}
		return tRes;
	}

	public void setSide (NationSide side)
	{	
		nationSide = side;
		if(nationSide == null || !nationSide.contains(nation))
		{
			nation = null;
		}
	}
	
	public List<SideResourcesTension> setSide(ScenarioController sc, NationSide newSide, int year, bool skipStructure, bool forceStructureSide, Nation structureNation = null)
	{
		NationSide rSide = nationSide;
		List<SideResourcesTension> tRes = new List<SideResourcesTension>();
		// A null new side or the current side returns an empty list and changes nothing.
		if (newSide == null || newSide == rSide) { return tRes; }

		nationSide = newSide;
		
		//See if one of the owners match a new side.
		//If none, default to origin nation.
		bool foundNation = false;
		// The new nation is the first default owner inside the new side, else the origin nation if
		// it belongs to the side, else none, so nation falls back to the side's main nation.
		if(!ListUtil.isNullOrEmpty(defaultOwners))
		{
			Nation newNation = defaultOwners.FirstOrDefault(n => nationSide.contains(n));
			if(newNation != null)
			{
				nation = newNation;
				foundNation = true;
			}
		}
		if(!foundNation)
		{
			if(nationSide.contains(originNation))
			{
				nation = originNation;
			}
			else
			{
				nation = null;
			}
		}


		if (!skipStructure)
		{
			// The structure goes to structureNation if given, else the region's nation, else the
			// new side's main nation.
			Nation sNat = structureNation == null ? nation == null ? nationSide.mainNation : nation : structureNation;
			Structure s = structure;
			// Fortifications change hands only when forceStructureSide is set; structures already
			// on the new side are left alone.
			if(s != null && (!s.IsFortification || forceStructureSide))
			{
				NationSide sN = sc.NationSides.sideFor(s.Nation);
				if(sN != newSide)
				{
                    tRes.AddRange(sc.Structures.changeNationality(s, false, sc, sNat, sN, newSide));
				}
			}
		}

		// At most one loss entry for the old side and one conquest entry for the new side are
		// taken per change; each is marked applied and written back into its list so applyOnce
		// entries fire only once.
		if (rSide != null && nationSide != rSide)
        {
			if (!ListUtil.isNullOrEmpty(lossResourcesTension))
			{
				for (int i = 0; i < lossResourcesTension.Count; ++i)
				{
					SideResourcesTension item = lossResourcesTension[i];
					if (item.side == rSide)
					{
						if (!item.applyOnce || !item.applied)
						{
							item.applied = true;
							lossResourcesTension[i] = item;
							tRes.Add(item);
							break;
						}
					}
				}
			}

			if (!ListUtil.isNullOrEmpty(conquestResourcesTension))
			{
				for (int i = 0; i < conquestResourcesTension.Count; ++i)
				{
					SideResourcesTension item = conquestResourcesTension[i];
					if (item.side == newSide)
					{
						if (!item.applyOnce || !item.applied)
						{
							item.applied = true;
							conquestResourcesTension[i] = item;
							tRes.Add(item);
							break;
						}
					}
				}
			}
        }
		yearConquest = year;
		// Flags are refreshed after the nation may have changed.
		updateNationFlag();
		return tRes;
	}
	/// <summary>
	/// Returns the units found in any of the regions, each taken by the first region holding it;
	/// null input gives null, and units in no region are left out.
	/// </summary>
	public static List<Unit> filterUnits(RegionList regions, List<Unit> units, bool inclStructure = false)
	{
		if(regions == null || units == null)
		{
			return null;
		}
		
		List<Unit> rList = new List<Unit>();
		List<Unit> uList = new List<Unit>(units);
		// Null units are dropped up front so contains is never asked about null.
		uList.RemoveAll(u => u == null);
		
		for(int i = 0 ; i < regions ; i++)
		{
			Region r = regions[i];
			List<Unit> rL = new List<Unit>(uList);
			for(int j = 0 ; j < rL.Count ; j++)
			{
				Unit u = rL[j];
				if(r != null && r.contains(u, inclStructure))
				{
					uList.Remove(u);
					rList.Add(u);
				}
			}
			// Stops early once every unit has been placed.
			if(uList.Count == 0) { break; }
		}
		
		return rList;
	}
	
	
	/// <summary>
	/// Same scheme as filterUnits for stack lists, matched against each region's stacks by list
	/// equality.
	/// </summary>
	public static List<UnitStackList> filterStacks(RegionList regions, List<UnitStackList> stacks, bool inclStructure = false)
	{
		if(regions == null || stacks == null)
		{
			return null;
		}
		
		List<UnitStackList> rList = new List<UnitStackList>();
		List<UnitStackList> uList = new List<UnitStackList>(stacks);
		uList.RemoveAll(e => e == null);
		
		for(int i = 0 ; i < regions ; i++)
		{
			Region r = regions[i];
			List<UnitStackList> rL = new List<UnitStackList>(uList);
			for(int j = 0; j < rL.Count ; j++)
			{
				UnitStackList item = rL[j];
				// stacks is rebuilt for every candidate item of the same region.
				if(r != null && r.stacks(inclStructure).Contains(item))
				{
					uList.Remove(item);
					rList.Add(item);
				}
			}
			if(uList.Count == 0) { break; }
		}
		
		return rList;
	}
	
	public static RegionList filterRegions(RegionList regions, UnitStack units, bool inclStructure = false)
	{
		// With no units to filter by, the regions come back unchanged; otherwise only regions
		// holding at least one of the units are kept, and the result is null when none match.
		if(Util.isNullOrEmpty(units))
		{
			return regions;
		}
		if (!regions)
			return null;
		
		RegionList filteredRegions = null;
		
		for(int i = 0 ; i < regions ; i++)
		{
			Region r = regions[i];
			if (r == null) { continue; }
			UnitStack regionUnits = r.units(inclStructure);
			if(!Util.isNullOrEmpty(regionUnits) && 
				regionUnits.containsAtLeastOne(units))
			{
				filteredRegions += r;
			}
		}
		return filteredRegions;
	}
	
	/// <summary>
	/// Keeps regions having at least one non-empty stack list in the given stacks; an empty filter
	/// returns the input unchanged.
	/// </summary>
	public static RegionList filterRegions(RegionList regions, List<UnitStackList> stacks, bool inclStructure = false)
	{
		if (ListUtil.isNullOrEmpty(stacks))
		{ return regions; }
		
		if (regions == null)
		{ return null; }
		
		RegionList filteredRegions = null;
		for(int i = 0 ; i < regions ; i++)
		{
			Region region = regions[i];
			if (region == null) { continue; }
			List<UnitStackList> regionStacks = region.stacks(inclStructure);
			if(!ListUtil.isNullOrEmpty(regionStacks))
			{
				for (int j = 0; j < regionStacks.Count; j++)
				{
					UnitStackList regionStack = regionStacks[j];
					if (!Util.isNullOrEmpty(regionStack))
					{
						if (stacks.Contains(regionStack))
						{
							filteredRegions += region;
							break;
						}
					}
				}
			}
		}
		return filteredRegions;
	}

	/// <summary>
	/// Check if region has conquest resources that could be applied if not already done
	/// </summary>
	public bool hasConquestResources(bool toApply = true)
	{
		// With toApply true only entries still usable count: an applyOnce entry already applied is
		// ignored. With toApply false any entry with a side counts.
		if (ListUtil.isNullOrEmpty(conquestResourcesTension)) { return false; }
		for (int i = 0; i < conquestResourcesTension.Count; ++i)
        {
			SideResourcesTension resTension = conquestResourcesTension[i];
			if (resTension.side != null)
            {
				if (!toApply || !resTension.applied || !resTension.applyOnce) { return true; }
            }
        }
		return false;
	}

	/// <summary>
	/// Check if region has loss resources that could be applied if not already done
	/// </summary>
	public bool hasLossResources(bool toApply = true)
	{
		if (ListUtil.isNullOrEmpty(lossResourcesTension)) { return false; }
		for (int i = 0; i < lossResourcesTension.Count; ++i)
        {
			SideResourcesTension resTension = lossResourcesTension[i];
			if (resTension.side != null)
            {
				if (!toApply || !resTension.applied || !resTension.applyOnce) { return true; }
            }
        }
		return false;
	}
	
	/// <summary>
	/// Check if region has endGame resources that could be applied if not already done
	/// </summary>
	public bool hasEndGameResources(bool toApply = true)
	{
		if (ListUtil.isNullOrEmpty(endGameResourcesTension)) { return false; }
		for (int i = 0; i < endGameResourcesTension.Count; ++i)
		{
			SideResourcesTension resTension = endGameResourcesTension[i];
			if (resTension.side != null)
			{
				if (!toApply || !resTension.applied || !resTension.applyOnce) { return true; }
			}
		}
		return false;
	}
	
	public SideResourcesTension conquestResources(NationSide side, bool toApply = true)
	{
		// Returns the first usable entry for the side, else a new default SideResourcesTension, so
		// callers never get null.
		int count = conquestResourcesTension == null ? 0 : conquestResourcesTension.Count;
		for(int i = 0; i < count; ++i)
		{
            SideResourcesTension tmp = conquestResourcesTension[i];
            if (tmp.side == side)
            {
                if (!toApply || !tmp.applied || !tmp.applyOnce) { return conquestResourcesTension[i]; }
            }			
		}
		return new SideResourcesTension();
	}
	
	public SideResourcesTension lossResources(NationSide side, bool toApply = true)
	{
		int count = lossResourcesTension == null ? 0 : lossResourcesTension.Count;
		for(int i = 0; i < count; ++i)
		{
			SideResourcesTension tmp = lossResourcesTension[i];
			
			if (tmp.side == side)
            {
				if (!toApply || !tmp.applied || !tmp.applyOnce) { return lossResourcesTension[i]; }
			}
		}
		return new SideResourcesTension();
	}
	
	public SideResourcesTension endGameResources(NationSide side, bool toApply = true)
	{
		int count = endGameResourcesTension == null ? 0 : endGameResourcesTension.Count;
		for(int i = 0; i < count; ++i)
		{
			SideResourcesTension tmp = endGameResourcesTension[i];
			
			if (tmp.side == side)
			{
				if (!toApply || !tmp.applied || !tmp.applyOnce) { return endGameResourcesTension[i]; }
			}
		}
		return new SideResourcesTension();
	}
	
	#endregion

    #region Logging

    public string log()
	{
		// Builds a multi-line dump of the region's state; every terrain field shows a neutral
		// value when no terrain is set.
		System.Text.StringBuilder retVal = new System.Text.StringBuilder();
		
		retVal.AppendFormat("\nAllow Supply ...................... {0}", allowSupply);
		retVal.AppendFormat("\nAnchors Count ..................... {0}", anchors == null ? 0 : anchors.count);
		
		System.Text.StringBuilder tSB = new System.Text.StringBuilder();
		int count = areas == null ? 0 : areas.Count;
		for (int i = 0; i < count; ++i)
		{
			tSB.AppendFormat("\n\t\t{0}", areas[i]); 
		}
		if (count != 0) { retVal.AppendFormat("\nAreas ............................. {0}", tSB); }
		
		retVal.AppendFormat("\nBase income ....................... {0}", baseIncome);
		retVal.AppendFormat("\nIn Conflict ....................... {0}", battleSymbol);
		retVal.AppendFormat("\nBombed Count ...................... {0}", bombedCount);
		
		count = connectionsCount;
		// The builder is cleared and reused for the connection lines.
		if(count != 0) { tSB.Remove(0, tSB.Length); }
		for(int i=0; i<count; ++i)
		{
			tSB.AppendFormat("\n\t\t{0} - Natural {1} - Locomotion {2} - Region {3}", i, connections[i].naturalType, connections[i].BaseLocoType,		connections[i].connectedRegion(this).name);
		}
		
		retVal.AppendFormat("\nDangerous ......................... {0}", dangerous);
		retVal.AppendFormat("\nDescription ....................... {0}", description);
		retVal.AppendFormat("\nDomain ............................ {0}", domain);
		retVal.AppendFormat("\nEnabled ........................... {0}", enabled);
		retVal.AppendFormat("\nHas Airport ....................... {0}", hasAirport);
		retVal.AppendFormat("\nHas Port .......................... {0}", hasPort);
		retVal.AppendFormat("\nIncome ............................ {0}", income);
		retVal.AppendFormat("\nIs Bombed ......................... {0}", isBombed);
		retVal.AppendFormat("\nIs Supplied ....................... {0}", suppliesCurrentSide());
		retVal.AppendFormat("\nIs In Battle ...................... {0}", isInBattle);
		retVal.AppendFormat("\nIs Supply Source .................. {0}", isSupplySourceFor(null));
		retVal.AppendFormat("\nIs Trench ......................... {0}", isTrench);
		// Modifiers are printed only when a terrain is set; otherwise NONE is shown.
		retVal.AppendFormat("\nModificators ...................... {0}", currentTerrain == null ? "NONE" : modificators.toString());
		retVal.AppendFormat("\nMove Cost ......................... {0}", moveCost);
		retVal.AppendFormat("\nNation ............................ {0}", nation == null ? "NONE" : nation.name);
		retVal.AppendFormat("\nNation Side ....................... {0}", nationSide == null ? "NONE" : nationSide.DisplayName);
		retVal.AppendFormat("\nOrigin Nation ..................... {0}", originNation == null ? "NONE" : originNation.name);
		retVal.AppendFormat("\nPlayable .......................... {0}", playable);
		retVal.AppendFormat("\nPosition .......................... {0}", position);
		retVal.AppendFormat("\nSelection State ................... {0}", state);
		retVal.AppendFormat("\nStrategic Importance .............. {0}", strategicImportance);
		retVal.AppendFormat("\nTerrain Battle Background Image ... {0}", currentTerrain == null ? 
			"NONE" : currentTerrain.battleBackgroundImage);
		retVal.AppendFormat("\nTerrain Forbid Breakthrough ........ {0}", currentTerrain != null && currentTerrain.forbidBreakthrough);
		retVal.AppendFormat("\nTerrain Forbid Pursuit ............. {0}", currentTerrain != null && currentTerrain.forbidPursuit);
		retVal.AppendFormat("\nTerrain Attack Modifier ........... {0}", currentTerrain == null ? 0 : currentTerrain.attackModifier);
		retVal.AppendFormat("\nTerrain Defense Modifier .......... {0}", currentTerrain == null ? 0 : currentTerrain.defenseModifier);
		retVal.AppendFormat("\nTerrain Description ............... {0}", currentTerrain == null ? "NONE" : currentTerrain.description);
		retVal.AppendFormat("\nTerrain Discovery Modifier ........ {0}", currentTerrain == null ? 0 : currentTerrain.reconModifier);
        retVal.AppendFormat("\nTerrain Domain .................... {0}", currentTerrain == null ? "NONE" : currentTerrain.domain.ToString());
		retVal.AppendFormat("\nTerrain Exploration Modifier ...... {0}", currentTerrain == null ? 0 : currentTerrain.explorationModifier);
		retVal.AppendFormat("\nTerrain Moral Modifier ............ {0}", currentTerrain == null ? 0 : currentTerrain.moralModifier);
		retVal.AppendFormat("\nTerrain Move Cost ................. {0}", currentTerrain == null ? 0 : currentTerrain.moveCost);
		
		count = pUnauthorizedNations == null ? 0 : pUnauthorizedNations.Count;
		if(count != 0) { tSB.Remove(0, tSB.Length); }
		for(int i=0; i<count; ++i)
		{
			tSB.AppendFormat("\n\t\t{0} - {1}", i, pUnauthorizedNations[i].name); 
		}
		
		retVal.AppendFormat("\nUnauthorized Nations .............. {0}", tSB);
		retVal.AppendFormat("\nVictory Points .................... {0}", victoryPoints);
		retVal.AppendFormat("\nYear Conquest ..................... {0}", yearConquest);
		
		retVal.AppendFormat("\nID ................................ {0}", id);
		
		return retVal.ToString();
	}
	
	#endregion
	
	#region Parser
	
	public override Dictionary<string, System.Object> toDictionary()
	{
		// Only non-default values are written, so fromDictionary keeps its own defaults for absent
		// keys.
		Dictionary<string, System.Object> retVal = base.toDictionary();
		if (currentTerrain != null)
        {
			retVal["terrainId"] = currentTerrain.id;
		}
		if (modificators != null && modificators.count > 0)
		{
			retVal["bonus"] = modificators.toDictionary();
		}
		if (nationSide != null)
		{
			retVal["sideId"] = (nationSide.id).ToString();
		}
		if (nation != null)
		{
			retVal["nationId"] = nation.id.ToString();
		}
		if (yearConquest != 0)
		{
			retVal["yearConquest"] = yearConquest;
		}
		if (originNation != null)
        {
			// The origin nation is saved only when the region has a side and its nation differs
			// from the origin.
			if (nationSide != null && originNation != nation)
            {
				retVal["originNationId"] = originNation.id.ToString();
			}
		}

		if (conquestResourcesTension != null)
		{
			List<Dictionary<string, System.Object>> tList = new List<Dictionary<string, System.Object>>();
			for (int i=0; i<conquestResourcesTension.Count; i++)
			{			
				tList.Add(conquestResourcesTension[i].toDictionary());
			}
			retVal["sideGains"] = tList;
		}
		if (lossResourcesTension != null)
		{
			List<Dictionary<string, System.Object>> tList = new List<Dictionary<string, System.Object>>();
			for (int i=0; i<lossResourcesTension.Count; i++)
			{			
				tList.Add(lossResourcesTension[i].toDictionary());
			}
			retVal["sideLosses"] = tList;
		}

		if (anchorCount() != 0)
		{
			// Only the anchor list is copied from the controller's output.
			retVal["anchors"] = anchors.toDictionary()["anchors"];
		}		
		return retVal;
	}
	
	public override bool fromDictionary (Dictionary<string, object> parser, bool fromSave)
	{
		if(parser == null) { return false; }
		
		// Base fields are read first; later keys override only what they contain.
		base.fromDictionary(parser, fromSave);
		yearConquest = ParserUtil.GetInt32(parser, "yearConquest", yearConquest);
		strategicImportance = ParserUtil.GetInt32(parser, "strategicImportance", strategicImportance);
		if(parser.ContainsKey("sideId"))
		{
			// Sides, nations and terrains are created as id-only placeholders and resolved later
			// by updateIdModels.
			Guid sideID = ParserUtil.GetGuid(parser, "sideId", new Guid());
			nationSide = new NationSide(sideID);
		}
		
		if(parser.ContainsKey("originNationId"))
		{
			Guid nationID = ParserUtil.GetGuid(parser, "originNationId", new Guid());
			originNation = new Nation(nationID);
		}
		
		if(parser.ContainsKey("nationId"))
		{
			Guid nationID = ParserUtil.GetGuid(parser, "nationId", new Guid());
			nation = new Nation(nationID);
		}
		if(parser.ContainsKey("terrainId"))
		{
			Guid terrainID = ParserUtil.GetGuid(parser, "terrainId", new Guid());
			currentTerrain = new Terrain(terrainID);
			// A save keeps the scenario's base terrain, so variants can still fall back to it.
			if (!fromSave)
            {
				baseTerrain = currentTerrain;
            }
		}
		if(parser.ContainsKey("areas"))
		{
			areas = ParserUtil.GetStringList(parser, "areas", null);
		}

		if (originNation == null || !originNation.hasValidID())
		{
			//If no originNation was parsed, we set it by copy of the nation if available.
			//if no nation available, we set the originNation by copy of the side id if available.
			//If no side, originNation stays at null.
			if (nation != null)
				originNation = new Nation(nation.id);

			else if (nationSide != null)
				originNation = new Nation(nationSide.id);
		}

		//!\\ WARNING originNation has to be defined before setting the bonus.
		if(parser.ContainsKey("bonus"))
		{
			if (modificators == null)
			{
				modificators = new ModificatorList();
			}
			else
			{
				modificators.clear();
			}
			modificators.fromDictionary(parser["bonus"] as Dictionary<string, object>);
		}
		// Fields read with defaults keep their current values when the key is missing.
		state = EnumTypes.str2EnumType<RegionState>(ParserUtil.GetString(parser, "selection", state.ToString()), state);
		description = ParserUtil.GetString(parser, "description", description);
		
		if(parser.ContainsKey("position")){
			position = ParserUtil.GetVector3(parser, "position", new Vector3());
		}
		enabled = ParserUtil.GetBoolean(parser, "enabled", enabled);
		// notGreyedOut is read only for disabled regions, since it has no effect on enabled ones.
		if (!enabled)
        {
			notGreyedOut = ParserUtil.GetBoolean(parser, "notGreyedOut", notGreyedOut);
		}

		isTrench = ParserUtil.GetBoolean(parser, "isTrench", isTrench);
		dangerous = ParserUtil.GetBoolean(parser, "dangerous", dangerous);
		infiniteFOWDistance = ParserUtil.GetBoolean(parser, "infiniteFOWDistance", infiniteFOWDistance);
		
		// Ids already present in connections are skipped, and the array is replaced only when at
		// least one new id was read.
		if(parser.ContainsKey("connections")){

            List<object> unparsedConnections = parser["connections"] as List<object>;
			List<RegionConnection> cl = new List<RegionConnection>();
			
			if(unparsedConnections != null)
            {
				int lenght = unparsedConnections.Count;
				for(int i = 0 ; i < lenght ; ++i)
				{
					object a = unparsedConnections[i];
					Guid g = new Guid(a.ToString());
					if (!containsConnection(g))
					{
						cl.Add(new RegionConnection(g));
					}
				}
			}

			if(cl.Count > 0)
				connections = cl.ToArray();
		}
		
		// Default owners are kept as id-only placeholders until updateIdModels.
		List<Guid> defaultNationIds = ParserUtil.GetGuidList(parser,"defaultOwnerIds",null);
		if(!ListUtil.isNullOrEmpty(defaultNationIds))
		{
			defaultOwners = new List<Nation>();
			for(int i = 0 ; i < defaultNationIds.Count ; ++i)
			{
				defaultOwners.Add(new Nation(defaultNationIds[i]));
			}
		}
		
		// Missing income or victory point keys keep the previous values, or 0 on first load.
		int comRessIncome = ParserUtil.GetInt32(parser, "commonResourcesProductionIncome", resources != null ? resources.gold : 0);
		int comRessVP = ParserUtil.GetInt32(parser, "commonResourcesProductionVP", resources != null ? resources.victoryPoints : 0);
		resources = new BasicResources(comRessIncome, comRessVP);
	
		// Unit stacks are cleared before anchors are read, so a load does not keep units from
		// before.
		anchors.reset(RegionAnchorType.UnitsStack);
		anchors.fromDictionary(parser, fromSave);
		
		// Each zone entry becomes a Vector2 relative to position; entries that are not
		// dictionaries read as Vector2.zero.
		if(parser.ContainsKey("zone"))
		{
			List<object> unparsedZones = parser["zone"] as List<object>;

			if(unparsedZones != null)
			{
				List<Vector2> pointsList = new List<Vector2>();
				
				foreach (object unparsedPoint in unparsedZones)
				{
					Vector2 p = ParserUtil.GetVector2(unparsedPoint as Dictionary<string, object>, Vector2.zero);
					pointsList.Add(p);
				}
				
				points = pointsList.ToArray();
			}
			
		}			
		// The forbidden list is cleared and refilled from the ids under "forbiddenUnits".
		if(parser.ContainsKey("forbiddenUnits"))
		{
			if(pForbiddenUnits == null)
			{
				pForbiddenUnits = new UnitStack();
			}
			else
			{
				pForbiddenUnits.clear();
			}
			Dictionary<string, System.Object> fUPar = new Dictionary<string, object>();
			fUPar["unitsId"] = parser["forbiddenUnits"] as List<object>;
			pForbiddenUnits.fromDictionary(fUPar);
		}
		if(parser.ContainsKey("indigenousUnits"))
		{
			if(pIndigenousUnits == null)
			{
				pIndigenousUnits = new UnitStack();
			}
			else
			{
				pIndigenousUnits.clear();
			}
			Dictionary<string, System.Object> UIPar = new Dictionary<string, object>();
			UIPar["unitsId"] = parser["indigenousUnits"] as List<object>;
			pIndigenousUnits.fromDictionary(UIPar);
		}
		
		// On first load the entries are created and typed as Region tensions; when entries already
		// exist, only their applied flag is updated from entries with the same side id.
		if(parser.ContainsKey("sideGains"))
		{
			List<System.Object> listSG = parser["sideGains"] as List<System.Object>;
			if(listSG != null)
			{
				SideResourcesTension temp;
				if (conquestResourcesTension == null)
                {
					conquestResourcesTension = new List<SideResourcesTension>();
					for (int i = 0; i < listSG.Count; ++i)
					{
						temp = new SideResourcesTension();
						temp.fromDictionary(listSG[i] as Dictionary<string, object>);
						temp.type = SideResourcesTensionType.Region;
						conquestResourcesTension.Add(temp);
					}
				}
				else
                {
					// New entries whose side id matches no existing entry are ignored, so a save
					// cannot add tensions the scenario lacks.
					for (int i = 0; i < listSG.Count; ++i)
					{
						temp = new SideResourcesTension();
						temp.fromDictionary(listSG[i] as Dictionary<string, object>);
						for (int u = 0; u < conquestResourcesTension.Count; ++u)
                        {
							SideResourcesTension rst = conquestResourcesTension[u];
							if (rst.side.id == temp.side.id)
							{
								rst.applied = temp.applied;
								conquestResourcesTension[u] = rst;
								break;
							}
						}
					}
				}
			}
		}	

		if(parser.ContainsKey("sideLosses"))
		{
			List<System.Object> listSG = parser["sideLosses"] as List<object>;
			if(listSG != null)
			{
				SideResourcesTension temp;
				if (lossResourcesTension == null)
                {
					lossResourcesTension = new List<SideResourcesTension>();
					for (int i = 0; i < listSG.Count; ++i)
					{
						temp = new SideResourcesTension();
						temp.fromDictionary(listSG[i] as Dictionary<string, object>);
						temp.type = SideResourcesTensionType.Region;
						lossResourcesTension.Add(temp);
					}
				}
				else
                {
					for (int i = 0; i < listSG.Count; ++i)
					{
						temp = new SideResourcesTension();
						temp.fromDictionary(listSG[i] as Dictionary<string, object>);

						for (int u = 0; u < lossResourcesTension.Count; ++u)
						{
							SideResourcesTension rst = lossResourcesTension[u];
							if (rst.side.id == temp.side.id)
							{
								rst.applied = temp.applied;
								lossResourcesTension[u] = rst;
								break;
							}
						}
					}
				}
			}
		}	
		
		// End-game tensions are loaded only once and always forced to applyOnce.
		if(parser.ContainsKey("sideGainsEndGame"))
		{
			List<System.Object> listSG = parser["sideGainsEndGame"] as List<object>;
			if(listSG != null && endGameResourcesTension == null)
			{
				endGameResourcesTension = new List<SideResourcesTension>();				
				for(int i = 0 ; i < listSG.Count ; ++i)
				{
					SideResourcesTension temp = new SideResourcesTension();
					temp.fromDictionary(listSG[i] as Dictionary<string, object>);
					temp.type = SideResourcesTensionType.Region;
					temp.applyOnce = true;
					endGameResourcesTension.Add(temp);
				}
			}
		}

		// Each load replaces the variant list; entries whose fromDictionary returns false are
		// dropped.
		if(parser.ContainsKey("variants"))
        {
			variants = new List<RegionVariant>();
            List<object> variantsListUnparsed = parser["variants"] as List<object>;
            if (ListUtil.isNotEmpty(variantsListUnparsed))
            {
                foreach (object vUnparsed in variantsListUnparsed)
                {
                    RegionVariant rv = new RegionVariant();

                    if (rv.fromDictionary(vUnparsed as Dictionary<string, object>)) { variants.Add (rv); }
                }
            } 
        }

		return true;
	}

	public void updateIdModels(ScenarioController sc, bool fromSave)
	{
		// Replaces the placeholders with the scenario's instances; ids the scenario does not know
		// leave those fields null.
		if(nationSide != null){ nationSide = sc.NationSides[nationSide.id]; }
		if(nation != null) { nation = sc.NationSides.nationFor(nation.id); }
		if(originNation != null) { originNation = sc.NationSides.nationFor(originNation.id); }
        if (currentTerrain != null) { currentTerrain = sc.Terrains.terrainFor(currentTerrain.id); }
        if (baseTerrain != null) { baseTerrain = sc.Terrains.terrainFor(baseTerrain.id); }
		// Connections are reset here, so setConnectedRegions must run afterwards for neighbour
		// lookups to match.
		setConnections(sc.RegionsConnections.connectionsFor(this));
		if(anchors != null) { anchors.updateIdModels(sc, fromSave); }
		updateNationFlag();
		if(defaultOwners != null)
		{
            for (int i = 0; i < defaultOwners.Count; ++i)
            {
                defaultOwners[i] = sc.NationSides.nationFor(defaultOwners[i].id);
            }
			// Default owners that could not be resolved are dropped.
			defaultOwners.RemoveAll(e => e == null);
		}
		if(conquestResourcesTension != null){ 
			for (int i = 0; i < conquestResourcesTension.Count; ++i)
            {
				SideResourcesTension st = conquestResourcesTension[i];
				st.updateIdModels(sc);
				conquestResourcesTension[i] = st;
            }
            // Tensions whose side could not be resolved are dropped, here and in the two lists
            // below.
            conquestResourcesTension.RemoveAll(e => e.side == null);
		}
		if(lossResourcesTension != null){ 
			for (int i = 0; i < lossResourcesTension.Count; ++i)
            {
				SideResourcesTension st = lossResourcesTension[i];
				st.updateIdModels(sc);
				lossResourcesTension[i] = st;
            }
            lossResourcesTension.RemoveAll(e => e.side == null);
		}
		if(endGameResourcesTension != null){ 
			for (int i = 0; i < endGameResourcesTension.Count; ++i)
            {
				SideResourcesTension st = endGameResourcesTension[i];
				st.updateIdModels(sc);
				endGameResourcesTension[i] = st;
            }
            endGameResourcesTension.RemoveAll(e => e.side == null);
		}
		modificators?.updateIdModels(sc);
		if(pForbiddenUnits != null){ pForbiddenUnits.updateIdModels(sc);}
		if (pIndigenousUnits != null){ pIndigenousUnits.updateIdModels(sc);}
	}

	#endregion
	
	/// <summary>
	/// Computes the bounding box of the zone points shifted by position; with no points the corners
	/// stay at positive and negative infinity plus position.
	/// </summary>
	public void ComputeRegionBox()
	{
		int len = points?.Length ?? 0;
		float minx = Mathf.Infinity, miny = Mathf.Infinity;
		float maxx = Mathf.NegativeInfinity, maxy = Mathf.NegativeInfinity;

		for (int i = 0; i < len; i++)
		{
			Vector2 lVector = points[i];
			if (lVector.x > maxx) maxx = lVector.x;
			if (lVector.y > maxy) maxy = lVector.y;
			if (lVector.x < minx) minx = lVector.x;
			if (lVector.y < miny) miny = lVector.y;
		}

		// Points (0,0) and (4,2) with position (10,5) give MinPoint (10,5) and MaxPoint (14,7).
		minPoint = new Vector2(minx, miny) + position;
		maxPoint = new Vector2(maxx, maxy) + position;
	}
}
