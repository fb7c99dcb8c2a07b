/*
 * Extension methods for dictionaries: a reverse lookup by value, null-or-empty checks, conditional
 * removal by key or by value, a maximum search driven by a scoring function, and a
 * one-line-per-entry dump. The removal methods snapshot the keys first so they can delete while
 * walking the dictionary. The scoring searches return a default pair for null or empty input
 * instead of throwing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class DictionaryUtil {

    public static T firstKeyForValue<T, U>(this Dictionary<T, U> dict, U val)
    {
        // Linear search in key enumeration order using the default equality comparer. It returns
        // the first matching key and throws ArgumentException when no value matches.
        foreach (T key in dict.Keys) {
          if (EqualityComparer<U>.Default.Equals(dict[key], val))
            return key;
        }
        throw new ArgumentException("Dictionary does not contain the given value");
    }

    public static bool isNullOrEmpty<T, U>(this Dictionary<T, U> o) {
        return o == null || o.Count == 0;
    }

    /// <summary>
    /// Non-generic overloads cover any IDictionary, such as Hashtable, that the generic Dictionary
    /// overloads above don't match.
    /// </summary>
    public static bool isNullOrEmpty(this IDictionary o) {
        return o == null || o.Count == 0;
    }

    public static bool isNotEmpty<T, U>(this Dictionary<T, U> o) {
        return !(o == null || o.Count == 0);
    }

    public static bool isNotEmpty(this IDictionary o) {
        return o != null && o.Count > 0;
    }

    public static void RemoveAllOnKeys<T, U>(this Dictionary<T, U> d, Predicate<T> p) {
        if (d.isNullOrEmpty()) {
            return;
        }
        // Keys are copied to a list first because removing entries while enumerating d.Keys
        // directly would throw InvalidOperationException.
        List<T> searchedKeys = d.Keys.ToList();
        int count = searchedKeys.Count;
        for (int i = 0; i < count; i++) {
            if (p(searchedKeys[i]) == true) {
                d.Remove(searchedKeys[i]);
            }
        }
    }
    public static void RemoveAllOnValues<T, U>(this Dictionary<T, U> d, Predicate<U> p) {
        if (d.isNullOrEmpty()) {
            return;
        }
        List<T> searchedKeys = d.Keys.ToList();
        int count = searchedKeys.Count;
        for (int i = 0; i < count; i++) {
            // The value is read through the snapshot key; this stays valid because only the key
            // being tested is ever removed.
            if (p(d[searchedKeys[i]]) == true) {
                d.Remove(searchedKeys[i]);
            }
        }
    }
    public static KeyValuePair<T, U> MaxPairOnKeys<T, U>(this Dictionary<T, U> d, Func<T, int> f) {
        if (d.isNullOrEmpty()) {
            return default(KeyValuePair<T, U>);
        }
        // Keeps the key whose score f(key) is highest. Ties go to the first key in enumeration
        // order because the comparison is strict, and f is called a second time for each new
        // leader, so it should return the same score for the same key.
        int searchedCount = int.MinValue;
        T searchedKey = default(T);
        foreach(T key in d.Keys) {
            int tempCount = f(key);
            if (tempCount > searchedCount) {
                searchedKey = key;
                searchedCount = f(key);
            }
        }
        return new KeyValuePair<T, U>(searchedKey, d[searchedKey]);
    }
    public static KeyValuePair<T, U> MaxPairOnValues<T, U>(this Dictionary<T, U> d, Func<U, int> f) {
        if (d.isNullOrEmpty()) {
            return default(KeyValuePair<T, U>);
        }
        int searchedCount = int.MinValue;
        T searchedKey = default(T);
        foreach(T key in d.Keys) {
            // Same search as MaxPairOnKeys, but each entry is scored from its value rather than
            // its key.
            int tempCount = f(d[key]);
            if (tempCount > searchedCount) {
                searchedKey = key;
                searchedCount = f(d[key]);
            }
        }
        return new KeyValuePair<T, U>(searchedKey, d[searchedKey]);
    }

    public static string ToStringForEach<T,U>(this Dictionary<T,U> d) {
        // Unlike ListUtil.ToStringForEach, which returns null for a null list, this throws on a
        // null dictionary.
        if (d == null) {
            throw new ArgumentNullException("d");
        }
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.AppendLine(string.Format("Count={0}", d.Count));
        foreach (KeyValuePair<T,U> kp in d) {
            builder.AppendLine(string.Format("{0}: {1}", kp.Key, kp.Value));
        }
        return builder.ToString();
    }
}//class
