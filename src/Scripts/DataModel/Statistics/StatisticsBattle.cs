/*
 * Records the outcome of one battle: per-side death, panic and lost-step counts, combat modifiers,
 * the winner, victory points, resource changes, kill gains, played cards and the affected unit
 * stacks. getBattleStatistics fills it from a BattleController. toDictionary writes it as a
 * string-keyed dictionary holding ids for game objects. fromDictionary reads it back into
 * placeholder objects that carry only those ids, so updateIdModels must then be called with a
 * ScenarioController to swap in the live objects. The computed properties turn the stored attacker
 * and defender fields into winner and loser views, based on winner.
 */
using System.Collections.Generic;
using UnityEngine;

/// Purpose: store statistics about the PLAY of a battle
public class StatisticBattle
{
    public Region region { get; set; }
    public int cfModifierDefender { get; set; }
    public int deathCountDefender { get; set; }
    public int panicCountDefender { get; set; }
    public int stepsLostCountDefender { get; set; }
    public int cfModifierAttacker { get; set; }
    public int deathCountAttacker { get; set; }
    public int panicCountAttacker { get; set; }
    public int stepsLostCountAttacker { get; set; }
    public List<int> dices { get; set; }
    public int battleVP { get; set; }
    public BattleRole winner { get; set; }
    public NationSide attacker { get; set; }
    public NationSide defender { get; set; }
    public bool loserRouted { get; set; }
    public bool loserRetreated { get; set; }

    public bool isBreakthrough { get; set; }
    public DomainType domain { get; set; }
    public List<RegionConnection> connections { get; set; }
    public RegionConnection mainConnection { get; set; }
    public BattleType battleType { get; set; }
    public Unit leaderAtk { get; set; }
    public Unit leaderDef { get; set; }

    // by side
    public SideResourcesTension atkSRTRegion { get; set; }
    public SideResourcesTension defSRTRegion { get; set; }
    public SideResourcesTension atkSRTStructure { get; set; }
    public SideResourcesTension defSRTStructure { get; set; }

    public UnitEliminationGains atkKilledUnitsGains { get; set; }
    public UnitEliminationGains defKilledUnitsGains { get; set; }

    public List<Card> playedCards { get; set; }

    public UnitStack engagedUnits;
    /// <summary>
    /// Accompanies engagedUnits; both come from the battle controller and are serialized as
    /// separate lists.
    /// </summary>
    public List<int> engagedUnitsInitialSteps;

    public UnitStack woundedUnits;
    public UnitStack killedUnits;
    public UnitStack capturedUnits;
    public UnitStack convertedUnits;
    public Structure assaultedFortress{ get;set; }

    public string order;

    //empty constructor (needed for serialization)
    public StatisticBattle()
    {
        // The step-loss counts, region and assaultedFortress are not set here and keep their type
        // defaults of 0 and null.
        cfModifierDefender = 0;
        deathCountDefender = 0;
        panicCountDefender = 0;
        cfModifierAttacker = 0;
        deathCountAttacker = 0;
        panicCountAttacker = 0;
        battleVP = 0;
        dices = null;
        winner = BattleRole.None;
        loserRouted = false;
        loserRetreated = false;
        isBreakthrough = false;
        attacker = null;
        defender = null;
        mainConnection = null;
        connections = null;
        domain = DomainType.None;
        battleType = BattleType.None;
        leaderAtk = null;
        leaderDef = null;
        playedCards = null;

        engagedUnits = null;
        engagedUnitsInitialSteps = null;
        woundedUnits = null;
        killedUnits = null;
        capturedUnits = null;
        convertedUnits = null;

        // The four resource-tension slots and both kill-gain members start at their defaults.
        // setSRT, setKilledUnitGains or getBattleStatistics fill them later.
        atkSRTRegion = default(SideResourcesTension);
        defSRTRegion = default(SideResourcesTension);
        atkSRTStructure = default(SideResourcesTension);
        defSRTStructure = default(SideResourcesTension);
        atkKilledUnitsGains = default(UnitEliminationGains);
        defKilledUnitsGains = default(UnitEliminationGains);
    }

