using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Holds every anchor of one region and builds the matching anchor subclass whenever anchors are
/// added or loaded.
/// </summary>
public class RegionAnchorController : CoreController
{

   /// <summary>
   /// Passed to anchors created here, and read for its domain when ids are resolved.
   /// </summary>
   private readonly Region region;
   /// <summary>
   /// The list of achors held in this controller
   /// </summary>
   public List<RegionAnchor> anchors { get; protected set; }

   /// <summary>
   /// Create a new region anchor witht the given region
   /// </summary>
   /// <param name="r">The region for this anchor controller</param>
   public RegionAnchorController (Region r)
   {
      region = r;
      anchors = new List<RegionAnchor>();
   }


   /// <summary>
   /// The number of anchors managed by this controller
   /// </summary>
   public int count { get { return anchors.Count; } }

   /// <summary>
   /// Returns the anchors at the given index
   /// </summary>
   /// <param name="index">The index of the anchor to return</param>
   /// <returns>The anchors at the given index</returns>
   public RegionAnchor this [int index] {
      get {
         // Out-of-range indexes return null instead of throwing.
         if ((index < 0) || (index >= count)) {
            return null;
         }
         return anchors[index];
      }
   }
   /// <summary>
   /// Returns the anchors with the given id,
   /// null if none was found
   /// </summary>
   /// <param name="id">The id of the anchors to find</param>
   /// <returns>The anchors with the given id, null if not found</returns>
   public RegionAnchor this [System.Guid id] {
      get {
         // Linear scan that returns the first match if ids repeat, and null for an unknown id.
         int limit = count;
         for (int i = 0; i < limit;i++) {
            if (this[i].id == id) {
               return this[i];
            }

         }
         return null;
      }
   }
   /// <summary>
   /// Returns the list of anchors with the matching type,
   /// empty list if none found
   /// </summary>
   /// <param name="type">The type of the anchors to find</param>
   /// <returns>The list of anchors with the matching type</returns>
   public List<RegionAnchor> this[RegionAnchorType type] {
      get {
         return anchorType (type);
      }
   }

   /// <summary>
   /// The core reset method.
   /// Erases all anchors in this controller
   /// </summary>
   public override void reset ()
   {
      anchors.Clear();
   }

   /// <summary>
   /// Resets the anchors with the given type
   /// </summary>
   /// <param name="type">The type of anchors to reset</param>
   public void reset (RegionAnchorType type) {
      // The null-conditional call makes a missing list a no-op.
      anchors?.RemoveAll(a => a.type == type);
   }

   /// <summary>
   /// Returns the first anchor wwith the given type,
   /// returns null if not found
   /// </summary>
   /// <param name="type">The type of the anchord to find</param>
   /// <returns>The first anchor with the matching type, null if none found</returns>
   public RegionAnchor firstAnchorType (RegionAnchorType type) {

      for (int i = 0, limit = count; i < limit; i++) {
         if (anchors[i].type == type) {
            return anchors[i];
         }
      }
      return null;
   }
   /// <summary>
   /// Returns the list of anchors with the given type,
   /// returns en empty list is none found
   /// </summary>
   /// <param name="type">The type of the anchors to find</param>
   /// <returns>The list of anchors with the given type</returns>
   public List<RegionAnchor> anchorType (RegionAnchorType type) {
      int limit = count;
      List<RegionAnchor> result = new List<RegionAnchor>();
      for (int i = 0; i < limit; i++) {
         if (anchors[i].type == type) {
            result.Add (anchors[i]);
         }
      }
      return result;
   }
   /// <summary>
   /// Returns the unit anchors
   /// </summary>
   /// <returns>The list of unit anchors</returns>
   public List<RegionAnchorUnit> anchorUnits()
   {
      int limit = count;
      List<RegionAnchorUnit> result = new List<RegionAnchorUnit>();
      for (int i = 0; i < limit; i++)
      {
         if (anchors[i].type == RegionAnchorType.UnitsStack)
         {
            // Relies on every UnitsStack anchor being a RegionAnchorUnit, which addAnchor and
            // fromDictionary here ensure. Otherwise `as` would add null.
            result.Add(anchors[i] as RegionAnchorUnit);
         }
      }
      return result;
   }
   /// <summary>
   /// The list of unit anchors going to the given move domain
   /// </summary>
   /// <param name="mainMoveDomain">The domain that is considered the main move here</param>
   /// <returns>The list of anchors going to the given move domain</returns>
   public List<RegionAnchorUnit> anchorUnits (DomainType mainMoveDomain) {
      int limit = count;
      List<RegionAnchorUnit> result = new List<RegionAnchorUnit>();
      for (int i = 0; i < limit; i++) {
         if (anchors[i].type != RegionAnchorType.UnitsStack) {
            continue;
         }
         // Hard cast: a UnitsStack anchor that is not a RegionAnchorUnit throws here instead of
         // being skipped.
         if (((RegionAnchorUnit)anchors[i]).mainMoveDomain == mainMoveDomain) {
            result.Add (anchors[i] as RegionAnchorUnit);
         }
      }
      return result;
   }

