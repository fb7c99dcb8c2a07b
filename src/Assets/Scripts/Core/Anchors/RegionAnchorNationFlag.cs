using System.Collections.Generic;
/// <summary>
/// The nation anchor
/// </summary>
public class RegionAnchorNationFlag : RegionAnchor {

   /// <summary>
   /// The flag property for this anchor
   /// </summary>
   public string flag { get; set; }

   /// <summary>
   /// Creates a new anchor that is attached to a specific region
   /// </summary>
   /// <param name="r">The region to which the anchor is attached</param>
   public RegionAnchorNationFlag(Region r) :base(r, RegionAnchorType.NationFlag) {
   }

   /// <summary>
   /// Copy constructor. Creates a new instance of a NationFlagAnchor from and existing model
   /// </summary>
   /// <param name="anchor">The existing anchor to be used to fill this instance of the anchor</param>
   public RegionAnchorNationFlag (RegionAnchor anchor) : base(anchor) {
      // Only a flag anchor has a flag to copy; any other source leaves flag null.
      if (anchor is RegionAnchorNationFlag) {
         flag = ((RegionAnchorNationFlag)anchor).flag;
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
      // A null flag is left out of the dictionary instead of being written as null.
      if (flag != null) {
         result["flagImage"] = flag;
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
      // The base result is ignored, so this override always returns true.
      base.fromDictionary(parser, fromSave);
      // Without the key the current flag is kept, so a reload never clears a flag that is already
      // set.
      if (parser.ContainsKey("flagImage")) {
         flag = ParserUtil.GetPath(parser, "flagImage", "");
      }
      return true;
   }


   public override void updateIdModels(ScenarioController sc) {
      //do nothing the anchor has no references
   }
}
