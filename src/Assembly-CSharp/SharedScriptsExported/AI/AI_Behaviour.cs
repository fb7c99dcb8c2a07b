/*
 * Keeps the AI profiles that steer one side's units and picks the profile to use for a given unit.
 * There are three layers of profile: a main profile for the whole side, per-unit overrides keyed
 * by unit id, and role profiles built on first request from GM.sc.AIRoles. load creates the maps
 * and the not-supplied profile, then reads the scenario AI file. updateAIProfilesFromDictionary
 * filters the file's entries by side, turn and trigger, and loadTurnFromDictionary installs each
 * entry that passes. load must run before any lookup, because the maps are only created there.
 */
using System;
using System.Collections.Generic;

public class AI_Behaviour
{
    public const string DEFAULT_ROLE = "Default";
    public const string NOT_SUPPLIED_ROLE = "NotSupplied";
    /// <summary>
    /// Role names are built as this prefix plus the UnitRoleType name, e.g. "_Type" +
    /// "StrategicBomber" gives the value of STRATEGIC_BOMBER_ROLE.
    /// </summary>
    public const string PREFIX_ROLE_TYPE = "_Type";
    public const string PREFIX_ROLE_DEFENSE_TYPE = "_TypeDefense";
    public const string STRATEGIC_BOMBER_ROLE = "_TypeStrategicBomber";
    public const string BOMBER_ROLE = "_TypeBomber";
    /// <summary>
    /// Equals PREFIX_ROLE_DEFENSE_TYPE followed by BOMBER_ROLE; it is used for air-domain strategic
    /// bombers in defense.
    /// </summary>
    public const string BOMBER_ROLE_DEFENSE = "_TypeDefense_TypeBomber";
    public const string DECOY_ROLE = "_TypeDecoy";

    /// <summary>
    /// Returned for any unsupplied unit, ahead of any per-unit override or role profile.
    /// </summary>
    public AI_Profile notSuppliedAIProfile { get; protected set; }

    protected AI_Mind mind;
    protected AI_Profile mainAIProfile;
    /// <summary>
    /// Per-unit overrides; emptied whenever a new main profile is installed.
    /// </summary>
    protected Dictionary<Guid, AI_Profile> unitsAIProfiles;
    /// <summary>
    /// Cache of role profiles, one per role name, filled lazily by the two lookup methods.
    /// </summary>
    protected Dictionary<string, AI_Profile> roleNameAIProfiles;

    public AI_Behaviour(AI_Mind mind)
    {
        this.mind = mind;
    }

    /// <summary>
    /// Calling this again drops all overrides and cached role profiles but keeps mainAIProfile,
    /// which is only replaced by a profile stamped with a turn no older than its own.
    /// </summary>
    public void load()
    {
        unitsAIProfiles = new Dictionary<Guid, AI_Profile>();
        roleNameAIProfiles = new Dictionary<string, AI_Profile>();
        notSuppliedAIProfile = new AI_Profile(NOT_SUPPLIED_ROLE, new AI_Role(NOT_SUPPLIED_ROLE));
        updateAIProfilesFromDictionary();
    }

    /// <summary>
    /// Unlike loadTurnFromDictionary, this installs the profile without comparing update turns. A
    /// null or empty unit list makes it the main profile and wipes every per-unit override.
    /// </summary>
    public void applyAIProfileTo(AI_Profile aiProfile, List<Guid> matchingUnits)
    {
        aiProfile.setGameTurnUpdated(GM.sc.CurrentTurn);

        if (ListUtil.isNullOrEmpty(matchingUnits))
        {
            mainAIProfile = aiProfile;
            unitsAIProfiles.Clear();
            return;
        }

        foreach (Guid unitId in matchingUnits)
        {
            unitsAIProfiles[unitId] = aiProfile;
        }
    }

    /// <summary>
    /// Returns each distinct profile once, with the main profile first, then the unit overrides,
    /// then the role profiles; List.Contains drops repeats, such as one profile shared by many
    /// units.
    /// </summary>
    public List<AI_Profile> getCurrentProfiles()
    {
        var currentAIProfiles = new List<AI_Profile>();

        if (mainAIProfile != null)
        {
            currentAIProfiles.Add(mainAIProfile);
        }

        if (DictionaryUtil.isNotEmpty(unitsAIProfiles))
        {
            foreach (var pair in unitsAIProfiles)
            {
                if (currentAIProfiles.Contains(pair.Value))
                {
                    continue;
                }

                currentAIProfiles.Add(pair.Value);
            }
        }

        if (DictionaryUtil.isNotEmpty(roleNameAIProfiles))
        {
            foreach (var pair in roleNameAIProfiles)
            {
                if (currentAIProfiles.Contains(pair.Value))
                {
                    continue;
                }

                currentAIProfiles.Add(pair.Value);
            }
        }

        return currentAIProfiles;
    }

