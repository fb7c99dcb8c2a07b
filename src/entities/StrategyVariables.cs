/*
 * Holds two data types. ReinforcementResult reports where arriving units went and which were
 * accepted, rejected or previous units. Siege gathers the besiegers and garrison of a region's
 * structure and turns them into a surrender value. updateBonus rebuilds the siege's modifier list
 * and totals from the unit mix, the structure and card effects; setDiceResult then compares a roll
 * with surrenderValue to decide the winner.
 */
using System;
using System.Linq;
using UnityEngine;

public struct ReinforcementResult {
    public bool isSuccess;
    public string rejectionMessage;
    public string destinationName;
    public UnitStack acceptedUnits;
    public UnitStack rejectedUnits;
    public UnitStack previousUnits;
    public Region destinationRegion;
    /// <summary>
    /// Success gives empty strings and empty stacks. Failure leaves every field null except an
    /// empty rejectedUnits stack. destinationRegion is null in both cases.
    /// </summary>
    public ReinforcementResult(bool success) {
        isSuccess = success;
        if (isSuccess) {
            destinationName = "";
            rejectionMessage = "";
            acceptedUnits = new UnitStack();
            previousUnits = new UnitStack();
            rejectedUnits = new UnitStack();
        } else {
            rejectionMessage = null;
            destinationName = null;
            acceptedUnits = null;
            previousUnits = null;

            rejectedUnits = new UnitStack();
        }
        destinationRegion = null;
    }
    
    /// <summary>
    /// A null or empty stack yields a failure with every field null. Otherwise the stack is
    /// accepted, a null name becomes empty, and previousUnits and rejectedUnits stay null.
    /// </summary>
    public ReinforcementResult(UnitStack stack, string destName) {
        if (stack == null || stack.count == 0) {
            isSuccess = false;
            destinationName = null;
            acceptedUnits = null;
            rejectedUnits = null;
            rejectionMessage = null;
            previousUnits = null;
        } else {
            isSuccess = true;
            rejectionMessage = "";
            acceptedUnits = stack;
            previousUnits = null;
            rejectedUnits = null;

            if (destName != null) {
                destinationName = destName;
            } else {
                destinationName = string.Empty;
            }
        }

        destinationRegion = null;
    }

    /// <summary>
    /// A null stack gives a failure that keeps only rejMessage. A non-null but empty stack still
    /// fills every field but reports isSuccess false. rejectedUnits defaults to an empty stack.
    /// </summary>
    public ReinforcementResult(UnitStack stack, string destName, Region destRegion, UnitStack previousUnits, UnitStack rejectedUnits, string rejMessage = null) {
        if (stack == null) {
            isSuccess = false;
            destinationName = null;
            acceptedUnits = null;
            this.rejectedUnits = null;
            rejectionMessage = rejMessage;
            this.previousUnits = null;
            destinationRegion = null;
            return;
        }

        isSuccess = stack.count != 0;
        destinationRegion = destRegion;
        destinationName = destName != null ? destName : string.Empty;
        rejectionMessage = rejMessage;
        acceptedUnits = stack;
        this.previousUnits = previousUnits;

        if (rejectedUnits != null) {
            this.rejectedUnits = rejectedUnits;
        } else {
            this.rejectedUnits = new UnitStack();
        }
    }
    
    public override string ToString() {
        return string.Format("{0} arrive in {1}", acceptedUnits, destinationName);
    }
}

public class Siege {
    public Region region { get; private set; }
    public Structure structure { get; }
    public UnitStack attackers { get; }
    public UnitStack defenders { get; }
    /// <summary>
    /// Sum of the unit, artillery, duration, overcrowding and leader terms built by updateBonus.
    /// </summary>
    private int surrenderModificator { get; set; }
    /// <summary>
    /// Sum of the card modifiers and the structure siege modifiers kept by updateBonus.
    /// </summary>
    private int cardSurrenderModificator { get; set; }
    /// <summary>
    /// Stays -1 until setDiceResult is called.
    /// </summary>
    public int diceResult { get; private set; } = -1;
    public bool attackerWon { get; private set; }

    private readonly ModificatorList modifiers = new ModificatorList();

    /// <summary>
    /// Uses the region of the last siege. If that region or its structure is missing, the
    /// constructor stops early and leaves attackers null, so WellDefined is false. defenders is
    /// null when the structure holds no units.
    /// </summary>
    public Siege(ScenarioController sc) {
        var currPlayer = sc.Players.current;
        region = sc.Regions.lastSiegeRegion;
        if (region == null) return;
        structure = region.structure;
        if (structure == null) return;
        attackers = region.unitsAllied(currPlayer.nationSide);
        defenders = structure.UnitCount == 0 ? null : structure.Stacks.ToUnitStack();
    }

