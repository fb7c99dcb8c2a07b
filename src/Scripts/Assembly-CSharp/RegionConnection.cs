/*
 * Models a link between two regions whose movement, view and combat values come from a connection
 * type or, when no type resolves, from its own parsed fallback fields. Type resolves the newest
 * SetConnectionType modifier through GM.connectionTypes and caches the result by that modifier's
 * id. Every derived property such as naturalType, the costs and the CF modifiers reads Type first.
 * crossCost and the has* checks go through LocoType, so the newest SetLocomotionType modifier for
 * the moving side decides whether a railroad, road or bridge applies. fromDictionary stores ids
 * only, and updateIdModels has to run afterwards to swap baseType for the entry looked up by its
 * id.
 */
using System;
using System.Text;
using System.Collections.Generic;
public class RegionConnection : CoreModel, IModifiable
{
    private ConnectionType baseType = null; // Create our own copy, never use a value with a reference to the ConnectionTypeController
    /// <summary>
    /// Id of the modifier whose resolved type sits in cachedConnectionType. Guid.Empty means
    /// nothing is cached, and every fallback path in Type resets it to that.
    /// </summary>
    private Guid cachedTypeModificatorId = Guid.Empty;
    private ConnectionType cachedConnectionType = null;
    private NaturalType pNaturalType;
    private LocomotionType baseLocoType;
    private string pIconPath;
    private int pBaseCrossCost;
    private int pAirCrossCost;
    private int pAttackCFModifier;
    private int pDefenseCFModifier;
    private bool pCfModifiedOnlyUntilMainRound;
    #region Properties
    /// <summary>
    /// Only the newest SetConnectionType modifier counts. For example, with m1 pointing at X and m2
    /// pointing at Y, Y is returned and cached under m2.id. If m2 has no refIds or Y is missing,
    /// the getter falls back to baseType, which may be null, rather than trying m1.
    /// </summary>
    public ConnectionType Type {
        get {
            if (Util.isNullOrEmpty (modificators)) {
                cachedTypeModificatorId = Guid.Empty;
                cachedConnectionType = null;
                return baseType;
            }
            ModificatorList mods = modificators.with (m => m.effect == ModificatorEffectType.SetConnectionType);
            if (Util.isNullOrEmpty (mods)) {
                cachedTypeModificatorId = Guid.Empty;
                cachedConnectionType = null;
                return baseType;
            }
            Modificator mod = mods.last ();
            // The cache is keyed only by modifier id. A change to GM.connectionTypes after caching
            // is not picked up while the same modifier stays last.
            if (mod.id == cachedTypeModificatorId) {
                // last mod, is the same, return cached to avoid get/parser and object duplicate
                return cachedConnectionType;
            }

            if (ListUtil.isNullOrEmpty (mod.refIds)) {
                cachedTypeModificatorId = Guid.Empty;
                cachedConnectionType = null;
                return baseType;
            }

            // Only the first refId is used; any others on the modifier are ignored.
            ConnectionType cType = GM.connectionTypes[mod.refIds[0]];
            if (cType == null) {
                cachedTypeModificatorId = Guid.Empty;
                cachedConnectionType = null;
                return baseType;
            }

            // there is a connection type modificator
            cachedTypeModificatorId = mod.id;
            cachedConnectionType = cType;
            return cType;
        }
    }
    public string lastDebugCostStr { get; private set; }
    public string lastCostStr { get; private set; }
    public NaturalType naturalType {
        get {
            // When Type is null, the value parsed into pNaturalType is used. The sibling
            // properties below follow the same pattern with their own p-fields.
            return Type?.naturalType ?? pNaturalType; // nullsafe
        }
    }
    public string iconPath {
        get {
            return Type?.iconPath ?? pIconPath;
        }
    }
    public int baseCrossCost {
        get {
            return Type?.baseCrossCost ?? pBaseCrossCost;
        }
    }
    public int airCrossCost {
        get {
            return Type?.airMoveCost ?? pAirCrossCost;
        }
    }
    public int attackCFModifier {
        get {
            return Type?.attackCFModifier ?? pAttackCFModifier;
        }
    }
    public int defenseCFModifier {
        get {
            return Type?.defenseCFModifier ?? pDefenseCFModifier;
        }
    }
    public bool cfModifiedOnlyUntilMainRound {
        get {
            return Type?.cfModifiedOnlyUntilMainRound ?? pCfModifiedOnlyUntilMainRound;
        }
    }
    /// <summary>
    /// Without a type, view is blocked only when the parsed natural type is Aerial.
    /// </summary>
    public bool fowLetViewPass {
        get {
            if (Type != null)
                return Type.fowLetViewPass;
            else
                return pNaturalType != NaturalType.Aerial;
        }
    }
    public LocomotionType BaseLocoType {
        get {
            return baseLocoType;
        }
    }