    #region computed properties
    public NationSide loserSide { get {
            // A draw (winner None) has no loser, so null is returned; winnerSide below does the
            // same.
            if (winner == BattleRole.Defender)
                return attacker;
            if (winner == BattleRole.Attacker)
                return defender;
            return null;
        } }

    public NationSide winnerSide
    {
        get
        {
            if (winner == BattleRole.Attacker)
                return attacker;
            if (winner == BattleRole.Defender)
                return defender;
            return null;
        }
    }

    public bool nothingHappened
    {
        get
        {
            // Lost steps, a voluntary retreat and resource changes are not considered; only
            // deaths, panics and a rout of the loser count.
            return deathCountAttacker == 0 && deathCountDefender == 0 && panicCountAttacker == 0 && panicCountDefender == 0 && !loserRouted;
        }
    }

    public int killedBySide(NationSide side)
    {
        // Counts the units the given side killed, which are the other side's deaths. In a draw
        // winnerSide is null, so a non-null side falls through to deathCountWinner, which then
        // reads the defender's deaths. For example, with 2 attacker and 3 defender deaths, either
        // side gets 3.
        if (side == winnerSide)
            return deathCountLoser;
        return deathCountWinner;
    }
    public int panickedBySide(NationSide side)
    {
        if (side == winnerSide)
            return panicCountLoser;
        return panicCountWinner;
    }

    public CardDeck cardsPlayedBySide(NationSide side)
    {
        // Builds a new deck on each call from the playedCards whose Side equals the given side;
        // null cards and a null list are skipped.
        CardDeck cards = new CardDeck();
        int playedCardsCnt = playedCards != null ? playedCards.Count : 0;
        for (int i = 0; i < playedCardsCnt; i++)
        {
            Card card = playedCards[i];
            if (card == null || card.Side != side) continue;
            cards.addCard(card,-1);
        }
        return cards;
    }

    /// <summary>
    /// draw is read purely from winner, so a statistic whose winner was never set also counts as a
    /// draw.
    /// </summary>
    public bool draw { get { return winner == BattleRole.None; } }
    public bool winnerHasNoDeathAndPanics { get {
            return deathCountWinner + panicCountWinner == 0;
        } }
    /// <summary>
    /// Any winner other than Attacker, including None, makes these read the defender fields as the
    /// winner's. Example: winner None, deathAtk 1, deathDef 4 gives deathCountWinner 4 and
    /// deathCountLoser 1.
    /// </summary>
    public int deathCountWinner { get { return winner == BattleRole.Attacker ? deathCountAttacker : deathCountDefender; } }
    public int deathCountLoser { get { return winner == BattleRole.Attacker ? deathCountDefender : deathCountAttacker; } }
    public int panicCountWinner { get { return winner == BattleRole.Attacker ? panicCountAttacker : panicCountDefender; } }
    public int panicCountLoser { get { return winner == BattleRole.Attacker ? panicCountDefender : panicCountAttacker; } }
    /// <summary>
    /// A new list is built on each read, always in the order attacker region, defender region,
    /// attacker structure, defender structure.
    /// </summary>
    public List<SideResourcesTension> srtChanges { get { return new List<SideResourcesTension> { atkSRTRegion, defSRTRegion, atkSRTStructure, defSRTStructure }; } }

    public void setSRT(List<SideResourcesTension> list)
    {
        // Routes each entry to one of the four slots by its side and type. Entries with a null
        // side, with a side that is neither attacker nor defender, or with another type are
        // skipped. A later entry for the same slot replaces an earlier one. attacker and defender
        // must already be set, or nothing matches.
        if (ListUtil.isNullOrEmpty(list))
            return;
        for (int i = 0; i < list.Count;i++)
        {
            SideResourcesTension srt = list[i];
            if (srt.side == null)
                continue;
            if (srt.side == attacker)
            {
                if (srt.type == SideResourcesTensionType.Region)
                    atkSRTRegion = srt;
                else if (srt.type == SideResourcesTensionType.Structure)
                    atkSRTStructure = srt;
            }
            else if (srt.side == defender)
            {
                if (srt.type == SideResourcesTensionType.Region)
                    defSRTRegion = srt;
                else if (srt.type == SideResourcesTensionType.Structure)
                    defSRTStructure = srt;
            }
        }
    }

