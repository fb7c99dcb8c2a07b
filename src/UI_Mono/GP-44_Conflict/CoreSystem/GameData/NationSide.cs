/*
 * Holds one side of a scenario: the nations grouped under it, its shared gold and victory points,
 * its flags, colours and rule switches, its relations with other sides, and a list of modifiers.
 * The name and flag getters use a side-level string when it is set and otherwise fall back to the
 * main nation's value. airSupremacy and canBreakthrough combine a loaded flag with the modifier
 * list. fromDictionary fills everything from scenario or save data. For saves it only records
 * nation ids in nationsFromSave, and the controller's updateIdModels turns them into Nation
 * objects later. Sides compare and hash by id, so relation lookups match any instance that carries
 * the same id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class NationSide : CoreModel, IModifiable
{
    public string description;

    public string nounPhrase { get; protected set; }

    public bool playable { get; set; }
    protected bool pCanEntrench { get; set; }
    protected bool pCanBreakthrough { get; set; }
    public bool assaultsWithoutSiege { get; private set; }
    /// <summary>
    /// Loaded from "airSupremacy" and read by airSupremacy only when no AirSupremacy modifier is
    /// present.
    /// </summary>
    private bool pAirSupremacy;
    protected bool pCanTakeRailroad { get; set; }
    /// <summary>
    /// Holds gold and victory points; treasury and victoryPoints read and write through it and
    /// create it when it is null.
    /// </summary>
    public BasicResources resources { get; set; }
    public int winningScore { get; set; }
    public int battleMoraleBonus { get; set; }
    public int consecutiveBreakthroughs { get; protected set; }
    public BasicResources regularIncome { get; set; }
    /// <summary>
    /// An empty string here makes flag fall back to the main nation's flag texture; pSideMapFlag
    /// and pSideName work the same way for mapFlag and DisplayName.
    /// </summary>
    protected string pSideFlag { get; set; }
    protected string pSideMapFlag { get; set; }
    public string battleAttackerFlag { get; protected set; }
    public string battleDefenderFlag { get; protected set; }
    protected string pSideName { get; set; }
    public string scenarioHint { get; protected set; }
    /// <summary>
    /// The mainNation setter only stores a nation that is already in nations, so this normally
    /// refers to a member.
    /// </summary>
    protected Nation pMainNation { get; set; }
    public List<Nation> nations { get; protected set; }
    public bool neutral { get; protected set; }
    public bool aiOnly { get; protected set; }
    public Direction facing { get; protected set; }
    public bool alwaysShootsFirst { get; protected set; }
    public bool attacksWithoutLeader { get; protected set; }
    public bool multiStackAttack { get; protected set; }
    public Color sideColor { get; protected set; }
    public Color minimapColor { get; protected set; }
    public Color sideTextColor { get; protected set; }
    public bool anonymousUnits { get; set; }
    public string iconAnonymousUnits { get; protected set; }
    /// <summary>
    /// Stays null until a modifier is added or "bonus" is loaded, which is why every modifier
    /// method checks for null or creates the list first.
    /// </summary>
    protected ModificatorList modificators { get; set; }
    public int maxCardsInHand { get; protected set; }
    public FOWType fowType { get; protected set; }
    public int fowViewRange { get; protected set; }
    public int replacements { get; private set; }

    public string victoryTheme = string.Empty;
    public NationSide() : this(Guid.NewGuid()) {}
    /// <summary>
    /// Most switches start false and strings empty, but entrenching, taking railroads and playable
    /// start true; the card limit and winning score come from SharedData.
    /// </summary>
    public NationSide(Guid id) : base(id)
    {
        alwaysShootsFirst = false;
        anonymousUnits = false;
        assaultsWithoutSiege = false;
        attacksWithoutLeader = false;
        battleAttackerFlag = string.Empty;
        battleDefenderFlag = string.Empty;
        battleMoraleBonus = 0;
        consecutiveBreakthroughs = 0;
        fowType = FOWType.None;
        fowViewRange = 0;
        iconAnonymousUnits = null;
        maxCardsInHand = SharedData.maxCardsInHandDefault;
        multiStackAttack = false;
        nations = new List<Nation>();
        pAirSupremacy = false;
        pCanBreakthrough = false;
        pCanEntrench = true;
        pCanTakeRailroad = true;
        pSideFlag = string.Empty;
        pSideMapFlag = string.Empty;
        pSideName = string.Empty;
        playable = true;
        regularIncome = new BasicResources(0, 0);
        replacements = 0;
        resources = new BasicResources(0, 0);
        scenarioHint = string.Empty;
        winningScore = SharedData.defaultWinningScore;
    }
    public int victoryPoints
    {
        get
        {
            // A side without resources reports 0 instead of throwing.
            return resources?.victoryPoints ?? 0;
        }
        set
        {
            // Negative input is clamped, so setting -3 stores 0.
            if (value < 0)
            {
                value = 0;
            }
            if (resources == null)
            {
                // The constructor takes gold first and victory points second, matching the (value,
                // 0) call in the treasury setter.
                resources = new BasicResources(0, value);
                return;
            }
            resources.victoryPoints = value;
        }
    }
    public int treasury
    {
        get
        {
            // Reads and writes gold with the same null handling and zero floor as victoryPoints.
            return resources?.gold ?? 0;
        }
        set
        {
            if (value < 0)
            {
                value = 0;
            }
            if (resources == null)
            {
                resources = new BasicResources(value, 0);
                return;
            }
            resources.gold = value;
        }
    }
    public int count //num. de nacoes deste lado.
    {
        get
        {
            return nations.Count;
        }
    }
    public string DisplayName
    {
        get
        {
            // The side's own name wins; with no name and no main nation the result is an empty
            // string rather than null. Setting DisplayName to empty brings the fallback back.
            if (!string.IsNullOrEmpty(pSideName))
            {
                return pSideName;
            }
            if (pMainNation == null)
            {
                return string.Empty;
            }
            return mainNation.nameM;
        }
        set
        {
            pSideName = value;
        }
    }
    public string mapFlag
    {
        get
        {
            // Same precedence as DisplayName: the side's map flag, then the main nation's map flag
            // texture, then empty.
            if (!string.IsNullOrEmpty(pSideMapFlag))
            {
                return pSideMapFlag;
            }
            if (pMainNation == null)
            {
                return string.Empty;
            }
            return mainNation.mapFlagTexture;
        }
        set
        {
            pSideMapFlag = value;
        }
    }
    public string flag
    {
        // Read-only; the side-level value comes only from "sideFlag" in fromDictionary.
        get
        {
            if (!string.IsNullOrEmpty(pSideFlag))
            {
                return pSideFlag;
            }
            if (pMainNation == null)
            {
                return string.Empty;
            }
            return mainNation.flagTexture;
        }
    }
    public int maneuverTestModifier
    {
        get
        {
            // Takes the largest navalManeuverModifier among the nations, floored at 0 because
            // result starts at 0. For modifiers -1, 2 and 1 the result is 2; all negative values
            // or no nations give 0.
            int result = 0;
            int num = count;
            for (int i = 0; i < num; i++)
            {
                result = Math.Max(result, this[i].navalManeuverModifier);
            }
            return result;
        }
    }
    public bool airSupremacy
    {
        get
        {
            // When several AirSupremacy modifiers exist, the last one in the list decides; with
            // none, the loaded flag decides.
            ModificatorList modifiers = GetModifiers().withEffect(ModificatorEffectType.AirSupremacy);
            if (Util.isNullOrEmpty(modifiers))
            {
                return pAirSupremacy;
            }
            return modifiers.last().valueAsBool();
        }
    }
    public void addNation(Nation nation)
    {
        // A nation already in the list is not added again.
        if (!nations.Contains(nation))
        {
            nations.Add(nation);
        }
    }
    public bool removeNation(Nation nation)
    {
        // Returns whether the nation was in the list.
        return nations.Remove(nation);
    }
    public Nation nationFor(Guid id)//retorna uma nação com base no id
    {
        // Linear search by id that returns null when nothing matches. fromDictionary uses it to
        // resolve "mainNation".
        for (int i = 0; i < count; i++)
        {
            if (nations[i].id == id)
            {
                return nations[i];
            }
        }
        return null;
    }
    public bool contains(Nation nation)//Verifica se essa nação pertence a lista.
    {
        // Membership is by id rather than by reference, so a separately loaded Nation with the
        // same id counts as a member.
        if (nation == null)
        {
            return false;
        }
        for (int i = 0; i < count; i++)
        {
            if (nations[i].id == nation.id)
            {
                return true;
            }
        }
        return false;
    }
    public bool contains(Region region)
    {
        if (region == null)
        {
            return false;
        }
        // A region's explicit side decides on its own; the owning nation is only checked when the
        // region has no side assigned.
        if (region.nationSide != null)
        {
            return region.nationSide == this;
        }
        if (region.nation == null)
        {
            return false;
        }
        for (int i = 0; i < count; i++)
        {
            if (nations[i].id == region.nation.id)
            {
                return true;
            }
        }
        return false;
    }
    public bool owns(UnitStack stack)
    {
        // A null or empty stack returns false. Otherwise every unit's nation must belong to this
        // side, so one foreign unit makes the whole stack not owned.
        if (Util.isNullOrEmpty(stack))
        {
            return false;
        }
        for (int i = 0; i < stack.count; i++)
        {
            if (!contains(stack[i].Nation))
            {
                return false;
            }
        }
        return true;
    }
    public Nation[] toArray()
    {
        return nations.ToArray();
    }
    public Nation this[int index]
    {
        get
        {
            // An out-of-range index returns null instead of throwing.
            if (index < 0 || index >= count)
            {
                return null;
            }
            return nations[index];
        }
    }
    public Nation this[Guid id]
    {
        get
        {
            // Same id search as nationFor. fromDictionary uses it to merge loaded data into
            // existing Nation objects.
            for (int i = 0; i < count; i++)
            {
                if (this[i].id == id)
                {
                    return this[i];
                }
            }
            return null;
        }
    }
    public Nation mainNation
    {
        get
        {
            return pMainNation;
        }
        set
        {
            // Values that are not already members, including null, are silently ignored, so
            // nations must be added first. fromDictionary loads "nations" before it reads
            // "mainNation" for this reason.
            if (nations.Contains(value))
            {
                pMainNation = value;
            }
        }
    }
    public void clear()
    {
        // Empties only the nation list; the controller calls it before refilling the list from
        // nationsFromSave.
        nations.Clear();
    }
    public void clearNationsFromSave()
    {
        nationsFromSave = null;
    }
    /// <summary>
    /// Ids read from a save; filled only when fromDictionary runs with fromSave set, and cleared by
    /// clearNationsFromSave once the controller has resolved them.
    /// </summary>
    public List<Guid> nationsFromSave { get; protected set; }
    public bool hasRadar()
    {
        for (int i = 0; i < count; i++)
        {
            if (this[i].hasRadar)
            {
                return true;
            }
        }
        return false;
    }
    public bool canEntrench
    {
        get { return pCanEntrench; }
        set
        {
            pCanEntrench = value;
        }
    }
    public bool canBreakthrough
    {
        get
        {
            // The loaded flag alone is enough; otherwise any AllowBreakthrough modifier grants
            // breakthrough.
            if (pCanBreakthrough)
            {
                return true;
            }
            return GetModifiers().hasEffect(ModificatorEffectType.AllowBreakthrough);
        }
    }
    public bool canTakeRailroad
    {
        get { return pCanTakeRailroad; }
    }
    public void setRelationWithNation(NationSide nationSide, NationRelation relation)
    {
        // A null side is ignored, and an existing entry for the same side id is replaced rather
        // than duplicated.
        if (nationSide == null)
        {
            return;
        }
        if (pRelations.ContainsKey(nationSide))
        {
            pRelations[nationSide] = relation;
            return;
        }
        pRelations.Add(nationSide, relation);
    }
    public void setRelationWithNation(NationSide nationSide, NationRelationType relation, int turn)
    {
        // Wraps the type and turn in a NationRelation and stores it through the other overload.
        NationRelation rel = new NationRelation(relation, turn);
        setRelationWithNation(nationSide, rel);
    }
    //Helper Methods
    public bool isInWarWithNation(NationSide nationSide)
    {
        // Sides with no stored relation give false here, and also in the allied and neutral checks
        // below.
        if (!pRelations.ContainsKey(nationSide))
        {
            return false;
        }
        return pRelations[nationSide].type == NationRelationType.Enemy;
    }
    public bool isAlliedWithNation(NationSide nationSide)
    {
        if (!pRelations.ContainsKey(nationSide))
        {
            return false;
        }
        return pRelations[nationSide].type == NationRelationType.Allied;
    }
    public bool isNeutralWithNation(NationSide nationSide)
    {
        if (!pRelations.ContainsKey(nationSide))
        {
            return false;
        }
        return pRelations[nationSide].type == NationRelationType.Neutral;
    }
    public NationRelationType relationTypeWithSide(NationSide nationSide)
    {
        // The same id yields Self before any lookup; an unknown side yields the SharedData default
        // instead of Undefined.
        if (id == nationSide.id)
        {
            return NationRelationType.Self;
        }
        if (!pRelations.ContainsKey(nationSide))
        {
            return SharedData.defaultNationRelation;
        }
        return pRelations[nationSide].type;
    }
    public NationRelation relationWithSide(NationSide nationSide)
    {
        // Null, self and unknown sides all give Undefined with turn 0. relationTypeWithSide
        // instead reports Self or the default type for these.
        if (nationSide == null || id == nationSide.id || !pRelations.ContainsKey(nationSide))
        {
            return new NationRelation(NationRelationType.Undefined, 0);
        }
        return pRelations[nationSide];
    }
    public int relationTurnWithSide(NationSide nationSide)
    {
        // Returns 0 for a null side, for this side itself and for any side with no stored
        // relation.
        if (nationSide == null || id == nationSide.id)
        {
            return 0;
        }
        if (!pRelations.ContainsKey(nationSide))
        {
            return 0;
        }
        return pRelations[nationSide].turn;
    }
    public List<NationSide> sidesInRelationWith(NationRelationType type)
    {
        // Returns an empty list, not null, when no stored relation has the requested type.
        List<NationSide> sides = new List<NationSide>();
        foreach (KeyValuePair<NationSide, NationRelation> kvp in pRelations)
        {
            if (kvp.Value.type == type)
            {
                sides.Add(kvp.Key);
            }
        }
        return sides;
    }
    public void clearRelations()
    {
        // Replaces the dictionary instead of clearing it.
        pRelations = new Dictionary<NationSide, NationRelation>();
    }
    /// <summary>
    /// Keyed by NationSide, but equality and hashing use only the id. A placeholder side built from
    /// an id, as fromDictionary creates, therefore finds the same entry as the real side.
    /// </summary>
    private Dictionary<NationSide, NationRelation> pRelations = new Dictionary<NationSide, NationRelation>();

    public static bool operator ==(NationSide nA, NationSide nB)
    {
        // The reference check also covers two nulls; otherwise one null means not equal, and two
        // distinct objects are equal when their ids match.
        if (ReferenceEquals(nA, nB))
        {
            return true;
        }
        if (((object)nA == null) || ((object)nB == null))
        {
            return false;
        }
        return nA.id == nB.id;
    }
    public static bool operator !=(NationSide nA, NationSide nB)
    {
        return !(nA == nB);//a==b -> !(a==b) -> a!=b.
    }
    public override bool Equals(object n)
    {
        if (n == null)
        {
            return false;
        }
        // Matches the == operator by comparing ids, and GetHashCode also uses the id, so
        // dictionary and list lookups treat same-id sides as one.
        return this.id == ((NationSide)n).id;//transforma em NationSide e compara os ids
    }
    public override int GetHashCode()
    {
        return this.id.GetHashCode();
    }
    /// <summary>
    /// Zero resource values, zero replacements and a false neutral flag are left out.
    /// fromDictionary keeps the current value for any missing key, so a side starting from
    /// constructor defaults reads them back unchanged; gold 0, for example, writes no "treasury"
    /// key.
    /// </summary>
    public override Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> parser = base.toDictionary();
        parser["anonymousUnits"] = this.anonymousUnits;
        List<object> list = new List<object>();
        for (int i = 0; i < this.nations.Count; i++)
        {
            list.Add(this.nations[i].toDictionary());
        }
        parser["nations"] = list;
        if (this.resources.victoryPoints != 0)
        {
            parser["initialVP"] = this.resources.victoryPoints;
        }
        if (this.resources.gold != 0)
        {
            parser["treasury"] = this.resources.gold;
        }
        if (this.replacements != 0)
        {
            parser["replacements"] = this.replacements;
        }
        if (this.neutral)
        {
            parser["neutral"] = this.neutral;
        }
        if (this.pRelations != null)
        {
            List<object> list2 = new List<object>(this.pRelations.Count);
            // Each relation is written as its type name, its turn and the other side's id string,
            // the keys fromDictionary reads back.
            foreach (KeyValuePair<NationSide, NationRelation> keyValuePair in this.pRelations)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary["relationType"] = keyValuePair.Value.type.ToString();
                dictionary["relationTurn"] = keyValuePair.Value.turn;
                dictionary["relationNationId"] = keyValuePair.Key.id.ToString();
                list2.Add(dictionary);
            }
            parser["relations"] = list2;
        }
        // "bonus" is written only when at least one modifier exists.
        if (this.modificators != null && this.modificators.count > 0)
        {
            parser["bonus"] = this.modificators.toDictionary();
        }
        return parser;
    }
    public void addReplacements(int repl)
    {
        // Adds with no clamping, so a negative argument lowers the count.
        replacements += repl;
    }
    public void setReplacements(int repl)
    {
        replacements = repl;
    }
    /// <summary>
    /// Every key is optional: each read passes the current value as the default, so missing keys
    /// leave fields untouched. The method always returns true.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        // The base class is loaded first, and its name is used further down for DisplayName.
        base.fromDictionary(parser, fromSave);
        description = ParserUtil.GetString(parser, "description", description);
        scenarioHint = ParserUtil.GetString(parser, "inGameHints", scenarioHint);
        nounPhrase = ParserUtil.GetString(parser, "nounPhrase", nounPhrase);
        pSideFlag = ParserUtil.GetString(parser, "sideFlag", pSideFlag);
        pSideMapFlag = ParserUtil.GetString(parser, "sideMapFlag", pSideMapFlag);
        battleAttackerFlag = ParserUtil.GetString(parser, "battleAttackerFlag", battleAttackerFlag);
        battleDefenderFlag = ParserUtil.GetString(parser, "battleDefenderFlag", battleDefenderFlag);
        victoryTheme = ParserUtil.GetString(parser, "victoryTheme", victoryTheme);
        assaultsWithoutSiege = ParserUtil.GetBoolean(parser, "assaultsWithoutSiege", assaultsWithoutSiege);
        pAirSupremacy = ParserUtil.GetBoolean(parser, "airSupremacy", pAirSupremacy);
        multiStackAttack = ParserUtil.GetBoolean(parser, "attacksFromSeveralRegions", multiStackAttack);
        attacksWithoutLeader = ParserUtil.GetBoolean(parser, "attacksWithoutLeader", attacksWithoutLeader);
        playable = ParserUtil.GetBoolean(parser, "playable", playable);
        neutral = ParserUtil.GetBoolean(parser, "neutral", neutral);
        aiOnly = ParserUtil.GetBoolean(parser, "aiOnly", aiOnly);
        pCanEntrench = ParserUtil.GetBoolean(parser, "canEntrench", pCanEntrench);
        pCanBreakthrough = ParserUtil.GetBoolean(parser, "canBreakthrough", pCanBreakthrough);
        pCanTakeRailroad = ParserUtil.GetBoolean(parser, "canTakeRailroad", pCanTakeRailroad);
        alwaysShootsFirst = ParserUtil.GetBoolean(parser, "alwaysShootsFirst", alwaysShootsFirst);
        consecutiveBreakthroughs = ParserUtil.GetInt32(parser, "consecutiveBreakthroughs", consecutiveBreakthroughs);
        resources.gold = ParserUtil.GetInt32(parser, "treasury", resources.gold);
        // Gold gets the same zero floor as the treasury setter.
        if (resources.gold < 0)
        {
            resources.gold = 0;
        }
        resources.victoryPoints = ParserUtil.GetInt32(parser, "initialVP", resources.victoryPoints);
        winningScore = ParserUtil.GetInt32(parser, "goalVP", winningScore);
        maxCardsInHand = ParserUtil.GetInt32(parser, "maxCardsInHand", maxCardsInHand);
        battleMoraleBonus = ParserUtil.GetInt32(parser, "battleMoraleBonus", battleMoraleBonus);
        replacements = ParserUtil.GetInt32(parser, "replacements", replacements);
        anonymousUnits = ParserUtil.GetBoolean(parser, "anonymousUnits", anonymousUnits);
        iconAnonymousUnits = ParserUtil.GetString(parser, "iconAnonymousUnits", iconAnonymousUnits);
        fowType = EnumTypes.str2EnumType<FOWType>(ParserUtil.GetString(parser, "fowType", ""), fowType);
        fowViewRange = ParserUtil.GetInt32(parser, "fowViewRange", fowViewRange);
        // Scenario data merges each entry into an existing Nation with the same id, or creates a
        // new one. New nations are added only after their data is loaded.
        if (parser.ContainsKey("nations"))
        {
            if (!fromSave)
            {
                List<object> list = parser["nations"] as List<object>;
                Dictionary<string, object> dictionary = null;
                Nation nation = null;
                if (list != null)
                {
                    foreach (object obj in list)
                    {
                        dictionary = (obj as Dictionary<string, object>);
                        if (dictionary != null)
                        {
                            Guid id = CoreModel.idFromDictionary(dictionary);
                            nation = this[id];
                            bool flag = nation == null;
                            if (nation == null)
                            {
                                nation = new Nation(id);
                            }
                            nation.fromDictionary(dictionary, fromSave);
                            if (flag)
                            {
                                addNation(nation);
                            }
                        }
                    }
                }
            }
            else if (parser.ContainsKey("nations"))
            {
                // Save data builds temporary Nation objects only to read their ids. Only entries
                // that parse successfully are kept, and NationSideController.updateIdModels later
                // swaps them for the real objects.
                List<object> list2 = parser["nations"] as List<object>;
                if (list2 != null)
                {
                    nationsFromSave = new List<Guid>();
                    for (int i = 0; i < list2.Count; i++)
                    {
                        Nation nation2 = new Nation();
                        if (nation2.fromDictionary(list2[i] as Dictionary<string, object>, fromSave))
                        {
                            nationsFromSave.Add(nation2.id);
                        }
                    }
                }
            }
        }
        // A missing or unknown id makes nationFor return null, so the current main nation is kept.
        // On the save path nations are not added here, so only nations already in the list can
        // match.
        Nation nation3 = nationFor(ParserUtil.GetGuid(parser, "mainNation", Guid.Empty));
        mainNation = (nation3 ?? mainNation);
        // The inherited name replaces any earlier side name, and the main nation's name is used
        // when that leaves it empty.
        DisplayName = name;
        if (string.IsNullOrEmpty(DisplayName) && mainNation != null)
        {
            DisplayName = mainNation.name;
        }
        // The current facing, as a string, is the default, so a missing "facing" key changes
        // nothing.
        facing = EnumTypes.str2EnumType<Direction>(ParserUtil.GetString(parser, "facing", facing.ToString()), facing);
        if (parser.ContainsKey("relations"))//lista com as infos das relações.
        {
            List<object> list3 = parser["relations"] as List<object>;
            if (list3 != null)
            {
                // type and turn live outside the loop, so an entry missing either field reuses the
                // previous entry's value; the first entry falls back to Self and 0.
                NationRelationType type = NationRelationType.Self;
                NationSide nationSide = null;
                int turn = 0;
                foreach (object obj2 in list3)
                {
                    Dictionary<string, object> dictionary2 = obj2 as Dictionary<string, object>;
                    type = EnumTypes.str2EnumType<NationRelationType>(ParserUtil.GetString(dictionary2, "relationType", type.ToString()), type);
                    turn = ParserUtil.GetInt32(dictionary2, "relationTurn", turn);
                    // Only a placeholder side holding the id is created as the key. This works
                    // because relation lookups compare by id; a missing id gives a Guid.Empty
                    // side.
                    nationSide = new NationSide(ParserUtil.GetGuid(dictionary2, "relationNationId", Guid.Empty));
                    setRelationWithNation(nationSide, new NationRelation(type, turn));
                }
            }
        }
        if (parser.ContainsKey("bonus"))
        {
            // The modifier list is created when needed and then loaded from the "bonus"
            // dictionary.
            if (modificators == null)
            {
                modificators = new ModificatorList();
            }
            modificators.fromDictionary(parser["bonus"] as Dictionary<string, object>);
        }
        // Each colour changes only when a non-empty hex string is present; otherwise it keeps its
        // current value.
        string text = ParserUtil.GetString(parser, "sideColor", string.Empty);
        if (!string.IsNullOrEmpty(text))
        {
            sideColor = ConvertUtil.HexToColor(text);
        }
        text = ParserUtil.GetString(parser, "miniMapColor", string.Empty);
        if (!string.IsNullOrEmpty(text))
        {
            minimapColor = ConvertUtil.HexToColor(text);
        }
        text = ParserUtil.GetString(parser, "sideTextColor", string.Empty);
        if (!string.IsNullOrEmpty(text))
        {
            sideTextColor = ConvertUtil.HexToColor(text);
        }
        return true;
    }
    public void updateIdModels(ScenarioController sc)
    {
        // Passes the scenario controller to each non-null nation and then to the modifier list.
        if (!ListUtil.isNullOrEmpty(nations))
        {
            for (int i = 0; i < nations.Count; i++)
            {
                if (nations[i] != null)
                {
                    nations[i].updateIdModels(sc);
                }
            }
        }
        if (modificators != null)
        {
            modificators.updateIdModels(sc);
        }
    }
    #region IModifiable
    public void AddModifier(Modificator mod)
    {
        // The list is created on first use.
        if (modificators == null)
        {
            modificators = new ModificatorList();
        }
        modificators.Add(mod);
    }
    public void AddModifiers(ModificatorList modList)
    {
        // A null list is ignored.
        if (modList == null)
        {
            return;
        }
        if (modificators == null)
        {
            modificators = new ModificatorList();
        }
        modificators.add(modList);
    }
    public void RemoveModifier(Modificator mod, bool force = false)
    {
        // With no list yet there is nothing to remove, so the call does nothing.
        if (modificators != null)
        {
            modificators.remove(mod, force);
        }
    }
    public void RemoveModifiers(CoreModel origin, bool force = false)
    {
        if (modificators != null)
        {
            modificators.remove(origin, force);
        }
    }
    public void RemoveModifiers(ModificatorEffectType modType, bool force = false)
    {
        if (modificators != null)
        {
            modificators.remove(modType, force);
        }
    }
    public void clearModificator()
    {
        // Leaves an empty list rather than null, so toDictionary then skips "bonus" because the
        // count is 0.
        modificators = new ModificatorList();
    }
    public ModificatorList GetModifiers()
    {
        // Never returns null and returns a new list object on every call, so callers can chain
        // withEffect or hasEffect directly.
        if (modificators == null)
        {
            return new ModificatorList();
        }
        return new ModificatorList(modificators);
    }
    #endregion
}
