using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
/// <summary>
/// The production constructions definer
/// </summary>
public class RegionAnchorProduction : RegionAnchor 
{

   /// <summary>
   /// The stack of units currently produced here
   /// </summary>
   public UnitStack unitsInProduction { get; protected set; }

   /// <summary>
   /// The list of allowed production units
   /// </summary>
   public UnitStack allowedProductionUnits { get; protected set; }

   /// <summary>
   /// Creates a new anchor that is attached to a specific region
   /// </summary>
   /// <param name="r">The region to which the anchor is attached</param>
   public RegionAnchorProduction(Region r) :base(r, RegionAnchorType.Production) {}

   /// <summary>
   /// Copy constructor. Creates a new instance of a NationFlagAnchor from and existing model
   /// </summary>
   /// <param name="anchor">The existing anchor to be used to fill this instance of the anchor</param>
   public RegionAnchorProduction(RegionAnchor anchor) : base(anchor) {
      RegionAnchorProduction production = anchor as RegionAnchorProduction;
      if (production != null) {
         allowedProductionUnits = production.allowedProductionUnits;
         unitsInProduction = production.unitsInProduction;
      }
   }

   /// <summary>
   /// Checks if the given unit is included in the list of allowed units
   /// </summary>
   /// <param name="unit">The unit to check in the productible list</param>
   /// <returns>True if the unit is productible</returns>
   public bool canProduce(Unit unit)
   {
      // A null unit is never producible.
      if (unit == null) return false;
      // Units flagged to produce everywhere pass without consulting this anchor's list, so they
      // never need to be in it.
      if (unit.ProduceEverywhere) return true;
      if (allowedProductionUnits == null) return false;
      return (allowedProductionUnits.contains(unit));
   }
   /// <summary>
   /// Adds the unit to the list of allowed productions
   /// </summary>
   /// <param name="unit">The unit to add to the list</param>
   public void addProductible(Unit unit) 
   {
      // Null and produce-everywhere units are never stored. This matches canProduce, which answers
      // for the latter without the list.
      if (unit == null || unit.ProduceEverywhere) return;
      if (allowedProductionUnits == null) 
         allowedProductionUnits = new UnitStack();
      allowedProductionUnits.addUnit(unit);
   }
   /// <summary>
   /// Appends the given stack to the currently allowed production list
   /// </summary>
   /// <param name="units">The units to add</param>
   public void addProductible(UnitStack units)
   {
         // The list is created on first add, so it stays null until something is allowed.
         if (allowedProductionUnits == null)
            allowedProductionUnits = new UnitStack();
      allowedProductionUnits.AddStack(units);
   }

   /// <summary>
   /// Removes the unit from this construction productible's list
   /// </summary>
   /// <param name="unit">The unit to be removed</param>
   /// <returns>True if the unit was removed succesfully</returns>
   public bool removeProductible(Unit unit) {
      // Produce-everywhere units are never in the list, so removing one reports false.
      if ((unit == null) || unit.ProduceEverywhere || allowedProductionUnits == null)
         return false;
      return allowedProductionUnits.remove(unit);
   }

   /// <summary>
   /// Removes all units found in the given stack from this construction productible's list
   /// </summary>
   /// <param name="units">The unit to be removed</param>
   public void removeProductible(UnitStack units)
   {
      if (units == null || allowedProductionUnits == null) return;
      // The results of the single removals are discarded; units not in the list are passed over
      // silently.
      for (int i = 0; i < units.count;i++)
      {
         removeProductible(units[i]);
      }
   }
   /// <summary>
   /// Checks if the unit is in production in this construction
   /// </summary>
   /// <param name="unit">The unit to check for production</param>
   /// <returns>The the unit is in the production stack</returns>
   public bool isProduced(Unit unit) {
      // A null queue means nothing has been queued yet.
      if (unitsInProduction == null) return false;
      return unitsInProduction.contains(unit);
   }

