/*
 * Changes the movement points of units, or of the qualifying units inside chosen stacks, by a
 * configured value change. canBeAppliedImpl keeps candidates that have one of the configured move
 * domains, optionally also supplied and with movement left, and stores them in possibleTargets.
 * initImpl settles the targets directly, at random, or through a selection request, and
 * onSelectionsCompleteImpl copies that request's result into targets. applyImpl adds a permanent
 * movement-point modifier to each affected unit and reports the direction of the change, while
 * cancelImpl reports the negated value. Saved state holds only the modified units, which
 * updateIdModelsImpl swaps for scenario units by id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MovementPointsChangeEffect : GameEventEffect
{
    private UnitSelectionRequest unitRequest;
    private StackSelectionRequest stackRequest;

    /// <summary>
    /// Tolerance for treating a fractional move range or points-left value as zero: 0.005 counts as
    /// no movement, 0.02 does not.
    /// </summary>
    private double EPSILON = 0.01;

    //Only stacks and units are valid target types for this effect
    public bool targetMustBeSupplied { get; protected set; }
    /// <summary>
    /// When true, stacks with no move range and units with no movement points left are excluded
    /// from the candidates.
    /// </summary>
    public bool targetMustNotBeLocked { get; protected set; }

    public bool restrictedToZone { get; protected set; }
    public MapZone restrictionZone { get; protected set; }

    /// <summary>
    /// Domains a unit must have to be affected; canBeAppliedImpl fails while this list is null or
    /// empty.
    /// </summary>
    public List<DomainType> moveDomains { get; protected set; }

    //*** INIT

    public MovementPointsChangeEffect() : base()
    {
        targetMustBeSupplied = false;
        targetMustNotBeLocked = false;

        restrictedToZone = false;
        restrictionZone = null;

        moveDomains = null;

        possibleTargetTypes = new List<GameEventEffectTargetType>() {
            GameEventEffectTargetType.PreviousTarget, GameEventEffectTargetType.Stacks,
            GameEventEffectTargetType.Units
        };
    }

    //*** OVERRIDDEN METHODS

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // A duration, a value change and at least one move domain are required for every target
        // type.
        if (duration == null || !duration.isValid || valueChange == null

            || moveDomains == null || moveDomains.Count == 0)
        {
            return false;
        }

        // Target choice and zone are checked only for new selections; PreviousTarget reuses the
        // incoming list and needs neither.
        if (targetType != GameEventEffectTargetType.PreviousTarget)
        {
            if (targetChoice == null)
            {
                return false;
            }
            else
            {
                if (restrictedToZone && restrictionZone == null)
                {
                    return false;
                }
            }
        }

        if (targetType == GameEventEffectTargetType.Stacks)
        {
            if (stackSelection == null)
            {
                return false;
            }
            List<UnitStackList> stacks;
            if (restrictedToZone)
            {
                stacks = stackSelection.stacks(sc.Regions, null, restrictionZone);
            }
            else
            {
                stacks = stackSelection.stacks(sc.Regions, null, null);
            }
            stacks.RemoveAll(s => s == null);
            if (targetMustNotBeLocked)
            {
                // Stacks whose move range is within EPSILON of zero are dropped before the domain
                // test.
                stacks.RemoveAll(s => Math.Abs(s.ToUnitStack().moveRange()) < EPSILON);
            }

            // A stack is offered when at least one of its units has a listed move domain and, if
            // required, is supplied: a stack with one such unit out of four qualifies, and
            // applyImpl later narrows the change to that unit.
            possibleTargets = new List<UnitStackList>();
            for (int i = 0; i < stacks.Count; i++)
            {
                UnitStackList stackList = stacks[i];
                if (stackList != null)
                {
                    UnitStack uStack = stackList.ToUnitStack().withMoveDomain(moveDomains);
                    if (targetMustBeSupplied)
                    {
                        uStack = uStack.withSupplyStatus(true);
                    }
                    if (uStack.count > 0)
                    {
                        possibleTargets.Add(stackList);
                    }
                }
            }
        }
        else if (targetType == GameEventEffectTargetType.Units)
        {
            if (unitSelection == null)
            {
                return false;
            }
            List<Unit> units;
            if (restrictedToZone)
            {
                units = restrictionZone.filterUnits(unitSelection.units(), true);
            }
            else
            {
                units = unitSelection.units().ToList();
            }
            if (targetMustNotBeLocked)
            {
                // Units with practically no movement points left are removed; this tests
                // MovePointsLeft, while stacks are tested by their move range.
                units.RemoveAll(u => Math.Abs(u.MovePointsLeft) < EPSILON);
            }

            // Wrapping the units in a UnitStack lets the same domain and supply filters used for
            // stacks apply to single units.
            UnitStack uStack = new UnitStack(units).withMoveDomain(moveDomains);
            if (targetMustBeSupplied)
            {
                uStack = uStack.withSupplyStatus(true);
            }
            if (uStack.count == 0)
            {
                return false;
            }
            possibleTargets = uStack.ToList();
        }
        // PreviousTarget passes here because its targets are only known in initImpl; other types
        // need a non-empty candidate list.
        return (targetType == GameEventEffectTargetType.PreviousTarget || possibleTargets.Count > 0);
    }

    protected override List<UserSelectionRequest> initImpl(IList previousTargets)
    {
        stackRequest = null;
        unitRequest = null;

        if (targetType == GameEventEffectTargetType.PreviousTarget)
        {
            // Inherited units are filtered by move domain, and inherited stacks are kept only if
            // they hold a unit with a listed domain; supply status is not checked on this path.
            System.Type itemsType = ListUtil.itemType(previousTargets);
            if (itemsType == null)
            {
                return null;
            }
            else if (itemsType == typeof(Unit))
            {
                UnitStack uStack = new UnitStack(previousTargets as List<Unit>);
                targets = uStack.withMoveDomain(moveDomains).ToList();
            }
            else if (itemsType == typeof(UnitStackList))
            {
                List<UnitStackList> stacks = previousTargets as List<UnitStackList>;
                targets = new List<UnitStackList>();
                for (int i = 0; i < stacks.Count; i++)
                {
                    UnitStackList stackList = stacks[i];
                    if (stackList != null && stackList.ToUnitStack().withMoveDomain(moveDomains).count > 0)
                    {
                        targets.Add(stackList);
                    }
                }
            }
            // An inherited list with nothing left after filtering returns null.
            if (targets.Count == 0)
            {
                return null;
            }
        }
        else if (targetChoice != null && targetChoice.isValid)
        {
            // When needsChoice reports that this count needs no choice, every candidate becomes a
            // target.
            if (!targetChoice.needsChoice(possibleTargets.Count))
            {
                targets = possibleTargets;
            }
            else
            {
                if (targetChoiceType == ChoiceType.UserChoice)
                {
                    switch (targetType)
                    {
                        case GameEventEffectTargetType.Units:
                            // The choosing side picks between the choice's minimum and maximum
                            // from the candidates; onSelectionsCompleteImpl reads the result back.
                            unitRequest = new UnitSelectionRequest(this, possibleTargets as List<Unit>, targetChoice.choosingSide,
                                targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetUnits", "CardsGUI_MP"),
                                false);
                            selectionRequests.Add(unitRequest);
                            break;

                        case GameEventEffectTargetType.Stacks:
                            stackRequest = new StackSelectionRequest(this, possibleTargets as List<UnitStackList>, targetChoice.choosingSide,
                                targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetStacks", "CardsGUI_MP"),
                                false);
                            selectionRequests.Add(stackRequest);
                            break;
                    }
                }
                else
                {
                    //Directly apply the effect to random target(s)
                    if (targetType == GameEventEffectTargetType.Units)
                    {
                        // Without a user choice, targets are drawn at random from the candidates
                        // and no request is added.
                        targets = targetChoice.selectRandomItems(possibleTargets as List<Unit>);
                    }
                    else if (targetType == GameEventEffectTargetType.Stacks)
                    {
                        targets = targetChoice.selectRandomItems(possibleTargets as List<UnitStackList>);
                    }
                }
            }
        }
        return selectionRequests;
    }

    /// <summary>
    /// Fails when the request for the current type is missing or has too few items; other target
    /// types succeed without change.
    /// </summary>
    protected override bool onSelectionsCompleteImpl()
    {
        switch (targetType)
        {
            case GameEventEffectTargetType.Units:

                if (unitRequest != null && unitRequest.hasEnoughItems)
                {
                    targets = unitRequest.getSelection();
                    break;
                }
                return false;

            case GameEventEffectTargetType.Stacks:

                if (stackRequest != null && stackRequest.hasEnoughItems)
                {
                    targets = stackRequest.getSelection();
                    break;
                }
                return false;
        }
        return true;
    }

    /// <summary>
    /// Returns null without targets, with a target list of unknown item type, or with no models to
    /// modify.
    /// </summary>
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (targets == null || targets.Count == 0)
        {
            return null;
        }

        System.Type itemsType = ListUtil.itemType(targets);
        if (itemsType == null)
        {
            return null;
        }

        modifiedModels = getModelsToModify();
        if (modifiedModels == null)
        {
            return null;
        }

        // Stack targets were admitted when any unit qualified, so the units are filtered again
        // here: only supplied units when required, and only those with a listed move domain,
        // receive a modifier.
        if (targetType == GameEventEffectTargetType.Stacks)
        {
            UnitStack allUnits = new UnitStack(modifiedModels as List<Unit>);
            if (targetMustBeSupplied)
            {
                allUnits = allUnits.withSupplyStatus(true);
            }
            modifiedModels = allUnits.withMoveDomain(moveDomains).ToList();
        }

        ModificatorEffectType effectType = ModificatorEffectType.GenericMoveModifier;
        string modDescKey = "CardModificator_MP";
        for (int i = 0; i < modifiedModels.Count; i++)
        {
            Unit unit = modifiedModels[i] as Unit;
            if (unit != null)
            {
                // The value change computes the modifier from the unit's points left cast to int,
                // so 3.7 points are passed as 3. A result of zero adds no modifier; its sign picks
                // bonus or malus.
                int modMovePoints = valueChange.getModificatorValue((int)unit.MovePointsLeft);
                ModificatorType modType;
                if (modMovePoints > 0)
                {
                    modType = ModificatorType.Bonus;
                }
                else if (modMovePoints < 0)
                {
                    modType = ModificatorType.Malus;
                }
                else
                {
                    continue;
                }

                Modificator mod = new Modificator(effectType, modType, ModificatorDurationType.Permanent,
                    getModificatorDesc(modDescKey), modMovePoints, GamePhaseType.None, this);
                mod.removable = false;
                unit.AddModifier(mod);
            }
        }

        // Feedback carries only the direction of the change: a configured value of +2 gives 1, -3
        // gives -1, and 0 gives 0.
        int modValue = 0;
        if (valueChange.getValue() > 0)
        {
            modValue = 1;
        }
        else if (valueChange.getValue() < 0)
        {
            modValue = -1;
        }
        GEEFeedback feedbackFromEffect = new GEEFeedback(GEEFeedbackType.UnitsMPChanged, modifiedModels as List<Unit>, modValue, this);
        return new List<GEEFeedback>() { feedbackFromEffect };
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            if (paramsDict.ContainsKey("modifiedModels"))
            {
                modifiedModels = Util.createModelListFromDict<Unit>(paramsDict, "modifiedModels");
            }
        }
        else
        {
            // Card parameters; a missing key leaves the flag false.
            targetMustBeSupplied = ParserUtil.GetBoolean(paramsDict, "mustBeSupplied", false);
            targetMustNotBeLocked = ParserUtil.GetBoolean(paramsDict, "mustNotBeLocked", false);

            restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restrZone", false);
            // A restriction flag without a zone leaves restrictionZone null, which
            // canBeAppliedImpl rejects for new selections.
            if (restrictedToZone && paramsDict.ContainsKey("zone"))
            {
                restrictionZone = new MapZone();
                restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "zone"));
            }

            // With supplied stacks required, the stack selection is also limited to supplied
            // stacks; this reads targetType and stackSelection, so both must be set before this
            // runs.
            if (targetMustBeSupplied && targetType == GameEventEffectTargetType.Stacks && stackSelection != null)
            {
                stackSelection.setSuppliedStacks(true);
            }

            moveDomains = ParserUtil.CreateEnumList<DomainType>(paramsDict, "moveDomains", DomainType.None);
        }
        return true;
    }

    /// <summary>
    /// The zone resolves its own ids and each saved unit is replaced by the scenario unit with the
    /// same id; entries the lookup returns null for are dropped.
    /// </summary>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (restrictionZone != null)
        {
            restrictionZone.updateIdModels(sc);
        }

        if (modifiedModels != null)
        {
            List<Unit> modifiedUnits = new List<Unit>();
            for (int i = 0; i < modifiedModels.Count; i++)
            {
                Unit realUnit = sc.Units[(modifiedModels[i] as Unit).id];
                if (realUnit != null)
                {
                    modifiedUnits.Add(realUnit);
                }
            }
            modifiedModels = modifiedUnits;
        }
    }

    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        List<GEEFeedback> feedbackList = new List<GEEFeedback>();

        if (modifiedModels != null)
        {
            //Decrease movement points
            int modValue = valueChange.getValue();

            // Cancelling sends the negated configured value rather than its sign, so a value of +2
            // yields -2; with no modified models an empty list is returned.
            GEEFeedback feedbackFromEffect = new GEEFeedback(GEEFeedbackType.UnitsMPChanged, modifiedModels, -modValue, this);
            feedbackList.Add(feedbackFromEffect);
        }
        return feedbackList;
    }
}
