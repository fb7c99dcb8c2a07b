/*
 * Grants a multi-stack attack bonus to one region for the side of the triggering event.
 * canBeAppliedImpl collects enabled regions holding enemy anchor units for that side. initImpl
 * targets a single candidate directly or asks that side to pick exactly one region, which
 * onSelectionsCompleteImpl copies into targets. applyImpl adds a non-removable next-phase modifier
 * to the region and records it as the modified model, which saves restore and updateIdModelsImpl
 * rebinds to the scenario's region by id.
 */
using System.Collections;
using System.Collections.Generic;

public class MultiStackAttackEffect : GameEventEffect
{
    /// <summary>
    /// Number of stacks in the attack; values below 2 make the effect inapplicable, and the
    /// modifier stores this count minus one.
    /// </summary>
    public int numberOfStacks { get; protected set; }
    /// <summary>
    /// Selects the late-stack modifier variant in applyImpl.
    /// </summary>
    public bool lateStacksSkipFirstRound { get; protected set; }
    public RegionSelectionRequest regionRequest { get; protected set; }

    //*** INIT

    public MultiStackAttackEffect() : base()
    {
        numberOfStacks = 0;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Side };
    }

    //*** OVERRIDDEN METHODS

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (numberOfStacks < 2)
        {
            return false;
        }

        List<Region> regions = sc.Regions.toList;
        if (regions == null)
        {
            return false;
        }
        // Null and disabled regions are removed before the enemy check, which dereferences each
        // region.
        regions.RemoveAll(r => r == null);
        regions.RemoveAll(r => !r.enabled);
        // The loop walks a copy, so regions can be removed from the original list without skipping
        // entries.
        List<Region> regionsWithEnemies = new List<Region>(regions);
        for (int i = 0; i < regionsWithEnemies.Count; i++)
        {
            Region reg = regionsWithEnemies[i];
            List<RegionAnchorUnit> enemyUnits = reg.anchorUnitsEnemy(evt.Side);
            if (enemyUnits == null || enemyUnits.Count == 0)
            {
                regions.Remove(reg);
            }
        }
        if (regions.Count == 0)
        {
            return false;
        }
        possibleTargets = regions;
        return true;
    }

    protected override List<UserSelectionRequest> initImpl(IList previousTargets)
    {
        // A single candidate region is targeted directly; with several, the event's side must pick
        // exactly one.
        if (possibleTargets.Count > 1)
        {
            RegionList possibleRegions = new RegionList(possibleTargets as List<Region>);
            regionRequest = new RegionSelectionRequest(this, possibleRegions, evt.Side, 1, 1,
                getRequestMessage("CardsGUI_SelectTargetRegions"));
            selectionRequests.Add(regionRequest);
        }
        else
        {
            targets = possibleTargets;
        }
        return selectionRequests;
    }

    protected override bool onSelectionsCompleteImpl()
    {
        if (regionRequest != null && regionRequest.hasEnoughItems)
        {
            targets = new List<Region>();
            // Only the first selected region is kept, matching the request's limit of one.
            targets.Add(regionRequest.getSelection()[0]);
            return true;
        }
        return false;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (ListUtil.isNullOrEmpty(targets))
        {
            return null;
        }
        Region region = targets[0] as Region;
        if (region == null)
        {
            return null;
        }

        ModificatorEffectType eType = lateStacksSkipFirstRound ? ModificatorEffectType.MultiStackLateStackIgnoreRound : ModificatorEffectType.MultiStackAttack;
        // The value is numberOfStacks minus one, so numStacks 3 gives 2; the duration is NextPhase
        // rather than the permanent duration used by the movement effects.
        Modificator mod = new Modificator(eType, ModificatorType.Bonus, ModificatorDurationType.NextPhase,
            getModificatorDesc("CardModificator_MultiStackAttack"), numberOfStacks - 1, GamePhaseType.None, this);
        mod.removable = false;
        region.AddModifier(mod);

        modifiedModels = targets as List<Region>;

        GEEFeedback feedbackFromEffect = new GEEFeedback(GEEFeedbackType.MultiStackAttack, targets as List<Region>, this);
        return new List<GEEFeedback>() { feedbackFromEffect };
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            if (paramsDict.ContainsKey("modifiedModels"))
            {
                modifiedModels = Util.createModelListFromDict<Region>(paramsDict, "modifiedModels");
            }
        }
        else
        {
            // A missing numStacks defaults to 0, which canBeAppliedImpl rejects.
            numberOfStacks = ParserUtil.GetInt32(paramsDict, "numStacks", 0);
            lateStacksSkipFirstRound = ParserUtil.GetBoolean(paramsDict, "lateStacksSkipFirstRound", false);
        }
        return true;
    }

    /// <summary>
    /// Each saved region is replaced by the scenario region with the same id; entries the lookup
    /// returns null for are dropped.
    /// </summary>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (modifiedModels != null)
        {
            List<Region> modifiedRegions = new List<Region>();
            for (int i = 0; i < modifiedModels.Count; i++)
            {
                Region realRegion = sc.Regions[(modifiedModels[i] as Region).id];
                if (realRegion != null)
                {
                    modifiedRegions.Add(realRegion);
                }
            }
            modifiedModels = modifiedRegions;
        }
    }
}
