/*
 * Two-state sort toggle for the purchase list: each click calls the sort delegate for the state it
 * is in, loads the matching icon and flips the state.
 */
using UnityEngine.UI;

public class PurchaseNationDomainSortActionButton : UnitActionButton
{
    public CommonDelegates.VoidDelegate onClickSortNation;
    public CommonDelegates.VoidDelegate onClickSortDomain;

    /// <summary>
    /// Starts true, so the first click sorts by domain.
    /// </summary>
    protected bool pSortByNation = true;

    public void onClick()
    {
        string path = string.Empty;

        if (pSortByNation)
        {
            path   = PathGameData.ActionButtonImageSortUnitType;
            if (onClickSortDomain != null)
            {
                onClickSortDomain();
            }
        }
        else
        {
            path = PathGameData.ActionButtonImageSortNation;
            if (onClickSortNation != null)
            {
                onClickSortNation();
            }
        }

        // Flipped after the call, so the next click takes the other branch.
        pSortByNation = !pSortByNation;

        pRawImage.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true, false);
    }
}
