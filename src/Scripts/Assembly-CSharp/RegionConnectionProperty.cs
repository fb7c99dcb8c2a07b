/*
 * Holds no data: it serialises to an empty dictionary, accepts any input as parsed, and logs an
 * empty string.
 */
using System;
using System.Text;
using System.Collections.Generic;
public class RegionConnectionProperty
{
    #region Properties
    #endregion

    #region Accessors
    #endregion

    #region Methods
    public RegionConnectionProperty ()
    {
    }
    public Dictionary<String, object> toDictionary()
    {
        return new Dictionary<String, object>();
    }
    public bool fromDictionary(Dictionary<String, object> parser)
    {
        return true;
    }
    public virtual string log(string infos = "")
    {
        StringBuilder str = new StringBuilder ();
        return str.ToString ();
    }
    #endregion
}
