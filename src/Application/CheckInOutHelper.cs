/*
 * Decides whether check-out, check-in and undo-check-out actions apply to the open company file.
 * It combines local sync-link state from a sync link service created on demand with cloud
 * check-out details and the admin role. The cloud service and the admin-role answer are created or
 * fetched lazily and kept for the life of the instance. Network timeouts and communication
 * failures during the undo and check-in decision are logged and treated as unavailable.
 */
using System;
using System.ServiceModel;
using Huxley.Sync.Client;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public class CheckInOutHelper : ICheckInOutHelper
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IUICompanyFile _uiCompanyFile;
        private readonly IUIContext _uiContext;
        private ICloudFileClientService _cloudFileClientService;
        /// <summary>
        /// Created on first access, then reused for every later call.
        /// </summary>
        private ICloudFileClientService CloudFileClientService
        {
            get { return _cloudFileClientService ?? (_cloudFileClientService = _uiContext.CreateCollabService<ICloudFileClientService>()); }
        }

        /// <summary>
        /// Null until the first role query. After that, the answer fetched for the first id asked
        /// is returned for every later call, whatever id is passed.
        /// </summary>
        private bool? _hasAdminRole;
        private readonly ISyncFileOperations _syncFileOperations;
 

        public CheckInOutHelper(IUICompanyFile uiCompanyFile, IUIContext uiContext, ISyncFileOperations syncFileOperations = null)
        {
            _uiCompanyFile = uiCompanyFile;
            _uiContext = uiContext;
            // With no operations passed in, a default SyncFileOperations is used.
            _syncFileOperations = syncFileOperations ?? new SyncFileOperations();
        }

        private bool UserIsInAdminRole(Guid onlineCompanyFileId)
        {
            if (!_hasAdminRole.HasValue)
            {
                _hasAdminRole = CloudFileClientService.HasAdminRole(onlineCompanyFileId);
            }
            return _hasAdminRole.Value;
        }

        public CheckOutDetails GetCheckoutDetails(Guid onlineCompanyFileId)
        {
            try
            {
                return CloudFileClientService.GetCheckOutDetails(onlineCompanyFileId);
            }
            catch (Exception)
            {
                // Any failure from the cloud call is replaced by an application exception with a
                // fixed code, and the original exception is not passed on.
                throw new HuxleyApplicationException(ExceptionCodes.M21024_ERROR_COULD_NOT_RETRIEVE_CHECKEDIN_DETAILS);
            }
        }

        public bool IsCheckOutAvailable()
        {
            if (!_uiCompanyFile.IsOnlineFile || !_uiCompanyFile.Application.LoggedIntoCloud)
            {
                return false;
            }

            // This can only be reached for an online file while logged into the cloud, so the role
            // check always calls the cloud service here.
            return UserIsInAdminRole(_uiCompanyFile.Id) && !_uiCompanyFile.IsCheckedOutReadOnly;
        }

        public bool IsCheckOutEnabled()
        {
            return IsCheckOutAvailable(); 
        }

        public bool IsCheckInAvailable()
        {
            // Passing false means an admin cannot act on a check-out held by another user, so
            // check-in needs the user names to match.
            return CanDisplayCheckedOutFileMenuItems(false) && !_uiCompanyFile.IsCheckedOutReadOnly;
        }

        public bool IsCheckInEnabled()
        {
            if (!IsLocalFileCheckedOut(_uiCompanyFile.LibraryPath))
            {
                return false;
            }

            // The check-out test runs first because it also covers paths that are not sync files.
            return !_uiCompanyFile.IsReadOnly;
        }

        public bool IsLocalFileCheckedOut(string localFilePath)
        {
            var syncLinkCreationService = _uiContext.CreateService<ISyncLinkCreationService>(true);
            // The sync link lookup is skipped when the path is not taken to be a sync file.
            return _syncFileOperations.IsAssumedToBeSyncFile(localFilePath)
                   && syncLinkCreationService.IsCompanyFileCheckedOut(localFilePath);
        }

        public bool IsUndoCheckOutAvailable()
        {
            return CanDisplayCheckedOutFileMenuItems(true);
        }

        /// <summary>
        /// The checks run in order. A missing id means no. A local check-out seen while offline and
        /// on a local file means yes. A logged-in non-admin means no. A local check-out otherwise
        /// means yes. A local file with no local check-out means no. Otherwise the cloud check-out
        /// decides: a check-out by the same user means yes, and one held by another user means yes
        /// only when canOverideIfAdmin is set.
        /// </summary>
        private bool CanDisplayCheckedOutFileMenuItems(bool canOverideIfAdmin = true)
        {
            try
            {
                var syncLinkCreationService = _uiContext.CreateService<ISyncLinkCreationService>(true);
                var onlineCompanyFileId = GetCompanyFileId(syncLinkCreationService);
                if (onlineCompanyFileId == Guid.Empty)
                {
                    return false;
                }

                var isCheckedOut = syncLinkCreationService.GetOnlineCompanyFileCheckOutStatus(onlineCompanyFileId);
                if (isCheckedOut && !_uiCompanyFile.IsOnlineFile && !_uiCompanyFile.Application.LoggedIntoCloud)
                {
                    return true;
                }

                // When not logged in, the role is never queried, so this check is skipped.
                if (_uiCompanyFile.Application.LoggedIntoCloud && !UserIsInAdminRole(onlineCompanyFileId))
                {
                    return false;
                }

                if (isCheckedOut)
                {
                    return true;
                }

                if (!_uiCompanyFile.IsOnlineFile)
                {
                    return false;
                }

                var checkOutDetails = CloudFileClientService.GetCheckOutDetails(onlineCompanyFileId);

                if (!checkOutDetails.IsCheckedOut)
                {
                    return false;
                }
                // The comparison is exact and case-sensitive, and a missing checked-out user never
                // matches.
                var usersMatch = checkOutDetails.CheckedInOutUser != null && checkOutDetails.CheckedInOutUser.Equals(_uiCompanyFile.CurrentUser.UserName);
                // if the user is in the Admin role then they can overide checkout by someone else
                if (canOverideIfAdmin && !usersMatch)
                {
                    return true;
                }

                return usersMatch;
            }
            catch (TimeoutException ex)
            {
                Logger.ErrorException("Timeout when determining Undo Check Out menu item availability", ex);
                // Timeouts and communication failures both hide the menu item rather than passing
                // the error on.
                return false;
            }
            catch (CommunicationException ex)
            {
                Logger.ErrorException("CommunicationException when determining Undo Check Out menu item availability", ex);
                return false;
            }
        }

        private Guid GetCompanyFileId(ISyncLinkCreationService syncLinkCreationService)
        {
            if (_uiCompanyFile.IsOnlineFile)
            {
                return _uiCompanyFile.Id;
            }

            // Surrounding backslashes are trimmed before the path is used. For example, a path
            // written as "\\share\\file\\" becomes "share\\file".
            var localFilePath = _uiCompanyFile.LibraryPath.Trim('\\');
            
            if (_syncFileOperations.IsAssumedToBeSyncFile(localFilePath) && _syncFileOperations.SyncFileExists(localFilePath))
            {
                try
                {
                    // An ArgumentException from the lookup is swallowed, and the method falls
                    // through to Guid.Empty, which callers treat as "no linked online file".
                    return syncLinkCreationService.GetCompanyFileGuidForLocalFile(localFilePath);
                }
                catch (ArgumentException)
                {
                }
            }
            return Guid.Empty;
        }

        public void Dispose()
        {
            // Disposing this helper disposes the UI context it was given.
            _uiContext.Dispose();
        }
    }
}
