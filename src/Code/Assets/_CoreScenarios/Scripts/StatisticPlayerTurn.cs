/*
 * Records what happened during one player's turn: the income breakdown, units hit and killed,
 * battles and sieges, and an end-of-turn snapshot. The snapshot holds who owns which regions and
 * structures, each player's treasury and victory points, and the tension index. During play the
 * add and set methods fill the record, and addStatisticsEndTurn takes the snapshot from a
 * ScenarioController; the query methods then filter the stored battles and sieges. toDictionary
 * and fromDictionary convert the record to and from nested string-keyed dictionaries. After
 * loading, updateIdModels should be called so stored battles and sieges link to the scenario's
 * objects; collections stay null until first used.
 */
using System;
using System.Collections.Generic;

public class StatisticPlayerTurn
{
    /// <summary>
    /// Position of this player within the turn, set by the constructor or read from the
    /// "orderInTurn" key, where a missing key gives -1.
    /// </summary>
    public int orderInTurn { get; protected set; }
    /// <summary>
    /// Acumulated turn Income
    /// </summary>
    public StatisticIncomeDetails incomeDetails { get; protected set; }

    /// <summary>
    /// Builds a new list on each call, empty rather than null when nothing was recorded, so callers
    /// can change the result without touching the stored hits.
    /// </summary>
    public List<UnitDamageInfo> unitHits
    {
        get
        {
            if (pHitUnits != null)
                return new List<UnitDamageInfo>(pHitUnits);

            return new List<UnitDamageInfo>();
        }
    }

    /// <summary>
    /// Same copy behaviour as unitHits: a fresh list each call, empty when no deaths were recorded.
    /// </summary>
    public List<UnitDeathInfo> unitDeaths
    {
        get
        {
            if (pDeadUnits != null)
                return new List<UnitDeathInfo>(pDeadUnits);

            return new List<UnitDeathInfo>();
        }
    }

    /// <summary>
    /// int.MinValue means no tension index was recorded for this turn, and toDictionary then leaves
    /// out the "ti" key.
    /// </summary>
    public int endTurnTensionIndex { get { return pEndTurnTensionIndex; } }
    /// <summary>
    /// Null, not an empty dictionary, when no snapshot exists. The copy is shallow: it maps player
    /// ids to lists of region ids, and those inner lists are the stored ones, so editing them
    /// changes the snapshot.
    /// </summary>
    public Dictionary<System.Guid, List<System.Guid>> regionOwners { get { if (pEndTurnRegionOwners != null) return new Dictionary<System.Guid, List<System.Guid>>(pEndTurnRegionOwners); return null; } }
    /// <summary>
    /// Same shape and copy behaviour as regionOwners, mapping player ids to the ids of the
    /// structures they own.
    /// </summary>
    public Dictionary<System.Guid, List<System.Guid>> structureOwners { get { if (pEndTurnStructureOwners != null) return new Dictionary<System.Guid, List<System.Guid>>(pEndTurnStructureOwners); return null; } }

    /// <summary>
    /// Looks the snapshot up by player.id and returns a new BasicResources built from it, or null
    /// when no snapshot was taken or that player has no entry.
    /// </summary>
    public BasicResources endTurnBasicResources(Player player)
    {
        if (DictionaryUtil.isNullOrEmpty<System.Guid, BasicResources>(pEndTurnResources) || !pEndTurnResources.ContainsKey(player.id))
            return null;
        return new BasicResources(pEndTurnResources[player.id]);
    }

    /// <summary>
    /// Keyed by player id; filled by addStatisticsEndTurn or fromDictionary and null until then.
    /// </summary>
    protected Dictionary<System.Guid, List<System.Guid>> pEndTurnRegionOwners;
    protected Dictionary<System.Guid, List<System.Guid>> pEndTurnStructureOwners;
    /// <summary>
    /// Treasury and victory points per player id as of the end-of-turn snapshot.
    /// </summary>
    protected Dictionary<System.Guid, BasicResources> pEndTurnResources;
    protected int pEndTurnTensionIndex;
    protected List<UnitDamageInfo> pHitUnits;
    protected List<UnitDeathInfo> pDeadUnits;
    /// <summary>
    /// Kept in the order added; statisticBattleLast relies on the last entry being the most recent.
    /// </summary>
    protected List<StatisticBattle> pBattleStats;
    protected List<StatisticSiege> pSiegeStats;

