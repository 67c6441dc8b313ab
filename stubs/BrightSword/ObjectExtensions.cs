// Stands in for the third-party BrightSword.SwissKnife library: its one-item sequence helper.
using System.Collections.Generic;

namespace BrightSword.SwissKnife
{
    public static class ObjectExtensions
    {
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            return new[] { item };
        }
    }
}
