/*
 * Drives the new company file setup assistant. It builds a default settings record, fills in
 * financial-year values that depend on the compliance region, lists industry types and products,
 * and checks whether a local or networked database file already exists. For cloud files, a
 * BackgroundWorker asks the collaboration service whether the serial number may create online
 * files, and the cloud company file service then creates the file. The saved settings are kept in
 * a static field, so every instance shares them. OnAfterInitializedController must run before
 * CreateCloudCompanyFile, because it creates the service that method uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.BusinessLayer.Framework.Core;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using AccountFacades = VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using Telemetry = VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;

namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    /// <summary>
    /// Binds the service helper and settings types to the generic base controller; DataRecord,
    /// ObjectService and Context are not declared in this class and come from that base.
    /// </summary>
    public class NewCompanyFileController :
        BaseControllerBusinessObject
            <INewCompanyFileServiceHelper, INewCompanyFileSettings, INewCompanyFileSettings,
                UINewCompanyFileSettingsList, UINewCompanyFileSettings>
    {
        #region Fields
        /// <summary>
        /// Assigned only in OnAfterInitializedController, so it is null until the base has
        /// initialized the controller.
        /// </summary>
        private ICloudCompanyFileService _cloudCompanyFileService;
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Null until Products is first read; InitializeProductList then builds and caches it.
        /// </summary>
        private Dictionary<ProductCode, string> _productList;
        private Telemetry.ITelemetryTracker _telemetryTracker;
        private IFileSystem _fileSystem;
        // variable to track setupAssitant model
        private static INewCompanyFileSettings _createdCompanyFile;
        private Authorisation.IIdamAuthenticator _idamAuthenticator;
        /// <summary>
        /// Worker for the latest serial-number check; each call to
        /// CheckOnlineEntitlementsForSerialNumber replaces it, and only Cleanup sets it back to
        /// null.
        /// </summary>
        private BackgroundWorker _backgroundThread;
        #endregion

        #region Properties

        /// <summary>
        /// This property will cache and return an <see cref="VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TelemetryTracker" />
        /// </summary>
        public Telemetry.ITelemetryTracker TelemetryTracker
        {
            // Created once, on first access, from the cloud context version and the telemetry flag
            // read at that moment; later config changes do not reach the cached tracker.
            get { return _telemetryTracker ?? (_telemetryTracker = new Telemetry.TelemetryTracker(Context.CloudContext.HuxleyVersion, Context.Config.IsTelemetryEnabled)); }
        }

        public string TrackAuthenticationEventType
        {
            // Turns the current login state into an event name: "Login" when logged into the
            // cloud, otherwise "Logout".
            get { return IsLoggedIntoTheCloud ? "Login" : "Logout"; }
        }

        private IFileSystem FileSystem
        {
            // Uses the file system passed to the constructor when there is one; otherwise a real
            // FileSystem is created on first use.
            get { return this._fileSystem ?? (this._fileSystem = new FileSystem()); }
        }

        public INewCompanyFileSettings CreatedCompanyFile
        {
            get { return _createdCompanyFile; }

            set { _createdCompanyFile = value; }
        }

        private Authorisation.IIdamAuthenticator IdamAuthenticator
        {
            get
            {
                // Created lazily with the shared IdamClient instance and this controller's
                // context, unless the constructor supplied one.
                return this._idamAuthenticator ??
                       (this._idamAuthenticator = new Authorisation.IdamAuthenticator(
                           Huxley.Utilities.IdamClient.Instance,
                           Context));
            }
        }

        public new INewCompanyFileContext Context
        {
            // Casts the base context, so a context that does not implement INewCompanyFileContext
            // throws InvalidCastException on access.
            get { return (INewCompanyFileContext)base.Context; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Passes nulls down the chain, so the lazy FileSystem and IdamAuthenticator properties
        /// build real implementations.
        /// </summary>
        public NewCompanyFileController() : this(null) {}

        public NewCompanyFileController(IFileSystem fileSystem)
            : this(fileSystem, null)
        {}

        internal NewCompanyFileController(IFileSystem fileSystem, //for unit test convenience constructor
                                          Authorisation.IIdamAuthenticator idamAuthenticator)
        {
            // Both values may be null; the lazy properties fill them in on first use.
            _fileSystem = fileSystem;
            _idamAuthenticator = idamAuthenticator;
        }
        #endregion

        #region Overrides

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            _cloudCompanyFileService = Context.CreateService<ICloudCompanyFileService>(false);
        }

        public override IUIProductProfile ProductProfile
        {
            get
            {
                // While a record exists, the profile follows the record's current country and
                // product code; before that it falls back to the base profile.
                if (DataRecord != null)
                {
                    var profile = new Model.Facades.Common.UIProductProfile(
                        new ProductProfile(DataRecord.Country, (ProductCode)DataRecord.ProductCode, false));
                    return profile;
                }
                return base.ProductProfile;
            }
        }

        public override INewCompanyFileSettings GetNewItem()
        {
            // Defaults are today's client year and date, product code 0 (no product), 13
            // accounting periods and a local file.
            INewCompanyFileSettings newCompanyFileSettings = ObjectService.GetNewCompanyFileSettings();
            newCompanyFileSettings.CurrentFinancialYear = (short)DateUtility.TodayForClient().Year;
            newCompanyFileSettings.ConversionMonth = DateUtility.TodayForClient();
            newCompanyFileSettings.ProductCode = 0;
            newCompanyFileSettings.AccountingPeriod = 13;
            newCompanyFileSettings.FileLocation = CompanyFileLocation.Local;

            return newCompanyFileSettings;
        }

        public void UpdateComplianceRegionDependentData(UINewCompanyFileSettings dataRecord = null)
        {
            // Falls back to the controller's DataRecord, and returns without change when both are
            // null.
            var uiNewCompanyFileSettings = dataRecord ?? DataRecord;
            if (uiNewCompanyFileSettings == null)
                return;

            switch (uiNewCompanyFileSettings.Country)
            {
                case ComplianceRegion.Australia:
                    uiNewCompanyFileSettings.LastFinancialMonth = 6;
                    uiNewCompanyFileSettings.MonthToConvert = 7;
                    break;
                case ComplianceRegion.NewZealand:
                    uiNewCompanyFileSettings.LastFinancialMonth = 3;
                    uiNewCompanyFileSettings.MonthToConvert = 4;
                    break;
                default:
                    uiNewCompanyFileSettings.LastFinancialMonth = 12;
                    uiNewCompanyFileSettings.MonthToConvert = 12;
                    break;
            }
            // The year rolls forward once the current month is past the region's last financial
            // month. Australia in month 8: 8 > 6, so the year becomes the current year plus one.
            // In month 6 it stays the current year. The default region's month 12 is never
            // exceeded, so it keeps the calendar year.
            uiNewCompanyFileSettings.CurrentFinancialYear = (short)DateUtility.NowForClient().Year;
            if (DateUtility.NowForClient().Month > uiNewCompanyFileSettings.LastFinancialMonth)
                uiNewCompanyFileSettings.CurrentFinancialYear++;
        }

        protected override void OnAfterDataRecordCreated(UINewCompanyFileSettings dataRecord)
        {
            // Overrides the GetNewItem defaults for a new record: provided account list, cloud
            // file location, account list type 1 and no product.
            dataRecord.UseProvidedAccountList = true;
            UpdateComplianceRegionDependentData(dataRecord);
            dataRecord.FileLocation = CompanyFileLocation.ValneVik;
            dataRecord.AccountsListType = 1;
            dataRecord.ProductCode = 0; // none is the default
        }

        protected override object SaveChangesPerformSave(object objectToSave)
        {
            // Saving only records the settings in the shared static field. An object that is not
            // INewCompanyFileSettings stores and returns null.
            CreatedCompanyFile = objectToSave as INewCompanyFileSettings;
            return CreatedCompanyFile;
        }

        #endregion

        #region Public methods

        public IEnumerable<KeyValuePair<int, string>> GetIndustryTypeList()
        {
            // With no country chosen there is no product profile to query, so an empty list is
            // returned without calling the service.
            if (DataRecord.Country == ComplianceRegion.Unknown)
            {
                return Enumerable.Empty<KeyValuePair<int, string>>();
            }

            var industryTypes = new List<KeyValuePair<int, string>>();
            // The AccountantImport and BuildYourOwn entries are left out; they are chosen through
            // SetAccountantImportAccountList and SetBuildYourOwnAccountList instead.
            IEnumerable<XElement> elements = ObjectService.GetAccountTypeList(GetCurrentProductProfile())
                .Where(n => n.Attribute("name").Value != "AccountantImport" &&
                            n.Attribute("name").Value != "BuildYourOwn")
                .ToList();
            foreach (var node in elements)
            {
                // Throws if an element lacks an id or name attribute or its id is not an integer.
                int id = int.Parse(node.Attribute("id").Value);
                string name = node.Attribute("name").Value;
                industryTypes.Add(new KeyValuePair<int, string>(id, name));
            }
            // Sorts by display name with the culture-sensitive string comparison.
            industryTypes.Sort((firstPair, nextPair) => firstPair.Value.CompareTo(nextPair.Value));
            return industryTypes;
        }

        public AccountFacades.UIAccountList GetAccountList()
        {
            var accounts = ObjectService.GetAccountsList(DataRecord.BusinessObject);
            // A null service result stays null instead of becoming an empty wrapper.
            return accounts == null ? null : new AccountFacades.UIAccountList(accounts);
        }

        public IEnumerable<IAccount> GetBusinessObjectAccountList()
        {
            return ObjectService.GetAccountsList(DataRecord.BusinessObject);
        }

        public void SetDefaultAccountList()
        {
            // Type 1 is the same default that OnAfterDataRecordCreated sets.
            DataRecord.AccountsListType = 1;
        }
        private IProductProfile GetCurrentProductProfile()
        {
            return new ProductProfile(DataRecord.Country, (ProductCode)DataRecord.ProductCode, false);
        }

        public void SetBuildYourOwnAccountList()
        {
            DataRecord.AccountsListType = ObjectService.GetBuildYourOwnAccountType(GetCurrentProductProfile());
        }

        public void SetAccountantImportAccountList()
        {
            DataRecord.AccountsListType = ObjectService.GetAccountantImportAccountType(GetCurrentProductProfile());
        }

        public bool CompanyFileExists()
        {
            // Only the Local location is checked; every other location returns false.
            // IsLocalFileLocation selects between a disk check and a library service on the named
            // server and port.
            if (DataRecord.FileLocation == CompanyFileLocation.Local)
            {
                if (DataRecord.IsLocalFileLocation)
                {
                    //local
                    return FileSystem.Exist(DataRecord.BusinessObject.DatabaseFileName);
                }
                //networked
                var library = Context.CreateLibraryService(DataRecord.ServerName, DataRecord.ServerLocatorPort);
                return library.FileExists(DataRecord.BusinessObject.DatabaseFileName);
            }
            return false;
        }

        public IEnumerable<IValidationResult> ValidateProperty(string property)
        {
            return ObjectService.Validate(DataRecord.BusinessObject, property);
        }

        /// <summary>
        /// Setup the UIModel once the Entity is retrieved from the Service Layer.
        /// Recommended for mapping entity custom and composite types to UI Model.
        /// </summary>
        /// <param name="entity">the retrieved entity.</param>
        protected override void SetupUIModel(IUIObject entity)
        {
            // Hooks the entity's name-change event so the database name can be adjusted as the
            // user types.
            base.SetupUIModel(entity);

            // Since we use validatable UINewCompanyFileSettings, we can handle this event in the controller.
            ((UINewCompanyFileSettings)entity).CompanyNameChanged += newCompanyFileSettings_CompanyNameChanged;
        }

        private void newCompanyFileSettings_CompanyNameChanged(CompanyNameChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Source))
            {
                return;
            }

            // The pattern is not anchored, so it matches any name that contains a letter anywhere.
            // "1abc" qualifies, while "123" does not.
            if (Regex.IsMatch(e.Source, @"[a-zA-Z]{1}[a-zA-Z_]{0,122}"))
            {
                if (ObjectService.IsDatabaseNameReservedWord(e.Source))
                {
                    // A reserved name gets a leading underscore in the database name, leaving the
                    // company name itself unchanged.
                    DataRecord.DatabaseName = "_" + e.Source;
                }
            }
        }

        public List<IUIValidationResult> ValidateCurrentFinancialDate()
        {
            // Runs full validation of the record but keeps only results about the conversion month
            // versus the last financial month, each wrapped for the record.
            var res = ObjectService.Validate(DataRecord.BusinessObject).ToList();

            var uiRes = new List<IUIValidationResult>();
            foreach (var item in res)
            {
                if (item.Code == MsgCode.InvalidConversionMonthLastFinancialMonth)
                    uiRes.Add(new UIValidationResult(DataRecord, item.PropertyName, item));
            }

            return uiRes;
        }

        public void CheckOnlineEntitlementsForSerialNumber()
        {
            // The previous worker is disposed but not cancelled. Its handlers are detached here so
            // its completion cannot act on the new worker.
            if (_backgroundThread != null)
            {
                _backgroundThread.DoWork -= backgroundThread_DoWork;
                _backgroundThread.RunWorkerCompleted -= backgroundThread_RunWorkerCompleted;
                _backgroundThread.Dispose();
            }

            // Handlers are attached before RunWorkerAsync so the completion of this run is
            // delivered to this controller.
            _backgroundThread = new BackgroundWorker();
            _backgroundThread.DoWork += backgroundThread_DoWork;
            _backgroundThread.RunWorkerCompleted += backgroundThread_RunWorkerCompleted;
            _backgroundThread.RunWorkerAsync();
        }

        public bool IsValidSNFormat()
        {
            // Not anchored: any run of twelve digits passes. "AB123456789012" passes, while
            // "1234-5678-9012" fails because the hyphens break the run.
            return !string.IsNullOrEmpty(DataRecord.SerialNumber) && Regex.IsMatch(DataRecord.SerialNumber, @"(\d{4})(\d{4})(\d{4})");
        }

        //Step 6 define weather update file loc Or not based on collaboration services.
        private bool _updateFileLocBasedOnCollabServices = true;
        /// <summary>
        /// Passing false makes the next completed check skip its result, reset the record to
        /// NotValidate and restore the flag to true, so it affects one completion only.
        /// </summary>
        public void UpdateFileLocationDefaultSelectionOnStep6(bool updateDataRecord)
        {
            _updateFileLocBasedOnCollabServices = updateDataRecord;
        }
        #endregion

        #region Private Methods

        private void backgroundThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Cancelled is set when DoWork found no serial number or no cloud login; in each
            // early case the result is marked NotValidate.
            if (_backgroundThread == null || !_updateFileLocBasedOnCollabServices || e.Cancelled)
            {
                DataRecord.SerialNumberValidationResult = Model.Facades.EasySetupAssistant.SerialNumberValidationResult.NotValidate;
                _updateFileLocBasedOnCollabServices = true;
                return;
            }

            try
            {
                // A true result also switches the file location to the cloud. A false result,
                // including the default left by a caught exception in DoWork, marks the serial
                // Invalid.
                if ((bool)e.Result)
                {
                    DataRecord.FileLocation = CompanyFileLocation.ValneVik;
                    DataRecord.SerialNumberValidationResult = Model.Facades.EasySetupAssistant.SerialNumberValidationResult.Valid;
                }
                else
                {
                    DataRecord.SerialNumberValidationResult = Model.Facades.EasySetupAssistant.SerialNumberValidationResult.Invalid;
                }
            }
            finally
            {
                // Older workers were detached before being replaced, so this completion belongs to
                // the current worker. That worker is detached and disposed here, although the
                // field keeps referring to it until the next check or Cleanup.
                _backgroundThread.DoWork -= backgroundThread_DoWork;
                _backgroundThread.RunWorkerCompleted -= backgroundThread_RunWorkerCompleted;
                _backgroundThread.Dispose();
            }
        }

        /// <summary>
        /// Runs on a worker thread and reads and writes DataRecord and Context from there.
        /// </summary>
        private void backgroundThread_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Defaults the result to false so an exception caught below reports Invalid rather
                // than leaving it unset.
                e.Result = false;

                if (string.IsNullOrEmpty(DataRecord.SerialNumber) || !Context.LoggedIntoCloud)
                {
                    e.Cancel = true;
                    return;
                }

                // Marks the record as Validating before the remote call so the state is visible
                // while the call runs.
                DataRecord.SerialNumberValidationResult = Model.Facades.EasySetupAssistant.SerialNumberValidationResult.Validating;
                var collabServices = Context.CreateCollabService<ICloudFileClientService>();
                e.Result = collabServices.CanCreateOnlineFilesForSerialNumber(DataRecord.SerialNumber);
            }
            catch (Exception ex)
            {
                Logger.Warning("Failed to check whether serial number {0} can create online files: {1}", DataRecord.SerialNumber, ex);
            }
        }

        /// <summary>
        /// Cleanup references on the Dispose
        /// </summary>
        protected override void Cleanup()
        {
            // Detaching the handlers prevents a pending worker completion from touching the record
            // after cleanup.
            base.Cleanup();

            if (_backgroundThread != null)
            {
                _backgroundThread.DoWork -= backgroundThread_DoWork;
                _backgroundThread.RunWorkerCompleted -= backgroundThread_RunWorkerCompleted;
                _backgroundThread.Dispose();
                _backgroundThread = null;
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// ProductList shown on Select Product step
        /// </summary>
        public IDictionary<ProductCode, string> Products
        {
            get
            {
                // Built on first read and cached; later changes to country or product do not
                // relabel the list.
                if (_productList == null)
                {
                    InitializeProductList();
                }
                return _productList;
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// initialize product list for dropdown list
        /// </summary>
        private void InitializeProductList()
        {
            if (_productList != null)
            {
                return;
            }

            // None comes first with the select-product prompt. Every other ProductCode value is
            // labelled through GetLocalisedText with the ProductProfile current at that moment.
            _productList = new Dictionary<ProductCode, string>
                {
                    { ProductCode.None, Languages.NewCompanyFileWizard_SelectProduct_Title }
                };

            Enum.GetValues(typeof(ProductCode))
                .Cast<ProductCode>()
                .Where(a => a != ProductCode.None)
                .ToDictionary(a => a, a => a.GetLocalisedText(ProductProfile))
                .ToList()
                .ForEach(x => _productList.Add(x.Key, x.Value));
        }
        #endregion

        #region Cloud functionality

        /// <summary>
        /// Login to cloud
        /// </summary>
        /// <remarks>Return true if login succeeded.</remarks>
        public bool LogIntoCloud(CompanyFileInformation companyFileInfo = null)
        {
            // The optional company file information goes straight to the authenticator, whose
            // return value is the login result.
            return IdamAuthenticator.LogIn(companyFileInfo);
        }

        /// <summary>
        /// Return whether loged into cloud.
        /// </summary>
        public bool IsLoggedIntoTheCloud
        {
            get { return Context.LoggedIntoCloud; }
            set
            {
                // The order matters. The result is reset on logout before the context changes, and
                // a recheck starts only after the context reports the login, because DoWork
                // cancels when Context.LoggedIntoCloud is false.
                ResetSerialNumberValidationResult(value);
                Context.LoggedIntoCloud = value;
                ReValidateSerialNumberIfNeed(value);
            }
        }

        private void ResetSerialNumberValidationResult(bool isLoggedIntoTheCloud)
        {
            if (!isLoggedIntoTheCloud)
            {
                DataRecord.SerialNumberValidationResult = Model.Facades.EasySetupAssistant.SerialNumberValidationResult.NotValidate;
            }
        }

        private void ReValidateSerialNumberIfNeed(bool isLoggedIntoTheCloud)
        {
            // Rechecks only on login when a serial number exists and has not been validated yet.
            if (isLoggedIntoTheCloud &&
                !string.IsNullOrEmpty(DataRecord.SerialNumber) &&
                DataRecord.SerialNumberValidationResult == Model.Facades.EasySetupAssistant.SerialNumberValidationResult.NotValidate)
            {
                CheckOnlineEntitlementsForSerialNumber();
            }
        }
        #endregion

        /// <summary>
        /// Create an online company file for the cloud, using the company file service
        /// </summary>
        /// <param name="newCompanyFileSettings">Answers generated from the New Company File setup assistant</param>
        /// <param name="handlePercentComplete">Event handler for handling the event raised when an operation completes a percentage of its total workload. </param>
        /// <returns>Answers generated from the New Company File setup assistant</returns>
        public INewCompanyFileSettings CreateCloudCompanyFile(INewCompanyFileSettings newCompanyFileSettings, PercentCompleteEventHandler handlePercentComplete)
        {
            // The caller's progress handler is attached before CreateDatabase so that progress
            // during creation reaches it.
            _cloudCompanyFileService.PercentComplete += handlePercentComplete;

            var answers = _cloudCompanyFileService.CreateDatabase(newCompanyFileSettings, new NewCompanyFileSettingsHelperProxy());

            // The answers returned by the service are stored in the context as online-file
            // information before being returned.
            Context.SaveOnlineFilesInfo(answers);
            

            return answers;
        }
        
        /// <summary>
        /// This method can be used to Determine if wizard can proceed to final stage
        /// </summary>
        public bool ValidateCreateCFPageEnable()
        {
            // Requires a company name, a serial number containing twelve consecutive digits, and
            // the introduction options below.
            return !string.IsNullOrEmpty(DataRecord.CompanyName) && IsValidSNFormat() && this.ValidateCreateCFIntroductionOptions();
        }

        /// <summary>
        /// This method can be used to validate if all the required entries on CF Intro page are done
        /// </summary>
        public bool ValidateCreateCFIntroductionOptions()
        {
            // Product code 0 means no product was chosen. The page also needs a known country and
            // a cloud login.
            var isProductSelected = DataRecord.ProductCode != 0;
            var isCountrySelected = DataRecord.Country != ComplianceRegion.Unknown;
            var isValidSelectionProgress = isProductSelected && isCountrySelected;
            var isCloudLogin = Context.LoggedIntoCloud;

            return isValidSelectionProgress && isCloudLogin;
        }
       
    }
}
