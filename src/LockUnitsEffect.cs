/*
 * Locks or unlocks the movement of units or whole stacks chosen by a game event. canBeAppliedImpl
 * checks the action, duration and target choice, then builds possibleTargets, leaving out units
 * whose lock state would not change. initImpl turns those candidates into targets directly, at
 * random, or through a unit or stack selection request, and onSelectionsCompleteImpl copies that
 * request's result into targets. applyImpl attaches a permanent, non-removable lock-move modifier
 * to each model to modify and reports the touched regions and units as feedback.
 * fromDictionaryImpl reads either the card parameters or the saved modified units, which
 * updateIdModelsImpl later swaps for the scenario's units by id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LockUnitsEffect : GameEventEffect
{
    /// <summary>
    /// Kept so onSelectionsCompleteImpl can read the pick; initImpl resets both to null and then
    /// sets at most one of them.
    /// </summary>
    private UnitSelectionRequest unitRequest;
    private StackSelectionRequest stackRequest;

    /// <summary>
    /// Lock or unlock; None makes canBeAppliedImpl fail, so an effect whose parameters carry no
    /// valid action is never applied.
    /// </summary>
    public UnitMovementStatus action { get; protected set; }

    /// <summary>
    /// When true, a null restrictionZone makes canBeAppliedImpl fail; the zone is only parsed when
    /// targetType is not PreviousTarget.
    /// </summary>
    public bool restrictedToZone { get; protected set; }
    public MapZone restrictionZone { get; protected set; }

    public LockUnitsEffect() : base()
    {
        action = UnitMovementStatus.None;
        restrictedToZone = false;
        restrictionZone = null;

        // PreviousTarget reuses the units or stacks passed into initImpl instead of a new
        // selection.
        possibleTargetTypes = new List<GameEventEffectTargetType>() {
            GameEventEffectTargetType.Units,
            GameEventEffectTargetType.Stacks,
            GameEventEffectTargetType.PreviousTarget
        };
    }

    //*** OVERRIDDEN METHODS

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // An effect with no action, or one restricted to a zone it never received, cannot apply to
        // anything.
        if (action == UnitMovementStatus.None || (restrictedToZone && restrictionZone == null))
        {
            return false;
        }

        // A valid target choice is only demanded when targetType differs from prevTargetType; with
        // the same type it may be absent.
        if (targetType != prevTargetType)
        {
            if (targetChoice == null || !targetChoice.isValid)
            {
                return false;
            }
        }
        if (duration == null || !duration.isValid)
        {
            return false;
        }

        switch (targetType)
        {
            case GameEventEffectTargetType.Units:

                if (unitSelection == null)
                {
                    return false;
                }
                // ToList yields a new list, so the RemoveAll calls below prune a local copy rather
                // than the selection's own result.
                List<Unit> units = restrictedToZone ? restrictionZone.filterUnits(unitSelection.units(), true) : unitSelection.units().ToList();
                switch (action)
                {
                    case UnitMovementStatus.LockMovement:
                        // Locking skips units already locked or unable to move, since the modifier
                        // would change nothing for them; any action other than the two cases
                        // leaves the list as it is.
                        units.RemoveAll(u => u.IsMoveLocked || u.IsImmobile);
                        break;
                    case UnitMovementStatus.UnlockMovement:
                        // Unlocking keeps only units that are currently locked.
                        units.RemoveAll(u => !u.IsMoveLocked);
                        break;
                }
                if (units.Count == 0)
                {
                    return false;
                }
                // Saved for initImpl, which picks the final targets from this list.
                possibleTargets = units;
                break;

            case GameEventEffectTargetType.Stacks:

                if (stackSelection == null)
                {
                    return false;
                }
                // Stacks come from the selection over all regions, narrowed to the zone when
                // restricted; null entries are dropped before the per-unit checks below
                // dereference them.
                List<UnitStackList> stacks = restrictedToZone ? stackSelection.stacks(sc.Regions, null, restrictionZone) : stackSelection.stacks(sc.Regions, null, null);
                stacks.RemoveAll(s => s == null);
                if (action == UnitMovementStatus.LockMovement)
                {
                    // A stack survives if at least one of its units would change state: a stack of
                    // three with two already locked still qualifies for locking, while a stack
                    // whose units are all locked or immobile is removed.
                    stacks.RemoveAll(s => s.ToUnitStack().All(u => u.IsMoveLocked || u.IsImmobile));
                }
                else if (action == UnitMovementStatus.UnlockMovement)
                {
                    // For unlocking, a stack is dropped only when none of its units is locked.
                    stacks.RemoveAll(s => s.ToUnitStack().All(u => !u.IsMoveLocked));
                }
                if (stacks.Count == 0)
                {
                    return false;
                }
                possibleTargets = stacks;
                break;
        }
        return true;
    }

    /// <summary>
    /// For PreviousTarget it adopts the list passed in; otherwise it takes every possible target,
    /// picks at random, or queues a selection request for the choosing side. It returns null when
    /// the inherited list is empty or its item type is unknown.
    /// </summary>
    protected override List<UserSelectionRequest> initImpl(IList previousTargets)
    {
        unitRequest = null;
        stackRequest = null;

        if (targetType == GameEventEffectTargetType.PreviousTarget)
        {
            // The item type of the inherited list decides whether units or stacks become the
            // targets.
            System.Type itemsType = ListUtil.itemType(previousTargets);
            if (itemsType == null)
            {
                return null;
            }
            else if (itemsType == typeof(Unit))
            {
                List<Unit> units = previousTargets as List<Unit>;
                targets = units;
            }
            else if (itemsType == typeof(UnitStackList))
            {
                targets = previousTargets as List<UnitStackList>;
            }
            if (targets.Count == 0)
            {
                return null;
            }
        }
        else if (targetChoice != null && targetChoice.isValid)
        {
            // When needsChoice reports that this count needs no choice, every possible target is
            // taken and no request is queued.
            if (!targetChoice.needsChoice(possibleTargets.Count))
            {
                targets = possibleTargets;
            }
            else
            {
                if (targetChoiceType == ChoiceType.UserChoice)
                {
                    // Picks the text key for the request message; any action other than
                    // LockMovement gets the unlock wording.
                    string actionStr = "";
                    if (action == UnitMovementStatus.LockMovement)
                    {
                        actionStr = "CardsGUI_Lock";
                    }
                    else
                    {
                        actionStr = "CardsGUI_Unlock";
                    }
                    switch (targetType)
                    {
                        case GameEventEffectTargetType.Units:
                            // The request limits the pick to the filtered candidates and to the
                            // choice's minimum and maximum counts.
                            unitRequest = new UnitSelectionRequest(this, possibleTargets as List<Unit>, targetChoice.choosingSide,
                                targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetUnits", actionStr),
                                false);
                            selectionRequests.Add(unitRequest);
                            break;

                        case GameEventEffectTargetType.Stacks:
                            stackRequest = new StackSelectionRequest(this, possibleTargets as List<UnitStackList>, targetChoice.choosingSide,
                                targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetStacks", actionStr),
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
                        // Without a user choice, the target choice draws the targets at random
                        // from the candidates, so no request is added here.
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
    /// Fails when the request for the current target type is missing or has too few items; any
    /// other target type, such as PreviousTarget, succeeds without touching targets.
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
    /// Returns null when there are no targets or no models to modify; otherwise it adds one
    /// modifier per unit and collects each unit's region once.
    /// </summary>
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (targets == null || targets.Count == 0)
        {
            return null;
        }

        List<GEEFeedback> feedbackList = new List<GEEFeedback>();
        List<Region> modifiedRegionsList = new List<Region>();

        modifiedModels = getModelsToModify();
        if (modifiedModels == null)
        {
            return null;
        }

        ModificatorEffectType effectType = ModificatorEffectType.LockMoveModifier;
        // The modifier carries lockMove as its value: true with a malus when locking, false with a
        // bonus when unlocking.
        bool lockMove = (action == UnitMovementStatus.LockMovement);
        string modDescKey = lockMove ? "CardModificator_LockUnit" : "CardModificator_UnlockUnit";
        ModificatorType modType = lockMove ? ModificatorType.Malus : ModificatorType.Bonus;
        for (int i = 0; i < modifiedModels.Count; i++)
        {
            Unit unit = modifiedModels[i] as Unit;
            if (unit != null)
            {
                Modificator mod = new Modificator(effectType, modType, ModificatorDurationType.Permanent,
                    getModificatorDesc(modDescKey), lockMove, GamePhaseType.None, this);
                mod.removable = false;
                unit.AddModifier(mod);

                // Each region is added once, so a region holding several modified units appears
                // only once in the UpdateRegionStacks feedback.
                Region region = sc.Regions.regionWith(unit, true, false);
                if (!modifiedRegionsList.Contains(region))
                {
                    modifiedRegionsList.Add(region);
                }
            }
        }
        // Two feedbacks are returned in order: the region stack update first, then the lock or
        // unlock notice for the modified models.
        GEEFeedback moveModsFb = new GEEFeedback(GEEFeedbackType.UpdateRegionStacks, modifiedRegionsList, this);
        GEEFeedback mobileModsFb;
        if (action == UnitMovementStatus.LockMovement)
        {
            mobileModsFb = new GEEFeedback(GEEFeedbackType.UnitsLocked, modifiedModels, this);
        }
        else
        {
            mobileModsFb = new GEEFeedback(GEEFeedbackType.UnitsUnlocked, modifiedModels, this);
        }

        feedbackList.Add(moveModsFb);
        feedbackList.Add(mobileModsFb);

        return feedbackList;
    }

    /// <summary>
    /// Data from a save restores only the modified units; card parameters are read otherwise.
    /// </summary>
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
            // A missing or unknown action string falls back to None, which canBeAppliedImpl
            // rejects.
            action = EnumTypes.str2EnumType<UnitMovementStatus>(ParserUtil.GetString(paramsDict, "action", ""), UnitMovementStatus.None);

            // Reads targetType, so the target type must already be set when this runs.
            if (targetType != GameEventEffectTargetType.PreviousTarget)
            {
                restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restZone", false);
                // A restriction flag without a zone leaves restrictionZone null, which
                // canBeAppliedImpl rejects.
                if (restrictedToZone && paramsDict.ContainsKey("zone"))
                {
                    restrictionZone = new MapZone();
                    restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "zone"));
                }
            }
        }
        return true;
    }

    /// <summary>
    /// After loading, the zone resolves its own ids and each saved unit is replaced by the scenario
    /// unit with the same id; entries the lookup returns null for are dropped.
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

    /// <summary>
    /// Reverses the effect only through feedback, sending the opposite notice for the modified
    /// models; the modifiers on the units are not touched here.
    /// </summary>
    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        List<GEEFeedback> feedbackList = new List<GEEFeedback>();

        GEEFeedback feedbackFromEffect;
        if (action == UnitMovementStatus.LockMovement)
        {
            //Unlock them// Revert effect
            
            feedbackFromEffect = new GEEFeedback(GEEFeedbackType.UnitsUnlocked, modifiedModels, this);
        }
        else
        {
            feedbackFromEffect = new GEEFeedback(GEEFeedbackType.UnitsLocked, modifiedModels, this);
        }

        feedbackList.Add(feedbackFromEffect);
        return feedbackList;
    }
}
