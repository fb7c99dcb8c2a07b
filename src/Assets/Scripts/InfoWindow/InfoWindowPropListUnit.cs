/*
 * Fills a unit's property panel from one Unit. set first activates the panel, then goes through
 * each row: category and role, morale, steps, move domains, up to three combat domains with attack
 * and defense factors, remaining moves, breakthrough flags, transport cost and transport capacity.
 * Any row field left null in the inspector is skipped. Every other row either fills itself from
 * the unit or hides itself, so the same panel can be reused for units of any category.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;


public class InfoWindowPropListUnit : MonoBehaviour
{


    public InfoWindowPropUnitCategory categoryRole;
    public InfoWindowPropUnitMoral moral;
    public InfoWindowPropUnitSteps steps;
    public InfoWindowPropSimple moveDomains;
    public InfoWindowPropUnitCombatDomain mainCombatDomain;
    public InfoWindowPropUnitCombatDomain secondaryCombatDomain;
    public InfoWindowPropUnitCombatDomain tertiaryCombatDomain;
    public InfoWindowPropSimple remainingMoves;
    public InfoWindowPropSimple canBreakthrough;
    public InfoWindowPropSimple canFollowBreakthrough;
    public InfoWindowPropSimple transportCost;
    public InfoWindowPropSimple transportCapacity;


    public void set(Unit unit)
    {
        show(true);

        if (categoryRole != null) { categoryRole.set(unit); }
        if (moral != null) { moral.set(unit); }
        if (steps != null) { steps.set(unit); }

        // When the main move domain is None this row is neither filled nor hidden, so it keeps
        // whatever it last showed.
        if (moveDomains != null && unit.MainMoveDomain != DomainType.None)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(L.str(LocalTypes.domainTypeLocaString(unit.MainMoveDomain)));
            List<DomainType> allDomains = unit.MoveDomains();
            if (allDomains.Count > 1)
            {
                // An asterisk marks the main domain when there are others, and the others follow
                // comma-separated with the main one skipped. For example, main Land with domains
                // [Land, Sea] gives "Land*, Sea" in localized form.
                builder.Append("*");
                foreach (DomainType domain in allDomains)
                {
                    if (domain != unit.MainMoveDomain)
                    {
                        builder.AppendFormat(", {0}", L.str(LocalTypes.domainTypeLocaString(domain)));
                    }
                }
            }
            moveDomains.set(L.str("Unit_Prop_Move_Domains"), builder.ToString());
        }

        // The list starts empty and a null result falls back to it through ??. A unit that is
        // neither combat nor leader keeps the empty list, so all three combat rows hide.
        List<DomainType> domainsToShow = new List<DomainType>();

        if (unit.IsCombat) domainsToShow = unit.CombatDomains() ?? domainsToShow;
        else if (unit.IsLeader) domainsToShow = unit.LeadingDomains() ?? domainsToShow;

        if (domainsToShow != null)
        {
            if (mainCombatDomain != null)
            {
                // Slots map to list positions in order: index 0 is the main row, 1 the secondary
                // and 2 the tertiary. With two domains the tertiary row hides.
                if (domainsToShow.Count > 0)
                {
                    string name = L.str("Unit_Prop_Combat_Factor");
                    string attackValue = (unit.CombatFactor(domainsToShow[0], BattleRole.Attacker, true)).ToString();
                    string defenseValue = (unit.CombatFactor(domainsToShow[0], BattleRole.Defender, true)).ToString();
                    mainCombatDomain.set(name, attackValue, defenseValue, domainsToShow[0]);
                }
                else
                {
                    mainCombatDomain.show(false);
                }
            }
            if (secondaryCombatDomain != null)
            {
                if (domainsToShow.Count > 1)
                {
                    string name = L.str("Unit_Prop_Combat_Factor");
                    string attackValue = (unit.CombatFactor(domainsToShow[1], BattleRole.Attacker, true)).ToString();
                    string defenseValue = (unit.CombatFactor(domainsToShow[1], BattleRole.Defender, true)).ToString();
                    secondaryCombatDomain.set(name, attackValue, defenseValue, domainsToShow[1]);
                }
                else
                {
                    secondaryCombatDomain.show(false);
                }
            }
            if (tertiaryCombatDomain != null)
            {
                if (domainsToShow.Count > 2)
                {
                    string name = L.str("Unit_Prop_Combat_Factor");
                    string attackValue = (unit.CombatFactor(domainsToShow[2], BattleRole.Attacker, true)).ToString();
                    string defenseValue = (unit.CombatFactor(domainsToShow[2], BattleRole.Defender, true)).ToString();
                    tertiaryCombatDomain.set(name, attackValue, defenseValue, domainsToShow[2]);
                }
                else
                {
                    tertiaryCombatDomain.show(false);
                }
            }
        }

        if (remainingMoves != null)
        {
            remainingMoves.centered = false;
            double moves = unit.MovePointsLeft;
            // Move points above SharedData.unitInfiniteMovementValue show as the infinity symbol,
            // and anything else shows as the double's ToString. The key is passed raw because
            // InfoWindowPropSimple.set localizes the name itself.
            remainingMoves.set("Unit_Prop_Remaining_Moves", moves > SharedData.unitInfiniteMovementValue ? SharedData.InfiniteSymbol : moves.ToString());
        }

        if (canBreakthrough != null)
        {
            canBreakthrough.centered = false;
            // The row shows only the "yes" case; a unit that cannot break through hides the row
            // rather than showing "no".
            if (unit.CanBreakthrough)
            {
                canBreakthrough.set("Unit_Prop_Can_Breakthrough", L.str("General_Yes"));
            }
            else
            {
                canBreakthrough.show(false);
            }
        }

        if (canFollowBreakthrough != null)
        {
            canFollowBreakthrough.centered = false;
            if (unit.CanAccompanyBreakthrough)
            {
                canFollowBreakthrough.set("Unit_Prop_Can_Follow_Breakthrough", L.str("General_Yes"));
            }
            else
            {
                canFollowBreakthrough.show(false);
            }
        }

        if (transportCost != null)
        {
            transportCost.centered = false;
            // InfoWindowPropSimple.set hides the row when the value's text is empty and throws
            // when the value is null.
            transportCost.set("Unit_Prop_Transport_Cost", unit.TransportCost);
        }

        if (transportCapacity != null)
        {
            if (unit.IsTransport)
            {
                transportCapacity.centered = false;
                // Shows load over capacity, for example 3/8 when transported units cost 3 of a
                // capacity of 8.
                transportCapacity.set("Unit_Prop_Transport_Capacity", string.Format("{0}/{1}", unit.ActualTransportedCost, unit.TransportCapacity));
            }
            else
            {
                transportCapacity.show(false);
            }
        }
    }


    /// <summary>
    /// Toggles the whole panel's GameObject; set calls it with true before filling rows.
    /// </summary>
    public void show(bool state)
    {
        gameObject.SetActive(state);
    }
}
