/*
 * Grants extra income tied to the regions of a map zone by adding a permanent, non-removable
 * ExtraRegionIncome modificator to the income phase. Scenario data supplies the zone, the extra
 * amount and the every-N-regions step, and updateIdModelsImpl resolves the zone's models.
 * canBeAppliedImpl requires a non-empty zone and both numbers to be at least 1. applyImpl targets
 * all of the zone's regions, and cancelImpl removes whatever modificators this effect put on the
 * income phase.
 */
using System;
using System.Collections.Generic;

public class ExtraRegionIncomeEffect : GameEventEffect
{
    public MapZone zone { get; protected set; }
    public int extraIncome { get; protected set; }
    public int everyNRegions { get; protected set; }

    /// <summary>
    /// Mirrors spansSeveralTurns from the base effect.
    /// </summary>
    public bool isRegularIncome
    {
        get
        {
            return spansSeveralTurns;
        }
    }

    public ExtraRegionIncomeEffect()
    {
        zone = null;
        extraIncome = 0;
        everyNRegions = 0;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Regions };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (zone == null || zone.count == 0 || extraIncome < 1 || everyNRegions < 1)
        {
            return false;
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // A missing scenario or income phase yields null feedback and adds nothing.
        if (sc == null)
        {
            return null;
        }
        PhaseIncome ph = sc.Phases.getPhase(GamePhaseType.Income) as PhaseIncome;
        if (ph == null)
        {
            return null;
        }
        // The numbers travel as strings after the event side's guid, and the numeric value stays
        // 0. For extraIncome 2 and everyNRegions 3, the list is the side guid followed by "2" and
        // "3".
        List<String> paramz = new List<String>()
        {
            evt.Side.id.ToString(),
            extraIncome.ToString(),
            everyNRegions.ToString()
        };
        // Regions of every domain type in the zone become the modificator's targets.
        List<Guid> allZoneRegions = Util.coreModelsToGuidList(zone.regions(DomainType.All).toList);
        Modificator regionIncome = new Modificator(  ModificatorEffectType.ExtraRegionIncome,
                                                    ModificatorType.Alteration,
                                                    ModificatorDurationType.Permanent,
                                                    getModificatorDesc("CardModificator_ExtraRegionIncome"),
                                                    0,
                                                    allZoneRegions,
                                                    paramz,
                                                    GamePhaseType.None,
                                                    this);
        regionIncome.removable = false;
        ph.AddModifier(regionIncome);
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            return true;
        }
        // Without a "zone" key the zone stays null, and canBeAppliedImpl rejects the effect.
        if (paramsDict.ContainsKey("zone"))
        {
            zone = new MapZone();
            zone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "zone"));
        }
        extraIncome = ParserUtil.GetInt32(paramsDict, "extraIncome", 0);
        everyNRegions = ParserUtil.GetInt32(paramsDict, "everyNRegions", 0);
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (zone != null)
        {
            zone.updateIdModels(sc);
        }
    }

    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        if (sc == null)
        {
            return null;
        }
        PhaseIncome ph = sc.Phases.getPhase(GamePhaseType.Income) as PhaseIncome;
        if (ph != null)
        {
            ph.RemoveModifiers(this);
        }
        return null;
    }
}
