/// A label or symbol of some kind associated with a region.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps two positions per anchor, one relative to its region and one on the map, with selected,
/// enabled, default and free flags; subclasses override the position properties and the parser
/// methods.
/// </summary>
public class RegionAnchor : CoreModel
{
    /// <summary>
    /// Gets the type of the region anchor.
    /// </summary>
    /// <value>The type of the region anchor.</value>
    public RegionAnchorType type { get; protected set; }

    /// <summary>
    /// The region this anchor belongs to.
    /// </summary>
    public readonly Region region;

    protected Vector3 pRegionPosition  { get; set; }
    /// <summary>
    /// The base getter and setter just pass through the protected backing property; the virtual
    /// accessors let subclasses change how the value is read or stored.
    /// </summary>
    public virtual Vector3 regionPosition
    {
        get { return pRegionPosition; }
        set { pRegionPosition = value; }
    }

    protected Vector3 pMapPosition { get; set; }
    public virtual Vector3 mapPosition
    {
        get { return pMapPosition; }
        set { pMapPosition = value; }
    }
    
    public bool selected { get; set; }
    protected bool pEnabled;
    public bool enabled
    {
        get { return pEnabled; }
        set { pEnabled = value; }
    }
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="RegionAnchor"/> is default anchor.
    /// </summary>
    /// <value><c>true</c> if is default anchor; otherwise, <c>false</c>.</value>
    public bool isDefaultAnchor { get; set; }

    /// <value><c>true</c> if free; otherwise, <c>false</c>.</value>
    public bool free { get; set; }

    /// <summary>
    /// Leaves the type Undefined; unlike the public typed constructor it sets isDefaultAnchor
    /// explicitly.
    /// </summary>
    protected RegionAnchor(Region r)
    {
        this.region = r;
        this.type = RegionAnchorType.Undefined;
        this.enabled = true;
        this.selected = false;
        this.isDefaultAnchor = false;
        this.free = true;
    }
    public RegionAnchor(Region r, RegionAnchorType type)
    {
        this.region = r;
        this.type = type;
        this.enabled = true;
        this.selected = false;
        this.free = true;
    }
    /// <summary>
    /// Copies region, both positions, type, enabled and free from the source, but starts unselected
    /// and does not copy isDefaultAnchor.
    /// </summary>
    public RegionAnchor(RegionAnchor anchor):base(anchor)
    {
        this.region = anchor.region;
        this.regionPosition = anchor.regionPosition;
        this.mapPosition = anchor.mapPosition;
        this.type = anchor.type;
        this.enabled = anchor.enabled;
        this.selected = false;
        this.free = anchor.free;
    }

    public void setType(RegionAnchorType type)
    {
        this.type = type;
    }

    public virtual string toString()
    {
        return string.Format(@"Region Pos {0}, Map Pos {1}, Type {2}, Enabled {3}, Selected {4}", regionPosition.ToString(), mapPosition.ToString(), type.ToString(), enabled, selected);
    }

    #region I Parser

    /// <summary>
    /// Only regionPosition is saved, cut to x and y by the Vector2 cast, so mapPosition and z are
    /// lost. isDefaultAnchor is written only when true and type only when not Undefined.
    /// </summary>
    public override Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> output = base.toDictionary();
        output["enabled"] = enabled;
        if (isDefaultAnchor)
            output["isDefaultAnchor"] = isDefaultAnchor;
        output["position"] = ParserUtil.Vector2ToDict((Vector2)regionPosition);
        if (type != RegionAnchorType.Undefined)
            output["type"] = type.ToString();
        return output;
    }
    /// <summary>
    /// mapPosition is set to regionPosition on every load; type is not read back here, and enabled
    /// and isDefaultAnchor keep their current values when their keys are absent.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        base.fromDictionary(parser, fromSave);
        if (parser.ContainsKey("position"))
            regionPosition = parser.GetVector3("position", default(Vector3));
        mapPosition = regionPosition;
        enabled = parser.GetBoolean("enabled", enabled);
        isDefaultAnchor = parser.GetBoolean("isDefaultAnchor", isDefaultAnchor);
        return true;
       
    }
    public virtual void updateIdModels(ScenarioController sc)
    {
    }
    #endregion
}
