/*
 * Keeps an on-screen debug text log that is shown or hidden by scaling. addLog appends each line,
 * coloured, to one growing Text; hideShow tweens the scroll view between zero and full scale and
 * flips the toggle button. visible is true only when the scroll view's scale is exactly one, so it
 * reads false while either tween is still running.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GUIDebugView : MonoBehaviour
{
    public Button showHideButton;
    public ScrollRect scrollView;
    public Text output;

    protected void Awake()
    {
        if (output == null) return;
        output.text = string.Empty;
        // A view that starts at full scale is hidden on Awake.
        if (visible)
            hideShow();
    }

    public void addLog(string log)
    {
        addLog(log, Color.white);
    }

    public void addLog(string log, Color color)
    {
        if (output == null) return;
        output.text += string.Format("\n{0}", TextUtil.toColor(log, color));
    }

    public void hideShow()
    {
        if (scrollView == null) return;
        if (visible)
            scrollView.transform.DOScale(Vector3.zero, 0.2f);
        else
            scrollView.transform.DOScale(Vector3.one, 0.2f);

        if (showHideButton == null) return;
        if (!visible)
            showHideButton.transform.DOScale(Vector3.one, 0.2f);
        else
            showHideButton.transform.DOScale(new Vector3(-1f, -1f, 0f), 0.2f);
    }

    public bool visible
    {
        get { return scrollView != null && scrollView.transform.localScale == Vector3.one; }
    }
}
