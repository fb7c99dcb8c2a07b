using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// String helpers: emptiness, rich-text colouring, signed deltas, casualty descriptions.
/// </summary>
public static class TextUtil
{
	/// <summary>The named colours of Unity rich text (&lt;color=name&gt;).</summary>
	public enum TextColorType
	{
		black,
		green,
		lightblue,
		lime,
		magenta,
		maroon,
		orange,
		purple,
		red,
		white,
		yellow
	}

	#region EMPTINESS

	public static bool isNullOrEmpty(this string s)
	{
		return string.IsNullOrEmpty(s);
	}

	public static bool isNotEmpty(this string s)
	{
		return !string.IsNullOrEmpty(s);
	}

	/// <summary>The string without its last count characters (the trailing line break by default).</summary>
	public static string removeLastCharacters(this string s, int count = -1)
	{
		if (string.IsNullOrEmpty(s))
		{
			return s;
		}
		if (count < 0)
		{
			count = s.EndsWith(Environment.NewLine) ? Environment.NewLine.Length : 1;
		}
		return count >= s.Length ? string.Empty : s.Substring(0, s.Length - count);
	}

	#endregion

	#region COLOURS

	public static string toColor(this string text, TextColorType color = TextColorType.yellow)
	{
		return string.Format("<color={0}>{1}</color>", color, text);
	}

	public static string toColor(this string text, Color color)
	{
		return string.Format("<color=#{0}>{1}</color>", ConvertUtil.ColorToHex(color), text);
	}

	/// <summary>Green above the base value, red below, normalColor when equal; inactiveColor when inactive.</summary>
	public static Color colorForVariationInt(int baseValue, int value, Color normalColor, Color inactiveColor, bool lightVariations = false, bool inactive = false)
	{
		if (inactive)
		{
			return inactiveColor;
		}
		return colorForVariationDouble(baseValue, value, normalColor, lightVariations);
	}

	public static Color colorForVariationDouble(double baseValue, double value, Color normalColor, bool lightVariations = false)
	{
		if (value > baseValue)
		{
			return lightVariations ? new Color(0.5f, 1f, 0.5f) : new Color(0f, 0.6f, 0f);
		}
		if (value < baseValue)
		{
			return lightVariations ? new Color(1f, 0.45f, 0.45f) : new Color(0.75f, 0f, 0f);
		}
		return normalColor;
	}

	#endregion

	#region DELTAS

	/// <summary>"+3", "-2", "0" ("+0" when zeroIsPlus).</summary>
	public static string intToDeltaString(int value, bool zeroIsPlus = false)
	{
		return (value > 0 || (value == 0 && zeroIsPlus) ? "+" : string.Empty) + value.ToString(CultureInfo.InvariantCulture);
	}

	public static string doubleToDeltaString(double value, bool zeroIsPlus = false)
	{
		return (value > 0 || (value == 0 && zeroIsPlus) ? "+" : string.Empty) + value.ToString("0.##", CultureInfo.InvariantCulture);
	}

	#endregion

	#region CASUALTIES

	/// <summary>"Killed (Combat)" or "Damaged (Combat)", localized, coloured red for a death.</summary>
	public static string getCasualtyDescriptionFor(UnitDamageCause cause, Guid contextId, bool killed)
	{
		string what = killed ? L.str("Casualty_Killed") : L.str("Casualty_Damaged");
		string text = string.Format("{0} ({1})", what, L.str("UnitDamageCause_" + cause));
		return toColor(text, killed ? TextColorType.red : TextColorType.orange);
	}

	/// <summary>Each unit of the deaths and damages with its description (a death wins over the damages of the same unit).</summary>
	public static Dictionary<Unit, string> getUnitCasualtyDescription(List<UnitDeathInfo> deaths, List<UnitDamageInfo> damages)
	{
		var result = new Dictionary<Unit, string>();
		if (damages != null)
		{
			foreach (UnitDamageInfo damage in damages)
			{
				Unit unit = GM.sc.Units[damage.unitId];
				if (unit != null)
				{
					result[unit] = getCasualtyDescriptionFor(damage.cause, damage.contextEntityId, damage.death);
				}
			}
		}
		if (deaths != null)
		{
			foreach (UnitDeathInfo death in deaths)
			{
				Unit unit = GM.sc.Units[death.unitId];
				if (unit != null)
				{
					result[unit] = getCasualtyDescriptionFor(death.cause, death.contextEntityId, true);
				}
			}
		}
		return result;
	}

	#endregion
}