   /// <summary>
   /// Returns the list of unit anchors containing
   /// the allied units to the given side
   /// </summary>
   /// <param name="side">The side of the allied units</param>
   /// <returns>The list of unit anchors contaning the allied units</returns>
   public List<RegionAnchorUnit> anchorUnitsAllied (NationSide side) {
      List<RegionAnchorUnit> result = new List<RegionAnchorUnit>();
      if (side == null) {
         return result;
      }
      int limit = count;
      RegionAnchorUnit anchor = null;
      for (int i = 0; i < limit; i++) {
         if (anchors[i].type == RegionAnchorType.UnitsStack) {
            anchor = anchors[i] as RegionAnchorUnit;
            // Anchors without a nation count as neither allied nor enemy, so they appear in
            // neither list.
            if (anchor.nation != null && side.contains (anchor.nation)) {
               result.Add (anchor);
            }
         }
      }
      return result;
   }

   /// <summary>
   /// Returns the unit anchor containing the given unit...
   /// null if none found
   /// </summary>
   /// <param name="unit">The unit for which to find the anchor</param>
   /// <param name="includeTransported">Flag to check if the given unit is part of the anchor inside transport</param>
   /// <returns>The anchor containing the given uinit, null if not found</returns>
   public RegionAnchorUnit anchorUnit (Unit unit, bool includeTransported = false) {
      // This local list shadows the anchors property. Only unit anchors are searched, in list
      // order.
      List<RegionAnchorUnit> anchors = anchorUnits();
      int n = anchors == null ? 0 : anchors.Count;
      for (int i = 0; i < n; i++) {
         if (anchors[i].contains (unit, includeTransported)) {
            return anchors[i];
         }
      }
      return null;
   }

   /// <summary>
   /// Returns the list of enemy unit anchors
   /// </summary>
   /// <param name="side">The side considered te allied side</param>
   /// <returns></returns>
   public List<RegionAnchorUnit> anchorUnitsEnemy (NationSide side) {
      List<RegionAnchorUnit> result = new List<RegionAnchorUnit>();
      if (side == null) {
         return result;
      }
      int limit = count;
      RegionAnchorUnit anchor = null;
      for (int i = 0; i < limit; i++) {
         if (anchors[i].type == RegionAnchorType.UnitsStack) {
            anchor = anchors[i] as RegionAnchorUnit;
            if (anchor.nation != null && !side.contains (anchor.nation)) {
               result.Add (anchor);
            }
         }
      }
      return result;
   }
   /// <summary>
   /// Returns the list of unit anchors that are occupied
   /// </summary>
   /// <returns></returns>
   public List<RegionAnchorUnit> anchorUnitsOccupied () {
      List<RegionAnchorUnit> currents = anchorUnits();
      List<RegionAnchorUnit> result = new List<RegionAnchorUnit>();
      for (int i = 0, limit = currents.Count; i < limit; i++) {
         // Occupied means holding at least one unit; the free flag is not checked.
         if (currents[i].unitCount != 0) {
            result.Add (currents[i]);
         }
      }
      return result;
   }

   /// <summary>
   /// Checks if the given anchor type is a default type,
   /// default types are never removed
   /// </summary>
   /// <param name="type">The anchor type to check</param>
   /// <returns>True if the type is a default type</returns>
   public static bool isDefaultAnchor (RegionAnchorType type) {
      // Only UnitsStack and Undefined are non-default; every other type counts as default here.
      return type != RegionAnchorType.UnitsStack && type != RegionAnchorType.Undefined;
   }

