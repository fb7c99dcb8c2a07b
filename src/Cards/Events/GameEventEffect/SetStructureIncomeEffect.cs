using System;
using System.Collections.Generic;

/// <summary>
/// Game event effect that changes the income of target structures.
/// </summary>
public class SetStructureIncomeEffect : GameEventEffect
{
    /// <summary>
    /// Set by initImpl only when the player must choose, and left null otherwise.
    /// </summary>
    private StructureSelectionRequest structureRequest;

    /// <summary>
    /// Constructs a new instance of the class.
    /// </summary>
    public SetStructureIncomeEffect()
    {
        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Structures };
    }

    /// <summary>
    /// Gets whether the effect can be applied in the given controller.
    /// </summary>
    /// <param name="sc">The scenario controller.</param>
    /// <param name="bc">The battle controller.</param>
    /// <param name="prevTargetType">The target type for the previous effect in a card.</param>
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc,
        GameEventEffectTargetType prevTargetType)
    {
        // A null or empty structure set makes the effect unavailable, as do a missing value change
        // and a missing or invalid target choice.
        if (valueChange == null || targetChoice == null || !targetChoice.isValid ||
            structureSelection == null || Util.isNullOrEmpty(structureSelection.structures()))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Implementation for initializing an effect.
    /// </summary>
    /// <param name="previousTargets">List of targets from the previous effect, if any.</param>
    /// <returns>A list of user requests required by the effect.</returns>
    protected override List<UserSelectionRequest> initImpl(System.Collections.IList previousTargets)
    {
        // Cleared so a request from an earlier init is never read by onSelectionsCompleteImpl.
        structureRequest = null;
        var structures = structureSelection.structures();
        // There are three paths. When no choice is needed, every structure becomes a target. With
        // Choose, targets stay unset until the player's selection completes. Otherwise targets are
        // drawn at random.
        if (!targetChoice.needsChoice(structures))
        {
            targets = structures.toList;
        }
        else if (targetChoiceType == ChoiceType.Choose)
        {
            structureRequest = new StructureSelectionRequest(this, structures, targetChoice.choosingSide,
                targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetStructures"));
            // The request goes into the inherited selectionRequests list, which is the list
            // returned.
            selectionRequests.Add(structureRequest);
        }
        else
        {
            targets = targetChoice.selectRandomItems(structures.toList);
        }

        return selectionRequests;
    }

    /// <summary>
    /// Implementation for when the selection of target objects is completed.
    /// </summary>
    /// <returns>True if all selections are completed successfully, false otherwise.</returns>
    protected override bool onSelectionsCompleteImpl()
    {
        // Targets are replaced only once the selection reaches the request's minimum. Otherwise
        // false is returned and targets keep their previous value.
        if (structureRequest.hasEnoughItems)
        {
            targets = structureRequest.getSelection();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies the income modifier to the target structures.
    /// </summary>
    /// <param name="sc">The ScenarioController instance.</param>
    /// <param name="bc">The battle controller.</param>
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // Targets that are not a List<Structure> yield null instead of an empty feedback list.
        var structures = targets as List<Structure>;
        if (structures == null)
        {
            return null;
        }

        modifiedModels = new List<Structure>();
        for(var i = 0; i < structures.Count; i++)
        {
            var structure = structures[i];
            if (structure == null)
            {
                continue;
            }
            // The value is derived from BaseIncome, so income modifiers already on the structure
            // do not feed into it.
            var val = valueChange.getModificatorValue(structure.BaseIncome);
            var mod = new Modificator(ModificatorEffectType.StructureIncomeChange,
                ModificatorType.Alteration, ModificatorDurationType.Permanent,
                getModificatorDesc("CardModificator_SetStructureIncome"),
                val, GamePhaseType.None, this);
            // The modifier is permanent and non-removable. Every structure that received one is
            // recorded in modifiedModels.
            mod.removable = false;
            structure.AddModifier(mod);
            (modifiedModels as List<Structure>)?.Add(structure);
        }
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, System.Object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            // Only save data carries modifiedModels. Scenario data sets nothing here.
            if (paramsDict.ContainsKey("modifiedModels"))
            {
                modifiedModels = Util.createModelListFromDict<Structure>(paramsDict, "modifiedModels", null);
            }
        }
        return true;
    }

    /// <summary>
    /// Updates reference serializable models.
    /// </summary>
    /// <param name="sc">ScenarioController instance.</param>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (modifiedModels != null)
        {
            var models = new List<Structure>();
            for (var i = 0; i < (modifiedModels as List<Structure>).Count; i++)
            {
                // Placeholder models from the save are swapped for the live structures by id. An
                // id that resolves to null is dropped.
                var model = sc.Structures[(modifiedModels[i] as Structure).id];
                if (model != null)
                {
                    models.Add(model);
                }
            }
            modifiedModels = models;
        }
    }
}
