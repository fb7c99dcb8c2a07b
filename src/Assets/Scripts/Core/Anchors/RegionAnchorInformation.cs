using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple region anchor to hold additional information 
/// and exposes extra properties.
/// 
/// It stores the path to an image resource that is shown in the information
/// panel when the object is hoovered over
/// </summary>
public class RegionAnchorInformation : RegionAnchor {

    /// <summary>
    /// Gets the path to the icon image resource to be served for this anchors
    /// </summary>
    public string iconPath { get; protected set; }

    /// <summary>
    /// Gets the paht to the alias used to build the tooltips
    /// </summary>
    public string tooltipAlias { get; protected set; }

    /// <summary>
    /// Creates a new anchor that is attached to a specific region
    /// </summary>
    /// <param name="r">The region to which the anchor is attached</param>
    public RegionAnchorInformation(Region r) :base(r, RegionAnchorType.Information) {
        // Initialised to empty strings so a new anchor never holds null values. The copy
        // constructor does not do this, so copying from a non-information anchor leaves both null.
        iconPath = string.Empty;
        tooltipAlias = string.Empty;
    }

    /// <summary>
    /// Copy constructor. Creates a new instance of a NationFlagAnchor from and existing model
    /// </summary>
    /// <param name="anchor">The existing anchor to be used to fill this instance of the anchor</param>
    public RegionAnchorInformation(RegionAnchor anchor) : base(anchor) {
        // Only an information anchor carries these values; any other source gives just the base
        // fields.
        RegionAnchorInformation ra   = anchor as RegionAnchorInformation;
        if (ra != null) {
            iconPath      = ra.iconPath;
            tooltipAlias  = ra.tooltipAlias;
        }
    }

    /// <summary>
    /// The dictionary deserialization method.
    /// The parser's values type match the data serialization
    /// done by the toDictionary method.
    /// This method will ALWAYS use the parser's data value types
    /// if they differ from the one serialized
    /// </summary>
    /// <param name="parser">The dictionary containing the data</param>
    /// <param name="fromSave">True if the model is being deserialized from a save file</param>
    /// <returns>True if the model was deserialized successfully</returns>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {

        // The base result is ignored, so this override always reports success.
        base.fromDictionary(parser, fromSave);
        // Missing keys keep the current values, so a partial dictionary overwrites only what it
        // names.
        iconPath     = ParserUtil.GetPath(parser, "infoImage", iconPath);
        tooltipAlias = ParserUtil.GetString(parser, "infoAlias", tooltipAlias);
        return true;
    }
}
