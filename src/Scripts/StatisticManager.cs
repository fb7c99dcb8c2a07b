/// <summary>
/// Keeps game statistics per turn number, each turn held in a StatisticTurn that does the
/// per-player recording and lookup. The writing methods create the table and the turn entry on
/// demand and then hand the data to that turn. The reading methods return null, int.MinValue or a
/// zero income record when the table or the turn is missing. The "Since" methods walk turns and
/// players in play order through the ScenarioController's nextPlayer, starting after a given player
/// and stopping before the current player in the current turn. The table is saved to and loaded
/// from a file under a "gameStats" key, and reset drops it so the next write starts a new one.
/// </summary>
public class StatisticManager : MonoSingleton<StatisticManager>
{
    /// <summary>
    /// Null until the first write or load, and again after reset; every reader checks for null
    /// before ContainsKey. Keys are turn numbers.
    /// </summary>
    protected System.Collections.Generic.Dictionary<int, StatisticTurn> pStats;

    public static double pathFindingTimer = 0;

    /// <summary>
    /// Drops every turn, so readers return their empty results until the next add or load.
    /// </summary>
    public void reset()
    {
        this.pStats = null;
    }

    /// <summary>
    /// A null controller is ignored and nothing is created; the other writers have no such guard.
    /// </summary>
    public void addStatisticsEndTurn(ScenarioController sc, int turnNumber)
    {
        if (sc == null)
        {
            return;
        }
        // Created on demand; every writer below repeats this so it works right after reset or on a
        // new game.
        if (this.pStats == null)
        {
            this.pStats = new System.Collections.Generic.Dictionary<int, StatisticTurn>();
        }
        // Adds an empty turn so the delegate call that follows never hits a missing key.
        if (!this.pStats.ContainsKey(turnNumber))
        {
            this.pStats[turnNumber] = new StatisticTurn();
        }
        this.pStats[turnNumber].addStatisticsEndTurn(sc);
    }

    /// <summary>
    /// Neither the player nor damageInfo is checked here; both go as they are to the turn's own
    /// addHitUnit.
    /// </summary>
    public void addHitUnit(int turn, Player player, UnitDamageInfo damageInfo)
    {
        if (this.pStats == null)
        {
            this.pStats = new System.Collections.Generic.Dictionary<int, StatisticTurn>();
        }
        if (!this.pStats.ContainsKey(turn))
        {
            this.pStats[turn] = new StatisticTurn();
        }
        this.pStats[turn].addHitUnit(player, damageInfo);
    }

    /// <summary>
    /// Same on-demand creation as addHitUnit, but the death record is passed to the turn's
    /// addDeadUnit.
    /// </summary>
    public void addDeadUnit(int turn, Player player, UnitDeathInfo deathInfo)
    {
        if (this.pStats == null)
        {
            this.pStats = new System.Collections.Generic.Dictionary<int, StatisticTurn>();
        }
        if (!this.pStats.ContainsKey(turn))
        {
            this.pStats[turn] = new StatisticTurn();
        }
        this.pStats[turn].addDeadUnit(player, deathInfo);
    }

    public void addStatisticBattle(int turn, Player player, StatisticBattle statBattle)
    {
        if (this.pStats == null)
        {
            this.pStats = new System.Collections.Generic.Dictionary<int, StatisticTurn>();
        }
        if (!this.pStats.ContainsKey(turn))
        {
            this.pStats[turn] = new StatisticTurn();
        }
        this.pStats[turn].addStatisticBattle(player, statBattle);
    }

    public void addStatisticSiege(int turn, Player player, StatisticSiege statSiege)
    {
        if (this.pStats == null)
        {
            this.pStats = new System.Collections.Generic.Dictionary<int, StatisticTurn>();
        }
        if (!this.pStats.ContainsKey(turn))
        {
            this.pStats[turn] = new StatisticTurn();
        }
        this.pStats[turn].addStatisticSiege(player, statSiege);
    }

