using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities
{
    public static class EnumerableExtensions
    {
        /// <summary>A list of the items; a null sequence gives an empty list.</summary>
        public static List<T> ToListWithCheck<T>(this IEnumerable<T> items)
        {
            return items == null ? new List<T>() : items.ToList();
        }
    }
}
