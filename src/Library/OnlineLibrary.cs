/*
 * Lists company files held in the cloud as library items. When the context says the user is signed
 * in, the file list comes live from the collaboration cloud file service and is written to the
 * online file-info cache. Otherwise the last cached list is returned. Each file is then mapped to
 * a UILibraryItem with no local sync link.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Core.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Library;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public class OnlineLibrary : Library
    {
        /// <summary>
        /// Holds the last online file list so it can be shown while signed out.
        /// </summary>
        private readonly ILibraryOnlineFileInfoCache _cache;
        public OnlineLibrary(IUIContext ctx) : this(ctx, new ConcurrentDictionary<string, IList<UILibraryItem>>()) { }

        public OnlineLibrary(IUIContext context, ConcurrentDictionary<string, IList<UILibraryItem>> libraryItemsCache)
            : this(context, libraryItemsCache, new LibraryOnlineFileInfoCache())
        {

        }

        internal OnlineLibrary(IUIContext context, ConcurrentDictionary<string, IList<UILibraryItem>> libraryItemsCache, ILibraryOnlineFileInfoCache cache)
            : base(context, libraryItemsCache, new Huxley.Utilities.Time())
        {
			_cache = cache;
        }

        public override IList<UILibraryItem> GetLibraryItems(ILibraryContext libraryContext)
        {
            if (libraryContext == null)
                throw new ArgumentNullException("libraryContext");

            // This is a direct cast, so any context other than OnlineLibraryContext throws
            // InvalidCastException rather than NotSupportedException.
            var onlineLibCtx = (OnlineLibraryContext)libraryContext;
            var cloudFilesDisplayInfo = GetCloudFileDisplayInfoList(onlineLibCtx).ToListWithCheck<CloudFileDisplayInfo>();

            // An empty listing returns a new empty list without building items.
            if (cloudFilesDisplayInfo.Count == 0)
            {
                return new List<UILibraryItem>();
            }
            var libraryItemsFoundFromServerSearch = CreateCloudFilesInfoList(cloudFilesDisplayInfo);
            return libraryItemsFoundFromServerSearch;
        }

        /// <summary>
        /// The task only returns false, but it is tied to the token: if the token is already
        /// cancelled, the returned task is cancelled instead.
        /// </summary>
        public override Task<bool> PerformMaintenanceOnLibraryItemsAsync(IEnumerable<UILibraryItem> libraryItems, CancellationToken token)
        {
            return Task.Factory.StartNew(() => false, token, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Delegates to the helper with a fresh message box and false as its final argument.
        /// </summary>
        public bool CheckSelectedItemExistsOnline(string fileName)
        {
            return OnlineCompanyFileHelper.CheckOnlineCompanyFileExists(fileName,
                Context, new Huxley.UI.Utilities.MessageBoxAlert(), false);
        }

        private IList<UILibraryItem> CreateCloudFilesInfoList(IEnumerable<CloudFileDisplayInfo> cloudFilesDisplayInfo)
        {

            // Every item is built with no sync link, so each has a null parent path, the file id
            // as its path, AutoSync off and a zero interval.
            return cloudFilesDisplayInfo.Select(cloudFileInfo =>
                 CreateLibraryItem(cloudFileInfo, null, "Sync"))
                .ToList();
        }

        private IEnumerable<CloudFileDisplayInfo> GetCloudFileDisplayInfoList(OnlineLibraryContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Signed-out requests skip the service call entirely.
            if (!context.IsLoggedIntoCloud)
                return _cache.GetCachedOnlineFileInfo();

            // The listing is materialised before caching, so the cache and the caller receive the
            // same list.
            var onlineDisplayInfo = Context.CreateCollabService<ICloudFileClientService>().ListCompanyFiles().ToList();
            
            _cache.CacheOnlineFileInfo(onlineDisplayInfo);
            
            return onlineDisplayInfo;
        }

        private UILibraryItem CreateLibraryItem(CloudFileDisplayInfo cloudFileInfo, OnlineFileLink syncLinkFile, string syncFolder)
        {
            // CloudPath is the cloud prefix followed by the file id. When a sync link is given,
            // Path becomes its local file name and ParentPath the sync folder.
            return new UILibraryItem
            {
                Name = cloudFileInfo.CompanyName,
                ProductVersion = cloudFileInfo.Version,
                CompanyName = cloudFileInfo.CompanyName,
                Type = LibraryItemType.File,
                LastAccessed = cloudFileInfo.LastAccessed,
                ProductCode = cloudFileInfo.ProductLevel,
                CloudPath = string.Format("{0}{1}", CompanyFileConstants.CloudFilePrefix, cloudFileInfo.Id),
                CloudSchemaVersionMajor = cloudFileInfo.SchemaVersionMajor,
                ParentPath = syncLinkFile != null ? syncFolder : null,
                Path = syncLinkFile != null ? System.IO.Path.GetFileName(syncLinkFile.LocalFilePath) : cloudFileInfo.Id.ToString(),
                AutoSync = syncLinkFile != null && syncLinkFile.AutoSync,
                Interval = syncLinkFile != null ? (int)syncLinkFile.Interval : 0,
                HasCloudAdminRights = cloudFileInfo.HasAdminRights,
                CompanyFileStatus = cloudFileInfo.Status,
                DataFileGuid = cloudFileInfo.DataFileGuid
            };
        }
    }
}
