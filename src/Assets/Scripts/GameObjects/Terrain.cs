using System.Collections.Generic;

/// <summary>
/// Terrain to determine stacking limit. Airbases will have their own
/// terrain that blocks stacking.
/// </summary>
public class Terrain : CoreModel
{
    #region Variables

    /// <summary>
    /// Used for water terrain to alter map shader
    /// </summary>
    public bool useWaterShader;
    #endregion

    #region Properties

    /// <summary>
    /// Gets the maximum stacking limit for this terrain type.
    /// </summary>
    public int stackingLimit { get; protected set; }

    /// <summary>
    /// Gets the maximum stacking limit of air units for this terrain type.
    /// </summary>
    /// <remarks>
    /// A value of -1 means there is no stacking limit.
    /// </remarks>
    public int airStackingLimit { get; protected set; }

    /// <summary>
    /// Gets or sets the domain this terrain is found.
    /// </summary>
    public DomainType domain { get; set; }

    /// <summary>
    /// Gets or sets a filename for background image to use for battles.
    /// </summary>
    public string battleBackgroundImage { get; set; }

    /// <summary>
    /// Gets or sets the attack bonus modifier when in this terrain.
    /// </summary>
    public int attackModifier { get; set; }

    /// <summary>
    /// Gets or sets the defense bonus modifier when in this terrain.
    /// </summary>
    public int defenseModifier { get; set; }

    /// <summary>
    /// Gets or sets the attack bonus modifier when in this terrain.
    /// </summary>
    public int airToLandOrSeaModifier { get; set; }

    /// <summary>
    /// Gets or sets the moral modifier as a percentage.
    /// </summary>
    public int moralModifier { get; set; }

    /// <summary>
    /// Gets or sets the siege modifier as a percentage.
    /// </summary>
    public int siegeModifier { get; set; }

    /// <summary>
    /// Gets or sets the move cost for this terrain.
    /// </summary>
    public int moveCost { get; set; }

    /// <summary>
    /// Gets or sets the pursuit modifier as a percentage.
    /// </summary>
    public int pursuitModifier { get; set; }

    /// <summary>
    /// Gets or sets the exploration modifier as a percentage;
    /// </summary>
    public int explorationModifier { get; set; }

    /// <summary>
    /// Gets or sets the recon modifier como a porcentaje
    /// </summary>
    public int reconModifier { get; set; }

    /// <summary>
    /// Gets or sets the lack of supply modifier to forage troops in
    /// units per day.
    /// </summary>
    public int forage { get; set; }

    /// <summary>
    /// Gets or sets whether or not units may draw supply from this terrain.
    /// </summary>
    public bool allowSupply { get; set; }

    /// <summary>
    /// Gets or sets whether or not units may pursue into this terrain.
    /// </summary>
    public bool forbidPursuit { get; set; }

    /// <summary>
    /// Gets or sets whether or not units may attack through this terrain.
    /// </summary>
    public bool forbidBreakthrough { get; set; }

    /// <summary>
    /// Gets or sets whether or not this terrain type can allow superiority
    /// of cavalry units.
    /// </summary>
    public bool allowCavalerySuperiority { get; set; }

    /// <summary>
    /// Gets or sets whether or not this terrain type can allow superiority
    /// of missile units.
    /// </summary>
    public bool allowMissileSuperiority { get; set; }

    /// <summary>
    /// Gets or sets whether or not this terrain type can allow superiority
    /// of heavy units.
    /// </summary>
    public bool allowHeavySuperiority { get; set; }

    /// <summary>
    /// Gets or sets whether or not this terrain type can allow superiority
    /// of artillery units.
    /// </summary>
    public bool allowArtillerySuperiority { get; set; }

    /// <summary>
    /// Gets or sets the stamp image name.
    /// </summary>
    public string stamp { get; set; }

