/*
 * Describes one supply penalty level. Once units have been unsupplied for applicationDelay turns,
 * testUnitSurvival runs a morale test for a unit using the group that contains it. fromDictionary
 * reads the groups and destroyed units, and updateIdModels must run afterwards to replace the
 * id-only Unit placeholders with the scenario's units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SupplyPenaltyLevel : CoreModel {
   public int applicationDelay { get; protected set; }
   public int number { get; protected set; }
   protected SupplyPenaltyLevelUnitGroup[] groups;
   protected Unit[] destroyedUnits;

   public SupplyPenaltyLevel() {
      applicationDelay = -1;
      groups = null;
      destroyedUnits = null;
   }

   public void setNumber(int number) {
      this.number = number;
   }

   /// <summary>
   /// Returns false only for a unit listed in destroyedUnits that fails the test. Otherwise it
   /// returns true, with hits 0 on a pass or the group's hitsFailedTest on a failure. The test
   /// passes when the roll plus testModifier is below morale times the group multiplier plus
   /// leaderMorale. Morale 3, multiplier 2 and leader 1 give 7, so a roll of 5 with modifier -1 (4)
   /// passes.
   /// </summary>
   public bool testUnitSurvival(ScenarioController sc, Unit unit, int leaderMorale, int testModifier, out int hits) {
      var group = getGroupsForUnit(unit);
      // No penalty for this unit: pass
      if (group == null || group.hitsFailedTest == 0) {
         hits = 0;
         return true;
      }
      var testValue = SystemUtil.randomRange(0, sc.DiceMaxValue) + testModifier;

      if (testValue < unit.Morale(true, 0) * group.moraleTestMultiplier + leaderMorale) {
         hits = 0;
         return true;
      }

      if (destroyedUnits?.Contains(unit) ?? false) {
         hits = 0;
         return false;
      }

      hits = group.hitsFailedTest;
      return true;
   }

   /// <summary>
   /// The first matching group wins; returns null when no group holds the unit or no groups are
   /// loaded.
   /// </summary>
   public SupplyPenaltyLevelUnitGroup getGroupsForUnit(Unit unit) {
      var count = groups?.Length ?? 0;
      for (var i = 0; i < count; i++) {
         if (groups[i].hasUnit(unit)) return groups[i];
      }
      return null;
   }

   public override bool fromDictionary(Dictionary<string, object> dict, bool fromSave) {
      if (!base.fromDictionary(dict, fromSave)) return false;

      applicationDelay = ParserUtil.GetInt32(dict, "applicationDelay", this.applicationDelay);

      if (dict.ContainsKey("groups")) {
         var groupsRaw = dict["groups"] as List<object>;
         if (ListUtil.isNotEmpty(groupsRaw)) {
            groups = new SupplyPenaltyLevelUnitGroup[groupsRaw.Count];
            for (var i = 0; i < groupsRaw.Count; i++) {
               var data = new SupplyPenaltyLevelUnitGroup();
               data.fromDictionary(groupsRaw[i] as Dictionary<string, object>, fromSave);
               groups[i] = data;
            }
         }
      }

      if (dict.ContainsKey("destroyedUnits")) {
         var unitIds = ParserUtil.GetGuidList(dict, "destroyedUnits");
         // Unit-set ids are expanded into individual unit ids before the placeholders are built.
         unitIds = GM.sc.UnitSets.expand(unitIds);

         if (ListUtil.isNotEmpty(unitIds)) {
            destroyedUnits = new Unit[unitIds.Count];
            for (int i = 0; i < unitIds.Count; i++) {
               Unit u = new Unit(unitIds[i]);
               destroyedUnits[i] = u;
            }
         }
      }

      return true;
   }

   public void updateIdModels(ScenarioController sc) {
      if (ListUtil.isNotEmpty(groups)) {
         for (var i = 0; i < groups.Length; i++) {
            groups[i].updateIdModels(sc);
         }
      }
      if (ListUtil.isNotEmpty(destroyedUnits)) {
         for (var i = 0; i < destroyedUnits.Length; i++) {
            // Each placeholder is replaced by the scenario's unit with the same id.
            destroyedUnits[i] = sc.Units[destroyedUnits[i].id];
         }
      }
   }

   public override string ToString() {
      return String.Format("SupplyPenaltyLevel delay={0} groups={1}", applicationDelay, groups?.Length ?? 0);
   }
}
