using System;
using System.Collections.Generic;

/// <summary>
/// Game event effect that changes the income of target regions.
/// </summary>
public class SetRegionIncomeEffect : GameEventEffect
{
    /// <summary>
    /// Set by initImpl only when the player must choose, and left null otherwise.
    /// </summary>
    private RegionSelectionRequest regionRequest;

    /// <summary>
    /// Constructs a new instance of the class.
    /// </summary>
    public SetRegionIncomeEffect()
    {
        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Regions };
    }

    /// <summary>
    /// Gets whether the effect can be applied in the given controller.
    /// </summary>
    /// <param name="sc">The scenario controller.</param>
    /// <param name="bc">The battle controller.</param>
    /// <param name="prevTargetType">The target type for the previous effect in a card.</param>
    /// <returns>True if the effect can be applied, false otherwise.</returns>
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc,
        GameEventEffectTargetType prevTargetType)
    {
        // Only land regions count. A null or empty land set makes the effect unavailable, as do a
        // missing value change and a missing or invalid target choice.
        if (valueChange == null || targetChoice == null || !targetChoice.isValid ||
            regionSelection == null || Util.isNullOrEmpty(regionSelection.regions(DomainType.Land)))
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
        regionRequest = null;
        var regions = regionSelection.regions(DomainType.Land);
        // There are three paths. When no choice is needed, every land region becomes a target.
        // With Choose, targets stay unset until the player's selection completes. Otherwise
        // targets are drawn at random.
        if (!targetChoice.needsChoice(regions))
        {
            targets = regions.toList;
        }
        else if (targetChoiceType == ChoiceType.Choose)
        {
            regionRequest = new RegionSelectionRequest(this, regions, targetChoice.choosingSide,
                targetChoice.minNumber, targetChoice.maxNumber, getRequestMessage("CardsGUI_SelectTargetRegions"));
            // The request goes into the inherited selectionRequests list, which is the list
            // returned.
            selectionRequests.Add(regionRequest);
        }
        else
        {
            targets = targetChoice.selectRandomItems(regions.toList);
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
        if (regionRequest.hasEnoughItems)
        {
            targets = regionRequest.getSelection();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies the income modifier to the target regions.
    /// </summary>
    /// <param name="sc">The ScenarioController instance.</param>
    /// <param name="bc">The battle controller.</param>
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // Targets that are not a List<Region> yield null instead of an empty feedback list.
        var regions = targets as List<Region>;
        if (regions == null)
        {
            return null;
        }

        modifiedModels = new List<Region>();
        for(var i = 0; i < regions.Count; i++)
        {
            var region = regions[i];
            if (region == null)
            {
                continue;
            }
            // The value is derived from the base income, so income modifiers already on the region
            // do not feed into it.
            var val = valueChange.getModificatorValue(region.baseIncome);
            var mod = new Modificator(ModificatorEffectType.RegionIncomeChange,
                ModificatorType.Alteration, ModificatorDurationType.Permanent,
                getModificatorDesc("CardModificator_SetRegionIncome"),
                val, GamePhaseType.None, this);
            // The modifier is permanent and non-removable. Every region that received one is
            // recorded in modifiedModels.
            mod.removable = false;
            region.AddModifier(mod);
            (modifiedModels as List<Region>)?.Add(region);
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
                modifiedModels = Util.createModelListFromDict<Region>(paramsDict, "modifiedModels", null);
            }
        }
        return true;
    }

    /// <summary>
    /// Updates serializable models with dependencies that could not be resolved during serialization.
    /// </summary>
    /// <param name="sc">ScenarioController instance.</param>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (modifiedModels != null)
        {
            var models = new List<Region>();
            for (var i = 0; i < (modifiedModels as List<Region>).Count; i++)
            {
                // Placeholder models from the save are swapped for the live regions by id. An id
                // that resolves to null is dropped.
                var model = sc.Regions[(modifiedModels[i] as Region).id];
                if (model != null)
                {
                    models.Add(model);
                }
            }
            modifiedModels = models;
        }
    }
}
