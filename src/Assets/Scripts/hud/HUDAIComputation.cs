/*
 * Shows a busy indicator while GlobalManager.Instance.aiIsComputing is true. show(true) starts two
 * counter-rotating gear tweens and activates the object with its canvas still transparent. Update
 * mirrors the value given to setProgress, fades in only after 0.5 s so short computations stay
 * invisible, and when computing stops hides everything and runs the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using DG.Tweening;

public class HUDAIComputation : MonoBehaviour 
{
	public GameObject topGear;
	public GameObject bottomGear;
    public CanvasGroup canvasGroup;
    public Slider progressBar;

    float elapsedTimeBeforeShowing = 0.5f;

    Action onCloseCallback;

    Tweener topTweener;
    Tweener bottomTweener;

    float startTime;
    float progressValue;
    bool  showing;

	public void show(bool state, Action onComputationOverCallback)
	{
        onCloseCallback = onComputationOverCallback;    

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 0f;
            canvasGroup.blocksRaycasts = false;
        }

        showing = false;

        if (state)
		{
            startTime = Time.time;

            // Each loop adds 30 degrees over 0.5 s with linear, incremental loops, so the gears
            // spin steadily at 60 degrees per second until killed.
            topTweener = topGear.transform.DORotate(new Vector3(0f, 0f, 30f), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
			bottomTweener = bottomGear.transform.DORotate(new Vector3(0f, 0f, -30f), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
		}
		else
		{
			topTweener?.Kill();
			topTweener = null;
			topGear.transform.localEulerAngles = Vector3.zero;

			bottomTweener?.Kill();
			bottomTweener = null;
			bottomGear.transform.localEulerAngles = Vector3.zero;
		}

		progressBar.value = 0;

		gameObject.SetActive(state);
	}

    #region monobehaviour
    void OnEnable()
	{
        progressBar.value = 0;
    }

	void Update()
	{
        progressBar.value = progressValue;

        if (!GlobalManager.Instance.aiIsComputing)
        {
            // Copied first because show(false, null) overwrites onCloseCallback with null and
            // deactivates this object.
            Action callBack = onCloseCallback;

            show(false, null);

            if (callBack != null)
                callBack();
        }
        else
        {
            if (!showing)
            {
                if (Time.time - startTime > elapsedTimeBeforeShowing)
                {
                    if (canvasGroup != null)
                    {
                        showing = true;
                        canvasGroup.DOFade(1f, 0.2f);
                        canvasGroup.blocksRaycasts = true;
                    }
                }
            }
        }
    }

    public void setProgress(float value)
    {
        progressValue = value;
    }

    #endregion
}
