using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

using DG.Tweening;

/// <summary>
/// Tweak the behaviour of the next phase button.
/// </summary>
public class NextPhaseButton : MonoBehaviour, IPointerClickHandler {
    public Button button;
    public Image glowImage;
    public AudioClip clickSound;
    public CommonDelegates.VoidDelegate onClick;
    public TooltipComponent tooltip;
    public bool allowAIAutoPass;

    protected Color glowColorFull = SharedData.nextPhaseButtonFullColor;
    /// <summary>
    /// The glow starts from this dark grey and pulses toward glowColorFull.
    /// </summary>
    protected Color glowColorDark = new Color(0.2f, 0.2f, 0.2f);
    public Color baseColor = Color.white;
    protected bool inGame;
    protected bool autoPassInvoked;

    //the glowing tweener.
    protected Tweener glowTweener;

    /// <summary>
    /// Auto-pass needs every condition: in a game, allowed here or globally, active in the
    /// hierarchy, enabled in the profile, a computer player to move, and no tutorial.
    /// </summary>
    protected bool shouldActivateAutoPass => 
        MonoSingleton<GlobalManager>.Instance.inGame && 
        (allowAIAutoPass || MonoSingleton<GlobalManager>.Instance.allAutoPass) && 
        this.gameObject.activeInHierarchy && 
        GM.userProfile.aiAutoPass && 
        GM.players.current.isComputer && 
        !GM.currentScenario.tutorial;

    /// <summary>
    /// glowImage must be assigned. Its color at Awake becomes the color glow(false) restores.
    /// </summary>
    private void Awake() {
        tooltip = GetComponent<TooltipComponent>();
        if (tooltip != null) {
            tooltip.onTooltip = onTooltip;
        }

        glowColorFull = SharedData.nextPhaseButtonFullColor;
        baseColor = glowImage.color;
    }
    
    private void OnEnable() {
        // Cached so that Update can detect entering or leaving a game.
        inGame = MonoSingleton<GlobalManager>.Instance.inGame;

        if(button != null && button.interactable && shouldActivateAutoPass) {
			invokeAutoPass();
		}
    }

    protected void Update() {
        // Leaving a game cancels a pending auto-pass, and entering one schedules it if eligible.
        // The cache is refreshed afterwards, so each transition is handled once.
        if (inGame != MonoSingleton<GlobalManager>.Instance.inGame) {
            //Disable Auto-pass.
            if (inGame) {
                //Just went from in game to outside of a game.
                invokeAutoPass(false);
            } else {
                if (button != null) {
                    //Just entered a game.
                    if (button.interactable && shouldActivateAutoPass) {
                        invokeAutoPass();
                    }
                }
            }
            inGame = MonoSingleton<GlobalManager>.Instance.inGame;
        }

        // Enter keys go through the same activation as a click. They do so only in game, with the
        // button interactable, and no alert or debug console showing.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
            if (inGame && GM.gameScene != null) {
                if (button != null) {
                    if (button.interactable) {
                        //! if Debug console visible then return!
                        if (!MonoSingleton<GlobalManager>.Instance.alertIsDisplayed && !GM.gameScene.debugConsoleVisible()) {
                            InputManager.activateObject(gameObject);
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Disabling also stops the glow and cancels any pending auto-pass.
	/// </summary>
	public void enable(bool state=true){
        if (button == null)
            return;

		button.interactable = state;

		if(!state){
			glow(false);
			invokeAutoPass(false);
		} else {
			if( shouldActivateAutoPass )
				invokeAutoPass();
		}
    }

	/// <summary>
	/// Hiding cancels a pending auto-pass, and showing schedules one if eligible.
	/// </summary>
	public void show(bool state=true){
        gameObject.SetActive(state);
		if(!state){
			invokeAutoPass(false);
		} else {
			if( shouldActivateAutoPass )
				invokeAutoPass();
		}
    }

	/// <summary>
	/// autoPassInvoked prevents scheduling twice. Cancelling when nothing is pending does nothing.
	/// </summary>
	protected void invokeAutoPass(bool state=true){
		if (state && !autoPassInvoked) {
			autoPassInvoked = true;
			//Call after a short time to give a chance for
            //player to skip automation or turn the feature off.
			Invoke ("autoPass", GM.userProfile.aiAutoPassDelay);
		} else {
			if(!state && autoPassInvoked){
				autoPassInvoked = false;
				CancelInvoke("autoPass");
			}
		}
	}

	protected void autoPass(){
		autoPassInvoked = false;	// passed: the next show or enable passes again
		InputManager.activateObject(gameObject);
    }

    /// <summary>
    /// Call changes the shader's parameters in order timed and smooth enable or disable this button's glow.
    /// </summary>
    /// <param name="state">state.</param>
    public void glow(bool state = true)
    {
        if (glowImage == null)
            return;

        // Kills the previous tween first, so two tweens never fight over the image color.
        UnityUtil.SecureKill(glowTweener, false);

        if (state)
        {
            //Start glow from a dark colour.
            glowImage.color = glowColorDark;
            // Loops without end, yoyoing between dark and full every 0.7 seconds.
            glowTweener = DOTween.To(() => glowImage.color, x => glowImage.color = x, glowColorFull, 0.7f).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            //Revert to normal state.
            glowImage.color = baseColor;
            glowTweener = null;
        }
    }

    /// <summary>
    /// If the button is currently glowing, readjust colors on the fly, while the button keeps glowing.
    /// You can also use it to just change the colors and glow in the new colors later. E.g. turn on glow in red mode and then on end turn change to green.
    /// </summary>
    public void setGlowColor(Color fullColor, Color? darkColor = null)
    {
        // The glow restarts only if a tween was active and playing. Otherwise the new colors take
        // effect on the next glow(true).
        bool wasGlowing = (glowTweener != null && UnityUtil.IsActiveAndPlaying(glowTweener));

        if (wasGlowing)
        {
            glowTweener.Kill(false);
            glowTweener = null;
        }

        // A null darkColor keeps the current dark color.
        if (darkColor != null)
        {
            glowColorDark = darkColor.Value;
        }

        glowColorFull = fullColor;

        if (wasGlowing)
        {
            glow(true);
        }
    }

    /// <summary>
    /// Invokes the clicking of the next phase button resulting a passing to the next phase.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {

            // Clicks are ignored while the button is missing or not interactable.
            if (button == null || !button.interactable)
                return;

            //play sound when available.
            playSound();

            if (onClick != null)
                onClick();
            if (tooltip != null)
                tooltip.hide();
    }

    //Tooltip data.
    public void onTooltip() {
        tooltip.SetText("Tooltip_NextPhase");
    }

    /// <summary>
    /// Plays the click sound of the next phase button.
    /// </summary>
    public void playSound()
    {
        if (clickSound != null)
        {
            MonoSingleton<SoundManager>.Instance.play(clickSound, AudioType.SOUND_UI);
        }
    }
}
