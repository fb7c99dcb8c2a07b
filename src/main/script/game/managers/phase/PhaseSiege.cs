/*
 * Resolves one siege of the current turn and keeps the siege and blockade flags on regions in step
 * with the rules. canExecute builds a Siege from the scenario controller, and Init calls it again
 * before combining attackers and defenders into the engaged stack; the D20 methods pass a dice
 * result or an outcome to that Siege. When the attacker won, endExecute kills the defenders and
 * credits their elimination gains and victory points. It then hands the structure to the attacker,
 * captures convertible units, and refreshes the blockade, the siege flag and the structure view.
 * Whatever the outcome, it records a StatisticSiege and picks the next phase. The static helpers
 * recompute flags for every region or for port neighbours, and list the regions that can be
 * assaulted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhaseSiege : Phase
{

    #region Attributes
    /// <summary>
    /// Attackers and defenders combined in Init, before endExecute kills the defenders, so stats()
    /// can still report every unit that took part; null after resetImpl and until Init succeeds.
    /// </summary>
    private UnitStack engagedUnits;
    /// <summary>
    /// A new Siege is created on every canExecute call and set to null by resetImpl; most instance
    /// members use it without a null check, so they need a successful canExecute first.
    /// </summary>
    public Siege Siege { get; private set; }
    #endregion

    #region Methods

    /// <summary>
    /// Drops the per-siege state so a Siege or engaged stack from an earlier siege is not reused;
    /// the scene name is the prefix followed by the runtime class name.
    /// </summary>
    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + GetType().ToString();
        showNextPhaseButton = false;
        type                = GamePhaseType.Siege;
        name                = SharedData.phaseNames[type];
        this.Siege             = null;
        engagedUnits           = null;
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController)){
            return false;
        }
        // Each call replaces any earlier Siege instance together with the dice result and
        // modifiers that were set on it.
        this.Siege = new Siege(sController);
        return Siege.WellDefined;
    }

    public override bool Init(ScenarioController sController)
    {
        // Calling canExecute here builds a new Siege, and the engaged stack below is built from
        // that new instance.
        if (!canExecute(sController) || Siege == null || !Siege.WellDefined){
            return false;
        }
        // The stack is filled now because endExecute later kills the defender stack.
        engagedUnits = new UnitStack();
        engagedUnits.AddStack(Siege.attackers);
        engagedUnits.AddStack(Siege.defenders);
        return true;
    }

    public override bool endExecute(ScenarioController sc)
    {
        if (!base.endExecute(sc)){
            return false;
        }

        // Statistics are taken before any changes; the killed-unit gains and structure results are
        // written into this same object further down.
        var stat = stats();

        if (Siege.attackerWon){

            if (Siege.defenders != null){
                // kill all the defenders
                sc.Units.KillStack(Siege.defenders, UnitDamageCause.SiegeSurrender, stat.structure.id);
                // and dead leaders?
                sc.Units.ManageDeadLeaders(sc,Siege.defenders,null,Siege.structure);
                // add dead unit gains to statistics
                stat.setKilledUnitGains(Siege.defenders.getEliminationGains(stat.attacker));
                // Elimination gains are computed once against the attacker side and once against
                // the defender side; the points and gold credited next are read back from stat's
                // attacker and defender gains objects.
                stat.setKilledUnitGains(Siege.defenders.getEliminationGains(stat.defender));
                stat.attacker.victoryPoints += stat.atkKilledUnitsGains.resources.victoryPoints;
                stat.defender.victoryPoints += stat.defKilledUnitsGains.resources.victoryPoints;
                stat.attacker.treasury += stat.atkKilledUnitsGains.resources.gold;
                stat.defender.treasury += stat.defKilledUnitsGains.resources.gold;
            }

            // victory points winner OR loser
            sc.Players.current.victoryPoints += victoryPointsWinner;
            // This runs before changeNationality, so Siege.structure.Nation is still the
            // defender's nation, and the loser points go to that player.
            sc.Players.with(Siege.structure.Nation).victoryPoints += victoryPointsLoser;

            // Hands the structure to the attacker's main nation; the returned list holds the
            // treasury, victory point and tension changes that follow from it.
            var srts = sc.Structures.changeNationality(Siege.structure, true, sc, stat.attacker.mainNation, stat.defender, stat.attacker);
            // try to capture units fighting on the structure
            captureUnits(sc, stat, Siege.defenders);

            // An empty result means the transfer changed no treasury, victory points or tension,
            // so these updates are skipped.
            if (srts.Count > 0){
                sc.Players.updateTreasury(srts);
                sc.Players.updateVPs(srts);
                stat.setSRT(srts);
                // The tension changes from all results are added up and applied once to the
                // scenario's tension index.
                int tensionChange = SideResourcesTension.sumTIChanges(srts);
                sc.Current.tensionIndex += tensionChange;
            }

            // The blockade is recomputed for the region, then the siege flag is cleared and the
            // structure anchor view is redrawn to show both.
            SetBlockade(Siege.region, SiegeRules.VerifyBlockade(Siege.region));

            SetSiege(Siege.region, false);
            RegionView rView = sc.Regions.viewForRegion(Siege.region);
            if (rView != null){
                rView.updateAnchorsView(RegionAnchorType.Structure, false);
            }

            // Achievements are counted only for human players.
            if (sc.Players.current.isHuman){
                ACHM.add(AchievementStatType.StatSiegeWon);
            }
        }




        // Recorded whether the siege succeeded or failed; PhaseSiegeDetails later reads the siege
        // statistics for the current turn and player.
        MonoSingleton<StatisticManager>.Instance.addStatisticSiege(sc.Current.currentTurn,sc.Players.current, stat);
        var lstSiege = PhasePreSiege.siegeList(sc);
        // When PhasePreSiege finds no other siege, SiegeDetails follows; otherwise this phase runs
        // again for the next siege.
        sc.Phases.overrideNextPhase = ListUtil.isNullOrEmpty(lstSiege) ? GamePhaseType.SiegeDetails : GamePhaseType.Siege;

        return true;
    }

    /// <summary>
    /// Map-side end step: removes the units killed in the controller step and refreshes the HUD.
    /// </summary>
    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map)){
            return false;
        }

        map.removeDeadUnits();
        GSM.hud.updateHUDInfos();
        return true;
    }

    /// <summary>
    /// For each defender whose ConvertInto unit is not already on the map, that unit is captured
    /// when its nation belongs to the winner side. A unit for which HasSingleMoveDomain(Air) is
    /// true also needs an airport, and one for which HasSingleMoveDomain(Sea) is true also needs a
    /// port. With simulate set, the capture is only recorded in stat. A null sc or stat throws; a
    /// null or empty stack does nothing.
    /// </summary>
    public static void captureUnits(ScenarioController sc, StatisticSiege stat, UnitStack defenderUnits, bool simulate = false)
    {
        if (sc == null || stat == null){
            throw new ArgumentNullException();
        }

        if (Util.isNullOrEmpty(defenderUnits)){
            return;
        }

        Unit defender, convert;
        for (int i = 0; i < defenderUnits.count; i++){
            defender = defenderUnits[i];
            if (defender == null || defender.ConvertInto == null) continue;
            // Skipping units already on the map means a converted unit is never placed twice.
            if (defender.ConvertInto.PoolStatus == UnitStatusType.On_Map) continue;

            convert = defender.ConvertInto;
            if (GM.nationSides.sideFor(convert.Nation) == stat.winnerSide){
                // Example: a convert whose single move domain is Sea passes the air check, then is
                // captured only if stat.structure.IsPort; a unit with neither single domain passes
                // both checks.
                if (!convert.HasSingleMoveDomain(DomainType.Air) || stat.structure.IsAirport){
                    if (!convert.HasSingleMoveDomain(DomainType.Sea) || stat.structure.IsPort){
                        Debug.Log("Siege Capture " + defender.name + " --> " + convert.name);
                        if (!simulate){
                            GM.units.SetUnitStatus(convert, UnitStatusType.On_Map);
                            stat.structure.AddUnit(sc.Units, convert);
                        }
                        stat.addCapture(defender, convert);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a snapshot of the current Siege: the attacker side comes from the attacking stack and
    /// the defender side from the structure's nation. Attacker deaths are always 0. Defender deaths
    /// are the defender count on a win and 0 otherwise. Both killed-unit gains start empty for
    /// endExecute to fill.
    /// </summary>
    public StatisticSiege stats()
    {
        var stat = new StatisticSiege();
        stat.attacker                   = GM.nationSides[Siege.attackers];
        stat.defender                   = GM.nationSides[Siege.structure.Nation];
        stat.isSuccess                  = Siege.attackerWon;
        stat.deathCountAttacker         = 0;
        stat.deathCountDefender         = Siege.attackerWon ? (Siege.defenders == null ? 0 : Siege.defenders.count) : 0;
        stat.defenseValue               = Siege.surrenderValue;
        stat.diceResult                 = Siege.diceResult;
        // The region comes from GM.regions.lastSiegeRegion, not from Siege.region.
        stat.region                     = GM.regions.lastSiegeRegion;
        stat.structure                  = Siege.structure;
        stat.victoryPointWinner         = victoryPointsWinner;
        stat.victoryPointLoser          = victoryPointsLoser;
        stat.atkKilledUnitsGains        = new UnitEliminationGains(stat.attacker);
        stat.defKilledUnitsGains        = new UnitEliminationGains(stat.defender);
        stat.engagedUnits               = this.engagedUnits;
        return stat;
    }

    #endregion

    #region Methods D20
    /// <summary>
    /// The D20 methods only forward to the current Siege, so they need canExecute to have created
    /// one first.
    /// </summary>
    public void setDiceResult(int result)
    {
        Siege.setDiceResult(result);        
    }

    public void setSiegeFailed()
    {
        Siege.setSuccess(false);
    }

    public void setSiegeSucceeded()
    {
        Siege.setSuccess(true);
    }
    #endregion

    #region Properties
    public bool attackerWon
    {
        get { return Siege.attackerWon; }
    }

    /// <summary>
    /// Example: after a failed siege both point properties give 0; after a win they give the
    /// structure's WonVictoryPoints and LosingVictoryPoints.
    /// </summary>
    public int victoryPointsWinner
    {
        get{
            if (!attackerWon){
                return 0;
            }
            return Siege.structure.WonVictoryPoints;
        }
    }

    public int victoryPointsLoser
    {
        get {
            if (!attackerWon){
                return 0;
            }
            return Siege.structure.LosingVictoryPoints;
        }
    }
    #endregion

    #region Static Methods
    /// <summary>
    /// Recomputes the blockade flag and then the siege flag for every region of the scenario; does
    /// nothing when GM.sc is null.
    /// </summary>
    public static void UpdateSiegesAndBlockades()
    {
        ScenarioController sc = GM.sc;
        if (sc == null){
            return;
        }
        int i   = 0;
        int cnt = sc.Regions.count;

        Region region = null;
        
        for(; i < cnt; i++){
            region     = sc.Regions[i];
            SetBlockade(region, SiegeRules.VerifyBlockade(region));
            SetSiege(region, SiegeRules.IsInSiege(region, GM.sc));
        }
    }

    public void AddCurrentSiegeModifier(Modificator mod)
    {
        // The null-conditional call means modifiers are ignored while there is no current Siege.
        this.Siege?.AddModifier(mod);
    }

    public void RemoveCurrentSiegeModifier(CoreModel source, bool force)
    {
        this.Siege?.RemoveModifier(source, force);
    }
    #endregion

    #region Static Methods (Iconize/Siege)
    /// <summary>
    /// True only when the region has an enabled structure anchor whose structure reports a siege;
    /// withModificators is passed through to HasSiege.
    /// </summary>
    public static bool hasSiege(Region region, bool withModificators = true)
    {
        if (region == null) return false;
        RegionAnchorStructure structure = region.structuresAnchor;
        return structure != null && structure.enabled && structure.structure != null && structure.structure.HasSiege(withModificators);
    }

    /// <summary>
    /// With no anchor, setting a siege adds and enables a Structure anchor, while clearing a siege
    /// does nothing. With an anchor, only the structure's flag changes and the anchor's enabled
    /// state is left as it is.
    /// </summary>
    public static void SetSiege(Region region, bool hasSiege)
    {
        if (region == null) return;
        RegionAnchorStructure structure = region.structuresAnchor;
        if (structure == null && hasSiege){
            RegionAnchorStructure anchor = region.addAnchor(RegionAnchorType.Structure) as RegionAnchorStructure;
            if (anchor.structure != null)
                anchor.structure.SetSiege(hasSiege);
            anchor.enabled = hasSiege;
        } else if (structure != null){
            if (structure.structure != null)
                structure.structure.SetSiege(hasSiege);
        }

    }
    #endregion

    #region Static Methods (Iconize/Blockade)
    /// <summary>
    /// Blockade state lives on region.structure; a region without a structure counts as not
    /// blockaded, and SetBlockade ignores it.
    /// </summary>
    public static bool hasBlockade(Region region)
    {
        if (region == null || region.structure == null) return false;
        return region.structure.HasBlockade;
    }

    public static void SetBlockade(Region region, bool state)
    {
        if (region == null || region.structure == null) return;
        region.structure.HasBlockade = state;
    }

    /// <summary>
    /// Recomputes the blockade of every region linked to this one by a port connection. Only
    /// neighbours whose flag actually changed are collected, using RegionList's + operator starting
    /// from null. When none changed, it returns null.
    /// </summary>
    protected static RegionList updateBlockadesAround(Region region, ScenarioController sc)
    {
        if (region == null || sc == null)
            return null;

        RegionList blockaded        = null;
        List<RegionConnection> rcs  = region.connectionsWith(LocomotionType.Port);

        if (!ListUtil.isNullOrEmpty(rcs)){
            RegionConnection rc     = null;
            Region           near   = null;
            for (int i = 0; i < rcs.Count; i++){
                rc = rcs[i];
                if (rc == null) continue;
                near = rc.connectedRegion(region);
                if (near == null) continue;
                bool state = SiegeRules.VerifyBlockade(near);

                // Collecting only changed regions lets updateBlockades redraw just those.
                if (hasBlockade(near) != state){
                    blockaded += near;
                    SetBlockade(near, state);
                }
            }
        }
        return blockaded;
    }

    /// <summary>
    /// After the port neighbours' blockades are updated, each changed neighbour gets its siege flag
    /// recomputed and its structure anchor redrawn if it has a view.
    /// </summary>
    public static void updateBlockades(Region region, ScenarioController sc, Map map)
    {
        if (region == null || sc == null || map == null)
            return;
        RegionList blockaded = updateBlockadesAround(region, sc);
        // RegionList is used here as a bool in the test and as a count in the loop bound, through
        // its conversions.
        if (!blockaded)
            return;

        Region br;
        RegionView bRegionView;
        for (int i = 0; i < blockaded; i++){
            br = blockaded[i];
            if (br == null) continue;
            SetSiege(br, SiegeRules.IsInSiege(br, GM.sc));
            bRegionView = map.viewFor(br);
            if (bRegionView == null) continue;
            bRegionView.updateAnchorsView(RegionAnchorType.Structure, false);

        }
    }
    #endregion

    #region Static Methods (Siege List)
    /// <summary>
    /// Lists the regions held by the current player's side that are under siege. Sides with
    /// assaultsWithoutSiege also get fortifications in their own regions whose structure nation is
    /// outside the side, when at least one allied unit is present. Returns null only for a null
    /// controller.
    /// </summary>
    public static List<Region> assaultList(ScenarioController sc)
    {
        if (sc == null) return null;
        List<Region> regionList = new List<Region>();
        int cnt                 = sc.Regions.count;
        Region region;
        NationSide curSide      = sc.Players.current.nationSide;
        for (int i = 0; i < cnt; i++){
            region = sc.Regions[i];
            if (region.nationSide != curSide)
                continue;

            if (hasSiege(region, true)){
                regionList.Add(region);
                continue;
            }

            if (curSide.assaultsWithoutSiege){
                if (region.structure != null 
                    && region.structure.IsFortification 
                    && !curSide.contains(region.structure.Nation) 
                    && region.unitsAllied(curSide, false, false).count > 0){
                    regionList.Add(region);
                    continue;
                }
            }
        }
        return regionList;
    }
    #endregion
}
