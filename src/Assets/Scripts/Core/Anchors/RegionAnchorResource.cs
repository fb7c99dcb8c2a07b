using System.Collections.Generic;
/// <summary>
/// The resources/geo pollitical victory definer
/// </summary>
public class RegionAnchorResource : RegionAnchor {

   /// <summary>
   /// The number of victory points that this anchor's region is worth
   /// </summary>
   public int victoryPoints { get; protected set; }

   /// <summary>
   /// The amount of treasury this region gives
   /// </summary>
   public int treasury { get; protected set; }
   /// <summary>
   /// Creates a new anchor that is attached to a specific region
   /// </summary>
   /// <param name="r">The region to which the anchor is attached</param>
   public RegionAnchorResource(Region r) : base(r, RegionAnchorType.Resource) {}

   /// <summary>
   /// Copy constructor. Creates a new instance of a NationFlagAnchor from and existing model
   /// </summary>
   /// <param name="anchor">The existing anchor to be used to fill this instance of the anchor</param>
   public RegionAnchorResource (RegionAnchor anchor) : base(anchor) { }

   /// <summary>
   /// The dictionary serialization method.
   /// The dictionary must be serializable with the Parser, so lists and
   /// dictionaries are ok but always check for null
   /// </summary>
   /// <returns>The dictionary containing the serializated model</returns>
   public override Dictionary<string, object> toDictionary () {
      Dictionary<string, object> result = base.toDictionary();
      // Zero values are not written. On load a missing key keeps the value already held, which is
      // 0 on a new anchor, so zero round-trips as absent.
      if (treasury != 0) {
         result["resourceTreasury"] = treasury;
      }
      if (victoryPoints != 0) {
         result["resourceVP"] = victoryPoints;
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
   public override bool fromDictionary (Dictionary<string, object> parser, bool fromSave) {
      // The base result is ignored, so this override always returns true.
      base.fromDictionary (parser, fromSave);
      // Each value keeps its current setting when its key is absent.
      treasury = ParserUtil.GetInt32(parser, "resourceTreasury", treasury);
      victoryPoints = ParserUtil.GetInt32(parser, "resourceVP", victoryPoints);
      return true;
   }
}
