/*
 * Restores combat units of the current player's side to their maximum steps, optionally only units
 * that are supplied. Candidates come either from a unit selection or from every matching unit in a
 * zone. canBeAppliedImpl gathers the candidates, and initImpl uses all of them, picks some at
 * random, or asks the player. applyImpl fills each target's steps and reports the units that
 * actually changed. The effect is instantaneous, and its delayed application phase is
 * Reinforcements.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class HealUnitsEffect : GameEventEffect
{
    private UnitSelectionRequest unitRequest;

    public bool allUnitsInZone { get; protected set; }

    public bool unitsMustBeSupplied { get; protected set; }

    public bool restrictedToZone { get; protected set; }

    public MapZone restrictionZone { get; protected set; }

    public HealUnitsEffect()
    {
        this.delayedApplicationPhase = GamePhaseType.Reinforcements;
        this.allUnitsInZone = false;
        this.unitsMustBeSupplied = false;
        this.restrictedToZone = false;
        this.restrictionZone = (MapZone)null;
        this.possibleTargetTypes = new List<GameEventEffectTargetType>()
    {
      GameEventEffectTargetType.Units
    };
        this.instantaneous = true;
    }

    protected override bool canBeAppliedImpl(
      ScenarioController sc,
      BattleController bc,
      GameEventEffectTargetType prevTargetType)
    {
        // A valid duration is always required, and a zone restriction also needs a zone.
        if (this.restrictedToZone && this.restrictionZone == (MapZone)null || this.duration == null || !this.duration.isValid)
            return false;
        if (!this.allUnitsInZone)
        {
            if (this.unitSelection == null)
                return false;
            // Selection mode keeps weakened combat units that are On_Map and belong to the current
            // player's side.
            UnitStack unitStack = this.unitSelection.units().withCategory(UnitCategoryType.Combat).withSide(sc.Players.current.nationSide).withStatus(UnitStatusType.On_Map).weakened();
            if (this.unitsMustBeSupplied)
                unitStack = unitStack.withSupplyStatus(true);
            if (unitStack.count == 0)
                return false;
            this.possibleTargets = unitStack.ToList();
        }
        else
        {
            if (this.restrictionZone == (MapZone)null)
                return false;
            // Zone mode filters only by category and side, not by map status or weakness.
            // applyImpl later skips units already at full steps.
            UnitStack unitStack = this.restrictionZone.units(true).withCategory(UnitCategoryType.Combat).withSide(sc.Players.current.nationSide);
            if (this.unitsMustBeSupplied)
                unitStack = unitStack.withSupplyStatus(true);
            if (unitStack.count == 0)
                return false;
            this.possibleTargets = unitStack.ToList();
        }
        return true;
    }

    protected override List<UserSelectionRequest> initImpl(
      IList previousTargets)
    {
        this.unitRequest = (UnitSelectionRequest)null;
        // If no choice is needed for the candidate count, every candidate is healed without
        // asking.
        if (!this.targetChoice.needsChoice(this.possibleTargets.Count))
            this.targets = this.possibleTargets;
        else if (this.targetChoiceType == ChoiceType.UserChoice)
        {
            this.unitRequest = new UnitSelectionRequest((GameEventEffect)this, this.possibleTargets as List<Unit>, this.targetChoice.choosingSide, this.targetChoice.minNumber, this.targetChoice.maxNumber, this.getRequestMessage("CardsGUI_SelectTargetUnits", "CardsGUI_Heal"));
            this.selectionRequests.Add((UserSelectionRequest)this.unitRequest);
        }
        else
            this.targets = this.targetChoice.selectRandomItems<Unit>(this.possibleTargets as List<Unit>);
        return this.selectionRequests;
    }

    protected override bool onSelectionsCompleteImpl()
    {
        // Completion fails only when a request exists and holds too few items.
        if (this.unitRequest != null && !this.unitRequest.hasEnoughItems)
            return false;
        this.targets = this.unitRequest.getSelection();
        return true;
    }

    protected override List<GEEFeedback> applyImpl(
      ScenarioController sc,
      BattleController bc)
    {
        List<GEEFeedback> geeFeedbackList = new List<GEEFeedback>();
        List<Unit> result = new List<Unit>();
        for (int index = 0; index < this.targets.Count; ++index)
        {
            Unit unit = this.targets[index] as Unit;
            // Units already at maximum steps are skipped. For example, a unit at 1 of 2 steps is
            // filled to 2 and reported, while a unit at 2 of 2 is left alone.
            if (unit != (Unit)null && unit.StepsMax != unit.StepsCurrent)
            {
                unit.FillMaxSteps();
                result.Add(unit);
            }
        }
        // The UnitsHealed feedback is added even when its list is empty.
        GEEFeedback geeFeedback = new GEEFeedback(GEEFeedbackType.UnitsHealed, (IList)result, (GameEventEffect)this);
        geeFeedbackList.Add(geeFeedback);
        return geeFeedbackList;
    }

    protected override bool fromDictionaryImpl(
      Dictionary<string, object> paramsDict,
      bool fromSave)
    {
        if (fromSave)
            return true;
        this.allUnitsInZone = ParserUtil.GetBoolean(paramsDict, "allUnitsInZone");
        this.unitsMustBeSupplied = ParserUtil.GetBoolean(paramsDict, "mustBeSupplied");
        this.restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restrZone");
        // The zone is read whenever it is present, regardless of restrZone, so allUnitsInZone can
        // use it without the restriction flag.
        if (paramsDict.ContainsKey("zone"))
        {
            this.restrictionZone = new MapZone();
            this.restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "zone"));
        }
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (this.restrictionZone == (MapZone)null)
            return;
        this.restrictionZone.updateIdModels(sc);
    }
}
