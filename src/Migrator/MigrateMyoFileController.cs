/*
 * Drives the upgrade of an older company file, either to a local or library-server location or by
 * uploading it to the cloud. Locally, DoPreMigrateSteps copies the source into a temp working
 * path, and DoPostMigrateSteps moves the upgraded temp file to its destination and deletes both
 * temp files. For the cloud, ValidateMigrationDetails checks the file's serial number with the
 * collaboration service, logging in when needed, and UploadFileToCloudAsync zips a copy of the
 * file and streams it through a migration coordinator while relaying progress events.
 * Multi-currency files are scanned first and the scan result is logged and sent to telemetry. The
 * library service and UpgradeCompanyFile live in static fields, so every controller instance
 * shares them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AR.Common.Configuration;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Library;
using VALNEVIK.Huxley.API.Library.Settings;
using VALNEVIK.Huxley.API.Services.Helpers.MigratorService;
using VALNEVIK.Huxley.API.Services.Login;
using VALNEVIK.Huxley.API.Services.Migration;
using VALNEVIK.Huxley.API.Upgrader;
using VALNEVIK.Huxley.LiveServices.Services.MigrationServices;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.Ln;
using VALNEVIK.Huxley.Ln.Communication.Model;
using VALNEVIK.Huxley.LnApi;
using VALNEVIK.Huxley.ServiceModel;
using VALNEVIK.Huxley.ServiceModel.TokenCache;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Decorators.Exceptions;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Collaboration;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Migrator;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UpgradeUtility;
using VALNEVIK.Huxley.UpgradeUtility.Multicurrency;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Compression;
using VALNEVIK.Huxley.Utilities.Cryptography;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Utilities.OAuth;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Migrator
{
    /// <summary>
    /// Wizard controller whose DataRecord holds the source path, destination, server and login
    /// settings for one upgrade.
    /// </summary>
    public class MigrateMyoFileController : BaseControllerBusinessObject<IMigrateMyoFileServiceHelper, IMigrateMyoFileSettings, IMigrateMyoFileSettings, UIMigrateMyoFileSettingsList, UIMigrateMyoFileSettings>
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so one library service is shared by every instance until OnResetData clears it.
        /// </summary>
        private static ILibraryService _libSvc;
        private readonly UIMigrateMyoFileSettings _injectedSettings;
        private readonly IMessageBoxAlert _messageBox;
        private readonly IUpgradeUtility _upgradeUtility;
        private readonly IFileCompressor _fileCompressor;
        private IFileSystem FileSystem { get; set; }
        public CancellationTokenSource UploadCancellationTokenSource { get; set; }
        public string ValidSerialNumber { get; private set; }
        private UICloudSignOn _uiCloudSignOn;
        private readonly IMigrateMyoFileExceptionsProcessor _migrateMyoFileExceptionsHandler;
        private IIdamAuthenticator _idamAuthenticator;
        private readonly Func<string, CancellationToken, IMulticurrencyCheck> _multicurrencyCheckFactory;
        private readonly Func<string, bool, ITelemetryTracker> _telemetryTrackerFactory;
        /// <summary>
        /// Set by IsFileAllowedToUpgrade and read later by the multi-currency telemetry to choose
        /// Local or Cloud mode; it stays false (Cloud) if that method was never called.
        /// </summary>
        private bool isLocalPath;
        private CommunicationExceptionHandler _communicationExceptionHandler;

        public CommunicationExceptionHandler CommunicationExceptionHandler
        {
            get { return _communicationExceptionHandler ?? (_communicationExceptionHandler = new CommunicationExceptionHandler()); }
        }

        /// <summary>
        /// Static backing field, so the saved settings object is visible to every controller
        /// instance.
        /// </summary>
        private static IMigrateMyoFileSettings _upgradeCompanyFile;

        public IMigrateMyoFileSettings UpgradeCompanyFile
        {
            get { return _upgradeCompanyFile; }
            set { _upgradeCompanyFile = value; }
        }
        
        public IUpgradeUtility UpgradeUtility
        {
            // With no injected utility, each read of this property builds a fresh upgrade utility
            // from the context version and feature settings.
            get { return _upgradeUtility ?? new VALNEVIK.Huxley.UpgradeUtility.UpgradeUtility(Context.Version, Context.Config.FeatureSetMask, Context.Config.AllowV19MulticurrencyMigration); }
        }
        

        public event EventHandler EnableCancelButton;
        private IOAuthAuthenticator _authenticator;

        public event EventHandler<UploadFileProgressEventArgs> FileMigrationProgress;
        public event EventHandler UploadStarted;

        private ILibraryService LibraryService
        {
            // Built lazily from the DataRecord's server address and port at first access, so later
            // changes to those values have no effect until OnResetData sets the field back to
            // null.
            get { return _libSvc ?? (_libSvc = Context.CreateLibraryService(DataRecord.ServerAddress, DataRecord.PortNo)); }
        }

        private IIdamAuthenticator IdamAuthenticator
        {
            get { return _idamAuthenticator ?? (_idamAuthenticator = new IdamAuthenticator(IdamClient.Instance, Context)); }
        }

        /// <summary>
        /// Passes null for the upgrade utility, so the UpgradeUtility property falls back to
        /// building one from the context on demand.
        /// </summary>
        public MigrateMyoFileController()
            : this(new MessageBoxAlert(), null, new FileCompressor(), null, new VALNEVIK.Huxley.Utilities.FileSystem.FileSystem(), null, null, null, null)
        {

        }

        public MigrateMyoFileController(
            IMessageBoxAlert messageBox,
            IUpgradeUtility upgradeUtility,
            IFileCompressor fileCompressor,
            IIdamAuthenticator idamAuthenticator = null,
            IFileSystem fs = null,
            UIMigrateMyoFileSettings settings = null,
            IMigrateMyoFileExceptionsProcessor migrateMyoFileExceptionsHandler = null,
            Func<string, CancellationToken, IMulticurrencyCheck> multicurrencyCheckFactory = null,
            Func<string, bool, ITelemetryTracker> telemetryTrackerFactory = null
            )
        {
            _messageBox = messageBox ?? new MessageBoxAlert();
            _upgradeUtility = upgradeUtility;
            FileSystem = fs ?? new VALNEVIK.Huxley.Utilities.FileSystem.FileSystem();
            _injectedSettings = settings;
            _fileCompressor = fileCompressor;
            _migrateMyoFileExceptionsHandler = migrateMyoFileExceptionsHandler;
            _idamAuthenticator = idamAuthenticator;
            // Default factories build the real multi-currency checker and telemetry tracker;
            // callers may pass their own to replace them.
            _multicurrencyCheckFactory = multicurrencyCheckFactory ?? ((filename, token) => new MulticurrencyCheck(filename, token));
            _telemetryTrackerFactory = telemetryTrackerFactory ?? ((huxleyVersion, isTelemetryEnabled) => new TelemetryTracker(huxleyVersion, isTelemetryEnabled));
        }

        public new IMigrateMyoFileContext Context
        {
            // Yields null if the base context is not a migrate-file context.
            get { return base.Context as IMigrateMyoFileContext; }
        }

        protected override void Cleanup()
        {
            // Only an injected utility is held in the field, so only that one is disposed here.
            if (_upgradeUtility != null)
            {
                _upgradeUtility.Dispose();
            }
            base.Cleanup();
        }

        public override IMigrateMyoFileSettings GetNewItem()
        {
            return ObjectService.GetMigrateMyoFileSettings();
        }

        public bool FileIsV1Upgradable(string filename)
        {
            var fileExtension = FileSystem.GetExtension(filename);
            // The comparison is ordinal and case-sensitive, so "Books.dat" returns true, while
            // "Books.DAT" and a name with no extension return false.
            return !string.IsNullOrEmpty(fileExtension) && fileExtension.Equals(".dat");
        }

        public override IMigrateMyoFileSettings GetDataObject()
        {
            // When the wizard was opened with entry parameters, the first one is used as the
            // settings object instead of the base lookup.
            if (EntInfo.Parameters != null && EntInfo.Parameters.Length > 0)
            {
                return (IMigrateMyoFileSettings)EntInfo.Parameters[0];
            }
            return base.GetDataObject();
        }

        #region Pre/Post Migrate steps

        public void DoPreMigrateSteps()
        {
            // reset the state (of a previous migration)
            if (FileSystem.Exist(DataRecord.TempSourceMyoFullFileName) && (FileSystem.GetAttributes(DataRecord.TempSourceMyoFullFileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                var tempFile = new FileInfo(DataRecord.TempSourceMyoFullFileName);
                tempFile.Attributes = tempFile.Attributes & ~FileAttributes.ReadOnly;
            }

            // copy source file into temp folder
            CopyFiles(DataRecord.SourceMyoFilePath, DataRecord.TempSourceMyoFullFileName);

            // reset the state (of a previous migration)
            if (FileSystem.Exist(DataRecord.TempSourceMyoFullFileName) && (FileSystem.GetAttributes(DataRecord.TempSourceMyoFullFileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                var tempFile = new FileInfo(DataRecord.TempSourceMyoFullFileName);
                tempFile.Attributes = tempFile.Attributes & ~FileAttributes.ReadOnly;
            }
        }

        public bool DoPostMigrateSteps()
        {
            // Paths come from injected settings when present, but the local-access choice below is
            // always read from DataRecord.
            var settings = _injectedSettings ?? DataRecord;
            
            // copy upgraded file into final folder
            if (DataRecord.AccessLocallySelected)
            {
                // With locator and library servers running, the file goes to the migration share
                // and is then moved by the library service; otherwise it is copied straight to the
                // destination path.
                if (Context.AreLocatorAndLibraryServersRunning)
                {
                    string sharePath = null;
                    try
                    {
                        // The handler is attached only for the duration of these service calls and
                        // removed in the finally block, so faults end in the catch blocks below.
                        Context.OnDecoratorFaulting += Context_OnDecoratorFaulting;
                        // The share path is the server's migration share plus a backslash and the
                        // upgraded file name with its extension.
                        sharePath = $@"{ClientNetworkHelper.GetMigrationSharePath(Context, settings.ServerAddress, settings.PortNo)}\{settings.UpgradedFileNameWithExtension}";

                        try
                        {
                            FileSystem.CopyFile(settings.TempMigratedFullFileName, sharePath, overwrite: true);
                        }
                        catch (IOException ex)
                        {
                            // The share path becomes the exception message, so the network
                            // exception processor can report which location failed.
                            throw new ApplicationException(sharePath, ex);
                        }
                        // Runs only after the copy succeeds; the service moves the file from the
                        // share into the chosen folder.
                        LibraryService.MoveMigratedCompanyFile(settings.UpgradedFileNameWithExtension, settings.FolderPath);
                    }
                    catch (DecoratorAbortException ex)
                    {
                        if (!NetworkOperationExceptionProcessor.Process(ex.InnerException, _messageBox, sharePath))
                        {
                            throw;
                        }
                        // A failure the processor handles returns false before the cleanup below,
                        // so the temp files stay in place; one it does not handle is rethrown.
                        return false;
                    }
                    catch (Exception ex)
                    {
                        if (!NetworkOperationExceptionProcessor.Process(ex, _messageBox, sharePath))
                        {
                            throw;
                        }
                        return false;
                    }
                    finally
                    {
                        Context.OnDecoratorFaulting -= Context_OnDecoratorFaulting;
                    }
                }
                else
                {
                    CopyFiles(settings.TempMigratedFullFileName, settings.FileWithFolderpath);
                }
            }

	    // Deleting the temp upgraded file is retried up to 1000 times while it raises IOException,
	    // stopping at the first success; any other exception propagates.
	    var moved = false;
            for (var i = 0; i < 1000 && !moved; i++)
            {
		try
		{
			FileSystem.DeleteFile(settings.TempMigratedFullFileName);
			moved = true;
		}
		catch(IOException)
		{
		}
            }

            // delete the source file from the temp folder
            try
            {
                // Leftover temp source copies are ignored because the method still returns true
                // either way.
                FileSystem.DeleteFile(settings.TempSourceMyoFullFileName);
            }
            catch (IOException) { }
            // not interested if the file isn't there

            return true;
        }

        public void CopyFiles(string source, string dest)
        {
            try
            {
                // Overwrites the destination; every failure is wrapped in an upgrader exception
                // with the file-copy code, so callers see one exception type.
                FileSystem.CopyFile(source, dest, true);
            }
            catch (Exception ex)
            {
                throw new HuxleyUpgraderException(ExceptionCodes.FileCopyException, ex);
            }
        }

        protected override void OnAfterDataRecordCreated(UIMigrateMyoFileSettings dataRecord)
        {
            dataRecord.SourceMyoFilePath = string.Empty;
            dataRecord.UpgradedFileName = string.Empty;
            dataRecord.ServerInstanceIsValid = false;
            // In network mode the destination starts empty; otherwise it starts at the all-users
            // documents path.
            dataRecord.UpgradedFilePath = Context.InNetworkMode ? string.Empty : Context.GetAllUsersDocumentsPath(true);
            dataRecord.TempWorkingPath = PathUtils.GetUserTempPath(true);
            dataRecord.ServerName = string.Empty;
            dataRecord.RelativeDestinationPath = @"\";

            // A full set of local servers means the local server name is used, and a port already
            // set (non-zero) is kept rather than replaced by the locator port.
            if (Context.AreCompleteSetOfLocalServersRunning)
            {
                dataRecord.ServerAddress = Constants.HuxleyServer_Name_Local;
                dataRecord.PortNo = dataRecord.PortNo == 0
                    ? ClientNetworkHelper.GetLocalServerLocatorPortNumber()
                    : dataRecord.PortNo;
            }
            else
            {
                //In the sim mode(staff usage), file wont be upgraded if we set the localhost ip
                //so it should always be empty(when no servers are running)
                dataRecord.ServerAddress = null;
                dataRecord.PortNo = 0;
                // Without servers, the destination is reset to the local library root, replacing
                // the value chosen above.
                dataRecord.UpgradedFilePath = new MyLocalLibraryPathHelper().GetLocalLibraryRoot();
            }

            //[Fix Crash] Reset the userpassword
            dataRecord.UserPassword = new SecureString();
            dataRecord.UpgradeCustomFormsLettersReport = false;
            dataRecord.ExportCreditCardDetail = false;

            dataRecord.MigratedDatabaseInfo = String.Empty;
            dataRecord.MigrationPerformed = false;

            // The bypass flag comes from whether a "v1datcheck.bypass" file sits beside the
            // running assembly.
            var executingFile = FileSystem.GetDirectoryName(DirectoryUtils.GetPathFromUri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase));
            var v1Datcheckbypassfile = $@"{executingFile}\v1datcheck.bypass";
            if (ProductCode == ProductCode.AccountRight_Plus)
            {
                dataRecord.V1UpgradeBypassExists = FileSystem.Exist(v1Datcheckbypassfile);
            }
            // The flag is set on every record, whatever the product code.
            dataRecord.V1UpgradeBypassExists = FileSystem.Exist(v1Datcheckbypassfile);

            // Update the upgraded file name based on the source MYO file
            dataRecord.PropertyChanged += dataRecord_PropertyChanged;
        }

        protected override object SaveChangesPerformSave(object objectToSave)
        {
            // Saving only stores the settings in the static UpgradeCompanyFile; a non-settings
            // object stores null.
            UpgradeCompanyFile = objectToSave as IMigrateMyoFileSettings;

            return UpgradeCompanyFile;
        }

        /// <summary>
        /// True or false when existence was determined, null when it could not be (data access
        /// error or a network failure the processor handled).
        /// </summary>
        public bool? UpgradedFileAlreadyExists()
        {
            // check whether the the file already exists
            if (Context.AreLocatorAndLibraryServersRunning)
            {
                try
                {
                    Context.OnDecoratorFaulting += Context_OnDecoratorFaulting;
                    return LibraryService.FileExists(DataRecord.FileWithFolderpath);
                }
                catch (HuxleyApplicationException ex)
                {
                    // An unknown path on the server falls back to a local disk check, but only
                    // when local access was selected.
                    if (ex.ExceptionCode == ExceptionCodes.UnknownPathSpecified)
                    {
                        if (DataRecord.AccessLocallySelected)
                        {
                            return FileSystem.Exist(DataRecord.FileWithFolderpath);
                        }
                        return false;
                    }
                    if (ex.ExceptionCode == ExceptionCodes.DataAccessException)
                    {
                        // Other application exception codes leave the catch without returning and
                        // end in the local disk check at the bottom.
                        return null;
                    }
                }
                catch (DecoratorAbortException ex)
                {
                    // An abort the processor does not handle also falls through to the local disk
                    // check rather than being rethrown.
                    if (NetworkOperationExceptionProcessor.Process(ex.InnerException, _messageBox, null))
                    {
                        return null;
                    }
                }
                finally
                {
                    Context.OnDecoratorFaulting -= Context_OnDecoratorFaulting;
                }
            }

            return FileSystem.Exist(DataRecord.FileWithFolderpath);
        }

        /// <summary>
        /// Handler attached only around library-service calls in this class; it asks for a silent
        /// abort so the failure reaches the surrounding catch blocks.
        /// </summary>
        private void Context_OnDecoratorFaulting(object sender, DecoratorFaultingArgs e)
        {
            e.FaultArgs.ContinuationAction = DecoratorFaultContinuationAction.SilentAbort;
            e.Cancel = true;
        }
        #endregion

        private void dataRecord_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a non-empty source path with a non-empty file name updates the name, so
            // "C:\data\Books.dat" gives "Books" and clearing the path keeps the old name.
            if (e.PropertyName == "SourceMyoFilePath")
            {
                var sourceMyoFilePath = DataRecord.SourceMyoFilePath;
                if (!String.IsNullOrEmpty(sourceMyoFilePath))
                {
                    var fileName = FileSystem.GetFileNameWithoutExtension(sourceMyoFilePath);

                    if (!String.IsNullOrEmpty(fileName))
                    {
                        DataRecord.UpgradedFileName = fileName;
                    }
                }
            }
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            // Dropping the shared library service makes the next access recreate it with the
            // current server address and port.
            _libSvc = null;
        }

        public bool IsLaunchFromRestore
        {
            get
            {
                // The third entry parameter carries the restore flag; a null value there means
                // false.
                if (EntInfo.Parameters != null && EntInfo.Parameters[2] != null)
                {
                    return (bool)EntInfo.Parameters[2];
                }
                return false;
            }
        }

        public virtual ProductCode GetMyoFileProductCode(string sourceFileName, out bool highLevelFeaturesUsed, out UpgradeFileFeatures fileFeatures)
        {
            // upgrade util lib
            return UpgradeUtility.GetProductCode(sourceFileName, out highLevelFeaturesUsed, out fileFeatures);
        }

        public bool LoggedIntoCloud
        {
            get { return Context.LoggedIntoCloud; }
            set { Context.LoggedIntoCloud = value; }
        }

        public IMigrateMyoFileExceptionsProcessor MigrateMyoFileExceptionsHandler
        {
            get { return _migrateMyoFileExceptionsHandler ?? new MigrateMyoFileExceptionsProcessor(); }
        }

        public bool HasCommunicationLost(Exception ex)
        {
            // True for any CommunicationException, including subclasses such as
            // EndpointNotFoundException.
            return ex is EndpointNotFoundException || ex is CommunicationException;
        }

        public bool ValidateMigrationDetails()
        {
            // Empty when the file's serial number is not twelve digits; see
            // GetMyoFileSerialNumber.
            var companyFileSerialNUmber = GetMyoFileSerialNumber();
            var validSerialNumber = string.Empty;
            var cdfId = GetCdfid();

            var cloudFileClientService = Context.CreateCollabService<VALNEVIK.Huxley.Collaboration.Interfaces.ICloudFileClientService>();

            // maximum 5 re-tries with serial number provided by the user
            int tryCount = 0;
            do
            {
                tryCount++;
                try
                {
                    if (!Context.LoggedIntoCloud)
                    {
                        // login the user
                        var logInSuccess = LogIntoCloud();

                        // If user did not login to cloudservices successfully then return false(did not validate)
                        if (!logInSuccess) { return false; }
                    }

                    // The file's own serial number is used until the exception processor supplies
                    // one from the user.
                    var serialNumber = string.IsNullOrEmpty(validSerialNumber) ? companyFileSerialNUmber : validSerialNumber;
                    var canBeMigrated = cloudFileClientService.ValidateCompanyFileCanBeMigratedForSerialNumber(serialNumber, cdfId);
                    // ValidSerialNumber changes only on success and is later passed to the upload.
                    ValidSerialNumber = canBeMigrated ? serialNumber : ValidSerialNumber;
                    if (canBeMigrated)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    var createCompanyFileFault = ex as FaultException<Huxley.Collaboration.Interfaces.CreateCompanyFileFault>;

                    // An unauthorized fault lets the user log in with another account: Cancel
                    // returns false, otherwise any current login is signed out and the loop goes
                    // on to the next attempt.
                    if (createCompanyFileFault != null && createCompanyFileFault.Detail == Huxley.Collaboration.Interfaces.CreateCompanyFileFault.Unauthorized)
                    {
                        // give the user a change to re-login to cloud services with a valid subscription to perform the upgrade
                        if (_messageBox.Show(MessageBoxAlertType.Confirmation, Languages.MigrateMyoFileWizard_UserSubscriptionIsNotAdmin, Languages.MigrateMyoFileWizard_UserSubscriptionIsNotAdmin_Title, MessageBoxAlertButtons.ContinueAbort, Languages.MessageBoxAlert_Login, null, Languages.MessageBoxAlert_Cancel) == DialogResult.Cancel)
                        {
                            return false;
                        }

                        if (Context.LoggedIntoCloud)
                        {
                            Context.CloudContext.CloudSignOut();
                            UIContext.EventPublisher.Publish(new LogOutEvent(false, "MigrateMyoFileController.ValidateCanMigrate.SerialAdminMismatch"));
                        }
                        continue;
                    }

                    var errorMessage = Languages.MigrateMyoFileWizard_DefaultErrorMessage;
                    // Other failures go to the exceptions processor, which is given the attempt
                    // count and may return a serial number entered by the user.
                    var res = MigrateMyoFileExceptionsHandler.Process(ex, errorMessage, _messageBox, Context, new ValnevikPortalSettingsHelper(), companyFileSerialNUmber, tryCount);
                    if (string.IsNullOrEmpty(res.UserProvidedSerialNumber))
                    {
                        return false;
                    }

                    // Retry with user provided serial number
                    validSerialNumber = res.UserProvidedSerialNumber;
                    // When the processor says no further validation is needed, the method returns
                    // true without another service call.
                    if (!res.ContinueValidating)
                    {
                        return true;
                    }
                }
            } while (tryCount <= 5);
            return false;
        }

        public async Task UploadFileToCloudAsync()
        {
            // A new token source per upload; UploadCancellationTokenSource is public so the UI can
            // cancel this upload.
            UploadCancellationTokenSource = new CancellationTokenSource();
            var localFilePath = DataRecord.SourceMyoFilePath;

            using (var zipFileFolder = new Huxley.Utilities.FileSystem.TempFolder())
            {
                // The source is zipped from a copy into a temp folder; see ZipFile.
                var zippedLocalFilePath = await ZipFile(localFilePath, zipFileFolder.FolderPath);
                // The session token is taken for the username currently logged into the cloud
                // context.
                var sessionToken = IdamAuthenticator.GetTokenInfo(Context.CloudContext.LoggedInMyUsername);

                var migrationService = GetCloudMigrationCoordinator(sessionToken);
                migrationService.FileMigrationProgress += OnFileMigrationProgressChanged;

                // The cancel button is enabled and the start event raised before the transfer
                // begins.
                OnEnableCancelButton();
                OnUploadStarted();
                var uploadTask = migrationService.StartMigrationAsync(zippedLocalFilePath, ValidSerialNumber, UploadCancellationTokenSource.Token);

                // Task.Run with a task-returning delegate unwraps it, so this await ends when the
                // upload task ends and rethrows its failure.
                await Task.Run(() => uploadTask, UploadCancellationTokenSource.Token);

                // Both flags are set only when the upload finished without throwing.
                DataRecord.MigrationPerformed = true;
                DataRecord.FileUploaded = true;
            }
        }

        public bool IsValidCompanyFileLogIn()
        {
            // The source path is split into folder and file name and marked as a legacy repository
            // for the login check.
            var repositoryDetails = new RepositoryDetails
            {
                Location = Path.GetDirectoryName(DataRecord.SourceMyoFilePath),
                Name = Path.GetFileName(DataRecord.SourceMyoFilePath),
                IsLegacyRepository = true
            };

            return UpgradeUtility.MYOLoginVerifier(repositoryDetails, DataRecord.UserName, DataRecord.UserPassword);
        }

        public bool CheckIfCompanyFileReadOnly(string filePath)
        {
            var fileAttributes = FileSystem.GetAttributes(filePath);
            var readOnly = (fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
            return readOnly;
        }

        private void OnEnableCancelButton()
        {
            if (EnableCancelButton != null)
            {
                EnableCancelButton(this, EventArgs.Empty);
            }
        }

        private void OnFileMigrationProgressChanged(object sender, UploadFileProgressEventArgs e)
        {
            if (FileMigrationProgress != null)
            {
                FileMigrationProgress(this, e);
            }
        }

        private void OnUploadStarted()
        {
            if (UploadStarted != null)
            {
                UploadStarted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The service URL comes from the "MigrationServicesUrl" app setting; a missing key passes
        /// null on.
        /// </summary>
        internal CloudMigrationCoordinator GetCloudMigrationCoordinator(string sessionToken)
        {
            return new CloudMigrationCoordinator(new CloudMigrationConfiguration(System.Configuration.ConfigurationManager.AppSettings["MigrationServicesUrl"], sessionToken));
        }

        internal async Task<string> ZipFile(string localFilePath, string zipFolderPath)
        {
            string copiedLocalFileNameWithPath;

            using (var copiedFileFolder = new Huxley.Utilities.FileSystem.TempFolder())
            {
                // The file is copied into its own fresh temp folder, so File.Copy needs no
                // overwrite; the path joins with a forward slash.
                copiedLocalFileNameWithPath = $"{copiedFileFolder.FolderPath}/{Path.GetFileName(localFilePath)}";
                await Task.Run(() =>
                {
                    File.Copy(localFilePath, copiedLocalFileNameWithPath);
                });
                // Compresses the copy into zipFolderPath and returns the archive path; the copy's
                // temp folder goes out of scope once this completes.
                return await Task.Run(() => _fileCompressor.Compress(copiedLocalFileNameWithPath, zipFolderPath));
            }
        }

        internal string GetSessionToken(string userName, string password)
        {
            var tokenInfo = Authenticator.Authenticate(userName, password);
            if (tokenInfo == null)
            {
                // No token info means authentication failed, which becomes a SecurityException
                // instead of a null token.
                throw new SecurityException("User not logged in");
            }
            return tokenInfo.AccessToken.SessionToken;
        }

        public IOAuthAuthenticator Authenticator
        {
            get
            {
                // Built once and cached; the internal setter lets callers inside the assembly
                // supply another authenticator.
                if (_authenticator != null) { return _authenticator; }

                var identityProvider = CloudClientConfigurationSection.Configuration.ValnevikIdentityProviderUrl;
                if (identityProvider == null)
                {
                    // A missing identity provider URL stops the build with a configuration error
                    // naming that setting.
                    throw new System.Configuration.ConfigurationErrorsException("ValnevikIdentityProviderUrl");
                }

                var valnevikOAUthClient = new ValnevikOAuthClient(identityProvider, OAuthSettings.CompanyFile.ClientId,
                    OAuthSettings.CompanyFile.ClientSecret, OAuthSettings.CompanyFile.Scope);

                return _authenticator = new OAuthAuthenticator(AuthenticationCache.Instance, valnevikOAUthClient);
            }
            internal set
            {
                _authenticator = value;
            }
        }

        public string GetMyoFileSerialNumber()
        {
            var serialNumber = UpgradeUtility.GetSerialNumber(DataRecord.SourceMyoFilePath);
            // Only exactly twelve digits count: "612345678901" is returned, while "61234" or a
            // value containing letters gives an empty string.
            if (!string.IsNullOrEmpty(serialNumber) && System.Text.RegularExpressions.Regex.IsMatch(serialNumber, @"^(\d{12})$"))
            {
                return serialNumber;
            }
            return string.Empty;
        }

        public int GetCdfid()
        {
            return UpgradeUtility.GetCdfid(DataRecord.SourceMyoFilePath);
        }

        public bool IsMultiCurrencyProduct()
        {
            return UpgradeUtility.IsMultiCurrencyProduct(DataRecord.SourceMyoFilePath);
        }

        public ComplianceRegion GetMyoFileComplianceRegion()
        {
            try
            {
                string serialNumber = GetMyoFileSerialNumber();

                // The prefix chooses the region: "612345678901" maps to Australia, "64..." to
                // NewZeland, and an empty or other serial to NotSpecified.
                return serialNumber.StartsWith("61") ? ComplianceRegion.Australia :
                    serialNumber.StartsWith("64") ? ComplianceRegion.NewZeland :
                    ComplianceRegion.NotSpecified;
            }
            catch (HuxleyUpgraderException)
            {
                return ComplianceRegion.NotSpecified;
            }
        }

        public UICloudSignOn CloudSignOn
        {
            get { return _uiCloudSignOn ?? (_uiCloudSignOn = new UICloudSignOn()); }
        }

        public ValidationState ValidateCloudSignOn(string userName, string password, bool rememberMe)
        {
            // Writes the credentials into the shared CloudSignOn object, then validates it through
            // a fresh CloudValidator.
            CloudSignOn.UserName = userName;
            CloudSignOn.Password = password;
            CloudSignOn.RememberMe = rememberMe;
            return new CloudValidator().Validate(CloudSignOn);
        }

        public bool LogIntoCloud(CompanyFileInformation companyFileInfo = null)
        {
            return IdamAuthenticator.LogIn(companyFileInfo);
        }

        /// <summary>
        /// Supplies the base business-object validation for the cloud sign-on model.
        /// </summary>
        private class CloudValidator : BaseControllerBusinessObject<Model.Interfaces.IUICloudSignOn, UICloudSignOn> { }

        public bool IsFileAllowedToUpgrade(bool isMultiCurrency, bool hasHighLevelFeatures, bool isLocal, Func<bool> userChoiceToContinueForCloudUpgrade, Action multiCurrencyLocalAction, Action highLevelFeaturesAction)
        {
            // Records the location choice for the multi-currency telemetry.
            isLocalPath = isLocal;
            // Multi-currency is checked first: locally it runs the callback and refuses, for the
            // cloud the user's choice decides, and high-level features are not checked for such
            // files.
            if (isMultiCurrency)
            {
                if (isLocal)
                {
                    multiCurrencyLocalAction();
                    return false;
                }

                return userChoiceToContinueForCloudUpgrade();
            }

            if (hasHighLevelFeatures)
            {
                highLevelFeaturesAction();
                return false;
            }

            return true;
        }

        public virtual MulticurrencyFileValidationResult ValidateMultiCurrencyFileForUpload(string sourceFile, CancellationToken cancellationToken)
        {
            // Report names returned here are removed from the banned list, so they never block an
            // upload.
            var featuresWithConfigDisabled = MulticurrencyMigrateV19FilesSettings.GetEnabledFeatureNames();
            using (var check = _multicurrencyCheckFactory(sourceFile, cancellationToken))
            {
                check.ScanFile();  
                // A report entry is banned when its count is above zero and its name is not in
                // that list.
                var bannedItems = check.Result.Where(f => f.Value > 0)
                    .Select(f => f.Key.ToString()).Except(featuresWithConfigDisabled).ToArray();

                var serialNumber = GetMyoFileSerialNumber();
                var cfid = GetCdfid();
                // Telemetry is sent on every scan, with success meaning no banned entries.
                MultiCurrencyUpgradeTelemetryTracker(check.Result, !bannedItems.Any(), serialNumber, cfid);

                if (bannedItems.Any())
                {
                    LogMigrationError(check);
                    var corruptCurrencyCode = bannedItems.Contains(MulticurrencyReport.CorruptCurrencyCode.ToString());
                    // The first flag is true unless the only banned entry is a corrupt currency
                    // code: that alone gives (false, true), and adding any other entry gives
                    // (true, true).
                    return MulticurrencyFileValidationResult.ScanFailure(bannedItems.Length > 1 || (bannedItems.Length == 1 && !corruptCurrencyCode), corruptCurrencyCode, check.CurrencyCodeErrors);
                }
            }

            return MulticurrencyFileValidationResult.Success;
        }

        private void LogMigrationError(IMulticurrencyCheck check)
        {
            var error = new StringBuilder();
            // Builds one multi-line error entry listing every scan key and its count, then the
            // file's serial number and file id.
            error.AppendFormat("Migrate Multicurrency File failed due to unsupported transactions\r\n");
            error.AppendFormat("Scan Result\r\n");
            error.AppendFormat("Scan finished in {0} seconds\r\n", check.TimeTaken);
            foreach (var key in check.Result.Keys)
            {
                error.AppendFormat("{0}: {1} {2}\r\n", key, check.Result[key], GetMultiCurrencyErrorCode(check, key));
            }
            error.AppendFormat("Serial Number: {0}\r\n", GetMyoFileSerialNumber());
            error.AppendFormat("CfId: {0}\r\n", GetCdfid());

            Logger.Log(LogLevel.Error, error.ToString());
        }

        private string GetMultiCurrencyErrorCode(IMulticurrencyCheck check, MulticurrencyReport key)
        {
            // Adds the currency code errors in parentheses only for the corrupt currency code
            // entry, and only when its count is above zero.
            return (key == MulticurrencyReport.CorruptCurrencyCode && check.Result[key] > 0) ? $"({check.CurrencyCodeErrors})" : "";
        }

        private void MultiCurrencyUpgradeTelemetryTracker(IDictionary<MulticurrencyReport, int> multiCurrencyCheckResult, bool isSuccessful, string serialNumber, int cfid)
        {
            // Each key is prefixed "MC_scan_", so the corrupt currency code entry is sent as
            // "MC_scan_CorruptCurrencyCode" with its count.
            var multicurrencyReport = multiCurrencyCheckResult.ToDictionary(item => "MC_scan_" + item.Key.ToString(), item => item.Value);
            var mode = isLocalPath ? VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.UpgradeAssistantMode.Local : VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.UpgradeAssistantMode.Cloud;
            var resultStatus = isSuccessful ? VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.UpgradeAssistantStatus.Success : VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.UpgradeAssistantStatus.Fail;
            // Only a SHA-256 hex hash of the serial number is sent, and an empty string when there
            // is no serial number.
            var hashedSerialNumber = string.IsNullOrEmpty(serialNumber) ? string.Empty : CryptographyHelper.GenerateSHA256HashedTextAsHexadecimal(serialNumber);
            _telemetryTrackerFactory(Context.CloudContext.HuxleyVersion, Context.Config.IsTelemetryEnabled)
                .TrackUpgradeAssistantProgress(mode, resultStatus, multicurrencyReport, hashedSerialNumber, cfid);
        }
    }
}