    // Used to make normally blocking types pass (rivers, mountains, etc)
    public LocomotionType LocoType(NationSide side) {
        // A null side skips all locomotion modifiers, even ones that apply to every side. toString
        // passes null, so it always describes the base locomotion.
        if (side == null || modificators == null || modificators.count == 0)
            return baseLocoType;
        
        // A modifier with no refIds applies to every side. Otherwise the moving side's id must be
        // listed in it.
        ModificatorList mods = modificators.with (m => m.effect == ModificatorEffectType.SetLocomotionType && (ListUtil.isNullOrEmpty (m.refIds) || m.refIds.Contains (side.id)));
        if (Util.isNullOrEmpty (mods))
            return baseLocoType;
        // The newest matching modifier wins. A degrade added later therefore overrides an earlier
        // upgrade for the same side.
        Modificator mod = mods.last ();
        // The first string names the enum value, with LocomotionType.None as the default given to
        // the parser. A modifier without strings leaves the base locomotion in force.
        if (mod.hasStrings ())
            return ParserUtil.ToEnum (mod.getString (0), LocomotionType.None);
        return baseLocoType;
    }
    #endregion
    #region Extra Properties
    protected bool pIsOneWay { get; set; }
    #endregion

    #region Accessors
    /// <summary>
    /// A direction of None makes the connection two-way regardless of modifiers. Otherwise the
    /// modifiers are scanned newest first and the first enable or disable decides. For example,
    /// [Enabled, Disabled] yields false because Disabled is newer. With neither effect present, the
    /// parsed pIsOneWay applies.
    /// </summary>
    public bool isOneWay {
        get {
            if (connectionDirection == ConnectionDirectionType.None)
                return false;

            // Check modifs, BACKWARD go through
            ModificatorList ml = GetModifiers ();
            for (int j = ml.count - 1; j >= 0; j--) {
                if (ml [j].effect == ModificatorEffectType.OneWayConnectionDisabled)
                    return false;
                if (ml [j].effect == ModificatorEffectType.OneWayConnectionEnabled)
                    return true;
            }
            return pIsOneWay;
        }
    }
    public Region regionA { get; protected set; }
    public Region regionB { get; protected set; }
    public ConnectionDirectionType connectionDirection { get; protected set; }
    /// <summary>
    /// Stays null until a modifier is added or a "bonus" entry is parsed, which is why the readers
    /// null-check it.
    /// </summary>
    protected ModificatorList modificators { get; set; }
    #endregion