    /// <summary>
    /// Builds "_TypeDefense" + role, e.g. a non-air StrategicBomber gives
    /// "_TypeDefenseStrategicBomber", while an air one gives "_TypeDefense_TypeBomber". Unlike
    /// getAIProfileForUnit it ignores supply and per-unit overrides, and falls back only to
    /// parentAIProfile, which may be null.
    /// </summary>
    public AI_Profile getAIProfileForUnitInDefense(Unit unit, AI_Profile parentAIProfile = null)
    {
        var unitRoleName = PREFIX_ROLE_DEFENSE_TYPE + unit.Role.ToString();

        if (unit.Role == UnitRoleType.StrategicBomber && unit.MainMoveDomain == DomainType.Air)
        {
            unitRoleName = BOMBER_ROLE_DEFENSE;
        }

        var aiRole = GM.sc.AIRoles[unitRoleName];
        if (aiRole != null)
        {
            // The profile is created once per role name, so later calls return the same instance,
            // and it also shows up in getCurrentProfiles.
            if (!roleNameAIProfiles.ContainsKey(unitRoleName))
            {
                roleNameAIProfiles[unitRoleName] = new AI_Profile(unitRoleName, aiRole);
            }
            return roleNameAIProfiles[unitRoleName];
        }

        return parentAIProfile;
    }

    /// <summary>
    /// Lookup order: the not-supplied profile, then the unit's override, then the role profile,
    /// then parentAIProfile, then the main profile.
    /// </summary>
    public AI_Profile getAIProfileForUnit(Unit unit, AI_Profile parentAIProfile = null)
    {
        AI_Profile aiProfile = null;

        var unitRoleName = PREFIX_ROLE_TYPE + unit.Role.ToString();

        // The decoy check comes first, so a decoy strategic bomber gets DECOY_ROLE, not
        // BOMBER_ROLE.
        if (unit.IsDecoy)
        {
            unitRoleName = DECOY_ROLE;
        }
        else if (unit.Role == UnitRoleType.StrategicBomber && unit.MainMoveDomain == DomainType.Air)
        {
            unitRoleName = BOMBER_ROLE;
       
        }

        // This check runs before the override lookup, so an unsupplied unit ignores its own
        // override.
        if (!unit.IsSupplied())
        {
            return notSuppliedAIProfile;
        }

        if (unitsAIProfiles.TryGetValue(unit.id, out aiProfile))
        {
            return aiProfile;
        }

        var aiRole = GM.sc.AIRoles[unitRoleName];
        if (aiRole != null)
        {
            if (!roleNameAIProfiles.ContainsKey(unitRoleName))
            {
                roleNameAIProfiles[unitRoleName] = new AI_Profile(unitRoleName, aiRole);
            }
            return roleNameAIProfiles[unitRoleName];
        }

        // Can be null if neither a parent nor a main profile exists yet.
        return parentAIProfile ?? mainAIProfile;
    }

    /// <summary>
    /// Rereads the scenario AI file on each call. It expects "scenarioai" to be a list of side
    /// entries, each with a "side" GUID and a "turns" list, and uses only entries for
    /// mind.nationSide. Existing profiles are not cleared first, so each call layers on top of the
    /// last under loadTurnFromDictionary's replacement rules.
    /// </summary>
    public void updateAIProfilesFromDictionary()
    {
        var scenarioAIParser = ParserUtil.Load(GM.sc.Current.fullPathScenarioAIFile);
        if (scenarioAIParser == null || !scenarioAIParser.ContainsKey("scenarioai"))
        {
            return;
        }

        var aiScenarioParsers = scenarioAIParser["scenarioai"] as List<object>;
        foreach (Dictionary<string, object> sideParser in aiScenarioParsers)
        {
            if (sideParser == null || !sideParser.ContainsKey("side"))
            {
                continue;
            }

            string nationGuidStr = sideParser["side"].ToString();
            // new Guid throws FormatException if the side string is not in GUID form.
            NationSide nationSide = GM.nationSides[new Guid(nationGuidStr)];
            if (nationSide == null || nationSide != mind.nationSide)
            {
                continue;
            }

            if (!sideParser.ContainsKey("turns"))
            {
                continue;
            }

            loadTurnsFromDictionary(sideParser);
        }

        // Makes sure a main profile exists after loading, built from the "Default" role.
        if (mainAIProfile == null)
        {
            mainAIProfile = new AI_Profile(DEFAULT_ROLE, GM.sc.AIRoles[DEFAULT_ROLE]);
        }
    }