    /// <summary>
    /// Gets or sets the description of this terrain.
    /// </summary>
    public string description { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructs an instance of Terrain
    /// </summary>
    public Terrain()
        : this(System.Guid.NewGuid())
    { }

    /// <summary>
    /// Constructs an instance of Terrain
    /// </summary>
    public Terrain(System.Guid id)
        : base(id)
    {
        // -1 means no air stacking limit.
        airStackingLimit = -1;
        airToLandOrSeaModifier = 0;
        allowArtillerySuperiority = true;
        allowCavalerySuperiority = true;
        allowHeavySuperiority = true;
        allowMissileSuperiority = true;
        allowSupply = true;
        attackModifier = 0;
        defenseModifier = 0;
        description = string.Empty;
        domain = DomainType.None;
        explorationModifier = 0;
        forbidBreakthrough = false;
        forbidPursuit = false;
        forage = 0;
        moralModifier = 0;
        moveCost = 1;
        name = "Terrain";
        pursuitModifier = 0;
        reconModifier = 0;
        siegeModifier = 0;
        stackingLimit = SharedData.TerrainDefaultStackingLimit;
        useWaterShader = false;
    }
    #endregion

    #region Serialization Functions

    /// <summary>
    /// Gets a dictionary representation of this instance.
    /// </summary>
    public override Dictionary<string, object> toDictionary()
    {
        // Only what the base class writes is returned; none of the terrain-specific properties are
        // added here.
        return base.toDictionary();
    }

    /// <summary>
    /// Parses the given dictionary for values to load.
    /// </summary>
    /// <param name="parser">Dictionary to parse for values to
    /// load.</param>
    /// <param name="fromSave">Whether we should load alteration data.</param>
    /// <returns>True if any values are loaded, false
    /// otherwise.</returns>
    public override bool fromDictionary(
        Dictionary<string, object> parser,
        bool fromSave)
    {
        if (parser == null)
            return false;
        // The base fields are parsed first. Every property below uses its current value as the
        // fallback, so a missing key keeps the default or an earlier loaded value.
        base.fromDictionary(parser, fromSave);
        forbidBreakthrough =
            ParserUtil.GetBoolean(parser, "forbidBreakthrough",
                                  forbidBreakthrough);
        forbidPursuit = ParserUtil.GetBoolean(parser, "forbidPursuit",
                                              forbidPursuit);
        allowSupply = ParserUtil.GetBoolean(parser, "allowSupply",
                                            allowSupply);
        stackingLimit = ParserUtil.GetInt32(parser, "stackingLimit",
                                            stackingLimit);
        airStackingLimit = ParserUtil.GetInt32(parser, "airStackingLimit",
                                               airStackingLimit);
        // Some keys differ from the property names ("airToLandModifier", "moraleModifier",
        // "infoImage", "allow*Sup"). Renaming a property must not change its key.
        airToLandOrSeaModifier = 
            ParserUtil.GetInt32(parser, "airToLandModifier",
                                airToLandOrSeaModifier);
        attackModifier = ParserUtil.GetInt32(parser, "attackModifier",
                                             attackModifier);
        defenseModifier = ParserUtil.GetInt32(parser, "defenseModifier",
                                              defenseModifier);
        forage = ParserUtil.GetInt32(parser, "forage", forage);
        moralModifier = ParserUtil.GetInt32(parser, "moraleModifier",
                                            moralModifier);
        explorationModifier = 
            ParserUtil.GetInt32(parser, "explorationModifier",
                                explorationModifier);
        pursuitModifier = ParserUtil.GetInt32(parser, "pursuitModifier",
                                              pursuitModifier);
        reconModifier = ParserUtil.GetInt32(parser, "reconModifier",
                                            reconModifier);
        // The siege modifier is stored negated: a file value of 20 gives -20. The fallback is
        // negated too, so a missing key keeps the current value (-20 becomes 20, then -20 again).
        siegeModifier = -1 * ParserUtil.GetInt32(parser, "siegeModifier",
                                                 -1 * siegeModifier);
        moveCost = ParserUtil.GetInt32(parser, "moveCost", moveCost);
        // The current domain is passed both as the default string and as the fallback for parsing.
        domain = EnumTypes.str2EnumType<DomainType>(
            ParserUtil.GetString(parser, "domain", domain.ToString()),
            domain);
        battleBackgroundImage = ParserUtil.GetString(
            parser,
            "battleBackgroundImage",
            battleBackgroundImage);
        stamp = ParserUtil.GetString(parser, "infoImage", stamp);
        description = ParserUtil.GetString(parser, "description", description);
        allowArtillerySuperiority =
            ParserUtil.GetBoolean(parser, "allowArtillerySup",
                                  allowArtillerySuperiority);
        allowCavalerySuperiority =
            ParserUtil.GetBoolean(parser, "allowCavalerySup",
                                  allowCavalerySuperiority);
        allowMissileSuperiority =
            ParserUtil.GetBoolean(parser, "allowMissileSup",
                                  allowMissileSuperiority);
        allowHeavySuperiority =
            ParserUtil.GetBoolean(parser, "allowHeavySup",
                                  allowHeavySuperiority);
        useWaterShader = ParserUtil.GetBoolean(parser, "useWaterShader", useWaterShader);
        // This returns true for any non-null parser.
        return true;
    }
    #endregion
}
