/*
 * Plays a short pulse on a Text by tweening its scale to 1.1 and back. animate is ignored while
 * UnityUtil.IsActiveAndPlaying reports the last pulse as running.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GUITextAnimation : MonoBehaviour
{
    public Text text;
    public int loops = 2;
    public float animDuration = 0.15f;

    private Tweener tweener;

    public void animate()
    {
        if(text != null && !UnityUtil.IsActiveAndPlaying(tweener))
        {
            // With the default 2 yoyo loops, the text grows over 0.15 s and shrinks back to its
            // starting scale over another 0.15 s.
            tweener = text.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), animDuration).SetLoops(loops, LoopType.Yoyo);
        }
    }
}