    /// <summary>
    /// Each turn entry must pass a turn filter and then a trigger filter. Entries that pass are
    /// installed in file order, so a later entry can replace an earlier one.
    /// </summary>
    protected void loadTurnsFromDictionary(Dictionary<string, object> parser)
    {
        var aiTurnsParsers = parser["turns"] as List<object>;
        foreach (Dictionary<string, object> aiTurnParser in aiTurnsParsers)
        {
            if (aiTurnParser == null)
            {
                continue;
            }

            // Between Turn Change
            var turnsList = ParserUtil.GetIntList(aiTurnParser, "gameTurns");
            // With "gameTurns", the entry applies only on the listed turns, e.g. [3,5] matches
            // turns 3 and 5. Otherwise "turn" makes it apply from that turn onward: turn 4 matches
            // turns 4, 5 and later but not turn 3. A missing "turn" defaults to int.MinValue,
            // which is negative, so the entry is skipped.
            if (!ListUtil.isNullOrEmpty(turnsList))
            {
                if (!turnsList.Contains(GM.sc.CurrentTurn))
                {
                    continue;
                }
            }
            else
            {
                var aiTurn = ParserUtil.GetInt32(aiTurnParser, "turn", int.MinValue);
                if ((aiTurn < 0) || (aiTurn > GM.sc.CurrentTurn))
                {
                    continue;
                }
            }

            // Triggers
            AIScenarioTrigger trigger = EnumTypes.str2EnumType<AIScenarioTrigger>(ParserUtil.GetString(aiTurnParser, "trigger", AIScenarioTrigger.None.ToString()));

            // foundTriggers counts listed items that meet the condition. maxTriggers is the full
            // list length, including items skipped for an empty GUID or an unknown id, so those
            // items can never be matched.
            int foundTriggers = 0;
            int maxTriggers = 0;

            switch (trigger)
            {
                // Conquered means the region is allied with this side; lost means it is an enemy
                // region.
                case AIScenarioTrigger.RegionConquered:
                case AIScenarioTrigger.RegionLost:

                    if (aiTurnParser.ContainsKey("triggerRegions"))
                    {
                        List<string> triggerRegionsList = ParserUtil.GetStringList(aiTurnParser, "triggerRegions");
                        if (!ListUtil.isNullOrEmpty(triggerRegionsList))
                        {
                            maxTriggers = triggerRegionsList.Count;
                            foreach (string regionStr in triggerRegionsList)
                            {
                                // new Guid throws on a malformed string; an all-zero GUID is
                                // skipped but still counted in maxTriggers.
                                var regionGuid = new Guid(regionStr);
                                if (regionGuid == Guid.Empty)
                                {
                                    continue;
                                }

                                var region = GM.regions[regionGuid];
                                if (region == null)
                                {
                                    continue;
                                }

                                if (trigger == AIScenarioTrigger.RegionConquered && region.isAllied(mind.nationSide))
                                {
                                    foundTriggers++;
                                }
                                else if (trigger == AIScenarioTrigger.RegionLost && region.isEnemy(mind.nationSide))
                                {
                                    foundTriggers++;
                                }
                            }
                        }
                    }

                    break;

                // Conquered means the structure's nation belongs to this side; lost means it does
                // not. Structures that no region contains are skipped.
                case AIScenarioTrigger.StructureConquered:
                case AIScenarioTrigger.StructureLost:

                    if (aiTurnParser.ContainsKey("triggerStructures"))
                    {
                        List<string> triggerStructuresList = ParserUtil.GetStringList(aiTurnParser, "triggerStructures");
                        if (!ListUtil.isNullOrEmpty(triggerStructuresList))
                        {
                            maxTriggers = triggerStructuresList.Count;
                            foreach (string structureStr in triggerStructuresList)
                            {
                                var structureGuid = new Guid(structureStr);
                                if (structureGuid == Guid.Empty)
                                {
                                    continue;
                                }

                                var structure = GM.sc.Structures[structureGuid];
                                if (structure == null)
                                {
                                    continue;
                                }

                                var structRegion = GM.regions.withStructure(structure);
                                if (structRegion == null)
                                {
                                    continue;
                                }

                                if (trigger == AIScenarioTrigger.StructureConquered && mind.nationSide.contains(structure.Nation))
                                {
                                    foundTriggers++;
                                }
                                else if (trigger == AIScenarioTrigger.StructureLost && !mind.nationSide.contains(structure.Nation))
                                {
                                    foundTriggers++;
                                }
                            }
                        }
                    }

                    break;

                // In game means some region currently holds the unit. Dead means it was destroyed
                // at least once and is not on the map now.
                case AIScenarioTrigger.UnitIsInGame:
                case AIScenarioTrigger.UnitDeadInGame:

                    if (aiTurnParser.ContainsKey("triggerUnits"))
                    {
                        List<string> triggerUnitsList = ParserUtil.GetStringList(aiTurnParser, "triggerUnits");
                        if (!ListUtil.isNullOrEmpty(triggerUnitsList))
                        {
                            maxTriggers = triggerUnitsList.Count;
                            foreach (string unitStr in triggerUnitsList)
                            {
                                var unitGuid = new Guid(unitStr);
                                if (unitGuid == Guid.Empty)
                                {
                                    continue;
                                }

                                var unit = GM.sc.Units[unitGuid];
                                if (unit == null)
                                {
                                    continue;
                                }

                                if (trigger == AIScenarioTrigger.UnitIsInGame && GM.sc.Regions.regionWith(unit, true, true) != null)
                                {
                                    foundTriggers++;
                                }
                                else if (trigger == AIScenarioTrigger.UnitDeadInGame && unit.DestroyedOnce && unit.PoolStatus != UnitStatusType.On_Map)
                                {
                                    foundTriggers++;
                                }
                            }
                        }
                    }

                    break;
            }

            // Trigger Operator
            bool isTriggerValid = false;
            // With no trigger the entry always applies. Otherwise the operator defaults to
            // AnyOption. Example: 3 structures are listed and 2 are found, so AllOptions fails,
            // AnyOption passes, and InRange with min 1 and no max passes. With no trigger list at
            // all, both counts are 0, so AllOptions and NoneOption pass and AnyOption fails.
            if (trigger == AIScenarioTrigger.None)
            {
                isTriggerValid = true;
            }
            else
            {
                ConditionOptionsOperator triggerOperator = ParserUtil.GetEnum<ConditionOptionsOperator>(aiTurnParser, "triggerOperator", ConditionOptionsOperator.AnyOption);

                // Any operator value without a case here leaves isTriggerValid false.
                switch (triggerOperator)
                {
                    case ConditionOptionsOperator.AllOptions:
                        isTriggerValid = foundTriggers == maxTriggers;
                        break;
                    case ConditionOptionsOperator.AnyOption:
                        isTriggerValid = foundTriggers > 0;
                        break;
                    case ConditionOptionsOperator.InRange:
                        int triggerMin = ParserUtil.GetInt32(aiTurnParser, "triggerMin", int.MinValue);
                        int triggerMax = ParserUtil.GetInt32(aiTurnParser, "triggerMax", int.MaxValue);

                        isTriggerValid = (foundTriggers >= triggerMin) && (foundTriggers <= triggerMax);
                        break;
                    case ConditionOptionsOperator.NoneOption:
                        isTriggerValid = foundTriggers == 0;
                        break;
                }
            }

            if (isTriggerValid)
            {
                loadTurnFromDictionary(aiTurnParser);
            }
        }
    }

