using System.Collections.Generic;
/// <summary>
/// The class for supply anchors
/// </summary>
public class RegionAnchorSupply : RegionAnchor
{
    /// <summary>
    /// The list of sides that are allowed to use this as supply source
    /// </summary>
    public List<NationSide> allowedSides { get; protected set; }

    /// <summary>
    /// Creates a new anchor that is attached to a specific region
    /// </summary>
    /// <param name="r">The region to which the anchor is attached</param>
    public RegionAnchorSupply(Region r) : base(r, RegionAnchorType.SupplySource) { }
    /// <summary>
    /// Copy constructor. Creates a new instance of a NationFlagAnchor from and existing model
    /// </summary>
    /// <param name="anchor">The existing anchor to be used to fill this instance of the anchor</param>
    public RegionAnchorSupply (RegionAnchor anchor) : base(anchor) {
        // The list is duplicated, so later edits to either anchor's sides do not reach the other.
        RegionAnchorSupply supply = anchor as RegionAnchorSupply;
        if (supply != null && supply.allowedSides != null) {
            allowedSides = new List<NationSide>(supply.allowedSides);
        }
    }
    
    /// <summary>
    /// Adds the given side to the list of allowed provider for this anchor
    /// </summary>
    /// <param name="side">The side to add</param>
    public void addAllowedSide(NationSide side) {
        if (allowedSides == null) {
            allowedSides = new List<NationSide>();
        }
        // Duplicates are refused, so each side appears at most once, as judged by List.Contains.
        if (allowedSides.Contains(side)) {
            return;
        }
        allowedSides.Add(side);
    }
    /// <summary>
    /// Removes the given side from the list of allowed provider for this anchor
    /// </summary>
    /// <param name="side">The side to remove</param>
    /// <returns>True if the side was successfully removed</returns>
    public bool removeAllowedSide(NationSide side) {
        // A null list means no side has been allowed yet.
        if (allowedSides == null) {
            return false;
        }
        return allowedSides.Remove(side);
    }
    /// <summary>
    /// Checks if the given side is included in the list of allowed providers
    /// </summary>
    /// <param name="side">The side to check</param>
    /// <returns>true if the side is included</returns>
    public bool isAllowed(NationSide side) {
        // With no list no side is allowed, the same as with an empty list.
        if (allowedSides == null) {
            return false;
        }
        return allowedSides.Contains(side);

    }

   /// <summary>
   /// The dictionary serialization method.
   /// The dictionary must be serializable with the Parser, so lists and
   /// dictionaries are ok but always check for null
   /// </summary>
   /// <returns>The dictionary containing the serializated model</returns>
   public override Dictionary<string, object> toDictionary() {
      Dictionary<string, object> result = base.toDictionary();

      // Sides are saved as id strings; a null or empty list writes no key.
      if (!ListUtil.isNullOrEmpty(allowedSides)) {
         List<string> ids = new List<string>(allowedSides.Count);
         for (int i = 0,limit = allowedSides.Count; i < limit; i++) {
            ids.Add(allowedSides[i].id.ToString());
         }
         result["suppliedSides"] = ids;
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
      if (!base.fromDictionary(parser, fromSave)) {
         return false;
      }
      // Without the key, the sides already held are kept.
      if (!parser.ContainsKey("suppliedSides")) {
         return true;//it s up to the anchor base class to determine if its empty
      }

      // A non-list value reads as no entries. Entries are added to the current list instead of
      // replacing it.
      List<object> suppliedSides = parser["suppliedSides"] as List<object>;
      int n = suppliedSides == null ? 0 : suppliedSides.Count;
      System.Guid idTemp;
      string strTemp;
      for (int i = 0; i < n;i++)
      {
         // Entries that are not strings, or not valid Guids, are skipped silently.
         strTemp = suppliedSides[i] as string;
         if (strTemp != null)
         {
            if (System.Guid.TryParse(strTemp, out idTemp)){
               // These sides hold only an id until updateIdModels resolves them.
               addAllowedSide(new NationSide(idTemp));
            }
         }
      }

      return true;
   }


    public override void updateIdModels(ScenarioController sc)
    {
        if (allowedSides != null)
        {
            for (int i = 0; i < allowedSides.Count; i++)
            {
                // Ids that do not resolve become null here and are removed afterwards, so the list
                // ends up holding only scenario sides.
                allowedSides[i] = sc.NationSides[allowedSides[i].id];
            }
            allowedSides.RemoveAll(e => e == null);
        }


    }
}
