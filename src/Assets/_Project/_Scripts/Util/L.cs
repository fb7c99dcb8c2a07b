using UnityEngine;

/// <summary>
/// Short access to the localized strings: L.str("key") or "key".str().
/// </summary>
public static class L
{
	/// <summary>The text of key in the current locale (the key itself when the table has no text for it).</summary>
	public static string str(this string key)
	{
		return MonoSingleton<LocalizeManager>.Instance.str(key);
	}

	/// <summary>Adds a scenario's localization.csv to the table; its keys replace those loaded before.</summary>
	public static bool loadScenarioLocalization(string path)
	{
		return MonoSingleton<LocalizeManager>.Instance.loadLocalization(path);
	}

	public static SystemLanguage currentLocale
	{
		get { return MonoSingleton<LocalizeManager>.Instance.currentLocale; }
	}
}