    public StatisticPlayerTurn(int order)
    {
        orderInTurn = order;
        // Starts with every income part at zero, a multiplier of 1.0 and the actual-value flag
        // false, so toDictionary skips income until setActualValue(true) or setStatisticIncome
        // supplies a flagged value.
        incomeDetails = new StatisticIncomeDetails(0, 0, 0, 0, 0, 1.0F, false);
        pEndTurnRegionOwners = null;
        pEndTurnStructureOwners = null;
        pEndTurnResources = null;
        pEndTurnTensionIndex = int.MinValue;

        pDeadUnits = null;
        pSiegeStats = null;
        pBattleStats = null;
    }

    /// <summary>
    /// Each setter rebuilds incomeDetails with one field replaced and the rest copied from the
    /// current value, so they can be called in any order without losing the other parts.
    /// </summary>
    public void setIncomeTreasuryBase(int value)   { incomeDetails = new StatisticIncomeDetails(value, incomeDetails.structuresIncome, incomeDetails.regionsIncome, incomeDetails.cardsIncome, incomeDetails.scenarioIncome, incomeDetails.multiplier, incomeDetails.isActualValue); }
    public void setStructuresIncome(int value)     { incomeDetails = new StatisticIncomeDetails(incomeDetails.baseTreasury, value, incomeDetails.regionsIncome, incomeDetails.cardsIncome, incomeDetails.scenarioIncome, incomeDetails.multiplier, incomeDetails.isActualValue); }
    public void setRegionsIncome(int value)        { incomeDetails = new StatisticIncomeDetails(incomeDetails.baseTreasury, incomeDetails.structuresIncome, value, incomeDetails.cardsIncome, incomeDetails.scenarioIncome, incomeDetails.multiplier, incomeDetails.isActualValue); }
    public void setCardsIncome(int value)          { incomeDetails = new StatisticIncomeDetails(incomeDetails.baseTreasury, incomeDetails.structuresIncome, incomeDetails.regionsIncome, value, incomeDetails.scenarioIncome, incomeDetails.multiplier, incomeDetails.isActualValue); }
    public void setScenarioIncome(int value)       { incomeDetails = new StatisticIncomeDetails(incomeDetails.baseTreasury, incomeDetails.structuresIncome, incomeDetails.regionsIncome, incomeDetails.cardsIncome, value, incomeDetails.multiplier, incomeDetails.isActualValue); }
    public void setMutliplier(float value)         { incomeDetails = new StatisticIncomeDetails(incomeDetails.baseTreasury, incomeDetails.structuresIncome, incomeDetails.regionsIncome, incomeDetails.cardsIncome, incomeDetails.scenarioIncome, value, incomeDetails.isActualValue); }
    public void setActualValue(bool value)         { incomeDetails = new StatisticIncomeDetails(incomeDetails.baseTreasury, incomeDetails.structuresIncome, incomeDetails.regionsIncome, incomeDetails.cardsIncome, incomeDetails.scenarioIncome, incomeDetails.multiplier, value); }
    public void setStatisticIncome(StatisticIncomeDetails statIncome) { incomeDetails = statIncome; }
    /// <summary>
    /// Creates the list on first use; the same info added twice is kept as two entries.
    /// </summary>
    public void addHitUnit(UnitDamageInfo damageInfo)
    {
        if (pHitUnits == null)
            pHitUnits = new List<UnitDamageInfo>();
        pHitUnits.Add(damageInfo);
    }

