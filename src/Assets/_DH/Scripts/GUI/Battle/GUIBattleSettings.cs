using UnityEngine;
using UnityEngine.UI;

public class GUIBattleSettings : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by all instances and keeps its value after this object is destroyed.
    /// </summary>
    public static float AnimationSpeedMultiplier = 1.0f;

    // Values in the user profile are from 0 to 6, these are mapped to battle pause duration:
    // 0 to 6 -> 0 to 12s
    // max slider val -> infinite pause (actually float.MaxValue)
    private const int pauseRoundsMaxValue = 6;

    // Values in the user profile are from 0 to 6, these are mapped to animation speed multiplier:
    // 0 to 6 -> 0.5x to 2x speed
    private const int animationSpeedMaxValue = 6;

    [SerializeField]
    private Slider pauseDurationSlider;
    [SerializeField]
    private Slider animationSpeedSlider;
    [SerializeField]
    private Text pauseDurationDisplay;

    private GUIBattle guiBattle;

    public void Init(GUIBattle gui)
    {
        guiBattle = gui;

        pauseDurationSlider.maxValue = pauseRoundsMaxValue;
        pauseDurationSlider.value = GM.userProfile.battlePauseBetweenRounds;

        animationSpeedSlider.maxValue = animationSpeedMaxValue;
        animationSpeedSlider.value = GM.userProfile.battleAnimationSpeed;

        // Applies the stored values now, so guiBattle and the multiplier match the profile before
        // any slider moves. Init must run before the slider callbacks.
        UpdatePauseDuration(pauseDurationSlider.value);
        UpdateAnimationSpeed(animationSpeedSlider.value);
    }

    public static float SliderToTimePauseDuration(float value)
    {
        // 0 to 5 map to 0 to 10s in 2s steps. 6 maps to float.MaxValue, which is displayed as ∞.
        return value == pauseRoundsMaxValue ? float.MaxValue : value * 2f;
    }

    public static float SliderToAnimationSpeed(float value)
    {
        // Linear, 0.25x per step: 0 gives 0.5x, 3 gives 1.25x, 6 gives 2x.
        return 0.5f + value * (1.5f / animationSpeedMaxValue);
    }

    public void OnPauseDurationSet(float value)
    {
        GM.userProfile.battlePauseBetweenRounds = value;
        UpdatePauseDuration(value);
    }

    private void UpdatePauseDuration(float value)
    {
        float result = SliderToTimePauseDuration(value);
        guiBattle.SetPauseDuration(result);

        pauseDurationDisplay.text = result == float.MaxValue ? "\u221e" : result.ToString() + "s";
    }

    public void OnAnimationSpeedSet(float value)
    {
        GM.userProfile.battleAnimationSpeed = value;
        UpdateAnimationSpeed(value);
    }

    private void UpdateAnimationSpeed(float value)
    {
        AnimationSpeedMultiplier = SliderToAnimationSpeed(value);
    }

    void OnDestroy()
    {
        // Slider changes are only saved to disk here.
        GM.saveUserProfile();
    }
}
