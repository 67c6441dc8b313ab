/*
 * Opens browser pages and dialogs that let a company file sign up for, agree to and manage super
 * payments. CheckandLaunchSuper runs its gates in order (licence activated, file writable, payroll
 * setup complete) and stops at the first one that fails, which has already shown its own prompt.
 * It then branches on the registration status: unregistered files go through an explanation dialog
 * to the payroll settings page, and registered files are checked for an approved agreement with
 * the remote super service. Deep links combine an app-setting base URL with the company file GUID,
 * and a null link means no browser is opened.
 */
using System;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.Huxley.Utilities.Context;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.Base;


namespace VALNEVIK.Huxley.UI.Controllers.CommandCentre
{
    public class LaunchMSuperUtility : ILaunchMSuperUtility
    {
        #region Fields
        /// <summary>
        /// App setting read by BuildValnevikAppDeepLink for the base of every deep link; a missing
        /// or blank value disables those launches.
        /// </summary>
        private const string ValnevikAppUrlSettingKey = "ValnevikAppUrl";
        /// <summary>
        /// Route fragments placed after the company file GUID in the deep link.
        /// </summary>
        private const string PayrollSettingsSuperPaymentsPath = "payrollSettings?tab=superPayments";
        private const string PaySuperListPath = "paySuper";
        private readonly Huxley.Utilities.IBrowserUtility _browserUtility;
        private readonly IUIContext _context;
        private readonly IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Reassigned on every IsPayrollSetupComplete call, so it holds whichever payroll container
        /// was loaded last.
        /// </summary>
        private ILoadPayrollContainer _container;
        #endregion

        #region Constructors
        /// <summary>
        /// Supplies the default browser and message box implementations; the internal overload lets
        /// same-assembly callers pass their own.
        /// </summary>
        public LaunchMSuperUtility(IUIContext context)
            : this(context, new Huxley.Utilities.BrowserUtility(), new MessageBoxAlert())
        {
        }

        internal LaunchMSuperUtility(IUIContext context, Huxley.Utilities.IBrowserUtility browserUtility, IMessageBoxAlert messageBoxAlert)
        {
            _context = context;
            _browserUtility = browserUtility;
            _messageBoxAlert = messageBoxAlert;
        }
        #endregion

        /// <summary>
        /// Runs no licence, read-only or payroll checks before opening the super payments settings
        /// page.
        /// </summary>
        public void LaunchSuper()
        {
            LaunchPaySuperSettings();
        }

        /// <summary>
        /// Returns false without opening anything when there is no company file GUID or no base URL
        /// setting.
        /// </summary>
        public bool LaunchManagePaymentsList()
        {
            var returnUrl = BuildPaySuperListUrl();
            if (returnUrl == null)
            {
                return false;
            }

            _browserUtility.LaunchWebBrowser(returnUrl);
            return true;
        }

        /// <summary>
        /// Declining the explanation dialog leaves the browser closed and shows no further message.
        /// </summary>
        private void LaunchNewRegistration()
        {
            if (UserAcceptsToRegister())
                LaunchPaySuperSettings();
        }


        /// <summary>
        /// Returns true only for a Registered file whose agreement is approved, or when the service
        /// raises exception code 100035; every other path returns false, including after launching
        /// a new registration.
        /// </summary>
        public bool CheckandLaunchSuper()
        {
            if (!CanSignup())
                return false;
           
            // Runs after CanSignup, so the payroll container is not loaded for inactive or
            // read-only files.
            if (!IsPayrollSetupComplete())
            {
                return false;
            }

            var liveSuperServiceRegisterStatus = GetSuperRegistrationStatus();
            switch (liveSuperServiceRegisterStatus)
            {
                case LiveSuperServiceRegisterStatus.NotNow:
                case LiveSuperServiceRegisterStatus.NotRegistered:
                    LaunchNewRegistration();
                    break;

                case LiveSuperServiceRegisterStatus.Registered:
                    // CdfId and the later .Value both need a real GUID, so a missing or empty one
                    // ends the check before any service call.
                    if (_context.CompanyLicence.DataFileGuid == null || _context.CompanyLicence.DataFileGuid == Guid.Empty) return false;
                    try
                    {
                        var tempSuperSyncScreenUrl = _context.Config.LiveSuperBrowserUrl;
                        var superService = new MSuperService(tempSuperSyncScreenUrl, _context.Version)
                        {
                            AuthenticationToken = null,
                            CdfId = _context.CompanyLicence.DataFileGuid
                        };

                        if (superService.GetIsAgreementApproved())
                        {
                            return true;
                        }

                        // Opens the agreement page after the message and still returns false, so
                        // the caller does not continue.
                        PromptToAgreeToTermAndConditions(_context.Config.LiveSuperBrowserUrl, _context.CompanyLicence.DataFileGuid.Value);
                        return false;
                    }
                    catch (HuxleyMPoweredServicesException ex)
                    {
                        // Only this exception code counts as success; any other code propagates to
                        // the caller.
                        if ((int)ex.ExceptionCode == 100035)
                        {
                            return true;
                        }

                        throw ex;
                    }
            }

            // Reached after LaunchNewRegistration and for any status value the switch does not
            // handle.
            return false;
        }