    public void addDeadUnit(UnitDeathInfo deathInfo)
    {
        if (pDeadUnits == null)
            pDeadUnits = new List<UnitDeathInfo>();
        pDeadUnits.Add(deathInfo);
    }

    public void addStatisticBattle(StatisticBattle statBattle)
    {
        if (pBattleStats == null)
            pBattleStats = new List<StatisticBattle>();
        pBattleStats.Add(statBattle);
    }

    public void addStatisticSiege(StatisticSiege statSiege)
    {
        if (pSiegeStats == null)
            pSiegeStats = new List<StatisticSiege>();
        pSiegeStats.Add(statSiege);
    }

    /// <summary>
    /// Takes the end-of-turn snapshot from the scenario. Each call replaces the ownership and
    /// resource dictionaries with fresh ones, while a null scenario leaves everything unchanged.
    /// </summary>
    public void addStatisticsEndTurn(ScenarioController sc)
    {
        if (sc == null)
            return;

        int loop = sc.Regions.count;
        Region region;
        pEndTurnRegionOwners = new Dictionary<System.Guid, List<System.Guid>>();
        for (int i = 0; i < loop; i++)
        {
            region = sc.Regions[i];
            if (region == null)
                continue;
            // Regions whose nation side resolves to no player are skipped, so they appear under no
            // owner.
            var player = sc.Players.with(region.nationSide);
            if (player == null)
                continue;

            // Groups region ids under the owning player's id; for example, two regions held by one
            // player give one key with a two-item list.
            if (!pEndTurnRegionOwners.ContainsKey(player.id))
                pEndTurnRegionOwners[player.id] = new List<System.Guid>();
            pEndTurnRegionOwners[player.id].Add(region.id);
        }

        loop = sc.Structures.count;
        pEndTurnStructureOwners = new Dictionary<System.Guid, List<System.Guid>>();
        Structure structure;
        for (int i = 0; i < loop; i++)
        {
            structure = sc.Structures[i];
            if (structure == null)
                continue;
            var player = sc.Players.with(structure.Nation);
            if (player == null)
                continue;

            if (!pEndTurnStructureOwners.ContainsKey(player.id))
                pEndTurnStructureOwners[player.id] = new List<System.Guid>();
            pEndTurnStructureOwners[player.id].Add(structure.id);
        }


        loop = sc.Players.count;
        pEndTurnResources = new Dictionary<System.Guid, BasicResources>();
        Player p;
        for (int i = 0; i < loop; i++)
        {
            p = sc.Players[i];
            // Stores each player's treasury and victory points as of this call, keyed by player
            // id.
            if (p != null)
                pEndTurnResources[p.id] = new BasicResources(p.treasury, p.victoryPoints);
        }

        // When the scenario does not use a tension index, the field keeps its earlier value, which
        // is int.MinValue unless it was set before.
        if (sc.Current.usesTensionIndex)
            pEndTurnTensionIndex = sc.Current.tensionIndex;
    }

