/*
 * Holds a pending AI difficulty that the player cycles through, while the label shows its
 * localized name. The value is copied from the user profile on Start and onShow and written back
 * only by onValidate, so a choice that isn't validated is lost at the next onShow.
 */
using UnityEngine;

public class GameDifficulty : MonoBehaviour
{

    public GUITextConfigurator difficulty;
    public CommonDelegates.VoidDelegate onValueChanged;

    protected DifficultyLevelType selectedDifficulty;

    // Use this for initialization
    void Start()
    {
        selectedDifficulty = GM.userProfile.aiLevel;
        update();
    }

    public void onNextDifficulty()
    {
        // The step to the next value is left to EnumTypes; update then shows the new level.
        selectedDifficulty = EnumTypes.next(selectedDifficulty);
        update();
    }

    public void onPreviousDifficulty()
    {
        selectedDifficulty = EnumTypes.previous(selectedDifficulty);
        update();
    }
    public void update()
    {
        if (difficulty != null)
        {
            difficulty.localize = true;
            // The label is driven by a localization key for the level rather than by literal text,
            // so it follows the active locale.
            difficulty.localizeKey = SharedData.gameDifficultyLocaString(selectedDifficulty);
            difficulty.update();
        }
    }
    public void onShow()
    {
        selectedDifficulty = GM.userProfile.aiLevel;
        update();
    }

    public void onValidate()
    {
        GM.userProfile.aiLevel = selectedDifficulty;
    }

    public void onCancel()
    {
    }
}
