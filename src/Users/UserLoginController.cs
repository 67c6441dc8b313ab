/*
 * Logs a user into a company file and turns failures into LoginResult values. It also upgrades
 * company files in network, local and online modes, and creates or federates users linked to
 * Mydot. Launch settings are read by fixed index from EntInfo.Parameters and cached in fields on
 * first access. CreateNewUserForMydot later overwrites the cached user id. Login handles its own
 * exceptions, while the upgrade, user creation and federated paths share HandleLogin. HandleLogin
 * maps only backup or restoring faults and security exceptions, and rethrows every other fault.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.IdentityModel;
using VALNEVIK.Huxley.ServiceModel.TokenCache;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using System.Diagnostics;
using VALNEVIK.Huxley.API.ExceptionsHelper;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.Helpers.CompanyFileService;

namespace VALNEVIK.Huxley.UI.Controllers.Users
{
	public class UserLoginController : BaseControllerBusinessObject<IUserService, IUser, UIUser>
	{
		 /// <summary>
		 /// Declared with new to hide the base class logger, and static so every instance writes to
		 /// one logger.
		 /// </summary>
		 private new static ILogger _logger = LogManager.GetCurrentClassLogger();
		 private readonly IAuthenticationCache _authenticationCache;

		/// <summary>
		/// Positions in EntInfo.Parameters read by GetParameterValue. If the array has fewer
		/// entries than a position plus one, the matching property yields its type's default.
		/// </summary>
		private const int CompanyFileNameParamIndex = 0;
		private const int CompanyFileDisplayNameParamIndex = 1;
		private const int AutoLoginParamIndex = 2;
	    private const int UserIdParamIndex = 3;
        private const int IsInUpgradeContextParamIndex = 4;
        private const int ApplicationVersionParamIndex = 5;
		private const int SwitchUserParamIndex = 6;
        /// <summary>
        /// A null value means the parameter has not been read yet.
        /// </summary>
        private string _companyFileInfo;
        private string _companyFileDisplayName;
        /// <summary>
        /// These fields are nullable so that a cached false can be told apart from a value that has
        /// not been read yet.
        /// </summary>
        private bool? _autoLogin;
		private bool? _switchUser;
        private string _userId;
        private Version _applicationVersion;
        private bool? _isInUpgradeContext;
        private readonly IOnlineCompanyFileHelper _onlineCompanyFileHelper;
        private readonly IFileSystem _fileSystem;
        private static readonly Regex AssemblyVersionRegex = new Regex(@"Version=(?<VersionNumber>\d{1,}\.\d{1,}\.\d{1,}\.\d{1,})", RegexOptions.IgnoreCase);

        #region Constructor(s)

        /// <summary>
        /// Passes a null helper, which the innermost constructor replaces with a new
        /// OnlineCompanyFileHelper.
        /// </summary>
        public UserLoginController()
            : this(null)
        {
        }

        /// <summary>
        /// Uses the shared AuthenticationCache.Instance, so cache clearing on a failed cloud login
        /// affects that single instance.
        /// </summary>
        public UserLoginController(IOnlineCompanyFileHelper onlineCompanyFileHelper)
            : this(onlineCompanyFileHelper, AuthenticationCache.Instance)
        {
        }

        /// <summary>
        /// A null helper or file system is replaced with a default instance. The authentication
        /// cache is stored as given.
        /// </summary>
        internal UserLoginController(IOnlineCompanyFileHelper onlineCompanyFileHelper, IAuthenticationCache authenticationCache, IFileSystem fileSystem = null)
        {
            _onlineCompanyFileHelper = onlineCompanyFileHelper ?? new OnlineCompanyFileHelper();
            _authenticationCache = authenticationCache;
            _fileSystem = fileSystem ?? new FileSystem();
        }

        #endregion 

        #region Event Handlers

        public new IUserLoginContext Context
        {
            // The cast throws InvalidCastException if the base context does not implement
            // IUserLoginContext.
            get { return (IUserLoginContext) base.Context; }
        }

        #endregion

        #region Ent info parameters
		
	 	protected override IEnumerable<IUser> GetDataObjectList()
	 	{
            return ObjectService.GetAllUsers();
	 	}

        public string CompanyFileInfo
        {
            get
            {
                // Only a non-null result is cached. If the parameter is missing or is not a
                // string, the getter returns null and looks it up again on every access.
                return _companyFileInfo ?? (_companyFileInfo = GetParameterValue<string>(CompanyFileNameParamIndex));
            }
        }

        public string CompanyFileDisplayName
        {
            get
            {
                return _companyFileDisplayName ?? (_companyFileDisplayName = GetParameterValue<string>(CompanyFileDisplayNameParamIndex));
            }
        }

        public bool AutoLogin
        {
            get
            {
                // GetParameterValue returns a plain bool, so the field is always non-null after
                // the first read. A default false is therefore cached too, and the lookup happens
                // once.
                return (_autoLogin != null ? _autoLogin : (_autoLogin = GetParameterValue<bool>(AutoLoginParamIndex))).GetValueOrDefault();
            }
        }

		public bool SwitchUser
		{
			get
			{
				return (_switchUser != null ? _switchUser : (_switchUser = GetParameterValue<bool>(SwitchUserParamIndex))).GetValueOrDefault();
			}
		}

        public string UserId
        {
            get
            {
                return _userId ?? (_userId = GetParameterValue<string>(UserIdParamIndex));
            }
        }

        public Version ApplicationVersion
        {
            get
            {
                // Returns null when the parameter is absent. UpgradeOnlineCompanyFile reads Major
                // and Minor from this value, so that path needs the parameter to be supplied.
                return _applicationVersion ?? (_applicationVersion = GetParameterValue<Version>(ApplicationVersionParamIndex));
            }
        }

        public bool IsInUpgradeContext
        {
            get
            {
                return (_isInUpgradeContext != null ? _isInUpgradeContext : (_isInUpgradeContext = GetParameterValue<bool>(IsInUpgradeContextParamIndex))).GetValueOrDefault();
            }
        }

        /// <summary>
        /// Reads EntInfo.Parameters[index] only when it exists and is of type T. A missing array, a
        /// short array, a null element or an element of the wrong type all return default(T)
        /// instead of throwing.
        /// </summary>
        private T GetParameterValue<T>(int index)
        {
            // For example, with three parameters, index 3 (UserId) fails this check and the caller
            // gets null.
            if (EntInfo.Parameters != null && EntInfo.Parameters.Count() > index)
            {
                if (EntInfo.Parameters[index] is T)
                {
                    return (T) EntInfo.Parameters[index];
                }
            }
            return default(T);
        }

        #endregion

        #region Business Rules
        /// <summary>
        /// Two layers work together here. The inner catch cleans up after any failure and rethrows,
        /// and the outer clauses convert known failures into LoginResult values. The AccessDenied
        /// return inside the link branch leaves normally rather than by exception, so the inner
        /// cleanup does not run for it.
        /// </summary>
        public LoginResult Login(string userName, string password, IUICompanyFile companyDb, bool linkToMydot = false)
        {
            try
            {
                try
                {
                    if (linkToMydot)
                    {
                        string myUsername = null;
                        // Without a cloud context, myUsername stays null and is passed that way to
                        // LoginAndLinkMydot.
                        if (Context.CloudContext != null)
                        {
                            myUsername = Context.CloudContext.LoggedInMyUsername;
                        }

                        try
                        {
                            Context.LoginAndLinkMydot(userName, password, myUsername);
                        }
                        catch (HuxleySecurityException ex)
                        {
                            // We have to handle this exception here as the user hasn't logged in when calling Context.LoginAndLinkMydot,
                            // so we don't know if they have access to their company files yet
                            if (ex.ExceptionCode == ExceptionCodes.AccessDenied)
                            {
                                return LoginResult.UserDoesNotHaveAccessToCompanyFile;
                            }
                            throw;
                        }
                    }
                    else
                    {
                        Context.Login(userName, password);
                    }
                }
                catch
                {
                    // Any failure from either login path clears the company file before
                    // rethrowing. When the session is logged into the cloud, the security token
                    // caches and the company-file authentication cache are also reset.
                    Context.ClearCompanyFile();
                    if (Context.LoggedIntoCloud)
                    {
                        SecurityTokenCacheFactory.ReinitialiseTokenCaches();
                        _authenticationCache.ClearCompanyFileCache();
                    }
                    throw;
                }
                return LoginResult.LoginSuccessful;
            }
            catch (HuxleySecurityException ex) when (ex.ExceptionCode == ExceptionCodes.UserIsLocked)
            {
                return LoginResult.UserLocked;
            }
            catch (HuxleySecurityException ex) when (ex.ExceptionCode == ExceptionCodes.LoginOrPasswordIncorrect)
            {
                return LoginResult.UserOrPasswordIncorrect;
            }
            catch (HuxleySecurityException ex) when (ex.ExceptionCode == ExceptionCodes.UserNotKnown)
            {
                return LoginResult.UserOrPasswordIncorrect;
            }
            catch (FaultException ex)
            {
                _logger.WarningException(ex);
                // Fault code names are compared in order, and each known name becomes its own
                // result. A fault whose name matches none of them is rethrown after being logged
                // as a warning.
                if (ex.Code.Name == FaultCodes.CompanyFileNotFound)
                {
                    return LoginResult.CompanyFileNotFound;
                }

                if (ex.Code.Name == FaultCodes.MyValnevikAuthenticationFailed)
                {
                    return LoginResult.FailedToAuthenticateUserWithMyValnevik;
                }

                if (ex.Code.Name == FaultCodes.CompanyFileNotAvailableToUser)
                {
                    return LoginResult.CompanyFileNotAvailableToUser;
                }

                if (ex.Code.Name == FaultCodes.CompanyFileIsRestoring)
                {
                    return LoginResult.CompanyFileRestoring;
                }

                if (ex.Code.Name == FaultCodes.CompanyFileInBackup)
                {
                    return LoginResult.CompanyFileInBackup;
                }

                // Company File is being upgraded
                if (ex.Code.Name == FaultCodes.CompanyFileIsUpgrading)
                {
                    return LoginResult.CompanyFileIsUpgrading;
                }

                // Company file is locked because of an ongoing maintenance operation
                if (ex.Code.Name ==FaultCodes.CompanyFileIsInMaintenance)
                {
                    return LoginResult.CompanyFileIsMaintenance;
                }

                if (ex.Code.Name == FaultCodes.DataCenterOffline)
                {
                    return LoginResult.AzureDataCenterOffline;
                }
                throw;
            }
            catch (FileLoadException ex)
            {
                _logger.WarningException(ex);
                if (IsVersionMismatch(GetType().Assembly.FullName, ex.FileName))
                {
                    return LoginResult.ApplicationTooOld;
                }
                else
                {
                    throw;
                }
            }
            catch (MessageSecurityException ex)
            {
                _logger.WarningException(ex);
                // Only this specific receiver message inside a FaultException is wrapped with
                // binding guidance. Any other MessageSecurityException is rethrown unchanged.
                if (ex.InnerException is FaultException && ex.InnerException.Message.StartsWith("The message with Action '' cannot be processed at the receiver, due to a ContractFilter mismatch at the EndpointDispatcher"))
                {
                    throw new ApplicationException("The client and server bindings appear to be mismatched. Ensure that \"UseBasicHttpBinding\" is set to \"false\" in both Huxley.Applicatation\\app.config and Huxley.Services.Web\\web.config", ex);
                }
                throw;
            }
            catch (CommunicationException ex)
            {
                _logger.WarningException(ex);
                return LoginResult.CommunicationException;
            }
            catch (TimeoutException ex)
            {
                _logger.WarningException(ex);
                return LoginResult.Timeout;
            }
        }

		public bool IsValidUser(string userName)
		{
			// The match uses == on strings, so it is exact and case-sensitive.
			return DataList.Any(user => user.UserName == userName);
		}

		/// <summary>
		/// Returns the Id of the first user whose name matches exactly, or -1 when none matches.
		/// </summary>
		public int GetIDForUser(string userName)
		{
			foreach (var user in DataList.Where(user => user.UserName == userName))
			{
				return user.Id;
			}
			return -1;
		}
        /// <summary>
        /// Returns false when either input is blank or either string has no matching version text,
        /// so a FileLoadException without version text is rethrown by Login. Only the first match
        /// in each string is compared.
        /// </summary>
        private static bool IsVersionMismatch(string assemblyName, string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(assemblyName) || string.IsNullOrWhiteSpace(errorMessage))
            {
                return false;
            }

            string clientVersionNumber = AssemblyVersionRegex.Match(assemblyName).Groups["VersionNumber"].Value;
            string serverVersionNumber = AssemblyVersionRegex.Match(errorMessage).Groups["VersionNumber"].Value;

            if (String.IsNullOrWhiteSpace(clientVersionNumber) || String.IsNullOrWhiteSpace(serverVersionNumber))
            {
                return false;
            }
            return clientVersionNumber != serverVersionNumber;
        }

        public ICloudCompanyFileService CreateNewCloudCompanyFileService()
        {
            return Context.CreateService<ICloudCompanyFileService>(false);
        }

        public ICloudFileClientService CreateNewCloudFileClientService()
        {
            return Context.CreateCollabService<ICloudFileClientService>();
        }

        /// <summary>
        /// Throws NotSupportedException for any path that is not in network mode. Otherwise it
        /// returns a result and logs the elapsed time whatever the outcome.
        /// </summary>
        public LoginResult UpgradeNetworkModeCompanyFile(string companyFilePath, string userName, string password)
        {
            if (!CompanyFileConstants.IsNetworkModeFile(companyFilePath))
            {
                throw new NotSupportedException("file must be a network mode company file");
            }

            var stopwatch = Stopwatch.StartNew();
            _logger.Information("Company File: company file upgrade started. Mode=Network");

            string filePath;
            LoginResult result;
            string serverName;
            int portNumber;
            FormattingUtility.TokeniseServerNetworkPath(companyFilePath, out serverName, out portNumber, out filePath);

            // All three tokens must be present and the port must be non-zero. Otherwise the result
            // is CompanyFileNotFound and the server is never contacted.
            if (serverName != null && portNumber != 0 && filePath != null)
            {
                var libService = Context.CreateLibraryService(serverName, portNumber);

                result = HandleLogin(() =>
                {
                    // Library exceptions go through LibraryAccessExceptionsHelper first, and
                    // whatever it throws is then mapped by HandleLogin.
                    LibraryAccessExceptionsHelper.HandleLibraryException(() => { libService.UpgradeCompanyFile(filePath, userName, password); });
                    return LoginResult.LoginSuccessful;
                });
            }
            else
            {
                result = LoginResult.CompanyFileNotFound;
            }

            _logger.Information("Company File: company file upgrade completed. Mode=Network, Result={0}, DurationMs={1}", result, stopwatch.ElapsedMilliseconds);
            return result;
        }

        /// <summary>
        /// Works like the network upgrade, but it calls the in-process company file service instead
        /// of a remote library service.
        /// </summary>
        public LoginResult UpgradeLocalAccessModeCompanyFile(string companyFilePath, string userName, string password)
        {
            if (!CompanyFileConstants.IsLocalAccessModeFile(companyFilePath))
            {
                throw new NotSupportedException("file must be a local (inproc) mode company file");
            }

            var stopwatch = Stopwatch.StartNew();
            _logger.Information("Company File: company file upgrade started. Mode=Local");

            LoginResult result;
            // The path must be rooted and must exist. For example, a relative path such as
            // "data\\file" gives CompanyFileNotFound even if that file exists.
            if (FileSystem.IsPathRooted(companyFilePath) && FileSystem.Exist(companyFilePath))
            {
                result = HandleLogin(() =>
                {
                    var fileService = Context.CreateService<ICompanyFileServiceHelper>(false);
                    fileService.UpgradeCompanyFile(companyFilePath, userName, password);
                    return LoginResult.LoginSuccessful;
                });
            }
            else
            {
                result = LoginResult.CompanyFileNotFound;
            }

            _logger.Information("Company File: company file upgrade completed. Mode=Local, Result={0}, DurationMs={1}", result, stopwatch.ElapsedMilliseconds);
            return result;
        }

        /// <summary>
        /// CantOpenFileInUse is reported as CompanyFileNotFound, and both credential codes become
        /// UserOrPasswordIncorrect. Any code not listed maps to Unknown.
        /// </summary>
        private static LoginResult GetResultFromSecurityException(HuxleySecurityException hse)
        {
            switch (hse.ExceptionCode)
            {
                case ExceptionCodes.LoginOrPasswordIncorrect:
                    return LoginResult.UserOrPasswordIncorrect;
                case ExceptionCodes.UserIsLocked:
                    return LoginResult.UserLocked;
                case ExceptionCodes.CompanyFileLockedByVersionMismatch:
                    return LoginResult.CompanyFileLockedByVersionMismatch;
                case ExceptionCodes.CantOpenFileInUse:
                    return LoginResult.CompanyFileNotFound;
                case ExceptionCodes.UserNotKnown:
                    return LoginResult.UserOrPasswordIncorrect;
                default:
                    return LoginResult.Unknown;
            }
        }
		/// <summary>
		/// Exposes the injected helper and file system to derived classes. The local upgrade path
		/// reads its file checks through the FileSystem property.
		/// </summary>
		protected IOnlineCompanyFileHelper OnlineCompanyFileHelper => _onlineCompanyFileHelper;
        protected IFileSystem FileSystem => _fileSystem;

        /// <summary>
        /// Returns nothing and throws NotSupportedException for paths that are not cloud files. The
        /// target version comes from the ApplicationVersion launch parameter. Any failure is logged
        /// as an error and rethrown.
        /// </summary>
        public void UpgradeOnlineCompanyFile(ICloudCompanyFileService service, string companyFilePath, string userName, string password)
        {
            if (!CompanyFileConstants.IsCloudFile(companyFilePath))
            {
                throw new NotSupportedException("file must be a Cloud company file");
            }

            var companyFileId = OnlineCompanyFileHelper.ExtractCompanyFileId(companyFilePath);
            var stopwatch = Stopwatch.StartNew();
            _logger.Information("Company File: company file upgrade started. Mode=Online, CompanyFileId={0}, TargetVersion={1}.{2}", companyFileId, ApplicationVersion.Major, ApplicationVersion.Minor);

            // The upgrade step will be sent to the background bw queue
            // to complete after this in the background.
            try
            {
                service.UpgradeDatabase(companyFileId, userName, password, ApplicationVersion.Major, ApplicationVersion.Minor);
                // "Completed" with Result=Enqueued means the request was accepted, not that the
                // database has been upgraded.
                _logger.Information("Company File: company file upgrade completed. Mode=Online, Result=Enqueued, CompanyFileId={0}, DurationMs={1}", companyFileId, stopwatch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                _logger.ErrorException($"Company File: company file upgrade completed. Mode=Online, Result=Failed, CompanyFileId={companyFileId}, DurationMs={stopwatch.ElapsedMilliseconds}", ex);
                throw;
            }
        }

        /// <summary>
        /// Validation failures become UserAccountCreationFailed, and other outcomes are mapped by
        /// HandleLogin. On success the new company-file user id replaces the cached UserId, so
        /// later reads return it instead of the launch parameter.
        /// </summary>
        public LoginResult CreateNewUserForMydot(string username, string password)
        {
            try
            {
                return HandleLogin(()=>
                {
                    string myUsername = null;
                    // The logged-in Mydot username is passed only for online files that have a
                    // cloud context, and null otherwise.
                    if (Context.CloudContext != null && Context.IsOnlineFile)
                    {
                        myUsername = Context.CloudContext.LoggedInMyUsername;
                    }

                    var companyFileUserId = Context.CreateNewUserForMydot(username, password, myUsername);
                    _userId = companyFileUserId;

                    return LoginResult.UserCreatedSuccessfully;
                });
            }
            catch (HuxleyValidationException)
            {
                return LoginResult.UserAccountCreationFailed;
            }
        }

        /// <summary>
        /// Only the backup and restoring fault codes become results, and every other FaultException
        /// is rethrown. Every HuxleySecurityException is mapped through
        /// GetResultFromSecurityException. Unlike Login, this wrapper does not clear the company
        /// file or any caches on failure.
        /// </summary>
        private static LoginResult HandleLogin(Func<LoginResult> tryLogin)
        {
            try
            {
                return tryLogin();
            }
            catch (FaultException ex)
            {
                if (ex.Code.Name == FaultCodes.CompanyFileInBackup)
                {
                    return LoginResult.CompanyFileInBackup;
                }

                if (ex.Code.Name == FaultCodes.CompanyFileIsRestoring)
                {
                    return LoginResult.CompanyFileRestoring;
                }

                throw;
            }
            catch (HuxleySecurityException ex)
            {
                return GetResultFromSecurityException(ex);
            }
        }

        /// <summary>
        /// Reads Context.CloudContext without a null check, so the cloud context must already
        /// exist. A false result from LoginAsMydotUsername is reported as Unknown.
        /// </summary>
        public LoginResult TryFederatedLogin()
        {
            return HandleLogin(() =>
            {
                if (!Context.LoginAsMydotUsername(Context.CloudContext.LoggedInMyUsername))
                {
                    return LoginResult.Unknown;
                }

                return LoginResult.LoginSuccessful;
            });
        }

        #endregion
    }
}