    public void setStatisticIncome(int turn, Player player, StatisticIncomeDetails statIncome)
    {
        if (this.pStats == null)
        {
            this.pStats = new System.Collections.Generic.Dictionary<int, StatisticTurn>();
        }
        if (!this.pStats.ContainsKey(turn))
        {
            this.pStats[turn] = new StatisticTurn();
        }
        this.pStats[turn].setStatisticIncome(player, statIncome);
    }

    /// <summary>
    /// Looks in the current turn first and, if that gives nothing, in the turn before it. For
    /// example, with currentTurn 5 and no entry for turn 5, it asks turn 4. It only goes one turn
    /// back, so if turn 4 is also missing the result is null.
    /// </summary>
    public StatisticPlayerTurn getPreviousPlayerTurn(int currentTurn, Player currentPlayer)
    {
        int turn = currentTurn;
        StatisticPlayerTurn prevTurn = null;
        if (this.pStats == null)
        {
            return null;
        }
        if (this.pStats.ContainsKey(currentTurn))
        {
            prevTurn = this.pStats[currentTurn].getPreviousPlayerTurn(currentPlayer);
        }
        if (prevTurn == null)
        {  //Just played, just ended turn => take previous turn statistics....
            turn--;
            if (this.pStats.ContainsKey(turn))
            {
                prevTurn = this.pStats[turn].getPreviousPlayerTurn(currentPlayer);
            }
            else
            {
                prevTurn = null;
            }
        }
        return prevTurn;
    }

