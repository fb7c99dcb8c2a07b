/*
 * Static front end to the AchievementManager singleton: each call resolves the instance, forwards
 * to the matching manager method and returns its result.
 */
using UnityEngine;

public static class ACHM
{
    #region Init
    public static void init()
    {
        MonoSingleton<AchievementManager>.Instance.init();
    }
    #endregion

    #region Properties
    public static bool initialized
    {
        get { return MonoSingleton<AchievementManager>.Instance.initialized; }
    }
    #endregion

    #region Settings
    public static bool set(AchievementType achName)
    {
        return MonoSingleton<AchievementManager>.Instance.setAchievement(achName);
    }
    public static bool set(AchievementStatType statName, int value)
    {
        return MonoSingleton<AchievementManager>.Instance.setAchievementStat(statName, value);
    }
    /// <summary>
    /// Adds 1 by default; a step of 0 makes the manager return false without changing anything.
    /// </summary>
    public static bool add(AchievementStatType statName, int value = 1)
    {
        return MonoSingleton<AchievementManager>.Instance.addToAchievementStat(statName, value);
    }
    public static bool push()
    {
        return MonoSingleton<AchievementManager>.Instance.push();
    }
    #endregion

    #region Accessors
    /// <summary>
    /// Returns the linked stat's progress capped at the objective, or 0 when the achievement or its
    /// stat is not found.
    /// </summary>
    public static int achievementValue(AchievementType type)
    {
        return MonoSingleton<AchievementManager>.Instance.achievementValue(type);
    }
    #endregion
}
