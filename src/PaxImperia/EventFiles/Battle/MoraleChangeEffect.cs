/*
 * Changes the morale of units, in battle or on the map, by giving each chosen unit a permanent
 * morale modifier. Targets come from a unit selection, a stack selection, the units engaged in the
 * current battle, or the previous effect's targets, optionally restricted to a map zone.
 * getTargets fills possibleTargets. initImpl narrows them to targets or issues one user selection
 * request, and onSelectionsCompleteImpl reads that request back. applyImpl then adds the
 * modifiers. Support-category units are filtered out of the candidate lists, and the modified
 * units are saved and remapped by id on load.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class MoraleChangeEffect : GameEventEffect
{
    /// <summary>
    /// initImpl creates at most one of these, matching targetType, and onSelectionsCompleteImpl
    /// reads the selection back from it.
    /// </summary>
    private UnitSelectionRequest unitRequest;
    private StackSelectionRequest stackRequest;
    private EngagedUnitSelectionRequest engagedUnitRequest;

    public DomainType battleDomain { get; protected set; }

    public bool restrictedToZone { get; protected set; }
    public MapZone restrictionZone { get; protected set; }

    public MoraleChangeEffect()
    {
        canBeAppliedInBattle = true;
        restrictedToZone = false;
        restrictionZone = null;
        battleDomain = DomainType.All;
        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Units, GameEventEffectTargetType.Stacks,
                                                                    GameEventEffectTargetType.UnitsEngagedInBattle, GameEventEffectTargetType.PreviousTarget };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (duration == null || !duration.isValid || valueChange == null || targetChoice == null || !targetChoice.isValid)
            return false;

        // Battle-long durations require a battle that still accepts non-pursuit cards; other
        // durations also work outside battle.
        if (duration.type == GameEventEffectDurationType.ThisBattle || duration.type == GameEventEffectDurationType.ThisBattle1stRound)
        {
            if (bc == null || !bc.CanPlayNonPursuitCards)
                return false;
        }

        // Previous targets are only handed over in initImpl, so this target type passes without
        // computing candidates.
        if (targetType == GameEventEffectTargetType.PreviousTarget)
            return true;

        // A zone restriction without a parsed zone makes the effect unusable.
        if (restrictedToZone && restrictionZone == null)
            return false;

        getTargets(sc, bc);
        return (possibleTargets != null && possibleTargets.Count > 0);
    }

    public void getTargets(ScenarioController sc, BattleController bc)
    {
        IList tgts = null;
        // Reset first so that every early return leaves possibleTargets null, which
        // canBeAppliedImpl treats as having no target.
        possibleTargets = null;
        if (sc == null)
            return;
        
        switch (targetType)
        {
            case GameEventEffectTargetType.Units:
                if (unitSelection != null)
                {
                    // With a zone, the zone's filter decides the candidates. Without one, only
                    // units with On_Map status are candidates.
                    if (restrictedToZone && restrictionZone != null)
                        tgts = restrictionZone.filterUnits(unitSelection.units(), true);
                    else
                        tgts = unitSelection.units().withStatus(UnitStatusType.On_Map).ToList();

                    if (tgts != null && bc != null)
                    {
                        // For battle-long durations, the candidates shrink to units in the
                        // attacker or defender stacks.
                        if (duration.type == GameEventEffectDurationType.ThisBattle || duration.type == GameEventEffectDurationType.ThisBattle1stRound)
                        {
                            UnitStack battleUnits = new UnitStack();
                            battleUnits.AddStack(bc.AttackerUnits);
                            battleUnits.AddStack(bc.DefenderUnits);
                            (tgts as List<Unit>).RemoveAll(u => !battleUnits.contains(u));
                        }
                    }
                }
                break;

            case GameEventEffectTargetType.UnitsEngagedInBattle:
                if (bc == null)
                    return;
                // A battle in a domain other than a specific battleDomain yields no candidates;
                // All and None match any domain.
                if (battleDomain != DomainType.None && battleDomain != DomainType.All && bc.Domain != battleDomain)
                    return;
                if (engagedUnitsSelection != null)
                {
                    // When a zone is set, the battle region must lie in it.
                    if (restrictedToZone && restrictionZone != null && !restrictionZone.contains(bc.Region))
                        return;
                    UnitStack battleUnits = getBattleStack(engagedUnitsSelection.targetStack, sc, bc);
                    if (battleUnits != null)
                        tgts = engagedUnitsSelection.filterUnits(battleUnits.ToList());
                }
                break;

            case GameEventEffectTargetType.Stacks:
                if (stackSelection != null)
                {
                    List<UnitStackList> ssts = stackSelection.stacks(sc.Regions);
                    if (restrictedToZone && restrictionZone != null)
                    {
                        tgts = new List<UnitStackList>();
                        for (int i = 0; i < ssts.Count; i++)
                        {
                            // A stack's region is found from its first unit, and stacks whose
                            // region is not found are skipped.
                            Region r = sc.Regions.regionWith(ssts[i].ToUnitStack()[0], true, false);
                            if (r == null)
                                continue;
                            if (restrictionZone.contains(r))
                                (tgts as List<UnitStackList>).Add(ssts[i]);
                        }
                    }
                    else
                        tgts = ssts;
                    
                }
                break;
            default:
                tgts = null;
                break;
        }

        if (tgts != null)
        {
            // Unit lists lose their Support-category units here. Stack lists keep them until
            // applyImpl expands the stacks.
            if (targetType == GameEventEffectTargetType.Units || targetType == GameEventEffectTargetType.UnitsEngagedInBattle)
            {
                UnitStack ust = new UnitStack(tgts as List<Unit>);
                possibleTargets = ust.withoutCategory(UnitCategoryType.Support).ToList();
            }
            else
                possibleTargets = tgts;
        }
        else
            possibleTargets = null;
    }

    protected override List<UserSelectionRequest> initImpl(IList previousTargets)
    {
        // Cleared so that onSelectionsCompleteImpl never reads a request left over from an earlier
        // init.
        unitRequest = null;
        stackRequest = null;
        engagedUnitRequest = null;
        if (targetType == GameEventEffectTargetType.PreviousTarget)
        {
            // Previous targets may be units or stacks, and their item type decides how they are
            // filtered.
            Type tgtType = ListUtil.itemType(previousTargets);
            if (tgtType == null)
                return null;
            if (tgtType == typeof(Unit))
            {
                UnitStack usts = new UnitStack(previousTargets as List<Unit>);
                targets = usts.withoutCategory(UnitCategoryType.Support).ToList();
            }
            else if (tgtType == typeof(UnitStackList))
            {
                List<UnitStackList> ssts = previousTargets as List<UnitStackList>;
                targets = new List<UnitStackList>();
                UnitStackList sst;
                for (int i = 0; i < ssts.Count; i++)
                {
                    sst = ssts[i];
                    // Null stacks are dropped, as are stacks with no non-Support unit.
                    if (sst == null || sst.ToUnitStack().withoutCategory(UnitCategoryType.Support).count <= 0)
                        continue;
                    (targets as List<UnitStackList>).Add(sst);
                }
            }

            // An empty result returns null, so no requests are made.
            if (targets.Count == 0)
                return null;
        }
        else if (targetChoice != null && targetChoice.isValid)
        {
            // When needsChoice reports that no choice is needed for this count, every candidate
            // becomes a target.
            if (!targetChoice.needsChoice(possibleTargets.Count))
                targets = possibleTargets;
            else
            {
                // A user choice adds exactly one request for the target type, bounded by the
                // choice's min and max. Any other choice type picks random items at once.
                if (targetChoiceType == ChoiceType.UserChoice)
                {
                    switch (targetType)
                    {
                        case GameEventEffectTargetType.Units:
                            unitRequest = new UnitSelectionRequest(this, possibleTargets as List<Unit>, targetChoice.choosingSide, targetChoice.minNumber, targetChoice.maxNumber,
                                                                   getRequestMessage("CardsGUI_SelectTargetUnits", "CardsGUI_MF"), false);
                            selectionRequests.Add(unitRequest);
                            break;
                        case GameEventEffectTargetType.UnitsEngagedInBattle:
                            engagedUnitRequest = new EngagedUnitSelectionRequest(this, possibleTargets as List<Unit>, targetChoice.choosingSide, targetChoice.minNumber, targetChoice.maxNumber, 
                                                                                 getRequestMessage("CardsGUI_SelectTargetUnits", "CardsGUI_MF"));
                            selectionRequests.Add(engagedUnitRequest);
                            break;
                        case GameEventEffectTargetType.Stacks:
                            stackRequest = new StackSelectionRequest(this, possibleTargets as List<UnitStackList>, targetChoice.choosingSide, targetChoice.minNumber, targetChoice.maxNumber,
                                                                     getRequestMessage("CardsGUI_SelectTargetStacks", "CardsGUI_MF"), false);
                            selectionRequests.Add(stackRequest);
                            break;
                    }
                }
                else
                {
                    if (targetType == GameEventEffectTargetType.Units || targetType == GameEventEffectTargetType.UnitsEngagedInBattle)
                        targets = targetChoice.selectRandomItems(possibleTargets as List<Unit>);
                    else if (targetType == GameEventEffectTargetType.Stacks)
                        targets = targetChoice.selectRandomItems(possibleTargets as List<UnitStackList>);
                }

            }
        }

        // Returns the base selectionRequests list, to which at most one request was added above.
        return selectionRequests;
    }

    protected override bool onSelectionsCompleteImpl()
    {
        // A missing request, or one without enough selected items, fails. Other target types, such
        // as PreviousTarget, succeed with their targets unchanged.
        switch (targetType)
        {
            case GameEventEffectTargetType.Units:
                if (unitRequest != null && unitRequest.hasEnoughItems)
                    targets = unitRequest.getSelection();
                else
                    return false;
                break;
            case GameEventEffectTargetType.UnitsEngagedInBattle:
                if (engagedUnitRequest != null && engagedUnitRequest.hasEnoughItems)
                    targets = engagedUnitRequest.getSelection();
                else
                    return false;
                break;
            case GameEventEffectTargetType.Stacks:
                if (stackRequest != null && stackRequest.hasEnoughItems)
                    targets = stackRequest.getSelection();
                else
                    return false;
                break;
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (targets == null || targets.Count == 0)
            return null;

        List<GEEFeedback> feedbacks = new List<GEEFeedback>();

        // getModelsToModify turns targets into the models to change; a null result aborts.
        modifiedModels = getModelsToModify();
        if (modifiedModels == null)
            return null;

        // For stack targets, the expanded models are read as units and Support units are removed.
        if (targetType == GameEventEffectTargetType.Stacks)
        {
            UnitStack usts = new UnitStack(modifiedModels as List<Unit>);
            modifiedModels = usts.withoutCategory(UnitCategoryType.Support).ToList();
        }
        for (int i = 0; i < modifiedModels.Count; i++)
        {
            Unit u = modifiedModels[i] as Unit;
            if (u != null)
            {
                ModificatorEffectType mofEffType = ModificatorEffectType.MoraleModifier;
                string mofDesc = "CardModificator_MF";
                // The change is derived from the unit's current morale, and its sign picks Bonus
                // or Malus. Example: +1 gives a Bonus of 1, -2 gives a Malus of -2, and 0 adds
                // nothing.
                int moraleModifier = valueChange.getModificatorValue(u.Morale(false, 0));
                ModificatorType mofType;
                if (moraleModifier > 0)
                    mofType = ModificatorType.Bonus;
                else if (moraleModifier < 0)
                    mofType = ModificatorType.Malus;
                else
                    continue;

                // Each modifier is created Permanent and non-removable.
                Modificator mof = new Modificator(mofEffType, mofType, ModificatorDurationType.Permanent, getModificatorDesc(mofDesc), moraleModifier, GamePhaseType.Battle, this, false);
                mof.removable = false;
                u.AddModifier(mof);
            }
        }

        // feedbacks is returned empty.
        return feedbacks;
    }


    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        // Loading a save restores only the list of modified units; the zone and domain come from
        // the card definition.
        if (fromSave)
        {
            if (paramsDict.ContainsKey("modifiedModels"))
                modifiedModels = Util.createModelListFromDict<Unit>(paramsDict, "modifiedModels");
        }
        else
        {
            restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restrZone", false);
            // The zone is parsed only when restrZone is set and a zone entry exists. Otherwise
            // restrictionZone stays null, and canBeAppliedImpl refuses a restricted effect.
            if (restrictedToZone && paramsDict.ContainsKey("zone"))
            {
                restrictionZone = new MapZone();
                restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "zone"));
            }
            // battleDomain is read only when targetType already holds UnitsEngagedInBattle at this
            // point; otherwise it stays All.
            if (targetType == GameEventEffectTargetType.UnitsEngagedInBattle)
            {
                battleDomain = EnumTypes.str2EnumType<DomainType>(ParserUtil.GetString(paramsDict, "battleDomain", ""), DomainType.All);
                if (battleDomain == DomainType.None)
                    battleDomain = DomainType.All;
            }
        }
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (restrictionZone != null)
            restrictionZone.updateIdModels(sc);
        if (modifiedModels != null)
        {
            List<Unit> units = new List<Unit>();
            for (int i = 0; i < modifiedModels.Count; i++)
            {
                // Each saved unit is looked up by id, and entries the scenario does not return are
                // dropped.
                Unit u = sc.Units[(modifiedModels[i] as Unit).id];
                if (u != null)
                    units.Add(u);
            }
            modifiedModels = units;
        }
    }
}
