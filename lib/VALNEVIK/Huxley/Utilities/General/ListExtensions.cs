using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.Utilities.General
{
    public static class ListExtensions
    {
        /// <summary>The items as a list; an empty list when there are none.</summary>
        public static IList<T> ToListWithCheck<T>(this IEnumerable<T> items)
        {
            return items?.ToList() ?? new List<T>();
        }
    }
}
