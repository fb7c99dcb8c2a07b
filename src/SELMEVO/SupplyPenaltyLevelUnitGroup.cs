/*
 * Holds one supply-penalty level: attack, defense, morale and movement modifiers, morale-test
 * settings, and the units they apply to. fromDictionary reads the unit guid list, expands unit
 * sets through the scenario controller, and fills the array with Unit objects built from bare ids.
 * updateIdModels must run after loading to swap each of those for the scenario's Unit with the
 * same id. hasUnit and hasModifierEffect then query that array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SupplyPenaltyLevelUnitGroup : CoreModel
{
    /// <summary>
    /// Stays null until a load finds a non-empty unit list, so readers must null-check it.
    /// </summary>
    protected Unit[] units;

    public bool affectMovement { get; protected set; }
    public int attackCFModifier { get; protected set; }
    public int defenseCFModifier { get; protected set; }
    public int moraleModifier { get; protected set; }
    public int movementModifier { get; protected set; }
    public int moraleTestMultiplier { get; protected set; }
    public int hitsFailedTest { get; protected set; }

    public SupplyPenaltyLevelUnitGroup()
        : base()
    {
        this.units = null;
        this.affectMovement = false;
        this.attackCFModifier = 0;
        this.defenseCFModifier = 0;
        this.moraleModifier = 0;
        this.movementModifier = 0;
        this.moraleTestMultiplier = 0;
        this.hitsFailedTest = 0;
    }

    public bool hasUnit(Unit unit)
    {
        if (this.units == null) { return false; }
        return this.units.Contains(unit);
    }

    public bool hasModifierEffect()
    {
        // An empty or null unit array means no effect. Movement counts only when affectMovement is
        // set, and moraleTestMultiplier and hitsFailedTest are not checked: a group whose only
        // nonzero value is hitsFailedTest = 2 returns false.
        if (ListUtil.isNotEmpty(this.units) && 
            ((affectMovement && movementModifier != 0) || 
            attackCFModifier != 0 || 
            defenseCFModifier != 0 ||
            moraleModifier != 0))
        {
            return true;
        }

        return false;
    }

    // Data load
    public override bool fromDictionary(Dictionary<string, object> dict, bool fromSave)
    {
        if (!base.fromDictionary(dict, fromSave)) { return false; }

        // Parse units guids
        List<Guid> units = ParserUtil.GetGuidList(dict, "units", null);

        // Expand any unit sets in the list
        units = GM.sc.UnitSets.expand(units);

        // Load units models
        if (ListUtil.isNotEmpty(units))
        {
            // When the expanded list is empty, this block is skipped and units keeps its previous
            // value.
            this.units = new Unit[units.Count];
            for (int i = 0, length = units.Count; i < length; i++)
            {
                this.units[i] = new Unit(units[i]);
            }
        }

        // Parse affect movement flag
        this.affectMovement = ParserUtil.GetBoolean(dict, "affectMovement", this.affectMovement);

        // Parse attack modifier
        this.attackCFModifier = ParserUtil.GetInt32(dict, "attackCFModifier", this.attackCFModifier);

        // Parse defense modifier
        this.defenseCFModifier = ParserUtil.GetInt32(dict, "defenseCFModifier", this.defenseCFModifier);

        // Parse movement modifier
        this.movementModifier = ParserUtil.GetInt32(dict, "movementModifier", this.movementModifier);

        // Parse morale modifier
        this.moraleModifier = ParserUtil.GetInt32(dict, "moraleModifier", this.moraleModifier);

        // Parse morale test multiplier
        this.moraleTestMultiplier = ParserUtil.GetInt32(dict, "moraleTestMultiplier", moraleTestMultiplier);

        // Parse failed morale test hits
        this.hitsFailedTest = ParserUtil.GetInt32(dict, "failedTestHits", hitsFailedTest);

        // All done
        return true;
    }

    public void updateIdModels(ScenarioController sc)
    {
        if (units != null) 
        {
            for (int i = 0; i < units.Length; i++)
            {
                // Replaces the id-only Unit built during loading with the scenario's model, found
                // by its id.
                units[i] = sc.Units[units[i].id];
            }
        }
    }
}
