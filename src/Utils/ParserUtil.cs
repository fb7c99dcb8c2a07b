/*
 * Converts between JSON files and plain dictionaries, and reads typed values out of those
 * dictionaries with lenient conversion. Load strips a UTF-8 byte order mark, then readValue walks
 * the Utf8JsonReader tokens recursively into dictionaries, lists, strings, long, double and bool.
 * Save builds the whole text in memory with writeValue and then writes it to disk in one call. The
 * getters share tryGet, which treats a missing key, a null dictionary and a stored null alike, and
 * then the try* converters, so a number stored as a string, bool or enum can still be read. No
 * state is kept between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Reads and writes the game's JSON data. A JSON file parses into a Dictionary&lt;string, object&gt;: objects as
/// Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, integers as long, other numbers as double.
/// The typed getters read such a dictionary and answer the given default when the key is missing or unreadable.
/// Written values: Guid and enums as their string, vectors as {x, y(, z)}.
/// </summary>
public static class ParserUtil
{
	#region FILES

	/// <summary>The dictionary in the JSON file at path; null if the file is missing or is not a JSON object.</summary>
	public static Dictionary<string, object> Load(string path)
	{
		// A missing path returns null without a warning, unlike a parse error, which is logged.
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
		{
			return null;
		}
		try
		{
			var options = new JsonReaderOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			ReadOnlySpan<byte> bytes = File.ReadAllBytes(path);
			// The UTF-8 byte order mark is three bytes, and the reader would reject it, so it is
			// sliced off before reading.
			var reader = new Utf8JsonReader(bytes.StartsWith(System.Text.Encoding.UTF8.Preamble) ? bytes.Slice(3) : bytes, options);
			// Read moves onto the first token, because readValue expects the reader to be
			// positioned on the value it converts already. An empty file gives null here.
			if (!reader.Read())
			{
				return null;
			}
			// A top-level array or scalar parses fine but fails the cast, so it also gives null.
			return readValue(ref reader) as Dictionary<string, object>;
		}
		catch (Exception e)
		{
			Debug.LogWarning(string.Format("ParserUtil.Load: cannot parse {0}: {1}", path, e.Message));
			return null;
		}
	}

	/// <summary>Writes dict as indented JSON to path (creating its directory). An existing file is only replaced when force is set.</summary>
	public static bool Save(Dictionary<string, object> dict, string path, bool force)
	{
		if (dict == null || string.IsNullOrEmpty(path))
		{
			return false;
		}
		// This check comes before the try block, so the exception reaches the caller rather than
		// turning into false.
		if (!force && File.Exists(path))
		{
			throw new FileExistsException(path);
		}
		try
		{
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}
			// The JSON is built fully in memory first, so a throw inside writeValue happens before
			// any existing file is touched.
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					writeValue(writer, dict);
				}
				File.WriteAllBytes(path, stream.ToArray());
			}
			return true;
		}
		catch (IOException e)
		{
			Debug.LogWarning(string.Format("ParserUtil.Save: cannot write {0}: {1}", path, e.Message));
			return false;
		}
		catch (UnauthorizedAccessException e)
		{
			Debug.LogWarning(string.Format("ParserUtil.Save: cannot write {0}: {1}", path, e.Message));
			return false;
		}
	}

	/// <summary>
	/// Converts the value under the reader's current token and leaves the reader on that value's
	/// last token (its end token for an object or array), which is what lets the loops below go on
	/// with Read.
	/// </summary>
	private static object readValue(ref Utf8JsonReader reader)
	{
		switch (reader.TokenType)
		{
			case JsonTokenType.StartObject:
				var dict = new Dictionary<string, object>();
				// Each loop pass starts on a property name, and the following Read steps onto its
				// value. A repeated key keeps its last value.
				while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
				{
					string key = reader.GetString();
					reader.Read();
					dict[key] = readValue(ref reader);
				}
				return dict;
			case JsonTokenType.StartArray:
				var list = new List<object>();
				while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
				{
					list.Add(readValue(ref reader));
				}
				return list;
			case JsonTokenType.String:
				return reader.GetString();
			case JsonTokenType.Number:
				// An integral number that fits a long comes back as long, so 42 gives 42L. A value
				// such as 4.5, or an integer too big for long, falls to double.
				if (reader.TryGetInt64(out long l))
				{
					return l;
				}
				return reader.GetDouble();
			case JsonTokenType.True:
				return true;
			case JsonTokenType.False:
				return false;
			// JSON null lands here, as does any other token type.
			default:
				return null;
		}
	}

	private static void writeValue(Utf8JsonWriter writer, object value)
	{
		// Case order matters. string comes before IEnumerable, or a string would be written as an
		// array of characters. IDictionary and the two-dimensional Array also come before
		// IEnumerable, or they would be written as flat lists of entries or cells.
		switch (value)
		{
			case null:
				writer.WriteNullValue();
				break;
			case string s:
				writer.WriteStringValue(s);
				break;
			case bool b:
				writer.WriteBooleanValue(b);
				break;
			case Enum e:
				writer.WriteStringValue(e.ToString());
				break;
			case Guid g:
				writer.WriteStringValue(g.ToString());
				break;
			case float f:
				writer.WriteNumberValue(f);
				break;
			case double d:
				writer.WriteNumberValue(d);
				break;
			case decimal m:
				writer.WriteNumberValue(m);
				break;
			// ulong has its own case because its upper range does not fit in long; every other
			// integer type is widened to long.
			case ulong ul:
				writer.WriteNumberValue(ul);
				break;
			case sbyte or byte or short or ushort or int or uint or long:
				writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
				break;
			case DateTime dt:
				writer.WriteStringValue(dt.ToString("o", CultureInfo.InvariantCulture));
				break;
			case Vector2 v2:
				writeValue(writer, Vector2ToDict(v2));
				break;
			case Vector3 v3:
				// A Vector3 writes z as well, which GetVector3 reads back.
				writeValue(writer, new Dictionary<string, object> { ["x"] = v3.x, ["y"] = v3.y, ["z"] = v3.z });
				break;
			case IDictionary map:
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in map)
				{
					// Keys of any type become strings through the invariant culture, so an int key
					// 7 is written as "7".
					writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					writeValue(writer, entry.Value);
				}
				writer.WriteEndObject();
				break;
			case Array array when array.Rank == 2:
				writer.WriteStartArray();
				for (int i = 0; i < array.GetLength(0); i++)
				{
					writer.WriteStartArray();
					for (int j = 0; j < array.GetLength(1); j++)
					{
						writeValue(writer, array.GetValue(i, j));
					}
					writer.WriteEndArray();
				}
				writer.WriteEndArray();
				break;
			case IEnumerable items:
				writer.WriteStartArray();
				foreach (object item in items)
				{
					writeValue(writer, item);
				}
				writer.WriteEndArray();
				break;
			default:
				// Any other type falls back to its invariant string, and reading it back gives
				// that string, not the original type.
				writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
				break;
		}
	}

	#endregion

	#region CONVERSIONS

	private static bool tryGet(Dictionary<string, object> dict, string key, out object value)
	{
		value = null;
		// A key stored with a null value counts as missing, so every getter answers its default
		// for a JSON null.
		return dict != null && key != null && dict.TryGetValue(key, out value) && value != null;
	}

	private static bool tryDouble(object value, out double result)
	{
		switch (value)
		{
			case string s:
				// Surrounding spaces and a trailing percent sign are dropped, so " 50% " parses as
				// 50; GetPercentage then scales it.
				return double.TryParse(s.Trim().TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
			case bool b:
				result = b ? 1 : 0;
				return true;
			case Enum e:
				// An enum counts as its underlying number.
				result = Convert.ToInt64(e, CultureInfo.InvariantCulture);
				return true;
			// Covers the numeric types. An IConvertible that cannot become a double, such as a
			// DateTime, throws and ends in false.
			case IConvertible c:
				try
				{
					result = c.ToDouble(CultureInfo.InvariantCulture);
					return true;
				}
				catch (Exception)
				{
					break;
				}
		}
		result = 0;
		return false;
	}

	private static bool tryLong(object value, out long result)
	{
		if (value is long l)
		{
			result = l;
			return true;
		}
		// Integer strings are parsed directly, so values beyond double's exact range, such as
		// long.MaxValue, keep every digit.
		if (value is string s && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
		{
			return true;
		}
		// Anything else goes through double and is rounded with Math.Round's default to-even rule:
		// 2.5 gives 2, 3.5 gives 4 and "2.7" gives 3.
		if (tryDouble(value, out double d) && d >= long.MinValue && d <= long.MaxValue)
		{
			result = (long)Math.Round(d);
			return true;
		}
		result = 0;
		return false;
	}

	private static bool tryGuid(object value, out Guid result)
	{
		if (value is Guid g)
		{
			result = g;
			return true;
		}
		// A non-string becomes null here, which Guid.TryParse rejects.
		return Guid.TryParse(value as string, out result);
	}

	private static bool tryEnum<T>(object value, out T result) where T : struct
	{
		if (value is T t)
		{
			result = t;
			return true;
		}
		if (value is string s)
		{
			// Names match case-insensitively, and Enum.TryParse also takes a numeric string such
			// as "2".
			if (Enum.TryParse(s.Trim(), true, out result))
			{
				return true;
			}
		}
		else if (tryLong(value, out long l))
		{
			// Any integer converts, whether or not T defines a member with that value.
			result = (T)Enum.ToObject(typeof(T), l);
			return true;
		}
		result = default(T);
		return false;
	}

	/// <summary>The items of a JSON array (or of any list); null if value is not one.</summary>
	private static IEnumerable asList(object value)
	{
		// A string is an IEnumerable of its characters, so it is ruled out explicitly.
		return value is string ? null : value as IEnumerable;
	}

	public static float ToFloat(string value, float defaultValue)
	{
		// Uses the same lenient string rules as the getters, so "12.5%" gives 12.5.
		return tryDouble(value, out double d) ? (float)d : defaultValue;
	}

	public static T ToEnum<T>(string value, T defaultValue) where T : struct
	{
		return tryEnum(value, out T result) ? result : defaultValue;
	}

	public static Dictionary<string, object> Vector2ToDict(Vector2 v)
	{
		return new Dictionary<string, object> { ["x"] = v.x, ["y"] = v.y };
	}

	#endregion

	#region GETTERS

	public static bool GetBoolean(this Dictionary<string, object> dict, string key, bool defaultValue = false)
	{
		if (!tryGet(dict, key, out object value))
		{
			return defaultValue;
		}
		if (value is bool b)
		{
			return b;
		}
		// bool.TryParse takes "true" or "false" in any case. Other text, such as "1", goes on to
		// the numeric rule, where any nonzero number is true.
		if (value is string s && bool.TryParse(s.Trim(), out b))
		{
			return b;
		}
		return tryDouble(value, out double d) ? d != 0 : defaultValue;
	}

	public static string GetString(this Dictionary<string, object> dict, string key, string defaultValue = "")
	{
		if (!tryGet(dict, key, out object value))
		{
			return defaultValue;
		}
		// Non-strings are converted in the invariant culture: 3L gives "3", 0.5 gives "0.5" and
		// true gives "True".
		return value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	/// <summary>A file path: stored with either separator, answered with '/'.</summary>
	public static string GetPath(this Dictionary<string, object> dict, string key, string defaultValue = "")
	{
		// null is passed as the default so that a missing key can be told apart and answered with
		// this method's own default.
		string path = GetString(dict, key, null);
		return path == null ? defaultValue : path.Replace('\\', '/');
	}

	public static int GetInt32(this Dictionary<string, object> dict, string key, int defaultValue = 0)
	{
		// A value outside the int range answers the default rather than a wrapped number.
		if (tryGet(dict, key, out object value) && tryLong(value, out long l) && l >= int.MinValue && l <= int.MaxValue)
		{
			return (int)l;
		}
		return defaultValue;
	}

	public static uint GetUInt32(this Dictionary<string, object> dict, string key, uint defaultValue = 0)
	{
		// A negative stored value answers the default.
		if (tryGet(dict, key, out object value) && tryLong(value, out long l) && l >= 0 && l <= uint.MaxValue)
		{
			return (uint)l;
		}
		return defaultValue;
	}

	public static float GetFloat(this Dictionary<string, object> dict, string key, float defaultValue = 0f)
	{
		return tryGet(dict, key, out object value) && tryDouble(value, out double d) ? (float)d : defaultValue;
	}

	public static double GetDouble(this Dictionary<string, object> dict, string key, double defaultValue = 0)
	{
		return tryGet(dict, key, out object value) && tryDouble(value, out double d) ? d : defaultValue;
	}

	/// <summary>A percentage stored as 0..100 (or "50%"), answered as a fraction 0..1.</summary>
	public static float GetPercentage(this Dictionary<string, object> dict, string key, float defaultValue = 0f)
	{
		// Scales by 0.01, so 50 or "50%" gives 0.5 and 150 gives 1.5; the result is not clamped.
		return tryGet(dict, key, out object value) && tryDouble(value, out double d) ? (float)(d * 0.01) : defaultValue;
	}

	public static Guid GetGuid(this Dictionary<string, object> dict, string key, Guid defaultValue = default(Guid))
	{
		return tryGet(dict, key, out object value) && tryGuid(value, out Guid g) ? g : defaultValue;
	}

	public static T GetEnum<T>(this Dictionary<string, object> dict, string key, T defaultValue) where T : struct
	{
		return tryGet(dict, key, out object value) && tryEnum(value, out T result) ? result : defaultValue;
	}

	public static T GetGeneric<T>(this Dictionary<string, object> dict, string key, T defaultValue = default(T))
	{
		// Only an exact type match counts, with no conversion. A parsed integer is a long, so
		// GetGeneric<int> on it answers the default.
		return tryGet(dict, key, out object value) && value is T t ? t : defaultValue;
	}

	public static Vector2 GetVector2(this Dictionary<string, object> dict, Vector2 defaultValue)
	{
		// Reads x and y from dict itself, not from a key under it. Both keys must be present, and
		// one that is present but unreadable takes the default's component.
		if (dict == null || !dict.ContainsKey("x") || !dict.ContainsKey("y"))
		{
			return defaultValue;
		}
		return new Vector2(GetFloat(dict, "x", defaultValue.x), GetFloat(dict, "y", defaultValue.y));
	}

	/// <summary>A vector stored as {x, y, z}; a stored {x, y} keeps z at 0.</summary>
	public static Vector3 GetVector3(this Dictionary<string, object> dict, string key, Vector3 defaultValue)
	{
		var v = GetGeneric<Dictionary<string, object>>(dict, key, null);
		if (v == null || !v.ContainsKey("x") || !v.ContainsKey("y"))
		{
			return defaultValue;
		}
		// A missing z becomes 0, not the default's z.
		return new Vector3(GetFloat(v, "x", defaultValue.x), GetFloat(v, "y", defaultValue.y), GetFloat(v, "z", 0f));
	}

	public static List<Guid> GetGuidList(this Dictionary<string, object> dict, string key, List<Guid> defaultValue = null)
	{
		if (!tryGet(dict, key, out object value) || asList(value) == null)
		{
			return defaultValue;
		}
		var result = new List<Guid>();
		// Entries that are neither a Guid nor a Guid string are skipped, so the list can be
		// shorter than the stored array.
		foreach (object item in asList(value))
		{
			if (tryGuid(item, out Guid g))
			{
				result.Add(g);
			}
		}
		return result;
	}

	public static List<string> GetStringList(this Dictionary<string, object> dict, string key, List<string> defaultValue = null)
	{
		if (!tryGet(dict, key, out object value) || asList(value) == null)
		{
			return defaultValue;
		}
		var result = new List<string>();
		foreach (object item in asList(value))
		{
			if (item != null)
			{
				// Null entries are skipped, and other non-strings are converted as in GetString.
				result.Add(item as string ?? Convert.ToString(item, CultureInfo.InvariantCulture));
			}
		}
		return result;
	}

	public static List<int> GetIntList(this Dictionary<string, object> dict, string key, List<int> defaultValue = null)
	{
		if (!tryGet(dict, key, out object value) || asList(value) == null)
		{
			return defaultValue;
		}
		var result = new List<int>();
		foreach (object item in asList(value))
		{
			// Unreadable entries are skipped, so positions in the stored array are not kept.
			if (tryLong(item, out long l))
			{
				result.Add((int)l);
			}
		}
		return result;
	}

	/// <summary>A list of enum values; an unreadable entry gives invalidValue; a missing key gives null.</summary>
	public static List<T> CreateEnumList<T>(this Dictionary<string, object> dict, string key, T invalidValue) where T : struct
	{
		if (!tryGet(dict, key, out object value) || asList(value) == null)
		{
			return null;
		}
		var result = new List<T>();
		foreach (object item in asList(value))
		{
			// Unlike the other list getters, every entry keeps its place, with invalidValue
			// standing for one that does not read.
			result.Add(tryEnum(item, out T e) ? e : invalidValue);
		}
		return result;
	}

	/// <summary>A rectangular int array stored as an array of rows.</summary>
	public static int[,] Get2DIntArray(this Dictionary<string, object> dict, string key, int[,] defaultValue)
	{
		if (!tryGet(dict, key, out object value) || asList(value) == null)
		{
			return defaultValue;
		}
		var rows = new List<List<int>>();
		int columns = 0;
		foreach (object row in asList(value))
		{
			var cells = new List<int>();
			// A row that is not a list reads as an empty row.
			foreach (object cell in asList(row) ?? new List<object>())
			{
				// A cell that does not read as an integer becomes 0.
				cells.Add(tryLong(cell, out long l) ? (int)l : 0);
			}
			columns = Math.Max(columns, cells.Count);
			rows.Add(cells);
		}
		// The column count is the longest row's length, and shorter rows leave zeros: [[1,2],[3]]
		// gives a 2×2 array with result[1,1] = 0.
		var result = new int[rows.Count, columns];
		for (int i = 0; i < rows.Count; i++)
		{
			for (int j = 0; j < rows[i].Count; j++)
			{
				result[i, j] = rows[i][j];
			}
		}
		return result;
	}

	#endregion
}
