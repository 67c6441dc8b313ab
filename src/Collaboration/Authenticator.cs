/*
 * Signs a user in to the cloud and fills the shared cloud context from the server's answer.
 * Authenticate stores the credentials on the context, creates the collab service, and asks it for
 * the logged-on user, passing the IDs of cloud files in the recent-files list. A null user means
 * sign-in failed. A user whose name differs from the one typed throws. Otherwise the user's ID,
 * name and missing or unavailable files are copied to the context, and the result then depends on
 * whether this client version is supported.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Helpers;
using VALNEVIK.Huxley.UI.API.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Params;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Utilities.Helpers;
using VALNEVIK.Huxley.UI.Utilities.Telemetry;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using DataContracts = VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.UI.Controllers.Collaboration
{
    internal class Authenticator
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly ICloudContext _cloudContext;
        private readonly IUIContext _context;
        private readonly IMRUManager _mruManager;
        /// <summary>
        /// Not readonly because a new service is created on every Authenticate call;
        /// GetLoggedOnUser relies on it being set first.
        /// </summary>
        private ICloudFileClientService _collabService;
        private readonly IClientVersionSupport _clientVersionSupport;

        public Authenticator(
            ICloudContext cloudContext, 
            IUIContext context, 
            IMRUManager mruManager,
            IClientVersionSupport clientVersionSupport)
        {
            _cloudContext = cloudContext;
            _context = context;
            _mruManager = mruManager;
            _clientVersionSupport = clientVersionSupport;
        }

        /// <summary>
        /// Returns false both when sign-in fails and when sign-in succeeds but the client version
        /// is rejected, so a false result does not mean the credentials were wrong.
        /// </summary>
        public bool Authenticate(string userName, string password, CompanyFileInformation companyFileInfo)
        {
            _cloudContext.MyUsername = userName;
            _cloudContext.MyPassword = password;
            // The credentials are written to the cloud context before the service is created and
            // queried, so keep this order.
            _collabService = _context.CreateCollabService<ICloudFileClientService>();

            var valnevikUser = GetLoggedOnUser(userName);
            if (valnevikUser == null)
            {
                return false;
            }

            // The comparison ignores case under the current culture, so typing "ADMIN" when the
            // server returns "admin" passes; any other difference aborts sign-in with an exception
            // instead of returning false.
            if (!string.Equals(userName, valnevikUser.Username, StringComparison.CurrentCultureIgnoreCase))
            {
                throw new ApplicationException($"Attempted to sign in as user '{userName}', but actually signed in as user '{valnevikUser.Username}'.");
            }

            SetCloudContext(valnevikUser);

            // The context is filled before this check, so an unsupported version still leaves the
            // user's details set here, although the version check itself signs the user out.
            return _clientVersionSupport.IsClientVersionSupported();
        }

        private void SetCloudContext(DataContracts.ValnevikUser valnevikUser)
        {
            _cloudContext.MyUserId = valnevikUser.UserIdentifier;
            // Files whose availability is neither Missing nor Unavailable appear in neither array.
            _cloudContext.MissingCompanyFiles =
                valnevikUser.CompanyFileAvailability
                    .Where(kvp => kvp.Value == CompanyFileAvailability.Missing)
                    .Select(kvp => kvp.Key)
                    .ToArray();
            _cloudContext.UnavailableCompanyFiles =
                valnevikUser.CompanyFileAvailability
                    .Where(kvp => kvp.Value == CompanyFileAvailability.Unavailable)
                    .Select(kvp => kvp.Key)
                    .ToArray();
            _cloudContext.LoggedInMyUsername = valnevikUser.Username;
        }

        private DataContracts.ValnevikUser GetLoggedOnUser(string username)
        {
            // Only recent entries whose file name marks them as cloud files contribute; their
            // cloud IDs are sent so the server can report availability for exactly those files.
            var productManagingCompanyFiles = _mruManager
                .GetList()
                .Where(cfi => CompanyFileConstants.IsCloudFile(cfi.CompanyFileName))
                .Select(cfi => cfi.GetCloudFileId().Value)
                .ToArray();

            var valnevikUser = _collabService.GetLoggedOnUser(productManagingCompanyFiles);

            if (valnevikUser == null)
            {
                Logger.Information($"Cloud sign-in failed. User = {username}");
                return null;
            }

            Logger.Information(
                "Cloud sign-in succeeded. User = {0} [{1}]. Company file availability: {2}",
                valnevikUser.Username,
                valnevikUser.UserIdentifier,
                string.Join(", ", valnevikUser.CompanyFileAvailability)
            );
            return valnevikUser;
        }
    }
}
