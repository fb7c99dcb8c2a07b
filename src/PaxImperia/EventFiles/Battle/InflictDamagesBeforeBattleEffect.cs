/*
 * Inflicts hits on one battle side before the battle resolves, either as panics or as step losses,
 * and steers them onto matching units. canBeAppliedImpl checks the battle domain, the damage type,
 * and that some matching combat unit exists on the targeted side. applyImpl adds a ForceTargets
 * modifier to that side's role, encoding nation ids plus domain and role names, then queues the
 * damage. The static filterVictims later decodes such a modifier to narrow a victim stack to units
 * that match its nations, roles and domains.
 */
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class InflictDamagesBeforeBattleEffect : GameEventEffect
{
    public DomainType battleDomain { get; protected set; }
    public int numberDamages { get; protected set; }
    public BattleDamageType damageType { get; protected set; }


    public InflictDamagesBeforeBattleEffect()
    {
        canBeAppliedInBattle = true;
        numberDamages = 0;
        battleDomain = DomainType.All;
        possibleTargetTypes = new  List<GameEventEffectTargetType>() { GameEventEffectTargetType.UnitsEngagedInBattle };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // The effect is rejected when no damage is configured (numStepLosses defaults to 0) or the
        // battle no longer accepts non-pursuit cards. It is also rejected when the battle's domain
        // differs from a specific configured domain; All matches any domain.
        if (numberDamages < 1  || bc == null || !bc.CanPlayNonPursuitCards || battleDomain == DomainType.None ||
            (battleDomain != DomainType.All &&  battleDomain != bc.Domain) || engagedUnitsSelection == null)
            return false;

        if (damageType != BattleDamageType.Panic && damageType != BattleDamageType.StepLoss)
            return false;

        // SideSelf aims at the card owner's role; any other value aims at the opponent's role.
        BattleRole cRole = (engagedUnitsSelection.targetStack == CardPlaySide.SideSelf) ? getCardOwnerRole(sc, bc) : getOpponentRole(sc, bc);
        UnitStack combatUnits = bc.CombatUnits(cRole, true, true);
        if (combatUnits == null)
            return false;

        if (damageType == BattleDamageType.Panic)
            combatUnits.removeAll(u => !BattleRules.canPanic(u));
        List<Unit> possibleTargets = engagedUnitsSelection.filterUnits(combatUnits.ToList());
        if (possibleTargets.Count == 0)
            return false;

        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        if (bc == null)
            return null;

        // targetSide receives the damage. enemySide is the other side and owns the units that
        // inflict the step losses.
        NationSide targetSide = (engagedUnitsSelection.targetStack == CardPlaySide.SideSelf) ? evt.Side : getOpponentSide(sc, bc);
        NationSide enemySide = (engagedUnitsSelection.targetStack == CardPlaySide.SideSelf) ? getOpponentSide(sc, bc) : evt.Side;
        List<string> refStrs = null;
        // Domain names and role names share one string list. filterVictims tells them apart by
        // trying to parse each one as a DomainType first.
        if (!ListUtil.isNullOrEmpty(engagedUnitsSelection.domains))
        {
            refStrs = new List<string>();
            for (int i = 0; i < engagedUnitsSelection.domains.Count; i++)
                refStrs.Add(engagedUnitsSelection.domains[i].ToString());
        }
        if (!ListUtil.isNullOrEmpty(engagedUnitsSelection.roles))
        {
            if (refStrs == null)
                refStrs = new List<string>();
            for (int i = 0; i < engagedUnitsSelection.roles.Count; i++)
                refStrs.Add(engagedUnitsSelection.roles[i].ToString());
        }
        List<Guid> nationIds = null;
        // Only selected nations that belong to the damaged side are kept, so the modifier forces
        // targets only among that side's nations.
        if (!ListUtil.isNullOrEmpty(engagedUnitsSelection.nations))
        {
            nationIds = new List<System.Guid>();
            for (int i = 0; i < engagedUnitsSelection.nations.Count; i++)
                if (targetSide.nations.Contains(engagedUnitsSelection.nations[i]))
                    nationIds.Add(engagedUnitsSelection.nations[i].id);
        }
        ModificatorEffectType mofEffType = ModificatorEffectType.ForceTargets;
        Modificator mof = new Modificator(mofEffType, ModificatorType.Malus, ModificatorDurationType.NextPhase, getModificatorDesc("CardModificator_IDBB"),
                                          0, nationIds, refStrs, GamePhaseType.None, this, false);
        BattleRole bRole = (engagedUnitsSelection.targetStack == CardPlaySide.SideSelf) ? getCardOwnerRole(sc, bc) : getOpponentRole(sc, bc);
        // The modifier is attached to the damaged side's role, which is computed the same way as
        // targetSide.
        bc.AddModifier(mof, bRole);

        // Each step loss is a new Unit of the enemy's main nation that deals 1 damage per hit. It
        // fights in the battle domain or in every selected domain and is named after the event.
        // Example: numStepLosses 3 gives three such units and three AddStepLoss calls.
        if (damageType == BattleDamageType.StepLoss)
        {
            Unit u;
            for (int i = 0; i < numberDamages; i++)
            {
                u = new Unit();
                u.SetNation(enemySide.mainNation);
                if (ListUtil.isNullOrEmpty(engagedUnitsSelection.domains))
                    u.AddCombatDomain(bc.Domain, 0, 0, 1, 1, true, false);
                else
                {
                    for (int j = 0; j < engagedUnitsSelection.domains.Count; j++)
                        u.AddCombatDomain(engagedUnitsSelection.domains[j], 0, 0, 1, 1, true, false);
                }
                u.name = L.str(evt.name);
                u.SetShortName(L.str(evt.name));
                u.SetDamagePerHit(1);
                bc.AddStepLoss(u);
            }
        }
        else
            bc.AddPanics(targetSide, numberDamages);

        return new List<GEEFeedback>();
    }

    /// <summary>
    /// Narrows inVictims by a ForceTargets modifier. A null stack gives null. An empty stack, or a
    /// modifier with any other effect, returns inVictims itself.
    /// </summary>
    public static UnitStack filterVictims(UnitStack inVictims, Modificator filterMod)
    {
        ScenarioController sc = GM.sc;
        UnitStack filteredVictims = new UnitStack();
        if (inVictims == null)
            return null;

        if (inVictims.count == 0)
            return inVictims;

        if (filterMod.effect != ModificatorEffectType.ForceTargets)
            return inVictims;

        List<Nation> nations = new List<Nation>();
        List<UnitRoleType> roles = new List<UnitRoleType>();
        List<DomainType> domains = new List<DomainType>();
        if (!ListUtil.isNullOrEmpty(filterMod.refIds))
        {
            for (int i = 0; i < filterMod.refIds.Count; i++)
            {
                Nation n = sc.NationSides.nationFor(filterMod.refIds[i]);
                if (n != null && !nations.Contains(n))
                    nations.Add(n);
            }
        }
        List<string> dataStrs = filterMod.getStrings();
        if (!ListUtil.isNullOrEmpty(dataStrs))
        {
            for (int i = 0; i < dataStrs.Count; i++)
            {
                string strData = dataStrs[i];
                // A string naming a valid DomainType is taken as a domain even if it could also
                // name a role. Strings that match neither enum are dropped.
                DomainType dt = ParserUtil.ToEnum<DomainType>(strData, DomainType.None);
                if (dt != DomainType.None && !domains.Contains(dt))
                    domains.Add(dt);
                else
                {
                    UnitRoleType role = ParserUtil.ToEnum<UnitRoleType>(strData, UnitRoleType.None);
                    if (role != UnitRoleType.None && !roles.Contains(role))
                        roles.Add(role);
                }
            }
        }
        bool checkNations = !ListUtil.isNullOrEmpty(nations);
        bool checkRoles = !ListUtil.isNullOrEmpty(roles);
        bool checkDomains = !ListUtil.isNullOrEmpty(domains);
        // With no usable criteria, the original stack is returned unfiltered.
        if (!checkNations && !checkRoles && !checkDomains)
            return inVictims;
        
        for (int i = 0; i < inVictims.count; i++)
        {
            Unit u = inVictims[i];
            // A unit is kept only if it passes every non-empty criterion. Example: with nations
            // {N} and domains {D}, a unit of nation N whose main move domain is D is kept, while a
            // unit of N in another domain is skipped.
            if (checkNations && !nations.Contains(u.Nation))
                continue;
            if (checkRoles && !roles.Contains(u.Role))
                continue;
            if (checkDomains && !domains.Contains(u.MainMoveDomain))
                continue;

            filteredVictims.addUnit(u);
        }
        return filteredVictims;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
            return true;

        numberDamages = ParserUtil.GetInt32(paramsDict, "numStepLosses", 0);
        // The fallback for battleDomain is All, and None is turned into All below; damageType
        // falls back to StepLoss.
        battleDomain = EnumTypes.str2EnumType<DomainType>(ParserUtil.GetString(paramsDict, "battleDomain", ""), DomainType.All);
        damageType = EnumTypes.str2EnumType<BattleDamageType>(ParserUtil.GetString(paramsDict, "damageType", ""), BattleDamageType.StepLoss);
        if (battleDomain == DomainType.None)
            battleDomain = DomainType.All;

        return true;
    }

}
