/*
 * Filters a list of structures, loaded as ids, by flags for airport, fortification, port, gold
 * income and victory points. fromDictionary builds id-only placeholders, and updateIdModels
 * replaces them with the scenario's structures and drops unresolved ones. structures() then
 * applies every flag that is set, so a structure must meet all of them. Flags left false do not
 * filter, and with no list the result is empty.
 */
using System;
using System.Collections.Generic;

public class StructureSelection 
{
  /// <summary>
  /// Candidate structures; null until a structuresIds list is read.
  /// </summary>
  protected List<Structure> pStructures { get; set; }

  public bool producesVP { get; protected set; }

  public bool producesGold { get; protected set; }

  public bool airport { get; protected set; }

  public bool port { get; protected set; }

  public bool fortified { get; protected set; }

  public StructureSelection()
  {
    this.airport = false;
    this.fortified = false;
    this.port = false;
    this.producesGold = false;
    this.producesVP = false;
    pStructures = null;
  }

  /// <summary>
  /// Builds a new StructureList on each call from the structures that pass. For example, with port
  /// and producesGold set, a port with zero income is dropped.
  /// </summary>
  public StructureList structures()
  {
    StructureList result = new StructureList();
    if (pStructures != null)
    {
      for (int i = 0; i < pStructures.Count; i++)
      {
        Structure s = pStructures[i];
        if (airport && !s.IsAirport)
          continue;
        if (fortified && !s.IsFortification)
          continue;
        if (port && !s.IsPort)
          continue;
        if (producesGold && s.ProductionIncome == 0)
          continue;
        if (producesVP && s.ProductionVictoryPoints == 0)
          continue;
        result += s;
      }
    }
    return result;
  }

  /// <summary>
  /// Re-runs the whole filter on each read and converts the list to an int through StructureList's
  /// conversion.
  /// </summary>
  public int count
  {
    get
    {
      return (int)structures();
    }
  }

  public bool fromDictionary(Dictionary<string, object> parser)
  {
    if (parser == null)
      return false;

    List<Guid> structuresIds_ = ParserUtil.GetGuidList(parser, "structuresIds");
    if (structuresIds_ != null)
    {
      pStructures = new List<Structure>();
      for (int i = 0; i < structuresIds_.Count; i++)
      {
        pStructures.Add(new Structure(structuresIds_[i]));
      }
    }
    // Unlike the list, the flags are overwritten on every call, taking GetBoolean's own default
    // for absent keys.
    this.airport = ParserUtil.GetBoolean(parser, "airport");
    this.fortified = ParserUtil.GetBoolean(parser, "fortified");
    this.port = ParserUtil.GetBoolean(parser, "port");
    this.producesVP = ParserUtil.GetBoolean(parser, "producesVP");
    this.producesGold = ParserUtil.GetBoolean(parser, "producesGold");
    return true;
  }

  public void updateIdModels(ScenarioController sc)
  {
    if (pStructures != null)
    {
      for (int i = 0; i < pStructures.Count; i++)
        pStructures[i] = sc.Structures[pStructures[i].id];
      pStructures.RemoveAll(e => e == null);
    }
  }

  public override string ToString()
  {
    return String.Format("[StructureSelection: structures={0}, producesVP={1}, producedGold={2}, airport={3}, port={4}, fortfied{5}]",
                         this.pStructures != null ? this.pStructures.Count.ToString() : "", this.producesVP, this.producesGold, this.airport, this.port, this.fortified);
  }
}