    public void setKilledUnitGains(UnitEliminationGains ueg)
    {
        // Unlike setSRT, this adds to the stored gains, so repeated calls for the same side
        // accumulate. The side must equal attacker or defender; anything else is ignored.
        if (ueg.side == null)
            return;
        if (ueg.side == attacker)
        {
            atkKilledUnitsGains = atkKilledUnitsGains.Add(ueg);
            return;
        }
        if (ueg.side == defender)
        {
            defKilledUnitsGains = defKilledUnitsGains.Add(ueg);
        }
    }

    public void addCapture(Unit captured, Unit converted)
    {
        // Both units are required; if either is null neither is recorded, so the captured and
        // converted stacks grow together. Each stack is created on first use.
        if (captured == null || converted == null)
            return;
        if (capturedUnits == null)
            capturedUnits = new UnitStack();
        capturedUnits.addUnit(captured);
        if (convertedUnits == null)
            convertedUnits = new UnitStack();
        convertedUnits.addUnit(converted);
    }

    // for winner
    public int winnerVPFromRegionStructure
    {
        get
        {
            // Winner's VP change from the battle region plus the structure. This and the VP and
            // treasury properties below all pick the winner's or the loser's slots from winner,
            // and each returns 0 when winner is None.
            if (winner == BattleRole.Attacker )
                return atkSRTRegion.vpChange + atkSRTStructure.vpChange;
            else if (winner == BattleRole.Defender)
                return defSRTRegion.vpChange + defSRTStructure.vpChange;
            return 0;
        }
    }

    public int winnerVPFromUnits
    {
        get
        {
            // VP earned from eliminated units come from the winner's kill gains.
            if (winner == BattleRole.Attacker)
                return atkKilledUnitsGains.resources.victoryPoints;
            else if (winner == BattleRole.Defender)
                return defKilledUnitsGains.resources.victoryPoints;
            return 0;
        }
    }

    //for the loser
    public int loserVPFromRegionStructure
    {
        get
        {
            // The loser's slots are the defender's when the attacker won, and the attacker's when
            // the defender won.
            if (winner == BattleRole.Attacker)
                return defSRTRegion.vpChange + defSRTStructure.vpChange;
            else if (winner == BattleRole.Defender)
                return atkSRTRegion.vpChange + atkSRTStructure.vpChange;
            return 0;
        }
    }

    public int loserVPFromUnits
    {
        get
        {
            if (winner == BattleRole.Attacker)
                return defKilledUnitsGains.resources.victoryPoints;
            else if (winner == BattleRole.Defender)
                return atkKilledUnitsGains.resources.victoryPoints;
            return 0;
        }
    }

    // for winner
    public int winnerTreasuryFromRegionStructure
    {
        get
        {
            // Gold counterpart of winnerVPFromRegionStructure, summing the region and structure
            // goldChange.
            if (winner == BattleRole.Attacker)
                return atkSRTRegion.goldChange + atkSRTStructure.goldChange;
            else if (winner == BattleRole.Defender)
                return defSRTRegion.goldChange + defSRTStructure.goldChange;
            return 0;
        }
    }

    public int winnerTreasuryFromUnits
    {
        get
        {
            // Gold from eliminated units is read from the kill gains' resources, like the VP
            // above.
            if (winner == BattleRole.Attacker)
                return atkKilledUnitsGains.resources.gold;
            else if (winner == BattleRole.Defender)
                return defKilledUnitsGains.resources.gold;
            return 0;
        }
    }

    //for the loser
    public int loserTreasuryFromRegionStructure
    {
        get
        {
            if (winner == BattleRole.Attacker)
                return defSRTRegion.goldChange + defSRTStructure.goldChange;
            else if (winner == BattleRole.Defender)
                return atkSRTRegion.goldChange + atkSRTStructure.goldChange;
            return 0;
        }
    }

    public int loserTreasuryFromUnits
    {
        get
        {
            if (winner == BattleRole.Attacker)
                return defKilledUnitsGains.resources.gold;
            else if (winner == BattleRole.Defender)
                return atkKilledUnitsGains.resources.gold;
            return 0;
        }
    }

    #endregion computed properties

    #region debug

