using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class UIContextLookupExtensions
    {
        /// <summary>The lookup rows of a kind by the id of their record.</summary>
        public static IDictionary<int, T> GetCachedItemMap<T>(this IUIContext context) where T : class, ILookupKey
        {
            IEnumerable<T> rows;
            context.TryGetLookupData(out rows);
            return rows.ToDictionary(r => r.Id);
        }
    }
}
