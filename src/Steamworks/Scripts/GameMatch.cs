using System;
using System.Collections.Generic;

/// <summary>
/// A match is a scenario played with a player.
/// A match can be stored in a list of matches.
/// </summary>
public class GameMatch : CoreModel {

    /// <summary>
    /// Id of the scenario played.
    /// </summary>
    public Guid scenarioId { get; set; }
    /// <summary>
    /// Type of match (local/multiplayer)
    /// </summary>
    public MatchType type { get; set; }
    /// <summary>
    /// Status of the match.
    /// </summary>
    public MatchStatus status { get; set; }
    
    /// <summary>
    /// List of saved games of the scenario played in this match.
    /// </summary>
    public List<string> savesPath { get; set; } = null;


    public GameMatch() : base() {
        type = MatchType.Local;
        scenarioId = Guid.Empty;
        status = MatchStatus.None;
        savesPath = null;
    }


    public GameMatch(Guid id, Guid scenario) : base() {
        // The id is set after the base constructor runs, so it overrides whatever id the base
        // assigned.
        this.id = id;
        scenarioId = scenario;
        type = MatchType.Local;
        status = MatchStatus.None;
        savesPath = null;
    }


    /// <summary>
    /// Gets the match with the specified id in the specified list.
    /// </summary>
    /// <param name="list">a list of matches</param>
    /// <param name="id">id to lookup in the list</param>
    public static GameMatch getMatchWithId(List<GameMatch> list, Guid id) {
        // Linear search that returns the first match. Null for an empty or null list.
        if (ListUtil.isNullOrEmpty(list))
            return null;
        for (int i = 0, c = list.Count; i < c; i++) {
            if (list[i].id == id)
                return list[i];
        }
        return null;
    }


    public void addSave(string dir) {
        // Only directories that exist are recorded. Repeats are not filtered out, and the list is
        // created on the first add.
        if (!SystemUtil.dirExists(dir))
            return;
        if (savesPath == null) 
            savesPath = new List<string>();
        savesPath.Add(dir);
    }


    /// <summary>
    /// savesPath is neither written here nor read back in fromDictionary.
    /// </summary>
    public override Dictionary<string, object> toDictionary() {
        Dictionary<string, object> dict = base.toDictionary();
        dict["name"] = name;
        dict["status"] = status.ToString();
        dict["type"] = type.ToString();
        dict["scenarioId"] = scenarioId.ToString();
        return dict;
    }


    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {

        if (!base.fromDictionary(parser, fromSave))
            return false;

        // The current value is passed as the fallback, so the fields set by the constructor act as
        // defaults when keys are absent.
        type = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "type", ""), type);
        status = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "status", ""), status);
        scenarioId = ParserUtil.GetGuid(parser, "scenarioId", scenarioId);

        return true;
    }

  
}
