/*
 * Grants the event's side a number of virtual artillery units through a permanent, non-removable
 * modifier, optionally limited to the regions of a zone. canBeAppliedImpl needs a valid duration
 * and a positive count, plus a battle when the duration is ThisBattle; applyImpl attaches the
 * modifier to the side and records the side in modifiedModels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VirtualArtilleryUnitEffect : GameEventEffect
{
    public int numberUnits { get; protected set; }
    public bool restrictToZone { get; protected set; }
    public MapZone restrictionZone { get; protected set; }

    public VirtualArtilleryUnitEffect() : base()
    {
        canBeAppliedInBattle = true;
        numberUnits = 0;
        restrictToZone = false;
        restrictionZone = null;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // A restriction without a parsed zone also rejects the effect.
        if (duration == null || !duration.isValid || (restrictToZone && restrictionZone == null) || numberUnits < 1)
            return false;
        if (bc == null && duration.type == GameEventEffectDurationType.ThisBattle)
            return false;
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (sc == null)
            return null;
        List<Guid> zoneIds = null;
        // Zone ids cover the zone's regions across all domains; without a restriction the list
        // stays null.
        if (restrictToZone)
            zoneIds = Util.coreModelsToGuidList(restrictionZone.regions(DomainType.All).toList);
        var virtualArt = new Modificator(ModificatorEffectType.VirtualArtilleryUnits, ModificatorType.Alteration, ModificatorDurationType.Permanent,
            L.str("CardModificator_VirtualArtilleryUnits"), numberUnits, zoneIds, GamePhaseType.None, this, false);
        virtualArt.removable = false;
        evt.Side.AddModifier(virtualArt);
        // The side is listed as the model this effect changed.
        modifiedModels = new List<NationSide>() { evt.Side };
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave) return true;
        numberUnits = ParserUtil.GetInt32(paramsDict, "numberUnits", 0);
        restrictToZone = ParserUtil.GetBoolean(paramsDict, "restrZone", false);
        // The zone is parsed only when restrZone is set and a zone entry exists.
        if (restrictToZone && paramsDict.ContainsKey("zone"))
        {
            restrictionZone = new MapZone();
            restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "zone", null));
        }
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (restrictionZone != null)
            restrictionZone.updateIdModels(sc);
    }




}
