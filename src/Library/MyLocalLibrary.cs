/*
 * Builds listings of company files and folders from the local file system, walking the folder tree
 * depth first and adding files only in OpenFile mode. GetLibraryItems validates the context,
 * reuses or rebuilds the cached listing, and logs how long it took. CreateLibraryContent picks the
 * root or the requested folder and hands it to AddFolderContent, which recurses and calls
 * AddFileList for each folder. The file system, path helper and metadata service are injected or
 * fall back to concrete defaults. Import and existence checks work on local paths, and failures
 * while listing, reading metadata or importing are logged or swallowed rather than thrown.
 */
using AR.Common.Database;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.FileMetadata;
using VALNEVIK.Huxley.UI.Model.Facades.Library;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    /// <summary>
    /// Library that lists company files and folders on this computer, caching each listing in the
    /// shared cache under a key of its screen mode and folder.
    /// </summary>
    internal class MyLocalLibrary : Library
    {
        /// <summary>
        /// Format for the Path of a placeholder child item: for a subfolder C:\Data\Sub it gives
        /// C:\Data\Sub\..
        /// </summary>
        public static string DummyChildPath = @"{0}\..";
        /// <summary>
        /// Keys look like #MyLocalLibrary#Items#OpenFile:C:\Data once GetLibraryItems appends mode
        /// and folder.
        /// </summary>
        internal static string CacheKey = "#MyLocalLibrary#Items#";

        private static readonly VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.ILogger Logger = VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.LogManager.GetCurrentClassLogger();

        private readonly IMyLocalLibraryPathHelper _myLocalLibraryPathHelper;
        private readonly IFileSystem _fileSystem;
        private readonly IFileMetadataService _fileMetadataService;

        /// <summary>
        /// Gets a new cache of its own, not shared with any other instance.
        /// </summary>
        public MyLocalLibrary(VALNEVIK.Huxley.UI.API.Base.IUIContext ctx)
            : this(ctx, new ConcurrentDictionary<string, IList<UILibraryItem>>())
        { }

        /// <summary>
        /// Passes no time source and leaves the path helper, file system and metadata service to
        /// their defaults.
        /// </summary>
        public MyLocalLibrary(VALNEVIK.Huxley.UI.API.Base.IUIContext ctx, ConcurrentDictionary<string, IList<UILibraryItem>> libraryItemsCache)
            : this(ctx, libraryItemsCache, null, null, null, null)
        { }

        /// <summary>
        /// Always *.myox; FolderHasChildren looks only for these, while AddFileList also adds .mdf
        /// files when allowed.
        /// </summary>
        readonly string _myoxFilesFilter = string.Format("*{0}", ".myox");
        private readonly string _mdfFileFilter = "*.mdf";

        internal MyLocalLibrary(VALNEVIK.Huxley.UI.API.Base.IUIContext context, ConcurrentDictionary<string, IList<UILibraryItem>> libraryItemsCache, ITime time, IMyLocalLibraryPathHelper myLocalLibraryPathHelper = null, IFileSystem fileSystem = null, IFileMetadataService fileMetadataService = null)
            : base(context, libraryItemsCache, time)
        {
            _myLocalLibraryPathHelper = myLocalLibraryPathHelper ?? new MyLocalLibraryPathHelper();
            _fileSystem = fileSystem ?? new FileSystem();
            _fileMetadataService = fileMetadataService ?? new FileMetadataService(false);
        }

        private string GetFolderName(string folderFullPath)
        {
            // Returns the last path segment, e.g. Data for C:\Users\Data.
            return _fileSystem.GetDirectoryInfo(folderFullPath).Name;
        }

        private void AddFileList(string folderPath, ICollection<UILibraryItem> list)
        {
            try
            {
                // Enumeration is lazy, so an error can surface partway through the loop; items
                // added before it stay in the list, and the error is only logged.
                IEnumerable<string> files = _fileSystem.EnumerateFiles(folderPath, _myoxFilesFilter);
                // .mdf database files are listed only when the configuration allows SQL Express.
                if (Context.HuxleyConfigurationSettings.SqlExpressAllowed)
                {
                    IEnumerable<string> mdfs = _fileSystem.EnumerateFiles(folderPath, _mdfFileFilter);
                    files = files.Concat(mdfs);
                }

                foreach (string filePath in files)
                {
                    IFileInfo fileInfo = _fileSystem.GetFileInfo(filePath);

                    // Hidden and encrypted files are left out; read-only ones are listed but
                    // flagged.
                    if (fileInfo.Attributes.HasFlag(FileAttributes.Hidden) || fileInfo.Attributes.HasFlag(FileAttributes.Encrypted))
                        continue;

                    var libraryItem =
                        new UILibraryItem()
                        {
                            Type = LibraryItemType.File,
                            Name = fileInfo.Name,
                            Path = filePath,
                            ParentPath = folderPath,
                            IsReadonlyFile = fileInfo.Attributes.HasFlag(FileAttributes.ReadOnly)
                        };

                    list.Add(libraryItem);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException($"AddFilesList: error getting files for '{folderPath}", ex);
            }
        }

        private bool FolderHasChildren(string folder, bool includeFiles)
        {
            try
            {
                // A folder has children if it holds any subfolder, hidden ones included, or, when
                // includeFiles is set, any .myox file; an access error reads as no children.
                return _fileSystem.EnumerateDirectories(folder).Any() || includeFiles && _fileSystem.EnumerateFiles(folder, _myoxFilesFilter).Any();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds items in depth-first order: each subfolder item is followed by everything under it,
        /// and in OpenFile mode the folder's own files come after all its subfolders.
        /// </summary>
        private void AddFolderContent(string folderPath, LibraryBrowserActionParameter screenMode, ICollection<UILibraryItem> list, bool includeSubFolders = true)
        {
            try
            {
                foreach (string subFolderPath in _fileSystem.EnumerateDirectories(folderPath))
                {
                    IDirectoryInfo subFolderInfo = _fileSystem.GetDirectoryInfo(subFolderPath);

                    // A hidden subfolder is skipped together with everything below it.
                    if (subFolderInfo.Attributes.HasFlag(FileAttributes.Hidden))
                        continue;

                    var libraryItem =
                        new UILibraryItem()
                        {
                            Type = LibraryItemType.Folder,
                            Name = subFolderInfo.Name,
                            Path = subFolderPath,
                            ParentPath = folderPath,
                        };

                    list.Add(libraryItem);

                    // includeSubFolders is not passed down, so the recursive call takes its
                    // default of true and every deeper level is loaded in full.
                    if (includeSubFolders)
                    {
                        // recursively add children
                        AddFolderContent(subFolderPath, screenMode, list);
                    }
                    else
                    {
                        // Files count as children here only in OpenFile mode.
                        bool includeFiles = screenMode == LibraryBrowserActionParameter.OpenFile;
                        if (FolderHasChildren(subFolderPath, includeFiles))
                        {
                            // The folder is marked, and a placeholder file item named .. is added
                            // beneath it, with its Path built from DummyChildPath.
                            libraryItem.HasUnloadedChildren = true;
                            list.Add(
                                new UILibraryItem()
                                {
                                    Type = LibraryItemType.File,
                                    Name = "..",
                                    Path = string.Format(DummyChildPath, subFolderPath),
                                    ParentPath = subFolderPath
                                });
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException($"AddFolderContect: error getting content of '{folderPath}", ex);
            }

            // Runs after the catch, so the folder's files are still listed when enumerating its
            // subfolders failed.
            if (screenMode == LibraryBrowserActionParameter.OpenFile)
                AddFileList(folderPath, list);
        }

        private List<UILibraryItem> CreateLibraryContent(LocalLibraryContext ctx)
        {
            var result = new List<UILibraryItem>();
            string setFolderPath;

            // A null or whitespace path means the root: the result starts with an
            // OpenFolderReference item for the root, followed by its whole tree, while any other
            // path yields only that folder's tree.
            if (string.IsNullOrWhiteSpace(ctx.FolderPath))
            {
                //just the root
                setFolderPath = _myLocalLibraryPathHelper.GetLocalLibraryRoot();
                result.Add(new UILibraryItem { Type = LibraryItemType.OpenFolderReference, Name = GetFolderName(setFolderPath), Path = setFolderPath });
            } else
            {
                setFolderPath = ctx.FolderPath;
            }

            AddFolderContent(setFolderPath, ctx.ScreenMode, result, true);

            return result;
        }

        public void AddItemMetadata(UILibraryItem libraryItem)
        {
            try
            {
                // A key missing from the metadata throws and is caught below, leaving the fields
                // already set in place.
                IDictionary<string, string> results = _fileMetadataService.GetFileMetaData(libraryItem.Path);
                libraryItem.CompanyName = results["CompanyName"];
                ProductCode productCode;
                // If parsing fails, productCode stays at its default of 0, and that is what is
                // stored as ProductCode.
                Enum.TryParse(results["ProductCode"], out productCode);
                libraryItem.ProductCode = (int)productCode;
                int major, minor;
                // Each number that fails to parse becomes 0, e.g. MajorVersion 12 with an
                // unreadable MinorVersion gives ProductVersion 12.0.
                Int32.TryParse(results["MajorVersion"], out major);
                Int32.TryParse(results["MinorVersion"], out minor);
                libraryItem.ProductVersion = string.Format("{0}.{1}", major, minor);
            }
            catch (Exception ex)
            {
                //Log an error but continue processing.
                Logger.ErrorException("Failed to get local company file MetaData", ex);
            }
        }

        #region ILibrary Members

        /// <summary>
        /// Only a LocalLibraryContext is accepted. The cached listing of the same folder path and
        /// screen mode is returned until RefreshCache forces it to be rebuilt.
        /// </summary>
        public override IList<UILibraryItem> GetLibraryItems(ILibraryContext libraryContext)
        {
            IList<UILibraryItem> resultList;

            // Timing starts before validation; the elapsed time is logged only when a list is
            // returned.
            var timer = new Stopwatch();
            timer.Start();

            if (libraryContext == null)
            {
                throw new ArgumentNullException("libraryContext");
            }

            LocalLibraryContext context = libraryContext as LocalLibraryContext;

            if (context == null)
            {
                throw new NotSupportedException();
            }

            // A null and an empty FolderPath both give a key ending in the colon, so both root
            // requests share one entry.
            var cacheKey = string.Format("{0}{1}:{2}", CacheKey, context.ScreenMode, context.FolderPath);
            // RefreshCache rebuilds even on a hit, and AddOrUpdate then replaces the stored list
            // with the new one.
            if (context.RefreshCache || !LibraryItemsCache.TryGetValue(cacheKey, out resultList))
            {
                resultList = CreateLibraryContent(context);

                LibraryItemsCache.AddOrUpdate(cacheKey, resultList, (k, v) =>
                {
                    return resultList;
                });
            }

            timer.Stop();
            Logger.Information("LocalComputerLibrary.GetLibraryItems({0}): Time taken = {1}", context.FolderPath, timer.Elapsed);

            return resultList;
        }

        public override Task<bool> PerformMaintenanceOnLibraryItemsAsync(IEnumerable<UILibraryItem> libraryItems, CancellationToken token)
        {
            // Completes with false without looking at the items or the token.
            return Task.Factory.StartNew(() => false, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        public override bool CheckSelectedItemExists(UILibraryServerAddress server, LibraryBrowserActionParameter screenMode, UILibraryBrowserResult result)
        {
            // Checks the local file system directly instead of going through a library service.
            switch (screenMode)
            {
                case LibraryBrowserActionParameter.SelectFolder:
                    return _fileSystem.DirectoryExists(result.FullPath);

                case LibraryBrowserActionParameter.OpenFile:
                    return _fileSystem.Exist(result.FileName);

                default:
                    throw new NotSupportedException();

            }
        }

        public override void DoImport(UILibraryServerAddress server, string sourceFilePath, string folderName)
        {
            // Only the file name part is kept, e.g. C:\In\Q1.myox is copied to folderName\Q1.myox;
            // a path ending in a separator gives an empty name, and nothing is done.
            string sourceFileName = Path.GetFileName(sourceFilePath);

            if (String.IsNullOrWhiteSpace(sourceFileName))
            {
                return;
            }

            string destinationFile = Path.Combine(folderName, sourceFileName);
            try
            {
                // Overwrites any file of the same name already in the destination folder.
                _fileSystem.CopyFile(sourceFilePath, destinationFile, true);
                // The wrapper type follows SqlExpressAllowed; the connection is opened and
                // disposed at once, so a copy that cannot be opened is logged as a failure but
                // stays in place.
                using (var sqlConnection = DbFileWrapperFactory.CreateDbFileWrapper(Context.HuxleyConfigurationSettings.SqlExpressAllowed, destinationFile).GetDbConnection())
                {
                    sqlConnection.Open();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller gets no signal that the
                // import failed.
                Logger.ErrorException($"DoImport failed: copy '{sourceFilePath}' to '{destinationFile}'", ex);
            }
        }

        #endregion
    }
}
