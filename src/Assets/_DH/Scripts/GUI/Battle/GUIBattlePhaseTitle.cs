/*
 * Shows a phase title and optional description on a CanvasGroup overlay that fades in, stays for
 * showTitleDelay seconds, then fades out and calls onComplete. show kills any running fade, starts
 * a fresh fade-in and schedules hide through Invoke. Clicking the overlay, or pressing Return or
 * keypad Enter while it is interactable, cancels that schedule and hides at once. isHiding stops a
 * second request from restarting a fade-out already in progress, and endHiding makes the panel
 * invisible and non-interactive again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Awake reads the CanvasGroup without a null check, so this attribute keeps it present.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class GUIBattlePhaseTitle : MonoBehaviour, IPointerClickHandler
{
    //Exposed elements.
    public Text title;
    public Text description;
    public float fadeInTimeDelay = 0.4f;
    public float fadeOutTimeDelay = 0.2f;
    public float showTitleDelay = 2.5f;
    public CommonDelegates.VoidDelegate onComplete;

    //Private variables.
    protected Sequence tweenSequence;
    protected bool isHiding = false;
    protected CanvasGroup canvasGroup;

    //Get and store our canvas group - prepare our object for Awake.
    protected void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0f;
    }

    void Update()
    {
        // Keys are ignored while the debug console is open, outside a game, or while the panel is
        // hidden and so not interactable.
        if (GM.gameScene != null && !GM.gameScene.debugConsoleVisible())
        {
            if (MonoSingleton<GlobalManager>.Instance.inGame && canvasGroup.interactable)
            {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    // Cancelling the pending Invoke stops the timer from calling hide again after
                    // the skip.
                    CancelInvoke("hide");
                    if (!isHiding) hide();
                }
            }
        }
    }

    //Set the phase title to the specified boolean value.
    public void setVisible(bool state)
    {
        canvasGroup.alpha = state ? 1 : 0;
        canvasGroup.interactable = state;
        canvasGroup.blocksRaycasts = state;
    }

    //Show the phase title.
    public void show(string text, string desc = "", Color? c = null)
    {
        // A null colour falls back to white.
        Color color = (c == null ? Color.white : (Color)c);
        isHiding = false;
        if (title != null)
        {
            title.text = text;
            title.color = color;
        }
        if (description != null)
        {
            if (!TextUtil.isNullOrEmpty(desc))
            {
                description.text = desc;
                description.gameObject.SetActive(true);
            }
            else
                description.gameObject.SetActive(false);
        }

        if (UnityUtil.IsActiveAndPlaying(tweenSequence))
            tweenSequence.Kill(false);

        tweenSequence = DOTween.Sequence();
        tweenSequence.Append(canvasGroup.DOFade(1f, fadeInTimeDelay));

        setVisible(true);
        tweenSequence.Play();

        CancelInvoke("hide");
        Invoke("hide", showTitleDelay);
    }

    //Hide the phase title.
    protected void hide()
    {
        isHiding = true;
        // The old sequence is killed first so a running fade-in cannot fight the fade-out.
        UnityUtil.SecureKill(tweenSequence, false);

        tweenSequence = DOTween.Sequence();
        tweenSequence.Append(canvasGroup.DOFade(0f, fadeOutTimeDelay));
        tweenSequence.Play().OnComplete(endHiding);
    }

    //Hide this phase.
    protected void endHiding()
    {
        isHiding = false;
        setVisible(false);

        // onComplete is optional and runs only after the fade-out ends.
        if (onComplete != null)
            onComplete();
    }

    //Skip showing the title message.
    public void OnPointerClick(PointerEventData eventData)
    {
        CancelInvoke("hide");
        if (!isHiding) hide();
    }
}
