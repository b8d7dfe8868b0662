using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Random picks from lists and arrays, and safe loops over them.
/// </summary>
public static class ListExtensions
{
    /// <summary>
    /// A random element, or the type's default for an empty list. Arrays are lists too.
    /// </summary>
    public static T RandomItem<T>(this IList<T> list)
    {
        if (list.Count == 0) return default;

        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Safe to loop over: a null list gives nothing, and the loop walks a copy, so the list may
    /// change meanwhile.
    /// </summary>
    public static IEnumerable<T> Each<T>(this IEnumerable<T> source)
    {
        return source == null ? Enumerable.Empty<T>() : source.ToList();
    }
}
