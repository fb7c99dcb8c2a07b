/*
 * Models one pending arrival of units on the map and decides whether and where it can land; the
 * arrival is either scheduled for a turn or produced by a game event. Constructors turn event
 * effects into a unit list plus a destination kind. The static CreateTeleportations and CreateTp
 * helpers instead split units by side, nation and move domain, build teleporting arrivals and push
 * units with nowhere to go into the caller's ref destroy list. A caller runs CanBeApplied first,
 * which checks the conditions and caches suitable regions or structures. It then calls
 * GetUnitRequest and GetDestinationRequest to build or auto-resolve the selections, and finally
 * reads GetDestinationRegion, GetDestinationStructure or GetDestinationStack. ToDictionary and
 * FromDictionary save and load the arrival, and UpdateIdModels then swaps the loaded id-only
 * placeholders for live scenario objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Reinforcement
{
    /// <summary>
    /// Optional arrival conditions. When a flag is on, CanBeApplied rejects the arrival unless the
    /// value falls inside the inclusive min/max pair. For tension this is the scenario's tension
    /// index; for victory points it is the current player's total. These conditions are set only by
    /// FromDictionary or copied from another arrival.
    /// </summary>
    private bool victoryPointsCondition;
    /// <summary>
    /// With controlCondition on, controllingSide must be known. The regions of controlledZone and
    /// the structures in controlledStructures are then counted for that side, and
    /// numRegionsToControl and numStructuresToControl choose how each count is judged. The min/max
    /// pairs matter only for InRange.
    /// </summary>
    private bool controlCondition;
    private int minTensionIndex;
    private int maxTensionIndex;
    private int minVictoryPoints;
    private int maxVictoryPoints;
    private NationSide controllingSide;
    private Nation controllingNation;
    private MapZone controlledZone;
    private ConditionOptionsOperator numRegionsToControl;
    private int minRegionsControlled;
    private int maxRegionsControlled;
    private List<Structure> controlledStructures;
    private ConditionOptionsOperator numStructuresToControl;
    private int minStructuresControlled;
    private int maxStructuresControlled;
    /// <summary>
    /// Result of the last CanBeApplied call. Each call resets it to false first.
    /// GetDestinationRequest returns null while it is false, so CanBeApplied must run before any
    /// destination request is built.
    /// </summary>
    private bool canBeApplied;
    /// <summary>
    /// Readonly, so only constructors set it. The region and structure list constructors take the
    /// passed value only when teleport is true; the unit-target constructor takes it in every case.
    /// </summary>
    private readonly bool destroyRejectedUnits;
    /// <summary>
    /// Kind of event behind evt, kept in step by the evt setter. ToDictionary saves it, and
    /// UpdateIdModels uses it to choose between the scenario's event and card lookups.
    /// </summary>
    private GameEventType pEventType;
    private AbstractGameEvent pEvent;
    /// <summary>
    /// Destinations that passed the checks in the last CanBeApplied call, for OnUserChoosenRegion
    /// and OnSpecifiedStructure. GetDestinationRequest builds its choices from these, not from
    /// destRegions or destStructures.
    /// </summary>
    private RegionList suitableRegions;
    private StructureList suitableStructures;
    /// <summary>
    /// GetDestinationRequest builds the region, stack and structure requests. The unit request
    /// comes from the enter-play constructor or from FromDictionary. The GetDestination methods and
    /// actualUnits read the selections back; of all the requests, only unitRequest is saved by
    /// ToDictionary.
    /// </summary>
    private RegionSelectionRequest regionRequest;
    private StackSelectionRequest stackRequest;
    private StructureSelectionRequest structureRequest;
    private UnitSelectionRequest unitRequest;

    public NationSide side { get; protected set; }

    public int turnNumber { get; protected set; }

    public int replacements { get; protected set; }
    /// <summary>
    /// Any positive count marks a replacements entry. CanBeApplied accepts it after the side and
    /// turn checks without looking at units or destinations, and FromDictionary stops reading right
    /// after the count.
    /// </summary>
    public bool isReplacements { get { return replacements > 0; } }

    public List<Unit> units { get; protected set; }

    /// <summary>
    /// Saved under the key initiallyReduced. The revive constructor fills it from the effect's
    /// reduced flag, the enter-play constructor from the effect's initiallyAltered.
    /// </summary>
    public bool initiallyAltered { get; protected set; }
    public Unit targetLeader { get; protected set; }
    public Unit targetUnit { get; protected set; }
    /// <summary>
    /// replaceTarget and onlyWithTarget are taken from an effect or from saved data only when a
    /// target unit or leader is present. With onlyWithTarget set, CanBeApplied fails whenever the
    /// target is not found in any region.
    /// </summary>
    public bool replaceTarget { get; protected set; }
    public bool onlyWithTarget { get; protected set; }

    public ReinforcementDestination destType { get; protected set; }
    public Region destRegion { get; protected set; }
    public StructureList destStructures { get; protected set; }
    public string destArea { get; protected set; }
    public RegionList destRegions { get; protected set; }
    /// <summary>
    /// Regions of every area listed in the enter-play effect's biggestStackExclusionAreas, merged
    /// into one list. The copy constructor does not carry it over.
    /// </summary>
    public RegionList biggestStackExclusionRegions { get; private set; }
    public Nation destNation { get; protected set; }

    public ChoiceType destChoice { get; protected set; }
    public bool ifRegionControlled { get; protected set; }
    public bool ifRegionHasStructure { get; protected set; }
    public bool destMustBeSupplied { get; protected set; }
    public bool destMustBeEnnemyFree { get; protected set; }
    public StructureTypeCondOption structureType { get; protected set; }
    public bool arrivesInRegionStructure { get; protected set; }
    public bool tensionIndexCondition { get; protected set; }
    /// <summary>
    /// Teleporting arrivals skip the turn check in CanBeApplied. In actualUnits they keep units
    /// already on the map, and GetUnitRequest keeps only those units. They are the only arrivals
    /// CanBeApplied lets go IntoSpecifiedUnit.
    /// </summary>
    public bool teleport { get; private set; }
    public bool respectStackingRule { get; private set; }
    /// <summary>
    /// Setting evt also records its kind: Card, ScenarioEvent, or None for null or any other event
    /// class. This keeps pEventType matching whatever was last assigned here.
    /// </summary>
    public AbstractGameEvent evt
    {
        get
        {
            return pEvent;
        }
        private set
        {
            pEvent = value;
            if (value != null)
            {
                pEventType = value is Card ? GameEventType.Card : value is ScenarioEvent ? GameEventType.ScenarioEvent : GameEventType.None;
            }
            else
            {
                pEventType = GameEventType.None;
            }

        }
    }

    public GameEventEffect eventEffect { get; private set; }
    public bool additional { get; private set; }

    /// <summary>
    /// Effect id copied from another arrival or read from saved data. UpdateIdModels resolves
    /// eventEffect from it only when it is not empty. The constructors that take an effect set
    /// eventEffect directly and leave this id empty.
    /// </summary>
    private Guid eventEffectId = Guid.Empty;

    /// <summary>
    /// Puts every member in its empty state: no side, units, event or destination, every condition
    /// off, and AllOptions for both control counts. The copy constructor chains here, so anything
    /// it does not copy keeps these values.
    /// </summary>
    public Reinforcement()
    {
        additional = false;
        canBeApplied = false;
        arrivesInRegionStructure = false;
        evt = null;
        eventEffect = null;
        controlCondition = false;
        controlledStructures = null;
        controlledZone = null;
        controllingNation = null;
        controllingSide = null;
        destArea = "";
        destChoice = ChoiceType.NoChoice;
        destMustBeEnnemyFree = false;
        destMustBeSupplied = false;
        destNation = null;
        destRegion = null;
        destRegions = null;
        destStructures = null;
        destType = ReinforcementDestination.None;
        destroyRejectedUnits = false;
        ifRegionControlled = false;
        ifRegionHasStructure = false;
        initiallyAltered = false;
        maxRegionsControlled = 0;
        maxStructuresControlled = 0;
        maxTensionIndex = 0;
        maxVictoryPoints = 0;
        minRegionsControlled = 0;
        minStructuresControlled = 0;
        minTensionIndex = 0;
        minVictoryPoints = 0;
        numRegionsToControl = ConditionOptionsOperator.AllOptions;
        numStructuresToControl = ConditionOptionsOperator.AllOptions;
        onlyWithTarget = false;
        pEvent = null;
        pEventType = GameEventType.None;
        regionRequest = null;
        replacements = 0;
        replaceTarget = false;
        side = null;
        stackRequest = null;
        structureRequest = null;
        structureType = StructureTypeCondOption.None;
        suitableRegions = null;
        suitableStructures = null;
        targetLeader = null;
        targetUnit = null;
        teleport = false;
        tensionIndexCondition = false;
        turnNumber = 0;
        unitRequest = null;
        units = null;
        victoryPointsCondition = false;
    }

    /// <summary>
    /// Copies another arrival. Units, regions, side, event, effect and the unit request object are
    /// shared with the source. The units, region, structure and controlled-structure lists and the
    /// controlled zone are rebuilt, so trimming the copy's lists, as KeepUnitsForDomain does,
    /// leaves the source intact. The region, stack and structure requests are not copied, so no
    /// destination pick carries over. A null source yields a default arrival.
    /// </summary>
    public Reinforcement(Reinforcement reinf) : this()
    {
        if (reinf == null)
            return;
        additional = reinf.additional;
        arrivesInRegionStructure = reinf.arrivesInRegionStructure;
        evt = reinf.evt;
        eventEffect = reinf.eventEffect;

        destArea = reinf.destArea;
        destChoice = reinf.destChoice;
        destMustBeEnnemyFree = reinf.destMustBeEnnemyFree;
        destNation = reinf.destNation;
        destRegion = reinf.destRegion;
        replaceTarget = reinf.replaceTarget;
        suitableRegions = !reinf.suitableRegions ? null : new RegionList(reinf.suitableRegions);
        canBeApplied = reinf.canBeApplied;
        eventEffectId = reinf.eventEffectId;
        controlCondition = reinf.controlCondition;
        controlledStructures = reinf.controlledStructures == null ? null : new List<Structure>(reinf.controlledStructures);
        controlledZone = reinf.controlledZone == null ? null : new MapZone(reinf.controlledZone);
        controllingNation = reinf.controllingNation;
        controllingSide = reinf.controllingSide;
        destMustBeSupplied = reinf.destMustBeSupplied;
        destRegions = !reinf.destRegions ? null : new RegionList(reinf.destRegions);
        destStructures = !reinf.destStructures ? null : new StructureList(reinf.destStructures);
        destType = reinf.destType;
        destroyRejectedUnits = reinf.destroyRejectedUnits;
        ifRegionControlled = reinf.ifRegionControlled;
        ifRegionHasStructure = reinf.ifRegionHasStructure;
        initiallyAltered = reinf.initiallyAltered;
        maxRegionsControlled = reinf.maxRegionsControlled;
        maxStructuresControlled = reinf.maxStructuresControlled;
        maxTensionIndex = reinf.maxTensionIndex;
        maxVictoryPoints = reinf.maxVictoryPoints;
        minRegionsControlled = reinf.minRegionsControlled;
        minStructuresControlled = reinf.minStructuresControlled;
        minTensionIndex = reinf.minTensionIndex;
        minVictoryPoints = reinf.minVictoryPoints;
        numRegionsToControl = reinf.numRegionsToControl;
        numStructuresToControl = reinf.numStructuresToControl;
        onlyWithTarget = reinf.onlyWithTarget;
        replacements = reinf.replacements;
        side = reinf.side;
        structureType = reinf.structureType;
        suitableStructures = !reinf.suitableStructures ? null : new StructureList(reinf.suitableStructures);
        targetLeader = reinf.targetLeader;
        targetUnit = reinf.targetUnit;
        teleport = reinf.teleport;
        tensionIndexCondition = reinf.tensionIndexCondition;
        turnNumber = reinf.turnNumber;
        unitRequest = reinf.unitRequest;
        units = reinf.units == null ? null : new List<Unit>(reinf.units);
        victoryPointsCondition = reinf.victoryPointsCondition;
    }

    /// <summary>
    /// Arrival from a transporter effect: the transporters plus any escort units, sent either to a
    /// player-chosen region or to one of the effect's structures. Null arguments, or a destination
    /// of another location type, end construction early. The turn, event and additional flag are
    /// then never set.
    /// </summary>
    public Reinforcement(AddUnitTransporterEffect effect, int turn, RegionController rc, AbstractGameEvent evt)
    {
        if (effect == null || evt == null || rc == null)
            return;

        side = effect.side;
        units = new List<Unit>(effect.Transporters);
        if (ListUtil.isNotEmpty<Unit>(effect.escort))
            units.AddRange(effect.escort);
        // Regions resolves the effect's destination for this side as OnUserChoosenRegion.
        // Structures resolves it through the region controller as OnSpecifiedStructure.
        switch (effect.destination.type)
        {
            case LocationType.Regions:
                this.destType = ReinforcementDestination.OnUserChoosenRegion;
                this.destRegions = effect.destination.regions(this.side);
                break;
            case LocationType.Structures:
                this.destType = ReinforcementDestination.OnSpecifiedStructure;
                this.destStructures = effect.destination.structures(this.side, rc);
                break;
            default:
                return;
        }
        this.turnNumber = turn;
        this.teleport = false;
        this.evt = evt;
        this.eventEffect = effect;
        this.additional = true;
    }
    /// <summary>
    /// Teleport into a transporting unit. CanBeApplied later requires teleport to be true and
    /// destUnit to have transportable domains, so CreateTp passes teleport as true.
    /// </summary>
    public Reinforcement(NationSide side, UnitStack units, Unit destUnit, int turn, AbstractGameEvent evt, bool teleport = false, bool destroyRejectedUnits = false)
    {
        if (units == null)
            return;

        this.side = side;
        this.units = units.ToList();
        this.destType = ReinforcementDestination.IntoSpecifiedUnit;
        this.destChoice = ChoiceType.NoChoice;
        this.targetUnit = destUnit;
        this.turnNumber = turn;
        this.teleport = teleport;
        this.destroyRejectedUnits = destroyRejectedUnits;
        this.evt = evt;
        this.eventEffect = null;
        this.additional = true;
    }

    /// <summary>
    /// Arrival onto one of several structures, with a player choice. destroyRejectedUnits is kept
    /// only for teleports and otherwise stays false.
    /// </summary>
    public Reinforcement(NationSide side, UnitStack units, StructureList structures, int turn, AbstractGameEvent evt, bool teleport = false, bool destroyRejectedUnits = false)
    {
        if (units == null)
            return;

        this.side = side;
        this.units = units.ToList();
        this.destType = ReinforcementDestination.OnSpecifiedStructure;
        this.destStructures = structures;
        this.destChoice = ChoiceType.PlayerChoice;
        this.turnNumber = turn;
        this.teleport = teleport;
        if (this.teleport)
            this.destroyRejectedUnits = destroyRejectedUnits;
        this.evt = evt;
        this.eventEffect = null;
        this.additional = true;
    }

    /// <summary>
    /// A one-region list becomes a fixed OnSpecifiedRegion destination, and any other count becomes
    /// OnUserChoosenRegion over a new list. For example, [A] sets destRegion to A, while [A, B, C]
    /// offers three regions. An empty list also takes the second path, and CanBeApplied then
    /// rejects it because destRegions has no entries.
    /// </summary>
    public Reinforcement(NationSide side, UnitStack units, RegionList regions, int turn, AbstractGameEvent evt, bool teleport = false, bool destroyRejectedUnits = false)
    {
        if (units == null || regions == null)
            return;

        this.side = side;
        this.units = units.ToList();
        if (regions.Count == 1)
        {
            this.destType = ReinforcementDestination.OnSpecifiedRegion;
            this.destRegion = regions[0];
        }
        else
        {
            this.destType = ReinforcementDestination.OnUserChoosenRegion;
            this.destRegions = new RegionList(regions);
        }
        this.destChoice = ChoiceType.PlayerChoice;
        this.turnNumber = turn;
        this.teleport = teleport;
        if (this.teleport)
            this.destroyRejectedUnits = destroyRejectedUnits;
        this.evt = evt;
        this.eventEffect = null;
        this.additional = true;
    }

    /// <summary>
    /// Revive effect. Of the effect's targets, only units the stack reports as reconstructible come
    /// back, keeping the effect's reduced flag. The side comes from the effect's own event rather
    /// than from evt. The target is stored as leader or unit by category. The destination is either
    /// a fixed region or a structure list built from the effect's single destination structure;
    /// other location types leave it unset.
    /// </summary>
    public Reinforcement(ReviveUnitsEffect ru, int turn, AbstractGameEvent evt)
    {
        if (ru == null)
            return;
        this.evt = evt;
        this.eventEffect = ru;
        this.additional = true;
        this.side = ru.evt.Side;
        this.turnNumber = turn;
        this.units = new UnitStack(ru.targets as List<Unit>).reconstructibleUnits().ToList();
        this.initiallyAltered = ru.reduced;
        this.teleport = false;
        this.destChoice = ChoiceType.PlayerChoice;

        if (ru.targetUnit != null)
        {
            if (ru.targetUnit.Category == UnitCategoryType.Leader)
                this.targetLeader = ru.targetUnit;
            else
                this.targetUnit = ru.targetUnit;
            this.replaceTarget = ru.replaceTarget;
            this.onlyWithTarget = ru.onlyWithTarget;
        }

        if (ru.destination != null)
        {
            switch (ru.destination.type)
            {
                case LocationType.Regions:
                    this.destRegion = ru.destRegion;
                    this.destType = ReinforcementDestination.OnSpecifiedRegion;
                    break;
                case LocationType.Structures:
                    this.destStructures = new StructureList(ru.destStructure);
                    this.destType = ReinforcementDestination.OnSpecifiedStructure;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Enter-play effect. The arriving units are the selected units not yet on the map, and the
    /// turn is the scenario's current turn. side and units must be assigned before the choice check
    /// below: actualUnits filters units by this.side, and with unitRequest still null it reads from
    /// units.
    /// </summary>
    public Reinforcement(UnitsEnterPlayEffect uep, NationSide side, ScenarioController sc, AbstractGameEvent evt)
    {
        if (uep == null || sc == null || evt == null)
            return;

        this.evt = evt;
        this.eventEffect = uep;
        this.additional = true;
        this.side = side;
        this.turnNumber = sc.Current.currentTurn;
        this.units = uep.unitSelection != null ? uep.unitSelection.units().withoutStatus(UnitStatusType.On_Map).ToList() : null;
        this.initiallyAltered = uep.initiallyAltered;
        this.teleport = false;
        if (uep.targetUnit != null)
        {
            if (uep.targetUnit.Category == UnitCategoryType.Leader)
            {
                this.targetLeader = uep.targetUnit;
                this.targetUnit = null;
            }
            else
            {
                this.targetUnit = uep.targetUnit;
                this.targetLeader = null;
            }
            this.replaceTarget = uep.replaceUnit;
            this.onlyWithTarget = uep.onlyWithTarget;
        }
        // A unit request is created only for a valid PlayerChoice that needsChoice for the current
        // count of arriving units, bounded by the effect's min and max. RandomChoice is resolved
        // later by MakeRandomUnitChoice.
        if (uep.targetChoice != null && uep.targetChoice.isValid && uep.targetChoice.needsChoice(this.actualUnits.count) && uep.targetChoice.type == ChoiceType.PlayerChoice)
        {
            var eventDescKey = this.GetRequestTitle();
            this.unitRequest = new UnitSelectionRequest(null,
                                                        this.actualUnits.ToList(),
                                                        this.side,
                                                        uep.targetChoice.minNumber,
                                                        uep.targetChoice.maxNumber,
                                                        UserSelectionRequest.getRequestMessage(eventDescKey, "Reinforcements_SelectArrivingUnits"));
        }
        this.destType = uep.destinationType;
        this.destChoice = uep.destChoice;
        // A named area is expanded into its current regions as the list of possible destinations.
        if (!String.IsNullOrEmpty(uep.destArea))
            this.destRegions = sc.Regions.regionsForArea(uep.destArea);

        if (ListUtil.isNotEmpty<string>(uep.biggestStackExclusionAreas))
        {
            biggestStackExclusionRegions = new RegionList();
            foreach (string area in uep.biggestStackExclusionAreas)
            {
                biggestStackExclusionRegions.add(sc.Regions.regionsForArea(area));
            }
        }

        this.destRegion = uep.destRegion;
        this.destStructures = uep.destStructures;
        this.ifRegionControlled = uep.ifRegionControlled;
        this.ifRegionHasStructure = uep.ifRegionHasStructure;
        this.structureType = uep.structureType;
        this.arrivesInRegionStructure = uep.arrivesInRegionStructure;
        this.destMustBeSupplied = uep.destMustBeSupplied;
        this.destMustBeEnnemyFree = uep.destMustBeEnnemyFree;
    }

    /// <summary>
    /// True only when the arrival comes from an effect whose target choice is valid, is
    /// RandomChoice, and needsChoice for the current number of arriving units.
    /// </summary>
    public bool NeedsRandomUnitChoice()
    {
        return this.eventEffect != null && this.eventEffect.targetChoice != null && this.eventEffect.targetChoice.isValid && this.eventEffect.targetChoice.needsChoice(this.actualUnits.count) && this.eventEffect.targetChoice.type == ChoiceType.RandomChoice;
    }

    /// <summary>
    /// Replaces units with the random subset picked by the effect's target choice from actualUnits.
    /// The next call sees the reduced count in needsChoice.
    /// </summary>
    public void MakeRandomUnitChoice()
    {
        if (!this.NeedsRandomUnitChoice())
            return;
        this.units = this.eventEffect.targetChoice.selectRandomItems<Unit>(this.actualUnits.ToList());
    }

    /// <summary>
    /// Teleports air units back to the host they last left. Only units whose main move domain is
    /// Air are considered; other units in the input are neither teleported nor destroyed. Returns
    /// null for null input or when no air unit is present, and otherwise a list that may be empty.
    /// unitsToDestroy is created when null, but only after the input null check.
    /// </summary>
    public static List<Reinforcement> CreateTeleportationsToBase(UnitStack units, bool destroyRejectedUnits, AbstractGameEvent evt, ScenarioController sc, ref UnitStackList unitsToDestroy)
    {
        if (units == null || sc == null)
        {
            return null;
        }
        if (unitsToDestroy == null)
            unitsToDestroy = new UnitStackList();
        UnitStack unitsToTp = units.withMainMoveDomain(DomainType.Air);

        if (unitsToTp.count == 0)
        {
            return null;
        }
        Dictionary<Structure, UnitStack> captiveUnits = new Dictionary<Structure, UnitStack>();
        Dictionary<Unit, UnitStack> transportedUnits = new Dictionary<Unit, UnitStack>();
        int count = unitsToTp.count;
        Unit u;
        // Sorts each air unit by its last host. No host sends it to destruction; a Unit host
        // groups it by transporter; a Structure host groups it by structure; any other host type
        // destroys it. Units still inside their host join no group.
        for (int i = 0; i < count; i++)
        {
            u = unitsToTp[i];

            if (u.LastHost == null)
            {
                unitsToDestroy.addUnit(u);
            }
            else
            {
                if (!u.InsideHost)
                {
                    if (u.LastHost is Unit)
                    {
                        Unit Transporter = u.LastHost as Unit;
                        if (transportedUnits.ContainsKey(Transporter))
                            transportedUnits[Transporter].addUnit(u);
                        else
                            transportedUnits[Transporter] = new UnitStack(u);
                        continue;
                    }

                    if (u.LastHost is Structure)
                    {
                        Structure structure = u.LastHost as Structure;
                        if (captiveUnits.ContainsKey(structure))
                            captiveUnits[structure].addUnit(u);
                        else
                            captiveUnits[structure] = new UnitStack(u);
                        continue;
                    }
                    unitsToDestroy.addUnit(u);
                }
            }
        }
        List<Reinforcement> reinforcements = new List<Reinforcement>();

        // Every group is filtered per side before CreateTp, because each arrival needs a side that
        // owns its units. With two sides and three transporters that makes six calls; calls with
        // no units of that side return an empty list.
        if (!DictionaryUtil.isNullOrEmpty(transportedUnits))
        {
            count = sc.NationSides.count;
            for (int i = 0; i < count; i++)
            {
                NationSide ns = sc.NationSides[i];
                foreach (Unit transporter in transportedUnits.Keys)
                {
                    reinforcements.AddRange(CreateTp(transportedUnits[transporter].withSide(ns), transporter, ns, sc, destroyRejectedUnits, evt, ref unitsToDestroy));
                }
            }
        }

        if (!DictionaryUtil.isNullOrEmpty(captiveUnits))
        {
            count = sc.NationSides.count;
            for (int i = 0; i < count; i++)
            {
                NationSide ns = sc.NationSides[i];
                foreach (Structure structure in captiveUnits.Keys)
                {
                    reinforcements.AddRange(CreateTp(captiveUnits[structure].withSide(ns), new StructureList(structure), ns, sc, destroyRejectedUnits, evt, ref unitsToDestroy));
                }
            }
        }
        return reinforcements;
    }

    /// <summary>
    /// Sends units home to their nation. Per nation, units are split by move domain. Air and Space
    /// stacks go to the nation's main airport, Land stacks to its capital region, and Sea stacks to
    /// its main port. Units with no move domain are destroyed. Null nations, and nations without a
    /// side in the scenario, are skipped, and their units are left untouched.
    /// </summary>
    public static List<Reinforcement> CreateTeleportationsToCapital(UnitStack unitsToTp, bool destMustBeControlled, bool destroyRejectedUnits, AbstractGameEvent evt, ScenarioController sc, ref UnitStackList unitsToDestroy)
    {
        List<Reinforcement> reinforcements = new List<Reinforcement>();
        if (unitsToDestroy == null)
            unitsToDestroy = new UnitStackList();
        if (!unitsToTp.isNullOrEmpty())
        {

            List<Nation> nations = unitsToTp.nations;
            for (int i = 0; i < nations.Count; i++)
            {
                Nation n = nations[i];
                if (n == null)
                    continue;
                UnitStack ns = unitsToTp.withNation(n);
                if (ns.isNullOrEmpty())
                    continue;
                NationSide side = sc.NationSides.sideFor(n);
                if (side == null)
                    continue;
                UnitStackList nsPool = ns.splitByMoveDomain();
                UnitStackList destroyStacksPool = new UnitStackList();
                // destroyStacksPool is cleared for each domain stack so every CreateTp call
                // reports only its own rejects, which are then merged into unitsToDestroy.
                for (int j = 0; j < nsPool.stackCount; j++)
                {
                    UnitStack u = nsPool[j];
                    DomainType domain = u.mainMoveDomain;
                    destroyStacksPool.Clear();
                    switch (domain)
                    {
                        case DomainType.Air:
                        case DomainType.Space:
                            reinforcements.AddRange(CreateTp(u, new StructureList().add(n.mainAirport), side, sc, destroyRejectedUnits, evt, ref destroyStacksPool));
                            unitsToDestroy.addStack(destroyStacksPool);
                            break;
                        case DomainType.Land:
                            // The capital must exist, be held by the units' side when
                            // destMustBeControlled is set, and accept the stack. Otherwise the
                            // whole land stack is destroyed without any other region being tried.
                            if (n.capital == null || (destMustBeControlled && n.capital.nationSide != side) || n.capital.accept(u, side, false, out _, false) != RegionState.MoveSelectedPass)
                            {
                                unitsToDestroy.addStack(u);
                                break;
                            }
                            reinforcements.AddRange(CreateTp(u, new RegionList().add(n.capital), side, sc, destroyRejectedUnits, evt, ref destroyStacksPool));
                            unitsToDestroy.addStack(destroyStacksPool);
                            break;
                        case DomainType.Sea:
                            reinforcements.AddRange(CreateTp(u, new StructureList().add(n.mainPort), side, sc, destroyRejectedUnits, evt, ref destroyStacksPool));
                            unitsToDestroy.addStack(destroyStacksPool);
                            break;
                        case DomainType.None:
                            unitsToDestroy.addStack(u);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        return reinforcements;
    }

    /// <summary>
    /// Builds one batch per scenario side. Each side gets its own clone of the destination list,
    /// narrowed to regions that side controls when destMustBeControlled is set, so one side's
    /// filtering never shrinks another's. unitsToDestroy is created before the null check, so a
    /// null return still leaves the caller a list.
    /// </summary>
    public static List<Reinforcement> CreateTeleportations(UnitStack unitsToTp, RegionList destinations, bool destMustBeControlled, bool destroyRejectedUnits, AbstractGameEvent evt, ScenarioController sc, ref UnitStackList unitsToDestroy)
    {
        List<Reinforcement> reinforcements = new List<Reinforcement>();
        if (unitsToDestroy == null)
            unitsToDestroy = new UnitStackList();
        if (destinations == null || sc == null)
            return null;
        if (!unitsToTp.isNullOrEmpty())
        {
            for (int i = 0; i < sc.NationSides.count; i++)
            {
                RegionList destR = destinations.clone();
                NationSide side = sc.NationSides[i];
                UnitStack usTp = unitsToTp.withSide(side);
                if (usTp.count < 1)
                    continue;
                if (destMustBeControlled)
                    destR.RemoveAll(r => r.nationSide != side);
                // Starting from null lets CreateTp allocate this side's reject list; addStack then
                // merges it into the caller's list.
                UnitStackList destroyUnits = null;
                reinforcements.AddRange(CreateTp(usTp, destR, side, sc, destroyRejectedUnits, evt, ref destroyUnits));
                unitsToDestroy.addStack(destroyUnits);
            }
        }
        return reinforcements;
    }

    /// <summary>
    /// Structure variant with no control filter. CreateTp decides which of the structures each move
    /// domain may use.
    /// </summary>
    public static List<Reinforcement> CreateTeleportations(UnitStack unitsToTp, StructureList destinations, bool destroyRejectedUnits, AbstractGameEvent evt, ScenarioController sc, ref UnitStackList unitsToDestroy)
    {
        List<Reinforcement> reinforcements = new List<Reinforcement>();

        if (unitsToDestroy == null)
            unitsToDestroy = new UnitStackList();
        if (destinations == null || sc == null)
            return null;
        if (!unitsToTp.isNullOrEmpty())
        {
            for (int i = 0; i < sc.NationSides.count; i++)
            {
                StructureList destS = destinations.clone();
                NationSide side = sc.NationSides[i];
                UnitStack usTp = unitsToTp.withSide(side);
                if (usTp.count < 1)
                    continue;
                UnitStackList destroyUnits = null;
                reinforcements.AddRange(CreateTp(usTp, destS, side, sc, destroyRejectedUnits, evt, ref destroyUnits));
                unitsToDestroy.addStack(destroyUnits);
            }
        }
        return reinforcements;
    }
    /// <summary>
    /// Per side, immobile units are destroyed first. The rest go to the regions of the side's named
    /// area, narrowed to controlled regions when required. With no usable entry or an empty area
    /// they go instead to the main nation's capital, if it is held when required and accepts the
    /// stack. When neither gives a destination, the side's remaining units are destroyed.
    /// </summary>
    public static List<Reinforcement> CreateTeleportations(UnitStack unitsToTp, List<SideDestinationArea> destinations, bool destMustBeControlled, bool destroyRejectedUnits, AbstractGameEvent evt, ScenarioController sc, ref UnitStackList unitsToDestroy)
    {
        List<Reinforcement> reinforcements = new List<Reinforcement>();
        if (unitsToDestroy == null)
            unitsToDestroy = new UnitStackList();
        if (!unitsToTp.isNullOrEmpty())
        {
            for (int i = 0; i < sc.NationSides.count; i++)
            {
                RegionList destR = null;
                bool destIsBase = false;
                NationSide side = sc.NationSides[i];
                UnitStack usTp = unitsToTp.withSide(side);
                UnitStack deadUnits = usTp.immobileUnits();
                unitsToDestroy.addStack(deadUnits);
                usTp.remove(deadUnits);
                if (usTp.count < 1)
                    continue;
                Region mainCapitalOfSide = side.mainNation.capital;
                SideDestinationArea sda = destinations == null ? new SideDestinationArea() : destinations.Find(e => e.side == side);
                if (sda.side == null || TextUtil.isNullOrEmpty(sda.area))
                {
                    // nowhere to go => send to capital
                    if (mainCapitalOfSide == null || (destMustBeControlled && mainCapitalOfSide.nationSide != side) || mainCapitalOfSide.accept(usTp, side, true, out _, false) != RegionState.MoveSelectedPass)
                    {
                        unitsToDestroy.addStack(usTp);
                        continue;
                    }
                    destIsBase = true;
                }
                else
                {
                    // Both an unknown area and a fully filtered-out area destroy the side's units,
                    // without falling back to the capital.
                    destR = sc.Regions.regionsForArea(sda.area);

                    if (!destR)
                    {
                        unitsToDestroy.addStack(usTp); //nowhere to go
                        continue;
                    }
                    if (destMustBeControlled)
                        destR.RemoveAll(r => r.nationSide != side);
                    if (!destR)
                    {
                        unitsToDestroy.addStack(usTp);//nowhere to go
                        continue;

                    }
                }
                UnitStackList destroyUnits = null;
                if (destIsBase)
                    reinforcements.AddRange(CreateTp(usTp, new RegionList(mainCapitalOfSide), side, sc, destroyRejectedUnits, evt, ref destroyUnits));
                else
                    reinforcements.AddRange(CreateTp(usTp, destR, side, sc, destroyRejectedUnits, evt, ref destroyUnits));
                unitsToDestroy.addStack(destroyUnits);

            }
        }
        return reinforcements;
    }

    /// <summary>
    /// Teleport into a transporter. The call returns an empty list and destroys nothing unless the
    /// side contains the transporter's nation and owns every unit. Units the transporter cannot
    /// carry are destroyed; the rest, if any, form a single IntoSpecifiedUnit arrival for the
    /// current turn.
    /// </summary>
    static List<Reinforcement> CreateTp(UnitStack unitsToTp, Unit destUnit, NationSide side, ScenarioController sc, bool destroyRejectedUnit, AbstractGameEvent evt, ref UnitStackList unitsToDestroy)
    {
        List<Reinforcement> reinforcements = new List<Reinforcement>();
        if (unitsToDestroy == null)
            unitsToDestroy = new UnitStackList();
        if (sc == null || unitsToTp.isNullOrEmpty() || destUnit == null || side == null || !side.contains(destUnit.Nation) || !side.owns(unitsToTp))
        {
            return reinforcements;
        }
        UnitStack ostracizedUnit = new UnitStack(unitsToTp);
        UnitStack destUnitToTp = new UnitStack(destUnit).transportableUnits(unitsToTp);
        ostracizedUnit.remove(destUnitToTp);
        unitsToDestroy.addStack(ostracizedUnit);
        if (destUnitToTp.count > 0)
            reinforcements.Add(new Reinforcement(side, destUnitToTp, destUnit, sc.Current.currentTurn, evt, true, destroyRejectedUnit));
        return reinforcements;
    }

    /// <summary>
    /// Structure destinations, handled per move domain. Each domain stack works on its own clone
    /// and keeps only the structures whose AcceptPhysical answers Accepted. When none remain, Sea
    /// and Air units fall back per nation to that nation's main port or airport, and Land units
    /// fall back to the capital region. Space stacks get one arrival over whatever structures
    /// remain.
    /// </summary>
    static List<Reinforcement> CreateTp(UnitStack unitsToTp, StructureList destStructures, NationSide side, ScenarioController sc, bool destroyRejectedUnits, AbstractGameEvent evt, ref UnitStackList unitsToDestroy)
    {
        List<Reinforcement> reinforcements = new List<Reinforcement>();
        if (unitsToDestroy == null)
            unitsToDestroy = new UnitStackList();
        if (sc == null || unitsToTp.isNullOrEmpty() || !destStructures || side == null)
        {
            return reinforcements;
        }
        int currentTurn = sc.Current.currentTurn;
        UnitStackList domains = unitsToTp.splitByMoveDomain();
        for (int i = 0; i < domains.stackCount; i++)
        {
            StructureList destS = destStructures.clone();
            UnitStack domainStack = domains[i];
            if (domainStack.isNullOrEmpty())
            {
                continue;
            }

            DomainType domain = domainStack.mainMoveDomain;

            // A domain stack already inside one of the destinations is skipped entirely: it gets
            // no arrival and is not destroyed.
            if (destS.toList.Any(s => s.AcceptPhysical(domainStack, domain) == StructureEntrance.AlreadyInside))
            {
                continue;
            }

            destS.removeAll(s =>
            {
                return s.AcceptPhysical(domainStack, domain) != StructureEntrance.Accepted;
            });

            switch (domain)
            {
                case DomainType.Sea:
                    if (destS == null || destS.count == 0)
                    {
                        // Each nation's stack goes to its main port only if the port belongs to a
                        // nation of this side and the port's region accepts the stack; otherwise
                        // that stack is destroyed. With two nations and one port held by the
                        // enemy, the result is one arrival and one destroyed stack.
                        UnitStackList nations = domainStack.splitByNation();
                        for (int j = 0; j < nations.stackCount; j++)
                        {
                            UnitStack stack = nations[j];
                            Nation n = stack.getOneNation();
                            if (n == null || n.mainPort == null || !side.contains(n.mainPort.Nation))
                            {
                                unitsToDestroy.addStack(stack);
                                continue;
                            }
                            Region regionOfBase = sc.Regions.withStructure(n.mainPort);
                            if (regionOfBase == null || regionOfBase.accept(stack, side, true, out _, false) != RegionState.MoveSelectedPass)
                            {
                                unitsToDestroy.addStack(stack);
                                continue;
                            }
                            StructureList s = new StructureList();
                            s.add(n.mainPort);
                            Reinforcement r1 = new Reinforcement(side, stack, s, currentTurn, evt, true, destroyRejectedUnits);
                            reinforcements.Add(r1);
                        }
                    }
                    else
                    {
                        Reinforcement r1 = new Reinforcement(side, domainStack, destS, currentTurn, evt, true, destroyRejectedUnits);
                        reinforcements.Add(r1);
                    }
                    break;
                case DomainType.Air:
                    if (destS == null || destS.count == 0)
                    {
                        UnitStackList nations = domainStack.splitByNation();
                        for (int j = 0; j < nations.stackCount; j++)
                        {
                            UnitStack stack = nations[j];
                            Nation n = stack.getOneNation();
                            if (n.mainAirport == null || !side.contains(n.mainAirport.Nation))
                            {
                                unitsToDestroy.addStack(stack);
                                continue;
                            }
                            Region regionOfBase = sc.Regions.withStructure(n.mainAirport);
                            if (regionOfBase == null || regionOfBase.accept(stack, side, true, out _, false) != RegionState.MoveSelectedPass)
                            {
                                unitsToDestroy.addStack(stack);
                                continue;
                            }
                            StructureList s = new StructureList();
                            s.add(n.mainAirport);
                            Reinforcement r1 = new Reinforcement(side, stack, s, currentTurn, evt, true, destroyRejectedUnits);
                            reinforcements.Add(r1);
                        }
                    }
                    else
                    {
                        Reinforcement r1 = new Reinforcement(side, domainStack, destS, currentTurn, evt, true, destroyRejectedUnits);
                        reinforcements.Add(r1);
                    }
                    break;
                case DomainType.Space:
                    Reinforcement r2 = new Reinforcement(side, domainStack, destS, currentTurn, evt, true, destroyRejectedUnits);
                    reinforcements.Add(r2);
                    break;
                case DomainType.Land:
                    // Land stacks with no accepting structure go to their nation's capital through
                    // the region constructor. With one region, that constructor gives an
                    // OnSpecifiedRegion arrival.
                    if (destS == null || destS.count == 0)
                    {
                        UnitStackList nations = domainStack.splitByNation();
                        for (int j = 0; j < nations.stackCount; j++)
                        {
                            UnitStack stack = nations[j];
                            Nation n = stack.getOneNation();
                            if (n.capital == null || n.capital.accept(stack, side, true, out _, false) != RegionState.MoveSelectedPass)
                            {
                                unitsToDestroy.addStack(stack);
                                continue;
                            }
                            Reinforcement r1 = new Reinforcement(side, stack, new RegionList(n.capital), currentTurn, evt, true, destroyRejectedUnits);
                            reinforcements.Add(r1);
                        }
                    }
                    else
                    {
                        Reinforcement r1 = new Reinforcement(side, domainStack, destS, currentTurn, evt, true, destroyRejectedUnits);
                        reinforcements.Add(r1);
                    }
                    break;
                default:
                    break;
            }

        }
        return reinforcements;
    }

    // Créé d'un seule fois les téléportations pour des régions
    static List<Reinforcement> CreateTp(UnitStack unitsToTp, RegionList destRegions, NationSide side, ScenarioController sc, bool destroyRejectedUnits, AbstractGameEvent evt, ref UnitStackList unitsToDestroy)
    {

        // Each domain stack keeps, on a fresh clone, only the regions whose accept call returns
        // MoveSelectedPass for that stack. Filtering for sea units therefore never narrows the
        // list used for land units.
        List<Reinforcement> reinforcements = new List<Reinforcement>();
        if (unitsToDestroy == null)
            unitsToDestroy = new UnitStackList();
        if (sc == null || unitsToTp.isNullOrEmpty() || !destRegions || side == null)
        {
            return reinforcements;
        }
        int currentTurn = sc.Current.currentTurn;
        UnitStackList domains = unitsToTp.splitByMoveDomain();
        if (domains.unitCount > 0)
        {

            for (int i = 0; i < domains.stackCount; i++)
            {
                RegionList destR = destRegions.clone();
                UnitStack domainStack = domains[i];
                if (domainStack.isNullOrEmpty())
                {
                    continue;
                }

                destR.RemoveAll(r =>
                {
                    return r.accept(domainStack, side, true, out _, false) != RegionState.MoveSelectedPass;
                });

                DomainType domain = domainStack.mainMoveDomain;
                switch (domain)
                {
                    case DomainType.Sea:
                        if (destR == null || destR.count == 0)
                        {
                            UnitStackList nations = domainStack.splitByNation();
                            for (int j = 0; j < nations.stackCount; j++)
                            {
                                UnitStack stack = nations[j];
                                Nation n = stack.getOneNation();
                                if (n.mainPort == null || !side.contains(n.mainPort.Nation))
                                {
                                    unitsToDestroy.addStack(stack);
                                    continue;
                                }
                                Region regionOfBase = sc.Regions.withStructure(n.mainPort);
                                if (regionOfBase == null || regionOfBase.accept(stack, side, true, out _, false) != RegionState.MoveSelectedPass)
                                {
                                    unitsToDestroy.addStack(stack);
                                    continue;
                                }
                                Reinforcement r1 = new Reinforcement(side, stack, new StructureList().add(n.mainPort), currentTurn, evt, true, destroyRejectedUnits);
                                reinforcements.Add(r1);
                            }
                        }
                        else
                        {
                            Reinforcement r1 = new Reinforcement(side, domainStack, destR, currentTurn, evt, true, destroyRejectedUnits);
                            reinforcements.Add(r1);
                        }
                        break;
                    case DomainType.Air:
                        // Air stacks further need a region with an airport owned by a nation of
                        // this side. When none remains, they fall back per nation to the main
                        // airport under the same ownership and acceptance checks.
                        destR.RemoveAll(r =>
                        {
                            return !(r.hasAirport) || !(side.contains(r.airport.structure.Nation));
                        });
                        if (destR == null || destR.count == 0)
                        {
                            UnitStackList nations = domainStack.splitByNation();
                            for (int j = 0; j < nations.stackCount; j++)
                            {
                                UnitStack stack = nations[j];
                                Nation n = stack.getOneNation();
                                if (n.mainAirport == null || !side.contains(n.mainAirport.Nation))
                                {
                                    unitsToDestroy.addStack(stack);
                                    continue;
                                }
                                Region regionOfBase = sc.Regions.withStructure(n.mainAirport);
                                if (regionOfBase == null || regionOfBase.accept(stack, side, true, out _, false) != RegionState.MoveSelectedPass)
                                {
                                    unitsToDestroy.addStack(stack);
                                    continue;
                                }
                                Reinforcement r1 = new Reinforcement(side, stack, new StructureList().add(n.mainAirport), currentTurn, evt, true, destroyRejectedUnits);
                                reinforcements.Add(r1);
                            }
                        }
                        else
                        {
                            Reinforcement r1 = new Reinforcement(side, domainStack, destR, currentTurn, evt, true, destroyRejectedUnits);
                            reinforcements.Add(r1);
                        }
                        break;
                    // Space stacks get one arrival over whatever regions passed the accept filter,
                    // even when none did. An empty list then yields OnUserChoosenRegion with no
                    // regions, which CanBeApplied rejects.
                    case DomainType.Space:
                        Reinforcement r3 = new Reinforcement(side, domainStack, destR, currentTurn, evt, true, destroyRejectedUnits);
                        reinforcements.Add(r3);
                        break;
                    case DomainType.Land:
                        if (destR == null || destR.count == 0)
                        {
                            UnitStackList nations = domainStack.splitByNation();
                            for (int j = 0; j < nations.stackCount; j++)
                            {
                                UnitStack stack = nations[j];
                                Nation n = stack.getOneNation();
                                if (n.capital == null || n.capital.accept(stack, side, true, out _, false) != RegionState.MoveSelectedPass)
                                {
                                    unitsToDestroy.addStack(stack);
                                    continue;
                                }
                                Reinforcement r1 = new Reinforcement(side, stack, new RegionList(n.capital), currentTurn, evt, true, destroyRejectedUnits);
                                reinforcements.Add(r1);
                            }
                        }
                        else
                        {
                            Reinforcement r1 = new Reinforcement(side, domainStack, destR, currentTurn, evt, true, destroyRejectedUnits);
                            reinforcements.Add(r1);
                        }
                        break;
                    default:
                        break;
                }
            }

        }
        return reinforcements;
    }

    // Retourne un ens d'arrivées, un pour chaque domaine de l'ens d'unités de l'arrivée
    public List<Reinforcement> SplitByDomain()
    {
        // An arrival whose units span several main move domains is split into copies, each trimmed
        // to one domain; land plus air units give two arrivals. An empty unit list, or units of a
        // single domain, return this arrival itself rather than a copy.
        if (ListUtil.isNullOrEmpty(this.units))
            return new List<Reinforcement>() { this };
        UnitStack destRU = new UnitStack(this.units);
        List<DomainType> domains = destRU.mainMoveDomains;
        if (domains.Count == 1)
            return new List<Reinforcement>() { this };

        List<Reinforcement> dividedRE = new List<Reinforcement>();

        for (int i = 0; i < domains.Count; i++)
        {
            // Each copy gets its own units list from the copy constructor, so trimming it touches
            // neither the other copies nor this arrival.
            Reinforcement reinf = new Reinforcement(this);
            reinf.KeepUnitsForDomain(domains[i]);
            dividedRE.Add(reinf);
        }

        return dividedRE;
    }

    /// <summary>
    /// All keeps every unit and None empties the list. Any other domain keeps only units whose
    /// MainMoveDomain matches.
    /// </summary>
    private void KeepUnitsForDomain(DomainType domain)
    {
        if (ListUtil.isNullOrEmpty(this.units) || domain == DomainType.All)
            return;

        if (domain == DomainType.None)
        {
            this.units.Clear();
            return;
        }

        this.units.RemoveAll(u => u.MainMoveDomain != domain);
    }

    public void SetDestinationType(ReinforcementDestination type)
    {
        this.destType = type;
    }

    public void SetStackingRule(bool stackingRule)
    {
        this.respectStackingRule = stackingRule;
    }
    /// <summary>
    /// Units that will actually arrive. Once the unit request holds enough items, that selection is
    /// used. Otherwise the units are filtered to this side, dropping units already on the map
    /// unless the arrival teleports. Each read builds a new stack, so changing the result does not
    /// change units.
    /// </summary>
    public UnitStack actualUnits
    {
        get
        {
            UnitStack arrivingUnits;
            UnitSelectionRequest req = this.unitRequest;
            if (req != null && req.hasEnoughItems)
            {
                arrivingUnits = new UnitStack(this.unitRequest.getSelection() as List<Unit>);
            }
            else
            {
                arrivingUnits = new UnitStack(this.units);
                if (!this.teleport)
                {
                    arrivingUnits = arrivingUnits.withoutStatus(UnitStatusType.On_Map);
                }
                arrivingUnits = arrivingUnits.withSide(this.side);
            }
            return arrivingUnits;
        }
    }

    /// <summary>
    /// Pushes the arrival later. Turn 5 delayed by 2 becomes 7, after which a non-teleport arrival
    /// passes CanBeApplied only on turn 7 when called with delay 0.
    /// </summary>
    public void Delay(int turns)
    {
        this.turnNumber += turns;
    }

    /// <summary>
    /// Checks run in order, and the first failure returns false. canBeApplied is set to true where
    /// the checks end successfully, either through the replacements shortcut or after the
    /// destination step. The destination step also caches suitableRegions or suitableStructures for
    /// GetDestinationRequest.
    /// </summary>
    public bool CanBeApplied(ScenarioController sController, bool checkSide = false, int delay = 0)
    {
        this.canBeApplied = false;
        if (sController == null)
            return false;
        if (checkSide && this.side != sController.Players.current.nationSide)
            return false;
        // Non-teleport arrivals must land exactly on their turn: turnNumber 4 with delay 1 matches
        // only turn 5. Teleports ignore the turn entirely.
        if (!this.teleport && this.turnNumber + delay != sController.CurrentTurn)
            return false;
        if (this.isReplacements)
        {
            this.canBeApplied = true;
            return true;
        }

        if (this.units == null || this.actualUnits.count < 1)
            return false;

        // A present target decides early. If the target is found in a region, true is returned at
        // once, skipping the condition and destination checks below. If it is missing,
        // onlyWithTarget rejects the arrival; otherwise checking goes on.
        Unit t = (this.targetUnit != null ? this.targetUnit : this.targetLeader);
        if (t != null)
        {
            if (sController.Regions.regionWith(t, true, false) != null)
                return true;
            if (this.onlyWithTarget)
                return false;
        }

        int ti, vp;

        // The range is inclusive: min 2 and max 5 accept an index from 2 through 5 and reject 6.
        if (this.tensionIndexCondition)
        {
            ti = sController.Current.tensionIndex;
            if (ti < this.minTensionIndex || ti > this.maxTensionIndex)
                return false;
        }

        if (this.victoryPointsCondition)
        {
            // Uses the current player's points, not those of this arrival's side.
            vp = sController.Players.current.victoryPoints;
            if (vp < this.minVictoryPoints || vp > this.maxVictoryPoints)
                return false;
        }

        RegionList zone, regs;
        int count;
        if (this.controlCondition)
        {
            if (this.controllingSide == null)
                return false;
            else
            {
                if (this.controlledZone != null)
                {
                    // Counts how many zone regions are among the regions held by controllingSide.
                    // For a four-region zone with three held, AllOptions fails, AnyOption passes,
                    // InRange 2..3 passes and NoneOption fails.
                    zone = this.controlledZone.regions(DomainType.All);
                    // if controlledZone has no region scenario ill-formed - we'll just ignore this condition
                    if (zone)
                    {
                        count = 0;
                        regs = sController.Regions.regionsFor(this.controllingSide);
                        if (regs)
                        {
                            for (int i = 0; i < zone.Count; i++)
                            {
                                if (regs.contains(zone[i]))
                                    count++;
                            }
                        }
                        switch (this.numRegionsToControl)
                        {
                            case ConditionOptionsOperator.AllOptions:
                                if (count != zone.Count)
                                    return false;
                                break;

                            case ConditionOptionsOperator.AnyOption:
                                if (count == 0)
                                    return false;
                                break;

                            case ConditionOptionsOperator.InRange:
                                if (count < this.minRegionsControlled || count > this.maxRegionsControlled)
                                    return false;
                                break;

                            case ConditionOptionsOperator.NoneOption:
                                if (count != 0)
                                    return false;
                                break;
                        }
                    }
                }
                // A structure counts as controlled when controllingSide contains its nation. The
                // same four operators apply to this count, with the structure min/max for InRange.
                // A null or empty list skips this check.
                if (this.controlledStructures != null && this.controlledStructures.Count > 0)
                {
                    int ncount = 0;
                    for (int i = 0; i < this.controlledStructures.Count; i++)
                    {
                        if (this.controllingSide.contains(this.controlledStructures[i].Nation))
                            ncount++;
                    }
                    switch (this.numStructuresToControl)
                    {
                        case ConditionOptionsOperator.AllOptions:
                            if (ncount != this.controlledStructures.Count)
                                return false;
                            break;

                        case ConditionOptionsOperator.AnyOption:
                            if (ncount == 0)
                                return false;
                            break;

                        case ConditionOptionsOperator.InRange:
                            if (ncount < this.minStructuresControlled || ncount > this.maxStructuresControlled)
                                return false;
                            break;

                        case ConditionOptionsOperator.NoneOption:
                            if (ncount != 0)
                                return false;
                            break;
                    }
                }
            }
        }

        switch (this.destType)
        {
            case ReinforcementDestination.None:
                return false;

            // Both stack destinations only need at least one suitable friendly stack somewhere on
            // the map.
            case ReinforcementDestination.OnBiggestStack:
            case ReinforcementDestination.OnFriendlyStack:
                List<UnitStackList> stacks = this.GetSuitableDestinationStacks(sController.Regions);
                if (stacks.Count < 1)
                    return false;
                break;

            // Force pool arrivals need a destination nation that belongs to this side.
            case ReinforcementDestination.InForcePool:
                if (this.destNation == null || !this.side.contains(this.destNation))
                    return false;
                break;

            case ReinforcementDestination.OnSpecifiedRegion:
                if (this.destRegion == null || !this.IsSuitableDestRegion(this.destRegion, sController.Regions))
                    return false;
                break;

            // Keeps the destination structures that pass IsSuitableDestStructure, using the list
            // types as counts in the loop bound and comparison. Fails when none pass; otherwise
            // the survivors are cached.
            case ReinforcementDestination.OnSpecifiedStructure:
                if (!this.destStructures)
                    return false;
                StructureList suitableStructures = new StructureList();
                for (int i = 0; i < this.destStructures; i++)
                {
                    Structure s = this.destStructures[i];
                    if (this.IsSuitableDestStructure(s, sController.Regions))
                        suitableStructures += s;
                }
                if (suitableStructures == 0)
                    return false;
                this.suitableStructures = new StructureList(suitableStructures);
                break;

            // Same filtering for regions. A null or empty region list fails before any region is
            // checked.
            case ReinforcementDestination.OnUserChoosenRegion:
                RegionList suitableRegions = new RegionList();
                if (this.destRegions == null || this.destRegions == 0)
                    return false;
                for (int i = 0; i < this.destRegions; i++)
                {
                    Region r = this.destRegions[i];
                    if (this.IsSuitableDestRegion(r, sController.Regions))
                        suitableRegions += r;
                }
                if (suitableRegions == 0)
                    return false;
                this.suitableRegions = new RegionList(suitableRegions);
                break;

            // Needs teleport and a target unit with at least one transportable domain; a
            // targetLeader alone is not enough.
            case ReinforcementDestination.IntoSpecifiedUnit:
                if (!this.teleport)
                    return false;
                if (this.targetUnit == null || ListUtil.isNullOrEmpty(this.targetUnit.TransportableDomains))
                    return false;
                break;

            default:
                break;
        }

        this.canBeApplied = true;
        return true;
    }

    /// <summary>
    /// Trims the pending unit request to units that can still arrive: units already on the map are
    /// dropped for normal arrivals, and units off the map are dropped for teleports. With nothing
    /// left it returns null. With one unit it selects that unit and returns null. Only two or more
    /// units need the player, and then the request is returned.
    /// </summary>
    public UnitSelectionRequest GetUnitRequest()
    {
        if (this.unitRequest != null)
        {
            List<Unit> selectable = new List<Unit>(this.unitRequest.getSelectableItems() as List<Unit>);
            for (int i = 0; i < selectable.Count; i++)
            {
                Unit u = selectable[i];
                if (u == null)
                    continue;
                if (!this.teleport && u.PoolStatus == UnitStatusType.On_Map)
                    this.unitRequest.removeSelectableItem(u);
                else if (this.teleport && u.PoolStatus != UnitStatusType.On_Map)
                    this.unitRequest.removeSelectableItem(u);
            }
            List<Unit> usableSelection = this.unitRequest.getSelectableItems() as List<Unit>;
            if (usableSelection.Count == 0)
                return null;
            else if (usableSelection.Count == 1)
            {
                this.unitRequest.selectFirstItem();
                return null;
            }
            return this.unitRequest;
        }
        return null;
    }

    /// <summary>
    /// Builds the destination choice and returns it only when the player must answer, meaning more
    /// than one option with PlayerChoice. Other choice types pick one option at random, and a
    /// single option is selected directly; both return null. The pick is read later through the
    /// GetDestination methods. Region and structure options come from the CanBeApplied cache; stack
    /// options are recomputed. IntoSpecifiedUnit, OnSpecifiedRegion and OnBiggestStack get no
    /// request.
    /// </summary>
    public UserSelectionRequest GetDestinationRequest(RegionController rc)
    {
        if (!this.canBeApplied || rc == null)
            return null;

        UserSelectionRequest req = null;

        string eventDescKey = this.GetRequestTitle();
        if (this.destType == ReinforcementDestination.IntoSpecifiedUnit)
        {
            return null;
        }
        else if (this.destType == ReinforcementDestination.OnFriendlyStack)
        {
            List<UnitStackList> stacks = this.GetSuitableDestinationStacks(rc);
            if (ListUtil.isNullOrEmpty(stacks))
                return null;
            this.stackRequest = new StackSelectionRequest(null,
                                                            stacks,
                                                            this.side,
                                                            1,
                                                            1,
                                                            UserSelectionRequest.getRequestMessage(eventDescKey, "Reinforcements_SelectDestinationStack"));
            if (stacks.Count > 1)
            {
                if (this.destChoice == ChoiceType.PlayerChoice)
                    req = this.stackRequest;
                else
                    this.stackRequest.selectRandomItems(1);
            }
            else
                this.stackRequest.selectFirstItem();
        }
        else if (this.destType == ReinforcementDestination.OnUserChoosenRegion && this.suitableRegions != null && this.suitableRegions > 0)
        {
            this.regionRequest = new RegionSelectionRequest(null,
                                                             this.suitableRegions,
                                                             this.side,
                                                             1,
                                                             1,
                                                             UserSelectionRequest.getRequestMessage(eventDescKey, "Reinforcements_SelectDestinationRegion"));
            if (this.suitableRegions > 1)
            {

                if (this.destChoice == ChoiceType.PlayerChoice)
                    req = this.regionRequest;
                else
                    this.regionRequest.selectRandomItems(1);
            }
            else
                this.regionRequest.selectFirstItem();

        }
        else if (this.destType == ReinforcementDestination.OnSpecifiedStructure && this.suitableStructures && this.suitableStructures > 0)
        {
            this.structureRequest = new StructureSelectionRequest(null,
                                                                   this.suitableStructures,
                                                                   this.side,
                                                                   1,
                                                                   1,
                                                                   UserSelectionRequest.getRequestMessage(eventDescKey, "Reinforcements_SelectDestinationStructure"));
            if (this.suitableStructures > 1)
            {

                if (this.destChoice == ChoiceType.PlayerChoice)
                    req = this.structureRequest;
                else
                    this.structureRequest.selectRandomItems(1);
            }
            else
                this.structureRequest.selectFirstItem();
        }
        return req;
    }

    /// <summary>
    /// Collects friendly stacks on enabled regions. A region's structure contributes all its stacks
    /// when it holds units and passes IsSuitableDestStructure. The region itself contributes its
    /// stacks that share the arriving units' main move domain and belong to this side, when the
    /// region is suitable without falling back to its structure.
    /// </summary>
    public List<UnitStackList> GetSuitableDestinationStacks(RegionController rc)
    {
        List<UnitStackList> usl = new List<UnitStackList>();
        if (rc == null)
            return usl;
        for (int i = 0; i < rc.count; i++)
        {
            Region r = rc[i];
            if (r == null || !r.enabled)
                continue;
            Structure s = r.structure;
            if (s != null && s.Stacks != null && s.Stacks.unitCount > 0 && this.IsSuitableDestStructure(s, rc))
                usl.Add(s.Stacks);
            if (this.IsSuitableDestRegion(r, rc, false))
            {
                List<UnitStackList> stacks = r.stacks();
                if (stacks != null)
                {
                    stacks.RemoveAll(e => e.mainMoveDomain != this.actualUnits.mainMoveDomain);
                    for (int j = 0; j < stacks.Count; j++)
                    {
                        if (this.side.contains(stacks[j].getOneNation()))
                            usl.Add(stacks[j]);

                    }
                }
            }
        }
        return usl;
    }

    /// <summary>
    /// A structure is usable when it belongs to this side, lies in a region the controller knows,
    /// and at least one arriving unit may enter it.
    /// </summary>
    private bool IsSuitableDestStructure(Structure s, RegionController rc)
    {
        if (s == null || rc == null)
            return false;
        if (!this.side.contains(s.Nation))
            return false;
        Region r = rc.withStructure(s);
        if (r == null)
            return false;
        UnitStack arrivingUnits = new UnitStack(this.actualUnits);
        UnitStack forbiddenUnits = new UnitStack();
        // Forbidden units accumulate from four sources: those the region refuses, sea-only units
        // when the structure is not a port, air-only units when it is not an airport, and units
        // without land movement when it is neither. With 3 arriving units and 2 forbidden, the
        // structure still qualifies; it fails only when the forbidden count equals the arriving
        // count.
        forbiddenUnits.AddStack(r.forbiddenUnits(arrivingUnits));
        if (!s.IsPort)// si la stucture n'est pas un port bien components les units maritimes ne peuvnt atterrir
            forbiddenUnits.AddStack(arrivingUnits.withSingleMoveDomain(DomainType.Sea));
        if (!s.IsAirport)// .. aérienne
            forbiddenUnits.AddStack(arrivingUnits.withSingleMoveDomain(DomainType.Air));
        if (!s.IsPort && !s.IsAirport)// .. ou de type sol
            forbiddenUnits.AddStack(arrivingUnits.withoutMoveDomain(DomainType.Land));
        if (forbiddenUnits.count == arrivingUnits.count) // cados: aucune unité de l'arrivée ne peut entrer dans la structure
            return false;
        // With supply required, a besieged structure qualifies only as a port without a blockade.
        // A structure not under siege needs its region to pass the supply check for this side.
        if (this.destMustBeSupplied)
        {
            if (s.HasSiege(false))
            {
                if (!s.IsPort || s.HasBlockade)
                    return false;
            }
            else if (!GM.regions.supplies(r, this.side))
                return false;
        }
        return true;
    }
    /// <summary>
    /// A region is usable when at least one arriving unit may stand in it, or in its structure when
    /// tryInStructure is set. Every enabled condition must also hold: controlled by this side, free
    /// of other nations' stacks, supplied, and holding the requested structure type.
    /// </summary>
    private bool IsSuitableDestRegion(Region r, RegionController rc, bool tryInStructure = true)
    {
        if (r == null || rc == null)
            return false;
        UnitStack arrivingUnits = new UnitStack(this.actualUnits);
        UnitStack forbiddenUnits = new UnitStack();
        forbiddenUnits.AddStack(r.forbiddenUnits(arrivingUnits));
        // For land or sea stacks, the region's own domain also bars units that lack that move
        // domain; land units arriving in a sea region are an example.
        if (arrivingUnits.mainMoveDomain == DomainType.Land || arrivingUnits.mainMoveDomain == DomainType.Sea)
        {
            if (r.domain == DomainType.Sea)
                forbiddenUnits.AddStack(arrivingUnits.withoutMoveDomain(DomainType.Sea));
            else if (r.domain == DomainType.Land)
                forbiddenUnits.AddStack(arrivingUnits.withoutMoveDomain(DomainType.Land));
        }
        // seemingly what counts for the region is the main domain of the unit stack.
        if (forbiddenUnits.count == arrivingUnits.count)
            if (!tryInStructure || r.structure == null || !IsSuitableDestStructure(r.structure, rc))
                return false;
        if (this.ifRegionControlled)
        {
            RegionList regsSide = rc.regionsFor(this.side);
            if (!regsSide || !regsSide.contains(r))
                return false;
        }
        if (this.destMustBeEnnemyFree)
        {
            // Any stack whose nation lies outside this side makes the region unusable, and so does
            // a null stack list.
            List<UnitStackList> usl = r.stacks(true);
            if (usl == null)
                return false;
            for (int i = 0; i < usl.Count; i++)
            {
                UnitStackList l = usl[i];
                if (l.getOneNation() != null && !side.contains(l.getOneNation()))
                    return false;
            }
        }
        if (this.destMustBeSupplied)
        {
            if (!GM.regions.supplies(r, this.side))
                return false;
        }
        // A region without a structure passes only for NoStructure. A region with one must match
        // the requested type, and None or NoStructure reject it. arrivesInRegionStructure
        // additionally requires that structure to belong to this side.
        if (this.ifRegionHasStructure)
        {
            Structure s = r.structure;
            if (s == null)
            {
                if (this.structureType != StructureTypeCondOption.NoStructure)
                    return false;
            }
            else
            {
                switch (this.structureType)
                {
                    case StructureTypeCondOption.Airport:
                        if (!s.IsAirport)
                            return false;
                        break;

                    case StructureTypeCondOption.Fortification:
                        if (!s.IsFortification)
                            return false;
                        break;

                    case StructureTypeCondOption.None:
                    case StructureTypeCondOption.NoStructure:
                        return false;

                    case StructureTypeCondOption.Port:
                        if (!s.IsPort)
                            return false;
                        break;

                    case StructureTypeCondOption.TradingPost:
                        if (!s.IsTradingPost)
                            return false;
                        break;
                }
                if (this.arrivesInRegionStructure && !this.side.contains(s.Nation))
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A structure selection that holds enough items wins. Without one, a destination list of
    /// exactly one structure is used. Returns null for other destination kinds, or when several
    /// structures remain with no selection.
    /// </summary>
    public Structure GetDestinationStructure()
    {
        if (this.destType == ReinforcementDestination.OnSpecifiedStructure)
        {
            if (this.structureRequest != null && this.structureRequest.hasEnoughItems)
                return this.structureRequest.getSelection()[0] as Structure;
            else if (this.destStructures == 1)
            {
                return this.destStructures[0];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the selected region for OnUserChoosenRegion once the request holds a selection, the
    /// fixed region for OnSpecifiedRegion, and null otherwise.
    /// </summary>
    public Region GetDestinationRegion()
    {
        if (this.destType == ReinforcementDestination.OnUserChoosenRegion && this.regionRequest != null && this.regionRequest.hasEnoughItems)
            return this.regionRequest.getSelection()[0] as Region;
        if (this.destType == ReinforcementDestination.OnSpecifiedRegion)
            return this.destRegion;
        return null;
    }

    /// <summary>
    /// Selected stack list for OnFriendlyStack. OnBiggestStack gets nothing here because
    /// GetDestinationRequest builds no request for it.
    /// </summary>
    public UnitStackList GetDestinationStack()
    {
        if (this.destType == ReinforcementDestination.OnFriendlyStack && this.stackRequest != null && this.stackRequest.hasEnoughItems)
            return this.stackRequest.getSelection()[0] as UnitStackList;
        return null;
    }

    /// <summary>
    /// Saves models as ids and enums as values, so side must be set. Keys for the structure,
    /// tension, victory point and control conditions are written only when their flag is on, and
    /// FromDictionary falls back to defaults when they are missing. The saved event type lets
    /// loading rebuild the right kind of event placeholder.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> parser = new Dictionary<string, object>();
        parser.Add("sideId", this.side.id);
        parser.Add("turnNumber", this.turnNumber);
        parser.Add("units", Util.coreModelsToGuidList<Unit>(this.units));
        parser.Add("additional", this.additional);
        parser.Add("initiallyReduced", this.initiallyAltered);
        parser.Add("replacements", this.replacements);
        if (this.targetUnit != null)
            parser.Add("targetUnitId", this.targetUnit.id);
        if (this.targetLeader != null)
            parser.Add("targetLeaderId", this.targetLeader.id);
        parser.Add("replaceTarget", this.replaceTarget);
        parser.Add("onlyWithTarget", this.onlyWithTarget);
        parser.Add("destinationType", this.destType);
        parser.Add("regionChoiceType", this.destChoice);
        if (this.destRegion != null)
            parser.Add("destinationRegion", this.destRegion.id);
        if (this.destRegions)
            parser.Add("destinationRegions", Util.coreModelsToGuidList<Region>(this.destRegions.toList));
        if (this.destStructures)
            parser.Add("destinationStructure", Util.coreModelsToGuidList<Structure>(this.destStructures.toList));
        parser.Add("destinationArea", this.destArea);
        if (this.destNation != null)
            parser.Add("destinationNation", this.destNation.id);
        parser.Add("ifRegionControlled", this.ifRegionControlled);
        if (this.ifRegionHasStructure)
        {
            parser.Add("ifRegionHasStructure", this.ifRegionHasStructure);
            parser.Add("structureType", this.structureType);
            parser.Add("arrivesInRegionStructure", this.arrivesInRegionStructure);
        }
        parser.Add("destSupplied", this.destMustBeSupplied);
        parser.Add("destFree", this.destMustBeEnnemyFree);
        if (this.tensionIndexCondition)
        {
            parser.Add("tensionIndexCondition", this.tensionIndexCondition);
            parser.Add("minTensionIndex", this.minTensionIndex);
            parser.Add("maxTensionIndex", this.maxTensionIndex);
        }
        if (this.victoryPointsCondition)
        {
            parser.Add("victoryPointsCondition", this.victoryPointsCondition);
            parser.Add("minVictoryPoints", this.minVictoryPoints);
            parser.Add("maxVictoryPoints", this.maxVictoryPoints);
        }
        if (this.controlCondition)
        {
            parser.Add("controlCondition", this.controlCondition);
            if (this.controllingSide != null)
                parser.Add("controllingSide", this.controllingSide.id);
            if (this.controllingNation != null)
                parser.Add("controllingNation", this.controllingNation.id);
            if (this.controlledZone != null)
            {
                parser.Add("controlledZone", this.controlledZone.toDictionary());
                parser.Add("numRegionsToControl", this.numRegionsToControl);
                parser.Add("minRegionsControlled", this.minRegionsControlled);
                parser.Add("maxRegionsControlled", this.maxRegionsControlled);
            }
            if (this.controlledStructures != null)
            {
                parser.Add("controlledStructures", Util.coreModelsToGuidList(this.controlledStructures));
                parser.Add("numStructuresToControl", this.numStructuresToControl);
                parser.Add("maxStructuresControlled", this.maxStructuresControlled);
                parser.Add("minStructuresControlled", this.minStructuresControlled);
            }
        }
        parser.Add("teleport", this.teleport);
        if (this.evt != null)
        {
            parser.Add("event", this.evt.id);
            parser.Add("eventType", this.pEventType);
        }
        if (this.eventEffect != null)
        {
            parser.Add("cardEffect", this.eventEffect.id);
        }
        if (this.unitRequest != null)
        {
            parser.Add("unitRequest", this.unitRequest.toDictionary());
        }

        return parser;
    }

    public bool FromDictionary(Dictionary<string, object> parser)
    {
        if (parser == null)
            return false;
        // Side and every other model read here is a placeholder built from its id alone;
        // UpdateIdModels must run afterwards to swap in the scenario's objects.
        this.side = new NationSide(ParserUtil.GetGuid(parser, "sideId", new Guid()));
        this.turnNumber = ParserUtil.GetInt32(parser, "turnNumber", 0);
        this.replacements = ParserUtil.GetInt32(parser, "replacements", this.replacements);
        // A replacements entry needs nothing beyond side, turn and count, so reading ends here
        // with success.
        if (this.isReplacements)
            return true;
        this.units = Util.createModelListFromDict<Unit>(parser, "units", this.units);
        this.additional = ParserUtil.GetBoolean(parser, "additional", this.additional);
        this.initiallyAltered = ParserUtil.GetBoolean(parser, "initiallyReduced", this.initiallyAltered);
        this.destMustBeSupplied = ParserUtil.GetBoolean(parser, "destSupplied", this.destMustBeSupplied);
        this.destMustBeEnnemyFree = ParserUtil.GetBoolean(parser, "destFree", this.destMustBeEnnemyFree);
        this.teleport = ParserUtil.GetBoolean(parser, "teleport", this.teleport);
        if (parser.ContainsKey("event") && parser.ContainsKey("eventType"))
        {
            // The event is rebuilt only when both the id and its type were saved, and the type
            // selects a ScenarioEvent or a Card placeholder.
            this.pEventType = EnumTypes.str2EnumType<GameEventType>(ParserUtil.GetString(parser, "eventType", ""), GameEventType.None);
            switch (this.pEventType)
            {
                case GameEventType.None:
                    this.evt = null;
                    break;
                case GameEventType.ScenarioEvent:
                    this.evt = new ScenarioEvent(ParserUtil.GetGuid(parser, "event", new Guid()));
                    break;
                case GameEventType.Card:
                    this.evt = new Card(ParserUtil.GetGuid(parser, "event", new Guid()));
                    break;
                default:
                    break;
            }
        }
        if (parser.ContainsKey("cardEffect"))
        {
            this.eventEffectId = ParserUtil.GetGuid(parser, "cardEffect", new Guid());
        }
        // targetUnit is created in every case, with an empty id when the key is absent. Only then
        // is the leader read. The target flags are read only when either id is non-empty.
        this.targetUnit = new Unit(ParserUtil.GetGuid(parser, "targetUnitId", new Guid()));
        if (this.targetUnit.id == Guid.Empty)
        {
            this.targetLeader = new Unit(ParserUtil.GetGuid(parser, "targetLeaderId", new Guid()));
        }
        if (this.targetUnit.id != Guid.Empty || this.targetLeader.id != Guid.Empty)
        {
            this.onlyWithTarget = ParserUtil.GetBoolean(parser, "onlyWithTarget", false);
            this.replaceTarget = ParserUtil.GetBoolean(parser, "replaceTarget", this.replaceTarget);
        }
        // Destination data is read only for arrivals that do not depend on their target. A None
        // destination type makes loading fail. Region kinds also read the structure and control
        // conditions.
        if (!this.onlyWithTarget)
        {
            this.destType = EnumTypes.str2EnumType<ReinforcementDestination>(ParserUtil.GetString(parser, "destinationType", ""), ReinforcementDestination.None);
            this.destChoice = EnumTypes.str2EnumType<ChoiceType>(ParserUtil.GetString(parser, "regionChoiceType", ""), ChoiceType.NoChoice);
            switch (this.destType)
            {
                case ReinforcementDestination.None:
                    return false;
                case ReinforcementDestination.InForcePool:
                    this.destNation = new Nation(ParserUtil.GetGuid(parser, "destinationNation", new Guid()));
                    break;
                case ReinforcementDestination.OnSpecifiedRegion:
                    this.destRegion = new Region(ParserUtil.GetGuid(parser, "destinationRegion", new Guid()));
                    break;
                case ReinforcementDestination.OnSpecifiedStructure:
                    this.destStructures = new StructureList();
                    foreach (Structure s in Util.createModelListFromDict<Structure>(parser, "destinationStructure", new List<Structure>()))
                        this.destStructures += s;
                    break;
                case ReinforcementDestination.OnUserChoosenRegion:
                    this.destArea = ParserUtil.GetString(parser, "destinationArea", "");
                    this.destRegions = new RegionList(Util.createModelListFromDict<Region>(parser, "destinationRegions"));
                    break;
                default:
                    break;
            }
            if (this.destType == ReinforcementDestination.OnSpecifiedRegion || this.destType == ReinforcementDestination.OnUserChoosenRegion)
            {
                this.ifRegionHasStructure = ParserUtil.GetBoolean(parser, "ifRegionHasStructure", false);
                if (this.ifRegionHasStructure)
                {
                    this.structureType = EnumTypes.str2EnumType<StructureTypeCondOption>(ParserUtil.GetString(parser, "structureType", ""), StructureTypeCondOption.None);
                    if (this.structureType != StructureTypeCondOption.None && this.structureType != StructureTypeCondOption.NoStructure)
                        this.arrivesInRegionStructure = ParserUtil.GetBoolean(parser, "arrivesInRegionStructure", false);
                }
                this.ifRegionControlled = ParserUtil.GetBoolean(parser, "ifRegionControlled", false);
            }
        }
        this.tensionIndexCondition = ParserUtil.GetBoolean(parser, "tensionIndexCondition", false);
        if (this.tensionIndexCondition)
        {
            this.minTensionIndex = ParserUtil.GetInt32(parser, "minTensionIndex", 0);
            this.maxTensionIndex = ParserUtil.GetInt32(parser, "maxTensionIndex", 0);
        }

        // Victory point bounds are read even when the flag is off; they matter only when it is on.
        this.victoryPointsCondition = ParserUtil.GetBoolean(parser, "victoryPointsCondition", false);
        this.minVictoryPoints = ParserUtil.GetInt32(parser, "minVictoryPoints", 0);
        this.maxVictoryPoints = ParserUtil.GetInt32(parser, "maxVictoryPoints", 0);

        this.controlCondition = ParserUtil.GetBoolean(parser, "controlCondition", false);
        if (this.controlCondition)
        {
            this.controllingSide = new NationSide(ParserUtil.GetGuid(parser, "controllingSide", new Guid()));
            this.controllingNation = new Nation(ParserUtil.GetGuid(parser, "controllingNation", new Guid()));
            this.controlledStructures = Util.createModelListFromDict<Structure>(parser, "controlledStructures", this.controlledStructures);
            this.controlledZone = new MapZone();
            // The zone is filled from its own nested dictionary and resolved later through its
            // updateIdModels.
            this.controlledZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "controlledZone"));
            this.numRegionsToControl = EnumTypes.str2EnumType<ConditionOptionsOperator>(ParserUtil.GetString(parser, "numRegionsToControl", ""), ConditionOptionsOperator.AllOptions);
            if (this.numRegionsToControl == ConditionOptionsOperator.InRange)
            {
                this.minRegionsControlled = ParserUtil.GetInt32(parser, "minRegionsControlled", 0);
                this.maxRegionsControlled = ParserUtil.GetInt32(parser, "maxRegionsControlled", 0);
            }
            this.numStructuresToControl = EnumTypes.str2EnumType<ConditionOptionsOperator>(ParserUtil.GetString(parser, "numStructuresToControl", ""), ConditionOptionsOperator.AllOptions);
            if (this.numStructuresToControl == ConditionOptionsOperator.InRange)
            {
                this.minStructuresControlled = ParserUtil.GetInt32(parser, "minStructuresControlled", 0);
                this.maxStructuresControlled = ParserUtil.GetInt32(parser, "maxStructuresControlled", 0);
            }

        }
        // Restores the saved unit request, so the player's earlier unit pick survives a reload.
        if (parser.ContainsKey("unitRequest"))
        {
            this.unitRequest = new UnitSelectionRequest(null);
            this.unitRequest.fromDictionary(parser["unitRequest"] as Dictionary<string, object>);
        }
        return true;
    }

    /// <summary>
    /// Replaces each id-only placeholder with the scenario's object of the same id. In the unit,
    /// structure and region lists, entries that come back null are removed, so ids the scenario
    /// does not know drop out. With a named area, destRegions is rebuilt from the area's current
    /// regions instead. The event is looked up among scenario events or cards by its stored type,
    /// and the effect only when an effect id is known.
    /// </summary>
    public void UpdateIdModels(ScenarioController sc)
    {
        if (sc == null)
            return;

        if (this.side != null)
            this.side = sc.NationSides[this.side.id];

        if (this.targetLeader != null)
            this.targetLeader = sc.Units[this.targetLeader.id];

        if (this.targetUnit != null)
            this.targetUnit = sc.Units[this.targetUnit.id];

        if (this.controlledStructures != null)
        {
            for (int i = 0; i < this.controlledStructures.Count; i++)
                this.controlledStructures[i] = sc.Structures[this.controlledStructures[i].id];
            this.controlledStructures.RemoveAll(e => e == null);
        }

        if (this.controlledZone != null)
            this.controlledZone.updateIdModels(sc);

        if (this.controllingSide != null)
            this.controllingSide = sc.NationSides[this.controllingSide.id];

        if (this.controllingNation != null)
            this.controllingNation = sc.NationSides.nationFor(this.controllingNation.id);

        if (this.destNation != null)
            this.destNation = sc.NationSides.nationFor(this.destNation.id);

        if (this.destRegion != null)
            this.destRegion = sc.Regions[this.destRegion.id];

        if (this.destStructures)
        {
            for (int i = 0; i < this.destStructures; i++)
                this.destStructures[i] = sc.Structures[this.destStructures[i].id];
            this.destStructures.removeAll(s => s == null);
        }

        if (this.units != null)
        {
            for (int i = 0; i < this.units.Count; i++)
                this.units[i] = sc.Units[this.units[i].id];
            this.units.RemoveAll(e => e == null);
        }

        if (!string.IsNullOrEmpty(this.destArea))
        {
            this.destRegions = sc.Regions.regionsForArea(this.destArea);
        }
        else
        {
            if (this.destRegions != null)
            {
                for (int i = 0; i < this.destRegions.Count; i++)
                    this.destRegions[i] = sc.Regions[this.destRegions[i].id];
                this.destRegions.RemoveAll(e => e == null);
            }
        }
        if (this.evt != null)
        {
            switch (this.pEventType)
            {
                case GameEventType.None:
                    this.evt = null;
                    break;
                case GameEventType.ScenarioEvent:
                    this.evt = sc.Events[this.evt.id];
                    break;
                case GameEventType.Card:
                    this.evt = sc.Cards[this.evt.id];
                    break;
                default:
                    break;
            }
        }
        if (this.eventEffectId != Guid.Empty)
            this.eventEffect = sc.Cards.cardEffectWithId(this.eventEffectId);
        if (this.unitRequest != null)
        {
            this.unitRequest.updateIdModels(sc);
        }
    }

    /// <summary>
    /// Debug text built from actualUnits, so it shows the current selection and side filtering
    /// rather than the raw unit list.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[ReinforcementProperties: units={0}, destType={1}",this.actualUnits, this.destType);
    }

    /// <summary>
    /// Title key for the selection prompts: the event's name, or the reinforcement phase key when
    /// there is no event or the scenario event is not listed.
    /// </summary>
    protected string GetRequestTitle()
    {
        if (this.evt == null)
            return "Phase_Reinforcement";
        else if (this.evt is ScenarioEvent && ((ScenarioEvent)this.evt).notListed)
            return "Phase_Reinforcement";
        return this.evt.name;
    }
}
