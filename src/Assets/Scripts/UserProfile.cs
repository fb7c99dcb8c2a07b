/*
 * Holds the player's preferences and recent-match data. Load tries the user config file first and
 * falls back to the default config file only when that fails. toDictionary and Save write the
 * profile back to the user file. Assigning language also pushes the locale to LocalizeManager. The
 * three audio volumes are not stored here: they are read from SoundManager when saving and applied
 * to it when loading. Deactivated game phases and PBEM opponents, keyed by email, are kept in
 * lazily created collections that only their helper methods change.
 */
using System.Collections.Generic;
using PELSARAEngine;

public class UserProfile
{
    public UnityEngine.SystemLanguage language
    {
        get { return pLanguage; }
        // Every assignment, including those made while loading, immediately changes the
        // application locale through LocalizeManager.
        set
        {
            pLanguage = value;

            MonoSingleton<LocalizeManager>.Instance.setLocale(pLanguage);
        }
    }

    protected UnityEngine.SystemLanguage pLanguage;

    public string userName
    {
        get;
        set;
    }

    public string userEmail
    {
        get;
        set;
    }

    /// <summary>
    /// Maps opponent email to display name. It stays null until an opponent is added or the user
    /// file supplies the key.
    /// </summary>
    public Dictionary<string, string> pbemOpponents
    {
        get;
        set;
    }

    public string lastScenario
    {
        get;
        set;
    }

    public string lastSave
    {
        get;
        set;
    }

    public string lastMatchName
    {
        get;
        set;
    }

    public MatchType lastMatchType
    {
        get;
        set;
    }

    public System.Guid lastMatchId
    {
        get;
        set;
    }

    public bool autoSave
    {
        get;
        set;
    }

    public bool showTutorialsOnTop
    {
        get;
        set;
    }

    public bool showTutorialCards
    {
        get;
        set;
    }

    public bool showAssaultConfirmation
    {
        get;
        set;
    }

    public bool showCardMessages
    {
        get;
        set;
    }

    public bool enableFogOfWar
    {
        get;
        set;
    }

    public bool reduceMapQuality
    {
        get;
        set;
    }

    public bool enableVSync
    {
        get;
        set;
    }

    public bool alwaysDisplaySummary
    {
        get;
        set;
    }

    public bool autoCloseBattleWindow
    {
        get;
        set;
    }

    public bool displayBattleLog { get; set; }

    public bool aiAutoPass
    {
        get;
        set;
    }

    public float videoVolume
    {
        get;
        set;
    }

    /// <summary>
    /// Set from SharedData.aiAutoPassDefaultDelay unless a config file overrides it.
    /// </summary>
    public uint aiAutoPassDelay
    {
        get;
        set;
    }

    public DifficultyLevelType aiLevel
    {
        get;
        set;
    }

    public int lastWinningScore
    {
        get;
        set;
    }

    public int multiplayerPlayingTurnDuration { get; set; }

    public bool enableAnimations
    {
        get;
        set;
    }

    public bool enableAIAnimations
    {
        get;
        set;
    }

    /// <summary>
    /// These initializers are overwritten by the constructor, so the effective defaults are a 5.0
    /// pause and 1.0 speed.
    /// </summary>
    public float battlePauseBetweenRounds = 3.0f;

    public float battleAnimationSpeed = 3.0f;

    public bool showMoveWithoutArmyAlertHints { get; set; }

    public bool useNatoIcons { get; set; }

    /// <summary>
    /// Launch counters are saved and loaded, but nothing here increments them.
    /// </summary>
    public uint newGameLaunchedCount;

    public uint newMultiplayerGameLaunchedCount;

    /// <summary>
    /// Null by default, so HasValidPBEMSavePath is false until a path is loaded or assigned.
    /// </summary>
    public string pathToPBEMSavesDir;

    public bool deletePBEMZipSavesAfterImport;

    public bool sendPBEMSavesWithUserClient;

    public bool showDLDontLeaveAppAlert;

    public StoreSortType storeSortType;

    /// <summary>
    /// Checks the directory on disk at each read, so the result can change without the field
    /// changing.
    /// </summary>
    public bool HasValidPBEMSavePath => !string.IsNullOrEmpty(pathToPBEMSavesDir) &&
                                       System.IO.Directory.Exists(pathToPBEMSavesDir);

    /// <summary>
    /// Phases listed here are off. A null or empty list means every phase is enabled.
    /// </summary>
    protected List<GamePhaseType> pDeactivatedPhases { get; set; }