   /// <summary>
   /// Returns the first free anchor,
   /// null if not found
   /// </summary>
   /// <returns>The first free anchor, null if not found</returns>
   public RegionAnchorUnit firstAllied (NationSide side, DomainType domain = DomainType.All) {
      List<RegionAnchorUnit> anchors = anchorUnitsAllied (side);
      for (int i = 0, limit = anchors.Count; i < limit; i++) {
         // Empty anchors are skipped, so this returns the first allied anchor holding units.
         // DomainType.All accepts any main move domain.
         if (anchors[i].unitCount == 0) {
            continue;
         }
         if (domain == DomainType.All || anchors[i].mainMoveDomain == domain) {
            return anchors[i];
         }
      }
      return null;
   }

   /// <summary>
   /// Returns the first allied anchor controlled by the given side
   /// either directly, or indirectly with the given list of domains
   /// ordered by priority
   /// 
   /// Returns null is none is found
   /// </summary>
   /// <param name="side">The side to check for allied units</param>
   /// <param name="mainDomain">The preferred main domain to use for movement</param>
   /// <param name="altDomains">The list of secondary domains to check for allied units</param>
   /// <returns>The allied unit anchor, null if no allied unit anchors found</returns>
   public RegionAnchorUnit firstAllied (NationSide side, DomainType mainDomain, List<DomainType> altDomains) {
      // The main domain wins. Alternates are then tried in list order and the first hit ends the
      // search; with no hit, null is returned.
      RegionAnchorUnit result = firstAllied (side, mainDomain);
      if (result != null) {
         return result;
      }
      if (altDomains != null) {
         for (int i = 0; i < altDomains.Count; i++) {
            result = firstAllied (side, altDomains[i]);
            if (result != null) {
               break;
            }
         }
      }
      return result;
   }


   /// <summary>
   /// Returns the first enemy anchor,
   /// null if not found
   /// </summary>
   /// <returns>The first occupied anchor, null if not found</returns>
   public RegionAnchorUnit firstEnemy (NationSide side) {
      List<RegionAnchorUnit> anchors = anchorUnitsEnemy (side);
      for (int i = 0, limit = anchors.Count; i < limit; i++) {
         if (anchors[i].unitCount != 0) {
            return anchors[i];
         }
      }
      return null;
   }

   /// <summary>
   /// Returns the first free anchor,
   /// null if not found
   /// </summary>
   /// <returns>The first free anchor, null if not found</returns>
   public RegionAnchorUnit firstFree () {

      List<RegionAnchorUnit> anchors = anchorUnits();
      for (int i = 0, limit = anchors.Count; i < limit; i++) {
         if (anchors[i].free) {
            return anchors[i];
         }
      }
      return null;
   }

   /// <summary>
   /// Returns the first occuupied anchor by the given side,
   /// null if not found or no nation is given
   /// </summary>
   /// <param name="side">The side controlling the occupied anchors</param>
   /// <returns>The first occupied anchor by the given side, null if not found</returns>
   public RegionAnchorUnit firstOccupied (NationSide side) {
      if (side == null) {
         return null;
      }

      List<RegionAnchorUnit> anchors = anchorUnits();
      for (int i = 0, limit = anchors.Count; i < limit; i++) {
         // All three must hold: not free, holding units, and belonging to the side.
         if (!anchors[i].free && anchors[i].unitCount != 0 && side.contains (anchors[i].nation)) {
            return anchors[i];
         }
      }
      return null;
   }

   /// <summary>
   /// Checks if this region has enemy anchor units
   /// </summary>
   /// <param name="side">The side considered as allied</param>
   /// <returns>True if enemy anchor units are found</returns>
   public bool hasEnemyAnchorUnit (NationSide side) {
      // A null side is treated as having enemies present.
      if (side == null) {
         return true;
      }

      //first check the anchors
      List<RegionAnchorUnit> anchors = anchorUnits();
      //find any occupied anchor owned by other nation -> enemy
      for (int i = 0, limit = anchors.Count; i < limit; i++) {
         // Any anchor with an enemy nation counts, even one holding no units.
         if (anchors[i].nation != null && !side.contains (anchors[i].nation)) {
            return true;
         }
      }
      return false;
   }

