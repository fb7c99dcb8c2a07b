using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GlowButton : MonoBehaviour
{

    /** The glow image */
    [SerializeField]
    protected Image glowImage;
    /** The button */
    [SerializeField]
    protected Button button;
    [SerializeField]
    protected bool glowAtStart;

    private Color pGlowColor1;
    private bool colorsInitialized;
    protected Color glowColor1;
    protected Color glowColor2;

    protected Tweener glowTweener;

    // INITIAL SETUP
    protected void Awake()
    {
        if (!colorsInitialized)
        {
            colorsInitialized = true;
            glowColor2 = glowImage.color;
            glowColor1 = Colors.toTransparentColor(glowColor2);
        }
        glowImage.color = glowColor1;
    }

    /** Glows the button at start if requested */
    private void Start()
    {
        if (glowAtStart)
        {
            glow(true);
        }
    }

    /** Enables or disables interaction with the button */
    public void setInteractable(bool state)
    {
        if (button != null)
        {
            button.interactable = state;
        }
        if (!state)
        {
            glow(false);
        }
    }


    /// <summary>
    /// Sets custom glow colors.
    /// </summary>
    /// <param name="color1">Transparent version of color 2.</param>
    /// <param name="color2">The original color.</param>
    public void setGlowColors(Color color1, Color color2)
    {
        colorsInitialized = true;
        glowColor1 = color1;
        glowColor2 = color2;
    }

    /// <summary>
    /// Sets the glow state of the button.
    /// </summary>
    /// <param name="state">if set to <c>true</c> [state].</param>
    /// <param name="period">Period loop duration in seconds.</param>
    public void glow(bool state, float period = 0.7f)
    {
        if (UnityUtil.IsNullOrDestroyed(glowImage) || (state && UnityUtil.IsActiveAndPlaying(glowTweener)))
            return;

        if (state)
        {
            glowImage.color = glowColor1;
            glowTweener = DOTween.To(() => (glowImage.color), x => glowImage.color = x, glowColor2, period)
                     .SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            UnityUtil.SecureKill(glowTweener);
            glowImage.color = glowColor1;
        }
    }

    private void OnDestroy()
    {
        UnityUtil.SecureKill(glowTweener, false);
    }

}
