/*
 * Lists library items from a network server through the base library's shared routine. The
 * server's name is used as the root node and is also part of the cache key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Library;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public class NetworkLibrary : Library
    {
        public NetworkLibrary(IUIContext ctx) : this(ctx, new ConcurrentDictionary<string, IList<UILibraryItem>>()) { }

        public NetworkLibrary(IUIContext context, ConcurrentDictionary<string, IList<UILibraryItem>> libraryItemsCache)
            : base(context, libraryItemsCache, new Huxley.Utilities.Time())
        {

        }

        /// <summary>
        /// A null context throws ArgumentNullException; a context of another type throws
        /// NotSupportedException.
        /// </summary>
        public override IList<UILibraryItem> GetLibraryItems(ILibraryContext libraryContext)
        {
            if (libraryContext == null)
                throw new ArgumentNullException("libraryContext");

            var networkLibCtx = libraryContext as LocalOrNetworkLibraryContext;
            if (networkLibCtx == null)
            {
                throw new NotSupportedException();
            }
            // Unlike the local key, this one includes the name: server S, port 4000 and name N
            // give "S:4000:N", so two names for one address are cached apart.
            var cacheKey = string.Format("{0}:{1}:{2}", networkLibCtx.LibraryServerAddress.Address,
                networkLibCtx.LibraryServerAddress.Port, networkLibCtx.LibraryServerAddress.Name);

            return GetLibraryItems(LibraryItemsCache, networkLibCtx.ScreenMode,
                                   networkLibCtx.LibraryServerAddress, networkLibCtx.RefreshCache, networkLibCtx.LibraryServerAddress.Name, cacheKey);
        }

        /// <summary>
        /// Returns a task that completes with false; no maintenance is performed.
        /// </summary>
        public override Task<bool> PerformMaintenanceOnLibraryItemsAsync(IEnumerable<UILibraryItem> libraryItems, CancellationToken token)
        {
            return Task.Factory.StartNew(() => false, CancellationToken.None, TaskCreationOptions.None,
                              TaskScheduler.Default);
        }
    }
}