    /// <summary>
    /// Named toString in lower case, so it is a separate method and does not override
    /// object.ToString. It builds a one-line debug summary of the counts, flags, winner and side
    /// names.
    /// </summary>
    public string toString()
    {
        return string.Format(
            "deathCountDefender " + deathCountDefender.ToString() +
            " / panicCountDefender " + panicCountDefender.ToString() +
            " / deathCountAttacker " + deathCountAttacker.ToString() +
            " / panicCountAttacker " + panicCountAttacker.ToString() +
            " / victoryPoint " + battleVP.ToString() +
            " / loserRouted " + loserRouted.ToString() +
            " / loserRetreated " + loserRetreated.ToString() +
            " / winner " + winner.ToString() +
            " / attacker " + attacker.DisplayName +
            " / defender " + defender.DisplayName
        );
    }
    #endregion debug

    #region factory
    public static StatisticBattle getBattleStatistics (BattleController bc)
    {
        // A null controller yields a statistic holding only default values rather than null.
        // Resource-tension changes and captures are not filled here; setSRT and addCapture supply
        // them.
        StatisticBattle stat = new StatisticBattle();
        if (bc == null)
            return stat;
        
        if (bc.IsFortressAssault)
            stat.assaultedFortress = bc.Region.structure;

        //general usefull 
        stat.cfModifierAttacker = bc.StatMainRoundCfModAttacker;
        stat.cfModifierDefender = bc.StatMainRoundCfModDefender;
        // The same variable is reused for four lookups, and a null stack counts as 0.
        UnitStack us = bc.DeadUnits(BattleRole.Attacker);
        stat.deathCountAttacker = us == null ? 0 : us.count;
        us = bc.DeadUnits(BattleRole.Defender);
        stat.deathCountDefender = us == null ? 0 : us.count;
        us = bc.PanickedUnits(BattleRole.Attacker);
        stat.panicCountAttacker = us == null ? 0 : us.count;
        us = bc.PanickedUnits(BattleRole.Defender);
        stat.panicCountDefender = us == null ? 0 : us.count;
        stat.stepsLostCountAttacker = bc.StepsLostDuringBattleCount(BattleRole.Attacker);
        stat.stepsLostCountDefender = bc.StepsLostDuringBattleCount(BattleRole.Defender);

        stat.attacker = bc.Attacker != null ? bc.Attacker.nationSide : null;
        stat.defender = bc.Defender != null ? bc.Defender.nationSide : null;
        stat.leaderAtk = bc.CombatLeader(BattleRole.Attacker, true, true);
        stat.leaderDef = bc.CombatLeader(BattleRole.Defender, true, true);

        stat.winner = bc.Winner();
        // Victory points are requested for the winning role computed on the line above, so these
        // two lines must stay in this order.
        stat.battleVP = bc.VictoryPoints(stat.winner);
        stat.region = bc.Region;
        stat.domain = bc.Domain;
        stat.connections = bc.GetAttackerConnections();
        stat.mainConnection = bc.GetMainAttackerConnection();

        // A voluntary retreat cancels the rout check. loserRouted is true only when some role was
        // routed and that role is not the winner. Example: RoutedRole Defender, winner Attacker
        // and no voluntary retreat gives true; with a voluntary retreat it gives false and
        // loserRetreated true.
        BattleRole loserRole = bc.VoluntaryRetreat ? BattleRole.None : bc.RoutedRole;
        stat.loserRouted = loserRole != BattleRole.None && loserRole != stat.winner;
        stat.loserRetreated = bc.VoluntaryRetreat;

        // Gives each kill-gain member its side. toDictionary skips gains whose side is null, so
        // this is what lets them be written.
        stat.atkKilledUnitsGains = new UnitEliminationGains(stat.attacker, null);
        stat.defKilledUnitsGains = new UnitEliminationGains(stat.defender, null);
        stat.dices = bc.Dices;
        stat.battleType = bc.CurrentBattleType;

        if (bc.StatPlayedCards != null)
            stat.playedCards = bc.StatPlayedCards.ToList();

        stat.engagedUnits = bc.StatEngagedUnits;
        stat.engagedUnitsInitialSteps = bc.StatEngagedUnitsInitialSteps;
        stat.killedUnits = bc.StatKilledUnits;
        stat.woundedUnits = bc.StatWoundedUnits;
        stat.isBreakthrough = bc.AttackerUnits.hasInBreakthrough;

        return stat;
    }
    #endregion

