/*
 * Keeps the game's achievements and achievement stats in two lists and mirrors them to an
 * achievements file and, when Steam is running, to Steam user stats. init loads the file (or
 * enum-based defaults) first, then registers Steam callbacks and requests the current stats; the
 * received-stats handler marks the manager initialized and refreshes names, descriptions and
 * achieved flags from Steam. Setters change the local objects and the matching Steam values, and
 * push writes the file and, with Steam, asks Steam to store stats. Without Steam the file is the
 * only store, and initialized is true as soon as init returns.
 */
using System;
using System.Collections.Generic;
using PELSARAEngine;
using Steamworks;
using UnityEngine;

public class AchievementManager : MonoSingleton<AchievementManager>
{
    #region Steam Callbacks
    /// <summary>
    /// The three callback objects are kept in fields so they stay referenced while the manager
    /// lives; Create registers each handler with Steam.
    /// </summary>
    protected Callback<UserStatsReceived_t> pSteam_UserStatsReceived;
    protected Callback<UserStatsStored_t> pSteam_UserStatsStored;
    protected Callback<UserAchievementStored_t> pSteam_UserAchievementStored;
    #endregion

    #region Properties
    /// <summary>
    /// Set in init from the running app id and compared with the game id of each received-stats
    /// event.
    /// </summary>
    protected CGameID pAppId { get; set; }
    protected List<Achievement> pAchievements { get; set; }
    protected List<AchievementStat> pAchievementStats { get; set; }
    /// <summary>
    /// False until a received-stats event with an OK result arrives, or set at once in init when
    /// Steam is not running.
    /// </summary>
    protected bool pSteamStatsInit { get; set; }
    public bool initialized
    {
        get { return pSteamStatsInit; }
    }
    #endregion

    #region Initialization
    public void init()
    {
        // Loading comes before the Steam request so that both lists exist when the received-stats
        // handler walks them.
        load();

        if (SteamWrapper.IsSteamInitialized)
        {
            pAppId = new CGameID(SteamUtils.GetAppID());

            pSteam_UserStatsReceived = Callback<UserStatsReceived_t>.Create(onSteamUserStatsReceived);
            pSteam_UserStatsStored = Callback<UserStatsStored_t>.Create(onSteamUseStatsStored);
            pSteam_UserAchievementStored = Callback<UserAchievementStored_t>.Create(onSteamUserAchievementStored);

            // The result is not checked here; initialized stays false unless a received-stats
            // event with an OK result follows.
            steam_RequestStats();
        }
        else
        {
            pSteamStatsInit = true;     // no Steam: the stats are the achievements file's
        }
    }
    #endregion

    #region Properties Accessors
    public List<Achievement> achievements
    {
        get { return pAchievements; }
    }
    public int count
    {
        get { return pAchievements != null ? pAchievements.Count : 0; }
    }
    public int countStat
    {
        get { return pAchievementStats != null ? pAchievementStats.Count : 0; }
    }
    #endregion

    #region Steam
    /// <summary>
    /// Returns false without Steam or when the user is not logged on; otherwise returns whether
    /// Steam accepted the request, and the stats arrive later through onSteamUserStatsReceived.
    /// </summary>
    protected bool steam_RequestStats()
    {
        if (SteamWrapper.IsSteamInitialized)
        {
            if (!SteamUser.BLoggedOn())
            {
                return false;
            }

            return SteamUserStats.RequestCurrentStats();

        }
        return false;
    }
    #endregion

    #region Achievement Management
    /// <summary>
    /// Returns false for an unknown type or one that is already achieved, so repeat calls do no
    /// Steam or file work. Otherwise it flags the local object, sets the achievement on Steam when
    /// Steam is running, and returns the result of push.
    /// </summary>
    public bool setAchievement(AchievementType achName)
    {
        Achievement pAch = this[achName];
        if (pAch == null)
        {
            return false;
        }

        if (pAch.achieved)
        {
            return false;
        }

        pAch.achieved = true;

        if (SteamWrapper.IsSteamInitialized)
        {
            SteamUserStats.SetAchievement(achName.ToString());
        }
        return push();
    }

