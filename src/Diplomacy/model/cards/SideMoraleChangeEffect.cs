/*
 * A card effect that attaches one permanent, non-removable morale modifier to a nation side.
 * playerRole chooses whether the modifier is side-wide, attacker-only or defender-only, and it can
 * be tied to the regions of a map zone. Loading reads an id-only side and an optional zone, and
 * updateIdModelsImpl resolves them to scenario objects along with any saved modifiedModels list.
 */
using System;
using System.Collections.Generic;

public class SideMoraleChangeEffect : GameEventEffect
{
    public NationSide targetSide { get; protected set; }
    public BattleRole playerRole { get; protected set; }
    public bool restrictedToZone { get; protected set; }
    public MapZone restrictionZone { get; protected set; }

    public SideMoraleChangeEffect() 
    {
        canBeAppliedInBattle = true;
        targetSide = null;
        playerRole = BattleRole.Both;
        restrictedToZone = false;
        restrictionZone = null;

        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Side };
    }
    
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // BattleRole.None is rejected here. Only Both, Attacker and Defender map to a morale
        // modifier type in applyImpl.
        if (duration == null || !duration.isValid || valueChange == null || targetSide == null || playerRole == BattleRole.None)
            return false;

        if (restrictedToZone)
        {
            // A zone restriction without a loaded zone makes the card unplayable.
            if (restrictionZone == null || restrictionZone.regions(DomainType.All) == 0)
                return false;
        }

        // The configured side is offered as the sole possible target.
        possibleTargets = new List<NationSide> { targetSide };
        return true;
    }
    
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        ModificatorEffectType modType = ModificatorEffectType.None;
        if (playerRole == BattleRole.Both)
            modType = ModificatorEffectType.SideMoraleChange;
        else if (playerRole == BattleRole.Attacker)
            modType = ModificatorEffectType.SideMoraleChangeAttacker;
        else if (playerRole == BattleRole.Defender)
            modType = ModificatorEffectType.SideMoraleChangeDefender;

        // posZone stays null without a zone restriction. With one, it holds the ids of every
        // region in the zone.
        List<Guid> posZone = null;
        if (restrictedToZone)
        {
            posZone = Util.coreModelsToGuidList(restrictionZone.regions(DomainType.All).toList);
        }

        // The amount is valueChange.getValue() unchanged. For example, a value of -1 with role
        // Defender gives a SideMoraleChangeDefender modifier of -1 on targetSide.
        Modificator moraleModif = new Modificator(modType, ModificatorType.Alteration, ModificatorDurationType.Permanent,
                                                  getModificatorDescForEffectType(modType), valueChange.getValue(), posZone,
                                                  GamePhaseType.None, this);
        moraleModif.removable = false;

        targetSide.AddModifier(moraleModif);

        modifiedModels = new List<NationSide> { evt.Side };
        return new List<GEEFeedback>();
    }

    /// <summary>
    /// Maps each of the three morale modifier types to its localization alias and resolves that
    /// alias through getModificatorDesc.
    /// </summary>
    protected string getModificatorDescForEffectType(ModificatorEffectType modType)
    {
        string descAlias = "";

        switch (modType)
        {
            case ModificatorEffectType.SideMoraleChange:            descAlias = "CardModificator_SideMoraleChange"; break;
            case ModificatorEffectType.SideMoraleChangeDefender:    descAlias = "CardModificator_SideMoraleChangeDefender"; break;
            case ModificatorEffectType.SideMoraleChangeAttacker:    descAlias = "CardModificator_SideMoraleChangeAttacker"; break;
        }

        return getModificatorDesc(descAlias);
    }

    protected override bool fromDictionaryImpl(Dictionary<string,object> paramsDict, bool fromSave)
    {
        // From a save, only the modified sides are restored. The side, zone and role are read only
        // from card configuration.
        if (fromSave)
        {
            if (paramsDict.ContainsKey("modifiedModels"))
                modifiedModels = Util.createModelListFromDict<NationSide>(paramsDict, "modifiedModels");
        }
        else
        {
            targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "targetSide"));
            restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restrZone", false);
            // Restriction with no zone entry leaves restrictionZone null, and canBeAppliedImpl
            // then rejects the card.
            if (restrictedToZone && paramsDict.ContainsKey("zone"))
            {
                restrictionZone = new MapZone();
                restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "zone"));
            }

            playerRole = EnumTypes.str2EnumType<BattleRole>(ParserUtil.GetString(paramsDict, "playerRole"), BattleRole.Both);
        }

        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (restrictionZone != null)
            restrictionZone.updateIdModels(sc);

        if (targetSide != null) 
            targetSide = sc.NationSides[targetSide.id];

        if (modifiedModels != null)
        {
            List<NationSide> newList = new List<NationSide> ();
            for (int i = 0; i < modifiedModels.Count; i++)
            {
                // Each saved side is swapped for the scenario's side with the same id. Lookups
                // that return null are dropped.
                NationSide side = sc.NationSides[(modifiedModels[i] as NationSide).id];
                if (side != null)
                    newList.Add (side);
            }
            modifiedModels = newList;
        }
    }
}
