/*
 * Records what happens to each player during one turn, such as unit deaths and hits, battles,
 * sieges, income and end-of-turn snapshots, and keeps one StatisticPlayerTurn per player id. Write
 * methods go through the indexer, which creates a player's record on first use and numbers players
 * in the order they were first touched. Read methods only check whether a record exists, and they
 * return null, an empty list or a sentinel instead of creating one. The records can be saved to
 * and loaded from string-keyed dictionaries, with updateIdModels run after loading.
 */
using System.Collections.Generic; 
using System;using System.Linq;

public class StatisticTurn {


    /// <summary>
    /// Starts at -1 so the first player added gets order 0. It only ever rises, apart from the
    /// reset inside the indexer.
    /// </summary>
    public int currentOrderInTurn { get; protected set; } = -1;
    protected Dictionary<System.Guid, StatisticPlayerTurn> pStatPlayers;
    /// <summary>
    /// Finds the player's record, creating it if missing. A new record takes the next order number:
    /// the first player touched gets 0, the next gets 1. Creating the map resets the counter to -1,
    /// so numbering restarts from 0.
    /// </summary>
    protected StatisticPlayerTurn this[System.Guid playerId] {
        get {
            if (pStatPlayers == null) {
                pStatPlayers = new Dictionary<System.Guid, StatisticPlayerTurn>();
                currentOrderInTurn = -1;
            }
            if (!pStatPlayers.ContainsKey(playerId)) {
                currentOrderInTurn++;
                pStatPlayers[playerId] = new StatisticPlayerTurn(currentOrderInTurn);
            }
            return pStatPlayers[playerId];
        }
    }


    public void addDeadUnit (Player player, UnitDeathInfo deathInfo) {
        if (player == null)
            return;
        this[player.id].addDeadUnit(deathInfo);
    }


    public void addHitUnit (Player player, UnitDamageInfo damageInfo) {
        if (player == null)
            return;
        this[player.id].addHitUnit(damageInfo);
    }


    public void addStatisticBattle(Player player, StatisticBattle statBattle) {
        if (player == null)
            return;
        this[player.id].addStatisticBattle(statBattle);
    }


    public void addStatisticSiege(Player player, StatisticSiege statSiege) {
        if (player == null)
            return;
        this[player.id].addStatisticSiege(statSiege);
    }


    public void addStatisticsEndTurn(ScenarioController sc) {
        if (sc == null)
            return;
        var pId = sc.Players.current.id;
        this[pId].addStatisticsEndTurn(sc);
    }


    /// <summary>
    /// Goes through the indexer, so asking for a siege creates this player's record if it does not
    /// exist yet.
    /// </summary>
    public StatisticSiege statisticSiege(Player player, Region region, Player besieged = null) {
        return this[player.id].statisticSiege(region, besieged);
    }


    public bool hasActualIncomeDetailsFor(Player player) {

        if (pStatPlayers != null && player != null && pStatPlayers.ContainsKey(player.id))
            return pStatPlayers[player.id].incomeDetails.isActualValue;
        return false;

    }


    public StatisticIncomeDetails incomeDetailsFor(Player player) {

        // A missing record gives a fresh default details object instead of null, so callers can
        // always read fields from the result.
        if (pStatPlayers == null || player == null || !pStatPlayers.ContainsKey(player.id))
            return new StatisticIncomeDetails(0, 0, 0, 0, 0, 1f, false);

        return pStatPlayers[player.id].incomeDetails;

    }


    public StatisticBattle statisticBattleLast(Player player) {
        if (pStatPlayers == null || player == null || !pStatPlayers.ContainsKey(player.id))
            return null;
        return pStatPlayers[player.id].statisticBattleLast();
    }


    public List<StatisticBattle> statisticBattle(Player player, DomainType domain, Player opponent = null) {
        if (pStatPlayers == null || player == null || !pStatPlayers.ContainsKey(player.id))
            return null;
        return pStatPlayers[player.id].statisticBattle(domain, opponent);
    }


    public StatisticBattle statisticBattleLast(Player player, Region region) {
        if (pStatPlayers == null || player == null || !pStatPlayers.ContainsKey(player.id))
            return null;
        return pStatPlayers[player.id].statisticBattleLast(region);
    }


    public List<StatisticSiege> statisticSiege(Player player, Player besieged = null) {
        if (pStatPlayers == null || player == null || !pStatPlayers.ContainsKey(player.id))
            return null;

        return pStatPlayers[player.id].statisticSiege(besieged);

    }


    /// <summary>
    /// Like the add methods, this creates the player's record when missing.
    /// </summary>
    public void setStatisticIncome(Player player, StatisticIncomeDetails statIncome) {
        this[player.id].setStatisticIncome(statIncome);
    }

