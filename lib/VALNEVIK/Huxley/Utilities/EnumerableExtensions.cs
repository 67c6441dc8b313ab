/*
 * Extension methods over sequences: running an action on each item, copying texts into a new list,
 * joining items into one text and adding one sequence's items to a collection. None of them keeps
 * state between calls.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.Utilities
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>A list of the texts; a null sequence gives an empty list.</summary>
        public static List<string> ToListWithCheck(this IEnumerable<string> items)
        {
            // A null input gives a new empty list instead of throwing; otherwise the list is a
            // copy, so later changes to the source do not show in it.
            return items == null ? new List<string>() : new List<string>(items);
        }

        /// <summary>The items' texts joined by the separator.</summary>
        public static string ConvertToString<T>(this IEnumerable<T> items, string separator)
        {
            // Each item is turned to text with ToString, and null items become empty texts: 1,
            // null, 3 joined by "," gives "1,,3".
            return string.Join(separator, items);
        }

        public static void AddRange<T>(this ICollection<T> items, IEnumerable<T> added)
        {
            foreach (var item in added)
            {
                // Items are added in the sequence's order, and duplicates are passed on, so the
                // collection itself decides whether to keep them.
                items.Add(item);
            }
        }
    }
}
