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

        public static void AddRange<T>(this ICollection<T> items, IEnumerable<T> added)
        {
            foreach (var item in added)
            {
                items.Add(item);
            }
        }
    }
}
