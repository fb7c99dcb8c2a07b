/*
 * Shows a side's panic count, with a short scale pop whenever the number changes and a looping
 * fade highlight on its icon. The counter starts at 0 in the shared panic colour. set keeps the
 * current tween whenever changeValue reports nothing new, and higlight turns the pulsing icon on
 * or off through a kept tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GUIBattleHUDPanic : MonoBehaviour
{
    public Text value = null;
    public Image highlightIcon = null;

    protected float textScale = 1.5f;
    protected float textScaleDuration = 0.1f;

    protected float textHighlightDuration = 0.6f;

    #region Private & Protected

    protected Tweener tweener = null;
    protected Tweener highlightTweener = null;

    #endregion

    #region MonoBehaviour

    protected void Awake()
    {
        if (highlightIcon != null)
        {
            highlightIcon.color = new Color(1, 1, 1, 0);
        }
        if (value != null)
        {
            // changeValue parses this text, so it must always hold an integer.
            value.text = "0";
            value.color = SharedData.battleHUDPanicColor;
        }
    }

    #endregion

    public void set(int count, bool withAnim = true)
    {
        // changeValue returns null when the value is unchanged or no text is assigned. The ?? then
        // keeps the current tween, so a running pop is still tracked.
        tweener = changeValue(value, count, withAnim, tweener) ?? tweener;
    }
    public void higlight(bool state = true)
    {
        highlightTweener = highlight(highlightIcon, state, highlightTweener);
    }

    #region Private & Protected

    protected Tweener highlight(Image imageHL, bool state, Tweener tweener)
    {
        // A running highlight is reset to transparent and killed before it restarts, so calls
        // never stack two loops. Passing false only clears it.
        if (UnityUtil.IsActiveAndPlaying(tweener) == true || state == false)
        {
            imageHL.color = new Color(1, 1, 1, 0);
            tweener.Kill(true);
            if (state == false)
            {
                return null;
            }
        }

        tweener = DOTweenModuleUI.DOFade(imageHL, 1, textHighlightDuration).SetLoops(-1, LoopType.Yoyo);
        return tweener;
    }
    protected Tweener changeValue(Text value, int newValue, bool withAnim, Tweener tweener)
    {
        if (value == null || int.Parse(value.text) == newValue)
        {
            return null;
        }
        value.text = newValue.ToString();
        if (withAnim == true)
        {
            if (UnityUtil.IsActiveAndPlaying(tweener) == true)
            {
                value.transform.localScale = Vector3.one;
                tweener.Kill(false);
            }
            // Scales up to 1.5 over 0.1 s and back once (two yoyo loops), so the text ends at its
            // normal size.
            tweener = value.transform.DOScale(new Vector3(textScale, textScale, 1), textScaleDuration).SetLoops(2, LoopType.Yoyo);
        }
        return tweener;
    }

    #endregion
}
