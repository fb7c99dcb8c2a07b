using System;
using System.Collections.Generic;

/**
 * A variant of a region that has a custom texture, since the
 * original has changed.
 */
public class RegionVariant
{
    #region PROPERTIES
    /**
     * The ID of the new variant terrain type.
     */
    public Guid terrainId {
        get;
        protected set;
    }

    /**
     * The variant of the terrain type.
     */
    public int variantNumber {
        get;
        protected set;
    }
    #endregion

    #region CONSTRUCTORS
    /**
     * The default constructor. Set the Guid to an empty one.
     */
    public RegionVariant()
    {
        terrainId = Guid.Empty;
        variantNumber = 0;
    }
    #endregion

    #region XML to CLASS

    /// <summary>
    /// Returns false and leaves both fields unchanged when the dictionary is null or empty.
    /// </summary>
    public bool fromDictionary(Dictionary<string, object> dict)
    {
        if (dict.isNullOrEmpty()) return false;

        // id
        terrainId = dict.GetGuid("terrainId", terrainId);

        variantNumber = dict.GetInt32("variantNumber", variantNumber);
        return true;
    }
    #endregion
}
