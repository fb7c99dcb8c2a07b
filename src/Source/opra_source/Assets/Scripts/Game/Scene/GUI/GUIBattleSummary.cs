/*
 * Fills the battle summary screen from the battle stored in GM.gameScene.summaryBattle, which the
 * battle details panel sets before opening it. start copies that battle into pBattle and then runs
 * the section setters in turn: background, title, combat-factor modifiers, flags, leaders, unit
 * losses and the rout and retreat markers, then fills the info line. The info line's card buttons
 * and the cards window's close event are wired in start and unwired in OnDestroy; clicking a
 * side's cards shows the cards that side played. Closing clears summaryBattle so a later start
 * finds nothing stale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleSummary : GUIScene
{
    public GUIUnit atkLeader;
    public GUIUnit defLeader;
    public RawImage atkFlag;
    public RawImage defFlag;
    public RawImage atkFlagVictory;
    public RawImage defFlagVictory;
    public RawImage background;
    public Text title;
    public Text atkCFMod;
    public Text defCFMod;
    public UnitStackContainerView atkLossCU;
    public UnitStackContainerView atkLossSU;
    public UnitStackContainerView defLossCU;
    public UnitStackContainerView defLossSU;
    public GUIBattleSummaryInfoLine infoLine;
    public GUIBattleSummaryCards cards;
    public GameObject atkRouted;
    public GameObject defRouted;
    public GameObject atkRetreated;
    public GameObject defRetreated;
    public TooltipComponent atkFlagTT;
    public TooltipComponent defFlagTT;

    /// <summary>
    /// Battle being shown; only set once start passes its null check, and every setter below reads
    /// it.
    /// </summary>
    private StatisticBattle pBattle;

    public override void AwakeGui()
    {
        isPhaseScene = false;
        base.AwakeGui();
    }

    protected override void start()
    {
        // Without a stored battle the scene stays unfilled and base.start is not called.
        if (GM.gameScene == null || GM.gameScene.summaryBattle == null)
            return;

        base.start();
        pBattle = GM.gameScene.summaryBattle;
        
        setBackground();
        setTitle();
        setCombatFactors();
        setFlags();
        setLeaders();
        setUnits();
        setRoutMessage();
        setRetreatMessage();

        if (infoLine != null)
        {
            // Counts a side's non-leader units that are off the map or dead and passes it as that
            // side's death figure; for example three non-leader attackers with one dead gives 1.
            int attAlive = pBattle.engagedUnits.withSide(pBattle.attacker)
                .NewStackWith(u => u.Category != UnitCategoryType.Leader && (u.PoolStatus != UnitStatusType.On_Map || u.IsDead))
                .count;
            int defAlive = pBattle.engagedUnits.withSide(pBattle.defender)
                .NewStackWith(u => u.Category != UnitCategoryType.Leader && (u.PoolStatus != UnitStatusType.On_Map || u.IsDead))
                .count;

            infoLine.setConnection(pBattle.mainConnection);
            infoLine.setPlayerInfo(BattleRole.Attacker, pBattle.panicCountAttacker, pBattle.stepsLostCountAttacker, attAlive, pBattle.cardsPlayedBySide(pBattle.attacker).count);
            infoLine.setPlayerInfo(BattleRole.Defender, pBattle.panicCountDefender, pBattle.stepsLostCountDefender, defAlive, pBattle.cardsPlayedBySide(pBattle.defender).count);
            
            // Subscribed here and removed in OnDestroy; a click re-filters pBattle.playedCards for
            // that side.
            infoLine.OnAttackerCardsClickedEvent += displayAttackerCards;
            infoLine.OnDefenderCardsClickedEvent += displayDefenderCards;
        }


        if (cards != null)
        {
            // Lets the info line drop its card-button glow when the cards window closes.
            cards.OnClosedEvent += onCardsWindowClosed;
        }
    }

    public void onCardsWindowClosed()
    {
        infoLine.unselectCardButtons();
    }

    public void displayAttackerCards()
    {
        setCards(BattleRole.Attacker);
    }

    public void displayDefenderCards()
    {
        setCards(BattleRole.Defender);
    }

    /// <summary>
    /// Picks the assault background when a fortress was assaulted, else the field-battle one; if
    /// the matching theme texture is null the background keeps its current texture.
    /// </summary>
    public void setBackground()
    {
        if (pBattle.assaultedFortress == null && UIM.theme.battleSummaryBackground != null)
        {
            background.texture = (Texture)UIM.theme.battleSummaryBackground;
        }
        else if (pBattle.assaultedFortress != null && UIM.theme.assaultSummaryBackground != null)
        {
            background.texture = (Texture)UIM.theme.assaultSummaryBackground;
        }   
    }

    public void setTitle()
    {
        if (title != null)
        {
            // Assaults are titled after the region's structure, other battles after the region,
            // both through localized format strings.
            if (pBattle.assaultedFortress != null)
            {
                title.text = string.Format(L.str("Battle_HUD_Assault_Title"), L.str(pBattle.region.structure.name));
            }
            else
            {
                title.text = string.Format(L.str("Battle_HUD_Title"), L.str(pBattle.region.name));
            }
        }
    }

    public void setCombatFactors()
    {
        if (atkCFMod != null)
        {
            // Colour and text are both derived from the same modifier value and combined into one
            // coloured string.
            Color c = Colors.colorForDelta(pBattle.cfModifierAttacker);
            string txt = TextUtil.intToDeltaString(pBattle.cfModifierAttacker);
            atkCFMod.text = TextUtil.toColor(txt, c);
        }

        if (defCFMod != null)
        {
            Color c = Colors.colorForDelta(pBattle.cfModifierDefender);
            string txt = TextUtil.intToDeltaString(pBattle.cfModifierDefender);
            defCFMod.text = TextUtil.toColor(txt, c);
        }
    }

    public void setFlags()
    {
        if (atkFlag != null)
        {
            // A flag that fails to load leaves its image hidden; the victory marker shows only on
            // the winner's side and the tooltip carries the side's display name.
            string atkFlagPath = GM.currentScenario.pathToScenarioGraphx(pBattle.attacker?.flag);
            Texture2D atkTex = MonoSingleton<AssetManager>.Instance.loadTexture(atkFlagPath);
            if (atkTex != null)
            {
                atkFlag.texture = atkTex;
            }
            atkFlag.gameObject.SetActive(atkTex != null);
        }
        if (atkFlagVictory != null)
        {
            atkFlagVictory.gameObject.SetActive(pBattle.winner == BattleRole.Attacker);
        }
        if (atkFlagTT != null)
        {
            atkFlagTT.SetText(pBattle.attacker.DisplayName);
        }

        if (defFlag != null)
        {
            string defFlagPath = GM.currentScenario.pathToScenarioGraphx(pBattle.defender?.flag);
            Texture2D defTex = MonoSingleton<AssetManager>.Instance.loadTexture(defFlagPath);
            if (defTex != null)
            {
                defFlag.texture = defTex;
            }
            defFlag.gameObject.SetActive(defTex != null);
        }
        if (defFlagVictory != null)
        {
            defFlagVictory.gameObject.SetActive(pBattle.winner == BattleRole.Defender);
        }
        if (defFlagTT != null)
        {
            defFlagTT.SetText(pBattle.defender.DisplayName);
        }
    }

    public void setLeaders()
    {
        if (atkLeader != null)
        {
            // With no leader the slot is marked transparent rather than given a stack.
            if (pBattle.leaderAtk == null)
            {
                atkLeader.transparent = true;
            }
            else
            {
                atkLeader.transparent = false;
                atkLeader.setStack(pBattle.leaderAtk);
            }
        }

        if (defLeader != null)
        {
            if (pBattle.leaderDef == null)
            {
                defLeader.transparent = true;
            }
            else
            {
                defLeader.transparent = false;
                defLeader.setStack(pBattle.leaderDef);
            }
        }
    }

    private void setCards(BattleRole battleRole)
    {
        // Nothing opens when no cards were played or there is no cards window.
        if (ListUtil.isNullOrEmpty(pBattle.playedCards) || cards == null)
        {
            return;
        }

        List<Card> playedBySide = new List<Card>();
        // Keeps cards whose side matches the side of the requested role; a card from any other
        // side is skipped.
        for (int i = 0; i < pBattle.playedCards.Count; i++)
        {
            if (pBattle.playedCards[i].Side == pBattle.attacker && battleRole == BattleRole.Attacker)
            {
                playedBySide.Add(pBattle.playedCards[i]);
            }
            else if (pBattle.playedCards[i].Side == pBattle.defender && battleRole == BattleRole.Defender)
            {
                playedBySide.Add(pBattle.playedCards[i]);
            }
        }

        // The window opens only when this side played at least one card, so an empty side leaves
        // it as it was.
        if (playedBySide.Count > 0)
        {
            cards.setCards(playedBySide);
            cards.open();
        }
    }

    private void setUnits()
    {
        // LossDict: Unit -> StepsLost in the battle
        CountDictionary<Unit> lossesDict = new CountDictionary<Unit>();
        // Losses are only computed when engagedUnits and engagedUnitsInitialSteps have the same
        // count, because index i pairs each unit with its starting steps; otherwise the dictionary
        // stays empty and the units are still listed.
        if (Util.isNotEmpty(pBattle.engagedUnits) && !ListUtil.isNullOrEmpty(pBattle.engagedUnitsInitialSteps) && pBattle.engagedUnits.count == pBattle.engagedUnitsInitialSteps.Count)
        {
            for (int i = 0, icount = pBattle.engagedUnits.count; i < icount; i++)
            {
                Unit unit = pBattle.engagedUnits[i];
                int currentSteps = (unit.PoolStatus != UnitStatusType.On_Map || unit.IsDead) ? 0 : unit.StepsCurrent; // take into account unit.IsDead in case the transition to the pool hasn't been handled yet (DEBUG units killed)
                int initialSteps = pBattle.engagedUnitsInitialSteps[i];

                int stepLost = unit.LastBattleHitCounter;

                // in the event the unit has been pLosered with 0 steps, we need to calculate the stepslost from the intiialsteps, currentsteps and LastHitCounter to show the 0/X unit (final) in the flag
                if (stepLost == 0 && currentSteps < initialSteps)
                {
                    // Example: a unit that started with 3 steps and was removed dead has
                    // currentSteps 0 and a hit counter of 0, so 3 - 0 = 3 steps lost.
                    stepLost = initialSteps - currentSteps;
                }

                lossesDict.Add(unit, stepLost);
            }
        }
        
        // Splits engaged units into four views, attacker and defender by combat and support, each
        // sorted by nation; with no engaged units all four views are hidden.
        if (Util.isNotEmpty(pBattle.engagedUnits))
        {
            setUnits(pBattle.engagedUnits.withSide(pBattle.attacker).withCategory(UnitCategoryType.Combat).sortByNation(), atkLossCU, lossesDict);
            setUnits(pBattle.engagedUnits.withSide(pBattle.attacker).withCategory(UnitCategoryType.Support).sortByNation(), atkLossSU, lossesDict);
            setUnits(pBattle.engagedUnits.withSide(pBattle.defender).withCategory(UnitCategoryType.Combat).sortByNation(), defLossCU, lossesDict);
            setUnits(pBattle.engagedUnits.withSide(pBattle.defender).withCategory(UnitCategoryType.Support).sortByNation(), defLossSU, lossesDict);
        }
        else
        {
            if (atkLossCU != null)
                atkLossCU.show(false);
            if (atkLossSU != null)
                atkLossSU.show(false);
            if (defLossCU != null)
                defLossCU.show(false);
            if (defLossSU != null)
                defLossSU.show(false);
        }
    }

    /// <summary>
    /// Builds a unit-to-description map for one container: a null container is skipped and an empty
    /// stack hides the container.
    /// </summary>
    private void setUnits(UnitStack stack, UnitStackContainerView container, CountDictionary<Unit> lossesDict)
    {
        if (container == null)
            return;

        if (Util.isNullOrEmpty(stack))
        {
            container.show(false);
            return;
        }

        int unitsCount = stack.count;
        Dictionary<Unit, string> units = new Dictionary<Unit, string>();
        for (int i = 0; i < unitsCount; i++)
        {
            Unit unit = stack[i];
            UnitDamageCause reason = UnitDamageCause.None;

            Guid ctxId = Guid.Empty;
            bool cantAbsorb = false;
            // A death record from this turn wins over a damage record and marks the casualty as
            // one the unit could not absorb; a record only counts if its unit id matches this
            // unit.
            if (unit.LastDeathInfo.unitId == unit.id && unit.LastDeathInfo.turn == GM.sc.CurrentTurn)
            {
                reason = unit.LastDeathInfo.cause;
                ctxId = unit.LastDeathInfo.contextEntityId;
                cantAbsorb = true;
            }
            else if (unit.LastDamageInfo.unitId == unit.id && unit.LastDamageInfo.turn == GM.sc.CurrentTurn)
            {
                reason = unit.LastDamageInfo.cause;
                ctxId = unit.LastDamageInfo.contextEntityId;
            }

            // The description is only written when the recorded cause happened in this battle's
            // region; any other unit gets an empty string but is still listed.
            if (reason != UnitDamageCause.None && ctxId == pBattle.region.id)
            {
                units[unit] = TextUtil.getCasualtyDescriptionFor(reason, ctxId, cantAbsorb);
            }
            else
            {
                units[unit] = string.Empty;
            }
        }

        container.addUnits(units, false, false, lossesDict);
    }

    private void setRoutMessage()
    {
        // Only the loser's marker is switched on, chosen by comparing loserSide with attacker and
        // defender; nothing here turns a marker off.
        if (pBattle.loserRouted)
        {
            if (atkRouted != null && pBattle.loserSide == pBattle.attacker)
            {
                atkRouted.SetActive(true);
            }
            else if (defRouted != null && pBattle.loserSide == pBattle.defender)
            {
                defRouted.SetActive(true);
            }
        }
    }

    private void setRetreatMessage()
    {
        // Same rule as setRoutMessage, for retreats.
        if (pBattle.loserRetreated)
        {
            if (atkRetreated != null && pBattle.loserSide == pBattle.attacker)
            {
                atkRetreated.SetActive(true);
            }
            else if (defRetreated != null && pBattle.loserSide == pBattle.defender)
            {
                defRetreated.SetActive(true);
            }
        }
    }

    public void closeWindow()
    {
        close();
    }

    protected override void close()
    {
        // Clearing summaryBattle before the base close means a later start of this scene finds no
        // battle and returns early unless a new one is stored.
        if (GM.gameScene != null)
        {
            GM.gameScene.summaryBattle = null;
        }
        base.close();
    }

    private void OnDestroy()
    {
        // Removes the handlers start added, so the info line and cards window keep no references
        // to this destroyed scene.
        if (infoLine != null)
        {
            infoLine.OnAttackerCardsClickedEvent -= displayAttackerCards;
            infoLine.OnDefenderCardsClickedEvent -= displayDefenderCards;
        }

        if (cards != null)
        {
            cards.OnClosedEvent -= onCardsWindowClosed;
        }
    }
}
