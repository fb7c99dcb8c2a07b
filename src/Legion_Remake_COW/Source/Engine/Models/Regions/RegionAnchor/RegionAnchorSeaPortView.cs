/// <summary>
/// Adds nothing to RegionAnchorView and uses its behavior unchanged.
/// </summary>
public class RegionAnchorSeaPortView : RegionAnchorView
{
    #region Methods
    
    #endregion
}
