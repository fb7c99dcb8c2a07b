using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds the localization table, read from localization.csv files (first column the key, then one column per
/// language named in the header row), and the current locale; tells listeners when the locale or the table changes.
/// </summary>
public class LocalizeManager : MonoSingleton<LocalizeManager>
{
	#region VARIABLES

	private readonly Dictionary<string, Dictionary<SystemLanguage, string>> pTexts = new Dictionary<string, Dictionary<SystemLanguage, string>>();
	private SystemLanguage pLocale = SystemLanguage.English;

	/// <summary>Raised after the locale or the table changed: displayed texts should be read again.</summary>
	public event Action OnLocaleChangedEvent;

	#endregion

	#region PROPERTIES

	public SystemLanguage currentLocale
	{
		get { return pLocale; }
	}

	/// <summary>The languages of the loaded tables, in column order.</summary>
	public List<SystemLanguage> availableLanguages { get; private set; } = new List<SystemLanguage>();

	/// <summary>The culture of the current locale (dates, numbers); the invariant culture when there is none.</summary>
	public CultureInfo currentCulture
	{
		get { return cultureFor(pLocale); }
	}

	#endregion

	#region METHODS

	protected override void OnSingletonAwake()
	{
		base.OnSingletonAwake();
		pLocale = Application.systemLanguage;
		loadLocalization(SystemUtil.combinePath(PathGameData.PathToGameDataDir, PathGameData.LocalizationDataFilename));
	}

	/// <summary>The text of key in the current locale, else in English, else the key itself.</summary>
	public string str(string key)
	{
		if (string.IsNullOrEmpty(key) || !pTexts.TryGetValue(key, out Dictionary<SystemLanguage, string> texts))
		{
			return key;
		}
		if (texts.TryGetValue(pLocale, out string text) && !string.IsNullOrEmpty(text))
		{
			return text;
		}
		if (texts.TryGetValue(SystemLanguage.English, out text) && !string.IsNullOrEmpty(text))
		{
			return text;
		}
		return key;
	}

	public void setLocale(SystemLanguage locale)
	{
		if (locale == pLocale)
		{
			return;
		}
		pLocale = locale;
		OnLocaleChangedEvent?.Invoke();
	}

	/// <summary>Moves to the next (or previous) language of the table.</summary>
	public void shiftCurrentLocale(bool forward)
	{
		int count = availableLanguages.Count;
		if (count == 0)
		{
			return;
		}
		int index = availableLanguages.IndexOf(pLocale);
		index = index < 0 ? 0 : (index + (forward ? 1 : count - 1)) % count;
		setLocale(availableLanguages[index]);
	}

	/// <summary>Adds the table of the CSV file at path: its keys replace the same keys loaded before; false if it cannot be read.</summary>
	public bool loadLocalization(string path)
	{
		if (!SystemUtil.fileExists(path))
		{
			Debug.LogWarning("LocalizeManager: no localization file at " + path);
			return false;
		}
		List<List<string>> rows = parseCsv(File.ReadAllText(path, Encoding.UTF8));
		if (rows.Count == 0)
		{
			return false;
		}
		var columns = new List<SystemLanguage?>();
		List<SystemLanguage> languages = availableLanguages;
		for (int c = 1; c < rows[0].Count; c++)
		{
			SystemLanguage? language = languageFor(rows[0][c]);
			columns.Add(language);
			if (language.HasValue && !languages.Contains(language.Value))
			{
				languages.Add(language.Value);
			}
		}
		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
			{
				continue;
			}
			var texts = new Dictionary<SystemLanguage, string>();
			for (int c = 1; c < row.Count && c - 1 < columns.Count; c++)
			{
				if (columns[c - 1].HasValue)
				{
					texts[columns[c - 1].Value] = row[c];
				}
			}
			pTexts[row[0]] = texts;
		}
		OnLocaleChangedEvent?.Invoke();
		return true;
	}

	/// <summary>The language of a header cell: a SystemLanguage name ("French") or an ISO code ("fr").</summary>
	private static SystemLanguage? languageFor(string header)
	{
		header = (header ?? string.Empty).Trim();
		if (header.Length == 0)
		{
			return null;
		}
		if (Enum.TryParse(header, true, out SystemLanguage language))
		{
			return language;
		}
		foreach (SystemLanguage l in Enum.GetValues(typeof(SystemLanguage)))
		{
			CultureInfo culture = cultureFor(l);
			if (culture != CultureInfo.InvariantCulture && string.Equals(culture.Name, header, StringComparison.OrdinalIgnoreCase))
			{
				return l;
			}
		}
		return null;
	}

	private static CultureInfo cultureFor(SystemLanguage locale)
	{
		string name = locale == SystemLanguage.ChineseSimplified ? "Chinese (Simplified)" : locale == SystemLanguage.ChineseTraditional ? "Chinese (Traditional)" : locale.ToString();
		foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
		{
			if (culture.EnglishName == name)
			{
				return culture;
			}
		}
		return CultureInfo.InvariantCulture;
	}

	/// <summary>RFC 4180 CSV: comma-separated, fields in double quotes may hold commas, quotes ("") and line breaks.</summary>
	private static List<List<string>> parseCsv(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else if (c == '"')
				{
					quoted = false;
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Clear();
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					i++;
				}
				row.Add(field.ToString());
				field.Clear();
				rows.Add(row);
				row = new List<string>();
			}
			else if (c != '\uFEFF')
			{
				field.Append(c);
			}
		}
		if (field.Length > 0 || row.Count > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}
		return rows;
	}

	#endregion
}
