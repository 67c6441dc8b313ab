/*
 * Runs and cancels company file backups through the backup manager supplied by the backup context,
 * and keeps track of where backups go. The backup directory is read from company settings with a
 * default-path fallback. It is saved to company settings, unless the file is read-only or the
 * settings are not IIntCompanySettings, and to the application's form-memory settings.
 * PerformAction and CancelAction read their inputs from fixed positions in the entity parameters
 * and attach the caller's progress handler to the backup manager around the backup or cancel call.
 * Logged-on user names from the cloud file service are de-duplicated and stripped of the system
 * user before being returned.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;

using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.BackupRestore
{
    public class BackupController : BaseController, IReportProgressController
    {
        #region Fields

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly IFileSystem _fileSystem;
        private IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Session name that FilterLoggedOnUserNames removes from the logged-on list.
        /// </summary>
        private const string SYSTEMUSERNAME = "(SYSTEM)";
        private IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;
        private ICompanySettingsService _companySettingsService;

        #endregion

        #region Constructor

        public BackupController() : this(new FileSystem()) { }

        public BackupController(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public BackupController(IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
        {
            // This overload stores only the online helper and rejects null; the other two
            // constructors set only the file system.
            _onlineBackupRestoreHelper = onlineBackupRestoreHelper ?? throw new ArgumentNullException("onlineBackupRestoreHelper");
        }

        #endregion

        #region Properties

        public ICloudFileClientService CloudFileClientService
        {
            get
            {
                return Context.CloudFileClientService;
            }
        }
        

        public IMessageBoxAlert MessageBoxAlert
        {
            get
            {
                // Created on first use and reused afterwards.
                return _messageBoxAlert ?? (_messageBoxAlert = new MessageBoxAlert());
            }
        }

        public new IBackupContext Context
        {
            // Hides the base Context with the backup-specific interface; the cast throws if the
            // base context is not an IBackupContext.
            get { return (IBackupContext)base.Context; }
        }

        #endregion

        #region Methods

        public string GetLastBackupDirectory(bool create)
        {
            var path = CompanySettings.BackupDirName;
            // An empty stored directory falls back to the default backup path, so the result is
            // non-empty unless directory creation fails below.
            if (string.IsNullOrEmpty(path))
            {
                path = PathUtils.GetDefaultBackupPath();
            }
            if (create)
            {
                if (!_fileSystem.DirectoryExists(path))
                {
                    try
                    {
                        _fileSystem.CreateDirectory(path);
                    }
                    catch (Exception e)
                    {
                        // Check this doesn't throw an exception - creating this folder programatically may have security
                        // implications for 'Program Files'. We'll fall back to the users documents if it does.
                        // The scenario being covered is someone who has copied Legacy Essentials to the program folder.
                        _logger.WarningException("Company File: unable to resolve default backup directory. Reason=DirectoryCreationFailed", e);
                        // An empty result tells the caller that no usable directory could be
                        // created; a directory that already exists is returned without being
                        // touched.
                        path = string.Empty;
                    }
                }
            }
            return path;
        }

        private ICompanySettingsService CompanySettingsService
        {
            // Created lazily from the context on first access and reused for the controller's
            // lifetime.
            get { return _companySettingsService ?? (_companySettingsService = Context.CreateService<ICompanySettingsService>()); }
        }
        
        public void SaveLastBackupDirectory(string backupPath)
        {
            if (!IsReadOnly)
            {
                // Settings are only written when they implement IIntCompanySettings; otherwise the
                // method returns before the application-level default directory is saved as well.
                var cs = CompanySettingsService.GetSettings() as IIntCompanySettings;
                if (cs == null)
                {
                    return;
                }
                cs.BackupDirName = backupPath;
                CompanySettingsService.SetSettings(cs);
                // Clears the cached company settings so later reads, such as
                // GetLastBackupDirectory, see the new directory.
                Context.ClearCache(SetType.CompanySettings);
            }

            SaveDefaultBackupDirectory(backupPath);
        }

        private static void SaveDefaultBackupDirectory(string backupPath)
        {
            var memorySettings = new FormMemoryApplicationSettings();
            // Stored in the form-memory settings independently of the company file, so callers
            // write it even when the company file is read-only.
            memorySettings.MiscSettings["DefaultBackupDirectory"] = backupPath;
            memorySettings.Save();
        }

        public void SaveLastBackupInformation(string backupPath)
        {
            // Errors while updating company settings are logged and not rethrown, and the default
            // directory is still saved afterwards; the early return on a failed settings cast
            // skips that save.
            try
            {
                if (!IsReadOnly)
                {
                    var cs = CompanySettingsService.GetSettings() as IIntCompanySettings;
                    if (cs == null)
                    {
                        return;
                    }
                    cs.LastBackupDate = DateUtility.NowForClient();
                    cs.BackupDirName = backupPath;
                    CompanySettingsService.SetSettings(cs);
                    Context.ClearCache(SetType.CompanySettings);
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Failed to save last backup information", e);
            }

            SaveDefaultBackupDirectory(backupPath);
        }

        public string PreFixBackupFileName()
        {
            // Only PracticePayroll gets a different prefix; Essentials, Payroll and any other
            // product code share the default one.
            switch (ProductProfile.ProductCode)
            {
                case ProductCode.Essentials:
                case ProductCode.Payroll:
                    return "VALNEVIK";
                case ProductCode.PracticePayroll:
                    return "PRM";
                default:
                    return "VALNEVIK";
            }
        }

        #region IReportProgressController Methods

        public void PerformAction(EntityInfo eInfo, PercentCompleteEventHandler percentComplete)
        {
            // At least eight parameters are required, and with fewer the call returns without
            // backing up or raising an error. Index 5 is the data file path, 6 the backup name and
            // 7 a Guid request id; any other type at index 7 makes the cast throw.
            if (eInfo.Parameters == null || eInfo.Parameters.Count() < 8)
            {
                return;
            }

            var dataFilePath = eInfo.Parameters[5] as string;
            var backupName = eInfo.Parameters[6] as string;
            var backupRequestId = (Guid)(eInfo.Parameters[7]);
            var sw = Stopwatch.StartNew();

            _logger.Information("Company File: backup started. RequestId={0}", backupRequestId);

            var backupManager = Context.BackupManager;

            backupManager.RemoveExistingBackupFileIfExists(dataFilePath);

            if (percentComplete != null)
            {
                // The handler is attached just for this call so progress from the backup manager
                // reaches this caller, and is detached after a successful backup.
                backupManager.PercentComplete += percentComplete;
            }

            try
            {
                backupManager.Backup(dataFilePath, backupName, backupRequestId);
                _logger.Information("Company File: backup completed. RequestId={0}, DurationMs={1}",
                    backupRequestId, sw.ElapsedMilliseconds);
            }
            catch (Exception e)
            {
                _logger.ErrorException(String.Format("Company File: backup failed. RequestId={0}, DurationMs={1}",
                    backupRequestId, sw.ElapsedMilliseconds), e);
                // Rethrows with the original stack after logging the request id and elapsed time.
                throw;
            }

            if (percentComplete != null)
            {
                backupManager.PercentComplete -= percentComplete;
            }
        }

        /// <summary>
        /// Get the users that are logged on
        /// </summary>
        /// <returns>The names of the logged on users seperated with new line '\n'</returns>
        public string GetCompanyFileUsersLoggedOn()
        {
            // The current company file id selects which file's sessions the cloud service reports.
            var backupRequestId = Context.GetCompanyFileId();
            return FilterLoggedOnUserNames(CloudFileClientService.GetCompanyFileUsersLoggedOn(backupRequestId));
        }

        /// <summary>
        /// Filters the list of logged on users (removes duplicates and system users)
        /// </summary>
        /// <param name="loggedOnUserNames">List of users names separated by newline 'n'</param>
        /// <returns>List of users names with no duplicates and no system users</returns>
        public string FilterLoggedOnUserNames(string loggedOnUserNames)
        {
            // No users logged on return
            if (string.IsNullOrEmpty(loggedOnUserNames))
            {
                // Null or empty input is returned unchanged, so the result may be null.
                return loggedOnUserNames;
            }

            // Split users and remove duplicates
            var userList = loggedOnUserNames.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            // Remove all system users. A stale session that has been abandoned can leave a user that is logged on believing they are blocking
            userList.Remove(SYSTEMUSERNAME);
            // Example: "A\nB\nA\n(SYSTEM)\n" splits to A, B, A, (SYSTEM); Distinct leaves A, B,
            // (SYSTEM); the removal and join give "A\nB". Remove drops only the first match, which
            // is enough because Distinct left at most one. An input of only (SYSTEM) yields an
            // empty string.
            return String.Join("\n", userList.ToArray());
        }

        public void CancelAction(EntityInfo eInfo, PercentCompleteEventHandler percentComplete)
        {
            var backupManager = Context.BackupManager;

            // Parameters must be non-null and hold a Guid request id at index 7, the same position
            // PerformAction reads.
            var requestId = (Guid) (eInfo.Parameters[7]);

            if (percentComplete != null) {
                backupManager.PercentComplete += percentComplete;
            }

            // The caller's handler stays attached while the cancel runs so any progress raised
            // during cancellation reaches it.
            backupManager.CancelBackup(requestId);

            if (percentComplete != null) {
                backupManager.PercentComplete -= percentComplete;
            }
        }

        #endregion

        #endregion
    }
}