    /// <summary>
    /// Updates the local value and, with Steam, the Steam stat, returning the result of SetStat;
    /// without Steam it returns false even though the local value changed. Nothing is saved or
    /// stored here: the value reaches the file or the Steam servers only on a later push.
    /// </summary>
    public bool setAchievementStat(AchievementStatType statName, int value)
    {
        AchievementStat stat = this[statName];
        if (stat == null)
        {
            return false;
        }

        stat.value = value;
        if (SteamWrapper.IsSteamInitialized)
        {
            int steamVal = 0;
            SteamUserStats.GetStat(statName.ToString(), out steamVal);

            return SteamUserStats.SetStat(statName.ToString(), value);
        }
        return false;
    }

    /// <summary>
    /// The file is always saved first. With Steam, the returned flag is the result of StoreStats
    /// and the save result is dropped; without Steam it is the save result.
    /// </summary>
    public bool push()
    {
        bool saved = save();

        // Push the values to steam
        if (SteamWrapper.IsSteamInitialized)
        {
            return SteamUserStats.StoreStats();
        }

        return saved;
    }

    /// <summary>
    /// Adds to the current local value; for example, a stat at 4 with value 1 becomes 5 through
    /// setAchievementStat, and negative values subtract. A zero step or an unknown stat returns
    /// false with no change.
    /// </summary>
    public bool addToAchievementStat(AchievementStatType statName, int value)
    {
        if (value == 0)
        {
            return false;
        }

        AchievementStat stat = this[statName];
        if (stat == null)
        {
            return false;
        }

        return setAchievementStat(statName, stat.value + value);
    }

    /// <summary>
    /// Resets the local flag for any known type, but only with Steam is the change stored; without
    /// Steam nothing is saved and the call returns false.
    /// </summary>
    public bool clearAchievement(AchievementType achName)
    {
        Achievement pAch = this[achName];
        if (pAch == null)
        {
            return false;
        }

        pAch.reset();

        if (SteamWrapper.IsSteamInitialized)
        {
            SteamUserStats.ClearAchievement(achName.ToString());
            return SteamUserStats.StoreStats();
        }
        return false;
    }

    /// <summary>
    /// Resets the local value to 0. With Steam it clears the Steam achievement entry that has the
    /// stat's name and stores stats; without Steam it returns false and nothing is saved.
    /// </summary>
    public bool clearAchievementStat(AchievementStatType statName)
    {
        AchievementStat stat = this[statName];
        if (stat == null)
        {
            return false;
        }

        stat.reset();

        if (SteamWrapper.IsSteamInitialized)
        {
            SteamUserStats.ClearAchievement(statName.ToString());
            return SteamUserStats.StoreStats();
        }

        return false;
    }

    public void clearAllAchievement()
    {
        // Walks every enum value, so types missing from the list just return false inside
        // clearAchievement.
        AchievementType[] types = EnumTypes.enum2ValuesArray<AchievementType>();
        for (int i = 0, iLength = types.Length; i < iLength; ++i)
        {
            clearAchievement(types[i]);
        }
    }
    public void clearAllStat()
    {
        AchievementStatType[] types = EnumTypes.enum2ValuesArray<AchievementStatType>();
        for (int i = 0, iLength = types.Length; i < iLength; ++i)
        {
            clearAchievementStat(types[i]);
        }
    }
    /// <summary>
    /// Stats are cleared before achievements, and each single clear stores to Steam separately when
    /// Steam is running.
    /// </summary>
    public void clearAll()
    {
        clearAllStat();
        clearAllAchievement();
    }
    #endregion


    #region Accessor
    /// <summary>
    /// Linear search that returns the first matching entry, or null when nothing matches or the
    /// list was never created, since count is 0 in that case.
    /// </summary>
    public Achievement this[AchievementType type]
    {
        get
        {
            int count = this.count;
            for (int i = 0; i < count; ++i)
            {
                if (pAchievements[i].type == type)
                {
                    return pAchievements[i];
                }
            }
            return null;
        }
    }
    public AchievementStat this[AchievementStatType type]
    {
        get
        {
            int count = this.countStat;
            for (int i = 0; i < count; ++i)
            {
                if (pAchievementStats[i].type == type)
                {
                    return pAchievementStats[i];
                }
            }
            return null;
        }
    }

    public int statValue(AchievementStatType type)
    {
        AchievementStat stat = this[type];
        if (stat == null)
        {
            return 0;
        }
        return stat.value;
    }

