/*
 * Moves an open company file into cloud sync. It closes the file, copies it into the sync folder
 * and uploads the copy. It then polls until the cloud reports the upload finished, provisions and
 * registers the copy, marks it read-only and records the sync link. Last, it deletes the original
 * and drops it from the recent-files list. StartProvisioning runs this inline or on a worker task;
 * a worker captures the caller's scheduler so events and the file close run on that thread through
 * MarshallToUIThread. Failures up to the upload report through UploadFailed; later ones propagate,
 * to the caller or to the worker's fault continuation.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using Huxley.Sync.Client;
using AR.Common.Configuration;
using VALNEVIK.Huxley.Utilities.General;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using FormattingUtility = VALNEVIK.Huxley.UI.Framework.Utilities.FormattingUtility;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public class LocalFileToCloudCoordinator : ILocalFileToCloudCoordinator, IDisposable
    {
        private readonly IFileSyncService _syncService;
        private readonly ISyncFileOperations _syncFileOperations;
        private readonly ILibraryService _libraryService;
        private readonly ICloudFileClientService _collabService;
        private readonly IMRUManager _mruManager;
        private readonly IProvisionCoordinator _provisionCoordinator;
        private readonly IUICompanyFile _companyFile;
        private readonly ISyncLinkCreationService _linkCreationService;
        /// <summary>
        /// Upper bound for polling IsUploadFinished; the public constructor reads it from
        /// configuration, while the internal constructor lets callers pass shorter values.
        /// </summary>
        private readonly TimeSpan _cloudDatabaseCreationFromUploadTimeout;
        private readonly TimeSpan _cloudDatabaseCreationFromUploadPollFrequency;

        /// <summary>
        /// Set only by the asynchronous path of StartProvisioning; while null, MarshallToUIThread
        /// runs actions inline on the calling thread.
        /// </summary>
        private TaskScheduler _uiContext;
        private int _uiThreadId;
        /// <summary>
        /// Holds the fault continuation, not the work itself, so on success it ends Canceled rather
        /// than RanToCompletion.
        /// </summary>
        private Task _uploadTask;

        public event EventHandler<LocalToCloudArgs> UploadProgressChanged;
        public event EventHandler<EventArgs<CloudFileDisplayInfo>> UploadCompleted;
        public event EventHandler<EventArgs<Exception>> UploadFailed;

        public LocalFileToCloudCoordinator(IUICompanyFile companyFile, ISyncLinkCreationService syncLinkCreationService, ISyncFileOperations syncFileOperations, ICloudFileClientService collabService, IFileSyncService syncService, ILibraryService libraryService, IMRUManager mruManager, IProvisionCoordinator provisionCoordinator)
            : this(
                companyFile: companyFile,
                syncLinkCreationService: syncLinkCreationService,
                syncFileOperations: syncFileOperations,
                collabService: collabService,
                syncService: syncService,
                libraryService: libraryService,
                mruManager: mruManager,
                provisionCoordinator: provisionCoordinator,
                cloudDatabaseCreationFromUploadTimeout: TimeSpan.FromSeconds(CloudClientConfigurationSection.Configuration.CreateCompanyFileFromUploadedTimeoutSeconds),
                cloudDatabaseCreationFromUploadPollFrequency: TimeSpan.FromSeconds(5)
                )
        {
        }

        internal LocalFileToCloudCoordinator(IUICompanyFile companyFile, ISyncLinkCreationService syncLinkCreationService, ISyncFileOperations syncFileOperations, ICloudFileClientService collabService, IFileSyncService syncService, ILibraryService libraryService, IMRUManager mruManager, IProvisionCoordinator provisionCoordinator, TimeSpan cloudDatabaseCreationFromUploadTimeout, TimeSpan cloudDatabaseCreationFromUploadPollFrequency)
        {
            if (companyFile == null) throw new ArgumentNullException(@"companyFile");
            if (syncLinkCreationService == null) throw new ArgumentNullException(@"syncLinkCreationService");
            if (syncFileOperations == null) throw new ArgumentNullException(@"syncFileOperations");
            if (collabService == null) throw new ArgumentNullException(@"collabService");
            if (syncService == null) throw new ArgumentNullException(@"syncService");
            if (provisionCoordinator == null) throw new ArgumentNullException(@"provisionCoordinator");

            _companyFile = companyFile;
            _linkCreationService = syncLinkCreationService;
            _syncFileOperations = syncFileOperations;
            _collabService = collabService;
            _syncService = syncService;
            _libraryService = libraryService;
            _mruManager = mruManager;
            _provisionCoordinator = provisionCoordinator;
            _cloudDatabaseCreationFromUploadTimeout = cloudDatabaseCreationFromUploadTimeout;
            _cloudDatabaseCreationFromUploadPollFrequency = cloudDatabaseCreationFromUploadPollFrequency;
        }

        /// <summary>
        /// Shared by all instances; used for the start, failure and warning entries written during
        /// provisioning.
        /// </summary>
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        public void StartProvisioning(bool synchronous = true)
        {
            var libraryPath = _companyFile.LibraryPath;
            if (String.IsNullOrWhiteSpace(libraryPath)) throw new HuxleyApplicationException(ExceptionCodes.InvalidCompanyFileName);
            // Strips leading backslashes so the path can be joined to a server root; for example
            // "\Accounts\Demo.dat" becomes "Accounts\Demo.dat" and libraryFileName becomes
            // "Demo.dat".
            var libraryRelativePathPath = libraryPath.TrimStart('\\');
            var libraryFileName = Path.GetFileName(libraryRelativePathPath);


            Action provisionWork = () =>
                {
                    Log.Information(@"Begin uploading file to the cloud: {0}", libraryRelativePathPath);
                    // The sync-folder copy keeps the library file's name, and the same name is
                    // later passed to TryRemoveSyncFile on failure.
                    var absoluteLocalPath = Path.Combine(_syncFileOperations.SyncFolderAbsolutePath, libraryFileName);

                    // Local access uses the library path as given; server access joins the server
                    // root with the relative path.
                    var absoluteLibraryPath = _companyFile.IsLocalFileAccess ? _companyFile.LibraryPath : Path.Combine(_libraryService.GetServerRootpath(), libraryRelativePathPath);
                    // Every company-file value the later steps use is read here, before the Close
                    // below; after it, only these locals are used.
                    var serialNumber = _companyFile.Licence.SerialNumber;
                    var dataFileGuid = _companyFile.GetDataFileGuid();
                    var companyName = _companyFile.Company.CompanyName;
                    var productCode = _companyFile.ProductProfile.ProductCode;
                    var regionCode = _companyFile.ProductProfile.ComplianceRegion;
                    // Built only as the key for removing the file from the recent-files list at
                    // the end, in the same form as the path the file was opened under.
                    var fileInfo = new CompanyFileInformation
                        {
                            CompanyFileName = _companyFile.IsLocalFileAccess
                                                  ? _companyFile.LibraryPath
                                                  : FormattingUtility.FormatServerNetworkPath(_companyFile.Connection.Server, _companyFile.ServerLocatorPort, Path.GetDirectoryName(libraryRelativePathPath), Path.GetFileName(libraryRelativePathPath))
                        };

                    //need to close the company file to ensure there is no outstanding locks
                    var closeSucceeded = false;
                    // Waits for completion because closeSucceeded is read right after; on a worker
                    // this blocks until the UI thread has run the close.
                    MarshallToUIThread(() => { closeSucceeded = _companyFile.Close(false); }, true);

                    // Returning rather than throwing means the asynchronous fault continuation
                    // does not fire, so the failure is reported only once.
                    if (!closeSucceeded)
                    {
                        RaiseProgressEvent(Languages.Sync_Message_Close_Company_File_Cancelled);
                        RaiseUploadFailed(libraryFileName, new Exception(Languages.Sync_Message_Close_Company_File_Cancelled));
                        return;
                    }

                    RaiseProgressEvent(Languages.Sync_Message_Company_File_Closed);
                    RaiseProgressEvent("Your company file is being uploaded. Please wait.");

                    //create the datafile and get the id for it.
                    Guid companyFileId;
                    try
                    {
                        // Failures here are reported and swallowed; failures from the wait and
                        // steps after it are not caught inside this work.
                        companyFileId = UploadLocalFileToCloud(absoluteLocalPath, absoluteLibraryPath, serialNumber, dataFileGuid, companyName, productCode, regionCode);
                    }
                    catch (Exception ex)
                    {
                        Log.ErrorException("Failed to upload file to blob storage.", ex);
                        RaiseProgressEvent(Languages.Sync_Message_Upload_To_Cloud_Failed);
                        RaiseUploadFailed(libraryFileName, ex);
                        return;
                    }

                    //Wait for the cloud to finish creating the blank file for the upload
                    WaitForCloudDatabaseCreationFromUploadToComplete(companyFileId);

                    RaiseProgressEvent("Provisioning of online file has commenced");
                    // Works on the sync-folder copy, not the original library file, which stays
                    // untouched until the delete below.
                    _provisionCoordinator.ProvisionForSync(absoluteLocalPath, companyFileId);
                    RaiseProgressEvent("Provisioning of online file completed");

                    SetEntitlementForFile(companyFileId);

                    _provisionCoordinator.MarkLocalFileAsReadOnly(absoluteLocalPath);

                    //adding the sync link for the file needs to occur after the file is converted into a cloud/sync file and information is recorded
                    _linkCreationService.AddSyncLinkEntry(companyFileId, dataFileGuid, absoluteLocalPath);

                    RaiseProgressEvent(Languages.Sync_Message_Provisioning_Complete);

                    // First throws InvalidOperationException if the listed files contain no match
                    // for the new id, which skips the delete, the recent-list removal and
                    // completion.
                    var cloudFile = _collabService.ListCompanyFiles().First(p => p.Id == companyFileId);

                    //deleting the file needs to occur after the file is converted into a cloud/sync file and information is recorded
                    _syncFileOperations.FileSystem.TryDeleteFile(absoluteLibraryPath);

                    //remove entry from most recently used files list
                    _mruManager.Remove(fileInfo);

                    // Raised last, so handlers see the original already deleted and the
                    // recent-files entry gone.
                    RaiseUploadCompleted(cloudFile);
                };

            if (!synchronous)
            {
                // FromCurrentSynchronizationContext throws InvalidOperationException if the
                // calling thread has no synchronization context, so the asynchronous path must
                // start from the UI thread.
                _uiContext = TaskScheduler.FromCurrentSynchronizationContext();
                _uiThreadId = Thread.CurrentThread.ManagedThreadId;
                // OnlyOnFaulted limits this to exceptions escaping provisionWork; t.Exception is
                // an AggregateException, so its InnerException carries the original error.
                _uploadTask = Task.Factory.StartNew(provisionWork).ContinueWith(t =>
                {
                    Log.ErrorException("Failed to complete upload of the file.", t.Exception.InnerException);
                    RaiseProgressEvent("Provisioning of the file failed");
                    RaiseUploadFailed(libraryFileName, t.Exception.InnerException);
                }, TaskContinuationOptions.OnlyOnFaulted);
                return;
            }

            // Synchronous mode leaves the scheduler unset, so events run on this thread and
            // uncaught exceptions reach the caller.
            provisionWork();
        }

        /// <summary>
        /// Returns the cloud file id that all later steps use.
        /// </summary>
        private Guid UploadLocalFileToCloud(string absoluteLocalPath, string absoluteLibraryPath, string serialNumber, Guid dataFileGuid, string companyName, ProductCode productCode, ComplianceRegion regionCode)
        {
            //Copy first so we currently don't have to change the library file before uploading to the blob storage.
            _syncFileOperations.FileSystem.CopyFile(absoluteLibraryPath, absoluteLocalPath, true);

            // Taken from the library path, so "Demo.dat" yields "Demo", used as both the database
            // name and the display name.
            var databaseFileName = Path.GetFileNameWithoutExtension(absoluteLibraryPath);
            var settings = new NewCloudCompanyFileSettings
                {
                    CompanyName = companyName,
                    ProductCode = (int)productCode,
                    RegionCode = (int)regionCode,
                    SerialNumber = serialNumber,
                    CompanyFileId = _companyFile.Licence.DataFileId,
                    DataFileGuid = dataFileGuid,
                    DatabaseFileName = databaseFileName,
                    CloudFileDisplayName = databaseFileName
                };

            return _syncService.UploadFileToBlobStorage(settings, absoluteLocalPath);
        }

        private void WaitForCloudDatabaseCreationFromUploadToComplete(Guid companyFileId)
        {
            // With a 60-second timeout and the 5-second poll interval, IsUploadFinished is checked
            // about twelve times before the TimeoutException.
            var maximumWaitTime = DateUtility.NowForClient() + _cloudDatabaseCreationFromUploadTimeout;
            while (DateUtility.NowForClient() < maximumWaitTime)
            {
                if (_collabService.IsUploadFinished(companyFileId))
                {
                    RaiseProgressEvent(Languages.Sync_Message_Upload_To_Cloud_Success);
                    return;
                }

                // Blocks the calling thread; in synchronous mode that is the caller's thread for
                // the whole wait.
                Thread.Sleep(_cloudDatabaseCreationFromUploadPollFrequency);
            }

            throw new TimeoutException(string.Format("Timeout when waiting for uploaded cloud company file creation preparation. We waited {0} before timing out", _cloudDatabaseCreationFromUploadTimeout));
        }

        private void SetEntitlementForFile(Guid rowkey)
        {
            _collabService.RegisterOnlineCompanyFile(rowkey);
            RaiseProgressEvent(Languages.Sync_Message_Entitlement_Updated);
        }

        private void RaiseProgressEvent(string message)
        {
            // Copying the delegate to a local keeps a handler that unsubscribes between the null
            // check and the call from causing a null invocation.
            Action completeAction = () =>
            {
                var eventReference = UploadProgressChanged;
                if (eventReference != null)
                {
                    var args = new LocalToCloudArgs(message);
                    eventReference(this, args);
                }
            };

            MarshallToUIThread(completeAction);
        }

        private void RaiseUploadCompleted(CloudFileDisplayInfo cloudFile)
        {
            Action completeAction = () =>
            {
                var completedEvent = UploadCompleted;
                if (completedEvent != null)
                {
                    completedEvent(this, new EventArgs<CloudFileDisplayInfo>(cloudFile));
                }
            };

            MarshallToUIThread(completeAction);
        }

        private void RaiseUploadFailed(string syncFileName, Exception exception)
        {
            // Each failure path also deletes the sync-folder copy before notifying listeners, so a
            // retry starts without a leftover copy.
            Log.Warning(@"Uploading file {0} to the cloud failed. Exception: {1}", syncFileName, exception.ToString());
            _syncFileOperations.TryRemoveSyncFile(syncFileName);
            MarshallToUIThread(() => OnUploadFailed(new EventArgs<Exception>(exception)));
        }

        /// <summary>
        /// Protected so a derived class can raise the same event; it runs on whatever thread calls
        /// it.
        /// </summary>
        protected void OnUploadFailed(EventArgs<Exception> reasonArgs)
        {
            var failedEvent = UploadFailed;
            if (failedEvent != null) failedEvent(this, reasonArgs);
        }

        /// <summary>
        /// Without waiting, the action is queued and the worker continues, so events reach the UI
        /// thread in the order raised but after the fact.
        /// </summary>
        private void MarshallToUIThread(Action completeAction, bool waitForComplete = false)
        {
            if (_uiContext != null)
            {
                var t = Task.Factory.StartNew(completeAction, CancellationToken.None, TaskCreationOptions.None, _uiContext);
                if (waitForComplete) t.Wait();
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
        /// Only managed cleanup is done, so the false branch has nothing to release.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing) return;

            if (_uploadTask != null)
            {
                // On the UI thread the upload may itself be waiting for this thread, so an
                // unfinished upload is not waited on here.
                if (_uiContext != null && Thread.CurrentThread.ManagedThreadId == _uiThreadId && !_uploadTask.IsCompleted) return;
                try
                {
                    // A canceled continuation means the work succeeded; Wait would throw for it.
                    // If the work is still running, Wait blocks, and the cancellation that follows
                    // success is swallowed by the catch.
                    if (!_uploadTask.IsCanceled) _uploadTask.Wait();
                }
                catch
                {
                }
                _uploadTask.Dispose();
                // Cleared so a second Dispose does nothing.
                _uploadTask = null;
            }
        }
    }
}
