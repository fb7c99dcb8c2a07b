/*
 * Maps a progress value, normally from 0 to 1, to an eased value using power curves or a half sine
 * wave chosen by EasingFunction.
 */
using UnityEngine;

public static class Easing {

    public static float Ease(float flatValue, EasingFunction easing) {
        float result = 0f;
        switch(easing) {
            case EasingFunction.Linear:     result = flatValue;                             break;
            // The "In" variants raise the input to a power and the "Out" variants take its root,
            // so 0.5 becomes about 0.031 under EaseInQuint and about 0.87 under EaseOutQuint.
            case EasingFunction.EaseInQuint:   result = Mathf.Pow(flatValue, 5);               break;
            case EasingFunction.EaseOutQuint:   result = Mathf.Pow(flatValue, 0.2f);            break;
            case EasingFunction.EaseInQuad:    result = Mathf.Pow(flatValue, 4);               break;
            case EasingFunction.EaseOutQuad:   result = Mathf.Pow(flatValue, 0.25f);           break;
            // Shifts a sine half-wave into the 0–1 range: 0 maps to 0, 0.5 to 0.5 and 1 to 1,
            // easing at both ends.
            case EasingFunction.EaseInOutSine: result = (Mathf.Sin((Mathf.PI * flatValue) - (Mathf.PI / 2f)) + 1f) / 2f; break;
        }
        // Enum values that have no case return 0.
        return result;
    }
};//Easing
