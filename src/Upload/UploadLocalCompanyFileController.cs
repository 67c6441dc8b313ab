/*
 * Drives one upload of a company file to the cloud from a view. After initialization it takes the
 * company file, and an optional schema version, from the first view parameter, builds a
 * coordinator through the factory and subscribes to its events. StartCompanyFileUpLoad starts
 * provisioning. The coordinator's progress, completion and failure events update the bound Model,
 * show error messages and are raised again as this controller's UploadCompleted and UploadFailed.
 * Dispose unsubscribes from the coordinator and disposes it.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using AR.Common.Configuration;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Sync;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Utilities.General;

namespace VALNEVIK.Huxley.UI.Controllers.Upload
{
    public class UploadLocalCompanyFileController : BaseController
    {
        private IUICompanyFile _companyFile;
        private ILocalFileToCloudCoordinator _localFileToCloudCoordinator;
        private readonly IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Builds the coordinator from the company file and the schema version that is handed on to
        /// the file upload manager.
        /// </summary>
        private readonly Func<IUICompanyFile, Version, ILocalFileToCloudCoordinator> _provisionFactory;

        public event EventHandler UploadFailed;
        public event EventHandler<EventArgs<CloudFileDisplayInfo>> UploadCompleted;

        /// <summary>
        /// Passed straight to StartProvisioning. Left at its default of false, the coordinator runs
        /// the upload on a background task and needs a UI synchronization context when it starts.
        /// </summary>
        public bool Synchronous { get; set; }

        public UIUploadLocalCompanyFile Model { get; }

        /// <summary>
        /// The default factory passes no library service for local file access, which matches the
        /// coordinator using it only for server-hosted files. CreateCollabService is called once
        /// for the upload manager and once for the coordinator.
        /// </summary>
        public UploadLocalCompanyFileController()
            : this(new MessageBoxAlert(), (cf, schemaVersion) 
                        => new LocalFileToCloudCoordinator(cf,
                            new FileUploadManager(cf.Application.CreateCollabService<ICloudFileClientService>(), schemaVersion),
                            new FileSystem(),
                            cf.Application.CreateCollabService<ICloudFileClientService>(),
                            cf.IsLocalFileAccess ? null : cf.Application.CreateLibraryService(Constants.HuxleyServer_Name_Local, cf.Application.GetLocalLibraryPortNumber()),
                            MRUManager.GetInstance(),
                            new MyLocalLibraryPathHelper())
                    )
        {
        }

        public UploadLocalCompanyFileController(
            IMessageBoxAlert messageBoxAlert,
            Func<IUICompanyFile, Version, ILocalFileToCloudCoordinator> provisionFactory)
        {
            _messageBoxAlert = messageBoxAlert ?? throw new ArgumentNullException(nameof(messageBoxAlert));
            _provisionFactory = provisionFactory ?? throw new ArgumentNullException(nameof(provisionFactory));
            Model = new UIUploadLocalCompanyFile();
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            if ((EntInfo.Parameters == null) || (EntInfo.Parameters.Length == 0))
            {
                throw new InvalidOperationException("At least one EntInfo parameter(s) must be supplied.");
            }

            object param = EntInfo.Parameters[0] ?? throw new InvalidOperationException("EntInfo.Parameters[0] is null.");

            Version localSchemaVersion = DatabaseSchemaVersion.Current;
            // Accepts either a (company file, schema version) tuple or a bare company file. A null
            // or absent version falls back to the current schema version.
            if (param is Tuple<IUICompanyFile, Version> tuple)
            {
                if (tuple.Item1 == null)
                {
                    throw new InvalidOperationException("tuple.Item1 is null - expected an IUICompanyFile reference.");
                }

                _companyFile = tuple.Item1;
                localSchemaVersion = tuple.Item2 ?? DatabaseSchemaVersion.Current;
            }
            else if (param is IUICompanyFile uiCompanyFile)
            {
                _companyFile = uiCompanyFile;
            }
            else
            {
                throw new InvalidOperationException(
                    "Expected EntInfo.Parameters[0] to be a Tuple<IUICompanyFile, Version> instance or an isolated IUICompanyFile reference.");
            }

            // The coordinator is created only here, so StartCompanyFileUpLoad throws
            // NullReferenceException if it is called before initialization.
            _localFileToCloudCoordinator = _provisionFactory.Invoke(_companyFile, localSchemaVersion);
            _localFileToCloudCoordinator.UploadProgressChanged += LocalFileToCloudCoordinator_UploadProgressChanged;
            _localFileToCloudCoordinator.UploadCompleted += LocalFileToCloudCoordinator_UploadCompleted;
            _localFileToCloudCoordinator.UploadFailed += LocalFileToCloudCoordinator_UploadFailed;

            Model.StatusMessage = "Starting upload";
        }

        private void LocalFileToCloudCoordinator_UploadCompleted(object sender, EventArgs<CloudFileDisplayInfo> e)
        {
            // Completion sets the bar to 100 regardless of how many progress events arrived.
            Model.PercentageDone = 100;
            Model.UploadCompleted = true;

            OnUploadCompleted(e);
        }

        private void LocalFileToCloudCoordinator_UploadFailed(object sender, EventArgs<Exception> args)
        {
            Model.UploadCompleted = false;

            // A data-centre-offline fault gets its own message, with two actions that open support
            // pages; every other exception shows the generic upload error. The exception itself is
            // not passed on, because UploadFailed is raised with empty arguments.
            if (args.Item is FaultException<DataCenterOfflineFault>)
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.UploadLocalCompanyFile_DataCenterOffline,
                    Languages.UploadLocalCompanyFile_DataCenterOffline_Title, MessageBoxAlertButtons.OK, null, 
                    Languages.MessageBoxAlert_Close, null, null, new Action[]
                {
                    () =>
                    {
                        Process.Start(Languages.ValnevikSupportWebpageUrl_AU);
                    }, () =>
                    {
                        Process.Start(Languages.ValnevikSupportWebpageUrl_NZ);
                    }
                });
            }
            else
                _messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.Sync_File_Upload_Error, Languages.UnableToUpload_Title,
                    MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close, null, null, null);

            OnUploadFailed(System.EventArgs.Empty);
        }

        private void OnUploadFailed(System.EventArgs e)
        {
            UploadFailed?.Invoke(this, e);
        }

        protected virtual void OnUploadCompleted(EventArgs<CloudFileDisplayInfo> e)
        {
            UploadCompleted?.Invoke(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unsubscribing before disposing the coordinator means events raised while its upload
            // task is still finishing no longer reach this controller.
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
            Model.UploadCompleted = false;
            // In synchronous mode this call returns only after the whole upload, and every event
            // arrives during it.
            _localFileToCloudCoordinator.StartProvisioning(Synchronous);
        }

        private void LocalFileToCloudCoordinator_UploadProgressChanged(object sender, LocalToCloudArgs e)
        {
            // Each message adds 20 while the value is below 95, so 80 becomes 100 and 95 stays at
            // 95.
            if (Model.PercentageDone < 95)
                Model.PercentageDone += 20;
            Model.StatusMessage = e.StatusMessage;
        }
    }
}
