/*
 * Runs the licence confirmation wizard, which mirrors the activation wizard. ConfirmationSettings
 * are taken from the instance field, then the session store, and are otherwise built from the
 * entity parameters and saved to the store. ConfirmAsync runs online or phone confirmation on a
 * background call; its handlers turn the progress bar off and raise ConfirmationCompleted or
 * ConfirmationFailed. Online confirmation can carry a requested product code, taken from an
 * optional third parameter. Whether that code is sent depends on a flag set only when this
 * instance builds the settings itself. ResetWizardData clears just the session entry, not the
 * cached field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Decorators.Exceptions;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Async;
using VALNEVIK.Huxley.Utilities.Codecs;
using VALNEVIK.Huxley.Utilities.FileSystem;

namespace VALNEVIK.Huxley.UI.Controllers.ActivationAndConfirmation
{
    public class ConfirmationController : BaseControllerBusinessObject<ConfirmationSettings, UIConfirmationSettings>
    {
        private readonly IAsyncCallFactory _AsyncCallFactory;
        private readonly IFileSystem _FileSystem;
        private ConfirmationSettings _wizardData;
        /// <summary>
        /// Set only in CreateWizardData. When the settings come from the field or the session
        /// store, it stays false and ConfirmOnline sends no product code.
        /// </summary>
        private bool _changeProductLevelRequested;
        /// <summary>
        /// Holds default(ProductCode) when TryParse fails, because TryParse writes its out value
        /// even on failure.
        /// </summary>
        private ProductCode _requestedProductCode;
        /// <summary>
        /// Built once, on first read of ConfirmationOptionList.
        /// </summary>
        private IList _confirmationOptionList;
        private ActivationConfirmationHelper _activationConfirmationHelper;

        /// <summary>
        /// The public constructor uses the TPL-based call factory and the real file system. The
        /// internal one accepts substitutes.
        /// </summary>
        public ConfirmationController() : this(new TplAsyncCallFactory(), new FileSystem())
        {
        }

        internal ConfirmationController(IAsyncCallFactory asyncCallFactory, IFileSystem fileSystem)
        {
            _AsyncCallFactory = asyncCallFactory;
            _FileSystem = fileSystem;
        }

        public event EventHandler ConfirmationCompleted;

        public event EventHandler<AsyncCallFailure> ConfirmationFailed;

        /// <summary>
        /// Reads the session copy rather than DataRecord. It falls back to the profile's product
        /// code when the session holds no ConfirmationSettings.
        /// </summary>
        public ProductCode RequestedProductCode
        {
            get
            {
                var settings = SessionStore.GetObject(StoreKeys.ConfirmationwizardData) as ConfirmationSettings;
                return settings != null ? settings.RequestedProductCode : ProductProfile.ProductCode;
            }
        }

        public override ConfirmationSettings GetDataObject()
        {
            if (_wizardData != null)
            {
                return _wizardData;
            }

            // The as cast gives null for a missing or differently typed entry, and then new
            // settings are created.
            _wizardData = SessionStore.GetObject(StoreKeys.ConfirmationwizardData) as ConfirmationSettings;
            if (_wizardData != null)
            {
                return _wizardData;
            }

            _wizardData = CreateWizardData();
            return _wizardData;
        }

        private ConfirmationSettings CreateWizardData()
        {
            // At least two parameters are needed. Index 0 is the caller screen read by
            // CreateConfirmationOptions, index 1 is the licence, and an optional index 2 names a
            // product code.
            if (EntInfo.Parameters == null || EntInfo.Parameters.Length < 2)
            {
                throw new ArgumentException(
                    "EntityInfo parameters provided to ConfirmationController is either null or does not contain the expected number of parameters.");
            }

            var companyLicence = ((API.Base.IUICompanyFileLicence) EntInfo.Parameters[1]);

            // A third parameter is parsed only when exactly three are given. The parse ignores
            // case, so the text matches an enum member in any casing. A failed parse leaves the
            // flag false.
            if (EntInfo.Parameters.Length == 3 && EntInfo.Parameters[2] != null)
            {
                _changeProductLevelRequested = Enum.TryParse(EntInfo.Parameters[2].ToString(), true, out _requestedProductCode);
            }
            else
            {
                _requestedProductCode = ProductProfile.ProductCode;
            }

            // Truncated to whole days below. For example, 6.9 days of remaining time gives
            // RemainingDays 6.
            TimeSpan timeRemaining = companyLicence.TimeRemaining;

            var confirmationSettings = new ConfirmationSettings
            {
                ConfirmationOption = ConfirmationOptions.ConfirmOnline,
                AutomaticConfirmation = Context.CompanyPreferences.ConfirmOnline,
                SerialNumber = Context.License.SerialNumber,
                RemainingDays = (int)timeRemaining.TotalDays,
                DataFileId = Context.CompanyLicence.DataFileId,
                ConfirmationCode = Context.CompanyLicence.ConfirmationCode,
                RequestedProductCode = _requestedProductCode
            };

            // Saved so that later controller instances and RequestedProductCode read the same
            // settings.
            SessionStore.SetObject(StoreKeys.ConfirmationwizardData, confirmationSettings);
            return confirmationSettings;
        }

        public void ResetWizardData()
        {
            SessionStore.ClearKey(StoreKeys.ConfirmationwizardData);
        }

        public void ConfirmAsync()
        {
            // Set before the call starts. Both handlers clear it.
            DataRecord.ShowProgressBar = true;
            IAsyncCall<VoidType> call = _AsyncCallFactory.Create(() =>
                                                                    {
                                                                        // Evaluated when the call runs, so the option
                                                                        // currently in DataRecord decides the path.
                                                                        switch (DataRecord.ConfirmationOption)
                                                                        {
                                                                            case ConfirmationOptions.ConfirmOnline:
                                                                                ConfirmOnline();
                                                                                break;
                                                                            case ConfirmationOptions.Phone:
                                                                                ConfirmByPhone();
                                                                                break;
                                                                            default:
                                                                                throw new ArgumentException(
                                                                                    "Invalid ConfirmationOptions type");
                                                                        }
                                                                    });
            // Both handlers are attached before Start, so an immediate outcome still reaches them.
            call.Completed += OnConfirmationAsyncCallComplete;
            call.Failed += OnConfirmationAsyncCallFailed;
            call.Start();
        }

        private void OnConfirmationAsyncCallComplete(object sender,
            EventArgs args)
        {
            DataRecord.ShowProgressBar = false;
            if (ConfirmationCompleted != null)
            {
                ConfirmationCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Subscribers see the failure before Handled is set. Only a DecoratorAbortException is
        /// then marked handled.
        /// </summary>
        private void OnConfirmationAsyncCallFailed(object sender,
            AsyncCallFailure args)
        {
            DataRecord.ShowProgressBar = false;
            if (ConfirmationFailed != null)
            {
                ConfirmationFailed(this, args);
            }
            if (args.Exception is DecoratorAbortException)
            {
                args.Handled = true;
            }
        }

        private void ConfirmByPhone()
        {
            try
            {
                // The loken text is kept in DataRecord before it is sent. A read error is wrapped
                // with the loken-file code and the service is not called.
                DataRecord.Loken = _FileSystem.ReadAllText(DataRecord.LokenFilePath);
            }
            catch (Exception ex)
            {
                throw new HuxleyActivationException(ExceptionCodes.LicenceActivationFailedLokenFileCanNotBeRead, ex);
            }
            // Unlike activation by phone, no serial number is passed.
            LicenceService.ConfirmWithLoken(DataRecord.Loken);
        }

        private void ConfirmOnline()
        {
            // The requested code sent here comes from the session copy through
            // RequestedProductCode, not from the field set in CreateWizardData.
            if (_changeProductLevelRequested)
            {
                LicenceService.Confirm(RequestedProductCode);
            }
            else
            {
                LicenceService.Confirm();
            }
        }

        /// <summary>
        /// Asks Context for the service on every read instead of keeping one.
        /// </summary>
        private ILicenceService LicenceService
        {
            get { return Context.CreateService<ILicenceService>(); }
        }

        public void MarkAsReadOnly()
        {
            LicenceService.MakeFileReadOnly();
        }

        public IList ConfirmationOptionList
        {
            // Computed once. Later parameter changes do not alter it.
            get { return _confirmationOptionList ?? (_confirmationOptionList = CreateConfirmationOptions().ToList()); }
        }

        private IEnumerable<KeyValueTriplet<Enum, int, string>> CreateConfirmationOptions()
        {
            // PinCode and LoadLicenceFile are always excluded.
            IEnumerable<KeyValueTriplet<Enum, int, string>> options = GetConfirmationOptions().
                Where(item => (ConfirmationOptions)item.Key != ConfirmationOptions.PinCode
                    && (ConfirmationOptions)item.Key != ConfirmationOptions.LoadLicenceFile);

            if (EntInfo.Parameters != null && EntInfo.Parameters.Length != 0)
            {
                var callerScreen = (ConfirmLaterOptions)EntInfo.Parameters[0];

                // Opening from the company file open command also removes the Lok option.
                if (callerScreen == ConfirmLaterOptions.CompanyFileOpenCommand)
                {
                    options = options.Where(item => (ConfirmationOptions)item.Key != ConfirmationOptions.Lok);
                }
            }
            return options;
        }

        private static IEnumerable<KeyValueTriplet<Enum, int, string>> GetConfirmationOptions()
        {
            return EnumHelperExtensionMethods.GetEnumExtendedBindingList<int>(typeof(ConfirmationOptions));
        }

        public void SaveConfirmationSettings()
        {
            GetActivationConfirmationHelper().SaveAutomaticConfirmation(DataRecord.AutomaticConfirmation);
        }

        public string GetConfirmationCodeOrDataFileIdText()
        {
            // False selects the data file ID label; true selects the confirmation code label.
            return !DataRecord.UseConfirmationCodeWhenConfirmByPhone ? Languages.ConfirmationWizard_ByPhone_DataFileId : Languages.ConfirmationWizard_ByPhone_ConfirmationCode;
        }

        public string GetContactUsText()
        {
            return Languages.ConfirmationWizard_ByPhone_ContactUs;
        }

        /// <summary>
        /// The checksum is computed on the undelimited fingerprint, before "-" is inserted into the
        /// returned text.
        /// </summary>
        public string GetFingerPrint(out string checksum)
        {
            string fpPlain = LicenceService.GetFingerPrint();
            checksum = CheckSumUtility.GetFingerprintCheckSum(fpPlain);
            return StringUtility.InsertDelimiter(fpPlain, "-", 5);
        }

        ActivationConfirmationHelper GetActivationConfirmationHelper()
        {
            // Created on first use and reused afterwards.
            return _activationConfirmationHelper = _activationConfirmationHelper ?? new ActivationConfirmationHelper(Context);
        }

        public string GetLicenceFileExtension()
        {
            return GetActivationConfirmationHelper().GetLicenceFileExtension();
        }

        public string SessionLastLicenceFolder
        {
            get
            {
                // Falls back to the current user's documents folder when the session holds no last
                // folder.
                string defaultFolder = Context.GetCurrentUserDocumentsPath(true);
                return SessionStore.GetString(StoreKeys.SessionLastLicenceFolder, defaultFolder);
            }

            set { SessionStore.SetString(StoreKeys.SessionLastLicenceFolder, value); }
        }

        public string GetCompanyFileConfirmByPhonePageNextButtonText()
        {
            // The caption is fixed text rather than a Languages resource. The ampersand marks the
            // access-key letter.
            return "&Confirm";
        }

        public string GetCompanyFileConfirmationPageNextButtonText()
        {
            return "Ne&xt";
        }
    }
}