    /// <summary>
    /// Most recently added battle, or null when none was recorded.
    /// </summary>
    public StatisticBattle statisticBattleLast()
    {
        if (ListUtil.isNullOrEmpty(pBattleStats))
            return null;
        return pBattleStats[pBattleStats.Count - 1];
    }
    /// <summary>
    /// Returns a new list of the battles that pass both filters. DomainType.All accepts any domain
    /// and a null opponent accepts any sides. With an opponent, a battle is kept when that
    /// opponent's nation side is the attacker or the defender; for example, opponent side X keeps a
    /// battle of Y against X but drops Y against Z.
    /// </summary>
    public List<StatisticBattle> statisticBattle(DomainType domain, Player opponent = null)
    {
        List<StatisticBattle> temp = new List<StatisticBattle>();
        int loop = pBattleStats == null ? 0 : pBattleStats.Count;
        StatisticBattle statBattle;
        for (int i = 0; i < loop; i++)
        {
            statBattle = pBattleStats[i];
            if (statBattle == null) continue;
            if (opponent != null) {
                if (statBattle.attacker != opponent.nationSide && statBattle.defender != opponent.nationSide)
                    continue;
            }
            if (domain != DomainType.All && statBattle.domain != domain) continue;
            temp.Add(statBattle);
        }
        return temp;
    }
    public StatisticBattle statisticBattleLast(Region region)
    {
        if (pBattleStats == null) return null;
        int loop = pBattleStats.Count;
        StatisticBattle statBattle = null;

        // Scans from the end so the newest battle in that region is found first; null entries are
        // skipped.
        for (int i = loop - 1; i >= 0; i--)
        {
            statBattle = pBattleStats[i];
            if (statBattle == null)
                continue;
            if (statBattle.region != region)
                continue;
            return statBattle; //found 
        }
        return null;
    }
    /// <summary>
    /// Without a besieged player, the stored list itself is returned rather than a copy, and it is
    /// null when no siege was recorded. With one, a new list holds only the sieges whose defender
    /// is that player's nation side.
    /// </summary>
    public List<StatisticSiege> statisticSiege(Player besieged = null)
    {
        if (besieged == null) return pSiegeStats;
        var temp = new List<StatisticSiege>();
        int loop = pSiegeStats == null ? 0 : pSiegeStats.Count;
        StatisticSiege siegeStat;
        for (int i = 0; i < loop; i++)
        {
            siegeStat = pSiegeStats[i];
            if (siegeStat == null) continue;

            if (besieged == null || siegeStat.defender == besieged.nationSide)
                temp.Add(siegeStat);
        }
        return temp;
    }
    /// <summary>
    /// Scans in insertion order and returns the first siege in the region whose defender matches,
    /// so the oldest match wins, unlike statisticBattleLast, which returns the newest.
    /// </summary>
    public StatisticSiege statisticSiege(Region region, Player besieged = null)
    {
        if (ListUtil.isNullOrEmpty(pSiegeStats))
            return null;

        int loop = pSiegeStats.Count;
        for (int i = 0; i < loop; i++)
        {
            var ss = pSiegeStats[i];
            if (ss == null || ss.region != region)
                continue;
            if (besieged == null || ss.defender == besieged.nationSide)
                return ss;
        }
        return null;
    }