    #region serialization
    public Dictionary<string, object> toDictionary()
    {
        // The scalar counts, flags and enums are always written. Each optional entry is added only
        // when it has content: references become ids, lists of models become guid lists, and
        // resource-tension and gain entries are nested dictionaries. fromDictionary reads the same
        // keys.
        Dictionary<string, object> dict = new Dictionary<string, object>();

        if (region != null)
            dict.Add("region", region.id); 
        dict.Add("cfModDef", cfModifierDefender);
        dict.Add("deathDef", deathCountDefender);
        dict.Add("panicDef", panicCountDefender);
        dict.Add("stepsLostDef", stepsLostCountDefender);
        dict.Add("cfModAtk", cfModifierAttacker);
        dict.Add("deathAtk", deathCountAttacker);
        dict.Add("panicAtk", panicCountAttacker);
        dict.Add("stepsLostAtk", stepsLostCountAttacker);
        dict.Add("vp", battleVP);
        dict.Add("winner", winner);
        dict.Add("loserRouted", loserRouted);
        dict.Add("loserRetreated", loserRetreated);

        dict.Add("domain", domain);
        dict.Add("battleType", battleType);
        dict.Add("breakthrough", isBreakthrough);

        // Slots whose type is still None, such as ones setSRT never filled, are omitted.
        if (atkSRTRegion.type != SideResourcesTensionType.None)
            dict.Add("atkSRTRegion", atkSRTRegion.toDictionary());
        if (defSRTRegion.type != SideResourcesTensionType.None)
            dict.Add("defSRTRegion", defSRTRegion.toDictionary());
        if (atkSRTStructure.type != SideResourcesTensionType.None)
            dict.Add("atkSRTStructure", atkSRTStructure.toDictionary());
        if (defSRTStructure.type != SideResourcesTensionType.None)
            dict.Add("defSRTStructure", defSRTStructure.toDictionary());

        if (atkKilledUnitsGains.side != null)
            dict.Add("atkUEG", atkKilledUnitsGains.toDictionary());
        if (defKilledUnitsGains.side != null)
            dict.Add("defUEG", defKilledUnitsGains.toDictionary());

        if (dices != null)
            dict.Add("dices", dices);

        if (attacker != null)
            dict.Add("attacker", attacker.id);
        if (defender != null)
            dict.Add("defender", defender.id);

        if (mainConnection != null)
            dict.Add("mainConnection", mainConnection.id);
        if (connections != null)
            dict.Add("connections", Util.coreModelsToGuidList(connections));

        if (leaderAtk != null)
            dict.Add("leaderAtk", leaderAtk.id);
        if (leaderDef != null)
            dict.Add("leaderDef", leaderDef.id);
        
        if(!ListUtil.isNullOrEmpty(playedCards))
            dict.Add("cards", Util.coreModelsToGuidList(playedCards));

        // Empty stacks are left out as well as null ones, so fromDictionary then leaves those
        // members unchanged.
        if (!Util.isNullOrEmpty(engagedUnits))
            dict.Add("engaged", Util.coreModelsToGuidList(engagedUnits.ToList()));
        if (!ListUtil.isNullOrEmpty(engagedUnitsInitialSteps))
            dict.Add("initialSteps", engagedUnitsInitialSteps);

        if (!Util.isNullOrEmpty(woundedUnits))
            dict.Add("wounded", Util.coreModelsToGuidList(woundedUnits.ToList()));
        if (!Util.isNullOrEmpty(killedUnits))
            dict.Add("killed", Util.coreModelsToGuidList(killedUnits.ToList()));
        if (!Util.isNullOrEmpty(convertedUnits))
            dict.Add("converted", Util.coreModelsToGuidList(convertedUnits.ToList()));
        if (!Util.isNullOrEmpty(capturedUnits))
            dict.Add("captured", Util.coreModelsToGuidList(capturedUnits.ToList()));
        return dict;
    }

