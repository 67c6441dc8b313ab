using System;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public static class UIContextCacheExtensions
    {
        /// <summary>Drops every set the session has read and tells the open lookups, so they are read afresh.</summary>
        public static void ResetCachedObjects(this IUIContext context)
        {
            context.RefreshCache(Enum.GetValues(typeof(SetType)).Cast<SetType>().ToArray());
        }
    }
}