    /// <summary>
    /// Refills this record from a dictionary of the kind toDictionary builds. It returns false only
    /// for a null or empty dictionary. Every key is optional, and a missing key leaves its field as
    /// it was, except orderInTurn, which becomes -1.
    /// </summary>
    public bool fromDictionary(Dictionary<string, object> dict)
    {
        if (DictionaryUtil.isNullOrEmpty<string, object>(dict))
            return false;
        orderInTurn = ParserUtil.GetInt32(dict, "orderInTurn", -1);

        if (dict.ContainsKey("battles"))
        {
            // A present "battles" key clears the list even when the stored value is empty or not a
            // list. Entries that are not dictionaries, or that StatisticBattle.fromDictionary
            // rejects, are dropped.
            pBattleStats = new List<StatisticBattle>();
            var list = ParserUtil.GetGeneric<List<object>>(dict, "battles", null);
            if (!ListUtil.isNullOrEmpty(list))
            {
                int loop = list.Count;
                for (int i = 0; i < loop; i++)
                {
                    var sbDict = (list[i] as Dictionary<string, object>);
                    if (sbDict != null)
                    {
                        StatisticBattle sb = new StatisticBattle();
                        if (sb.fromDictionary(sbDict))
                            pBattleStats.Add(sb);
                    }
                }
            }
        }
        if (dict.ContainsKey("sieges"))
        {
            pSiegeStats = new List<StatisticSiege>();
            var list = ParserUtil.GetGeneric<List<object>>(dict, "sieges", null);
            if (!ListUtil.isNullOrEmpty(list))
            {
                int loop = list.Count;
                for (int i = 0; i < loop; i++)
                {
                    var ssDict = (list[i] as Dictionary<string, object>);
                    if (ssDict != null)
                    {
                        StatisticSiege ss = new StatisticSiege();
                        if (ss.fromDictionary(ssDict))
                            pSiegeStats.Add(ss);
                    }
                }
            }
        }
        //income
        if (dict.ContainsKey("income"))
        {
            // The copy is changed and then written back, so the update reaches the property
            // whether StatisticIncomeDetails is a value type or a reference type.
            var temp = incomeDetails;
            temp.fromDictionary(dict["income"] as Dictionary<string, object>);
            incomeDetails = temp;
        }
        //units
        {
            if (dict.ContainsKey("unitsKilled"))
            {
                var list = ParserUtil.GetGeneric<List<object>>(dict, "unitsKilled", null);
                if (!ListUtil.isNullOrEmpty(list))
                {
                    // The list is replaced only when the stored list has items, so an empty
                    // "unitsKilled" keeps any deaths already held.
                    pDeadUnits = new List<UnitDeathInfo>();
                    UnitDeathInfo udi;
                    int loop = list.Count;
                    for (int i = 0; i < loop; i++)
                    {
                        udi = new UnitDeathInfo();
                        udi.fromDictionary(list[i] as Dictionary<string, object>);
                        pDeadUnits.Add(udi);
                    }
                }
            }
            if (dict.ContainsKey("unitsHit"))
            {
                var list = ParserUtil.GetGeneric<List<object>>(dict, "unitsHit", null);
                if (!ListUtil.isNullOrEmpty(list))
                {
                    pHitUnits = new List<UnitDamageInfo>();
                    UnitDamageInfo udi;
                    int loop = list.Count;
                    for (int i = 0; i < loop; i++)
                    {
                        udi = new UnitDamageInfo();
                        udi.fromDictionary(list[i] as Dictionary<string, object>);
                        pHitUnits.Add(udi);
                    }
                }
            }
        }
        //ownership
        {
            if (dict.ContainsKey("regionOwners"))
            {
                pEndTurnRegionOwners = new Dictionary<Guid, List<System.Guid>>();
                var temp = dict["regionOwners"] as Dictionary<string, object>;
                if (temp != null)
                {
                    System.Guid uId;
                    foreach (var key in temp.Keys)
                    {
                        // Keys are player ids as strings. Keys that do not parse as a Guid, and
                        // players with an empty list, are left out.
                        if (!Guid.TryParse(key, out uId))
                            continue;
                        var list = ParserUtil.GetGuidList(temp, key);
                        if (!ListUtil.isNullOrEmpty(list))
                            pEndTurnRegionOwners[uId] = list;
                    }
                }
            }

            if (dict.ContainsKey("structOwners"))
            {
                pEndTurnStructureOwners = new Dictionary<Guid, List<System.Guid>>();
                var temp = dict["structOwners"] as Dictionary<string, object>;
                if (temp != null)
                {
                    System.Guid uId;
                    foreach (var key in temp.Keys)
                    {
                        if (!Guid.TryParse(key, out uId))
                            continue;
                        var list = ParserUtil.GetGuidList(temp, key);
                        if (!ListUtil.isNullOrEmpty(list))
                            pEndTurnStructureOwners[uId] = list;
                    }
                }
            }
        }
        //player resources
        {
            if (dict.ContainsKey("playerRes"))
            {
                pEndTurnResources = new Dictionary<System.Guid, BasicResources>();
                Dictionary<string, object> temp;
                temp = dict["playerRes"] as Dictionary<string, object>;
                if (temp != null)
                {
                    System.Guid guid;
                    foreach (string key in temp.Keys)
                    {
                        if (!Guid.TryParse(key, out guid))
                            continue;
                        BasicResources br = new BasicResources();
                        // Resources whose fromDictionary returns false are not stored.
                        if (br.fromDictionary(temp[key] as Dictionary<string, object>))
                            pEndTurnResources[guid] = br;
                    }
                }
            }
        }

        // Passing the current value as the default keeps int.MinValue when "ti" is absent.
        pEndTurnTensionIndex = ParserUtil.GetInt32(dict, "ti", pEndTurnTensionIndex);

        return true;
    }

