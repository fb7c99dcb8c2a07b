using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Controller of <see cref="Region"/> elements
/// </summary>
public class RegionController : CoreController
{
    /// <summary>
    /// Regions contained by this controller
    /// </summary>
    protected Region[] pRegions;

    /// <summary>
    /// Used for fast id search
    /// </summary>
    protected Dictionary<System.Guid, Region> idToRegionDict;

    /// <summary>
    /// Region views that are registered to this controller
    /// </summary>
    private Dictionary<Guid, RegionView> pRegionViews;

    /// <summary>
    /// Delegate invoked when a regions side is changed
    /// </summary>
    public event CommonDelegates.RegionDelegate OnRegionSideChangedEvent;

    /// <summary>
    /// Currently selected region
    /// </summary>
    public Region currentSelected { get; set; }

    /// <summary>
    /// The last batle region where battle was resolved
    /// </summary>
    public Region lastBattleRegion { get; set; }

    /// <summary>
    /// The last structure that was assaulted
    /// </summary>
    public Region lastSiegeRegion { get; set; }

    /// <summary>
    /// Last structure that player assulted
    /// </summary>
    public Structure lastAssaultedFortress { get; set; }

    #region " Constructor "
    /// <summary>
    /// Basic constructor
    /// </summary>
    public RegionController() : base() {}

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="regions"></param>
    public RegionController(RegionController regions) : base()
    {
        // Array.Clone gives a shallow copy, so both controllers share the same Region objects and
        // changes to a region show in both. The id dictionary and the views are not copied, so id
        // lookups on the copy scan linearly.
        pRegions = (regions == null ? null : (Region[]) regions.pRegions.Clone());
    }
    #endregion

    #region " Properties "

    /// <summary>
    /// Get the contained <see cref="Region"/> elements as a RegionList
    /// </summary>
    public RegionList toRegionList { get { return new RegionList(pRegions); } }

    /// <summary>
    /// Get the contained <see cref="Region"/> elements as an array.
    /// </summary>
    public Region[] toArray { get { return pRegions.ToArray(); } }

    /// <summary>
    /// Get the contained <see cref="Region"/> elements as a <code>System.Collections.Generic.List</code>
    /// </summary>
    public List<Region> toList { get { return pRegions?.ToList() ?? new List<Region>(); } }

    /// <summary>
    /// Get the contained <see cref="Region"/> elements as a <code>System.Collections.Generic.HashSet</code>
    /// </summary>
    public HashSet<Region> toHashSet { get { return new HashSet<Region>(pRegions); } }

    /// <summary>
    /// Get the number of <see cref="Region"/> elements that this instance contains
    /// </summary>
    public int count { get { return (pRegions != null ? pRegions.Length : 0); } }

    /// <summary>
    /// Get the number of <see cref="Region"/> elements for the player
    /// </summary>
    /// <param name="player">Player for which we try to find the regions</param>
    public int countFor(Player player)
    {
        RegionList regions = regionsFor(player);
        // Returns 0 when the player or its side is null.
        return (Util.isNullOrEmpty(regions) ? 0 : regions.Count);
    }
    #endregion

