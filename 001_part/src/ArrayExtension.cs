using System;

namespace Helpers
{
    /// <summary>
    /// Array lookups for files that do not pull in System.Linq.
    /// </summary>
    public static class ArrayExtension
    {
        /// <summary>
        /// The first item that matches, or the type's default when none does.
        /// </summary>
        public static T FirstOrDefault<T>(this T[] array, Func<T, bool> predicate)
        {
            foreach (var item in array)
            {
                if (predicate(item))
                {
                    return item;
                }
            }
            return default;
        }
    }
}
