/*
 * Decides which land fight comes next before ground battles are fought. The phase runs while the
 * current player has a land battle or a possible fortress assault; a human gets the battle list
 * scene, while a computer picks a target here and jumps to the battle phase through
 * overrideNextPhase. selectAssaultAI rolls a chance from siege, step, leader and fortress values
 * for one random fortress, and each rejected fortress is recorded in the static discardedAssaults
 * list, which is cleared here once no battle or assault remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
public class PhasePreGroundBattle : Phase
{
    public const int minCUForAssault = 3;

    public static List<Region> discardedAssaults { get; private set; }

    public override void resetImpl(bool loading = false)
    {
        initSceneName = "SPelvabex_GUIPhasePreBattleList";
        showNextPhaseButton = false;
        type = GamePhaseType.PreGroundBattle;
        name = SharedData.phaseNames[type];
        showTitle = false;
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController))
            return false;

        if (ListUtil.isNullOrEmpty(sController.Regions.battleList(DomainType.Land, sController.Players.current)) &&
            ListUtil.isNullOrEmpty(sController.Regions.possibleFortressAssaults(sController)))
        {
            // The discarded list lives across phase runs and is emptied here once nothing is left
            // to fight.
            clearDiscardedAssaults();
            return false;
        }

        return true;
    }

    public override bool execute(ScenarioController sController)
    {
        // Last targets are cleared first so a computer turn that finds nothing leaves no stale
        // battle region or fortress behind.
        GM.regions.lastBattleRegion = null;
        GM.regions.lastAssaultedFortress = null;
        GSM.map.nextPhaseFocusRegion = null;

        if (!base.execute(sController))
            return false;


        if (!sController.Players.current.isComputer)
        {
            cancelInitScene = false;
            return true;
        }


        //AI computer:

        bool otherAssaultPossible;
        Region regionToAssault;

        // Each call tries one random fortress; after a rejection the loop goes on only while more
        // than one candidate was available.
        do
        {
            regionToAssault = selectAssaultAI(sController, out otherAssaultPossible);
        }
        while ((regionToAssault == null) && (otherAssaultPossible)); //try one assault at a time, while there are still some possible left to choose, otherwise just pass this turn 

        if (regionToAssault != null)
        {
            GM.regions.lastBattleRegion = regionToAssault;
            GM.regions.lastAssaultedFortress = regionToAssault.structure;

            GSM.map.nextPhaseFocusRegion = regionToAssault;

            GM.phases.overrideNextPhase = GamePhaseType.Battle;
            // The computer path always returns false; the chosen region and the override carry the
            // decision to the battle phase.
            return false;
        }

        var battleRegions = sController.Regions.battleList(DomainType.Land, sController.Players.current);
        if (!ListUtil.isNullOrEmpty(battleRegions))
        {
            // Without an accepted assault, a random ordinary land battle is chosen and no fortress
            // is recorded.
            GM.regions.lastBattleRegion = battleRegions[SystemUtil.randomRange(0, battleRegions.Count - 1)];
            GM.regions.lastAssaultedFortress = null;

            GSM.map.nextPhaseFocusRegion = GM.regions.lastBattleRegion;

            GM.phases.overrideNextPhase = GamePhaseType.Battle;
            return false;
        }

        return false;
    }

    protected Region selectAssaultAI(ScenarioController sc, out bool otherAssaultPossible)
    {
        otherAssaultPossible = false;

        if (sc == null)
        {
            return null;
        }

        var regionsWithFort = sc.Regions.possibleFortressAssaults(sc);
        if (ListUtil.isNullOrEmpty(regionsWithFort))
        {
            return null;
        }

        // Tells the caller to retry only if another fortress remains besides the one drawn now.
        otherAssaultPossible = (regionsWithFort.Count > 1);

        Region region = regionsWithFort[SystemUtil.randomRange(0, regionsWithFort.Count - 1)];

        var structure = region.structure;

        var nationSide = sc.Players.current.nationSide;

        var besiegers = region.unitsAllied(nationSide, false);

        // Fortresses with a siege threshold are rejected unless the besiegers have at least 1.5
        // times its steps, e.g. threshold 6 needs 9 current steps.
        if ((structure.MinStepsToBesiege > 0) && (besiegers.stepsCurrent < structure.MinStepsToBesiege * 1.5f))
        {
            addDiscardedAssault(region);
            return null;
        }

        var siege = new Siege(GM.currentPlayer, region);
        siege.updateBonus();

        // Integer division runs first: with DiceMaxValue 6, 40 / 6 is 6, so surrenderValue 3 gives
        // 50 - 18 = 32, and any value of 6 or more bottoms out at 14.
        int baseAssaultChances = 50 - 40 / GM.sc.DiceMaxValue * Math.Min(siege.surrenderValue, GM.sc.DiceMaxValue);

        int defBonus = 0;

        if (structure.MinStepsToBesiege > 0)
        {
            // Each step over the threshold adds 2 points, capped at 50: 12 steps against a
            // threshold of 6 adds 12.
            defBonus = Math.Min(2 * (besiegers.stepsCurrent - structure.MinStepsToBesiege), 50);
        }

        float diceScale = GM.sc.DiceScale;
        Unit atkLeader = besiegers?.leader(false, false, true, DomainType.Land);
        Unit defLeader = structure.ToStack?.leader(false, false, true, DomainType.Land);

        int atkCF = atkLeader?.CombatFactor(DomainType.Land, BattleRole.Attacker, true) ?? 0;
        int defCF = defLeader?.CombatFactor(DomainType.Land, BattleRole.Defender, true) ?? 0;

        // Leader combat factors shift the chance by 5 points per point of difference, scaled by
        // DiceScale; a missing leader counts as 0.
        int combatModifier = (int)(5.0f * diceScale * (atkCF - defCF));

        int fortModifier = (int)(5.0f * diceScale * (structure.AssaultDefCfMod - structure.AssaultAtkCfMod));

        int chances = baseAssaultChances + defBonus + combatModifier - fortModifier;
        // A random draw no greater than chances accepts the fortress; otherwise it is recorded as
        // discarded.
        if (SystemUtil.randomRange(0, 100) <= chances)
        {
            return region;
        }

        addDiscardedAssault(region);
        return null;
    }

    public override bool applyMapModification(Map map)
    {
        if (!base.applyMapModification(map))
        {
            return false;
        }

        map.setUserInteractions(false);

        return true;
    }

    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map))
        {
            return false;
        }

        map.setUserInteractions();

        return true;
    }

    public override bool executeAI(ScenarioController sController, Map map)
    {
        if (!base.executeAI(sController, map))
            return false;

        return true;
    }

    /// <summary>
    /// Adds a region once; returns false for null or for a region already listed, and creates the
    /// list on first use.
    /// </summary>
    public static bool addDiscardedAssault(Region region)
    {
        if (region == null)
        {
            return false;
        }

        if (discardedAssaults == null)
        {
            discardedAssaults = new List<Region>();
        }

        if (discardedAssaults.Contains(region))
        {
            return false;
        }

        discardedAssaults.Add(region);

        return true;
    }

    public static void clearDiscardedAssaults()
    {
        discardedAssaults = null;
    }
}
