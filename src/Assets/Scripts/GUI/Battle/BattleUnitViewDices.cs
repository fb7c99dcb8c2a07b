/*
 * Shows each dice shot of a unit. The value first appears on the large currentDice, then after a
 * short pause slides and shrinks onto a slot in a fixed row, where it stays. diceIndex fills the
 * slots in array order and wraps to the first slot when the row is full; Retry shots reuse the
 * current slot instead of advancing. Each shot's callback runs when its slide ends, and reset
 * clears the row and starts indexing again at the first slot.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BattleUnitViewDices : MonoBehaviour {
    [SerializeField]
    private OutlinedText[] dices;
    [SerializeField]
    private OutlinedText currentDice;
    [SerializeField]
    private Vector3 targetScale;

    Sequence moveSequence;

    private float expositionTime {
        get {
            // Both times scale with the battle animation multiplier and shrink as mainTimeScale
            // grows: with a multiplier of 1 and a time scale of 2, the 0.2 s pause becomes 0.1 s.
            return GUIBattleSettings.AnimationSpeedMultiplier * baseExpositionTime / SharedData.mainTimeScale;
        }
    }

    private float animationTime {
        get {
            return GUIBattleSettings.AnimationSpeedMultiplier * baseAnimationTime / SharedData.mainTimeScale;
        }
    }

    private const float baseExpositionTime = 0.2f;
    private const float baseAnimationTime = 0.1f;

    /// <summary>
    /// Starts at -1 so that the first non-Retry shot lands in slot 0.
    /// </summary>
    int diceIndex = -1;

    DiceShot currentShot;

    Vector3 originalScale;
    Vector3 originalPosition;

    CommonDelegates.VoidDelegate currentDiceCallback;

    Color successTextColor = Color.yellow;
    Color failureTextColor = Color.black;
    Color successOutlineColor = Color.black;
    Color failureOutlineColor = Color.white;

    //-------------------------------------------------------------------------
    void Awake() {
        // Rest position and scale of the large dice, restored after every slide and on reset.
        originalPosition = currentDice.rectTransform.localPosition;
        originalScale = currentDice.rectTransform.localScale;
    }

    //-------------------------------------------------------------------------
    public void addShotDice(DiceShot shot) {
        // Cancels a pending slide of the previous shot, so that shot's slot and callback are
        // skipped.
        CancelInvoke();

        currentShot = shot;
        // A Retry keeps the same slot, so the retried value replaces the earlier one.
        if (shot.type != ShotType.Retry) {
            diceIndex++;
        }
        // Wraps around: with 3 slots, the fourth shot goes back to slot 0.
        if (diceIndex >= dices.Length) {
            diceIndex = 0;
        }

        currentDice.text = shot.value.ToString();
        // Only Hit gets the success colors; every other result, CriticalHit included, shows the
        // failure colors.
        if (currentShot.result == AttackResultType.Hit) {
            currentDice.outline.effectColor = successOutlineColor;
            currentDice.color = successTextColor;
        } else {
            currentDice.outline.effectColor = failureOutlineColor;
            currentDice.color = failureTextColor;
        }

        currentDiceCallback = shot.callback;

        if (diceIndex < dices.Length) {
            Invoke("moveDiceValue", expositionTime);
        }
    }

    //-------------------------------------------------------------------------
    public void reset() {
        CancelInvoke();

        currentDice.rectTransform.localPosition = originalPosition;
        currentDice.rectTransform.localScale = originalScale;
        currentDice.text = string.Empty;

        int length = dices.Length;
        for (int i = 0; i < length; ++i) {
            dices[i].text = string.Empty;
            dices[i].enabled = false;
        }

        diceIndex = -1;
    }

    //-------------------------------------------------------------------------
    protected void moveDiceValue() {
        if (UnityUtil.IsActiveAndPlaying(moveSequence)) {
            return;
        }

        OutlinedText d = dices[diceIndex];
        d.text = currentShot.value.ToString();
        if (currentShot.result == AttackResultType.Hit) {
            d.outline.effectColor = successOutlineColor;
            d.color = successTextColor;
        } else {
            d.outline.effectColor = failureOutlineColor;
            d.color = failureTextColor;
        }

        // The large dice moves to the slot's local position and shrinks to targetScale at the same
        // time, over animationTime.
        moveSequence = DOTween.Sequence();
        moveSequence.Join(currentDice.rectTransform.DOLocalMove(dices[diceIndex].rectTransform.localPosition, animationTime, false));
        moveSequence.Join(currentDice.rectTransform.DOScale(targetScale, animationTime));
        moveSequence.onComplete = onDiceMoveOver;
    }

    //-------------------------------------------------------------------------
    protected void onDiceMoveOver() {
        // The large dice snaps back, empty, to its rest state, and the slot's text is enabled,
        // revealing the value set in moveDiceValue.
        currentDice.rectTransform.localPosition = originalPosition;
        currentDice.rectTransform.localScale = originalScale;
        currentDice.text = string.Empty;

        if (diceIndex < dices.Length) {
            dices[diceIndex].enabled = true;
        }

        if (currentDiceCallback != null) {
            currentDiceCallback();
        }
    }
}
