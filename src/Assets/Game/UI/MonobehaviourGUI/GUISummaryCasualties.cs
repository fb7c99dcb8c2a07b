/*
 * Shows each player's unit losses for the phase, grouped by cause into combat, movement, supply
 * and other. initImpl builds a toggle button per player, the current player's first, showing that
 * player's death and damage counts, and sets the four category titles. onPlayerSelected filters
 * that player's death and damage records by each group's cause list and fills or hides the
 * matching container.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GUISummaryCasualties : GUISummaryComponent
{
    /// <summary>
    /// The four cause groups are shared by all instances. A cause that is in none of them appears
    /// in no container.
    /// </summary>
    private static readonly List<UnitDamageCause> combatCauses = new List<UnitDamageCause>() { UnitDamageCause.Combat };
    private static readonly List<UnitDamageCause> movementCauses = new List<UnitDamageCause>() { UnitDamageCause.Overrun, UnitDamageCause.CannotMoveToOrigin, UnitDamageCause.CannotRetreat };
    private static readonly List<UnitDamageCause> supplyCauses = new List<UnitDamageCause>() { UnitDamageCause.LackOfSupply };
    private static readonly List<UnitDamageCause> otherCauses = new List<UnitDamageCause>()
    {
        UnitDamageCause.Card,
        UnitDamageCause.DisbandPenalty,
        UnitDamageCause.LeftAloneNearFortress,
        UnitDamageCause.SiegeSurrender,
        UnitDamageCause.StructureOwnerChange,
        UnitDamageCause.VoluntaryDisband
    };


    public SummaryPlayerCasualties combatCasualties;
    public SummaryPlayerCasualties movementCasualties;
    public SummaryPlayerCasualties supplyCasualties;
    public SummaryPlayerCasualties otherCasualties;


    public Transform sidesRoot;
    public SummaryPlayerButtonCasualties playerButtonPrefab;
    public ToggleGroup playersToggleGroup;

    private Player pSelectedPlayer;

    protected override void initImpl()
    {
        // Cleared so that the first selection after initImpl is not ignored as a repeat.
        pSelectedPlayer = null;

        if (sidesRoot != null
            && playerButtonPrefab != null)
        {
            int i, count = GM.players.count;

            Player player = GM.currentPlayer;
            SummaryPlayerButtonCasualties instance = Instantiate<SummaryPlayerButtonCasualties>(playerButtonPrefab);
            SummaryPlayerButtonCasualties firstInstance = instance;
            instance.init(player, playersToggleGroup, true, onPlayerSelected);
            instance.setCasualties(pPhase.numDeaths(player), pPhase.numDamages(player));
            instance.transform.SetParent(sidesRoot, false);

            for (i = 0; i < count; i++)
            {
                player = GM.players[i];
                // Skips the current player, whose button was already made first.
                if (player != GM.currentPlayer)
                {
                    instance = Instantiate<SummaryPlayerButtonCasualties>(playerButtonPrefab);
                    instance.init(player, playersToggleGroup, false, onPlayerSelected);
                    instance.setCasualties(pPhase.numDeaths(player), pPhase.numDamages(player));
                    instance.transform.SetParent(sidesRoot, false);
                }
            }

            firstInstance.select();
        }

        // Category titles are set even when sidesRoot or the button prefab is missing.
        if (combatCasualties != null)
            combatCasualties.setText(L.str("Summary_CasualtiesCombat"));
        if (movementCasualties != null)
            movementCasualties.setText(L.str("Summary_CasualtiesMovement"));
        if (supplyCasualties != null)
            supplyCasualties.setText(L.str("Summary_CasualtiesLackSupply"));
        if (otherCasualties != null)
            otherCasualties.setText(L.str("Summary_CasualtiesVarious"));
    }

    void onPlayerSelected(Player player)
    {
        if (player == null || player == pSelectedPlayer)
            return;

        this.pSelectedPlayer = player;

        List<UnitDamageInfo> damages = null;
        List<UnitDeathInfo> deaths = null;
        List<UnitDamageInfo> dcategory = null;
        List<UnitDeathInfo> dscategory = null;

        if (pPhase.deaths.ContainsKey(pSelectedPlayer))
        {
            deaths = pPhase.deaths[pSelectedPlayer];
        }
        if (pPhase.damages.ContainsKey(pSelectedPlayer))
        {
            damages = pPhase.damages[pSelectedPlayer];
        }

        // Both lists must exist for the player. If either is missing, the containers keep whatever
        // the previously selected player showed; for example, a player with deaths but no damages
        // entry changes nothing.
        if (deaths != null && damages != null)
        {
            // For example, a damage with cause Overrun goes to the movement group, and one with
            // SiegeSurrender goes to the other group.
            dcategory = damages.FindAll(e => combatCauses.Contains(e.cause));
            dscategory = deaths.FindAll(e => combatCauses.Contains(e.cause));
            updateContainer(combatCasualties, TextUtil.getUnitCasualtyDescription(dscategory, dcategory));

            dcategory = damages.FindAll(e => movementCauses.Contains(e.cause));
            dscategory = deaths.FindAll(e => movementCauses.Contains(e.cause));
            updateContainer(movementCasualties, TextUtil.getUnitCasualtyDescription(dscategory, dcategory));

            dcategory = damages.FindAll(e => supplyCauses.Contains(e.cause));
            dscategory = deaths.FindAll(e => supplyCauses.Contains(e.cause));
            updateContainer(supplyCasualties, TextUtil.getUnitCasualtyDescription(dscategory, dcategory));

            dcategory = damages.FindAll(e => otherCauses.Contains(e.cause));
            dscategory = deaths.FindAll(e => otherCauses.Contains(e.cause));
            updateContainer(otherCasualties, TextUtil.getUnitCasualtyDescription(dscategory, dcategory));
        }
    }

    void updateContainer(SummaryPlayerCasualties container, Dictionary<Unit, string> units)
    {
        if (container == null)
            return;
        
        // A null or empty description map hides the container, so a category with no losses
        // disappears instead of showing empty.
        if (DictionaryUtil.isNullOrEmpty(units))
        {
            container.hide();
            return;
        }

        container.setUnits(units);
        container.show();
    }
}
