/*
 * Displays a titled message card, with an optional picture, on a fading canvas, and plays a queue
 * of DisplayMessageEffects through it one after another. The show overloads chain down to the
 * position-only show. That show fades the canvas in, anchors the title and content by percentages,
 * and picks a mode. Blocking dims the screen, shows the continue button and keeps the callback in
 * onClose until hide's fade-out ends and disable runs it. Non-blocking runs the callback at once.
 * For a queue, each effect is shown with displayNextMessage as its callback; that method pulls the
 * next effect or finishes with onMsgDisplayedCallback.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class InGameStaticMessageCanvas : MonoBehaviour {
  // UI Components
  public TextMeshProUGUI text;
  public Text title;
  public RawImage image;
  public RectTransform titleRectTransform;
  public RectTransform contentRectTransform;
  public GlowButton maximizeButton;
  public GameObject maximizeButtonGO;
  public GameObject minimizeButtonGO;
  public AudioClip onShowClip;
  public AudioClip onHideClip;
  public CanvasGroup darkFilterCanvasGroup;
  public CanvasGroup mainCanvasGroup;
  public GameObject continueButtonGO;
  public NextPhaseButton continueButton;
  public CanvasGroup minimizableGroup;

  protected object pSender;

  public object sender { get { return pSender; } }
  public  CommonDelegates.VoidDelegate onClose; // to be invoked when the card was closed, or immediately if non-blocking event.
  protected CommonDelegates.VoidDelegate onMsgDisplayedCallback;
  /// <summary>
  /// Set by show and cleared by hide; hide returns early while it is false.
  /// </summary>
  public bool shown;

  protected List<DisplayMessageEffect> messageEffects; // > that will be displayed consecutively
  protected DisplayMessageEffect curMsgEffect; // Effect being dispalyed now
  protected bool minimized = false;

  protected const float fadeInTime = 0.5f;
  protected const float filterFadeInTime = 0.1f;
  protected const float fadeOutTime = 0.1f;
  protected const float minimizeTime = 0.25f;

  // ----------------------------------------------------------------------
  //
  void Awake() {
    maximizeButton.setGlowColors(Color.white, SharedData.nextPhaseButtonFullColor);
    title.color = MonoSingleton<UIManager>.Instance.Theme.InGameMessageTitleColor;
    text.color = MonoSingleton<UIManager>.Instance.Theme.InGameMessageContentColor;
  }

  // ----------------------------------------------------------------------
  //
  public void setTitle(string title, bool localize = true) {
    // With localize false the raw title must not be null, because ToUpper is called on it
    // directly. Both branches upper-case the result.
    if (localize) {
      this.title.text = L.str(title).ToUpper();
    } else {
      this.title.text = title.ToUpper();
    }
  }

  // ----------------------------------------------------------------------
  //
  public void setText(string text, bool localize = true) {
    if (localize) {
      this.text.text = L.str(text);
    } else {
      this.text.text = text;
    }
  }

  // ----------------------------------------------------------------------
  //
  protected void setPicture (string path) {
    // A null or empty path returns before touching the image, so the image keeps its current
    // visibility; disable is where the image gets hidden.
    if (TextUtil.isNullOrEmpty(path) || image == null) {
      return;
    }
    Texture2D texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
    // A texture that fails to load hides the image rather than leaving an older picture in place.
    if (texture != null) {
      image.texture = texture;
      image.gameObject.SetActive(true);
    } else {
      image.gameObject.SetActive(false);
    }
  }

  // ----------------------------------------------------------------------
  //
  public void appendText(string text, bool localize = true) {
    if (localize) {
      text = L.str(text);
    }
    if (this.text != null) {
      // A newline is always inserted, so appending "B" to empty text gives "\nB".
      this.text.text = string.Format("{0}\n{1}", this.text.text, text);
    }
  }

  // ----------------------------------------------------------------------
  //
  public void show(string title, string text, string picturePath, Vector4 titlePosition, Vector4 contentPosition, bool blocking, bool localize = true, CommonDelegates.VoidDelegate callback = null, object sender = null) {
    show(title, text, titlePosition, contentPosition, blocking, localize, callback, sender);
    setPicture(picturePath);
  }

  // ----------------------------------------------------------------------
  //
  public void show(string title, string text, Vector4 titlePosition, Vector4 contentPosition, bool blocking, bool localize = true, CommonDelegates.VoidDelegate callback = null, object sender = null) {
    if (localize) {
      title = L.str(title);
    }
    // The inner overloads run first, including the immediate callback of a non-blocking show. Only
    // then does this overload set the title and clear the picture path.
    show(text, titlePosition, contentPosition, blocking, localize, callback, sender);
    setTitle(title);
    setPicture("");
  }

  // ----------------------------------------------------------------------
  //
  public void show(string text, Vector4 titlePosition, Vector4 contentPosition, bool blocking, bool localize = true, CommonDelegates.VoidDelegate callback = null, object sender = null) {
    if (localize) {
      text = L.str(text);
    }
    setText(text);
    // Resets the title so a text-only show does not keep the previous card's title; the titled
    // overloads overwrite it after this call returns.
    setTitle("", false);
    show(titlePosition, contentPosition, blocking, callback, sender);
  }

  // ----------------------------------------------------------------------
  //
  public void append(string text, bool localize = true) {
    if (localize) {
      text = L.str(text);
    }
    appendText(text);
  }

  // ----------------------------------------------------------------------
  // 
  public void show(Vector4 titlePosition, Vector4 contentPosition, bool blocking, CommonDelegates.VoidDelegate callback = null, object sender = null) {
    // Empty content aborts before any state changes: the canvas stays as it is, and the callback
    // is neither run nor stored.
    if (string.IsNullOrEmpty(text.text)) {
      return;
    }
    pSender = sender;
    shown = true;
    gameObject.SetActive(true);
    mainCanvasGroup.DOFade(1, fadeInTime).SetEase(Ease.InExpo);
    mainCanvasGroup.interactable = true;
    mainCanvasGroup.blocksRaycasts = true;

    // A card minimized during an earlier message is expanded again so the new content is visible.
    if (minimized) {
      onMaximizeClicked();
    }
    // Blocking mode: the dark filter catches clicks behind the card. The callback waits in onClose
    // until hide finishes fading and disable runs it.
    if (blocking) {
      darkFilterCanvasGroup.DOFade(1, filterFadeInTime);
      darkFilterCanvasGroup.blocksRaycasts = true;
      darkFilterCanvasGroup.interactable = true;
      continueButtonGO.SetActive(true);
      continueButton.enable(true);
      continueButton.glow(true);
      onClose = callback;
      if (maximizeButton != null) {
        maximizeButton.glow(true, 0.7f);
      }
    } else {
      // Non-blocking mode hides the filter instantly and drops any pending onClose. It runs the
      // callback right away, before the anchors below are applied.
      darkFilterCanvasGroup.alpha = 0;
      darkFilterCanvasGroup.blocksRaycasts = false;
      darkFilterCanvasGroup.interactable = false;
      continueButtonGO.SetActive(false);
      onClose = null;
      maximizeButton?.glow(false, 0.7f);
      if (callback != null) {
        callback();
      }
    }

    // Text position
    if (contentRectTransform != null) {
      // Positions are percentages of the parent, given as (minX, minY, maxX, maxY). For example,
      // (10, 20, 90, 80) gives anchorMin (0.1, 0.2) and anchorMax (0.9, 0.8), and a zero sizeDelta
      // makes the rect fill exactly that area.
      contentRectTransform.anchorMin = new Vector2(contentPosition.x, contentPosition.y) / 100.0f;
      contentRectTransform.anchorMax = new Vector2(contentPosition.z, contentPosition.w) / 100.0f;
      contentRectTransform.sizeDelta = Vector2.zero;
    }
    // Title position
    if (titleRectTransform != null) {
      titleRectTransform.anchorMin = new Vector2(titlePosition.x, titlePosition.y) / 100.0f;
      titleRectTransform.anchorMax = new Vector2(titlePosition.z, titlePosition.w) / 100.0f;
      titleRectTransform.sizeDelta = Vector2.zero;
    }
    if (onShowClip != null) {
      SM.playUI(onShowClip);
    }
  }
  
  // ----------------------------------------------------------------------
  //
  public void hide() {
    // The shown flag turns repeat calls into no-ops, so the hide sound and the fade-out run once
    // per show.
    if (!shown) return;
    shown = false;
    if (gameObject.activeSelf && onHideClip != null) {
      SM.playUI(onHideClip);
    }
    pSender = null;
    // Interaction is cut off immediately while the alpha fades; disable runs when the fade
    // completes and fires onClose.
    mainCanvasGroup.DOFade(0, fadeOutTime).OnComplete(disable);
    mainCanvasGroup.interactable = false;
    mainCanvasGroup.blocksRaycasts = false;

    if (darkFilterCanvasGroup != null) {
      darkFilterCanvasGroup.DOFade(0, fadeOutTime);
      darkFilterCanvasGroup.blocksRaycasts = false;
      darkFilterCanvasGroup.interactable = false;
    }
    // Leaving the card expanded means the next show starts unminimized.
    if (minimized) {
      onMaximizeClicked();
    }
    continueButtonGO.SetActive(false);
  }

  // ----------------------------------------------------------------------
  //
  protected void disable() {
    continueButton.enable(false);
    gameObject.SetActive(false);
    image.gameObject.SetActive(false);
    // onClose is cleared before the callback runs, so a callback that shows another blocking card
    // can store its own onClose without it being wiped.
    CommonDelegates.VoidDelegate callback = onClose;
    onClose = null;
    if (callback != null) {
      callback();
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
  public void displayCardMessage(DisplayMessageEffect effect, CommonDelegates.VoidDelegate callback) {
    // A null effect returns without running the callback.
    if (effect == null) return;
    List<DisplayMessageEffect> effects = new List<DisplayMessageEffect>();
    effects.Add(effect);
    displayCardMessages(effects, callback);
  }

  // ----------------------------------------------------------------------
  //
  public void displayCardMessages(List<DisplayMessageEffect> effects, CommonDelegates.VoidDelegate callback) {
    // The caller's list is kept by reference and displayNextMessage removes entries from it, so
    // the list passed in is emptied as the messages play.
    messageEffects = effects;
    curMsgEffect = null;
    if (!ListUtil.isNullOrEmpty(messageEffects)) {
      onMsgDisplayedCallback = callback;
      displayNextMessage();
    } else {
      // A null or empty list completes at once.
      if (callback != null) callback();
    }
  }

  //-----------------------------------------------------------------------
  //
  protected void displayNextMessage() {
    // This is checked before every message, so turning off card messages in the profile drops the
    // rest of the queue and completes it at the next step.
    if (!GM.userProfile.showCardMessages ||
        ListUtil.isNullOrEmpty(messageEffects)) {
      messageEffects = null;
      curMsgEffect = null;
      // The callback is copied and cleared before it runs, so it fires only once even if it starts
      // another sequence.
      CommonDelegates.VoidDelegate callback = onMsgDisplayedCallback;
      onMsgDisplayedCallback = null;
      if (callback != null) callback();
      return;
    }
    // Next message processing
    curMsgEffect = messageEffects[0];
    messageEffects.Remove(curMsgEffect);

    // Negative delays count as zero, and a positive delay is in seconds. Invoke finds
    // displayCurrentMessage by name, so renaming that method breaks delayed messages.
    int delay = curMsgEffect.showDelay < 0 ? 0 : curMsgEffect.showDelay;
    if (delay == 0) {
      displayCurrentMessage();
    } else {
      Invoke("displayCurrentMessage", delay);
    }

  }

  //-----------------------------------------------------------------------
  //
  protected void displayCurrentMessage() {
    // With no current effect there is nothing to show, so it moves on to the next queued one.
    if (curMsgEffect == null) {
      displayNextMessage();
      return;
    }
    
    if (curMsgEffect.autoFrame) {
      // The bounds start inverted so the first point sets both ends. If no unit or region
      // contributes, fitCamera receives float.MaxValue as each minimum and float.MinValue as each
      // maximum.
      float minX = float.MaxValue; float maxX = float.MinValue;
      float minY = float.MaxValue; float maxY = float.MinValue;
      if (!Util.isNullOrEmpty(curMsgEffect.unitsToFrame)) {
        int unitCount = curMsgEffect.unitsToFrame.count;
        Unit unit;
        Vector3 pos;
        for (int i = 0; i < unitCount; i++) {
          unit = curMsgEffect.unitsToFrame[i];
          // Only units on the map are framed, and a map position of Vector3.zero is skipped as
          // having no position.
          if (unit != null && unit.PoolStatus == UnitStatusType.On_Map) {
            pos = GSM.map.getUnitMapPosition(unit);
            if (pos != Vector3.zero) {
              if (pos.x < minX) { minX = pos.x; }
              if (pos.x > maxX) { maxX = pos.x; }
              if (pos.y < minY) { minY = pos.y; }
              if (pos.y > maxY) { maxY = pos.y; }
            }
          }
        }
      }

      if (!Util.isNullOrEmpty(curMsgEffect.regionsToFrame)) {
        int regionCount = curMsgEffect.regionsToFrame.Count;
        Region region;
        RegionView regionView;
        Bounds regionBounds;
        for (int i = 0; i < regionCount; i++) {
          region = curMsgEffect.regionsToFrame[i];
          regionView = GSM.map.viewFor(region);
          // Regions without a view are skipped; each region that has one widens the box by its
          // full bounds.
          if (regionView == null) { continue; }
          regionBounds = regionView.bounds;
          if (regionBounds.min.x < minX) { minX = regionBounds.min.x; }
          if (regionBounds.max.x > maxX) { maxX = regionBounds.max.x; }
          if (regionBounds.min.y < minY) { minY = regionBounds.min.y; }
          if (regionBounds.max.y > maxY) { maxY = regionBounds.max.y; }
        }
      }

      GSM.map.fitCamera(minX, maxX, minY, maxY);
      // The player's hand is folded so it does not cover the framed area.
      GSM.guiCards.foldPlayerHand();
    }

    // Highlight "Buy" button if needed
    GM.gameScene.cancelHighlight();
    // Any earlier highlight was cleared just above; highlight types not listed here leave nothing
    // highlighted.
    switch(curMsgEffect.highlightType) { 
      case UIHighlightableElement.CardBuyButton:
      case UIHighlightableElement.ReplacementBuyButton: {
        GM.gameScene.sendHighlightRequest(curMsgEffect.highlightType);
        break;
      }
      case UIHighlightableElement.PurchasableUnit: {
        GM.gameScene.sendHighlightRequest(curMsgEffect.highlightType, curMsgEffect.highlightedUnit, curMsgEffect.highlightRegion);
        break;
      }
      case UIHighlightableElement.MobileUnit: {
        GM.gameScene.sendHighlightRequest(curMsgEffect.highlightType, curMsgEffect.highlightedUnit, curMsgEffect.highlightPath,
          curMsgEffect.pathEndpoint, curMsgEffect.pathEndpointUnit);
        break;
      }
    }

    string picturePath = null;
    if (!TextUtil.isNullOrEmpty(curMsgEffect.picturePath)) {
      // Card events take their picture from the cards graphics folder, and any other event from
      // the events folder.
      picturePath = (curMsgEffect.evt is Card) ? GM.currentScenario.pathToCardsGraphx(curMsgEffect.picturePath) : GM.currentScenario.pathToEventsGraphx(curMsgEffect.picturePath);
    }

    // With displayNextMessage as the callback, the queue advances at once for non-blocking effects
    // and after the card closes for blocking ones. The effect itself becomes the sender.
    show(curMsgEffect.title, curMsgEffect.content, picturePath, curMsgEffect.titlePosition, curMsgEffect.contentPosition, curMsgEffect.blockUI, true, displayNextMessage, curMsgEffect);
  }

  // ----------------------------------------------------------------------
  // 
  public void onMinimizeClicked() {
    // Guarded so repeated clicks do not restart the fade; the minimizable group fades out and
    // stops taking input, and the two buttons swap.
    if (minimized) return;
    minimized = true;
    if (minimizableGroup != null) {
      minimizableGroup.DOFade(0, minimizeTime);
      minimizableGroup.interactable = false;
      minimizableGroup.blocksRaycasts = false;
    }
    maximizeButtonGO?.SetActive(true);
    minimizeButtonGO?.SetActive(false);
  }
  
  // ----------------------------------------------------------------------
  //
  public void onMaximizeClicked() {
    // Mirror of onMinimizeClicked; show and hide also call it to undo a minimize.
    if (!minimized) return;
    minimized = false;
    if (minimizableGroup != null) {
      minimizableGroup.DOFade(1, minimizeTime);
      minimizableGroup.interactable = true;
      minimizableGroup.blocksRaycasts = true;
    }
    maximizeButtonGO?.SetActive(false);
    minimizeButtonGO?.SetActive(true);
  }
  
  // ----------------------------------------------------------------------
  //
  void OnDestroy() {
    onClose = null;
    onMsgDisplayedCallback = null;
  }
}