        /// <summary>
        /// A null result or one that is not a DialogResult counts as declined, as does Cancel; any
        /// other DialogResult counts as accepted.
        /// </summary>
        private bool UserAcceptsToRegister()
        {
            var result = _context.Presenter.ShowUIViewDialog(UIViewType.SuperLiveExplanationDialog, default(EntityInfo)) as
                DialogResult?;

            if (!result.HasValue || result == DialogResult.Cancel)
                return false;

            return true;
        }

        private ILoadPayrollContainer LoadPayrollContainer()
        {           
            ILoadPayrollContainerService loadPayrollContainerService =
                _context.CreateService<ILoadPayrollContainerService>(false);
            var compositeLoadPayrollContainer = loadPayrollContainerService.GetCompositeObject();
            return compositeLoadPayrollContainer.ObjectContainer;
        }

        private bool IsPayrollSetupComplete()
        {
            _container = LoadPayrollContainer();
            var payrollSetupStatus = _container.PayrollSetupStatus;
            // Stored before the completeness check, so the status is in the session store whether
            // or not setup is complete.
            _context.SessionStore.SetObject(StoreKeys.Event, payrollSetupStatus);
            
            return PayrollLaunchUtility.IsPayrollSetupComplete(payrollSetupStatus, _messageBoxAlert, true);
        }

        /// <summary>
        /// A cached Registered status is returned without contacting the service; any other cached
        /// value is rechecked. Example: cache NotRegistered and service Registered refreshes the
        /// cache and returns Registered, so the next call short-circuits.
        /// </summary>
        public LiveSuperServiceRegisterStatus GetSuperRegistrationStatus()
        {
            LiveSuperServiceRegisterStatus statusFromCache = _context.CompanySettings.SuperStatus;
            if (statusFromCache == LiveSuperServiceRegisterStatus.Registered)
                return statusFromCache;

            LiveSuperServiceRegisterStatus statusFromService;
            try
            {
                var superContainerService = _context.CreateService<IPaySuperannuationContainerService>(false);
                statusFromService = superContainerService.CheckAndUpdateLiveSuperRegistrationStatus();
            }
            catch (Exception)
            {
                // Any failure while creating or calling the service falls back to the cached
                // status and leaves the cache untouched.
                return statusFromCache; //no updates, not refresh UI
            }

            //don't refresh UI if the status is not changed
            if (statusFromCache == statusFromService)
                return statusFromCache;

            // Reloads only the CompanySettings set, so the cached SuperStatus matches what the
            // service just returned.
            RefreshCompanySettingsCache();
            return statusFromService;
        }

        public void LaunchSmsfLearnMore()
        {
            _browserUtility.LaunchWebBrowser(Constants.SingleTouchPayroll_MSuperLodgement_Error_LearnMore_Website);
        }

        public void LaunchInactiveEsaLearnMore()
        {
            _browserUtility.LaunchWebBrowser(Constants.MSuperService_InactiveEsa_LearnMore_Website);
        }

        private void RefreshCompanySettingsCache()
        {
            SetType[] setTypes = { SetType.CompanySettings };
            _context.RefreshCache(setTypes);
        }

        private void LaunchPaySuperSettings()
        {
            // With base setting "B" and GUID G, the link is
            // "B/#/au/G/payrollSettings?tab=superPayments"; a null link means the page is silently
            // not opened.
            var deepLink = BuildValnevikAppDeepLink(PayrollSettingsSuperPaymentsPath);
            if (deepLink == null)
            {
                return;
            }

            _browserUtility.LaunchWebBrowser(deepLink);
        }

        private string BuildPaySuperListUrl()
        {
            return BuildValnevikAppDeepLink(PaySuperListPath);
        }

        private string BuildValnevikAppDeepLink(string path)
        {
            var companyFileGuid = _context.CompanyLicence.DataFileGuid;
            // Callers read a null return as nothing to launch.
            if (companyFileGuid == null || companyFileGuid == Guid.Empty)
            {
                return null;
            }

            // A missing setting defaults to the empty string, which the blank check below treats
            // like a blank value.
            var baseUrl = ConfigurationHelper.GetAppSettingStatic(ValnevikAppUrlSettingKey, string.Empty);
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                return null;
            }

            // Normalises to exactly one trailing slash: "B", "B/" and "B//" all become "B/" before
            // the fragment is appended.
            baseUrl = baseUrl.TrimEnd('/') + "/";
            return $"{baseUrl}#/au/{companyFileGuid}/{path}";
        }

