/*
 * Drives one HUD button slot that switches between a dice button and a next-phase button, with a
 * pulsing glow and optional speed arrows. setDice and setNextPhase each show one button and hide
 * the other. launchDice switches back to the dice if the next-phase button is visible, stops the
 * glow and then rolls. Awake hooks the dice's own completion callback to launchTerminated, which
 * forwards it to onLaunchTerminated, so callers learn when a roll ends and can then read
 * diceResult.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleDiceButton : MonoBehaviour
{
    public GUIBattleNextPhaseButton nextPhase = null;
    public DiceButton dice = null;

    public Image glowImage = null;
    public Image speedArrows = null;

    /// <summary>
    /// Called once the dice reports that its launch has finished; if this is left null, the end of
    /// a roll is not reported.
    /// </summary>
    public CommonDelegates.VoidDelegate onLaunchTerminated = null;

    #region Private & Protected

    protected Tweener glowTweener = null;

    #endregion

    // ------------
    #region MonoBehaviour
    // ------------
    protected void Awake()
    {
        if (glowImage != null)
        {
            // Starts the glow fully transparent while keeping its tint, so the first glow(true)
            // fades it in from 0.
            glowImage.color = new Color(glowImage.color.r, glowImage.color.g, glowImage.color.b, 0);
        }

        if (dice != null)
        {
            dice.onLaunchTerminated = launchTerminated;
        }
    }
    #endregion

    public void setNextPhase()
    {
        if (nextPhase != null)
        {
            nextPhase.show(true);
        }
        if (dice != null)
        {
            dice.show(false);
        }
    }
    public void setDice()
    {
        if (dice != null)
        {
            dice.show(true);
        }
        if (nextPhase != null)
        {
            nextPhase.show(false);
        }
    }
    
    public void launchDice(float duration = 0.5f, bool withAnim = true, bool forceResult = false, int forcedResult = -1, bool withSound = true)
    {
        if (dice == null)
        {
            return;
        }
        if (nextPhase.isVisible == true)
        {
            setDice();
        }
        glow(false);
        dice.launch(duration, withAnim, forceResult, forcedResult, withSound);
    }
    /// <summary>
    /// Returns -1 when no dice is assigned, so -1 means that no result is available.
    /// </summary>
    public int diceResult()
    {
        if (dice != null)
        {
            return dice.result;
        }
        return -1;
    }
    public void setEnabled(bool state, bool showSpeed = false)
    {
        // Enabling also reactivates this object if it was hidden. Disabling leaves the object
        // active and only disables both buttons.
        if (state == true && gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }
        if (dice != null)
        {
            dice.setEnabled(state);
        }
        if (nextPhase != null)
        {
            nextPhase.setEnabled(state);
        }
    }
    public void glow(bool state)
    {
        if (glowImage == null) { return; }

        if (state == true)
        {
            // Fades alpha to 1 over 0.5 s and loops back and forth forever to make the pulse. The
            // tween is kept so that glow(false) can kill it.
            glowTweener = DOTweenModuleUI.DOFade(glowImage, 1.0f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            // Kills the looping pulse first, then fades out over 0.4 s from whatever alpha the
            // pulse had reached.
            UnityUtil.SecureKill(glowTweener, true);
            DOTweenModuleUI.DOFade(glowImage, 0.0f, 0.4f);
        }
    }
    public void showSpeed(bool state)
    {
        if (speedArrows != null)
        {
            speedArrows.gameObject.SetActive(state);
        }
    }

    #region Private & Protected

    protected void launchTerminated()
    {
        if (onLaunchTerminated != null)
        {
            onLaunchTerminated();
        }
    }

    #endregion
}