    public StatisticSiege statisticSiege(int turn, Player player, Region region)
    {
        if (this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        // Passes a null Player as the turn lookup's third argument.
        return this.pStats[turn].statisticSiege(player, region, (Player)null);
    }

    /// <summary>
    /// Returns null when the table or the turn is missing; otherwise the turn picks the player's
    /// last battle.
    /// </summary>
    public StatisticBattle statisticBattleLast(int turn, Player player)
    {
        if (this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        return this.pStats[turn].statisticBattleLast(player);
    }

    public System.Collections.Generic.List<StatisticBattle> statisticBattle(int turn, Player player, DomainType domain)
    {
        if (this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        return this.pStats[turn].statisticBattle(player, domain, null);
    }

    /// <summary>
    /// Example with players A, B, C in that order and A first: turn 3, player B, currentTurn 5,
    /// currentPlayer B. The next player after B is C, so turn 3 adds C only. Turn 4 adds A, B and
    /// C. Turn 5 adds A and stops at B. Neither the starting player's own records nor the current
    /// player's records in the current turn are included.
    /// </summary>
    public System.Collections.Generic.List<StatisticBattle> statisticBattleSince(ScenarioController sc, int turn, Player player, int currentTurn, Player currentPlayer)
    {
        //List all battles statistics since (including) turn and player
        if (sc == null || player == null || currentPlayer == null || turn > currentTurn || this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            // Returns null, not an empty list, when any argument is missing, when turn is after
            // currentTurn, or when the starting turn has no entry.
            return null;
        }
        System.Collections.Generic.List<StatisticBattle> listOfStatistics = new System.Collections.Generic.List<StatisticBattle>();
        System.Collections.Generic.List<StatisticBattle> curList = new System.Collections.Generic.List<StatisticBattle>();
        int t = turn;
        Player p = sc.nextPlayer(player, false);
        // When the player after the starting one wraps to the first player, the starting player
        // was last in its turn, so the walk begins in the next turn.
        if (p == sc.Players.first)
        {
            t++;
        }
        bool done = false;
        for (int i = t; i <= currentTurn && !done; i++)
        {
            // A turn with no entry is skipped, and p is reset to the first player so the next turn
            // starts from the beginning.
            if (!this.pStats.ContainsKey(i))
            {
                p = sc.Players.first;
            }
            else
            {
                do
                {
                    // The check comes before anything is collected, so the current player's own
                    // records are left out; done also ends the outer for loop.
                    if (i == currentTurn && p == currentPlayer)
                    {
                        done = true;
                        break;
                    }
                    // Gets every domain, with currentPlayer passed as the third argument of the
                    // turn lookup.
                    curList = this.pStats[i].statisticBattle(p, DomainType.All, currentPlayer);
                    if (curList != null)
                    {
                        listOfStatistics.AddRange(curList);
                    }
                    // After the last player, nextPlayer gives the first one, which ends the
                    // do-while and leaves p ready for the next turn.
                    p = sc.nextPlayer(p, false);
                } while (p != sc.Players.first);
            }
        }
        return listOfStatistics;
    }

    /// <summary>
    /// Same turn and player walk as statisticBattleSince, same start and stop rules, but it
    /// collects each player's sieges.
    /// </summary>
    public System.Collections.Generic.List<StatisticSiege> statisticSiegeSince(ScenarioController sc, int turn, Player player, int currentTurn, Player currentPlayer)
    {
        //List all sieges statistics since (including) turn and player
        if (sc == null || player == null || currentPlayer == null || turn > currentTurn || this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        System.Collections.Generic.List<StatisticSiege> listOfStatistics = new System.Collections.Generic.List<StatisticSiege>();
        System.Collections.Generic.List<StatisticSiege> curList;
        int t = turn;
        Player p = sc.nextPlayer(player, false);
        if (p == sc.Players.first)
        {
            t++;
        }
        bool done = false;
        for (int i = t; i <= currentTurn && !done; i++)
        {
            if (!this.pStats.ContainsKey(i))
            {
                p = sc.Players.first;
            }
            else
            {
                do
                {
                    if (i == currentTurn && p == currentPlayer)
                    {
                        done = true;
                        break;
                    }
                    // currentPlayer goes to the turn lookup as the second argument, as the battle
                    // walk does.
                    curList = this.pStats[i].statisticSiege(p, currentPlayer);
                    if (curList != null)
                    {
                        listOfStatistics.AddRange(curList);
                    }
                    p = sc.nextPlayer(p, false);
                } while (p != sc.Players.first);
            }
        }
        return listOfStatistics;
    }

    /// <summary>
    /// Like the two-argument statisticBattleLast, but the region is also passed to the turn.
    /// </summary>
    public StatisticBattle statisticBattleLast(int turn, Player player, Region region)
    {
        if (this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        return this.pStats[turn].statisticBattleLast(player, region);
    }

    /// <summary>
    /// Gets the player's sieges for one turn, passing a null Player as the second argument.
    /// </summary>
    public System.Collections.Generic.List<StatisticSiege> statisticSiege(int turn, Player player)
    {
        if (this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        return this.pStats[turn].statisticSiege(player, (Player)null);
    }

    /// <summary>
    /// When no turn entry exists, a zero record is returned instead of null, built with the same
    /// arguments used in incomeDetailsPreviousFor; keep these three copies the same.
    /// </summary>
    public StatisticIncomeDetails incomeDetailsFor(int turn, Player player)
    {
        if (this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return new StatisticIncomeDetails(0, 0, 0, 0, 0, 1f, false);
        }
        return this.pStats[turn].incomeDetailsFor(player);
    }

    public StatisticIncomeDetails incomeDetailsPreviousFor(int turn, Player player)
    {
        if (this.pStats == null)
        {
            return new StatisticIncomeDetails(0, 0, 0, 0, 0, 1f, false);
        }
        // Searches backwards from the turn before the given one, down to turn 0. For example, with
        // turn 6, if turn 5 has no actual income details but turn 4 does, turn 4's details are
        // returned. With turn 0 or below the loop never runs and the zero record is returned.
        for (int t = turn - 1; t >= 0; t--)
        {
            if (this.pStats.ContainsKey(t) && this.pStats[t].hasActualIncomeDetailsFor(player))
            {
                return this.pStats[t].incomeDetailsFor(player);
            }
        }
        return new StatisticIncomeDetails(0, 0, 0, 0, 0, 1f, false);
    }

    /// <summary>
    /// Callers must test for int.MinValue, which stands for no player, no table or no entry for the
    /// turn.
    /// </summary>
    public int getTensionIndex(int turn, Player player)
    {
        if (player == null || this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return int.MinValue;
        }
        return this.pStats[turn].getTensionIndex(player);
    }

    /// <summary>
    /// The target player comes before the turn here, but the turn's own method takes the target
    /// first and the turn player second.
    /// </summary>
    public BasicResources getBasicResources(Player targetPlayer, int turn, Player turnPlayer)
    {
        if (turnPlayer == null || targetPlayer == null || this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        return this.pStats[turn].getBasicResources(targetPlayer, turnPlayer);
    }

    /// <summary>
    /// Same walk as statisticBattleSince; each visited player's hits are added directly from the
    /// turn.
    /// </summary>
    public System.Collections.Generic.List<UnitDamageInfo> getUnitHitsSince(ScenarioController sc, int turn, Player player, int currentTurn, Player currentPlayer)
    {
        if (sc == null || player == null || currentPlayer == null || turn > currentTurn || this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        System.Collections.Generic.List<UnitDamageInfo> listOfStatistics = new System.Collections.Generic.List<UnitDamageInfo>();
        int t = turn;
        Player p = sc.nextPlayer(player, false);
        if (p == sc.Players.first)
        {
            t++;
        }
        bool done = false;
        for (int i = t; i <= currentTurn && !done; i++)
        {
            if (!this.pStats.ContainsKey(i))
            {
                p = sc.Players.first;
            }
            else
            {
                do
                {
                    if (i == currentTurn && p == currentPlayer)
                    {
                        done = true;
                        break;
                    }
                    listOfStatistics.AddRange(this.pStats[i].getUnitHits(p));
                    p = sc.nextPlayer(p, false);
                } while (p != sc.Players.first);
            }
        }
        return listOfStatistics;
    }

    /// <summary>
    /// Same walk as the other "Since" methods, collecting unit deaths.
    /// </summary>
    public System.Collections.Generic.List<UnitDeathInfo> getUnitDeathsSince(ScenarioController sc, int turn, Player player, int currentTurn, Player currentPlayer)
    {
        if (sc == null || player == null || currentPlayer == null || turn > currentTurn || this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        System.Collections.Generic.List<UnitDeathInfo> listOfStatistics = new System.Collections.Generic.List<UnitDeathInfo>();
        int t = turn;
        Player p = sc.nextPlayer(player, false);
        if (p == sc.Players.first)
        {
            t++;
        }
        bool done = false;
        System.Collections.Generic.List<UnitDeathInfo> curList;
        for (int i = t; i <= currentTurn && !done; i++)
        {
            if (!this.pStats.ContainsKey(i))
            {
                p = sc.Players.first;
            }
            else
            {
                do
                {
                    if (i == currentTurn && p == currentPlayer)
                    {
                        done = true;
                        break;
                    }
                    curList = this.pStats[i].getUnitDeaths(p);
                    // Deaths caused by ReplacedByOther are filtered out, so only other causes
                    // reach the result.
                    curList.RemoveAll(e => e.cause == UnitDamageCause.ReplacedByOther);
                    listOfStatistics.AddRange(curList);
                    p = sc.nextPlayer(p, false);
                } while (p != sc.Players.first);
            }
        }
        return listOfStatistics;
    }

    /// <summary>
    /// The stats table only decides which turns are visited and where the walk starts. The cards
    /// themselves come from sc.Cards, so cards played in a turn that has no stats entry are
    /// skipped.
    /// </summary>
    public System.Collections.Generic.List<Card> getCardsPlayedSince(ScenarioController sc, int turn, Player player, int currentTurn, Player currentPlayer)
    {
        if (sc == null || player == null || currentPlayer == null || turn > currentTurn || this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        System.Collections.Generic.List<Card> listOfStatistics = new System.Collections.Generic.List<Card>();
        int t = turn;
        Player p = sc.nextPlayer(player, false);
        if (p == sc.Players.first)
        {
            t++;
        }
        bool done = false;
        CardDeck curList;
        for (int i = t; i <= currentTurn && !done; i++)
        {
            if (!this.pStats.ContainsKey(i))
            {
                p = sc.Players.first;
            }
            else
            {
                do
                {
                    if (i == currentTurn && p == currentPlayer)
                    {
                        done = true;
                        break;
                    }
                    curList = sc.Cards.cardsPlayed(i, p);
                    if (curList != null)
                    {
                        // Each CardDeck is turned into a list so its cards can be appended.
                        listOfStatistics.AddRange(curList.ToList());
                    }
                    p = sc.nextPlayer(p, false);
                } while (p != sc.Players.first);
            }
        }
        return listOfStatistics;
    }

    /// <summary>
    /// Returns the turn's owner map, keyed by Guid with a list of Guids for each key, or null when
    /// the player, table or turn is missing.
    /// </summary>
    public System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<System.Guid>> getRegionOwners(int turn, Player player)
    {
        if (player == null || this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        return this.pStats[turn].getRegionOwners(player);
    }

    public System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<System.Guid>> getStructureOwners(int turn, Player player)
    {
        if (player == null || this.pStats == null || !this.pStats.ContainsKey(turn))
        {
            return null;
        }
        return this.pStats[turn].getStructureOwners(player);
    }

    /// <summary>
    /// Returns false when the file is missing, cannot be parsed, or has no "gameStats" key. In
    /// those cases the existing table is kept.
    /// </summary>
    public bool loadFromFile(string pathToFile)
    {
        if (!SystemUtil.fileExists(pathToFile))
        {
            return false;
        }
        System.Collections.Generic.Dictionary<string, object> saved = ParserUtil.Load(pathToFile);
        if (saved == null || !saved.ContainsKey("gameStats"))
        {
            return false;
        }
        System.Collections.Generic.Dictionary<string, object> statsData = saved["gameStats"] as System.Collections.Generic.Dictionary<string, object>;
        // The table is replaced before the null check below, so a "gameStats" value that is not a
        // dictionary leaves an empty table and still returns false.
        this.pStats = new System.Collections.Generic.Dictionary<int, StatisticTurn>();
        if (statsData == null)
        {
            return false;
        }
        int turn;
        System.Collections.Generic.Dictionary<string, object> curSaved;
        StatisticTurn curStat;
        foreach (string k in statsData.Keys)
        {
            // Keys that are not integers are skipped. Two keys that parse to the same number, such
            // as "7" and "07", make Add throw.
            if (int.TryParse(k, out turn))
            {
                curSaved = statsData[k] as System.Collections.Generic.Dictionary<string, object>;
                curStat = new StatisticTurn();
                // Turns whose data fails fromDictionary are dropped without notice; the method
                // still returns true.
                if (curStat.fromDictionary(curSaved))
                {
                    this.pStats.Add(turn, curStat);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// An empty path gives false. A null or empty table gives true without writing, so any file
    /// already at that path is left as it is.
    /// </summary>
    public bool saveToFile(string pathToFile)
    {
        if (TextUtil.isNullOrEmpty(pathToFile))
        {
            return false;
        }
        if (DictionaryUtil.isNullOrEmpty(this.pStats))
        {
            return true;
        }
        System.Collections.Generic.Dictionary<string, object> toSave = new System.Collections.Generic.Dictionary<string, object>();
        System.Collections.Generic.Dictionary<string, object> statsData = new System.Collections.Generic.Dictionary<string, object>();
        foreach (int k in this.pStats.Keys)
        {
            object curStat = this.pStats[k].toDictionary();
            if (curStat != null)
            {
                // Turn numbers are stored as decimal strings, which loadFromFile parses back.
                // Turns whose toDictionary returns null are left out of the file.
                statsData.Add(k.ToString(), curStat);
            }
        }
        toSave.Add("gameStats", statsData);
        return ParserUtil.Save(toSave, pathToFile, true);
    }

    /// <summary>
    /// Passes the controller to every non-null turn; a null or empty table does nothing.
    /// </summary>
    public void updateIdModels(ScenarioController sc)
    {
        if (DictionaryUtil.isNullOrEmpty(this.pStats))
        {
            return;
        }
        foreach (int k in this.pStats.Keys)
        {
            if (this.pStats[k] != null)
            {
                this.pStats[k].updateIdModels(sc);
            }
        }
    }
}