    /// <summary>
    /// Relinks every stored siege and battle to the scenario's objects; hits, deaths and ownership
    /// ids are left as they are.
    /// </summary>
    public void updateIdModels(ScenarioController sc)
    {
        if (!ListUtil.isNullOrEmpty(pSiegeStats))
        {
            int loop = pSiegeStats.Count;
            for (int i = 0; i < loop; i++)
                if (pSiegeStats[i] != null)
                    pSiegeStats[i].updateIdModels(sc);
        }
        if (!ListUtil.isNullOrEmpty(pBattleStats))
        {
            int loop = pBattleStats.Count;
            for (int i = 0; i < loop; i++)
                if (pBattleStats[i] != null)
                    pBattleStats[i].updateIdModels(sc);
        }
    }


    /// <summary>
    /// Builds the dictionary that fromDictionary reads. Null or empty collections produce no key at
    /// all, while orderInTurn is always written.
    /// </summary>
    public Dictionary<string,object> toDictionary()
    {
        var dict = new Dictionary<string, object>();

        dict["orderInTurn"] = orderInTurn;

        if (!ListUtil.isNullOrEmpty(pSiegeStats))
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            int loop = pSiegeStats.Count;
            for (int i = 0; i < loop; i++)
                if (pSiegeStats[i] != null)
                {
                    var temp = pSiegeStats[i].toDictionary();
                    if (temp != null) list.Add(temp);
                }
            if (list.Count > 0)
                dict.Add("sieges", list);
        }
        if (!ListUtil.isNullOrEmpty(pBattleStats))
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            int loop = pBattleStats.Count;
            for (int i = 0; i < loop; i++)
                if (pBattleStats[i] != null)
                {
                    var temp = pBattleStats[i].toDictionary();
                    if (temp != null) list.Add(temp);
                }
            if (list.Count > 0)
                dict.Add("battles", list);
        }

        // Income is written only when it is flagged as an actual value.
        if (incomeDetails.isActualValue)
        {
            var temp = incomeDetails.toDictionary();
            dict.Add("income", temp);
        }

        // Ownership dictionaries are stored as they are, with Guid keys, and they share their
        // inner lists with this record.
        if (!DictionaryUtil.isNullOrEmpty(pEndTurnRegionOwners))
            dict["regionOwners"] = pEndTurnRegionOwners;
        if (!DictionaryUtil.isNullOrEmpty(pEndTurnStructureOwners))
            dict["structOwners"] = pEndTurnStructureOwners;

        if (!ListUtil.isNullOrEmpty(pDeadUnits))
        {
            List<object> list = new List<object>();
            foreach (var temp in pDeadUnits)
                list.Add(temp.toDictionary());
            dict["unitsKilled"] = list;
        }

        if (!ListUtil.isNullOrEmpty(pHitUnits))
        {
            List<object> list = new List<object>();
            foreach (var temp in pHitUnits)
                list.Add(temp.toDictionary());
            dict["unitsHit"] = list;
        }


        if (!DictionaryUtil.isNullOrEmpty<System.Guid, BasicResources>(pEndTurnResources))
        {
            Dictionary<string, object> playerResDict = new Dictionary<string, object>();
            BasicResources br;
            foreach (System.Guid player in pEndTurnResources.Keys)
            {
                br = pEndTurnResources[player];
                // Player ids become string keys here, which is the form fromDictionary parses back
                // with Guid.TryParse.
                playerResDict[player.ToString()] = br.toDictionary();
            }
            dict["playerRes"] = playerResDict;
        }

        if (pEndTurnTensionIndex != int.MinValue)
            dict["ti"] = pEndTurnTensionIndex;

        return dict;
    }
}
