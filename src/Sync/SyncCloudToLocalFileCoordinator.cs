/*
 * Provisions a local sync copy of a cloud company file. It asks the cloud service to prepare a
 * download, polls until the blob is ready, downloads it to a zip in the sync folder, unzips it,
 * deletes the zip and records a sync link for the extracted file. StartProvisioning runs the whole
 * sequence as one cancellable async call and checks the shared token between steps. Progress,
 * completion and failure are reported as events, queued onto the UI scheduler when one was
 * supplied and raised inline otherwise. The zip and sync paths are kept in fields so the cancel
 * and failure handlers can delete whatever was created, and Dispose cancels the shared token
 * source.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Huxley.Sync.Client;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Async;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Utilities.Compression;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public class SyncCloudToLocalFileCoordinator : ISyncCloudToLocalFileCoordinator, IDisposable
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Upper bound on waiting for blob preparation; with the default 5-second interval that
        /// allows about 8,640 readiness checks before a TimeoutException.
        /// </summary>
        private readonly TimeSpan _BlobPreparationTimeout = TimeSpan.FromHours(12);
        /// <summary>
        /// Delay between readiness checks; the internal constructor may replace it because readonly
        /// fields can be assigned in any constructor body.
        /// </summary>
        private readonly TimeSpan _BlobPreparationPollFrequency = TimeSpan.FromSeconds(5);

        private readonly IUICompanyFile _cf;
        private readonly ISyncFileOperations _syncFileOperations;
        private readonly ICloudFileClientService _cloudFileClient;
        private readonly ISyncLinkCreationService _syncLinkCreationService;
        private readonly IFileCompressor _fileCompressor;
        private readonly IBlobClient _blobClient;
        private readonly IFileSystem _fileSystem;
        private readonly IAsyncCallFactory _asyncCallFactory;
        /// <summary>
        /// Scheduler that events are raised on; when it is null, handlers run synchronously on
        /// whichever thread raises them.
        /// </summary>
        private readonly TaskScheduler _uiContext;
        /// <summary>
        /// One source shared by every async call this instance creates, so Dispose cancels whatever
        /// provisioning is running.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Set by DownloadBlob and read by the unzip step and CleanUpFiles; it stays null until a
        /// download begins, which tells cleanup there is no zip to delete.
        /// </summary>
        private string _zipFilePath;
        /// <summary>
        /// Set only after unzip succeeds, so cleanup deletes the extracted file only if it was
        /// actually produced.
        /// </summary>
        private string _syncFilePath;
        private IAsyncCall<VoidType> _asyncCall;

        public SyncCloudToLocalFileCoordinator(IUICompanyFile cf,
                                               ISyncFileOperations syncFileOperations,
                                               ICloudFileClientService cloudFileClientService,
                                               ISyncLinkCreationService syncLinkCreationService,
                                               IFileCompressor fileCompressor,
                                               IBlobClient blobClient,
                                               TaskScheduler uiThreadTaskScheduler)
        {
            _cf = cf;
            _syncFileOperations = syncFileOperations;
            _cloudFileClient = cloudFileClientService;
            _syncLinkCreationService = syncLinkCreationService;
            _fileCompressor = fileCompressor;
            _blobClient = blobClient;

            // Production defaults; the internal constructor overwrites both fields after this body
            // has run.
            _asyncCallFactory = new TplAsyncCallFactory();
            _fileSystem = new FileSystem();

            _uiContext = uiThreadTaskScheduler;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Chains to the public constructor with a null UI scheduler, so events fire synchronously
        /// on the worker thread, then swaps in the given file system, async-call factory and poll
        /// interval.
        /// </summary>
        internal SyncCloudToLocalFileCoordinator(IUICompanyFile cf,
                                                 ISyncFileOperations syncFileOperations,
                                                 ICloudFileClientService cloudFileClientService,
                                                 ISyncLinkCreationService syncLinkCreationService,
                                                 IFileCompressor fileCompressor,
                                                 IBlobClient blobClient,
                                                 IFileSystem fileSystem,
                                                 IAsyncCallFactory asyncCallFactory,
                                                 TimeSpan blobPreparationPollFrequency)
            : this(cf, syncFileOperations, cloudFileClientService, syncLinkCreationService, fileCompressor, blobClient, null)
        {
            
            _fileSystem = fileSystem;
            _asyncCallFactory = asyncCallFactory;
            _BlobPreparationPollFrequency = blobPreparationPollFrequency;
        }

        public event EventHandler<EventArgs<string>> DownloadProgressChanged;

        public event EventHandler DownloadCompleted;

        public event EventHandler<EventArgs<Exception>> DownloadFailed;

        /// <summary>
        /// Called only through MarshalToUIThread, so handlers run on the UI scheduler whenever one
        /// was provided.
        /// </summary>
        private void OnDownloadFailed(EventArgs<Exception> e)
        {
            if (DownloadFailed != null)
            {
                DownloadFailed(this, e);
            }
        }

        private void OnDownloadProgressChanged(EventArgs<string> e)
        {
            if (DownloadProgressChanged != null)
            {
                DownloadProgressChanged(this, e);
            }
        }

        private void OnDownloadCompleted(EventArgs e)
        {
            if (DownloadCompleted != null)
            {
                DownloadCompleted(this, e);
            }
        }

        /// <summary>
        /// Builds the provisioning pipeline and starts it without waiting; outcomes arrive only
        /// through the events. The scheduler argument goes to the async-call factory with the
        /// shared token source, while events still use the UI scheduler from construction.
        /// </summary>
        public void StartProvisioning(string syncFileName, TaskScheduler scheduler)
        {
            var download = new Action<CancellationToken>(cancellationToken =>
            {
                RaiseProgressEvent("Starting copy to blob storage");
                // The returned request id is what the readiness poll uses to ask about this
                // particular preparation.
                var requestId = _cloudFileClient.BeginPrepareCompanyFileDownload(_cf.Id);

                // Cancellation is observed only at these checkpoints between steps and inside the
                // poll loop, so a download or unzip already under way finishes before the run
                // stops.
                if (cancellationToken.IsCancellationRequested)
                    throw new TaskCanceledException();

                RaiseProgressEvent("Waiting for blob to be available");
                var downloadInfo = WaitForBlobToBeAvailable(requestId, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                    throw new TaskCanceledException();

                RaiseProgressEvent("Downloading Blob");
                DownloadBlob(syncFileName, downloadInfo);

                if (cancellationToken.IsCancellationRequested)
                    throw new TaskCanceledException();

                RaiseProgressEvent("download complete, unzipping");
                // The extracted path is stored before the zip is deleted, so if a later step
                // throws, cleanup can still remove the extracted file.
                _syncFilePath = _fileCompressor.Unzip(_zipFilePath);
                _fileSystem.DeleteFile(_zipFilePath);

                if (cancellationToken.IsCancellationRequested)
                    throw new TaskCanceledException();

                RaiseProgressEvent("updating sync link");
                // Recorded last, so a sync link is added only once the extracted file exists
                // locally.
                _syncLinkCreationService.AddSyncLinkEntry(_cf.Id, _cf.GetDataFileGuid(), _syncFilePath);

                RaiseDownloadCompleted();
            });

            _asyncCall = _asyncCallFactory.Create(download, _cancellationTokenSource, scheduler);
            // Handlers are attached before Start, so they are in place however quickly the call
            // ends.
            _asyncCall.Cancelled += OnDownloadProcessCancelled;
            _asyncCall.Failed += OnDownloadProcessFailed;

            _asyncCall.Start();
        }

        private void OnDownloadProcessCancelled(object sender, EventArgs e)
        {
            CleanUpFiles();
        }

        /// <summary>
        /// Deletes partial files first, then logs, marks the failure handled and raises
        /// DownloadFailed with the exception, which may be null.
        /// </summary>
        private void OnDownloadProcessFailed(object sender, AsyncCallFailure args)
        {
            CleanUpFiles();

            if (args.Exception != null)
            {
                Log.ErrorException("Failed to complete download of the file.", args.Exception);
            }

            args.Handled = true;
            RaiseProgressEvent("Provisioning of the file failed");
            RaiseDownloadFailed(args.Exception);
        }

        /// <summary>
        /// Each delete has its own try so a failure removing the zip still lets the sync file be
        /// removed; errors are only logged because this runs inside the cancel and failure
        /// handlers.
        /// </summary>
        private void CleanUpFiles()
        {
            try
            {
                if (_zipFilePath != null)
                {
                    _fileSystem.DeleteFile(_zipFilePath);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorException("Couldn't clean up zip file after a failed company file download attempt", ex);
            }

            try
            {
                if (_syncFilePath != null)
                {
                    _fileSystem.DeleteFile(_syncFilePath);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorException("Couldn't clean up sync file after a failed company file download attempt", ex);
            }
        }

        /// <summary>
        /// Returns the first status that is Ready. Cancellation is checked after each sleep, so a
        /// Cancel that arrives just after a check takes effect roughly one poll interval later,
        /// about 5 seconds by default.
        /// </summary>
        private CompanyFileDownloadInfo WaitForBlobToBeAvailable(Guid requestId, CancellationToken cancellationToken)
        {
            var finishAfter = DateUtility.NowForClient() + _BlobPreparationTimeout;
            while (finishAfter > DateUtility.NowForClient())
            {
                var downloadInfo = _cloudFileClient.CheckCompanyFileDownloadReady(requestId);
                if (downloadInfo.Status == CompanyFileDownloadStatus.Ready)
                {
                    return downloadInfo;
                }

                Thread.Sleep(_BlobPreparationPollFrequency);

                if(cancellationToken.IsCancellationRequested)
                    throw new TaskCanceledException();
            }

            // Reached only when no check returned Ready before the deadline; with the default
            // timeout the message shows 12:00:00.
            throw new TimeoutException(string.Format("Timeout when waiting for company file download preparation. We waited {0} before timing out", _BlobPreparationTimeout));
        }

        private void DownloadBlob(string syncFileName, CompanyFileDownloadInfo downloadInfo)
        {
            // The sync folder helper is given the file name without its extension, e.g. Books.dat
            // becomes Books; the resulting path is also what cleanup deletes.
            _zipFilePath = _syncFileOperations.EnsureSyncFolderPath(Path.GetFileNameWithoutExtension(syncFileName));
            // CreateNew throws if a file already exists at the path, which sends the run to the
            // failure handler before any blob data is written.
            using (var writeFile = _fileSystem.OpenFile(_zipFilePath, FileMode.CreateNew, FileAccess.ReadWrite))
            {
                _blobClient.DownloadBlobToStream(downloadInfo.BlobContainerUri, downloadInfo.BlobSharedAccessKey, writeFile);
            }
        }

        private void RaiseProgressEvent(string message)
        {
            MarshalToUIThread(() => OnDownloadProgressChanged(new EventArgs<string>(message)));
        }

        private void RaiseDownloadCompleted()
        {
            MarshalToUIThread(() => OnDownloadCompleted(EventArgs.Empty));
        }

        private void RaiseDownloadFailed(Exception e)
        {
            MarshalToUIThread(() => OnDownloadFailed(new EventArgs<Exception>(e)));
        }

        /// <summary>
        /// With a UI scheduler, the action is queued and this returns at once unless
        /// waitForComplete is set; the three Raise methods all use the default, so the worker never
        /// waits for handlers. Without a scheduler, the action runs inline.
        /// </summary>
        private void MarshalToUIThread(Action completeAction, bool waitForComplete = false)
        {
            if (_uiContext != null)
            {
                var t = Task.Factory.StartNew(completeAction, CancellationToken.None, TaskCreationOptions.None, _uiContext);

                if (waitForComplete)
                {
                    t.Wait();    
                }
            }
            else
            {
                completeAction();
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only cancels the token; file cleanup is left to the cancellation and failure handlers.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cancellationTokenSource.Cancel();
            }
        }

        #endregion
    }
}
