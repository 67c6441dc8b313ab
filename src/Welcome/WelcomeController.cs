using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Welcome
{
    /// <summary>
    /// Controller for the welcome screen; EntInfo.Parameters carries the MRU manager at index 0 and
    /// the application at index 1.
    /// </summary>
    public class WelcomeController : BaseController
    {
        public WelcomeController(){ }

        /// <summary>
        /// Lets a caller supply the library path helper instead of leaving it unset.
        /// </summary>
        internal WelcomeController(IMyLocalLibraryPathHelper helper)
        {
            _libraryPathHelper = helper;
        }

        private IMyLocalLibraryPathHelper _libraryPathHelper;

        private IMRUManager _mruManager { get; set; }
        /// <summary>
        /// Cached after the first successful read of Parameters[0]; stays null, and is re-checked
        /// on every access, while that slot is missing or holds another type.
        /// </summary>
        public IMRUManager MRUManager
        {
            get
            {
                if (_mruManager != null)
                    return _mruManager;
                if (EntInfo.Parameters != null && EntInfo.Parameters.Any())
                {
                    if (EntInfo.Parameters[0] is IMRUManager)
                    {
                        this._mruManager = (IMRUManager)EntInfo.Parameters[0];
                        return _mruManager;
                    }
                }
                return _mruManager;
            }
        }

        /// <summary>
        /// Not cached; returns null when fewer than two parameters are supplied or the second is
        /// not an IUIApplication.
        /// </summary>
        public IUIApplication Application
        {
            get
            {
                if (EntInfo.Parameters != null && EntInfo.Parameters.Length > 1)
                {
                    IUIApplication application = EntInfo.Parameters[1] as IUIApplication;
                    if (application != null)
                    {
                        return application;
                    }

                }
                return null;
            }
        }


        #region MostRecentlyUsedFileList

        private List<CompanyFileInformationDisplay> _mostRecentlyUsedFileList { get; set; }
        /// <summary>
        /// Built once from the MRU manager and then reused, so later changes to the manager's list
        /// only show up through Remove. Local library files are left out of the welcome list.
        /// </summary>
        public List<CompanyFileInformationDisplay> MostRecentlyUsedFileList
        {
            get
            {
                if (_mostRecentlyUsedFileList != null)
                    return _mostRecentlyUsedFileList;
                _mostRecentlyUsedFileList = new List<CompanyFileInformationDisplay>();
                // Throws if MRUManager is null, which happens when no IMRUManager was passed in
                // Parameters[0].
                foreach (CompanyFileInformation file in MRUManager.GetList())
                {
                    if (CompanyFileConstants.IsLocalLibraryFile(file.CompanyFileName))
                        continue;
                    _mostRecentlyUsedFileList.Add(new CompanyFileInformationDisplay(file));
                }
                return _mostRecentlyUsedFileList;
            }
        }

        /// <summary>
        /// Items not in the displayed list, or with no matching name in the manager, are ignored.
        /// The manager entry is removed first so the two lists stay in step.
        /// </summary>
        public void Remove(CompanyFileInformationDisplay item)
        {
            if (MostRecentlyUsedFileList.Contains(item))
            {
                CompanyFileInformation file =
                    MRUManager.GetList().FirstOrDefault(
                        x => x.CompanyFileName == item.CompanyFileName);
                if (file != null)
                {
                    MRUManager.Remove(file);
                    MostRecentlyUsedFileList.Remove(item);
                }
            }
        }

        #endregion


        /// <summary>
        /// Checks if it is Cloud file and is a ReadOnly file
        /// </summary>
        /// <param name="companyFileInfo">Cloud file item to check</param>
        /// <returns>Returns true if cloud file is a read only file</returns>
        private bool IsCloudFileReadOnly(CompanyFileInformation companyFileInfo)
        {
            bool isCloudFileReadOnly = false;
            if (CompanyFileConstants.IsCloudFile(companyFileInfo.CompanyFileName))
            {
                Guid companyFileId;
                // Whatever follows the "CLOUD:" prefix must parse as a Guid, otherwise the Guid
                // constructor throws.
                companyFileId = new Guid(companyFileInfo.CompanyFileName.Substring(CompanyFileConstants.CloudFilePrefix.Length));
                // Makes a service call that lists every company file each time this runs; an
                // unknown id counts as not read-only.
                CloudFileDisplayInfo currentCloudFile = Context.CreateCollabService<ICloudFileClientService>().ListCompanyFiles().FirstOrDefault(p => p.Id == companyFileId);
                if (currentCloudFile != null)
                    isCloudFileReadOnly = currentCloudFile.IsReadOnly;
            }
            return isCloudFileReadOnly;
        }

        /// <summary>
        /// Checks if it is Cloud file and has an existing linked file in Online File Link
        /// </summary>        
        /// <param name="companyInfo">Cloud file to check</param>
        /// <returns>Always returns false</returns>
        private bool IsFileExistInOnlineFileLink(CompanyFileInformation companyInfo)
        {
            return false;
        }

        /// <summary>
        /// For Cloud Files (Read Only properties are only Cloud specific),
        /// if we are logged in to the cloud and the file is cloud linked then we shouldn't display read only message
        /// </summary>
        /// <param name="companyFileInfo">Cloud file information to check</param>
        /// <returns>Returns Open Selected Company file if logged in and linkedfile, else display read only text</returns>
        public string DisplayReadOnlyText(CompanyFileInformation companyFileInfo)
        {
            string text = Languages.Welcome_OpenSelectedCompanyFile;
            if (companyFileInfo != null
                && CompanyFileConstants.IsCloudFile(companyFileInfo.CompanyFileName)
                && Context.LoggedIntoCloud)
            {
                if (!IsFileExistInOnlineFileLink(companyFileInfo))
                {
                    if (IsCloudFileReadOnly(companyFileInfo))
                    {
                        text = Languages.Welcome_OpenReadOnlyCopy;
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Checks if a cloud service failed to authenticate
        /// </summary>
        /// <param name="exception">The cloud exception to check</param>
        /// <returns>Returns true if the accessdenied/authentication failed error message is thrown</returns>
        public bool IsAuthenticationFailure(FaultException exception)
        {
            return exception != null &&
                    exception.Code.Name == "Sender" &&
                    exception.Code.SubCode != null &&
                    exception.Code.SubCode.Name == "FailedAuthentication";
        }
        

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // Subscribed here and removed in Cleanup, so the context does not keep a closed
            // controller alive.
            Context.OnDecoratorFaulting += Context_OnDecoratorFaulting;
        }

        void Context_OnDecoratorFaulting(object sender, DecoratorFaultingArgs e)
        {
            //do not force close the form and continue showing welcome screen
            e.FaultArgs.ForceCloseFormOnAbort = false;
        }
        protected override void Cleanup()
        {
            Context.OnDecoratorFaulting -= Context_OnDecoratorFaulting;
            base.Cleanup();
        }

        public string ProductAndVersionDescription
        {
            // Throws if Application is null, meaning fewer than two parameters were supplied.
            get { return string.Format(Languages.Welcome_ProductName, Application.VersionDescription); }
        }

        public bool IsUploadOnlineEnabled
        {
            get { return true; }
        }
    }
}
