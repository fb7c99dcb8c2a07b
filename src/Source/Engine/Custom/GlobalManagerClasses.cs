/// <summary>
/// Gives static shortcuts to the GlobalManager singleton, its scenario controller's
/// sub-controllers, and derived values such as the current player, phase, scenario and nation side.
/// Each property uses null-conditional access at every step, so a null anywhere along the chain
/// yields null, or false for isDebugging, instead of throwing. saveUserProfile guards only the
/// singleton itself, so it still expects UserProfileManager to be set.
/// </summary>
public static class GM
{
    public static GameSceneManager gameScene { get { return MonoSingleton<GlobalManager>.Instance?.gameScene; } }
    public static ScenarioController sc { get { return MonoSingleton<GlobalManager>.Instance?.scenarioCtrl; } }
    public static PlayerController players { get { return GM.sc?.Players; } }
    public static NationSideController nationSides { get { return GM.sc?.NationSides; } }
    public static RegionController regions { get { return GM.sc?.Regions; } }
    public static StructureController structures { get { return GM.sc?.Structures; } }
    public static CardController cards { get { return GM.sc?.Cards; } }
    public static ScenarioEventController events { get { return GM.sc?.Events; } }
    public static UnitController units { get { return GM.sc?.Units; } }
    public static RegionConnectionController connections { get { return GM.sc?.RegionsConnections; } }
    public static PhaseController phases { get { return GM.sc?.Phases; } }
    public static TerrainController terrains { get { return GM.sc?.Terrains; } }
    public static ConnectionTypeController connectionTypes { get { return GM.sc?.ConnectionTypes; } }
    public static TheaterController theaters { get { return GM.sc?.Theaters; } }
    public static Player currentPlayer { get { return GM.sc?.Players?.current; } }
    public static ScenarioModel currentScenario { get { return GM.sc?.Current; } }
    public static Phase currentPhase { get { return GM.sc?.Phases?.current;} }
    public static UserProfile userProfile { get { return MonoSingleton<GlobalManager>.Instance?.UserProfile; } }
    public static SceneLoaderController sceneLoader { get { return MonoSingleton<GlobalManager>.Instance?.sceneLoader; } }
    public static NationSide currentSide { get => currentPlayer?.nationSide; }
    public static bool isDebugging => MonoSingleton<GlobalManager>.Instance?.isDebugging == true;

    public static void saveUserProfile()
    {
        MonoSingleton<GlobalManager>.Instance?.UserProfileManager.Save();
    }
}
