/*
 * Spinning-gears wait indicator: while shown, the two gears turn in opposite directions without
 * end and the canvas group fades in and blocks raycasts. Hiding kills both tweens, resets the
 * gears to zero rotation and fades out. A repeated call with the current state does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WaitingGears : MonoBehaviour {
	public GameObject topGear;
	public GameObject bottomGear;
	public CanvasGroup canvasGroup;
	
    private Tweener topTweener;
    private Tweener bottomTweener;
    private bool showing;

    public void show() {
        show(true);
    }
    public void hide() {
        show(false);
    }
    public void show(bool state) {
        if (state == showing) { return; }
        showing = state;
        if (state) {
            // Each loop adds 30 degrees in 0.5 s, so 60 degrees per second; incremental loops with
            // -1 repeat keep adding forever.
            topTweener = topGear.transform.DORotate(new Vector3(0f, 0f, 30f), 0.5f, RotateMode.LocalAxisAdd)
						.SetEase(Ease.Linear)
						.SetLoops(-1, LoopType.Incremental);

            bottomTweener = bottomGear.transform.DORotate(new Vector3(0f, 0f, -30f), 0.5f, RotateMode.LocalAxisAdd)
						.SetEase(Ease.Linear)
						.SetLoops(-1, LoopType.Incremental);

			if (canvasGroup != null) {
				canvasGroup.blocksRaycasts = true;
				canvasGroup.DOFade(1f, SharedData.guiCommonFadeTime);
			}
        } else {
            if (topTweener != null) { topTweener.Kill(); }
            topTweener = null;

            topGear.transform.localEulerAngles = Vector3.zero;

            if (bottomTweener != null) { bottomTweener.Kill(); }
            bottomTweener = null;

            bottomGear.transform.localEulerAngles = Vector3.zero;

			if (canvasGroup != null) {
				canvasGroup.blocksRaycasts = false;
				canvasGroup.DOFade(0f, SharedData.guiCommonFadeTime);
			}
        }
    }
}
