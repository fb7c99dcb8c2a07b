/*
 * Gives fixed names to text values such as "gameName", "nationSides", "regions" or "sideId",
 * grouped by #region under headings for models, phases, card effects and card conditions. Nothing
 * runs and nothing is held at run time: each member is a public const string, so the compiler
 * copies its text into every place that names it. Many values repeat under different names
 * ("description", "type", "zone", "sideId", "units", "action"), and many names differ in wording
 * from their text. To trace where a given piece of text is read or written, search for the value
 * rather than the constant name.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// As a static class it cannot be instantiated or derived from, and its members are reached as
/// DictKeys.name. It has no static fields or constructor, so no initialisation code runs. Const
/// members are resolved by the compiler, so reading one does not touch the type at run time.
/// </summary>
public static class DictKeys
{
	#region Common
	/// <summary>
	/// Every member below is implicitly static and fixed at compile time. Changing a value such as
	/// "gameVersion" updates code compiled in the same build, but any separately compiled assembly
	/// that used the constant keeps the old text until it is rebuilt. The same holds for every
	/// constant in the class.
	/// </summary>
	public const string generalGameName = "gameName";
	public const string generalGameVersion = "gameVersion";
	/// <summary>
	/// "saveVersion" is also the value of scenarioSaveVersion in the Scenario region. Both names
	/// produce the identical string, so a dictionary keyed by string reaches the same single entry
	/// through either of them.
	/// </summary>
	public const string generalSaveVersion = "saveVersion";
	/// <summary>
	/// "id" backs coreModelGuid and also scenarioAIProfileId, damageUnitId, deathUnitId and
	/// storeProductId. The next constant's "name" also backs scenarioAIProfileName, profileAIName,
	/// scenarioName, phaseName, achievementName and storeProductName. Because the texts are equal,
	/// C# rejects two of these constants as separate case labels in one switch on a string: they
	/// count as duplicate case values.
	/// </summary>
	public const string coreModelGuid = "id";
	public const string coreModelName = "name";
	#endregion

	#region Nation Side
	/// <summary>
	/// The text compared at run time is the value, not the constant's name. Under the default
	/// string comparer of Dictionary&lt;string, T&gt;, which is ordinal and case-sensitive,
	/// "aiOnly" and "AIOnly" would be two different keys, so values must be matched letter for
	/// letter, including case.
	/// </summary>
	public const string nationSideAIOnly = "aiOnly";
	public const string nationSideAirSupremacy = "airSupremacy";
	public const string nationSideAlwaysShootsFirst = "alwaysShootsFirst";
	public const string nationSideAnonymousUnits = "anonymousUnits";
	public const string nationSideAssaultsWithoutSiege = "assaultsWithoutSiege";
	public const string nationSideAttacksFromSeveralRegions = "attacksFromSeveralRegions";
	public const string nationSideAttacksWithoutLeader = "attacksWithoutLeader";
	/// <summary>
	/// Name and value use different wording here: the values are "battleAttackerFlag" and
	/// "battleDefenderFlag". A text search for "AtkFlag" or "DefFlag" finds these declarations but
	/// not the literal text.
	/// </summary>
	public const string nationSideBattleAtkFlag = "battleAttackerFlag";
	public const string nationSideBattleDefFlag = "battleDefenderFlag";
	public const string nationSideBattleMoraleBonus = "battleMoraleBonus";
	public const string nationSideCanBreakthrough = "canBreakthrough";
	public const string nationSideCanEntrench = "canEntrench";
	public const string nationSideCanTakeRailroad = "canTakeRailroad";
	/// <summary>
	/// The side colours here ("sideColor", "miniMapColor", "sideTextColor") never share text with
	/// the Nation region's "nationColor", "nationTextColor" and "nationDarkColor". Side and nation
	/// colours can therefore sit in one string-keyed table without overwriting each other.
	/// </summary>
	public const string nationSideColor = "sideColor";
	public const string nationSideConsecutiveBreakthroughs = "consecutiveBreakthroughs";
	/// <summary>
	/// Ten constants hold the value "description": nationSideDescription, nationDescription,
	/// regionDescription, unitDescription, victoryConditionDescription, structureDescription,
	/// cardDescription, terrainDescription, phaseDescription and modificatorDescription. Within any
	/// one string-keyed dictionary they all address the same entry. Two of them cannot label
	/// separate cases of one switch on a string.
	/// </summary>
	public const string nationSideDescription = "description";
	public const string nationSideFOWType = "fowType";
	public const string nationSideFOWViewRange = "fowViewRange";
	public const string nationSideFacing = "facing";
	public const string nationSideFlag = "sideFlag";
	public const string nationSideIconAnonymousUnits = "iconAnonymousUnits";
	/// <summary>
	/// Most of the constants ending in Main hold a plural word ("nationSides", "nations",
	/// "regions", "units", "cards", "structures", "phases", "events"), while the other constants of
	/// a region mostly hold property words. scenarioMain ("scenario") and userProfileMain
	/// ("userProfile") are singular.
	/// </summary>
	public const string nationSideMain = "nationSides";
	public const string nationSideMainNation = "mainNation";
	public const string nationSideMapFlag = "sideMapFlag";
	public const string nationSideMinimapColor = "miniMapColor";
	public const string nationSideNeutral = "neutral";
	public const string nationSideNounPhrase = "nounPhrase";
	public const string nationSidePlayable = "playable";
	/// <summary>
	/// nationSidePvScore holds "initialVP" and nationSideWinningScore holds "goalVP", so neither
	/// value contains the wording of its name. preferencesWinningScore is yet another key,
	/// "winningScore". A change to one of the three texts leaves the other two untouched.
	/// </summary>
	public const string nationSidePvScore = "initialVP";
	public const string nationSideRelations = "relations";
	/// <summary>
	/// "replacements" is shared with reinfReplacements and cardEffectMRReplacements. It differs
	/// from the AI purchase key "replacement" by a single trailing letter, and ordinal comparison
	/// keeps the two apart.
	/// </summary>
	public const string nationSideReplacements = "replacements";
	/// <summary>
	/// The relation sub-keys carry their own "relation" prefix ("relationNationId", "relationTurn",
	/// "relationType"). As a result they never equal the plain "nationId", "turn" or "type" values
	/// used by region, unit, modificator and many other constants.
	/// </summary>
	public const string nationSideRelationsNationId = "relationNationId";
	public const string nationSideRelationsTurn = "relationTurn";
	public const string nationSideRelationsType = "relationType";
	public const string nationSideScenarioHint = "inGameHints";
	public const string nationSideTextColor = "sideTextColor";
	public const string nationSideTreasury = "treasury";
	public const string nationSideVictoryTheme = "victoryTheme";
	public const string nationSideWinningScore = "goalVP";
	/// <summary>
	/// These five nationUnit values ("offensiveFactor", "defensiveFactor", "cost", "moral",
	/// "initialCount") differ from the Unit Model's "attackFactor", "defenseFactor", "moraleFactor"
	/// and "productionCost". Each set therefore addresses its own entries, even though the concepts
	/// look alike.
	/// </summary>
	public const string nationUnitOffensiveFactor = "offensiveFactor";
	public const string nationUnitDefensiveFactor = "defensiveFactor";
	public const string nationUnitCost = "cost";
	public const string nationUnitMoral = "moral";
	public const string nationUnitInitialCount = "initialCount";
	#endregion 
	
	#region Nation
	/// <summary>
	/// The four name keys differ only after the letters "name". An ordinal exact match tells them
	/// apart, but a prefix test on "name" would match all four and coreModelName's plain "name" as
	/// well.
	/// </summary>
	public const string nationNameM = "nameM";
	public const string nationNameF = "nameF";
	public const string nationNameAdjM = "nameAdjM";
	public const string nationNameAdjF = "nameAdjF";
	/// <summary>
	/// "tag" is also unitTag's value. On the next lines, "description" is shared as noted for the
	/// Nation Side region, and "alias" is also unitAlias's value.
	/// </summary>
	public const string nationTag = "tag";
	public const string nationDescription = "description";
	public const string nationAlias = "alias";
	public const string nationIntroMainImage = "introMainImage";
	public const string nationIntroDescription = "introDescription";
	public const string nationGraphic = "graphic";
	/// <summary>
	/// nationCapital is "capitalRegion", while the Region Model uses "isCapital" for
	/// regionIsCapital. The two texts never coincide. The same holds for "mainPort" and
	/// "mainAirport" against the Structure region's "isPort" and "isAirport".
	/// </summary>
	public const string nationCapital = "capitalRegion";
	public const string nationMainPort = "mainPort";
	public const string nationMainAirport = "mainAirport";
	public const string nationColor = "nationColor";
	public const string nationTextColor = "nationTextColor";
	public const string nationDarkColor = "nationDarkColor";
	public const string nationIsRandom = "isRandom";
	public const string nationHasRadar = "hasRadar";
	public const string nationInitialRegionCount = "initialRegionCount";
	/// <summary>
	/// "nations" is also the value of engUnitSelectionNations and unitSelectionNations.
	/// stackSelectionNations uses "stacksNations" and cardEffectFDMNationIds uses "nationIds", so
	/// only the first three share an entry.
	/// </summary>
	public const string nationMain = "nations";
	public const string nationInitialNationRegionCount = "initialNationRegionCount";
	/// <summary>
	/// "bonus" is also the value of BonusMain in the Bonus region, so both constants produce the
	/// same string.
	/// </summary>
	public const string nationBonus = "bonus";
	public const string nationPredilectionTheaters = "predilectionTheaters";
	/// <summary>
	/// The nation's "flagTexture" and "mapFlagTexture" differ from the side's "sideFlag" and
	/// "sideMapFlag". Each level has its own pair of flag keys, and none of the four texts repeats.
	/// </summary>
	public const string nationFlagTexture = "flagTexture";
	public const string nationMapFlagTexture = "mapFlagTexture";
	public const string nationFilterButtonTexture = "filterButtonTexture";
	public const string nationBoosterUnitBackGroundColorIcon = "boosterUnitBackGroundColorIcon";
	public const string nationUnitBackGroundColorIcon = "unitBackGroundColorIcon";
	public const string nationUnitStackCounterBackground = "stackCounterBackgTexture";
	public const string nationUnitUnitEmblemIcon = "unitEmblemIcon";
	public const string nationCardBackImage = "cardBackImage";
	public const string nationCardFrontImage = "cardFrontImage";
	public const string nationPreferedDomain = "preferedDomain";
	/// <summary>
	/// "treasuryAlias" and "treasuryIcon" both begin with the side key "treasury" but are longer
	/// strings. An exact ordinal comparison never confuses them with nationSideTreasury; only a
	/// prefix or contains test would.
	/// </summary>
	public const string nationTreasuryAlias = "treasuryAlias";
	public const string nationTreasuryIcon = "treasuryIcon";
	public const string nationStatsUnitIcon = "statsUnitIcon";
	public const string nationVictoryPointsIcon = "victoryPointsIcon";
	public const string nationNavalManeuverModifier = "navalManeuverModifier";
	public const string nationHiddenUnitsTexture = "hiddenUnitsTexture";
	public const string nationHymns = "hymns";
	#endregion

	#region Region Model
	/// <summary>
	/// "allowSupply" is shared with terrainAllowSupply. The region and terrain constants therefore
	/// produce identical text, and only the enclosing dictionary separates them.
	/// </summary>
	public const string regionAllowSupply = "allowSupply";
	public const string regionAnchors = "anchors";
	public const string regionAreas = "areas";
	public const string regionDangerous = "dangerous";
	/// <summary>
	/// The minimum and maximum die values are two unrelated keys. Nothing here links them or orders
	/// them, so any check that the minimum does not exceed the maximum has to live in whatever code
	/// reads them.
	/// </summary>
	public const string regionDeathMaxDieValue = "deathMaxDieValue";
	public const string regionDeathMinDieValue = "deathMinDieValue";
	/// <summary>
	/// The value "defaultOwnerIds" is plural and ends in "Ids", while the name says DefaultOwners.
	/// Search by the value when tracing it.
	/// </summary>
	public const string regionDefaultOwners = "defaultOwnerIds";
	public const string regionDescription = "description";
	public const string regionDifficulty = "difficulty";
	public const string regionEconomicRank = "economicRank";
	/// <summary>
	/// "enabled" is shared by regionEnabled, regionAnchorEnabled, victoryConditionEnabled,
	/// playerEnabled, connectionEnabled and phaseEnabled. All six give the same string, so it means
	/// nothing on its own outside the table it is read from.
	/// </summary>
	public const string regionEnabled = "enabled";
	public const string regionForbiddenUnits = "forbiddenUnits";
	public const string regionHighlighted = "highlighted";
	public const string regionIncomeBonus = "incomeBonus";
	public const string regionIncomeMalus = "incomeMalus";
	public const string regionIndigenousUnits = "indigenousUnits";
	public const string regionInfiniteFOWDistance = "infiniteFOWDistance";
	public const string regionIsCapital = "isCapital";
	public const string regionIsTrench = "isTrench";
	/// <summary>
	/// "regions" is also the value of statsIncomeRegions and mapZoneRegions. It differs from
	/// theaterAdditionalRegions ("additionalRegions") and from cardEffectRHUNumberOfRegions
	/// ("numRegions").
	/// </summary>
	public const string regionMain = "regions";
	public const string regionMilitaryRank = "militaryRank";
	/// <summary>
	/// "nationId" is shared with unitNationId, structureNationId, cardEffectNSCNationId and
	/// cardCondMCNationId. The next constant's "sideId" is reused by more than twenty constants
	/// across the card effect, condition, reinforcement and victory condition regions.
	/// playerNationSideId is the separate key "nationSideId".
	/// </summary>
	public const string regionNationId = "nationId";
	public const string regionNationSideId = "sideId";
	public const string regionNotGreyedOut = "notGreyedOut";
	public const string regionOriginNationId = "originNationId";
	/// <summary>
	/// "playable" is also nationSidePlayable's value. "notGreyedOut" and "highlighted" above have
	/// no twin elsewhere in the class.
	/// </summary>
	public const string regionPlayable = "playable";
	public const string regionPosition = "position";
	public const string regionProvisionCenter = "provisionCenter";
	/// <summary>
	/// "commonResourcesProductionIncome" and "commonResourcesProductionVP" are distinct from the
	/// Structure region's "commonProductionIncome" and "commonProductionVP". Region and structure
	/// production values never share an entry.
	/// </summary>
	public const string regionResourcesProductionIncome = "commonResourcesProductionIncome";
	public const string regionResourcesProductionVP = "commonResourcesProductionVP";
	public const string regionSelection = "selection";
	/// <summary>
	/// "sideGains", "sideGainsEndGame" and "sideLosses" are also the values of
	/// structureSideConquests, structureSideGainsEndGame and structureSideLosses. The name says
	/// SideConquests while the value says sideGains. unitKillerGains is the different text
	/// "killerSideGains".
	/// </summary>
	public const string regionSideConquests = "sideGains";
	public const string regionSideGainsEndGame = "sideGainsEndGame";
	public const string regionSideLosses = "sideLosses";
	public const string regionStrategicImportance = "strategicImportance";
	/// <summary>
	/// regionTerrainId and regionVariantTerrain both hold "terrainId". They address the same entry
	/// in any one dictionary, and they cannot be two case labels of one switch.
	/// </summary>
	public const string regionTerrainId = "terrainId";
	public const string regionTheater = "theater";
	/// <summary>
	/// "variants" is also savVariants's value. The two keys after it are "currentVariant" and
	/// "variantNumber", which differ from savVariantNumber's plain "number".
	/// </summary>
	public const string regionVariants = "variants";
	public const string regionVariantCurrent = "currentVariant";
	public const string regionVariantNumber = "variantNumber";
	public const string regionVariantTerrain = "terrainId";
	public const string regionUnitTypeAllowed = "unitTypeAllowed";
	/// <summary>
	/// "unitsId" is also unitStackUnits's value in the Stack region. The next constant's
	/// "yearConquest" appears nowhere else.
	/// </summary>
	public const string regionUnitsId = "unitsId";
	public const string regionYearConquest = "yearConquest";
	/// <summary>
	/// "zone" is reused by many constants in the card effect and card condition regions, and by
	/// locationSelectionZone. Changing this one constant's text leaves all the others as they are,
	/// because each const carries its own literal.
	/// </summary>
	public const string regionZone = "zone";
	#endregion

	#region Connection Model
	/// <summary>
	/// The value "connectiontypes" is all lower case, so under ordinal, case-sensitive matching it
	/// will not equal "connectionTypes", which is the different value of
	/// cardEffectCCBEConnectionTypes.
	/// </summary>
	public const string connectionTypeMain = "connectiontypes";
	public const string connectionTypeNaturalType = "naturalType";
	/// <summary>
	/// These connection-type values reappear in the Connection region: "atkCFModifier",
	/// "defCFModifier", "cfOnlyUntilMainRound", "iconPath", "moveModifier", "airMoveCost" and
	/// "naturalType" each back one constant here and one there. Some of the matching names differ,
	/// for example connectionBaseCrossCost holds "moveModifier".
	/// </summary>
	public const string connectionTypeAtkCFModifier = "atkCFModifier";
	public const string connectionTypeDefCFModifier = "defCFModifier";
	public const string connectionTypeCfOnlyUntilMainRound = "cfOnlyUntilMainRound";
	public const string connectionTypeFOWLetViewPass = "fowLetViewPass";
	public const string connectionTypeIconPath = "iconPath";
	public const string connectionTypeMoveModifier = "moveModifier";
	public const string connectionTypeAirMoveCost = "airMoveCost";
	#endregion

	#region Unit Model
	/// <summary>
	/// unitSetsUnits and unitMain both hold "units". So do reinfUnits, scenarioAIUnits,
	/// unitSelectionUnits and phaseSupplyPenaltyLevelGroupUnits.
	/// </summary>
	public const string unitSetsMain = "sets";
	public const string unitSetsUnits = "units";
	public const string unitMain = "units";
	/// <summary>
	/// The value is "authorizedLocomotion", unlike the Connection region's connectionLocomotionType
	/// ("locomotionType"). Unit and connection locomotion keys never coincide.
	/// </summary>
	public const string unitLocomotionType = "authorizedLocomotion";
	public const string unitAffectBattleMorale = "affectBattleMorale";
	public const string unitAlias = "alias";
	public const string unitAtkCombatFactorBoost = "atkCombatFactorBoost";
	/// <summary>
	/// "attackFactor" and "defenseFactor" are separate from the short "attack" and "defense" held
	/// by the combat domain constants further down. "attack" is also aiRoleWeightLikeAttack's
	/// value.
	/// </summary>
	public const string unitAttack = "attackFactor";
	/// <summary>
	/// Several keys come in plain and "Altered" pairs: "attackDomains"/"attackDomainsAltered",
	/// "defenseDomains"/"defenseDomainsAltered", "canBreakthrough"/"canBreakthroughAltered" and
	/// "movementFactor"/"movementFactorAltered". Each member of a pair is a separate string.
	/// "attackDomains" is also used by cardEffectACAttackDomains and cardEffectSACAttackDomains.
	/// </summary>
	public const string unitAttackDomains = "attackDomains";
	public const string unitAttackDomainsAlt = "attackDomainsAltered";
	public const string unitAttackModifier = "attackModifier";
	public const string unitAuthorizedLandType = "authorizedLandType";
	public const string unitAvailableAtStart = "availableAtStart";

	public const string unitCanAccompanyBreakthrough = "canAccompanyBreakthrough";
	public const string unitCanBeBought = "canBeBought";
	public const string unitCanBeDropped = "canBeDropped";
	/// <summary>
	/// "canBreakthrough" is also nationSideCanBreakthrough's value. unitCanAccompanyBreakthrough
	/// and unitCanBreakthroughAltered are longer strings and do not collide with it.
	/// </summary>
	public const string unitCanBreakthrough = "canBreakthrough";
	public const string unitCanBreakthroughAltered = "canBreakthroughAltered";
	public const string unitCanFly = "canFly";
	public const string unitCannotBeIntercepted = "cannotBeIntercepted";
	public const string unitCanPursue = "canPursue";
	public const string unitCategory = "category";
	/// <summary>
	/// The combat domain values are "attack", "canFight", "defense", "domain", "isLeader" and
	/// "rof". "domain" is shared with statsBattleDomain, terrainDomain and cardEffectRetreatDomain.
	/// </summary>
	public const string unitCombatDomainsAttackFactor = "attack";
	public const string unitCombatDomainsCanFight = "canFight";
	public const string unitCombatDomainsDefenseFactor = "defense";
	public const string unitCombatDomainsDomain = "domain";
	public const string unitCombatDomainsIsLeader = "isLeader";
	public const string unitCombatDomainsRateOfFire = "rof";
	public const string unitConvertIntoId = "convertInto";
	public const string unitDamageIfPanic = "damageIfPanic";
	public const string unitDamagePerHit = "damagePerHit";
	public const string unitDeathSounds = "deathSounds";
	public const string unitDefCombatFactorBoost = "defCombatFactorBoost";
	public const string unitDefense = "defenseFactor";
	public const string unitDefenseDomains = "defenseDomains";
	public const string unitDefenseDomainsAlt = "defenseDomainsAltered";
	public const string unitDefenseModifier = "defenseModifier";
	public const string unitDescription = "description";
	/// <summary>
	/// Name and value differ: unitDestroyAfterAttack holds "isSuicide" and unitEvasion holds
	/// "evadeRegionId". Search by those texts to find where they appear.
	/// </summary>
	public const string unitDestroyAfterAttack = "isSuicide";
	public const string unitEvasion = "evadeRegionId";
	public const string unitFightSounds = "fightSounds";
	public const string unitForageConsumption = "forageConsumption";
	public const string unitGenerated = "unitGenerated";
	public const string unitHasCamouflage = "hasCamouflage";
	public const string unitHasMoved = "hasMoved";
	
	
	/// <summary>
	/// The icon values put the words in a different order from the names ("unitHeavyIcon" for
	/// unitIconHeavy, "unitNATOIcon" for unitIconNATO). The only exception is "specialBattleIcon",
	/// so name-based searches miss the literal text.
	/// </summary>
	public const string unitIconHeavy = "unitHeavyIcon";
	public const string unitIconInfo = "unitInfoIcon";
	public const string unitIconNATO = "unitNATOIcon";
	public const string unitIconRole = "unitRoleIcon";
	public const string unitIconSpecialBattleIcon = "specialBattleIcon";
	public const string unitSpecialBattleIconTooltip = "specialBattleIconTooltip";
	public const string unitIconSuicide = "unitSuicideIcon";
	public const string unitInPanic = "inPanic";
	public const string unitInfiniteMovement = "infiniteMovement";
	public const string unitInsideStructure = "insideStructure";
	public const string unitInsideTransport = "insideTransport";
	public const string unitIsAirInterceptor = "isAirInterceptor";
	public const string unitIsAircraftCarrier = "isAircraftCarrier";
	public const string unitIsAmphibious = "isAmphibious";
	public const string unitIsAntiAircraft = "isAntiAircraft";
	public const string unitIsAntiCavalry = "isAntiCavalry";
	public const string unitIsAntiHeavy = "isAntiHeavy";
	public const string unitIsAntiSubmarine = "isAntiSubmarine";
	/// <summary>
	/// unitIsBombing holds "bombing" and unitIsInfantry holds "infantry", without the "is" prefix
	/// the neighbouring flags carry. "isMotorised" is spelt with an s while the name uses a z.
	/// </summary>
	public const string unitIsBombing = "bombing";
	public const string unitIsBooster = "isBooster";
	public const string unitIsBunker = "isBunker";
	public const string unitIsDead = "isDead";
	public const string unitIsDecoy = "isDecoy";
	public const string unitIsElectronicWarfare = "isElectronicWarfare";
	public const string unitIsElite = "isElite";
	public const string unitIsGenericLeader = "isGenericLeader";
	public const string unitIsGarrison = "isGarrison";
	public const string unitIsGuard = "isGuard";
	public const string unitIsHeavy = "isHeavy";
	public const string unitIsHelicopter = "isHelicopter";
	public const string unitIsHidden = "isHidden";
	public const string unitIsImmobile = "isImmobile";
	public const string unitIsInfantry = "infantry";
	public const string unitIsMissile = "isMissile";
	public const string unitIsMotorized = "isMotorised";
	public const string unitIsNavalInterceptor = "isNavalInterceptor";
	public const string unitIsProjectile = "isProjectile";
	public const string unitIsProjectileLauncher = "isProjectileLauncher";
	public const string unitIsRouted = "isRouted";
	public const string unitIsStealth = "isStealth";
	public const string unitIsSubmarine = "isSubmarine";
	public const string unitIsSupply = "isSupply";
	public const string unitIsSupplyDependant = "isSupplyDependant";
	public const string unitIsWeakened = "isWeakened";
	public const string unitKeepCamouflageOnAttack = "keepCamouflageOnAttack";
	/// <summary>
	/// "killerSideGains" is unrelated to "sideGains". The three keys after it ("lastHits",
	/// "lastDamage", "lastDeath") match no other value in the class.
	/// </summary>
	public const string unitKillerGains = "killerSideGains";
	public const string unitLastBattleHitCounter = "lastHits";
	public const string unitLastDamageInfo = "lastDamage";
	public const string unitLastDeathInfo = "lastDeath";
	public const string unitLastMovementPath = "lastMovementPath";
	public const string unitLeaderHierarchy = "leaderHierarchy";
	public const string unitLeaderRank = "leaderRank";
	public const string unitLifePoints = "lifePoints";
	public const string unitLoadedUnits = "unitLoadedUnits";
	public const string unitMainMoveDomain = "mainMoveDomain";
	/// <summary>
	/// "maintenanceCost" and "maintenanceCostReduction" share a prefix but are exact, separate
	/// keys. The same goes for "productionCost" further down.
	/// </summary>
	public const string unitMaintenanceCost = "maintenanceCost";
	public const string unitMaintenanceCostReduction = "maintenanceCostReduction";
	public const string unitMoral = "moraleFactor";
	public const string unitMoralAltered = "moralFactorAltered";
	public const string unitMoraleFactorBoost = "moraleFactorBoost";
	/// <summary>
	/// The value "unitMoveDomains" keeps the "unit" prefix, as do "unitLoadedUnits" and
	/// "unitUntransportableUnits". It does not equal cardEffectMPCMoveDomains's "moveDomains".
	/// </summary>
	public const string unitMoveDomains = "unitMoveDomains";
	public const string unitMovePointsBoost = "movePointsBoost";
	public const string unitMoveRange = "movementFactor";
	public const string unitMoveRangeAltered = "movementFactorAltered";
	public const string unitMoveSounds = "moveSounds";
	public const string unitNationId = "nationId";
	public const string unitNoReplacements = "noReplacements";
	/// <summary>
	/// The kill and survival values are "onKillSideGoldLoss", "onKillSideVPLoss" and
	/// "onSurvivalVPGain". None of them equals the "vpGain" or "goldGain" values of the unit
	/// elimination selection region.
	/// </summary>
	public const string unitOnKillGoldLoss = "onKillSideGoldLoss";
	public const string unitOnKillVPLoss = "onKillSideVPLoss";
	public const string unitOnSurvivalGain = "onSurvivalVPGain";
	public const string unitOriginRegionId = "originRegionId";
	public const string unitPanicSounds = "panicSounds";
	public const string unitPoolStatus = "poolStatus";
	public const string unitProduceEverywhere = "produceEverywhere";
	public const string unitProductionCost = "productionCost";
	public const string unitProjectiles = "projectiles";
	public const string unitRegionId = "regionId";
	/// <summary>
	/// unitReplacementValue holds "replacementValueForSteps" and unitStepValue holds
	/// "stepValueForReplacements". The two values use the same words in opposite order, so swapping
	/// one for the other still compiles but reads a different entry.
	/// </summary>
	public const string unitReplacementValue = "replacementValueForSteps";
	public const string unitRole = "role";
	public const string unitSearchBonus = "searchBonus";
	public const string unitShortName = "shortName";
	/// <summary>
	/// unitShotsFired holds "shotsFired" while unitEliteTrials holds plain "shots". These are
	/// distinct keys, and the name of the second does not appear in its value.
	/// </summary>
	public const string unitShotsFired = "shotsFired";
	public const string unitEliteTrials = "shots";
	public const string unitSiegeBonus = "siegeBonus";
	public const string unitSoundPath = "soundPath";
	public const string unitSounds = "sounds";
	public const string unitStackingValue = "stackingValue";
	public const string unitStamp = "stamp";
	public const string unitStampWhole = "stampWhole";
	/// <summary>
	/// unitStepsCurrent is "stepsCurrent" and unitStepsMax is the bare "steps". A search for
	/// "stepsMax" finds no value.
	/// </summary>
	public const string unitStepsCurrent = "stepsCurrent";
	public const string unitStepValue = "stepValueForReplacements";
	public const string unitStepsMax = "steps";
	public const string unitSuccessAttackIsLost = "successAttackIsLost";
	public const string unitSuccessAttackIsPanic = "successAttackIsPanic";
	public const string unitTag = "tag";
	public const string unitTakesHitsFirst = "takesHitsFirst";
	public const string unitTakesHitsLast = "takesHitsLast";
	/// <summary>
	/// "transportableDomains" and "transportableInDomains" differ only by "In". Ordinal comparison
	/// separates them, but a lookup with one spelling never sees data stored under the other.
	/// </summary>
	public const string unitTransportCapacity = "transportCapacity";
	public const string unitTransportCost = "transportCost";
	public const string unitTransportableDomains = "transportableDomains";
	public const string unitTransportableInDomains = "transportableInDomains";
	/// <summary>
	/// The value begins with a capital T ("TransporterId"), unlike almost all other values. Under
	/// case-sensitive matching, "transporterId" is a different key. cardEffectAUTTransporter uses
	/// yet another value, "transportId".
	/// </summary>
	public const string unitTransporterId = "TransporterId";
	public const string unitTrenchLevel = "trenchLevel";
	/// <summary>
	/// "type" backs more than a dozen constants, including regionAnchorType, matchType,
	/// victoryConditionType, cardConditionsType, modificatorType, achievementType, cardEffectType,
	/// userSelRequestType and storeProductType. Two of them cannot be separate case labels in one
	/// switch on a string.
	/// </summary>
	public const string unitType = "type";
	public const string unitUntransportableUnits = "unitUntransportableUnits";
	#endregion

	#region RegionAnchorModel
	/// <summary>
	/// The anchor type is also "type". The value "UnitId" for regionAnchorUnitId starts with a
	/// capital U, so case-sensitive lookups must use that exact casing.
	/// </summary>
	public const string regionAnchorType = "type";
	public const string regionAnchorImage = "image";
	public const string regionAnchorUnitId = "UnitId";
	public const string regionAnchorEnabled = "enabled";
	/// <summary>
	/// regionAnchorMapPosition holds "worldPosition" and regionAnchorRegionPosition holds
	/// "position". "position" is also regionPosition's and cardEffectDMPosition's value.
	/// </summary>
	public const string regionAnchorMapPosition = "worldPosition";
	public const string regionAnchorStructureId = "structureId";
	public const string regionAnchorRegionPosition = "position";
	public const string regionAnchorIsDefaultAnchor = "isDefaultAnchor";
	/// <summary>
	/// "unitProduction" and "unitInProduction" differ by two letters only. They are separate keys,
	/// and mixing them up still compiles.
	/// </summary>
	public const string regionAnchorProductionAllowedUnits = "unitProduction";
	public const string regionAnchorProductionUnitsInProduction = "unitInProduction";
	public const string regionAnchorNationFlagImage = "flagImage";
	/// <summary>
	/// "resourceVP" and "resourceTreasury" are the anchor's own keys, distinct from "victoryPoints"
	/// and "treasury" elsewhere. The bombed counts after them ("bombedCountStructure",
	/// "bombedCountRegion") are likewise unique.
	/// </summary>
	public const string regionAnchorResourceAnchorVP = "resourceVP";
	public const string regionAnchorResourceAnchorTreasury = "resourceTreasury";
	public const string regionAnchorBombedCountStructure = "bombedCountStructure";
	public const string regionAnchorBombedCountRegion = "bombedCountRegion";
	/// <summary>
	/// "infoImage" is also terrainStamp's value in the Terrain region. "infoAlias" has no twin.
	/// </summary>
	public const string regionAnchorInformationAlias = "infoAlias";
	public const string regionAnchorInformationImage = "infoImage";


	#endregion

	#region Stats
	public const string statsMain = "gameStats";
	/// <summary>
	/// Battle and siege records share several values: "region", "deathDef", "deathAtk", "atkUEG",
	/// "defUEG", "attacker", "defender", "engaged", "captured" and "converted" each back one battle
	/// constant and one siege constant.
	/// </summary>
	public const string statsBattles = "battles";
	public const string statsBattleRegion = "region";
	public const string statsBattleCFModifierDefender = "cfModDef";
	public const string statsBattleDeathCountDefender = "deathDef";
	public const string statsBattlePanicCountDefender = "panicDef";
	public const string statsBattleStepsLostCountDefender = "stepsLostDef";
	public const string statsBattleCFModifierAttacker = "cfModAtk";
	public const string statsBattleDeathCountAttacker = "deathAtk";
	public const string statsBattlePanicCountAttacker = "panicAtk";
	public const string statsBattleStepsLostCountAttacker = "stepsLostAtk";
	/// <summary>
	/// Battle keys split the attacker's and defender's value into Region and Structure forms
	/// ("atkSRTRegion", "atkSRTStructure" and the def pair). Siege keys use a single pair, "atkSRT"
	/// and "defSRT", so the two sets do not overlap.
	/// </summary>
	public const string statsBattleAtkSRTRegion = "atkSRTRegion";
	public const string statsBattleDefSRTRegion = "defSRTRegion";
	public const string statsBattleAtkSRTStructure = "atkSRTStructure";
	public const string statsBattleDefSRTStructure = "defSRTStructure";
	public const string statsBattleAtkUnitEliminationGains = "atkUEG";
	public const string statsBattleDefUnitEliminationGains = "defUEG";
	/// <summary>
	/// A battle uses the single key "vp" and "winner". A siege instead uses "vpWinner", "vpLoser"
	/// and "attackerWon", so code reading one record type cannot reuse the other's keys.
	/// </summary>
	public const string statsBattleVictoryPoints = "vp";
	public const string statsBattleWinner = "winner";
	public const string statsBattleAttacker = "attacker";
	public const string statsBattleDefender = "defender";
	/// <summary>
	/// "loserRouted" and "loserRetreated" are two separate flags. Nothing in the class makes them
	/// exclusive of each other.
	/// </summary>
	public const string statsBattleLoserRouted = "loserRouted";
	public const string statsBattleLoserRetreated = "loserRetreated";
	public const string statsBattleDomain = "domain";
	/// <summary>
	/// "connections" is shared with connectionMain and ctConnections. "mainConnection" is unique.
	/// </summary>
	public const string statsBattleConnections = "connections";
	public const string statsBattleMainConnection = "mainConnection";
	public const string statsBattleBattleType = "battleType";
	public const string statsBattleBreakthrough = "breakthrough";
	public const string statsBattleLeaderAtk = "leaderAtk";
	public const string statsBattleLeaderDef = "leaderDef";
	/// <summary>
	/// statsBattleDices holds "dices". statsBattlePlayedCards holds "cards", which is also the
	/// value of cardMain and statsIncomeCards.
	/// </summary>
	public const string statsBattleDices = "dices";
	public const string statsBattlePlayedCards = "cards";
	public const string statsBattleEngagedUnits = "engaged";
	public const string statsBattleEngagedUnitsSteps = "initialSteps";
	/// <summary>
	/// The battle record has "wounded" and "killed" besides "captured" and "converted". The siege
	/// constants have no wounded or killed keys.
	/// </summary>
	public const string statsBattleWoundedUnits = "wounded";
	public const string statsBattleKilledUnits = "killed";
	public const string statsBattleCapturedUnits = "captured";
	public const string statsBattleConvertedUnits = "converted";

	public const string statsPlayerTurnOrderInTurn = "orderInTurn";

	public const string statsSieges = "sieges";
	public const string statsSiegeRegion = "region";
	public const string statsSiegeStructure = "structure";
	public const string statsSiegeDeathCountDefender = "deathDef";
	public const string statsSiegeDeathCountAttacker = "deathAtk";
	public const string statsSiegeVictoryPointWinner = "vpWinner";
	public const string statsSiegeVictoryPointLoser = "vpLoser";
	public const string statsSiegeAtkSRT = "atkSRT";
	public const string statsSiegeDefSRT = "defSRT";
	public const string statsSiegeAtkUnitEliminationGains = "atkUEG";
	public const string statsSiegeDefUnitEliminationGains = "defUEG";
	public const string statsSiegeDiceResult = "diceResult";
	public const string statsSiegeDefenseValue = "defenseValue";
	public const string statsSiegeAttacker = "attacker";
	public const string statsSiegeDefender = "defender";
	public const string statsSiegeAttackerWon = "attackerWon";
	public const string statsSiegeEngagedUnits = "engaged";
	public const string statsSiegeCapturedUnits = "captured";
	public const string statsSiegeConvertedUnits = "converted";
	
	/// <summary>
	/// "income" is also resourceIncome's value. The income breakdown reuses "regions", "structures"
	/// and "cards". "multiplier" is shared with cardEffectMBVPMultiplier, and "actual" is unique.
	/// </summary>
	public const string statsIncome = "income";
	public const string statsIncomeBaseTreasury = "baseTreasury";
	public const string statsIncomeStructures = "structures";
	public const string statsIncomeRegions = "regions";
	public const string statsIncomeCards = "cards";
	public const string statsIncomeScenario = "scenario";
	public const string statsIncomeMultiplier = "multiplier";
	public const string statsIncomeActualValue = "actual";
	
	/// <summary>
	/// "regionOwners" and "structOwners" are the only owner keys. Structure uses the shortened
	/// "struct" here, as in several card condition values.
	/// </summary>
	public const string statsRegionOwners = "regionOwners";
	
	public const string statsStructureOwners = "structOwners";

	public const string statsUnitsKilled = "unitsKilled";
	public const string statsUnitsHit = "unitsHit";

	
	/// <summary>
	/// The two end-of-turn values are very short ("playerRes", "ti"). "ti" is a whole key, and the
	/// longer "tiComparison", "tiThreshold" and "tiChange" only share its first two letters.
	/// </summary>
	public const string statsEndTurnResources = "playerRes";
	public const string statsTensionIndex = "ti";
	#endregion Stats
	
	#region AIData 
	/// <summary>
	/// The profile weights hold nine "percentageLikeX" values, and the role weights further down
	/// hold the matching nine short words in the same order: attack, tension, conquest,
	/// foolishness, spread, moving, transport, combatSupport, enemyIncome. Adding a tenth weight to
	/// one list does not add it to the other.
	/// </summary>
	public const string aiProfileWeightLikeAttack = "percentageLikeAttack";
	public const string aiProfileWeightLikeTension = "percentageLikeTension";
	public const string aiProfileWeightLikeConquest = "percentageLikeConquest";
	public const string aiProfileWeightLikeFoolishness = "percentageLikeFoolishness";
	public const string aiProfileWeightLikeSpread = "percentageLikeSpread";
	public const string aiProfileWeightLikeMoving = "percentageLikeMoving";
	public const string aiProfileWeightLikeTransport = "percentageLikeTransport";
	public const string aiProfileWeightLikeCombatSupport = "percentageLikeCombatSupport";
	public const string aiProfileWeightLikeEnemyIncome = "percentageLikeEnemyIncome";
	/// <summary>
	/// "aiRoles" and "cardsAIParams" are the two top-level keys of this region, alongside
	/// "scenarioai". Their casing differs, which matters under ordinal comparison.
	/// </summary>
	public const string aiRoleMain = "aiRoles";
	public const string aiRoleWeightLikeAttack = "attack";
	public const string aiRoleWeightLikeTension = "tension";
	public const string aiRoleWeightLikeConquest = "conquest";
	public const string aiRoleWeightLikeFoolishness = "foolishness";
	public const string aiRoleWeightLikeSpread = "spread";
	public const string aiRoleWeightLikeMoving = "moving";
	public const string aiRoleWeightLikeTransport = "transport";
	public const string aiRoleWeightLikeCombatSupport = "combatSupport";
	public const string aiRoleWeightLikeEnemyIncome = "enemyIncome";
	public const string aiCardsMain = "cardsAIParams";
	/// <summary>
	/// "battleProbaSize", "battleProba" and "battleProbaIndices" are three separate keys sharing
	/// one prefix. Nothing here ties their contents together.
	/// </summary>
	public const string aiCardsBattlePlayProbabilitiesSize = "battleProbaSize";
	public const string aiCardsBattlePlayProbabilities = "battleProba";
	public const string aiCardsBattlePlayProbabilitiesIndices = "battleProbaIndices";
	/// <summary>
	/// "extraCardBattleProba" here and "extraCardProba" further down differ only by "Battle", so a
	/// lookup with the wrong one silently reads another entry.
	/// </summary>
	public const string aiCardsBattleExtraBattleProbaDrop = "extraCardBattleProba";
	/// <summary>
	/// The three retreat thresholds are "retreatEliminationThreshold", "retreatRoutThreshold" and
	/// "retreatPointsThreshold". Each is unique in the class.
	/// </summary>
	public const string aiCardsBattleRetreatEliminationThreshold = "retreatEliminationThreshold";
	public const string aiCardsBattleRetreatRoutThreshold = "retreatRoutThreshold";
	public const string aiCardsBattleRetreatPointsThreshold = "retreatPointsThreshold";
	public const string aiCardsFirstCardPlayProba = "firstCardProba";
	public const string aiCardsExtraCardProbaDrop = "extraCardProba";
	/// <summary>
	/// The value "scenarioai" is all lower case. It does not equal scenarioMain's "scenario" or any
	/// camel-cased spelling under case-sensitive matching.
	/// </summary>
	public const string scenarioAIMain = "scenarioai";
	public const string scenarioAIAerialFocus = "aerialFocus";
	public const string scenarioAIAreaAttractPts = "areaAttractionPoints";
	public const string scenarioAIGameTurns = "gameTurns";
	public const string scenarioAIInterestPts = "regionInterestPoints";
	/// <summary>
	/// The interest-point region key is "regionId", the same text as unitRegionId.
	/// </summary>
	public const string scenarioAIInterestPtsRegion = "regionId";
	public const string scenarioAIProfileId = "id";
	public const string scenarioAIProfileName = "name";
	/// <summary>
	/// "role" is shared with unitRole and cardCondPRRole. "roleId" on the next line is unique.
	/// scenarioAISideId holds "side", which many effect constants also hold.
	/// </summary>
	public const string scenarioAIRole = "role";
	public const string scenarioAIRoleId = "roleId";
	public const string scenarioAISideId = "side";
	public const string scenarioAITheaterAttractPts = "theaterAttractionPoints";
	/// <summary>
	/// "trigger" and "triggerUnits" are also the values of cardEffectDMTriggerType and
	/// cardEffectDMTriggerUnits. The remaining trigger values ("triggerOperator", "triggerMin",
	/// "triggerMax", "triggerRegions", "triggerStructures") are unique.
	/// </summary>
	public const string scenarioAITrigger = "trigger";

	public const string scenarioAITriggerOperator = "triggerOperator";
	public const string scenarioAITriggerMin = "triggerMin";
	public const string scenarioAITriggerMax = "triggerMax";
	public const string scenarioAITriggerRegions = "triggerRegions";
	public const string scenarioAITriggerStructures = "triggerStructures";
	public const string scenarioAITriggerUnits = "triggerUnits";
	/// <summary>
	/// "turn" is also held by modificatorTurnNumber, damageTurn and deathTurn. "turns" on the next
	/// line is also cardCondTLTurns's value. scenarioTurnCount is the separate "turnCount".
	/// </summary>
	public const string scenarioAITurnCount = "turn";
	public const string scenarioAITurns = "turns";
	public const string scenarioAIUnits = "units";
	public const string profileAIName = "name";
	#endregion AIData
	
	#region Scenario 

	//Match 
	public const string matchScenarioId = "scenarioId";
	/// <summary>
	/// "status" is also the value of cardCondTSIStatus. "type" on the next line is the widely
	/// shared value described in the Unit Model.
	/// </summary>
	public const string matchStatus = "status";
	public const string matchType = "type";

	//Scenario
	public const string scenarioMain = "scenario";
	public const string scenarioAccumulateReplacements = "accumulateReplacements";
	public const string scenarioAirPortIcon = "airPortIcon";
	public const string scenarioAllowAdvCommand = "allowAdvCommand";
	public const string scenarioAllowExtraCardsAfterPurchase = "allowExtraCardsAfterPurchase";
	public const string scenarioAmbientSndAirBattle = "aerialBattleAmbiences";
	public const string scenarioAmbientSndLandBattle = "landBattleAmbiences";
	public const string scenarioAmbientSndNavalBattle = "navalBattleAmbiences";
	public const string scenarioAmbientSndSiegeBattle = "siegeAmbiences";
	public const string scenarioBackgroundMap = "backgroundMap";
	public const string scenarioBlockadeIcon = "blockadeIcon";
	/// <summary>
	/// Name and value use different wording: scenarioBlockadeStopsSupply holds
	/// "activateBlocusRule", and scenarioSiegeNeedsBlockade holds "siegeNeedsBlocus". Search by
	/// these texts, not by "Blockade".
	/// </summary>
	public const string scenarioBlockadeStopsSupply = "activateBlocusRule";
	/// <summary>
	/// scenarioBoardArea holds "restrictBoardTo", which shares no words with the name.
	/// </summary>
	public const string scenarioBoardArea = "restrictBoardTo";
	/// <summary>
	/// The current date, player and seed keys ("currentDate", "currentPlayer", "currentRandomSeed")
	/// are separate from "initialRandomSeed" further down. Starting and current seeds are two
	/// entries.
	/// </summary>
	public const string scenarioCurrentDate = "currentDate";
	public const string scenarioCurrentPlayer = "currentPlayer";
	public const string scenarioCurrentRandomSeed = "currentRandomSeed";
	public const string scenarioDiceSides = "diceSides";
	public const string scenarioDisableSBombing = "disableStrategicBombing";
	public const string scenarioEndDate = "endDate";
	/// <summary>
	/// "eraYears" is unrelated to hDateEra, whose value is "bc". A search for "era" finds only the
	/// former.
	/// </summary>
	public const string scenarioEraYears = "eraYears";
	public const string scenarioExportDate = "exportDate";
	/// <summary>
	/// "firstTurn" is shared with cardFirstTurn, cardCondRandomFirstTurn and cardCondTNFirstTurn.
	/// scenarioLastTurn's "lastTurn" is shared with cardLastTurn, cardCondRandomLastTurn,
	/// cardCondTNLastTurn and cardEffectSGDLastTurn.
	/// </summary>
	public const string scenarioFirstTurn = "firstTurn";
	public const string scenarioFortificationIcon = "fortifiedIcon";
	public const string scenarioGameBuildInfo = "build";
	public const string scenarioGamePhase = "gamePhase";
	public const string scenarioHideTreasury = "hideTreasury";
	
	//Icon
	public const string scenarioIconAirCombatUnit = "iconAirCombatUnit";
	/// <summary>
	/// Most icon values follow the pattern "iconX". The exceptions are "iconWaterCombatUnit" for
	/// the naval icon, "iconSiege" (singular, for scenarioIconSieges), "tensionIndexIcon" and
	/// "damagedUnitSprite". The icon keys above this group use a suffix form ("airPortIcon",
	/// "blockadeIcon", "fortifiedIcon").
	/// </summary>
	public const string scenarioIconBeach = "iconBeach";
	public const string scenarioIconBombed = "iconBombed";
	public const string scenarioIconCardsCards = "iconCardsCards";
	public const string scenarioIconCardsCombats = "iconCardsCombats";
	public const string scenarioIconCardsEndTurn = "iconCardsEndTurn";
	public const string scenarioIconCardsMovements = "iconCardsMovements";
	public const string scenarioIconCardsSieges = "iconCardsSieges";
	public const string scenarioIconCardsVP = "iconCardsVP";
	public const string scenarioIconCombatUnitAiming = "iconCombatUnitAiming";
	public const string scenarioIconCombatUnitHit = "iconCombatUnitHit";
	public const string scenarioIconDeadUnit = "iconDeadUnit";
	public const string scenarioIconVP = "iconVP";
	public const string scenarioIconCards = "iconCards";
	public const string scenarioIconDeathCombatUnit = "iconDeathCombatUnit";
	public const string scenarioIconDisbandingUnit = "iconDisbandingUnit";
	public const string scenarioIconElite = "iconElite";
	public const string scenarioIconEvents = "iconEvents";
	public const string scenarioIconExaminableStack = "iconExaminableStack";
	public const string scenarioIconLake = "iconLake";
	public const string scenarioIconLandCombatUnit = "iconLandCombatUnit";
	public const string scenarioIconLifePointUnit = "iconLifePointUnit";
	public const string scenarioIconLoad = "iconLoad";
	public const string scenarioIconLockedStack = "iconLockedStack";
	public const string scenarioIconLooting = "iconLooting";
	public const string scenarioIconMajorBridge = "iconMajorBridge";
	public const string scenarioIconMajorRiver = "iconMajorRiver";
	public const string scenarioIconMinorBridge = "iconMinorBridge";
	public const string scenarioIconMinorRiver = "iconMinorRiver";
	public const string scenarioIconMountainCrest = "iconMountainCrest";
	public const string scenarioIconMountainPass = "iconMountainPass";
	public const string scenarioIconNavalCombatUnit = "iconWaterCombatUnit";
	public const string scenarioIconPanicCombatUnit = "iconPanicCombatUnit";
	public const string scenarioIconPossibleBattle = "iconPossibleBattle";
	public const string scenarioIconRailRoad = "iconRailRoad";
	public const string scenarioIconReplacement = "iconReplacement";
	public const string scenarioIconRoad = "iconRoad";
	public const string scenarioIconRoleSkirmisherCavalry = "iconRoleSkirmisherCavalry";
	public const string scenarioIconRoutedUnit = "iconRoutedUnit";
	/// <summary>
	/// "iconSiege" here and scenarioSiegeIcon's "siegeIcon" further down are two different keys
	/// with the same words in reverse order.
	/// </summary>
	public const string scenarioIconSieges = "iconSiege";
	public const string scenarioIconStraits = "iconStraits";
	public const string scenarioIconStrategicStructure = "iconStrategicStructure";
	public const string scenarioIconSupplySource = "iconSupplySource";
	public const string scenarioIconSupplySourceBlocked = "iconSupplySourceBlocked";
	public const string scenarioIconSupplyUI = "iconSupplyUI";
	public const string scenarioIconSupportCombatUnit = "iconSupportCombatUnit";
	public const string scenarioIconTension = "tensionIndexIcon";
	public const string scenarioIconTransportFullUnit = "iconTransportFullUnit";
	public const string scenarioIconTransportHalfUnit = "iconTransportHalfUnit";
	public const string scenarioIconTransportUnit = "iconTransportUnit";
	public const string scenarioIconTrench = "iconTrench";
	public const string scenarioIconUnitProduction = "iconUnitProduction";
	/// <summary>
	/// "damagedUnitSprite" is also scenarioImageDamagedUnit's value, so the icon and image names
	/// both address the same text.
	/// </summary>
	public const string scenarioIconUnitWeakened = "damagedUnitSprite";
	public const string scenarioIconUnsuppliedUnit = "iconUnsuppliedUnit";
	
	
	public const string scenarioIgnoreBattleVP = "ignoreBattleVP";
	public const string scenarioIgnoreLeaderMoraleDiff = "ignoreLeaderMoraleDiff";
	public const string scenarioIgnoreLeaderCFDiff = "ignoreLeaderCFDiff";
	public const string scenarioFortressAssaults = "fortressAssaults";
	/// <summary>
	/// scenarioFortressesKeepRegion holds "strongFortresses" and scenarioSidesKeepEmptyRegion holds
	/// "strongRegions". The values share no words with the names.
	/// </summary>
	public const string scenarioFortressesKeepRegion = "strongFortresses";
	
	//Image
	public const string scenarioImageBackCommonUnitStack = "imageBackCommonUnitStack";
	/// <summary>
	/// Image values mostly read "imageXBattle". scenarioImageDamagedUnit ("damagedUnitSprite") and
	/// scenarioImageNoLeader ("noLeaderSprite") break the pattern.
	/// </summary>
	public const string scenarioImageBattle = "imageBattle";
	public const string scenarioImageBeachBattle = "imageBeachBattle";
	public const string scenarioImageDamagedUnit = "damagedUnitSprite";
	public const string scenarioImageLakeBattle = "imageLakeBattle";
	public const string scenarioImageMajorBridgeBattle = "imageMajorBridgeBattle";
	public const string scenarioImageMajorRiverBattle = "imageMajorRiverBattle";
	public const string scenarioImageMinorBridgeBattle = "imageMinorBridgeBattle";
	public const string scenarioImageMinorRiverBattle = "imageMinorRiverBattle";
	public const string scenarioImageMountainCrestBattle = "imageMountainCrestBattle";
	public const string scenarioImageMountainPassBattle = "imageMountainPassBattle";
	public const string scenarioImageNavalBattle = "imageNavalBattle";
	public const string scenarioImageNoLeader = "noLeaderSprite";
	public const string scenarioImageStraitsBattle = "imageStraitsBattle";
	public const string scenarioImageTexture = "imageTexture";
	public const string scenarioImageUnitStep = "imageUnitStep";
	public const string scenarioInitialRandomSeed = "initialRandomSeed";
	/// <summary>
	/// "initialTensionIndex" is separate from "tensionIndex" and "tensionIndexName" further down
	/// and from "usesTensionIndex". The four keys share words but never compare equal.
	/// </summary>
	public const string scenarioInitialTension = "initialTensionIndex";
	public const string scenarioIntroImage = "introImage";
	public const string scenarioLastDatePlayed = "lastDatePlayed";
	public const string scenarioLastTurn = "lastTurn";
	public const string scenarioLoadingScreen = "loadingScreen";
	public const string scenarioLocalMusicBehaviour = "localMusicAddedToDefault";
	public const string scenarioLongDescription = "longDescription";
	public const string scenarioLoosingVCs = "loosingVCs";
	public const string scenarioMainMenuTheme = "mainMenuTheme";
	/// <summary>
	/// The map size keys are the short "mapH" and "mapW".
	/// </summary>
	public const string scenarioMapHeight = "mapH";
	public const string scenarioMapLayers = "mapLayers";
	public const string scenarioMapVariant = "mapVariant";
	public const string scenarioMapWidth = "mapW";
	/// <summary>
	/// "maxAirStacking" is a scenario-level key. It differs from terrainAirStackingLimit
	/// ("airStackingLimit") and structureMaxStackingAir ("maxUnitsAir").
	/// </summary>
	public const string scenarioMaxAirStacking = "maxAirStacking";
	public const string scenarioMatch = "match";
	public const string scenarioMulti = "multi";
	public const string scenarioName = "name";
	public const string scenarioNavalBattleTwoRounds = "navalBattleTwoRounds";
	/// <summary>
	/// "nbPlayers" is also preferencesNbPlayers's value. "normalCardDrawAmount" two lines down has
	/// no twin.
	/// </summary>
	public const string scenarioNbPlayers = "nbPlayers";
	public const string scenarioNoLeaderLossPhase = "noLeaderLossPhase";
	public const string scenarioNormalCardDrawn = "normalCardDrawAmount";
	/// <summary>
	/// "outcomeType" differs from victoryConditionOutcome's plain "outcome", which is shared with
	/// cardCondVOutcome.
	/// </summary>
	public const string scenarioOutcomeType = "outcomeType";
	public const string scenarioPlayedTime = "playedTime";
	public const string scenarioPortIcon = "portIcon";
	public const string scenarioRandomizeEconomy = "randomizeEconomy";
	public const string scenarioRetreatOnEmptyEnemyRegions = "retreatOnEmptyEnemyRegions";
	public const string scenarioRetreatPriorToFortress = "retreatPriorToFortress";
	/// <summary>
	/// "saveVersion" repeats generalSaveVersion's value, so both constants produce the same string.
	/// </summary>
	public const string scenarioSaveVersion = "saveVersion";
	public const string scenarioSeason = "season";
	public const string scenarioSidesKeepEmptyRegion = "strongRegions";
	public const string scenarioShortDescription = "shortDescription";
	public const string scenarioSideOrder = "sideOrder";
	public const string scenarioSiegeIcon = "siegeIcon";
	public const string scenarioSiegeNeedsBlockade = "siegeNeedsBlocus";
	public const string scenarioStartDate = "startDate";
	public const string scenarioSteamBeta = "steamBeta";
	
	//Stack 
	public const string scenarioStackingLimit1StarLeader = "stacking1SLeader";
	public const string scenarioStackingLimit2StarLeader = "stacking2SLeader";
	public const string scenarioStackingLimit3StarLeader = "stacking3SLeader";
	public const string scenarioStackingLimitMonarch = "stackingMonarch";
	
	//Structure
	public const string scenarioStructureAirport = "structureAirport";
	public const string scenarioStructureAirportFilling = "structureAirportFilling";
	public const string scenarioStructureBorder = "structureBorder";
	public const string scenarioStructureCity = "structureCity";
	public const string scenarioStructureFilling = "structureFilling";
	public const string scenarioStructureNameBorder = "structureNameBorder";
	public const string scenarioStructureNameBorderH = "structureNameBorderH";
	public const string scenarioStructureNameBorderSize = "structureNameBorderSize";
	public const string scenarioStructureNameFilling = "structureNameFilling";
	public const string scenarioStructureNameFillingH = "structureNameFillingH";
	public const string scenarioStructureNameFillingSide = "structureNameFillingSide";
	public const string scenarioStructurePort = "structurePort";
	
	public const string scenarioTensionIndex = "tensionIndex";
	public const string scenarioTensionIndexName = "tensionIndexName";
	public const string scenarioTradingPostIcon = "tradingPostIcon";
	/// <summary>
	/// "turnTimeUnit" and "turnTimeUnitNumber" form a pair of separate keys. "tutorial" two lines
	/// down is shared with userProfileTutorial and cardTutorial.
	/// </summary>
	public const string scenarioTurnCount = "turnCount";
	public const string scenarioTurnTimeUnit = "turnTimeUnit";
	public const string scenarioTurnTimeUnitNumber = "turnTimeUnitNumber";
	public const string scenarioTutorial = "tutorial";
	public const string scenarioUnsuppliedSurvival = "unsuppliedSurvival";
	public const string scenarioUsesTensionIndex = "usesTensionIndex";
	/// <summary>
	/// "versionNumber" is separate from "saveVersion" and "gameVersion". "year" further down is
	/// also hDateYear's value.
	/// </summary>
	public const string scenarioVersionNumber = "versionNumber";
	public const string scenarioWinningVCs = "winningVCs";
	public const string scenarioYear = "year";
	/// <summary>
	/// "hash" differs from userProfileScenarioHashCheck's "scenarioHashCheck". The two never match.
	/// </summary>
	public const string scenarioHash = "hash";
	#endregion
	
	#region Side victory condition 
	public const string victoryConditionMain = "victoryConditions";
	/// <summary>
	/// "sideId", "enabled", "type" and "description" in this region repeat values used widely
	/// elsewhere. Only "outcome", "turnMet" and the evaluation keys are specific here, and
	/// "outcome" is shared with cardCondVOutcome.
	/// </summary>
	public const string victoryConditionSide = "sideId";
	public const string victoryConditionEnabled = "enabled";
	public const string victoryConditionOutcome = "outcome";
	public const string victoryConditionType = "type";
	public const string victoryConditionTurnMet = "turnMet";
	public const string victoryConditionDescription = "description";
	public const string victoryConditionEvaluation = "evaluation";
	/// <summary>
	/// "evalFirstTurn" and "evalLastTurn" are unique. "modificators" on the next line is also
	/// phaseModificators's value.
	/// </summary>
	public const string victoryConditionEvaluationFirstTurn = "evalFirstTurn"; 
	public const string victoryConditionEvaluationLastTurn ="evalLastTurn"; 
	public const string victoryConditionModificators = "modificators";
	//Condition by elimination of sides or units 
	public const string victoryConditionElimType = "eliminationType";
	//Elimination of side
	public const string victoryConditionElimNations = "eliminatedNations";
	/// <summary>
	/// Eliminations use a number, minimum and maximum triple: "numEliminatedNations",
	/// "minEliminatedNations", "maxEliminatedNations". The unit and occupation groups below repeat
	/// the same pattern with their own nouns, giving four triples in all.
	/// </summary>
	public const string victoryConditionElimNumNations = "numEliminatedNations";
	public const string victoryConditionElimMinNations = "minEliminatedNations";
	public const string victoryConditionElimMaxNations = "maxEliminatedNations";
	//Elimination of units
	public const string victoryConditionElimUnits = "eliminatedUnits";
	public const string victoryConditionElimNumUnits = "numEliminatedUnits";
	public const string victoryConditionElimMinUnits = "minEliminatedUnits";
	public const string victoryConditionElimMaxUnits = "maxEliminatedUnits";
	/// <summary>
	/// "inSpecifiedZone" and "eliminationZone" are two keys. The zone itself is stored under the
	/// second, not under the widely shared "zone".
	/// </summary>
	public const string victoryConditionElimFromZone = "inSpecifiedZone";
	public const string victoryConditionElimZone  = "eliminationZone";
	//Condition by occupation 
	public const string victoryConditionOccupSide = "occupyingSideId";
	/// <summary>
	/// "occupiedLocationType" differs from the shorter "locType" used by cardCondMCLocationType and
	/// cardCondUELocationType.
	/// </summary>
	public const string victoryConditionOccupLocationType = "occupiedLocationType";
	public const string victoryConditionOccupNumPlaces = "numberOccupiedPlaces";
	public const string victoryConditionOccupMinPlaces = "minOccupiedPlaces";
	public const string victoryConditionOccupMaxPlaces = "maxOccupiedPlaces";
	public const string victoryConditionOccupZone = "occupiedZone";
	public const string victoryConditionOccupStructures = "occupiedStructures";
	/// <summary>
	/// "ifUnitsSupplied" and "occupyWithSpecifiedUnits" are two separate keys. The long
	/// "regionsStructuresMustBeOccupied" further down is likewise unique.
	/// </summary>
	public const string victoryConditionOccupIfSupplied = "ifUnitsSupplied";
	public const string victoryConditionOccupWithUnits = "occupyWithSpecifiedUnits";
	public const string victoryConditionOccupOccupyingUnits = "occupyingUnits";
	public const string victoryConditionOccupNumOccupUnits = "numberOccupyingUnits";
	public const string victoryConditionOccupMinUnits = "minOccupyingUnits";
	public const string victoryConditionOccupMaxUnits = "maxOccupyingUnits";
	public const string victoryConditionOccupStructuresMustBeOccupied = "regionsStructuresMustBeOccupied";
	// Tension index
	public const string victoryConditionTIComparison = "tiComparison";
	public const string victoryConditionTIThreshold = "tiThreshold";
	#endregion
	#region Player
	public const string playerMain = "players";
	/// <summary>
	/// "current" is also phaseCurrent's value. "enabled" on the next line is the widely shared
	/// value noted in the Region Model.
	/// </summary>
	public const string playerCurrent = "current";
	public const string playerEnabled = "enabled";
	public const string playerPlaying = "playing";
	/// <summary>
	/// The spy sub-keys all begin with the full text "playerSpyDatas", which is itself a key. A
	/// prefix test on that text would match eight values: the key itself and its seven longer
	/// sub-keys.
	/// </summary>
	public const string playerSpyDatas = "playerSpyDatas";
	public const string playerPlayerType = "playerType";
	public const string playerEliminated = "eliminated";
	public const string playerHasLost = "hasLost";
	public const string playerHasWon = "hasWon";
	public const string playerMaxCardsInHand = "maxCardsInHand";
	/// <summary>
	/// Players use "nationSideId", not the shared "sideId". Code reading a player entry must use
	/// this value.
	/// </summary>
	public const string playerNationSideId = "nationSideId";
	public const string playerSpyDatasYear = "playerSpyDatasYear";
	public const string playerSpyDatasEcoVal = "playerSpyDatasEcoVal";
	public const string playerMovementsCounts = "movementsCounts";
	public const string playerSpyDatasEcoCoef = "playerSpyDatasEcoCoef";
	public const string playerSpyDatasNavyCnt = "playerSpyDatasNavyCnt";
	public const string playerSpyDatasArmyCnt = "playerSpyDatasArmyCnt";
	public const string playerSpyDatasArmyCoef = "playerSpyDatasArmyCoef";
	public const string playerSpyDatasNavyCoef = "playerSpyDatasNavyCoef";
	public const string playerMatchIdentifier = "playerMatchIdentifier";
	#endregion
	#region Profile
	public const string userProfileAIAnimations = "aiAnimations";
	public const string userProfileAIAutoPassDelay = "aiAutoPassDelay";
	public const string userProfileAllowAIAutoPass = "allowAIAutoPass";
	/// <summary>
	/// The volume keys are "ambientSndVolume", "musicVolume", "soundVolume" and "videoVolume".
	/// "soundVolume" is also preferencesSoundVolume's value, while preferencesMaxSoundVolume is
	/// "maxSoundVolume".
	/// </summary>
	public const string userProfileAmbientSndVolume = "ambientSndVolume";
	public const string userProfileAnimations = "animations";
	public const string userProfileAutoCloseBattle = "autoCloseBattle";
	public const string userProfileAutosave = "autoSave";
	public const string userProfileBattleAnimationSpeed = "battleAnimationSpeed";
	public const string userProfileBattleLog = "battleLog";
	/// <summary>
	/// userProfileBattlePauseBetweenRounds holds "pauseBetweenRounds" without a "battle" prefix,
	/// unlike its neighbours "battleAnimationSpeed" and "battleLog".
	/// </summary>
	public const string userProfileBattlePauseBetweenRounds = "pauseBetweenRounds";
	public const string userProfileCardMessages = "cardMessages";
	/// <summary>
	/// The debug values are short words without prefix ("cardPlay", "noAirBattle", "noForcedCards",
	/// "noRailroad"). Exact matching distinguishes them from longer keys such as "allowedCardPlay".
	/// </summary>
	public const string userProfileDebugModeCardPlay = "cardPlay";
	public const string userProfileDebugModeNoAirBattle = "noAirBattle";
	public const string userProfileDebugModeNoForcedCards = "noForcedCards";
	public const string userProfileDebugModeNoRailroad = "noRailroad";
	public const string userProfileDebugModeParams = "pelvabexDebugMode";
	public const string userProfileDebugParams = "debugParams";
	public const string userProfileDefault = "defaultProfile";
	public const string userProfileDeletePBEMZipSaves = "deletePBEMZipSaves";
	public const string userProfileDifficultyLevel = "difficultyLevel";
	public const string userProfileFogOfWar = "fow";
	public const string userProfileLanguage = "language";
	public const string userProfileLastMatchId = "lastMatchId";
	public const string userProfileLastMatchName = "lastMatchName";
	public const string userProfileLastMatchType = "lastMatchType";
	public const string userProfileLastNationUsedId = "lastNationUsedId";
	/// <summary>
	/// userProfileLastPlayersType holds "playersType", without the "last" found in its neighbours.
	/// It is also separate from playerPlayerType's "playerType".
	/// </summary>
	public const string userProfileLastPlayersType = "playersType";
	public const string userProfileLastSave = "lastSave";
	public const string userProfileLastScenario = "lastScenario";
	public const string userProfileLastWinningScore = "lastWiningScore";
	public const string userProfileMain = "userProfile";
	/// <summary>
	/// The value "MainTheme" starts with a capital M. It differs from scenarioMainMenuTheme's
	/// "mainMenuTheme" and from nationSideVictoryTheme's "victoryTheme".
	/// </summary>
	public const string userProfileMainThemeMusic = "MainTheme";
	public const string userProfileMainTimeScale = "mainTimeScale";
	/// <summary>
	/// "multiplayerPlayingTurnDuration" is separate from preferencesPlayingTurnDuration's
	/// "playingTurnDuration". The profile and preference values are two entries.
	/// </summary>
	public const string userProfileMultiplayerPlayingTurnDuration = "multiplayerPlayingTurnDuration";
	public const string userProfileMusicVolume = "musicVolume";
	public const string userProfileNewGameLaunchedCount = "newGameLaunchedCount";
	public const string userProfileNewMultiplayerGameLaunchedCount = "newMultiplayerGameLaunchedCount";
	public const string userProfilePBEMOpponents = "pbemOpponents";
	public const string userProfilePBEMSavesPath = "pbemSavesPath";
	public const string userProfileReduceMapQuality = "reduceMapQuality";
	public const string userProfileScenarioHashCheck = "scenarioHashCheck";
	public const string userProfileSendPBEMSavesWithUserClient = "sendPBEMSavesWithUserClient";
	public const string userProfileShowDLDLAlert = "showDLDLAlert";
	public const string userProfileShowMoveWithoutArmyAlertHints = "showMoveWithoutArmyAlertHints";
	public const string userProfileSoundVolume = "soundVolume";
	public const string userProfileStoreSortType = "storeSortType";
	/// <summary>
	/// userProfileSummaries holds "localSummaries". userProfileShowAssaultConfirmation holds
	/// "confirmAssaults". Both values differ in wording from their names.
	/// </summary>
	public const string userProfileSummaries = "localSummaries";
	public const string userProfileTutorial = "tutorial";
	public const string userProfileTutorialCards = "tutorialCards";
	public const string userProfileShowAssaultConfirmation = "confirmAssaults";
	/// <summary>
	/// "useNatoIcons" writes Nato in mixed case, while unitIconNATO's value "unitNATOIcon" writes
	/// it in capitals. The two are unrelated keys.
	/// </summary>
	public const string userProfileUseNatoIcons = "useNatoIcons";
	public const string userProfileUserEmail = "userEmail";
	public const string userProfileUserName = "userName";
	public const string userProfileVideoVolume = "videoVolume";
	public const string userProfileVSync = "vsync";
	#endregion 
	#region Preferences
	/// <summary>
	/// The spy approximation keys come in min and max pairs for income value and army count.
	/// Nothing here keeps the min at or below the max.
	/// </summary>
	public const string preferencesSpyApproxPercentIncomeValueMin = "spyApproxPercentIncomeValueMin";
	public const string preferencesSpyApproxPercentIncomeValueMax = "spyApproxPercentIncomeValueMax";
	public const string preferencesSpyApproxPercentArmyCountMin = "spyApproxPercentArmyCountMin";
	public const string preferencesSpyApproxPercentArmyCountMax = "spyApproxPercentArmyCountMax";
	public const string preferencesSpyFortifiedRegionCost = "spyFortifiedRegionCost";
	public const string preferencesSpyUnfortifiedRegionCost = "spyUnfortifiedRegionCost";
	public const string preferencesSubversionAmountStep = "subversionAmountStep";
	public const string preferencesSubversionArmyLifePointsRemovedPerStep = "subversionArmyLifePointsRemovedPerStep";
	public const string preferencesMoralRemovedPerRoundLost = "moralRemovedPerRoundLost";
	public const string preferencesSoundVolume = "soundVolume";
	public const string preferencesMaxSoundVolume = "maxSoundVolume";

	/// <summary>
	/// "nbPlayers" repeats scenarioNbPlayers's value. "winningScore" on the next line is unrelated
	/// to nationSideWinningScore's "goalVP".
	/// </summary>
	public const string preferencesNbPlayers = "nbPlayers";
	public const string preferencesWinningScore = "winningScore";
	public const string preferencesPlayingTurnDuration = "playingTurnDuration";
	/// <summary>
	/// "turnBetweenAutoSave" and "turnBetweenStatSave" differ by one word. Both are separate from
	/// userProfileAutosave's "autoSave".
	/// </summary>
	public const string preferencesTurnBetweenAutoSave = "turnBetweenAutoSave";
	public const string preferencesTurnBetweenStatSave = "turnBetweenStatSave";
	public const string preferencesDefaultDevise = "defaultDevise";

	public const string preferencesArmyUnitPerLifePoints = "armyUnitPerLifePoints";
	public const string preferencesNavyUnitPerLifePoints = "navyUnitPerLifePoints";

	public const string preferencesArmyMaxMovements = "armyMaxMovements";
	public const string preferencesNavyMaxMovements = "navyMaxMovements";
	/// <summary>
	/// These twelve keys form a grid: ground or sea, min or max, and army, navy or vehicle, since 2
	/// × 2 × 3 = 12. Each value spells all three choices out, for example
	/// "seaRegionsMaxVehicleAllowedInLifePoints".
	/// </summary>
	public const string preferencesGroundRegionsMinArmyAllowedInLifePoints = "groundRegionsMinArmyAllowedInLifePoints";
	public const string preferencesGroundRegionsMinNavyAllowedInLifePoints = "groundRegionsMinNavyAllowedInLifePoints";
	public const string preferencesGroundRegionsMinVehicleAllowedInLifePoints = "groundRegionsMinVehicleAllowedInLifePoints";
	public const string preferencesSeaRegionsMinArmyAllowedInLifePoints = "seaRegionsMinArmyAllowedInLifePoints";
	public const string preferencesSeaRegionsMinNavyAllowedInLifePoints = "seaRegionsMinNavyAllowedInLifePoints";
	public const string preferencesSeaRegionsMinVehicleAllowedInLifePoints = "seaRegionsMinVehicleAllowedInLifePoints";
	public const string preferencesGroundRegionsMaxArmyAllowedInLifePoints = "groundRegionsMaxArmyAllowedInLifePoints";
	public const string preferencesGroundRegionsMaxNavyAllowedInLifePoints = "groundRegionsMaxNavyAllowedInLifePoints";
	public const string preferencesGroundRegionsMaxVehicleAllowedInLifePoints = "groundRegionsMaxVehicleAllowedInLifePoints";
	public const string preferencesSeaRegionsMaxArmyAllowedInLifePoints = "seaRegionsMaxArmyAllowedInLifePoints";
	public const string preferencesSeaRegionsMaxNavyAllowedInLifePoints = "seaRegionsMaxNavyAllowedInLifePoints";
	public const string preferencesSeaRegionsMaxVehicleAllowedInLifePoints = "seaRegionsMaxVehicleAllowedInLifePoints";
	/// <summary>
	/// The seven region maximum keys ("regionMaxCity" through "regionMaxOthers") share the
	/// "regionMax" prefix. Each is an exact, separate value.
	/// </summary>
	public const string preferencesRegionMaxCity = "regionMaxCity";
	public const string preferencesRegionMaxPort = "regionMaxPort";
	public const string preferencesRegionMaxSupplyCenter = "regionMaxSupplyCenter";
	public const string preferencesRegionMaxFortification = "regionMaxFortification";
	public const string preferencesRegionMaxBurning = "regionMaxBurning";
	public const string preferencesRegionMaxSeaPort = "regionMaxSeaPort";
	public const string preferencesRegionMaxOthers = "regionMaxOthers";
	public const string preferencesStringHiddenRegionInformation = "stringHiddenRegionInfomartion";
	public const string preferencesFortifyAmount = "fortifyAmount";
	/// <summary>
	/// The two economic help range keys form a min and max pair. The AI loan key after them holds
	/// "economicHelpMajorLoanEndWar", which is not the name's wording.
	/// </summary>
	public const string preferencesEconomicHelpMajorLoanMightEndWarMinRange = "economicHelpMajorLoanMightEndWarMinRange";
	public const string preferencesEconomicHelpMajorLoanMightEndWarMaxRange = "economicHelpMajorLoanMightEndWarMaxRange";
	public const string preferencesEconomicHelpAILoanEndWar = "economicHelpMajorLoanEndWar";
	public const string preferencesEconomicHelpLoanStep = "economicHelpLoanStep";
	public const string preferencesEconomicHelpMinorBuildCountLifePointPerStep = "economicHelpMinorBuildCountLifePointPerStep";
	public const string preferencesMaxMouvementPerRounds = "maxMouvementPerRounds";
	/// <summary>
	/// Fifteen economic income keys cover five ranks (0, A, B, C, D) times three parts (Dice,
	/// Factor, Base). For rank B's factor, the value is "economicIncomeValueForRankBFactor".
	/// </summary>
	public const string preferencesEconomicIncomeValueForRank0Dice = "economicIncomeValueForRank0Dice";
	public const string preferencesEconomicIncomeValueForRankADice = "economicIncomeValueForRankADice";
	public const string preferencesEconomicIncomeValueForRankBDice = "economicIncomeValueForRankBDice";
	public const string preferencesEconomicIncomeValueForRankCDice = "economicIncomeValueForRankCDice";
	public const string preferencesEconomicIncomeValueForRankDDice = "economicIncomeValueForRankDDice";
	public const string preferencesEconomicIncomeValueForRank0Factor = "economicIncomeValueForRank0Factor";
	public const string preferencesEconomicIncomeValueForRankAFactor = "economicIncomeValueForRankAFactor";
	public const string preferencesEconomicIncomeValueForRankBFactor = "economicIncomeValueForRankBFactor";
	public const string preferencesEconomicIncomeValueForRankCFactor = "economicIncomeValueForRankCFactor";
	public const string preferencesEconomicIncomeValueForRankDFactor = "economicIncomeValueForRankDFactor";
	public const string preferencesEconomicIncomeValueForRank0Base = "economicIncomeValueForRank0Base";
	public const string preferencesEconomicIncomeValueForRankABase = "economicIncomeValueForRankABase";
	public const string preferencesEconomicIncomeValueForRankBBase = "economicIncomeValueForRankBBase";
	public const string preferencesEconomicIncomeValueForRankCBase = "economicIncomeValueForRankCBase";
	public const string preferencesEconomicIncomeValueForRankDBase = "economicIncomeValueForRankDBase";
	/// <summary>
	/// The military defense keys repeat the same five-by-three grid, giving another fifteen values,
	/// for example "militaryDefenseValueForRank0Base".
	/// </summary>
	public const string preferencesMilitaryDefenseValueForRank0Dice = "militaryDefenseValueForRank0Dice";
	public const string preferencesMilitaryDefenseValueForRankADice = "militaryDefenseValueForRankADice";
	public const string preferencesMilitaryDefenseValueForRankBDice = "militaryDefenseValueForRankBDice";
	public const string preferencesMilitaryDefenseValueForRankCDice = "militaryDefenseValueForRankCDice";
	public const string preferencesMilitaryDefenseValueForRankDDice = "militaryDefenseValueForRankDDice";
	public const string preferencesMilitaryDefenseValueForRank0Factor = "militaryDefenseValueForRank0Factor";
	public const string preferencesMilitaryDefenseValueForRankAFactor = "militaryDefenseValueForRankAFactor";
	public const string preferencesMilitaryDefenseValueForRankBFactor = "militaryDefenseValueForRankBFactor";
	public const string preferencesMilitaryDefenseValueForRankCFactor = "militaryDefenseValueForRankCFactor";
	public const string preferencesMilitaryDefenseValueForRankDFactor = "militaryDefenseValueForRankDFactor";
	public const string preferencesMilitaryDefenseValueForRank0Base = "militaryDefenseValueForRank0Base";
	public const string preferencesMilitaryDefenseValueForRankABase = "militaryDefenseValueForRankABase";
	public const string preferencesMilitaryDefenseValueForRankBBase = "militaryDefenseValueForRankBBase";
	public const string preferencesMilitaryDefenseValueForRankCBase = "militaryDefenseValueForRankCBase";
	public const string preferencesMilitaryDefenseValueForRankDBase = "militaryDefenseValueForRankDBase";

	/// <summary>
	/// "zoomMouseSensibility" and "zoomKeySensibility" are separate keys. So are "inverseMapZoom"
	/// and "seaFrontierEnabled" after them.
	/// </summary>
	public const string preferencesZoomMouseSensibility = "zoomMouseSensibility";
	public const string preferencesZoomKeySensibility = "zoomKeySensibility";
	public const string preferencesSeaRegionColor = "seaRegionColor";
	public const string preferencesInverseMapZoom = "inverseMapZoom";
	public const string preferencesSeaFrontierEnabled = "seaFrontierEnabled";
	/// <summary>
	/// The pv keys ("pvAmountWinBattle", "pvAmountLoseBattle", "pvValueMin", "pvValueMax") use a
	/// lower-case "pv" prefix. They differ from the "vp" spellings used in stats and card
	/// conditions.
	/// </summary>
	public const string preferencesPvAmountWinBattle = "pvAmountWinBattle";
	public const string preferencesPvAmountLoseBattle = "pvAmountLoseBattle";
	public const string preferencesPvValueMin = "pvValueMin";
	public const string preferencesPvValueMax = "pvValueMax";
	public const string preferencesDiceTypeForCombat = "diceTypeForCombat";
	/// <summary>
	/// The AI preference keys all begin with "ai". They do not collide with the AIData region's
	/// values, which begin with "percentageLike" or use plain words.
	/// </summary>
	public const string preferencesAIProvisionCenterGarrisonMultiplier = "aiProvisionCenterGarrisonMultiplier";
	public const string preferencesAIPresenceCountSameTheater = "aiPresenceCountSameTheater";
	public const string preferencesAIPresenceCountPredilectionTheaterPeace = "aiPresenceCountPredilectionTheaterPeace";
	public const string preferencesAIPresenceCountPredilectionTheaterWar = "aiPresenceCountPredilectionTheaterWar";
	public const string preferencesAIPresenceCountAboveAvgGarrison = "aiPresenceCountAboveAvgGarrison";
	public const string preferencesAIGarrisonSpyThreshold = "aiGarrisonSpyThreshold";
	public const string preferencesAIFortifiedDefBasedAttackMultiplier = "aiFortifiedDefBasedAttackMultiplier";
	public const string preferencesAIDefBasedAttackMultiplier = "aiDefBasedAttackMultiplier";
	/// <summary>
	/// Five terrain-named defense modifiers (plain, forest, mountain, desert, jungle) are
	/// preference keys. They are distinct from the Terrain region's single "defenseModifier", which
	/// unitDefenseModifier shares.
	/// </summary>
	public const string preferencesDefenseModifierPlain = "defenseModifierPlain";
	public const string preferencesDefenseModifierForest = "defenseModifierForest";
	public const string preferencesDefenseModifierMountain = "defenseModifierMountain";
	public const string preferencesDefenseModifierDesert = "defenseModifierDesert";
	public const string preferencesDefenseModifierJungle = "defenseModifierJungle";
	public const string preferencesFortifiedShotsMultiplier = "fortifiedShotsMultiplier";
	public const string preferencesSupplyCenterShotsMultiplier = "supplyCenterShotsMultiplier";

	#endregion
	#region Structure
	/// <summary>
	/// The structure assault values "assaultAttackCFModifier" and "assaultDefenceCFModifier" spell
	/// defence with a c. Neither equals the connection's "atkCFModifier" or "defCFModifier", nor
	/// the supply penalty "attackCFModifier" or "defenseCFModifier".
	/// </summary>
	public const string structureAssaultAtkCF = "assaultAttackCFModifier";
	public const string structureAssaultDefCF = "assaultDefenceCFModifier";
	/// <summary>
	/// "assaults" is a structure key, separate from scenarioFortressAssaults's "fortressAssaults".
	/// </summary>
	public const string structureAssaults = "assaults";
	public const string structureCityIcon = "cityIcon";
	public const string structureConversionStructure = "conversionStructure";
	public const string structureDescription = "description";
	/// <summary>
	/// The siege duration keys are "enableSiegeDurationModifier", "siegeDurationModifier",
	/// "siegeDurationModifierFrequency" and "siegeDuration". A prefix test on "siegeDuration" would
	/// match all three of the latter, so exact matching is needed.
	/// </summary>
	public const string structureEnableSDM = "enableSiegeDurationModifier";
	public const string structureGarrisonUnits = "garrisonUnits";
	public const string structureGarrisonHealth = "garrisonHealth";
	/// <summary>
	/// "hasBlockade" and "hasSiege" are separate flags.
	/// </summary>
	public const string structureHasBlockade = "hasBlockade";
	public const string structureHasSiege = "hasSiege";
	/// <summary>
	/// The structure flags are "isAirport", "isFortification", "isPort", "isSupplyRelay" and
	/// "isTradingPost". The structure selection region uses different keys for similar ideas
	/// ("airport", "port", "fortified"), so the two sets never address the same entry.
	/// </summary>
	public const string structureIsAirport = "isAirport";
	public const string structureIsFortification = "isFortification";
	public const string structureIsPort = "isPort";
	public const string structureIsSupplyRelay = "isSupplyRelay";
	public const string structureIsTradingPost = "isTradingPost";
	public const string structureLevel = "level";
	public const string structureLimitedCapacity = "limitedCapacity";
	/// <summary>
	/// The structure's "commonLosingIncome", "commonLosingVP", "commonProductionIncome",
	/// "commonProductionVP", "wonIncome" and "wonVP" are six separate keys.
	/// "commonProductionIncome" differs from the region's "commonResourcesProductionIncome".
	/// </summary>
	public const string structureLosingCostIncome = "commonLosingIncome";
	public const string structureLosingCostVP = "commonLosingVP";
	public const string structureMain = "structures";
	public const string structureMainBackgroundBorderImage = "mainBackgroundBorderImage";
	public const string structureMainBackgroundImage = "mainBackgroundImage";
	public const string structureMaxDefensePoints = "maxDefensePoints";
	/// <summary>
	/// "maxUnitsAir", "maxUnitsLand" and "maxUnitsSea" all begin with structureStackingLimit's
	/// "maxUnits". cardCondTSMaxUnits also holds "maxUnits", so it shares that entry's text.
	/// </summary>
	public const string structureMaxStackingAir = "maxUnitsAir";
	public const string structureMaxStackingLand = "maxUnitsLand";
	public const string structureMaxStackingSea = "maxUnitsSea";
	/// <summary>
	/// structureMinStepsToBesiege holds "minLifePointsToBesiege", which uses different wording from
	/// its name.
	/// </summary>
	public const string structureMinStepsToBesiege = "minLifePointsToBesiege";
	public const string structureNationId = "nationId";
	public const string structurePrice = "structurePrice";
	public const string structureProductionIncome = "commonProductionIncome";
	public const string structureProductionVP = "commonProductionVP";
	public const string structureSDM = "siegeDurationModifier";
	public const string structureSDMFreq = "siegeDurationModifierFrequency";
	/// <summary>
	/// "shortName" is also unitShortName's value. "stamp" further down is also unitStamp's value.
	/// </summary>
	public const string structureShortName = "shortName";
	public const string structureSideConquests = "sideGains";
	public const string structureSideGainsEndGame = "sideGainsEndGame";
	public const string structureSideLosses = "sideLosses";
	/// <summary>
	/// structureSize holds "citySize".
	/// </summary>
	public const string structureSize = "citySize";
	public const string structureSiegeDuration = "siegeDuration";
	public const string structureStackingLimit = "maxUnits";
	public const string structureStamp = "stamp";
	public const string structureWonIncome = "wonIncome";
	public const string structureWonVP = "wonVP";
	#endregion
	#region Connection
	public const string connectionMain = "connections";
	public const string connectionIconPath = "iconPath";
	/// <summary>
	/// connectionAirCrossCost holds "airMoveCost" and connectionBaseCrossCost holds "moveModifier".
	/// These are the same texts as the Connection Model constants, so both sets read the same
	/// entries.
	/// </summary>
	public const string connectionAirCrossCost = "airMoveCost";
	public const string connectionAttackCFModifier = "atkCFModifier";
	public const string connectionDefenseCFModifier = "defCFModifier";
	public const string connectionBaseCrossCost = "moveModifier";
	public const string connectionCFModifierOnlyMainRound = "cfOnlyUntilMainRound";
	/// <summary>
	/// "direction", "domainProhibition" and "isOneWay" have no twins elsewhere. "locomotionType"
	/// differs from the unit's "authorizedLocomotion".
	/// </summary>
	public const string connectionConnectionDirection = "direction";
	public const string connectionDomainProhibition = "domainProhibition";
	public const string connectionEnabled = "enabled";
	public const string connectionIsOneWay = "isOneWay";
	public const string connectionLocomotionType = "locomotionType";
	public const string connectionNaturalType = "naturalType";
	/// <summary>
	/// "regionA" and "regionB" are the only two endpoint keys.
	/// </summary>
	public const string connectionRegionA = "regionA";
	public const string connectionRegionB = "regionB";
	/// <summary>
	/// connectionType holds "typeId", not the widely shared "type", so a lookup under "type" does
	/// not find it.
	/// </summary>
	public const string connectionType = "typeId";
	#endregion
	#region Event
	public const string eventMain = "events";
	#endregion
	#region Cards 
	/// <summary>
	/// "aiDiscardMode" and "discardMode" are separate keys. "aiLatestPlayTurn" and "aiPriority"
	/// have no non-AI counterparts.
	/// </summary>
	public const string cardAIDiscardMode = "aiDiscardMode";
	public const string cardAILatestPlayTurn = "aiLatestPlayTurn";
	public const string cardAIPriority = "aiPriority";
	/// <summary>
	/// "alternativeEffectDescription", "altEffects", "mainEffectDescription", "effects" and
	/// "effectsToApply" are five distinct keys. cardMainEffects holds the bare "effects", not
	/// "mainEffects".
	/// </summary>
	public const string cardAltEffectDescription = "alternativeEffectDescription";
	public const string cardAltEffects = "altEffects";
	/// <summary>
	/// The anonymized card values all begin with "anonymized". cardAnonStamp holds
	/// "anonymizedPicture", while the plain cardStamp holds "stampImage".
	/// </summary>
	public const string cardAnon = "anonymizedCard";
	public const string cardAnonDesc = "anonymizedDescription";
	public const string cardAnonTitle = "anonymizedTitle";
	public const string cardAnonStamp = "anonymizedPicture";
	public const string cardAutoCancellable = "autoCancellable";
	public const string cardCanBeDrawn = "canBeDrawn";
	/// <summary>
	/// cardCannotBeBought holds "notBuyable", unrelated in text to unitCanBeBought's "canBeBought".
	/// </summary>
	public const string cardCannotBeBought = "notBuyable";
	public const string cardCondDesc = "conditionDescription";
	/// <summary>
	/// "conditions", "conditionsOp", "conditionParameters" and "whileCardActive" are separate keys,
	/// and cardConditionsType uses the shared "type". "conditionsOp" differs from the card
	/// conditions' "operator".
	/// </summary>
	public const string cardConditions = "conditions";
	public const string cardConditionsOp = "conditionsOp";
	public const string cardConditionsParameters = "conditionParameters";
	public const string cardConditionsType = "type";
	public const string cardConditionsWhileActive = "whileCardActive";
	public const string cardCurPlayerWhenLastPlayed = "curPlayerWhenLastPlayed";
	public const string cardCurrentEffectIndex = "currentEffectIndex";
	public const string cardDeckPosition = "deckPosition";
	/// <summary>
	/// The description and title box values ("descXMin" through "titleYMax") form eight keys, four
	/// per box. The display-message effect reuses the four title values exactly.
	/// </summary>
	public const string cardDescXMax = "descXMax";
	public const string cardDescXMin = "descXMin";
	public const string cardDescYMax = "descYMax";
	public const string cardDescYMin = "descYMin";
	public const string cardDescription = "description";
	public const string cardDiscardMode = "discardMode";
	/// <summary>
	/// cardDrawableIfOtherCardsPlayed holds "drawIfOtherCards" and cardDrawableIfEventsOccured
	/// holds "drawIfEventsHappened". The needed-cards and needed-events constants further down are
	/// separate keys.
	/// </summary>
	public const string cardDrawableIfOtherCardsPlayed = "drawIfOtherCards";
	public const string cardDrawableIfEventsOccured = "drawIfEventsHappened";
	public const string cardEffectsToApply = "effectsToApply";
	/// <summary>
	/// cardEntersDeckAt holds "arrivesAt".
	/// </summary>
	public const string cardEntersDeckAt = "arrivesAt";
	public const string cardFirstTurn = "firstTurn";
	/// <summary>
	/// "forceDrawOnTurn" and "forcedDrawTurn" are near-identical but distinct keys.
	/// </summary>
	public const string cardForceDrawOnTurn = "forceDrawOnTurn";
	public const string cardForcedDrawTurn = "forcedDrawTurn";
	public const string cardHasNoEffect = "hasNoEffect";
	/// <summary>
	/// "inDeckDuringTurnRange" and "inDeckIfTIInRange" both end in "Range" but are separate keys.
	/// </summary>
	public const string cardInDeckDuringTurnRange = "inDeckDuringTurnRange";
	public const string cardInDeckIfTIInRange = "inDeckIfTIInRange";
	public const string cardInHandAtStart = "inHandAtStart";
	public const string cardIsActive = "isActive";
	public const string cardJustPlayed = "justPlayed";
	public const string cardLastTurn = "lastTurn";
	public const string cardMain = "cards";
	public const string cardMainEffectDescription = "mainEffectDescription";
	public const string cardMainEffects = "effects";
	public const string cardMainUsage = "mainUsage";
	public const string cardMaxCardsNeeded = "maxCardsNeeded";
	public const string cardMaxEventsNeeded = "maxEventsNeeded";
	/// <summary>
	/// "maxTI" and "minTI" are also cardCondTIMaxTI's and cardCondTIMinTI's values, so cards and
	/// conditions address identical text.
	/// </summary>
	public const string cardMaximumTI = "maxTI";
	public const string cardMinCardsNeeded = "minCardsNeeded";
	public const string cardMinEventsNeeded = "minEventsNeeded";
	public const string cardMinimumTI = "minTI";
	public const string cardNeededCards = "neededCards";
	public const string cardNeededCardsOperator = "neededCardsOp";
	public const string cardNeededEvents = "neededEvents";
	public const string cardNeededEventsOperator = "neededEventsOp";
	/// <summary>
	/// Three draw rule values end in "Rule": "neverDrawRule", "playedUponDrawRule",
	/// "revealedDrawRule". Their names drop that suffix.
	/// </summary>
	public const string cardNeverDraw = "neverDrawRule";
	/// <summary>
	/// The last-played keys are "phaseLastPlayed", "turnLastPlayed" and "curPlayerWhenLastPlayed".
	/// They are separate from "justPlayed".
	/// </summary>
	public const string cardPhaseLastPlayed = "phaseLastPlayed";
	/// <summary>
	/// The playability keys are "playOrders", "playTurns", "playTurnsCurPlayers", "playablePhases"
	/// and "playableRounds". "playTurns" is a prefix of "playTurnsCurPlayers", so only exact
	/// matching keeps them apart.
	/// </summary>
	public const string cardPlayOrders = "playOrders";
	public const string cardPlayTurns = "playTurns";
	public const string cardPlayTurnsCurrentPlayer = "playTurnsCurPlayers";
	public const string cardPlayablePhases = "playablePhases";
	public const string cardPlayableRounds = "playableRounds";
	public const string cardPlayedUponDraw = "playedUponDrawRule";
	public const string cardRedTitle = "redTitle";
	public const string cardRemovedFromGame = "removedFromGame";
	public const string cardRevealedDrawRule = "revealedDrawRule";
	public const string cardSideId = "sideId";
	public const string cardStamp = "stampImage";
	public const string cardTitleXMax = "titleXMax";
	public const string cardTitleXMin = "titleXMin";
	public const string cardTitleYMax = "titleYMax";
	public const string cardTitleYMin = "titleYMin";
	public const string cardTurnLastPlayed = "turnLastPlayed";
	public const string cardTutorial = "tutorial";
	#endregion 
	#region ScenarioEvent
	/// <summary>
	/// "notListed" is the lone scenario event key, with "recurrent" and "target" in the next
	/// region. "target" is also cardEffectFMDTargetSide's value.
	/// </summary>
	public const string scenarioEventNotListed = "notListed";
	#endregion
	#region Theater
	public const string scenarioEventRecurrent = "recurrent";
	public const string scenarioEventTargetPlayerType = "target";
	/// <summary>
	/// theaterMain holds "theatres" spelt with "re", as does mapZoneTheatres. A search for
	/// "theater" finds only the constant names.
	/// </summary>
	public const string theaterMain = "theatres";
	/// <summary>
	/// "areas" is shared with regionAreas, mapZoneAreas and savAreas. "area" (cardEffectOWCArea)
	/// and "destArea" are different texts.
	/// </summary>
	public const string theaterAreas = "areas";
	#endregion
	#region Custom Theater
	/// <summary>
	/// "custom" and "additionalRegions" are the custom theatre keys.
	/// </summary>
	public const string theaterCustom = "custom";
	public const string theaterAdditionalRegions = "additionalRegions";
	#endregion
	#region Map
	/// <summary>
	/// "zoneType" is the map's zone kind. "regions", "areas" and "theatres" after it repeat values
	/// used elsewhere.
	/// </summary>
	public const string mapZoneType = "zoneType";
	public const string mapZoneRegions = "regions";
	public const string mapZoneAreas = "areas";
	public const string mapZoneTheatres = "theatres";
	#endregion
	#region Stack
	public const string unitStackUnits = "unitsId";
	#endregion
	#region Terrain
	/// <summary>
	/// Terrain keys such as "attackModifier" and "defenseModifier" equal unitAttackModifier's and
	/// unitDefenseModifier's values. "moraleModifier" equals the supply penalty group's
	/// moraleModifier.
	/// </summary>
	public const string terrainAirStackingLimit = "airStackingLimit";
	public const string terrainAirToLandModifier = "airToLandModifier";
	/// <summary>
	/// The four superiority flags ("allowArtillerySup", "allowCavalerySup", "allowHeavySup",
	/// "allowMissileSup") share the "allow" prefix with "allowSupply". Exact matching separates
	/// them.
	/// </summary>
	public const string terrainAllowArtillerySuperiority = "allowArtillerySup";
	public const string terrainAllowCavalerySuperiority = "allowCavalerySup";
	public const string terrainAllowHeavySuperiority = "allowHeavySup";
	public const string terrainAllowMissileSuperiority = "allowMissileSup";
	public const string terrainAllowSupply = "allowSupply";
	public const string terrainAttackModifier = "attackModifier";
	public const string terrainBattleBackgroundImage = "battleBackgroundImage";
	public const string terrainDefenseModifier = "defenseModifier";
	public const string terrainDescription = "description";
	public const string terrainDomain = "domain";
	public const string terrainExplorationModifier = "explorationModifier";
	public const string terrainForage = "forage";
	public const string terrainForbidBreakthrough = "forbidBreakthrough";
	public const string terrainForbidPursuit = "forbidPursuit";
	public const string terrainIsDifficult = "isDifficult";
	/// <summary>
	/// "terraintypes" is all lower case, like "connectiontypes".
	/// </summary>
	public const string terrainMain = "terraintypes";
	public const string terrainMaxCU = "maxCU";
	public const string terrainMoralModifier = "moraleModifier";
	public const string terrainMoveCost = "moveCost";
	public const string terrainPursuitModifier = "pursuitModifier";
	public const string terrainReconModifier = "reconModifier";
	public const string terrainSiegeModifier = "siegeModifier";
	public const string terrainStackingLimit = "stackingLimit";
	/// <summary>
	/// terrainStamp holds "infoImage", the same text as regionAnchorInformationImage.
	/// </summary>
	public const string terrainStamp = "infoImage";
	public const string terrainUseWaterShader = "useWaterShader";
	#endregion
	
	#region Resources
	/// <summary>
	/// "income" is also statsIncome's value. "victoryPoints" has no twin.
	/// </summary>
	public const string resourceIncome = "income";
	public const string resourceVictoryPoint = "victoryPoints";
	#endregion
	#region Bonus

	public const string BonusMain = "bonus";
	#endregion	
	#region HDate 
	/// <summary>
	/// The date parts "year" through "second" are plain words, and "year" is also scenarioYear's
	/// value. hDateEra holds "bc", a value that does not use the wording of its name.
	/// </summary>
	public const string hDateYear = "year";
	public const string hDateMonth = "month";
	public const string hDateDay = "day";
	public const string hDateHour = "hour";
	public const string hDateMinute = "minute";
	public const string hDateSecond = "second";
	public const string hDateEra = "bc";
	#endregion
	#region Phase 
	/// <summary>
	/// "phases" and "phaseList" are two separate keys.
	/// </summary>
	public const string phaseMain = "phases";
	public const string phaseList = "phaseList";
	public const string phaseName = "name";
	public const string phaseDescription = "description";
	public const string phaseEnabled = "enabled";
	public const string phaseShowTutorial = "showTutorial";
	public const string phaseCurrent = "current";
	/// <summary>
	/// phaseOverriden holds "override". "beginTurn" and "inactiveTurns" are unique keys.
	/// </summary>
	public const string phaseOverriden = "override";
	public const string phaseBeginTurn = "beginTurn";
	// Phase types
	public const string phaseType = "type";
	public const string phaseInactiveTurn = "inactiveTurns";
	
	// Phases that have optional dictionaries
	public const string phaseReinforcements = "reinforcements";
	/// <summary>
	/// The optional phase keys are "addReinforcements", "modificators", "cardsDrawn",
	/// "incomeReceived" and "prePhaseCardsPlayed". "modificators" also backs
	/// victoryConditionModificators.
	/// </summary>
	public const string phaseReinforcementsAdditional = "addReinforcements";
	public const string phaseModificators = "modificators";
	public const string phaseDrawCardCardsDrawn = "cardsDrawn";
	public const string phaseIncomeReceived = "incomeReceived";
	public const string phasePrePhaseCardsPlayed = "prePhaseCardsPlayed";

	// Specialized dictionaries
	public const string phaseSupplyRange = "supplyDistance";
	/// <summary>
	/// The supply penalty values use short words ("penaltyLevels", "applicationDelay",
	/// "destroyedUnits", "groups", "units", "affectMovement"). "units" is shared with unitMain and
	/// several other constants.
	/// </summary>
	public const string phaseSupplySupplyInFortress = "supplyInsideFortress";
	public const string phaseSupplyPenaltyLevels = "penaltyLevels";
	public const string phaseSupplyPenaltyLevelDelay = "applicationDelay";
	public const string phaseSupplyPenaltyLevelDestroyedUnits = "destroyedUnits";
	public const string phaseSupplyPenaltyLevelGroups = "groups";
	public const string phaseSupplyPenaltyLevelGroupUnits = "units";
	public const string phaseSupplyPenaltyLevelGroupAffectMovement = "affectMovement";
	/// <summary>
	/// "attackCFModifier" and "defenseCFModifier" here are spelt out in full. They do not equal the
	/// connection's "atkCFModifier" and "defCFModifier", so each family keeps its own entries.
	/// </summary>
	public const string phaseSupplyPenaltyLevelGroupAtkCFModifier = "attackCFModifier";
	public const string phaseSupplyPenaltyLevelGroupDefCFModifier = "defenseCFModifier";
	public const string phaseSupplyPenaltyLevelGroupMoraleModifier = "moraleModifier";
	public const string phaseSupplyPenaltyLevelGroupMovementModifier = "movementModifier";
	/// <summary>
	/// "moraleTestMultiplier" and "failedTestHits" are unique.
	/// </summary>
	public const string phaseSupplyPenaltyLevelGroupMoraleMultiplier = "moraleTestMultiplier";
	public const string phaseSupplyPenaltyLevelGroupHitsFailedTest = "failedTestHits";
	#endregion phase
	#region Modificators 
	/// <summary>
	/// Modificator keys reuse common words: "phase" (shared with the damage and death phase keys),
	/// "value" (shared with achievementValue, achievementStatValue and cardEffectValueChangeValue),
	/// "type", "description", "duration" (shared with cardEffectDuration) and "turn".
	/// </summary>
	public const string modificatorEffect = "effectType";
	public const string modificatorPhase = "phase";
	public const string modificatorValue = "value";
	public const string modificatorType = "type";
	public const string modificatorDescription = "description";
	public const string modificatorDuration = "duration";
	/// <summary>
	/// "refObj" and "refObjType" form a pair. "refIds", "isInternal", "removable" and "strings" are
	/// unique.
	/// </summary>
	public const string modificatorOriginObject = "refObj";
	public const string modificatorOriginObjectType = "refObjType";
	public const string modificatorRefIds = "refIds";
	public const string modificatorInternal = "isInternal";
	public const string modificatorRemovable = "removable";
	public const string modificatorStrings = "strings";
	public const string modificatorTurnNumber = "turn";
	#endregion Modificators
	#region Reinforcements
	public const string reinfSideId = "sideId";
	/// <summary>
	/// "turnNumber" differs from "turn" and "turnCount". "replacements" after it is the shared
	/// value noted in the Nation Side region.
	/// </summary>
	public const string reinfTurnNumber = "turnNumber";
	public const string reinfReplacements = "replacements";
	public const string reinfUnits = "units";
	public const string reinfAdditionalReinforcement = "additional";
	public const string reinfReplaceTarget = "replaceTarget";
	/// <summary>
	/// reinfInitiallyAltered holds "initiallyReduced", the same text as
	/// cardEffectUEPInitiallyAltered. reinfDestSupplied's "destSupplied" matches
	/// cardEffectUEPDestMustBeSupplied.
	/// </summary>
	public const string reinfInitiallyAltered = "initiallyReduced";
	public const string reinfDestSupplied = "destSupplied";
	public const string reinfDestFree = "destFree";
	public const string reinfTeleport = "teleport";
	/// <summary>
	/// "event" and "eventType" are separate, as are "cardEffect", "targetLeaderId", "targetUnitId"
	/// and "onlyWithTarget".
	/// </summary>
	public const string reinfEvent = "event";
	public const string reinfEventType = "eventType";
	public const string reinfCardEffect = "cardEffect";
	public const string reinfTargetLeaderId = "targetLeaderId";
	public const string reinfTargetUnitId = "targetUnitId";
	public const string reinfOnlyWithTarget = "onlyWithTarget";
	/// <summary>
	/// reinfDestinationChoice holds "regionChoiceType", not a "destination" word. "destinationType"
	/// after it matches cardEffectUEPDestinationType.
	/// </summary>
	public const string reinfDestinationChoice = "regionChoiceType";
	public const string reinfDestinationType = "destinationType";
	public const string reinfDestinationRegion = "destinationRegion";
	public const string reinfDestinationRegions = "destinationRegions";
	public const string reinfDestinationStructure = "destinationStructure";
	public const string reinfDestinationArea = "destinationArea";
	public const string reinfDestinationNation = "destinationNation";
	/// <summary>
	/// Reinforcements use "ifRegionControlled", "ifRegionHasStructure" and "structureType". The
	/// upgrade effect further down uses the shorter "ifRegionOwned", "ifRegionHasStruct" and
	/// "structType", so each family reads its own text.
	/// </summary>
	public const string reinfIfRegionControlled = "ifRegionControlled";
	public const string reinfIfRegionHasStructure = "ifRegionHasStructure";
	public const string reinfStructureType = "structureType";
	public const string reinfArrivesInRegionStructure = "arrivesInRegionStructure";
	/// <summary>
	/// The reinforcement conditions have three kinds (tension, victory points, control), each with
	/// min and max keys. Control adds region and structure counts ("numRegionsToControl",
	/// "numStructuresToControl") with their own min and max.
	/// </summary>
	public const string reinfTensionIndexCondition = "tensionIndexCondition";
	public const string reinfVictoryPointsCondition = "victoryPointsCondition";
	public const string reinfControlCondition = "controlCondition";
	public const string reinfMinTensionIndex = "minTensionIndex";
	public const string reinfMaxTensionIndex = "maxTensionIndex";
	public const string reinfMinVictoryPoints = "minVictoryPoints";
	public const string reinfMaxVictoryPoints = "maxVictoryPoints";
	public const string reinfControllingSide = "controllingSide";
	public const string reinfControllingNation = "controllingNation";
	public const string reinfControlledZone = "controlledZone";
	public const string reinfNumRegionsToControl = "numRegionsToControl";
	public const string reinfMinRegionsControlled = "minRegionsControlled";
	public const string reinfMaxRegionsControlled = "maxRegionsControlled";
	public const string reinfControlledStructures = "controlledStructures";
	public const string reinfNumStructuresToControl = "numStructuresToControl";
	public const string reinfMinStructuresControlled = "minStructuresControlled";
	public const string reinfMaxStructuresControlled = "maxStructuresControlled";
	public const string reinfUnitRequest = "unitRequest";
	#endregion
	
	#region Base phase dictionnaries

	/// <summary>
	/// "suppliedSides", "repairCost" and "cardCost" are the base phase keys.
	/// </summary>
	public const string supplyNationSides = "suppliedSides";
	public const string purchasePhaseRepairCost = "repairCost";
	public const string purchasePhaseCardCost = "cardCost";


	#endregion

	#region AI Phase Dictionaries

	/// <summary>
	/// The AI purchase budget uses "budgetRepartition" with three parts, "replacement",
	/// "purchaseUnit" and "purchaseCard". "replacement" is singular and does not equal
	/// "replacements".
	/// </summary>
	public const string purchaseAIPhaseBudgetRepartition = "budgetRepartition";
	public const string purchaseAIPhaseBudgetReplacement = "replacement";
	public const string purchaseAIPhaseBudgetPurchaseUnit = "purchaseUnit";
	public const string purchaseAIPhaseBudgetPurchaseCard = "purchaseCard";
	public const string purchaseAIPhaseReplacementChancePerUnit = "replaceChancePerUnit";
	public const string purchaseAIPhasePurchaseCardsPercent = "purchaseCardsForOwned";
	public const string purchaseAIPhasePurchaseUnitDomainRepartition = "purchaseUnitDomainRepartition";
	public const string purchaseAIPhasePurchaseCountForPoolBudget = "purchaseCountForPoolBudget";

	#endregion
	#region Battle Phase 
	/// <summary>
	/// Three round order keys ("landRoundTypesOrder", "navalRoundTypesOrder",
	/// "assaultRoundTypesOrder") are separate. "roundTypes" in the RoundType region is a different
	/// key.
	/// </summary>
	public const string battleLandRoundOrder = "landRoundTypesOrder";
	public const string battleNavalRoundOrder = "navalRoundTypesOrder";
	public const string battleAssaultRoundOrder = "assaultRoundTypesOrder";
	#endregion
	#region WAUnitSelection
	/// <summary>
	/// These selection keys are "targetStack", "roles", "categories", "domains" and "nations".
	/// "roles", "domains" and "nations" equal the unit selection region's values.
	/// </summary>
	public const string engUnitSelectionStack = "targetStack";
    public const string engUnitSelectionRoles = "roles";
    public const string engUnitSelectionCategories = "categories";
    public const string engUnitSelectionDomains = "domains";
    public const string engUnitSelectionNations = "nations";
	#endregion
	#region WALocationSelection Model
	/// <summary>
	/// locatioSelectionType holds "locationType", a separate key from "occupiedLocationType" and
	/// "locType". The following keys include "structures" and "stacks".
	/// </summary>
	public const string locatioSelectionType = "locationType";
    public const string locationSelectionZone = "zone";
    public const string locationSelectionStructures = "structures";
    public const string locationSelectionStacks = "stacks";
    public const string locationSelectionInclStructs = "includeStructures";
    /// <summary>
    /// "mustBeSupplied" is also the value of cardEffectHUMustBeSupplied and
    /// cardEffectMPCMustBeSupplied. "mustBeControlled" is unique.
    /// </summary>
    public const string locationSelectionSupplied = "mustBeSupplied";
    public const string locationSelectionControlled = "mustBeControlled";
    public const string locationSelectionEnnemyFree = "mustBeEnnemyFree";
	#endregion
	#region AchievementModel
	/// <summary>
	/// Achievement keys reuse "type", "name" and "value". "desc" is shared with
	/// roundTypeDescription. "achievedIcon", "unachievedIcon", "setBy" and "objectiveValue" are
	/// unique.
	/// </summary>
	public const string achievementMain = "achievements";
	public const string achievementType = "type";
	public const string achievementAchievedIcon = "achievedIcon";
	public const string achievementUnachievedIcon = "unachievedIcon";
	public const string achievementHidden = "hidden";
	public const string achievementSetBy = "setBy";
	public const string achievementDescription = "desc";
	public const string achievementName = "name";
	public const string achievementValue = "value";
	public const string achievementObjectiveValue = "objectiveValue";
	// Dictionnaire parfois optionelle
	public const string achievementStatMain = "achievementStats";
	/// <summary>
	/// "stat" is the achievement stat key, and "value" repeats the shared value.
	/// </summary>
	public const string achievementStatType = "stat";
	public const string achievementStatValue = "value";
	#endregion
	#region WAStackSelection : IWAModel 
	/// <summary>
	/// Stack selection keys begin with "stacks" for side and nations ("stacksSide",
	/// "stacksNations", "stacksLeaderNations"). The other keys are plain words like "minSize" and
	/// "maxSize".
	/// </summary>
	public const string stackSelectionStackWithUnit = "stackWithUnit";
	public const string stackSelectionSideId = "stacksSide";
	public const string stackSelectionNations = "stacksNations";
	public const string stackSelectionNationsOperator = "nationsOperator";
	public const string stackSelectionRestrictedToDomains = "restrictedToDomains";
	public const string stackSelectionMinSize = "minSize";
	public const string stackSelectionMaxSize = "maxSize";
	public const string stackSelectionSuppliedStacks = "suppliedStacks";
	public const string stackSelectionHiddenStacks = "hiddentStacks";
	public const string stackSelectionLeaderNationCondition = "leaderNationCondition";
	public const string stackSelectionLeaderNations = "stacksLeaderNations";
	/// <summary>
	/// "withUnit" and "withLeader" also back cardEffectUEPWithUnit, cardEffectUEPWithLeader and
	/// cardEffectRUWithUnit.
	/// </summary>
	public const string stackSelectionWithUnit = "withUnit";
	public const string stackSelectionWithLeader = "withLeader";
	/// <summary>
	/// "unitsToContain" and "unitsToContainOption" share a prefix but are separate. The
	/// contained-unit counts have their own min and max.
	/// </summary>
	public const string stackSelectionUnitsToContain = "unitsToContain";
	public const string stackSelectionUnitsToContainOption = "unitsToContainOption";
	public const string stackSelectionMinUnitsContained = "minUnitsContained";
	public const string stackSelectionMaxUnitsContained = "maxUnitsContained";
	#endregion
	#region WAStructureSelection
	/// <summary>
	/// structureSelectionStructureIds holds "structuresIds" with an s before "Ids".
	/// cardCondUEStructureIds holds "structureIds" without it, so the two never match.
	/// </summary>
	public const string structureSelectionStructureIds = "structuresIds";
	/// <summary>
	/// The selection flags "producesVP", "producesGold", "airport", "port" and "fortified" differ
	/// from the structure's own "isAirport", "isPort" and "isFortification".
	/// </summary>
	public const string structureSelectionProducesVP = "producesVP";
	public const string structureSelectionProducesGold = "producesGold";
	public const string structureSelectionAirport = "airport";
	public const string structureSelectionPort = "port";
	public const string structureSelectionFortified = "fortified";
	#endregion
	#region WAUnitSelection
	/// <summary>
	/// The unit selection lists are "units", "combatUnits", "supportUnits" and "leaders". "sideId",
	/// "nations", "domains" and "roles" follow as shared values.
	/// </summary>
	public const string unitSelectionUnits = "units";
	public const string unitSelectionCombatUnits = "combatUnits";
	public const string unitSelectionSupportUnits = "supportUnits";
	public const string unitSelectionLeaders = "leaders";
	public const string unitSelectionSideId = "sideId";
	public const string unitSelectionNations = "nations";
	public const string unitSelectionDomains = "domains";
	public const string unitSelectionRoles = "roles";
	/// <summary>
	/// "mapStatus" is unique. The morale keys after it are "moraleCondition", "minMorale" and
	/// "maxMorale".
	/// </summary>
	public const string unitSelectionMapStatus = "mapStatus";
	public const string unitSelectionMoraleCondition = "moraleCondition";
	public const string unitSelectionMinMorale = "minMorale";
	public const string unitSelectionMaxMorale = "maxMorale";
	#endregion
	#region WACardEffect : IWAModel
	public const string cardEffectType = "type";
	public const string cardEffectDelay = "delay";
	/// <summary>
	/// The dice roll condition keys are "diceRollCondition", "drcSide", "drcMinimum" and
	/// "drcMaximum". The target roll keys further down are "onTargetRoll", "rollMin" and "rollMax".
	/// The two groups share no text.
	/// </summary>
	public const string cardEffectOnDiceRoll = "diceRollCondition";
	public const string cardEffectDiceRollSide = "drcSide";
	public const string cardEffectDiceRollMinimum = "drcMinimum";
	public const string cardEffectDiceRollMaximum = "drcMaximum";
	/// <summary>
	/// "effectParameters", "targetType", "targetChoice" and "activationTestLock" are unique.
	/// "delay" is also cardEffectDRDelay's value, and "duration" is also modificatorDuration's.
	/// </summary>
	public const string cardEffectParameters = "effectParameters";
	public const string cardEffectTargetType = "targetType";
	public const string cardEffectTargetChoice = "targetChoice";
	public const string cardEffectDuration = "duration";
	public const string cardEffectActivationTestLock = "activationTestLock";
	public const string cardEffectValueChange = "valueChange";
	/// <summary>
	/// "unitSelection" is also the value of cardCondUEUnitSelection and cardCondUIBUnitSelection.
	/// The stack, engaged units, structure and regions selections have unique values.
	/// </summary>
	public const string cardEffectUnitSelection = "unitSelection";
	public const string cardEffectStackSelection = "stackSelection";
	public const string cardEffectEngagedUnitsSelection = "engagedUnitsSelection";
	public const string cardEffectStructureSelection = "structureSelection";
	public const string cardEffectRegionsSelection = "regionsSelection";
	public const string cardEffectOnTargetRoll = "onTargetRoll";
	public const string cardEffectTargetRollMin = "rollMin";
	public const string cardEffectTargetRollMax = "rollMax";
	// Variables d'etats du process ou certaines variables sont runtime only (pas serializees) 
	public const string cardEffectModifiedModels = "modifiedModels";
	/// <summary>
	/// "applied" is also sideResourcesTensionAppplied's value. "active" and "reapplied" are unique.
	/// </summary>
	public const string cardEffectApplied = "applied";
	public const string cardEffectActive = "active";
	public const string cardEffectReapplied = "reapplied";
	#endregion
	#region WACardEffectTweak 
	/// <summary>
	/// The duration tweak keys ("continuesMsg", "doneSides", "numberTurns", "preRollMsg",
	/// "stopsMsg", "testDice") are unique. "maxRoll" and "minRoll" are shared with the absorb shock
	/// roll keys, and "sideIds" with many effects.
	/// </summary>
	public const string cardEffectDurationContinuesMsg = "continuesMsg";
	public const string cardEffectDurationDoneSides = "doneSides";
	public const string cardEffectDurationMaxRoll = "maxRoll";
	public const string cardEffectDurationMinRoll = "minRoll";
	public const string cardEffectDurationNumberTurns = "numberTurns";
	public const string cardEffectDurationPreRollMsg = "preRollMsg";
	public const string cardEffectDurationSideIds = "sideIds";
	public const string cardEffectDurationStopsMsg = "stopsMsg";
	public const string cardEffectDurationTestDice = "testDice";
	public const string cardEffectDurationType = "type";
	public const string cardEffectValueChangeType = "type";
	public const string cardEffectValueChangeValue = "value";
	/// <summary>
	/// "minimum" and "maximum" differ from the choice keys "minimumNumber" and "maximumNumber".
	/// </summary>
	public const string cardEffectValueChangeMinimum = "minimum";
	public const string cardEffectValueChangeMaximum = "maximum";
	#endregion
	#region Choice Effect Tweak ! 
	/// <summary>
	/// "choiceType" is also cardEffectEBRChoiceType's value. "sideId" is the shared side key.
	/// </summary>
	public const string CETChoiceType  = "choiceType";
    public const string CETChoiceSideId = "sideId";
    public const string CETChoiceMinNumber = "minimumNumber";
    public const string CETChoiceMaxNumber = "maximumNumber";
    #endregion 
    #region AbsorbShockRollEffect
    /// <summary>
    /// "sideIds" backs many constants, including cardEffectDOCSideIds, cardEffectBPSSideIds,
    /// cardEffectSVCSideIds, cardEffectSPSideIds, cardEffectSOHSideIds,
    /// cardEffectSSSSupliedSideIds, cardCondOISideIds and cardEffectDurationSideIds.
    /// </summary>
    public const string cardEffectASARSides = "sideIds";
    public const string cardEffectASARMinRoll = "minRoll";
    public const string cardEffectASARMaxRoll = "maxRoll";
    #endregion
    #region AddBoostOnVioctoryPointsEffect
    public const string cardEffectABVPAddedValue = "addedValue";
    #endregion
    #region AffectUnitTransportEffect
    /// <summary>
    /// The transport effect keys include "escort", "transportId", "loadedUnits", "destination" and
    /// "transporters". "transportId" differs from unitTransporterId's "TransporterId" in both
    /// wording and case.
    /// </summary>
    public const string cardEffectAUTSide = "sideId";
    public const string cardEffectAUTEscort = "escort";
    public const string cardEffectAUTTransporter = "transportId";
    public const string cardEffectAUTLoadedUnits = "loadedUnits";
    public const string cardEffectAUTDestination = "destination";
    public const string cardEffectAUTTransporters = "transporters";
    #endregion
    #region AnonymizeSideTurnsEffect
    public const string cardEffectASTargetSide = "sideId";
    /// <summary>
    /// "action" backs nine effect constants (AS, AB, AUIZ, BPS, FDM, LU, OWC, SUP, SVC) and
    /// roundTypeAction. A switch on that string can hold at most one of them as a case label.
    /// </summary>
    public const string cardEffectASAction = "action";

    #endregion
    #region AnonymizeSideTurnsEffect
    public const string cardEffectABAction = "action";
    #endregion
    #region CancelUnitProductionEffect
    public const string cardEffectACUPSide = "side";
    /// <summary>
    /// "withPanicked" is unique. cardEffectACUPSide holds "side", not "sideId".
    /// </summary>
    public const string cardEffectACUPIncludingPanickedUnits = "withPanicked";
    #endregion
    #region AffectUnitsInZoneEffect
    public const string cardEffectAUIZAction = "action";
    /// <summary>
    /// "allUnits" differs from "allUnitsInZone". "destinations" is also cardEffectSLCDestinations's
    /// value. "teleportations" is unique.
    /// </summary>
    public const string cardEffectAUIZAllUnits = "allUnits";
    public const string cardEffectAUIZZone = "zone";
    public const string cardEffectAUIZDestinations = "destinations";
    public const string cardEffectAUIZTeleportations = "teleportations";
    #endregion
    #region AlterCombatEffect
    public const string cardEffectACBattleDomain = "battleDomain";
    /// <summary>
    /// Many effects hold "restrZone" for their zone restriction (AC, CU, VAU, FDM, HU, MC, MPC,
    /// SUP, SAC, SMC, SI, UR). cardEffectLURestrictedToZone instead holds "restZone". A lookup with
    /// one of these values does not find data stored under the other.
    /// </summary>
    public const string cardEffectACRestrictToZone = "restrZone";
    public const string cardEffectACZone = "zone";
    public const string cardEffectACAttackDomains = "attackDomains";
    #endregion
    #region BattlefordersPlayProbabilitySideEffect
    public const string cardEffectBPSAction = "action";
    public const string cardEffectBPSSideIds = "sideIds";
    #endregion
    #region CancelDicesOnBattleTargetDamageEffect
    /// <summary>
    /// "damageType" is also cardEffectIDBBDamageType's value. "numberCanceled" and "order" are
    /// unique.
    /// </summary>
    public const string cardEffectCBDDamageType = "damageType";
    public const string cardEffectCBDNumberCanceled = "numberCanceled";
    public const string cardEffectCBDOrder = "order";
    #endregion
    #region CancelCardOrEventEffect
    /// <summary>
    /// "cardIds" is shared with cardEffectRCCanceledCards and cardCondPCCardIds. "eventIds" is
    /// shared with cardCondOEEventIds. "alreadyPlayed" and "neverPlayed" are shared with the RC
    /// constants.
    /// </summary>
    public const string cardEffectCCCancelledCards = "cardIds";
    public const string cardEffectCCCancelledEvents = "eventIds";
    public const string cardEffectCCOnlyIfActive = "alreadyPlayed";
    public const string cardEffectCCOnlyIfNotActive = "neverPlayed";
    /// <summary>
    /// "eventActive" and "eventNotActive" are unique. "connectionTypes" differs in case from
    /// connectionTypeMain's "connectiontypes".
    /// </summary>
    public const string cardEffectCCOnlyIfEventActive = "eventActive";
    public const string cardEffectCCOnlyIfEventNotActive = "eventNotActive";
    public const string cardEffectCCBEConnectionTypes = "connectionTypes";
    #endregion
    #region CancelUnitProductionEffect
    /// <summary>
    /// "exchangeLife" and "stepCost" are unique.
    /// </summary>
    public const string cardEffectCPInExchangeOfUnitsLife = "exchangeLife";
    public const string cardEffectCPStepCost = "stepCost";
    #endregion
    #region ChangeAnonymMigitationStateEffect

    /// <summary>
    /// "states" and "anonymousStatus" are unique. The side key before the second one is the shared
    /// "sideId".
    /// </summary>
    public const string cardEffectCAIStates = "states";
    #endregion
    #region ChangeUnitsAnonymousStatusEffect
    public const string cardEffectCAUSTargetSide = "sideId";
    public const string cardEffectCAUSStatus = "anonymousStatus";
    #endregion
    #region ChangeUnitsAnonymousStatusEffect
    /// <summary>
    /// "connections" is shared with connectionMain and statsBattleConnections. "locomotions" is
    /// unique.
    /// </summary>
    public const string ctConnections = "connections";
    public const string ctLocomotions = "locomotions";
    #endregion
    #region ChangeUnitsMobilityEffect
    public const string cardEffectCURestrictedToZone = "restrZone";
    public const string cardEffectCUZone = "zone";
    #endregion
    #region ChangeUnitsMobilityEffect
    /// <summary>
    /// "destMustBeControlled" and "structId" are unique. "structId" is singular, unlike the card
    /// conditions' "structIds".
    /// </summary>
    public const string cardEffectCSDestMustBeControlled = "destMustBeControlled";
    public const string cardEffectCSStructureId = "structId";
    #endregion
	#region DiplomacycardEffect
    /// <summary>
    /// "sideId" and "delay" repeat shared values. "delay" is the same text as cardEffectDelay.
    /// </summary>
    public const string cardEffectDRSide = "sideId";
    public const string cardEffectDRDelay = "delay";
    #endregion
    #region DisplayOneCancellableCardEffect
    public const string cardEffectDOCSideIds = "sideIds";
    /// <summary>
    /// cardEffectDOCBackFace holds "hidden", also achievementHidden's value. "number" is also
    /// savVariantNumber's value.
    /// </summary>
    public const string cardEffectDOCBackFace = "hidden";
    public const string cardEffectDOCNumber = "number";
    #endregion
    #region DrawRandomCardsEffect
    public const string cardEffectDRMSideId = "sideId";
    #endregion
    #region DisplayMessageEffect
    /// <summary>
    /// The display-message keys are mostly plain words ("position", "title", "content", "blockUI",
    /// "humanOnly", "removePrevious", "battlePhase", "picture", "showDelay"). "position" and
    /// "title" are shared with other constants.
    /// </summary>
    public const string cardEffectDMPosition = "position";
    public const string cardEffectDMMessageTitleAlias = "title";
    public const string cardEffectDMMessageContentAlias = "content";
    public const string cardEffectDMBlockUI = "blockUI";
    public const string cardEffectDMHumanOnly = "humanOnly";
    public const string cardEffectDMRemovePrevious = "removePrevious";
    public const string cardEffectDMBattlePhase = "battlePhase";
    public const string cardEffectDMPicture = "picture";
    public const string cardEffectDMShowDelay = "showDelay";
    /// <summary>
    /// The framing and highlight keys ("regionsToFrame", "unitsToFrame", "highlight",
    /// "highlightedUnit", "highlightPath", "highlightRegion", "pathEndpoint", "pathEndpointUnit",
    /// "arrivalRegion") are unique in the class.
    /// </summary>
    public const string cardEffectDMRegionsToFrame = "regionsToFrame";
    public const string cardEffectDMUnitsToFrame = "unitsToFrame";
    public const string cardEffectDMHighlightType = "highlight";
    public const string cardEffectDMHighlightedUnit = "highlightedUnit";
    public const string cardEffectDMUnitHighlightPath = "highlightPath";
    public const string cardEffectDMHighlightRegion = "highlightRegion";
    public const string cardEffectDMPathEndpoint = "pathEndpoint";
    public const string cardEffectDMPathEndpointUnit = "pathEndpointUnit";
    public const string cardEffectDMArrivalRegion = "arrivalRegion";
    public const string cardEffectDMTriggerType = "trigger";
    public const string cardEffectDMTriggerCards = "triggerCards";
    public const string cardEffectDMTriggerUnits = "triggerUnits";
    public const string cardEffectDMShowPhase = "showPhase";
    /// <summary>
    /// The title box values equal the card's own title values ("titleXMin" and so on). The content
    /// box adds four "content" values. The card's "desc" box values are not reused.
    /// </summary>
    public const string cardEffectDMTitleXMin = "titleXMin";
    public const string cardEffectDMTitleXMax = "titleXMax";
    public const string cardEffectDMTitleYMin = "titleYMin";
    public const string cardEffectDMTitleYMax = "titleYMax";
    public const string cardEffectDMContentXMin = "contentXMin";
    public const string cardEffectDMContentXMax = "contentXMax";
    public const string cardEffectDMContentYMin = "contentYMin";
    public const string cardEffectDMContentYMax = "contentYMax";
    #endregion
    #region DeckEditionCardEffect
    /// <summary>
    /// The deck edition keys are "source", "pool", "numToDraw", "choose" and "shuffleAfter". The
    /// other deck effect further down uses "numCards" and "canReorder".
    /// </summary>
    public const string cardEffectDECSource = "source";
    public const string cardEffectDECPool = "pool";
    public const string cardEffectDECNumberToDraw = "numToDraw";
    public const string cardEffectDECChoose = "choose";
    public const string cardEffectDECShuffleAfterChoice = "shuffleAfter";
    #endregion
    #region DisplayMessageCardEffect
    public const string cardEffectEDTargetSideId = "targetSideId";
    public const string cardEffectEDNumberOfCards = "numCards";
    public const string cardEffectEDShuffleAfter = "suffleAfter";
    public const string cardEffectEDPlayerCanReorder = "canReorder";
    #endregion
	#region EliminateOneSideStacksCardEffect
    /// <summary>
    /// "allStacks" and "numStacks" are the stack elimination keys. "numStacks" is also
    /// cardEffectMSANumberOfStacks's value.
    /// </summary>
    public const string cardEffectEOSSideId = "sideId";
    public const string cardEffectEOSAllStacks = "allStacks";
    public const string cardEffectEOSNumberOfStacks = "numStacks";
    #endregion EliminateOneSideStacksCardEffect
	#region EliminateOneSideStacksCardEffect
    /// <summary>
    /// "ifNormalLosses" and "numSteps" are unique. "targetSide" is shared with
    /// cardEffectSACTargetSide and cardEffectSMCTargetSide.
    /// </summary>
    public const string cardEffectEBLOnlyIfNormalLosses = "ifNormalLosses";
    public const string cardEffectEBLNumberSteps = "numSteps";
    public const string cardEffectEBLTarget = "targetSide";
    #endregion EliminateOneSideStacksCardEffect
	#region EliminateOneSideStacksCardEffect
    /// <summary>
    /// "battleDomain" backs cardEffectACBattleDomain, cardEffectIDBBBattleDomain,
    /// cardEffectMCBattleDomain and cardEffectNBRBattleDomain as well. "numExtraRolls" is unique.
    /// </summary>
    public const string cardEffectEBRBattleDomain = "battleDomain";
    public const string cardEffectEBRNumExtraRolls = "numExtraRolls";
    public const string cardEffectEBRChoiceType  = "choiceType";
    #endregion EliminateOneSideStacksCardEffect
    #region ExtraIncomeCardEffect
    /// <summary>
    /// "extraIncome" is unique. "everyNRegions" is also cardEffectVPCEveryNRegions's value.
    /// "numberUnits" differs from "numStacks" and "numSteps".
    /// </summary>
    public const string cardEffectERIZone = "zone";
    public const string cardEffectERIExtraIncome = "extraIncome";
    public const string cardEffectERIEveryNRegions = "everyNRegions";
    public const string cardEffectVAUNumberUnits = "numberUnits";
    public const string cardEffectVAURestrictToZone = "restrZone";
    public const string cardEffectVAUZone = "zone";
    #endregion
    #region FogOfWarModifierCardEffect
    /// <summary>
    /// "targetSides" is plural and differs from "targetSide".
    /// </summary>
    public const string cardEffectFCPTargetSides = "targetSides";
    #endregion
    #region FogOfWarModifierCardEffect
    public const string cardEffectFDMAction = "action";
    public const string cardEffectFDMDomains = "domains";
    /// <summary>
    /// "restrLocoType" is also cardEffectUMRestrictLocoType's value. "nationIds" is shared with
    /// cardCondNSNationIds. "appliedToSides" is unique.
    /// </summary>
    public const string cardEffectFDMRestrictLocoType = "restrLocoType";
    public const string cardEffectFDMSideId = "sideId";
    public const string cardEffectFDMNationIds = "nationIds";
    public const string cardEffectFDMRestrictToZone = "restrZone";
    public const string cardEffectFDMZone = "zone";
    public const string cardEffectFDMAppliedToSides = "appliedToSides";
    #endregion
	#region FlipHiddenAnonymousUnitsCardEffect
    /// <summary>
    /// This effect uses "side", "target" and "type", all of which are shared with other constants.
    /// </summary>
    public const string cardEffectFMDAffectedSide = "side";
	public const string cardEffectFMDTargetSide = "target";
	public const string cardEffectFMDType = "type";
    #endregion
	#region ForceHiddenUnitsCardEffect
    /// <summary>
    /// "restrLocation" and "location" are also cardEffectILOBRestrictLocation's and
    /// cardEffectILOBLocation's values. cardEffectSSRestrictLocation holds the longer
    /// "restrictLocation", so it is a different key.
    /// </summary>
    public const string cardEffectFHURestrictLocation = "restrLocation";
    public const string cardEffectFHULocation = "location";
    #endregion
	#region ForceDiceValuesCardEffect
    /// <summary>
    /// cardEffectFBDDiceValues holds the bare "list".
    /// </summary>
    public const string cardEffectFBDDiceValues = "list";
    #endregion
    #region FlipUnitsCardEffect
    public const string cardEffectFFTargetSide = "targeSide";
    #endregion
    #region HideAnonymousUnitsCardEffect
    /// <summary>
    /// "allUnitsInZone" is also cardEffectURAllUnitsInZone's value. "mustBeSupplied" is shared as
    /// noted for location selection.
    /// </summary>
    public const string cardEffectHUAllUnitsInZone = "allUnitsInZone";
    public const string cardEffectHUMustBeSupplied = "mustBeSupplied";
    public const string cardEffectHURestrictedToZone = "restrZone";
    public const string cardEffectHUZone = "zone";
    #endregion
	#region IncreaseTensionBattleLossesCardEffect
    /// <summary>
    /// "sides" is unique and differs from "sideIds" and "targetSides".
    /// </summary>
    public const string cardEffectITBBSides = "sides";
    #endregion
	#region IncreaseDamageOnBattleTargetCardEffect
    /// <summary>
    /// cardEffectIDBBNumDamages holds "numStepLosses", not a "damage" word.
    /// </summary>
    public const string cardEffectIDBBNumDamages = "numStepLosses";
    public const string cardEffectIDBBBattleDomain = "battleDomain";
    public const string cardEffectIDBBDamageType  = "damageType";
    #endregion
    #region IncreaseLossesOnBattleTargetCardEffect
    /// <summary>
    /// "insideStructures" and "locationChoice" are unique. "restrLocation" and "location" repeat
    /// the values noted above.
    /// </summary>
    public const string cardEffectILOBInsideStructures = "insideStructures";
    public const string cardEffectILOBRestrictLocation = "restrLocation";
    public const string cardEffectILOBLocation = "location";
    public const string cardEffectILOBLocationChoice = "locationChoice";
    public const string cardEffectILOBLossDistributionInStacks = "lossDitrib";
    #endregion
	#region LeaderStackRelocationCardEffect
    /// <summary>
    /// "leader" is also cardEffectNLSRLeader's value. "side" is the shared short side key.
    /// </summary>
    public const string cardEffectLSRMLeader = "leader";
    public const string cardEffectLSRMSide = "side";
    #endregion
	#region LeaderUpgradeCardEffect
    public const string cardEffectLUAction = "action";
    public const string cardEffectLURestrictedToZone = "restZone";
    public const string cardEffectLUZone = "zone";
    #endregion
    #region ModifyReplacemntRateCardEffect
    /// <summary>
    /// "side" and "replacements" repeat shared values.
    /// </summary>
    public const string cardEffectMRSide = "side";
    public const string cardEffectMRReplacements = "replacements";
    #endregion
	#region ModifyCombatCardEffect
    public const string cardEffectMCRestrictToZone = "restrZone";
    public const string cardEffectMCZone = "zone";
    public const string cardEffectMCBattleDomain = "battleDomain";
    #endregion
	#region ModifyMovementPointsCardEffect
    public const string cardEffectMPCMustBeSupplied = "mustBeSupplied";
    /// <summary>
    /// "mustNotBeLocked" is unique. "moveDomains" differs from unitMoveDomains's "unitMoveDomains".
    /// </summary>
    public const string cardEffectMPCMustNotBeLocked = "mustNotBeLocked";
    public const string cardEffectMPCRestrictedToZone = "restrZone";
    public const string cardEffectMPCZone = "zone";
    public const string cardEffectMPCMoveDomains = "moveDomains";
    #endregion
    #region ModifyValueOnBonusOnVictoryConditionsCardEffect
    /// <summary>
    /// "multiplier" is also statsIncomeMultiplier's value.
    /// </summary>
    public const string cardEffectMBVPMultiplier = "multiplier";
    #endregion
    #region MoveSeveralStacksCardEffect
    public const string cardEffectMSANumberOfStacks = "numStacks";
    /// <summary>
    /// "lateStacksSkipFirstRound" is unique.
    /// </summary>
    public const string cardEffectMSALateStacksSkipFirstRound = "lateStacksSkipFirstRound";
    #endregion
    #region NationalSpyCardEffect
    /// <summary>
    /// "nationId" is the shared nation key. "targetSideId" is also the value of
    /// cardEffectEDTargetSideId and cardEffectVPCTargetSideId.
    /// </summary>
    public const string cardEffectNSCNationId = "nationId";
    public const string cardEffectNSCTargetSide = "targetSideId";
    #endregion
	#region NoMaintenanceCardEffect
    /// <summary>
    /// "side" backs cardEffectNMMSide, cardEffectNLBSide, cardEffectPMSide and other effect
    /// constants. These are separate names for one text.
    /// </summary>
    public const string cardEffectNMMSide = "side";
    #endregion
    #region NoRetaliationCardEffect
    public const string cardEffectNBRBattleDomain = "battleDomain";
    #endregion
    #region NoLossesCardEffect
    public const string cardEffectNLBSide = "side";
    #endregion
    #region NoLeaderShipCardEffect
    public const string cardEffectNLSRLeader = "leader";
    #endregion NoLeaderShipCardEffect
    #region OrderWithdrawalCardEffect
    /// <summary>
    /// "action" and "area" are the withdrawal keys. "area" differs from "areas" and "destArea".
    /// </summary>
    public const string cardEffectOWCAction = "action";
    public const string cardEffectOWCArea = "area";
    #endregion
    #region PrisonerSwapCardEffect
    public const string cardEffectPMSide = "side";
    #endregion
    #region RestrainCaLCardEffect
    public const string cardEffectRCCanceledCards = "cardIds";
    public const string cardEffectRCOnlyIfAlreadyPlayed = "alreadyPlayed";
    public const string cardEffectRCOnlyIfNotPlayed = "neverPlayed";

    #endregion
    #region RetreatOrScatterTheEnnemyCardEffect
    /// <summary>
    /// The retreat keys are "tempLeader", "distance", "domain", "retreatToSea" and
    /// "destinationPorts". "domain" is shared with the combat domain, stats and terrain constants.
    /// </summary>
    public const string cardEffectRLFBTempLeader = "tempLeader";
    public const string cardEffectRetreatDistance = "distance";
    public const string cardEffectRetreatDomain = "domain";
    public const string cardEffectRetreatToSea = "retreatToSea";
    public const string cardEffectRetreatDestPorts = "destinationPorts";
    #endregion
    #region RandomizeStackHandlingRandomNumberCardEff
    /// <summary>
    /// "numRegions" is unique.
    /// </summary>
    public const string cardEffectRHUNumberOfRegions = "numRegions";
    #endregion
    #region RedeployUnitsCardEffect
    /// <summary>
    /// The redeploy keys include "reduced", "healReducedUnits", "reinforcement" and "onlyWithUnit".
    /// "replaceUnit" and "onlyWithUnit" are also the values of cardEffectUEPReplaceUnit and
    /// cardEffectUEPOnlyWithUnit.
    /// </summary>
    public const string cardEffectRUSideId = "sideId";
    public const string cardEffectRUReduced = "reduced";
    public const string cardEffectRUHealReducedUnits = "healReducedUnits";
    public const string cardEffectRUDestination = "destination";
    public const string cardEffectRUReinforcement = "reinforcement";
    public const string cardEffectRUWithUnit = "withUnit";
    public const string cardEffectRUReplaceUnit = "replaceUnit";
    public const string cardEffectRUOnlyWithUnit = "onlyWithUnit";
    #endregion
    #region SelectOnHumanSideCardEffect
    public const string cardEffectSOHSideIds = "sideIds";
    #endregion
    #region SerializableVariant
    /// <summary>
    /// "variants" repeats regionVariants's value. "number" and "proba" are the per-variant keys,
    /// and "areas" is shared.
    /// </summary>
    public const string savVariants = "variants";
    public const string savVariantNumber = "number" ;
    public const string savVariantProba = "proba";
	public const string savAreas  = "areas";
    #endregion
    #region SwapCLTrenchCardEffect
    /// <summary>
    /// "region1Id", "region2Id" and "newType" are unique.
    /// </summary>
    public const string cardEffectSCLTRegion1Id = "region1Id";
    public const string cardEffectSCLTRegion2Id = "region2Id";
    public const string cardEffectSCLTNewType = "newType";
    #endregion
	#region SwapRegionTrenchLevelCardEffect
    /// <summary>
    /// "trenchLevel" is also unitTrenchLevel's value.
    /// </summary>
    public const string cardEffectSELevel = "trenchLevel";
    #endregion
    #region SkipNextOpponentRoundsCardEffect
    /// <summary>
    /// "numRounds" is unique.
    /// </summary>
    public const string cardEffectSNORNumRounds = "numRounds";
    #endregion
    #region shiftLeaderCardEffect
    /// <summary>
    /// "sideId", "location" and "destinations" all repeat values used by other effects.
    /// </summary>
    public const string cardEffectSLCSideId = "sideId";
    public const string cardEffectSLCLocation = "location";
    public const string cardEffectSLCDestinations = "destinations";
    #endregion
    #region ShiftSideSupplyRangeCardEffect
    public const string cardEffectSSSSupliedSideIds = "sideIds";
    #endregion
    #region StructuresUpgradeCardEffect
    public const string cardEffectSUPAction = "action";
    public const string cardEffectSUPRestrictToZone = "restrZone";
    public const string cardEffectSUPZone = "zone";
    #endregion
    #region substituteVictoryConditionCardEffect
    public const string cardEffectSVCAction = "action";
    /// <summary>
    /// "vcType" and "vcId" are unique. "action" and "sideIds" around them are shared.
    /// </summary>
    public const string cardEffectSVCVCType = "vcType";
    public const string cardEffectSVCCustomVCId = "vcId";
    public const string cardEffectSVCSideIds = "sideIds";
    #endregion
    #region ShiftTreasuryCardEffect
    /// <summary>
    /// "applyToTreasury" is unique.
    /// </summary>
    public const string cardEffectSICSideId = "sideId";
    public const string cardEffectSICApplyToTreasury = "applyToTreasury";
    #endregion
    #region StackSideForceOutCardEffect
    public const string cardEffectSSFSide  = "side";
    #endregion
    #region StackShufflingCardEffect
    /// <summary>
    /// The stack shuffling and stack movement effects hold identical values for side, role and zone
    /// ("targetSide", "playerRole", "restrZone", "zone"). Shuffling adds "attackDomains".
    /// </summary>
    public const string cardEffectSACTargetSide = "targetSide";
    public const string cardEffectSACPlayerRole = "playerRole";
    public const string cardEffectSACRestrictToZone = "restrZone";
    public const string cardEffectSACZone = "zone";
    public const string cardEffectSACAttackDomains = "attackDomains";
    #endregion
    #region StackMovementCardEffect
    public const string cardEffectSMCTargetSide = "targetSide";
    public const string cardEffectSMCPlayerRole = "playerRole";
    public const string cardEffectSMCRestrictToZone = "restrZone";
    public const string cardEffectSMCZone = "zone";
    #endregion
    #region SurpriseAttackCardEffect
    /// <summary>
    /// "besiegerIds" is also cardCondBSBesiegerIds's value. cardCondTSIBesiegerId holds the
    /// singular "besiegerId".
    /// </summary>
    public const string cardEffectSRMBesiegerIds = "besiegerIds";
    #endregion
    #region SkipPhaseCardEffect
    /// <summary>
    /// "skippedPhases" is unique.
    /// </summary>
    public const string cardEffectSPSkippedPhases = "skippedPhases";
    public const string cardEffectSPSideIds = "sideIds";
    #endregion
    #region SupplyReduceCardEffect
    public const string cardEffectSISideId = "sideId";
    public const string cardEffectSIRestrictToZone = "restrZone";
    public const string cardEffectSIZone = "zone";
    #endregion
    #region SupplyStatusModifier
    /// <summary>
    /// "preventSiege" is unique.
    /// </summary>
    public const string cardEffectSSMPreventSiege = "preventSiege";
    public const string cardEffectSSRestrictLocation = "restrictLocation";
    public const string cardEffectSSLocation = "location";
    #endregion
    #region TweakUnitsMovementCardEffect
    /// <summary>
    /// The movement tweak keys are "restrSourceLoc", "sourceLocation", "destination",
    /// "respectStackingRule", "destinationChoice", "destroyRejected" and "sendAirUnitsToBase".
    /// "destination" is shared with the transport and redeploy effects.
    /// </summary>
    public const string cardEffectTURestrictSourceLocation = "restrSourceLoc";
    public const string cardEffectTUSourceLoc = "sourceLocation";
    public const string cardEffectTUDestination = "destination";
    public const string cardEffectTURespectStackingRule = "respectStackingRule";
    public const string cardEffectTUDestinationChoice = "destinationChoice";
    public const string cardEffectTUDestroyRejectedUnits = "destroyRejected";
    public const string cardEffectTUSendAirUnitsToBase = "sendAirUnitsToBase";
    #endregion
    #region UpgradeEnnemyPanicCardEffect
    public const string cardEffectUEPInitiallyAltered = "initiallyReduced";
    public const string cardEffectUEPWithUnit = "withUnit";
    public const string cardEffectUEPWithLeader = "withLeader";
    public const string cardEffectUEPOnlyWithUnit = "onlyWithUnit";
    public const string cardEffectUEPReplaceUnit = "replaceUnit";
    /// <summary>
    /// The upgrade effect's destination keys ("destinationType", "destRegionId", "destStructIds",
    /// "destArea", "exclusionAreas") mix long and short forms. "destArea" is also
    /// sideDestAreaArea's value.
    /// </summary>
    public const string cardEffectUEPDestinationType = "destinationType";
    public const string cardEffectUEPDestRegionId = "destRegionId";
    public const string cardEffectUEPDestStructureIds = "destStructIds";
    public const string cardEffectUEPDestArea = "destArea";
    public const string cardEffectUEPExclusionAreas = "exclusionAreas";
    public const string cardEffectUEPIfRegionControlled = "ifRegionOwned";
    public const string cardEffectUEPIfRegionIsEnnemyFree = "ifRegionFree";
    /// <summary>
    /// "destChoice" differs from reinfDestinationChoice's "regionChoiceType" and from
    /// cardEffectTUDestinationChoice's "destinationChoice".
    /// </summary>
    public const string cardEffectUEPDestChoice = "destChoice";
    public const string cardEffectUEPIfReginHasStructure = "ifRegionHasStruct";
    /// <summary>
    /// "structType" and "arriveInStructure" are the effect's forms. The reinforcement equivalents
    /// hold "structureType" and "arrivesInRegionStructure".
    /// </summary>
    public const string cardEffectUEPStructureType = "structType";
    public const string cardEffectUEPArriveInStructure = "arriveInStructure";
    public const string cardEffectUEPDestMustBeSupplied = "destSupplied";
    #endregion UpgradeEnnemyPanicCardEffect
    #region UpgradeReplacementsCardEffect
    public const string cardEffectURAllUnitsInZone = "allUnitsInZone";
    public const string cardEffectURRestrictedToZone = "restrZone";
    public const string cardEffectURZone = "zone";
    /// <summary>
    /// The replacement upgrade keys ("unitsHaveValue", "benefSideId", "unitsVPValue",
    /// "unitsGoldValue", "everyNUnits") are unique in the class.
    /// </summary>
    public const string cardEffectURUnitsHaveValue = "unitsHaveValue";
    public const string cardEffectURBeneficiarySideId = "benefSideId";
    public const string cardEffectURUnitsVPValue = "unitsVPValue";
    public const string cardEffectURUnitsGoldValue = "unitsGoldValue";
    public const string cardEffectUREveryNUnits = "everyNUnits";
    #endregion
	#region UpgradeReplacementsCardEffect
    /// <summary>
    /// "staysAvailable" is unique.
    /// </summary>
    public const string cardEffectURUnitsStayAvailable = "staysAvailable";
    #endregion
	#region UpgradeMapWithTeleportationCardEffect
    public const string cardEffectUMRestrictLocoType = "restrLocoType";
    /// <summary>
    /// "inFriendlyRegions" is unique.
    /// </summary>
    public const string cardEffectUMOnlyInFriendlyRegions = "inFriendlyRegions";
    #endregion
    #region VictoryPointsConditionsCardEffect
    public const string cardEffectVPCTargetSideId = "targetSideId";
    public const string cardEffectVPCWhileUnitsInZone = "whileUnitsInZone";
    public const string cardEffectVPCLocations = "locations";
    public const string cardEffectVPCUnitsInZoneOperator = "unitsOperator";
    public const string cardEffectVPCMinUnitsInZone = "maxUnitsInZone";
    public const string cardEffectVPCMaxUnitsInZone = "minUnitsInZone";
    /// <summary>
    /// "forRegionsOwned", "regionsToOwn" and "everyNRegions" describe region ownership.
    /// "everyNRegions" is shared with the extra income effect.
    /// </summary>
    public const string cardEffectVPCForRegionsOwned = "forRegionsOwned";
    public const string cardEffectVPCRegionsToOwn = "regionsToOwn";
    public const string cardEffectVPCEveryNRegions = "everyNRegions";
    #endregion
    #region BaseIZonesCardConditionSpecification
    /// <summary>
    /// The zone specification keys are "anywhere", "notInSpecifiedZone", "zone", "onSpecTerrains"
    /// and "terrainTypes". The terrain set condition uses "exclTerrainTypes", a different key.
    /// </summary>
    public const string cardCondBIZAnywhere = "anywhere";
    public const string cardCondBIZNotInSpecifiedZone = "notInSpecifiedZone";
    public const string cardCondBIZZone = "zone";
    public const string cardCondBIZOnlyOnSpecifiedTerrains = "onSpecTerrains";
    public const string cardCondBIZTerrainTypes = "terrainTypes";
    #endregion
    #region BesiegedStructuresCardCondition
    /// <summary>
    /// "structStatus" is unique. "structIds" is also the value of cardCondSEStructureIds and
    /// cardCondTSIStructureIds.
    /// </summary>
    public const string cardCondBSStructureStatus = "structStatus";
    public const string cardCondBSStructureIds = "structIds";
    /// <summary>
    /// "operator" backs the BS, MC, OE, PC, SE, UE and UIB condition constants. Other groups use
    /// "conditionsOp", "compOp", "nationsOperator", "unitsOperator" or "triggerOperator" instead.
    /// </summary>
    public const string cardCondBSOperator = "operator";
    /// <summary>
    /// "minNumber" and "maxNumber" are this condition's bounds. They differ from "min", "max",
    /// "minNumUnits" and "minimumNumber".
    /// </summary>
    public const string cardCondBSMinNumber = "minNumber";
    public const string cardCondBSMaxNumber = "maxNumber";
    public const string cardCondBSBesiegerIds = "besiegerIds";
    #endregion
    #region MapControlCardCondition
    /// <summary>
    /// "locType" is also cardCondUELocationType's value. The controlled zone and structures use the
    /// shared "zone" and "structures".
    /// </summary>
    public const string cardCondMCSideId = "sideId";
    public const string cardCondMCNationId = "nationId";
    public const string cardCondMCLocationType = "locType";
    public const string cardCondMCControlledZone = "zone";
    public const string cardCondMCControlledStructures = "structures";
    public const string cardCondMCOperator  = "operator";
    /// <summary>
    /// "minControlled" and "maxControlled" are unique.
    /// </summary>
    public const string cardCondMCMinControlled = "minControlled";
    public const string cardCondMCMaxControlled = "maxControlled";
    #endregion
    #region NumberStacksCardCondition
    /// <summary>
    /// "min" and "max" are also userSelRequestMinItems's and userSelRequestMaxItems's values.
    /// "condition" is unique.
    /// </summary>
    public const string cardCondNSStackSide = "side";
    public const string cardCondNSNationIds = "nationIds";
    public const string cardCondNSCondition = "condition";
    public const string cardCondNSMinimum = "min";
    public const string cardCondNSMaximum = "max";
    #endregion
    #region OccurenceEvenementCardCondition
    public const string cardCondOEEventIds = "eventIds";
    public const string cardCondOEOperator = "operator";
    /// <summary>
    /// "minEventsOccurred" and "maxEventsOccurred" are unique. "stillActive" is also
    /// cardCondPCStillActive's value.
    /// </summary>
    public const string cardCondOEMinEventsOccurred = "minEventsOccurred";
    public const string cardCondOEMaxEventsOccurred = "maxEventsOccurred";
    public const string cardCondOEStillActive = "stillActive";
    #endregion
    #region OccupyingInvaderCondition
    public const string cardCondOISideIds = "sideIds";
    #endregion
    #region PreviouslyPlayedCardCondition
    public const string cardCondPCCardIds = "cardIds";
    public const string cardCondPCOperator = "operator";
    /// <summary>
    /// "minCardsPlayed" and "maxCardsPlayed" differ from the card's "minCardsNeeded" and
    /// "maxCardsNeeded".
    /// </summary>
    public const string cardCondPCMinCardsPlayed = "minCardsPlayed";
    public const string cardCondPCMaxCardsPlayed = "maxCardsPlayed";
    public const string cardCondPCStillActive = "stillActive";
    #endregion
    #region PlayerRoleCardCondition
    public const string cardCondPRRole = "role";
    #endregion
    #region RandomRangevard
    /// <summary>
    /// The random range keys are "ranges", "firstTurn", "lastTurn", "minDice" and "maxDice". The
    /// turn values are shared with scenario and card constants.
    /// </summary>
    public const string cardCondRandomRanges = "ranges";
    public const string cardCondRandomFirstTurn = "firstTurn";
    public const string cardCondRandomLastTurn = "lastTurn";
    public const string cardCondRandomMinDice = "minDice";
    public const string cardCondRandomMaxDice = "maxDice";
    #endregion
    #region ResourceLevelCardCondition
    public const string cardCondRLSideId = "sideId";
    /// <summary>
    /// "resourceType", "minLevel" and "maxLevel" are unique. "inRange", "compOp" and "compSideIds"
    /// are also the victory point level condition's values.
    /// </summary>
    public const string cardCondRLResourceType = "resourceType";
    public const string cardCondRLInRange = "inRange";
    public const string cardCondRLMinLevel = "minLevel";
    public const string cardCondRLMaxLevel = "maxLevel";
    public const string cardCondRLComparisonOperator = "compOp";
    public const string cardCondRLComparedSideIds = "compSideIds";
    #endregion
    #region SieingStructuresCardCondition
    public const string cardCondSEStructureIds = "structIds";
    public const string cardCondSEOperator = "operator";
    /// <summary>
    /// "minStruct", "maxStruct", "withLoc" and "structLoc" are unique.
    /// </summary>
    public const string cardCondSEMinStructures = "minStruct";
    public const string cardCondSEMaxStructures = "maxStruct";
    public const string cardCondSEWithLocation = "withLoc";
    public const string cardCondSEStructureLocation = "structLoc";
    #endregion
    #region TerrainSetCardCondition
    /// <summary>
    /// "minUnits" is unique, but "maxUnits" is also structureStackingLimit's value.
    /// "setElementOption", "withSiegeCond" and "besiegerId" are unique. "status" is also
    /// matchStatus's value.
    /// </summary>
    public const string cardCondTSMinUnits = "minUnits";
    public const string cardCondTSMaxUnits = "maxUnits";
    public const string cardCondTSExclTerrainTypes = "exclTerrainTypes";
    public const string cardCondTSISetElementOption = "setElementOption";
    public const string cardCondTSIStructureIds = "structIds";
    public const string cardCondTSIWithSiegeCondition = "withSiegeCond";
    public const string cardCondTSIStatus = "status";
    public const string cardCondTSIBesiegerId = "besiegerId";
    #endregion
    #region TensionIndexCardCondition
    /// <summary>
    /// "minTI" and "maxTI" repeat the card's own TI values.
    /// </summary>
    public const string cardCondTIMinTI = "minTI";
    public const string cardCondTIMaxTI = "maxTI";
    #endregion
    #region TurnsLeftCardCondition
    /// <summary>
    /// "turns" is also scenarioAITurns's value. "firstTurn" and "lastTurn" below repeat widely
    /// shared values.
    /// </summary>
    public const string cardCondTLTurns = "turns";
    #endregion
    #region TurnNumberCardCondition
    public const string cardCondTNFirstTurn = "firstTurn";
    public const string cardCondTNLastTurn = "lastTurn";
    #endregion
    #region UnitExistenceCardCondition
    public const string cardCondUEUnitSelection = "unitSelection";
    public const string cardCondUEOperator = "operator";
    /// <summary>
    /// "minNumUnits" and "maxNumUnits" are also the UIB condition's values. "withLocCondition" is
    /// unique.
    /// </summary>
    public const string cardCondUEMinNumberUnits = "minNumUnits";
    public const string cardCondUEMaxNumberUnits = "maxNumUnits";
    public const string cardCondUEWithLocationCondition = "withLocCondition";
    public const string cardCondUELocationType = "locType";
    public const string cardCondUEZone = "zone";
    public const string cardCondUEStructureIds = "structureIds";
    #endregion
   #region UnitInStackCardCondition
    /// <summary>
    /// "stackSide", "unitMustCommand", "stackSizeCond", "minStackSize" and "maxStackSize" are
    /// unique.
    /// </summary>
    public const string cardCondUIBStackSide = "stackSide";
    public const string cardCondUIBUnitSelection = "unitSelection";
    public const string cardCondUIBOperator = "operator";
    public const string cardCondUIBMinNumberUnits = "minNumUnits";
    public const string cardCondUIBMaxNumberUnits = "maxNumUnits";
    public const string cardCondUIBUnitMustCommand = "unitMustCommand";
    public const string cardCondUIBWithStackSizeCondition = "stackSizeCond";
    public const string cardCondUIBMinStackSize = "minStackSize";
    public const string cardCondUIBMaxStackSize = "maxStackSize";
    #endregion
    #region VictoryConditionCardCondition
    public const string cardCondVSideId = "sideId";
    public const string cardCondVOutcome = "outcome";
    #endregion
    #region VictoryPointLevelCardCondition
    public const string cardCondVPLSideId = "sideId";
    public const string cardCondVPLInRange = "inRange";
    /// <summary>
    /// "minVP" and "maxVP" are unique. The side, range and comparison keys around them are shared
    /// with the resource level condition.
    /// </summary>
    public const string cardCondVPLMinVP = "minVP";
    public const string cardCondVPLMaxVP = "maxVP";
    public const string cardCondVPLComparisonOperator = "compOp";
    public const string cardCondVPLComparedSideIds = "compSideIds";
    #endregion
    #region SideResourcesTension
    public const string sideResourcesTensionType = "type";
    public const string sideResourcesTensionSideId = "sideId";
    /// <summary>
    /// The tension keys are "pvChange", "tiChange" and "goldChange", with "applyOnce" and
    /// "applied". "applied" is shared with cardEffectApplied.
    /// </summary>
    public const string sideResourcesTensionVPChange = "pvChange";
    public const string sideResourcesTensionTIChange = "tiChange";
    public const string sideResourcesTensionGoldChange = "goldChange";
    public const string sideResourcesTensionApplyOnce = "applyOnce";
    public const string sideResourcesTensionAppplied = "applied";
    #endregion
    #region AMassDestructionOfSideUnitSelection
    public const string unitElimSideId = "sideId";
    /// <summary>
    /// "vpGain" and "goldGain" are unique, distinct from the unit's "onSurvivalVPGain".
    /// </summary>
    public const string unitElimVPGain = "vpGain";
    public const string unitElimGoldGain = "goldGain";
	#endregion
	#region DamageInfo
	/// <summary>
	/// Damage and death records share five values: "id", "phase", "cause", "context" and "turn".
	/// Only damage adds "val" and "death". "val" differs from the common "value".
	/// </summary>
	public const string damageUnitId = "id";
    public const string damageInfoPhase = "phase";
    public const string damageInfoCause = "cause";
    public const string damageValue = "val";
    public const string damageDeath = "death";
    public const string damageContextId = "context";
    public const string damageTurn = "turn";
    #endregion
    #region DeathInfo
    public const string deathUnitId = "id";
    public const string deathInfoPhase = "phase";
    public const string deathInfoCause = "cause";
    public const string deathContextId = "context";
    public const string deathTurn = "turn";
    #endregion
    #region DestAreaModel
    /// <summary>
    /// "destArea" is also cardEffectUEPDestArea's value.
    /// </summary>
    public const string sideDestAreaSideId = "sideId";
    public const string sideDestAreaArea = "destArea";
    #endregion
    #region Generic 
    /// <summary>
    /// "lastTurn" is shared widely. "remainingTurns" and "hideLastTurn" are unique.
    /// </summary>
    public const string cardEffectSGDLastTurn = "lastTurn";
    public const string cardEffectSGDRemainingTurns = "remainingTurns";
    public const string cardEffectSGDHideLastTurn = "hideLastTurn";

    #endregion
	#region IntRange 
    /// <summary>
    /// "boundaries" is the only range key.
    /// </summary>
    public const string intRangeBoundaries = "boundaries";
    #endregion
    #region WAUserSelectionRequest  : IWAModel
    /// <summary>
    /// "items" is also localizedItemRoot's value. "title" is also cardEffectDMMessageTitleAlias's
    /// value. "filter" and "unitsToShow" are unique.
    /// </summary>
    public const string userSelRequestSelectableItems = "items";
    public const string userSelRequestType = "type";
    public const string userSelRequestMinItems = "min";
    public const string userSelRequestMaxItems = "max";
    public const string userSelRequestSide = "side";
    public const string userSelRequestFilter = "filter";
    public const string userSelRequestTitle = "title";
    public const string userSelRequestUnitsToShow = "unitsToShow";
    #endregion
	#region StoreProduct 
    /// <summary>
    /// The product keys are mostly plain words. "version" and "localVersion" are two separate
    /// entries, and "locaDescriptions" and "locaNames" equal the localized item values.
    /// </summary>
    public const string storeProductListRoot = "products";
    public const string storeProductId = "id";
    public const string storeProductName = "name";
    public const string storeProductRAM = "requiredRAMMB";
    public const string storeProductStoreVersion = "version";
    public const string storeProductLocalVersion = "localVersion";
    public const string storeProductDLSize = "dlSizeMB";
    public const string storeProductThumbnail = "thumbnail";
    public const string storeProductExtraThumbnails = "extraThumbnails";
    public const string storeProductLocalizedDescriptions = "locaDescriptions";
    public const string storeProductLocalizedNames = "locaNames";
    public const string storeProductRequiredSpace = "mBytesSize";
    public const string storeProductType = "type";
    /// <summary>
    /// "category" is also unitCategory's value. "subProducts", "startYear", "availableInStore",
    /// "removedFromSale", "installed", "added", "price", "currency" and "locaPrice" are unique.
    /// </summary>
    public const string storeProductCategory = "category";
    public const string storeProductSubProducts = "subProducts";
    public const string storeProductStartYear = "startYear";
    public const string storeProductAvailableInStore = "availableInStore";
    public const string storeProductRemovedFromSale = "removedFromSale";
    public const string storeProductInstalled = "installed";
    public const string storeProductDateAdded = "added";
    public const string storeProductPriceDecimal = "price";
    public const string storeProductCurrencyCode = "currency";
    public const string storeProductLocalizedPriceString = "locaPrice";
    #endregion
	#region RoundType 
    /// <summary>
    /// The round type keys include "action" (shared), four fatigue values ("atkFatigue",
    /// "defFatigue", "shooterFatigue", "targetFatigue") and "affectBattleMorale", which is also
    /// unitAffectBattleMorale's value.
    /// </summary>
    public const string roundTypeAction = "action";
    public const string roundTypeAllowedShooters = "allowedShooters";
    public const string roundTypeBattleFatigueAttacker = "atkFatigue";
    public const string roundTypeBattleFatigueDefender = "defFatigue";
    public const string roundTypeBattleFatigueShooter = "shooterFatigue";
    public const string roundTypeBattleFatigueTarget = "targetFatigue";
    public const string roundTypeBattleMorale = "affectBattleMorale";
    /// <summary>
    /// "cardsOnly" and "allowedCardPlay" are separate keys. "desc" is shared with
    /// achievementDescription, and "domains" with several selection keys.
    /// </summary>
    public const string roundTypeCardsOnly = "cardsOnly";
    public const string roundTypeCardPlay = "allowedCardPlay";
    public const string roundTypeDescription = "desc";
    public const string roundTypeDomains = "domains";
    public const string roundTypeExecutions = "executions";
    public const string roundTypeMain = "roundTypes";
    /// <summary>
    /// "mainRoundForDomains", "shootDomains", "shootingRoles", "shootingSides", "possibleTargets",
    /// "allowedRetreat", "executions" and "terrains" are unique in the class. "modifiers" differs
    /// from "modificators".
    /// </summary>
    public const string roundTypeMainForDomains = "mainRoundForDomains";
    public const string roundTypeModifiers = "modifiers";
    public const string roundTypePossibleTargets = "possibleTargets";
    public const string roundTypeRetreat = "allowedRetreat";
    public const string roundTypeShootDomains = "shootDomains";
    public const string roundTypeShootingRoles = "shootingRoles";
    public const string roundTypeShootingSides = "shootingSides";
    public const string roundTypeTerrains = "terrains";
	#endregion
	#region LocalizedItem 
    /// <summary>
    /// "items" matches userSelRequestSelectableItems. "url" and "path" are unique.
    /// </summary>
    public const string localizedItemRoot = "items";
    public const string urlLinkURL = "url";
    public const string tutoVideoPath = "path";
    public const string localizedItemDescriptions = "locaDescriptions";
    public const string localizedItemNames = "locaNames";
    #endregion
    #region ScenarioPack 
    /// <summary>
    /// The transfer keys are "from" and "to" for connections, and "fromLocoType" and "toLocoType"
    /// for locomotion. Each is an exact, separate value.
    /// </summary>
    public const string connTransfFrom = "from";
    public const string connTransfTo = "to";
    public const string locoTransfFrom = "fromLocoType";
    public const string locoTransfTo = "toLocoType";
    #endregion
}
