using UnityEngine;
using UnityEngine.UI;

public class DiceButton : GlowButton
{
    public ScrambleText diceValue;
    public Button diceButton;

    public AudioClip onLaunchClip;

    public int result { get; protected set; }

    public CommonDelegates.VoidDelegate onLaunchTerminated;
    protected bool launched;
    protected float scrambleDuration;
    private Coroutine scrambleRoutine;

    // INITIAL SETUP
    protected new void Awake()
    {
        base.Awake();
        result = 0;
        if (glowImage != null)
            glowImage.color = new Color(glowImage.color.r, glowImage.color.g, glowImage.color.b, 0f);
    }

    /** Launches a new dice sequence*/
    public void launchDice()
    {
        launch(withAnim: true, withSound: true);
    }

    /// <summary>
    /// Launch the dice sequence
    /// </summary>
    /// <param name="withAnim">withAnim plays the dice number scrambling animation</param>
    /// <param name="forceResult">forceResult</param>
    /// <param name="forcedResult">forcedResult</param>
    /// <param name="withSound">withSound</param>
    public void launch(float duration = 1.0f, bool withAnim = true,
        bool forceResult = false, int forcedResult = 0, bool withSound = true)
    {
        glow(false, .7f);
        stopScramble();
        scrambleDuration = duration / SharedData.mainTimeScale;

        if (launched)
        {
            // force end sequence
            showResult();
            return;
        }
        else
        {
            // new sequence
            if (forceResult)
            {
                result = forcedResult;
            }
            else
            {
                result = SystemUtil.randomRange(0, GM.sc.DiceMaxValue);
            }

            if (withAnim)
            {
                launched = true;
                scramble();
                setEnabled(false);
            }
            else
            {
                showResult();
            }
        }
        if (withSound && (onLaunchClip != null))
        {
            MonoSingleton<SoundManager>.Instance.play(onLaunchClip, AudioType.SOUND_UI);
        }

    }

    /// <summary>
    /// Enables the triggering of new dice sequence
    /// </summary>
    /// <param name="state">if set to <c>true</c> [state].</param>
    public void setEnabled(bool state)
    {
        if (diceButton != null)
        {
            diceButton.enabled = state;
            diceButton.interactable = state;
        }
    }

    /// <summary>
    /// Shows or hides the dice button
    /// </summary>
    /// <param name="state">if set to <c>true</c> [state].</param>
    public void show(bool state)
    {
        gameObject.SetActive(state);
    }

    public bool shown()
    {
        return gameObject.activeSelf;
    }

    // places the result in the text field
    protected void showResult()
    {
        if (launched)
        {
            if (diceValue != null)
            {
                diceValue.text = result.ToString();
            }

            launched = false;
        }

        if (onLaunchTerminated != null)
        {
            onLaunchTerminated();
        }
    }

    // starts a text scrambling animation
    protected void scramble()
    {
        if (diceValue != null)
        {
            scrambleRoutine = StartCoroutine(diceValue.Scramble(0, GM.sc.DiceMaxValue, result, scrambleDuration, showResult));
        }
        else
        {
            showResult();
        }
    }

    // stops a scramble animation
    protected void stopScramble()
    {
        if (scrambleRoutine != null)
        {
            StopCoroutine(scrambleRoutine);
            scrambleRoutine = null;
        }
    }
}
