/*
 * Full-screen title overlay for siege rounds and results. show fades it in and schedules hide
 * after showTitleDelay seconds, while Enter or a click hides it earlier. hide fades it out, and
 * endHiding makes it invisible and fires onComplete. isHiding stops a second hide from starting
 * while a fade-out runs, and any running tween is killed before a new one starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class GUISiegeRoundTitle : MonoBehaviour, IPointerClickHandler {
  public Text roundText;

  public Text descText;

  public RawImage background;

  public GameObject roundTitleRoot;

  public float fadeInTimeDelay = 0.4f;

  public float fadeOutTimeDelay = 0.2f;

  public float showTitleDelay = 1.5f;

  public CommonDelegates.VoidDelegate onComplete;

  protected Sequence tweenSequence;

  protected bool isHiding;

  protected CanvasGroup pCG;

  /// <summary>
  /// The CanvasGroup is cached before setVisible, because setVisible writes to it.
  /// </summary>
  protected void Awake() {
    pCG = GetComponent<CanvasGroup>();
    setVisible(false);
  }

  void Update() {
    if (GM.gameScene == null) {
      return;
    }
    // Enter is ignored while the debug console is open or outside a game, so typing there does not
    // close the title.
    if (GM.gameScene.debugConsoleVisible()) {
      return;
    }
    if (!GlobalManager.Instance.inGame) {
      return;
    }

    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
      // Any pending timed hide is cancelled first. Then a hide starts only if the title is shown
      // and not already fading out.
      CancelInvoke("hide");
      if (!isHiding && pCG.interactable) {
        hide();
      }
    }
  }

  public void setVisible(bool state) {
    pCG.interactable = state;
    pCG.blocksRaycasts = state;
    pCG.alpha = state ? 1f : 0f;
  }

  public void showRoundPhase(string text, string desc) {
    string background = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.imageBattle);
    show(text, desc, background, Color.white);
  }

  public void showSiegeResult(string endMesg, string desc, bool won = true) {
    string background = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.imageBattle);
    // The result text is wrapped in a lime tag when won and a red tag otherwise.
    show(string.Format("<color={0}>{1}</color>", won ? "lime" : "red", endMesg), desc, background, Color.yellow);
  }

  protected void show(string text, string desc, string background, Color color) {
    isHiding = false;

    if (roundText != null) {
      roundText.text = text;
      roundText.color = color;
    }

    if (descText != null) {
      if (!TextUtil.isNullOrEmpty(desc)) {
        descText.text = desc;
        descText.gameObject.SetActive(true);
      } else {
        descText.gameObject.SetActive(false);
      }
    }

    if (background != null) {
      AssetManager.Instance.loadTexture(background, false, true, false, true);
    }

    // Any fade still running is killed so two tweens never drive the alpha at once.
    UnityUtil.SecureKill(tweenSequence);

    tweenSequence = DOTween.Sequence();

    tweenSequence.Append(pCG.DOFade(1f, fadeInTimeDelay));

    setVisible(true);

    tweenSequence.Play();

    // Re-showing cancels the earlier scheduled hide, so the delay always counts from the latest
    // show.
    CancelInvoke("hide");
    Invoke("hide", showTitleDelay);
  }

  protected void hide() {
    isHiding = true;

    CanvasGroup pCG = GetComponent<CanvasGroup>();

    UnityUtil.SecureKill(tweenSequence);

    tweenSequence = DOTween.Sequence();

    tweenSequence.Append(pCG.DOFade(0f, fadeOutTimeDelay));

    // endHiding runs only after the fade-out completes.
    tweenSequence.Play().OnComplete(endHiding);
  }

  protected void endHiding() {
    isHiding = false;

    setVisible(false);

    if (onComplete != null) {
      onComplete();
    }
  }

  public void OnPointerClick(PointerEventData eventData) {
    // A click hides the title at once unless a fade-out is already running.
    CancelInvoke("hide");
    if (!isHiding) {
      hide();
    }
  }
}