    /// <summary>
    /// loadFromDictionary fills the profile and returns the units it targets. An empty or null list
    /// makes it a main-profile entry.
    /// </summary>
    protected void loadTurnFromDictionary(Dictionary<string, object> parser)
    {
        List<Guid> matchingUnits;
        AI_Profile aiProfile = new AI_Profile("Name missing from Dictionary");
        aiProfile.loadFromDictionary(parser, out matchingUnits);

        aiProfile.setGameTurnUpdated(GM.sc.CurrentTurn);

        if (ListUtil.isNullOrEmpty(matchingUnits))
        {
            // The check uses <= on the update turn, so among entries installed in the same turn
            // the last one wins. Installing a main profile also wipes unit overrides set by
            // earlier entries.
            if (mainAIProfile == null || mainAIProfile.gameTurnUpdated <= aiProfile.gameTurnUpdated)
            {
                mainAIProfile = aiProfile;
                unitsAIProfiles.Clear();
            }
            return;
        }

        // Each targeted unit gets this profile unless its current override carries a newer update
        // turn.
        foreach (Guid unitId in matchingUnits)
        {
            if (!unitsAIProfiles.ContainsKey(unitId) || unitsAIProfiles[unitId].gameTurnUpdated <= aiProfile.gameTurnUpdated)
            {
                unitsAIProfiles[unitId] = aiProfile;
            }
        }
    }
}
