/*
 * Holds per-language names and descriptions for an item and returns the text for the locale that
 * LocalizeManager reports. fromDictionary fills both maps from the "locaNames" and
 * "locaDescriptions" entries of a parsed dictionary. The getters look up the locale on every read,
 * so a locale change shows on the next access.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class LocalizedItem
{
	/// <summary>
	/// Stays null until fromDictionary finds a parsable language key, and the getters treat null
	/// the same as empty.
	/// </summary>
	public Dictionary<SystemLanguage, string> localizedNames { get; protected set; }
	public Dictionary<SystemLanguage, string> localizedDescriptions { get; protected set; }

	public string localizedName
	{
		get
		{
			if (DictionaryUtil.isNullOrEmpty(localizedNames))
				return string.Empty;
			// Lookup goes current locale, then English, then empty string; e.g. with English and
			// French stored and the locale German, the English name is returned.
			var locale = MonoSingleton<LocalizeManager>.Instance.currentLocale;
			if (localizedNames.ContainsKey(locale))
				return localizedNames[locale];
			// If it is not there then use english
			if (localizedNames.ContainsKey(SystemLanguage.English))
				return localizedNames[SystemLanguage.English];
			return string.Empty;
		}
	}

	public string localizedDescription
	{
		get
		{
			if (DictionaryUtil.isNullOrEmpty(localizedDescriptions))
				return string.Empty;
			var locale = MonoSingleton<LocalizeManager>.Instance.currentLocale;
			if (localizedDescriptions.ContainsKey(locale))
				return localizedDescriptions[locale];
			// If it is not there then use english
			if (localizedDescriptions.ContainsKey(SystemLanguage.English))
				return localizedDescriptions[SystemLanguage.English];
			// Unlike the name, a missing description falls back to a fixed placeholder.
			return "No Description Available";
		}
	}

	/// <summary>
	/// Returns false only for a null or empty input; missing or malformed sections still give true.
	/// </summary>
	public virtual bool fromDictionary(Dictionary<string, object> dict)
	{
		if (DictionaryUtil.isNullOrEmpty(dict))
			return false;
		// Localized Names
		if (dict.ContainsKey("locaNames"))
		{
			var objDict = dict["locaNames"] as Dictionary<string, object>;
			var locale = SystemLanguage.English;
			if(objDict != null)
				foreach (var key in objDict.Keys)
				{
					if(!TextUtil.isNullOrEmpty(key))
					{
						var parsable = true;
						try
						{
							// The key must be an enum member name with matching case: "French"
							// parses, but "french" throws and is skipped.
							locale = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), key);
						}
						catch
						{
							parsable = false;
						}
						if(parsable)
						{
							if (localizedNames == null)
								localizedNames = new Dictionary<SystemLanguage, string>();
							// A language already loaded is never overwritten; values that are not
							// strings are stored as null.
							if (!localizedNames.ContainsKey(locale))
								localizedNames[locale] = objDict[key] as string;
						}
					}
				}
		}

		// Localized Descriptions
		if (dict.ContainsKey("locaDescriptions"))
		{
			var objDict = dict["locaDescriptions"] as Dictionary<string, object>;
			var locale = SystemLanguage.English;
			if (objDict != null)
				foreach (var key in objDict.Keys)
				{
					if (!TextUtil.isNullOrEmpty(key))
					{
						var parsable = true;
						try
						{
							locale = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), key);
						}
						catch
						{
							parsable = false;
						}
						if (parsable)
						{
							if (localizedDescriptions == null)
								localizedDescriptions = new Dictionary<SystemLanguage, string>();
							if (!localizedDescriptions.ContainsKey(locale))
								localizedDescriptions[locale] = objDict[key] as string;
						}
					}
				}
		}

		return true;
	}
}
