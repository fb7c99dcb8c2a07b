/*
 * Holds the game's shared settings as static members: debug switches, scene names, colours, fade
 * timings, combat and AI tuning numbers, map depth layers and visual-effect presets. It also has
 * small helpers that turn game enums (leader rank, domain, difficulty, region state) into numbers,
 * colours, localisation keys and mouse cursors. Most fields are plain statics, so any script can
 * reassign them at runtime; the const and readonly ones are fixed. Static initialisers run in the
 * order they are written, which matters where one field copies another. randomLog stays null until
 * initRandomLog has been called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// SharedData class is used to make some constants accessible for all scripts.
/// Some variable can be modified by user script.
/// </summary>
public static class SharedData
{
    public static bool pbemMode = true;                            // Use PBEM if true - Hot seat if false
    
    /// <summary>
    /// Remains null until initRandomLog runs, so any code that writes to it before then gets a null
    /// reference.
    /// </summary>
    public static FileLogger randomLog;
    /// <summary>
    /// Builds a new FileLogger that writes randomLog.txt under PathGameData.PathToLogDir and stores
    /// it in randomLog; calling it again replaces the stored reference with a fresh logger.
    /// </summary>
    public static void initRandomLog()
    {
        randomLog = new FileLogger(PathGameData.PathToLogDir, "randomLog.txt");

    }
    /// <summary>
    /// Of the booleans from here down to displayMissingDataFiles, only debugCardPlay,
    /// checkScenarioHash and displayGameEventsMessages start as true. All of them are ordinary
    /// static fields, so they can be toggled at runtime without recompiling.
    /// </summary>
    public static bool debugMode = false;
    public static bool debugRandom = false;
    public static bool showFPS = false;
    public static bool debugModeNoAirBattle = false;
    public static bool debugNoForcedCards = false;
    public static bool debugNoRailroad = false;
    public static bool debugCardPlay = true;
    public static bool debugRoutDefender = false;
    public static bool checkScenarioHash = true;
    public static bool reconAlwaysSuccess = false;
    public static bool reconNeverSuccess = false;
    public static bool airInterceptionAlwaysSuccess = false;
    public static bool airInterceptionNeverSuccess = false;
    /// <summary>
    /// Both forced-result fields start at AttackResultType.None, the value shipped when nothing
    /// overrides them.
    /// </summary>
    public static AttackResultType attackerAlwaysInflicts = AttackResultType.None;
    public static AttackResultType defenderAlwaysInflicts = AttackResultType.None;
    public static bool killDefenderLeader = false;
    public static bool killAttackerLeader = false;
    public static bool pbemSkipPlayerLocalCheck = false;
    public static bool displayGameEventsMessages = true;
    public static string debugRandomSeedString = "";
    public static float mainTimeScale = 1f;
    public static bool displayMissingDataFiles = false;

    /// <summary>
    /// Unlike the static fields around it, a const is fixed when the code is compiled and cannot be
    /// reassigned at runtime. Changing it means rebuilding every piece of code that reads it.
    /// </summary>
    public const int targetFrameRate = 60;          // target FPS to save CPU load
    public static string gameVersion = "0.1.1";
    public static string saveSystemVersion = "1.0";              // Save file compatibility


    public const string EditorPrefsPrefix = "PELSARA_EditorPrefs_"; // intern to PELSARA_PlayerPrefs.   Used to give a unique name to registered prefs, in order to save them.
    public static string guiPhaseScenePrefix = "SPelvabex_GUI";

    public static List<string> defaultScenarios = new List<string>();// Game Scenarios for A New Game, empty means automatic filled at runtime with all scenarios of directory
    /// <summary>
    /// A SHA-1 digest is 20 bytes, and written as two hex characters per byte it is 20 × 2 = 40
    /// characters long.
    /// </summary>
    public const int sha1StringLength = 40;                         // fixed sha1 string length sha1.ToString().Length
    public static string soundFileExtension = ".ogg";
    public static string zipFileExtension = ".zip";                  // suffix for zip files on device and server
    public static string sceneNameMainGameScene = "SPelvabex_GameScene";
    public static string sceneNameMainMenuScene = "SPelvabex_MainMenu";
    public static string sceneNameOptionsInGameScene = "SPelvabex_InGameOptions";
    public static string sceneNameStructureInfos = "SPelvabex_GUIStructureInfos";
    public static string sceneNameGUICardDiceWindowScene = "SPelvabex_GUICardDiceWindow";
    public static string sceneNameGUIMsBoxScene = "SPelvabex_GUIMessageBox";
    public static string sceneNameGUIEndGame = "SPelvabex_GUIEndGame";
    public static string sceneNameGUIScenarioDescription = "SPelvabex_GUIScenarioDescription";
    public static string sceneNameGUIAIConfigPath = "SPelvabex_GUIConfigAIPath";
    public static string sceneNameGUIAchievements = "SPelvabex_GUIAchievements";
    public static string sceneNameCreditsScene = "SPelvabex_GameCredits";
    public static string sceneNamePrivacy = "SPelvabex_Privacy";
    public static string sceneNameStore = "SWAW_Store";
    public static string sceneNameSendSave = "SPelvabex_GUISendSave";
    public static string sceneFileBrowser = "SPelvabex_GUIFileBrowser";
    public static string sceneNameBattleSummary = "SPelvabex_GUIBattleSummary";
    public static string sceneNamePDFViewer = "SPelvabex_GUIPDFViewer"; 



    public static byte guardianCheckK = 3;
    public static byte guardianSpacing = 6;
    public static string guardianPrefK = "SerialKey";

    public static string locaNaturalTypePrefix = "Connection_NaturalType_";
    public static string locaLocomotionTypePrefix = "Connection_LocomotionType_";
    public static string locaDomainTypePrefix = "Domain_";




    /// Editing Area ColorControl
    public static Color mapSelectedColor = ConvertUtil.colorFrom255(255, 152, 0, 255);
    /// <summary>
    /// colorForState returns this colour and mapSelectedColor for Selectable and Selected regions
    /// whether or not its alt flag is set.
    /// </summary>
    public static Color mapSelectableColor =Color.yellow;
    public static Color guiPriceColorStandard = new Color(0.21176471f, 0.5411765f, 0.972549f);
    public static Color guiPriceColorPaid = Color.green;
    public static Color guiPriceColorOverPriced = Color.red;
    public static Color guiDisbandColorStandard = Color.red;
    public static Color moraleColor = new Color(0.37f, 0.1f, 0.94f);
    public static Color normalMoraleFactorColor = Color.white;
    public static Color normalCombatFactorColor = Color.white;
    public static Color normalCombatFactorColorDark = new Color(0.45f, 0.45f, 0.45f, 1.0f);
    public static Color normalMoveFactorColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public static Color emptiedMoveFactorColor = Color.grey;
    public static Color remainingMoveFactorColor = new Color(1.0f, 0.5f, 0.0f);
    /// <summary>
    /// These counter colours are readonly and cannot be reassigned after static initialisation,
    /// while the non-readonly colours around them can be changed by any script.
    /// </summary>
    public static readonly Color CounterBoosterBonusBackgroundColor = new Color(0.0f, 0.85f, 0.0f, 1.0f);
    public static readonly Color CounterBoosterMalusBackgroundColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
    public static readonly Color CounterNeutralBackgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
    public static readonly Color CounterBoosterNeutralBackgroundColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
    /// <summary>
    /// Takes a copy of moraleColor during static initialisation. That works only because
    /// moraleColor is declared above, and static initialisers run in the order they are written.
    /// Color is a struct, so reassigning moraleColor later leaves this field with the old value.
    /// </summary>
    public static readonly Color CounterNormalMoraleBackgroundColor = moraleColor;
    public static Color bonusFactorColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);
    public static Color bonusFactorColorDark = new Color(0.0f, 0.55f, 0.0f, 1.0f);
    public static Color malusFactorColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
    public static Color malusFactorColorDark = new Color(0.55f, 0.0f, 0.0f, 1.0f);
    public static Color battleHUDDeathColor = Color.red;
    public static Color battleHUDPanicColor = Color.red;
    public static Color gameLogBgColor = new Color(0, 0, 0, 1);
    public static Color nextPhaseButtonFullColor = new Color(0f, 0.8947f, 1f);
    public static Color nextPhaseButtonPartialColor = new Color(1, 1, 1, 1);

    /// End Editing Area ColorControl

    public static Color movementLightBlueColor = ConvertUtil.colorFrom255(155, 242, 223, 200);
    /// <summary>
    /// The arguments in this palette are in the 0-255 range and go through
    /// ConvertUtil.colorFrom255, unlike the 0-1 floats passed to new Color elsewhere in this class.
    /// colorForState picks these colours when its alt flag is false.
    /// </summary>
    public static Color movementBlueColor = ConvertUtil.colorFrom255(76, 242, 207, 255);
    public static Color movementGreenColor = ConvertUtil.colorFrom255(13, 196, 21, 255);
    public static Color movementRedColor = ConvertUtil.colorFrom255(221, 12, 17, 255);
    public static Color movementOrangeColor = ConvertUtil.colorFrom255(209, 107, 16, 255);
    public static Color movementPurpleColor = ConvertUtil.colorFrom255(197, 19, 187, 255);
    public static Color movementYellowColor = ConvertUtil.colorFrom255(228, 187, 23, 255);
    public static Color movementGreyColor = ConvertUtil.colorFrom255(127, 130, 133, 255);

    /// <summary>
    /// The Alt palette has one entry for each colour in the palette above. colorForState returns
    /// these instead when called with alt = true.
    /// </summary>
    public static Color movementAltBlueColor = ConvertUtil.colorFrom255(64, 205, 175, 255);
    public static Color movementAltGreenColor = ConvertUtil.colorFrom255(19, 236, 28, 255);
    public static Color movementAltRedColor = ConvertUtil.colorFrom255(248, 15, 20, 255);
    public static Color movementAltOrangeColor = ConvertUtil.colorFrom255(221, 110, 12, 255);
    public static Color movementAltPurpleColor = ConvertUtil.colorFrom255(230, 63, 221, 255);
    public static Color movementAltYellowColor = ConvertUtil.colorFrom255(243, 207, 65, 255);
    public static Color movementAltGreyColor = ConvertUtil.colorFrom255(201, 204, 208, 255);

    public static Color regionFOWColor = new Color(0.55f, 0.55f, 0.55f);
    public static Color regionNotPlayableColor = new Color(0.35f, 0.35f, 0.35f);
    public static Color regionNotEnabledNotGreyedOutColor = Color.white;

    public static int regionDeathMinDieValue = 6;
    public static int regionDeathMaxDieValue = 10;

    // Map
    public static int TerrainDefaultStackingLimit = 99;

    // Minimal Size in pixel of the map
    public static int mapBorderW = 100;
    public static int mapBorderH = 100;
    public static float mapDoubleClickZoomDelta = 0.5f;


    // GUI Fading Effects shared constants


    public static float guiMainMenuMenuFadeOutTime = 0.2f;          // Time To Fade Out Menu Screen
    public static float guiMainMenuMenuFadeInTime = 0.4f;           // Time To Fade In Menu Screen
    public static float guiSplashScreenMenuFadeOutTime = 0.8f;      // Time To Fade Out Splash Screen
    public static float guiCommonFadeTime = 0.2f;                   // Common Time to Fade any GUI Element

    public static float guiAppearFadeInDurationTime = 0.5f;          // Fade IN  DurationTime For GUI Element
    public static float guiAppearFadeOutDurationTime = 0.5f;          // Fade OUT DurationTime For GUI Element

    public static float loadScreenAppearFadeInDurationTime = 1f;          // Load  Screen Fade IN  DurationTime   
    public static float loadScreenAppearFadeOutDurationTime = 1f;          // Load  Screen Fade OUT DurationTime   

    public static float mainScreenAppearFadeInDurationTime = 2f;          // Main Screen Fade IN  DurationTime   
    public static float mainScreenAppearFadeOutDurationTime = 0.5f;        // Main Screen Fade OUT DurationTime  

    public static float infoBoxAppearFadeInDurationTime = 0.1f;          // Info Box Screen Fade IN  DurationTime
    public static float infoBoxAppearFadeOutDurationTime = 0.1f;          // Info Box Screen Fade OUT DurationTime
    public static float infoBoxCommandButtonAlpha = 0.9f;       // Command button alpha in info box

    public static float defaultAppearFadeInDurationTime = 4f;          // Default Fade IN  DurationTime     
    public static float defaultAppearFadeOutDurationTime = 1f;          // Default Fade OUT DurationTime    
    public static float hudDisabledCommandButtonAlpha = 0.75f;           // Default alpha of disabled HUD command button 

    public static float mainMenuButtonWidthDelta = 30f;
    public static float mainMenuButtonScaleDelta = 1.03f;
    public static float mainMenuButtonTweenTime = 0.1f;


    public static float defaultDraggingDistance = 1f;             // min distance before starting a drag.


    // Unit Stack Sizes
    public static int maxVisibleUnitStackViewer = 5;                 // Maximum number of Unit And Leaders Displayed In Structure Unit Viewer HUD

    // Screen Resolution Factor
    public static float smallScreenThreshold = 6.5f;                  // If ScreenSize/Resolution < 6.5 then it is an iPhone4 or similar

    // GameOptions

    public const int unitPicturePixelSize = 150;   // In pixel
    public static uint defaultPlayerCount = 2;
    public static int defaultTurnCountMax = 20;
    public static int defaultFirstTurn = 1;

    // Region function
    public static readonly Vector3 invalidVector3 = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
    /// <summary>
    /// invalidVector3, declared just above, puts float.MaxValue in all three components as a
    /// sentinel value. Both vectors are readonly, so no script can overwrite them.
    /// </summary>
    public static readonly Vector3 zeroVector3 = Vector3.zero;

    // Combat Initialization
    public static int maintenanceCountLandTiny = 0;
    /// <summary>
    /// The Count fields are the thresholds where maintenanceCost moves to the next band, and the
    /// Cost fields are what each band returns. For land the bands are under 6, 6-10, 11-15 and 16
    /// and up.
    /// </summary>
    public static int maintenanceCountLandSmall = 6;
    public static int maintenanceCountLandMedium = 11;
    public static int maintenanceCountLandLarge = 16;

    public static int maintenanceCostLandTiny = 0;
    public static int maintenanceCostLandSmall = 1;
    public static int maintenanceCostLandMedium = 3;
    public static int maintenanceCostLandLarge = 5;

    public static int maintenanceCountAerialTiny = 1;
    public static int maintenanceCountAerialSmall = 4;
    public static int maintenanceCountAerialMedium = 7;
    /// <summary>
    /// The aerial medium and large thresholds are both 7, so maintenanceCost never reaches the
    /// aerial medium band with these values: a count below 7 is caught by the small test, and 7 or
    /// more goes to the large branch.
    /// </summary>
    public static int maintenanceCountAerialLarge = 7;

    public static int maintenanceCostAerialTiny = 1;
    public static int maintenanceCostAerialSmall = 3;
    public static int maintenanceCostAerialMedium = 5;
    public static int maintenanceCostAerialLarge = 5;

    public static int maintenanceCountNavalTiny = 1;
    public static int maintenanceCountNavalSmall = 4;
    public static int maintenanceCountNavalMedium = 7;
    /// <summary>
    /// The naval thresholds match the aerial ones, medium and large included, so the same rule
    /// holds: no naval count reaches the medium band with these values.
    /// </summary>
    public static int maintenanceCountNavalLarge = 7;

    public static int maintenanceCostNavalTiny = 1;
    public static int maintenanceCostNavalSmall = 3;
    public static int maintenanceCostNavalMedium = 5;
    public static int maintenanceCostNavalLarge = 5;

    public static int maintenanceBonusLogistic = 2;

    /// <summary>
    /// Maps a leader's rank to a value: Star_2 gives 1, Star_3 gives 2 and Monarch gives 3. Star_1,
    /// or any rank not named in the switch, falls through to 0.
    /// </summary>
    public static int battleVPLeaderKilled(LeaderRankType rank)
    {
        switch (rank)
        {
            case LeaderRankType.Star_2:
                return 1;
            case LeaderRankType.Star_3:
                return 2;
            case LeaderRankType.Monarch:
                return 3;
        }
        return 0;
    }

    /// <summary>
    /// Picks a cost band by comparing count against the domain's Count thresholds from lowest to
    /// highest and returns that band's Cost field. When logisticBonus is true, every band above the
    /// lowest returns the cost of the band below it instead.
    /// </summary>
    public static int maintenanceCost(DomainType domain, int count, bool logisticBonus)
    {
        // Land example: a count of 12 fails "< 6" and "< 11" but passes "< 16", so it returns 3
        // (Medium), or 1 (Small) with the logistic bonus. A count of 3 returns 0 whether or not
        // the bonus applies.
        if (domain == DomainType.Land)
        {
            if (count < maintenanceCountLandSmall)
            {
                return maintenanceCostLandTiny;
            }
            else if (count < maintenanceCountLandMedium)
            {
                return logisticBonus ? maintenanceCostLandTiny : maintenanceCostLandSmall;
            }
            else if (count < maintenanceCountLandLarge)
            {
                return logisticBonus ? maintenanceCostLandSmall : maintenanceCostLandMedium;
            }
            else if (count >= maintenanceCountLandLarge)
            {
                // Every earlier test has already failed by this point, so this condition is always
                // true here. Any count at or above the large threshold, up to int.MaxValue, ends
                // in this branch.
                return logisticBonus ? maintenanceCostLandMedium : maintenanceCostLandLarge;
            }
        }
        else if (domain == DomainType.Air)
        {
            // Air example: a count of 5 fails "< 4" and passes "< 7", so it returns 3 (Small), or
            // 1 (Tiny) with the logistic bonus. A count of 2 always returns 1, since the Tiny
            // aerial cost is 1, not 0.
            if (count < maintenanceCountAerialSmall)
            {
                return maintenanceCostAerialTiny;
            }
            else if (count < maintenanceCountAerialMedium)
            {
                return logisticBonus ? maintenanceCostAerialTiny : maintenanceCostAerialSmall;
            }
            else if (count < maintenanceCountAerialLarge)
            {
                return logisticBonus ? maintenanceCostAerialSmall : maintenanceCostAerialMedium;
            }
            else if (count >= maintenanceCountAerialLarge)
            {
                return logisticBonus ? maintenanceCostAerialMedium : maintenanceCostAerialLarge;
            }
        }
        else if (domain == DomainType.Sea)
        {
            // The sea branch uses the same shape and the same numbers as air. For example, a count
            // of 9 goes to the large branch and returns 5, or 5 again with the bonus, since the
            // naval Medium and Large costs are both 5.
            if (count < maintenanceCountNavalSmall)
            {
                return maintenanceCostNavalTiny;
            }
            else if (count < maintenanceCountNavalMedium)
            {
                return logisticBonus ? maintenanceCostNavalTiny : maintenanceCostNavalSmall;
            }
            else if (count < maintenanceCountNavalLarge)
            {
                return logisticBonus ? maintenanceCostNavalSmall : maintenanceCostNavalMedium;
            }
            else if (count >= maintenanceCountNavalLarge)
            {
                return logisticBonus ? maintenanceCostNavalMedium : maintenanceCostNavalLarge;
            }
        }
        // Reached only when domain is none of Land, Air or Sea. Every count inside those three
        // branches ends in one of their returns.
        return 0;
    }

    // Purchase
    public static int purchasePhaseRepairCost = 2;
    public static int purchasePhaseCardCost = 3;

    /// <summary>
    /// The player caps for Star_3 and Monarch are int.MaxValue, which in practice means no limit.
    /// The AI table below caps the same ranks at 20 and 30.
    /// </summary>
    public static int unitCombatMaxCountForStar1Leader = 5;
    public static int unitCombatMaxCountForStar2Leader = 10;
    public static int unitCombatMaxCountForStar3Leader = int.MaxValue;
    public static int unitCombatMaxCountForMonarchLeader = int.MaxValue;

    public static int unitCombatMaxCountForStar1LeaderAI = 5;
    public static int unitCombatMaxCountForStar2LeaderAI = 10;
    public static int unitCombatMaxCountForStar3LeaderAI = 20;
    public static int unitCombatMaxCountForMonarchLeaderAI = 30;

    public static float regionAnchorViewZPos = -0.5f;

    /// <summary>
    /// Returns 0 for a null leader and for any rank outside the four cases. Example: a Star_2
    /// leader returns unitCombatMaxCountForStar2Leader, which is 10.
    /// </summary>
    public static int unitCombatMaxCountForLeader(Unit Leader)
    {
        if (Leader == null)
            return 0;
        switch (Leader.LeaderRank)
        {
            case LeaderRankType.Star_1: return unitCombatMaxCountForStar1Leader;
            case LeaderRankType.Star_2: return unitCombatMaxCountForStar2Leader;
            case LeaderRankType.Star_3: return unitCombatMaxCountForStar3Leader;
            case LeaderRankType.Monarch: return unitCombatMaxCountForMonarchLeader;
        }
        return 0;
    }

    /// <summary>
    /// Same lookup as unitCombatMaxCountForLeader but reads the AI table. A Monarch leader gets 30
    /// here, against int.MaxValue on the player side.
    /// </summary>
    public static int unitCombatMaxCountForLeaderAI(Unit LeaderAI)
    {
        if (LeaderAI == null)
            return 0;
        switch (LeaderAI.LeaderRank)
        {
            case LeaderRankType.Star_1: return unitCombatMaxCountForStar1LeaderAI;
            case LeaderRankType.Star_2: return unitCombatMaxCountForStar2LeaderAI;
            case LeaderRankType.Star_3: return unitCombatMaxCountForStar3LeaderAI;
            case LeaderRankType.Monarch: return unitCombatMaxCountForMonarchLeaderAI;
        }
        return 0;
    }

    public static int aiPurchasePhaseBIVRoleCBonus = 1;
    public static int aiPurchasePhaseBIVHeavyBonus = 1;
    public static int aiPurchasePhaseBIVRoleFBonus = 1;
    public static int aiPurchasePhaseThresholdMostExpensive =4;
    public static int aiPurchasePhaseThresholdLessExpensive =10;

    public static uint aiAutoPassDefaultDelay = 5;

    public static int stackPowerIndexSizeLeaderBonus = 2;
    public static int unitPowerIndexRoleCBonus = 1;
    public static int unitPowerIndexHeavyBonus = 1;
    public static int unitPowerIndexBoosterBonus = 1;
    public static int unitPowerIndexBoosterBunker = 2;
    public static int unitPowerIndexRoleFBonus = 1;

    /// <summary>
    /// Novice and Basic give 0, Voluntary gives 1 and Expert gives 2. Any other DifficultyLevelType
    /// value falls to the default and also gives 0.
    /// </summary>
    public static int aiPVBonus(DifficultyLevelType difficulty)
    {
        switch (difficulty)
        {
            case DifficultyLevelType.Novice:
                return 0;
            case DifficultyLevelType.Basic:
                return 0;
            case DifficultyLevelType.Voluntary:
                return 1;
            case DifficultyLevelType.Expert:
                return 2;
            default:
                return 0;
        }
    }
    /// <summary>
    /// Grows one step per level from Novice: 0, 1, 2, 3. So from Basic upward, the income bonus is
    /// one higher than the aiPVBonus for the same difficulty.
    /// </summary>
    public static int aiIncomeBonus(DifficultyLevelType difficulty)
    {
        switch (difficulty)
        {
            case DifficultyLevelType.Novice:
                return 0;
            case DifficultyLevelType.Basic:
                return 1;
            case DifficultyLevelType.Voluntary:
                return 2;
            case DifficultyLevelType.Expert:
                return 3;
            default:
                return 0;
        }
    }
    // Scores
    public static float disbandLandPercentMalus = 0.2f;

    // GraphicRegion
    public static float regionAnchorStructureViewScaleFactor = 0.15f;
    public static float regionAnchorSiegeViewScaleFactor = 0.4f;
    public static float regionAnchorProductionViewScaleFactor = 10f;
    public static float regionAnchorSupplySourceViewScaleFactor = 0.8f;
    public static float regionAnchorBattleSymbolViewScaleFactor = 0.2f;
    public static float regionAnchorLootingViewScaleFactor = 1f;
    public static float regionAnchorNationFlagViewScaleFactor = 0.15f;
    public static float regionAnchorInformationViewScaleFactor = 0.2f;
    public static float regionAnchorBombedViewScaleFactor = 0.5f;

    // descale small or big elements to make a clean display
    public static float regionAnchorBattleSymbolViewDepthLevel = -1.5f;
    public static float regionAnchorProductionViewDepthLevel = 0.0f;
    public static float regionAnchorSiegeViewDepthLevel = 0.0f;
    /// <summary>
    /// The unit depths go from -1.0 at rest to -1.2 while moving and -2 when selected, so the three
    /// unit states never share a z value.
    /// </summary>
    public static float regionAnchorUnitViewDepthLevel = -1.0f;
    public static float regionAnchorUnitViewMovingDepthLevel = -1.2f;
    public static float regionAnchorUnitViewSelectedDepthLevel = -2f;

    public static float regionAnchorSupplySourceViewDepthLevel = 0.0f;

    public static float regionAnchorStructureViewDepthLevel = 0.0f;
    public static float regionAnchorLootingViewDepthLevel = 0.0f;
    public static float regionAnchorInformationViewDepthLevel = -0.5f;
    public static float regionAnchorNationFlagViewDepthLevel = -0.6f;
    public static float regionAnchorBombedViewDepthLevel = -0.4f;
    public static float regionAnchorViewDepthLevel = 0.0f;

    public static Color regionUnsuppliedColor = new Color(1.0f, 0.5f, 0.5f, 1.0f);
    public static Color regionSuppliedColor = new Color(0.8f, 1.0f, 0.8f, 1.0f);
    public static Color regionDoesNotAllowSupplyColor = new Color(0.75f, 0.0f, 0.0f);
    public static Color regionSupplySourceColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);
    public static Color regionEnemyNoSupplyColor = Color.gray;

    public static float selectedUnitHaloSpeed = 0.5f;
    public static float selectedUnitHaloSize = 1.4f;

    public static int reconTestHighLimitSuccesResult = 3;
    public static int interceptTestHightLimitSuccesResult = 4;

    /// <summary>
    /// The two bounds give a symmetric range from -4 to +4, and the naval long-range modifier of -2
    /// lies inside it.
    /// </summary>
    public static int combatFactorMaxModificator = 4;
    public static int combatFactorMinModificator = -4;
    public static int combatNavalLongRangeModificatorValue = -2;
    /// <summary>
    /// Both superiority bonuses are consts, so they are fixed at compile time, unlike the static
    /// tuning values around them.
    /// </summary>
    public const int cavalrySuperiorityCFBonus = 1;
    public const int missileSuperiorityCFBonus = 1;

    public static int unitDefaultRateOfFire = 1;
    public static int unitDefaultEliteTrials = 1;

    public static int routTestThreshold = 4;
    public static int defaultDiceMaxValue = 9;
    public static int leaderLoss2ndDrawThreshold = 6;

    public static Color battleRoundTextColor = (Color)ConvertUtil.HexToColor("00FF8000");
    /// <summary>
    /// The entrenchment penalties get one point worse per level: -1, -2, -3.
    /// </summary>
    public static int entrenchedLowMalusValue = -1;
    public static int entrenchedMediumMalusValue = -2;
    public static int entrenchedHighMalusValue = -3;

    // Minimum amount representing a threat that should be avoided (should apply > attackers stacks to defensive stacks)
    public static float aiAvoidStateCost = 100f;

    public static int maxCardsInHandDefault = 5;
    public static int cardHeight = 610;
    public static float cardHToScreenHRatioSmallScreen = 0.85f;

    // AI
    public static int aiPresenceCountSameTheater = 2;
    public static int aiPresenceCountPredilectionTheaterPeace = 3;
    public static int aiPresenceCountPredilectionTheaterWar = 2;
    public static int aiPresenceCountAboveAvgGarrison = 5;
    public static int aiWarDeclarationPenalty = 20;
    public static uint aiGarrisonSpyThreshold = 3u;
    public static uint aiProvisionCenterGarrisonMultiplier = 3u;
    public static uint aiDefBasedAttackMultiplier = 2u;
    public static uint aiFortifiedDefBasedAttackMultiplier = 3u;
    public static float aiPeaceDeclarationPVRatio = -0.33f;

    public static int aiObjectiveValueRegionFortressValue = 5;
    public static int aiObjectiveValueOccupiedZoneValue = 10;
    public static int aiObjectiveValueAdjacentToEnemyPort = 5;
    public static int aiObjectiveValueAdjacentToSiegeEnemyPort = 10;
    public static int aiObjectiveValueAdjacentToAlliedPort = 2;
    public static int aiObjectiveValueAdjacentToSiegeAlliedPort = 5;
    public static int aiObjectiveValueAdjacentToSiegeBlocusAlliedPort = 10;

    public static NationRelationType defaultNationRelation = NationRelationType.Neutral;

    public static string structureMainBackgroundDefault = "Structure_Background.png";
    public static string structureMainBackgroundBorderDefault = "Structure_Border.png";
    public static string structureMainBackgroundBorderFortifiedDefault = "Structure_Border_Fortified.png";
    public static bool loadWithoutMapBg = false;
    public static KeyCode debugKeyCode = KeyCode.F1;
    public static string defaultTutoURL = "https://tutorials.example/channel/game-tutorials/playlists";
    #region MAP
    public static int defaultMapLayerWidth = 6792;
    public static int defaultMapLayerHeight = 3072;

    public static bool seaFrontierEnabled = false;
    #endregion

    #region Game Initialization
    public static bool enableAI = true;
    public static bool enableSteam = false;
    public static bool enableStatsAndAchievements = false;
    public static bool showSoundNotFoundAlert = false;
    #endregion

    #region Battle Calculation
    public static int unitCrushRatio = 10;
    public static int unitBreakthroughMoveCost = 1;
    public static int unitInfiniteMovementValue = 99999;
    #endregion

    #region AI Calculation
    /// <summary>
    /// With this default level, Voluntary, aiPVBonus returns 1 and aiIncomeBonus returns 2.
    /// </summary>
    public static DifficultyLevelType defaultAILevel = DifficultyLevelType.Voluntary;
    #endregion

    #region Graphic Engine Constants


    /// <summary>
    /// The visualFXBlinkAllow and visualFXBlinkForbid getters copy these colours into each
    /// parameter set they build. Changing a colour here affects every later read of those getters.
    /// </summary>
    public static Color visualFXBlinkAllowColor = new Color(0.0f, 0.5f, 0.0f, 1.0f);
    public static Color visualFXBlinkForbidColor = new Color(0.5f, 0.0f, 0.0f, 1.0f);

    // Layer 0 = Background objects (Earth, Stars)
    // Layer 1 = Mesh objects (Countries, Units ...)
    // Layer 2 = Border Object (Countries Frontiers), try to draw a line with the mesh
    // Layer 3+n = FX objects (Blink Countries ...)

    public static float backgroundDepth = 0;    // backgound ex Starfield, Earth

    /// <summary>
    /// The depth ladder goes up in steps of 0.1 from backgroundDepth (0) through the sea and ground
    /// mesh and frontier levels to mapLayer3Depth (0.8). It then skips 0.9 and continues from
    /// arrowDepth (1.0) to fxDepth (1.3), following the layer order listed above.
    /// </summary>
    public static float mapLayer0Depth = 0.1f;  // Like Ocean, setBackgroundDepth

    public static float seaRegionMeshDepth = 0.2f;      // Level Polygon
    public static float seaRegionFrontierDepth = 0.3f;  // Level Frontier

    public static float groundRegionMeshDepth = 0.4f;      // Level Polygon
    public static float groundRegionFrontierDepth = 0.5f;  // Level Frontier


    public static float mapLayer1Depth = 0.6f;
    public static float mapLayer2Depth = 0.7f;
    public static float mapLayer3Depth = 0.8f;

    public static float arrowDepth = 1.0f;
    public static float unitDepth = 1.1f;
    public static float unitInfoDepth = 1.2f;
    public static float fxDepth = 1.3f;


    public static int seaRegionDefaultBoundsSize = 50;
    public static float tooltipSimpleDisplayDelay = 0.15f;
    public static float tooltipAdvancedDisplayDelay = 1f;
    public static int groundRegionDefaultFrontierSize = 1800;
    public static int groundRegionHoveredFrontierSize = 5200;
    public static int seaRegionDefaultFrontierSize = 500;
    public static int seaRegionHoveredFrontierSize = 4000;
    public static float zoomMouseSensibility = 10f;
    public static float zoomHandledReductor = 200f;
    public static float zoomMapMin = 1536;
    public static float zoomMapExamineStack = 60;
    public static float zoomMapExamineStructure = 60;
    public static float zoomMapExamineRegion = 100;
    public static float zoomMapMax = 30;
    public static float zoomKeySensibility = 3;
    public static bool enableZoomAndFocusOnRegionViewOnDoubleClick = false;

    /// <summary>
    /// The hovered and default stack z values are consts 0.01 apart, so a hovered stack never
    /// shares a depth with resting stacks. toHoveredStackZ and toDefaultStackZ at the end of the
    /// class write them into positions.
    /// </summary>
    public const float hoveredStackZ = -1.01f;
    public const float defaultStackZ = -1.0f;
    public static float defaultMoveZ = -1.5f;

    public const float defaultMoveRangeUnderSupplyPenalty = 1f;

    /// <summary>
    /// The three era limits go down from about 2/3 to about 1/3 to 0.
    /// </summary>
    public static float scenarioEraColonialLimit = 0.66666700f;
    public static float scenarioEraEmpireExtLimit = 0.33333400f;
    public static float scenarioEraImperialLimit = 0.0f;

    public static int scenarioEraColonialYear = 0;
    public static int scenarioEraEmpireExtYear = 0;
    public static int scenarioEraImperialYear = 0;

    #endregion
    #region Events
    public static string onGamePausedEvent = "OnGamePaused";                            // Event passed when the game goes in pause
    public static string onGameResumeEvent = "OnGameResumed";                            // Event passed when the game resumes
    /// <summary>
    /// Event names are plain strings matched exactly. These two start with a lowercase "on" while
    /// the two above start with "On", so anything using them must copy each spelling as written.
    /// </summary>
    public static string onGameBeginLoadSceneEvent = "onGameBeginLoadSceneEvent";
    public static string onGameEndLoadSceneEvent = "onGameEndLoadSceneEvent";
    #endregion

    #region LOD Parameters
    /// <summary>
    /// The LOD thresholds go down from 1.0 to 0.25, 0.125 and finally 0.
    /// </summary>
    public static bool enableLOD = true;
    public static float levelLOD_0 = 1.0f;
    public static float levelLOD_1 = .25f;
    public static float levelLOD_2 = .125f;
    public static float levelLOD_3 = 0f;
    #endregion

    #region Preferences
    /// <summary>
    /// Both volumes start at half of maxSoundVolume: 50 out of 100.
    /// </summary>
    public static int sfxVolume = 50;
    public static int musicVolume = 50;
    public static int maxSoundVolume = 100;

    #region Standard Game Parameters
    public static int nbPlayers = 6;
    public static int defaultWinningScore = 500;
    // Timer parameters
    public static int playingTurnDuration = 300;       // in seconds
    public static int turnBetweenAutoSave = 1;          // 0 means no autosave
    public static int turnBetweenStatSave = 1;          // 0 means no saveStat
    public static int timerAlarmTimeSec = 30;          // time from the end of his playing turn to the alarm display

    #endregion

    #region Scroll Parameters
    public static uint scrollSpeedH = 800;              // px per second
    public static uint scrollSpeedV = 800;              // px per second

    public static uint scrollPanZonePercentV = 1;       // Vertical pan zone, percent of screen 
    public static uint scrollPanZonePercentH = 1;       // Horizontal pan zone, percent of screen

    #endregion
    #region Map Parameters
    public static bool inverseMapZoom = false;            // if true left/right drag OR wheel up/down works in the contrary way
    #endregion
    #endregion

    #region Unit Visualization Constants
    /// <summary>
    /// These symbols are non-ASCII characters, so the source file has to keep an encoding such as
    /// UTF-8 that preserves them.
    /// </summary>
    public static string InfiniteSymbol = "∞";
    public static string DownArrowSymbol = "▼";
    public static string UpArrowSymbol = "▲";
    public static string unitSeveralCombatDomainsSymbol = "*";
    public static string unitNoValueSymbol = "-";

    public static Color unitMoveStatusColorNotMoved = Color.yellow;
    /// <summary>
    /// Same RGB values as remainingMoveFactorColor (1, 0.5, 0), but kept as a separate field that
    /// can be changed on its own.
    /// </summary>
    public static Color unitMoveStatusColorCanStillMove = new Color(1.0f, 0.5f, 0.0f);
    public static Color unitMoveStatusColorCannotMove = Color.gray;

    public static Color unitHeavyColor = new Color(0.2f, 0.2f, 0.2f, 1.0f);
    public static Color unitNotHeavyColor = new Color(1.0f, 1.0f, 1.0f, 0.55f);
    #endregion

    /// <summary>
    /// Maps each phase to its name string, and some phases share one. The three battle-detail
    /// phases all map to "Phase_BattleDetails", the ground and naval pre-battle phases both map to
    /// "Phase_BattleList", LandMovement maps to "Phase_GroundMovement" and None maps to an empty
    /// string. The field is readonly but the dictionary itself can still be changed. Reading it
    /// with the indexer for a phase not listed throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<GamePhaseType, string> phaseNames = new Dictionary<GamePhaseType, string> {
        { GamePhaseType.None, "" },
        { GamePhaseType.AerialBackMovement, "Phase_AerialBackMovement"},
        { GamePhaseType.AerialBombing, "Phase_AerialBombing"},
        { GamePhaseType.AerialDefenseMovement, "Phase_AerialDefenseMovement"},
        { GamePhaseType.AerialMovement, "Phase_AerialMovement"},
        { GamePhaseType.AIComputation, "Phase_AIComputation"},
        { GamePhaseType.Battle, "Phase_Battle"},
        { GamePhaseType.BattleAerialDetails, "Phase_BattleDetails"},
        { GamePhaseType.BattleGroundDetails, "Phase_BattleDetails"},
        { GamePhaseType.BattleNavalDetails, "Phase_BattleDetails"},
        { GamePhaseType.BeginTurn, "Phase_BeginTurn"},
        { GamePhaseType.Breakthrough, "Phase_Breakthrough"},
        { GamePhaseType.Diplomatic, "Phase_Diplomatic"},
        { GamePhaseType.DrawCard, "Phase_DrawCard"},
        { GamePhaseType.EndTurn, "Phase_EndTurn"},
        { GamePhaseType.Income, "Phase_Income"},
        { GamePhaseType.LandMovement, "Phase_GroundMovement"},
        { GamePhaseType.Maintenance, "Phase_Maintenance"},
        { GamePhaseType.NavalMovement, "Phase_NavalMovement"},
        { GamePhaseType.Summary, "Phase_Summary"},
        { GamePhaseType.PreAerialBattle, "Phase_PreAerialBattle"},
        { GamePhaseType.PreGroundBattle, "Phase_BattleList" },
        { GamePhaseType.PreNavalBattle, "Phase_BattleList" },
        { GamePhaseType.PreSiege, "Phase_SiegeList"},
        { GamePhaseType.Purchase, "Phase_Purchase" },
        { GamePhaseType.PurchaseCards, "Phase_PurchaseCards" },
        { GamePhaseType.Reinforcements, "Phase_Reinforcement"},
        { GamePhaseType.Replacement, "Phase_Replacement"},
        { GamePhaseType.Siege, "Phase_Siege"},
        { GamePhaseType.SiegeDetails, "Phase_SiegeDetails"},
        { GamePhaseType.Supply, "Phase_Supply"},
        { GamePhaseType.UnitDelivery, "Phase_UnitDelivery"}
    };

    public const string requiredString = "<MissingData>";

    // Store
    public const string amazonIdentityPoolId = "YOUR_IDENTITY_POOL_ID";
    public const string amazonCognitoRegion = "eu-central-1";
    public const string amazonS3Region = "eu-west-3";
    public const string amazonS3DLCBucket = "com.example.pelvabex.dlc.ios";
    public const string amazonS3CommonBucket = "com.example.pelvabex";
    /// <summary>
    /// TimeSpan cannot be a const, so this 31-day duration is a static field that scripts can also
    /// replace.
    /// </summary>
    public static TimeSpan storeProductNewDuration = TimeSpan.FromDays(31d);

    /// <summary>
    /// Each read builds a new parameter set with loop set to 6, duration 0.5 and the allow colour.
    /// A caller can therefore change the returned value without affecting later reads.
    /// </summary>
    public static VisualFXParams visualFXBlinkAllow
    {
        get
        {
            VisualFXParams val = new VisualFXParams(0.5f);
            val.loop = 6;
            val.duration = 0.5f;
            val.color = visualFXBlinkAllowColor;
            return val;
        }
    }

    /// <summary>
    /// Identical to visualFXBlinkAllow apart from the colour, and it is also rebuilt on every read.
    /// </summary>
    public static VisualFXParams visualFXBlinkForbid
    {
        get
        {
            VisualFXParams val = new VisualFXParams(0.5f);
            val.loop = 6;
            val.duration = 0.5f;
            val.color = visualFXBlinkForbidColor;
            return val;
        }
    }

    /// <summary>
    /// Sets only duration, to 0.5, the same number passed to the constructor. loop and color keep
    /// whatever the constructor gives them.
    /// </summary>
    public static VisualFXParams visualFXFusionUnit
    {
        get
        {
            VisualFXParams val = new VisualFXParams(0.5f);
            val.duration = 0.5f;
            return val;
        }
    }

    /// <summary>
    /// The constructor argument and duration are both 0.6, and a new instance is returned on every
    /// read.
    /// </summary>
    public static VisualFXParams visualFXCreateUnit
    {
        get
        {
            VisualFXParams val = new VisualFXParams(0.6f);
            val.duration = 0.6f;
            return val;
        }
    }

    /// <summary>
    /// Unlike the presets above, the constructor gets 0.6 while duration is set to 1.0, so the two
    /// values differ here.
    /// </summary>
    public static VisualFXParams visualFXCreateStructure
    {
        get
        {
            VisualFXParams val = new VisualFXParams(0.6f);
            val.duration = 1.0f;
            return val;
        }
    }

    /// <summary>
    /// The constructor gets 4 and duration is set to 0.5. Nothing else is changed from what the
    /// constructor gives.
    /// </summary>
    public static VisualFXParams visualFXRemoveStructure
    {
        get
        {
            VisualFXParams val = new VisualFXParams(4f);
            val.duration = .5f;
            return val;
        }
    }
    /// <summary>
    /// Uses 3.5 for the constructor and 0.5 for duration, the same two values as
    /// visualFXDestroyStack below.
    /// </summary>
    public static VisualFXParams visualFXDropUnit
    {
        get
        {
            VisualFXParams val = new VisualFXParams(3.5f);
            val.duration = .5f;
            return val;
        }
    }

    /// <summary>
    /// Same values as visualFXDropUnit but a separate property, so either one can be changed
    /// without touching the other.
    /// </summary>
    public static VisualFXParams visualFXDestroyStack
    {
        get
        {
            VisualFXParams val = new VisualFXParams(3.5f);
            val.duration = .5f;
            return val;
        }
    }

    /// <summary>
    /// Appends the enum's name to a fixed prefix. For example, Expert gives
    /// "Game_Difficulty_Expert".
    /// </summary>
    public static string gameDifficultyLocaString(DifficultyLevelType difficulty)
    {
        return "Game_Difficulty_" + (difficulty).ToString();
    }
    #region RegionState related color
    /// <summary>
    /// Extension overload that uses white as the fallback colour. States that colorForState does
    /// not map, including None, come back white.
    /// </summary>
    public static Color colorForState(this RegionState state, bool alt = false)
    {
        return colorForState(state, Color.white, alt);
    }

    /// <summary>
    /// Groups states by colour: failed or refused moves are red, passing moves blue, overstacking
    /// purple, battle, siege and blockade orange, conquest and accepted drops or production green,
    /// and crush, intercept, anti-aircraft and ProductionAcceptedButImpossible yellow. Blocked or
    /// not-allowed states are grey.
    /// </summary>
    public static Color colorForState(this RegionState state, Color baseColor, bool alt = false)
    {
        switch (state)
        {
            case RegionState.MoveSelectedFail:
            case RegionState.MoveSelectedBattleAndOverstacking:
            case RegionState.MoveSelectedCrossedEnemy:
            case RegionState.MoveSelectedNoLeader:
            case RegionState.MoveSelectedNoCombatUnit:
            case RegionState.MoveSelectedRegionInBattle:
            case RegionState.MoveSelectedIsolatedSeaLeaders:
            case RegionState.MoveSelectedNoMoveLeft:
            case RegionState.MoveSelectedInvalidDomain:
            case RegionState.MoveSelectedInvalidEmbarkNoTransport:
            case RegionState.MoveSelectedInvalidEmbarkNoTransportCapacity:
            case RegionState.MoveSelectedInvalidEmbarkNoValidConnection:
            case RegionState.MoveSelectedInvalidDisembark:
            case RegionState.MoveSelectedInvalidConnection:
            case RegionState.MoveSelectedNoUnitCanFight:
            case RegionState.DropRefused:
            case RegionState.ProductionRefused:
                // For each coloured group, alt picks the Alt palette entry instead of the normal
                // one.
                return alt ? movementAltRedColor : movementRedColor;

            case RegionState.MoveSelectedPass:
            case RegionState.MoveSelectedPassLoadInUnit:
            case RegionState.MoveSelectedPassLoadInStructure:
            case RegionState.MoveSelectedPassFromPort:
            case RegionState.MoveSelectedPassToPort:
            case RegionState.MoveSelectedPassEmbark:
            case RegionState.MoveSelectedPassDisembark:
                return alt ? movementAltBlueColor : movementBlueColor;

            case RegionState.MoveSelectedOverstacking:
                return alt ? movementAltPurpleColor : movementPurpleColor;

            case RegionState.MoveSelectedBattle:
            case RegionState.MoveSelectedSiege:
            case RegionState.MoveSelectedBlockade:
            case RegionState.MoveSelectedBreaksBlockade:
                return alt ? movementAltOrangeColor : movementOrangeColor;

            case RegionState.MoveSelectedConquer:
            case RegionState.DropAccepted:
            case RegionState.ProductionAccepted:
                return alt ? movementAltGreenColor : movementGreenColor;

            case RegionState.MoveSelectedCrush:
            case RegionState.MoveSelectedCrushNoCombatUnit:
            case RegionState.MoveSelectedIntercept:
            case RegionState.MoveSelectedInterceptAndOverstacking:
            case RegionState.MoveSelectedAntiAircraft:
            case RegionState.MoveSelectedAntiAircraftAndOverstacking:
            case RegionState.ProductionAcceptedButImpossible:
                return alt ? movementAltYellowColor : movementYellowColor;

            // Selected, Selectable and Shadowed return one fixed colour each and ignore the alt
            // flag.
            case RegionState.Selected:
                return mapSelectedColor;
            case RegionState.Selectable:
                return mapSelectableColor;

            case RegionState.MoveNotPlayable:
            case RegionState.MoveNotAuthorized:
            case RegionState.MoveUnitIndigenousCannotLeave:
            case RegionState.MoveUnitNotAccepted:
            case RegionState.MoveUnitNotAcceptedDiplomacy:
            case RegionState.NotSelectable:
                return alt ? movementAltGreyColor : movementGreyColor;

            case RegionState.Shadowed:
                return Color.black;

            // None and any state without a case both return baseColor, so a new RegionState value
            // added without a case here keeps the region's base colour.
            case RegionState.None:
                return baseColor;
            default:
                return baseColor;
        }
    }
    /// <summary>
    /// Builds a new list on every call, so a caller may change it without affecting other callers.
    /// Five entries are grey states in colorForState and two, InvalidConnection and InvalidDomain,
    /// are red.
    /// </summary>
    public static List<RegionState> regionStateNoCostMessage()
    {
        return new List<RegionState>() {
            RegionState.MoveNotPlayable,
            RegionState.MoveUnitNotAccepted, RegionState.MoveUnitNotAcceptedDiplomacy, RegionState.MoveUnitIndigenousCannotLeave,
            RegionState.MoveSelectedInvalidConnection, RegionState.MoveSelectedInvalidDomain, RegionState.MoveNotAuthorized
        };
    }

    /// <summary>
    /// Cuts a leading prefix off the enum name. Example: MoveSelectedBattle becomes "Battle",
    /// MoveNotPlayable becomes "NotPlayable", and DropAccepted contains neither text and is
    /// returned unchanged.
    /// </summary>
    public static string regionStateHumanReadable(RegionState state)
    {
        var str = state.ToString();
        if (str.Contains("MoveSelected"))
        {
            // 12 is the length of "MoveSelected". This test comes first because any name
            // containing "MoveSelected" also contains "Move", and testing for "Move" first would
            // leave "Selected" in front.
            str = str.Remove(0,12);
        }
        else if (str.Contains("Move"))
        {
            // 4 is the length of "Move".
            str = str.Remove(0,4);
        }

        return str;
    }

    /// <summary>
    /// Updates the Input.mousecursor to the correct sprite / texture for a given region Hover State
    /// </summary>
    /// <param name="state">Target State for cursor</param>
    /// <param name="autoMove">Is the owner of the playable unit automove activated</param>
    public static void updateCursor(RegionState? state, bool autoMove = false, bool fusion = false)
    {
        // A null state returns at once without calling IM.setMouseCursor, so the cursor stays as
        // it was.
        if (!state.HasValue)
        {
            return;
        }

        if (state.HasValue)
        {
            // Fusion takes precedence over autoMove in every case that checks both. The cursor
            // groups do not match colorForState's colour groups exactly.
            switch (state)
            {
                case RegionState.MoveSelectedPassLoadInUnit:
                case RegionState.MoveSelectedPassLoadInStructure:
                case RegionState.MoveSelectedPassToPort:
                case RegionState.MoveSelectedPassEmbark:
                    IM.setMouseCursor(CursorType.Enter);
                    break;

                // Accepted drop or production shows Fusion when fusion is set and Valid otherwise;
                // autoMove plays no part here.
                case RegionState.DropAccepted:
                case RegionState.ProductionAccepted:
                    if(fusion)
                    {
                        IM.setMouseCursor(CursorType.Fusion);
                    } else
                    {
                        IM.setMouseCursor(CursorType.Valid);
                    }
                    break;

                // Every blocked or refused state gets the Forbidden cursor. That includes
                // MoveNotPlayable, which is grey in colorForState, and
                // ProductionAcceptedButImpossible, which is yellow there.
                case RegionState.MoveNotPlayable:
                case RegionState.MoveSelectedFail:
                case RegionState.MoveSelectedBattleAndOverstacking:
                case RegionState.MoveSelectedCrossedEnemy:
                case RegionState.MoveSelectedNoLeader:
                case RegionState.MoveSelectedNoCombatUnit:
                case RegionState.MoveSelectedRegionInBattle:
                case RegionState.MoveSelectedIsolatedSeaLeaders:
                case RegionState.MoveSelectedNoMoveLeft:
                case RegionState.MoveSelectedInvalidDomain:
                case RegionState.MoveSelectedInvalidEmbarkNoTransport:
                case RegionState.MoveSelectedInvalidEmbarkNoTransportCapacity:
                case RegionState.MoveSelectedInvalidEmbarkNoValidConnection:
                case RegionState.MoveSelectedInvalidDisembark:
                case RegionState.MoveSelectedInvalidConnection:
                case RegionState.MoveSelectedNoUnitCanFight:
                case RegionState.MoveNotAuthorized:
                case RegionState.MoveUnitIndigenousCannotLeave:
                case RegionState.MoveUnitNotAccepted:
                case RegionState.MoveUnitNotAcceptedDiplomacy:
                case RegionState.DropRefused:
                case RegionState.ProductionAcceptedButImpossible:
                case RegionState.ProductionRefused:
                    IM.setMouseCursor(CursorType.Forbidden);
                    break;

                // Only a plain battle gets the Attack cursor. MoveSelectedBattleAndOverstacking is
                // in the Forbidden group above.
                case RegionState.MoveSelectedBattle:
                    IM.setMouseCursor(CursorType.Attack);
                    break;

                case RegionState.MoveSelectedCrush:
                case RegionState.MoveSelectedCrushNoCombatUnit:
                    IM.setMouseCursor(CursorType.Crush);
                    break;

                // Passing, conquering and intercepting moves check fusion first, then autoMove,
                // and otherwise use Standard.
                case RegionState.MoveSelectedPass:
                case RegionState.MoveSelectedBreaksBlockade:
                case RegionState.MoveSelectedConquer:
                case RegionState.MoveSelectedIntercept:
                case RegionState.MoveSelectedPassFromPort:
                case RegionState.MoveSelectedPassDisembark:
                    if(fusion)
                    {
                        IM.setMouseCursor(CursorType.Fusion);
                    }
                    else if (autoMove)
                    {
                        IM.setMouseCursor(CursorType.AutoMove);
                    }
                    else
                    {
                        IM.setMouseCursor(CursorType.Standard);
                    }
                    break;

                // Overstacking shows Fusion or Standard; the autoMove flag is not checked here.
                case RegionState.MoveSelectedOverstacking:
                    if (fusion)
                    {
                        IM.setMouseCursor(CursorType.Fusion);
                    } else
                    {
                        IM.setMouseCursor(CursorType.Standard);
                    }
                    break;

                case RegionState.MoveSelectedSiege:
                case RegionState.MoveSelectedBlockade:
                    IM.setMouseCursor(CursorType.Siege);
                    break;

                // Takes every state without a case, such as Selected, Selectable, NotSelectable,
                // Shadowed, None, the anti-aircraft states and
                // MoveSelectedInterceptAndOverstacking. These get AutoMove or Standard depending
                // on autoMove.
                default:
                    if (autoMove)
                    {
                        IM.setMouseCursor(CursorType.AutoMove);
                    }
                    else
                    {
                        IM.setMouseCursor(CursorType.Standard);
                    }
                    break;
            }
        }
    }
    #endregion
    #region Stack Power Index (SPI) : Purchase/Reinforcement/Delivery
    /// <summary>
    /// Land and Sea give 0.5, Air gives 1, and any other domain gives 0.
    /// </summary>
    public static float aiPurchasePhaseBIVMoveRangeBonus(DomainType domain)
    {
        switch (domain)
        {
            case DomainType.Land:
            case DomainType.Sea:
                return 0.5f;
            case DomainType.Air:
                return 1f;
        }
        return 0f;
    }

    /// <summary>
    /// Just forwards to aiPurchasePhaseBIVMoveRangeBonus, so both names always return the same
    /// value for a given domain.
    /// </summary>
    public static float stackPowerIndexMoveRangeBonus(DomainType domain)
    {
        return aiPurchasePhaseBIVMoveRangeBonus(domain);
    }
    #endregion
    /// <summary>
    /// Extension method that keeps x and y and replaces z with defaultMoveZ, which is -1.5 unless a
    /// script has changed it. Vector3 is a struct, so the caller's own vector is not modified.
    /// </summary>
    public static Vector3 toDefaultMoveZ(this Vector3 pos)
    {
        return new Vector3(pos.x, pos.y, defaultMoveZ);
    }

    /// <summary>
    /// Not an extension method (it has no this parameter), so it is called as
    /// SharedData.toHoveredStackZ(pos). It returns a copy of pos with z set to -1.01.
    /// </summary>
    public static Vector3 toHoveredStackZ(Vector3 pos)
    {
        return new Vector3(pos.x, pos.y, hoveredStackZ);
    }

    /// <summary>
    /// Returns a copy of pos with z set to the const defaultStackZ (-1.0), the same depth a stack
    /// goes back to when it stops being hovered.
    /// </summary>
    public static Vector3 toDefaultStackZ(Vector3 pos)
    {
        return new Vector3(pos.x, pos.y, defaultStackZ);
    }
}