    #region Methods
    public RegionConnection() : this(Guid.NewGuid()) {
    }
    /// <summary>
    /// Both ends start as empty Region objects, so regionA and regionB are non-null before connect
    /// or parsing. toDictionary relies on that when it reads their ids.
    /// </summary>
    public RegionConnection(Guid id) : base(id) {
        // Strange behaviour if no baseType is defined
        baseType = null;
        baseLocoType = LocomotionType.None;
        pNaturalType = NaturalType.None;
        pAttackCFModifier = 0;
        pDefenseCFModifier = 0;
        pIconPath = null;
        pCfModifiedOnlyUntilMainRound = false;
        pBaseCrossCost = 0;
        pAirCrossCost = 0;
        regionA = new Region ();
        regionB = new Region ();
        connectionDirection = ConnectionDirectionType.None;
        pIsOneWay = false;
    }
    /// <summary>
    /// Checks run in a fixed priority order: air, railroad, road, bridge, then terrain. For
    /// example, RoadBridge costs 0.5 because road is checked before bridge. RailRoadBridge with
    /// allowRailroad false skips the rail check, fails hasRoad and so costs 0 as a bridge. When
    /// updateStrings is false, the labels keep the values from the last call that set them.
    /// </summary>
    public float crossCost(UnitStack stack, bool allowRailroad, bool updateStrings, NationSide movingSide, DomainType moveDomain) {
        if (moveDomain == DomainType.Air) {
            if (updateStrings) {
                lastDebugCostStr = "Air";
                lastCostStr = L.str("Connection_NaturalType_Aerial");
            }   
            return airCrossCost;
        }

        if (allowRailroad && hasRailRoad(stack, movingSide)) {
            if (updateStrings) {
                lastDebugCostStr = "Rail Road";
                lastCostStr = L.str("Connection_LocomotionType_RailRoad");
            }
            return 0f;
        }
        if (hasRoad (movingSide)) {
            if (updateStrings) {
                lastDebugCostStr = "Road";
                lastCostStr = L.str("Connection_LocomotionType_Road");
            }
            return 0.5f;
        }
        if (hasBridge (movingSide)) {
            if (updateStrings) {
                lastDebugCostStr = "Bridge";
                lastCostStr = L.str("Connection_LocomotionType_Bridge");
            }
            return 0f;
        }
        if (updateStrings) {
            lastDebugCostStr = naturalType.ToString ();
            // Normal terrain gets an empty label, so only notable terrain is named.
            lastCostStr = naturalType != NaturalType.Normal ? L.str (LocalTypes.naturalTypeLocaString (naturalType)) : "";
        }
        return baseCrossCost;
    }
    /// <summary>
    /// A plain Bridge does not cancel terrain cost here, although crossCost gives it 0. Only an
    /// allowed railroad, Road or RoadBridge does.
    /// </summary>
    public bool cancelTerrainCost(UnitStack stack, bool allowRailroad, NationSide movingSide) {
        if (((allowRailroad && hasRailRoad(stack, movingSide)) || LocoType(movingSide) == LocomotionType.Road || LocoType(movingSide) == LocomotionType.RoadBridge)) {
            return true;
        }
        return false;
    }
    public bool hasBridge(NationSide movingSide) {
        return LocoType(movingSide) == LocomotionType.Bridge || LocoType (movingSide) == LocomotionType.RailRoadBridge || LocoType (movingSide) == LocomotionType.RoadBridge;
    }
    public bool hasRoad(NationSide movingSide) {
        return LocoType (movingSide) == LocomotionType.RoadBridge || LocoType (movingSide) == LocomotionType.Road;
    }
    /// <summary>
    /// Rail needs both ends held by the same side, regionA on the same side as the stack, and a
    /// rail locomotion type for the moving side.
    /// </summary>
    public bool hasRailRoad(UnitStack stack, NationSide movingSide) {
        return regionsHaveSameSide() && regionA.hasSameSide(stack) && hasRailRoad(movingSide);
    }
    public bool hasRailRoad (NationSide movingSide) {
        // A debug switch that makes every railroad check fail.
        if (SharedData.debugMode == true && SharedData.debugNoRailroad == true) {
            return false;
        }
        return LocoType (movingSide) == LocomotionType.RailRoadBridge || LocoType (movingSide) == LocomotionType.RailRoad;
    }
    public bool hasPort(NationSide movingSide) {
        return LocoType (movingSide) == LocomotionType.Port;
    }
    public bool regionsHaveSameSide() {
        if (regionA == null)
            return false;
        return regionA.hasSameSide(regionB);
    }
    public bool hasSameDomain() {
        return regionA != null && regionB != null && regionA.domain == regionB.domain;
    }
    public bool hasDomain(DomainType dA, DomainType dB) {
        if (regionA == null || regionB == null)
            return false;
        return (regionA.domain == dA && regionB.domain == dB) || (regionA.domain == dB && regionB.domain == dA);
    }
    public void connect(Region region, Region toRegion) {
        regionA = region;
        regionB = toRegion;
    }
    public bool contains(Region region) {
        return regionA == region || regionB == region;
    }
    public string toString() {
        StringBuilder str = new StringBuilder ();
        if (hasRailRoad (null))
            str.Append ("RailRoad ");
        if (hasRoad (null))
            str.Append ("Road ");
        if (hasBridge (null))
            str.Append ("Bridge ");
        str.Append (naturalType.ToString ());
        return str.ToString ();
    }
    /// <summary>
    /// Ends are compared by id. Any region whose id differs from regionA's yields regionA, so only
    /// regionA itself yields regionB.
    /// </summary>
    public Region connectedRegion(Region region) {
        if (region == null || regionA == null)
            return null;
        if (regionA.id != region.id)
            return regionA;
        return regionB;
    }
    /// <summary>
    /// naturalType is written as resolved, so a type-derived value is saved in place of
    /// pNaturalType. Modifiers are written under "bonus" only when there is at least one.
    /// </summary>
    public override Dictionary<String, object> toDictionary()
    {
        Dictionary<String, object> dict = base.toDictionary();
        dict["naturalType"] = naturalType;
        dict["regionA"] = regionA.id.ToString ();
        dict["regionB"] = regionB.id.ToString ();
        dict["direction"] = connectionDirection.ToString();
        if (modificators != null && modificators.count > 0)
        {
            dict["bonus"] = modificators.toDictionary ();
        }
        return dict;
    }
    public override bool fromDictionary(Dictionary<String, object> parser, bool fromSave)
    {
        base.fromDictionary(parser, fromSave);
        // typeId is read only for scenario data, not saves. The new ConnectionType carries just
        // the id until updateIdModels resolves it.
        if (!fromSave)
        {
            Guid typeId = ParserUtil.GetGuid (parser, "typeId");
            baseType = new ConnectionType (typeId);
        }
        // Each read keeps the current value when its key is absent, so a partial dictionary
        // updates only the fields it names.
        pIconPath = ParserUtil.GetString(parser, "iconPath", pIconPath);
        pNaturalType = ParserUtil.GetEnum<NaturalType>(parser, "naturalType", pNaturalType);
        baseLocoType = ParserUtil.GetEnum<LocomotionType>(parser, "locomotionType", baseLocoType);
        connectionDirection = ParserUtil.GetEnum<ConnectionDirectionType>(parser, "direction",connectionDirection);
        pIsOneWay = ParserUtil.GetBoolean(parser, "isOneWay", pIsOneWay);
        pAttackCFModifier = ParserUtil.GetInt32(parser, "atkCFModifier", pAttackCFModifier);
        pDefenseCFModifier = ParserUtil.GetInt32(parser, "defCFModifier", pDefenseCFModifier);
        pCfModifiedOnlyUntilMainRound = ParserUtil.GetBoolean(parser, "cfOnlyUntilMainRound", pCfModifiedOnlyUntilMainRound);
        pBaseCrossCost = ParserUtil.GetInt32(parser, "moveModifier", pBaseCrossCost);
        pAirCrossCost = ParserUtil.GetInt32(parser, "airMoveCost", pAirCrossCost);
		// These Regions carry only an id. The controller's updateIdModels replaces them with the
		// scenario's Region objects.
		if (parser.ContainsKey ("regionA"))
			regionA = new Region (ParserUtil.GetGuid(parser, "regionA"));
		if (parser.ContainsKey ("regionB"))
			regionB = new Region (ParserUtil.GetGuid(parser, "regionB"));
        if (parser.ContainsKey("bonus"))
        {
            if (modificators == null)
            {
                modificators = new ModificatorList();
            }
            // Parsed modifiers go into the existing list rather than a fresh one.
            modificators.fromDictionary(parser["bonus"] as Dictionary<string, object>);
        }
        return true;
    }

