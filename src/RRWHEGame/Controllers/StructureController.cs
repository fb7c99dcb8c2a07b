/*
 * Keeps the scenario's structures in a StructureList and adds game rules on top of it. Those rules
 * cover serialization to and from dictionaries, re-binding of id references after load,
 * fortification levels, ownership changes with their resource-tension payouts and unit losses, and
 * a per-turn record of assaulted structures. StructureController forwards lookups and filters to
 * its StructureList. That list owns the actual List<Structure> and supplies the operators
 * (implicit bool and int, +, -, ==) that the controller's static helpers lean on. Loading takes
 * two phases: fromDictionary creates or updates structures and stores assaulted structures as
 * id-only placeholders, and updateIdModels must run afterwards to resolve nations, stacks,
 * tensions and those placeholders against a ScenarioController.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class StructureController : CoreController
{
    /// <summary>
    /// Raised by changeNationality only when the structure's Nation reference differs from the one
    /// it had on entry. reset() drops every subscriber, so listeners must subscribe again after a
    /// reset.
    /// </summary>
    public event CommonDelegates.StructureDelegate OnStructureNationChangedEvent;

    public StructureList structures { get; protected set; }
    public Structure currentSelected { get; set; }

    /// <summary>
    /// Structures assaulted during the current turn. The list is cleared by resetAssaults at turn
    /// end and by reset, and saved under the "assaults" key. After fromDictionary the entries are
    /// id-only placeholders until updateIdModels swaps them for the live structures.
    /// </summary>
    protected readonly List<Structure> assaultedCurrentTurn = new List<Structure>();

    public StructureController() : base()
    {
        structures = new StructureList();
    }

    /// <summary>
    /// Copies the structure list into a new StructureList holding the same Structure references,
    /// and copies the current selection. The assault record and the event subscribers are not
    /// carried over.
    /// </summary>
    public StructureController(StructureController structures) : base()
    {
        this.structures = new StructureList(structures.structures);
        currentSelected = structures.currentSelected;
    }

    public List<Structure> toList
    {
        get { return structures.toList; }
    }

    public int count
    {
        get { return structures.count; }
    }

    public bool contains(Structure structure)
    {
        return structures.contains(structure);
    }

    /// <summary>
    /// Out-of-range indexes read as null and writes to them are ignored, because StructureList
    /// bounds-checks both the getter and the setter.
    /// </summary>
    public Structure this[int index]
    {
        get { return structures[index]; }
        set { structures[index] = value; }
    }

    public Structure this[Guid id]
    {
        get { return structures[id]; }
    }

    public Structure this[string name]
    {
        get { return structures[name]; }
    }

    public Structure structureAtIndex(int index)
    {
        return this[index];
    }

    public void addStructure(Structure structure)
    {
        structures.add(structure);
    }

    public bool removeStructure(Structure structure)
    {
        return structures.remove(structure);
    }

    public override void reset()
    {
        structures.reset();
        currentSelected = null;
        OnStructureNationChangedEvent = null;
        resetAssaults();
    }

    public Structure withUnit(Unit unit)
    {
        return structures.withUnit(unit);
    }

    public StructureList withNation(Nation nation)
    {
        return structures.withNation(nation);
    }

    public StructureList withNationSide(NationSide nationSide)
    {
        return structures.withNationSide(nationSide);
    }

    public StructureList withoutNationSide(NationSide nationSide)
    {
        return structures.withoutNationSide(nationSide);
    }

    public StructureList withNoSide()
    {
        return structures.withNoSide();
    }

    public StructureList withoutNation(Nation nation)
    {
        return structures.withoutNation(nation);
    }

    public StructureList withSiege(bool withModificators = true)
    {
        return structures.withSiege(withModificators);
    }


    public StructureList withPort()
    {
        return structures.withPort();
    }

    public StructureList withAirport()
    {
        return structures.withAirport();
    }

    /// <summary>
    /// Asks every structure to merge its anchored unit stacks. The count is read once before the
    /// loop.
    /// </summary>
    public void fusionAnchorUnitStacks()
    {
        for (int i = 0, cStructure = count; i < cStructure; ++i)
        {
            this[i].FusionAnchorUnitStacks();
        }
    }

    /// <summary>
    /// Each structure contributes its own dictionary, in list order. The "assaults" key is written
    /// only when at least one structure was assaulted this turn, so its absence on load means there
    /// were none.
    /// </summary>
    public override Dictionary<string, object> toDictionary()
    {
        var parser = new Dictionary<string, object>();

        List<object> structureList = new List<object>();
        for (int i = 0, c = count; i < c; i++)
        {
            structureList.Add(structures[i].toDictionary());
        }
        parser["structures"] = structureList;
        if (assaultedCurrentTurn.isNotEmpty())
        {
            parser["assaults"] = Util.coreModelsToGuidList(assaultedCurrentTurn);
        }
        return parser;
    }


    /// <summary>
    /// Returns false for a null dictionary or one without a "structures" key, leaving the current
    /// list untouched. Each entry's id selects the structure to update: an existing one is updated
    /// in place, and an unknown id gets a new Structure that is added only after it has parsed.
    /// Entries with an empty id are skipped. Assaulted ids are appended to the existing record as
    /// bare placeholders, so updateIdModels must follow.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (parser == null)
            return false;

        List<object> unitsList = null;
        if (parser.ContainsKey("structures"))
        {
            unitsList = parser["structures"] as List<object>;
        }
        else
        {
            return false;//old version
        }

        Structure tmpStructure = null;
        foreach (Dictionary<string, object> sd in unitsList)
        {
            Guid id = CoreModel.idFromDictionary(sd);
            if (id == Guid.Empty)
                continue;

            tmpStructure = this[id];
            bool added = tmpStructure == null;
            if (tmpStructure == null)
                tmpStructure = new Structure(id);
            tmpStructure.fromDictionary(sd, fromSave);

            if (added)
            {
                addStructure(tmpStructure);
            }
        }
        // Placeholders created here carry only the id. updateIdModels later replaces each with the
        // real structure of the same id, or drops it.
        if (parser.ContainsKey("assaults"))
        {
            List<Guid> assaulted = ParserUtil.GetGuidList(parser, "assaults");
            if (assaulted.isNotEmpty())
            {
                for (int i = 0; i < assaulted.Count; i++)
                {
                    assaultedCurrentTurn.Add(new Structure(assaulted[i]));
                }
            }
        }
        return true;
    }


    /// <summary>
    /// Resolves the references left by loading, one structure at a time. It rebuilds the unit stack
    /// through sc.Units, rebinds the nation to the scenario's instance, then cleans tensions and
    /// garrisons. Must run after fromDictionary, once the regions, nation sides and units of sc are
    /// available.
    /// </summary>
    public override void updateIdModels(ScenarioController sc, bool fromSave)
    {
        for (int i = 0, c = count; i < c; i++)
        {
            Structure s = this[i];
            Region r = sc.Regions.withStructure(s);

            // The loaded stack is rebuilt as a stack created by sc.Units. An empty result leaves
            // the structure's stacks as they were.
            if (s.StackCount != 0)
            {
                UnitStack stack = sc.Units.NewStack(s.Stacks.ToUnitList());
                if (!stack.isNullOrEmpty())
                {
                    s.SetStack(sc.Units, stack);
                }
            }

            // The loaded nation is matched by id to the scenario's instance. If no match is found,
            // the nation becomes null and the region fallback below applies.
            if (s.Nation != null)
            {
                s.Nation = sc.NationSides.nationFor(s.Nation.id);
            }

            // A structure without an owner inherits one from its region: first the region's
            // nation, otherwise the main nation of the region's side. Example: a region with no
            // nation but a side whose mainNation is N gives the structure N.
            if (s.Nation == null && r != null)
            {
                if (r.nation != null)
                {
                    s.Nation = sc.NationSides.nationFor(r.nation.id);
                }
                if (s.Nation == null && r.nationSide != null)
                {
                    NationSide side = sc.NationSides[r.nationSide.id];
                    if (side != null)
                    {
                        s.Nation = side.mainNation;
                    }
                }
            }

            // Once the owner is settled, units belonging to enemies of the owner's side are
            // cleared from the structure.
            if (s.Nation != null)
            {
                NationSide side = sc.NationSides.sideFor(s.Nation);
                if (side != null)
                {
                    s.ClearEnemyUnits(sc.Units, side);
                }
            }

            // Each tension entry rebinds its own references and is stored back into the list so
            // the updated entry is kept. Entries whose side could not be resolved end with a null
            // side and are removed. The loss and end-game tensions below go through the same
            // steps.
            if (s.ConquestResourcesTension != null)
            {
                SideResourcesTension srt;
                for (int j = 0; j < s.ConquestResourcesTension.Count; j++)
                {
                    srt = s.ConquestResourcesTension[j];
                    srt.updateIdModels(sc);
                    s.ConquestResourcesTension[j] = srt;
                }
                s.ConquestResourcesTension.RemoveAll(e => e.side == null);
            }

            if (s.LossResourcesTension != null)
            {
                SideResourcesTension srt;
                for (int j = 0; j < s.LossResourcesTension.Count; j++)
                {
                    srt = s.LossResourcesTension[j];
                    srt.updateIdModels(sc);
                    s.LossResourcesTension[j] = srt;
                }
                s.LossResourcesTension.RemoveAll(e => e.side == null);
            }

            if (s.EndGameResourcesTension != null)
            {
                SideResourcesTension srt;
                for (int j = 0; j < s.EndGameResourcesTension.Count; j++)
                {
                    srt = s.EndGameResourcesTension[j];
                    srt.updateIdModels(sc);
                    s.EndGameResourcesTension[j] = srt;
                }
                s.EndGameResourcesTension.RemoveAll(e => e.side == null);
            }

            s.UpdateIdModels(sc, fromSave);
            // Units listed as garrison are marked as such in sc.Units, after the structure has
            // rebound its own references.
            if (s.GarrisonUnits.isNotEmpty())
            {
                sc.Units.SetGarrison(s.GarrisonUnits.Keys.ToList());
            }
        }
        // Swaps each placeholder for the live structure with the same id. Ids that are not found
        // give null and are removed.
        if (assaultedCurrentTurn.isNotEmpty())
        {
            for (int i = 0; i < assaultedCurrentTurn.Count; i++)
            {
                assaultedCurrentTurn[i] = sc.Structures[assaultedCurrentTurn[i].id];
            }
            assaultedCurrentTurn.RemoveAll(e => e == null);
        }
    }


    /// <summary>
    /// Returns -1 for a structure that is not a fortification. Otherwise returns its base level
    /// plus the siege modifier of the terrain of the region holding it, floored at 0; a missing
    /// region or terrain adds 0. Example: base 2 on terrain with modifier -3 gives -1, returned as
    /// 0. Throws ArgumentNullException for a null structure.
    /// </summary>
    public int fortificationLevel(Structure structure)
    {
        if (structure == null)
            throw new ArgumentNullException("structure");

        if (!structure.IsFortification)
            return -1;

        int ret = structure.BaseFortificationLevel;

        Region r = GM.regions.withStructure(structure);
        ret += r?.currentTerrain?.siegeModifier ?? 0;

        if (ret < 0)
            ret = 0;
        return ret;
    }

    /// <summary>
    /// Previews the tensions changeNationality would hand back for the same sides, without marking
    /// any as applied or changing the structure. The result is empty when newSide is null, when
    /// previousSide is null, or when both sides are the same. Otherwise it collects loss tensions
    /// tied to previousSide and conquest tensions tied to newSide, skipping apply-once entries that
    /// were already applied.
    /// </summary>
    public static List<SideResourcesTension> simulateChangeNationality(Structure s, NationSide previousSide, NationSide newSide)
    {
        List<SideResourcesTension> retToApply = new List<SideResourcesTension>();
        if (newSide == null)
            return retToApply;

        if (previousSide != null && previousSide != newSide)
        {
            if (s.LossResourcesTension.isNotEmpty())
            {
                SideResourcesTension r;
                for (int i = 0; i < s.LossResourcesTension.Count; i++)
                {
                    r = s.LossResourcesTension[i];
                    if (r.side == previousSide)
                    {
                        if (!r.applyOnce || !r.applied)
                        {
                            retToApply.Add(r);
                        }
                    }
                }
            }

            if (s.ConquestResourcesTension.isNotEmpty())
            {
                SideResourcesTension r;
                for (int i = 0; i < s.ConquestResourcesTension.Count; i++)
                {
                    r = s.ConquestResourcesTension[i];
                    if (r.side == newSide)
                    {
                        if (!r.applyOnce || !r.applied)
                        {
                            retToApply.Add(r);
                        }
                    }
                }
            }
        }
        return retToApply;
    }

    /// <summary>
    /// Moves the structure to newSide and returns the due loss tensions for previousSide and
    /// conquest tensions for newSide. Nothing changes when newSide is null or equals previousSide.
    /// Unlike simulateChangeNationality, it marks each returned entry as applied, so an apply-once
    /// entry is returned a single time across captures. Entries without applyOnce are returned on
    /// every change. Applying the returned tensions is left to the caller.
    /// </summary>
    public List<SideResourcesTension> changeNationality(Structure s, bool siegeOrAssault, ScenarioController sc, Nation newNation, NationSide previousSide, NationSide newSide, bool autoManageUnits = true)
    {
        Nation oldNation = s.Nation;
        List<SideResourcesTension> retToApply = new List<SideResourcesTension>();
        if (newSide == null || previousSide == newSide)
            return retToApply;

        // newNation is used only if it belongs to newSide. Otherwise, including when it is null,
        // the side's main nation takes the structure.
        if (newNation == null || !newSide.contains(newNation))
            s.Nation = newSide.mainNation;
        else
            s.Nation = newNation;

        s.RemoveModifiers(ModificatorEffectType.StructureNoSiege, true);
        s.RemoveModifiers(ModificatorEffectType.StructureSiegeModifier, true);
        // The blockade is tested for the losing side before any unit is touched, because it
        // decides in manageUnitsOnSideChange whether docked ships may try to escape.
        bool previousBlocked = SiegeRules.verifyBlockade(sc.Regions.withStructure(s), previousSide);

        // Callers that pass false must handle the structure's units themselves, since its stacks
        // are left as they are.
        if (autoManageUnits)
        {
            manageUnitsOnSideChange(sc, s, siegeOrAssault, previousBlocked);
        }

        if (previousSide != null && previousSide != newSide)
        {
            if (s.LossResourcesTension.isNotEmpty())
            {
                SideResourcesTension r;
                for (int i = 0; i < s.LossResourcesTension.Count; i++)
                {
                    r = s.LossResourcesTension[i];
                    if (r.side == previousSide)
                    {
                        if (!r.applyOnce || !r.applied)
                        {
                            // The flagged entry is written back into the list so the applied state
                            // is kept on the structure.
                            r.applied = true;
                            s.LossResourcesTension[i] = r;
                            retToApply.Add(r);
                        }
                    }
                }
            }

            if (s.ConquestResourcesTension.isNotEmpty())
            {
                SideResourcesTension r;
                for (int i = 0; i < s.ConquestResourcesTension.Count; i++)
                {
                    r = s.ConquestResourcesTension[i];
                    if (r.side == newSide)
                    {
                        if (!r.applyOnce || !r.applied)
                        {
                            r.applied = true;
                            s.ConquestResourcesTension[i] = r;
                            retToApply.Add(r);
                        }
                    }
                }
            }
        }
        // The comparison is with the nation held on entry, so a change that lands on the same
        // nation raises no event.
        if (s.Nation != oldNation)
        {
            OnStructureNationChangedEvent?.Invoke(s);
        }
        return retToApply;
    }

    /// <summary>
    /// Handles the units of a structure that just changed owner. Land units are killed, and air
    /// units too at an airport. At a port, sea units are all passed to KillUnits under blockade;
    /// otherwise each gets a random chance to teleport toward the capital first. The structure's
    /// stacks are cleared at the end on every path, including the early return when a port holds no
    /// sea units.
    /// </summary>
    public void manageUnitsOnSideChange(ScenarioController sc, Structure s, bool siegeOrAssault, bool hasBlockade)
    {
        s.KillUnits(sc, DomainType.Land, UnitDamageCause.StructureOwnerChange);

        if (s.IsAirport)
        {
            s.KillUnits(sc, DomainType.Air, UnitDamageCause.StructureOwnerChange);
        }

        if (s.IsPort)
        {
            UnitStack naval = s.ToStack.withMoveDomain(DomainType.Sea);
            int nval = naval.count;
            if (nval == 0)
            {
                s.Stacks.Clear();
                return;
            }
            if (!hasBlockade)
            {
                // Each ship rolls 1 to 100 and goes to tpX when the roll exceeds the threshold. A
                // siege or assault (threshold 25) therefore gives each ship a better chance to
                // escape than other changes do (threshold 50). Example: with threshold 50, a roll
                // of 73 puts the ship in tpX and a roll of 50 keeps it in noTp.
                int percent = siegeOrAssault ? 25 : 50;
                UnitStack noTp = new UnitStack();
                UnitStack tpX = new UnitStack();
                for (int i = 0; i < nval; i++)
                {
                    if (SystemUtil.randomRange(1, 100) > percent)
                    {
                        tpX.addUnit(naval[i]);
                    }
                    else
                    {
                        noTp.addUnit(naval[i]);
                    }
                }
                if (Util.isNotEmpty(tpX))
                {
                    // Any stacks returned through capitalStacks are merged into noTp before it
                    // goes to KillUnits. Each teleport that is created is initialized and started
                    // right away through the scene's teleport manager.
                    UnitStackList capitalStacks = new UnitStackList();
                    List<Reinforcement> listTp = Reinforcement.CreateTeleportationsToCapital(tpX, true, true, null, sc, ref capitalStacks);
                    if (Util.isNotEmpty(capitalStacks))
                    {
                        noTp.AddStack(capitalStacks.ToUnitStack());
                    }
                    if (listTp.isNotEmpty())
                    {
                        foreach (Reinforcement rTp in listTp)
                        {
                            GM.gameScene.teleportManager.Init(rTp);
                            GM.gameScene.teleportManager.StartTeleportation();
                        }
                    }
                }
                // noTp holds the ships that lost the roll plus any capitalStacks units, and is
                // passed to KillUnits for the sea domain.
                s.KillUnits(sc, DomainType.Sea, UnitDamageCause.StructureOwnerChange, noTp);
            }
            else
            {
                s.KillUnits(sc, DomainType.Sea, UnitDamageCause.StructureOwnerChange);
            }
        }
        s.Stacks.Clear();
    }

    /// <summary>
    /// Clears the scheduled stack of every non-null structure.
    /// </summary>
    public void resetVirtualStackingValue()
    {
        int c = count;
        Structure s;
        for (int i = 0; i < c; i++)
        {
            s = this[i];
            if (s != null)
            {
                s.ClearScheduledStack();
            }
        }
    }

    /// <summary>
    /// Null is ignored. A structure added twice is stored twice, since hadAssault only tests
    /// membership.
    /// </summary>
    public void addAssault(Structure s)
    {
        if (s != null)
        {
            assaultedCurrentTurn.Add(s);
        }
    }

    public void OnTurnEnd()
    {
        resetAssaults();
    }

    public void resetAssaults()
    {
        assaultedCurrentTurn.Clear();
    }

    public bool hadAssault(Structure s)
    {
        return assaultedCurrentTurn.Contains(s);
    }

    /// <summary>
    /// Returns those of units that sit in the stacks of any given structure, in discovery order,
    /// without modifying the caller's list. Null units are dropped first. Returns null when
    /// structures is null or empty or when units is null. The scan stops as soon as every unit has
    /// been found. Example: units [a, b, c] with a and c stationed in structures gives [a, c].
    /// </summary>
    public static List<Unit> removeUnitsOutside(StructureList structures, List<Unit> units)
    {
        if (!structures || units == null)
            return null;

        List<Unit> lRemoved = new List<Unit>();

        List<Unit> lUnits = new List<Unit>(units);
        lUnits.RemoveAll(u => u == null);

        int countStructures = structures;
        List<Unit> lStackUnits;
        for (int i = 0; i < countStructures; i++)
        {
            Structure s = structures[i];
            if (s != null)
            {
                // Iterates over a snapshot because matched units are removed from lUnits inside
                // the loop.
                lStackUnits = new List<Unit>(lUnits);
                for (int j = 0; j < lStackUnits.Count; j++)
                {
                    Unit u = lStackUnits[j];
                    if (s.Stacks != null && s.Stacks.contains(u))
                    {
                        lUnits.Remove(u);
                        lRemoved.Add(u);
                    }
                }
                if (lUnits.Count == 0)
                    break;
            }
        }
        return lRemoved;
    }

    /// <summary>
    /// A stack list counts as found when its first unit is in some structure's stacks; matching
    /// lists are returned and the input list is left untouched. A null or empty structures gives an
    /// empty result because its implicit int conversion yields 0. A null stacks gives null.
    /// </summary>
    public static List<UnitStackList> removeStacksOutside(StructureList structures, List<UnitStackList> stacks)
    {
        if (stacks == null)
            return null;

        List<UnitStackList> lRemoved = new List<UnitStackList>();

        List<UnitStackList> lStacks = new List<UnitStackList>(stacks);
        lStacks.RemoveAll(e => e == null);
        int countStructures = structures;
        List<UnitStackList> lStackStack;

        for (int i = 0; i < countStructures; i++)
        {
            lStackStack = new List<UnitStackList>(lStacks);
            for (int j = 0; j < lStackStack.Count; j++)
            {
                UnitStackList sl = lStackStack[j];
                Structure s = structures[i];
                if (s != null && s.Stacks.contains(sl.firstUnit))
                {
                    lStacks.Remove(sl);
                    lRemoved.Add(sl);
                }
            }
            if (lStacks.Count == 0)
                break;
        }

        return lRemoved;
    }

    /// <summary>
    /// Returns the structures whose stacks share at least one unit with units. A null or empty
    /// units returns structures itself, unfiltered. An empty structures returns null, and so does
    /// finding no match, because ret starts null and += only creates a list when a structure is
    /// added.
    /// </summary>
    public static StructureList filterStructures(StructureList structures, UnitStack units)
    {
        if (units.isNullOrEmpty())
            return structures;

        if (!structures)
            return null;

        StructureList ret = null;

        for (int i = 0; i < structures; i++)
        {
            Structure s = structures[i];
            if (s != null && !s.Stacks.isNullOrEmpty())
            {
                UnitStack stack = s.Stacks.ToUnitStack();
                if (!stack.isNullOrEmpty() && stack.containsAtLeastOne(units))
                    ret += s;
            }
        }

        return ret;
    }

    /// <summary>
    /// Works like removeUnitsOutside, but membership is tested with Structure.Contains rather than
    /// the stacks. Only a null units or null structures yields null; an empty structures yields an
    /// empty list.
    /// </summary>
    public static List<Unit> filterUnits(StructureList structures, List<Unit> units)
    {
        if (structures == null || units == null)
        {
            return null;
        }
        List<Unit> retFiltered = new List<Unit>();
        List<Unit> lUnits = new List<Unit>(units);
        lUnits.RemoveAll(u => u == null);

        int countStructures = structures;
        List<Unit> lStackUnits;
        for (int i = 0; i < countStructures; i++)
        {
            Structure s = structures[i];
            lStackUnits = new List<Unit>(lUnits);
            for (int j = 0; j < lStackUnits.Count; j++)
            {
                Unit u = lStackUnits[j];
                if (s != null && s.Contains(u))
                {
                    lUnits.Remove(u);
                    retFiltered.Add(u);
                }
            }
            if (lUnits.Count == 0)
                break;
        }
        return retFiltered;
    }
    /// <summary>
    /// Works on copies of the given stack lists, moving each found stack from its copy into a
    /// result list. For every structure that has stacks, it appends one new result list per input
    /// list, so results are grouped by visited structure in input order. Example: two input lists
    /// and three structures with stacks give six result lists, unless every copy empties earlier
    /// and the scan stops.
    /// </summary>
    public static List<UnitStackList> filterStacks(StructureList structures, List<UnitStackList> stacks)
    {
        if (structures == null || stacks == null)
        {
            return null;
        }

        List<UnitStackList> searchList = new List<UnitStackList>();
        stacks.ForEach((UnitStackList sl) => searchList.Add(new UnitStackList(sl)));

        List<UnitStackList> retFiltered = new List<UnitStackList>();

        int countStructures = structures;
        for (int i = 0; i < countStructures; i++)
        {
            Structure s = structures[i];
            if (s != null && !s.Stacks.isNullOrEmpty())
            {
                int count = searchList.Count;
                UnitStackList listToFilter;
                UnitStackList filtered;
                UnitStack stack;

                for (int c = 0; c < count; c++)
                {
                    listToFilter = new UnitStackList(searchList[c]);
                    filtered = new UnitStackList();
                    retFiltered.Add(filtered);

                    for (int j = 0; j < listToFilter.stackCount; j++)
                    {
                        stack = listToFilter[j];
                        if (s.Stacks.contains(stack))
                        {
                            filtered.addStack(stack);
                            searchList[c].removeStack(stack);
                        }
                    }
                }

                if (searchList.All((UnitStackList sl) => sl.stackCount == 0))
                    break;
            }
        }
        return retFiltered;
    }

    /// <summary>
    /// Returns at most one structure, wrapped in a new list: the first whose own stack list is
    /// contained in stacks. Returns null when there is none. An empty stacks returns structures
    /// unchanged.
    /// </summary>
    public static StructureList filterStructures(StructureList structures, List<UnitStackList> stacks)
    {
        if (stacks.isNullOrEmpty())
            return structures;

        if (!structures)
            return null;

        StructureList ret = null;

        for (int i = 0; i < structures; i++)
        {
            Structure struct_i = structures[i];
            if (struct_i != null && !struct_i.Stacks.isNullOrEmpty() && stacks.Contains(struct_i.Stacks))
            {
                ret += struct_i;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Runs the side check of each non-null structure.
    /// </summary>
    public void DebugCheckStructures()
    {
        int c = count;
        Structure s;
        for (int i = 0; i < c; i++)
        {
            s = this[i];
            if (s != null)
            {
                s.DebugCheckSides();
            }
        }
    }
}

/// <summary>
/// Wraps a List&lt;Structure&gt; with null-tolerant indexers and filters that return new lists of
/// the same references. Its operators let a list be tested with if (list), used as a count in
/// loops, and combined with + and -.
/// </summary>
public class StructureList
{
    protected List<Structure> pStructures { get; set; }

    public StructureList()
    {
        pStructures = new List<Structure>();
    }

    public StructureList(Structure structure)
    {
        pStructures = new List<Structure>() { structure };
    }

    public StructureList(List<Structure> structures)
    {
        pStructures = new List<Structure>(structures);
    }

    /// <summary>
    /// Copies references only. A null or empty source gives an empty list.
    /// </summary>
    public StructureList(StructureList structures)
    {
        pStructures = new List<Structure>();
        if (structures)
        {
            pStructures = new List<Structure>(structures.count);
            for (int i = 0, c = structures.count; i < c; i++)
            {
                pStructures.Add(structures[i]);
            }
        }
    }

    /// <summary>
    /// Returns a fresh copy, so changes to it do not touch this list.
    /// </summary>
    public List<Structure> toList
    {
        get
        {
            if (pStructures == null)
                return null;
            return new List<Structure>(pStructures);
        }
    }
    public int count
    {
        get
        {
            if (pStructures != null)
            {
                return pStructures.Count;
            }
            return 0;
        }
    }
    public bool contains(Structure structure)
    {
        return pStructures.Contains(structure);
    }

    public int removeAll(Predicate<Structure> match)
    {
        return pStructures.RemoveAll(match);
    }

    /// <summary>
    /// GetByIndex
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public Structure this[int index]
    {
        get
        {
            if (index < 0 || index >= count)
                return null;
            return pStructures[index];
        }
        set
        {
            if (index < 0 || index >= count)
                return;
            pStructures[index] = value;
        }
    }

    /// <summary>
    /// Linear search by id that skips null entries; the first match wins and an unknown id reads as
    /// null. The setter replaces the first entry with that id and ignores unknown ids.
    /// </summary>
    public Structure this[Guid id]
    {
        get
        {
            for (int i = 0, c = count; i < c; i++)
            {
                if (pStructures[i] != null && pStructures[i].id == id)
                {
                    return pStructures[i];
                }
            }
            return null;
        }
        set
        {
            for (int i = 0, c = count; i < c; i++)
            {
                if (pStructures[i].id == id)
                {
                    pStructures[i] = value;
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Returns the first structure whose name matches exactly. The setter replaces that same entry
    /// and does nothing if none matches.
    /// </summary>
    public Structure this[string name]
    {
        get
        {
            int c = count;
            Structure s = null;
            for (int i = 0; i < c; i++)
            {
                s = pStructures[i];
                if (s != null && s.name == name)
                {
                    return pStructures[i];
                }
            }
            return null;
        }
        set
        {
            int c = count;
            Structure s = null;
            for (int i = 0; i < c; i++)
            {
                s = pStructures[i];
                if (s != null && s.name == name)
                {
                    pStructures[i] = value;
                    return;
                }
            }
        }
    }

    public void reverse()
    {
        pStructures.Reverse();
    }

    public StructureList clone()
    {
        return new StructureList(this);
    }

    /// <summary>
    /// implicit operator, if( uA )...
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    public static implicit operator bool(StructureList x)
    {
        // True only for a non-null list with at least one entry, which lets if (list) and !list
        // guard against null and empty at once.
        return x != null && x.count != 0;
    }

    /// <summary>
    /// implicit operator, while(x < 10)
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    public static implicit operator int(StructureList x)
    {
        // A null list converts to 0, so loops such as i < structures run zero times.
        return x?.count ?? 0;
    }

    /// <summary>
    /// ==
    /// </summary>
    /// <param name="uA"></param>
    /// <param name="uB"></param>
    /// <returns></returns>
    public static bool operator ==(StructureList uA, StructureList uB)
    {
        if (ReferenceEquals(uA, uB))
        {
            return true;
        }

        if (((object)uA == null) || ((object)uB == null))
        {
            return false;
        }
        // Lists are equal when both hold the same number of structures with the same ids in the
        // same order. Example: [A, B] and [B, A] are not equal.
        if (uA.count != uB.count)
            return false;

        for (int i = 0, c = uA.count; i < c; i++)
        {
            if (uA[i].id != uB[i].id)
                return false;
        }
        return true;
    }
    /// <summary>
    /// ==
    /// </summary>
    /// <param name="uA"></param>
    /// <param name="uB"></param>
    /// <returns></returns>
    public static bool operator ==(List<Structure> uA, StructureList uB)
    {
        if (ReferenceEquals(uA, uB))
        {
            return true;
        }

        if (((object)uA == null) || ((object)uB == null))
        {
            return false;
        }
        if (uA.Count != uB.count)
            return false;

        for (int i = 0, c = uA.Count; i < c; i++)
        {
            if (uA[i].id != uB[i].id)
                return false;
        }
        return true;
    }
    /// <summary>
    /// !=
    /// </summary>
    /// <param name="uA"></param>
    /// <param name="uB"></param>
    /// <returns></returns>
    public static bool operator !=(StructureList uA, StructureList uB)
    {
        return !(uA == uB);
    }
    /// <summary>
    /// !=
    /// </summary>
    /// <param name="uA"></param>
    /// <param name="uB"></param>
    /// <returns></returns>
    public static bool operator !=(List<Structure> uA, StructureList uB)
    {
        return !(uA == uB);
    }
    /// <summary>
    /// +
    /// </summary>
    /// <param name="uA"></param>
    /// <param name="uB"></param>
    /// <returns></returns>
    public static StructureList operator +(StructureList uA, StructureList uB)
    {
        // Adds into uA itself and returns it. Only a null uA leads to a new list, which is why ret
        // += s works when ret starts null.
        if (uB)
        {
            if (uA == null)
                uA = new StructureList();

            uA.add(uB);
        }
        return uA;
    }
    /// <summary>
    /// +
    /// </summary>
    /// <param name="uA"></param>
    /// <param name="uB"></param>
    /// <returns></returns>
    public static StructureList operator +(StructureList uA, Structure uB)
    {
        if (uB != null)
        {
            if (uA == null)
                uA = new StructureList();

            uA.add(uB);
        }
        return uA;
    }
    /// <summary>
    /// +
    /// </summary>
    /// <param name="uA"></param>
    /// <param name="uB"></param>
    /// <returns></returns>
    public static StructureList operator +(StructureList uA, List<Structure> uB)
    {
        if (uB.isNotEmpty())
        {
            if (uA == null)
                uA = new StructureList();

            uA.add(uB);
        }
        return uA;
    }

    /// <summary>
    /// -
    /// </summary>
    /// <param name="uA"></param>
    /// <param name="uB"></param>
    /// <returns></returns>
    public static StructureList operator -(StructureList uA, Structure uB)
    {
        // Removes from uA in place. A null or empty uA, or a null uB, returns uA unchanged.
        if (uB != null && uA)
        {
            uA.remove(uB);
        }
        return uA;
    }
    /// <summary>
    /// -
    /// </summary>
    /// <param name="uA"></param>
    /// <param name="uB"></param>
    /// <returns></returns>
    public static StructureList operator -(StructureList uA, StructureList uB)
    {
        if (uB && uA)
        {
            uA.remove(uB);
        }
        return uA;
    }

    /// <summary>
    /// Equals
    /// </summary>
    /// <param name="u"></param>
    /// <returns></returns>
    public override bool Equals(object u)
    {
        if (u == null)
            return false;

        // Casts to StructureList and compares ids in order through the List<Structure>,
        // StructureList operator.
        return pStructures == (StructureList)u;
    }

    /// <summary>
    /// GetHashCode
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
        return pStructures.GetHashCode();
    }

    public Structure structureAtIndex(int index)
    {
        return this[index];
    }

    public StructureList add(Structure structure)
    {
        if (structure == null)
            return this;

        if (pStructures == null)
        {
            pStructures = new List<Structure>();
        }
        pStructures.Add(structure);
        return this;
    }

    public StructureList add(List<Structure> structures)
    {
        if (structures.isNullOrEmpty())
            return this;

        if (pStructures == null)
        {
            pStructures = new List<Structure>();
        }
        pStructures.AddRange(structures);
        return this;
    }

    public StructureList add(StructureList structures)
    {
        if (structures.isNullOrEmpty())
            return this;

        if (pStructures == null)
        {
            pStructures = new List<Structure>();
        }
        pStructures.AddRange(structures.toList);
        return this;
    }

    public bool remove(Structure structure)
    {
        return pStructures.Remove(structure);
    }

    public bool remove(StructureList structList)
    {
        if (!structList)
        {
            return false;
        }
        bool ret = false;
        // Removes one occurrence for each entry of structList, working backwards. Returns true if
        // any removal succeeded.
        for (int i = (int)structList - 1; i >= 0; --i)
        {
            ret |= remove(structList[i]);
        }
        return ret;
    }

    public void reset()
    {
        pStructures.Clear();
    }

    /// <summary>
    /// Returns the first structure whose stacks contain the unit, or null.
    /// </summary>
    public Structure withUnit(Unit unit)
    {
        if (unit == null)
            return null;
        for (int i = 0; i < count; i++)
        {
            if (this[i].Stacks != null && this[i].Stacks.contains(unit))
            {
                return this[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A null nation gives an empty list here and in withoutNation, just as a null side does in
    /// withNationSide and withoutNationSide. Each filter returns a new list of the same references.
    /// </summary>
    public StructureList withNation(Nation nation)
    {
        StructureList ret = new StructureList();
        if (nation == null)
            return ret;
        for (int i = 0, c = count; i < c; i++)
        {
            if (pStructures[i].Nation == nation)
                ret.add(pStructures[i]);
        }
        return ret;
    }

    public StructureList withNationSide(NationSide nationSide)
    {
        StructureList ret = new StructureList();
        if (pStructures == null || nationSide == null)
        {
            return ret;
        }

        for (int i = 0, c = count; i < c; i++)
        {
            if (nationSide.contains(pStructures[i].Nation))
                ret.add(pStructures[i]);
        }
        return ret;
    }

    public StructureList withoutNationSide(NationSide nationSide)
    {
        StructureList ret = new StructureList();
        if (pStructures == null || nationSide == null)
        {
            return ret;
        }

        for (int i = 0, c = count; i < c; i++)
        {
            if (!nationSide.contains(pStructures[i].Nation))
                ret.add(pStructures[i]);
        }
        return ret;
    }

    /// <summary>
    /// Collects the structures that have no owning nation.
    /// </summary>
    public StructureList withNoSide()
    {
        StructureList ret = new StructureList();

        for (int i = 0, c = count; i < c; i++)
        {
            if (pStructures[i].Nation == null)
                ret.add(pStructures[i]);
        }
        return ret;
    }

    public StructureList withoutNation(Nation nation)
    {
        StructureList ret = new StructureList();
        if (nation == null)
            return ret;
        for (int i = 0, c = count; i < c; i++)
        {
            if (pStructures[i].Nation != nation)
                ret.add(pStructures[i]);
        }
        return ret;
    }

    public StructureList withSiege(bool withModificators = true)
    {
        StructureList ret = new StructureList();
        for (int i = 0, c = count; i < c; i++)
        {
            if (pStructures[i].HasSiege(withModificators))
                ret.add(pStructures[i]);
        }
        return ret;
    }


    public StructureList withPort()
    {
        StructureList ret = new StructureList();
        for (int i = 0, c = count; i < c; i++)
        {
            if (pStructures[i].IsPort)
                ret.add(pStructures[i]);
        }
        return ret;
    }

    public StructureList withAirport()
    {
        StructureList ret = new StructureList();
        for (int i = 0, c = count; i < c; i++)
        {
            if (pStructures[i].IsAirport)
                ret.add(pStructures[i]);
        }
        return ret;
    }
}
