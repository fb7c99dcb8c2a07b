/*
 * Converts between Unity colors and hex strings, formats a TimeSpan as hours, minutes and seconds,
 * and scales 0–255 channel values into Unity's 0–1 Color range.
 */
using System;
using System.Globalization;
using UnityEngine;

public class ConvertUtil {

    public static string ColorToHex(Color32 color) {
        // Each channel becomes two uppercase hex digits in RGBA order, so opaque red gives
        // "FF0000FF".
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
    }

    public static Color32 HexToColor(string hex) {
        // An empty string yields opaque black instead of being parsed.
        if (hex == string.Empty) {
            return (Color32)new Color(0, 0, 0, 1);
        }
        hex = hex.Replace("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace("#", "");//in case the string is formatted #FFFFFF
        byte a = 255;
        // After both prefixes are stripped, at least six hex digits must remain or Substring
        // throws. Alpha is read only when eight or more remain and otherwise stays 255, so
        // "#336699" gives (51, 102, 153, 255).
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        if (hex.Length >= 8) {
            a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
        }
        return new Color32(r, g, b, a);
    }

    public static string timeSpan2HHMMSS(TimeSpan t) {
        // hh is the 0–23 hour component, so whole days are dropped: a span of 1 day 2 hours
        // formats as "02:00:00".
        return string.Format(@"{0:hh\:mm\:ss}", t);
    }

    public static Color colorFrom255(float r, float g, float b, float a) {
        // Each channel is divided by 255, so (255, 128, 0, 255) becomes about (1, 0.502, 0, 1).
        return new Color(r/255f, g/255f, b/255f, a/255f);
    }
}
