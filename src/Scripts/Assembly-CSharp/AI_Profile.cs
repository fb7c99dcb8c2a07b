/*
 * Holds a named AI profile: a role plus per-region interest points and per-area and per-theater
 * multipliers, filled by loadFromDictionary. getZoneAttractionScore adds a region's interest
 * points to its strategic importance and divides by the highest interest point loaded. It also
 * returns the product of the area and theater multipliers that apply to the region. A missing or
 * unknown role falls back to the Default role.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AI_Profile
{
  private AI_Role pAIRole;
  private Dictionary<Guid, int> regionInterestPoints;
  private Dictionary<string, float> areaAttractionPoints;
  private Dictionary<Guid, float> theaterAttractionPoints;
  /// <summary>
  /// Largest interest point loaded, used as divisor; stays 0 until regionInterestPoints is read.
  /// </summary>
  private int maxRegionInterestPoint;

  public string name { get; set; } = string.Empty;

  public Guid id { get; private set; } = Guid.Empty;

  public int gameTurnUpdated { get; private set; }

  /// <summary>
  /// Stored as a fraction and read as a whole percentage, so 25 becomes 0.25.
  /// </summary>
  public float aerialFocus { get; private set; } = 0.1f;

  public AI_Role aiRole
  {
    get => this.pAIRole;
    private set => this.pAIRole = value;
  }

  public Guid cardId { get; protected set; }

  public AI_Profile(string name)
  {
    this.name = name;
    this.gameTurnUpdated = 0;
    this.aiRole = new AI_Role();
    this.regionInterestPoints = new Dictionary<Guid, int>();
    this.areaAttractionPoints = new Dictionary<string, float>();
    this.theaterAttractionPoints = new Dictionary<Guid, float>();
    this.cardId = Guid.Empty;
  }

  public AI_Profile(string name, AI_Role aiR)
    : this(name)
  {
    this.aiRole = aiR;
  }

  public AI_Profile(string name, Guid cardId)
    : this(name)
  {
    this.cardId = cardId;
    this.aiRole = GM.sc.AIRoles["Default"];
  }

  public void setGameTurnUpdated(int currentGameTurn) => this.gameTurnUpdated = currentGameTurn;

  /// <summary>
  /// Example: importance 2 plus interest 6 with a max of 8 gives 1.0, and area multipliers 1.5 and
  /// 2 give 3.0. With no interest points loaded the divisor is 1, so the score is the importance.
  /// Unlisted areas and theaters leave the multiplier at 1.
  /// </summary>
  public float getZoneAttractionScore(Region region, out float areaTheaterMultiplier)
  {
    float score = region.strategicImportance;
    List<Theater> theaters = GM.sc.Theaters[region];
    if (this.regionInterestPoints.ContainsKey(region.id))
      score += this.regionInterestPoints[region.id];
    float normalizedScore = score / Mathf.Max((float) this.maxRegionInterestPoint, 1f);
    areaTheaterMultiplier = 1f;
    if (!ListUtil.isNullOrEmpty(region.areas))
    {
      foreach (string area in region.areas)
      {
        if (this.areaAttractionPoints.ContainsKey(area))
          areaTheaterMultiplier *= this.areaAttractionPoints[area];
      }
    }
    foreach (Theater theater in theaters)
    {
      if (theater != null && this.theaterAttractionPoints.ContainsKey(theater.id))
        areaTheaterMultiplier *= this.theaterAttractionPoints[theater.id];
    }
    return normalizedScore;
  }

  public void loadFromDictionary(
    Dictionary<string, object> parser,
    out List<Guid> matchingUnits)
  {
    this.name = ParserUtil.GetString(parser, "name", this.name);
    this.id = ParserUtil.GetGuid(parser, "id", this.id);
    if (parser.ContainsKey("aerialFocus"))
      this.aerialFocus = ParserUtil.GetInt32(parser, "aerialFocus") / 100f;
    matchingUnits = new List<Guid>();
    if (parser.ContainsKey("units"))
    {
      List<Guid> guidList = ParserUtil.GetGuidList(parser, "units");
      // Set ids are expanded into unit ids, and empty ids are skipped.
      List<Guid> guids = GM.sc.UnitSets.expand(guidList);
      if (!ListUtil.isNullOrEmpty(guids))
      {
        foreach (Guid guid in guids)
        {
          if (!(guid == Guid.Empty))
            matchingUnits.Add(guid);
        }
      }
    }
    // A role id takes precedence over a role name.
    Guid roleId = ParserUtil.GetGuid(parser, "roleId");
    if (roleId == Guid.Empty)
    {
      string roleName = ParserUtil.GetString(parser, "role", "Default");
      this.aiRole = GM.sc.AIRoles[roleName];
    }
    else
      this.aiRole = GM.sc.AIRoles[roleId];
    if (this.aiRole == null)
      this.aiRole = GM.sc.AIRoles["Default"];
    if (parser.ContainsKey("regionInterestPoints"))
    {
      Dictionary<string, object> dictionary = parser["regionInterestPoints"] as Dictionary<string, object>;
      // The max is reset only when this key exists. int.TryParse leaves 0 on failure, so
      // unparsable points count as 0.
      this.maxRegionInterestPoint = 0;
      if (!DictionaryUtil.isNullOrEmpty<string, object>(dictionary))
      {
        foreach (KeyValuePair<string, object> keyValuePair in dictionary)
        {
          Guid key = new Guid(keyValuePair.Key);
          if (!(key == Guid.Empty))
          {
            int result = 0;
            int.TryParse(keyValuePair.Value.ToString(), out result);
            this.regionInterestPoints[key] = result;
            this.maxRegionInterestPoint = Mathf.Max(result, this.maxRegionInterestPoint);
          }
        }
      }
    }
    if (parser.ContainsKey("areaAttractionPoints"))
    {
      Dictionary<string, object> dictionary = parser["areaAttractionPoints"] as Dictionary<string, object>;
      if (!DictionaryUtil.isNullOrEmpty<string, object>(dictionary))
      {
        foreach (KeyValuePair<string, object> keyValuePair in dictionary)
        {
          double result = 1.0;
          // double.TryParse sets the result to 0 on failure, so an unparsable multiplier is stored
          // as 0, not 1.
          double.TryParse(keyValuePair.Value.ToString(), out result);
          this.areaAttractionPoints[keyValuePair.Key] = (float) result;
        }
      }
    }
    // Theater multipliers are keyed by theater Guid; entries with an empty Guid are skipped.
    if (!parser.ContainsKey("theaterAttractionPoints"))
      return;
    Dictionary<string, object> theaterPoints = parser["theaterAttractionPoints"] as Dictionary<string, object>;
    if (DictionaryUtil.isNullOrEmpty<string, object>(theaterPoints))
      return;
    foreach (KeyValuePair<string, object> keyValuePair in theaterPoints)
    {
      Guid key = new Guid(keyValuePair.Key);
      if (!(key == Guid.Empty))
      {
        double result = 1.0;
        double.TryParse(keyValuePair.Value.ToString(), out result);
        this.theaterAttractionPoints[key] = (float) result;
      }
    }
  }

  public override string ToString() => "AI_Profile " + this.name;
}
