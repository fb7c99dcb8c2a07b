/*
 * Keeps an integer count per key on top of Dictionary. It adds helpers to increment counts, add or
 * negate whole count sets, total them, find the largest or smallest entry, and build copies ranked
 * by count. Copies go through the copy constructor, so sorting and the + operator never change
 * their operands. MaxPair and MinPair do the ranking work for the two sorting methods, which pull
 * out one extreme key at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class CountDictionary<T> : Dictionary<T, int>
{
    public CountDictionary() : base() { }
    /// <summary>
    /// Copies every key and count of d, so the new instance can be changed without affecting d.
    /// </summary>
    public CountDictionary(CountDictionary<T> d) : base(d) { }

    // Increment the count of an item
    // O(1) (fast)
    public void Increment(T item, int value = 1)
    {
        // Null items and zero steps are ignored. A negative value lowers the count, and a key
        // whose count reaches zero or below is kept, not removed.
        if (item == null || value == 0)
            return;
                
        // Check if there is a count for this item yet
        if (ContainsKey(item))
            this[item] += value; // Yes? Increase it
        else
            Add(item, value); // No? Set it to the given value
    }

    /// <summary>
    /// Adds counts key by key into a new dictionary, so {a:2} + {a:1, b:3} gives {a:3, b:3}.
    /// </summary>
    public static CountDictionary<T> operator +(CountDictionary<T> d1, CountDictionary<T> d2) {
        if (d1 == null && d2 ==  null) {
            return null;
        }
        // When one side is null, the other operand itself is returned, not a copy, so later
        // changes to the result also change that operand.
        if (d1 == null) {
            return d2;
        }
        if (d2 == null) {
            return d1;
        }
        CountDictionary<T> newD = new CountDictionary<T>(d1);
        foreach(T key in d2.Keys) {
            if (newD.ContainsKey(key)) {
                newD[key] += d2[key];
            } else {
                newD.Add(key, d2[key]);
            }
        }
        return newD;
    }

    /// <summary>
    /// Builds a new dictionary with every count negated; d1 + (-d2) therefore subtracts d2's counts
    /// from d1.
    /// </summary>
    public static CountDictionary<T> operator -(CountDictionary<T> d) {
        if (d == null) {
            return null;
        }
        CountDictionary<T> newD = new CountDictionary<T>();
        foreach(T key in d.Keys) {
            newD[key] = -d[key];
        }
        return newD;
    }

    // Get the count of all items combined
    // O(n) but fast (n = # of unique items)
    public int Sum {
        get {
            // Adds up every stored count, negative ones included, so the total can differ from the
            // number of keys.
            if (Count == 0) {
                return 0;
            }
            int sum = 0;
            foreach (T key in Keys) {
                sum += this[key];
            }
            return sum;
        }
    }
    // Get the most common item
    // O(n) where n = # of unique items
    public KeyValuePair<T, int> MaxPair
    {
        get
        {
            // On an empty dictionary this returns a pair with a default key and a count of 0,
            // which callers can only tell from a real entry by checking Count first.
            if (Count == 0) {
                return default(KeyValuePair<T, int>);
            }
            int maxCount = int.MinValue;
            T searchedKey = default(T);
            foreach (T key in Keys) {
                // The comparison is strict, so when several keys share the top count, the first
                // one met in key enumeration wins.
                if (this[key] > maxCount) {
                    maxCount = this[key];
                    searchedKey = key;
                }
            }
            return new KeyValuePair<T, int>(searchedKey, maxCount);
        }
    }
    public KeyValuePair<T, int> MinPair
    {
        get
        {
            if (Count == 0) {
                return default(KeyValuePair<T, int>);
            }
            int minCount = int.MaxValue;
            T searchedKey = default(T);
            foreach (T key in Keys) {
                // As in MaxPair, the strict comparison keeps the first key met among equal lowest
                // counts.
                if (this[key] < minCount) {
                    minCount = this[key];
                    searchedKey = key;
                }
            }
            return new KeyValuePair<T, int>(searchedKey, minCount);
        }
    }

    public CountDictionary<T> GetSortedDescendingValue() {
        // Works on a copy and repeatedly moves its current maximum into result, one key per pass,
        // so the cost is O(n²) for n keys. Keys are inserted into result in order of falling
        // count.
        CountDictionary<T> origin = new CountDictionary<T>(this);
        CountDictionary<T> result = new CountDictionary<T>();
        while (origin.Count > 0) {
            KeyValuePair<T,int> max = origin.MaxPair;
            result.Add(max.Key, max.Value);
            origin.Remove(max.Key);
        }
        return result;
    }
    public CountDictionary<T> GetSortedAscendingValue() {
        // Mirrors the descending version, using MinPair so keys are inserted in order of rising
        // count.
        CountDictionary<T> origin = new CountDictionary<T>(this);
        CountDictionary<T> result = new CountDictionary<T>();
        while (origin.Count > 0) {
            KeyValuePair<T,int> min = origin.MinPair;
            result.Add(min.Key, min.Value);
            origin.Remove(min.Key);
        }
        return result;
    }

    public override string ToString() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append(string.Format("CountDictionary Count = {0} Type={1}", Count, typeof(T)));
        if (Count > 0) {
            builder.Append("\n");
            foreach (T key in Keys) {
                // The doubled braces print literal braces, so each entry appears as "{key count}"
                // on its own line.
                builder.AppendLine(string.Format("{{{0} {1}}}", key, this[key]));
            }
        }
        return builder.ToString();
    }
}