    /// <summary>
    /// Same setup as the other constructor, for an explicit player and region.
    /// </summary>
    public Siege(Player currentPlayer, Region region) {
        this.region = region;
        if (region == null) return;
        structure = region.structure;
        if (structure == null) return;
        attackers = region.unitsAllied(currentPlayer.nationSide);
        defenders = structure.UnitCount == 0 ? null : structure.Stacks.ToUnitStack();
    }

    /// <summary>
    /// Set the result of the die roll. The besiegers win if the result does not exceed the surrender value.
    /// </summary>
    public void setDiceResult(int result) {
        diceResult = result;
        // With surrenderValue 6, a roll of 6 or less wins and a roll of 7 loses.
        attackerWon = surrenderValue >= result;
    }

    /// <summary>
    /// Overrides the outcome without changing diceResult.
    /// </summary>
    public void setSuccess(bool success) {
        attackerWon = success;
    }

    /// <summary>
    /// Test if the data are correct to play a siege
    /// </summary>
    public bool WellDefined => region != null && structure != null && Util.isNotEmpty(attackers);

    /// <summary>
    /// Return the attackers' combat units.
    /// </summary>
    public UnitStack attackerCombatUnits => attackers?.withCategory(UnitCategoryType.Combat);

    /// <summary>
    /// Return the attackers' support units.
    /// </summary>
    public UnitStack attackerSupportUnits => attackers?.withCategory(UnitCategoryType.Support);

    /// <summary>
    /// Return the defenders' combat units.
    /// </summary>
    public UnitStack defenderCombatUnits => defenders?.withCategory(UnitCategoryType.Combat);

    /// <summary>
    /// Return the attackers' siege leaders.
    /// </summary>
    public UnitStack attackerSiegeLeaders => attackers?.withCategory(UnitCategoryType.Leader).siegeUnits();

    /// <summary>
    /// Return the defenders' siege leaders.
    /// </summary>
    public UnitStack defenderSiegeLeaders => defenders?.withCategory(UnitCategoryType.Leader).siegeUnits();

