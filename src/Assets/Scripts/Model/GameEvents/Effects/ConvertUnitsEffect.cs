/*
 * Replaces units with the units they convert into, using targets chosen either as single units or
 * as whole stacks, and optionally only inside a map zone. canBeAppliedImpl fills possibleTargets.
 * initImpl then uses all of them, picks some at random, or issues a user selection request, and
 * onSelectionsCompleteImpl copies the player's picks into targets. applyImpl swaps each source
 * unit for its replacement inside its structure or region stack, marks the replacement On_Map and
 * sends the original back to a pool. Replacements whose nation falls on another side are
 * teleported to their capital, and any stacks that call reports as dead are killed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConvertUnitsEffect : GameEventEffect
{
    /// <summary>
    /// Pending selection requests. initImpl clears both on each call, then sets at most one,
    /// matching targetType.
    /// </summary>
    private UnitSelectionRequest unitRequest;
    private StackSelectionRequest stackRequest;

    public bool restrictedToZone { get; protected set; }

    public MapZone restrictionZone { get; protected set; }

    public ConvertUnitsEffect()
    {
        this.restrictionZone = (MapZone)null;
        this.restrictedToZone = false;
        this.possibleTargetTypes = new List<GameEventEffectTargetType>()
    {
      GameEventEffectTargetType.Units,
      GameEventEffectTargetType.Stacks
    };
    }

    protected override bool canBeAppliedImpl(
      ScenarioController sc,
      BattleController bc,
      GameEventEffectTargetType prevTargetType)
    {
        // Unless the previous target is reused, a valid targetChoice is required. A zone
        // restriction also needs a zone.
        if (this.targetType != GameEventEffectTargetType.PreviousTarget && (this.targetChoice == null || !this.targetChoice.isValid) || this.restrictedToZone && this.restrictionZone == (MapZone)null)
            return false;
        if (this.targetType == GameEventEffectTargetType.Stacks)
        {
            if (this.stackSelection == null)
                return false;
            // Stacks are taken with no side filter and are clipped to the zone only when the
            // restriction is on.
            List<UnitStackList> stackList = !this.restrictedToZone ? this.stackSelection.stacks(sc.Regions, (NationSide)null, (MapZone)null) : this.stackSelection.stacks(sc.Regions, (NationSide)null, this.restrictionZone);
            // Drops stacks that have no convertible units, so an empty result means there is
            // nothing to convert.
            stackList.RemoveAll((Predicate<UnitStackList>)(s => s == null || !s.hasConvertibleUnits(true)));
            if (stackList.Count == 0)
                return false;
            this.possibleTargets = (IList)stackList;
        }
        else if (this.targetType == GameEventEffectTargetType.Units)
        {
            if (this.unitSelection == null)
                return false;
            List<Unit> filterUnits = this.restrictedToZone ? this.restrictionZone.filterUnits(this.unitSelection.units(), true) : this.unitSelection.units().ToList<Unit>();
            // Keeps only convertible units that are On_Map. For example, five selected units of
            // which two are convertible, one of them in a pool, leave a single candidate.
            UnitStack convertible = new UnitStack(filterUnits).convertibleUnits().withStatus(UnitStatusType.On_Map);
            if (convertible.count == 0)
                return false;
            this.possibleTargets = convertible.ToList();
        }
        return true;
    }

    protected override List<UserSelectionRequest> initImpl(
      IList previousTargets)
    {
        this.unitRequest = (UnitSelectionRequest)null;
        this.stackRequest = (StackSelectionRequest)null;
        // When targetChoice says the candidate count needs no choice, every candidate becomes a
        // target without any request.
        if (!this.targetChoice.needsChoice(this.possibleTargets.Count))
            this.targets = this.possibleTargets;
        else if (this.targetType == GameEventEffectTargetType.Units)
        {
            if (this.targetChoiceType == ChoiceType.UserChoice)
            {
                this.unitRequest = new UnitSelectionRequest((GameEventEffect)this, this.possibleTargets as List<Unit>, this.targetChoice.choosingSide, this.targetChoice.minNumber, this.targetChoice.maxNumber, this.getRequestMessage("CardsGUI_SelectTargetUnits", "CardsGUI_Convert"));
                this.selectionRequests.Add((UserSelectionRequest)this.unitRequest);
            }
            else
                this.targets = this.targetChoice.selectRandomItems<Unit>(this.possibleTargets as List<Unit>);
        }
        else if (this.targetChoiceType == ChoiceType.UserChoice)
        {
            this.stackRequest = new StackSelectionRequest((GameEventEffect)this, this.possibleTargets as List<UnitStackList>, this.targetChoice.choosingSide, this.targetChoice.minNumber, this.targetChoice.maxNumber, this.getRequestMessage("CardsGUI_SelectTargetStacks", "CardsGUI_Convert"));
            this.selectionRequests.Add((UserSelectionRequest)this.stackRequest);
        }
        else
            this.targets = this.targetChoice.selectRandomItems<UnitStackList>(this.possibleTargets as List<UnitStackList>);
        // Returns the inherited selectionRequests list; a request is added to it only in the
        // user-choice branches.
        return this.selectionRequests;
    }

    protected override bool onSelectionsCompleteImpl()
    {
        if (this.targetType == GameEventEffectTargetType.Units)
        {
            // A missing or under-filled request fails completion and leaves targets as they were.
            if (this.unitRequest == null || !this.unitRequest.hasEnoughItems)
                return false;
            this.targets = this.unitRequest.getSelection();
        }
        else
        {
            if (this.stackRequest == null || !this.stackRequest.hasEnoughItems)
                return false;
            this.targets = this.stackRequest.getSelection();
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(
      ScenarioController sc,
      BattleController bc)
    {
        // A region is added once for each unit converted in it, so the list can hold the same
        // region more than once.
        List<Region> updatedRegions = new List<Region>();
        UnitStack sourceUnits;
        if (this.targetType == GameEventEffectTargetType.Units)
        {
            sourceUnits = new UnitStack(this.targets as List<Unit>);
        }
        else
        {
            sourceUnits = new UnitStack();
            for (int index = 0; index < this.targets.Count; ++index)
            {
                UnitStackList stackList = this.targets[index] as UnitStackList;
                if (stackList != null)
                {
                    // Stack targets are expanded again into their convertible On_Map units, using
                    // the same filter as canBeAppliedImpl.
                    UnitStack stackUnits = stackList.ToUnitStack().convertibleUnits().withStatus(UnitStatusType.On_Map);
                    sourceUnits.AddStack(stackUnits);
                }
            }
        }
        UnitStack changedSideUnits = new UnitStack();
        UnitStack convertedUnits = new UnitStack();
        for (int index = 0; index < sourceUnits.count; ++index)
        {
            Unit unit = sourceUnits[index];
            if (unit != (Unit)null)
            {
                // The sides of the original and the replacement are found from their nations. Only
                // a real change, with both sides known, puts the replacement in changedSideUnits.
                NationSide oldSide = sc.NationSides.sideFor(unit.Nation);
                Unit convertInto = unit.ConvertInto;
                NationSide newSide = sc.NationSides.sideFor(convertInto.Nation);
                if (newSide != (NationSide)null && oldSide != (NationSide)null && newSide != oldSide)
                    changedSideUnits.addUnit(convertInto);
                // A unit held in a structure is swapped inside it, and the structure's region is
                // marked as updated. Otherwise the swap happens in the region stack that holds the
                // unit. A unit found in neither place is still marked and recorded below.
                Structure structure = sc.Structures.withUnit(unit);
                if (structure != (Structure)null)
                {
                    structure.RemoveUnit(unit);
                    structure.AddUnit(sc.Units, convertInto);
                    Region region = sc.Regions.withStructure(structure);
                    if (region != (Region)null)
                        updatedRegions.Add(region);
                }
                else
                {
                    Region region = sc.Regions.regionWith(unit);
                    if (region != (Region)null)
                    {
                        UnitStackList unitStackList = region.stackFor(unit, false);
                        // The original leaves the stack before the replacement is added, so the
                        // stack ends up holding the replacement instead of the original.
                        unitStackList.removeUnit(unit);
                        unitStackList.addUnit(convertInto);
                        updatedRegions.Add(region);
                    }
                }
                // The replacement is set On_Map first; the original's status is then reset by
                // updateUnitStatus.
                sc.Units.SetUnitStatus(convertInto, UnitStatusType.On_Map);
                convertedUnits.addUnit(convertInto);
                this.updateUnitStatus(sc.Units, unit);
            }
        }
        List<GEEFeedback> geeFeedbackList = new List<GEEFeedback>();
        // The feedback pairs the source units with their replacements. Because null source units
        // are skipped, the two stacks line up index by index only when no source entry is null.
        List<UnitStack> conversionStacks = new List<UnitStack>()
    {
      sourceUnits,
      convertedUnits
    };
        GEEFeedback convertedFeedback = new GEEFeedback(GEEFeedbackType.ConvertedUnits, (IList)conversionStacks, (GameEventEffect)this);
        GEEFeedback regionsFeedback = new GEEFeedback(GEEFeedbackType.UpdateRegionStacks, (IList)updatedRegions, (GameEventEffect)this);
        geeFeedbackList.Add(convertedFeedback);
        geeFeedbackList.Add(regionsFeedback);
        if (changedSideUnits.count > 0)
        {
            UnitStackList deadUnitStacks = null;
            // Side-changed replacements are teleported to their capital. The stacks the call
            // returns in deadUnitStacks are killed below.
            List<Reinforcement> teleportationsToCapital = Reinforcement.CreateTeleportationsToCapital(changedSideUnits, true, true, this.evt, sc, ref deadUnitStacks);
            if (!ListUtil.isNullOrEmpty((IList)teleportationsToCapital))
            {
                // Each teleport reinforcement gets its own TeleportUnits feedback entry holding
                // just that one reinforcement.
                for (int index = 0; index < teleportationsToCapital.Count; ++index)
                    geeFeedbackList.Add(new GEEFeedback(GEEFeedbackType.TeleportUnits, (IList)new List<Reinforcement>()
          {
            teleportationsToCapital[index]
          }, (GameEventEffect)this));
            }
            if (deadUnitStacks.unitCount > 0)
            {
                for (int index = 0; index < deadUnitStacks.stackCount; ++index)
                {
                    UnitStack deadUnit = deadUnitStacks[index];
                    if (!(deadUnit == (UnitStack)null))
                    {
                        List<GEEFeedback> collection = this.killUnits(sc, deadUnit);
                        if (collection != null)
                            geeFeedbackList.AddRange((IEnumerable<GEEFeedback>)collection);
                    }
                }
            }
        }
        return geeFeedbackList;
    }

    /// <summary>
    /// A unit that can be bought goes back to the force pool; any other unit becomes Not_Available.
    /// </summary>
    private void updateUnitStatus(UnitController uc, Unit u)
    {
        if (u == (Unit)null)
            return;
        if (u.CanBeBought)
            uc.SetUnitStatus(u, UnitStatusType.In_Force_Pool);
        else
            uc.SetUnitStatus(u, UnitStatusType.Not_Available);
    }

    protected override bool fromDictionaryImpl(
      Dictionary<string, object> paramsDict,
      bool fromSave)
    {
        if (fromSave)
            return true;
        // The zone is parsed only when the restriction is on and a zone is given. A restriction
        // without a zone makes canBeAppliedImpl refuse.
        this.restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restrZone");
        if (this.restrictedToZone && paramsDict.ContainsKey("zone"))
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
