/*
 * Shows or hides a dialog by fading its CanvasGroup with DOTween and swapping which of the min and
 * max buttons is visible. The minimized flag makes a repeated call return at once. The single
 * tweener field lets a new fade cancel one that is still running.
 */
using UnityEngine;

using DG.Tweening;

public class BattleRangeSelectionDialog : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    public GameObject maxButton;

    public GameObject minButton;

    private Tweener tweener;

    private bool minimized;

    public void minimize()
    {
        if(minimized)
        {
            return;
        }

        minimized = true;

        minButton?.SetActive(false);

        maxButton?.SetActive(true);

        // Stops a fade left by the opposite call without jumping to its end value, so the new fade
        // starts from the current alpha.
        if(tweener.IsActiveAndPlaying())
        {
            tweener.Kill(false);
            tweener = null;
        }

        if(canvasGroup != null)
        {
            tweener = canvasGroup.DOFade(0f,SharedData.guiCommonFadeTime);
            // Interactivity changes at once, while the alpha only reaches 0 at the end of the
            // fade.
            canvasGroup.interactable = false;
        }

    }

    public void maximize()
    {
        if(!minimized)
        {
            return;
        }

        minimized = false;

        minButton?.SetActive(true);

        maxButton?.SetActive(false);

        if(tweener.IsActiveAndPlaying())
        {
            tweener.Kill(false);
            tweener = null;
        }

        if(canvasGroup != null)
        {
            tweener = canvasGroup.DOFade(1f,SharedData.guiCommonFadeTime);
            canvasGroup.interactable = true;
        }
    }


}
