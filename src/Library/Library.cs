/*
 * Common base for library sources, holding the UI context, a string-keyed listing cache and a time
 * source. Subclasses supply synchronous listing and maintenance, and GetLibraryItemsAsync runs
 * that listing on a task. The remaining members work through a library service created from a
 * server address. They import a company file and poll the service cache until it appears, check
 * that a chosen folder or file exists, and fetch the XML library listing and turn it into
 * UILibraryItem objects through a caller-supplied cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Library;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public abstract class Library : ILibrary
    {
        private readonly IUIContext _context;
        /// <summary>
        /// Supplies the clock and the sleep used by DoImport's polling; it is stored without a null
        /// check, and only DoImport reads it.
        /// </summary>
        private readonly ITime _time;

        #region Abstract Methods
        public abstract IList<UILibraryItem> GetLibraryItems(ILibraryContext libraryContext);

        public abstract Task<bool> PerformMaintenanceOnLibraryItemsAsync(IEnumerable<UILibraryItem> libraryItems, CancellationToken token);
        #endregion

        /// <summary>
        /// Holds the reference passed to the constructor, so instances given the same dictionary
        /// see each other's cached listings.
        /// </summary>
        protected ConcurrentDictionary<string, IList<UILibraryItem>> LibraryItemsCache { get; private set; }

        protected IUIContext Context { get { return _context; } }

        protected Library(IUIContext context, ConcurrentDictionary<string, IList<UILibraryItem>> libraryItemsCache, ITime time)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            _context = context;
            _time = time;

            // The context is checked first, so a null context is reported even when the cache is
            // null too.
            if (libraryItemsCache == null)
            {
                throw new ArgumentNullException("libraryItemsCache");
            }

            LibraryItemsCache = libraryItemsCache;
        }

        public Task<IList<UILibraryItem>> GetLibraryItemsAsync(ILibraryContext context, CancellationToken cancellationToken)
        {
            // The token is also passed to StartNew, so a token cancelled before the task starts
            // keeps GetLibraryItems from running at all.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    return GetLibraryItems(context);
                }
                catch (Exception)
                {
                    // When cancellation was requested, the failure is replaced by an
                    // OperationCanceledException for the same token, which ends the task as
                    // Canceled rather than Faulted; otherwise the original exception is rethrown.
                    cancellationToken.ThrowIfCancellationRequested();
                    throw;
                }
            }, cancellationToken);
        }

        public ILibraryService GetLibraryService(UILibraryServerAddress server)
        {
            return Context.CreateLibraryService(server.Address, server.Port);
        }

        public ILibraryService GetLibraryService()
        {
            // Targets the address returned by MyComputerLibrary.GetLocalServer.
            UILibraryServerAddress localServer = MyComputerLibrary.GetLocalServer();
            return Context.CreateLibraryService(localServer.Address, localServer.Port);
        }

        public Type LibraryType
        {
            // Returns the runtime type, so each subclass reports its own type.
            get { return this.GetType(); }
        }

        public virtual void DoImport(UILibraryServerAddress server, string sourceFileName, string folderName)
        {
            var libSvc = GetLibraryService(server);
            libSvc.MoveImportedCompanyFile(sourceFileName, folderName);
            // Polls every 250 ms for up to 15 seconds after the move. The deadline is checked
            // before each sleep and the cache after it, so the first cache check follows one
            // sleep, and the loop gives up with a TimeoutException after roughly 60 polls.
            DateTime timeLimit = _time.NowForServices.AddSeconds(15);
            do
            {
                if (_time.NowForServices > timeLimit)
                    throw new TimeoutException("The library service cache did not update in a timely manner");
                _time.Sleep(TimeSpan.FromMilliseconds(250));
            }
            while (!libSvc.CompanyFileExistsInCache(Path.Combine(folderName, sourceFileName)));
        }

        public string GetImportSharePath(UILibraryServerAddress server)
        {
            return ClientNetworkHelper.GetImportSharePath(_context, server.Address, server.Port);
        }

        public virtual bool CheckSelectedItemExists(UILibraryServerAddress server, LibraryBrowserActionParameter screenMode, UILibraryBrowserResult result)
        {
            var libSvc = GetLibraryService(server);

            switch (screenMode)
            {
                case LibraryBrowserActionParameter.SelectFolder:
                    // An empty relative path counts as existing without asking the service.
                    return result.RelativePath == String.Empty || libSvc.DirectoryExists(result.RelativePath);

                case LibraryBrowserActionParameter.OpenFile:
                    // The file is looked up as RelativePath joined with FileName, e.g. Sales and
                    // Q1.myox give Sales\Q1.myox on Windows.
                    return libSvc.FileExists(Path.Combine(result.RelativePath, result.FileName));

                default:
                    // Modes other than SelectFolder and OpenFile are rejected.
                    throw new NotSupportedException();

            }
        }

        /// <summary>
        /// Works on the cache passed in rather than on LibraryItemsCache, under the caller's key.
        /// </summary>
        public IList<UILibraryItem> GetLibraryItems(ConcurrentDictionary<string, IList<UILibraryItem>> libraryItemsCache,
                                LibraryBrowserActionParameter screenMode,
                                UILibraryServerAddress uiLibraryServerAddress, bool refreshCache, string rootname, string cacheKey)
        {
            UILibraryServerAddress server = uiLibraryServerAddress;
            IList<UILibraryItem> libraryContent;

            if (refreshCache)
            {
                IList<UILibraryItem> tempLibraryContent;
                // Dropping the entry makes the lookup below miss, so the content is fetched again
                // from the service.
                libraryItemsCache.TryRemove(cacheKey, out tempLibraryContent);
            }

            if (!libraryItemsCache.TryGetValue(cacheKey, out libraryContent))
            {
                ILibraryService libSvc = GetLibraryService(server);

                // The flag passed to the service is true only in SelectFolder mode.
                string xml = libSvc.GetLibraryContent(screenMode == LibraryBrowserActionParameter.SelectFolder);
                libraryContent = DeserializeXmlList(xml);

                // TryAdd leaves in place an entry another caller added meanwhile; this call still
                // returns the list it fetched itself.
                libraryItemsCache.TryAdd(cacheKey, libraryContent);
            }

            return libraryContent;
        }

        public List<UILibraryItem> DeserializeXmlList(string xmlList)
        {
            // The XML must be a serialized List of LibraryItem; each item is wrapped in a new
            // UILibraryItem, keeping the same order.
            XmlSerializer serializer = new XmlSerializer(typeof(List<LibraryItem>));
            StringReader reader = new StringReader(xmlList);
            return ((List<LibraryItem>)serializer.Deserialize(reader)).
                Select(item => new UILibraryItem(item)).ToList();
        }
    }
}