   /// <summary>
   /// Checks if this region has allied anchor units
   /// </summary>
   /// <param name="side">The side considered as allied</param>
   /// <returns>True if allied anchor units are found</returns>
   public bool hasAlliedAnchorUnit (NationSide side) {
      // A null side is treated as having allies present.
      if (side == null) {
         return true;
      }

      //first check the anchors
      List<RegionAnchorUnit> anchors = anchorUnits();
      //find any occupied anchor owned by a nation of the side -> allied
      for (int i = 0, limit = anchors.Count; i < limit; i++) {
         if (anchors[i].nation != null && side.contains (anchors[i].nation)) {
            return true;
         }
      }
      return false;
   }

   /// <summary>
   /// Returns the list of the anchors going to the given main move domain
   /// for the given side
   /// </summary>
   /// <param name="domain">The main move domain type to check</param>
   /// <param name="side">The side to check, null will check every side</param>
   /// <returns>The list of anchors with such domain </returns>
   public List<RegionAnchorUnit> anchorsForMainMoveDomain (DomainType domain, NationSide side = null) {
      List<RegionAnchorUnit> anchors = anchorUnits();
      int n = anchors == null ? 0 : anchors.Count;
      List<RegionAnchorUnit> result = new List<RegionAnchorUnit>();
      for (int i = 0; i < n; i++) {
         if ((anchors[i].unitCount != 0) && (anchors[i].mainMoveDomain == domain)) {
            // A null side accepts every occupied anchor in the domain.
            if (side == null || side.contains (anchors[i].nation)) {
               result.Add (anchors[i]);
            }
         }
      }
      return result;
   }

   /// <summary>
   /// Returns the structure anchor,
   /// null if not controlled
   /// </summary>
   /// <returns>The structure anchor</returns>
   public RegionAnchorStructure anchorStructure () {
      int limit = count;
      RegionAnchor current = null;
      for (int i = 0; i < limit; i++) {
         current = this[i];
         if (current.type == RegionAnchorType.Structure) {
            return current as RegionAnchorStructure;
         }
      }
      return null;
   }

   /// <summary>
   /// Adds the given anchor to this controller,
   /// behaviour is undefined if the type does not match
   /// the type nature
   /// </summary>
   /// <param name="anchor">The anchor to add</param>
   /// <returns>The added anchor</returns>
   public RegionAnchor addAnchor (RegionAnchor anchor) {
      if (anchor == null) {
         return null;
      }

      // When the id is already present, the list is left unchanged and the argument is returned,
      // not the stored anchor.
      if (this[anchor.id] != null) {
         return anchor;
      }

      //only create a new instance,
      //because anchor can be a subclass
      switch (anchor.type) {
         // A new instance of the matching subclass is built through its copy constructor. The
         // stored anchor is therefore never the caller's object, and UnitsStack entries are always
         // RegionAnchorUnit.
         case RegionAnchorType.UnitsStack:
            anchors.Add (new RegionAnchorUnit (anchor));
            break;
         case RegionAnchorType.LootingPillage:
            anchors.Add (new RegionAnchor (anchor));
            break;
         case RegionAnchorType.NationFlag:
            anchors.Add (new RegionAnchorNationFlag (anchor));
            break;
         case RegionAnchorType.Bombed:
            anchors.Add (new RegionAnchorBombed (anchor));
            break;
         case RegionAnchorType.Production:
            anchors.Add (new RegionAnchorProduction (anchor));
            break;
         case RegionAnchorType.Structure:
            anchors.Add (new RegionAnchorStructure (anchor));
            break;
         case RegionAnchorType.Resource:
            anchors.Add (new RegionAnchorResource (anchor));
            break;
         case RegionAnchorType.SupplySource:
            anchors.Add (new RegionAnchorSupply (anchor));
            break;
         case RegionAnchorType.BattleSymbol:
            anchors.Add (new RegionAnchorBattle (anchor));
            break;
         case RegionAnchorType.Information:
            anchors.Add (new RegionAnchorInformation (anchor));
            break;
         default:
            anchors.Add (new RegionAnchor (anchor));
            break;
      }
      // The new anchor is the last element, since every branch adds exactly one.
      return anchors[count - 1];
   }
   /// <summary>
   /// Removes the given anchor from this controller
   /// </summary>
   /// <param name="anchor">The anchor to remove</param>
   /// <returns>True if the anchor was removed</returns>
   public bool removeAnchor (RegionAnchor anchor) {
      if (anchor == null) {
         return false;
      }

      int limit = count;
      for (int i = 0; i < limit; i++) {
         if (this[i].id == anchor.id) {
            // Default anchors stay in the list but are disabled, emptied if they hold units, and
            // marked free. The assignment makes this return true.
            if (this[i].isDefaultAnchor) {
               this[i].enabled = false;
               if (this[i].type == RegionAnchorType.UnitsStack) {
                  ((RegionAnchorUnit)this[i]).resetUnits();
               }
               return this[i].free = true;
            } else {
               // Non-default anchors are removed outright.
               return anchors.Remove (this[i]);
            }
         }
      }
      return false;
   }

