/*
 * Creates the library object for the browser's selected source. Every library it builds gets the
 * same item cache, so listings fetched through one are available to the others made by this
 * factory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Library;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public class LibraryFactory : ILibraryFactory
    {
        private readonly ConcurrentDictionary<string, IList<UILibraryItem>> _libraryItemsCache;

        public LibraryFactory()
        {
            _libraryItemsCache = new ConcurrentDictionary<string, IList<UILibraryItem>>();
        }
        public ILibrary GetLibrary(SelectedLibrary library, ILibraryBrowserContext context,
            bool forceMyComputerLibrary = false)
        {
            // The force flag wins over the selection, including over a MyComputer choice when the
            // local servers are not all running.
            if (forceMyComputerLibrary) return new MyComputerLibrary(context, _libraryItemsCache);
            switch (library)
            {
                case SelectedLibrary.MyComputer:
                    // MyComputer uses MyComputerLibrary only when the full set of local servers is
                    // running; otherwise it uses MyLocalLibrary.
                    return context.AreCompleteSetOfLocalServersRunning
                        ? (ILibrary)new MyComputerLibrary(context, _libraryItemsCache)
                        : new MyLocalLibrary(context, _libraryItemsCache);
                case SelectedLibrary.Network:
                    return new NetworkLibrary(context, _libraryItemsCache);
                case SelectedLibrary.Online:
                    return new OnlineLibrary(context, _libraryItemsCache);
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
