/*
 * Filters the unit stacks of enabled regions by criteria loaded from a serialized dictionary:
 * side, nations, movement domains, size, supply, hidden state, leader nation and contained units.
 * fromDictionary builds side, nation and unit models from ids alone. updateIdModels swaps them for
 * the scenario's instances and drops the ones it cannot resolve. stacks is the core query, and
 * count, removeUnitsOutside and removeStacksOutside each run it with no zone and build on its
 * result. Criteria left at their constructor defaults restrict nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class StackSelection
{
  /// <summary>
  /// Side that the stack's representative nation must belong to; null means any side.
  /// </summary>
  public NationSide stacksSide { get; protected set; }

  /// <summary>
  /// Nations compared with each stack's nations. A null or empty list skips the check, and
  /// nationsOperator chooses how stacks compares them.
  /// </summary>
  public List<Nation> stacksNations { get; protected set; }
  public BinaryOperator nationsOperator { get; protected set; }

  /// <summary>
  /// Movement domains a stack must fall in. A stack whose main domain is All is narrowed to its
  /// part in these domains instead of being rejected.
  /// </summary>
  public List<DomainType> restrictedToDomains { get; protected set; }

  /// <summary>
  /// Unit count bounds for a stack. A maxSize of 0 means no upper limit, and a minSize of 0 admits
  /// any size.
  /// </summary>
  public int minSize { get; protected set; }
  public int maxSize { get; protected set; }
  public bool suppliedStacks { get; protected set; }
  public bool hiddenStacks { get; protected set; }

  /// <summary>
  /// Only checked when true and stacksLeaderNations is set; the stack's leader must then belong to
  /// one of those nations.
  /// </summary>
  public bool leaderNationCondition { get; protected set; }
  public List<Nation> stacksLeaderNations { get; protected set; }

  /// <summary>
  /// Units looked for in each stack. unitsToContainOption decides how many must be found, and
  /// minUnitsContained and maxUnitsContained are inclusive bounds used only by InRange.
  /// </summary>
  public List<Unit> unitsToContain { get; protected set; }
  public ConditionOptionsOperator unitsToContainOption { get; protected set; }
  public int minUnitsContained { get; protected set; }
  public int maxUnitsContained { get; protected set; }

  public StackSelection()
  {
    stacksSide = null;
    stacksNations = null;
    nationsOperator = BinaryOperator.AND;
    restrictedToDomains = null;
    minSize = 0;
    maxSize = 0;
    suppliedStacks = false;
    hiddenStacks = false;
    leaderNationCondition = false;
    stacksLeaderNations = null;
    unitsToContain = null;
    unitsToContainOption = ConditionOptionsOperator.AllOptions;
    minUnitsContained = 0;
    maxUnitsContained = 0;
  }

  public void setSuppliedStacks(bool mustBeSupplied)
  {
    this.suppliedStacks = mustBeSupplied;
  }

  /// <summary>
  /// Counts matching stacks over all enabled regions with no zone limit, and gives 0 rather than
  /// failing for a null rc.
  /// </summary>
  public int count(RegionController rc, NationSide side)
  {
    if (rc == null)
      return 0;
    return stacks(rc, side, null).Count;
  }

  /// <summary>
  /// Walks every enabled region of rc, or only those in zone, and keeps each stack that passes
  /// every filter in turn; failing any one skips the stack. Returns null for a null rc, otherwise a
  /// possibly empty list. The side argument is checked in addition to stacksSide, so both must
  /// match when both are set.
  /// </summary>
  public List<UnitStackList> stacks(RegionController rc, NationSide side = null, MapZone zone = null)
  {
    if (rc == null)
      return null;
    List<UnitStackList> result = new List<UnitStackList>();
    // Resolved once before the loop, so each region is only tested for membership.
    RegionList zoneRegions = (zone == null) ? null : zone.regions();
    for (int i = 0; i < rc.count; i++)
    {
      Region r = rc[i];
      if (!r.enabled)
        continue;
      if (zoneRegions != null && !zoneRegions.contains(r))
        continue;
      List<UnitStackList> stacks = r.stacks(true);
      if (stacks == null)
        continue;
      for (int j = 0; j < stacks.Count; j++)
      {
        UnitStackList stack = stacks[j];
        if (stack == null)
          continue;
        if (!ListUtil.isNullOrEmpty(restrictedToDomains))
        {
          DomainType stackDom = stack.mainMoveDomain;
          // A stack moving in All domains is split: its parts for each listed domain are merged
          // into a new stack. That narrowed stack, not the original, goes through the later
          // filters and into the result, and it is skipped if no units remain.
          if (stackDom == DomainType.All)
          {
            UnitStackList stack2 = new UnitStackList();
            for (int d = 0; d < restrictedToDomains.Count(); d++)
              stack2.addStack(stack.withMainMoveDomain(restrictedToDomains[d]));
            stack = stack2;
            if (stack.unitCount == 0)
              continue;
          }
          else
          {
            if (!restrictedToDomains.Contains(stackDom))
              continue;
          }
        }
        // Side is judged by one nation taken from the stack, not by every unit's nation.
        if (side != null && !side.contains(stack.getOneNation()))
          continue;
        if (unitsToContain != null && unitsToContain.Count > 0)
        {
          // Counts the listed units found in the stack. With three listed units, AllOptions needs
          // 3, AnyOption at least 1 and NoneOption 0, while InRange with bounds 1 and 2 accepts 1
          // or 2.
          int contains = 0;
          foreach (Unit u in unitsToContain)
          {
            if (stack.contains(u, false))
              contains++;
          }
          switch (unitsToContainOption)
          {
            case ConditionOptionsOperator.AllOptions:
              if (contains != unitsToContain.Count)
                continue;
              break;
            case ConditionOptionsOperator.AnyOption:
              if (contains < 1)
                continue;
              break;
            case ConditionOptionsOperator.InRange:
              if (contains < minUnitsContained || contains > maxUnitsContained)
                continue;
              break;
            case ConditionOptionsOperator.NoneOption:
              if (contains > 0)
                continue;
              break;
            // Any other option value applies no restriction.
            default:
              break;
          }
        }
        int unitCount = stack.unitCount;
        // For example, minSize 2 with maxSize 0 keeps stacks of 2 or more units; a maxSize of 5
        // would also drop stacks of 6 or more.
        if (unitCount < minSize || (maxSize > 0 && unitCount > maxSize))
          continue;
        if (suppliedStacks && !stack.isSupplied())
          continue;
        if (hiddenStacks && !stack.isHidden())
          continue;
        if (stacksSide != null && !stacksSide.contains(stack.getOneNation()))
          continue;

        if (stacksNations != null && stacksNations.Count > 0)
        {
          List<Nation> stackNations = stack.nations;
          // AND needs the stack's nations to match the listed ones with the same count; OR needs
          // at least one shared nation; XOR needs the stack to hold exactly one nation, and that
          // nation must be listed.
          switch (nationsOperator)
          {
            case BinaryOperator.AND:
              if (!sameNations(stacksNations, stackNations))
                continue;
              break;
            case BinaryOperator.OR:
              if (stackNations.All(n => !stacksNations.Contains(n)))
                continue;
              break;
            case BinaryOperator.XOR:
              if (stackNations.Count != 1 || !stacksNations.Contains(stackNations[0]))
                continue;
              break;
            default:
              break;
          }
        }
        if (leaderNationCondition && stacksLeaderNations != null)
        {
          // The leader comes from the stack converted to a UnitStack. A stack with no leader, or
          // whose leader has no nation, fails the condition.
          Unit leader = stack.ToUnitStack().leader(false);
          if (leader == null || leader.Nation == null || !stacksLeaderNations.Contains(leader.Nation))
            continue;
        }
        result.Add(stack);
      }
    }
    return result;
  }

  /// <summary>
  /// Runs stacks with the given side and returns the units from units that lie in any selected
  /// stack, in the order they are found; the input list itself is not modified. Null entries are
  /// ignored. Null is returned when units is null or the stack query gives null.
  /// </summary>
  public List<Unit> removeUnitsOutside(List<Unit> units, RegionController rc, NationSide side)
  {
    if (units == null)
      return null;
    List<Unit> outside = new List<Unit>();
    List<UnitStackList> areaStacks = stacks(rc, side, null);
    if (areaStacks == null)
      return null;
    List<Unit> allUnits = new List<Unit>(units);
    allUnits.RemoveAll(u => u == null);
    for (int i = 0; i < areaStacks.Count; i++)
    {
      // Iterates a snapshot because matched units are removed from allUnits inside the loop; once
      // matched, a unit is not tested against later stacks.
      List<Unit> copys = new List<Unit>(allUnits);
      for (int j = 0; j < copys.Count; j++)
      {
        Unit u = copys[j];
        if (areaStacks[i].contains(u, false))
        {
          allUnits.Remove(u);
          outside.Add(u);
        }
      }
      // Stops early once every unit has been matched.
      if (allUnits.Count == 0)
        break;
    }
    return outside;
  }

  /// <summary>
  /// Works like removeUnitsOutside but on stacks: a stack counts as matched when its first unit
  /// lies in a selected stack.
  /// </summary>
  public List<UnitStackList> removeStacksOutside(List<UnitStackList> stacks_, RegionController rc, NationSide side)
  {
    if (stacks_ == null)
      return null;
    List<UnitStackList> outside = new List<UnitStackList>();
    List<UnitStackList> areaStacks = stacks(rc, side, null);
    if (areaStacks == null)
      return null;
    List<UnitStackList> allStacks = new List<UnitStackList>(stacks_);
    allStacks.RemoveAll(s => s == null);
    for (int i = 0; i < areaStacks.Count; i++)
    {
      List<UnitStackList> copys = new List<UnitStackList>(allStacks);
      for (int j = 0; j < copys.Count; j++)
      {
        UnitStackList stack = copys[j];
        Unit stackUnit = stack.firstUnit;
        if (areaStacks[i].contains(stackUnit, false))
        {
          allStacks.Remove(stack);
          outside.Add(stack);
        }
      }
      if (allStacks.Count == 0)
        break;
    }
    return outside;
  }

  /// <summary>
  /// Scalar criteria keep their current values when a key is absent, and list criteria are replaced
  /// only when their key is present. Returns false only for a null dictionary.
  /// </summary>
  public bool fromDictionary(Dictionary<string, object> parser)
  {
    if (parser == null)
      return false;
    if (parser.ContainsKey("stacksSide"))
    {
      stacksSide = new NationSide(ParserUtil.GetGuid(parser, "stacksSide"));
    }
    minSize = ParserUtil.GetInt32(parser, "minSize", minSize);
    maxSize = ParserUtil.GetInt32(parser, "maxSize", maxSize);
    hiddenStacks = ParserUtil.GetBoolean(parser, "hiddentStacks", hiddenStacks);
    suppliedStacks = ParserUtil.GetBoolean(parser, "suppliedStacks", suppliedStacks);
    leaderNationCondition = ParserUtil.GetBoolean(parser, "leaderNationCondition", leaderNationCondition);

    List<Guid> nationsIds_ = ParserUtil.GetGuidList(parser, "stacksNations");
    if (nationsIds_ != null)
    {
      stacksNations = new List<Nation>();
      for (int i = 0; i < nationsIds_.Count; i++)
      {
        stacksNations.Add(new Nation(nationsIds_[i]));
      }
    }
    // Any BinOp_ prefix is stripped before parsing, so BinOp_OR and OR read alike; the current
    // operator is passed as the fallback.
    nationsOperator = EnumTypes.str2EnumType<BinaryOperator>(ParserUtil.GetString(parser, "nationsOperator", "").Replace("BinOp_", ""), nationsOperator);
    List<String> domains_ = ParserUtil.GetStringList(parser, "restrictedToDomains");
    if (domains_ != null)
    {
      restrictedToDomains = new List<DomainType>();
      for (int i = 0; i < domains_.Count; i++)
      {
        // Entries parsing to None are dropped. If all of them are, the list is empty and stacks
        // applies no domain restriction.
        DomainType dt = EnumTypes.str2EnumType<DomainType>(domains_[i]);
        if (dt != DomainType.None)
          restrictedToDomains.Add(dt);
      }
    }

    // Leader nations are read only when the flag parsed just above is true.
    if (this.leaderNationCondition && parser.ContainsKey("stacksLeaderNations"))
    {
      nationsIds_ = ParserUtil.GetGuidList(parser, "stacksLeaderNations");
      if (nationsIds_ != null)
      {
        stacksLeaderNations = new List<Nation>();
        for (int i = 0; i < nationsIds_.Count; i++)
        {
          stacksLeaderNations.Add(new Nation(nationsIds_[i]));
        }
      }
    }

    // The option and its bounds are read only when a unitsToContain key is present.
    if(parser.ContainsKey("unitsToContain"))
    {
      unitsToContain = Util.createModelListFromDict<Unit>(parser, "unitsToContain", this.unitsToContain);
      this.unitsToContainOption = EnumTypes.str2EnumType<ConditionOptionsOperator>(ParserUtil.GetString(parser, "unitsToContainOption", ""), this.unitsToContainOption);
      this.minUnitsContained = ParserUtil.GetInt32(parser, "minUnitsContained", this.minUnitsContained);
      this.maxUnitsContained = ParserUtil.GetInt32(parser, "maxUnitsContained", this.maxUnitsContained);
    }

    return true;
  }

  /// <summary>
  /// Replaces each id-only model with the scenario's instance and removes list entries the lookups
  /// return null for. A null side lookup leaves stacksSide null, which turns the side filter off.
  /// </summary>
  public void updateIdModels(ScenarioController sc)
  {
    if (stacksSide != null)
      stacksSide = sc.NationSides[stacksSide.id];
    if (stacksNations != null)
    {
      for (int i = 0; i < stacksNations.Count; i++)
        stacksNations[i] = sc.NationSides.nationFor(stacksNations[i].id);
      stacksNations.RemoveAll(e => e == null);
    }
    if (stacksLeaderNations != null)
    {
      for (int i = 0; i < stacksLeaderNations.Count; i++)
        stacksLeaderNations[i] = sc.NationSides.nationFor(stacksLeaderNations[i].id);
      stacksLeaderNations.RemoveAll(e => e == null);
    }
    if(this.unitsToContain != null)
    {
      for (int i = 0; i < this.unitsToContain.Count; i++)
        this.unitsToContain[i] = sc.Units[this.unitsToContain[i].id];
      this.unitsToContain.RemoveAll(e => e == null);
    }
  }

  public override string ToString()
  {
    // Shows counts rather than contents for list criteria; the two unit fields are printed empty.
    return String.Format("[StackSelection: stackWithUnit={0}, stacksSide={1}, stacksNations={2}, nationsOperator={3}, restrictedToDomains={4}, minSize={5}, maxSize={6}, suppliedStacks={7}, hiddenStacks={8}, leaderNationCondition={9}, stacksLeaderNations={10}, withUnit={11}]",
                         "", stacksSide != null ? stacksSide.DisplayName : "", stacksNations != null ? stacksNations.Count.ToString() : "", nationsOperator,
                         restrictedToDomains != null ? restrictedToDomains.Count.ToString() : "", minSize, maxSize, suppliedStacks, hiddenStacks, leaderNationCondition,
                         stacksLeaderNations != null ? stacksLeaderNations.Count.ToString() : "", "");
  }

  /// <summary>
  /// Order-insensitive check: the counts must be equal and every item of l1 must appear in l2.
  /// Duplicates are not counted, so [A, A] and [A, B] compare equal.
  /// </summary>
  protected bool sameNations(List<Nation> l1, List<Nation> l2)
  {
    if (l1 == null || l2 == null)
      return false;
    if (l1.Count != l2.Count)
      return false;
    for (int i = 0; i < l1.Count; i++)
    {
      if (!l2.Contains(l1[i]))
        return false;
    }
    return true;
  }
}