   /// <summary>
   /// Adds an anchor to the end of the list anchors controlled by the controller
   /// </summary>
   /// <param name="type">The type of the anchor to add</param>
   /// <returns>The added anchor, null if the type is null wrong (ie. UnitsStack)</returns>
   public RegionAnchor addAnchor (RegionAnchorType type) {
      // The plain anchor built here is swapped for its subclass copy inside addAnchor.
      RegionAnchor anchor = new RegionAnchor (region, type);
      return addAnchor (anchor);
   }

   /// <summary>
   /// Removes the first anchor with the given type,
   /// if more instances of the anchor type are present,
   /// the first anchord is removed first
   /// 
   /// Behaviour is undefined for anchors which type is UnitsStack
   /// 
   /// </summary>
   /// <param name="type">The anchor type to remove</param>
   /// <returns>True if the anchor was removed successfully</returns>
   public bool removeAnchor (RegionAnchorType type) {
      // Removes the entry outright, so default anchors are not merely disabled as in
      // removeAnchor(RegionAnchor).
      RegionAnchor anchor = firstAnchorType (type);
      if (anchor == null) {
         return false;
      }
      return anchors.Remove (anchor);
   }
   /// <summary>
   /// The dictionary serialization method.
   /// The dictionary must be serializable with the Parser, so lists and
   /// dictionaries are ok but always check for null
   /// </summary>
   /// <returns>The dictionary containing the serializated model</returns>
   public override Dictionary<string, object> toDictionary ()
   {
      Dictionary<string, object> result = new Dictionary<string, object>();
      // With no anchors this returns null, not a dictionary holding an empty list.
      if (ListUtil.isNullOrEmpty(anchors)) {
         return null;
      }
      List<object> objAnchors = new List<object>();
      // Hosted unit anchors are skipped, and anchors whose own serialization returns null are
      // dropped.
      for (int i = 0,limit = count; i < limit; i++) {
         //only save anchors that are not hosted
         if (anchors[i].type == RegionAnchorType.UnitsStack && ((RegionAnchorUnit)anchors[i]).IsHosted) {

         } else {


            Dictionary<string, object> data = anchors[i].toDictionary();
            if (data != null) {
               objAnchors.Add (data);
            }
         }
      }
      result["anchors"] = objAnchors;
      objAnchors = null;
      return result;
   }
   /// <summary>
   /// The dictionary deserialization method.
   /// The parser's values type math the data serialization
   /// done by the toDictionary method.
   /// This method will ALWAYS use the parser's data value types
   /// if they differ from the one serialized
   /// </summary>
   /// <param name="parser">The dictionary containing the data</param>
   /// <param name="fromSave">True if the model is being deserialized from a save file</param>
   /// <returns>True if the model was deserialized successfully</returns>
   public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
      // A missing key is a failure, but a key holding a non-list value is treated as having no
      // anchors.
      if (!parser.ContainsKey("anchors")) {
         return false;
      }
      List<object> objAnchors = parser["anchors"] as List<object>;
      if (objAnchors == null) {
         return true; //not an error, no anchors
      }
      // Each element is cast to a dictionary; any other element type throws InvalidCastException.
      foreach (Dictionary<string, object> data in objAnchors) {
         System.Guid id = CoreModel.idFromDictionary(data);

         RegionAnchorType anchType;
         //search for the anchor
         if (id != Guid.Empty) {
            // An anchor already present with the same id is updated in place, not duplicated.
            RegionAnchor existing = this[id];
            if (existing != null) {
               existing.fromDictionary (data,fromSave);
               continue;
            }
         }
         //create the new anchor model
         //not dealing with defaultAnchors because they
         //are saved in the region data (all basic in use info is saved there)
         //Not aimed to be saved in the anchors.

         //the default types are not saved
         anchType = EnumTypes.str2EnumType(
               ParserUtil.GetString(data, "type", RegionAnchorType.Undefined.ToString()),
               RegionAnchorType.Undefined);
         // Types without a case here, including Undefined from an unreadable type string, are
         // skipped without error.
         switch (anchType) {
            case RegionAnchorType.UnitsAirStackA:
            case RegionAnchorType.UnitsAirStackB:
            case RegionAnchorType.UnitsStackA:
            case RegionAnchorType.UnitsStackB:
            case RegionAnchorType.UnitsStack:
               RegionAnchorUnit newUnit = new RegionAnchorUnit(region);
               newUnit.fromDictionary (data, fromSave);
               // The A and B stack types are always default anchors; a plain UnitsStack keeps the
               // flag read from its data.
               newUnit.isDefaultAnchor = anchType == RegionAnchorType.UnitsAirStackA ||
                                         anchType == RegionAnchorType.UnitsAirStackB ||
                                         anchType == RegionAnchorType.UnitsStackB ||
                                         anchType == RegionAnchorType.UnitsStackA ||
                                         newUnit.isDefaultAnchor; //necessary for scenarios
               // A disabled unit anchor never keeps units from the data.
               if (!newUnit.enabled) {
                  newUnit.resetUnits();
               }
               anchors.Add (newUnit);
               break;
            case RegionAnchorType.LootingPillage: //generic anchors
               RegionAnchor newAnchor = new RegionAnchor(region, anchType);
               newAnchor.fromDictionary(data, fromSave);
               anchors.Add(newAnchor);
               break;
            case RegionAnchorType.Information:
               RegionAnchor infoana = new RegionAnchorInformation(region);
               infoana.fromDictionary(data, fromSave);
               anchors.Add(infoana);
               break;


            case RegionAnchorType.NationFlag:
               RegionAnchorNationFlag newFlag = new RegionAnchorNationFlag (region);
               newFlag.fromDictionary (data, fromSave);
               anchors.Add (newFlag);
               break;
            case RegionAnchorType.Bombed:
               RegionAnchorBombed newBomb = new RegionAnchorBombed (region);
               newBomb.fromDictionary (data, fromSave);
               anchors.Add (newBomb);
               break;
            case RegionAnchorType.Production:
               RegionAnchorProduction newProd = new RegionAnchorProduction (region);
               newProd.fromDictionary (data, fromSave);
               anchors.Add (newProd);
               break;
            case RegionAnchorType.Structure:
               RegionAnchorStructure newStr = new RegionAnchorStructure (region);
               newStr.fromDictionary (data, fromSave);
               anchors.Add (newStr);
               break;
            case RegionAnchorType.Resource:
               RegionAnchorResource newRes = new RegionAnchorResource (region);
               newRes.fromDictionary (data, fromSave);
               anchors.Add (newRes);
               break;
            case RegionAnchorType.SupplySource:
               RegionAnchorSupply newSup = new RegionAnchorSupply (region);
               newSup.fromDictionary (data, fromSave);
               anchors.Add (newSup);
               break;
            case RegionAnchorType.BattleSymbol:
               RegionAnchorBattle newBat = new RegionAnchorBattle (region);
               newBat.fromDictionary (data, fromSave);
               anchors.Add (newBat);
               break;
         }
      }
      return true;
   }

   public override void updateIdModels(ScenarioController sc, bool fromSave) {
      int limit = count;
      for (int i = 0; i < limit; i++) {
         // Each anchor resolves its own ids before the sea-domain check.
         this[i].updateIdModels(sc);
         //sea regions can not hold a land main move domain anchor
         if (this[i].type == RegionAnchorType.UnitsStack &&
             region.domain == DomainType.Sea) {
            RegionAnchorUnit unit = this[i] as RegionAnchorUnit;
            // A sea region cannot hold a land main-move anchor. It is disabled and emptied rather
            // than removed, so the loop count stays valid.
            if (unit.mainMoveDomain == DomainType.Land) {
               unit.enabled = false;
               unit.resetUnits();
            }
         }



      }
   }
}