    /// <summary>
    /// Resolves modifier references, then replaces baseType with the GM.connectionTypes entry for
    /// its id. baseType stays null if none was parsed.
    /// </summary>
    public void updateIdModels(ScenarioController sc) {
        modificators?.updateIdModels (sc);
        if (baseType != null)
            baseType = GM.connectionTypes [baseType.id]; // Load a copy
    }

    public void AddModifier(Modificator mod) {
        if (modificators == null)
            modificators = new ModificatorList();
        modificators.Add(mod);
    }
    public void AddModifiers(ModificatorList modList) {
        if (modList == null)
            return;
        if (modificators == null)
            modificators = new ModificatorList();
        modificators.add (modList);
    }
    public void RemoveModifier(Modificator mod, bool force = false) {
        modificators?.remove(mod, force);
    }
    public void RemoveModifiers(CoreModel origin, bool force = false) {
        modificators?.remove(origin, force);
    }
    public void RemoveModifiers(ModificatorEffectType modType, bool force = false) {
        modificators?.remove(modType, force);
    }
    public ModificatorList GetModifiers() {
        if (modificators != null)
            return new ModificatorList (modificators);
        return new ModificatorList ();
    }
    /// <summary>
    /// The step down is based on baseLocoType, not on the current LocoType, so calling this twice
    /// adds a second modifier with the same value. RailRoad becomes Road, RoadBridge becomes
    /// Bridge, RailRoadBridge becomes RoadBridge, and any other base becomes None. The permanent,
    /// non-removable modifier applies to the sides listed in sideIds, or to every side if that list
    /// is empty.
    /// </summary>
    public void degradeLocomotionType(GameEventEffect effect, List<Guid> sideIds, string description) {
        LocomotionType to = LocomotionType.None;
        switch (baseLocoType) {
        case LocomotionType.RailRoad: 
            to = LocomotionType.Road;
            break;
        case LocomotionType.RoadBridge:
            to = LocomotionType.Bridge;
            break;
        case LocomotionType.RailRoadBridge:
            to = LocomotionType.RoadBridge;
            break;
        }
        List<String> vals = new List<string> () {
			to.ToString ()
		};
		Modificator m = new Modificator (ModificatorEffectType.SetLocomotionType, ModificatorType.Alteration, ModificatorDurationType.Permanent, description, sideIds, vals, GamePhaseType.None, effect);
        m.removable = false;
        AddModifier(m);
    }
    /// <summary>
    /// Names the two ends, while toString describes the terrain and routes.
    /// </summary>
    public override string ToString() {
        return (regionA == null ? "null" : regionA.name) + " <-> " + (regionB == null ? "null" : regionB.name);
    }
    #endregion
}
