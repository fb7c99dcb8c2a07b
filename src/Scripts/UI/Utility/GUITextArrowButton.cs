/*
 * A Unity button wrapper that pairs a Button with label text, a main or alternate arrow, an
 * optional side flag and a pulsing glow. Arrows are tinted gray while the button is not
 * interactable, and the glow flashes while it is. The button can also click itself: when every
 * shouldActivateAutoPass condition holds, autoPass is scheduled through Invoke after
 * GM.userProfile.aiAutoPassDelay seconds. Start, Update, setInteractable and show each schedule or
 * cancel that call as the state changes, and Update also lets Return or keypad Enter activate the
 * button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class GUITextArrowButton : MonoBehaviour
{
    public Button    button;
    public GameObject textGO;
    public Text      buttonText;
    public GameObject arrowGO;
    public Image     arrow;
    public GameObject altArrowGO;
    public Image     altArrow;
    public Image     glow;

    public AudioClip onClickClip;
    public bool allowAIAutoPass;
    protected TooltipComponent tooltip;
    private readonly Color enabledColor = Color.white;
    private readonly Color disabledColor = Color.gray;
    private readonly Color transparent = new Color(1, 1, 1, 0);

    protected Color glowColor = Color.white;

    public RawImage sideFlag;

    public bool activateOnReturnKey;
    protected bool inGame;

    private Tweener glowTweener;

    /// <summary>
    /// All five conditions must hold. The in-game flag is read live from GlobalManager here, not
    /// from the cached inGame field.
    /// </summary>
    protected bool shouldActivateAutoPass =>
        MonoSingleton<GlobalManager>.Instance.inGame && allowAIAutoPass && gameObject.activeInHierarchy &&
        GM.userProfile.aiAutoPass && GM.players.current.isComputer;

    /// <summary>
    /// Gray when no button is assigned or it is not interactable, white otherwise.
    /// </summary>
    private Color currentColor
    {
        get
        {
            if (button == null)
                return disabledColor;
            if (button.interactable)
                return enabledColor;
            return disabledColor;
        }
    }

    private void Start()
    {
        // Cached so Update can detect when the global in-game flag changes.
        inGame = MonoSingleton<GlobalManager>.Instance.inGame;

        if (button != null)
        {
            // The internal handler is registered first, so it runs before listeners added later.
            button.onClick.AddListener(onClick);
        }

        tooltip = gameObject.GetComponent<TooltipComponent>();

        if (button != null && button.interactable && shouldActivateAutoPass)
        {
            Invoke("autoPass", GM.userProfile.aiAutoPassDelay);
        }
    }

    public void Update()
    {
        // This acts only on a transition. Leaving the game cancels a pending autoPass, and
        // entering it may schedule one; the cache is then refreshed so each transition is handled
        // once.
        if (inGame != MonoSingleton<GlobalManager>.Instance.inGame)
        {
            if (inGame)
            {
                CancelInvoke("autoPass");
            }
            else if (button != null && button.interactable && shouldActivateAutoPass)
            {
                Invoke("autoPass", GM.userProfile.aiAutoPassDelay);
            }

            inGame = MonoSingleton<GlobalManager>.Instance.inGame;
        }

        // Checked every frame, and only while in game with the debug console hidden.
        if (activateOnReturnKey && GM.gameScene != null &&
            !GM.gameScene.debugConsoleVisible() && MonoSingleton<GlobalManager>.Instance.inGame)
            if (Input.GetKeyDown(KeyCode.Return) ||
                Input.GetKeyDown(KeyCode.KeypadEnter))
                InputManager.activateObject(gameObject);
    }

    public void setSide(NationSide side)
    {
        // With no scenario loaded, the null-conditional passes a null path to loadTexture.
        if (side == null || sideFlag == null) return;

        sideFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(
                                                                            GM.currentScenario?.pathToScenarioGraphx(
                                                                             side.flag),
                                                                            false, true);
    }

    public void setGlowColor(Color color) { glowColor = color; }

    public void showSideFlag(bool show)
    {
        if (sideFlag != null)
            sideFlag.gameObject.SetActive(show);
    }

    /// <summary>
    /// The label is grayed along with the arrows only when includeText is true; otherwise it stays
    /// white. The auto-pass scheduling at the end runs even when no button is assigned.
    /// </summary>
    public void setInteractable(bool _interact, bool includeText = false)
    {
        if (button != null)
        {
            button.interactable = _interact;

            if (arrow != null)
                arrow.color = currentColor;
            if (altArrow != null)
                altArrow.color = currentColor;
            if (buttonText != null)
            {
                if (includeText)
                    buttonText.color = currentColor;
                else
                    buttonText.color = enabledColor;
            }

            setFlashing(_interact);
        }

        if (_interact && shouldActivateAutoPass)
            Invoke("autoPass", GM.userProfile.aiAutoPassDelay);
        else
            CancelInvoke("autoPass");
    }

    public void setFlashing(bool state)
    {
        if (state)
        {
            // Starting only when no tween exists keeps repeated calls from stacking tweens.
            if (glowTweener == null && glow != null)
            {
                glow.color = transparent;
                // Fades from transparent to glowColor over 0.5 s and back, looping forever (-1
                // loops, yoyo).
                glowTweener = glow.DOColor(glowColor, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
        }
        else
        {
            if (glowTweener != null)
            {
                // Kill(true) completes the tween before killing it, then the glow is reset to
                // transparent. A new glowColor takes effect only when the next tween starts.
                glowTweener.Kill(true);
                glowTweener = null;
                glow.color = transparent;
            }
        }
    }

    public void showGlow()
    {
        if (glow != null) glow.color = glowColor;
    }

    public void addListener(UnityEngine.Events.UnityAction listener)
    {
        if (button != null && listener != null)
            button.onClick.AddListener(listener);
    }

    public void removeAllListeners()
    {
        // This removes external listeners too, then re-adds the internal onClick so its behaviour
        // survives a reset.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(onClick);
    }

    protected void onClick()
    {
        // onClickClip is passed to SM.playUI only when it is assigned.
        if (onClickClip != null) SM.playUI(onClickClip);
        if (tooltip != null) tooltip.hide();
    }

    public void setText(string _text)
    {
        if (buttonText != null)
        {
            // Null or empty input clears the label without passing through L.str.
            if (string.IsNullOrEmpty(_text))
            {
                buttonText.text = "";
                return;
            }

            buttonText.text = L.str(_text);
        }
    }

    /// <summary>
    /// Passing activateAutoPass as false shows the button without scheduling, and it also cancels
    /// any pending autoPass.
    /// </summary>
    public void show(bool active = true, bool activateAutoPass = true)
    {
        gameObject.SetActive(active);

        if (activateAutoPass && button != null && button.interactable && shouldActivateAutoPass)
            Invoke("autoPass", GM.userProfile.aiAutoPassDelay);
        else
            CancelInvoke("autoPass");
    }

    public void showText(bool active)
    {
        if (textGO != null)
            textGO.SetActive(active);
    }

    public void configure(string text, bool show, bool interactable,
                          UnityEngine.Events.UnityAction listener, bool showAlt = false)
    {
        // Listeners are reset first so the given listener runs after the internal handler. Calling
        // show with activateAutoPass false cancels any autoPass that setInteractable may have just
        // scheduled, so configure never leaves one pending.
        removeAllListeners();

        if (listener != null)
            addListener(listener);

        setInteractable(interactable);
        setText(L.str(text));
        this.show(show, false);
    }

    public void setAltArrow(bool showAlt)
    {
        if (altArrowGO == null || arrowGO == null)
            return;

        // Exactly one of the two arrows is visible; nothing changes unless both objects are
        // assigned.
        arrowGO.SetActive(!showAlt);
        altArrowGO.SetActive(showAlt);
    }

    protected void autoPass()
    {
        // Simulates a pointer click. Button.OnPointerClick fires onClick only if the button is
        // active and interactable at that moment.
        if (button != null)
            button.OnPointerClick(new PointerEventData(EventSystem.current));
    }
}
