/*
 * Renders one battle's statistics as a detail row. setStat reads a StatisticBattle once and
 * derives each side's victory point and gold figures. It then builds three rich-text blocks with
 * StringBuilder, one per side and one for the region, coloured through TextUtil.toColor. It also
 * sets the flags, leader portraits, victory markers and an optional domain icon. The battle is
 * kept in pBattle so that the row click and the details button can report its region, or the
 * battle itself, to delegates wired by the owner. Every view reference is optional and is skipped
 * when unassigned.
 */
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BattleDetailsEntry : MonoBehaviour, IPointerClickHandler
{
    public Text statsAttacker;
    public Text statsDefender;
    public Text statsRegion;
    public RawImage flagAttacker;
    public RawImage flagDefender;
    
    public RawImage victoryAttacker;
    public RawImage victoryDefender;

    public Image domainIcon;
    public TooltipComponent domainTooltip;

    public GUIUnitSimple atkLeader;
    public GUIUnitSimple defLeader;

    /// <summary>
    /// Half-grey tint for the flag of a side that did not win, or for both flags when an
    /// interception came to nothing. RawImage multiplies its texture by this colour.
    /// </summary>
    protected readonly Color darkFlagColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    /// <summary>
    /// Set by setStat and read by both click handlers. It stays null until setStat receives a
    /// non-null battle.
    /// </summary>
    protected StatisticBattle pBattle;

    /// <summary>
    /// Receives the battle's region when the row itself is clicked.
    /// </summary>
    public CommonDelegates.RegionDelegate onRegionClicked;
    /// <summary>
    /// Receives the stored battle when the details button is pressed.
    /// </summary>
    public CommonDelegates.BattleStatsDelegate onDetailsClicked;

    /// <summary>
    /// displayDomain drives both the domain icon and its tooltip. When it is false the icon is
    /// hidden and the tooltip is left as it was.
    /// </summary>
    public void setStat(StatisticBattle sBattle, bool displayDomain = false)
    {
        // A null battle leaves every view and pBattle untouched.
        if (sBattle == null)
        {
            return;
        }

        pBattle = sBattle;

        var changes = sBattle.srtChanges;

        // Rout and retreat labels go only to the side matching loserSide.
        bool loserRoutedAtk = (sBattle.loserSide == sBattle.attacker) && sBattle.loserRouted;
        bool loserRoutedDef = (sBattle.loserSide == sBattle.defender) && sBattle.loserRouted;
        bool loserRetreatAtk = (sBattle.loserSide == sBattle.attacker) && sBattle.loserRetreated;
        bool loserRetreatDef = (sBattle.loserSide == sBattle.defender) && sBattle.loserRetreated;
        
        // battle VP for each side, negative for the loser
        int atkBattleVP = (sBattle.loserSide == sBattle.attacker) ? -1 * sBattle.battleVP : sBattle.battleVP;
        int defBattleVP = (sBattle.loserSide == sBattle.defender) ? -1 * sBattle.battleVP : sBattle.battleVP;

        // Gold counts as changed when the region or structure transaction moved gold. Only when
        // both are zero does killed-unit gold decide, so the ternary equals an OR of the three
        // checks.
        bool atkResourceChange = (sBattle.atkSRTRegion.goldChange == 0 && sBattle.atkSRTStructure.goldChange == 0) ? (sBattle.atkKilledUnitsGains.resources.gold != 0) : true;
        bool defResourceChange = (sBattle.defSRTRegion.goldChange == 0 && sBattle.defSRTStructure.goldChange == 0) ? (sBattle.defKilledUnitsGains.resources.gold != 0) : true;

        // Same pattern for victory points, with the signed battle VP as an extra source. For
        // example, battle, region and structure all 0 with killed-unit VP 2 still gives true.
        bool atkVictoryPointChange = (atkBattleVP == 0 && sBattle.atkSRTRegion.vpChange == 0 && sBattle.atkSRTStructure.vpChange == 0) ? (sBattle.atkKilledUnitsGains.resources.victoryPoints != 0) : true;
        bool defVictoryPointChange = (defBattleVP == 0 && sBattle.defSRTRegion.vpChange == 0 && sBattle.defSRTStructure.vpChange == 0) ? (sBattle.defKilledUnitsGains.resources.victoryPoints != 0) : true;

        // Region plus structure VP only. Battle VP and killed-unit VP are added in the totals
        // below.
        var atkVictoryPointGains = sBattle.atkSRTRegion.vpChange + sBattle.atkSRTStructure.vpChange;
        var defVictoryPointGains = sBattle.defSRTRegion.vpChange + sBattle.defSRTStructure.vpChange;

        // Total victory points change
        var atkVPChange = atkBattleVP + atkVictoryPointGains + sBattle.atkKilledUnitsGains.resources.victoryPoints;
        // Each total sums battle VP, region and structure VP, and killed-unit VP. For example, an
        // attacker losing 3 battle VP, gaining 2 from the region and 1 from units totals 0. Its VP
        // line still shows because sources changed, but in yellow.
        var defVPChange = defBattleVP + defVictoryPointGains + sBattle.defKilledUnitsGains.resources.victoryPoints;

        if (domainIcon != null)
        {
            if (displayDomain)
            {
                // The icon stays hidden when UIManager returns no sprite for this domain.
                domainIcon.sprite = UIManager.Instance.getDomainIcon(sBattle.domain);
                domainIcon.gameObject.SetActive(domainIcon.sprite != null);
            }
            else
            {
                domainIcon.gameObject.SetActive(false);
            }
        }

        if (domainTooltip != null && displayDomain)
        {
            // The tooltip key is the shared prefix followed by the domain enum name.
            domainTooltip.SetText(string.Format("{0}{1}", SharedData.locaDomainTypePrefix, sBattle.domain), null);
        }

        if (statsAttacker != null)
        {
            StringBuilder stat = new StringBuilder();

            // Rout and retreat lines lead the block in red, each ending with its own newline.
            if (loserRoutedAtk)
            {
                stat.AppendFormat("{0}\n", TextUtil.toColor(L.str("General_Rout"), TextUtil.TextColorType.red));
            }
            if (loserRetreatAtk)
            {
                stat.AppendFormat("{0}\n", TextUtil.toColor(L.str("General_Retreat"), TextUtil.TextColorType.red));
            }

            // A positive total is green, a negative one red and zero yellow.
            TextUtil.TextColorType atkVpChangeColor = atkVPChange > 0 ? TextUtil.TextColorType.green :
                    atkVPChange < 0 ? TextUtil.TextColorType.red : TextUtil.TextColorType.yellow;

            // Hits and panics are always listed. The summary VP line appears only when some VP
            // source changed.
            stat.AppendFormat("{0} : {1}", L.str("General_Hit_Plural"), TextUtil.toColor(sBattle.stepsLostCountAttacker.ToString(), TextUtil.TextColorType.yellow));
            stat.AppendFormat("\n{0} : {1}", L.str("General_Panic_Plural"), TextUtil.toColor(sBattle.panicCountAttacker.ToString(), TextUtil.TextColorType.yellow));
            if (atkVictoryPointChange)
            {
                stat.AppendFormat("\n{0} : {1}", L.str("General_VictoryPoints"), TextUtil.toColor(TextUtil.intToDeltaString(atkVPChange), atkVpChangeColor));
            }

            // Breakdown lines follow the summary, one per source whose own gold or VP values are
            // nonzero.
            if(atkResourceChange || atkVictoryPointChange)
            {
                StringBuilder changeStr = new StringBuilder();

                // The battle line carries the signed value computed above, so the loser sees a
                // negative delta.
                if (atkBattleVP != 0)
                {                    
                    stat.AppendFormat("\n{0} :", L.str("General_Battle"));
                    changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(atkBattleVP), L.str("VictoryPoints_Short"));
                    stat.Append(TextUtil.toColor(changeStr.ToString(), TextUtil.TextColorType.yellow));
                }

                // The region line lists the VP part before the gold part, each with a leading
                // space. changeStr is renewed so parts from the previous line are not repeated.
                if (sBattle.atkSRTRegion.goldChange != 0 || sBattle.atkSRTRegion.vpChange != 0)
                {
                    changeStr = new StringBuilder();
                    stat.AppendFormat("\n{0} :", L.str("General_Region"));
                    if (sBattle.atkSRTRegion.vpChange != 0)
                    {
                        changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.atkSRTRegion.vpChange), L.str("VictoryPoints_Short"));
                    }
                    if (sBattle.atkSRTRegion.goldChange != 0)
                    {
                        changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.atkSRTRegion.goldChange), "$");
                    }
                    stat.Append(TextUtil.toColor(changeStr.ToString(), TextUtil.TextColorType.yellow));
                }

                // The structure line uses the same layout as the region line.
                if (sBattle.atkSRTStructure.goldChange != 0 || sBattle.atkSRTStructure.vpChange != 0)
                {
                    changeStr = new StringBuilder();
                    stat.AppendFormat("\n{0} :", L.str("General_Structure"));
                    if (sBattle.atkSRTStructure.vpChange != 0)
                    {
                        changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.atkSRTStructure.vpChange), L.str("VictoryPoints_Short"));
                    }
                    if (sBattle.atkSRTStructure.goldChange != 0)
                    {
                        changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.atkSRTStructure.goldChange), "$");
                    }
                    stat.Append(TextUtil.toColor(changeStr.ToString(), TextUtil.TextColorType.yellow));
                }

                // Killed-unit gains appear only when the gains record names a side and carries
                // nonzero gold or VP.
                if (sBattle.atkKilledUnitsGains.side != null)
                {
                    if (sBattle.atkKilledUnitsGains.resources.gold != 0 || sBattle.atkKilledUnitsGains.resources.victoryPoints != 0)
                    {
                        changeStr = new StringBuilder();
                        stat.AppendFormat("\n{0} :", L.str("General_Units"));
                        if (sBattle.atkKilledUnitsGains.resources.victoryPoints != 0)
                        {
                            changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.atkKilledUnitsGains.resources.victoryPoints), L.str("VictoryPoints_Short"));
                        }
                        if (sBattle.atkKilledUnitsGains.resources.gold != 0)
                        {
                            changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.atkKilledUnitsGains.resources.gold), L.str("$"));
                        }
                        stat.Append(TextUtil.toColor(changeStr.ToString(), TextUtil.TextColorType.yellow));
                    }
                }
            }

            // Eliminations always close the block. A dead leader adds a red line followed by
            // SharedData.battleVPLeaderKilled for the leader's rank in parentheses.
            stat.AppendFormat("\n{0} : {1}", L.str("General_Elimination_Plural"), TextUtil.toColor(sBattle.deathCountAttacker.ToString(), TextUtil.TextColorType.yellow));
            if(sBattle.leaderAtk != null && sBattle.leaderAtk.IsDead)
            {
                stat.AppendFormat("\n{0} ({1})", TextUtil.toColor(L.str("Battle_Details_Leader_Killed"), TextUtil.TextColorType.red),
                    SharedData.battleVPLeaderKilled(sBattle.leaderAtk.LeaderRank));
            }
            statsAttacker.text = stat.ToString();
        }

        // The defender block mirrors the attacker block line for line, reading the def-prefixed
        // fields and defVPChange.
        if (statsDefender != null)
        {
            StringBuilder stat = new StringBuilder();

            if (loserRoutedDef)
            {
                stat.AppendFormat("{0}\n", TextUtil.toColor(L.str("General_Rout"), TextUtil.TextColorType.red));
            }
            if (loserRetreatDef)
            {
                stat.AppendFormat("{0}\n", TextUtil.toColor(L.str("General_Retreat"), TextUtil.TextColorType.red));
            }

            TextUtil.TextColorType defVpChangeColor = defVPChange > 0 ? TextUtil.TextColorType.green :
                defVPChange < 0 ? TextUtil.TextColorType.red : TextUtil.TextColorType.yellow;

            stat.AppendFormat("{0} : {1}", L.str("General_Hit_Plural"), TextUtil.toColor(sBattle.stepsLostCountDefender.ToString(), TextUtil.TextColorType.yellow));
            stat.AppendFormat("\n{0} : {1}", L.str("General_Panic_Plural"), TextUtil.toColor(sBattle.panicCountDefender.ToString(), TextUtil.TextColorType.yellow));
            if (defVictoryPointChange)
            {
                stat.AppendFormat("\n{0} : {1}", L.str("General_VictoryPoints"), TextUtil.toColor(TextUtil.intToDeltaString(defVPChange), defVpChangeColor));
            }

            if (defResourceChange || defVictoryPointChange)
            {
                StringBuilder changeStr = new StringBuilder();
                if (defBattleVP != 0)
                {                    
                    stat.AppendFormat("\n{0} :", L.str("General_Battle"));
                    changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(defBattleVP), L.str("VictoryPoints_Short"));
                    stat.Append(TextUtil.toColor(changeStr.ToString(), TextUtil.TextColorType.yellow));
                }

                if (sBattle.defSRTRegion.goldChange != 0 || sBattle.defSRTRegion.vpChange != 0)
                {
                    changeStr = new StringBuilder();
                    stat.AppendFormat("\n{0} :", L.str("General_Region"));
                    if (sBattle.defSRTRegion.vpChange != 0)
                    {
                        changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.defSRTRegion.vpChange), L.str("VictoryPoints_Short"));
                    }
                    if (sBattle.defSRTRegion.goldChange != 0)
                    {
                        changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.defSRTRegion.goldChange), "$");
                    }
                    stat.Append(TextUtil.toColor(changeStr.ToString(), TextUtil.TextColorType.yellow));
                }

                if (sBattle.defSRTStructure.goldChange != 0 || sBattle.defSRTStructure.vpChange != 0)
                {
                    changeStr = new StringBuilder();
                    stat.AppendFormat("\n{0} :", L.str("General_Structure"));
                    if (sBattle.defSRTStructure.vpChange != 0)
                    {
                        changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.defSRTStructure.vpChange), L.str("VictoryPoints_Short"));
                    }
                    if (sBattle.defSRTStructure.goldChange != 0)
                    {
                        changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.defSRTStructure.goldChange), "$");
                    }
                    stat.Append(TextUtil.toColor(changeStr.ToString(), TextUtil.TextColorType.yellow));
                }

                if (sBattle.defKilledUnitsGains.side != null)
                {
                    if (sBattle.defKilledUnitsGains.resources.gold != 0 || sBattle.defKilledUnitsGains.resources.victoryPoints != 0)
                    {
                        changeStr = new StringBuilder();
                        stat.AppendFormat("\n{0} :", L.str("General_Units"));
                        if (sBattle.defKilledUnitsGains.resources.victoryPoints != 0)
                        {
                            changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.defKilledUnitsGains.resources.victoryPoints), L.str("VictoryPoints_Short"));
                        }
                        if (sBattle.defKilledUnitsGains.resources.gold != 0)
                        {
                            changeStr.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sBattle.defKilledUnitsGains.resources.gold), L.str("$"));
                        }
                        stat.Append(TextUtil.toColor(changeStr.ToString(), TextUtil.TextColorType.yellow));
                    }
                }
            }

            stat.AppendFormat("\n{0} : {1}", L.str("General_Elimination_Plural"), TextUtil.toColor(sBattle.deathCountDefender.ToString(), TextUtil.TextColorType.yellow));
            if (sBattle.leaderDef != null && sBattle.leaderDef.IsDead)
            {
                stat.AppendFormat("\n{0} ({1})", TextUtil.toColor(L.str("Battle_Details_Leader_Killed"), TextUtil.TextColorType.red),
                    SharedData.battleVPLeaderKilled(sBattle.leaderDef.LeaderRank));
            }
            statsDefender.text = stat.ToString();
        }

        if (statsRegion != null)
        {
            StringBuilder stat = new StringBuilder();
            // The region block starts with the region name, followed on the same line by the order
            // text when that is not empty.
            stat.AppendFormat("{0} {1}", L.str("General_Region"), TextUtil.toColor(L.str(sBattle.region.name), TextUtil.TextColorType.yellow));

            if (TextUtil.isNotEmpty(sBattle.order))
            {
                stat.Append(" " + sBattle.order);
            }
            // Air battles show the key "BattleType_" plus the battle type enum name instead of the
            // terrain line.
            if (sBattle.domain == DomainType.Air)
            {
                stat.AppendFormat("\n{0}", L.str("BattleType_" + sBattle.battleType.ToString()));
            }
            else
            {
                stat.AppendFormat("\n{0} {1}", L.str("General_Terrain"),
                TextUtil.toColor(L.str(sBattle.region.currentTerrain.name), TextUtil.TextColorType.yellow));
            }

            // Tension changes from srtChanges are summed and shown only when the total is nonzero.
            var totalTIChange = SideResourcesTension.sumTIChanges(changes);
           
            if (totalTIChange != 0)
            {
                stat.AppendFormat("\n{0} {1}", L.str("General_TensionIndex"),
                    TextUtil.toColor(TextUtil.intToDeltaString(totalTIChange), TextUtil.TextColorType.yellow));
            }

            if (sBattle.mainConnection != null)
            {
                // Locomotion is read for the attacker's side. The line appears when it or the
                // natural type is set, and both are joined as " A / B".
                if (sBattle.mainConnection.LocoType(sBattle.attacker) != LocomotionType.None ||
                    sBattle.mainConnection.naturalType != NaturalType.None)
                {
                    StringBuilder connectStr = new StringBuilder();
                    bool locoAndNat = false;
                    if (sBattle.mainConnection.LocoType(sBattle.attacker) != LocomotionType.None)
                    {
                        locoAndNat = true;
                        connectStr.AppendFormat(" {0}", L.str(LocalTypes.locomotionTypeLocaString(sBattle.mainConnection.LocoType(sBattle.attacker))));
                    }
                    if (sBattle.mainConnection.naturalType != NaturalType.None)
                    {
                        if (locoAndNat)
                        {
                            connectStr.Append(" /");
                        }
                        connectStr.AppendFormat(" {0}", L.str(LocalTypes.naturalTypeLocaString(sBattle.mainConnection.naturalType)));
                    }
                    stat.AppendFormat("\n{0} {1}", L.str("General_Connection"),
                        TextUtil.toColor(connectStr.ToString(), TextUtil.TextColorType.yellow));
                }
            }

            // A breakthrough adds a final yellow line.
            if (sBattle.isBreakthrough)
            {
                stat.AppendFormat("\n{0}", TextUtil.toColor(L.str("Phase_Breakthrough"), TextUtil.TextColorType.yellow));
            }

            statsRegion.text = stat.ToString();
        }

        // An aerial AA interception where nothing happened is treated as having no winner. Both
        // flags dim and neither victory marker shows.
        bool nothingHappen = sBattle.battleType == BattleType.AerialAAInterception && sBattle.nothingHappened;

        if (flagAttacker != null)
        {
            // Each flag loads from the scenario graphics path of its side's flag. The flag of the
            // side that is not winnerSide is tinted dark.
            flagAttacker.texture = AssetManager.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(sBattle.attacker.flag), false, true, false, true, false);
            if(nothingHappen || sBattle.winnerSide != sBattle.attacker)
            {
                flagAttacker.color = darkFlagColor;
            }
        }

        if (flagDefender != null)
        {
            flagDefender.texture = AssetManager.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(sBattle.defender.flag), false, true, false, true, false);
            if (nothingHappen || sBattle.winnerSide != sBattle.defender)
            {
                flagDefender.color = darkFlagColor;
            }
        }

        // A side without a leader has its portrait hidden.
        if(atkLeader != null)
        {
            if(sBattle.leaderAtk != null)
            {
                atkLeader.addUnit(sBattle.leaderAtk);
            }
            else
            {
                atkLeader.gameObject.SetActive(false);
            }
        }

        if(defLeader != null)
        {
            if (sBattle.leaderDef != null)
            {
                defLeader.addUnit(sBattle.leaderDef);
            }
            else
            {
                defLeader.gameObject.SetActive(false);
            }
        }

        if (victoryAttacker != null)
        {
            // A victory marker shows only for the side matching winnerSide.
            victoryAttacker.gameObject.SetActive(!nothingHappen && sBattle.winnerSide == sBattle.attacker);
        }
        if (victoryDefender != null)
        {
            victoryDefender.gameObject.SetActive(!nothingHappen && sBattle.winnerSide == sBattle.defender);
        }
    }

    /// <summary>
    /// Clicks before setStat has stored a battle are ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if(onRegionClicked != null && pBattle != null)
        {
            onRegionClicked.Invoke(pBattle.region);
        }
    }

    /// <summary>
    /// Passes pBattle, which is null if setStat never received a battle.
    /// </summary>
    public void onDetailsButtonClick()
    {
        if(onDetailsClicked != null)
        {
            onDetailsClicked.Invoke(pBattle);
        }
    }

    /// <summary>
    /// Drops both delegates on destroy so the entry keeps no references to its listeners.
    /// </summary>
    private void OnDestroy()
    {
        onDetailsClicked = null;
        onRegionClicked = null;
    }
}
