/*
 * Lists library items from the local server. It checks that the request is a local-or-network
 * context, builds an address-and-port cache key and hands off to the base library's shared listing
 * routine. The local server's port is looked up once and kept in a static field for the rest of
 * the process, so GetLocalServer and CheckIsLocalServer reuse it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Library;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public class MyComputerLibrary : Library
    {
        private static int? _localServerLocatorPort;

        /// <summary>
        /// Standalone use gets a private empty cache and passes null as the time source.
        /// </summary>
        public MyComputerLibrary(IUIContext ctx)
            : this(ctx, new ConcurrentDictionary<string, IList<UILibraryItem>>(), null)
        {
        }

        public MyComputerLibrary(IUIContext context, ConcurrentDictionary<string, IList<UILibraryItem>> libraryItemsCache)
            : this(context, libraryItemsCache, new Huxley.Utilities.Time()) { }

        internal MyComputerLibrary(IUIContext context, ConcurrentDictionary<string, IList<UILibraryItem>> libraryItemsCache, Huxley.Utilities.ITime time)
            : base(context, libraryItemsCache, time)
        {

        }

        /// <summary>
        /// Throws ArgumentNullException for null and NotSupportedException for any context that is
        /// not a LocalOrNetworkLibraryContext.
        /// </summary>
        public override IList<UILibraryItem> GetLibraryItems(ILibraryContext libraryContext)
        {
            if (libraryContext == null)
                throw new ArgumentNullException("libraryContext");

            var localLibCtx = libraryContext as LocalOrNetworkLibraryContext;
            if (localLibCtx == null)
            {
                throw new NotSupportedException();
            }
            // The key omits the server name, so address A and port 4000 always map to "A:4000"
            // whatever the display name; compare the NetworkLibrary key.
            var cacheKey = string.Format("{0}:{1}", localLibCtx.LibraryServerAddress.Address,
                localLibCtx.LibraryServerAddress.Port);
            return GetLibraryItems(LibraryItemsCache, localLibCtx.ScreenMode,
                                   localLibCtx.LibraryServerAddress, localLibCtx.RefreshCache, Resources.Languages.LibraryBrowser_MyComputer_LibraryItemsRootName, cacheKey);
        }

        /// <summary>
        /// No maintenance is done: the task completes with false and the token is not observed.
        /// </summary>
        public override Task<bool> PerformMaintenanceOnLibraryItemsAsync(IEnumerable<UILibraryItem> libraryItems, CancellationToken token)
        {
            return Task.Factory.StartNew(() => false, CancellationToken.None, TaskCreationOptions.None,
                TaskScheduler.Default);
        }

        public static UILibraryServerAddress GetLocalServer()
        {
            return new UILibraryServerAddress
                {
                    Address = Resources.Constants.HuxleyServer_Name_Local,
                    Name = Resources.Languages.LibraryBrowser_MyComputer,
                    Port = LocalServerLocatorPort
                };
        }

        private static int LocalServerLocatorPort
        {
            get
            {
                if (!_localServerLocatorPort.HasValue)
                    _localServerLocatorPort = ClientNetworkHelper.GetLocalServerLocatorPortNumber();
                return _localServerLocatorPort.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Only address and port are compared; differences in name are ignored.
        /// </summary>
        public static bool CheckIsLocalServer(UILibraryServerAddress server)
        {
            var localServer = GetLocalServer();
            return localServer.Address == server.Address && localServer.Port == server.Port;
        }

    }
}
