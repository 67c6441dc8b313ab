/*
 * Adds an IsNullOrEmpty check to any sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.ApplicationServices.ImportExport
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            // The null test comes first and short-circuits, so Any is never called on null. Any
            // stops at the first element, so a lazy sequence is not run to its end.
            return items == null || !items.Any();
        }
    }
}