    /// <summary>
    /// Sets the defaults that any key missing from a config file keeps, because every loader passes
    /// the current value as its fallback.
    /// </summary>
    public UserProfile()
    {
        this.userName = string.Empty;
        this.userEmail = string.Empty;

        this.lastSave = string.Empty;
        this.lastMatchType = MatchType.Local;
        this.lastMatchName = string.Empty;
        this.lastMatchId = System.Guid.Empty;
        this.lastScenario = string.Empty;
        this.lastWinningScore = SharedData.defaultWinningScore;

        this.showTutorialsOnTop = true;
        this.showTutorialCards = true;
        this.showAssaultConfirmation = true;
        this.showCardMessages = true;
        this.enableFogOfWar = true;
        this.enableVSync = true;
        this.reduceMapQuality = false;
        this.alwaysDisplaySummary = true;
        this.autoCloseBattleWindow = true;
        this.displayBattleLog = true;
        this.autoSave = true;
        this.multiplayerPlayingTurnDuration = SharedData.playingTurnDuration;
        this.enableAnimations = true;
        this.enableAIAnimations = true;
        this.showMoveWithoutArmyAlertHints = true;
        this.useNatoIcons = false;
        this.aiAutoPass = true;
        this.aiAutoPassDelay = SharedData.aiAutoPassDefaultDelay;

        this.battleAnimationSpeed = 1.0f;
        this.battlePauseBetweenRounds = 5.0f;

        this.newGameLaunchedCount = 0;
        this.newMultiplayerGameLaunchedCount = 0;
        this.pathToPBEMSavesDir = null;
        this.pbemOpponents = null;
        this.deletePBEMZipSavesAfterImport = true;
        this.sendPBEMSavesWithUserClient = false;
        this.showDLDontLeaveAppAlert = true;
        this.storeSortType = StoreSortType.New;

        this.videoVolume = 75f;
    }

    /// <summary>
    /// For example, with a null list this returns true for every phase. With a list holding phase
    /// X, only X returns false.
    /// </summary>
    public bool isEnabled(GamePhaseType phase)
    {
        if (pDeactivatedPhases.isNullOrEmpty())
        {
            return true;
        }

        return !pDeactivatedPhases.Contains(phase);
    }

    /// <summary>
    /// The list is created lazily. Enabling removes the phase, and disabling adds it only once, so
    /// there are never duplicates.
    /// </summary>
    public void setEnabled(GamePhaseType phase, bool state)
    {
        if (pDeactivatedPhases == null)
        {
            pDeactivatedPhases = new List<GamePhaseType>();
        }

        if (state)
        {
            pDeactivatedPhases.Remove(phase);
        }
        else if (pDeactivatedPhases.Contains(phase) == false)
        {
            pDeactivatedPhases.Add(phase);
        }
    }

