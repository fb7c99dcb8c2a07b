/*
 * Switches the game language as the player steps through the locales. The locale changes at once,
 * the label is refreshed and any onValueChanged listener is notified; apply stores the locale in
 * the user profile and saves the profile.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLanguage : MonoBehaviour
{
	public Button next, previous;
	public Text language;
	public CommonDelegates.VoidDelegate onValueChanged;

    // Use this for initialization
    void Start()
	{
        update();
    }
	public void onNextLanguage()
	{
		// The flag passed here is false for next and true for previous.
		MonoSingleton<LocalizeManager>.Instance.shiftCurrentLocale(false);
		update();
		if(onValueChanged != null)
			onValueChanged();
	}
	public void onPreviousLanguage()
	{
		MonoSingleton<LocalizeManager>.Instance.shiftCurrentLocale(true);
		update();
		if(onValueChanged != null)
			onValueChanged();
	}
	public void apply()
	{
			MonoSingleton<GlobalManager>.Instance.UserProfile.language = MonoSingleton<LocalizeManager>.Instance.currentLocale;
			MonoSingleton<GlobalManager>.Instance.UserProfileManager.Save();
			
	}

	public void cancel()
	{
	}

	public void update()
	{
		if(language != null)
		{
		    // The label is read again from the localization table, so it shows the entry for the
		    // locale that has just been selected.
		    language.text = L.str("Language");
		}
	}
}