    public bool fromDictionary(Dictionary<string, object> dict)
    {
        // Returns false on a null or empty dictionary without touching any member. Otherwise it
        // reads the keys and returns true, and missing optional keys leave their members as they
        // were.
        if (DictionaryUtil.isNullOrEmpty(dict))
            return false;

        // These six are rebuilt even when their key is absent, as placeholders carrying only an
        // id; updateIdModels replaces them with the scenario's objects.
        region = new Region(ParserUtil.GetGuid(dict, "region"));
        attacker = new NationSide(ParserUtil.GetGuid(dict, "attacker"));
        defender = new NationSide(ParserUtil.GetGuid(dict, "defender"));
        mainConnection = new RegionConnection(ParserUtil.GetGuid(dict, "mainConnection"));
        leaderAtk = new Unit(ParserUtil.GetGuid(dict, "leaderAtk"));
        leaderDef = new Unit(ParserUtil.GetGuid(dict, "leaderDef"));

        cfModifierDefender = ParserUtil.GetInt32(dict, "cfModDef");
        deathCountDefender = ParserUtil.GetInt32(dict, "deathDef");
        panicCountDefender = ParserUtil.GetInt32(dict, "panicDef");
        stepsLostCountDefender = ParserUtil.GetInt32(dict, "stepsLostDef");
        cfModifierAttacker = ParserUtil.GetInt32(dict , "cfModAtk");
        deathCountAttacker = ParserUtil.GetInt32(dict, "deathAtk");
        panicCountAttacker = ParserUtil.GetInt32(dict, "panicAtk");
        stepsLostCountAttacker = ParserUtil.GetInt32(dict, "stepsLostAtk");
        battleVP = ParserUtil.GetInt32(dict , "vp");
        if (dict.ContainsKey("dices"))
            dices = ParserUtil.GetIntList(dict, "dices");
        // A missing boolean keeps the member's current value, which is passed as the default.
        loserRouted = ParserUtil.GetBoolean(dict , "loserRouted", loserRouted);
        loserRetreated = ParserUtil.GetBoolean(dict , "loserRetreated", loserRetreated);
        isBreakthrough = ParserUtil.GetBoolean(dict , "breakthrough", isBreakthrough);
        // Enums are read back as strings, with an empty string as the default and None passed as
        // the fallback.
        winner = EnumTypes.str2EnumType<BattleRole>(ParserUtil.GetString(dict , "winner", ""), BattleRole.None);
        domain = EnumTypes.str2EnumType<DomainType>(ParserUtil.GetString(dict , "domain", ""), DomainType.None);
        battleType = EnumTypes.str2EnumType<BattleType>(ParserUtil.GetString(dict , "battleType", ""), BattleType.None);

        if (dict.ContainsKey("atkSRTRegion"))
        {
            // Each nested block is read into a local and then assigned to its member.
            SideResourcesTension s = default(SideResourcesTension);
            s.fromDictionary(dict["atkSRTRegion"] as Dictionary<string, object>);
            atkSRTRegion = s;
        }
        if (dict.ContainsKey("defSRTRegion"))
        {
            SideResourcesTension s = default(SideResourcesTension);
            s.fromDictionary(dict["defSRTRegion"] as Dictionary<string, object>);
            defSRTRegion = s;
        }
        if (dict.ContainsKey("atkSRTStructure"))
        {
            SideResourcesTension s = default(SideResourcesTension);
            s.fromDictionary(dict["atkSRTStructure"] as Dictionary<string, object>);
            atkSRTStructure = s;
        }
        if (dict.ContainsKey("defSRTStructure"))
        {
            SideResourcesTension s = default(SideResourcesTension);
            s.fromDictionary(dict["defSRTStructure"] as Dictionary<string, object>);
            defSRTStructure = s;
        }
        if (dict.ContainsKey("atkUEG"))
        {
            UnitEliminationGains ueg = default(UnitEliminationGains);
            ueg.fromDictionary(dict["atkUEG"] as Dictionary<string, object>);
            atkKilledUnitsGains = ueg;
        }
        if (dict.ContainsKey("defUEG"))
        {
            UnitEliminationGains ueg = default(UnitEliminationGains);
            ueg.fromDictionary(dict["defUEG"] as Dictionary<string, object>);
            defKilledUnitsGains = ueg;
        }


        if (dict.ContainsKey("cards"))
        {
            List<System.Guid> cardIds = ParserUtil.GetGuidList(dict, "cards");
            if (cardIds != null)
            {
                playedCards = new List<Card>();
                for (int i = 0, cnt = cardIds.Count; i < cnt; i++)
                {
                    // Cards are placeholders holding only the id until updateIdModels resolves
                    // them.
                    playedCards.Add(new Card(cardIds[i]));
                }
            }
        }
        if (dict.ContainsKey("connections"))
        {
            List<System.Guid> connIds = ParserUtil.GetGuidList(dict, "connections");
            if (connIds != null)
            {
                connections = new List<RegionConnection>();
                for (int i = 0, cnt = connIds.Count; i < cnt; i++)
                {
                    connections.Add(new RegionConnection (connIds[i]) );
                }
            }
        }
        if (dict.ContainsKey("engaged"))
        {
            // Unit stacks are rebuilt by fromList from the stored list.
            engagedUnits = new UnitStack();
            engagedUnits.fromList(dict["engaged"] as List<object>);
        }
        if (dict.ContainsKey("initialSteps"))
            engagedUnitsInitialSteps = ParserUtil.GetIntList(dict, "initialSteps", engagedUnitsInitialSteps);
        if (dict.ContainsKey("wounded"))
        {
            woundedUnits = new UnitStack();
            woundedUnits.fromList(dict["wounded"] as List<object>);
        }
        if (dict.ContainsKey("killed"))
        {
            killedUnits = new UnitStack();
            killedUnits.fromList(dict["killed"] as List<object>);
        }
        if (dict.ContainsKey("captured"))
        {
            capturedUnits = new UnitStack();
            capturedUnits.fromList(dict["captured"] as List<object>);
        }
        if (dict.ContainsKey("converted"))
        {
            convertedUnits = new UnitStack();
            convertedUnits.fromList(dict["converted"] as List<object>);
        }
        return true;
    }

