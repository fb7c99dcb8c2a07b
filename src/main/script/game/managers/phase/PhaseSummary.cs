/*
 * Builds a summary of what changed since the previous turn by comparing the current state with
 * StatisticManager snapshots from turn - 1 for a reference player. For every player it covers
 * resource deltas, regions lost and won, unit deaths and damages, and cards played. It also covers
 * the tension change and the battles and sieges that involved the current player. canExecute
 * decides whether the summary is shown, and Init fills the collections. applyMapModification draws
 * strips on the current player's lost and won regions, and endExecute removes them. The counter
 * methods read the filled collections; resetImpl empties them between summaries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PhaseSummary : Phase
{
    #region Colors
    /// <summary>
    /// Strip colours drawn at -45 degrees over lost and won regions.
    /// </summary>
    protected readonly Color lostRegionStripColor = new Color(0.35f, 0.0f, 0.55f);
    protected readonly Color wonRegionStripColor = new Color(0f, 0.85f, 0f);

    #endregion

    #region Properties
    /// <summary>
    /// Per-player collections filled by Init for each non-null player and cleared, not recreated,
    /// by resetImpl.
    /// </summary>
    public Dictionary<Player, RegionList> lostRegions;
    public Dictionary<Player, RegionList> wonRegions;
    public Dictionary<Player, List<UnitDeathInfo>> deaths;
    public Dictionary<Player, List<UnitDamageInfo>> damages;
    public Dictionary<Player, List<Card>> playedCards;
    public Dictionary<Player, BasicResources> resourcesDelta { get; protected set;}
    public List<StatisticBattle> victories;
    public List<StatisticBattle> defeats;
    public List<StatisticSiege> sieges;
    /// <summary>
    /// int.MinValue means no value: either no tension snapshot exists or the scenario does not use
    /// the tension index.
    /// </summary>
    public int tensionDelta { get; protected set; }

    /// <summary>
    /// The counts are 0 while a list has not been created yet.
    /// </summary>
    public int numVictories
    {
        get { return victories == null ? 0 : victories.Count; }
    }

    public int numDefeats
    {
        get { return defeats == null ? 0 : defeats.Count; }
    }

    public int numSieges
    {
        get { return sieges == null ? 0 : sieges.Count; }
    }

    #endregion

    #region Methods

    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + GetType().ToString();
        showNextPhaseButton = false;
        type                = GamePhaseType.Summary;
        name                = SharedData.phaseNames[type];
        // sieges is set to null and rebuilt by Init, while the other collections are emptied and
        // reused; Init only appends to victories, defeats and sieges.
        sieges              = null;
        if (victories       != null) victories.Clear();
        if (defeats         != null) defeats.Clear();
        if (lostRegions     != null) lostRegions.Clear();
        if (wonRegions      != null) wonRegions.Clear();
        if (playedCards     != null) playedCards.Clear();
        if (resourcesDelta  != null) resourcesDelta.Clear();
        if (damages         != null) damages.Clear();
        if (deaths          != null) deaths.Clear();
        tensionDelta        = int.MinValue;
        
    }

    /// <summary>
    /// Example: on the first player's first turn there is nothing to compare, so the phase is
    /// skipped. It is also skipped when no region-owner snapshot exists. If those pass, it is
    /// always shown when the profile asks for it or the scenario has an outcome. Otherwise it is
    /// skipped in hotseat matches, for email players, and when the previous player is local.
    /// </summary>
    public override bool canExecute(ScenarioController sc)
    {
        if (!base.canExecute(sc) || sc == null){
            return false;
        }
        if (sc.Players.currentIsFirst() && sc.Current.currentTurn == sc.Current.firstTurn)
            return false;
        // Example: with CurrentTurn 5, the snapshots of turn 4 are compared with the present.
        int turn = sc.CurrentTurn - 1;
        Player re = getReferencePlayer(sc);
        if (DictionaryUtil.isNullOrEmpty(MonoSingleton<StatisticManager>.Instance.getRegionOwners(turn, re)))
            return false;

        if (GM.userProfile.alwaysDisplaySummary || GM.currentScenario.outcomeType != GameOutcomeType.None){
            return true;
        }

        if (sc.Current.match.type == MatchType.Hotseat || sc.isEmailPlayer(sc.Players.current))
            return false;
        Player lastPlayer = sc.previousPlayer(true);
        if (lastPlayer == null || sc.isLocalPlayer(lastPlayer))
            return false;

        return true;
    }

    public override bool Init(ScenarioController sController)
    {
        if (!base.Init(sController)){
            return false;
        };
        int turn    = sController.CurrentTurn - 1;
        Player re   = getReferencePlayer(sController); 
        int cnt     = sController.Players.count;

        // delta(s) and death
        if (resourcesDelta == null){
            resourcesDelta = new Dictionary<Player, BasicResources>();
        }
        if (lostRegions == null) {
            lostRegions = new Dictionary<Player, RegionList>();    
        }
        if (wonRegions == null) {
            wonRegions = new Dictionary<Player, RegionList>();    
        }
        if (deaths == null){
            deaths = new Dictionary<Player, List<UnitDeathInfo>>();
        }
        if (damages == null){
            damages = new Dictionary<Player, List<UnitDamageInfo>>();
        }
        if (this.playedCards == null){
            this.playedCards = new Dictionary<Player, List<Card>>();
        }
        BasicResources bRes     = null;
        Player currPlayer       = null;


        var originalOwners  = MonoSingleton<StatisticManager>.Instance.getRegionOwners(turn, re);
        // Deaths, hits and cards are collected from the turn - 1 snapshot up to the current turn,
        // as seen by the current player.
        var unitDeaths      = MonoSingleton<StatisticManager>.Instance.getUnitDeathsSince(sController, turn, re, sController.CurrentTurn, GM.currentPlayer);
        var unitHits        = MonoSingleton<StatisticManager>.Instance.getUnitHitsSince(sController, turn, re, sController.CurrentTurn, GM.currentPlayer);
        var unitDamages     = filterDamages(unitDeaths, unitHits);
        var playedCards     = MonoSingleton<StatisticManager>.Instance.getCardsPlayedSince(sController, turn, re, sController.CurrentTurn, GM.currentPlayer);

        for (int i = 0; i < cnt; i++){
            bRes        = null;
            currPlayer  = sController.Players[i];
            if (currPlayer == null)
                continue;

            // Resources
            BasicResources rBasicResources = MonoSingleton<StatisticManager>.Instance.getBasicResources(currPlayer, turn, re);
            if (rBasicResources != null)
                bRes = currPlayer.resources - rBasicResources;
            resourcesDelta[currPlayer] = bRes == null ? new BasicResources() : bRes;

            // Lost/Won regions
            if (originalOwners != null && originalOwners.ContainsKey(currPlayer.id)){
                List<System.Guid> ownedRegionIds                        = originalOwners[currPlayer.id];
                RegionList rList                                        = GM.regions.getRegionListFromGuidList(ownedRegionIds);
                RegionList currenRegions                                = GM.regions.regionsFor(currPlayer);
                this.lostRegions[currPlayer]                            = rList - currenRegions;
                this.wonRegions[currPlayer]                             = currenRegions - rList;
            }else{
                this.lostRegions[currPlayer]    = new RegionList();
                this.wonRegions[currPlayer]     = GM.regions.regionsFor(currPlayer);
            }

            // Deaths ?
            if (unitDeaths != null){
                // A death is assigned to every player whose nation side contains the unit's
                // nation, so players sharing a side see the same entries.
                deaths[currPlayer] = unitDeaths.Where(e => playerOwnsUnit(currPlayer, e.unitId)).ToList();
            }
            // Hits ?
            if (unitHits != null){
                // unitDamages is null only when unitHits is null, so this guard also covers the
                // filtered list.
                damages[currPlayer] = unitDamages.Where(e => playerOwnsUnit(currPlayer, e.unitId)).ToList();
            }
            // Cards ?
            if (playedCards != null){
                // The local list shadows the field, so this. is needed; cards are matched by side,
                // not by player.
                this.playedCards[currPlayer] = playedCards.Where(c => c.Side == currPlayer.nationSide).ToList();
            }

        }

        // tension index
        int re_ti = MonoSingleton<StatisticManager>.Instance.getTensionIndex(turn, re);
        if (re_ti == int.MinValue){
            tensionDelta = int.MinValue;
        } else{
            // Example: a scenario tension index of 7 against a snapshot of 4 gives a delta of +3.
            tensionDelta = GM.currentScenario.usesTensionIndex ? GM.currentScenario.tensionIndex - re_ti : int.MinValue;
        }
        
        // Battles won
        List<StatisticBattle> bSinceList = MonoSingleton<StatisticManager>.Instance.statisticBattleSince(sController, turn, re,sController.CurrentTurn, GM.currentPlayer);
        if (!ListUtil.isNullOrEmpty(bSinceList))
        {
            
            cnt = bSinceList.Count;
            StatisticBattle match = null;
            for (int i = 0; i < cnt; i++) {
                match = bSinceList[i];
                if (match.winnerSide == GM.currentPlayer.nationSide) {
                    if (victories == null) {
                        victories = new List<StatisticBattle>();
                    }
                    // The label counts every battle in the list, so the third of five battles
                    // reads "(3/5)" even when others are neither victories nor defeats.
                    match.order = "(" + (i + 1) + "/" + cnt + ")";
                    victories.Add(match);

                } else if (match.loserSide == GM.currentPlayer.nationSide) {
                    if (defeats == null){
                        defeats     = new List<StatisticBattle>();
                    }
                    match.order = "(" + (i + 1) + "/" + cnt + ")";
                    defeats.Add(match);

                }
            }
        }

        List<StatisticSiege> sSinceList = MonoSingleton<StatisticManager>.Instance.statisticSiegeSince(sController, turn, re,sController.CurrentTurn, GM.currentPlayer);
        if (!ListUtil.isNullOrEmpty(sSinceList)){
            StatisticSiege sMatch = null;
            cnt = sSinceList.Count;
            for (int i = 0; i < cnt; i++){
                sMatch = sSinceList[i];
                // A siege is kept when the current player's side was either the attacker or the
                // defender.
                if (sMatch.attacker == GM.currentPlayer.nationSide
                    || sMatch.defender == GM.currentPlayer.nationSide){
                    if (sieges == null){
                        sieges = new List<StatisticSiege>();
                    }
                    sieges.Add(sMatch);
                }
            }
        }


        return true;
    }

    public override bool applyMapModification(Map map)
    {
        if (!base.applyMapModification(map)){
            return false;
        }
        if (!DictionaryUtil.isNullOrEmpty(lostRegions)){
            RegionView rView;
            // Only the current player's lost regions are striped; the count is read once as the
            // loop bound.
            for (int i = lostRegions[GM.currentPlayer].Count,j=0; j<i;j++){
                var t = lostRegions[GM.currentPlayer];
                rView = map.viewFor(t[j]);
                if (rView == null){
                    continue;
                }
                rView.stripColor(lostRegionStripColor);
                rView.stripAngle(-45);
                rView.stripActive(true);
            }
        }

        if (!DictionaryUtil.isNullOrEmpty(wonRegions))
        {
            RegionView rView;
            // Won regions get the same diagonal strip in the won colour.
            for (int i = wonRegions[GM.currentPlayer].Count, j = 0; j < i; j++)
            {
                var rList = wonRegions[GM.currentPlayer];
                rView = map.viewFor(rList[j]);
                if (rView == null)
                {
                    continue;
                }
                rView.stripColor(wonRegionStripColor);
                rView.stripAngle(-45);
                rView.stripActive(true);
            }
        }

        return true;
    }

    /// <summary>
    /// Turns off the strips that applyMapModification drew for the current player.
    /// </summary>
    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map)){
            return false;
        }
        if (!DictionaryUtil.isNullOrEmpty(lostRegions)){
            for (int i = lostRegions[GM.currentPlayer].Count, j=0; j < i; j++){
                RegionView rView = map.viewFor(lostRegions[GM.currentPlayer][j]);
                if (rView == null){ 
                    continue;
                }
                rView.stripActive(false);
            }
        }

        if (DictionaryUtil.isNotEmpty(wonRegions))
        {
            for (int i = wonRegions[GM.currentPlayer].Count, j = 0; j < i; j++)
            {
                RegionView rView = map.viewFor(wonRegions[GM.currentPlayer][j]);
                if (rView == null)
                {
                    continue;
                }
                rView.stripActive(false);
            }
        }
        return true;
    }
    #endregion

    #region Utils
    /// <summary>
    /// Example: with firstTurn 1 and CurrentTurn 1, turn 0 comes before the first turn, so the
    /// first player's snapshots are used instead of the current player's.
    /// </summary>
    private Player getReferencePlayer(ScenarioController sController)
    {
        int turn = sController.CurrentTurn - 1;
        Player re = GM.currentPlayer;
        if (turn < sController.Current.firstTurn){
            re = sController.Players.first;
        }
        return re;
    }
    #endregion
    #region Commodity
    /// <summary>
    /// Won minus lost; example: 2 won and 3 lost give -1. A player missing from either dictionary
    /// gives 0.
    /// </summary>
    public int regionsDelta(Player player)
    {
        return (wonRegions == null || !wonRegions.ContainsKey(player) || lostRegions == null || !lostRegions.ContainsKey(player))
            ? (0) :  (wonRegions[player].Count - lostRegions[player].Count);
    }

    public int numDeaths(Player player)
    {
        return player == null || deaths == null || !deaths.ContainsKey(player) ? 0 : deaths[player].Count;
    }

    public int numDamages(Player player)
    {
        return player == null || damages == null || !damages.ContainsKey(player) ? 0 : damages[player].Count;
    }

    public int numPlayedCards(Player player)
    {
        return player == null || playedCards == null || !playedCards.ContainsKey(player) ? 0 : playedCards[player].Count;
    }

    /// <summary>
    /// Sums the cards across all players; because cards are matched by side, a card can be counted
    /// once for each player on that side.
    /// </summary>
    public int numPlayedCards()
    {
        if(DictionaryUtil.isNullOrEmpty(playedCards))
                return 0;

        int count   = 0;

        foreach(Player p in playedCards.Keys)
        {
            count+= playedCards[p].Count;
        }
        return count;

    }

    /// <summary>
    /// Damages have already had dead units removed by filterDamages, so a unit is not counted both
    /// as a death and as a damage within the same player's lists.
    /// </summary>
    public int numCasualties()
    {
        int count = 0;
        if (!DictionaryUtil.isNullOrEmpty(deaths))
        {
            foreach (Player p in deaths.Keys)
            {
                count += deaths[p].Count;
            }
        }
        if (!DictionaryUtil.isNullOrEmpty(damages))
        {
            foreach (Player p in damages.Keys)
            {
                count += damages[p].Count;
            }
        }
        return count;
    }

    /// <summary>
    /// The unit is looked up by id; an unknown unit or a player without a nation side gives false.
    /// </summary>
    private bool playerOwnsUnit(Player player, System.Guid unitId)
    {
        if (player == null || player.nationSide == null)
            return false;
        Unit u = GM.units[unitId];
        return u != null && player.nationSide.contains(u.Nation);
    }

    /// <summary>
    /// Copies the hits and removes those of units that later died. It then walks from the end and
    /// keeps the first entry met for each unit, which is that unit's last hit. Example: [u1 hit A,
    /// u2, u1 hit B] with no deaths becomes [u1 hit B, u2].
    /// </summary>
    private List<UnitDamageInfo> filterDamages(List<UnitDeathInfo> deathInfo, List<UnitDamageInfo> damageInfo)
    {
        if (damageInfo == null)
            return null;
        List<UnitDamageInfo> list = new List<UnitDamageInfo>(damageInfo);

        if (deathInfo != null){
            list.RemoveAll(e => deathInfo.Any(f => f.unitId == e.unitId));
        }

        List<System.Guid> ids = new List<System.Guid>();
        List<UnitDamageInfo> uniqueDamages = new List<UnitDamageInfo>();
        UnitDamageInfo d;
        for(int i = list.Count -1; i >=0; i--){
            d = list[i];
            if(ids.Contains(d.unitId))
                continue;
            uniqueDamages.Add(d);
            ids.Add(d.unitId);
        }
        return uniqueDamages;
    }
    #endregion
}
