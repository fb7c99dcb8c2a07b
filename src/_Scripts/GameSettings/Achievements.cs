/*
 * Describes one achievement: its type, the stat it tracks, its icons, visibility, display texts,
 * target value, and whether it has been earned. The manager builds it from one entry of the
 * achievements file with fromDictionary and writes it back with toDictionary. Keys missing from
 * the dictionary fall back to the values already on the object, so a freshly constructed instance
 * supplies the defaults.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class Achievement
{
    #region Properties
    public AchievementType type { get; protected set; }
    public AchievementStatType statType { get; protected set; }
    public string achievedIcon { get; protected set; }
    public string unachievedIcon { get; protected set; }
    public bool hidden { get; protected set; }
    public string setBy { get; protected set; }
    public string description { get; set; }
    public string name { get; set; }
    public int objectiveValue { get; set; }
    /// <summary>
    /// Backing store for achieved; reset clears it, and both the public property and fromDictionary
    /// go through it.
    /// </summary>
    protected bool pAchieved { get; set; }
    #endregion

    #region Protecteds
    protected Achievement()
    { }
    #endregion

    #region Constructor
    /// <summary>
    /// Starts with no stat, not achieved, empty icons and setBy, not hidden, a target of 0 and the
    /// enum name as display name; description is left null.
    /// </summary>
    public Achievement(AchievementType type)
    {
        this.type = type;
        this.statType = AchievementStatType.None;
        this.achieved = false;
        this.achievedIcon = string.Empty;
        this.unachievedIcon = string.Empty;
        this.name = type.ToString();
        this.objectiveValue = 0;
        this.setBy = string.Empty;
        this.hidden = false;
    }
    #endregion

    #region Achieved
    public void reset()
    {
        pAchieved = false;
    }
    #endregion

    #region Properties Accessors
    public bool achieved
    {
        get { return pAchieved; }
        set { pAchieved = value; }
    }
    #endregion

    #region Debug
    public string log()
    {
        StringBuilder builder = new StringBuilder();

        builder.AppendFormat("Type {0}\n", type.ToString());
        builder.AppendFormat("Stat type {0}\n", statType.ToString());
        builder.AppendFormat("Achieved icon {0}\n", achievedIcon);
        builder.AppendFormat("Unachieved icon {0}\n", unachievedIcon);
        builder.AppendFormat("Hidden {0}\n", hidden);
        builder.AppendFormat("Set by {0}\n", setBy);
        builder.AppendFormat("Description {0}\n", description);
        builder.AppendFormat("Name {0}\n", name);
        builder.AppendFormat("Objectie value {0}\n", objectiveValue);

        return builder.ToString();
    }
    #endregion

    #region Serialization
    public bool fromDictionary(Dictionary<string, object> parser)
    {
        // The key is read as text with an empty default, and str2EnumType gets the current type as
        // fallback, so an absent or unparsed type keeps the value set by the constructor.
        type = EnumTypes.str2EnumType<AchievementType>(ParserUtil.GetString(parser, "type", ""), type);
        achievedIcon = ParserUtil.GetString(parser, "achievedIcon", achievedIcon);
        statType = EnumTypes.str2EnumType<AchievementStatType>(ParserUtil.GetString(parser, "stat", ""), statType);
        unachievedIcon = ParserUtil.GetString(parser, "unachievedIcon", unachievedIcon);
        hidden = ParserUtil.GetBoolean(parser, "hidden", hidden);
        setBy = ParserUtil.GetString(parser, "setBy", setBy);
        description = ParserUtil.GetString(parser, "desc", description);
        name = ParserUtil.GetString(parser, "name", name);
        objectiveValue = ParserUtil.GetInt32(parser, "objectiveValue", objectiveValue);
        achieved = ParserUtil.GetBoolean(parser, "achieved", achieved);

        // Returns true for every input; fields absent from the dictionary simply keep their
        // current values.
        return true;
    }
    /// <summary>
    /// Writes only values that differ from the constructor defaults, except objectiveValue, which
    /// is always written. For example, an achievement that is neither hidden nor achieved produces
    /// no hidden or achieved key, and reading it back leaves both false.
    /// </summary>
    public Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();

        if (type != AchievementType.None)
        {
            dict["type"] = type.ToString();
        }

        if (statType != AchievementStatType.None)
        {
            dict["stat"] = statType.ToString();
        }

        if (!TextUtil.isNullOrEmpty(achievedIcon))
        {
            dict["achievedIcon"] = achievedIcon;
        }

        if (!TextUtil.isNullOrEmpty(unachievedIcon))
        {
            dict["unachievedIcon"] = unachievedIcon;
        }

        if (hidden)
        {
            dict["hidden"] = hidden;
        }

        if (!TextUtil.isNullOrEmpty(setBy))
        {
            dict["setBy"] = setBy;
        }

        if (!TextUtil.isNullOrEmpty(description))
        {
            dict["desc"] = description;
        }

        if (!TextUtil.isNullOrEmpty(name))
        {
            dict["name"] = name;
        }

        dict["objectiveValue"] = objectiveValue;

        if (achieved)
        {
            dict["achieved"] = achieved;
        }

        return dict;
    }
    #endregion
}