    public void updateIdModels(ScenarioController sc)
    {
        // Must run after fromDictionary. It looks each stored id up in the scenario and replaces
        // the placeholder with the object found; a null scenario leaves everything as it is.
        if (sc == null)
            return;

        if (region != null)
            region = sc.Regions[region.id];
        // assaultedFortress is not stored, so it is rebuilt from the resolved region's structure
        // for fortress-assault battles.
        if (battleType == BattleType.FortressAssault && region != null)
            assaultedFortress = region.structure;

        if (leaderAtk != null)
            leaderAtk = sc.Units[leaderAtk.id];
        if (leaderDef != null)
            leaderDef = sc.Units[leaderDef.id];

        if (attacker != null)
            attacker = sc.NationSides[attacker.id];
        if (defender != null)
            defender = sc.NationSides[defender.id];

        if (mainConnection != null)
            mainConnection = sc.RegionsConnections[mainConnection.id];
        if (connections != null)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                connections[i] = sc.RegionsConnections[connections[i].id];
            }
            // Connections that resolved to null are dropped, so the list can shrink; playedCards
            // below is treated the same way.
            connections.RemoveAll((RegionConnection c) => c == null);
        }

        // The resource-tension slots and the kill gains resolve their own references.
        atkSRTRegion.updateIdModels(sc);
        defSRTRegion.updateIdModels(sc);
        atkSRTStructure.updateIdModels(sc);
        defSRTStructure.updateIdModels(sc);

        atkKilledUnitsGains.updateIdModels(sc);
        defKilledUnitsGains.updateIdModels(sc);

        if (playedCards != null)
        {
            for (int i = 0; i < playedCards.Count; i++)
                playedCards[i] = sc.Cards[playedCards[i].id];
            playedCards.RemoveAll((Card c) => c == null);
        }

        // Each unit stack resolves its members in place.
        if(engagedUnits != null)
            engagedUnits.updateIdModels(sc);

        if (killedUnits != null)
            killedUnits.updateIdModels(sc);

        if (woundedUnits != null)
            woundedUnits.updateIdModels(sc);

        if (capturedUnits != null)
            capturedUnits.updateIdModels(sc);

        if (convertedUnits != null)
            convertedUnits.updateIdModels(sc);
    }
    #endregion serialization
}
