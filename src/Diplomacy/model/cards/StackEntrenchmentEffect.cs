/*
 * A card effect that sets chosen unit stacks to a configured entrenchment level, or clears their
 * entrenchment when the level is None. canBeAppliedImpl narrows the stacks from stackSelection to
 * those not already at the level. initImpl then takes them all, asks the user, or picks at random
 * according to targetChoice, and onSelectionsCompleteImpl copies a user's pick into targets.
 * applyImpl resets each target stack's entrenchment, adds the new-level modifier, and reports the
 * affected regions in UpdateRegionStacks feedback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class StackEntrenchmentEffect : GameEventEffect
{
    public TrenchLevelType level { get; protected set; }
    /// <summary>
    /// stackRequest is set in initImpl only when the user must choose, and onSelectionsCompleteImpl
    /// reads it.
    /// </summary>
    protected StackSelectionRequest stackRequest;

    public StackEntrenchmentEffect() 
    {
        level = TrenchLevelType.None;
        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Stacks };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (sc == null || stackSelection == null || targetChoice == null || !targetChoice.isValid)
            return false;

        List<UnitStackList> posStacks = stackSelection.stacks(sc.Regions);
        if (ListUtil.isNullOrEmpty(posStacks))
            return false;

        possibleTargets = new List<UnitStackList>();
        for (int i = 0; i < posStacks.Count; i++)
        {
            // Stacks already at the configured level are excluded. For example, with level High, a
            // stack entrenched High is not offered but a Low one is.
            if (posStacks[i].ToUnitStack().entrenchedLevel() != level)
                possibleTargets.Add(posStacks[i]);
        }

        if (ListUtil.isNullOrEmpty(possibleTargets))
            return false;

        return true;
    }
    
    protected override List<UserSelectionRequest> initImpl(IList previousTargets)
    {
        // The request is cleared first so a request from an earlier init is not read in
        // onSelectionsCompleteImpl.
        stackRequest = null;
        // When the number of candidates needs no choice, every candidate becomes a target without
        // a request.
        if (!targetChoice.needsChoice(possibleTargets.Count))
        {
            targets = possibleTargets;
        }
        else if (targetChoiceType == ChoiceType.UserChoice)
        {
            stackRequest = new StackSelectionRequest(this, possibleTargets as List<UnitStackList>, targetChoice.choosingSide,
                                                     targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetStacks"));
            selectionRequests.Add(stackRequest);
        }
        else
        {
            // For a non-user choice, targetChoice picks the targets randomly from the candidates.
            targets = targetChoice.selectRandomItems(possibleTargets as List<UnitStackList>);
        }

        return selectionRequests;
    }

    protected override bool onSelectionsCompleteImpl()
    {
        // The method returns false and leaves targets unchanged when there was no user request or
        // too few stacks were picked.
        if (stackRequest != null && stackRequest.hasEnoughItems)
        { 
            targets = stackRequest.getSelection();
            return true;
        }

        return false;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (sc == null)
            return null;

        UnitStack unitStack;
        bool remove = false;
        List<Region> regions = new List<Region>();

        ModificatorEffectType modType;
        string descKey;
        if (level == TrenchLevelType.High)
        {
            modType = ModificatorEffectType.EntrenchedHigh;
            descKey = L.str("Unit_EntrenchedHigh_Status_Title");
        }
        else if (level == TrenchLevelType.Low)
        {
            modType = ModificatorEffectType.EntrenchedLow;
            descKey = L.str("Unit_EntrencheLow_Status_Title");
        }
        else if (level == TrenchLevelType.Medium)
        {
            modType = ModificatorEffectType.EntrenchedMedium;
            descKey = L.str("Unit_EntrenchedMedium_Status_Title");
        }
        else 
        {
            // Any level other than High, Low or Medium means removal. The stacks are only reset
            // and no modifier is created.
            remove = true;
            modType = ModificatorEffectType.None;
            descKey = string.Empty;
        }

        Modificator modif = default(Modificator);
        if (!remove)
            modif = new Modificator(modType, ModificatorType.Alteration, ModificatorDurationType.Permanent, descKey, 0, GamePhaseType.None, this);

        UnitStack modUnits = new UnitStack();
        for (int i = 0; i < targets.Count; i++)
        {
            UnitStackList stack = targets[i] as UnitStackList;
            if (stack != null)
            {
                unitStack = stack.ToUnitStack();
                // Entrenchment is reset before the new-level modifier is added, both when setting
                // a level and when removing one.
                unitStack.setEntrenched(false);

                if (!remove)
                    unitStack.AddModifier(modif);

                modUnits.AddStack(unitStack);

                // A stack's region is found from its first unit. A stack with no first unit
                // contributes no region, and each region is listed only once.
                Unit u = stack.firstUnit;
                if (u != null)
                {
                    Region reg = sc.Regions.regionWith(u);
                    if (reg != null && !regions.Contains(reg))
                        regions.Add(reg);
                }
            }
        }

        // modifiedModels holds individual units, which is why loading and updateIdModelsImpl
        // handle its entries as Unit.
        modifiedModels = modUnits.ToList();

        GEEFeedback feedbackEvt = new GEEFeedback(GEEFeedbackType.UpdateRegionStacks, regions, this);
        return new List<GEEFeedback>{feedbackEvt};
    }

    protected override bool fromDictionaryImpl(Dictionary<string,object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            if (paramsDict.ContainsKey("modifiedModels"))
                modifiedModels = Util.createModelListFromDict<Unit>(paramsDict, "modifiedModels");
        }
        else
        {
            level = EnumTypes.str2EnumType<TrenchLevelType>(ParserUtil.GetString(paramsDict, "trenchLevel"), TrenchLevelType.None);
        }

        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (modifiedModels != null)
        {
            List<Unit> newList = new List<Unit> ();
            for (int i = 0; i < modifiedModels.Count; i++)
            {
                // Each saved unit is replaced by the scenario's unit with the same id. Lookups
                // that return null are dropped.
                Unit unit = sc.Units[(modifiedModels[i] as Unit).id];
                if (unit != null)
                    newList.Add (unit);
            }
            modifiedModels = newList;
        }
    }
}
