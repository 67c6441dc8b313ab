/*
 * Moves a locally opened company file into the cloud. It closes the open file on the UI thread,
 * copies the data file to a read-only temporary file under the local library root and uploads the
 * copy. It then polls the cloud service until the database built from the copy is ready, registers
 * entitlement, deletes the copy and reports the new cloud file. StartProvisioning runs these steps
 * either inline or on a background task. In the background case it captures the UI scheduler, so
 * MarshallToUIThread posts the Close call and every progress, completion and failure event back to
 * the UI thread. Every path that raises UploadFailed deletes the temporary copy first.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AR.Common.Configuration;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Upload
{
    public class LocalFileToCloudCoordinator : ILocalFileToCloudCoordinator, IDisposable
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        private readonly IFileUploadManager _fileUploadManager;
        private readonly ILibraryService _libraryService;
        private readonly ICloudFileClientService _collabService;
        private readonly IMRUManager _mruManager;
        private readonly IFileSystem _fileSystem;
        private readonly IMyLocalLibraryPathHelper _libraryPathHelper;
        /// <summary>
        /// Name of the folder, under the local library root, that holds the temporary copy being
        /// uploaded.
        /// </summary>
        private const string TempFolder = ".uploads";

        private readonly IUICompanyFile _companyFile;
        /// <summary>
        /// How long the wait for cloud database creation keeps polling before throwing
        /// TimeoutException, and how long it sleeps between polls.
        /// </summary>
        private readonly TimeSpan _cloudDatabaseCreationFromUploadTimeout;
        private readonly TimeSpan _cloudDatabaseCreationFromUploadPollFrequency;

        /// <summary>
        /// Set only by the asynchronous branch of StartProvisioning. While it is null,
        /// MarshallToUIThread runs actions inline on the calling thread. The thread id lets Dispose
        /// tell whether it is running on the UI thread.
        /// </summary>
        private TaskScheduler _uiContext;
        private int _uiThreadId;
        /// <summary>
        /// Holds the OnlyOnFaulted continuation, not the upload body. It ends canceled when the
        /// body finishes without throwing, and runs when the body faults.
        /// </summary>
        private Task _uploadTask;

        public event EventHandler<LocalToCloudArgs> UploadProgressChanged;
        public event EventHandler<EventArgs<CloudFileDisplayInfo>> UploadCompleted;
        public event EventHandler<EventArgs<Exception>> UploadFailed;

        /// <summary>
        /// Reads the database-creation timeout, in seconds, from the cloud client configuration
        /// section and polls every 5 seconds.
        /// </summary>
        public LocalFileToCloudCoordinator(
            IUICompanyFile companyFile,
            IFileUploadManager fileUploadManager,
            IFileSystem fileSystem,
            ICloudFileClientService collabService,
            ILibraryService libraryService,
            IMRUManager mruManager,
            IMyLocalLibraryPathHelper libraryPathHelper)
            : this(
            companyFile,
            fileUploadManager,
            fileSystem,
            collabService,
            libraryService,
            mruManager,
            libraryPathHelper,
            cloudDatabaseCreationFromUploadTimeout: TimeSpan.FromSeconds(CloudClientConfigurationSection.Configuration.CreateCompanyFileFromUploadedTimeoutSeconds),
            cloudDatabaseCreationFromUploadPollFrequency: TimeSpan.FromSeconds(5))
        {
        }

        /// <summary>
        /// libraryService and mruManager are not null-checked. libraryService is only used when the
        /// company file is not opened with local file access, and mruManager is called after every
        /// successful upload.
        /// </summary>
        internal LocalFileToCloudCoordinator(
            IUICompanyFile companyFile,
            IFileUploadManager fileUploadManager,
            IFileSystem fileSystem,
            ICloudFileClientService collabService,
            ILibraryService libraryService,
            IMRUManager mruManager,
            IMyLocalLibraryPathHelper libraryPathHelper,
            TimeSpan cloudDatabaseCreationFromUploadTimeout,
            TimeSpan cloudDatabaseCreationFromUploadPollFrequency)
        {
            _companyFile = companyFile ?? throw new ArgumentNullException("companyFile");
            _fileUploadManager = fileUploadManager ?? throw new ArgumentNullException("fileUploadManager");
            _collabService = collabService ?? throw new ArgumentNullException("collabService");
            _fileSystem = fileSystem ?? throw new ArgumentNullException("fileSystem");
            _libraryService = libraryService;
            _mruManager = mruManager;
            _libraryPathHelper = libraryPathHelper ?? throw new ArgumentNullException("libraryPathHelper");
            _cloudDatabaseCreationFromUploadTimeout = cloudDatabaseCreationFromUploadTimeout;
            _cloudDatabaseCreationFromUploadPollFrequency = cloudDatabaseCreationFromUploadPollFrequency;
        }

        /// <summary>
        /// With synchronous true, everything runs on the caller's thread and events fire inline,
        /// unless an earlier asynchronous call left _uiContext set. With false, the method returns
        /// at once and the work runs on a task.
        /// </summary>
        public void StartProvisioning(bool synchronous = true)
        {
            string libraryPath = _companyFile.LibraryPath;
            if (string.IsNullOrWhiteSpace(libraryPath))
            {
                throw new HuxleyApplicationException(ExceptionCodes.CannotUploadFileToCloud_NothingToUpload);
            }

            // A leading backslash is trimmed so that Path.Combine with the server root does not
            // treat the path as rooted and drop the root. Example: "\\Clients\\Acme.dat" becomes
            // "Clients\\Acme.dat", with file name "Acme.dat".
            string libraryRelativePathPath = libraryPath.TrimStart('\\');
            string libraryFileName = Path.GetFileName(libraryRelativePathPath);

            // The folder is created on demand. The copy keeps the library file name, so a later
            // upload of the same name overwrites an earlier copy.
            string tempFolder = Path.Combine(_libraryPathHelper.GetLocalLibraryRoot(), TempFolder);
            if (!_fileSystem.DirectoryExists(tempFolder))
            {
                _fileSystem.CreateDirectory(tempFolder);
            }

            string absoluteLocalPath = Path.Combine(tempFolder, libraryFileName);

            if (!synchronous)
            {
                // Must be called on the UI thread. TaskScheduler.FromCurrentSynchronizationContext
                // throws when the current thread has no synchronization context, and this
                // scheduler is where Close and every event are posted later.
                _uiContext = TaskScheduler.FromCurrentSynchronizationContext();
                _uiThreadId = Thread.CurrentThread.ManagedThreadId;
                _uploadTask = Task.Factory
                    .StartNew(() =>
                    {
                        Log.Information($"Begin uploading file to the cloud: {libraryRelativePathPath}");

                        // For local file access the library path is already absolute; otherwise
                        // the relative path is joined to the library server's root.
                        string absoluteLibraryPath = _companyFile.IsLocalFileAccess
                            ? _companyFile.LibraryPath
                            : Path.Combine(_libraryService.GetServerRootpath(), libraryRelativePathPath);
                        string serialNumber = _companyFile.Licence.SerialNumber;
                        Guid dataFileGuid = _companyFile.GetDataFileGuid();
                        // The company name falls back from the company record with id 1, to the
                        // file's Company property, to the file name without extension, e.g. "Acme"
                        // for "Clients\\Acme.dat".
                        string companyName = _companyFile.GetService<ICompanyService>()?.GetCompanyById(1)?.CompanyName 
                                             ?? _companyFile.Company?.CompanyName
                                             ?? Path.GetFileNameWithoutExtension(absoluteLibraryPath);
                        ProductCode productCode = _companyFile.ProductProfile.ProductCode;
                        ComplianceRegion regionCode = _companyFile.ProductProfile.ComplianceRegion;

                        // The recent-files entry is identified by the local path, or by a network
                        // path built from server, port, folder and file name. Like the values
                        // above, it is read before the file is closed.
                        var companyFileInformation = new CompanyFileInformation
                        {
                            CompanyFileName = _companyFile.IsLocalFileAccess
                                ? _companyFile.LibraryPath
                                : FormattingUtility.FormatServerNetworkPath(_companyFile.Connection.Server,
                                    _companyFile.ServerLocatorPort, Path.GetDirectoryName(libraryRelativePathPath),
                                    Path.GetFileName(libraryRelativePathPath))
                        };

                        var closeSucceeded = false;
                        // Close runs on the UI thread and this task blocks until it returns, so
                        // closeSucceeded is read only after Close has set it. If Close returns
                        // false, the upload stops before anything is copied.
                        MarshallToUIThread(() => { closeSucceeded = _companyFile.Close(false); },
                            waitForComplete: true);

                        if (!closeSucceeded)
                        {
                            RaiseProgressEvent(Languages.Sync_Message_Close_Company_File_Cancelled);
                            RaiseUploadFailed(libraryFileName, absoluteLocalPath, new Exception(Languages.Sync_Message_Close_Company_File_Cancelled));
                            return;
                        }

                        RaiseProgressEvent(Languages.Sync_Message_Company_File_Closed);
                        RaiseProgressEvent("Your company file is being uploaded. Please wait.");
                        Guid companyFileId;

                        try
                        {
                            // Any exception from copying or uploading ends provisioning here with
                            // UploadFailed, since there is no cloud file id yet to poll.
                            companyFileId = UploadLocalFileToCloud(
                                absoluteLocalPath,
                                absoluteLibraryPath,
                                serialNumber,
                                dataFileGuid,
                                companyName,
                                productCode,
                                regionCode);
                        }
                        catch (Exception ex)
                        {
                            Log.ErrorException("Failed to upload file to blob storage.", ex);
                            RaiseProgressEvent(Languages.Sync_Message_Upload_To_Cloud_Failed);
                            RaiseUploadFailed(libraryFileName, absoluteLocalPath, ex);
                            return;
                        }

                        // A timeout here is not caught locally. In the asynchronous branch it
                        // reaches the OnlyOnFaulted continuation; in the synchronous branch it
                        // is caught and reported through UploadFailed.
                        WaitForCloudDatabaseCreationFromUploadToComplete(companyFileId);

                        try
                        {
                            SetEntitlementForFile(companyFileId);
                        }
                        catch (Exception ex)
                        {
                            // Entitlement registration is nonfatal. The file exists in
                            // migrating state and entitlement can also run from cloud list,
                            // sharing, or a later normal blob-sync operation.
                            Log.WarningException(
                                $"Company file {companyFileId} was uploaded and ready, but entitlement registration failed. It will now use migrating state only so the user can continue until entitlement registration is retried.",
                                ex);
                            // If marking the file as migrating also throws, the finally block
                            // still reports completion, and the exception then faults the task and
                            // reaches the continuation.
                            _collabService.MarkCompanyFileAsMigrating(companyFileId);
                        }
                        finally
                        {
                            RaiseProgressEvent(Languages.Sync_Message_Provisioning_Complete);
                        }

                        // UploadLocalFileToCloud made the temporary copy read-only, so the flag is
                        // cleared first to let the delete succeed.
                        _fileSystem.MarkNotReadonly(absoluteLocalPath);
                        _fileSystem.TryDeleteFile(absoluteLocalPath);

                        // First throws if the listing has no file with the new id. In this branch
                        // that faults the task, and the continuation reports it.
                        CloudFileDisplayInfo createdFile = _collabService.ListCompanyFiles()
                            .First(p => p.Id == companyFileId);
                        // Removes the recent-files entry for the local or network path only after
                        // the new cloud file has been found in the listing.
                        _mruManager.Remove(companyFileInformation);

                        RaiseUploadCompleted(createdFile);
                    }).ContinueWith(t =>
                    {
                        // Runs only when the body throws; the early returns above are not faults
                        // and never reach here. InnerException of the task's AggregateException is
                        // the exception the body threw.
                        Log.ErrorException("Failed to complete upload of the file.", t.Exception.InnerException);
                        RaiseProgressEvent("Provisioning of the file failed");
                        RaiseUploadFailed(libraryFileName, absoluteLocalPath, t.Exception.InnerException);
                    }, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                // Same steps as the asynchronous body, but only a timeout from the wait is caught.
                // Other exceptions after the upload, such as from marking the file as migrating or
                // from the final listing, propagate to the caller.
                Log.Information($"Begin uploading file to the cloud: {libraryRelativePathPath}");

                Guid companyFileId;

                string absoluteLibraryPath = _companyFile.IsLocalFileAccess
                    ? _companyFile.LibraryPath
                    : Path.Combine(_libraryService.GetServerRootpath(), libraryRelativePathPath);
                string serialNumber = _companyFile.Licence.SerialNumber;
                Guid dataFileGuid = _companyFile.GetDataFileGuid();
                string companyName = _companyFile.GetService<ICompanyService>()?.GetCompanyById(1)?.CompanyName 
                                     ?? _companyFile.Company?.CompanyName
                                     ?? Path.GetFileNameWithoutExtension(absoluteLibraryPath);
                ProductCode productCode = _companyFile.ProductProfile.ProductCode;
                ComplianceRegion regionCode = _companyFile.ProductProfile.ComplianceRegion;

                var companyFileInformation = new CompanyFileInformation
                {
                    CompanyFileName = _companyFile.IsLocalFileAccess
                        ? _companyFile.LibraryPath
                        : FormattingUtility.FormatServerNetworkPath(_companyFile.Connection.Server,
                            _companyFile.ServerLocatorPort, Path.GetDirectoryName(libraryRelativePathPath),
                            Path.GetFileName(libraryRelativePathPath))
                };

                var closeSucceeded = false;
                // With _uiContext null, this runs Close directly on the calling thread.
                MarshallToUIThread(() => {closeSucceeded = _companyFile.Close(false);}, waitForComplete: true); 

                if (!closeSucceeded)
                {
                    RaiseProgressEvent(Languages.Sync_Message_Close_Company_File_Cancelled);
                    RaiseUploadFailed(libraryFileName, absoluteLocalPath, new Exception(Languages.Sync_Message_Close_Company_File_Cancelled));
                    return;
                }

                RaiseProgressEvent(Languages.Sync_Message_Company_File_Closed);
                RaiseProgressEvent("Your company file is being uploaded. Please wait.");

                try
                {
                    companyFileId = UploadLocalFileToCloud(
                        absoluteLocalPath,
                        absoluteLibraryPath,
                        serialNumber,
                        dataFileGuid,
                        companyName,
                        productCode,
                        regionCode);
                }
                catch (Exception ex)
                {
                    Log.ErrorException("Failed to upload file to blob storage.", ex);
                    RaiseProgressEvent(Languages.Sync_Message_Upload_To_Cloud_Failed);
                    RaiseUploadFailed(libraryFileName, absoluteLocalPath, ex);
                    return;
                }

                try
                {
                    // Polling sleeps on the calling thread for up to the configured timeout.
                    WaitForCloudDatabaseCreationFromUploadToComplete(companyFileId);
                }
                catch (TimeoutException ex)
                {
                    Log.ErrorException("Failed to complete upload of the file.", ex);
                    RaiseProgressEvent("Provisioning of the file failed");
                    RaiseUploadFailed(libraryFileName, absoluteLocalPath, ex);
                    return;
                }

                try
                {
                    SetEntitlementForFile(companyFileId);
                }
                catch (Exception ex)
                {
                    // Entitlement registration is nonfatal. The file exists in
                    // migrating state and entitlement can also run from cloud list,
                    // sharing, or a later normal blob-sync operation.
                    Log.WarningException(
                        $"Company file {companyFileId} was uploaded and ready, but entitlement registration failed. It will now use migrating state only so the user can continue until entitlement registration is retried.",
                        ex);
                    // If this throws as well, the finally block still reports completion and the
                    // exception leaves StartProvisioning.
                    _collabService.MarkCompanyFileAsMigrating(companyFileId);
                }
                finally
                {
                    RaiseProgressEvent(Languages.Sync_Message_Provisioning_Complete);
                }

                _fileSystem.MarkNotReadonly(absoluteLocalPath);
                _fileSystem.TryDeleteFile(absoluteLocalPath);

                // Throws to the caller if no listed file has the new id, after the temporary copy
                // has already been deleted.
                CloudFileDisplayInfo createdFile = _collabService.ListCompanyFiles().First(p => p.Id == companyFileId);
                _mruManager.Remove(companyFileInformation);

                RaiseUploadCompleted(createdFile);
            }
        }

        /// <summary>
        /// Copies the library file over any existing temporary copy, marks it read-only and passes
        /// it with the new company settings to the upload manager, which returns the cloud company
        /// file id. The database file name and the cloud display name are both the library file
        /// name without extension.
        /// </summary>
        private Guid UploadLocalFileToCloud(string absoluteLocalPath, string absoluteLibraryPath, string serialNumber, Guid dataFileGuid, string companyName, ProductCode productCode, ComplianceRegion regionCode)
        {
            _fileSystem.CopyFile(absoluteLibraryPath, absoluteLocalPath, true);
            _fileSystem.MarkReadonly(absoluteLocalPath);

            var fileName = Path.GetFileNameWithoutExtension(absoluteLibraryPath);

            var companySettings = new NewCloudCompanyFileSettings
            {
                CompanyName = companyName,
                ProductCode = (int)productCode,
                RegionCode = (int)regionCode,
                SerialNumber = serialNumber,
                CompanyFileId = _companyFile.Licence.DataFileId,
                DataFileGuid = dataFileGuid,
                DatabaseFileName = fileName,
                CloudFileDisplayName = fileName
            };

            // Checked after the copy, so a missing copy fails the upload before the upload manager
            // is called.
            if (!_fileSystem.Exist(absoluteLocalPath))
            {
                throw new FileNotFoundException("filePath");
            }

            Log.Information("Uploading file to blob storage. filePath: {0}, companyName: {1}, productCode: {2}", absoluteLocalPath, companySettings.CompanyName, companySettings.ProductCode);

            return _fileUploadManager.ManageUpload(companySettings, absoluteLocalPath);
        }

        /// <summary>
        /// Polls IsUploadFinished until it returns true or the client-clock deadline passes.
        /// Example: a 60-second timeout with 5-second polling makes about 12 checks, and a zero
        /// timeout throws without checking at all. Exceptions from IsUploadFinished propagate
        /// unchanged.
        /// </summary>
        private void WaitForCloudDatabaseCreationFromUploadToComplete(Guid companyFileId)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            Log.Information(
                "Company File: upload offline company file cloud database creation wait started. CompanyFileId={0}",
                companyFileId);

            var deadline = DateUtility.NowForClient() + _cloudDatabaseCreationFromUploadTimeout;
            while (DateUtility.NowForClient() < deadline)
            {
                if (_collabService.IsUploadFinished(companyFileId))
                {
                    Log.Information(
                        "Company File: upload offline company file cloud database creation wait completed. CompanyFileId={0}, Result=Success, DurationMs={1}",
                        companyFileId,
                        stopwatch.ElapsedMilliseconds);
                    // Success is reported here, so both branches show it before entitlement is
                    // registered.
                    RaiseProgressEvent(Languages.Sync_Message_Upload_To_Cloud_Success);
                    return;
                }

                Thread.Sleep(_cloudDatabaseCreationFromUploadPollFrequency);
            }

            throw new TimeoutException(
                $"Timeout when waiting for uploaded cloud company file creation preparation. We waited {_cloudDatabaseCreationFromUploadTimeout} before timing out");
        }

        /// <summary>
        /// rowKey is the cloud company file id returned by the upload. If registration throws, the
        /// entitlement message is not sent and the caller marks the file as migrating.
        /// </summary>
        private void SetEntitlementForFile(Guid rowKey)
        {
            _collabService.RegisterOnlineCompanyFile(rowKey);
            RaiseProgressEvent(Languages.Sync_Message_Entitlement_Updated);
        }

        private void RaiseProgressEvent(string message)
        {
            MarshallToUIThread(() =>
            {
                // The handler is copied to a local so that an unsubscribe between the null check
                // and the call cannot leave a null delegate. The post does not wait, so the
                // background task carries on while the UI shows the message.
                var handler = UploadProgressChanged;
                if (handler != null)
                {
                    var e = new LocalToCloudArgs(message);
                    handler(this, e);
                }
            });
        }

        private void RaiseUploadCompleted(CloudFileDisplayInfo cloudFile)
        {
            MarshallToUIThread(() =>
            {
                UploadCompleted?.Invoke(this, new EventArgs<CloudFileDisplayInfo>(cloudFile));
            });
        }

        private void RaiseUploadFailed(string fileName, string filePath, Exception exception)
        {
            // Logs and deletes the temporary copy on the calling thread before the event is
            // posted. The read-only flag set during the upload is cleared first so the delete can
            // succeed.
            Log.Warning("Uploading file {0} to the cloud failed. Exception: {1}", fileName, exception.ToString());

            _fileSystem.MarkNotReadonly(filePath);
            _fileSystem.TryDeleteFile(filePath);

            MarshallToUIThread(() => { OnUploadFailed(new EventArgs<Exception>(exception)); });
        }

        protected void OnUploadFailed(EventArgs<Exception> reasonArgs)
        {
            UploadFailed?.Invoke(this, reasonArgs);
        }

        /// <summary>
        /// Sends the completion code to a task using the current context. If the current context is null then the code
        /// will be executed directly
        /// </summary>
        /// <param name="completeAction">The action to execute on the current synchronization context</param>
        /// <param name="waitForComplete">Indicates that the method should not return until the UI thread has finished handling the request</param>
        private void MarshallToUIThread(Action completeAction, bool waitForComplete = false)
        {
            // With a UI scheduler set, the action is queued there. Without waiting, any exception
            // it throws stays in the returned task; with waitForComplete, Wait rethrows it wrapped
            // in an AggregateException.
            if (_uiContext != null)
            {
                var returnTask = Task.Factory.StartNew(completeAction, CancellationToken.None,
                    TaskCreationOptions.None, _uiContext);

                if (waitForComplete)
                    returnTask.Wait();
            }
            else
            {
                completeAction();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Waits for an upload that is still running before disposing the task, so disposal can
        /// block until the upload, including its database poll, has finished; on the UI thread an
        /// unfinished upload is left to run.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (_uploadTask == null)
            {
                return;
            }

            // On the UI thread the upload may itself be waiting for this thread (Close), so an
            // unfinished upload is not waited on here.
            if (_uiContext != null && Thread.CurrentThread.ManagedThreadId == _uiThreadId && !_uploadTask.IsCompleted)
            {
                return;
            }

            try
            {
                // A canceled continuation means the upload body finished without throwing, so
                // there is nothing to wait on.
                if (!_uploadTask.IsCanceled)
                {
                    _uploadTask.Wait();
                }
            }
            catch (Exception ex)
            {
                // If the body completes without fault while Wait is blocked, the continuation ends
                // canceled and Wait throws. That exception, like a fault from the continuation
                // itself, is logged here rather than raised.
                Log.WarningException("Company File: upload task cleanup failed.", ex);
            }

            _uploadTask.Dispose();
            _uploadTask = null;
        }

    }

    /// <summary>
    /// Carries one progress message from the coordinator to UploadProgressChanged subscribers.
    /// </summary>
    public class LocalToCloudArgs : System.EventArgs
    {
        public string StatusMessage { get; set; }

        public LocalToCloudArgs()
        {
        }

        public LocalToCloudArgs(string statusMessage)
        {
            StatusMessage = statusMessage;
        }
    }
}