    /// <summary>
    /// Gives progress as the linked stat's value capped at the target: with the stat at 7 and
    /// objectiveValue 5 it returns 5, and at 3 it returns 3. Returns 0 when either lookup fails.
    /// </summary>
    public int achievementValue(AchievementType type)
    {
        Achievement pAch = this[type];
        if (pAch == null)
        {
            return 0;
        }

        AchievementStat stat = this[pAch.statType];
        if (stat == null)
        {
            return 0;
        }

        return Mathf.Min(stat.value, pAch.objectiveValue);
    }

    #endregion

    #region Steam Event Handler
    protected void onSteamUserStatsReceived(UserStatsReceived_t data)
    {
        // Events for another game id are ignored.
        if ((ulong)pAppId != data.m_nGameID)
        {
            return;
        }

        // On a failed result, initialized stays false and no local data changes.
        if (EResult.k_EResultOK != data.m_eResult)
        {
            Debug.Log("RequestStats - failed, " + data.m_eResult);
            return;
        }


        pSteamStatsInit = true;
        int max = pAchievementStats != null ? pAchievementStats.Count : 0;
        int iVal = 0;
        for (int i = 0; i < max; ++i)
        {
            SteamUserStats.GetStat(pAchievementStats[i].type.ToString(), out iVal);
        }

        Achievement ach = null;
        max = pAchievements != null ? pAchievements.Count : 0;
        for (int j = 0; j < max; ++j)
        {
            ach = pAchievements[j];
            // These three types are skipped, so they keep the values loaded from the file.
            if (ach.type == AchievementType.ACH_EXPLORER || ach.type == AchievementType.ACH_TRADER || ach.type == AchievementType.ACH_CONQUISTADOR)
            {
                continue;
            }
            bool achieved = false;

            bool statResult = SteamUserStats.GetAchievement(ach.type.ToString(), out achieved);
            if (statResult)
            {
                // Steam's display name and description replace the ones read from the file.
                ach.name = SteamUserStats.GetAchievementDisplayAttribute(ach.type.ToString(), "name");
                ach.description = SteamUserStats.GetAchievementDisplayAttribute(ach.type.ToString(), "desc");
                ach.achieved = achieved;
            }

            else
            {
                Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.type.ToString() + "\nIs it registered in the Steam Partner site?");
            }
        }
    }
    /// <summary>
    /// Runs after any store attempt, whatever its result, and re-reads achieved flags from Steam
    /// for the same set of types as the received-stats handler.
    /// </summary>
    protected void onSteamUseStatsStored(UserStatsStored_t data)
    {
        Debug.LogWarning("SteamUserStats Stat Stored : " + data.m_eResult.ToString());
        Achievement ach = null;
        int max = pAchievements != null ? pAchievements.Count : 0;
        for (int j = 0; j < max; ++j)
        {
            ach = pAchievements[j];
            if (ach.type == AchievementType.ACH_EXPLORER || ach.type == AchievementType.ACH_TRADER || ach.type == AchievementType.ACH_CONQUISTADOR)
            {
                continue;
            }
            bool achieved = false;

            bool statResult = SteamUserStats.GetAchievement(ach.type.ToString(), out achieved);
            if (statResult)
            {
                ach.achieved = achieved;
            }
        }
    }

    protected void onSteamUserAchievementStored(UserAchievementStored_t data)
    {
        Debug.LogWarning("SteamUserStats Achievement Stored " + data.m_rgchAchievementName + " " + data.m_nCurProgress + "/" + data.m_nMaxProgress);
    }
    #endregion

    #region Debug
    public void log()
    {
        int count = this.count;
        for (int i = 0; i < count; ++i)
        {
            Debugger.Log(pAchievements[i].log());
        }
    }
    #endregion

    #region Serialization
    /// <summary>
    /// Returns false and falls back to defaults for both lists when the path is empty or parsing
    /// throws. A file missing one section gets defaults for that section only, and true is
    /// returned.
    /// </summary>
    protected bool load()
    {
        string dataPath = PathGameData.GameAchievementFile;
        if (TextUtil.isNullOrEmpty(dataPath))
        {
            loadDefaultAchievement();
            loadDefaultAchievementStat();
            return false;
        }

        Dictionary<string, object> _parser = null;
        try
        {
            _parser = ParserUtil.Load(dataPath);
        }
        catch
        {
            loadDefaultAchievement();
            loadDefaultAchievementStat();
            return false;
        }

        // Achievement Stat
        if (_parser != null && _parser.ContainsKey("achievementStats"))
        {
            // achievementStats is read as a flat map from stat name to value, the same shape that
            // save writes.
            Dictionary<string, object> childDict = (Dictionary<string, object>)_parser["achievementStats"];
            List<string> keys = new List<string>(childDict.Keys);
            int dictCount = keys.Count;

            if (pAchievementStats == null)
            {
                pAchievementStats = new List<AchievementStat>();
            }
            else if (!ListUtil.isNullOrEmpty(pAchievementStats))
            {
                pAchievementStats.Clear();
            }

            AchievementStatType type = AchievementStatType.None;
            int value = 0;
            for (int i = 0; i < dictCount; ++i)
            {
                // An unknown name becomes None and a value that cannot be converted becomes 0.
                // Each key still adds an entry, and lookups by type return the first match.
                type = EnumTypes.str2EnumType<AchievementStatType>(keys[i], AchievementStatType.None);
                try
                {
                    value = Convert.ToInt32(childDict[keys[i]]);
                }
                catch
                {
                    value = 0;
                }
                pAchievementStats.Add(new AchievementStat(type, value));
            }
        }
        else
        {
            loadDefaultAchievementStat();
        }

        //Achievement
        if (_parser != null && _parser.ContainsKey("achievements"))
        {
            // achievements is a list of per-achievement dictionaries. A null entry is skipped, and
            // each new object starts from the constructor defaults with type None before
            // fromDictionary fills it.
            List<object> childs = (List<object>)_parser["achievements"];
            Dictionary<string, object> dict = null;
            Achievement pAchievement = null;
            int count = childs.Count;

            if (pAchievements == null)
            {
                pAchievements = new List<Achievement>();
            }
            else if (!ListUtil.isNullOrEmpty(pAchievements))
            {
                pAchievements.Clear();
            }

            for (int i = 0; i < count; ++i)
            {
                dict = (Dictionary<string, object>)childs[i];
                if (dict == null)
                {
                    continue;
                }

                pAchievement = new Achievement(AchievementType.None);
                if (!pAchievement.fromDictionary(dict))
                {
                    pAchievement = null;
                    continue;
                }
                pAchievements.Add(pAchievement);
            }
        }
        else
        {
            loadDefaultAchievement();
        }
        return true;
    }
    /// <summary>
    /// Builds one unachieved entry for each enum value except None.
    /// </summary>
    protected bool loadDefaultAchievement()
    {
        if (pAchievements == null)
        {
            pAchievements = new List<Achievement>();
        }
        else if (!ListUtil.isNullOrEmpty(pAchievements))
        {
            pAchievements.Clear();
        }

        AchievementType[] types = EnumTypes.enum2ValuesArray<AchievementType>();
        for (int i = 0, iLength = types.Length; i < iLength; ++i)
        {
            if (types[i] == AchievementType.None)
            {
                continue;
            }
            pAchievements.Add(new Achievement(types[i]));
        }
        return true;
    }
    protected bool loadDefaultAchievementStat()
    {
        if (pAchievementStats == null)
        {
            pAchievementStats = new List<AchievementStat>();
        }
        else if (!ListUtil.isNullOrEmpty(pAchievementStats))
        {
            pAchievementStats.Clear();
        }


        // Unlike the achievement defaults, None is not skipped here, so the stat list holds an
        // entry for every enum value.
        AchievementStatType[] types = EnumTypes.enum2ValuesArray<AchievementStatType>();
        for (int i = 0, iLength = types.Length; i < iLength; ++i)
        {
            pAchievementStats.Add(new AchievementStat(types[i]));
        }

        return true;
    }
    /// <summary>
    /// Returns false without writing when the path is empty; otherwise writes both sections in the
    /// shape that load reads back.
    /// </summary>
    protected bool save()
    {
        string dataPath = PathGameData.GameAchievementFile;
        if (TextUtil.isNullOrEmpty(dataPath))
        {
            return false;
        }

        Dictionary<string, object> allDict = new Dictionary<string, object>();

        // stats value
        Dictionary<string, object> dict = new Dictionary<string, object>();
        int max = countStat;
        for (int i = 0; i < max; ++i)
        {
            dict[pAchievementStats[i].type.ToString()] = pAchievementStats[i].value;
        }
        allDict["achievementStats"] = dict;

        // achievements
        List<object> list = new List<object>();
        max = count;
        for (int i = 0; i < max; ++i)
        {
            list.Add(pAchievements[i].toDictionary());
        }
        allDict["achievements"] = list;
        list = null;

        return ParserUtil.Save(allDict, dataPath, true);
    }
    #endregion
}