    #region " Pubic methods "
    /// <summary>
    /// Check if the given region is in this instance
    /// </summary>
    public bool contains(Region region)
    {
        // Regions are compared with ==, not by id.
        if (this.count > 0)
        {
            for (int t = 0; t < this.count; ++t)
            {
                if (pRegions[t] == region)
                {
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Get a <see cref="Region"/> with the given id
    /// </summary>
    /// <param name="id">Id of the <see cref="Region"/> to search for</param>
    public Region this[Guid id]
    {
        get
        {

            // Falls back to a linear scan when the id dictionary is not built yet or lacks the id.
            // This covers lookups made from fromDictionary before finalizeLoading, and regions
            // added after the dictionary was built.
            if (idToRegionDict == null || !idToRegionDict.ContainsKey(id))
            {
                int numRegions = this.count;

                for (int t = 0; t < numRegions; ++t)
                {
                    if (pRegions[t].id == id)
                    {
                        return pRegions[t];
                    }
                }

                return null;
            }

            return idToRegionDict[id];
        }
    }

    /// <summary>
    /// Get a <see cref="Region"/> with the given index
    /// </summary>
    /// <param name="index">Index of the <see cref="Region"/> to search for</param>
    public Region this[int index] { get { return (index < 0 || index >= this) ? null : pRegions[index]; } }

    /// <summary>
    /// Get a <see cref="Region"/> with the given name
    /// </summary>
    /// <param name="name">Name of the <see cref="Region"/> to search for</param>
    public Region this[string name]
    {
        get
        {
            if (pRegions == null) return null;

            // The implicit int conversion yields count, which is 0 when pRegions is null.
            int numReg = this;
            Region reg = null;
            // Names match after trimming on both sides, but case-sensitively. regionWithName
            // compares without trimming.
            for (int i = 0; i < numReg; ++i)
            {
                // get current region from array
                reg = pRegions[i];

                // if is null or different then continue
                if (reg == null || reg.name.Trim() != name.Trim()) continue;

                return pRegions[i];
            }

            return null;
        }
    }

    public void initMapVariant(int variantNumber)
    {
        // Variant 0 leaves all regions untouched.
        if (variantNumber == 0)
            return;

        for (int c = this.count, t = 0; t < c; ++t)
        {
            this[t].setVariantNumber(variantNumber, this[t]);
        }
    }

    public void TranslateRegions(Vector2 vector)
    {
        for (int c = this.count, t = 0; t < c; ++t)
        {
            this[t].position += vector;
        }
    }

    public void FindOffBoardRegions(string boardArea)
    {
        if (TextUtil.isNullOrEmpty(boardArea))
            return;

        for (int c = this.count, t = 0; t < c; ++t)
        {
            Region r = this[t];
            // A region with no areas is also treated as off the board.
            if (ListUtil.isNullOrEmpty(r.areas) || !r.areas.Contains(boardArea))
            {
                // The region is disabled and flagged offBoard. Nothing here ever sets these back.
                r.enabled = false;
                r.offBoard = true;
            }
        }
    }

    /// <summary>
    /// Find all <see cref="Region"/> that belongs to the given <see cref="Area"/>
    /// </summary>
    /// <param name="areaName"></param>
    /// <returns></returns>
    public RegionList regionsForArea(string areaName)
    {
        // Returns null for an empty name but an empty list when no region matches, so callers must
        // handle both.
        if (string.IsNullOrEmpty(areaName))
            return null;

        RegionList regions = new RegionList();
        for (int i = 0, last = this; i < last; ++i)
            if (pRegions[i].areas != null && pRegions[i].areas.Contains(areaName))
                regions += pRegions[i];

        return regions;
    }


    /// <summary>
    /// Get names of all areas that have regions
    /// </summary>
    /// <returns>A list of tags names</returns>
    public List<string> areas()
    {
        List<string> tags = new List<string>();

        int numRegions = this;
        int numTags = 0;
        for (int i = 0; i < numRegions; ++i)
        {
            numTags = (pRegions[i].areas == null ? 0 : pRegions[i].areas.Count);
            for (int k = 0; k < numTags; ++k)
            {
                // Each area name is kept once, in order of first appearance.
                if (!tags.Contains(pRegions[i].areas[k]))
                {
                    tags.Add(pRegions[i].areas[k]);
                }
            }
        }

        return tags;
    }

    /// <summary>
    /// Cast RegionController to an int
    /// </summary>
    /// <param name="x"></param>
    /// <returns>The result of (int) x RegionController expression</returns>
    public static implicit operator int(RegionController x) { return (x == null ? 0 : x.count); }

    /// <summary>
    /// Get a RegionView for the given region if it exist
    /// </summary>
    /// <param name="region">Region for which we search for RegionView</param>
    public RegionView viewForRegion(Region region)
    {
        if (region == null)
            return null;

        // get view for region
        RegionView regionView;
        if (pRegionViews != null && pRegionViews.TryGetValue(region.id, out regionView))
            return regionView;

        return null;
    }

    /// <summary>
    /// Get RegionViews for the given list of regions
    /// </summary>
    /// <param name="regions">Regions for which we serch for RegionViews</param>
    public List<RegionView> viewsForRegions(RegionList regions)
    {
        if (!regions)
            return null;

        // Regions without a registered view are skipped, so the result can be shorter than the
        // input and its indexes need not match it.
        List<RegionView> rViews = new List<RegionView>(regions.Count);

        for (int let = regions, i = 0; i < let; ++i)
        {
            RegionView rV = viewForRegion(regions[i]);
            if (rV != null)
                rViews.Add(rV);
        }

        return rViews;
    }

    /// <summary>
    /// Register the given <see cref="RegionView"/>
    /// </summary>
    /// <param name="viewToAdd">RegionView to register</param>
    /// <param name="region">Region model</param>
    public void registerView(RegionView viewToAdd, Region region)
    {
        if (viewToAdd == null || region == null)
            return;

        // Views are created lazily, with one per region id. Registering again for the same region
        // replaces the earlier view.
        if (pRegionViews == null)
            pRegionViews = new Dictionary<Guid, RegionView>();

        // update dictionary
        pRegionViews[region.id] = viewToAdd;
    }

    /// <summary>
    /// Unregister a <see cref="RegionView"/>
    /// </summary>
    /// <param name="viewToRemove">RegionView to unregister</param>
    public void unregisterView(RegionView viewToRemove)
    {
        if (viewToRemove == null || viewToRemove.region == null || pRegionViews == null)
            return;

        // This removes by region id, so whatever view is registered for that region goes, even if
        // it is not viewToRemove.
        pRegionViews.Remove(viewToRemove.region.id);
    }


    /// <summary>
    /// Changes the state of the given region
    /// </summary>
    public void setRegionState(Region region, RegionState state, bool updateRegionView = true, bool blinking = false)
    {
        if (region == null)
            return;

        region.state = state;
        if (updateRegionView)
            GM.regions.viewForRegion(region)?.updateForCurrentState(blinking);
    }

    /// <summary>
    /// Updates the view for the given region
    /// </summary>
    /// <param name="region"></param>
    public void updateViewForRegion(Region region, bool anchorView = false, bool connectionView = false)
    {
        if (pRegionViews == null || !pRegionViews.ContainsKey(region.id))
            return;

        RegionView view = pRegionViews[region.id];
        if (view != null)
        {
            view.update();
            if (anchorView)
                view.updateAnchorsView(false);
        }
    }

    /// <summary>
    /// Get all regions owned by currentPlayer with units in battle state
    /// </summary>
    /// <param name="domain"></param>
    /// <returns></returns>
    public List<Region> battleList(DomainType domain, Player currentPlayer)
    {
        // Returns null both when there is no player or side and when no battle is found.
        if (currentPlayer == null || currentPlayer.nationSide == null)
            return null;

        NationSide side = currentPlayer.nationSide;

        List<Region> retBattles = null;
        Region r = null;
        for (int let = this, i = 0; i < let; ++i)
        {
            r = pRegions[i];

            // This skips null regions, regions of another domain, and regions not in battle.
            if (r == null || r.domain != domain || !r.isInBattle)
                continue;

            // A region counts only if both this side and an enemy have units there.
            if (r.hasUnits(side) && r.hasEnemyUnits(side))
            {
                if (retBattles == null)
                    retBattles = new List<Region>();

                retBattles.Add(r);
            }
            else if (r.hasUnits(side))
            {
                // As a side effect, a region flagged in battle where only this side's units remain
                // gets its view's battle flag cleared. The region itself is not returned, and its
                // own isInBattle state is not changed here.
                GM.regions.viewForRegion(r)?.setInBattle(false);
            }
        }

        return retBattles;
    }

    public List<SideResourcesTension> changeNationality(ScenarioController sc, Region region, NationSide newSide, int year,
            bool skipStructure, bool forceStructureSide, Nation structureNation = null)
    {
        // An empty list is returned when region is null.
        List<SideResourcesTension> sidesWithChange = new List<SideResourcesTension>();

        if (region != null)
        {
            NationSide currentSide = region.nationSide;
            sidesWithChange = region.setSide(sc, newSide, year, skipStructure, forceStructureSide, structureNation);
            // The side is compared before and after, so the event is raised only when it actually
            // changed.
            if (region.nationSide != currentSide)
            {
                OnRegionSideChangedEvent?.Invoke(region);
            }
        }

        return sidesWithChange;
    }

    #region " Battle related "
    /// <summary>
    /// Start battle on the given region view
    /// </summary>
    /// <param name="regionView">View of the region on which we start battle</param>
    /// <param name="movingStack">UnitStack that is placed on that view and starts battle</param>
    /// <param name="movingView">UnitStack's anchor</param>
    public static void startBattle(RegionView regionView, UnitStack movingStack, RegionAnchorUnitView movingView)
    {
        if (regionView == null || movingStack == null || movingView == null)
            return;

        // units will be always ignored first two turn in battle, except for the first battle of the game
        if (regionView.region.isInBattle)
        {
            // This only applies when the region is already in battle and carries
            // RegionMultiStackAttackLateSkip modifiers. The joining stack's modifiers take their
            // origin from the last matching one.
            ModificatorList rmods = regionView.region.GetModifiers().withEffect(ModificatorEffectType.RegionMultiStackAttackLateSkip);
            if (!Util.isNullOrEmpty(rmods))
            {
                Modificator modoveride = rmods.last();

                Modificator mod1 = new Modificator(ModificatorEffectType.UnitIgnoredForBattleMainTurn, ModificatorType.Alteration, ModificatorDurationType.NextPhase,
                    L.str("CardModificator_UnitIgnoredForBattleFirstTurn"), 0, GamePhaseType.None, modoveride.originObject, false);
                Modificator mod2 = new Modificator(ModificatorEffectType.UnitIgnoredForBattle, ModificatorType.Alteration, ModificatorDurationType.NextPhase,
                    L.str("CardModificator_UnitIgnoredForBattleFirstTurn"), 0, GamePhaseType.None, modoveride.originObject, false);

                // These are marked non-removable. cancelBattle removes both effect types with its
                // second argument set to true.
                mod1.removable = false;
                mod2.removable = false;

                // add first player modifier
                movingStack.AddModifier(mod1);
                movingStack.AddModifier(mod2);
            }
        }

        // if there is some hidden unit unhide it
        if (movingStack.isHidden() && !movingStack.canAttackHidden())
        {
            // The stack is revealed unless it can attack while hidden, and the anchor view is
            // refreshed so the change shows.
            movingStack.setHidden(false);
            movingView.UpdateView();
        }

        // This runs for both new and already running battles.
        OutOfStructureForBattle(regionView);
        regionView.setInBattle(true);
    }

    /// <summary>
    /// Update regions view when structure is out or back
    /// This can happen when player cancels battle or when we switch battle stacks
    /// </summary>
    /// <param name="regionView">RegionView on which change should occur</param>
    public static void OutOfStructureForBattle(RegionView regionView)
    {
        if (regionView == null)
            return;

        // forst of all force structure(s) out of view if it's a city
        RegionAnchorStructureView sview = regionView.structureView();
        // Only non-fortification structures put their units out. Units in a fortification stay
        // inside.
        if (sview != null && !sview.structure.IsFortification)
        {
            List<DomainType> domains = new List<DomainType>() { DomainType.Land, DomainType.Air };
            UnitStack sstack = sview.units.withMoveDomain(domains)
                .withCombatDomain(DomainType.Land);

            // The leader is added after the domain filter, so it is included whatever its domains
            // are.
            sstack.addUnit(sview.units.leader());
            // This runs after the leader is added, so an immobile or move-locked air leader is
            // dropped as well.
            sstack.removeAll(u => u.MainMoveDomain == DomainType.Air && (u.IsImmobile || u.IsMoveLocked));

            // Nothing changes in the view when no unit qualifies.
            if (sstack.count > 0)
                regionView.outOfStructure(sstack);
        }
    }

    /// <summary>
    /// Cancel battle on the given region view
    /// </summary>
    /// <param name="regionView">View of the region on which we cancel battle</param>
    /// <param name="movingStack">UnitStack largest count</param>
    public static void cancelBattle(RegionView regionView, UnitStack movingStack)
    {
        if (regionView == null || movingStack == null)
            return;

        regionView.setInBattle(false);

        // check if structure is out
        if (regionView.structure != null)
        {
            // check if structure side is different
            NationSide sside = GM.nationSides.sideFor(regionView.structure.Nation);
            NationSide ostruct = GM.nationSides.sideFor(movingStack);
            // The out-of-structure anchor is hidden only when the structure's side differs from
            // the moving stack's side.
            if (sside != ostruct)
            {
                regionView.hideAnchorOutOfStructure();
            }
        }

        // remove battle (ignored for battle) modifier from the stack
        movingStack.RemoveModifiers(ModificatorEffectType.UnitIgnoredForBattle, true);
        // This undoes both modifiers that startBattle may have added.
        movingStack.RemoveModifiers(ModificatorEffectType.UnitIgnoredForBattleMainTurn, true);
    }
    #endregion

    /// <summary>
    /// Find regions that are sieged
    /// </summary>
    /// <param name="withModificators">Should search consider siege prevention modificators</param>
    /// <returns>A list of sieged regions</returns>
    public List<Region> siegeList(bool withModificators)
    {
        List<Region> retSieged = null;

        int count = this;
        Region r;

        for (int i = 0; i < count; ++i)
        {
            r = pRegions[i];

            // Returns null, not an empty list, when nothing is besieged.
            if (r == null || !PhaseSiege.hasSiege(r, withModificators))
                continue;

            if (retSieged == null)
                retSieged = new List<Region>();

            retSieged.Add(r);
        }

        return retSieged;
    }

    /// <summary>
    /// Find regions that are sieged on the given side
    /// </summary>
    /// <param name="side">Size of the</param>
    /// <param name="withModificators">Should search consider siege prevention modificators</param>
    /// <returns>A list of sieged regions</returns>
    public List<Region> siegeList(NationSide side, bool withModificators = true)
    {
        if (side == null) return null;

        List<Region> retSieged = null;
        int count = this;
        Region r;

        for (int i = 0; i < count; ++i)
        {
            r = pRegions[i];

            // This also skips regions that do not belong to the given side.
            if (r == null || !side.contains(r) || !PhaseSiege.hasSiege(r, withModificators))
                continue;

            if (retSieged == null)
                retSieged = new List<Region>();

            retSieged.Add(r);
        }

        return retSieged;
    }

    /// <summary>
    /// Find besieged enemy fortresses that the current player can assault this turn
    /// (not yet assaulted this turn, not discarded, with own units outside the fortress)
    /// </summary>
    /// <returns>A list of regions with an assaultable fortress, or null</returns>
    public List<Region> possibleFortressAssaults(ScenarioController sc)
    {
        // Returns null when fortress assaults are off in the scenario or there is no current
        // player.
        if (sc == null || sc.Current == null || !sc.Current.sRule_fortressAssaults || sc.Players.current == null)
            return null;

        NationSide side = sc.Players.current.nationSide;
        List<Region> retAssaults = null;
        int count = this;
        Region r;

        for (int i = 0; i < count; ++i)
        {
            r = pRegions[i];

            // Only enemy fortifications are candidates.
            if (r == null || r.structure == null || !r.structure.IsFortification || r.structure.Side == side)
                continue;
            // A candidate must be besieged with modifiers taken into account, must hold this
            // side's units, and must not have been assaulted already.
            if (!PhaseSiege.hasSiege(r, true) || !r.hasUnits(side) || sc.Structures.hadAssault(r.structure))
                continue;
            // Assaults discarded in the pre-ground-battle phase are also left out.
            if (PhasePreGroundBattle.discardedAssaults != null && PhasePreGroundBattle.discardedAssaults.Contains(r))
                continue;

            if (retAssaults == null)
                retAssaults = new List<Region>();

            retAssaults.Add(r);
        }

        return retAssaults;
    }

    /// <summary>
    /// Set last battle region for this controller
    /// </summary>
    /// <param name="region">Region which is the last battle region</param>
    public void setBattleRegion(Region region)
    {
        lastBattleRegion = region;
    }


    /// <summary>
    /// Returns the region on the given index, or null if index is out of range
    /// </summary>
    public Region regionAtIndex(int index)
    {
        return index >= 0 && index < this ? pRegions[index] : null;
    }

    /// <summary>
    /// Find a region that contains given unit
    /// </summary>
    /// <param name="unit">Unit to search for</param>
    /// <returns>A region that contains the unit</returns>
    public Region regionWith(Unit unit, bool inStructure = false, bool includeTransported = false)
    {
        for (int i = 0, numRegions = this; i < numRegions; ++i)
        {
            if (pRegions[i].contains(unit, inStructure, includeTransported))
                return pRegions[i];
        }

        return null;
    }

    /// <summary>
    /// Find a all regions the given stack with
    /// </summary>
    public Dictionary<Region, UnitStack> regionsWith(UnitStack stack, bool inStructure = false, bool includeTransported = false)
    {
        Dictionary<Region, UnitStack> dict = new Dictionary<Region, UnitStack>();

        if (stack != null)
        {
            int c = this.count;
            UnitStack nstack = new UnitStack(stack), tstack;
            for (int t = 0; t < c; ++t)
            {
                tstack = this[t].getContainedUnits(nstack, inStructure, includeTransported);
                if (Util.isNotEmpty(tstack))
                {
                    // Units found in a region are removed from the working stack, so a later
                    // region cannot claim them again, and the loop ends once none are left. For
                    // example, with 3 units where 2 sit in A and 1 in B, the result is {A: 2
                    // units, B: 1 unit}.
                    dict[this[t]] = tstack;
                    nstack.remove(tstack);
                }

                if (nstack.count == 0)
                    break;
            }
        }

        return dict;
    }

    /// <summary>
    /// Find all regions that contains the given unit
    /// </summary>
    /// <param name="unit">Unit to search for</param>
    /// <returns>All regions that contains the unit</returns>
    public List<Region> regionsWith(Unit unit, bool inStructure = false, bool includeTransported = false)
    {
        List<Region> regions = new List<Region>();
        for (int i = 0, numRegions = this; i < numRegions; ++i)
        {
            if (pRegions[i].contains(unit, inStructure, includeTransported))
                regions.Add(pRegions[i]);
        }

        return regions;
    }

    /// <summary>
    /// Find a region that contains the given stack
    /// </summary>
    /// <param name="unitStack"></param>
    public Region withStack(UnitStack unitStack, bool inStructure = false, bool includeTransported = false)
    {
        for (int i = 0, numRegions = this; i < numRegions; ++i)
        {
            if (pRegions[i].contains(unitStack, inStructure, includeTransported))
                return pRegions[i];
        }

        return null;
    }

    /// <summary>
    /// Find a region with the given structure
    /// </summary>
    /// <param name="structure">Structure to search for</param>
    public Region withStructure(Structure structure)
    {
        if (structure == null)
            return null;

        for (int i = 0, numRegions = this; i < numRegions; ++i)
        {
            if (pRegions[i].contains(structure))
                return pRegions[i];
        }

        return null;
    }

    /// <summary>
    /// Remove a given stack from a region
    /// </summary>
    /// <param name="units">Stack to remove</param>
    public void removeStack(UnitStack units)
    {
        // Only the first region holding the stack is affected, searched with the default flags.
        Region region = withStack(units);
        if (region == null) return;

        region.removeStack(units);
    }

    /// <summary>
    /// Get the region with the given terrain
    /// </summary>
    /// <param name="terrainName"></param>
    /// <returns></returns>
    public Region regionWithTerrainName(string terrainName)
    {
        // Only playable regions match, and the first one found is returned.
        for (int i = 0, numRegions = this; i < numRegions; ++i)
            if (pRegions[i].currentTerrain != null && pRegions[i].currentTerrain.name == terrainName && pRegions[i].playable)
                return pRegions[i];

        return null;
    }

    /// <summary>
    /// Get regions with allied units
    /// </summary>
    /// <param name="side">Side of the attacker (allied) nation</param>
    public RegionList withUnitAlliedSide(NationSide side, bool inStructure = false)
    {
        if (side == null) return null;

        RegionList retRegList = new RegionList();
        for (int letReg = this, i = 0; i < letReg; ++i)
            if (pRegions[i].hasUnits(side, inStructure))
                retRegList += pRegions[i];

        return retRegList;
    }

    /// <summary>
    /// Get regions with enemy units
    /// </summary>
    /// <param name="side">Side of the attacker (allied) nation</param>
    public RegionList withUnitEnemySide(NationSide side, bool inStructure = false)
    {
        if (side == null) return null;

        RegionList retRegList = new RegionList();
        for (int letReg = this, i = 0; i < letReg; ++i)
            if (pRegions[i].hasEnemyUnits(side, inStructure))
                retRegList += pRegions[i];

        return retRegList;
    }

    /// <summary>
    /// Returns all <see cref="Region"/> elements that have anchors of the given type
    /// </summary>
    public RegionList withAnchor(RegionAnchorType type)
    {
        RegionList regions = new RegionList();

        for (int let = this, i = 0; i < let; ++i)
            if (!ListUtil.isNullOrEmpty(pRegions[i].anchorType(type)))
                regions += pRegions[i];

        return regions;
    }

    /// <summary>
    /// Returns all <see cref="Region"/> that have anchor of the given type for the given side
    /// </summary>
    public RegionList regionsWithAnchor(RegionAnchorType type, NationSide forSide)
    {
        // A null side falls back to all regions with the anchor type.
        if (forSide == null)
            return withAnchor(type);

        RegionList regions = new RegionList();

        for (int let = this, i = 0; i < let; ++i)
            if (forSide.contains(pRegions[i]) && !ListUtil.isNullOrEmpty(pRegions[i].anchorType(type)))
                regions += pRegions[i];

        return regions;
    }

    /// <summary>
    /// Get all <see cref="Anchor"/> elements that are on allied unit stacks
    /// </summary>
    public List<RegionAnchorUnit> getAlliedUnitAnchors(NationSide side)
    {
        List<RegionAnchorUnit> anchors = new List<RegionAnchorUnit>();

        if (side == null)
            return anchors;

        int numRegionsToLook = this.count;
        for (int t = 0; t < numRegionsToLook; ++t)
        {
            List<RegionAnchorUnit> alliedUnitAnchors = pRegions[t].getAlliedUnitAnchors(side);

            if (ListUtil.isNotEmpty(alliedUnitAnchors))
            {
                anchors.AddRange(alliedUnitAnchors);
            }
        }


        return anchors;
    }

    public List<Structure> getAlliedStructures(NationSide side)
    {
        List<Structure> str = new List<Structure>();

        if (side == null)
            return str;

        int numRegionsToLook = this.count;
        for (int t = 0; t < numRegionsToLook; ++t)
        {
            Region stregion = pRegions[t];

            // A structure counts when its nation belongs to the side, whoever owns the region.
            if (stregion.structure != null && side.contains(stregion.structure.Nation))
            {
                str.Add(stregion.structure);
            }
        }

        return str;
    }

    /// <summary>
    /// Get regions with that allow given unit production
    /// </summary>
    /// <returns><see cref="RegionList"/>instance with all the regions</returns>
    public RegionList regionsAllowingProduction(Unit unit)
    {
        RegionList retAllowing = new RegionList();
        for (int i = 0, c = this; i < c; ++i)
            if (pRegions[i].canProduce(unit))
                retAllowing += pRegions[i];

        return retAllowing;
    }

    /// <summary>
    /// Find production anchors that belong to the regions of the given side
    /// </summary>
    public List<RegionAnchorProduction> productionAnchorsFor(NationSide side, bool enabledOnly = false)
    {

        List<RegionAnchorProduction> retAnc = null;

        int count = this;

        int aCount = this;

        Region r = null;
        List<RegionAnchor> regAncs = null;

        for (int i = 0; i < count; ++i)
        {
            r = pRegions[i];
            if (r == null || r.nationSide != side)
                continue;

            regAncs = r.anchorType(RegionAnchorType.Production);

            if (regAncs == null || regAncs.Count == 0)
                continue;

            aCount = regAncs.Count;

            for (int t = 0; t < aCount; ++t)
            {
                if (enabledOnly && !regAncs[t].enabled)
                    continue;

                if (retAnc == null)
                    retAnc = new List<RegionAnchorProduction>();

                // Every Production anchor must be a RegionAnchorProduction, or this cast throws
                // InvalidCastException.
                retAnc.Add((RegionAnchorProduction)regAncs[t]);
            }
        }

        // Returns null, not an empty list, when no anchor qualifies.
        return retAnc;
    }

    /// <summary>
    /// Find a region with the given name
    /// </summary>
    /// <param name="name">Name of the region to look for</param>
    /// <returns>A region with the given name</returns>
    public Region regionWithName(string name)
    {
        // This is an exact, case-sensitive comparison with no trimming, unlike the string indexer.
        for (int i = 0, count = this; i < count; ++i)
            if (pRegions[i].name.Equals(name))
                return pRegions[i];

        return null;
    }

    /// <summary>
    /// Find all regions with the given domain(s)
    /// </summary>
    public RegionList withDomain(DomainType type)
    {
        int c = this;
        RegionList rl = new RegionList();

        for (int i = 0; i < c; ++i)
        {
            if (pRegions[i].domain == type)
            {
                rl += pRegions[i];
            }
        }

        return rl;
    }

    /// <summary>
    /// Gets the list of all the regions that belong to the given <see cref="Nation"/> destination
    /// </summary>
    public RegionList regionsFor(Nation nation)
    {
        if (nation == null) return null;

        RegionList regsForNation = new RegionList();
        for (int let = this, i = 0; i < let; ++i)
        {
            if (pRegions[i] == null || pRegions[i].nation == null)
                continue;

            // Nations are matched by id rather than by reference.
            if (pRegions[i].nation.id == nation.id)
                regsForNation += pRegions[i];
        }

        return regsForNation;
    }

    /// <summary>
    /// Gets the list of all the regions that belong to the given <see cref="NationSide"/> destination
    /// </summary>
    public RegionList regionsFor(NationSide nationSide)
    {
        if (nationSide == null) return null;

        RegionList regsForSide = new RegionList();
        for (int let = this, i = 0; i < let; ++i)
            if (nationSide.contains(pRegions[i]))
                regsForSide += pRegions[i];

        return regsForSide;
    }

    /// <summary>
    /// Gets the list of all the regions that belong to the given <see cref="Player"/> destination
    /// </summary>
    public RegionList regionsFor(Player player)
    {
        // A null player or a player without a side yields null.
        return (regionsFor(player?.nationSide));
    }

    /// <summary>
    /// Get stacks from all regions that belong to the given <see cref="NationSide"/>
    /// </summary>
    /// <param name="nationSide">Nation side for which the search is made</param>
    /// <param name="inStructureUnits">Should the search consider units in structures</param>
    public UnitStackList regionsStacksFor(NationSide nationSide, bool inStructureUnits = true)
    {
        int c = this;
        UnitStackList stacks = new UnitStackList();
        UnitStack stack = null;

        for (int i = 0; i < c; ++i)
        {
            stack = pRegions[i].unitsAllied(nationSide, inStructureUnits);

            if (stack)
                stacks.addStack(stack);
        }

        return stacks;
    }

    /// <summary>
    /// Gets the list of all the stacks that do not belong to the given <see cref="NationSide"/>
    /// </summary>
    /// <param name="nationSide">Nation side which is excluded from search</param>
    /// <param name="inStructureUnits">Should the search consider structure enemies</param>
    public UnitStackList regionsStacksNotFor(NationSide nationSide, bool inStructureUnits = true)
    {
        int c = this;
        UnitStackList stacks = new UnitStackList();
        UnitStack stack = null;

        for (int i = 0; i < c; ++i)
        {
            stack = pRegions[i].unitsEnemy(nationSide, inStructureUnits);

            if (stack)
                stacks.addStack(stack);
        }

        return stacks;
    }

    /// <summary>
    /// Check if the given unit has any places it can be produced
    /// </summary>
    /// <param name="unit">Unit to check</param>
    /// <returns></returns>
    public bool unitHasProductionPlaces(Unit unit)
    {
        if (unit == null)
            return false;

        // Units that can be produced everywhere skip the region scan.
        if (unit.ProduceEverywhere)
            return true;

        for (int i = 0, count = this; i < count; ++i)
        {
            Region r = pRegions[i];
            // Disabled regions do not count here.
            if (r.enabled && r.canProduce(unit))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Get a region with production anchor in which the given unit can be produced
    /// </summary>
    /// <param name="unit">Unit to check</param>
    public Region getProductionRegion(Unit unit)
    {
        if (unit == null)
            return null;

        for (int let = this, i = 0; i < let; ++i)
        {
            Region r = pRegions[i];

            // Unlike unitHasProductionPlaces, this neither checks enabled nor uses canProduce. It
            // returns the first region whose produces accepts the unit.
            if (r.produces(unit))
                return r;
        }

        return null;
    }

    /// <summary>
    /// Check if the given region is supplied by a given side
    /// </summary>
    /// <param name="region">Region which is tested if it's supplied</param>
    /// <param name="side">Side that tries to supply the given region</param>
    public bool supplies(Region region, NationSide side)
    {
        // this is modified breadth-first search

        // we set all to not visited in the beginning
        // and start with the supplied region
        for (int k = 0; k < count; ++k)
        {
            // Resets the visited flag on every region first, because these flags live on the
            // shared Region objects and a previous search leaves them set. Two searches running at
            // once would therefore interfere. The start region is marked before the loop so it is
            // never enqueued again.
            pRegions[k].visited = false;
        }

        Queue<Region> queue = new Queue<Region>();
        queue.Enqueue(region);
        region.visited = true;
        bool supplied = false;
        Region q;
        while (!supplied && queue.Count > 0)
        {
            // take the next region
            q = queue.Dequeue();

            // check if it's in supply and if belongs to the side
            if (q.isSupplySourceFor(side))
            {
                // A supply source counts only if it belongs to the side, either by its own side or
                // by its nation. The loop stops at the first such region, so the result is true as
                // soon as any valid source is reachable.
                if (q.nationSide == side || side.contains(q.nation))
                    supplied = true;
            }

            // check all connected regions
            foreach (Region n in q.connectedRegions)
            {
                // execute instant supply checks
                if (!n.visited && PhaseSupply.canSupply(n, q, side))
                {
                    queue.Enqueue(n);
                    n.visited = true;
                }
            }
        }

        return supplied;
    }

    /// <summary>
    /// Get a list of regions from <paramref name="regionsA"/> that are connected to a region in <paramref name="regionsB"/>
    /// </summary>
    /// <param name="regionsA">List from whose elements later on are populated the new dictionary</param>
    /// <param name="regionsB">List which contains the references of the regions for which we search for connections</param>
    /// <returns>A dictionary where key elements are regions from <paramref name="regionsB"/> and the value are the regions from <paramref name="regionsA"/></returns>
    public Dictionary<Region, RegionList> connectedRegions(RegionList regionsA, RegionList regionsB)
    {
        if (regionsA == null || regionsB == null)
            return null;

        Dictionary<Region, RegionList> dict = new Dictionary<Region, RegionList>();

        int letA = regionsA, letB = regionsB;
        Region r = null;
        for (int i = 0; i < letA; ++i)
        {
            r = regionsA[i];
            for (int j = 0; j < letB; ++j)
            {
                // The connection is asked from the B region towards the A region.
                if (regionsB[j].connectionWith(r) != null)
                {
                    if (dict.ContainsKey(regionsB[j]))
                    {
                        // Each value is rebuilt from the previous list plus r. For example, with A
                        // = [a1, a2], B = [b1], and both connected to b1, the result is {b1: [a1,
                        // a2]}. Regions of B with no connection get no key.
                        RegionList newList = new RegionList(dict[regionsB[j]]);
                        newList += r;
                        dict[regionsB[j]] = newList;
                    }
                    else
                    {
                        dict[regionsB[j]] = new RegionList(r);
                    }
                }
            }
        }

        r = null;

        return dict;
    }

    #endregion


    #region " Implement CoreDictionarisable "
    /// <summary>
    /// Resets this instance
    /// </summary>
    public override void reset()
    {
        // Regions and the id dictionary are dropped, but the views dictionary is only cleared, so
        // the same instance is reused.
        pRegions = null;
        idToRegionDict = null;
        pRegionViews?.Clear();

        // script variables
        this.currentSelected = null;
        this.lastSiegeRegion = null;
        this.lastBattleRegion = null;
        this.lastAssaultedFortress = null;

    }

    /// <summary>
    /// Resets data that happens on the regular bases
    /// </summary>
    public void ResetBattleData()
    {
        // Only the battle references are cleared. The regions, the views and the selection stay.
        this.lastSiegeRegion = null;
        this.lastBattleRegion = null;
        this.lastAssaultedFortress = null;
    }

    /// <summary>
    /// Returns a dictionary that contains all elements of this instance
    /// </summary>
    public override Dictionary<string, object> toDictionary()
    {
        // inject regions
        Dictionary<string, object> dict = new Dictionary<string, object>();

        List<object> regionsOut = new List<object>();
        // Regions are written in array order.
        for (int let = this, i = 0; i < let; ++i)
            regionsOut.Add(pRegions[i].toDictionary());

        dict["regions"] = regionsOut;
        regionsOut = null;

        return dict;
    }

    /// <summary>
    /// Loads this instance from the given dictionary
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (parser == null) return false;

        // check if we have region entries
        List<object> regions;
        if (parser.ContainsKey("regions"))
            regions = parser["regions"] as List<object>;
        else
            return false;

        // create/update regions from dicts
        Region region = null;
        List<Region> newRegions = new List<Region>();
        // Every entry must be a Dictionary<string, object>. The foreach cast throws on anything
        // else.
        foreach (Dictionary<string, object> el in regions)
        {
            // try get the guid of the element from dictionary
            Guid id = CoreModel.idFromDictionary(el);
            // Entries without a valid id are skipped silently.
            if (id == Guid.Empty) continue;

            // look for the region with the given guid
            region = this[id];

            // if region does not exist then create a new one
            bool isNew = region == null;
            if (isNew) region = new Region(id);

            // inject/update data
            region.fromDictionary(el, fromSave);

            if (isNew)
                newRegions.Add(region);
        }

        if (newRegions.Count > 0)
        {
            if (!ListUtil.isNullOrEmpty(pRegions))
            {
                // New regions go after the existing ones, so existing indexes stay valid.
                pRegions = ListUtil.ConcatArrays(pRegions, newRegions.ToArray());
            }
            else
                pRegions = newRegions.ToArray();
        }

        newRegions = null;
        regions = null;
        region = null;

        return true;
    }

    /// <summary>
    /// Update references to all kind of ids from dictionary on models that are dependable
    /// </summary>
    /// <param name="sc"></param>
    /// <param name="fromSave">If true, then the data was loaded from save process</param>
    public override void updateIdModels(ScenarioController sc, bool fromSave)
    {
        for (int let = this, i = 0; i < let; ++i)
        {
            Region reg = pRegions[i];
            if (reg == null) continue;

            reg.updateIdModels(sc, fromSave);
        }
    }

    /// <summary>
    /// Finalize the loading of tied models, connected regions are parsed here
    /// </summary>
    /// <param name="sc"></param>
    public override void finalizeLoading(ScenarioController sc)
    {
        // add connections between regions
        int c = pRegions.Length;
        // Connections are set on every region before the id dictionary is rebuilt, so this
        // dictionary only reflects the array as it stands after loading.
        for (int i = 0; i < c; ++i)
            pRegions[i].setConnectedRegions();

        // register region ids
        idToRegionDict = new Dictionary<Guid, Region>(pRegions.Length);

        Region r;
        for (int i = 0; i < pRegions.Length; ++i)
        {
            r = pRegions[i];
            // With duplicate ids, the later region in the array replaces the earlier one in the
            // dictionary.
            idToRegionDict[r.id] = r;
        }
    }
    #endregion

    #region " Custom "
    /// <summary>
    /// Get regions from a list of guids
    /// </summary>
    public RegionList getRegionListFromGuidList(List<Guid> guids)
    {
        RegionList rl = new RegionList();

        if (!ListUtil.isNullOrEmpty(guids))
        {
            int c = guids.Count;
            Region r;
            for (int i = 0; i < c; ++i)
            {
                r = this[guids[i]];
                // Unknown ids and duplicates are dropped, keeping first-occurrence order.
                if (r != null && !rl.contains(r))
                    rl.add(r);
            }
        }

        return rl;
    }

    #endregion

    private void OnDestroy()
    {
        // This drops every subscriber so this controller no longer keeps them referenced.
        OnRegionSideChangedEvent = null;
    }
}
