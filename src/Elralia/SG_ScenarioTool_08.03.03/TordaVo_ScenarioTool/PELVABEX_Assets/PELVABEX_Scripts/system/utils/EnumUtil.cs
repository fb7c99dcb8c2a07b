/*
 * Generic helpers for enum types: list their values or names, step to the next or previous value
 * with wraparound, pick a random value, and convert between enum, int and string. Values come from
 * Enum.GetValues, which orders them by their underlying numeric value. The excludeNone options,
 * next and previous therefore treat index 0 as the member to skip.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

public static class EnumTypes
{
    public static Array toArray<T>() where T : struct, IConvertible
    {
        return Enum.GetValues(typeof(T));
    }

    /// <summary>
    /// Names come back in numeric order; with excludeNone the loop starts at index 1, so for {A=0,
    /// B=1, C=2} the result is [B, C].
    /// </summary>
    public static List<string> toString<T>(bool excludeNone = true) where T : struct, IConvertible
    {
        T[] enumValues = enum2ValuesArray<T>();
        if (enumValues == null) { return null; }

        int j = enumValues.Length;
        List<string> strValues = new List<string>();

        int start = excludeNone ? 1 : 0;

        for (int i = start; i < j; i++)
        {
            strValues.Add(enumValues[i].ToString());
        }

        return strValues;
    }

    public static T random<T>() where T : struct, IConvertible
    {
        Array values = Enum.GetValues(typeof(T));
        return (T)values.GetValue(SystemUtil.randomRange(0, values.Length - 1));
    }

    public static T next<T>(T current, bool excludeNone = true) where T : struct, IConvertible
    {
        Array values = Enum.GetValues(typeof(T));
        int amountOfValues = values.Length;
        int id = 0;

        // If current is never matched, id stays 0, and the result is the value at index 1.
        for (int i = 0; i < amountOfValues; i++)
        {
            if (Object.Equals(values.GetValue(i), current))
            {
                id = i;
                break;
            }
        }

        // From the last value this wraps to index 1 when excludeNone is set, else to index 0; with
        // {A, B, C} and excludeNone, next(C) gives B.
        if (id == values.Length - 1)
        {
            return excludeNone ? (T)values.GetValue(1) : (T)values.GetValue(0);
        }
        else
        {
            return (T)values.GetValue(id + 1);
        }
    }
    public static T previous<T>(T current, bool excludeNone = true) where T : struct, IConvertible
    {
        Array values = Enum.GetValues(typeof(T));
        int amountOfValues = values.Length;
        int id = 0;

        for (int i = 0; i < amountOfValues; i++)
        {
            if (Object.Equals(values.GetValue(i), current))
            {
                id = i;
                break;
            }
        }

        // Index 0 and index 1 both wrap to the last value whatever excludeNone says; with {A, B,
        // C}, previous(B) gives C, and an unmatched current also gives C.
        if (id == 0 || id == 1)
        {
            return (T)values.GetValue(values.Length - 1);
        }
        else
        {
            return (T)values.GetValue(id - 1);
        }
    }

    public static int enumType2Int<T>(this T v) where T : struct, IConvertible
    {
        // Convert.ToInt32 throws OverflowException when the enum's underlying value lies outside
        // the int range.
        return Convert.ToInt32(v);
    }
    public static T int2EnumType<T>(this int v) where T : struct, IConvertible
    {
        // Enum.ToObject does not require v to be a defined member, so an undefined number comes
        // back as that number typed as T.
        return (T)Enum.ToObject(typeof(T), v);
    }
    public static T str2EnumType<T>(this string v, T defaultVal = default(T)) where T : struct, IConvertible
    {
        try
        {
            // Enum.Parse is case-sensitive in this overload and throws on null, empty or unknown
            // names, all of which return defaultVal; numeric strings parse even when no member has
            // that number.
            return (T) Enum.Parse(typeof(T), v);
        }
        catch
        {
            return defaultVal;
        }
    }
    public static Dictionary<int, string> enum2Dictionary<T>() where T : struct
    {
        Dictionary<int, string> toReturn = new Dictionary<int, string>();

        foreach (var s in Enum.GetValues(typeof(T)))
        {
            try
            {
                // Members that share a number end up under one key; values whose conversion to int
                // throws are skipped by the empty catch.
                toReturn[Convert.ToInt32(s, CultureInfo.InvariantCulture)] = s.ToString();
            }
            catch { }
        }

        return toReturn;
    }

    public static T[] enum2ValuesArray<T>() where T : struct
    {
        return Enum.GetValues(typeof(T)) as T[];
    }
    public static List<T> complementSet<T>(List<T> set) where T : struct, IConvertible {
        List<T> availableValues = enum2ValuesArray<T>().ToList();

        // A null or empty set returns every value; otherwise the result keeps the values that set
        // lacks, in numeric order.
        if (ListUtil.isNullOrEmpty(set)) { return availableValues; }

        List<T> complement = new List<T>();

        int i, m = availableValues.Count;
        for (i = 0; i < m; ++i) {
            if (!set.Contains(availableValues[i])) {
                complement.Add(availableValues[i]);
            }
        }

        return complement;
    }
}
