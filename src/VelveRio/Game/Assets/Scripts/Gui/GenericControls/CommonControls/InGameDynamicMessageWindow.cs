/*
 * Floating coloured text that appears centred over a world position, fades in, and fades out by
 * itself after hideTimeDelay seconds unless it is shown again. Text is localized through L.str and
 * coloured with TextUtil.toColor. show restarts the auto-hide countdown and cancels any fade-out
 * in progress. hide fades the window out, after which disable deactivates the object and runs,
 * once, the callback passed to the latest show.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class InGameDynamicMessageWindow : InScreenRectTransform {
  public Text text;
  public float fadeInTime = 0.1f;
  public float fadeOutTime = 1;
  public float hideTimeDelay = 3.0f;

  protected Color textColor;
  protected CommonDelegates.VoidDelegate onHide;
  protected object pSender;
  protected Tweener hideTween;

  public object sender { get { return pSender; } }

  // ----------------------------------------------------------------------
  //
  void Awake() {
    // The object is active when it wakes, so this starts a fade-out that leaves the window
    // inactive until show is called.
    hide();
  }

  // ----------------------------------------------------------------------
  //
  public void setColor(Color color) {
    textColor = color;
  }

  // ----------------------------------------------------------------------
  //
  public void setText(string text, bool localize = true) {
    if (localize) {
      text = L.str(text);
    }
    if (this.text != null) {
      if (TextUtil.isNullOrEmpty(text)) {
        this.text.text = string.Empty;
      } else {
        this.text.text = TextUtil.toColor(text, textColor);
      }
    }
  }

  // ----------------------------------------------------------------------
  // 
  public void appendText(string text, bool localize = true) {
    if (TextUtil.isNullOrEmpty(text)) return;
    if (localize) {
      text = L.str(text);
    }
    if (this.text != null) {
      if (TextUtil.isNullOrEmpty(this.text.text)) {
        this.text.text = TextUtil.toColor(text, textColor);
      } else {
        // Each append becomes its own line, coloured with the textColor current at that moment, so
        // changing the colour between appends gives lines of different colours.
        this.text.text = string.Format("{0}\n{1}", this.text.text, TextUtil.toColor(text, textColor));
      }
    }
  }

  // ----------------------------------------------------------------------
  //
  public void show(string text, Vector3 position, bool localize = true, CommonDelegates.VoidDelegate callback = null, object sender = null) {
    if (localize) {
      text = L.str(text);
    }
    setText(text, true);
    show(position, callback, sender);
  }

  // ----------------------------------------------------------------------
  //
  public void show(Vector3 position, CommonDelegates.VoidDelegate callback = null, object sender = null) {
    // Empty text aborts the show: nothing appears, and the callback is neither stored nor run.
    if (string.IsNullOrEmpty(text.text)) {
      return;
    }
    // Position
    gameObject.SetActive(true);
    Vector3 screenPosition = MonoSingleton<CameraManager>.Instance.worldToScreenPoint(position);
    StartCoroutine(setPosition(screenPosition.x, screenPosition.y, PositionType.Center));
    GetComponent<RectTransform>().ForceUpdateRectTransforms();
    GetComponent<CanvasGroup>().DOFade(1, fadeInTime);

    // Hide
    CancelInvoke("autoHide");
    // Invoke finds autoHide by name, so renaming that method silently stops auto-hiding.
    // Cancelling first makes a repeated show restart the countdown.
    Invoke("autoHide", hideTimeDelay);
    onHide = callback;
    // Killing the fade-out started by an earlier hide keeps its OnComplete from deactivating the
    // window that is now being shown.
    if (hideTween != null) {
      hideTween.Kill();
      hideTween = null;
    }
  }

  // ----------------------------------------------------------------------
  //
  public void hide() {
    pSender = null;
    CancelInvoke("autoHide");

    // Only an active window fades out; an inactive one just loses its sender and pending timer.
    if (gameObject.activeSelf) {
      if (hideTween != null) hideTween.Kill();
      hideTween = GetComponent<CanvasGroup>().DOFade(0, fadeOutTime).OnComplete(disable);;
    }
  }

  // ----------------------------------------------------------------------
  //
  public void clear() {
    if (text != null) {
      text.text = string.Empty;
    }
  }

  // ----------------------------------------------------------------------
  //
  protected void disable() {
    gameObject.SetActive(false);
    // Clearing the callback after it runs means it fires at most once per show.
    if (onHide != null) { onHide(); onHide = null; }
  }

  // ----------------------------------------------------------------------
  //
  protected void autoHide() {
    hide();
  }
}
