using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.API.Utilities
{
    public static class ListCheckExtensions
    {
        /// <summary>A list of the items; a null sequence gives an empty list.</summary>
        public static List<T> ToListWithCheck<T>(this IEnumerable<T> items)
        {
            return items == null ? new List<T>() : new List<T>(items);
        }
    }
}
