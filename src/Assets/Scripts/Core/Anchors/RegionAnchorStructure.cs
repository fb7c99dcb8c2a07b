using System.Collections.Generic;
using System.Runtime.CompilerServices;
/// <summary>
/// The structures anchor definer
/// </summary>
public class RegionAnchorStructure : RegionAnchor {

   /// <summary>
   /// Until updateIdModels runs, this may be a placeholder built only from a saved id.
   /// </summary>
   public Structure structure { get; set; }
   /// <summary>
   /// Creates a new anchor that is attached to a specific region
   /// </summary>
   /// <param name="r">The region to which the anchor is attached</param>
   public RegionAnchorStructure(Region r) :base(r, RegionAnchorType.Structure) {
   }

   /// <summary>
   /// Copy constructor. Creates a new instance of a NationFlagAnchor from and existing model
   /// </summary>
   /// <param name="anchor">The existing anchor to be used to fill this instance of the anchor</param>
   public RegionAnchorStructure (RegionAnchor anchor) : base(anchor) {
      // Only a structure anchor source provides a structure; with any other source it stays null.
      if (anchor is RegionAnchorStructure) {
         structure = ((RegionAnchorStructure)anchor).structure;
      }
   }

   /// <summary>
   /// Sets the stack for this anchor
   /// </summary>
   /// <param name="uc">The controller for this operation</param>
   /// <param name="stack">The stack to set</param>
   public void setStack (UnitController uc, UnitStack stack)
   {
      // Without a structure the call is silently ignored.
      if (structure == null)
         return;
      structure.SetStack(uc, stack);
   }
   /// <summary>
   /// Adds the given stack to the current collection of units in this anchor
   /// </summary>
   /// <param name="uc">The controller for this operation</param>
   /// <param name="stack">The stack to add</param>
   public void addStack(UnitController uc, UnitStack stack)
   {
      if (structure == null)
         return;
      structure.AddStack(uc,stack);
   }
   /// <summary>
   /// Removes the given stack from the current stack
   /// </summary>
   /// <param name="stack">The stack of units to remove</param>
   public void removeUnits(UnitStack stack)
   {
      if (structure == null)
         return;
      structure.RemoveStack(stack);
   }
   /// <summary>
   /// Checks if this anchor contains the given stack
   /// </summary>
   /// <param name="stack">The stack to check against this anchor</param>
   /// <returns>True if this anchor is holding all the units in the given
   /// stack</returns>
   public bool contains (UnitStack stack) {
      if (units == null)
         return false;
      return units.contains(stack);
   }

   /// <summary>
   /// Checks if this anchor contains the given unit
   /// </summary>
   /// <param name="unit">The unit to check</param>
   /// <returns>True if this anchor is holding the unit</returns>
   public bool contains(Unit unit) {
      if (units == null)
         return false;
      return units.contains(unit);
   }
   /// <summary>
   /// Gets the units currently held in this structure
   /// </summary>
   public UnitStack units {
      // With no structure this returns a new empty stack on every call, so changes made to it are
      // not kept.
      get {
         if (structure != null)
            return structure.ToStack;
         return new UnitStack();
      }
   }

   /// <summary>
   /// The dictionary serialization method.
   /// The dictionary must be serializable with the Parser, so lists and
   /// dictionaries are ok but always check for null
   /// </summary>
   /// <returns>The dictionary containing the serializated model</returns>
   public override Dictionary<string, object> toDictionary() {
      Dictionary<string, object> result = base.toDictionary();
      // Only the id is written; the structure's own data is not part of the anchor.
      if (structure != null) {
         //only save the id for now
         result["structureId"] = structure.id.ToString();
      }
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
      base.fromDictionary(parser, fromSave);
      // A disabled anchor reads no id and keeps its current structure. Otherwise a placeholder
      // holding only the id is built, using Guid.Empty when the key is missing.
      if (!enabled) {
         return true;
      }
      //parse the id only
      //post parsing step will replace it
      structure = new Structure(ParserUtil.GetGuid(parser, "structureId", System.Guid.Empty));
      return true;
   }

   public override void updateIdModels(ScenarioController sc) {
      // Resolving by id replaces the placeholder with the scenario's own instance.
      if (structure != null) {
         //sc.Structures returns null if the id is not found
         //-> removes broken links
         structure = sc.Structures[structure.id];
      }
   }
}