   /// <summary>
   /// Adds the given stack to the production queue at the end of the stack
   /// </summary>
   /// <param name="stack">The units to be added to the queue</param>
   public void addProduction(UnitStack stack)
   {
      if (unitsInProduction == null) unitsInProduction = new UnitStack();
      unitsInProduction.AddStack(stack);
   }

   /// <summary>
   /// Add the given unit at the end of the production queue
   /// </summary>
   /// <param name="unit">the unit to be added</param>
   public void addProduction(Unit unit) {
      if (unitsInProduction == null) unitsInProduction = new UnitStack();
      unitsInProduction.addUnit(unit);
   }
   /// <summary>
   /// Removes the unit from the production queue
   /// </summary>
   /// <param name="unit">The unit to remove</param>
   /// <returns>True if the unit was removed</returns>
   public bool removeProduction(Unit unit) {
      if (unitsInProduction == null) return false;
      return unitsInProduction.remove(unit);
   }
   /// <summary>
   /// Empties the units in production and disables this construction model
   /// </summary>
   public void reset() {
      // The queue object is kept and emptied, not dropped. The anchor is disabled even when
      // nothing was queued.
      if (unitsInProduction != null) {
         unitsInProduction.clear();
      }
      enabled = false;
   }
   /// <summary>
   /// Returns the unit in production count
   /// </summary>
   /// <returns>The number of units in production</returns>
   public int unitCount() {
      return unitsInProduction != null ? unitsInProduction.count : 0;
   }

   /// <summary>
   /// The dictionary serialization method.
   /// The dictionary must be serializable with the Parser, so lists and
   /// dictionaries are ok but always check for null
   /// </summary>
   /// <returns>The dictionary containing the serializated model</returns>
   public override Dictionary<string, object> toDictionary() {
      Dictionary<string, object> result = base.toDictionary();

      // Empty stacks are omitted, so a later load without these keys keeps whatever stacks the
      // anchor already had.
      if (!Util.isNullOrEmpty(allowedProductionUnits)) {
         result["unitProduction"] = allowedProductionUnits.toList();
      }

      if (!Util.isNullOrEmpty(unitsInProduction)) {
         result["unitInProduction"] = unitsInProduction.toList();
      }
      // enabled is always written, even when both stacks are omitted.
      result["enabled"] = enabled;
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
      // A failed base parse stops here, before any production data is read.
      if (!base.fromDictionary(parser, fromSave)) {
         return false;
      }

      if (parser.ContainsKey("unitProduction")) {
         if (allowedProductionUnits == null)
            allowedProductionUnits = new UnitStack();
         
         // Saved ids may name unit sets. They are expanded into member unit ids before the allowed
         // list is filled, so the loaded list can be longer than the saved one.
         List<System.Guid> allIds = 
         ParserUtil.GetGuidList(parser, "unitProduction", null);
         //expand any contained units-set
         allIds = GM.sc.UnitSets.expand(allIds);
         allowedProductionUnits.fromList(allIds);
      }

      if (parser.ContainsKey("unitInProduction")) {
         if (unitsInProduction == null)
            unitsInProduction = new UnitStack();
         // The queue is filled from the raw list; a value that is not a list arrives here as null.
         unitsInProduction.fromList(parser["unitInProduction"] as List<object>);
      }
      
      return true;
   }


   public override void updateIdModels(ScenarioController sc) {
      base.updateIdModels(sc);
      // The queue is rebuilt from the scenario's unit instances, looked up by id. Ids the scenario
      // cannot resolve are dropped, so the count can shrink.
      if (unitsInProduction) {
         UnitStack repl = new UnitStack();
         
         int limit = unitsInProduction.count;
         Unit r;
         for (int i = 0; i < limit; i++) {
            r = sc.Units[unitsInProduction[i].id];
            if (r != null) {
               repl.addUnit(r);
            }
         }
         unitsInProduction = repl;
      }
      // The allowed list resolves its own ids in place.
      if (allowedProductionUnits != null) {
         allowedProductionUnits.updateIdModels(sc);
      }
   }
}
