/*
 * Switches the local copy of an online company file between checked-in/out read-writable and
 * read-only, and marks a snapshot file read-only. Both toggles take one path: they read
 * credentials from the online file's cloud context, find the local path, and hide confirmation
 * windows. Then they close the online file, open and log into the local file, and hand its licence
 * service to an action before cleanup. The snapshot method acts on a file path through a provision
 * service instead.
 */
using System;
using VALNEVIK.Huxley.API.Core.Server;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.BusinessLayer.Framework.Utilities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using Huxley.Sync.Provision;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public class WritableCompanyFileHelper : IWritableCompanyFileHelper
    {
        private readonly IUIViewPresenter _uiViewPresenter;
        private readonly IUIApplication _uiApplication;
        private readonly IOnlineCompanyFileHelper _onlineCompanyFileHelper;
        /// <summary>
        /// Turns a local file path into connection information for OpenCompanyFile; the
        /// three-argument constructor fills it with
        /// DatabaseInformationHelper.GetDatabaseInformation, while the four-argument one lets a
        /// caller supply its own.
        /// </summary>
        readonly Func<string, IHuxleyConnectionInformation> _huxleyConnectionInformationFactory;

        public WritableCompanyFileHelper(IUIViewPresenter uiViewPresenter, IUIApplication uiApplication, IOnlineCompanyFileHelper onlineCompanyFileHelper)
            : this(uiViewPresenter, uiApplication, onlineCompanyFileHelper, DatabaseInformationHelper.GetDatabaseInformation)
        {
        }

        public WritableCompanyFileHelper(IUIViewPresenter uiViewPresenter, IUIApplication uiApplication, IOnlineCompanyFileHelper onlineCompanyFileHelper,
            Func<string, IHuxleyConnectionInformation> huxleyConnectionInformationFactory)
        {
            _uiViewPresenter = uiViewPresenter;
            _uiApplication = uiApplication;
            _onlineCompanyFileHelper = onlineCompanyFileHelper;
            _huxleyConnectionInformationFactory = huxleyConnectionInformationFactory;
        }
        

        public void MakeLocalFileCheckedInOutReadWritable(IUICompanyFile onlineCompanyFile)
        {
            ExecuteOnLocalLicenceService(onlineCompanyFile, licenceService => licenceService.MakeFileCheckedInOutReadWritable());
        }

        public void MakeLocalFileCheckedInOutReadOnly(IUICompanyFile onlineCompanyFile)
        {
            ExecuteOnLocalLicenceService(onlineCompanyFile, licenceService => licenceService.MakeFileCheckedInOutReadOnly());
        }

        /// <summary>
        /// This helper method opens the local version of the supplied online company file.
        /// Then executes the supplied action on the licence service then leaving the local file closed.
        /// </summary>
        /// <param name="onlineCompanyFile">The online company file object.</param>
        /// <param name="action">The action that will be supplied a local company file's licences service object.</param>
        private void ExecuteOnLocalLicenceService(IUICompanyFile onlineCompanyFile, Action<ILicenceService> action)
        {
            // The cast requires the business object to implement ICloudContext, or an
            // InvalidCastException is thrown before any window or file is touched. Credentials are
            // captured here, ahead of closing the online file below.
            ICloudContext cloudContext = (ICloudContext)onlineCompanyFile.BusinessObject;
            string username = cloudContext.CompanyFileUsername;
            string password = cloudContext.CompanyFilePassword;
            string loggedInMyUsername = cloudContext.LoggedInMyUsername;
            
            using (IUIContext uiContext = _uiViewPresenter.GetNewContext(UIViewType.CompanyFileOpenForLicenceVersionCheckService))
            {
                string onlineCompanyFileName = CompanyFileConstants.GetOnlineCompanyFileName(onlineCompanyFile.Id);
                // The path is looked up from a name built from the online file's Id; a null, empty
                // or whitespace result throws below while the online file is still open.
                string localFilePath = _onlineCompanyFileHelper.GetLocalFilePathForOnlineFile(uiContext, onlineCompanyFileName);
                
                //check if there is a local version of the myox
                if (string.IsNullOrWhiteSpace(localFilePath))
                {
                    throw new InvalidOperationException("Local File Does Not Exist.");
                }

                //Close all open (environment message confirmation) windows so they do not lock the file
                _uiViewPresenter.HideConfirmationMessageOnOpenWindows();

                //Close the myx
                onlineCompanyFile.Close(false);

                //Open the local version of the myox 
                IUICompanyFile localCompanyFile = OpenCompanyFile(localFilePath);
                // Cleanup runs on the local file whether login fails, the action throws, or all
                // succeeds; any exception still propagates, and the online file closed above is
                // not reopened here.
                try
                {
                    // A non-blank company-file username logs in with username and password; when
                    // it is empty or whitespace, only the logged-in My username is passed. Either
                    // failed login throws.
                    if (!string.IsNullOrWhiteSpace(username))
                    {
                        //log in using the online (cloud) users credentials.
                        if (!localCompanyFile.Login(username, password))
                        {
                            throw new InvalidOperationException("Failed to login to the local file.");
                        }
                    }
                    else
                    {
                        if (!localCompanyFile.Login(loggedInMyUsername))
                        {
                            throw new InvalidOperationException("Failed to login to the local file.");
                        }
                    }

                    // The licence service is created for the local file only after login succeeds,
                    // so the action runs against the logged-in local file.
                    action.Invoke(_uiApplication.CreateService<ILicenceService>(localCompanyFile));
                }
                finally
                {
                    localCompanyFile.Cleanup();
                }
            }
        }

        private IUICompanyFile OpenCompanyFile(string companyfileInfo)
        {
            // The factory gives connection information for the path, which creates a connection
            // that the application turns into a company file.
            IHuxleyConnectionInformation hci = _huxleyConnectionInformationFactory(companyfileInfo);
            var connection = hci.CreateConnection();
            return _uiApplication.GetCompanyFile(connection);
        }

        public void MakeSnapshotFileReadOnly(string myoxFile)
        {
            // Works on the file path directly, with no UI context, login or closing of other
            // files.
            MyoxSyncProvisionService provisionService = new MyoxSyncProvisionService(myoxFile);
            provisionService.MarkAsCheckedInOutReadOnly();
        }
    }
}
