using UnityEngine.UI;

public class PurchasePriceSortActionButton : UnitActionButton
{
    /// <summary>
    /// Delegates called on alternate clicks; a null delegate is skipped, but the icon and state
    /// still change.
    /// </summary>
    public CommonDelegates.VoidDelegate onClickFirstCheaper;
    public CommonDelegates.VoidDelegate onClickLastCheaper;

    /// <summary>
    /// Starts true, so the first click calls onClickLastCheaper and loads the "cheaper last" icon.
    /// </summary>
    protected bool pFirstCheaper = true;

    public void onClick()
    {
        string path = string.Empty;

        if (pFirstCheaper)
        {
            path = PathGameData.ActionButtonImageSortCheaperLast;
            if (onClickLastCheaper != null)
            {
                onClickLastCheaper();
            }
        }
        else
        {
            path = PathGameData.ActionButtonImageSortCheaperFirst;
            if (onClickFirstCheaper != null)
            {
                onClickFirstCheaper();
            }
        }

        // Flipped after the call, so clicks alternate between the two delegates.
        pFirstCheaper = !pFirstCheaper;

        pRawImage.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true, false);
    }
}
