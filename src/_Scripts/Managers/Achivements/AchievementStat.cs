/*
 * Pairs a stat type with an integer value, and name is derived from the type. fromDictionary and
 * toDictionary use stat and value keys, while the manager's save writes all stats as one flat
 * name-to-value map instead.
 */
using System.Collections.Generic;

public class AchievementStat
{
    #region Properties
    public AchievementStatType type { get; protected set; }
    public int value { get; set; }
    public string name { get { return type.ToString(); } }
    #endregion

    #region Initialization
    public AchievementStat(AchievementStatType type)
    {
        this.type = type;
        this.value = 0;
    }
    public AchievementStat(AchievementStatType type, int value)
    {
        this.type = type;
        this.value = value;
    }
    #endregion

    #region Achieved
    public void reset()
    {
        value = 0;
    }
    #endregion

    #region Serialization
    public bool fromDictionary(Dictionary<string, object> parser)
    {
        // An absent or unparsed stat key keeps the current type, and an absent value keeps the
        // current value.
        type = EnumTypes.str2EnumType<AchievementStatType>(ParserUtil.GetString(parser, "stat", ""), type);
        value = ParserUtil.GetInt32(parser, "value", value);
        return true;
    }
    public Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["stat"] = type.ToString();
        dict["value"] = value;

        return dict;
    }
    #endregion
}