        /// <summary>
        /// Joins the parts with exactly one slash: base "B/" and path "/registrations/agreement/G"
        /// give "B/registrations/agreement/G".
        /// </summary>
        private static string BuildUrl(string baseUrl, string path)
        {
            return $"{baseUrl.TrimEnd('/')}/{path.TrimStart('/')}";
        }

        /// <summary>
        /// Activation is checked first, so an unactivated file shows only the activate prompt and
        /// never reaches the read-only checks.
        /// </summary>
        private bool CanSignup()
        {
            if (!_context.CompanyLicence.IsActivated)
            {
                PromptToActivate();
                return false;
            }

            if (IsReadOnly())
                return false;

            return true;
        }

        private bool IsReadOnly()
        {
            // A checked-out read-only state takes precedence over general read-only, and the
            // message shown depends on whether the active file is online; either branch reports
            // read-only after one prompt.
            if (_context.CompanyLicence.CheckedInOutReadOnly)
            {
                if (_context.Presenter.ActiveCompanyFile.IsOnlineFile)
                    PromptToCheckin();
                else
                    PromptToUseOnline();

                return true;
            }

            if (_context.CompanyLicence.IsReadOnly)
            {
                PromptForReadOnly();
                return true;
            }

            return false;
        }

        private void PromptToUseOnline()
        {
            _messageBoxAlert.Show( MessageBoxAlertType.Information,
                                        Languages.MSuper_SignUp_UseOnline_Body,
                                        Languages.MSuper_SignUp_UseOnline_Title
                                         ,
                                          MessageBoxAlertButtons.OK);
        }

        private void PromptToCheckin()
        {
            _messageBoxAlert.Show(MessageBoxAlertType.Information,
                                        Languages.MSuper_SignUp_CheckedOut_Body,
                                        Languages.MSuper_SignUp_CheckedOut_Title
                                        ,
                                          MessageBoxAlertButtons.OK
                                        );
        }
        
        /// <summary>
        /// The message result is not inspected, so the agreement page opens however the message is
        /// closed.
        /// </summary>
        private void PromptToAgreeToTermAndConditions(string paySuperUrl, Guid cfid)
        {
            _messageBoxAlert.Show(MessageBoxAlertType.Information,
                                        Languages.MSuper_Registration_AgreementNotApproved_Body,
                                        Languages.MSuper_Registration_AgreementNotApproved_Title
                                      ,
                                          MessageBoxAlertButtons.OK
                                        , "", "Go to settings");
            
            // The GUID's default string form becomes the last path segment of the agreement URL.
            var termsURL = BuildUrl(
                paySuperUrl,
                "/registrations/agreement/" + cfid.ToString());
            _browserUtility.LaunchWebBrowser(termsURL);
        }

        private void PromptForReadOnly()
        {
            // Only OK leads anywhere; Cancel or closing the message just returns, and the caller
            // still treats the file as read-only.
            var result = _messageBoxAlert.Show(MessageBoxAlertType.Information,
                                        Languages.MSuper_SignUp_Readonly_Body,
                                        Languages.MSuper_SignUp_Readonly_Title
                                      ,
                                          MessageBoxAlertButtons.OkCancel
                                      , "Confirm Now", "", "Cancel");

            if (result == DialogResult.OK)
            {
                // Zero or negative time remaining forces confirmation; otherwise the dialog offers
                // confirming later.
                var confirmLater = _context.CompanyLicence.TimeRemaining <= TimeSpan.Zero
                                       ? ConfirmLaterOptions.ForcedConfirmation
                                       : ConfirmLaterOptions.Later;

                var ei = new EntityInfo(null, null, EditMode.Update, confirmLater, _context.CompanyLicence);
                _context.Presenter.ShowUIViewDialog(UIViewType.Confirm, ei);
            }
        }

        private void PromptToActivate()
        {
            // CanSignup returns false after this prompt whatever the user chooses, so super
            // sign-up is not attempted in the same call even if activation is started.
            var result = _messageBoxAlert.Show(
                MessageBoxAlertType.Information,
                Languages.MSuper_SignUp_NeedActivate_Body,
                Languages.MSuper_SignUp_NeedActivate_Title
                                      ,
                          MessageBoxAlertButtons.OkCancel
                                      , "Activate Now", "", "Cancel");

            if (result == DialogResult.OK)
            {
                // Zero or negative time remaining forces activation; otherwise the wizard offers
                // activating later.
                var activateLater = _context.CompanyLicence.TimeRemaining <= TimeSpan.Zero
                                        ? ActivateLaterOptions.ForcedActivation
                                        : ActivateLaterOptions.Later;

                var ei = new EntityInfo(null, null, EditMode.Update, activateLater, _context.CompanyLicence);
                _context.Presenter.ShowUIViewDialog(UIViewType.ActivationWizard, ei);
            }
        }

    }
}