    /// <summary>
    /// Sorts the ids by order number, highest first, and returns the first record that is not this
    /// player's. With A=0, B=1 and C=2, C gets B and B gets C. The result is null when this player
    /// is the only entry.
    /// </summary>
    public StatisticPlayerTurn getPreviousPlayerTurn(Player player) {
        if (DictionaryUtil.isNullOrEmpty(pStatPlayers))
            return null;
        var ids = pStatPlayers.Keys.OrderByDescending(id => pStatPlayers[id].orderInTurn).ToList();
        for (int i = 0; i < ids.Count; i++) {
            if (ids[i] != player.id) 
                return pStatPlayers[ids[i]];
        }
        return null;
    }

    public List< UnitDamageInfo> getUnitHits(Player player) {
        if (player != null && pStatPlayers != null && pStatPlayers.ContainsKey(player.id))
            return pStatPlayers[player.id].unitHits;
        List<UnitDamageInfo> empty = new List<UnitDamageInfo>();
        return empty;
    }
    


    public List <UnitDeathInfo> getUnitDeaths (Player player) {
        if (player != null && pStatPlayers != null && pStatPlayers.ContainsKey(player.id))
            return pStatPlayers[player.id].unitDeaths;
        List<UnitDeathInfo> empty = new List<UnitDeathInfo>();
        return empty;
    }


    public int getTensionIndex(Player player) {
        if (player == null || pStatPlayers == null || !pStatPlayers.ContainsKey(player.id))
            return int.MinValue;
        return pStatPlayers[player.id].endTurnTensionIndex;
    }


    /// <summary>
    /// Reads turnPlayer's record and asks it for targetPlayer's resources as captured at the end of
    /// that turn.
    /// </summary>
    public BasicResources getBasicResources(Player targetPlayer, Player turnPlayer) {
        if (turnPlayer == null || pStatPlayers == null || !pStatPlayers.ContainsKey(turnPlayer.id))
            return null;
        return pStatPlayers[turnPlayer.id].endTurnBasicResources(targetPlayer);
    }


    public Dictionary<Guid, List<Guid>> getRegionOwners(Player player) {
        if (player == null || pStatPlayers == null || !pStatPlayers.ContainsKey(player.id)) 
            return null;
        return pStatPlayers[player.id].regionOwners;
    }


    public Dictionary<Guid, List<Guid>> getStructureOwners(Player player) {
        if (player == null || pStatPlayers == null || !pStatPlayers.ContainsKey(player.id))
            return null;
        return pStatPlayers[player.id].structureOwners;
    }


    /// <summary>
    /// Replaces all records with those loaded from the dictionary. The result is false only for
    /// null or empty input; entries that fail to load are skipped and the result is still true.
    /// </summary>
    public bool fromDictionary(Dictionary<string, object> dict) {

        if (DictionaryUtil.isNullOrEmpty(dict))
            return false;

        pStatPlayers = new Dictionary<Guid, StatisticPlayerTurn>();

        foreach (var key in dict.Keys) {
            try {
                // A key that is not a valid Guid throws here and is caught, so that entry is
                // skipped.
                Guid guid = new Guid(key);
                StatisticPlayerTurn spt = new StatisticPlayerTurn(0);
                // The order 0 given here is a placeholder; the loaded data supplies the real order
                // number.
                if (spt.fromDictionary(dict[key] as Dictionary<string,object>)) {
                    pStatPlayers.Add(guid, spt);
                }
                // If the record failed to load, this lookup throws and the catch skips it.
                // Otherwise currentOrderInTurn rises to the highest loaded order, so players added
                // later are numbered after it.
                if (pStatPlayers[guid].orderInTurn > currentOrderInTurn) {
                    currentOrderInTurn = pStatPlayers[guid].orderInTurn;
                }
            } catch {
            }
        }

        return true;
    }


    public void updateIdModels(ScenarioController sc) {
        if (DictionaryUtil.isNullOrEmpty(pStatPlayers))
            return;
        foreach (var key in pStatPlayers.Keys) {
            if(pStatPlayers[key] != null) {
                pStatPlayers[key].updateIdModels(sc);
            }
        }
    }


    /// <summary>
    /// The result is null when there are no records. Records whose own dictionary is null are left
    /// out, so the output may have fewer keys than pStatPlayers.
    /// </summary>
    public Dictionary<string, object> toDictionary() {
        if (DictionaryUtil.isNullOrEmpty(pStatPlayers))
            return null;
        Dictionary<string, object> dict = new Dictionary<string, object>();
        foreach (var key in pStatPlayers.Keys) {
            var d = pStatPlayers[key].toDictionary();
            if (d != null) {
                dict.Add(key.ToString(), d);
            }
        }
        return dict;
    }

}
