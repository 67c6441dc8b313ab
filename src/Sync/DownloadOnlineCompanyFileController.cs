/*
 * Downloads a cloud-hosted company file to a local file for a UI model, and can check the file out
 * on the server first. Initialization reads the company file, target file name and checkout flag
 * from the entity parameters. It then builds a coordinator through the injected factory and
 * subscribes to the coordinator's progress, completion and failure events.
 * StartCompanyFileDownload must follow initialization: it creates a five-step progress indicator,
 * runs any checkout on a background task, and starts provisioning only after that checkout
 * succeeds. Failures from either stage are mapped to a CheckoutFault and raised through
 * DownloadFailed, and success is raised through DownloadCompleted.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Sync;
using VALNEVIK.Huxley.Utilities.Compression;
using VALNEVIK.Huxley.Utilities.General;
using Huxley.Sync.Client;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public class DownloadOnlineCompanyFileController : BaseController
    {
        /// <summary>
        /// Called once, during initialization, with the company file and context. The coordinator
        /// it returns belongs to this controller and is disposed in Dispose.
        /// </summary>
        private readonly Func<IUICompanyFile, IUIContext, ISyncCloudToLocalFileCoordinator> _coordinatorFactory;
        /// <summary>
        /// Replaced on every StartCompanyFileDownload call. The coordinator's completion and
        /// progress handlers use it, so they rely on the download having been started through that
        /// method.
        /// </summary>
        private ProgressIndicator _progressIndicator;

        public event Action<CheckoutFault> DownloadFailed;
        public event Action DownloadCompleted;

        #region Created models

        public UIDownloadOnlineCompanyFile Model { get; private set; }

        #endregion

        #region Private fields

        private IUICompanyFile _companyFile;
        private ISyncCloudToLocalFileCoordinator _cloudToLocalFileCoordinator;
        private string _fileName;
        /// <summary>
        /// When true, a server checkout of the company file must succeed before provisioning
        /// begins.
        /// </summary>
        private bool _doCheckout;

        #endregion

        /// <summary>
        /// The scheduler inside the lambda is captured when the factory runs during initialization.
        /// FromCurrentSynchronizationContext throws if that thread has no synchronization context.
        /// </summary>
        public DownloadOnlineCompanyFileController()
            : this((cf, ctx) => new SyncCloudToLocalFileCoordinator(cf,
                                                                    new SyncFileOperations(null),
                                                                    ctx.CreateCollabService<ICloudFileClientService>(),
                                                                    new SyncLinkCreationService(),
                                                                    new FileCompressor(),
                                                                    new BlobClient(),
                                                                    TaskScheduler.FromCurrentSynchronizationContext()))
        {
        }

        public DownloadOnlineCompanyFileController(Func<IUICompanyFile, IUIContext, ISyncCloudToLocalFileCoordinator> provisionerFactory)
        {
            // A missing factory is rejected at construction, before initialization could fail
            // later.
            if (provisionerFactory == null)
            {
                throw new ArgumentNullException("provisionerFactory");
            }

            _coordinatorFactory = provisionerFactory;
            Model = new UIDownloadOnlineCompanyFile();
        }

        #region BaseController

        // This is required entity info to intialize this controller.
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            var info = EntInfo;
            // Exactly three parameters are required, in this order: company file, file name,
            // checkout flag. Any other count throws.
            if (info.Parameters.Length != 3)
            {
                throw new InvalidOperationException("EntInfo does not have the required two parameters in it.");
            }

            // A value of the wrong type throws InvalidCastException here. A null passes the cast
            // and is caught by the check below.
            _companyFile = (IUICompanyFile)EntInfo.Parameters[0];

            if (_companyFile == null)
            {
                throw new InvalidOperationException("EntInfo.Parameters[0] is Null");
            }

            _fileName = (string)EntInfo.Parameters[1];
            // Unboxing throws if this parameter is null or is not a bool.
            _doCheckout = (bool)EntInfo.Parameters[2];

            _cloudToLocalFileCoordinator = _coordinatorFactory(_companyFile, Context);

            _cloudToLocalFileCoordinator.DownloadProgressChanged += _cloudToLocalFileProvisioner_DownloadProgressChanged;
            _cloudToLocalFileCoordinator.DownloadCompleted += _cloudToLocalFileProvisioner_DownloadCompleted;
            _cloudToLocalFileCoordinator.DownloadFailed += _cloudToLocalFileProvisioner_DownloadFailed;
        }
        #endregion

        #region Event Handlers

        private void OnDownloadFailed(CheckoutFault fault)
        {
            // Copying the delegate to a local keeps a subscriber that leaves between the null
            // check and the call from causing a NullReferenceException.
            var handler = DownloadFailed;

            if (handler != null)
            {
                handler(fault);
            }
        }

        private void OnDownloadCompleted()
        {
            var handler = DownloadCompleted;

            if (handler != null)
            {
                handler();
            }
        }

        private void _cloudToLocalFileProvisioner_DownloadFailed(object sender, EventArgs<Exception> e)
        {
            Model.IsDownloading = false;
            // Only the three fault types below are recognized. Any other exception, including a
            // non-fault one, is reported as Unknown.
            var fault = CheckoutFault.Unknown;
            if (e.Item is FaultException<UpgradeOrRestoreInProgressFault>)
            {
                fault = CheckoutFault.UpgradeOrRestoreInProgress;
            }
            else if (e.Item is FaultException<MaintenanceInProgressFault>)
            {
                fault = CheckoutFault.CompanyFileIsInMaintenance;
            }
            else if (e.Item is FaultException<DataCenterOfflineFault>)
            {
                fault = CheckoutFault.DataCenterOffline;
            }
            OnDownloadFailed(fault);
        }

        private void _cloudToLocalFileProvisioner_DownloadCompleted(object sender, EventArgs e)
        {
            // Completion counts as one more step on the same indicator that each progress event
            // advances.
            _progressIndicator.IncrementProgress();
            Model.IsDownloading = false;
            OnDownloadCompleted();
        }

        private void _cloudToLocalFileProvisioner_DownloadProgressChanged(object sender, EventArgs<string> e)
        {
            _progressIndicator.IncrementProgress();
        }

        private void _progressIndicator_ValueChanged(object sender, EventArgs e)
        {
            // The model's percentage follows every increment, because the indicator raises
            // ValueChanged each time.
            Model.PercentageDone = _progressIndicator.ValueAsPercent;
        }
        #endregion

        public void StartCompanyFileDownload()
        {
            // Captured on the calling thread, so the failure continuation and the coordinator work
            // back on that thread. Calling from a thread without a synchronization context throws
            // here.
            var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            Model.IsDownloading = true;
            // The indicator is sized at five steps, and every progress or completion event from
            // the coordinator advances it by one.
            _progressIndicator = new ProgressIndicator(5);
            _progressIndicator.ValueChanged += _progressIndicator_ValueChanged;
            if (_doCheckout)
            {
                // The checkout is a blocking service call, so it runs on the thread pool through
                // TaskScheduler.Default instead of on the calling thread.
                var checkOut = Task.Factory.StartNew(() =>
                {
                    var service = Context.CreateCollabService<ICloudFileClientService>();
                    service.CheckOutCompanyFile(_companyFile.Id);
                }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);

                // Runs only if the checkout threw, and runs on the captured scheduler, so the
                // model and DownloadFailed are handled on the calling thread.
                checkOut.ContinueWith(t =>
                {
                    var exception = t.Exception;
                    var fault = CheckoutFault.Unknown;
                    if (exception != null)
                    {
                        // Flatten unwraps nested AggregateExceptions, and InnerException takes the
                        // first exception thrown by the service call.
                        var faultException = exception.Flatten().InnerException;
                        if (faultException is
                            FaultException<CompanyFileAlreadyCheckedOutFault>)
                        {
                            // This fault can come only from checkout. The coordinator failure
                            // handler never produces it.
                            fault = CheckoutFault.CompanyFileAlreadyCheckedOut;
                        }
                        else if (faultException is FaultException<UpgradeOrRestoreInProgressFault>)
                        {
                            fault = CheckoutFault.UpgradeOrRestoreInProgress;
                        }
                        else if (faultException is FaultException<MaintenanceInProgressFault>)
                        {
                            fault = CheckoutFault.CompanyFileIsInMaintenance;
                        }
                        else if (faultException is FaultException<DataCenterOfflineFault>)
                        {
                            fault = CheckoutFault.DataCenterOffline;
                        }
                    }
                    Model.IsDownloading = false;
                    // A failed checkout ends the process, because provisioning runs only in the
                    // continuation that requires success.
                    OnDownloadFailed(fault);
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, scheduler);

                // Runs on the thread pool after a successful checkout, and passes the captured
                // scheduler to the coordinator.
                checkOut.ContinueWith(t =>
                {
                    _cloudToLocalFileCoordinator.StartProvisioning(_fileName, scheduler);
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
            }
            else
            {
                // Without a checkout, provisioning starts directly on the calling thread.
                _cloudToLocalFileCoordinator.StartProvisioning(_fileName, scheduler);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The null check and reset make repeated Dispose calls harmless, and also cover a
            // controller that was never initialized.
            if (_cloudToLocalFileCoordinator != null)
            {
                _cloudToLocalFileCoordinator.Dispose();
                _cloudToLocalFileCoordinator = null;
            }
        }
    }
}
