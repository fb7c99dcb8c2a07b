// Guardian stands in for the activation-key check of the original game, which validated keys against a licence
// service that cannot be had here. It therefore REFUSES EVERY KEY: no key, setting or start passes it (see
// PLAN.md "Licence"). Only the key's form is looked at, so the log can say why a key was refused.
using System.Text;
using UnityEngine;

public static class Guardian
{
	#region VARIABLES

	private static string[] pKeys;

	/// <summary>Characters per group in a typed key ("XXXXXX-XXXXXX-...").</summary>
	public static int Spacing { get; set; } = 6;

	#endregion

	#region METHODS

	/// <summary>Keeps the theme's key table (one entry per check slot).</summary>
	public static void Init(string[] keys)
	{
		pKeys = keys;
	}

	/// <summary>Always false: a well-formed key would have to be confirmed by the licence service, which is absent.</summary>
	public static bool ValidateKey(string key, int check, string checkKey)
	{
		string plain = normalize(key);
		if (plain.Length == 0 || (Spacing > 0 && plain.Length % Spacing != 0))
		{
			Debug.Log("Guardian: malformed activation key refused");
			return false;
		}
		if (pKeys == null || check < 0 || check >= pKeys.Length || string.IsNullOrEmpty(checkKey))
		{
			Debug.Log("Guardian: no key table for check " + check + ", key refused");
			return false;
		}
		Debug.Log("Guardian: the licence service is not available, activation key refused");
		return false;
	}

	/// <summary>The key in upper case without its group separators and blanks.</summary>
	private static string normalize(string key)
	{
		var sb = new StringBuilder();
		foreach (char c in key ?? string.Empty)
		{
			if (char.IsLetterOrDigit(c))
			{
				sb.Append(char.ToUpperInvariant(c));
			}
		}
		return sb.ToString();
	}

	#endregion
}
