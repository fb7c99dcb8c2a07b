/*
 * Extension helpers for lists, queues, sets and arrays: type-converting copies, null-or-empty
 * checks, membership and overlap tests, unique adds, formatting, index-based reordering, random
 * shuffles, and a max-driven ranking of dictionary keys. The reorder, shuffle and unique-add
 * methods change the list passed in. The other helpers build new lists or arrays, or only read
 * their input. Several helpers return null or do nothing for null input rather than throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public static class ListUtil {

    public static List<U> CastList<T, U>(this List<T> list) where T : U {
        if (list == null) {
            return null;
        }
        // Each element is boxed through object and cast to U, producing a new list; the constraint
        // T : U ensures every cast succeeds.
        return list.ConvertAll(x => (U)(object)x);
    }

    /// <summary>
    /// Returns true as soon as any element satisfies p, and false for a null or empty list.
    /// </summary>
    public static bool Contains<T>(this List<T> list, Predicate<T> p) {
        if (list.isNullOrEmpty()) {
            return false;
        }
        int count = list.Count;
        for (int i = 0; i < count; i++) {
            if (p(list[i])) {
                return true;
            }
        }
        return false;
    }

    public static bool hasSameElements(this IList l1, IList l2) {
        if (l1 == null || l2 == null) {
            return false;
        }
        Type type1 = l1.GetType();
        Type type2 = l2.GetType();
        // Both lists must have the same runtime type, so a List<int> and an int[] never match,
        // even with the same contents.
        if (type1 != type2) {
            return false;
        }
        if (!type1.IsGenericType) {
            //not a generic list: no element type to compare
        } else if (type1.GetGenericArguments()[0] != type2.GetGenericArguments()[0]) {
            return false;
        }
        // After the lengths match, each element of l1 is looked up in l2 with Contains, so the
        // order of the elements doesn't matter.
        if (l1.Count != l2.Count) {
            return false;
        }
        for (int i = 0; i < l1.Count; i++) {
            if (!l2.Contains(l1[i])) {
                return false;
            }
        }
        return true;
    }

    public static bool haveCommonElements(this IList l1, IList l2) {
        if (l1 == null || l2 == null) {
            return false;
        }
        Type type1 = l1.GetType();
        Type type2 = l2.GetType();
        // Uses the same type rule as hasSameElements, then returns true at the first element of l1
        // that l2 contains.
        if (type1 != type2) {
            return false;
        }
        if (!type1.IsGenericType) {
            //not a generic list: no element type to compare
        } else if (type1.GetGenericArguments()[0] != type2.GetGenericArguments()[0]) {
            return false;
        }
        for (int i = 0; i < l1.Count; i++) {
            if (l2.Contains(l1[i])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// This overload isn't an extension method, so it has to be called as
    /// ListUtil.isNullOrEmpty(list). Extension-style calls on lists resolve to the IList overload
    /// below.
    /// </summary>
    public static bool isNullOrEmpty<T>(List<T> list) {
        return (list) == null || (list).Count < 1;
    }

    public static bool isNullOrEmpty(this IList list) {
        return (list) == null || (list).Count == 0;
    }

    public static bool isNullOrEmpty<T>(this HashSet<T> set) {
        return (set) == null || (set).Count == 0;
    }

    public static bool isNullOrEmpty<T>(this Queue<T> queue) {
        return (queue) == null || (queue).Count < 1;
    }

    public static bool isNotEmpty<T>(this List<T> list) {
        return (list) != null && (list).Count != 0;
    }

    public static bool isNotEmpty(this IList list) {
        return (list) != null && (list).Count != 0;
    }

    public static bool isNotEmpty<T>(this Queue<T> queue) {
        return (queue) != null && (queue).Count != 0;
    }

    public static bool isNotEmpty<T>(this HashSet<T> set) {
        return (set) != null && (set).Count != 0;
    }

    /// <summary>
    /// Returns a new list of at most number items from the front; zero or a negative number gives
    /// an empty list.
    /// </summary>
    public static List<T> firstItems<T>(this List<T> list, int number) {
        if (list == null) {
            return null;
        }
        List<T> temp = new List<T>();
        for (int i = 0; i < list.Count && i < number; i++) {
            temp.Add(list[i]);
        }
        return temp;
    }

    // Adds the given data, if it does not already exist in the inventory.
    public static bool AddUnique<T>(this List<T> list, T item) {
        // Uses the list's Contains, so equality follows Equals and each call costs O(n).
        if (list.Contains(item)) {
            return false;
        }
        list.Add(item);
        return true;
    }

    // Adds all the given data, if it does not already exist in the inventory.]
    public static bool AddRangeUnique<T>(this List<T> list, IEnumerable<T> items) {
        if (items == null) {
            return false;
        }
        bool changed = false;
        // Items are added one at a time, so duplicates inside items are also added only once. The
        // result is true when at least one item was added.
        foreach (var item in items) {
            bool newAdd = AddUnique(list, item);
            changed |= newAdd;
        }
        return changed;
    }

    public static string ToStringForEach(this IList list, string sep = ", ") {
        if (list == null) {
            return null;
        }
        int count = list.Count;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        // Items are wrapped in braces and joined with sep, so [1, 2, 3] gives "{1, 2, 3}".
        builder.Append("{");
        for (int i = 0; i < list.Count; i++) {
            if (i != 0) {
                builder.Append(sep);
            }
            builder.Append(list[i].ToString());
        }
        builder.Append("}");
        return builder.ToString();
    }

    public static Type itemType(this IList list) {
        // Non-generic lists, including arrays, give null because they have no generic argument.
        if (list == null || !list.GetType().IsGenericType) {
            return null;
        }
        return list.GetType().GetGenericArguments()[0];
    }

    //T = generic type
    //list = ordered list
    //newOrder = List of indexes: value i at index j : i-th element of list must be moved at index j.
    public static void reorder<T>(this List<T> list, List<int> newOrder) {
        if (list == null || newOrder == null) {
            return;
        }
        if (newOrder.Count != list.Count) {
            return;
        }
        // Elements are read from a copy so that writes into list can't overwrite items not yet
        // placed. Example: [a, b, c] with newOrder [2, 0, 1] becomes [b, c, a]. Out-of-range
        // targets are skipped, leaving the old element there.
        List<T> copy = new List<T>(list);
        int index;
        for (int i = 0; i < newOrder.Count; i++) {
            index = newOrder[i];
            if (index >= 0 && index <= list.Count - 1) {
                list[index] = copy[i];
            }
        }
    }

    //reorder items in the N last element of the list
    public static void reorderEnd<T>(this List<T> list, List<int> newOrder) {
        if (list == null || newOrder == null || newOrder.Count > list.Count) {
            return;
        }
        int count = list.Count;
        int orderCount = newOrder.Count;
        List<T> copy = new List<T>(list);
        int newIndex;
        // trailingItems is the number of leading elements left untouched, so newOrder indexes are
        // offset past them. Example: [a, b, c, d, e] with newOrder [1, 0] gives an offset of 3 and
        // becomes [a, b, c, e, d].
        int trailingItems = count - orderCount;
        for (int i = 0; i < orderCount; i++) {
            if (newOrder[i] >= 0) {
                newIndex = newOrder[i] + trailingItems;
                if (newIndex < count) {
                    list[newIndex] = copy[trailingItems + i];
                }
            }
        }
    }

    //http://stackoverflow.com/questions/108819/best-way-to-randomize-an-array-with-net
    public static void shuffle<T>(this IList<T> list) {
        if (list == null || list.Count == 0) {
            return;
        }
        // Walks n down from the last index and swaps each position with an index drawn from
        // SystemUtil.randomRange(0, n), so each element is visited once.
        int n = list.Count;
        while (n > 1) {
            n--;
            int k = SystemUtil.randomRange(0, n);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static void shuffleEnd<T>(this IList<T> list, int nLast) {
        if (list == null || list.Count == 0 || nLast < 1) {
            return;
        }
        // When nLast covers the whole list, the full shuffle is used instead.
        int range = Math.Min(nLast, list.Count);
        if (range == list.Count) {
            shuffle(list);
            return;
        }
        int n = list.Count;
        int biggestIndex = list.Count;
        // Only the last range positions are swapped, each with an index drawn from that same tail.
        // For a list of 10 with nLast 3, only indexes 7 to 9 move.
        while (n > (biggestIndex - range)) {
            n--;
            int k = SystemUtil.randomRange((biggestIndex - range), biggestIndex - 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    //Find max index in a list of int
    public static int indexOfMax(this List<int> list) {
        if (list.isNullOrEmpty()) {
            return -1;
        }
        int maxValue = int.MinValue;
        int maxIndex = -1;
        for(int i = 0; i < list.Count; i++) {
            // The comparison is strict, so the first index of a repeated maximum is returned; null
            // or empty lists give -1.
            if (list[i] > maxValue) {
                maxValue = list[i];
                maxIndex = i;
            }
        }
        return maxIndex;
    }

    //this = Dictionary of counts
    public static List<T> sortKeysByDecreasingValue<T>(this Dictionary<T,int> dict) {
        if (dict == null) {
            return null;
        }
        List<T> sorted = new List<T>();
        // Keys and counts are copied in the same enumeration order, so index i refers to the same
        // entry in both lists.
        List<T> keys = new List<T>(dict.Keys);
        List<int> counts = new List<int>(dict.Values);
        for (int i = 0; i < dict.Count; i++) {
            // Each pass picks the highest remaining count, and the used count is then set to
            // int.MinValue so it isn't picked again. This costs O(n²), and ties keep enumeration
            // order.
            int maxIndex = counts.indexOfMax();
            if (maxIndex != -1) {
                sorted.Add(keys[maxIndex]);
            }
            counts[maxIndex] = int.MinValue;//we won't take about this value anymore
        }
        return sorted;
    }

    //http://answers.unity3d.com/questions/6106/how-to-merge-two-arrays-together.html
    public static T[] ConcatArrays<T>(T[] array1, T[] array2) {
        // Arrays match the IList overload of isNullOrEmpty. Two null or empty inputs give null,
        // not an empty array, and every other case returns a new array, even when only one input
        // has elements.
        if (array1.isNullOrEmpty() && array2.isNullOrEmpty()) {
            return null;
        } else if (array1.isNullOrEmpty()) {
            T[] outArray0= new T[array2.Length];
            array2.CopyTo(outArray0, 0);
            return outArray0;
        } else if (array2.isNullOrEmpty()) {
            T[] outArray1 = new T[array1.Length];
            array1.CopyTo(outArray1, 0);
            return outArray1;
        }
        T[] outputArray = new T[array1.Length + array2.Length];
        array1.CopyTo(outputArray, 0);
        array2.CopyTo(outputArray, array1.Length);
        return outputArray;
    }
}//class
