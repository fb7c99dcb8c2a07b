// Stand-in for UnityEngine (Unity engine): Color, Color32 and ColorUtility (HTML colour strings).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);
		public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
		public static Color cyan => new Color(0f, 1f, 1f, 1f);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);

		public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
		public static Color LerpUnclamped(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

		public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
		{
			float max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b)), min = Math.Min(rgb.r, Math.Min(rgb.g, rgb.b)), d = max - min;
			V = max;
			S = max > 0f ? d / max : 0f;
			if (d <= 0f) { H = 0f; return; }
			float h;
			if (max == rgb.r) h = (rgb.g - rgb.b) / d;
			else if (max == rgb.g) h = 2f + (rgb.b - rgb.r) / d;
			else h = 4f + (rgb.r - rgb.g) / d;
			H = Mathf.Repeat(h / 6f, 1f);
		}

		public static Color HSVToRGB(float H, float S, float V)
		{
			if (S <= 0f) return new Color(V, V, V, 1f);
			float h = Mathf.Repeat(H, 1f) * 6f;
			int i = (int)Math.Floor(h);
			float f = h - i, p = V * (1f - S), q = V * (1f - S * f), t = V * (1f - S * (1f - f));
			switch (i % 6)
			{
				case 0: return new Color(V, t, p);
				case 1: return new Color(q, V, p);
				case 2: return new Color(p, V, t);
				case 3: return new Color(p, q, V);
				case 4: return new Color(t, p, V);
				default: return new Color(V, p, q);
			}
		}

		public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
		public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
		public static Color operator *(Color a, float d) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);
		public static Color operator *(float d, Color a) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);
		public static Color operator /(Color a, float d) => new Color(a.r / d, a.g / d, a.b / d, a.a / d);
		public static bool operator ==(Color a, Color b) => (Vector4)a == (Vector4)b;
		public static bool operator !=(Color a, Color b) => !(a == b);
		public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

		public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
		public override bool Equals(object other) => other is Color c && Equals(c);
		public override int GetHashCode() => ((Vector4)this).GetHashCode();
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		private static byte toByte(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255f);
		public static implicit operator Color32(Color c) => new Color32(toByte(c.r), toByte(c.g), toByte(c.b), toByte(c.a));
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		public override string ToString() => string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
	}

	public static class ColorUtility
	{
		private static readonly Dictionary<string, string> pNamed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "red", "FF0000" }, { "cyan", "00FFFF" }, { "blue", "0000FF" }, { "darkblue", "0000A0" }, { "lightblue", "ADD8E6" },
			{ "purple", "800080" }, { "yellow", "FFFF00" }, { "lime", "00FF00" }, { "fuchsia", "FF00FF" }, { "white", "FFFFFF" },
			{ "silver", "C0C0C0" }, { "grey", "808080" }, { "gray", "808080" }, { "black", "000000" }, { "orange", "FFA500" },
			{ "brown", "A52A2A" }, { "maroon", "800000" }, { "green", "008000" }, { "olive", "808000" }, { "navy", "000080" },
			{ "teal", "008080" }, { "aqua", "00FFFF" }, { "magenta", "FF00FF" }
		};

		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(0f, 0f, 0f, 1f);
			if (string.IsNullOrEmpty(htmlString)) return false;
			string hex;
			if (htmlString[0] == '#') hex = htmlString.Substring(1);
			else if (!pNamed.TryGetValue(htmlString, out hex)) return false;
			if (hex.Length == 3 || hex.Length == 4)
			{
				string wide = "";
				foreach (char c in hex) wide += new string(c, 2);
				hex = wide;
			}
			if (hex.Length != 6 && hex.Length != 8) return false;
			if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
			if (hex.Length == 6) v = (v << 8) | 0xFF;
			color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
			return true;
		}
	}
}
