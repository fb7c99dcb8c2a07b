/*
 * Works out which regions supply the current player's side and applies the result to that player's
 * units during the supply phase. updateSupplyState first clears every region and seeds the owned
 * supply-source regions. expandSupply then spreads supply through connected regions, asking
 * canSupply whether each link carries it and tracking the range left per region in
 * supplyRangeLeft. When units are updated, updateUnitSupplyState settles each owned region's
 * stacks and records, per region view, the units to remove and the hits taken. execute runs this
 * once per phase, decorateRegions paints the map stripes, and endExecute undoes a stripe display
 * that execute turned on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represent the supply phase.
/// </summary>
public class PhaseSupply : Phase {
   /// <summary>
   /// When true, units held in a fortification structure are left out of the stacks checked by
   /// updateUnitSupplyState; units in other structures join the check if they are allied and
   /// present.
   /// </summary>
   protected bool supplyInsideFortress = true;
   /// <summary>
   /// Loaded from "supplyDistance". A positive value is the number of land steps supply travels
   /// from a source or refill point, and 0 keeps supply at the sources themselves.
   /// </summary>
   protected int baseSupplyRange = -1; // Equals infinite

   /// <summary>
   /// Filled by updateUnitSupplyState with the units to remove after the last unit update, keyed by
   /// region view: units left unsupplied, dead units and any consumed supply unit. Regions with
   /// nothing to remove get no entry.
   /// </summary>
   protected Dictionary<RegionView, UnitStack> pUnsuppliedUnits;

   /// <summary>
   /// This dictionary stores the units that have been hit by lack of supplies. The key is the unit and the value is the number of hits.
   /// </summary>
   protected CountDictionary<Unit> pUnsupliedUnitsHits;

   /// <summary>
   /// Set when a supply unit was hit to supply a stack during the last unit update; cleared at the
   /// start of that update and by resetImpl.
   /// </summary>
   public bool supplyUnitConsumed { get; protected set; }

   /// <summary>
   /// Sorted by ascending applicationDelay and numbered from 1 in updateIdModels;
   /// GetPenaltyLevel(int) depends on that order.
   /// </summary>
   protected SupplyPenaltyLevel[] penaltyLevels;

   /// <summary>
   /// Range left when supply reached each region in the latest update, with -1 for infinite range.
   /// Every non-null region is reset to 0 first, so expandSupply can read any connected region with
   /// the indexer.
   /// </summary>
   protected Dictionary<Region, int> supplyRangeLeft;

   // Modify the test against which a die is rolled, for units that are not supplied in a region with a structure or with bombed income
   public const int urbanRegionSupplyTestModifier = -1;
   public const int economicRegionSupplyTestModifier = -1;
   /// <summary>
   /// Each full 2 points of bombed income add one economicRegionSupplyTestModifier; see
   /// computeSupplyTestModifier.
   /// </summary>
   public const int economicRegionSupplyTestModifierRatio = 2;
   /// <summary>
   /// Captured in execute so endExecute only hides a supply display that the phase itself switched
   /// on.
   /// </summary>
   protected bool supplyWasDisplayedBeforeExecute;

   public override void resetImpl(bool loading = false) {
      initSceneName = SharedData.guiPhaseScenePrefix + GetType();
      type = GamePhaseType.Supply;
      name = SharedData.phaseNames[type];
      // Hidden here; execute shows it only for a computer player who has units to remove.
      showNextPhaseButton = false;
      supplyUnitConsumed = false;
      isAIPlayable = true;
   }

   /// <summary>
   /// Linear search by id; returns null when no levels are loaded or no id matches.
   /// </summary>
   public SupplyPenaltyLevel GetPenaltyLevel(System.Guid id) {
      for (int i = 0, count = penaltyLevels?.Length ?? 0; i < count; i++) {
         if (penaltyLevels[i].id == id) return penaltyLevels[i];
      }
      return null;
   }

   public SupplyPenaltyLevel[] GetPenaltyLevels() {
      // The array clone is shallow: callers get their own array, so reordering it leaves this
      // phase untouched, but the level objects are shared. Returns null when none are loaded.
      return (SupplyPenaltyLevel[])penaltyLevels?.Clone();
   }

   /// <summary>
   /// Returns the last level whose applicationDelay is at most unsuppliedTurns and stops at the
   /// first larger delay, so it relies on the sorted order. With delays 1, 3, 5 and 4 turns, index
   /// 1 (delay 3) is returned; with 0 turns no level qualifies and null is returned.
   /// </summary>
   public SupplyPenaltyLevel GetPenaltyLevel(int unsuppliedTurns) {
      if (ListUtil.isNullOrEmpty(penaltyLevels)) return null;
      int result = - 1;
      for (int i = 0; i < penaltyLevels.Length; i++) {
         if (penaltyLevels[i].applicationDelay <= unsuppliedTurns) result = i;
         if (penaltyLevels[i].applicationDelay > unsuppliedTurns) break;
      }
      if (result < 0) return null;
      return penaltyLevels[result];
   }

   public override bool canExecute(ScenarioController sController) {
      if (!base.canExecute(sController)) return false;
      return true;
   }

   public override bool Init(ScenarioController sController) {
      return base.Init(sController);
   }

   public override bool applyMapModification(Map map) {
      if (!base.applyMapModification(map)) return false;
      // Air, land and sea units can all be selected during this phase.
      map.setAllowedSelectionDomain(true, DomainType.Air);
      map.setAllowedSelectionDomain(true, DomainType.Land);
      map.setAllowedSelectionDomain(true, DomainType.Sea);
      return true;
   }

   /// <summary>
   /// Returns true only when some region has units to remove, which keeps the phase scene open.
   /// With none, the init scene is cancelled. A computer player also skips the scene but gets the
   /// next-phase button.
   /// </summary>
   public override bool execute(ScenarioController sController) {
      if (!base.execute(sController)) return false;
      supplyWasDisplayedBeforeExecute = GSM.hud.isSupplyDisplayed;

      // Units are updated here, but decoration waits so stripes are drawn only when there is
      // something to show.
      updateSupplyState(sController, true, false);

      var result = DictionaryUtil.isNotEmpty(pUnsuppliedUnits);

      // Stripes go on only when result is true; the setUnsupplied flags on region views are set
      // either way.
      decorateRegions(sController, result);

      cancelInitScene = !result || sController.Players.current.isComputer;
      if (sController.Players.current.isComputer && result) {
         GM.gameScene.showNextPhaseButton(true);
      }

      if(result)
         GSM.hud.OnSupplyDisplayed();

      return result;
   }

   /// <summary>
   /// This method can be called by the AI to set supply values on each region
   /// </summary>
   public void updateSupplyState(ScenarioController sController, bool updateUnits, bool decorate = true) {
      // Without a current player nothing is recomputed and the previous supply flags stay in
      // place.
      if (sController == null || sController.Players == null || sController.Players.current == null) return;
      var regions = sController.Regions.toArray;
      var player = sController.Players.current;

      if (supplyRangeLeft == null) supplyRangeLeft = new Dictionary<Region, int>();

      var supplySources = new List<Region>();
      var regionCount = regions.Length;
      Region region;
      for (var i = 0; i < regionCount; i++) {
         region = regions[i];
         if (region == null) continue;
         // Every region starts unsupplied with range 0. Only regions that are supply sources for
         // the player's side and are owned by the player are marked supplied and used as seeds.
         supplyRangeLeft[region] = 0;
         region.setSupplied(false);
         if (!region.isSupplySourceFor(player.nationSide)) continue;
         if (!player.owns(region)) continue;
         region.setSupplied(true);
         supplySources.Add(region);
      }

      regionCount = supplySources.Count;
      for (var i = 0; i < regionCount; i++) {
         // Sources are expanded one after another. A later source can still push farther through
         // regions an earlier one reached with less range, because expandSupply only skips regions
         // already holding at least as much range.
         expandSupply(supplySources[i], player.nationSide, sController, baseSupplyRange);
      }

      if (updateUnits) {
         // The tallies are rebuilt from scratch, so results from an earlier update do not linger.
         if (pUnsuppliedUnits != null) pUnsuppliedUnits.Clear();
         if (pUnsupliedUnitsHits != null) pUnsupliedUnitsHits.Clear();
         // Only regions of the player's side are visited, and updateUnitSupplyState also ignores
         // any the player does not own.
         regions = sController.Regions.regionsFor(player.nationSide).toArray;
         regionCount = regions.Length;
         supplyUnitConsumed = false;
         for (var i = 0; i < regionCount; i++) {
            updateUnitSupplyState(regions[i], sController);
         }
      }

      if (decorate) {
         // Stripes follow the HUD's current supply display state.
         decorateRegions(sController, GSM.hud.isSupplyDisplayed);
      }
   }

   /// <summary>
   /// Depth-first spread from sourceRegion with rangeLeft steps left, where -1 means unlimited. A
   /// supply unit allied to the side, or an allied supply-relay structure, refills a finite range
   /// to baseSupplyRange. With baseSupplyRange 3, the source stores 3, a land neighbour 2, the next
   /// 1 and the next 0; that last region is supplied but spreads no further.
   /// </summary>
   protected void expandSupply(Region sourceRegion, NationSide side, ScenarioController sController, int rangeLeft) {
      if (side == null) return;
      var newRangeLeft = rangeLeft;
      if (newRangeLeft >= 0) {
         // Check if there is a supply unit in the source region for the side: reset the range;
         if (sourceRegion.unitsAllied(side, true, false).NewStackWith(u => u.IsSupply).count > 0) {
            newRangeLeft = baseSupplyRange;
         } else if (sourceRegion.structure != null && sourceRegion.structure.IsSupplyRelay && side.contains(sourceRegion.structure.Nation)) {
            newRangeLeft = baseSupplyRange;
         }
      }
      // Stored before visiting neighbours so later visits can compare against it.
      supplyRangeLeft[sourceRegion] = newRangeLeft;

      // A region reached with 0 range is supplied but passes nothing on.
      if (newRangeLeft == 0) return;

      var isInfinite = newRangeLeft <= -1;
      var connectedRegions = sourceRegion.connectedRegions;
      Region conRegion = null;
      var connectedRegionsCount = connectedRegions.Length;

      for (var i = 0; i < connectedRegionsCount; i++) {
         conRegion = connectedRegions[i];
         if (conRegion == null) continue;
         // Neighbours that already supply the side and hold at least this much range are skipped,
         // so a region is only revisited when it is reached with more range.
         if (conRegion.suppliesCurrentSide() && supplyRangeLeft[conRegion] >= newRangeLeft) continue; 
         if (!canSupply(sourceRegion, conRegion, side)) continue;
         conRegion.setSupplied(true);
         // A step to or from a sea region keeps the range; a land-to-land step spends one.
         var addRange = sourceRegion.domain == DomainType.Sea || conRegion.domain == DomainType.Sea ? newRangeLeft : newRangeLeft - 1;
         expandSupply(conRegion, side, sController, isInfinite ? -1 : addRange);
      }
   }

   /// <summary>
   /// Only acts on regions the player owns. A stack that needs supply is supplied when the region
   /// supplies the side. Otherwise stack.supply() may yield supply units; if it yields fewer units
   /// than the stack holds, its first unit is hit by lack of supply and listed for removal. A stack
   /// that gets nothing from supply() goes to SetUnsupplied, whose hit counts are added to
   /// pUnsupliedUnitsHits.
   /// </summary>
   protected void updateUnitSupplyState(Region location, ScenarioController sController) {
      var player = sController.Players.current;
      if (!player.owns(location)) return;
      var stacks = new UnitStackList(location.getAlliedUnitAnchors(player));
      // Structure units join the check unless the structure is a fortification while
      // supplyInsideFortress is true; they must also belong to the player's side.
      if (location.structure != null && (!location.structure.IsFortification || !supplyInsideFortress)) {
         if (player.nationSide.contains(location.structure.Nation) && location.structure.UnitCount > 0) {
            stacks.addStack(location.structure.ToStack);
         }
      }

      if (stacks.unitCount == 0) return;

      var totalStackCount = stacks.stackCount;
      var turn = sController.CurrentTurn;

      UnitStack refStack = null;
      RegionView regionView = sController.Regions.viewForRegion(location);
      var unitsToRemove = new UnitStack();

      UnitStack linked = null;

      UnitStack deadLeaders;
      // Created on first use, so hits add up across every region visited in one update.
      if (pUnsupliedUnitsHits == null) pUnsupliedUnitsHits = new CountDictionary<Unit>();
      for (var i = 0; i < totalStackCount; i++) {  // for each stack  
         linked = stacks[i];
         if (Util.isNullOrEmpty(linked) || linked.count == 0) continue;


         if (linked.needsSupply()) {
            if (location.suppliesCurrentSide()) {
               sController.Units.SetSupplied(linked);
            } else {
               refStack = linked.supply();
               if (!Util.isNullOrEmpty(refStack)) {
                  
                  if (refStack.count < linked.count) {
                     unitsToRemove.addUnit(refStack[0]);
                     sController.Units.HitUnit(refStack[0], UnitDamageCause.LackOfSupply, location.id, 1, false);
                     supplyUnitConsumed = true;
                  }
                  sController.Units.SetSupplied(linked);
               } else {
                  var supplyTestModifier = computeSupplyTestModifier(sController, linked, location);
                  pUnsupliedUnitsHits += sController.Units.SetUnsupplied(sController, linked, location, supplyTestModifier);
               }
            }

            // Whatever the outcome, units still flagged unsupplied and dead units are listed for
            // removal, and dead leaders go to ManageDeadLeaders.
            unitsToRemove.AddStack(linked.withSupplyStatus(false));
            unitsToRemove.AddStack(linked.deadUnits());

            deadLeaders = linked.deadUnits().withCategory(UnitCategoryType.Leader);
            sController.Units.ManageDeadLeaders(sController, deadLeaders, location, location.structure);

         } else {
            sController.Units.SetSupplied(linked);
         }
      }

      // Without a region view the units to remove are not recorded, because pUnsuppliedUnits is
      // keyed by view.
      if (regionView != null) {
         if (unitsToRemove.count != 0) {
            if (pUnsuppliedUnits == null) pUnsuppliedUnits = new Dictionary<RegionView, UnitStack>();
            pUnsuppliedUnits[regionView] = unitsToRemove;
         }
         regionView.updateUnitAnchorsView(false);
      }
   }

   /// <summary>
   /// Sums three terms and returns 0 when any argument is missing: -1 if the region has a
   /// structure, -1 for each full 2 points of bombed income, and the stack's forage consumption
   /// minus the terrain's forage. For example, a structure, bombed income 5, consumption 3 and
   /// forage 1 give -1 - 2 + 2 = -1.
   /// </summary>
   protected int computeSupplyTestModifier(ScenarioController sc, UnitStack stack, Region location) {
      if (sc == null || Util.isNullOrEmpty(stack) || location == null) return 0;
      var result = 0;
      if (location.structure != null) result += urbanRegionSupplyTestModifier;
      if (location.bombedIncome > 0) result += economicRegionSupplyTestModifier * (location.bombedIncome / economicRegionSupplyTestModifierRatio);
      if (location.currentTerrain != null) result += stack.forageConsumption - location.currentTerrain.forage;

      return result;
   }

   /// <summary>
   /// True draws stripes on all regions. False restores the strip parameters passed in, or turns
   /// strips off for regions without any.
   /// </summary>
   public void displaySupply(ScenarioController sc, bool state, Dictionary<Region, StripParameters> stripParameters) {
      if (state) {
         decorateRegions(sc, state);
      } else {
         removeStripes(sc, stripParameters);
      }

   }

   protected void decorateRegions(ScenarioController sc, bool stripes) {
      if (sc == null) return;
      for (var i = 0; i < sc.Regions.count; i++) {
         decorateRegion(sc.Regions[i], sc, stripes);
      }
   }

   public void removeStripes(ScenarioController sc, Dictionary<Region, StripParameters> stripParameters) {
      if (sc == null) return;
      RegionView region;
      for (var i = 0; i < sc.Regions.count; i++) {
         region = sc.Regions.viewForRegion(sc.Regions[i]);
         if (region == null) continue;

         // Passing null, as endExecute does, switches off every strip.
         if (DictionaryUtil.isNullOrEmpty(stripParameters) || !stripParameters.ContainsKey(region.region)) {
            region.stripActive(false);
         } else {
            region.setStripParameters(stripParameters[region.region]);
         }

      }

   }

   /// <summary>
   /// Only playable land regions that have a view are touched. The view's unsupplied flag is set on
   /// every call, while colour, the 45 degree angle and activation apply only when stripes is true.
   /// Regions that refuse supply are flagged unsupplied. Owned regions follow their supply state,
   /// with sources given their own colour. Regions the player does not own get the enemy colour and
   /// are not flagged.
   /// </summary>
   protected void decorateRegion(Region region, ScenarioController sController, bool stripes) {

      var player = sController.Players.current;

      if (!region.playable || region.domain != DomainType.Land) return;

      var stripColor = Color.white;
      var stripAngle = 45;

      var regionView = sController.Regions.viewForRegion(region);
      if (regionView == null) return;

      // It's supply strip
      if (!region.allowSupply) {
         if (stripes) stripColor = SharedData.regionDoesNotAllowSupplyColor;
         regionView.setUnsupplied(true);
      } else if (player.owns(region)) {
         if (region.suppliesCurrentSide()) {
            if (stripes) {
               stripColor = region.isSupplySourceFor(player.nationSide) ? SharedData.regionSupplySourceColor : SharedData.regionSuppliedColor;
            }

            regionView.setUnsupplied(false);
         } else {
            if (stripes) stripColor = SharedData.regionUnsuppliedColor;

            regionView.setUnsupplied(true);
         }
      } else {
         if (stripes) stripColor = SharedData.regionEnemyNoSupplyColor;
         regionView.setUnsupplied(false);
      }

      if (stripes) {
         regionView.stripActive(true);
         regionView.stripAngle(stripAngle);
         regionView.stripColor(stripColor);
      }
   }

   public override bool endExecute(ScenarioController sController) {
      if (!base.endExecute(sController)) return false;
      if (sController.Players == null || sController.Players.current == null) return false;

      // Only a display that execute switched on is hidden; a display the player already had open
      // stays.
      if (!supplyWasDisplayedBeforeExecute && GSM.hud.isSupplyDisplayed) {
         GSM.hud.OnSupplyHidden();
         removeStripes(sController, null);
      }

      return true;
   }

   public override bool endExecute(Map map) {
      if (!base.endExecute(map)) return false;
      // Dead units are removed from the map as the phase ends.
      map.removeDeadUnits(true);

      return true;
   }

   /// <summary>
   /// Say if the connection from a region to another one supply the side
   /// </summary>
   public static bool canSupply(Region regionFrom, Region regionDest, NationSide side) {
      var con = regionFrom.connectionWith(regionDest);
      if (con == null) return false;
      var locoty = con.LocoType(side);
      // Each land endpoint must belong to the side, in either direction.
      if (regionFrom.domain == DomainType.Land && regionFrom.nationSide != side) return false;
      if (regionDest.domain == DomainType.Land && regionDest.nationSide != side) return false;
      // Sea regions, and land regions that allow supply, accept any same-domain link. Between land
      // and sea only a Port link touching a port region qualifies. Sea-to-land supply is blocked
      // by SideBlockPortSupply, and under the blockade rule either direction is blocked by enemy
      // units in the sea region.
      if (regionDest.allowSupply || regionDest.domain == DomainType.Sea) {
         if (regionFrom.domain == regionDest.domain) return true;
         if (regionFrom.domain == DomainType.Sea && regionDest.domain == DomainType.Land && side.GetModifiers().hasEffect(ModificatorEffectType.SideBlockPortSupply)) return false;
         if (regionDest.domain == DomainType.Sea && regionFrom.hasPort && locoty == LocomotionType.Port)
            return !GM.currentScenario.sRule_blockadeStopsSupply || !regionDest.hasEnemyUnits(side);
         if (regionFrom.domain == DomainType.Sea && regionDest.domain == DomainType.Land && regionDest.hasPort && locoty == LocomotionType.Port)
            return !GM.currentScenario.sRule_blockadeStopsSupply || !regionFrom.hasEnemyUnits(side);
      } else {
         // A land region that refuses supply is still reached over roads, and over railroads when
         // the side can take them.
         if (side.canTakeRailroad) {
            if (locoty == LocomotionType.RailRoad || locoty == LocomotionType.RailRoadBridge) return true;
         }

         if (locoty == LocomotionType.Road || locoty == LocomotionType.RoadBridge) return true;
      }

      return false;
   }

   public List<RegionView> unsuppliedRegions() {
      // Null until some region has been recorded; after that, a new list that may be empty.
      if (pUnsuppliedUnits == null) return null;
      return new List<RegionView>(pUnsuppliedUnits.Keys);
   }

   public UnitStack unsuppliedStack(RegionView region) {
      if (pUnsuppliedUnits == null) return null;
      if (!pUnsuppliedUnits.ContainsKey(region)) return null;
      return pUnsuppliedUnits[region];
   }

   /// <summary>
   /// Returns a new CountDictionary built from the tallies, or null until updateUnitSupplyState has
   /// processed a region with units.
   /// </summary>
   public CountDictionary<Unit> hitsByLackOfSupply => pUnsupliedUnitsHits == null ? null : new CountDictionary<Unit>(pUnsupliedUnitsHits);

   public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
      if (!base.fromDictionary(parser, fromSave)) return false;

      // Current values serve as defaults, so missing keys keep them; penaltyLevels is replaced
      // only by a non-empty list.
      baseSupplyRange = ParserUtil.GetInt32(parser, "supplyDistance", baseSupplyRange);
      supplyInsideFortress = ParserUtil.GetBoolean(parser, "supplyInsideFortress", supplyInsideFortress);
      if (parser.ContainsKey("penaltyLevels")) {
         var penaltiesRaw = parser["penaltyLevels"] as List<object>;
         if (ListUtil.isNotEmpty(penaltiesRaw)) {
            penaltyLevels = new SupplyPenaltyLevel[penaltiesRaw.Count];
            for (var i = 0; i < penaltiesRaw.Count; i++) {
               var data = new SupplyPenaltyLevel();
               data.fromDictionary(penaltiesRaw[i] as Dictionary<string, object>, fromSave);
               penaltyLevels[i] = data;
            }
         }
      }

      return true;
   }

   public override void updateIdModels(ScenarioController sc) {
      // Ids are resolved first. Levels are then sorted by applicationDelay and numbered 1, 2, and
      // so on in that order, which GetPenaltyLevel(int) requires.
      if (ListUtil.isNotEmpty(penaltyLevels)) {
         for (var i = 0; i < penaltyLevels.Length; i++) {
            penaltyLevels[i].updateIdModels(sc);
         }
         System.Array.Sort(penaltyLevels, (x, y) => x.applicationDelay.CompareTo(y.applicationDelay));
         for (var i = 0; i < penaltyLevels.Length; i++) {
            penaltyLevels[i].setNumber(i + 1);
         }
      }

   }
}
