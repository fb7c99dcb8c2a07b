/*
 * A card effect that permanently changes a nation side's attack values in chosen combat domains.
 * The change can be limited to battles fought as attacker or as defender, and to the regions of a
 * map zone. canBeAppliedImpl validates the configuration and offers targetSide as the only
 * possible target. applyImpl builds one non-removable permanent modifier for each domain that maps
 * to a modifier type, then attaches them all to the side in a single call. updateIdModelsImpl
 * resolves the id-only side, the zone and any saved modifiedModels against the scenario.
 */
using System;
using System.Collections.Generic;

public class SideAttackChangeEffect : GameEventEffect
{
    public NationSide targetSide { get; protected set; }
    /// <summary>
    /// Both selects the side-wide modifier types, and Attacker or Defender selects the
    /// role-specific ones. Any other role maps every domain to None, so no modifier is built.
    /// </summary>
    public BattleRole playerRole { get; protected set; }
    public bool restrictedToZone { get; protected set; }
    public MapZone restrictionZone { get; protected set; }
    /// <summary>
    /// These are the domains whose attack values change. Entries equal to None are stripped when
    /// loading.
    /// </summary>
    public List<DomainType> combatDomains { get; protected set; }

    public SideAttackChangeEffect() 
    {
        canBeAppliedInBattle = true;
        targetSide = null;
        playerRole = BattleRole.Both;
        restrictedToZone = false;
        restrictionZone = null;
        combatDomains = null;

        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Side };
    }
    
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // The card is rejected without a valid duration, without a value change, or when the
        // domain list is missing or empty.
        if (duration == null || !duration.isValid || valueChange == null || combatDomains == null || combatDomains.Count == 0)
            return false;

        if (targetSide == null)
            return false;

        if (restrictedToZone)
        {
            // A zone restriction needs a loaded zone. Restriction with no zone entry leaves
            // restrictionZone null and rejects the card here.
            if (restrictionZone == null || restrictionZone.regions(DomainType.All) == 0)
                return false;
        }

        // The configured side is offered as the sole possible target.
        possibleTargets = new List<NationSide> { targetSide };

        return true;
    }
    
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        ModificatorList modifiers = new ModificatorList();

        // posZone stays null without a zone restriction. With one, it holds the ids of the zone's
        // regions and is given to every modifier built below.
        List<Guid> posZone = null;
        if (restrictedToZone)
        {
            posZone = Util.coreModelsToGuidList(restrictionZone.regions(DomainType.All).toList);
        }

        for (int i = 0; i < combatDomains.Count; i++)
        {
            DomainType combatDomain = combatDomains[i];

            ModificatorEffectType modType = getModificatorEffectType(combatDomain);
            // Domains with no modifier type for the current playerRole are skipped. For example,
            // domains [Land, Sea] with role Attacker produce SideLandAttackChangeAttacker and
            // SideSeaAttackChangeAttacker.
            if (modType != ModificatorEffectType.None)
            {
                // Every domain receives the same flat valueChange.getValue() amount, not one
                // scaled per unit.
                Modificator adModif = new Modificator(modType, ModificatorType.Alteration, ModificatorDurationType.Permanent,
                                                      getModificatorDescForEffectType(modType), valueChange.getValue(), posZone,
                                                      GamePhaseType.None, this);
                adModif.removable = false;
                modifiers.Add(adModif);
            }
        }

        // modifiedModels is set to the side even when no modifier was built.
        modifiedModels = new List<NationSide> { targetSide };
        targetSide.AddModifiers(modifiers);
        return new List<GEEFeedback>();
    }
        
    /// <summary>
    /// Maps a domain to the side-wide, attacker-only or defender-only attack modifier type
    /// according to playerRole. It returns None for any domain outside Air, Land, Sea and Space,
    /// and for any role outside Both, Attacker and Defender.
    /// </summary>
    ModificatorEffectType getModificatorEffectType(DomainType domain)
    {
        if (playerRole == BattleRole.Both)
        {
            switch (domain) 
            {
                case DomainType.Air:    return ModificatorEffectType.SideAirAttackChange;
                case DomainType.Land:   return ModificatorEffectType.SideLandAttackChange;
                case DomainType.Sea:    return ModificatorEffectType.SideSeaAttackChange;
                case DomainType.Space:  return ModificatorEffectType.SideSpaceAttackChange;
                default:                return ModificatorEffectType.None;
            }
        }

        if (playerRole == BattleRole.Attacker)
        {
            switch (domain)
            {
                case DomainType.Air:    return ModificatorEffectType.SideAirAttackChangeAttacker;
                case DomainType.Land:   return ModificatorEffectType.SideLandAttackChangeAttacker;
                case DomainType.Sea:    return ModificatorEffectType.SideSeaAttackChangeAttacker;
                case DomainType.Space:  return ModificatorEffectType.SideSpaceAttackChangeAttacker;
                default:                return ModificatorEffectType.None;
            }
        }

        if (playerRole == BattleRole.Defender)
        {
            switch (domain)
            {
                case DomainType.Air:    return ModificatorEffectType.SideAirAttackChangeDefender;
                case DomainType.Land:   return ModificatorEffectType.SideLandAttackChangeDefender;
                case DomainType.Sea:    return ModificatorEffectType.SideSeaAttackChangeDefender;
                case DomainType.Space:  return ModificatorEffectType.SideSpaceAttackChangeDefender;
                default:                return ModificatorEffectType.None;
            }
        }

        return ModificatorEffectType.None;
    }

    /// <summary>
    /// Converts one of the twelve attack-change modifier types into its localization alias, then
    /// resolves that alias through getModificatorDesc.
    /// </summary>
    string  getModificatorDescForEffectType(ModificatorEffectType modType)
    {
        string descAlias = "";

        switch (modType)
        {
            case ModificatorEffectType.SideAirAttackChange: descAlias = "CardModificator_SideAirAttackChange"; break;
            case ModificatorEffectType.SideLandAttackChange: descAlias = "CardModificator_SideLandAttackChange"; break;
            case ModificatorEffectType.SideSeaAttackChange: descAlias = "CardModificator_SideSeaAttackChange"; break;
            case ModificatorEffectType.SideSpaceAttackChange: descAlias = "CardModificator_SideSpaceAttackChange"; break;

            case ModificatorEffectType.SideAirAttackChangeAttacker: descAlias = "CardModificator_SideAirAttackChangeAttacker"; break;
            case ModificatorEffectType.SideLandAttackChangeAttacker: descAlias = "CardModificator_SideLandAttackChangeAttacker"; break;
            case ModificatorEffectType.SideSeaAttackChangeAttacker: descAlias = "CardModificator_SideSeaAttackChangeAttacker"; break;
            case ModificatorEffectType.SideSpaceAttackChangeAttacker: descAlias = "CardModificator_SideSpaceAttackChangeAttacker"; break;

            case ModificatorEffectType.SideAirAttackChangeDefender: descAlias = "CardModificator_SideAirAttackChangeDefender"; break;
            case ModificatorEffectType.SideLandAttackChangeDefender: descAlias = "CardModificator_SideLandAttackChangeDefender"; break;
            case ModificatorEffectType.SideSeaAttackChangeDefender: descAlias = "CardModificator_SideSeaAttackChangeDefender"; break;
            case ModificatorEffectType.SideSpaceAttackChangeDefender: descAlias = "CardModificator_SideSpaceAttackChangeDefender"; break;
        }

        return getModificatorDesc(descAlias);
    }

    protected override bool fromDictionaryImpl(Dictionary<string,object> paramsDict, bool fromSave)
    {
        // From a save, only the list of modified sides is restored. The side, zone, role and
        // domains are not read on this path.
        if (fromSave)
        {
            if (paramsDict.ContainsKey("modifiedModels"))
                modifiedModels = Util.createModelListFromDict<NationSide>(paramsDict, "modifiedModels");
        }
        else
        {
            targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "targetSide"));
            restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restrZone", false);

            // A zone is built only when restriction is on and a zone entry exists.
            if (restrictedToZone && paramsDict.ContainsKey("zone"))
            {
                restrictionZone = new MapZone();
                restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "zone"));
            }

            playerRole = EnumTypes.str2EnumType<BattleRole>(ParserUtil.GetString(paramsDict, "playerRole"), BattleRole.Both);
            
            // Entries that come out as None, including any that fell back to the None default, are
            // removed.
            combatDomains = ParserUtil.CreateEnumList<DomainType>(paramsDict, "attackDomains", DomainType.None);
            if (combatDomains != null)
                combatDomains.RemoveAll(e => e == DomainType.None);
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
                // Each saved side is replaced by the scenario's side with the same id. Lookups
                // that return null are dropped from the list.
                NationSide side = sc.NationSides[(modifiedModels[i] as NationSide).id];
                if (side != null)
                    newList.Add (side);
            }
            modifiedModels = newList;
        }
    }
}
