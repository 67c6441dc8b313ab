/*
 * Drives the upload of a local company file to the cloud and mirrors its progress into a
 * UIUploadLocalCompanyFile model. Initialization reads the company file from the entity
 * parameters, builds a coordinator through the injected factory and subscribes to its progress,
 * completion and failure events. StartCompanyFileUpLoad then starts provisioning. Coordinator
 * events update the model, show an error dialog on failure, and are re-raised as this controller's
 * own events. Dispose detaches the handlers and disposes the coordinator.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Model.Facades.Sync;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Utilities;
using Huxley.Sync.Client;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public class UploadLocalCompanyFileController : BaseController
    {
        /// <summary>
        /// Wires production collaborators into the factory. The library service is left null when
        /// the company file uses local file access; otherwise one is created for the local server
        /// name on the application's local library port.
        /// </summary>
        public UploadLocalCompanyFileController()
            : this(new MessageBoxAlert(), cf => new LocalFileToCloudCoordinator(
                cf,
                new SyncLinkCreationService(),
                new SyncFileOperations(null),
                cf.Application.CreateCollabService<ICloudFileClientService>(),
                cf.GetFileSyncService(),
                cf.IsLocalFileAccess
                    ? null
                    : cf.Application.CreateLibraryService(Constants.HuxleyServer_Name_Local,
                        cf.Application.GetLocalLibraryPortNumber()),
                MRUManager.GetInstance(),
                new ProvisionCoordinator(cf.Application.CreateCollabService<ICloudSyncService>())))
        {
        }

        /// <summary>
        /// Both arguments are required and throw ArgumentNullException when null. The coordinator
        /// itself is not created until initialization, when the company file is known.
        /// </summary>
        public UploadLocalCompanyFileController(IMessageBoxAlert messageBoxAlert, Func<IUICompanyFile, ILocalFileToCloudCoordinator> provisionerFactory)
        {
            if (messageBoxAlert == null) throw new ArgumentNullException("messageBoxAlert");
            if (provisionerFactory == null) throw new ArgumentNullException("provisionerFactory");

            _messageBoxAlert = messageBoxAlert;
            _provisionerFactory = provisionerFactory;
            _model = new UIUploadLocalCompanyFile();
        }

        public event EventHandler UploadFailed;
        public event EventHandler<EventArgs<CloudFileDisplayInfo>> UploadCompleted;

        /// <summary>
        /// Passed straight to StartProvisioning, so set it before calling StartCompanyFileUpLoad.
        /// </summary>
        public bool Synchronous { get; set; }
        private IUICompanyFile _companyFile;
        private ILocalFileToCloudCoordinator _localFileToCloudCoordinator;

        private readonly UIUploadLocalCompanyFile _model;
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly Func<IUICompanyFile, ILocalFileToCloudCoordinator> _provisionerFactory;
        public UIUploadLocalCompanyFile Model { get { return _model; } }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // The 'as' cast yields null for a wrong type as well as for a missing value, so both
            // cases throw below.
            _companyFile = EntInfo.Parameters[0] as IUICompanyFile;
            if (_companyFile == null)
            {
                throw new InvalidOperationException("EntInfo.Parameters[0] is Null");
            }

            // The coordinator exists only from here on; calling StartCompanyFileUpLoad before
            // initialization would dereference a null field.
            _localFileToCloudCoordinator = _provisionerFactory(_companyFile);

            _localFileToCloudCoordinator.UploadProgressChanged += LocalFileToCloudCoordinator_UploadProgressChanged;
            _localFileToCloudCoordinator.UploadCompleted += LocalFileToCloudCoordinator_UploadCompleted;
            _localFileToCloudCoordinator.UploadFailed += LocalFileToCloudCoordinator_UploadFailed;

            Model.StatusMessage = "Starting upload";
        }

        private void LocalFileToCloudCoordinator_UploadCompleted(object sender, EventArgs<CloudFileDisplayInfo> e)
        {
            // Forces the value to 100, since fewer progress events may have arrived than are
            // needed to reach it.
            Model.PercentageDone = 100;
            Model.UploadCompleted = true;
            OnUploadCompleted(e);
        }

        private void LocalFileToCloudCoordinator_UploadFailed(object sender, EventArgs<Exception> args)
        {
            Model.UploadCompleted = false;

            // A data-center-offline fault gets its own message with two actions that open regional
            // support pages. Any other exception gets a generic upload error with only a Close
            // button.
            if (args.Item is FaultException<DataCenterOfflineFault>)
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Error,
                    Languages.UploadLocalCompanyFile_DataCenterOffline,
                    Languages.UploadLocalCompanyFile_DataCenterOffline_Title,
                    MessageBoxAlertButtons.ButtonOne,
                    null,
                    Languages.MessageBoxAlert_Close,
                    null,
                    null,
                    new Action[]
                    {
                        () => { Process.Start(Languages.ValnevikSupportWebpageUrl_AU); },
                        () => { Process.Start(Languages.ValnevikSupportWebpageUrl_NZ); }
                    });
            }
            else
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Error,
                    Languages.Sync_File_Upload_Error,
                    Languages.UnableToUpload_Title,
                    MessageBoxAlertButtons.ButtonOne,
                    buttonOneText: Languages.MessageBoxAlert_Close);
            }

            // Listeners receive EventArgs.Empty, so the exception itself is not passed on.
            OnUploadFailed(System.EventArgs.Empty);
        }

        private void OnUploadFailed(System.EventArgs e)
        {
            var handler = UploadFailed;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnUploadCompleted(EventArgs<CloudFileDisplayInfo> e)
        {
            var handler = UploadCompleted;
            if (handler != null) handler(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The null check and the reset below make a second Dispose call, or one before
            // initialization, skip the coordinator. Handlers are removed before the coordinator is
            // disposed.
            if (_localFileToCloudCoordinator != null)
            {
                _localFileToCloudCoordinator.UploadProgressChanged -= LocalFileToCloudCoordinator_UploadProgressChanged;
                _localFileToCloudCoordinator.UploadCompleted -= LocalFileToCloudCoordinator_UploadCompleted;
                _localFileToCloudCoordinator.UploadFailed -= LocalFileToCloudCoordinator_UploadFailed;
                _localFileToCloudCoordinator.Dispose();
                _localFileToCloudCoordinator = null;
            }
        }

        public void StartCompanyFileUpLoad()
        {
            // Resets the flag before each start so that a previous completion does not carry over.
            Model.UploadCompleted = false;
            _localFileToCloudCoordinator.StartProvisioning(Synchronous);
        }

        private void LocalFileToCloudCoordinator_UploadProgressChanged(object sender, LocalToCloudArgs e)
        {
            // Update the fake progress bar.
            if (Model.PercentageDone < 95)
            {
                // Each event adds 20 while the value is below 95, so from 0 it climbs 20, 40, 60,
                // 80, 100 and then stays at 100; the fifth step goes past 95 to 100.
                Model.PercentageDone += 20;
            }
            // The displayed message always follows the coordinator's latest status, even once the
            // percentage stops increasing.
            Model.StatusMessage = e.StatusMessage;
        }
    }
}
