using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitStackList : IEnumerable, Core.Units.IUnitContainer
{

  protected List<UnitStack> pStacks { get; set; }

  public UnitStackList()
  {
    pStacks = new List<UnitStack>();
  }

  /// <summary>
  /// Creates a new UnitStackList that holds references to the UnitStacks in the given UnitStackList.
  /// </summary>
  public UnitStackList(UnitStackList stacks)
  {
    pStacks = new List<UnitStack>();
    addStack(stacks);
  }

  public UnitStackList(UnitStack stack)
  {
    pStacks = new List<UnitStack>();
    addStack(stack);
  }

  /// <summary>
  /// Keeps the given stack instances as they are, while the addStack overloads wrap each stack in a
  /// new UnitStack.
  /// </summary>
  public UnitStackList(IEnumerable<UnitStack> stacks)
  {
    if (stacks == null)
      pStacks = new List<UnitStack>();
    else
      pStacks = new List<UnitStack>(stacks);
  }

  /// <summary>
  /// Create a meta stack (stack of UnitStacks) filled with references to all the UnitStacks from the given collection of UnitStackLists.
  /// </summary>
  public UnitStackList(IEnumerable<UnitStackList> stacks)
  {
    pStacks = new List<UnitStack>();
    if (stacks != null)
    {
      pStacks = new List<UnitStack>();
      foreach (UnitStackList stack in stacks)
        addStack(stack);
    }
  }

  public UnitStackList(List<RegionAnchorUnit> anchors)
  {
    pStacks = new List<UnitStack>();

    if (ListUtil.isNotEmpty(anchors))
    {
      int count = anchors.Count;
      UnitStack us;
      for (int i = 0; i < count; ++i)
      {
        // Anchors that are null or whose toStack is null are skipped, so the stack count can be
        // less than anchors.Count.
        us = anchors[i]?.toStack;
        if (us != null)
          pStacks.Add(us);
      }
    }
  }

  /// <summary>
  /// Returns the number of UnitStacks in 'this'.
  /// </summary>
  public int stackCount
  {
    get
    {
      if (pStacks != null)
        return pStacks.Count;

      return 0;
    }
  }

  public void shuffle()
  {
    List<UnitStack> list = pStacks;
    if (list == null)
      return;

    // Reorders the stacks in place, so indexes obtained earlier no longer match.
    list.shuffle();
  }

  /// <summary>
  /// Returns a boolean indicating whether all UnitStacks in 'this' have the same main move domain,
  /// whereas empty UnitStacks are ignored. A UnitStack with DomainType.None as main move domain
  /// makes the result false.
  /// </summary>
  public bool hasHomogeneousMoveDomain()
  {
    // An empty list gives false, but a list holding only empty stacks gives true because the loop
    // skips every stack. In that case mainMoveDomain still returns DomainType.None.
    int count = stackCount;
    if (count == 0)
      return false;

    // DomainType.None marks "no domain seen yet". This is unambiguous because a stack whose domain
    // is None returns false before reaching this check.
    DomainType principalDomain = DomainType.None;
    DomainType currentDomain;
    for (int i = 0; i < count; ++i)
    {
      if (!Util.isNullOrEmpty(this[i]))
      {
        currentDomain = this[i].mainMoveDomain;
        if (currentDomain == DomainType.None)
          return false;

        if (principalDomain == DomainType.None)
          principalDomain = currentDomain;

        else if (currentDomain != principalDomain)
          return false;
      }
    }

    return true;
  }

  /// <summary>
  /// In case all UnitStacks in 'this' have the same move domain this methods returns that
  /// domain otherwise it returns DomainType.None.
  /// </summary>
  public DomainType mainMoveDomain
  {
    get
    {
      if (!hasHomogeneousMoveDomain())
        return DomainType.None;

      int count = stackCount;
      for (int i = 0; i < count; ++i)
      {
        if (!Util.isNullOrEmpty(this[i]))
          return this[i].mainMoveDomain;
      }

      return DomainType.None;
    }
  }

  /// <summary>
  /// Returns the number of Units in 'this'.
  /// </summary>
  public int unitCount
  {
    get
    {
      int stackCount = this.stackCount;
      int total = 0;

      // Expects no null entries, since each stack's count is read directly. The same holds for
      // most loops below that index pStacks or this[j] without a null check.
      for (int i = 0; i < stackCount; ++i)
        total += pStacks[i].count;

      return total;
    }
  }

  /// <summary>
  /// Returns the number of Units with the given move domain.
  /// </summary>
  public int CountAllUnits(DomainType domain)
  {
    int stackCount = this.stackCount;
    int total = 0;

    for (int i = 0; i < stackCount; ++i)
      total += pStacks[i].CountAllUnits(domain);

    return total;
  }

  public int countFor(UnitCategoryType category)
  {
    int result = 0;
    for (int i = 0; i < stackCount; ++i)
      result += pStacks[i].countFor(category);

    return result;
  }

  public UnitStack stackAtIndex(int index)
  {
    if (index >= stackCount || index < 0)
      return null;

    return pStacks[index];
  }

  /// <summary>
  /// Walks through all stacks and returns the first Nation instance it finds,
  /// or null if non is available.
  /// </summary>
  public Nation getOneNation()
  {
    // Returns the nation of the first non-null stack that has one.
    if (stackCount == 0)
      return null;

    for (int i = 0; i < stackCount; i++)
    {
      if (pStacks[i] != null && pStacks[i].getOneNation() != null)
        return pStacks[i].getOneNation();
    }

    return null;
  }

  public static UnitStackList GetStrongestUnits(UnitStackList list, float threshold)
  {
    UnitStackList result = new UnitStackList();

    if (list == null)
      return result;

    foreach (UnitStack stack in list)
    {
      // Keeps a unit when its current steps reach at least the given fraction of its maximum, e.g.
      // threshold 0.5 with StepsMax 4 keeps units with StepsCurrent 2 or more. Stacks left with no
      // such unit are dropped, so the result may have fewer stacks than the input.
      UnitStack subList = stack.NewStackWith((u) =>
      { return u.StepsCurrent >= threshold * u.StepsMax; });

      if (subList.isNotEmpty())
        result.addStack(subList);
    }

    return result;
  }

  /// <summary>
  /// Returns a dynamic unordered List with the Nations that are represented in 'this'.
  /// If 'this' contains reinforcements from two or more Nation the List contains them all.
  /// So this method can be used to check if the Units from 'this' have the same Nation.
  /// </summary>
  public List<Nation> nations
  {
    get
    {
      List<Nation> nations = new List<Nation>();

      for (int i = 0; i < stackCount; ++i)
      {
        UnitStack stack = this[i];
        if (stack != null)
        {
          List<Nation> nesByStack = stack.nations;

          // Keeps each nation once, in order of first appearance.
          for (int j = 0; j < nesByStack.Count; ++j)
          {
            if (!nations.Contains(nesByStack[j]))
              nations.Add(nesByStack[j]);
          }
        }
      }

      return nations;
    }
  }

  /// <summary>
  /// Treats 'this' as an array and returns the stack at the given index or null
  /// if the index falls out of bounds.
  /// </summary>
  public UnitStack this[int index]
  {
    get
    {
      if (index >= stackCount || index < 0)
        return null;

      return pStacks[index];
    }
  }

  /// <summary>
  /// Iterate through all UnitStacks and return the first Unit that isn't null.
  /// Return null otherwise.
  /// </summary>
  public Unit firstUnit
  {
    get
    {
      // Skips null stacks and null units inside a stack.
      for (int i = 0; i < pStacks.Count; ++i)
      {
        UnitStack us = pStacks[i];
        if (us != null && us.count > 0)
        {
          for (int j = 0; j < us.count; ++j)
          {
            if (us[j] != null)
              return us[j];
          }
        }
      }

      return null;
    }
  }

  public void setLastMovementPath(RegionList regions)
  {
    if (pStacks == null)
      return;

    // i holds the stack count, captured once before the loop.
    for (int i = stackCount, j = 0; j < i; ++j)
      pStacks[j].addLastMovementPath(regions);
  }

  /// <summary>
  /// Returns the last movement path from the stack at the given index.
  /// </summary>
  public RegionList lastMovementPath(int stackIndex)
  {
    // Returns null when the list is empty or the index is past the end.
    if (stackCount == 0 || stackIndex >= stackCount)
      return null;

    return pStacks[stackIndex].lastMovementPath;
  }

  /// <summary>
  /// Returns true if each Unit in 'stack' is contained by 'this'.
  /// </summary>
  public bool contains(UnitStack stack, bool includeTransported = false)
  {
    // A null or empty stack gives false rather than true. Each unit may be found in a different
    // stack of this list.
    if (pStacks == null || stack.isNullOrEmpty())
      return false;

    for (int i = stack.count, j = 0; j < i; ++j)
    {
      if (!this.contains(stack[j], includeTransported))
        return false;
    }

    return true;
  }

  /// <summary>
  /// Returns true if the UnitStack list contains the passed unit.
  /// </summary>
  public bool contains(Unit unit, bool includeTransported = false)
  {
    for (int i = stackCount, j = 0; j < i; ++j)
    {
      if (pStacks[j].contains(unit, includeTransported))
        return true;
    }

    return false;
  }

  public void Clear()
  {
    if (pStacks != null)
      pStacks.Clear();
  }

  /// <summary>
  /// Adds a new UnitStack created from the passed stack and returns it.
  /// </summary>
  public UnitStack addStack(UnitStack stack)
  {
    UnitStack result = new UnitStack(stack);
    pStacks.Add(result);
    return result;
  }

  public UnitStack addUnit(Unit unit)
  {
    UnitStack result = new UnitStack(unit);
    pStacks.Add(result);
    return result;
  }

  /// <summary>
  /// Adds the UnitStacks of the given UnitStackList.
  /// </summary>
  public void addStack(UnitStackList stack)
  {
    // Adds nothing for a null or empty list.
    if (Util.isNullOrEmpty(stack))
      return;

    for (int i = stack.stackCount, j = 0; j < i; ++j)
      pStacks.Add(new UnitStack(stack[j]));
  }

  /// <summary>
  /// Adds an UnitStack array.
  /// </summary>
  public void addStack(UnitStack[] stacks)
  {
    if (stacks == null)
      return;

    for (int i = stacks.Length, j = 0; j < i; ++j)
      pStacks.Add(new UnitStack(stacks[j]));
  }

  /// <summary>
  /// Replaces every stack with a single stack.
  /// </summary>
  public void setStack(UnitStack stack)
  {
    pStacks.Clear();
    pStacks.Add(new UnitStack(stack));
  }

  /// <summary>
  /// Removes the equal Units from all holding stacks.
  /// Stacks that become empty are removed afterwards.
  /// </summary>
  public void removeStack(UnitStack units)
  {
    if (units == null)
      return;

    // Empty stacks stay in place while the loop runs so the indexes stay valid. They are all
    // removed in one pass afterwards. Each unit is removed from every stack, not just the first
    // one holding it.
    int stackCount = this.stackCount;

    Unit u = null;
    for (int i = units.count - 1; i >= 0; --i)
    {
      u = units[i];
      for (int j = 0; j < stackCount; ++j)
        this[j].remove(u);

      stackCount = this.stackCount;
    }

    removeEmptyStacks();
  }

  /// <summary>
  /// Removes all UnitStacks that are empty.
  /// </summary>
  public void removeEmptyStacks()
  {
    // Expects no null entries, since count is read on each stack.
    pStacks.RemoveAll((s) => s.count == 0);
  }

  public void removeAll(Predicate<UnitStack> predicate)
  {
    if (predicate == null)
      return;

    pStacks.RemoveAll(predicate);
  }

  /// <summary>
  /// Creates a new UnitStack with only the Units that were in the list, regardless the stack,
  /// that have the given main move domain.
  /// </summary>
  public UnitStack withMoveDomain(DomainType domain)
  {
    // All matching units go into one UnitStack, so stack boundaries are lost.
    // withoutMainMoveDomain and withoutBunker return a UnitStackList with one stack per source
    // stack instead.
    UnitStack result = new UnitStack();
    UnitStack stackResult = null;

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      stackResult = this[j].withMoveDomain(domain);
      if (!Util.isNullOrEmpty(stackResult))
        result.AddStack(stackResult);
    }

    return result;
  }

  public UnitStack withMainMoveDomain(DomainType firstDomain, params DomainType[] _domains)
  {
    UnitStack result = new UnitStack();
    UnitStack stackResult = null;

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      stackResult = this[j].withMainMoveDomain(firstDomain, _domains);
      if (!Util.isNullOrEmpty(stackResult))
        result.AddStack(stackResult);
    }

    return result;
  }

  public UnitStackList withoutMainMoveDomain(params DomainType[] domain)
  {
    UnitStackList result = new UnitStackList();
    UnitStack stackResult = null;

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      stackResult = this[j].withoutMainMoveDomain(domain);
      if (!Util.isNullOrEmpty(stackResult))
        result.addStack(stackResult);
    }

    return result;
  }

  public UnitStackList withoutBunker()
  {
    UnitStackList result = new UnitStackList();
    UnitStack stackResult = null;

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      stackResult = this[j].withoutBunker();
      if (!Util.isNullOrEmpty(stackResult))
        result.addStack(stackResult);
    }

    return result;
  }

  public UnitStack withOnlyMoveDomain(DomainType domain)
  {
    UnitStack result = new UnitStack();
    UnitStack stackResult = null;

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      stackResult = this[j].withOnlyMoveDomain(domain);
      if (!Util.isNullOrEmpty(stackResult))
        result.AddStack(stackResult);
    }

    return result;
  }

  public UnitStack withSide(NationSide side)
  {
    UnitStack result = new UnitStack();
    UnitStack stackResult = null;

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      stackResult = this[j].withSide(side);
      if (!Util.isNullOrEmpty(stackResult))
        result.AddStack(stackResult);
    }

    return result;
  }

  public UnitStack withoutSide(NationSide side)
  {
    UnitStack result = new UnitStack();
    UnitStack stackResult = null;

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      stackResult = this[j].withoutSide(side);
      if (!Util.isNullOrEmpty(stackResult))
        result.AddStack(stackResult);
    }

    return result;
  }

  public UnitStackList listWithSide(NationSide side)
  {
    UnitStackList result = new UnitStackList();
    UnitStack stack;

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      stack = this[j];
      // A stack's side is judged by the single nation getOneNation returns for it. Null stacks are
      // skipped.
      if (stack != null && side.nations.Contains(stack.getOneNation()))
        result.addStack(stack);
    }

    return result;
  }

  /// <summary>
  /// Creates a new UnitStack with the Units of all those UnitStacks in this UnitStackList
  /// that contain Units of the given combat domain.
  /// </summary>
  public UnitStack withCombatDomain(DomainType domain)
  {
    // When any unit of a stack has the combat domain, the whole stack is added, including its
    // units of other domains. All matches are merged into one UnitStack.
    UnitStack us = new UnitStack();

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      if (!(this[j].withCombatDomain(domain).isEmpty))
        us.AddStack(this[j]);
    }

    return us;
  }

  public UnitStack withCombatDomain(DomainType domain, bool canFight)
  {
    UnitStack us = new UnitStack();

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      if (!(this[j].withCombatDomain(domain, canFight).isEmpty))
        us.AddStack(this[j]);
    }

    return us;
  }

  public UnitStack leadersInCombatDomain(DomainType domain)
  {
    UnitStack us = new UnitStack();

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      if (!(this[j].leadersInCombatDomain(domain).isEmpty))
        us.AddStack(this[j]);
    }

    return us;
  }

  /// <summary>
  /// Creates a new UnitStackList with the stacks of the list that have the given move domain.
  /// </summary>
  public UnitStackList stacksWithMoveDomain(DomainType domain)
  {
    UnitStackList unitStacks = new UnitStackList();

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      if (this[j].hasMoveDomain(domain))
        unitStacks.addStack(this[j]);
    }

    return unitStacks;
  }

  public UnitStackList stacksWithSide(NationSide side)
  {
    UnitStackList unitStacks = new UnitStackList();

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      if (side.contains(this[j].getOneNation()))
        unitStacks.addStack(this[j]);
    }

    return unitStacks;
  }

  /// <summary>
  /// Returns the UnitStack in the list that contains the most Units.
  /// In case all stacks are empty the first one is returned.
  /// The passed domain type filters out the stacks that are not relevant.
  /// </summary>
  public UnitStack biggestStack(DomainType moveDomain)
  {
    // Returns null when no stack has the move domain, because the filtered list is then empty.
    return stacksWithMoveDomain(moveDomain).biggestStack();
  }

  /// <summary>
  /// Returns the UnitStack in the list that contains the most Units.
  /// </summary>
  public UnitStack biggestStack()
  {
    if (stackCount == 0)
      return null;

    UnitStack us = this[0];
    for (int i = 1; i < stackCount; ++i)
    {
      // The strict comparison keeps the earliest of equally large stacks; sizes 3, 5, 5 return the
      // stack at index 1.
      if (this[i].count > us.count)
        us = this[i];
    }

    return us;
  }

  public void setPoolStatus(UnitController uc, UnitStatusType status)
  {
    for (int i = stackCount, j = 0; j < i; ++j)
      this[j].setPoolStatus(uc, status);
  }

  public void fusion()
  {
    int count = stackCount;

    if (count == 0)
      return;

    UnitStack us = new UnitStack();
    // Merges all units into one stack and replaces the list with it. An empty list is left
    // unchanged.
    for (int i = 0; i < count; ++i)
      us.AddStack(this[i]);

    setStack(us);
  }

  public UnitStack ToUnitStack()
  {
    int count = stackCount;

    UnitStack result = new UnitStack();

    for (int i = 0; i < count; ++i)
      result.AddStack(this[i]);

    return result;
  }

  public List<Unit> ToUnitList()
  {
    int count = stackCount;
    List<Unit> result = new List<Unit>();

    for (int i = 0; i < count; ++i)
      result.AddRange(this[i].ToList());

    return result;
  }

  /// <summary>
  /// An empty list counts as supplied, and null stacks are ignored. isHidden follows the same rule.
  /// </summary>
  public bool isSupplied()
  {
    for (int i = 0; i < stackCount; ++i)
    {
      if (this[i] != null && !this[i].isSupplied())
        return false;
    }

    return true;
  }

  public bool isHidden()
  {
    for (int i = 0; i < stackCount; ++i)
    {
      if (this[i] != null && !this[i].isHidden())
        return false;
    }

    return true;
  }

  public void setHidden(bool state)
  {
    for (int i = 0; i < stackCount; ++i)
    {
      if (this[i] != null)
        this[i].setHidden(state);
    }
  }

  public List<DomainType> commonMoveDomains()
  {
    // Domains are computed over all units merged into one stack, regardless of which stack held
    // them.
    UnitStack us = ToUnitStack();
    if (us != null)
      return us.commonMoveDomains();

    return null;
  }

  public UnitStack supply()
  {
    UnitStack result = new UnitStack();
    UnitStack resultSupply = null;

    for (int i = stackCount, j = 0; j < i; ++j)
    {
      resultSupply = this[j].supply();
      if (!Util.isNullOrEmpty(resultSupply))
        result.AddStack(resultSupply);
    }

    return result;
  }

  public bool hasDead()
  {
    for (int i = stackCount, j = 0; j < i; ++j)
    {
      if (this[j].hasDead())
        return true;
    }

    return false;
  }

  public void removeDeadUnits(UnitController uc)
  {
    for (int i = stackCount, j = 0; j < i; ++j)
      this[j].removeDeadUnits(uc);
  }

  public void clearEnemyUnits(UnitController uc, NationSide ownSide)
  {
    for (int i = stackCount, j = 0; j < i; ++j)
      this[j].clearEnemyUnits(uc, ownSide);
  }

  /// <summary>
  /// Returns true if the Unit was removed.
  /// </summary>
  public bool removeUnit(Unit unit)
  {
    int count = stackCount;

    if (count == 0)
      return false;

    for (int i = 0; i < count; ++i)
    {
      // Stops at the first stack that reports a removal, so a unit held by several stacks is
      // removed only once.
      if (this[i].remove(unit))
        return true;
    }

    return false;
  }

  public void resetPanics()
  {
    int count = stackCount;
    if (count == 0)
      return;

    for (int i = 0; i < count; ++i)
      pStacks[i].resetPanics();
  }

  public bool hasConvertibleUnits(bool onMap = true)
  {
    UnitStack us = ToUnitStack().convertibleUnits();
    // With onMap set, only convertible units with status On_Map count.
    if (onMap)
      us = us.withStatus(UnitStatusType.On_Map);

    return us.count > 0;
  }

  /// <summary>
  /// Returns the UnitStacks this UnitStackList contains grouped by the main move domain.
  /// </summary>
  public Dictionary<DomainType, UnitStackList> groupByMainMoveDomain()
  {
    // Returns null, not an empty dictionary, when the list has no stacks.
    if (stackCount == 0)
      return null;

    Dictionary<DomainType, UnitStackList> result = new Dictionary<DomainType, UnitStackList>();
    for (int i = stackCount, j = 0; j < i; ++j)
    {
      // Each stack is grouped by its own mainMoveDomain as a whole and is never split by unit.
      if (!result.ContainsKey(this[j].mainMoveDomain))
        result[this[j].mainMoveDomain] = new UnitStackList();

      result[this[j].mainMoveDomain].addStack(this[j]);
    }

    return result;
  }

  /// <summary>
  /// Builds one list of unit id strings per stack and skips empty stacks. This is the shape
  /// fromStringList reads back.
  /// </summary>
  public List<object> toStringList()
  {
    List<object> list = new List<object>(stackCount);
    List<string> entry = null;
    UnitStack stack = null;
    int count = stackCount;
    int cc = 0;
    for (int i = 0; i < count; ++i)
    {
      stack = this[i];
      cc = stack.count;
      if (cc == 0)
        continue;

      entry = new List<string>(cc);
      for (int j = 0; j < cc; ++j)
        entry.Add(stack[j].id.ToString());

      list.Add(entry);
    }

    return list;
  }

  /// <summary>
  /// Returns a List with all UnitStacks in 'this'.
  /// </summary>
  public List<UnitStack> ToList()
  {
    // Always returns a new list, so callers can change it without affecting this list.
    if (!pStacks.isNotEmpty())
      return new List<UnitStack>();

    return new List<UnitStack>(pStacks);
  }

  /// <summary>
  /// Creates a new UnitStack for each entry of the list parameter and adds it to 'this'.
  /// Returns false if the list is null.
  /// </summary>
  public bool fromStringList(List<object> list)
  {
    if (list == null)
      return false;

    List<object> entry = null;
    UnitStack stack = null;

    int count = list.Count;
    int cc = 0;
    Guid guid;
    for (int i = 0; i < count; ++i)
    {
      // Entries that are not List<object> are skipped.
      entry = list[i] as List<object>;
      if (entry != null)
      {
        cc = entry.Count;
        if (cc == 0)
          continue;

        stack = new UnitStack();
        for (int j = 0; j < cc; ++j)
        {
          // The Guid constructor throws on null or malformed text, so such ids are skipped and the
          // rest of the entry is still read.
          try { guid = new Guid(entry[j] as string); }
          catch { continue; }

          // Only the id is restored; each unit is built from its Guid alone.
          stack.addUnit(new Unit(guid));
        }

        addStack(stack);
      }
    }

    return true;
  }

  public override string ToString()
  {
    return string.Format("[UnitStackList: stackCount={0}, mainMoveDomain={1}, nation={2}, nations={3}, firstUnit={4}, unitCount={5}]", stackCount, mainMoveDomain, getOneNation(), nations, firstUnit, unitCount);
  }

  #region IEnumerable implementation

  public IEnumerator GetEnumerator()
  {
    // Enumerates the stacks as stored, including any null entries. foreach over this list casts
    // each item to the declared loop type.
    return ((IEnumerable)pStacks).GetEnumerator();
  }
  #endregion
}

public static class UnitStackUtil
{
  /// <summary>
  /// A null sequence gives null rather than an empty stack.
  /// </summary>
  public static UnitStack ToStack(this System.Linq.IOrderedEnumerable<Unit> units)
  {
    if (units == null)
      return null;

    return new UnitStack(units.ToList());
  }
}
