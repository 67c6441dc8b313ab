/*
 * Removes items, filters, and tests string endings over collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.Utilities.UtilityLibraryExtensions
{
    public static class CollectionExtensions
    {
        public static void RemoveItems<T>(this ICollection<T> items, Func<T, bool> predicate)
        {
            // ToList copies the matches first, because removing from the collection while
            // enumerating it would throw.
            foreach (var item in items.Where(predicate).ToList())
            {
                items.Remove(item);
            }
        }

        public static IEnumerable<T> Filter<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            return items.Where(predicate);
        }

        public static bool EndsWithAny(this string text, IEnumerable<string> endings, StringComparison comparison)
        {
            // False when there are no endings; a null text throws as soon as the first ending is
            // tested.
            return endings.Any(e => text.EndsWith(e, comparison));
        }
    }
}
