/*
 * Builds the file-system and resource paths the game uses: fixed folder and file names,
 * resource-style paths with forward slashes and no extension, and full paths rooted at the shipped
 * StreamingAssets data folder, the folder above the working directory, the user's persistent data
 * folder or a given scenario's folder. Init must run first with the default scenario's folder
 * name, because the rules and manual PDFs, main-menu music, background, logo and tutorial list all
 * build on pathToDefaultScenario. Scenario lookups take a ScenarioModel and, for multiscenario
 * packs, resolve shared assets two folders above the scenario's base directory. Sound lookups
 * prefer a scenario file and fall back to a built-in resource path that ClipInResources
 * recognizes, while ConvertPath adapts separators to the running platform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;


/// <summary>
/// The readonly paths built from PathToGameGraphics() are computed once, when the class is first
/// touched, so they keep the StreamingAssets location of that moment. Their initializers reach only
/// const folder names, so their textual order among the fields does not matter.
/// </summary>
public static class PathGameData {
	/// <summary>
	/// Guards Init so only the first successful call sets pathToDefaultScenario; later calls, even
	/// with another name, return at once.
	/// </summary>
	private static bool Initialized = false;

	/// <summary>
	/// Full path of the default scenario folder, set by Init and null until then, so the members
	/// that combine it need Init to have run.
	/// </summary>
	public static string pathToDefaultScenario;

	// ---------------------------------------------
	private const string DataFileExt = ".json";
	/// <summary>
	/// The background and logo lookups match file names against ImageFileExt; EndsWith here is
	/// case-sensitive, so a file ending in .PNG is not picked.
	/// </summary>
	private const string ImageFileExt = ".png";
	private const string RulesFileExt = ".pdf";
	private const string PbemManualFileExt = ".pdf";
	private const string ScenarioDescFileExt = ".pdf";
	public const string SubtitleFileExt = ".srt";
	/// <summary>
	/// Sound names are stored without extension; FullnameToSound appends this one only to test
	/// whether the scenario file exists.
	/// </summary>
	public const string DefaultSoundFileExtension = ".ogg";
	public const string DefaultMusicFileExtension = ".ogg";
	// ---------------------------------------------
	public static string gameRulesDir = "Rules";
	private const string GameAIDir = "AI";
	private const string GameLogsDir = "Logs";
	private const string GameDataDir = "Data";
	private const string GameSavesDir = "Saves";
	private const string GameConfigDir = "Config";
	private const string GameSoundsDir = "Sounds";
	private const string GameSoundsDefaultDir = "Default";
	private const string GameMusicDir = "Music";
	private const string GameMusicPlaylistDir = "Playlist";
	private const string GameLevelsDir = "Scenarios";
	/// <summary>
	/// Used both above the game directory and under the persistent data folder, for bundled and
	/// downloaded scenarios respectively.
	/// </summary>
	public const string GameScenariosDir = "Scenarios";
	private const string GameLevelsImagesDir = "Images";
	public static string gameLevelsImagesMenuDir = "MenuTextures";
	private const string GameImagesDir = "Images";
	private const string GameImagesResourcesDir = "Graphics";
	private const string GameCursorDir = "Cursors";
	public const string GameAutoSaveDirName = "Autosave";
	public const string GameAutoSavePreviousPhaseDirName = "AutosavePrevPhase";
	public const string GameAutoSavePreviousPlayerDirName = "AutosavePrevPlayerTurn";
	public const string GameAutoSaveTurnStartDirName = "AutosaveTurnStart";
	// ---------------------------------------------
	private const string ScenarioMainMenuImagesDir = "MainMenu";
	private const string ScenarioBackgroundImagesDir = "Background";
	private const string ScenarioGameLogoImagesDir = "GameLogo";
	private const string ScenarioUnitsResourcesDir = "Units";
	private const string ScenarioCardsResourcesDir = "Cards";
	private const string ScenarioEventsResourcesDir = "Events";
	private const string ScenarioCustomResourcesDir = "Scenario";
	private const string ScenarioNationsResourcesDir = "Nations";
	/// <summary>
	/// PDF folder of a scenario, holding the rules, PBEM manual and description files.
	/// </summary>
	private const string ScenarioPdfDir = "PDF";
	public const string ScenarioTutorialDir = "Tutorials";
	private const string ScenarioRegionsResourcesDir = "Regions";
	private const string ScenarioStructuresResourcesDir = "Structures";
	private const string ScenarioTerrainTypesResourcesDir = "TerrainTypes";
	// ---------------------------------------------
	private const string PbemZipBackupDir = "PBEM_Zip_Backup";
	// ---------------------------------------------
	private const char MacPathSeparator = '/';
	/// <summary>
	/// ConvertPath swaps between these; the forward slash is also the separator
	/// ConvertToResourcesPath produces.
	/// </summary>
	private const char WindowsPathSeparator = '\\';
	private const char IOSPathSeparator = '/';
	// ---------------------------------------------
	public const string SteamPelvabexStoreURL = "steam://store/APP_ID";
	public const string PelvabexStoreURLDefault = "https://store.example/en/products";
	public const string PelvabexStoreUrlfr = "https://store.example/fr/products";

	// ---------------------------------------------
	// Resource paths
	// ---------------------------------------------
	public static string arrowModelStandard = "ScriptableObjects/SO_ArrowStandard";
	/// <summary>
	/// Prefab and asset paths are written with forward slashes and no file extension, unlike the
	/// absolute graphics paths further down.
	/// </summary>
	public static readonly string PrefabsRegionAnchorUnitPath = "Prefabs/Map/Prefab_RegionAnchorUnitStack";
	public static readonly string PrefabsRegionAnchorInformationPath = "Prefabs/Map/Prefab_RegionAnchorInformation";
	public static readonly string PrefabsRegionAnchorStructurePath = "Prefabs/Map/Prefab_RegionAnchorStructure";
	public static string prefabsRegionAnchorSiegePath = "Prefabs/Map/Prefab_RegionAnchorSiege";
	public static readonly string PrefabsRegionAnchorProductionPath = "Prefabs/Map/Prefab_RegionAnchorProduction";
	public static readonly string PrefabsRegionAnchorSupplySourcePath = "Prefabs/Map/Prefab_RegionAnchorSupply";
	public static readonly string PrefabsRegionAnchorLootingPath = "Prefabs/Map/Prefab_RegionAnchorLooting";
	public static readonly string PrefabsRegionAnchorNationFlagPath = "Prefabs/Map/Prefab_RegionAnchorNationFlag";
	public static readonly string PrefabsRegionAnchorBattleSymbolPath = "Prefabs/Map/Prefab_RegionAnchorBattleSymbol";
	public static readonly string PrefabsRegionAnchorBombedPath = "Prefabs/Map/Prefab_RegionAnchorBombed";
	public static readonly string PrefabsRegionAnchorPath = "Prefabs/Map/Prefab_RegionAnchor";
	public static readonly string PrefabsRegionViewPath = "Prefabs/Map/Prefab_RegionView";
	public static readonly string PrefabsRegionViewSeaPath = "Prefabs/Map/Prefab_RegionViewSea";
	public static readonly string PrefabsConnectionViewPath = "Prefabs/Map/Prefab_ConnectionView";
	public static readonly string PrefabsBattleUnitPathAttacker = "Prefabs/GUI/Units/Prefab_GUIUnitBattleAttacker";
	public static readonly string PrefabsBattleUnitPathDefender = "Prefabs/GUI/Units/Prefab_GUIUnitBattleDefender";
	public static readonly string PrefabsBattleDetailsEntryPath = "Prefabs/GUI/Battles/Prefab_BattleDetailsEntry";
	public static readonly string PrefabsSiegeDetailsEntryPath = "Prefabs/GUI/Sieges/Prefab_SiegeDetailsEntry";
	public static string prefabsNationListEntryPath = "Prefabs/GUI/Prefab_NationListEntry";
	public static readonly string PrefabsBattleListEntryPath = "Prefabs/GUI/Battles/Prefab_BattleListEntry";
	public static string prefabsPlayerSelectButton = "Prefabs/GUI/Prefab_PlayerSelectButton";
	public static readonly string PrefabsSiegeListEntryPath = "Prefabs/GUI/Sieges/Prefab_SiegeListEntry";
	public static readonly string PrefabsSaveLoadListEntryPath = "Prefabs/GUI/Prefab_SaveLoadListEntry";
	public static readonly string PrefabsPbemOpponentListEntryPath = "Prefabs/GUI/Prefab_PBEMOpponentListEntry";
	public static readonly string PrefabsLoadMatchEntryPath = "Prefabs/GUI/Prefab_LoadMatchEntry";
	public static readonly string PrefabsGUIUnitPath = "Prefabs/GUI/Units/Prefab_GUIUnit";
	public static readonly string PrefabsGUIUnitStackPath = "Prefabs/GUI/Units/Prefab_GUIUnitStack";
	public static readonly string PrefabsGUIUnitStackSmallPath = "Prefabs/GUI/Units/Prefab_GUIUnitStackSmall";
	public static readonly string PrefabsGUIDraggedUnitStackPath = "Prefabs/GUI/Units/Prefab_GUIDraggedUnitStack";
	public static string prefabsUnitStackListViewPath = "Prefabs/GUI/Units/Prefab_UnitStackListView";
	public static string prefabsUnitStackPurchaseToolbarPath = "Prefabs/GUI/Units/Prefab_UnitStackPurchaseToolbar";
	public static string prefabsUnitStackPurchaseWindowPath = "Prefabs/GUI/Units/Prefab_UnitStackPurchaseWindow";
	public static readonly string PrefabsUnitActionButtonPath = "Prefabs/GUI/Prefab_ActionUnitButton";
	public static string prefabsReinforcementsSummaryTextEntry = "Prefabs/GUI/Reinforcements/Prefab_ReinforcementSummaryTextEntry";
	public static readonly string PrefabsReinforcementsSummaryStackEntry = "Prefabs/GUI/Reinforcements/Prefab_ReinforcementSummaryStackEntry";
	public static readonly string PrefabsReinforcementsSummaryRejectedStackEntry = "Prefabs/GUI/Reinforcements/Prefab_ReinforcementSummaryRejectedStackEntry";
	public static readonly string PrefabsReplacementStackEntry = "Prefabs/GUI/Prefab_ReplacementStackEntry";
	public static readonly string PrefabsAerialBackMovementEntry = "Prefabs/GUI/Prefab_AerialBackMovementEntry";
	public static readonly string PrefabsSideLossEntry = "Prefabs/GUI/EndGame/Prefab_SideLossEntry";
	public static readonly string PrefabsSideVictoryEntry = "Prefabs/GUI/EndGame/Prefab_SideVictoryEntry";
	public static readonly string PrefabsSideDrawEntry = "Prefabs/GUI/EndGame/Prefab_SideDrawEntry";
	public static readonly string PrefabsEndGameLossEntry = "Prefabs/GUI/EndGame/Prefab_EndGameWindowLossEntry";
	public static readonly string PrefabsEndGameWinEntry = "Prefabs/GUI/EndGame/Prefab_EndGameWindowWinEntry";
	public static readonly string PrefabsEndGameDrawEntry = "Prefabs/GUI/EndGame/Prefab_EndGameWindowDrawEntry";
	public static readonly string PrefabsPurchaseHighlight = "Prefabs/GUI/Purchases/Prefab_PurchaseUIHighlight";
	public static readonly string PrefabsVideoTutorialEntry = "Prefabs/GUI/Prefab_TutoVideosListEntry";
	public static string prefabsStoreProductEntry = "Prefabs/Store/Prefab_StoreProductListEntry";
	public static string prefabsStoreCategory = "Prefabs/Store/Prefab_StoreCategory";
	public static string prefabsStoreCategoryLine = "Prefabs/Store/Prefab_StoreCategoryLine";
	public static readonly string PrefabsSupplySummaryEntryPath = "Prefabs/GUI/Prefab_SupplyStackEntry";
	public static readonly string PrefabsAchievementEntryPath = "Prefabs/GUI/Prefab_AchievementListEntry";
	public static string prefabsScenarioListEntryPath = "Prefabs/MainMenu/Prefab_ScenarioListEntry";
	public static string prefabsLoadGameListEntryPath = "Prefabs/MainMenu/Prefab_LoadGameListEntry";
	public static readonly string PrefabsCardPath = "Prefabs/GUI/Prefab_Card";
	public static string prefabsCardPhaseIconPath = "Prefabs/GUI/Prefab_CardPhaseIcon";
	public static readonly string PrefabsSelectedUnitPath = "Prefabs/Map/Prefab_SelectedUnit";
	public static readonly string PrefabsHighlightedUnitPath = "Prefabs/Map/Prefab_HighlightedUnit";
	public static string prefabsStructureVpPath = "Prefabs/Map/Prefab_StructureVP";
	public static readonly string PrefabsInfoWindowPropSupplyFlagIconPath = "Prefabs/GUI/InfoWindow/Prefab_InfoWindowPropSupplyFlagIcon";
	public static readonly string PrefabsInfoWindowPropUnitStepIconPath = "Prefabs/GUI/InfoWindow/Prefab_InfoWindowPropUnitStepIcon";
	public static readonly string PrefabsVisualFXDustAPath = "Prefabs/Game/VisualFX/Prefab_Dust_Square_FX_A";
	public static readonly string PrefabsVisualFXDestrStructAAPath = "Prefabs/Game/VisualFX/Prefab_Destr_Structure_FX_A";
	public static readonly string PrefabsVisualFXScaleAPath = "Prefabs/Game/VisualFX/Prefab_Scale_FX_A";
	public static string prefabsVisualFxdcaExplosionAPath = "Prefabs/Game/VisualFX/Prefab_DCA_FX_A";
	public static readonly string PrefabsVisualFXBlink = "Prefabs/Game/VisualFX/Prefab_Blink_FX";
	public static readonly string PrefabsVisualFXMovingText = "Prefabs/Game/VisualFX/Prefab_MovingText_FX";
	public static readonly string PrefabsBattleLogViewerPhase = "Prefabs/GUI/Battles/LogView/Prefab_BattleLogViewPhase";
	public static readonly string PrefabsBattleLogViewerSimpleDice = "Prefabs/GUI/Battles/LogView/Prefab_BattleLogViewSimpleDice";
	public static readonly string PrefabsGameLogViewerSimple = "Prefabs/Game/LogView/Prefab_GameLog";
	public static string prefabsGameManualViewer = "Prefabs/Game/Prefab_ManualViewer";
	/// <summary>
	/// Absolute file paths under StreamingAssets/Data/Images, fixed at type initialization; some
	/// entries share one image, e.g. the three split buttons all use GUI_Btn_Split.png and land and
	/// sea hide both use GUI_Btn_Order_Hide.png.
	/// </summary>
	public static readonly string IconDefaultBattleLogViewerDice = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "BattleLogViewer/Dice.png");
	public static readonly string IconDefaultBattleLogViewerFriendlyFire = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "BattleLogViewer/FriendlyFire.png");
	public static readonly string IconDefaultBattleLogViewerHit = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "BattleLogViewer/Hit.png");
	public static readonly string IconDefaultBattleLogViewerMiss = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "BattleLogViewer/Miss.png");
	public static readonly string IconDefaultBattleLogViewerPanic = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "BattleLogViewer/Panic.png");
	public static readonly string ActionButtonImageAirRecon = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/ActionButtonAirReco.png");
	public static readonly string ActionButtonImageCancelProduction = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_ProductionCancelled.png");
	public static readonly string ActionButtonImageDisband = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_DisbandUnit.png");
	public static string actionButtonImageDummy = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/ActionButtonDummy.png");
	public static readonly string ActionButtonImageEntrenched = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_Entrench.png");
	public static readonly string ActionButtonImageHelicoReturnBase = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_Helico_Return.png");
	public static readonly string ActionButtonImageHelicoStayRegion = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_Helico_Land.png");
	public static readonly string ActionButtonImageHiddenAttack = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Attack_with_Camouflage.png");
	public static readonly string ActionButtonImageLandHide = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_Hide.png");
	public static readonly string ActionButtonImageLandRecon = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/ActionButtonReco.png");
	public static readonly string ActionButtonImageLandShow = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_Reveal.png");
	public static string actionButtonImageNavalEvasion = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/ActionButtonNavalEvasion.png");
	public static readonly string ActionButtonImageNavalInterception = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/ActionButtonNavalInterception.png");
	public static readonly string ActionButtonImageRailRoad = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/ActionButtonRailRoad.png");
	public static readonly string ActionButtonImageSeaHide = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_Hide.png");
	public static readonly string ActionButtonImageSeaShow = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_Reveal.png");
	public static readonly string ActionButtonImageSortCheaperFirst = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/ActionButtonSortCheaperFirst.png");
	public static readonly string ActionButtonImageSortCheaperLast = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/ActionButtonSortCheaperLast.png");
	public static readonly string ActionButtonImageSortNation = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/ActionButtonSortNation.png");
	public static readonly string ActionButtonImageSortUnitType = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/ActionButtonSortUnitType.png");
	public static readonly string ActionButtonImageStrategicBombing = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_Bombing.png");
	public static readonly string ActionButtonImageStrategicBombingCancel = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_BombingCancelled.png");
	public static readonly string ActionButtonLaunchProjectile = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Order_Distant_Fire.png");
	public static readonly string ActionButtonStackSplitAir = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Split.png");
	public static readonly string ActionButtonStackSplitLand = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Split.png");
	public static readonly string ActionButtonStackSplitSea = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "ActionButtons/GUI_Btn_Split.png");
	public static readonly string IconDeathCombatUnitDefault = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "Common/DeadUnitsIcon.png");
	public static readonly string IconPanicCombatUnitDefault = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "Common/PanicUnitsIcon.png");
	public static readonly string IconRegionAnchorBombedDefault = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "Common/BombedIcon.png");
	/// <summary>
	/// Unlike its neighbours this is a resource-style path without extension, not a StreamingAssets
	/// file path.
	/// </summary>
	public static string iconTutorialCardMainUsage = "Graphics/GUI/TutoCardMainUsage";
	/// <summary>
	/// Lives in the shared scenario root that PathToScenarioLocalization resolves, two levels up
	/// for multiscenario packs.
	/// </summary>
	public static readonly string LocalizationDataFilename = "localization.csv"; // for scenario localization

	// Json files
	public static readonly string RegionsDataFilename = "regions.json";
	public static readonly string StructuresDataFilename = "structures.json";
	public static readonly string NationsDataFileName = "nations.json";
	public static readonly string UnitsDataFileName = "units.json";
	public static readonly string UnitSetsDataFileName = "unitsets.json";
	public static readonly string EventsDataFileName = "events.json";
	public static readonly string CardsDataFileName = "cards.json";
	public static readonly string AIRolesDataFileName = "airoles.json";
	public static readonly string TerrainsDataFileName = "terrainTypes.json";
	public static readonly string ConnectionTypesDataFileName = "connectionTypes.json";
	public static readonly string TheatersDataFileName = "theatres.json";
	public static readonly string PhasesDataFileName = "phases.json";
	public static readonly string PlayersDataFileName = "players.json";
	public static readonly string ScenarioDataFileName = "scenario.json";
	public static readonly string ConfigDataFileName = "cfg.json";
	public static readonly string DebugParamsFileName = "debugParams.json";
	public static readonly string DebugCmdFilename = "debugCmd.json";
	/// <summary>
	/// Format patterns: ScenarioDescriptionFile fills {0} with the base name and {1} with the
	/// locale name, e.g. Campaign and English give Campaign_Desc_English.pdf.
	/// </summary>
	public static readonly string ScenarioDescFilename = "{0}_Desc_{1}.pdf";
	/// <summary>
	/// RulesFile fills {0} with the locale name, e.g. French gives Rules_French.pdf.
	/// </summary>
	public static readonly string RulesFilename = "Rules_{0}.pdf";
	public static readonly string PbemManualFilename = "PBEM_Manual_{0}.pdf";
	public static readonly string ScenarioAIFilename = "scenarioAI.json";
	/// <summary>
	/// Starts with a dot, so on Unix-like systems the achievements file in the user folder is
	/// hidden by convention.
	/// </summary>
	public static readonly string AchievementFilename = ".achievements";
	public static readonly string ScenarioHashFilename = "hash";
	/// <summary>
	/// Cached in the StoreData folder through PathToStoreProductList.
	/// </summary>
	public static readonly string StoreProductListFilename = "scenarios.json";
	public static readonly string TutoVideoListFilename = "tutoVideos.json";
	public static string storeProductListVersionFilename = "scenariosVersion.txt";
	public static readonly string StatisticsDataFileName = "stats.json";
	// preview filename
	public static string scenarioMapPreviewFilename = "scenarioMenuMiniature.png";
	public static string scenarioLoadingFilename = "scenarioLoadingBackground.png";
	// default icons filename
	public static string defaultIconLeaderGroundRank1 = "Icon_General_Rank1.png";
	public static string defaultIconLeaderGroundRank2 = "Icon_General_Rank2.png";
	public static string defaultIconLeaderGroundRank3 = "Icon_General_Rank3.png";
	public static string defaultIconLeaderMonarch = "Icon_Monarch.png";
	public static string defaultIconElite = "Icon_Elite.png";
	public static string defaultIconHeavyElite = "Icon_Heavy_Elite.png";
	public static string defaultIconHeavy = "Icon_Heavy.png";
	public static string defaultIconRoleCavalery = "Icon_Role_Cavalry.png";
	public static string defaultIconRoleElephant = "Icon_Role_Elephant.png";
	public static string defaultIconRoleLogistic = "Icon_Role_Logistic.png";
	public static string defaultIconRoleTransport1 = "Icon_Role_Transport_Size1.png";
	public static string defaultIconRoleTransport2 = "Icon_Role_Transport_Size2.png";
	public static string defaultIconRoleTransportU = "Icon_Role_Transport_SizeUnlimited.png";
	public static string defaultIconRoleSkirmisherCavalry = "Icon_Role_SkirmisherCavalry.png";
	/// <summary>
	/// Like the icon names above, but full paths into the shipped graphics folder rather than bare
	/// file names.
	/// </summary>
	public static readonly string DefaultIconTransportFullUnit = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "Common/TransportFullIcon.png");
	public static readonly string DefaultIconTransportHalfUnit = SystemUtil.combinePath(PathGameData.PathToGameGraphics(), "Common/TransportHalfIcon.png");
	// Sounds file path
	public static readonly string SoundBreakthroughStarts = "Sounds/OGG/Jingles_OGG/battle_breakthrough_02";
	public static readonly string SoundBreakthroughRegionSelected = "Sounds/OGG/SFX_OGG/battle_breakthrough_target_selected";
	public static readonly string SoundUnitPanic = "Sounds/OGG/Jingles_OGG/battle_leader_wounded";
	public static readonly string SoundUnitWound = "Sounds/OGG/Jingles_OGG/battle_leader_wounded";
	public static readonly string SoundUnitDeath = "Sounds/OGG/Jingles_OGG/battle_leader_killed";
	/// <summary>
	/// Starts with Sounds/Default, the prefix FullnameToSound uses for its fallback, so
	/// ClipInResources accepts it.
	/// </summary>
	public static readonly string SoundMovementTrain = "Sounds/Default/Generic/AMB_Map_Railroad_Movement";
	// Music file path
	public static readonly string[] EngineMusicPlaylist = {
		"Music/116_full_on-to-glory_0162",
		"Music/129_full_invincible_0153",
		"Music/135_full_battle-of-the-shadow-elves_0172",
		"Music/135_full_day-of-reckoning_0111",
		"Music/135_full_epic-storm-2_0099",
		"Music/135_full_heart-of-champions_0179",
		"Music/135_full_joining-all-nations_0154",
		"Music/135_full_return-of-the-fallen_0128",
		"Music/135_full_rise-of-an-empire_0247",
		"Music/136_full_valor_0089",
		"Music/173_full_epic-movie-trailer_0113",
		"Music/173_full_irish-storm_0184",
		"Music/173_full_short-time-of-heroes_0119",
		"Music/173_full_the-old-chronicle_0146",
		"Music/173_full_the-roberto-code-2_0157",
		"Music/179_full_land-of-nowhere_0196",
		"Music/186_full_soldier-s-tale-2_0172",
		"Music/189_full_heroic-theme_0135",
		"Music/195_full_against-the-odds_0135",
		"Music/197_full_game-of-war_0159",
		"Music/204_full_empire_0201",
		"Music/204_full_rise-of-a-hero_0211",
		"Music/213_full_ascending_0165",
		"Music/226_full_commander-of-the-fleet_0161",
		"Music/226_full_our-mighty-hearts_0188",
	};
	// AI general purpose file names
	public static readonly string AIRoleDataFilename = "AIRoles.csv";
	public static readonly string AIProfilFileExt = ".json";
	// Scenario store paths
	public static string s3ServerThumbnailsFolder = "Thumbnails";
	public static string s3ServerScenariosFolder = "Scenarios";
	// ---------------------------------------------

	public static void Init(string defaultScenarioName) {
		// Returns before validating, so a repeated call with a null or empty name does not throw.
		if (Initialized) return;
		// An invalid name throws before the flag is set, so a later valid call can still
		// initialize.
		if (TextUtil.isNullOrEmpty(defaultScenarioName)) throw new System.ArgumentNullException("defaultScenarioName");
		// Uses Path.Combine rather than SystemUtil.combinePath; the result keeps the .. segment of
		// the main scenarios path unresolved, e.g. <game dir>/../Scenarios/<name>.
		pathToDefaultScenario = Path.Combine(PathGameData.PathToMainScenariosDirectory, defaultScenarioName);
		Initialized = true;
	}

	public static string DefaultScenarioImage {
		get {
			// Fixed file inside StreamingAssets, independent of any scenario and of Init.
			return SystemUtil.combinePath(SystemUtil.streamingAssetsPath(), "Default/Graphics/DefaultScenarioImage.png");
		}
	}

	/// <param name="filename">input file name</param>
	/// <returns>for terrain battle fight or special invasion fight</returns>
	public static string TerrainBattleImage(string filename) {
		// Empty input yields string.Empty rather than a bare Battlefields folder path.
		if (filename.isNullOrEmpty()) return string.Empty;
		// Only the text from the last dot on is dropped: Plains.png becomes Plains and the result
		// is Graphics/Battlefields/Plains; a name without a dot is used whole.
		int idx = filename.LastIndexOf(".", StringComparison.Ordinal);
		if (idx >= 0) {
			filename = filename.Remove(idx);
		}
		return string.Format("{0}/{1}/{2}", GameImagesResourcesDir, "Battlefields", filename);
	}

	public static string ScenarioDescriptionFile(string baseName, SystemLanguage locale) {
		// SystemLanguage.ToString gives the enum member name, so French produces
		// <baseName>_Desc_French.pdf.
		return string.Format(ScenarioDescFilename, baseName, locale.ToString());
	}

	public static string RulesFile(SystemLanguage locale) {
		return string.Format(RulesFilename, locale.ToString());
	}

	public static string PbemManualFile(SystemLanguage locale) {
		// Same pattern as RulesFile, e.g. German gives PBEM_Manual_German.pdf.
		return string.Format(PbemManualFilename, locale.ToString());
	}

	// ---------------------------------------------
	public static string PathToGameDir {
		get {
			// Current working directory; PathToMainScenariosDirectory goes one level above it, so
			// the working directory decides where bundled scenarios are looked up.
			return SystemUtil.currentDirPath();
		}
	}

	public static string PathToSavesDir {
		get {
			// Standalone saves live under the persistent data folder, unlike PBEM saves, which go
			// under the folder the user profile names.
			return SystemUtil.combinePath(PathToUserDir, GameSavesDir);
		}
	}

	public static string PathToDefaultFileBrowserDir {
		get {
			// Starting folder for file browsers: the user's desktop.
			return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
		}
	}

	/// <summary>
	/// Picks the folder for one save: Saves/&lt;saveName&gt; under persistent data when there is no
	/// match or it is StandAlone; &lt;PBEM dir&gt;/&lt;match dir&gt;/&lt;saveName&gt; for an Email
	/// match when both the profile's PBEM folder and the match name are set; string.Empty in every
	/// other case, including other match types, so callers must check for an empty result before
	/// writing.
	/// </summary>
	public static string PathToSaveDir(string saveName, GameMatch match = null) {
		if (match == null || match.type == MatchType.StandAlone) {
			return SystemUtil.combinePath(PathToSavesDir, saveName);
		}
		// Requiring a match name also keeps GetPbemMatchDirName from returning null here.
		if (match.type == MatchType.Email && !GM.userProfile.pathToPBEMSavesDir.isNullOrEmpty() && !match.name.isNullOrEmpty()) {
			return SystemUtil.combinePath(GM.userProfile.pathToPBEMSavesDir, GetPbemMatchDirName(match), saveName);
		}
		return string.Empty;
	}

	public static string PathToPbemZipBackupDir {
		get {
			// Empty when no PBEM folder is configured, mirroring PathToSaveDir.
			if (GM.userProfile.pathToPBEMSavesDir.isNullOrEmpty()) return string.Empty;
			return SystemUtil.combinePath(GM.userProfile.pathToPBEMSavesDir, PbemZipBackupDir);
		}
	}

	/// <summary>pbem save match directory name, used to store pbem saves and autosaves</summary>
	public static string GetPbemMatchDirName(GameMatch match) {
		// Null, not empty, when there is no match or no name.
		if (match == null || match.name.isNullOrEmpty()) return null;
		// Appends the first eight characters of the id's string form, e.g. name Duel with an id
		// whose text starts 3f2a9c1b gives Duel_3f2a9c1b; Substring throws if that text is shorter
		// than eight characters.
		return string.Format("{0}_{1}", match.name, match.id.ToString().Substring(0, 8));
	}

	public static string PathToGameDataDir {
		get {
			// Root of the read-only data shipped with the game, under StreamingAssets.
			return SystemUtil.combinePath(SystemUtil.streamingAssetsPath(), GameDataDir);
		}
	}

	public static string PathToGameDefaultConfigDir {
		get {
			// Default cfg.json, nations, players, AI data and tutorial subtitles sit here; the
			// user's cfg.json lives in the persistent data folder instead.
			return SystemUtil.combinePath(PathToGameDataDir, GameConfigDir);
		}
	}

	public static string FullNameToRulesFile(SystemLanguage locale) {
		// Needs Init: joins pathToDefaultScenario, the PDF folder and Rules_<locale>.pdf.
		return SystemUtil.combinePath(pathToDefaultScenario, ScenarioPdfDir, RulesFile(locale));
	}

	/// <summary>
	/// Tries &lt;scenario name&gt;_Desc_&lt;locale&gt;.pdf in the PDF folder of the scenario, or of
	/// the folder two levels up for multiscenario packs, then falls back to that folder's own name
	/// as the base name.
	/// </summary>
	public static string FullNameToScenarioDescFile(ScenarioModel scenario, SystemLanguage locale) {
		if (scenario == null) return string.Empty;
		var dir = new DirectoryInfo(scenario.baseDirPath);
		if (scenario.multiscenario) {
			// Parent.Parent is the pack root, e.g. Pack/Sub/One becomes Pack.
			dir = dir.Parent.Parent;
		}
		var name = scenario.name;
		var file = SystemUtil.combinePath(dir.FullName, ScenarioPdfDir, ScenarioDescriptionFile(name, locale));
		if (!File.Exists(file)) {
			name = dir.Name;
			// The fallback path is returned without an existence check, so callers still get a
			// path when neither file exists.
			file = SystemUtil.combinePath(dir.FullName, ScenarioPdfDir, ScenarioDescriptionFile(name, locale));
		}
		return file;
	}

	public static string FullNameToPbemManualFile(SystemLanguage locale) {
		// Same layout as FullNameToRulesFile, so it also depends on Init.
		return SystemUtil.combinePath(pathToDefaultScenario, ScenarioPdfDir, PbemManualFile(locale));
	}

	public static string PathToGameGraphics() {
		// Built only from constants and StreamingAssets, which lets the static field initializers
		// above call it during type initialization without relying on any other field.
		return SystemUtil.combinePath(PathToGameDataDir, GameImagesDir);
	}
	public static string PathToCursors() {
		return SystemUtil.combinePath(PathToGameGraphics(), GameCursorDir);
	}

	/// <summary>
	/// Same result as combining PathToGameGraphics() with the name.
	/// </summary>
	public static string FullnameToGameGraphics(string graphicName) {
		return SystemUtil.combinePath(PathToGameDataDir, GameImagesDir, graphicName);
	}
	public static string FullnameToCursors(string cursorName) {
		return SystemUtil.combinePath(PathToCursors(), cursorName);
	}

	public static string PathToMainScenariosDirectory {
		get {
			// One folder above the working directory, with .. left in the path; Init builds the
			// default scenario path on this.
			return SystemUtil.combinePath(PathToGameDir, "..", GameScenariosDir);
		}
	}

	public static string PathToDefaultScenarios {
		get {
			// Returns an empty path, which ScenarioDirs still passes to the directory listing as
			// its second source.
			return string.Empty;
		}
	}

	/// <summary>
	/// Lists scenario folders: the entries under the main scenarios folder followed by those under
	/// PathToDefaultScenarios, each list used only when its listing returned non-null.
	/// </summary>
	public static DirectoryInfo[] ScenarioDirs() {
		var scenariosDirs = SystemUtil.getAllDirNameFromPath(PathToMainScenariosDirectory);
		var defaultScenariosDirs = SystemUtil.getAllDirNameFromPath(PathToDefaultScenarios);
		List<DirectoryInfo> dirsAsList = null;
		if (scenariosDirs != null) {
			dirsAsList = scenariosDirs.ToList();
		}
		if (defaultScenariosDirs != null) {
			if (dirsAsList == null) {
				dirsAsList = defaultScenariosDirs.ToList();
			} else {
				dirsAsList.AddRange(defaultScenariosDirs.ToList());
			}
		}
		// Returns null instead of an empty array when nothing was found, so callers test for null.
		return ListUtil.isNullOrEmpty(dirsAsList) ? null : dirsAsList.ToArray();
	}

	/// <summary>
	/// Graphics root for a scenario: its own Images folder, or for a multiscenario the Images
	/// folder two levels up written with .. segments, e.g. Pack/Sub/One/../../Images; a null
	/// scenario gives string.Empty.
	/// </summary>
	public static string PathToScenarioGraphics(ScenarioModel scenario) {
		if (scenario == null) return string.Empty;
		string basePath;
		if (scenario.multiscenario) {
			basePath = SystemUtil.combinePath(scenario.baseDirPath, "..", "..");
		}
		else {
			basePath = scenario.baseDirPath;
		}
		return SystemUtil.combinePath(basePath, GameImagesDir);
	}

	/// <summary>
	/// Same base-folder rule as PathToScenarioGraphics, so all scenarios of a multiscenario pack
	/// share one localization.csv.
	/// </summary>
	public static string PathToScenarioLocalization(ScenarioModel scenario) {
		if (scenario == null) return string.Empty;
		string basePath;
		if (scenario.multiscenario) {
			basePath = SystemUtil.combinePath(scenario.baseDirPath, "..", "..");
		} else {
			basePath = scenario.baseDirPath;
		}
		return SystemUtil.combinePath(basePath, LocalizationDataFilename);
	}

	/// <summary>
	/// Same base-folder rule; FullnameToSound looks here before falling back to built-in sounds.
	/// </summary>
	public static string PathToScenarioSounds(ScenarioModel scenario) {
		if (scenario == null) return string.Empty;
		string basePath;
		if (scenario.multiscenario) {
			basePath = SystemUtil.combinePath(scenario.baseDirPath, "..", "..");
		} else {
			basePath = scenario.baseDirPath;
		}
		return SystemUtil.combinePath(basePath, GameSoundsDir);
	}

	public static string PathToScenarioMusicPlaylist(ScenarioModel scenario) {
		return SystemUtil.combinePath(PathToScenarioMusic(scenario), GameMusicPlaylistDir);
	}

	public static string PathToScenarioMusic(ScenarioModel scenario) {
		if (scenario == null) return string.Empty;
		string basePath;
		if (scenario.multiscenario) {
			basePath = SystemUtil.combinePath(scenario.baseDirPath, "..", "..");
		} else {
			basePath = scenario.baseDirPath;
		}
		return SystemUtil.combinePath(basePath, GameMusicDir);
	}

	/// <summary>
	/// Unlike the ScenarioModel overload this throws on an empty base path instead of returning
	/// empty, and applies no multiscenario adjustment.
	/// </summary>
	public static string PathToScenarioMusic(string basePath) {
		if (TextUtil.isNullOrEmpty(basePath)) {
			throw new ArgumentNullException("basePath");
		}
		return SystemUtil.combinePath(basePath, GameMusicDir);
	}

	public static string PathToMainMenuMusic(string mainMenuMusicName) {
		// Only null is rejected here; the name itself is not checked further.
		if (mainMenuMusicName == null) {
			throw new ArgumentNullException("mainMenuMusicName");
		}
		// Needs Init, because the music folder is taken from pathToDefaultScenario.
		return SystemUtil.combinePath(PathToScenarioMusic(PathGameData.pathToDefaultScenario), mainMenuMusicName);
	}

	public static string PathToMainMenuBackground() {
		// Looks in <default scenario>/Images/MainMenu/Background.
		string scenarioBackgroundImagesDir = SystemUtil.combinePath(pathToDefaultScenario, GameImagesDir, ScenarioMainMenuImagesDir, ScenarioBackgroundImagesDir);
		if (Directory.Exists(scenarioBackgroundImagesDir)) {
			// GetFiles does not promise an order, so with several .png files the chosen one can
			// vary between file systems.
			FileInfo[] imageFiles = new DirectoryInfo(scenarioBackgroundImagesDir).GetFiles();
			foreach (FileInfo file in imageFiles) {
				if (file.Name.EndsWith(ImageFileExt)) {
					return file.FullName;
				}
			}
		}
		// Null when the folder is missing or holds no .png file.
		return null;
	}

	public static string PathToGameLogo() {
		// Same search as PathToMainMenuBackground, in the MainMenu/GameLogo folder.
		string scenarioGameLogoImagesDir = SystemUtil.combinePath(pathToDefaultScenario, GameImagesDir, ScenarioMainMenuImagesDir, ScenarioGameLogoImagesDir);
		if (Directory.Exists(scenarioGameLogoImagesDir)) {
			FileInfo[] imageFiles = new DirectoryInfo(scenarioGameLogoImagesDir).GetFiles();
			foreach (FileInfo file in imageFiles) {
				if (file.Name.EndsWith(ImageFileExt)) {
					return file.FullName;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Each helper below places a file name in one kind-specific subfolder of the scenario graphics
	/// root, e.g. Images/Nations/&lt;name&gt;.
	/// </summary>
	public static string FullnameToNationsGraphics(ScenarioModel scenario, string graphicName) {
		return SystemUtil.combinePath(PathToScenarioGraphics(scenario), ScenarioNationsResourcesDir, graphicName);
	}
	public static string FullnameToScenarioGraphics(ScenarioModel scenario, string graphicName) {
		return SystemUtil.combinePath(PathToScenarioGraphics(scenario), ScenarioCustomResourcesDir, graphicName);
	}
	public static string FullnameToStructuresGraphics(ScenarioModel scenario, string graphicName) {
		return SystemUtil.combinePath(PathToScenarioGraphics(scenario), ScenarioStructuresResourcesDir, graphicName);
	}
	public static string PathToDefaultStructureGraphics() {
		// Game-wide structures folder under the shipped graphics, not inside a scenario.
		return SystemUtil.combinePath(PathToGameGraphics(), ScenarioStructuresResourcesDir);
	}
	public static string FullnameToUnitsGraphics(ScenarioModel scenario, string graphicName) {
		return SystemUtil.combinePath(PathToScenarioGraphics(scenario), ScenarioUnitsResourcesDir, graphicName);
	}
	public static string FullnameToCardsGraphics(ScenarioModel scenario, string graphicName) {
		return SystemUtil.combinePath(PathToScenarioGraphics(scenario), ScenarioCardsResourcesDir, graphicName);
	}
	public static string FullnameToEventsGraphics(ScenarioModel scenario, string graphicName) {
		return SystemUtil.combinePath(PathToScenarioGraphics(scenario), ScenarioEventsResourcesDir, graphicName);
	}
	public static string FullnameToRegionsGraphics(ScenarioModel scenario, string graphicName) {
		return SystemUtil.combinePath(PathToScenarioGraphics(scenario), ScenarioRegionsResourcesDir, graphicName);
	}
	public static string FullnameToTerrainGraphics(ScenarioModel scenario, string graphicName) {
		return SystemUtil.combinePath(PathToScenarioGraphics(scenario), ScenarioTerrainTypesResourcesDir, graphicName);
	}

	/// <summary>
	/// Maps each name through FullnameToSound in order, one output per input; null if either
	/// argument is null, and an empty list for an empty input list.
	/// </summary>
	public static List<string> LocateAudioFiles(ScenarioModel scenario, List<string> pathList) {
		if (pathList == null || scenario == null) return null;
		List<string> result = new List<string>();
		int count = pathList.Count;
		for (int i = 0; i < count; i++) {
			result.Add(FullnameToSound(scenario, pathList[i]));
		}
		return result;
	}

	/// <summary>
	/// Returns the scenario sound path without extension when &lt;path&gt;.ogg exists there;
	/// otherwise a built-in resource path Sounds/Default/&lt;name&gt; with backslashes turned into
	/// slashes, e.g. a missing Battle\Charge gives Sounds/Default/Battle/Charge.
	/// </summary>
	public static string FullnameToSound(ScenarioModel scenario, string soundName) {
		var filename = SystemUtil.combinePath(PathToScenarioSounds(scenario), soundName);
		if (!SystemUtil.fileExists(filename + DefaultSoundFileExtension)) {
			var scenarioSoundName = ConvertToResourcesPath(soundName);
			filename = string.Format("{0}/{1}/{2}", GameSoundsDir, GameSoundsDefaultDir, scenarioSoundName);
		}
		return filename;
	}
	public static string PathToGameSoundDir {
		get {
			return SystemUtil.combinePath(PathToGameDataDir, GameSoundsDir);
		}
	}
	/// <summary>
	/// True for resource-style paths starting with Music or Sounds, such as FullnameToSound's
	/// fallback and the playlist entries above; the check is ordinal and case-sensitive, and an
	/// absolute scenario path begins with its root instead, so it is not matched.
	/// </summary>
	public static bool ClipInResources(string path) {
		return !TextUtil.isNullOrEmpty(path) && (path.StartsWith(GameMusicDir, StringComparison.Ordinal) || path.StartsWith(GameSoundsDir, StringComparison.Ordinal));
	}

	public static string PathToGameAIDir {
		get {
			// AI data lives inside the default config folder.
			return SystemUtil.combinePath(PathToGameDefaultConfigDir, GameAIDir);
		}
	}

	public static string PathToUserDir {
		get {
			// Unity's per-user writable folder; saves, logs, user sounds, user config and store
			// data are placed under it.
			return Application.persistentDataPath;
		}
	}
	public static string PathToLogDir {
		get {
			return SystemUtil.combinePath(PathToUserDir, GameLogsDir);
		}
	}
	public static string PathToGameUserConfigDir {
		get {
			// Same folder as PathToUserDir, so the user config, debug params and achievements
			// files sit directly in it.
			return PathGameData.PathToUserDir;
		}
	}
	public static string PathToGameUserSoundData {
		get {
			return SystemUtil.combinePath(PathToUserDir, GameSoundsDir);
		}
	}
	public static string GameDefaultNationsDataFile {
		get {
			return SystemUtil.combinePath(PathToGameDefaultConfigDir, NationsDataFileName);
		}
	}
	public static string GameDefaultPlayersDataFile {
		get {
			return SystemUtil.combinePath(PathToGameDefaultConfigDir, PlayersDataFileName);
		}
	}
	public static string GameDefaultConfigFile {
		get {
			return SystemUtil.combinePath(PathToGameDefaultConfigDir, ConfigDataFileName);
		}
	}
	/// <summary>
	/// Same file name as GameDefaultConfigFile, but in the user folder.
	/// </summary>
	public static string GameUserConfigFile {
		get {
			return SystemUtil.combinePath(PathToGameUserConfigDir, ConfigDataFileName);
		}
	}
	public static string GameDebugParamsFile {
		get {
			return SystemUtil.combinePath(PathToGameUserConfigDir, DebugParamsFileName);
		}
	}
	public static string GameAchievementFile {
		get {
			return SystemUtil.combinePath(PathToGameUserConfigDir, AchievementFilename);
		}
	}
	public static string PathToTutoVideosList {
		get {
			// Needs Init; the tutorial list comes from the default scenario's Tutorials folder.
			return SystemUtil.combinePath(pathToDefaultScenario, ScenarioTutorialDir, TutoVideoListFilename);
		}
	}
	public static string PathToVideoTutoSubsFolder {
		get {
			// Subtitles are taken from the shipped config folder, not from a scenario.
			return SystemUtil.combinePath(PathToGameDefaultConfigDir, "TutoSubs");
		}
	}
	public static string PathToStoreData {
		get {
			return SystemUtil.combinePath(Application.persistentDataPath, "StoreData");
		}
	}
	public static string PathToDownloadedScenarios {
		get {
			// Downloaded scenarios go to a Scenarios folder under persistent data, separate from
			// PathToMainScenariosDirectory, which ScenarioDirs reads.
			return SystemUtil.combinePath(Application.persistentDataPath, GameScenariosDir);
		}
	}
	public static string PathToStoreThumbnails {
		get {
			return SystemUtil.combinePath(PathToStoreData, "Thumbnails");
		}
	}
	public static string PathToStoreProductList {
		get {
			return SystemUtil.combinePath(PathToStoreData, StoreProductListFilename);
		}
	}
	public static string PathToTempDownloadDir {
		get {
			return SystemUtil.combinePath(Application.temporaryCachePath, "temp");
		}
	}
	public static string PathToStoreThumbnail(string fileName) {
		// Empty name yields string.Empty instead of the thumbnails folder itself.
		if (fileName.isNullOrEmpty()) return string.Empty;
		return SystemUtil.combinePath(PathToStoreThumbnails, fileName);
	}
	public static string PathToDownloadedScenario(string scenarioName) {
		return SystemUtil.combinePath(PathToDownloadedScenarios, scenarioName);
	}
	public static string PathToProductCategoryImg(StoreProductCategory category) {
		// All has no image and yields string.Empty.
		if (category == StoreProductCategory.All) {
			return string.Empty;
		}
		// The enum value is formatted by its member name, so a member named X gives
		// Graphics/ProductCategories/X.
		return string.Format("{0}/{1}/{2}", GameImagesResourcesDir, "ProductCategories", category);
	}

	// C# replace '/' with '\' in win OS , and reverse in linux OS.
	// we use '/' by default for building the paths. When we load a file, this
	// method will replace that by '\' or '/' based on the current OS
	public static string ConvertPath(string path) {
		// Null or empty input is returned as is.
		if (String.IsNullOrEmpty(path))
			return path;
		string pathConverted = path;
		if (Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.OSXEditor)
		{
			// On macOS only backslashes change, since the platform separator there is already the
			// slash.
			pathConverted = path.Replace(WindowsPathSeparator, Path.DirectorySeparatorChar);
		} else if (Application.platform == RuntimePlatform.WindowsPlayer ||
				Application.platform == RuntimePlatform.WindowsEditor)
		{
			// On Windows slashes become backslashes, e.g. Images/Units/a.png becomes
			// Images\Units\a.png.
			pathConverted = path.Replace(MacPathSeparator, Path.DirectorySeparatorChar);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On iOS both separators end up as the platform separator; on any other platform the
			// path comes back unchanged.
			pathConverted = path.Replace(WindowsPathSeparator, Path.DirectorySeparatorChar);
			pathConverted = pathConverted.Replace(MacPathSeparator, Path.DirectorySeparatorChar);
		}
		return pathConverted;
	}
	public static string ConvertToResourcesPath(string path) {
		// Null passes through; only backslashes change, so a path already using slashes is
		// returned equal.
		if (path == null) return null;
		return path.Replace(WindowsPathSeparator, MacPathSeparator);
	}
}
