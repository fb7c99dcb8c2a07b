/*
 * Removes units from the map and can reward a side for the removals. canBeAppliedImpl works only
 * outside battle and collects possibleTargets, either every unit in a zone or the selected on-map
 * units, optionally limited to a zone; initImpl then takes them all, picks at random, or issues a
 * UnitSelectionRequest, and onSelectionsCompleteImpl copies that selection into targets. applyImpl
 * detaches each target from its structure or region stack, marks it dead, pays the beneficiary
 * side and reports the changed regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitsRemovedEffect : GameEventEffect
{
    public bool allUnitsInZone { get; protected set; }
    public bool restrictedToZone { get; protected set; }
    public MapZone restrictionZone { get; protected set; }
    public bool removedUnitsHaveValue { get; protected set; }
    public NationSide beneficiarySide { get; protected set; }
    public int unitsVPValue { get; protected set; }
    public int unitsIncomeValue { get; protected set; }
    public int everyNUnits { get; protected set; }
    public bool availableAfterRemoval { get; protected set; }

    /// <summary>
    /// Set only when initImpl asks the user to choose; onSelectionsCompleteImpl reads it.
    /// </summary>
    private UnitSelectionRequest unitRequest;

    public UnitsRemovedEffect() : base()
    {
        allUnitsInZone = false;
        availableAfterRemoval = false;
        beneficiarySide = null;
        everyNUnits = 0;
        removedUnitsHaveValue = false;
        restrictedToZone = false;
        restrictionZone = null;
        unitsIncomeValue = 0;
        unitsVPValue = 0;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Units };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Any battle context makes the effect unusable.
        if (bc != null)
            return false;
        // Rewards need a side and a zone restriction needs a zone, otherwise the effect is
        // rejected.
        if (removedUnitsHaveValue && beneficiarySide == null)
            return false;
        if (restrictedToZone && restrictionZone == null)
            return false;
        List<Unit> units;
        if (!allUnitsInZone)
        {
            if (targetChoice == null || !targetChoice.isValid)
                return false;
            if (unitSelection == null)
                return false;
            // With a zone restriction the selected units go through the zone filter; otherwise
            // only those with On_Map status are kept.
            if (restrictedToZone)
                units = restrictionZone.filterUnits(unitSelection.units(), true);
            else
                units = unitSelection.units().withStatus(UnitStatusType.On_Map).ToList();
        }
        else
        {
            if (restrictionZone == null)
                return false;
            // In all-units mode the zone itself supplies the targets and no target choice is
            // checked.
            units = restrictionZone.units(true).ToList();
            possibleTargets = units;
        }
        units.RemoveAll((u) => u == null);
        // After nulls are dropped, an empty list rejects the effect; otherwise possibleTargets
        // holds the candidates.
        if (units.Count == 0)
            return false;
        possibleTargets = units;
        return true;
    }

    protected override List<UserSelectionRequest> initImpl(System.Collections.IList previousTargets)
    {
        unitRequest = null;
        if (!allUnitsInZone)
        {
            // When no choice is needed for this many candidates, every candidate is a target; a
            // user choice gets a request bounded by minNumber and maxNumber, and any other choice
            // type draws random items.
            if (!targetChoice.needsChoice(possibleTargets.Count))
                targets = possibleTargets;
            else if (targetChoiceType == ChoiceType.UserChoice)
            {
                unitRequest = new UnitSelectionRequest(this, possibleTargets as List<Unit>, targetChoice.choosingSide,
                    targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetUnits", "CardsGUI_Remove"), false);
                selectionRequests.Add(unitRequest);
            }
            else
                targets = targetChoice.selectRandomItems(possibleTargets as List<Unit>);
        }
        else
            targets = possibleTargets;
        return selectionRequests;
    }

    protected override bool onSelectionsCompleteImpl()
    {
        // The selection counts only if the user picked enough units; otherwise false is returned
        // and targets is left as it was.
        if (unitRequest != null && unitRequest.hasEnoughItems)
        {
            targets = unitRequest.getSelection();
            return true;
        }
        return false;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        int counter = 0;
        bool unitFound;
        Unit unit;
        List<Region> updatedRegions = new List<Region>();
        List<Unit> removedUnits = new List<Unit>();
        for (int i = 0; i < targets.Count; i++)
        {
            unit = targets[i] as Unit;
            unitFound = false;
            if (unit != null)
            {
                // Unless staysAvailable was set, a removed unit can no longer be bought.
                if (!availableAfterRemoval)
                    unit.CanBeBought = false;
                // A unit inside a structure is taken out of it and the structure's region is
                // marked updated; otherwise it is removed from its stack in the region holding it.
                var structure = sc.Structures.withUnit(unit);
                if (structure != null)
                {
                    structure.RemoveUnit(unit);
                    unitFound = true;
                    var structRegion = sc.Regions.withStructure(structure);
                    if (structRegion != null)
                    {
                        if (!updatedRegions.Contains(structRegion))
                            updatedRegions.Add(structRegion);
                    }
                }
                else
                {
                    var unitRegion = sc.Regions.regionWith(unit, false, false);
                    if (unitRegion != null)
                    {
                        var stack = unitRegion.stackFor(unit, false);
                        stack.removeUnit(unit);
                        unitFound = true;
                        if (!updatedRegions.Contains(unitRegion))
                            updatedRegions.Add(unitRegion);
                    }
                }
                if (unitFound)
                {
                    counter++;
                    removedUnits.Add(unit);
                    if (removedUnitsHaveValue)
                    {
                        // Rewards follow the count of units actually found: with everyNUnits 3 and
                        // seven found, VP and gold are paid at counts 3 and 6, so twice;
                        // everyNUnits 0 pays for each unit.
                        if (everyNUnits == 0 || counter % everyNUnits == 0)
                        {
                            beneficiarySide.resources.victoryPoints += unitsVPValue;
                            beneficiarySide.resources.gold += unitsIncomeValue;
                        }
                    }
                }
                // Marking dead and resetting happen for every non-null target, whether or not it
                // was found on the map.
                unit.SetDead(true);
                unit.ResetIfDead(sc.Units);
            }
        }
        var feedbackCollection = new List<GEEFeedback>();
        // Resource feedback goes to the beneficiary side's player whenever rewards are enabled.
        if (removedUnitsHaveValue)
        {
            Player p = sc.Players.with(beneficiarySide);
            var feedback = new GEEFeedback(GEEFeedbackType.ResourceChange, new List<Player>() { p }, this);
            feedbackCollection.Add(feedback);
        }
        // Each region appears once, since duplicates were skipped during removal.
        if (updatedRegions.Count > 0)
        {
            var feedback = new GEEFeedback(GEEFeedbackType.UpdateRegionStacks, updatedRegions, this);
            feedbackCollection.Add(feedback);
        }
        return feedbackCollection;
    }


    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave) return true;
        allUnitsInZone = ParserUtil.GetBoolean(paramsDict, "allUnitsInZone", false);
        restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restrZone", false);
        // The zone is parsed only when restrZone is true and a zone entry exists; otherwise it
        // stays null and canBeAppliedImpl then fails.
        if (restrictedToZone && paramsDict.ContainsKey("zone"))
        {
            restrictionZone = new MapZone();
            restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "zone", null));
        }
        removedUnitsHaveValue = ParserUtil.GetBoolean(paramsDict, "unitsHaveValue", false);
        // Reward settings are read only with unitsHaveValue; the side is an id placeholder
        // resolved in updateIdModelsImpl.
        if (removedUnitsHaveValue)
        {
            beneficiarySide = new NationSide(ParserUtil.GetGuid(paramsDict, "benefSideId", Guid.Empty));
            unitsVPValue = ParserUtil.GetInt32(paramsDict, "unitsVPValue", 0);
            unitsIncomeValue = ParserUtil.GetInt32(paramsDict, "unitsGoldValue", 0);
            everyNUnits = ParserUtil.GetInt32(paramsDict, "everyNUnits", 0);
        }
        availableAfterRemoval = ParserUtil.GetBoolean(paramsDict, "staysAvailable", false);
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (restrictionZone != null)
            restrictionZone.updateIdModels(sc);
        if (beneficiarySide != null)
            beneficiarySide = sc.NationSides[beneficiarySide.id];
    }

}
