/*
 * Selects units from an id-loaded list and narrows them by morale range, nation, side, movement
 * domain, role and whether they are on the map. fromDictionary gathers units from several keys
 * into one list, along with the criteria. updateIdModels replaces the id-only units, side and
 * nations with the scenario's instances, which units() then reads properties from. units() removes
 * failing units one filter after another, so all active filters must hold. Criteria that are null,
 * false or Any leave the units untouched.
 */
using System;
using System.Collections.Generic;

public class UnitSelection 
{
  /// <summary>
  /// Any skips the map check; OnMap keeps only units whose pool status is On_Map, and NotOnMap
  /// keeps only the rest.
  /// </summary>
  public UnitMapStatus mapStatus;
  private List<Unit> pUnits { get; set; }
  public NationSide side { get; protected set; }
  public List<Nation> nations { get; protected set; }
  public List<DomainType> domains { get; protected set; }
  public List<UnitRoleType> roles { get; protected set; }
  /// <summary>
  /// Inclusive morale bounds, applied only while moraleCondition is true; with bounds 3 and 5, a
  /// unit of morale 6 is removed.
  /// </summary>
  public bool moraleCondition { get; protected set; }
  public int minMorale { get; protected set; }
  public int maxMorale { get; protected set; }

  public UnitSelection()
  {
    pUnits = null;
    this.side = null;
    this.nations = null;
    this.domains = null;
    this.roles = null;
    this.moraleCondition = false;
    this.minMorale = 0;
    this.maxMorale = 0;
    this.mapStatus = UnitMapStatus.Any;
  }

  /// <summary>
  /// Each filter removes units from a UnitStack built from pUnits. A null nations, side, domains or
  /// roles criterion skips that filter, but an empty nations, domains or roles list would remove
  /// every unit.
  /// </summary>
  public UnitStack units()
  {
    UnitStack result = new UnitStack(pUnits);
    if (this.moraleCondition)
      result.removeAll(u => u.Morale() < this.minMorale || u.Morale() > this.maxMorale);
    if (this.nations != null)
      result.removeAll(u => !this.nations.Contains(u.Nation));
    if (this.side != null)
      result.removeAll(u => !this.side.contains(u.Nation));
    if (this.domains != null)
      result.removeAll(u => !this.domains.Contains(u.MainMoveDomain));
    if (this.roles != null)
      result.removeAll(u => !this.roles.Contains(u.Role));
    if(this.mapStatus == UnitMapStatus.OnMap)
      result.removeAll(u => u.PoolStatus != UnitStatusType.On_Map);
    if (this.mapStatus == UnitMapStatus.NotOnMap)
      result.removeAll(u => u.PoolStatus == UnitStatusType.On_Map);
    return result;
  }

/**
 * Reads Object (of IDs and Enumeration types) from the given serialized dictionary
 */
  public bool fromDictionary(Dictionary<string, object> parser)
  {
    if (parser == null)
      return false;
    Guid sideId = ParserUtil.GetGuid(parser, "sideId");
    if (sideId != Guid.Empty)
    {
      this.side = new NationSide(sideId);
    }
    mapStatus = ParserUtil.GetEnum(parser, "mapStatus", this.mapStatus);
    
    // The bounds are read only when the flag is set; otherwise the previous bounds stay.
    moraleCondition = ParserUtil.GetBoolean(parser, "moraleCondition");
    if (moraleCondition)
    {
      minMorale = ParserUtil.GetInt32(parser, "minMorale");
      maxMorale = ParserUtil.GetInt32(parser, "maxMorale");
    }

    List<String> domainAbbrevs_ = ParserUtil.GetStringList(parser, "domains");
    if (domainAbbrevs_ != null && domainAbbrevs_.Count > 0)
    {
      domains = new List<DomainType>();
      for (int i = 0; i < domainAbbrevs_.Count; i++)
      {
        domains.Add(EnumTypes.str2EnumType<DomainType>(domainAbbrevs_[i]));
      }
    }
    List<String> roleAbbrevs_ = ParserUtil.GetStringList(parser, "roles");
    if (roleAbbrevs_ != null && roleAbbrevs_.Count > 0)
    {
      roles = new List<UnitRoleType>();
      for (int i = 0; i < roleAbbrevs_.Count; i++)
      {
        roles.Add(EnumTypes.str2EnumType<UnitRoleType>(roleAbbrevs_[i]));
      }
    }
    
    // Units from the units key come first. Ids under combatUnits, supportUnits and leaders are
    // then appended to the same list, creating it if needed, so one selection can mix all kinds.
    // Duplicates across keys are kept.
    pUnits = Util.createModelListFromDict<Unit>(parser, "units", this.pUnits);
    List<Guid> ids = ParserUtil.GetGuidList(parser, "combatUnits");
    if (ids != null && ids.Count > 0)
    {
      if(pUnits == null)
        pUnits = new List<Unit>();
      for (int i = 0; i < ids.Count; i++)
      {
        pUnits.Add(new Unit(ids[i]));
      }
    }
    ids = ParserUtil.GetGuidList(parser, "supportUnits");
    if (ids != null && ids.Count > 0)
    {
      if (pUnits == null)
        pUnits = new List<Unit>();
      for (int i = 0; i < ids.Count; i++)
      {
        pUnits.Add(new Unit(ids[i]));
      }
    }
    ids = ParserUtil.GetGuidList(parser, "leaders");
    if (ids != null && ids.Count > 0)
    {
      if (pUnits == null)
        pUnits = new List<Unit>();
      for (int i = 0; i < ids.Count; i++)
      {
        pUnits.Add(new Unit(ids[i]));
      }
    }

    ids = ParserUtil.GetGuidList(parser, "nations");
    if (ids != null && ids.Count > 0)
    {
      nations = new List<Nation>();
      for (int i = 0; i < ids.Count; i++)
      {
        nations.Add(new Nation(ids[i]));
      }
    }
    return true;
  }

  /// <summary>
  /// Domains and roles are enum values and need no lookup; only the side, units and nations are
  /// resolved, and null unit and nation results are removed.
  /// </summary>
  public void updateIdModels(ScenarioController sc)
  {
    if (side != null)
      this.side = sc.NationSides[side.id];
    if (pUnits != null)
    {
      for (int i = 0; i < pUnits.Count; i++)
        pUnits[i] = sc.Units[pUnits[i].id];
      pUnits.RemoveAll(u => u == null);
    }
    if (nations != null)
    {
      for (int i = 0; i < nations.Count; i++)
        nations[i] = sc.NationSides.nationFor(nations[i].id);
      nations.RemoveAll(n => n == null);
    }
  }

  public override string ToString()
  {
    return String.Format("[UnitSelection: Units={0}, side={1}, nations={2}, domains={3}, roles={4}, moraleCondition={5}, minMorale={6}, maxMorale={7}]",
                         pUnits != null ? pUnits.Count.ToString() : "", side != null ? side.DisplayName : "", nations != null ? nations.Count.ToString() : "", this.domains != null ? this.domains.Count.ToString() : "", this.roles != null ? this.roles.Count.ToString() : "", moraleCondition, minMorale, maxMorale);
  }
}