    /// <summary>
    /// Serializa a un diccionario
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, object> toDictionary()
    {
        // Several keys differ from the property names (for example "fow", "tutorial" and
        // "lastWiningScore"). loadUserData must read the same spellings.
        Dictionary<string, object> dict = new Dictionary<string, object>();

        dict["aiAnimations"] = enableAIAnimations;
        dict["aiAutoPassDelay"] = aiAutoPassDelay;
        dict["allowAIAutoPass"] = aiAutoPass;
        // The volumes come live from SoundManager, not from fields of this class.
        dict["ambientSndVolume"] = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_AMBIENT);
        dict["animations"] = enableAnimations;
        dict["autoSave"] = autoSave;
        dict["battleAnimationSpeed"] = battleAnimationSpeed;
        dict["battleLog"] = displayBattleLog;
        dict["pauseBetweenRounds"] = battlePauseBetweenRounds;
        dict["cardMessages"] = showCardMessages;
        dict["deletePBEMZipSaves"] = deletePBEMZipSavesAfterImport;
        // The difficulty is saved as its integer value, and the loaders turn it back with
        // int2EnumType.
        dict["difficultyLevel"] = EnumTypes.enumType2Int(aiLevel);
        dict["fow"] = enableFogOfWar;
        dict["language"] = language;
        dict["lastMatchId"] = lastMatchId;
        dict["lastMatchName"] = lastMatchName;
        dict["lastMatchType"] = lastMatchType;
        dict["lastSave"] = lastSave;
        dict["lastScenario"] = lastScenario;
        dict["lastWiningScore"] = lastWinningScore;
        dict["multiplayerPlayingTurnDuration"] = multiplayerPlayingTurnDuration;
        dict["musicVolume"] = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_MUSIC);
        dict["newGameLaunchedCount"] = newGameLaunchedCount;
        dict["newMultiplayerGameLaunchedCount"] = newMultiplayerGameLaunchedCount;

        // Saved as is, so the entry is null when no opponent has ever been added.
        dict["pbemOpponents"] = pbemOpponents;
        dict["pbemSavesPath"] = pathToPBEMSavesDir;
        dict["sendPBEMSavesWithUserClient"] = sendPBEMSavesWithUserClient;
        dict["showDLDLAlert"] = showDLDontLeaveAppAlert;
        dict["showMoveWithoutArmyAlertHints"] = showMoveWithoutArmyAlertHints;
        dict["useNatoIcons"] = useNatoIcons;

        dict["soundVolume"] = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_FX);
        dict["storeSortType"] = storeSortType;

        // gameplay options
        dict["localSummaries"] = alwaysDisplaySummary;
        dict["autoCloseBattle"] = autoCloseBattleWindow;
        dict["tutorialCards"] = showTutorialCards;
        dict["confirmAssaults"] = showAssaultConfirmation;
        dict["tutorial"] = showTutorialsOnTop;
        dict["userEmail"] = userEmail;
        dict["userName"] = userName;
        dict["vsync"] = enableVSync;
        dict["reduceMapQuality"] = reduceMapQuality;
        dict["videoVolume"] = videoVolume;

        // Wrapping under "userProfile" matches the key that loadUserData looks for.
        Dictionary<string, object> root = new Dictionary<string, object>();
        root["userProfile"] = dict;

        return root;
    }

    /// <summary>
    /// Carga desde el fichero de configuración por defecto
    /// </summary>
    /// <returns></returns>
    protected bool loadDefaultData()
    {
        Dictionary<string, object> parser = null;

        // Any exception while reading the file is treated as a failed load.
        try
        {
            parser = ParserUtil.Load(PathGameData.GameDefaultConfigFile);
        }
        catch
        {
            return false;
        }

        if (parser == null)
        {
            Debugger.LogWarning($"[UserProfile] Default preferences file not found : {PathGameData.GameDefaultConfigFile}");
            return false;
        }

        // The default file keeps its settings under "defaultProfile", unlike the user file's
        // "userProfile".
        if (parser.ContainsKey("defaultProfile"))
        {
            parser = parser["defaultProfile"] as Dictionary<string, object>;
        }
        else
        {
            Debugger.LogWarning($"[UserProfile] Default preferences file does not have a valid format : {PathGameData.GameDefaultConfigFile}");
            return false;
        }

        // audio settings
        MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(
            ParserUtil.GetFloat(parser, "soundVolume", MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_FX)),
            AudioType.SOUND_FX);

        // Each volume is applied to SoundManager immediately. Its current level is passed as the
        // fallback when the key is missing.
        MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(
            ParserUtil.GetFloat(parser, "ambientSndVolume", MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_AMBIENT)),
            AudioType.SOUND_AMBIENT);

        MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(
            ParserUtil.GetFloat(parser, "musicVolume", MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_MUSIC)),
            AudioType.SOUND_MUSIC);

        // user data
        userName = ParserUtil.GetString(parser, "userName", userName);
        userEmail = ParserUtil.GetString(parser, "userEmail", userEmail);
        // The locale already active is kept when it is one of the supported languages. Only
        // otherwise does the config's language apply, and English is used if that cannot be
        // parsed.
        UnityEngine.SystemLanguage preferredLocale = MonoSingleton<LocalizeManager>.Instance.currentLocale; // we set this one if it is in our supported locales, otherwise we use the configuration one
        if (MonoSingleton<LocalizeManager>.Instance.availableLanguages != null &&
            MonoSingleton<LocalizeManager>.Instance.availableLanguages.Contains(preferredLocale))
        {
            language = MonoSingleton<LocalizeManager>.Instance.currentLocale;
        }
        else
        {
            language = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "language", ""), UnityEngine.SystemLanguage.English);
        }

        // game settings
        showTutorialsOnTop = ParserUtil.GetBoolean(parser, "tutorial", showTutorialsOnTop);
        showTutorialCards = ParserUtil.GetBoolean(parser, "tutorialCards", showTutorialCards);
        showAssaultConfirmation = ParserUtil.GetBoolean(parser, "confirmAssaults", showAssaultConfirmation);
        aiAutoPass = ParserUtil.GetBoolean(parser, "allowAIAutoPass", aiAutoPass);
        // The fallback is SharedData.defaultAILevel, not the current aiLevel.
        aiLevel = EnumTypes.int2EnumType<DifficultyLevelType>(ParserUtil.GetInt32(parser, "difficultyLevel",
            EnumTypes.enumType2Int(SharedData.defaultAILevel)));
        showCardMessages = ParserUtil.GetBoolean(parser, "cardMessages", showCardMessages);
        enableFogOfWar = ParserUtil.GetBoolean(parser, "fow", enableFogOfWar);
        enableVSync = ParserUtil.GetBoolean(parser, "vsync", enableVSync);
        reduceMapQuality = ParserUtil.GetBoolean(parser, "reduceMapQuality", reduceMapQuality);
        alwaysDisplaySummary = ParserUtil.GetBoolean(parser, "localSummaries", alwaysDisplaySummary);
        autoCloseBattleWindow = ParserUtil.GetBoolean(parser, "autoCloseBattle", autoCloseBattleWindow);
        displayBattleLog = ParserUtil.GetBoolean(parser, "battleLog", displayBattleLog);
        autoSave = ParserUtil.GetBoolean(parser, "autoSave", autoSave);
        showMoveWithoutArmyAlertHints =
            ParserUtil.GetBoolean(parser, "showMoveWithoutArmyAlertHints", showMoveWithoutArmyAlertHints);
        useNatoIcons = ParserUtil.GetBoolean(parser, "useNatoIcons", useNatoIcons);
        enableAnimations = ParserUtil.GetBoolean(parser, "animations", enableAnimations);
        enableAIAnimations = ParserUtil.GetBoolean(parser, "aiAnimations", enableAIAnimations);
        showDLDontLeaveAppAlert = ParserUtil.GetBoolean(parser, "showDLDLAlert", showDLDontLeaveAppAlert);

        newGameLaunchedCount = ParserUtil.GetUInt32(parser, "newGameLaunchedCount", newGameLaunchedCount);
        newMultiplayerGameLaunchedCount = ParserUtil.GetUInt32(parser, "newMultiplayerGameLaunchedCount",
            newMultiplayerGameLaunchedCount);

        aiAutoPassDelay = ParserUtil.GetUInt32(parser, "aiAutoPassDelay", aiAutoPassDelay);

        // This call passes no explicit default string, and the current storeSortType is the enum
        // fallback.
        storeSortType = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "storeSortType"), storeSortType);

        battleAnimationSpeed = ParserUtil.GetFloat(parser, "battleAnimationSpeed", battleAnimationSpeed);
        battlePauseBetweenRounds = ParserUtil.GetFloat(parser, "pauseBetweenRounds", battlePauseBetweenRounds);

        // The PBEM settings, video volume, winning score, turn duration and last-match fields are
        // not read here, so they keep their constructor values.
        return true;
    }

    public void SetDeactivatedPhases(List<GamePhaseType> deactivatedPhases)
    {
        this.pDeactivatedPhases = deactivatedPhases;
    }

    /// <summary>
    /// Carga desde el fichero de configuración del usuario
    /// </summary>
    /// <returns></returns>
    protected bool loadUserData()
    {
        Dictionary<string, object> parser = null;

        // Like the default loader, any exception while reading means failure, which lets Load fall
        // back to the default file.
        try
        {
            parser = ParserUtil.Load(PathGameData.GameUserConfigFile);
        }
        catch
        {
            return false;
        }

        if (parser == null)
        {
            Debugger.LogWarning($"[UserProfile] User preferences file not found : {PathGameData.GameUserConfigFile}");
            return false;
        }

        // The user file's settings sit under "userProfile", the same key that toDictionary writes.
        if (parser.ContainsKey("userProfile"))
        {
            parser = parser["userProfile"] as Dictionary<string, object>;
        }
        else
        {
            Debugger.LogWarning($"[UserProfile] User preferences file does not have a valid format : {PathGameData.GameUserConfigFile}");
            return false;
        }

        // audio settings
        MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(
            ParserUtil.GetFloat(parser, "soundVolume", MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_FX)),
            AudioType.SOUND_FX);

        MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(
            ParserUtil.GetFloat(parser, "ambientSndVolume", MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_AMBIENT)),
            AudioType.SOUND_AMBIENT);

        MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(
            ParserUtil.GetFloat(parser, "musicVolume", MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_MUSIC)),
            AudioType.SOUND_MUSIC);

        videoVolume = ParserUtil.GetFloat(parser, "videoVolume", videoVolume);
        // The key keeps the spelling "lastWiningScore" so that it matches what toDictionary
        // writes.
        lastWinningScore = ParserUtil.GetInt32(parser, "lastWiningScore", lastWinningScore);
        multiplayerPlayingTurnDuration = ParserUtil.GetInt32(parser, "multiplayerPlayingTurnDuration", multiplayerPlayingTurnDuration);

        // user data
        userName = ParserUtil.GetString(parser, "userName", userName);
        userEmail = ParserUtil.GetString(parser, "userEmail", userEmail);

        // The fallback string is the current locale's name, and text that cannot be parsed becomes
        // English. The setter then applies the result to LocalizeManager.
        language = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "language", MonoSingleton<LocalizeManager>.Instance.currentLocale.ToString()),
            UnityEngine.SystemLanguage.English);

        lastScenario = ParserUtil.GetString(parser, "lastScenario", lastScenario);
        // Unlike most fields, a missing key clears lastSave to an empty string instead of keeping
        // the current value.
        lastSave = ParserUtil.GetString(parser, "lastSave", "");
        lastMatchType = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "lastMatchType", ""), lastMatchType);
        lastMatchName = ParserUtil.GetString(parser, "lastMatchName", lastMatchName);
        lastMatchId = ParserUtil.GetGuid(parser, "lastMatchId", lastMatchId);

        // game settings
        showTutorialsOnTop = ParserUtil.GetBoolean(parser, "tutorial", showTutorialsOnTop);
        showTutorialCards = ParserUtil.GetBoolean(parser, "tutorialCards", showTutorialCards);
        showAssaultConfirmation = ParserUtil.GetBoolean(parser, "confirmAssaults", showAssaultConfirmation);
        aiAutoPass = ParserUtil.GetBoolean(parser, "allowAIAutoPass", aiAutoPass);
        aiLevel = EnumTypes.int2EnumType<DifficultyLevelType>(ParserUtil.GetInt32(parser, "difficultyLevel",
            EnumTypes.enumType2Int(SharedData.defaultAILevel)));
        showCardMessages = ParserUtil.GetBoolean(parser, "cardMessages", showCardMessages);
        enableFogOfWar = ParserUtil.GetBoolean(parser, "fow", enableFogOfWar);
        enableVSync = ParserUtil.GetBoolean(parser, "vsync", enableVSync);
        reduceMapQuality = ParserUtil.GetBoolean(parser, "reduceMapQuality", reduceMapQuality);
        alwaysDisplaySummary = ParserUtil.GetBoolean(parser, "localSummaries", alwaysDisplaySummary);
        autoCloseBattleWindow = ParserUtil.GetBoolean(parser, "autoCloseBattle", autoCloseBattleWindow);
        displayBattleLog = ParserUtil.GetBoolean(parser, "battleLog", displayBattleLog);
        autoSave = ParserUtil.GetBoolean(parser, "autoSave", autoSave);
        showMoveWithoutArmyAlertHints =
            ParserUtil.GetBoolean(parser, "showMoveWithoutArmyAlertHints", showMoveWithoutArmyAlertHints);
        useNatoIcons = ParserUtil.GetBoolean(parser, "useNatoIcons", useNatoIcons);
        enableAnimations = ParserUtil.GetBoolean(parser, "animations", enableAnimations);
        enableAIAnimations = ParserUtil.GetBoolean(parser, "aiAnimations", enableAIAnimations);
        showDLDontLeaveAppAlert = ParserUtil.GetBoolean(parser, "showDLDLAlert", showDLDontLeaveAppAlert);
        newGameLaunchedCount = ParserUtil.GetUInt32(parser, "newGameLaunchedCount", newGameLaunchedCount);
        newMultiplayerGameLaunchedCount = ParserUtil.GetUInt32(parser, "newMultiplayerGameLaunchedCount",
            newMultiplayerGameLaunchedCount);

        aiAutoPassDelay = ParserUtil.GetUInt32(parser, "aiAutoPassDelay", aiAutoPassDelay);

        pathToPBEMSavesDir = ParserUtil.GetString(parser, "pbemSavesPath", pathToPBEMSavesDir);
        deletePBEMZipSavesAfterImport = ParserUtil.GetBoolean(parser, "deletePBEMZipSaves",
            deletePBEMZipSavesAfterImport);
        sendPBEMSavesWithUserClient = ParserUtil.GetBoolean(parser, "sendPBEMSavesWithUserClient",
            sendPBEMSavesWithUserClient);

        storeSortType = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "storeSortType"), storeSortType);

        battleAnimationSpeed = ParserUtil.GetFloat(parser, "battleAnimationSpeed", battleAnimationSpeed);
        battlePauseBetweenRounds = ParserUtil.GetFloat(parser, "pauseBetweenRounds", battlePauseBetweenRounds);

        // When present as a dictionary, the opponent map is replaced entirely, and values that are
        // not strings are stored as empty names.
        if (parser.ContainsKey("pbemOpponents"))
        {
            Dictionary<string, object> dict = parser["pbemOpponents"] as Dictionary<string, object>;

            if (dict != null)
            {
                pbemOpponents = new Dictionary<string, string>();

                foreach (string key in dict.Keys)
                {
                    string value = dict[key] as string;

                    if (value == null)
                    {
                        pbemOpponents[key] = string.Empty;
                    }
                    else
                    {
                        pbemOpponents[key] = value;
                    }
                }
            }
        }

        // Returns true once the file and its root key were found, however many individual keys
        // were missing.
        return true;
    }

    /// <summary>
    /// Example: with no user file, loadUserData logs a warning and returns false, and the result is
    /// whatever loadDefaultData returns. A readable user file skips the default file entirely.
    /// </summary>
    public bool Load()
    {
        bool success = true;

        if (!loadUserData())
        {
            success = loadDefaultData();
        }

        return success;
    }

    /// <summary>
    /// Writes to the same user config path that loadUserData reads, passing the force flag straight
    /// to ParserUtil.Save.
    /// </summary>
    public bool Save(bool force = true)
    {
        return ParserUtil.Save(toDictionary(), PathGameData.GameUserConfigFile, force);
    }

    /// <summary>
    /// Permite actualizar la localizacion. 
    /// </summary>
    /// <param name="locale"></param>
    public void onChangeLocalization(UnityEngine.SystemLanguage locale)
    {
        // Goes through the language setter, so the locale is pushed to LocalizeManager as well.
        this.language = locale;
    }

    /// <summary>
    /// Retorna true is opponent emails 
    /// </summary>
    public bool hasPBEMOpponentWithEmail(string opEmail)
    {
        // The lookup uses the dictionary's default comparer, so emails match only with the same
        // letter case.
        if (TextUtil.isNullOrEmpty(opEmail) || pbemOpponents == null)
        {
            return false;
        }

        return pbemOpponents.ContainsKey(opEmail);
    }

    /// <summary>
    /// Adds pbem opponent email and name. Note opponent email must be unique in list, and should be a correct email format.
    /// </summary>
    /// <param name="opEmail"></param>
    /// <param name="opName"></param>
    /// <returns></returns>
    public bool addPBEMOpponent(string opEmail, string opName)
    {
        // Rejects empty or invalid emails and ones already present, so an existing name is never
        // overwritten here.
        if (TextUtil.isNullOrEmpty(opEmail) || !NetworkManager.isValidEmail(opEmail) || hasPBEMOpponentWithEmail(opEmail))
        {
            return false;
        }

        if (pbemOpponents == null)
        {
            pbemOpponents = new Dictionary<string, string>();
        }

        pbemOpponents[opEmail] = opName;
        return true;
    }

    /// <summary>
    /// Change opponent name, given email.
    /// </summary>
    /// <param name="opEmail"></param>
    /// <param name="opName"></param>
    public void changePBEMOpponentName(string opEmail, string opName)
    {
        // Does nothing for an unknown email or a null name. Use addPBEMOpponent to create entries.
        if (!hasPBEMOpponentWithEmail(opEmail) || opName == null)
        {
            return;
        }

        pbemOpponents[opEmail] = opName;
    }

    /// <summary>
    /// Deletes opponent with given email.
    /// </summary>
    /// <param name="opEmail"></param>
    /// <returns></returns>
    public bool deletePBEMOpponent(string opEmail)
    {
        // Returns false when there is nothing to remove, and true only after an actual removal.
        if (TextUtil.isNullOrEmpty(opEmail) || pbemOpponents == null || !pbemOpponents.ContainsKey(opEmail))
        {
            return false;
        }

        pbemOpponents.Remove(opEmail);
        return true;
    }


}
