/*
 * Rebuilds reconstructible units of the event's side and, when healing is enabled, fills weakened
 * combat units back to full steps. It may also be tied to one specific target unit.
 * canBeAppliedImpl checks the setup and gathers candidates and destinations. initImpl picks
 * targets and decides whether a destination region or structure must still be chosen.
 * continueAfterSelectionImpl and onSelectionsCompleteImpl read the player's picks into targets,
 * destRegion and destStructure. applyImpl creates a Reinforcement for reconstructible targets and
 * heals the weakened ones. Only that Reinforcement is written to and read back from saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReviveUnitsEffect : GameEventEffect
{
    /// <summary>
    /// Set by applyImpl when at least one target is reconstructible and null otherwise; it is saved
    /// and restored by the dictionary methods.
    /// </summary>
    public Reinforcement reinforcement;
    private UnitSelectionRequest unitRequest;
    private StructureSelectionRequest structureRequest;
    private RegionSelectionRequest regionRequest;
    /// <summary>
    /// Destination count for the event's side from the last canBeAppliedImpl. A count of 1 lets
    /// initImpl take the destination without asking.
    /// </summary>
    private int destinationCount;
    protected StructureList possibleDestStructs;
    /// <summary>
    /// Set in initImpl when a destination still has to be chosen. It is cleared when every target
    /// is a unit already On_Map and healing is enabled.
    /// </summary>
    protected bool checkDestination;

    public NationSide targetSide { get; protected set; }

    public bool reduced { get; protected set; }

    public bool putReducedUnitsFaceUp { get; protected set; }

    public Unit targetUnit { get; protected set; }

    public bool onlyWithTarget { get; protected set; }

    public bool replaceTarget { get; protected set; }

    public LocationSelection destination { get; protected set; }

    public Region destRegion { get; protected set; }

    public Structure destStructure { get; protected set; }

    public ReviveUnitsEffect()
    {
        this.delayedApplicationPhase = GamePhaseType.Reinforcements;
        this.targetSide = (NationSide)null;
        this.reduced = false;
        this.putReducedUnitsFaceUp = false;
        this.destination = (LocationSelection)null;
        this.possibleTargetTypes = new List<GameEventEffectTargetType>()
    {
      GameEventEffectTargetType.Units
    };
        this.reinforcement = (Reinforcement)null;
        this.structureRequest = (StructureSelectionRequest)null;
        this.regionRequest = (RegionSelectionRequest)null;
        this.unitRequest = (UnitSelectionRequest)null;
        this.destRegion = (Region)null;
        this.destStructure = (Structure)null;
        this.possibleDestStructs = (StructureList)null;
        this.destinationCount = 0;
        this.targetUnit = (Unit)null;
        this.replaceTarget = false;
        this.onlyWithTarget = false;
        this.checkDestination = false;
        this.instantaneous = true;
    }

    protected override bool canBeAppliedImpl(
      ScenarioController sc,
      BattleController bc,
      GameEventEffectTargetType prevTargetType)
    {
        // Refuses the effect when the side, duration, target choice or unit selection is missing
        // or invalid. It also refuses when there is no destination and the effect is not bound to
        // a target unit, or when a given destination has no location for the event's side. When
        // the effect is bound to a target unit, that unit must exist and, unless the duration
        // spans several turns, must be On_Map and alive.
        if (this.targetSide == (NationSide)null || this.duration == null || !this.duration.isValid || this.targetChoice == null || !this.targetChoice.isValid || this.unitSelection == null || this.destination == null && !this.onlyWithTarget || this.destination != null && this.destination.count(sc.Regions, this.evt.Side) == 0 || this.onlyWithTarget && this.targetUnit == (Unit)null || !this.duration.spansSeveralTurns && this.targetUnit != (Unit)null && (this.targetUnit.PoolStatus != UnitStatusType.On_Map || this.targetUnit.IsDead) && this.onlyWithTarget)
            return false;
        if (!this.onlyWithTarget)
        {
            this.destinationCount = this.destination.count(sc.Regions, this.evt.Side);
            if (this.destinationCount < 1)
                return false;
            if (this.destination.type == LocationType.Structures)
                this.possibleDestStructs = this.destination.structures(this.evt.Side, sc.Regions);
        }
        // Candidates are reconstructible units of the event's side. Weakened combat units of that
        // side are added when healing is enabled.
        UnitStack unitStack = this.unitSelection.units().reconstructibleUnits().withSide(this.evt.Side);
        if (this.putReducedUnitsFaceUp)
            unitStack.AddStack(this.unitSelection.units().weakened().withCategory(UnitCategoryType.Combat).withSide(this.evt.Side));
        this.possibleTargets = unitStack.ToList();
        // A duration spanning several turns lets the effect apply even with no candidates yet.
        return this.duration.spansSeveralTurns || this.possibleTargets.Count > 0;
    }

    protected override List<UserSelectionRequest> initImpl(
      IList previousTargets)
    {
        this.structureRequest = (StructureSelectionRequest)null;
        this.regionRequest = (RegionSelectionRequest)null;
        this.unitRequest = (UnitSelectionRequest)null;
        // With no candidates, null is returned instead of a request list.
        if (ListUtil.isNullOrEmpty(this.possibleTargets))
            return (List<UserSelectionRequest>)null;
        if (!this.targetChoice.needsChoice(this.possibleTargets.Count))
            this.targets = this.possibleTargets;
        else if (this.targetChoiceType == ChoiceType.UserChoice)
        {
            this.unitRequest = new UnitSelectionRequest((GameEventEffect)this, this.possibleTargets as List<Unit>, this.targetChoice.choosingSide, this.targetChoice.minNumber, this.targetChoice.maxNumber, this.getRequestMessage("CardsGUI_SelectTargetUnits", "CardsGUI_Rebuild"));
            this.selectionRequests.Add((UserSelectionRequest)this.unitRequest);
        }
        else
            this.targets = this.targetChoice.selectRandomItems<Unit>(this.possibleTargets as List<Unit>);
        // No destination is needed when healing is enabled and every target is already On_Map. For
        // example, two weakened units on the map need no region choice.
        if (ListUtil.isNotEmpty(this.targets) && this.putReducedUnitsFaceUp && (this.targets as List<Unit>).All<Unit>((Func<Unit, bool>)(t => t.PoolStatus == UnitStatusType.On_Map)))
            this.checkDestination = false;
        else if (this.targetUnit != (Unit)null)
        {
            // With a target unit, a destination is asked for only when that unit is off the map or
            // dead and the effect is not bound to it. Otherwise checkDestination keeps whatever
            // value it already had.
            if ((this.targetUnit.PoolStatus != UnitStatusType.On_Map || this.targetUnit.IsDead) && !this.onlyWithTarget)
                this.checkDestination = true;
        }
        else
            this.checkDestination = true;
        if (this.checkDestination)
        {
            if (this.destination == null)
                return this.selectionRequests;
            switch (this.destination.type)
            {
                case LocationType.Regions:
                    // A single destination is taken directly. Otherwise the player must pick
                    // exactly one, with the chosen targets shown alongside.
                    if (this.destinationCount == 1)
                    {
                        this.destRegion = this.destination.regions(this.evt.Side)[0];
                        break;
                    }
                    this.regionRequest = new RegionSelectionRequest((GameEventEffect)this, this.destination.regions(this.evt.Side), this.evt.Side, 1, 1, this.getRequestMessage("Reinforcements_SelectDestinationRegion"));
                    if (ListUtil.isNotEmpty(this.targets))
                        this.regionRequest.unitsToShow = new UnitStack(this.targets as List<Unit>);
                    this.selectionRequests.Add((UserSelectionRequest)this.regionRequest);
                    break;
                case LocationType.Structures:
                    if (this.destinationCount == 1)
                    {
                        // possibleDestStructs was filled in canBeAppliedImpl for Structures
                        // destinations.
                        this.destStructure = this.possibleDestStructs[0];
                        break;
                    }
                    this.structureRequest = new StructureSelectionRequest((GameEventEffect)this, this.possibleDestStructs, this.evt.Side, 1, 1, this.getRequestMessage("Reinforcements_SelectDestinationStructure"));
                    if (ListUtil.isNotEmpty(this.targets))
                        this.structureRequest.unitsToShow = new UnitStack(this.targets as List<Unit>);
                    this.selectionRequests.Add((UserSelectionRequest)this.structureRequest);
                    break;
            }
        }
        return this.selectionRequests;
    }

    protected override bool continueAfterSelectionImpl(
      UserSelectionRequest request)
    {
        if (request == null)
            throw new ArgumentNullException(nameof(request));
        // Rejects requests that this effect's selectionRequests list does not contain.
        if (ListUtil.isNullOrEmpty((IList)this.selectionRequests) || !this.selectionRequests.Contains(request))
            throw new ArgumentException("The given request has not been issued by this effect");
        if (request == this.unitRequest && this.unitRequest.hasEnoughItems)
        {
            this.targets = this.unitRequest.getSelection() as List<Unit>;
            // If the player's picks are all On_Map while healing is enabled, the destination step
            // is dropped and false is returned.
            if (this.checkDestination && this.putReducedUnitsFaceUp && (this.targets as List<Unit>).All<Unit>((Func<Unit, bool>)(t => t.PoolStatus == UnitStatusType.On_Map)))
            {
                this.checkDestination = false;
                return false;
            }
        }
        return true;
    }

    protected override bool onSelectionsCompleteImpl()
    {
        if (this.unitRequest != null && this.unitRequest.hasEnoughItems)
            this.targets = this.unitRequest.getSelection() as List<Unit>;
        // When a destination was needed, the matching request must be complete; a None type fails
        // completion.
        if (this.checkDestination)
        {
            switch (this.destination.type)
            {
                case LocationType.Regions:
                    if (this.regionRequest == null || !this.regionRequest.hasEnoughItems)
                        return false;
                    this.destRegion = this.regionRequest.getSelection()[0] as Region;
                    break;
                case LocationType.Structures:
                    if (this.structureRequest == null || !this.structureRequest.hasEnoughItems)
                        return false;
                    this.destStructure = this.structureRequest.getSelection()[0] as Structure;
                    break;
                case LocationType.None:
                    return false;
            }
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(
      ScenarioController sc,
      BattleController bc)
    {
        List<GEEFeedback> geeFeedbackList = new List<GEEFeedback>();
        // A Reinforcement is made only when some target is reconstructible; otherwise any earlier
        // one is cleared.
        if (new UnitStack(this.targets as List<Unit>).reconstructibleUnits().count > 0)
            this.reinforcement = new Reinforcement(this, sc.Current.currentTurn, this.evt);
        else
            this.reinforcement = (Reinforcement)null;
        if (this.putReducedUnitsFaceUp)
        {
            // Healing covers only the weakened combat units among the targets. UnitsHealed
            // feedback is added only if at least one unit was filled.
            UnitStack unitStack = new UnitStack(this.targets as List<Unit>).weakened().withCategory(UnitCategoryType.Combat);
            List<Unit> units = new List<Unit>();
            for (int index = 0; index < unitStack.count; ++index)
            {
                Unit unit = unitStack[index];
                if (unit != (Unit)null)
                {
                    unit.FillMaxSteps();
                    units.Add(unit);
                }
            }
            if (units.Count > 0)
            {
                GEEFeedback geeFeedback = new GEEFeedback(GEEFeedbackType.UnitsHealed, (IList)units, (GameEventEffect)this);
                geeFeedbackList.Add(geeFeedback);
            }
        }
        return geeFeedbackList;
    }

    protected override bool fromDictionaryImpl(
      Dictionary<string, object> paramsDict,
      bool fromSave)
    {
        // A save load restores only the reinforcement; scenario setup is read only when not
        // loading a save.
        if (fromSave)
        {
            if (paramsDict.ContainsKey("reinforcement"))
            {
                this.reinforcement = new Reinforcement();
                this.reinforcement.FromDictionary(paramsDict["reinforcement"] as Dictionary<string, object>);
            }
        }
        else
        {
            this.targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId", new Guid()));
            this.reduced = ParserUtil.GetBoolean(paramsDict, "reduced", false);
            this.putReducedUnitsFaceUp = ParserUtil.GetBoolean(paramsDict, "healReducedUnits");
            this.targetUnit = new Unit(ParserUtil.GetGuid(paramsDict, "withUnit", new Guid()));
            // The onlyWithUnit and replaceUnit flags are read only when withUnit gives a non-empty
            // id; otherwise they stay false.
            if (this.targetUnit.id != Guid.Empty)
            {
                this.onlyWithTarget = ParserUtil.GetBoolean(paramsDict, "onlyWithUnit", false);
                this.replaceTarget = ParserUtil.GetBoolean(paramsDict, "replaceUnit", false);
            }
            // A destination is parsed only for effects that are not bound to a target unit.
            if (!this.onlyWithTarget && paramsDict.ContainsKey("destination"))
            {
                this.destination = new LocationSelection();
                this.destination.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "destination"));
            }
        }
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (this.targetSide != (NationSide)null)
            this.targetSide = sc.NationSides[this.targetSide.id];
        if (this.destination != null)
            this.destination.updateIdModels(sc);
        if (this.reinforcement != null)
            this.reinforcement.UpdateIdModels(sc);
        if (!(this.targetUnit != (Unit)null))
            return;
        this.targetUnit = sc.Units[this.targetUnit.id];
    }

    protected override void toDictionaryImpl(Dictionary<string, object> paramsDict)
    {
        if (paramsDict == null)
            return;
        // Nothing is written when no reinforcement exists.
        if (this.reinforcement == null)
            return;
        paramsDict.Add("reinforcement", (object)this.reinforcement.ToDictionary());
    }
}
