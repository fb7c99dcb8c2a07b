/*
 * Holds the ordered list of players for a scenario and answers queries over it: lookups by index,
 * id, nation, name, unit, stack or side, counts and filtered arrays by win, loss, elimination,
 * disabled and human state, and score-sorted arrays. init, called with a ScenarioController, deals
 * each player's starting hand and deck for its nation side. Treasury and victory-point changes
 * arrive as lists that are grouped per side and routed to the owning player through
 * with(NationSide). The list and the current player are saved to and rebuilt from dictionaries,
 * and updateIdModels afterwards swaps each player's nationSide for the scenario's instance with
 * the same id.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Players are anyone that can play the game: Computer, Human, Sleeping
/// </summary>
public class PlayerController : CoreController
{
    /// <summary>
    /// Order matters: index 0 is treated as first, is the fallback current player after loading,
    /// and is where indexOf and the first/last-of-type searches start.
    /// </summary>
    public List<Player> players { get; protected set; }
    /// <summary>
    /// Not kept in step with the list by itself: reset clears it, fromDictionary restores it by id,
    /// and currentIsFirst/currentIsLast compare it by id rather than by reference.
    /// </summary>
    public Player current { get; set; }

    public PlayerController():base()
    {
        this.players = new List<Player>();
    }

    /// <summary>
    /// Runs base init first, then for each player adds the scenario's initial hand and deck cards
    /// for its nation side and calls updateDeck with the current turn and tension index, so the
    /// deck update sees the cards just added.
    /// </summary>
    public override void init(ScenarioController sc)
    {
        base.init(sc);
        // Cards Part
        for (int i = 0; i < this.count; i++)
        {
            Player player = this[i];
            player.addCardsInHand(sc.Cards.initialCardsFor(player.nationSide));
            player.addCardsInDeck(sc.Cards.initialDeckFor(player.nationSide));
            player.updateDeck(sc.Current.currentTurn, sc.Current.tensionIndex);
        }
    }


    /// <summary>
    /// Null slots are skipped; every other player gets initAI in list order.
    /// </summary>
    public void initAI()
    {
        int nbPlayer = this.count;
        for (int i = 0; i < nbPlayer; i++)
        {
            if (this[i] != null)
            {
                this[i].initAI();
            }
        }
    }

    public int count { get { return this.players.Count; } }
    /// <summary>
    /// Not Neutral counting people
    /// </summary>
    public int notNeutralCount
    {
        // Null entries are counted neither as neutral nor as not neutral.
        get
        {
            int countPlayer = this.count;
            int notNeutral = 0;
            for(int i = 0; i < countPlayer; i++)
            {
                if(this[i] != null && !this[i].neutral)
                {
                    notNeutral++;
                }
            }
            return notNeutral;
        }
    }
    /// <summary>
    /// Both return null on an empty list; with three players first is this[0] and last is this[2].
    /// </summary>
    public Player first { get { return (count == 0) ? null : this[0]; } }
    public Player last { get { return (count == 0) ? null : this[count - 1]; } }
    /// <summary>
    /// Returns false when no player is current; otherwise true only if current has the same id as
    /// the list's first player.
    /// </summary>
    public bool currentIsFirst() { if (current == null) return false; return (current.id == first.id); }
    public bool currentIsLast() { if (current == null) return false; return (current.id == last.id); }

    public bool contains(Player player) { return this.players.Contains(player); }

    /// <summary>
    /// Out-of-range indexes, below zero or at or above count, return null instead of throwing.
    /// </summary>
    public Player this[int index]
    {
        get
        {
            if (index < 0 || index >= this.count)
                return null;
            return this.players[index];
        }
    }
    /// <summary>
    /// Linear search by id that returns the first match or null; fromDictionary uses it to decide
    /// whether a saved player updates an existing entry or is added as new.
    /// </summary>
    public Player this[Guid id] { get {
            int playerCount = this.count;
            Player currentPlayer = null;
            for(int i = 0; i < playerCount; i++)
            {
                currentPlayer = this[i];
                if (currentPlayer.id == id)
                    return currentPlayer;
            }
            return null;
        } }

    public void addPlayer(Player player) { this.players.Add(player); }

    /// <summary>
    /// Returns the first player whose owns(nation) is true, or null for a null nation or when no
    /// player owns it.
    /// </summary>
    public Player with(Nation nation)
    {
        if (nation == null)
            return null;
        int playerCount = count;
        for (int i = 0; i < playerCount; i++)
        {
            if (this[i].owns(nation))
                return this[i];
        }
        return null;
    }

    /// <summary>
    /// C# string == compares ordinally, so the first player whose DisplayName matches exactly is
    /// returned.
    /// </summary>
    public Player with(string name)
    {
        int playerCount = count;
        for (int i = 0; i < playerCount; i++)
        {
            if (this[i].DisplayName == name)
                return this[i];
        }
        return null;
    }

    /// <summary>
    /// Resolves through the unit's Nation, so a unit with no nation yields null.
    /// </summary>
    public Player with(Unit unit)
    {
        if (unit == null || unit.Nation == null) return null;
        return with(unit.Nation);
    }

    /// <summary>
    /// Uses the single nation that getOneNation takes from the stack; a null or empty stack yields
    /// null.
    /// </summary>
    public Player with(UnitStack stack)
    {
        if (Util.isNullOrEmpty(stack))
            return null;
        return with(stack.getOneNation());
    }

    /// <summary>
    /// Compares side ids, not references, so a side instance from elsewhere still finds its player;
    /// updateTreasury and updateVPs route through this.
    /// </summary>
    public Player with(NationSide side)
    {
        if (side == null)
            return null;
        int playerCount = count;
        for (int i = 0; i < playerCount; i++)
        {
            if (this[i] != null && this[i].nationSide.id == side.id)
                return this[i];
        }
        return null;
    }

    public int winnersCount
    {
        get
        {
            int hasWon = 0;
            int playerCount = count;
            for (int i = 0; i < playerCount; i++)
            {
                if (this[i].hasWon) hasWon++;
            }
            return hasWon;
        }
    }
    public int loosersCount
    {
        get
        {
            int hasLost = 0;
            int playerCount = count;
            for (int i = 0; i < playerCount; i++)
            {
                if (this[i].hasLost) hasLost++;
            }
            return hasLost;
        }
    }
    /// <summary>
    /// Number of players alive (=> not eliminated)
    /// </summary>
    public int alivePlayerCount
    {
        // Starts from count and subtracts one per eliminated player: with 5 players of which 2 are
        // eliminated it returns 3. Unlike playersAlive, disabled players still count here.
        get
        {
            int nbPlayer = count;
            int nbAlive = nbPlayer;
            for (int i = 0; i < nbPlayer; i++)
            {
                if (this[i].eliminated)
                    nbAlive--;
            }
            return nbAlive;
        }
    }
    public int notLoosingPlayersCount
    {
        // Same filter as notLoosingPlayers: not lost and not neutral.
        get
        {
            int notLoosingPlayersCount = 0;
            int nbPlayer = count;
            for (int i = 0; i < nbPlayer; i++)
            {
                if (!this[i].hasLost && !this[i].neutral) notLoosingPlayersCount++;
            }
            return notLoosingPlayersCount;
        }
    }
    public int nbHumanPlayers
    {
        get {
            int count = 0;
            foreach (Player p in players)
            {
                if (p.isHuman)
                    count++;
            }
            return count;
        }
    }
    public int nbComputerPlayers
    {
        get
        {
            int count = 0;
            foreach (Player p in players)
            {
                if (p.isComputer)
                    count++;
            }
            return count;
        }
    }
    /// <summary>
    /// Whatever is neither human nor computer counts as minor: with 6 players, 2 human and 3
    /// computer, this gives 1 and nbMajorPlayers gives 5.
    /// </summary>
    public int nbMinorPlayers
    {
        get { return count - nbHumanPlayers - nbComputerPlayers; }
    }
    public int nbMajorPlayers
    {
        get { return nbHumanPlayers + nbComputerPlayers; }
    }
    /// <summary>
    /// Creates the empty list through the default constructor, then fills it with nbPlayer new
    /// default players.
    /// </summary>
    public PlayerController(uint nbPlayer):this()
    {
        initWithNbPlayer(nbPlayer);
    }

    #region Player List Construction

    /// <summary>
    /// Each array in this region is a new snapshot built on every access, in list order and
    /// skipping null entries; changing the array does not change the list.
    /// </summary>
    public Player[] eliminatedPlayerList
    {
        get
        {
            List<Player> listPlayerEliminated = new List<Player>();
            int nbPlayer = count;
            Player currentPlayer = null;
            for(int i = 0; i < nbPlayer; i++)
            {
                currentPlayer = players[i];
                if (currentPlayer != null)
                {
                    if (currentPlayer.eliminated)
                        listPlayerEliminated.Add(currentPlayer);
                }
            }
            return listPlayerEliminated.ToArray();
        }
    }
    /// <summary>
    /// Alive here means neither eliminated nor of type Disabled, a stricter filter than
    /// alivePlayerCount.
    /// </summary>
    public Player[] playersAlive
    {
        get
        {
            List<Player> listPlayerAlive = new List<Player>();
            int nbPlayer = count;
            Player currentPlayer = null;
            for(int i = 0; i < nbPlayer; i++)
            {
                currentPlayer = players[i];
                if (currentPlayer != null)
                {
                    if (!currentPlayer.eliminated && currentPlayer.playerType != PlayerType.Disabled)
                        listPlayerAlive.Add(currentPlayer);
                }
            }
            return listPlayerAlive.ToArray();
        }
    }
    public Player[] loosers
    {
        get
        {
            List<Player> losers = new List<Player>();
            int nbPlayer = count;
            Player currentPlayer = null;
            for(int i = 0; i < nbPlayer; i++)
            {
                currentPlayer = players[i];
                if(currentPlayer != null)
                {
                    if(currentPlayer.hasLost)
                    {
                        losers.Add(currentPlayer);
                    }
                }
            }
            return losers.ToArray();
        }
    }
    public Player[] winners
    {
        get
        {
            List<Player> win = new List<Player>();
            int nbPlayer = count;
            Player currentPlayer = null;
            for(int i = 0; i < nbPlayer; i++)
            {
                currentPlayer = players[i];
                if(currentPlayer != null)
                {
                    if(currentPlayer.hasWon)
                    {
                        win.Add(currentPlayer);
                    }
                }
            }
            return win.ToArray();
        }
    }
    public Player[] notLoosingPlayers
    {
        get
        {
            List<Player> allwin = new List<Player>();
            int nbPlayer = count;
            Player currentPlayer = null;
            for (int i = 0; i < nbPlayer; i++)
            {
                currentPlayer = players[i];
                if (currentPlayer != null)
                {
                    if (!currentPlayer.hasLost && !currentPlayer.neutral)
                    {
                        allwin.Add(currentPlayer);
                    }
                }
            }
            return allwin.ToArray();
        }
    }
    /// <summary>
    /// Among non-null players this is the complement of playersAlive: disabled or eliminated.
    /// </summary>
    public Player[] nonActivePlayerList
    {
        get
        {
            List<Player> listPlayerInactive = new List<Player>();
            int nbPlayer = count;
            Player currentPlayer = null;
            for(int i = 0; i < nbPlayer; i++)
            {
                currentPlayer = players[i];
                if (currentPlayer != null)
                {
                    if (currentPlayer.playerType == PlayerType.Disabled || currentPlayer.eliminated)
                        listPlayerInactive.Add(currentPlayer);
                }
            }
            return listPlayerInactive.ToArray();
        }
    }
    public Player[] nonDisabledPlayerList
    {
        get
        {
            List<Player> listPlayerActive = new List<Player>();
            int nbPlayer = count;
            Player currentPlayer = null;
            for(int i = 0; i < nbPlayer; i++)
            {
                currentPlayer = players[i];
                if (currentPlayer != null)
                {
                    if (currentPlayer.playerType != PlayerType.Disabled)
                        listPlayerActive.Add(currentPlayer);
                }
            }
            return listPlayerActive.ToArray();
        }
    }
    public Player[] disabledPlayerList
    {
        get
        {
            List<Player> lstDisabled = new List<Player>();
            int nbPlayer = count;
            Player currentPlayer = null;
            for(int i = 0; i < nbPlayer; i++)
            {
                currentPlayer = players[i];
                if (currentPlayer != null)
                {
                    if (currentPlayer.playerType == PlayerType.Disabled)
                        lstDisabled.Add(currentPlayer);
                }
            }
            return lstDisabled.ToArray();
        }
    }
    public Player[] humanPlayerList
    {
        get
        {
            List<Player> humans = new List<Player>();
            int nbPlayer = count;
            Player currentPlayer = null;
            for(int i = 0; i < nbPlayer; i++)
            {
                currentPlayer = players[i];
                if (currentPlayer != null)
                {
                    if (currentPlayer.isHuman)
                        humans.Add(currentPlayer);
                }
            }
            return humans.ToArray();
        }
    }

    #endregion

    /// <summary>
    /// reset clears the list and current first, so calling this twice leaves playerCount players
    /// rather than appending more.
    /// </summary>
    public void initWithNbPlayer(uint playerCount)
    {
        this.reset();
        for (uint i = 0; i < playerCount; i++)
            this.addPlayer(new Player());
    }

    public void eliminatePlayer(Player player)
    {
        if (player != null)
            player.eliminate();
    }

    public void setPlayerLost(Player player)
    {
        if (player != null)
            player.setLost();
    }

    public void setPlayerWon(Player player)
    {
        if (player != null)
            player.setWon();
    }

    public void setPlayersWon(IEnumerable<Player> players) { if (players == null) return; foreach (Player player in players) { player.setWon(); } }
    public void setPlayersLost(IEnumerable<Player> players) { if (players == null) return; foreach (Player player in players) { player.setLost(); } }
    public void resetPlayersWinState()
    {
        for (int i = 0; i < this.players.Count; i++)
            this.players[i].resetWinState();
    }

    /// <summary>
    /// Get the player with the give index
    /// </summary>
    /// <returns>Null if the index is invalid</returns>
    public Player playerAtIndex(int index)
    {
        if (this.players == null || this.count <= index || index < 0)
            return null;
        return this.players[index];
    }

    /// <summary>
    /// Resets the status of all players.
    /// </summary>
    public void resetPlayersStatus()
    {
        int playerCount = count;
        Player p = null;

        for (int i = 0; i < playerCount; i++)
        {
            // Going through playerAtIndex means null entries and a null list are skipped rather
            // than dereferenced.
            p = playerAtIndex(i);
            if (p != null)
                p.reset();
        }
    }

    /// <summary>
    /// Stops at the first position holding this player; running off the end leaves i equal to
    /// playerCount and gives -1.
    /// </summary>
    public int indexOf(Player player)
    {
        if (player == null || this.players == null)
            return -1;
        int playerCount = this.count;
        int i = 0;
        while (i < playerCount && playerAtIndex(i) != player)
            i++;

        if (i != playerCount)
            return i;
        return -1;
    }
    public Player firstPlayerOfType(PlayerType type)
    {
        int playerCount = this.count;
        for(int i = 0; i < playerCount; i++)
        {
            if (playerAtIndex(i).playerType == type)
                return playerAtIndex(i);
        }
        return null;
    }

    /// <summary>
    /// Setting playerCount to i ends the loop right after the first match, so the earliest player
    /// whose type differs is returned, or null if none.
    /// </summary>
    public Player firstPlayerWithTypeDifferentOf(PlayerType type)
    {
        if (this.players == null)
            return null;
        int playerCount = this.count;
        Player player = null;

        for (int i = 0; i < playerCount; i++)
        {
            if (playerAtIndex(i).playerType != type)
            {
                player = playerAtIndex(i);
                playerCount = i;
            }
        }
        return player;
    }
    /// <summary>
    /// No early exit: player is overwritten on each match, so the last matching player in list
    /// order is returned.
    /// </summary>
    public Player lastPlayerOfType(PlayerType type)
    {
        if (this.players == null)
            return null;
        int playerCount = this.count;
        Player player = null;

        for (int i = 0; i < playerCount; i++)
        {
            if (playerAtIndex(i).playerType == type)
            {
                player = playerAtIndex(i);
            }
        }
        return player;
    }
    public Player lastPlayerWithTypeDifferentOf(PlayerType type)
    {
        if (this.players == null)
            return null;
        int playerCount = this.count;
        Player player = null;

        for (int i = 0; i < playerCount; i++)
        {
            if (playerAtIndex(i).playerType != type)
            {
                player = playerAtIndex(i);
            }
        }
        return player;
    }
    public bool hasFOWPlayer
    {
        get
        {
            int playerCount = this.count;
            for(int i = 0; i < playerCount; i++)
            {
                if (this[i].hasFOW)
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// False if any player with hasFOW is a local human according to GM.sc; true otherwise,
    /// including for an empty list.
    /// </summary>
    public bool noLocalFOWPlayer
    {
        get
        {
            int playerCount = this.count;
            for (int i = 0; i < playerCount; i++)
            {
                if (this[i] != null && this[i].hasFOW && GM.sc.isLocalHuman(this[i]))
                    return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Only victoryPoints is cleared; treasury is left as is.
    /// </summary>
    public void resetPlayersScore()
    {
        if (this.players == null)
            return;
        int playerCount = this.count;
        for(int i = 0; i < playerCount; i++)
        {
            playerAtIndex(i).victoryPoints = 0;
        }
    }
    /// <summary>
    /// Copies either all players or only the non-disabled ones into a new array, then sorts it
    /// highest score first: the comparer compares p2 to p1, so scores 3, 7, 5 become 7, 5, 3.
    /// Array.Sort is not stable, so players with equal scores have no guaranteed order.
    /// </summary>
    public Player[] playerSortedByHigherScore(bool withDisabled = true)
    {
        if (this.players == null)
            return null;
        Player[] playerArray = null;
        playerArray = new Player[withDisabled ? this.count : this.nonDisabledPlayerList.Length];
        if (withDisabled)
            this.players.CopyTo(playerArray, 0);
        else
            this.nonDisabledPlayerList.CopyTo(playerArray, 0);

        Array.Sort(playerArray, (Player p1, Player p2) => p2.victoryPoints.CompareTo(p1.victoryPoints));
        return playerArray;
    }

    /// <summary>
    /// Same descending sort as playerSortedByHigherScore, over players that are neither eliminated
    /// nor disabled.
    /// </summary>
    public Player[] alivePlayersSortedByHigherScore()
    {
        if (this.players == null)
            return null;
        Player[] playerArray = new Player[this.playersAlive.Length];
        this.playersAlive.CopyTo(playerArray, 0);

        Array.Sort(playerArray, (Player p1, Player p2) => p2.victoryPoints.CompareTo(p1.victoryPoints));
        return playerArray;
    }
    #region I Clearable

    /// <summary>
    /// initWithNbPlayer calls this before repopulating the list.
    /// </summary>
    public override void reset()
    {
        this.players.Clear();
        this.current = null;
    }
    #endregion

    #region Vctory points and treasury
    /// <summary>
    /// Groups the changes per side through SideResourcesTension.sumBySide, then adds each resulting
    /// goldChange to the treasury of the player found for that side; a grouped entry with
    /// goldChange 2 raises that player's treasury by 2. Returns true only if some treasury moved,
    /// so empty input, sides with no player or zero changes give false.
    /// </summary>
    public bool updateTreasury(List<SideResourcesTension> srtChanges)
    {
        if (srtChanges.isNullOrEmpty()) return false;
        List<SideResourcesTension> sorted = SideResourcesTension.sumBySide(srtChanges);
        if (!sorted.isNullOrEmpty())
        {
            bool isChanged = false;
            for (int i = 0; i < sorted.Count; i++)
            {
                SideResourcesTension bySide = sorted[i];
                Player player = with(bySide.side);
                if (player != null && bySide.goldChange != 0)
                {
                    player.treasury += bySide.goldChange;
                    isChanged = true;
                }
            }
            return isChanged;
        }
        return false;
    }
    /// <summary>
    /// Same flow as updateTreasury, applied to vpChange and victoryPoints.
    /// </summary>
    public bool updateVPs(List<SideResourcesTension> srtChanges)
    {
        if (srtChanges.isNullOrEmpty()) return false;
        List<SideResourcesTension> sorted = SideResourcesTension.sumBySide(srtChanges);
        if (!sorted.isNullOrEmpty())
        {
            bool isChanged = false;
            for (int i = 0; i < sorted.Count; i++)
            {
                SideResourcesTension bySide = sorted[i];
                Player player = with(bySide.side);
                if (player != null && bySide.vpChange != 0)
                {
                    player.victoryPoints += bySide.vpChange;
                    isChanged = true;
                }
            }
            return isChanged;
        }
        return false;

    }
    #endregion

    #region Game events
    /// <summary>
    /// Each player with an AI mind has it load state for that player's nation side.
    /// </summary>
    public void gameStartedEvent()
    {
        foreach (Player player in players)
        {
            if (player.aiMind != null)
                player.aiMind.load(player.nationSide);
        }
    }
    public void gameSceneLoadedEvent()
    {

    }
    public void gameEndedEvent()
    {
        foreach (Player player in players)
        {
            if (player.aiMind != null)
                player.aiMind.reset();
        }
    }
    #endregion
    #region I DictionaryParser

    /// <summary>
    /// current is written as its id and only when set; players becomes a list of each player's own
    /// dictionary in list order. fromDictionary reads both keys back.
    /// </summary>
    public override Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> output = new Dictionary<string, object>();
        List<object> playersArray = new List<object>();
        if (current != null)
            output["current"] = current.id;
        for (int i = 0; i < count; i++)
            playersArray.Add(players[i].toDictionary());
        output["players"] = playersArray;
        return output;
    }
    /// <summary>
    /// Merges rather than replaces: each saved player is matched by id and updated in place, or
    /// created with that id and appended. Entries whose id reads as Guid.Empty are skipped, and
    /// without a players key it returns false and changes nothing. The foreach casts every list
    /// element to Dictionary&lt;string, object&gt;.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (parser == null)
            return false;
        List<object> objPlayers = null;
        if (parser.ContainsKey("players"))
            objPlayers = parser["players"] as List<object>;
        else
            return false;

        Guid playerId;
        Player player;
        bool comesNew;
        foreach(Dictionary<string,object> dictPlayer in objPlayers)
        {
            playerId = CoreModel.idFromDictionary(dictPlayer);
            if (playerId == Guid.Empty) continue;
            player = this[playerId];
            comesNew = (player == null);
            if (player == null)
                player = new Player(playerId);
            player.fromDictionary(dictPlayer, fromSave);
            if (comesNew)
                addPlayer(player);
        }
        // The saved current id is looked up among the merged players; if it is missing, unknown or
        // current has an empty id, the first player becomes current, or null for an empty list.
        if (parser.ContainsKey("current"))
            current = this[parser.GetGuid("current", Guid.Empty)];
        if (current == null || current.id == Guid.Empty)
            current = (count != 0) ? this[0] : null;
        return true;
    }
    /// <summary>
    /// Points each player at the scenario's NationSides entry with the same id, so loaded players
    /// share the scenario's side objects; each player needs a nationSide already set.
    /// </summary>
    public override void updateIdModels(ScenarioController sc, bool fromSave)
    {
        int count = this.count;
        for(int i = 0; i < count; i++)
        {
            Player player = this[i];
            player.nationSide = sc.NationSides[player.nationSide.id];
        }
    }
    #endregion
}
