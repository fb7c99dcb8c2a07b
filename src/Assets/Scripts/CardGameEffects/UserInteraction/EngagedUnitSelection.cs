/*
 * Describes which units a card may target in a battle: the stack side, plus optional lists of
 * roles, categories, domains and nations. fromDictionary fills the lists from parsed data, holding
 * nations as id-only placeholders, so updateIdModels must run to swap in the scenario's Nation
 * objects before filterUnits compares them. filterUnits keeps a unit only if it passes every list
 * that is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class EngagedUnitSelection
{
    public CardPlaySide targetStack;
    public List<UnitRoleType> roles;
    public List<UnitCategoryType> categories;
    public List<DomainType> domains;
    public List<Nation> nations;

    public EngagedUnitSelection()
    {
        targetStack = CardPlaySide.SideSelf;
        // A null list means no restriction on that attribute, whereas an empty list rejects every
        // unit because Contains never matches.
        roles = null;
        categories = null;
        domains = null;
        nations = null;
    }

    public List<Unit> filterUnits(List<Unit> inList)
    {
        var outList = new List<Unit>();
        // A null input yields null rather than an empty list.
        if (inList == null)
            return null;
        Unit u;
        for (int i = 0; i < inList.Count; i++)
        {
            u = inList[i];
            if (roles != null && !roles.Contains(u.Role))
                continue;
            if (categories != null && !categories.Contains(u.Category))
                continue;
            if (nations != null && !nations.Contains(u.Nation))
                continue;
            // The domain test passes if any of the unit's move domains is listed, e.g. domains =
            // [Sea] keeps a unit moving on Land and Sea but drops a Land-only one.
            if (domains != null && u.MoveDomains().All((md) => !domains.Contains(md)))
                continue;
            outList.Add(u);
        }
        return outList;
    }

    public bool fromDictionary(Dictionary<string, object> parser)
    {
        if (parser == null)
            return false;
        targetStack = EnumTypes.str2EnumType<CardPlaySide>(ParserUtil.GetString(parser, "targetStack", ""), CardPlaySide.SideSelf);
        var strList = ParserUtil.GetStringList(parser, "roles", null);
        if (strList != null)
        {
            roles = new List<UnitRoleType>();
            for (int i = 0; i < strList.Count; i++)
            {
                // Unrecognised role names parse to None and are skipped, so the list can end up
                // empty.
                var role = EnumTypes.str2EnumType<UnitRoleType>(strList[i], UnitRoleType.None);
                if (role != UnitRoleType.None)
                    roles.Add(role);
            }
        }
        strList = ParserUtil.GetStringList(parser, "categories", null);
        if (strList != null)
        {
            categories = new List<UnitCategoryType>();
            for (int i = 0; i < strList.Count; i++)
            {
                // Unlike roles and domains, an unrecognised category is not skipped but falls back
                // to Combat.
                var cat = EnumTypes.str2EnumType<UnitCategoryType>(strList[i], UnitCategoryType.Combat);
                categories.Add(cat);
            }
        }
        strList = ParserUtil.GetStringList(parser, "domains", null);
        if (strList != null)
        {
            domains = new List<DomainType>();
            for (int i = 0; i < strList.Count; i++)
            {
                var dom = EnumTypes.str2EnumType<DomainType>(strList[i], DomainType.None);
                if (dom != DomainType.None)
                    domains.Add(dom);
            }
        }
        List<Guid> guidList = ParserUtil.GetGuidList(parser, "nations", null);
        if (guidList != null)
        {
            nations = new List<Nation>();
            for (int i = 0; i < guidList.Count; i++)
                nations.Add(new Nation(guidList[i]));
        }
        return true;
    }

    public void updateIdModels(ScenarioController sc)
    {
        if (nations != null)
        {
            for (int i = 0; i < nations.Count; i++)
                nations[i] = sc.NationSides.nationFor(nations[i].id);
            // Nations whose id finds no match become null and are removed here, so the list can
            // shrink, even to empty, which then rejects every unit.
            nations.RemoveAll((e) => { return e == null; });
        }
    }

    public override string ToString()
    {
        // Lists are shown by element count; an unset list prints as empty text.
        return string.Format("[EngagedUnitSelection: targetStack={0}, roles={1}, categories={2}, domains={3}, nations={4}]",
            targetStack.ToString(),
            roles != null ? roles.Count.ToString() : "",
            categories != null ? categories.Count.ToString() : "",
            domains != null ? domains.Count.ToString() : "",
            nations != null ? nations.Count.ToString() : "");
    }
}