    /// <summary>
    /// Requires structure and attackers, which WellDefined checks. Rebuilds modifiers and both
    /// totals from scratch. Only SiegeCardModifier entries survive from before, so anything added
    /// with AddModifier under another effect is dropped.
    /// </summary>
    public void updateBonus() {
        var cardModifiers = new ModificatorList(modifiers.withEffect(ModificatorEffectType.SiegeCardModifier));
        modifiers.clear();
        surrenderModificator = 0;
        cardSurrenderModificator = 0;
        foreach (var mod in cardModifiers) {
            cardSurrenderModificator += mod.valueAsInt();
            modifiers.Add(mod);
        }

        // Structure siege modifiers with refIds are kept only when one of those ids names the
        // current player's side; modifiers without refIds are always kept. The loop walks toRemove
        // so that sModifiers can be trimmed during it.
        var sModifiers = structure.GetModifiers().withEffect(ModificatorEffectType.StructureSiegeModifier);
        var toRemove = new ModificatorList(sModifiers);
        foreach (var sModifier in toRemove) {
            
            if (!ListUtil.isNullOrEmpty(sModifier.refIds)) {
                var showPlayerMod = false;
                foreach (var sideId in sModifier.refIds) {
                    var targetSide = GM.nationSides[sideId];
                    if(targetSide == null) continue;
                    if (targetSide != GM.players.current.nationSide) continue;
                    showPlayerMod = true;
                    break;
                }
                if(!showPlayerMod)
                    sModifiers.remove(sModifier, true);
            }
        }
        // Kept structure modifiers count toward cardSurrenderModificator and are added as
        // removable copies.
        foreach (var sModifier in sModifiers) {
            cardSurrenderModificator += sModifier.valueAsInt();
            var old = new Modificator(sModifier) {
                removable = true
            };
            modifiers.Add(old);
        }

        // Counts non-leader siege units on each side and adds the difference to the total. For
        // example, 3 against 1 gives +2, listed as a bonus, or as a malus when the difference is
        // negative.
        var totalBesiegerSiege = attackers.siegeUnits().withoutCategory(UnitCategoryType.Leader).count;
        var totalBesiegedSiege = defenders == null ? 0 : defenders.siegeUnits().withoutCategory(UnitCategoryType.Leader).count;

        surrenderModificator += totalBesiegerSiege - totalBesiegedSiege;
        if (totalBesiegerSiege - totalBesiegedSiege > 0) {
            modifiers.Add(new Modificator(
                    ModificatorEffectType.SiegeUnitModifier, 
                    ModificatorType.Bonus, 
                    ModificatorDurationType.NextPhase,
                    L.str("SiegeBonus_SiegeUnits"),
                    totalBesiegerSiege - totalBesiegedSiege, 
                    GamePhaseType.Siege, 
                    false));
        } else if (totalBesiegerSiege - totalBesiegedSiege < 0) {
            modifiers.Add(new Modificator(
                    ModificatorEffectType.SiegeUnitModifier,
                ModificatorType.Malus,
                    ModificatorDurationType.NextPhase, 
                    L.str("SiegeBonus_SiegeUnits"),
                    totalBesiegerSiege - totalBesiegedSiege, 
                    GamePhaseType.Siege, 
                    false));
        }

        // Applying artillery bonus.
        var attArtillery = attackers.withRole(UnitRoleType.Artillery);
        // Any artillery among the besiegers adds 1 and any among the defenders subtracts 1,
        // whatever their number.
        if (attArtillery != null && attArtillery.count != 0) {
            surrenderModificator += 1;
            modifiers.Add(new Modificator(ModificatorEffectType.SiegeArtilleryModifier, ModificatorType.Bonus, ModificatorDurationType.NextPhase, L.str("SiegeBonus_ArtilleryUnits_Besieger"), 1, GamePhaseType.Siege, false));
        }
        var defArtillery = defenders == null ? null : defenders.withRole(UnitRoleType.Artillery);
        if (defArtillery != null && defArtillery.count != 0) {
            surrenderModificator -= 1;
            modifiers.Add(new Modificator(ModificatorEffectType.SiegeArtilleryModifier, ModificatorType.Malus, ModificatorDurationType.NextPhase, L.str("SiegeBonus_ArtilleryUnits_Besieged"), -1, GamePhaseType.Siege, false));
        }

        // Applying sdm penalty.
        if (structure.EnableSdm && structure.SiegeDuration > 0) {
            // Uses integer arithmetic: Sdm 1, duration 3 and frequency 2 give 1.
            var sdmPenalty = structure.Sdm * structure.SiegeDuration / structure.SdmFrequency;
            surrenderModificator += sdmPenalty;
            var sdm = new Modificator(ModificatorEffectType.SiegeDurationModifier, ModificatorType.Malus, ModificatorDurationType.NextPhase, L.str("SiegeBonus_DurationModifier"), sdmPenalty,
                GamePhaseType.Siege, false);
            modifiers.Add(sdm);
        }

        if (structure.MaxStackingLand > 0 && defenders != null) {
            var defLand = defenders.withMoveDomain(DomainType.Land);
            if (defLand != null && defLand.count != 0) {
                var defLandOvercrowding = defLand.stackingValue - structure.MaxStackingLand;
                if (defLandOvercrowding > 0) {
                    // Takes the excess land stacking over MaxStackingLand, scales it by half the
                    // capacity and truncates the result. Capacity 4 with stacking 7 gives excess
                    // 3, then 1 + 3/2 = 2.5, so 2 is added.
                    var applyMalus = (int)(1f + (defLandOvercrowding / (0.5f * structure.MaxStackingLand)));
                    surrenderModificator += applyMalus;
                    modifiers.Add(new Modificator(ModificatorEffectType.SiegeOvercrowding, ModificatorType.Bonus, ModificatorDurationType.NextPhase, L.str("SiegeBonus_Overcrowding"), applyMalus, GamePhaseType.Siege, false));
                }
            }
        }

        if (attackerSiegeLeaders != null && attackerSiegeLeaders.count > 0) {
            // At most two siege leaders count per side, 2 points each, so three besieger leaders
            // give +4.
            var leaderAmount = Math.Min(2, attackerSiegeLeaders.count);
            surrenderModificator += 2 * leaderAmount;
            modifiers.Add(new Modificator(ModificatorEffectType.SiegeLeaderAttackerBonus, ModificatorType.Bonus, ModificatorDurationType.NextPhase, L.str("SiegeBonus_BesiegerLeaderIsSiege"), 2 * leaderAmount, GamePhaseType.Siege, false));
        }
        if (defenderSiegeLeaders != null && defenderSiegeLeaders.count > 0) {
            var leaderAmount = Math.Min(2, defenderSiegeLeaders.count);
            surrenderModificator -= 2 * leaderAmount;
            modifiers.Add(new Modificator(ModificatorEffectType.SiegeLeaderInStructureBonus, ModificatorType.Malus, ModificatorDurationType.NextPhase, L.str("SiegeBonus_BesiegedLeaderIsSiege"), -2 * leaderAmount, GamePhaseType.Siege, false));
        }
    }

    /// <summary>
    /// Return the value of the surrender.
    /// </summary>
    public int surrenderValue => structure != null ? GM.structures.fortificationLevel(structure) + surrenderModificator + cardSurrenderModificator : 4;

    /// <summary>
    /// Sum of both totals without the fortification level that surrenderValue adds; surrenderValue
    /// falls back to 4 when there is no structure.
    /// </summary>
    public int totalSurrenderModificators => (this.surrenderModificator + this.cardSurrenderModificator);

    public void AddModifier(Modificator mod) {
        modifiers.Add(mod);
    }

    public void RemoveModifier(CoreModel source, bool force) {
        modifiers.remove(source, force);
    }

    public ModificatorList GetModifiers() {
        // Returns a new ModificatorList built from the current modifiers.
        return new ModificatorList(modifiers);
    }

}
