/*
 * Runs the restore of a company file from a backup archive and provides the checks and file
 * handling the restore screens need beforehand. Callers can check a chosen file's extension,
 * archive type and password requirement, get a unique temporary folder, unzip into it and later
 * delete it. PerformAction then passes the RestoreInfo to the context's restore manager,
 * forwarding progress events and, when online and logged into the cloud, the cloud completion
 * event. That completion handler writes the new company file id into RestoreDataModel.RestoreInfo,
 * which IsCloudFileExist and GetCompanyFileRestoreValidationInfo read afterwards. Cloud lookups
 * and log-in go through the context's cloud file service and a lazily created IdamAuthenticator.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using BrightSword.SwissKnife;
using VALNEVIK.Huxley.API.BusinessProcesses;
using VALNEVIK.Huxley.API.Common;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.EasySetupAssistant;
using VALNEVIK.Huxley.API.Services.Helpers.MigratorService;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.BackupRestore;
using VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Common;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.Utilities.LLBLGen;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using EventArgs = VALNEVIK.Huxley.Utilities.General.EventArgs;

namespace VALNEVIK.Huxley.UI.Controllers.BackupRestore;

public class RestoreController : BaseControllerBusinessObject<
    INewCompanyFileServiceHelper, INewCompanyFileSettings, INewCompanyFileSettings, UINewCompanyFileSettingsList,
    UINewCompanyFileSettings>, IReportProgressController
{
    public event EventHandler<EventArgs<string>> RestoreCompleted;
    public ICloudFileClientService CloudFileClientService => Context.CloudFileClientService;
    public new IRestoreContext Context => (IRestoreContext)base.Context;
    private IRestoreManager RestoreManager => Context.RestoreManager;
    /// <summary>
    /// Exposes the single UIRestore created in the constructor; its RestoreInfo is shared state
    /// read and written by several methods below.
    /// </summary>
    public UIRestore RestoreDataModel => _uiRestore;
    /// <summary>
    /// Uses the injected authenticator when one was given; otherwise builds one on first access and
    /// keeps it in _idamAuthenticator.
    /// </summary>
    private IIdamAuthenticator IdamAuthenticator => _idamAuthenticator ??= new IdamAuthenticator(Huxley.Utilities.IdamClient.Instance, Context);
    private readonly UIRestore _uiRestore;
    private readonly IMessageBoxAlert _messageBoxAlert;
    private readonly IMyLocalLibraryPathHelper _myLocalLibraryPathHelper;
    private IIdamAuthenticator _idamAuthenticator;
    private IZipAgent _zipAgent;
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Passes nulls so each collaborator falls back to its default implementation, except the
    /// authenticator, which is created lazily.
    /// </summary>
    public RestoreController() : this(null, null, null, null)
    {
    }

    public RestoreController(IMessageBoxAlert messageBoxAlert, IMyLocalLibraryPathHelper myLocalLibraryPathHelper, IIdamAuthenticator idamAuthenticator, IZipAgent zipAgent)
    {
        _uiRestore = new UIRestore();
        _messageBoxAlert = messageBoxAlert ?? new MessageBoxAlert();
        _myLocalLibraryPathHelper = myLocalLibraryPathHelper ?? new MyLocalLibraryPathHelper();
        _idamAuthenticator = idamAuthenticator;
        _zipAgent = zipAgent ?? new ZipAgent();
    }

    protected override void OnAfterInitializedController()
    {
        base.OnAfterInitializedController();
        // Resets the data model only after base initialisation has run.
        RestoreDataModel.ResetToDefault();
    }

    public string GetLastBackupDirectory()
    {
        // Falls back to a Backup folder under the user's application data path; a saved
        // "DefaultBackupDirectory" setting replaces it entirely, e.g. a stored "D:\Backups" is
        // returned as is.
        var defaultBackupPath = Context.GetCurrentUserApplicationDataPath(false) + @"\Backup";
        var miscSettings = new FormMemoryApplicationSettings();
        if (miscSettings.MiscSettings.ContainsKey("DefaultBackupDirectory"))
        {
            defaultBackupPath = miscSettings.MiscSettings["DefaultBackupDirectory"].ToString();
        }

        return defaultBackupPath;
    }

    public string GetLocalLibraryRoot()
    {
        return _myLocalLibraryPathHelper.GetLocalLibraryRoot();
    }

    public bool IsBackupFilePasswordProtected(string backupFileName)
    {
        return _zipAgent.RequiresPassword(backupFileName);
    }

    public BackupInfo GetBackupFileBackupInfo(string restoreFileName)
    {
        return RestoreManager.CheckBackupInfo(restoreFileName);
    }
    
    public bool IsDatabaseNameReservedWord(string fileName)
    {
        return Context.IsDatabaseNameReservedWord(fileName);
    }

    /// <summary>
    /// Expects exactly 8 parameters but reads only indices 5 to 7: 5 and 6 become null if they are
    /// not strings, and 7 must be a RestoreInfo or the cast throws.
    /// </summary>
    public void PerformAction(EntityInfo eInfo, PercentCompleteEventHandler percentComplete)
    {
        if (eInfo.Parameters == null || eInfo.Parameters.Length != 8)
            throw new ArgumentException(@"Invalid parameters");

        var sourceBackupPath = eInfo.Parameters[5] as string;
        var sourceMedia = eInfo.Parameters[6] as string;
        var restoreInfo = (RestoreInfo)eInfo.Parameters[7];

        var restoreType = GetRestoreTypeDescription(restoreInfo);
        var stopwatch = Stopwatch.StartNew();

        _logger.Information("Company File: restore started. RestoreType={0}", restoreType);

        // Forwards the restore manager's progress to the caller's handler for the duration of this
        // restore.
        if (percentComplete != null)
        {
            RestoreManager.PercentComplete += percentComplete;
        }

        // Listens for the cloud completion event only in the online, logged-in case, so the new
        // company file id can be captured.
        if (Context.IsOnline && Context.LoggedIntoCloud)
        {
            RestoreManager.RestoreCompleted += CloudRestoreManager_RestoreCompleted;
        }

        try
        {
            RestoreManager.Restore(restoreInfo, sourceBackupPath, sourceMedia);
            _logger.Information("Company File: restore completed. RestoreType={0}, DurationMs={1}", restoreType, stopwatch.ElapsedMilliseconds);
        }
        catch (Exception ex)
        {
            _logger.ErrorException(string.Format("Company File: restore failed. RestoreType={0}, DurationMs={1}", restoreType, stopwatch.ElapsedMilliseconds), ex);
            // On failure the handlers attached above are removed in the finally block after rethrowing.
            throw;
        }
        finally
        {
            // Removes the same handlers under the same conditions, so repeated restores do not
            // stack subscriptions on the shared restore manager.
            if (percentComplete != null)
            {
                RestoreManager.PercentComplete -= percentComplete;
            }

            if (Context.IsOnline && Context.LoggedIntoCloud)
            {
                RestoreManager.RestoreCompleted -= CloudRestoreManager_RestoreCompleted;
            }
        }
    }

    /// <summary>
    /// Produces a log label only; a null RestoreInfo gives "network", and IsOnline is tested first,
    /// so a RestoreInfo that is both online and local-access gives "cloud_from_zip".
    /// </summary>
    private string GetRestoreTypeDescription(RestoreInfo restoreInfo)
    {
        if (restoreInfo != null && restoreInfo.IsOnline)
        {
            return "cloud_from_zip";
        }

        if (restoreInfo != null && restoreInfo.IsLocalAccessMode)
        {
            return "local";
        }

        return "network";
    }

    public void SetNetworkBrowserServer(string server, int port)
    {
        Context.Server = server;
        Context.PortNo = port;
    }

    public bool NetworkFileExists(string targetFilePath)
    {
        return Context.LibraryService.FileExists(targetFilePath);
    }

    public IMigrateMyoFileSettings GetMigrateMyoFileSettings(string myoPath, bool restoreTargetIsLocalComputer)
    {
        var migrateMyoFileSettings = Context
           .CreateService<IMigrateMyoFileServiceHelper>()
           .GetMigrateMyoFileSettings();

        migrateMyoFileSettings.SourceMyoFilePath = myoPath;
        migrateMyoFileSettings.UpgradedFileName = Path.GetFileNameWithoutExtension(myoPath);
        // A local target puts the upgraded file in the local library root; any other target uses
        // the root path "\".
        migrateMyoFileSettings.UpgradedFilePath = restoreTargetIsLocalComputer ? GetLocalLibraryRoot() : @"\";
        migrateMyoFileSettings.TempWorkingPathName = PathUtils.GetUserTempPath(true);
        
        return migrateMyoFileSettings;
    }

    public bool IsSupportedFile(string filepath)
    {
        return _zipAgent.IsZippedFileOfValidType(filepath);
    }

    /// <summary>
    /// Asks the zip agent for a path built from the folder and file name, then judges that path by
    /// its extension; a null or empty result gives false.
    /// </summary>
    public bool IsBackupPremier(string filepath)
    {
        var folderPath = Path.GetDirectoryName(filepath);
        var filename = Path.GetFileName(filepath);
        
        var tmpFilePath = _zipAgent.HasMyoExtension(filename, folderPath);
        return IsOldPremierFile(tmpFilePath);
    }

    public bool IsOldPremierFile(string fullFilePath)
    {
        if (string.IsNullOrEmpty(fullFilePath))
            return false;

        var ext = Path.GetExtension(fullFilePath);
        if (string.IsNullOrEmpty(ext))
        {
            return false;
        }

        // Upper-casing makes the match case-insensitive, e.g. "Acme.myo" gives ".MYO" and true,
        // while "Acme.myox" gives false.
        ext = ext.ToUpper();
        return ext.Equals(".MYO") ||
               ext.Equals(".DAT") ||
               ext.Equals(".PRM");
    }

    /// <summary>
    /// Judges by extension only, e.g. "Acme.Zip" is true; a path that makes Path.GetExtension throw
    /// ArgumentException shows an error box and returns false.
    /// </summary>
    public bool FileIsAValidZipFile(string fileName)
    {
        var fileExtension = string.Empty;

        try
        {
            fileExtension = Path.GetExtension(fileName) ?? string.Empty;
        }
        catch (ArgumentException)
        {
            _messageBoxAlert.Show(MessageBoxAlertType.Error, "The file path contains invalid characters.",
                Languages.Restore_UnableToRestoreError_Title, MessageBoxAlertButtons.Ok);

            return false;
        }

        return !string.IsNullOrWhiteSpace(fileExtension) && fileExtension.ToUpper().Equals(".ZIP");
    }

    public string GetTemporaryRestoreFolderPath(string backupFilePath)
    {
        var restoreTempPath = Context.RestoreManager.GetTemporaryRestoreFolderPath(RestoreDataModel.RestoreInfo);
        var backupDataFileName = Path.GetFileNameWithoutExtension(backupFilePath);

        // Adds a separator only when the restore temp path lacks a trailing backslash.
        var targetPath = restoreTempPath.EndsWith("\\")
            ? restoreTempPath + backupDataFileName
            : restoreTempPath + "\\" + backupDataFileName;

        var tempPath = targetPath;
        var increment = 0;
        // Appends a counter straight after the name until no folder exists, e.g. "...\Acme" is
        // taken, so "...\Acme1" is tried, then "...\Acme2".
        while (Directory.Exists(tempPath))
        {
            increment++;
            tempPath = targetPath + increment.ToString();
        }

        return tempPath;
    }

    public void UnpackFiles(string zippedFilePath, string destFolder, string password)
    {
        _zipAgent.Unzip(zippedFilePath, destFolder, password);
    }

    /// <summary>
    /// A blank path or a missing folder is ignored; an existing folder is deleted with all its
    /// contents.
    /// </summary>
    public void DeleteTempFolder(string folderPath)
    {
        if (string.IsNullOrWhiteSpace(folderPath))
        {
            return;
        }

        if (Directory.Exists(folderPath))
        {
            Directory.Delete(folderPath, true);
        }
    }

    public string GetCompanyFileIdByDataFileGuid(Guid dataFileGuid)
    {
        if (CloudFileClientService != null) return CloudFileClientService.GetCompanyFileIdByDataFileGuid(dataFileGuid);
        // Returns an empty string when no cloud file service is available.
        return string.Empty;
    }

    public bool IsCloudFileExist()
    {
        return !string.IsNullOrEmpty(RestoreDataModel.RestoreInfo.CompanyFileId);
    }

    /// <summary>
    /// Returns an empty info object when there is no company file id or no cloud service, and null
    /// when the service reports that the company file is not found.
    /// </summary>
    public CompanyFileRestoreValidationInfo GetCompanyFileRestoreValidationInfo()
    {
        if (string.IsNullOrEmpty(RestoreDataModel.RestoreInfo.CompanyFileId) || CloudFileClientService == null)
        {
            return new CompanyFileRestoreValidationInfo();
        }

        // A CompanyFileId that is not a valid GUID makes this constructor throw.
        var companyFileId = new Guid(RestoreDataModel.RestoreInfo.CompanyFileId);
        try
        {
            return CloudFileClientService.GetCompanyFileRestoreValidationInfo(companyFileId);
        }
        catch (FaultException<CompanyFileNotFoundFault> fault)
        {
            _logger.Warning("Company File: restore lookup found no company file. Reason=CompanyFileNotFound CompanyFileId={0} FaultReason={1}",
                companyFileId, fault.Reason);
        }

        return null;
    }

    /// <summary>
    /// Asks only when other users are logged on; Cancel stops the restore and any other answer
    /// proceeds.
    /// </summary>
    public bool IsProceedWithRestore(CompanyFileRestoreValidationInfo validationInfo)
    {
        var otherUsersLoggedOn = validationInfo.LoggedOnUsers;
        if (otherUsersLoggedOn != null && otherUsersLoggedOn.Any())
        {
            var message = string.Format(Languages.Restore_CloudCompanyFileRestore_OtherUsersLoggedOn, otherUsersLoggedOn);
            if (_messageBoxAlert.Show(MessageBoxAlertType.Question, message, Languages.Restore_CloudCompanyFileRestore_Title, MessageBoxAlertButtons.OkCancel) == DialogResult.Cancel)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Stores the cloud company file id before raising RestoreCompleted, so subscribers and
    /// IsCloudFileExist already see the new id.
    /// </summary>
    private void CloudRestoreManager_RestoreCompleted(object sender, EventArgs<string> e)
    {
        RestoreDataModel.RestoreInfo.CompanyFileId = e.Item;
        OnRestoreCloudFileCompleted(e);
    }

    protected virtual void OnRestoreCloudFileCompleted(EventArgs<string> e)
    {
        RestoreCompleted?.Invoke(this, e);
    }

    public bool LogIntoCloud(CompanyFileInformation companyFileInfo = null)
    {
        return IdamAuthenticator.LogIn(companyFileInfo);
    }
    
    public void CancelAction(EntityInfo eInfo, PercentCompleteEventHandler percentComplete)
    {
    }
}
