/*
 * Runs the licence activation wizard: it supplies the wizard's ActivationSettings, runs the chosen
 * activation on a background call, and reports the result through its two events. GetDataObject
 * looks for the settings in three places in turn: the instance field, then the session store, then
 * new settings built from the entity parameters and saved back to the store. ActivateAsync reads
 * the option from DataRecord when the call runs and goes to the licence service, either online or
 * with a loken read from a file. The completion and failure handlers turn the progress bar off and
 * raise the events. ResetWizardData only clears the session entry, so an instance that has already
 * cached its settings keeps them.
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
    public class ActivationController : BaseControllerBusinessObject<ActivationSettings, UIActivationSettings>
    {
        /// <summary>
        /// Injected so the background call can be replaced through the internal constructor.
        /// </summary>
        private readonly IAsyncCallFactory _AsyncCallFactory;
        private readonly IFileSystem _FileSystem;
        /// <summary>
        /// Settings cached per instance. The session copy under StoreKeys.ActivationwizardData is
        /// what survives across instances.
        /// </summary>
        private ActivationSettings _wizardData;
        /// <summary>
        /// Built once, on first read of ActivationOptionList.
        /// </summary>
        private IList _activationOptionList;
        private ActivationConfirmationHelper _activationConfirmationHelper;

        /// <summary>
        /// The public constructor uses the TPL-based call factory and the real file system. The
        /// internal one accepts substitutes.
        /// </summary>
        public ActivationController() : this(new TplAsyncCallFactory(), new FileSystem())
        {
        }

        internal ActivationController(IAsyncCallFactory asyncCallFactory, IFileSystem fileSystem)
        {
            _AsyncCallFactory = asyncCallFactory;
            _FileSystem = fileSystem;
        }

        public event EventHandler ActivationCompleted;

        public event EventHandler<AsyncCallFailure> ActivationFailed;

        public override ActivationSettings GetDataObject()
        {
            if (_wizardData != null)
            {
                return _wizardData;
            }

            // The as cast gives null when the stored object is missing or of another type, and
            // then fresh settings are created.
            _wizardData = SessionStore.GetObject(StoreKeys.ActivationwizardData) as ActivationSettings;
            if (_wizardData != null)
            {
                return _wizardData;
            }

            _wizardData = CreateWizardData();
            return _wizardData;
        }

        /// <summary>
        /// Needs exactly two parameters. Index 0 is the caller screen, which
        /// CreateActivationOptions reads as ActivateLaterOptions. Index 1 is the company file
        /// licence whose remaining time is shown.
        /// </summary>
        private ActivationSettings CreateWizardData()
        {
            if (EntInfo.Parameters == null || EntInfo.Parameters.Length != 2)
            {
                throw new ArgumentException(
                    "EntityInfo parameters provided to ActivationController is either null or does not contain the expected number of parameters.");
            }

            // The cast to int truncates toward zero. For example, 2 days 20 hours gives TotalDays
            // of about 2.83, which becomes RemainingDays 2.
            TimeSpan timeRemaining = ((API.Base.IUICompanyFileLicence) EntInfo.Parameters[1]).TimeRemaining;
            var activationSettings = new ActivationSettings
            {
                ActivationOption = ActivationOptions.Online,
                AutomaticConfirmation = true,
                SerialNumber = Context.License.SerialNumber,
                RemainingDays = (int)timeRemaining.TotalDays
            };
            // Saved so that a later controller instance finds these settings in GetDataObject
            // instead of rebuilding them.
            SessionStore.SetObject(StoreKeys.ActivationwizardData, activationSettings);
            return activationSettings;
        }

        public void ResetWizardData()
        {
            SessionStore.ClearKey(StoreKeys.ActivationwizardData);
        }

        public void ActivateAsync()
        {
            // Set before the call starts. Both handlers below set it back to false.
            DataRecord.ShowProgressBar = true;
            // The switch is inside the delegate, so the option used is whatever DataRecord holds
            // when the call runs.
            IAsyncCall<VoidType> call = _AsyncCallFactory.Create(() =>
            {
                switch (DataRecord.ActivationOption)
                {
                    case ActivationOptions.Online:
                        ActivateOnline();
                        break;
                    case ActivationOptions.Phone:
                        ActivateByPhone();
                        break;
                    default:
                        throw new ArgumentException("Invalid ActivationOptions type");
                }
            });
            // Both handlers are attached before Start, so an outcome that arrives immediately
            // still reaches them.
            call.Failed += OnActivationAsyncCallFailed;
            call.Completed += OnActivationAsyncCallCompleted;
            call.Start();
        }

        private void OnActivationAsyncCallCompleted(object sender,
            EventArgs args)
        {
            DataRecord.ShowProgressBar = false;
            if (ActivationCompleted != null)
            {
                ActivationCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Subscribers receive the failure before Handled is set. A DecoratorAbortException is then
        /// marked handled; other exceptions keep their Handled value.
        /// </summary>
        private void OnActivationAsyncCallFailed(object sender,
            AsyncCallFailure args)
        {
            DataRecord.ShowProgressBar = false;
            if (ActivationFailed != null)
            {
                ActivationFailed(this, args);
            }
            if (args.Exception is DecoratorAbortException)
            {
                args.Handled = true;
            }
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

        private void ActivateByPhone()
        {
            try
            {
                // The file's text is stored in DataRecord.Loken before it is sent to the service.
                DataRecord.Loken = _FileSystem.ReadAllText(DataRecord.LokenFilePath);
            }
            catch (Exception ex)
            {
                // Any read error is rethrown as a HuxleyActivationException with the loken-file
                // code and the original as its inner exception. The service is not called in that
                // case.
                throw new HuxleyActivationException(ExceptionCodes.LicenceActivationFailedLokenFileCanNotBeRead, ex);
            }
            LicenceService.ActivateWithLoken(DataRecord.SerialNumber, DataRecord.Loken);
        }

        private void ActivateOnline()
        {
            LicenceService.Activate(DataRecord.SerialNumber);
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

        public IList ActivationOptionList
        {
            // The list is computed once. Later changes to the entity parameters do not alter it.
            get { return _activationOptionList ?? (_activationOptionList = CreateActivationOptions().ToList()); }
        }

        private IEnumerable<KeyValueTriplet<Enum, int, string>> CreateActivationOptions()
        {
            // PinCode and LoadLicenceFile are always removed from the enum's binding list.
            IEnumerable<KeyValueTriplet<Enum, int, string>> options = GetActivationOptions().
                Where(item => (ActivationOptions) item.Key != ActivationOptions.PinCode && (ActivationOptions) item.Key != ActivationOptions.LoadLicenceFile);
            if (EntInfo.Parameters != null && EntInfo.Parameters.Length != 0)
            {
                var callerScreen = (ActivateLaterOptions) EntInfo.Parameters[0];

                // When the wizard was opened from the company file open command, the Lok option is
                // also removed.
                if (callerScreen == ActivateLaterOptions.CompanyFileOpenCommand)
                {
                    options = options.Where(item => (ActivationOptions) item.Key != ActivationOptions.Lok);
                }
            }
            return options;
        }

        private static IEnumerable<KeyValueTriplet<Enum, int, string>> GetActivationOptions()
        {
            return EnumHelperExtensionMethods.GetEnumExtendedBindingList<int>(typeof(ActivationOptions));
        }

        public void SaveActivationSettings()
        { 
            GetActivationConfirmationHelper().SaveAutomaticConfirmation(DataRecord.AutomaticConfirmation);
        }

        public string GetLicenceFileExtension()
        {
            return GetActivationConfirmationHelper().GetLicenceFileExtension();
        }

        /// <summary>
        /// The checksum is computed on the plain fingerprint, before the "-" delimiters are
        /// inserted into the returned text.
        /// </summary>
        public string GetFingerPrint(out string checksum)
        {
            string fpPlain = LicenceService.GetFingerPrint();
            checksum = CheckSumUtility.GetFingerprintCheckSum(fpPlain);
            return StringUtility.InsertDelimiter(fpPlain, "-", 5);
        }

        public string GetCompanyFileActivateByPhonePageNextButtonText()
        {
            return "A&ctivate";
        }

        public string GetCompanyFileActivationPageNextButtonText()
        {
            return "Ne&xt";
        }

        ActivationConfirmationHelper GetActivationConfirmationHelper()
        {
            // Creates the helper on first use and reuses it on later calls.
            return _activationConfirmationHelper = _activationConfirmationHelper ?? new ActivationConfirmationHelper(Context);
        }

        /// <summary>
        /// Turns an exception into displayable error info, using this controller's product code,
        /// profile and the context version.
        /// </summary>
        public HuxleyActivationErrorMessageInfo GetErrorMessageInfo(Exception exception)
        {
            return ExceptionMessageHelper.GetErrorMessageInfo(exception, ProductCode, ProductProfile, Context.Version);
        }
    }
}
