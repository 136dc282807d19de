/*
 * Small generic helpers on List<T> that use Unity's random generator and System.Convert.
 */
using System.Collections.Generic;

/// <summary>
/// Helpers on lists: a random element, shuffling in place, converting the elements' type.
/// </summary>
public static class ListExtensions
{
    public static T RandomElement<T>(this List<T> list)
    {
        // An empty list gives default(T) rather than throwing. Range's int upper bound is
        // exclusive, so every index from 0 to Count-1 can be picked.
        return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : default(T);
    }

    public static void Shuffle<T>(this List<T> list)
    {
        // This is a Fisher–Yates shuffle: each slot from the end swaps with a random slot at or
        // before it, j in 0..i.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    public static List<R> ChangeType<T, R>(this List<T> list)
    {
        // Each element is converted with the invariant culture, so a string like "1.5" parses the
        // same on any locale.
        return list.ConvertAll(item => (R)System.Convert.ChangeType(item, typeof(R), System.Globalization.CultureInfo.InvariantCulture));
    }
}
