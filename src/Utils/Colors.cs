using UnityEngine;

/// <summary>
/// Colour constants and colour arithmetic (alpha, HSV) used by the views.
/// </summary>
public static class Colors
{
	public static readonly Color Orange = new Color(1f, 0.5f, 0f, 1f);
	public static readonly Color White = Color.white;

	/// <summary>Green for a gain, red for a loss, white for none.</summary>
	public static Color colorForDelta(double delta)
	{
		if (delta > 0)
		{
			return Color.green;
		}
		return delta < 0 ? Color.red : White;
	}

	public static Color colorForDelta(double baseValue, double value)
	{
		return colorForDelta(value - baseValue);
	}

	public static Color toAlphaColor(this Color c, float alpha)
	{
		return new Color(c.r, c.g, c.b, alpha);
	}

	public static Color toTransparentColor(this Color c)
	{
		return toAlphaColor(c, 0f);
	}

	public static Color toOpaqueColor(this Color c)
	{
		return toAlphaColor(c, 1f);
	}

	/// <summary>The colour with its HSV value (brightness) moved by delta, clamped to 0..1.</summary>
	public static Color changeHSVValue(this Color c, float delta)
	{
		Color.RGBToHSV(c, out float h, out float s, out float v);
		return toAlphaColor(Color.HSVToRGB(h, s, Mathf.Clamp01(v + delta)), c.a);
	}

	/// <summary>The colour with its HSV saturation moved by delta, clamped to 0..1.</summary>
	public static Color changeHSVSaturation(this Color c, float delta)
	{
		Color.RGBToHSV(c, out float h, out float s, out float v);
		return toAlphaColor(Color.HSVToRGB(h, Mathf.Clamp01(s + delta), v), c.a);
	}
}
